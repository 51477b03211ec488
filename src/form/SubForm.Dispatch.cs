/*
 * Runs many screens in one form class, picked by type_. A factory or constructor fixes the type
 * and any input fields. Init sets default soft keys and builds that screen's state. Update handles
 * one frame and returns the form manager's result. Draw renders the screen, and Finish frees what
 * it opened. All screens share the same loose fields (select_, focus_, value1_, text_, object_,
 * scrollList_ and more), and each screen gives them its own meaning. Inputs set through object
 * initializers are read in Init. Results such as result_ or object_ stay on the form for the
 * caller to read after Pop.
 */
using System.Collections.Generic;
using data;
using ext.ui;
using ext.util;
using game;
using game.map;
using game.race;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using main;
using surface;

namespace form {

/*
 * サブフォーム
 * 種類(type_)ごとの Init*, Pro*, Draw* を呼び分ける。
 */
public partial class SubForm : MyFormBase, JRunnable {

	/// <summary>
	/// Each value names a screen kind matched in Init, Update and Draw. The same numbers are the
	/// ids stored in SUB_MENU and read by NewMarks, so changing one changes both. Kinds without a
	/// constant (0 to 7, 20, 31, 64) are matched by number.
	/// </summary>
	public const int TYPE_START_GAME			= 10;
	public const int TYPE_AUTO_SAVE				= 11;
	public const int TYPE_WEB					= 12;
	public const int TYPE_CHECK_VERSION			= 13;
	public const int TYPE_MOVE_CAMERA			= 14;
	public const int TYPE_INVENTION				= 15;
	public const int TYPE_INVENTION_COMPLETE	= 16;
	public const int TYPE_INVENTION_END			= 17;
	public const int TYPE_ADVERT				= 18;
	public const int TYPE_RACE					= 19;
	public const int TYPE_STYLE_SELECT			= 21;
	public const int TYPE_EQUIP_LIST			= 22;
	public const int TYPE_RALLY_ITEM_SELECT		= 23;
	public const int TYPE_RALLY_CEREMONY		= 24;
	public const int TYPE_HARVEST_LIST			= 25;
	public const int TYPE_SPONSOR				= 26;
	public const int TYPE_CONTRACT_END			= 27;
	public const int TYPE_CONTRACT_EVENT		= 28;
	public const int TYPE_FIND_INVENTION		= 30;
	public const int TYPE_CHIP_INFO				= 32;
	public const int TYPE_HOTEL_EXTENSION		= 33;
	public const int TYPE_CUSTOMER_DETAIL		= 34;
	public const int TYPE_FIND_CUSTOMER			= 35;
	public const int TYPE_LIFT_INFO				= 36;
	public const int TYPE_BALANCE_TABLE			= 37;
	public const int TYPE_CHIP_ADD_RESOURCE		= 38;
	public const int TYPE_NEW_MENU				= 40;
	public const int TYPE_TUNE_LIST				= 41;
	public const int TYPE_TUNE_EVENT			= 42;
	public const int TYPE_ACHIEVE				= 43;
	public const int TYPE_BUILD_LIST			= 44;
	public const int TYPE_RANK_UP				= 45;
	public const int TYPE_GAME_FORM_EVENT		= 46;
	public const int TYPE_LINK_GET				= 47;
	public const int TYPE_HARVEST_INFO			= 48;
	public const int TYPE_PUMPKIN				= 49;
	public const int TYPE_FOOD_ADD_EXP			= 50;
	public const int TYPE_BUILD_RANK			= 51;
	public const int TYPE_LIFT_DETAIL			= 52;
	public const int TYPE_SPOT_DICTIONARY		= 53;
	public const int TYPE_NEW_TALK				= 54;
	public const int TYPE_RANKING				= 55;
	public const int TYPE_SEASON_END			= 56;
	public const int TYPE_GOODS_LIST			= 57;
	public const int TYPE_MULTI_FIND_INVENTION	= 58;
	public const int TYPE_HELP_2				= 59;
	public const int TYPE_HARVEST_PROCESS		= 60;
	public const int TYPE_CREATE_FOOD			= 61;
	public const int TYPE_HARVEST_PROCESS_EVENT	= 62;
	public const int TYPE_ALL_INFO				= 63;
	public const int TYPE_BUILD_2				= 65;
	public const int TYPE_FIND_PROCESS_SKILL	= 66;
	public const int TYPE_CHIP_UPDATE_EVENT_2	= 67;
	public const int TYPE_GET_EVENT_2			= 68;
	public const int TYPE_CLEAR_POINT			= 69;
	public const int TYPE_HI_SCORE				= 70;
	public const int TYPE_CONTRACT_END_SORT		= 71;
	public const int TYPE_BUILD_LIST_2			= 72;
	public const int TYPE_BUILD_LIST_PAGE_2		= 73;
	public const int TYPE_HISYO_SELECT			= 74;
	public const int TYPE_RECEIVE_BILLING		= 75;
	/** シーズン終了(夏の始まり). */
	public const int FORM_SEASON				= TYPE_SEASON_END;

	/** 描画の行数(ニュース1ページ). */
	const int NEWS_LINES		= 5;
	const int HELP_WIDTH		= 224;
	const int WOOD_STYLE_HOTEL	= 1;
	const int WOOD_STYLE_STAR	= 2;

	/// <summary>
	/// LT runs once, when the static fields are initialized, so these labels and the SUB_MENU names
	/// keep the text chosen at that time.
	/// </summary>
	public static string[] BUTTONSTR_HAI_IIE = new string[] { LT("はい"), LT("いいえ") };

	/** メインメニューのサブメニュー {名前, 開くSubFormの種類(負数は特別な処理)}. */
	internal static object[][][] SUB_MENU = new object[][][] {
		// 開発
		new object[][] {
			new object[] { LT("研究"), TYPE_INVENTION },
			new object[] { LT("商品開発"), TYPE_CREATE_FOOD },
			new object[] { LT("資源加工"), TYPE_HARVEST_PROCESS },
			new object[] { LT("装備強化"), TYPE_TUNE_LIST },
		},
		// 運営
		new object[][] {
			new object[] { LT("大会"), TYPE_RACE },
			new object[] { LT("広告"), TYPE_ADVERT },
			new object[] { LT("ｽﾎﾟﾝｻｰ"), TYPE_SPONSOR },
			new object[] { LT("ﾗﾝｸｱｯﾌﾟ"), TYPE_RANK_UP },
		},
		// 情報
		new object[][] {
			new object[] { LT("情報"), TYPE_ALL_INFO },
			new object[] { LT("収支表"), TYPE_BALANCE_TABLE },
			new object[] { LT("施設一覧"), TYPE_BUILD_LIST_2 },
			new object[] { LT("施設の人気"), TYPE_BUILD_LIST },
			new object[] { LT("お客一覧"), 64 },
			new object[] { LT("資源"), TYPE_HARVEST_LIST },
			new object[] { LT("ファン層"), -4 },
			new object[] { LT("実績一覧"), TYPE_ACHIEVE },
		},
		// ｼｽﾃﾑ
		new object[][] {
			new object[] { LT("遊び方"), TYPE_HELP_2 },
			new object[] { LT("ハイスコア"), TYPE_HI_SCORE },
			new object[] { LT("ショップ"), -5 },
			new object[] { LT("タイトルへ"), -3 },
			new object[] { LT("ゲーム終了"), -2 },
		},
	};

	/** システムボタン {キー, タッチで押すキー番号}: ショップ, 秘書, ウェブ, 撮影. */
	static int[][] SYS_BUTTON_KEY = new int[][] {
		new int[] { 1 << 6, 6 },
		new int[] { 1 << 7, 7 },
		new int[] { 1 << 8, 8 },
		new int[] { 1 << 9, 9 },
	};
	/** スポット辞典の施設ボタン {キー, タッチで押すキー番号}. */
	static int[][] SPOT_BUTTON = new int[][] {
		new int[] { 1 << 6, 6 },
		new int[] { 1 << 7, 7 },
		new int[] { 1 << 8, 8 },
	};
	/** 選択枠の色 {枠, 中}: 使える, 使えない, 空き. */
	static int[][] COLOR_TABLE = new int[][] {
		new int[] { Graphics.GetColorOfRGB(91, 138, 204), Graphics.GetColorOfRGB(255, 255, 255) },
		new int[] { Graphics.GetColorOfRGB(91, 138, 204), Graphics.GetColorOfRGB(160, 160, 160) },
		new int[] { Graphics.GetColorOfRGB(160, 160, 160), Graphics.GetColorOfRGB(220, 220, 220) },
	};
	static string[] CUSTOMER_PAGE_LIST = new string[] { LT("パラメータ"), LT("スキル"), LT("レベル") };
	/** お客情報で選んだ項目の説明: 技術, センス, 所持金, 体力, 空腹, 水分, ｽｷｰ興味, 満足, 顔(お客の説明). */
	static string[] CUSTOMER_PARAM_EXP_LIST = new string[] {
		LT("滑りのうまさです"),
		LT("技の見栄えのよさです"),
		LT("持っているお金です"),
		LT("なくなると休みたくなります"),
		LT("お腹のすき具合です"),
		LT("のどの渇き具合です"),
		LT("ｽｷｰ興味が最大でスキルが使用できます"),
		LT("ゲレンデへの満足度です"),
		string.Empty,
	};
	/** 防寒対策(ガード / 寒さ)の20%ごとの評価. */
	static string[] COLD_COMMENT = new string[] {
		LT("全然ダメ"), LT("不十分"), LT("やや不安"), LT("まあまあ"), LT("十分"), LT("万全"),
	};
	static string[] BUILD_RANK_LIST = new string[] { LT("売上"), LT("客数"), LT("リンク"), LT("人気"), LT("環境") };
	static string[] BUILD_LIST_PAGE = new string[] { LT("全て"), LT("施設"), LT("客室"), LT("ゲレンデ") };

	/// <summary>
	/// MakeNoMymenu sets this to 5 after the constructor has passed 0 to the base, so type_ and the
	/// base's type can differ; all dispatch here uses type_.
	/// </summary>
	public int type_;
	/** ダイアログの結果: 選んだボタン, 戻るなら -1. */
	public int result_ = -1;
	int dialogId_;
	/// <summary>
	/// Button labels for dialog types 0, 5 and 6. ProDialog wraps select_ modulo their count, so
	/// the array needs at least one entry.
	/// </summary>
	string[] selectButtons_;
	/// <summary>
	/// 0 when idle, 1 while the save thread runs (ProDialog ignores input), 2 once Run has
	/// finished; Run writes it from the other thread.
	/// </summary>
	int saveState_;

	/// <summary>
	/// Update for type 1 reads this: step 1, together with an ary1_ entry whose first element is 4,
	/// switches the left soft key.
	/// </summary>
	int processStep_;
	/// <summary>
	/// Per-screen frame counter. ProNews uses it for the sprite animation and ProMoveCamera for the
	/// easing time.
	/// </summary>
	int frame_;
	/// <summary>
	/// For the camera move, the total frames of the move; also bound to touch type 0xE0000.
	/// </summary>
	int value1_;
	int value2_;
	int value3_;
	int value4_;
	int value5_;
	int value6_;
	int value7_;
	int value8_;
	/// <summary>
	/// Dialog button index, touch type 0x20000, and the first visible row for ScrollControl.
	/// </summary>
	int select_;
	/// <summary>
	/// Focused secretary in the secretary screen; touch type 0x180000.
	/// </summary>
	int focus_;
	int page_;
	int tab_;
	int mode_;
	bool blink_;
	/// <summary>
	/// Start of the camera move, taken from the game cursor in InitMoveCamera; x_ and y_ hold the
	/// end.
	/// </summary>
	int selectX_;
	int selectY_;
	long totalPoint_;
	int spotID_;
	int customerPage_;
	int chipPageScroll_;
	/// <summary>
	/// Number of news pages; ProNews pops when page_ reaches it.
	/// </summary>
	int pagesNum_;
	int x_;
	int y_;

	List<object> list_;
	int[] list1_;
	/// <summary>
	/// Main-menu entries; Update reads each one as an object[] with a boxed int in slot 0.
	/// </summary>
	Vector ary1_;
	Vector ary2_;
	Vector<object>[] qary1_;
	int[][] qlist1_;
	/// <summary>
	/// Touch type 0x1E0000 reads and writes this list's selection, so it must exist whenever that
	/// touch is added.
	/// </summary>
	ScrollList scrollList_;
	ScrollList[] scrolls_;
	ScrollList.SetList gb;
	List<int> chipPage_;
	List<int> indexs_;
	List<int[]> effect_;
	List<int[]>[] chipUpdateEffect_;
	List<int[]> linkGet_;
	internal List<Customer> findCustomer_;
	List<Talk.Obj> talkList_;
	List<Racer> racer_;
	List<MapChip> mapchips_;
	List<Harvest> harvestList_;

	Invention inv_;
	Advert advert_;
	RallyData rally_;
	Customer customer_;
	Sponsor sponsor_;
	MapChip chip_;
	ChipModel chipModel_;
	Food food_;
	Ski equip_;
	Achieve achieve_;
	Building build_;
	HumanCustomer human_;
	LiftSet liftSet_;
	DevelopArea developArea_;
	/// <summary>
	/// In and out value of build list page 2: the model on entry, cleared in Init, then the picked
	/// Building or LiftSet, or null if the player backs out.
	/// </summary>
	object object_;
	internal EvMessage evMessage_;
	kairo.unity.ui.ResourceManager resEvent_;
	internal string eventText_;
	/// <summary>
	/// Dialog message, web URL for InitWeb, or the title of build list page 2, depending on type_.
	/// </summary>
	string text_;
	TextLayout textLay_;
	string newsHeadLine_;
	int[][][] tuneShopSeb_;
	Button button_;
	Button sysButton_;
	NewMarks newMarks_;

	int[] DrawBoardTmp_ = new int[4];
	int[] buttonArea_ = new int[4];
	int[] SetSystemButtonArea_;

	public SubForm() : this(0) {
	}

	public SubForm(int type) : base(type) {
		type_ = type;
	}

	/// <summary>
	/// base.Init runs first, then the default soft keys, then the screen's own Init, so a label a
	/// screen sets in its Init replaces the default.
	/// </summary>
	public override bool Init() {
		base.Init();
		SetTypeSoftLabel();
		// Types 0 and 5 have no Init case; their text and buttons come from MakeDialog.
		switch(type_) {
		case 1:						InitMainMenu();				break;
		case 4:
		case TYPE_HELP_2:			InitHelp2();				break;
		case 6:						InitSave();					break;
		case 7:						InitNews();					break;
		case TYPE_WEB:				InitWeb();					break;
		case TYPE_MOVE_CAMERA:		InitMoveCamera();			break;
		case TYPE_INVENTION:		InitInvention();			break;
		case TYPE_INVENTION_COMPLETE:	InitInventionComplete();	break;
		case TYPE_INVENTION_END:	InitInventionEnd();			break;
		case TYPE_ADVERT:			InitAdvert();				break;
		case TYPE_RACE:				InitRace();					break;
		case 20:					InitRaceEntrant();			break;
		case TYPE_STYLE_SELECT:		InitStyleSelect();			break;
		case TYPE_EQUIP_LIST:		InitEquiList();				break;
		case TYPE_RALLY_ITEM_SELECT:	InitRallyItemSelect();		break;
		case TYPE_RALLY_CEREMONY:	InitRallyCeremony();		break;
		case TYPE_HARVEST_LIST:		InitHarvestList();			break;
		case TYPE_SPONSOR:			InitSponsor();				break;
		case TYPE_CONTRACT_END:		InitContractEnd();			break;
		case TYPE_CONTRACT_EVENT:	InitContractEvent();		break;
		case TYPE_FIND_INVENTION:	InitFindInvention();		break;
		case 31:					InitAdvertEffect();			break;
		case TYPE_CHIP_INFO:		InitChipInfo();				break;
		case TYPE_HOTEL_EXTENSION:	InitHotelExtension();		break;
		case TYPE_CUSTOMER_DETAIL:	InitCustomerDetail();		break;
		case TYPE_FIND_CUSTOMER:	InitFindCustoemr();			break;
		case TYPE_LIFT_INFO:		InitLiftInfo();				break;
		case TYPE_BALANCE_TABLE:	InitBalanceTable();			break;
		case TYPE_CHIP_ADD_RESOURCE:	InitChipAddResource();		break;
		case TYPE_NEW_MENU:			InitNewMenu();				break;
		case TYPE_TUNE_LIST:		InitTuneList();				break;
		case TYPE_TUNE_EVENT:		InitTuneEvent();			break;
		case TYPE_ACHIEVE:			InitAchieve();				break;
		case TYPE_BUILD_LIST:		InitBuildList();			break;
		case TYPE_RANK_UP:			InitRankUp();				break;
		case TYPE_GAME_FORM_EVENT:	InitGameFormEvent();		break;
		case TYPE_LINK_GET:			InitLinkGet();				break;
		case TYPE_HARVEST_INFO:		InitHarvestInfo();			break;
		case TYPE_PUMPKIN:			InitPumpkin();				break;
		case TYPE_FOOD_ADD_EXP:		InitFoodAddExp();			break;
		case TYPE_BUILD_RANK:		InitBuildRank();			break;
		case TYPE_LIFT_DETAIL:		InitLiftDetail();			break;
		case TYPE_SPOT_DICTIONARY:	InitSpotDictionary();		break;
		case TYPE_NEW_TALK:			InitNewTalk();				break;
		case TYPE_RANKING:			InitRanking();				break;
		case TYPE_SEASON_END:		InitSeasonEnd();			break;
		case TYPE_GOODS_LIST:		InitGoodsList();			break;
		case TYPE_HARVEST_PROCESS:	InitHarvestProcess();		break;
		case TYPE_CREATE_FOOD:		InitCreateFood();			break;
		case TYPE_HARVEST_PROCESS_EVENT:	InitHarvestProcessEvent();	break;
		case TYPE_ALL_INFO:			InitAllInfo();				break;
		case 64:					InitCustomerList();			break;
		case TYPE_BUILD_2:			InitBuild2();				break;
		case TYPE_FIND_PROCESS_SKILL:	InitFindProcessSkill();		break;
		case TYPE_CHIP_UPDATE_EVENT_2:	InitChipUpdateEvent2();		break;
		case TYPE_GET_EVENT_2:		InitGetEvent2();			break;
		case TYPE_CLEAR_POINT:		InitClearPoint();			break;
		case TYPE_HI_SCORE:			InitHiScrore();				break;
		case TYPE_BUILD_LIST_2:		InitBuildList2();			break;
		case TYPE_BUILD_LIST_PAGE_2:	InitBuildListPage2();		break;
		case TYPE_HISYO_SELECT:		InitHisyoSelect();			break;
		}
		return true;
	}

	/// <summary>
	/// Each case returns the screen's result, often from Pop or a form change; types without a case
	/// stay open by returning true.
	/// </summary>
	public override bool Update() {
		base.Update();
		switch(type_) {
		case 0:
		case 5:
		case 6:						return ProDialog();
		case 1:
			// ｼｽﾃﾑを開いている間は左のソフトキーがウェブ
			SetSoftLabel(processStep_ == 1 && (int)((object[])ary1_.ElementAt(select_))[0] == 4 ? 11 : 7, 3);
			return ProMainMenu();
		// Type 2 removes every form on its first frame.
		case 2:						return formMan_.RemoveAllForms();
		case 3:						return ProGoTitle();
		case 4:
		case TYPE_HELP_2:			return ProHelp2();
		case 7:						return ProNews();
		// Returns true, keeping the web view, until soft key 3 is pressed; then returns Pop's
		// result.
		case TYPE_WEB:				return !apdat_.IsPushSoftLabel(3) || Pop();
		case TYPE_MOVE_CAMERA:		return ProMoveCamera();
		case TYPE_INVENTION:		return ProInvention();
		case TYPE_INVENTION_COMPLETE:	return ProInventionComplete();
		case TYPE_INVENTION_END:	return ProInventionEnd();
		case TYPE_ADVERT:			return ProAdvert();
		case TYPE_RACE:				return ProRace();
		case 20:					return ProRaceEntrant();
		case TYPE_STYLE_SELECT:		return ProStyleSelect();
		case TYPE_EQUIP_LIST:		return ProEquipList();
		case TYPE_RALLY_ITEM_SELECT:	return ProRallyItemSelect();
		case TYPE_RALLY_CEREMONY:	return ProRallyCeremony();
		case TYPE_HARVEST_LIST:		return ProHarvestList();
		case TYPE_SPONSOR:			return ProSponsor();
		case TYPE_CONTRACT_END:		return ProContractEnd();
		case TYPE_CONTRACT_EVENT:	return ProContractEvent();
		case TYPE_FIND_INVENTION:	return ProFindInvention();
		case 31:					return ProAdvertEffect();
		case TYPE_CHIP_INFO:		return ProChipInfo();
		case TYPE_HOTEL_EXTENSION:	return ProHotelExtension();
		case TYPE_CUSTOMER_DETAIL:	return ProCustomerDetail();
		case TYPE_FIND_CUSTOMER:	return ProFindCustoemr();
		case TYPE_LIFT_INFO:		return ProLiftInfo();
		case TYPE_BALANCE_TABLE:	return ProBalanceTable();
		case TYPE_CHIP_ADD_RESOURCE:	return ProChipAddResource();
		case TYPE_NEW_MENU:			return ProNewMenu();
		case TYPE_TUNE_LIST:		return ProTuneList();
		case TYPE_TUNE_EVENT:		return ProTuneEvent();
		case TYPE_ACHIEVE:			return ProAchieve();
		case TYPE_BUILD_LIST:		return ProBuildList();
		case TYPE_RANK_UP:			return ProRankUp();
		case TYPE_GAME_FORM_EVENT:	return ProGameFormEvent();
		case TYPE_LINK_GET:			return ProLinkGet();
		case TYPE_HARVEST_INFO:		return ProHarvestInfo();
		case TYPE_PUMPKIN:			return ProPumpkin();
		case TYPE_FOOD_ADD_EXP:		return ProFoodAddExp();
		case TYPE_BUILD_RANK:		return ProBuildRank();
		case TYPE_LIFT_DETAIL:		return ProLiftDetail();
		case TYPE_SPOT_DICTIONARY:	return ProSpotDictionary();
		case TYPE_NEW_TALK:			return ProNewTalk();
		case TYPE_RANKING:			return ProRanking();
		case TYPE_SEASON_END:		return ProSeasonEnd();
		case TYPE_GOODS_LIST:		return ProGoodsList();
		// Types 58 and 71 have only an Update case; Init and Draw do nothing of their own for
		// them.
		case TYPE_MULTI_FIND_INVENTION:	return ProMultiFindInvention();
		case TYPE_HARVEST_PROCESS:	return ProHarvestProcess();
		case TYPE_CREATE_FOOD:		return ProCreateFood();
		case TYPE_HARVEST_PROCESS_EVENT:	return ProHarvestProcessEvent();
		case TYPE_ALL_INFO:			return ProAllInfo();
		case 64:					return ProCustomerList();
		case TYPE_BUILD_2:			return ProBuild2();
		case TYPE_FIND_PROCESS_SKILL:	return ProFindProcessSkill();
		case TYPE_CHIP_UPDATE_EVENT_2:	return ProChipUpdateEvent2();
		case TYPE_GET_EVENT_2:		return ProGetEvent2();
		case TYPE_CLEAR_POINT:		return ProClearPoint();
		case TYPE_HI_SCORE:			return ProHiScore();
		case TYPE_CONTRACT_END_SORT:	return ProContractEndSort();
		case TYPE_BUILD_LIST_2:		return ProBuildList2();
		case TYPE_BUILD_LIST_PAGE_2:	return ProBuildListPage2();
		case TYPE_HISYO_SELECT:		return ProHisyoSelect();
		}
		return true;
	}

	/** ソフトラベルは上に画面の座標で描く. */
	public override void Draw(Graphics g) {
		// Types with no case here, such as the camera move and the web view, draw only what
		// base.Draw adds.
		switch(type_) {
		case 0:
		case 5:
		case 6:						DrawDialog(g, false);			break;
		case 1:						DrawMainMenu(g);				break;
		case 4:
		case TYPE_HELP_2:			DrawHelp2(g);					break;
		case 7:						DrawNews(g);					break;
		case TYPE_INVENTION:		DrawInvention(g);				break;
		case TYPE_INVENTION_COMPLETE:	DrawInventionComplete(g);		break;
		case TYPE_INVENTION_END:	DrawInventionEnd(g);			break;
		case TYPE_ADVERT:			DrawAdvert(g);					break;
		case TYPE_RACE:				DrawRace(g);					break;
		case 20:					DrawRaceEntrant(g);				break;
		case TYPE_STYLE_SELECT:		DrawStyleSelect(g);				break;
		case TYPE_EQUIP_LIST:		DrawEquipList(g);				break;
		case TYPE_RALLY_ITEM_SELECT:	DrawRallyItemSelect(g);			break;
		case TYPE_RALLY_CEREMONY:	DrawRallyCeremony(g);			break;
		case TYPE_HARVEST_LIST:		DrawHarvestList(g);				break;
		case TYPE_SPONSOR:			DrawSponsor(g);					break;
		case TYPE_CONTRACT_END:		DrawContractEnd(g);				break;
		case TYPE_CONTRACT_EVENT:	DrawContractEvent(g);			break;
		case TYPE_FIND_INVENTION:	DrawFindInvention(g);			break;
		case 31:					DrawAdvertEffect(g);			break;
		case TYPE_CHIP_INFO:		DrawChipInfo(g);				break;
		case TYPE_HOTEL_EXTENSION:	DrawHotelExtension(g);			break;
		case TYPE_CUSTOMER_DETAIL:	DrawCustomerDetail(g);			break;
		case TYPE_FIND_CUSTOMER:	DrawFindCustoemr(g);			break;
		case TYPE_LIFT_INFO:		DrawLiftInfo(g);				break;
		case TYPE_BALANCE_TABLE:	DrawBalanceTable(g);			break;
		case TYPE_CHIP_ADD_RESOURCE:	DrawChipAddResource(g);			break;
		case TYPE_NEW_MENU:			DrawNewMenu(g);					break;
		case TYPE_TUNE_LIST:		DrawTuneList(g);				break;
		case TYPE_TUNE_EVENT:		DrawTuneEvent(g);				break;
		case TYPE_ACHIEVE:			DrawAchieve(g);					break;
		case TYPE_BUILD_LIST:		DrawBuildList(g);				break;
		case TYPE_RANK_UP:			DrawRankUp(g);					break;
		case TYPE_GAME_FORM_EVENT:	DrawGameFormEvent(g);			break;
		case TYPE_LINK_GET:			DrawLinkGet(g);					break;
		case TYPE_HARVEST_INFO:		DrawHarvestInfo(g);				break;
		case TYPE_PUMPKIN:			DrawPumpkin(g);					break;
		case TYPE_FOOD_ADD_EXP:		DrawFoodAddExp(g);				break;
		case TYPE_BUILD_RANK:		DrawBuildRank(g);				break;
		case TYPE_LIFT_DETAIL:		DrawLiftDetail(g);				break;
		case TYPE_SPOT_DICTIONARY:	DrawSpotDictionary(g);			break;
		case TYPE_NEW_TALK:			DrawNewTalk(g);					break;
		case TYPE_RANKING:			DrawRanking(g);					break;
		case TYPE_SEASON_END:		DrawSeasonEnd(g);				break;
		case TYPE_GOODS_LIST:		DrawGoodsList(g);				break;
		case TYPE_HARVEST_PROCESS:	DrawHarvestProcess(g);			break;
		case TYPE_CREATE_FOOD:		DrawCreateFood(g);				break;
		case TYPE_HARVEST_PROCESS_EVENT:	DrawHarvestProcessEvent(g);		break;
		case TYPE_ALL_INFO:			DrawAllInfo(g);					break;
		case 64:					DrawCustomerList(g);			break;
		case TYPE_BUILD_2:			DrawBuild2(g);					break;
		case TYPE_FIND_PROCESS_SKILL:	DrawFindProcessSkill(g);		break;
		case TYPE_CHIP_UPDATE_EVENT_2:	DrawChipUpdateEvent2(g);		break;
		case TYPE_GET_EVENT_2:		DrawGetEvent2(g);				break;
		case TYPE_CLEAR_POINT:		DrawClearPoint(g);				break;
		case TYPE_HI_SCORE:			DrawHiScore(g);					break;
		case TYPE_BUILD_LIST_2:		DrawBuildList2(g);				break;
		case TYPE_BUILD_LIST_PAGE_2:	DrawBuildListPage2(g);			break;
		case TYPE_HISYO_SELECT:		DrawHisyoSelect(g);				break;
		}
		// Screen draws move the origin through DrawWindow; resetting it lets base.Draw put the
		// soft labels in screen coordinates.
		g.SetOrigin(0, 0);
		base.Draw(g);
	}

	public override bool Finish() {
		base.Finish();
		if(type_ == 1) {
			FinishMainMenu();
		} else if(type_ == TYPE_INVENTION) {
			// Only the main menu, research, web view and rally ceremony free anything here; the
			// web plugin created in InitWeb is disposed.
			FinishInvention();
		} else if(type_ == TYPE_WEB) {
			native.WebBoxPlugin.Dispose();
		} else if(type_ == TYPE_RALLY_CEREMONY) {
			resEvent_.Dispose();
		}
		return true;
	}

	/** 上に開いたフォームが閉じたらソフトキーを戻す. */
	public override bool Resume() {
		base.Resume();
		SetTypeSoftLabel();
		return true;
	}

	/** 種類ごとのソフトキー: メニューは セーブ(ウェブ)/戻る, 装備とアイテムは 戻る(1), 他は 戻る(3). */
	void SetTypeSoftLabel() {
		if(type_ == 1) {
			SetSoftLabel(7, 3);
		} else if(type_ == TYPE_EQUIP_LIST || type_ == TYPE_RALLY_ITEM_SELECT) {
			SetSoftLabel(0, 1);
		} else {
			SetSoftLabel(0, 3);
		}
	}

	/**
	 * タッチの値: 0x20000 select_, 0xE0000 value1_, 0x180000 focus_, 0x1A0000 tab_,
	 * 0x1E0000 建設パレットのマス(scrollList_ の選択). タブの他は選んであるものをもう一度押すと決定キー.
	 */
	public override int GetTouchValue(int type, int index) {
		// The high 16 bits pick the field and the low bits are ignored here: 0x20003 masks to
		// 0x20000 and returns select_. The mask needs unchecked because 0xFFFF0000 does not fit in
		// an int.
		switch(type & unchecked((int)0xFFFF0000)) {
		case 0x20000:	return select_;
		case 0xE0000:	return value1_;
		case 0x180000:	return focus_;
		case 0x1A0000:	return tab_;
		case 0x1E0000:	return scrollList_.select_;
		}
		return base.GetTouchValue(type, index);
	}

	public override void SetTouchValue(int type, int value) {
		type &= unchecked((int)0xFFFF0000);
		// The compare runs before the field is set, so touching what is already chosen clicks the
		// decide key. With select_ 2, touch value 2 clicks and keeps 2, while 3 only moves to 3.
		// Tabs never click.
		if(type != 0x1A0000 && GetTouchValue(type, 0) == value) {
			canvas_.KeyClick(1048576);
		}
		switch(type) {
		case 0x20000:	select_ = value;	break;
		case 0xE0000:	value1_ = value;	break;
		case 0x180000:	focus_ = value;		break;
		case 0x1A0000:	tab_ = value;		break;
		case 0x1E0000:	scrollList_.select_ = value;	break;
		default:		base.SetTouchValue(type, value);	break;
		}
	}

	/** AddTouchFullBack の全画面: 押すと右のソフトキー(戻る). */
	public override bool OnTouchEvent(TouchEvent e) {
		// Only the full-screen back area added by AddTouchFullBack is handled here; other
		// components go to the base.
		if(e.component.id != KEY_SOFT2) {
			return base.OnTouchEvent(e);
		}
		// Event type 5 clicks soft key 2's bit; the method returns false for every event on that
		// area.
		if(e.type == 5) {
			canvas_.KeyClick(1 << KEY_SOFT2);
		}
		return false;
	}

	/** セーブ(種類6)の別スレッド. */
	public void Run() {
		// Started by InitSave. It writes text_ and saveState_ from that thread, and saveState_ 2
		// lets ProDialog take input again.
		apdat_.SaveGame(true);
		text_ = LT("セーブしました");
		saveState_ = 2;
	}

	//== 生成

	/** メッセージとボタンのダイアログ. select は始めに選ぶボタン. */
	public static SubForm MakeDialog(string text, string[] buttons = null, int select = 0) {
		// Builds a type 0 form. Null buttons become a single OK. select is stored as given and is
		// only wrapped into range once ProDialog handles a key.
		SubForm form = new SubForm();
		form.text_ = text;
		form.selectButtons_ = buttons != null ? buttons : new string[] { "OK" };
		form.select_ = select;
		return form;
	}

	/** マイメニュー未登録: 閉じるとサイトを開くダイアログ. */
	public static SubForm MakeNoMymenu(string text) {
		SubForm form = MakeDialog(text);
		// The site opens only on the decide key in ProDialog; leaving with soft key 3 pops without
		// opening it.
		form.type_ = 5;
		return form;
	}

	/** カメラ(カーソル)を frame かけて (x, y) へ動かす. */
	public static SubForm CreateMoveCamera(int x, int y, int frame) {
		return new SubForm(TYPE_MOVE_CAMERA) { x_ = x, y_ = y, value1_ = frame };
	}

	public static SubForm CreateWeb(string url) {
		// InitWeb loads text_ as the URL.
		return new SubForm(TYPE_WEB) { text_ = url };
	}

	public static SubForm CreateAppliEnd() {
		// Type 2: its Update removes all forms.
		return new SubForm(2);
	}

	public static SubForm CreateGoTitle() {
		// Type 3: its first Update saves and switches to the title form.
		return new SubForm(3);
	}

	/** 研究一覧. inv を選んだ状態で開く. */
	static SubForm CreateInvention(Invention inv) {
		return new SubForm(TYPE_INVENTION) { inv_ = inv };
	}

	/** 施設一覧の2ページ目: model(ChipModel か LiftModel)の施設を並べ, 選んだものを object_ に返す. */
	static SubForm CreateBuildListPage2(object model) {
		return new SubForm(TYPE_BUILD_LIST_PAGE_2) { object_ = model };
	}

	/** height は1ページの高さ, maxHeight まで文字を並べる. */
	static TextLayout CreateTextLayout(int width, int height, int maxHeight, int color, int lineSpace, string text, bool flush) {
		TextLayout layout = new TextLayout();
		// The layout is sized width by maxHeight; the text is laid out at once only when flush is
		// true.
		layout.SetSize(width, maxHeight);
		layout.SetLineSpace(lineSpace);
		layout.SetColor(color);
		layout.SetText(text);
		if(flush) {
			layout.Flush();
		}
		return layout;
	}

	//== ダイアログ(0), マイメニュー(5), セーブ(6)

	bool ProDialog() {
		// セーブ中はボタンを出さない
		if(saveState_ == 1) {
			return true;
		}
		int num = selectButtons_.Length;
		if(canvas_.CheckKeyRepeat(65536)) {
			// With two buttons, select_ 0 and key 65536 give (0 - 1 + 2) % 2 = 1; key 262144 from
			// 1 gives (1 + 1) % 2 = 0.
			select_ = (select_ - 1 + num) % num;
		}
		if(canvas_.CheckKeyRepeat(262144)) {
			select_ = (select_ + 1) % num;
		}
		if(canvas_.CheckKeyPulse(1048576)) {
			// result_ is set only on decide; leaving with soft key 3 keeps result_ at -1 unless it
			// was set earlier.
			result_ = select_;
			if(type_ == 5) {
				Canvas.OpenBrowser(Config.URL_SITE);
			}
			return Pop();
		}
		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	void InitSave() {
		text_ = LT("セーブ中です");
		selectButtons_ = new string[] { "OK" };
		// saveState_ is set before the thread starts. Set after, it could overwrite the 2 that a
		// fast Run had already written and keep the dialog waiting.
		saveState_ = 1;
		new JThread(this).Start();
	}

	//== タイトルへ戻る(3)

	bool ProGoTitle() {
		// The save runs synchronously in this frame, before the title form takes over.
		apdat_.SaveGame(true);
		return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
	}

	//== ニュース(7)

	bool ProNews() {
		frame_++;
		// Key 65536 goes back a page but not below page 0.
		if(canvas_.CheckKeyRepeat(65536) && 0 < page_) {
			page_--;
		}
		// The decide key, key 262144 or soft key 3 all advance, and the form pops past the last
		// page: with pagesNum_ 3, advancing from page_ 2 gives 3 and closes.
		if(canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyRepeat(262144) || apdat_.IsPushSoftLabel(3)) {
			page_++;
			if(pagesNum_ <= page_) {
				return Pop();
			}
		}
		return true;
	}

	/** 上に記事の絵, 下に1ページ NEWS_LINES 行の本文. */
	void DrawNews(Graphics g) {
		// The window is 196 wide when Jp() is true and 230 otherwise; the clips and the box below
		// follow w.
		int w = Jp() ? 196 : 230;
		DrawWindow(g, w, 173, 0, WINDOW_OFFSET_Y, newsHeadLine_, page_, pagesNum_);
		g.SetClip(10, 22, w - 20, 40);
		// frame_ modulo the sprite set's frame count loops the picture.
		int[][] sprites = resEvent_.seb[0].GetSprites(frame_ % resEvent_.seb[0].GetMaxFrame());
		for(int i = 0; i < sprites.Length; i++) {
			// Sprites whose second value is negative are skipped.
			if(0 <= sprites[i][1]) {
				Lib.DrawSprite(g, resEvent_, sprites[i], 10, 22);
			}
		}
		g.ClearClip();
		apdat_.DrawBox(g, 10, 64, w - 20, 107, false);
		g.SetClip(18, 66, w - 36, 103);
		// Each line is taken as 18 pixels, so page_ 1 draws the text from y 66 - 90 = -24; the
		// clip leaves only that page's five lines visible.
		textLay_.Draw(g, 18, 66 - page_ * NEWS_LINES * 18);
		g.ClearClip();
		GameView.AddTouch(4);
	}

	//== ウェブ

	void InitWeb() {
		native.WebBoxPlugin.Create();
		// The web view covers the whole game area.
		native.WebBoxPlugin.SetViewRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
		native.WebBoxPlugin.LoadUrl(text_);
		native.WebBoxPlugin.SetVisible(true);
	}

	//== カメラ移動

	void InitMoveCamera() {
		// backAlpha_ false keeps the screen behind undimmed while the camera moves.
		backAlpha_ = false;
		int[] cursor = apdat_.frmGame_.GetCursor();
		selectX_ = cursor[0];
		selectY_ = cursor[1];
	}

	bool ProMoveCamera() {
		frame_++;
		// The cursor eases from the saved start toward (x_, y_) over value1_ frames. frame_ is
		// raised first, so the first frame passed is 1.
		apdat_.frmGame_.SetCursor(Graph.Easing(selectX_, x_, value1_, frame_, 80), Graph.Easing(selectY_, y_, value1_, frame_, 80), true);
		// With value1_ 30, frames 1 to 29 return true, and frame 30 sets the cursor once more and
		// pops.
		return frame_ < value1_ || Pop();
	}

	//== 研究

	void InitInvention() {
		List<object> list = new List<object>();
		for(int i = 0; i < apdat_.inventionList_.Length; i++) {
			// Only inventions with find_ 0 are listed.
			if(apdat_.inventionList_[i].find_ == 0) {
				list.Add(apdat_.inventionList_[i]);
			}
		}
		scrollList_ = new ScrollList(list, 4, 32, 1, 0);
		if(inv_ != null) {
			scrollList_.select_ = list.IndexOf(inv_);
			scrollList_.ResetCamera();
		}
	}

	/** 研究ポイントを払い, 空きがあれば研究を始める. */
	bool ProInvention() {
		scrollList_.Update();
		if(canvas_.CheckKeyPulse(1048576)) {
			Invention inv = scrollList_.GetSelectItem<Invention>();
			// A null, running or rank-locked invention ignores the key and shows no message.
			if(inv == null || inv.IsExe() || !inv.CheckRank()) {
				return true;
			}
			// Slots are checked before points, and nothing is paid when either check fails: cost_
			// 50 with 40 points opens the shortage dialog and leaves 40.
			if(apdat_.player_.GetPossibleResearchNum() <= 0) {
				return Push(MakeDialog(LT("これ以上研究できません")));
			}
			if(apdat_.player_.GetResearchPoint() < inv.cost_) {
				return Push(MakeDialog(LT("研究ポイントが足りません")));
			}
			// Points are paid, the research time is reset and the invention is queued before the
			// start form is pushed.
			apdat_.player_.AddResearchPoint(-inv.cost_);
			inv.exeTime_ = 0;
			apdat_.player_.createInvention_.Add(inv);
			return Push(CreateStartInvention(inv));
		}
		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	void DrawInvention(Graphics g) {
		DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("研究"));
		apdat_.DrawBox(g, 10, 36, 203, 131, false);
		scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
		scrollList_.DrawList(g, 12, 37, 1, 37, 211, 129, DrawListBox, true, false, true);
		Invention inv = scrollList_.GetSelectItem<Invention>();
		if(inv != null) {
			// The cost and the current points go as one tab-joined string for the <0> and <1>
			// slots.
			DrawUnderBarText(g, inv.explain_, LT("研究ポイント <0>/<1>", inv.cost_ + "\t" + apdat_.player_.GetResearchPoint()));
		}
	}

	//== 施設一覧の2ページ目

	void InitBuildListPage2() {
		game.map.Map map = (game.map.Map)apdat_.player_.GetCurrentMap();
		List<object> list = new List<object>();
		for(int i = 0; i < map.buildAll_.Count; i++) {
			// Models are matched by reference, so only buildings and lift sets of that exact model
			// object are listed.
			if(map.buildAll_[i].GetModel() == object_) {
				list.Add(map.buildAll_[i]);
			}
		}
		for(int i = 0; i < map.liftSet_.Count; i++) {
			if(map.liftSet_[i].GetModel() == object_) {
				list.Add(map.liftSet_[i]);
			}
		}
		// object_ must be a ChipModel or a LiftModel; anything else fails the LiftModel cast.
		text_ = object_ is ChipModel ? ((ChipModel)object_).GetName() : ((LiftModel)object_).name_;
		// Cleared so that backing out leaves object_ null for the caller; ProBuildListPage2 stores
		// the picked Building or LiftSet here.
		object_ = null;
		scrollList_ = new ScrollList(list, 6, 18, 1, 0);
	}

	bool ProBuildListPage2() {
		scrollList_.Update();
		if(canvas_.CheckKeyPulse(1048576)) {
			object_ = scrollList_.GetSelectItem<object>();
			return Pop();
		}
		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	void DrawBuildListPage2(Graphics g) {
		DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, text_);
		int[] wp = apdat_.DrawBox(g, 10, 39, 203, 113, false);
		// The scroll bar sits 2 pixels right of the box, using the x, y, width and height that
		// DrawBox returns.
		scrollList_.DrawScrollBar(g, wp[0] + wp[2] + 2, wp[1], wp[3], true, true);
		scrollList_.DrawList(g, 12, 41, 1, 41, 221, 111, DrawBuildListBox, false, false, true);
		DrawBottomText(g, LT("タッチで施設へ移動"), 224, 173);
	}

	/** 施設一覧の1行: {ChipModel, {数, 維持費}, LiftModel}, Building, LiftSet. */
	int[] DrawBuildListBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1) {
		int w = 199;
		int h = 16;
		string name;
		// num stays -1 for a Building or LiftSet row, so the count column is drawn only for the
		// summary row.
		int num = -1;
		int cost;
		if(obj is object[]) {
			object[] os = (object[])obj;
			ChipModel model = (ChipModel)os[0];
			int[] p = (int[])os[1];
			// A summary row with no ChipModel takes its name from the LiftModel in slot 2.
			name = model != null ? model.GetName() : ((LiftModel)os[2]).name_;
			num = p[0];
			cost = p[1];
		} else if(obj is Building) {
			ChipModel model = ((Building)obj).GetModel();
			name = model.GetName();
			cost = model.GetRunningCost();
		} else {
			LiftSet set = (LiftSet)obj;
			name = set.GetModel().name_;
			cost = set.GetRunningCost();
		}
		if(select) {
			g.SetColor(AppData.COLOR_COMMAND_BG);
			g.FillRect(x, y, w, h);
		}
		g.SetColor(AppData.COLOR_FONT_BLACK);
		g.DrawString(name, x + 5, y + 2);
		if(0 <= num) {
			g.DrawString("" + num, x + 135, y + 2, 4);
		}
		g.DrawString(Lib.CommaMoney(cost), x + 193, y + 2, 4);
		g.SetColor(62, 67, 75);
		g.FillRect(x, y + h + 1, w, 1);
		// Returns the row size, 199 by 16, to the list.
		return new int[] { w, h };
	}

	//== 秘書選択

	void InitHisyoSelect() {
		list_ = new List<object>();
		for(int i = 0; i < apdat_.hisyoList_.Length; i++) {
			Hisyo hisyo = apdat_.hisyoList_[i];
			// Only secretaries with find_ 0 are listed.
			if(hisyo.find_ != 0) {
				continue;
			}
			if(hisyo.use_ == 0) {
				// focus_ starts on the one with use_ 0; if several match, the last one wins, and
				// with none it stays 0. The list must not be empty, because ProHisyoSelect takes
				// focus_ modulo its count.
				focus_ = list_.Count;
			}
			list_.Add(hisyo);
		}
	}

	bool ProHisyoSelect() {
		if(canvas_.CheckKeyRepeat(65536)) {
			focus_ = (focus_ - 1 + list_.Count) % list_.Count;
		}
		if(canvas_.CheckKeyRepeat(262144)) {
			focus_ = (focus_ + 1) % list_.Count;
		}
		Hisyo select = (Hisyo)list_[focus_];
		// The focused secretary is marked seen every frame, even if the screen is left without
		// deciding.
		select.new_ = 1;
		if(canvas_.CheckKeyPulse(1048576)) {
			// Decide sets every secretary to use_ 1 and then the chosen one to 0, so exactly one
			// is in use afterwards.
			for(int i = 0; i < apdat_.hisyoList_.Length; i++) {
				apdat_.hisyoList_[i].use_ = 1;
			}
			select.use_ = 0;
			return Pop();
		}
		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}

	void DrawHisyoSelect(Graphics g) {
		// The page indicator shows focus_ + 1 of the list size, for example 2/5.
		DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("秘書"), focus_, list_.Count);
		Hisyo hisyo = (Hisyo)list_[focus_];
		apdat_.DrawBox(g, 10, 24, 203, 131, false);
		g.SetColor(AppData.COLOR_FONT_BLACK);
		g.DrawString(hisyo.name_, 112, 28, 2);
		if(hisyo.use_ == 0) {
			DrawMark(g, 171, 26, LT("選択中"), true);
		}
		apdat_.resHisyo_.DrawSeb(g, 112, 104, hisyo.jumpSeb_);
		int[] board = DrawBoard(g, 12, 110, 0, 199);
		g.SetColor(255, 255, 255);
		Lib.DrawString2(g, hisyo.explain_, board[0] + board[2] / 2, board[1] + board[3] / 2, 34, 3);
		DrawDecideButton(g, LT("決定"), 112, 175, true, true, true, Click(20, 1, 1));
	}

	//== 描画とタッチの共通処理

	/** backAlpha_ なら後ろを暗くする. */
	void DrawWindow(Graphics g, int w, int h, int x, int y, string title) {
		apdat_.DrawWindow(g, w, h, x, y, title, backAlpha_, true, true);
	}

	/**
	 * ページのあるウィンドウ: 左右の矢印とページ数.
	 * DrawWindowLRTouch_ が立っていればウィンドウの左右半分もページ送りのタッチにする.
	 */
	void DrawWindow(Graphics g, int w, int h, int x, int y, string title, int page, int pageMax) {
		DrawWindow(g, w, h, x, y, title);
		if(DrawWindowLRTouch_) {
			// The flag is cleared when used, so the half-window touches are added only once for
			// each time it is set.
			DrawWindowLRTouch_ = false;
			AddTouch(g, 0, 0, w / 2, h, Click(16, 1, 1));
			AddTouch(g, w / 2, 0, w / 2, h, Click(18, 1, 1));
		}
		// With one page or none, no arrows or page count are drawn.
		if(pageMax <= 1) {
			return;
		}
		DrawLRArrow(g, -4, h / 2, w + 8);
		g.SetColor(255, 255, 255);
		g.DrawString((page + 1) + "/" + pageMax, w - 8, 4, 4);
	}

	/** 画面下の一行. */
	void DrawBottomText(Graphics g, string text, int w, int h) {
		g.SetColor(AppData.COLOR_FONT_BLACK);
		g.DrawString(text, w / 2, h - 16, 2);
	}

	/** 左右キー(16, 18)の矢印. */
	void DrawLRArrow(Graphics g, int x, int y, int w) {
		DrawLRPanel(g, x, y, w, 16, 18, 1);
	}

	/** x と x + w に左右のボタン; タッチで leftKey / rightKey 番のキーを押す. frame はボタンの絵. */
	void DrawLRPanel(Graphics g, int x, int y, int w, int leftKey, int rightKey, int frame) {
		// frame * 2 and frame * 2 + 1 pick the left and right pictures.
		apdat_.resCom_.DrawSeb(g, x, y, 3, frame * 2);
		apdat_.resCom_.DrawSeb(g, x + w, y, 3, frame * 2 + 1);
		// Each button gets a 24 by 24 touch square centred on it.
		AddTouch(g, x - 12, y - 12, 24, 24, Click(leftKey, 1, 1));
		AddTouch(g, x + w - 12, y - 12, 24, 24, Click(rightKey, 1, 1));
	}

	/**
	 * 幅 w の文字の枠 (中央 x, 上端 y); anchor は文字の揃え. select なら明るい枠.
	 * active なら touch を出す (null なら出さない).
	 */
	void DrawSelectBox(Graphics g, string text, int x, int y, int w, int anchor, bool active, bool select, TouchArea touch) {
		apdat_.DrawBox(g, x - w / 2, y, w, 20, !select);
		g.SetColor(active ? AppData.COLOR_FONT_BLACK : AppData.COLOR_FONT_GRAY);
		g.DrawString(text, x, y + 3, anchor);
		if(active && touch != null) {
			AddTouch(g, x - w / 2, y, w, 20, touch);
		}
	}

	void DrawMenuFont(Graphics g, string text, int x, int y, bool focus, int anchor) {
		g.SetColor(focus ? AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB(255, 255, 255));
		g.DrawString(text, x, y, anchor);
	}

	/**
	 * 縦のスクロールバー: num 個のうち view 個を表示, 位置は touchType の値.
	 * バーのタッチで key のキーを押す.
	 */
	void DrawScroll(Graphics g, int x, int y, int h, int num, int view, int touchType, int key) {
		int pos = GetTouchValue(touchType, 0);
		g.SetColor(91, 138, 204);
		g.FillRect(x, y, 4, h);
		g.SetColor(255, 255, 255);
		// The thumb offset is h * pos / num and its length h * view / num: h 100, num 10, view 4
		// and pos 3 give a thumb at y + 30, 40 pixels long. num must be above 0.
		g.FillRect(x, y + h * pos / num, 4, h * view / num);
		// key is a bit mask; Log2 turns it into the key number that Click takes, so 1 << 20
		// becomes 20.
		AddTouch(g, x - 6, y, 16, h, Click(System.Numerics.BitOperations.Log2((uint)key), 1, 1));
	}

	/** select_ を num 個のうち view 個ずつ, 上下左右キーで回す. */
	void ScrollControl(int num, int view) {
		// count is the number of top positions: num 10 and view 4 give 7, so select_ runs from 0
		// to 6 and wraps from 0 to 6. num must be at least view.
		int count = num - view + 1;
		if(canvas_.CheckKeyRepeat(131072) || canvas_.CheckKeyRepeat(65536)) {
			select_ = (select_ - 1 + count) % count;
		}
		if(canvas_.CheckKeyRepeat(524288) || canvas_.CheckKeyRepeat(262144)) {
			select_ = (select_ + 1) % count;
		}
	}

	/** 横にずれて出てくるウィンドウ; 中の左上の座標と大きさを返す. */
	int[] DrawMoveWindow(Graphics g, string title, int x, int w, int h, bool back, int pos = 0) {
		return DrawMoveWindow(g, title, x, w, h, 1, 1, back, pos);
	}

	/** frame / maxFrame で右から入ってくる. back なら後ろを暗くする. pos 1 は1段下に出す. */
	int[] DrawMoveWindow(Graphics g, string title, int x, int w, int h, int frame, int maxFrame, bool back = false, int pos = 0) {
		if(back) {
			Lib.FillFade(g, 5, 10);
		}
		// The window eases from the right edge of the game area to x over maxFrame frames; pos 1
		// shifts it down by its own height.
		DrawWindow(g, w, h, Graph.Easing(view_.GetGameWidth(), x, maxFrame, frame, 100), WINDOW_OFFSET_Y + pos * h, title);
		// Returns the origin that DrawWindow left set, as the window's inner top-left.
		return new int[] { g.GetOriginX(), g.GetOriginY(), w, h };
	}

	/** 他のタッチの裏の全画面: 戻る. */
	void AddTouchFullBack() {
		GameView.AddTouch(KEY_SOFT2);
	}

	/** イベント id を実行する; 実行中なら true. */
	bool ExeEvent(int id) {
		// The event runs with no character, 0 and an empty string.
		return apdat_.eventList_[id].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
	}

	/** 施設一覧(44)の全施設. */
	List<object> he() {
		// Copies every building of the current map, which must be a game.map.Map.
		game.map.Map map = (game.map.Map)apdat_.player_.GetCurrentMap();
		List<object> list = new List<object>();
		for(int i = 0; i < map.buildAll_.Count; i++) {
			list.Add(map.buildAll_[i]);
		}
		return list;
	}

	/** 資源加工(60)の一覧: 渡された資源, なければ加工できる資源. */
	List<object> hk() {
		List<object> list = new List<object>();
		if(harvestList_ != null) {
			// A list given through harvestList_ takes precedence and is copied, so the screen's
			// list does not share the field's list.
			list.AddRange(harvestList_);
			return list;
		}
		for(int i = 0; i < apdat_.harvestList_.Length; i++) {
			if(apdat_.harvestList_[i].IsCreateOk()) {
				list.Add(apdat_.harvestList_[i]);
			}
		}
		return list;
	}
}
}
