/*
 * Builds the item list for one tab of the build palette from the models already found in AppData,
 * and gives layout sizes that depend on screen shape and height. The list is filled once in the
 * constructor, so models found later do not appear until a new BuildTab is made.
 */
using System.Collections.Generic;
using data;
using main;

namespace form {

/// <summary>
/// 建設パレット(SubForm の TYPE_BUILD_2)のタブ: 施設(入口と建物), ゲレンデ, リフト.
/// </summary>
public class BuildTab {
	public static string[] TAB_LIST = new string[] { MyFormBase.LT("施設"), MyFormBase.LT("ゲレンデ"), MyFormBase.LT("リフト") };

	public int tab_;
	/** 並べるもの: ChipModel, LiftModel と特別なマス(int[]). */
	public List<object> content_ = new List<object>();

	public BuildTab(int tab) {
		tab_ = tab;
		AppData apdat = AppData.GetInstance();
		if(tab == 2) {
			for(int i = 0; i < apdat.liftModelList_.Length; i++) {
				if(apdat.liftModelList_[i].find_ == 0) {
					content_.Add(apdat.liftModelList_[i]);
				}
			}
			return;
		}
		for(int i = 0; i < apdat.chipModelList_.Length; i++) {
			ChipModel model = apdat.chipModelList_[i];
			if(model == null || model.find_ != 0) {
				continue;
			}
			// Tab 0 keeps chip types 1, 6 and 7, and every tab other than 0 and 2 keeps type 8.
			if(tab == 0 ? model.type_ == 1 || model.type_ == 6 || model.type_ == 7 : model.type_ == 8) {
				content_.Add(model);
			}
		}
	}

	/** 横の数: 横長の画面は3, 縦長は2. */
	public int div_ {
		get { return IsLandscape() ? 3 : 2; }
	}

	/** 一度に見える数: 縦長で高さが足りなければ2段, 他は3段分(横長は2段×3). */
	public int showMax_ {
		// Example: a portrait screen with 250 of game height below VIEW_Y shows 4 items (2 rows of
		// 2), and at 270 or more it shows 6.
		get { return IsLandscape() || 270 <= MyFormBase.view_.GetGameHeight() - MapFormBase.VIEW_Y ? 6 : 4; }
	}

	public string GetName() {
		return TAB_LIST[tab_];
	}

	/** 見つけたばかりのものがある. */
	public bool IsNew() {
		for(int i = 0; i < content_.Count; i++) {
			// new_ == 0 marks an item that was just found, and the type test lets entries that are
			// not BaseData pass without a cast.
			if(content_[i] is BaseData && ((BaseData)content_[i]).new_ == 0) {
				return true;
			}
		}
		return false;
	}

	static bool IsLandscape() {
		return MyFormBase.view_.GetGameHeight() < MyFormBase.view_.GetGameWidth();
	}
}
}
