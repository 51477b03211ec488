/*
 * Answers, for the main menu, which sub-menu items are unlocked and whether a category should
 * carry a NEW or OK mark. Unlock checks read event flags on the player held by AppData. NEW checks
 * scan AppData's lists for entries that are found but not yet seen. OK checks look for something
 * the player can start right now. IsAny joins the three per category by walking SubForm.SUB_MENU,
 * so the ids in that table must match the cases here. buildNew_ is computed once, in the
 * constructor.
 */
using data;
using game;
using main;

namespace form {

/// <summary>
/// メインメニューの NEW と OK のマーク, 開いているメニューの判定.
/// </summary>
public class NewMarks {
	/** 見つけたばかりの施設かリフトがある. */
	public bool buildNew_;

	public NewMarks() {
		AppData apdat = AppData.GetInstance();
		// Only chip and lift models feed this flag; IsNew(int) has no case for them.
		buildNew_ = IsNew(apdat.chipModelList_) || IsNew(apdat.liftModelList_);
	}

	/** サブメニューの項目 id が開いているか(フラグで開くもの以外はいつも開いている). */
	public static bool CheckFindItem(int id) {
		Player player = AppData.GetInstance().player_;
		switch(id) {
		case SubForm.TYPE_INVENTION:		return player.CheckEventFlag(Player.FLAG_CHECK_OPEN_INVENTION);
		case SubForm.TYPE_CREATE_FOOD:		return player.CheckEventFlag(Player.FLAG_OPEN_SHOP_UPDATE);
		case SubForm.TYPE_HARVEST_PROCESS:	return player.CheckEventFlag(Player.FLAG_CHECK_OPEN_MATERIAL);
		case SubForm.TYPE_TUNE_LIST:		return player.CheckEventFlag(Player.FLAG_CHECK_OPEN_TUNE);
		case SubForm.TYPE_RACE:				return player.CheckEventFlag(Player.FLAG_CHECK_OPEN_RALLY);
		case SubForm.TYPE_SPONSOR:			return player.CheckEventFlag(Player.FLAG_CHECK_OPEN_SPONSOR);
		case SubForm.TYPE_RANK_UP:			return player.CheckEventFlag(Player.FLAG_OPEN_RANK);
		}
		// Ids with no case, such as TYPE_ADVERT or TYPE_ALL_INFO, fall through to true, so a new
		// flag-gated item needs a case above.
		return true;
	}

	/** 開発の項目が一つでも開いていれば開発を出す. */
	public bool CheckOpenCreateMenu() {
		for(int i = 0; i < SubForm.SUB_MENU[0].Length; i++) {
			// The id is the boxed second element of each SUB_MENU row, so it is unboxed with
			// (int); only category 0 (開発) is walked.
			if(CheckFindItem((int)SubForm.SUB_MENU[0][i][1])) {
				return true;
			}
		}
		return false;
	}

	public bool IsResearchNew() {
		// Category 0 is 開発 and category 1 is 運営 in SubForm.SUB_MENU.
		return IsAny(0, true);
	}

	public bool IsResearceCreate() {
		return IsAny(0, false);
	}

	public bool IsManageNew() {
		return IsAny(1, true);
	}

	public bool IsManageOk() {
		return IsAny(1, false);
	}

	/** 項目 id に見つけたばかりのものがある. */
	public bool IsNew(int id) {
		AppData apdat = AppData.GetInstance();
		switch(id) {
		case SubForm.TYPE_INVENTION:	return IsNew(apdat.inventionList_);
		case SubForm.TYPE_ADVERT:		return IsNew(apdat.advertList_);
		case SubForm.TYPE_SPONSOR:		return IsNew(apdat.sponsorList_);
		case SubForm.TYPE_RACE:			return IsNew(apdat.rallyDataList_);
		case SubForm.TYPE_ACHIEVE:		return IsNew(apdat.achieveList_);
		case SubForm.TYPE_HARVEST_PROCESS:
			for(int i = 0; i < apdat.harvestList_.Length; i++) {
				// A harvest counts as NEW only when it can be processed and its createNew_ is
				// still 0.
				if(apdat.harvestList_[i].IsCreateOk() && apdat.harvestList_[i].createNew_ == 0) {
					return true;
				}
			}
			break;
		}
		return false;
	}

	/** 項目 id ですぐにできることがある: 研究の開始, 資源加工, ランクアップ. */
	public bool IsOk(int id) {
		AppData apdat = AppData.GetInstance();
		Player player = apdat.player_;
		switch(id) {
		case SubForm.TYPE_INVENTION:
			for(int i = 0; i < apdat.inventionList_.Length; i++) {
				Invention inv = apdat.inventionList_[i];
				// The free-slot check sits inside the loop, so with no research slot no invention
				// is OK even if points suffice: cost_ 30, 50 points and 0 slots give false.
				if(inv.IsListup() && inv.CheckRank() && inv.cost_ <= player.GetResearchPoint() && 0 < player.GetPossibleResearchNum()) {
					return true;
				}
			}
			break;
		case SubForm.TYPE_HARVEST_PROCESS:
			for(int i = 0; i < apdat.harvestList_.Length; i++) {
				if(apdat.harvestList_[i].CheckCreate(1)) {
					return true;
				}
			}
			break;
		case SubForm.TYPE_RANK_UP:
			// A null rank_ gives no OK mark.
			return player.rank_ != null && player.rank_.CheckAll();
		}
		return false;
	}

	/** カテゴリ category の開いている項目のどれかが NEW(isNew) か OK. */
	bool IsAny(int category, bool isNew) {
		object[][] menu = SubForm.SUB_MENU[category];
		for(int i = 0; i < menu.Length; i++) {
			int id = (int)menu[i][1];
			// CheckFindItem runs first, so a locked item never marks its category. For
			// IsManageNew, 大会, 広告, ｽﾎﾟﾝｻｰ and ﾗﾝｸｱｯﾌﾟ are tried in order; ﾗﾝｸｱｯﾌﾟ has no IsNew
			// case, so it can only add an OK mark.
			if(CheckFindItem(id) && (isNew ? IsNew(id) : IsOk(id))) {
				return true;
			}
		}
		return false;
	}

	/** 見つけていて NEW のままのものがある. */
	static bool IsNew(BaseData[] list) {
		for(int i = 0; i < list.Length; i++) {
			// Null entries are skipped.
			if(list[i] != null && list[i].find_ == 0 && list[i].new_ == 0) {
				return true;
			}
		}
		return false;
	}
}
}
