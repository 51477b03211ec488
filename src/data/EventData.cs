/*
 * Holds one scripted game event loaded from data and decides when it fires and what it does.
 * AlreadyTermCount caches counts from the game state in static fields, and Term then checks an
 * event's condition script against those counts and the live state, so AlreadyTermCount must run
 * first for the counts to be current. ExeAutoEvent, StartEvent and ExeTutorial apply the run
 * limit, increment exeNum_ and create a DelayEvent. The static ExeEvent then walks that event's
 * move script, changing game state and returning one SubForm per call until the script ends. Only
 * exeNum_ is saved and loaded, so run counts are the only per-event state that persists.
 */
using Talk = data.Talk;
using System.Collections.Generic;
using Math = System.Math;

using java.io;

using kairo.unity;
using kairo.unity.util;
using UnityEngine;

using game;
using game.map;
using ext.util;
using form;
using java.util;
using kairo.common.cfg;
using kairo.unity.ui;
using main;
using kairo.common;

namespace data
{
	/// <summary>
	/// イベント情報クラス
	/// </summary>
	public class EventData : BaseData
	{

		/// <summary>
		/// イベントID
		/// </summary>
		public const int EV_FIRST_TALK = 0;
		public const int EV_RALLY_ENTRY_GUIDE = 1;
		public const int EV_CONTRACT_END = 2;
		public const int EV_PRESENT_SAMPLE = 3;
		public const int EV_NOT_INTEREST_GUEST = 4;
		public const int EV_INTEREST_50_OVER = 5;
		public const int EV_RESERVE_GUEST = 7;
		public const int EV_FIRST_GUEST = 9;
		public const int EV_FIRST_FALL_DOWN = 10;
		public const int EV_MENU_OPEN = 12;
		// 左メニューを開かせる時
		public const int EV_SPONSOR_OPEN = 13;
		public const int EV_ADVERT_OPEN = 14;
		public const int EV_TOUCH_TUNE_SHOP = 15;
		public const int EV_TOUCH_RENTAL_SHOP = 16;
		public const int EV_TOUCH_GOODS_SHOP = 17;
		public const int EV_TOUCH_FOOD_SHOP = 18;
		public const int EV_TOUCH_BUILD = 19;
		public const int EV_TOUCH_LIFT_LANDING = 20;
		public const int EV_SUMMER_SKI = 21;
		public const int EV_FIRST_GET_BORD = 22;
		public const int EV_FIRST_GET_SLED = 23;
		public const int EV_RALLY_RESULT = 24;
		public const int EV_RALLY_VICTORY = 25;
		public const int EV_RALLY_WIN = 26;
		public const int EV_RALLY_LOSE = 27;
		public const int EV_BUILD_CONGESTION = 28;
		public const int EV_COLD_ROOM = 29;
		public const int EV_MOVE_BUILD_COMPATI = 30;
		public const int EV_NEXT_SPONSOR = 31;
		public const int EV_FIRST_PLAY_END = 32;
		public const int EV_FIRST_OPEN_BUILD = 33;
		public const int EV_GET_ATM = 34;
		public const int EV_FIRST_RALLY_SELECT = 35;
		public const int EV_FIRST_RALLY_START = 36;
		public const int EV_NEXT_SPONSOR_2 = 37;
		public const int EV_PUMPKIN_GREETING = 38;
		public const int EV_PUMPKIN_SPECIAL_GREETING = 39;
		public const int EV_PUMPKIN_BUY = 40;
		public const int EV_PUMPKIN_END = 41;
		public const int EV_FIRST_BUILD_LIFT = 42;
		public const int EV_FIRST_SOLD_OUT = 43;
		public const int EV_FIRST_DEVELOP = 44;
		public const int EV_FIRST_PROCESS_MATERIAL_ADD = 46;
		public const int EV_PROCESS_MATERIAL_ADD = 47;
		public const int EV_OPEN_NIGHT = 48;
		public const int EV_FIRST_OPEN_RESEARCH = 49;
		public const int EV_ENDING_TALK = 50;
		public const int EV_ENDING_HIGH_SCORE = 51;
		public const int EV_ENDING_LOW_SCORE = 52;
		public const int EV_WAIRO_BUY_CLOTH = 53;
		public const int EV_WAIRO_FIRST_WELCOME = 54;
		public const int EV_WAIRO_WELCOME = 55;
		public const int EV_WAIRO_LEAVING = 56;
		public const int EV_CAPTURE_REWARD = 57;
		public const int EV_WAIRO_EXP_HIGH_SPEED = 58;
		public const int EV_WAIRO_EXP_CHIP = 59;
		public const int EV_WAIRO_EXP_CLOTH = 60;
		public const int EV_FIRST_GET_WAIRO_TICKET = 61;
		public const int EV_GET_WAIRO_TICKET = 62;
		public const int EV_HISYO_CHANGE_CLOTH = 63;
		public const int EV_WAIRO_EXP_HOTEL_CHIP = 64;


		/// <summary>
		/// スクリプト種類
		/// </summary>
		public const int EVENT_TYPE_TALK = 0;
		/// <summary>
		/// Each value is matched against the first element of a move-script line in the static
		/// ExeEvent; the remaining elements of that line are its operands.
		/// </summary>
		public const int EVENT_TYPE_DELAY = 1;
		public const int EVENT_TYPE_NEWS = 2;
		public const int EVENT_TYPE_EV_MSG = 3;
		public const int EVENT_TYPE_FIND_RALLY = 4;
		public const int EVENT_TYPE_FIND_SPONSOR = 5;
		public const int EVENT_TYPE_GET = 6;
		public const int EVENT_TYPE_FIND_CUSTOMER = 7;
		public const int EVENT_TYPE_FIND_CUSTOMER_GROUP = 8;
		public const int EVENT_TYPE_FIND_INVENTION = 9;
		public const int EVENT_TYPE_FIND_ACHIEVE = 10;
		public const int EVENT_TYPE_FAN_ADD = 11;
		public const int EVENT_TYPE_SKI = 12;
		public const int EVENT_TYPE_OPEN_RANKUP = 13;
		public const int EVENT_TYPE_WALL_DOOR = 14;
		public const int EVENT_TYPE_FIND_LIFT = 15;
		public const int EVENT_TYPE_LINK_START = 16;
		public const int EVENT_TYPE_LINK_END = 17;
		public const int EVENT_TYPE_FIND_AD = 18;
		public const int EVENT_TYPE_ADD_CONTRACT = 19;
		public const int EVENT_TYPE_SPONSOR_SUPPORT = 20;
		public const int EVENT_TYPE_PUMPKIN_POPUP = 21;
		public const int EVENT_TYPE_PUMPKIN_VISIT = 22;
		public const int EVENT_TYPE_PUMPKIN_ITEM = 23;
		public const int EVENT_TYPE_BUILD_LIFT_NUM = 24;
		public const int EVENT_TYPE_FIND_INVENTION_2 = 25;
		public const int EVENT_TYPE_FEVER = 26;
		public const int EVENT_TYPE_OPEN_DEVELOP = 27;
		public const int EVENT_TYPE_MULTI_FIND_INVENTION = 28;
		public const int EVENT_TYPE_SPONSOR_RANDOM_SUPPORT = 29;
		public const int EVENT_TYPE_PROCESS_SKILL = 30;
		public const int EVENT_TYPE_MOVE_DEVELOP_CAMERA = 31;
		public const int EVENT_TYPE_OPEN_SHOP_UPDATE = 32;
		public const int EVENT_TYPE_OPEN_NIGHT = 33;
		public const int EVENT_TYPE_MOVE_TO_PISTE_TYPE = 34;
		public const int EVENT_TYPE_ENDING = 35;
		public const int EVENT_TYPE_SHOW_RANKUP = 36;
		public const int EVENT_TYPE_RESEARCH_ADD = 37;
		public const int EVENT_TYPE_FEVER_ONLY = 38;
		public const int EVENT_TYPE_CAPTURE = 39;


		/// <summary>
		/// 必要条件
		/// </summary>
		public const int TERM_MOVE_EVENT = 0;
		/// <summary>
		/// Each value is matched against the first element of a condition-script line in Term;
		/// lines are checked in order, and a failing line makes Term return false.
		/// </summary>
		public const int TERM_YEAR = 1;
		public const int TERM_MONTH = 2;
		public const int TERM_HOUR = 3;
		public const int TERM_MONEY = 4;
		public const int TERM_RALLY_CLEAR_NUM = 5;
		public const int TERM_RALLY_CLERA = 6;
		public const int TERM_SPONSOR = 7;
		public const int TERM_ADVERT = 8;
		public const int TERM_FAN = 9;
		public const int TERM_PIONEER_NUM = 10;
		public const int TERM_RALLY_ITEM = 11;
		public const int TERM_INVENTION_OK = 12;
		public const int TERM_INVENTION = 13;
		public const int TERM_INVENTION_NUM = 14;
		public const int TERM_SEASON = 15;
		public const int TERM_BUILD_BEFORE = 16;
		public const int TERM_BUILD_AFTER = 17;
		public const int TERM_SPONSOR_CONTRACT = 18;
		public const int TERM_HARVEST = 19;
		public const int TERM_ACHIEVE = 20;
		public const int TERM_NOT_ACHIEVED = 21;
		public const int TERM_NOT_MOVE_EVENT = 22;
		public const int TERM_BUILD_NUM = 23;
		public const int TERM_HOTEL_BUILD_NUM = 24;
		public const int TERM_PISTE_BUILD_NUM = 25;
		public const int TERM_MOMENT = 26;
		public const int TERM_FOOD = 27;
		public const int TERM_RANK = 28;
		public const int TERM_POPULAR = 29;
		public const int TERM_MOOD = 30;
		public const int TERM_TERM_PIONEER_RATIO = 31;
		public const int TERM_RANKING = 32;
		public const int TERM_SPOT = 33;
		public const int TERM_FALL_DOWN_COUNT = 34;
		public const int TERM_BUILD_AFTER_TIME = 35;
		public const int TERM_HOTEL_BUILD_ALL_NUM = 36;



		/// <summary>
		/// 1回招生成功フラグ
		/// </summary>
		public sbyte oneLimit_;

		/// <summary>
		/// 成立条件スクリプト
		/// </summary>
		public int[][] termScript_;

		/// <summary>
		/// 移動スクリプト
		/// </summary>
		public int[][] moveScript_;

		/// <summary>
		/// Shared by every event and filled only while loading the record whose id_ is 0.
		/// EVENT_TYPE_FIND_CUSTOMER_GROUP reads its group title from here by index.
		/// </summary>
		public static string[] EXT_TEXTS;

		/// <summary>
		/// 実行された回数
		/// </summary>
		public int exeNum_;


		/// <summary>
		/// Move-script types in this list are collected between EVENT_TYPE_LINK_START and
		/// EVENT_TYPE_LINK_END and shown together as one combined form instead of being run one at
		/// a time.
		/// </summary>
		private static int[] LINK_EVENT = { 
			EVENT_TYPE_GET
			, EVENT_TYPE_FIND_INVENTION
			, EVENT_TYPE_SKI
			, EVENT_TYPE_FIND_AD
			, EVENT_TYPE_FIND_LIFT
			, EVENT_TYPE_WALL_DOOR
		};

		/// <summary>
		/// Static so that consecutive talk lines can be gathered into one list before a single talk
		/// form is built; it is set back to null once that form is created.
		/// </summary>
		private static List<Talk.Obj> talkList_;


		/// <summary>
		///  事前計算
		/// </summary>
		public static int	alreadyRallyClearNum_;
		public static bool	alreadyRallyAllClear_;
		private static int	alreadySponsorNum_;
		public static int	alreadySponsorFriendMaxNum_;
		public static bool	alreadySponsorFriendMaxAll_;
		private static bool	alreadyInventionOk_;
		public static int	alreadyInventionNum_;
		public static bool	alreadyInventionAll_;
		/// <summary>
		/// Build counts per model id, per hotel build type and per piste build type. They are
		/// allocated on the first AlreadyTermCount call and zeroed and recounted on each later
		/// call.
		/// </summary>
		private static int[] alreadyAllModelNum_;
		private static int[] alreadyHotelModelNum_;
		private static int[] alreadyPisteModelNum_;
		/// <summary>
		/// -1 means no hour has been recorded yet, so the first AlreadyTermCount call only stores
		/// the hour and does not report an hour change.
		/// </summary>
		private static int	alreadyMomenOldHour_ = -1;
		private static bool	alreadyMomen_ = false;
		public static int	alreadyCustomerFindNum_;
		public static bool	alreadyCustomerFindAll_;
		public static int	alreadyAchieveNum_;
		public static bool	alreadyAchieveAll_;
		public static int	alreadyFoodFindNum_;
		public static bool	alreadyPumpkinOk_;
		public static int	alreadyHotelAddCount_;
		public static int	alreadySpotMoveNum_;

		/// <summary>
		/// ロード
		/// </summary>
		public override void DataLoad(StringArrayStream sa)
		{
			// The app data instance is static and fetched lazily here, so the static ExeEvent,
			// Term and AlreadyTermCount depend on at least one record having been loaded.
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			// Fields are read in a fixed order (id, run-limit byte, condition script, move
			// script), and this order must match the layout of the data stream.
			id_ = sa.GetInt();
			oneLimit_ = sa.GetByte();
			termScript_ = sa.GetDoubleArray();
			moveScript_ = sa.GetDoubleArray();
			if (id_ == 0) {
				// Only the record with id 0 carries the extra text array. Each entry is replaced
				// by its translation through Language.LT.
				EXT_TEXTS = sa.GetStringArray(true);
				for (int i = 0; i < EXT_TEXTS.Length; i++) {
					EXT_TEXTS[i] = Language.LT(EXT_TEXTS[i],string.Empty);
				}
			}
		}

		/// <summary>
		/// 新規プレイ
		/// </summary>
		public override void NewGame()
		{
			// Clears the run count, so one-time events can fire again in a new game.
			exeNum_ = 0;
		}

		/// <summary>
		/// イベントがあるかチェック
		/// </summary>
		public bool CheckEvent()
		{
			// Returns true once the event has run at least once. TERM_MOVE_EVENT in Term relies on
			// this.
			return 0 < exeNum_;
		}

		/// <summary>
		/// 自動的なイベント作成
		/// </summary>
		/// <returns>The auto event.</returns>
		/// <param name="exe">If set to <c>true</c> exe.</param>
		public DelayEvent ExeAutoEvent(bool exe)
		{
			// Same as the two-argument overload with the condition check turned on.
			return ExeAutoEvent(exe, true);
		}

		/// <summary>
		/// 自動的なイベント作成
		/// </summary>
		/// <returns>The auto event.</returns>
		/// <param name="exe">If set to <c>true</c> exe.</param>
		/// <param name="term">If set to <c>true</c> term.</param>
		public DelayEvent ExeAutoEvent(bool exe, bool term)
		{
			// フラグ成立
			if (exe == false) {
				// The caller's own trigger flag is checked first, so a false flag returns null
				// without evaluating the condition script.
				return null;
			}
			// 1回制限で、既実行済み
			if (oneLimit_ == 0 && 0 < exeNum_) {
				// An oneLimit_ of 0 limits the event to a single run, so any earlier run blocks
				// it. Other values allow repeated runs.
				return null;
			}
			// 必要条件成立
			if (term && !Term(termScript_) ) {
				// Passing term as false skips the condition script entirely. Term also returns
				// false for a null or empty script, so an event without conditions can only fire
				// this way.
				return null;
			}
			// OK
			++exeNum_;
			DelayEvent ret = new DelayEvent(id_);
			return ret;
		}


		/// <summary>
		/// 様々なイベント成功
		/// </summary>
		/// <returns><c>true</c>, if event was exeed, <c>false</c> otherwise.</returns>
		public bool StartEvent(int charType, int charIndex, string rep)
		{
			// 1回制限で、既実行済み
			if (oneLimit_ == 0 && 0 < exeNum_) {
				return false;
			}
			++exeNum_;

			// 独自スクリプトを実行
			DelayEvent de = new DelayEvent(id_, charType, charIndex, rep);
			// Inserted at index 0, so this event goes ahead of the events already queued in the
			// player's delay stock.
			apdat_.player_.delayEventStock_.InsertElementAt(de, 0);
			return true;
		}


		/// <summary>
		/// イベント即時実行
		/// </summary>
		public bool ExeEvent(int charType = Talk.CHAR_NONE, int charIndex = 0, string rep = "")
		{
			// Runs the event at once rather than queuing it. The defaults give no speaking
			// character and an empty replacement string.
			return ExeTutorial(charType, charIndex, rep);
		}


		/// <summary>
		/// チュートリアル起動
		/// </summary>
		/// <returns><c>true</c>, if tutorial was exeed, <c>false</c> otherwise.</returns>
		/// <param name="charType">Char type.</param>
		/// <param name="charIndex">Char index.</param>
		/// <param name="rep">Rep.</param>
		public bool ExeTutorial(int charType, int charIndex, string rep)
		{
			// 1回制限で、既実行済み
			if (oneLimit_ == 0 && 0 < exeNum_) {
				return false;
			}
			++exeNum_;

			// 独自スクリプトを実行
			DelayEvent ev = new DelayEvent(id_, charType, charIndex, rep);
			// Calls the static ExeEvent with delay off until it returns null, pushing each form it
			// returns. With delay off, delay lines are skipped, so the whole move script is
			// processed in this one loop.
			while (true) {
				SubForm f = ExeEvent(ev, false);
				if (f != null) {
					apdat_.Push(f);
				} else {
					break;
				}
			}
			return true;
		}


		/// <summary>
		/// イベントを移動開始する
		/// </summary>
		/// <param name="ev">Ev.</param>
		public static SubForm ExeEvent(DelayEvent ev, bool delay)
		{

			// ディレイを進める
			if (delay) {
				// Each call with delay on counts one frame down. Clamping at zero keeps a negative
				// frame count from building up.
				--ev.delayFrame_;
			}
			if (ev.delayFrame_ < 0) {
				ev.delayFrame_ = 0;
			}

			// 処理中イベントが無い、delay中
			if (ev.active_ == 1 || 0 < ev.delayFrame_) {
				return null;
			}
			// 移動
			string	repP = ev.repParam_;
			// Operates on the event whose id is stored in the DelayEvent, not on an instance, so
			// its state lives entirely in ev (exeLine_, delayFrame_, active_).
			int[][] s = apdat_.eventList_[ev.eventID_].moveScript_;
			int		scrNum = -1, scrLine = -1;
			List<int[]> link_stock = null;
			try {
				// exeLine_ is advanced before each line is handled. When a line returns a form,
				// the next call resumes at the following line, and the script runs one form per
				// call.
				while (ev.exeLine_ < s.Length) {
					int[] scr = s[ev.exeLine_];
					int num = scr[0];
					scrNum = num; scrLine = ev.exeLine_;
                    ++ev.exeLine_;
					// リンクイベント化
					if (link_stock != null && System.Linq.Enumerable.Contains(LINK_EVENT, num) ){
						link_stock.Add(scr);
						continue;
					}
					// 会話
					if (num == EVENT_TYPE_TALK) {
						if ( talkList_ == null) {
							talkList_ = new List<Talk.Obj>();
						}
						int plus = 0;
						// The optional third element is passed to the talk object as an extra
						// value and defaults to 0.
						if ( 2 < scr.Length) {
							plus = scr[2];
						}
						talkList_.Add( apdat_.talkList_[scr[1]].GetTalkObj(ev.charType_, ev.charIndex_, repP, null, plus));
						// 次のスクリプトが会話じゃ無ければ、生成する
						if ( ev.exeLine_ < s.Length && 0 == s[ev.exeLine_][0]) {
							continue;
						}
						SubForm tf = SubForm.CreateNewTalk(talkList_);
						talkList_ = null;
						return tf;
					// ディレイ
					} else if (num == EVENT_TYPE_DELAY) {
						// A delay only takes effect when processing with delay on. It sets the
						// wait in frames and stops here, and ExeEvent resumes after it once the
						// count reaches zero.
						if (delay) {
							ev.delayFrame_ = scr[1];
							return null;
						}
					// ニュース
					} else if (num == EVENT_TYPE_NEWS) {
						// The news entry is logged with the replacement text before its form is
						// returned.
						apdat_.newsList_[scr[1]].SaveLog(repP);
						return SubForm.MakeNews(scr[1], repP);
					// イベントメッセージ
					} else if (num == EVENT_TYPE_EV_MSG) {
						return SubForm.MakeEvent(apdat_.evMessageList_[scr[1]], repP);
					// ラリー発見
					} else if (num == EVENT_TYPE_FIND_RALLY) {
						RallyData rld = apdat_.rallyDataList_[scr[1]];
						// Setting find_ to 0 marks the entry as found. The same convention is used
						// for sponsors, customers, inventions, achievements, adverts, ski items
						// and pumpkin items below.
						rld.find_ = 0;	// 見つけた
						// 画面表示しない
						if (2 < scr.Length && scr[2] == 0) {
							continue;
						}
						return SubForm.MakeEvent(apdat_.evMessageList_[16], rld.name_);
					// スポンサー発見
					} else if (num == EVENT_TYPE_FIND_SPONSOR) {
						Sponsor sp = apdat_.sponsorList_[scr[1]];
						sp.find_ = 0;	// 見つけた
						return SubForm.MakeEvent(apdat_.evMessageList_[14], sp.name_);
					// ゲット
					} else if (num == EVENT_TYPE_GET) {
						// GetScriptToGet returns null for an unknown kind. In that case no form is
						// shown and execution moves on to the next line.
						int[] a = GetScriptToGet(scr, 0);
						if ( a != null) {
							return SubForm.CreateGetEvent(a);
						}
					// お客様発見
					} else if (num == EVENT_TYPE_FIND_CUSTOMER || num == EVENT_TYPE_FIND_CUSTOMER_GROUP) {
						// A single-find line lists customer ids from index 1. The group form puts
						// a text index at 1 and the ids from 2.
						int offSet = 1;
						string multiTitle = string.Empty;
						List<Customer> multiList = new List<Customer>();
						if ( num == EVENT_TYPE_FIND_CUSTOMER_GROUP) {
							multiTitle = EXT_TEXTS[scr[1]];
							offSet = 2;
						}
						for (int i = offSet; i < scr.Length; i++) {
							Customer c = apdat_.customerList_[scr[i]];
							// Customers with noUse_ of 0 are logged and left out of the list, so a
							// line made only of such ids still returns a form with an empty list.
							if (c.noUse_ == 0) {
								kairo.unity.util.Log.Info("[ 使用不可が呼ばれました:"+scr[i]+" ]");
								continue;
							}
							c.find_ = 0;
							multiList.Add(c);
						}
						return SubForm.CreateFindCustoemr(multiList, multiTitle);
					// 面白体験発見
					} else if (num == EVENT_TYPE_FIND_INVENTION) {
						apdat_.inventionList_[scr[1]].find_ = 0;
						// The optional third element chooses the list id for the invention form
						// and defaults to 1.
						int listId = 1;
						if (2 < scr.Length) {
							listId = scr[2];
						}
						return SubForm.CreateFindInvention(apdat_.inventionList_[scr[1]], listId, 0);
					// 成果発見
					} else if (num == EVENT_TYPE_FIND_ACHIEVE) {
						apdat_.achieveList_[scr[1]].find_ = 0;
					// ファン増やす
					} else if (num == EVENT_TYPE_FAN_ADD) {
						int[][] fanUp = JTool.MakeArray<int[][]>(new int[]{Customer.AGE_LIST.Length, Customer.GENDER_LIST.Length});
						// A three-element line applies scr[2] to every age and gender cell.
						// Otherwise the line holds triples of (age index, gender index, amount)
						// from index 1; for example, {11, 0, 1, 5, 2, 0, 3} sets fanUp[0][1] to 5
						// and fanUp[2][0] to 3, and other cells keep their initial value.
						if ( scr.Length == 3) {
							for (int i0 = 0; i0 < fanUp.Length; i0++) {
								for (int i1 = 0; i1 < fanUp[i0].Length; i1++) {
									fanUp[i0][i1] = scr[2];
								}
							}
						} else {
							for (int i = 1; i < scr.Length; i+=3) {
								int i0 = scr[i+0];
								int i1 = scr[i+1];
								int fan = scr[i+2];
								fanUp[i0][i1] = fan;
							}
						}
						return SubForm.CreateAddFan(fanUp);
					// スキー発見
					} else if (num == EVENT_TYPE_SKI) {
						int[] e = null;
						// Every listed ski item is marked found, but the form shows only the
						// equipment made from the first id.
						for (int i = 1; i < scr.Length; i++) {
							apdat_.skiList_[scr[i]].find_ = 0;
							if ( e == null) {
								e = Get.Equip(scr[i]);
							}
						}
						return SubForm.CreateGetEvent(e);
					// ランクアップウインドウ開く
					} else if (num == EVENT_TYPE_OPEN_RANKUP) {
						apdat_.player_.EventFlagOn(Player.FLAG_OPEN_RANK);
						apdat_.player_.AddMenuOpen(Player.MENU_OPEN_RANKUP);
					// 扉
					} else if (num == EVENT_TYPE_WALL_DOOR) {
						return SubForm.CreateGetEvent(Get.WallDoor(scr[1]));
					// リフト
					} else if (num == EVENT_TYPE_FIND_LIFT) {
						return SubForm.CreateGetEvent(Get.Lift(scr[1]));
					// リンク開始
					} else if (num == EVENT_TYPE_LINK_START) {
						// Opens a link. Lines of the types in LINK_EVENT are stored from here
						// until the end-of-link line.
						link_stock = new List<int[]>();
					// リンク終了
					} else if (num == EVENT_TYPE_LINK_END) {
						// Builds one form from all stored lines and closes the link so later lines
						// run normally.
						SubForm lf = SubForm.CreateLinkget(link_stock);
						link_stock = null;
						return lf;
					// 広告発見
					} else if (num == EVENT_TYPE_FIND_AD) {
						apdat_.advertList_[scr[1]].find_ = 0;
					// 契約数 + 1
					} else if (num == EVENT_TYPE_ADD_CONTRACT) {
						apdat_.player_.state_[Player.STATE_CONTRACT]++;
					// スポンサーサポート
					} else if (num == EVENT_TYPE_SPONSOR_SUPPORT) {
						// scr[1] is the sponsor id, and the reward is read with offset 1, so its
						// kind is at scr[2] and its amounts follow.
						apdat_.player_.AddSponsorSupport(scr[1], GetScriptToGet(scr, 1));
					// ポップアップ
					} else if (num == EVENT_TYPE_PUMPKIN_POPUP) {
						// The popup and the visit only happen once alreadyPumpkinOk_ is set,
						// either by AlreadyTermCount or by a pumpkin item line below.
						if ( alreadyPumpkinOk_) {
							apdat_.AddPopup(Language.LT("ﾊﾟﾝﾌﾟｷﾝさんが近くに来ています", string.Empty), null);
						}
					// 来客
					} else if (num == EVENT_TYPE_PUMPKIN_VISIT) {
						if ( alreadyPumpkinOk_) {
							return new SubForm(SubForm.TYPE_PUMPKIN);
						}
					// 商品ゲット
					} else if (num == EVENT_TYPE_PUMPKIN_ITEM) {
						apdat_.pumpkinList_[scr[1]].find_ = 0;
						// The flag is set right away when the new item is part of the lineup, so a
						// later popup or visit line in the same script already sees it.
						if ( apdat_.pumpkinList_[scr[1]].IsLineup()) {
							alreadyPumpkinOk_ = true;
						}
					// リフト建築数
					} else if (num == EVENT_TYPE_BUILD_LIFT_NUM) {
						apdat_.player_.state_[Player.STATE_LIFT_NUM]++;
					// 発明発見
					} else if (num == EVENT_TYPE_FIND_INVENTION_2) {
						apdat_.inventionList_[scr[1]].find_ = 0;
						return SubForm.CreateFindInvention(apdat_.inventionList_[scr[1]], 0, 19);
					// フィーバー開始
					} else if (num == EVENT_TYPE_FEVER) {
						apdat_.player_.StartFever();
						return SubForm.MakeEvent(apdat_.evMessageList_[20], repP);
					// 開発メニューOK
					} else if (num == EVENT_TYPE_OPEN_DEVELOP) {
						apdat_.player_.EventFlagOn(Player.FLAG_OPEN_DEVELOP);
						apdat_.player_.AddMenuOpen(Player.MENU_OPEN_DEVELOP);
					// 複数発見
					} else if (num == EVENT_TYPE_MULTI_FIND_INVENTION) {
						return SubForm.CreateMultiFindInvention(scr[1], scr[2]);
					// スポンサーランダムサポート
					} else if (num == EVENT_TYPE_SPONSOR_RANDOM_SUPPORT) {
						Sponsor sp = apdat_.sponsorList_[scr[1]];
						int[][] ss = sp.support_[scr[2]];
						// Chooses one reward row from the sponsor's support group scr[2] at
						// random. Offset -1 puts the reward kind at randSupport[0].
						int[] randSupport = ss[Lib.Random(ss.Length)];
						apdat_.player_.AddSponsorSupport(scr[1], GetScriptToGet(randSupport, -1));
					// 加工スキル
					} else if (num == EVENT_TYPE_PROCESS_SKILL) {
						Harvest h = apdat_.harvestList_[scr[1]];
						h.createOk_ = true;
						return SubForm.CreateFindProcessSkill(h.id_);
					// カメラ移動
					} else if (num == EVENT_TYPE_MOVE_DEVELOP_CAMERA) {
						// The script line holds several coordinate pairs, and save slot 13 chooses
						// one. For example, a value of 1 gives statRatio 2 and uses scr[3] and
						// scr[4].
						int statRatio = apdat_.save_.ints[13] * 2;
						apdat_.frmGame_.AddCommandMoveToDevelopArea(scr[1 + statRatio], scr[2 + statRatio]);
					// 店舗開放
					} else if (num == EVENT_TYPE_OPEN_SHOP_UPDATE) {
						apdat_.player_.EventFlagOn(Player.FLAG_OPEN_SHOP_UPDATE);
						apdat_.player_.AddMenuOpen(Player.MENU_OPEN_SHOP_UPDATE);
					// 夜開放
					} else if (num == EVENT_TYPE_OPEN_NIGHT) {
						apdat_.player_.EventFlagOn(Player.FLAG_OPEN_NIGHT);
					// リフト乗り場に移動
					} else if (num == EVENT_TYPE_MOVE_TO_PISTE_TYPE) {
						Map m = (Map)apdat_.player_.GetCurrentMap();
						ChipBase cursor = apdat_.frmGame_.GetCursorChip();
						List<Building> buildList = new List<Building>();
						for (int i = 0; i < m.pisteBuild_.Count; i++) {
							Building p = m.pisteBuild_[i];
							ChipModel model = p.GetModel();
							// Collects the piste buildings whose model has the piste type given in
							// scr[1]. If there are none, execution moves on to the next line
							// without moving the camera.
							if (model.buildPisteType_ == scr[1]) {
								buildList.Add(p);
							}
						}
						if ( buildList.Count <= 0) {
							continue;
						}
						int[] cen = m.GetCellCenter(buildList[0].ax_,buildList[0].ay_);
						// With a cursor, the building nearest to it is chosen. The strict < keeps
						// the earlier building on a tie. Without a cursor, the first matching
						// building is used.
						if ( cursor != null) {
							int minLen = int.MaxValue;
							int minId = 0;
							for (int i = 0; i < buildList.Count; i++) {
								Building b = buildList[i];
								int len = (int)Lib.Length(cursor.ax_,cursor.ay_, b.ax_,b.ay_);
								if ( len < minLen) {
									minLen = len;
									minId = i;
								}
							}
							cen = m.GetCellCenter(buildList[minId].ax_,buildList[minId].ay_);
						}
						// Queues the scale reset, camera move and wait on the game form, then
						// returns a game-form event form.
						apdat_.frmGame_.AddCommandResetScale(10);
						apdat_.frmGame_.AddCommandCamera(cen[0],cen[1],10,true);
						apdat_.frmGame_.AddCommandWait(10);
						return new SubForm(SubForm.TYPE_GAME_FORM_EVENT);
					// 終了
					} else if (num == EVENT_TYPE_ENDING) {
						return new SubForm(SubForm.TYPE_CLEAR_POINT);
					// ランクアップウインドウ開く
					} else if (num == EVENT_TYPE_SHOW_RANKUP) {
						return new SubForm(SubForm.TYPE_RANK_UP);
					// リサーチ発見
					} else if (num == EVENT_TYPE_RESEARCH_ADD) {
						apdat_.player_.state_[Player.STATE_RESEARCH]++;
					// フィーバー開始
					} else if (num == EVENT_TYPE_FEVER_ONLY) {
						apdat_.player_.StartFever();
					} else if (num == EVENT_TYPE_CAPTURE) {
						apdat_.player_.EventFlagOn(Player.FLAG_CAPTURE);
						apdat_.frmGame_.CaptureMode();
					}
				}
			} catch (System.Exception e) {
				// The script type and line are logged in debug builds before the exception is
				// rethrown to the caller.
				if (Config.DEBUG)
					Lib.Log("err scr=" + scrNum + " line=" + scrLine);
				throw e;
			}

			// Reached only after every line has been handled. Marking the event inactive makes
			// later calls return null at once.
			ev.active_ = 1;
			return null;
		}

		/// <summary>
		/// チュートリアル用
		/// </summary>
		/// <param name="scr">Scr.</param>
		/// <param name="offSet">Off set.</param>
		public static int[] GetScriptToGet(int[] scr, int offSet = 0)
		{
			// The reward kind is at 1 + offSet. Kind 0 takes one amount, kinds 1 to 3 take an id
			// and a count, and any other kind returns null. For example, with offset 0, {6, 1, 4,
			// 10} gives Get.Harvest(4, 10).
			int getKind = scr [1 + offSet];
			if (getKind == 0) {
				return Get.Money (scr [2 + offSet]);
			} else if (getKind == 1) {
				return Get.Harvest (scr [2 + offSet], scr [3 + offSet]);
			} else if (getKind == 2) {
				return Get.RallyItem (scr [2 + offSet], scr [3 + offSet]);
			} else if (getKind == 3) {
				return Get.MapChip (scr [2 + offSet], scr [3 + offSet]);
			}
			return null;
		}




		/// <summary>
		/// 必須条件事前計算
		/// </summary>
		public static void AlreadyTermCount()
		{
			alreadyRallyClearNum_ = 0;
			// Starts as true and is cleared by any rally that is not won, so an empty rally list
			// counts as all cleared. The same all-true pattern is used for the sponsor, invention
			// and customer flags below.
			alreadyRallyAllClear_ = true;
			for (int i = 0; i < apdat_.rallyDataList_.Length; i++) {
				RallyData r = apdat_.rallyDataList_[i];
				if (r.IsWin()) {
					++alreadyRallyClearNum_;
				} else {
					alreadyRallyAllClear_ = false;
				}
			}

			alreadySponsorNum_ = 0;
			alreadySponsorFriendMaxNum_ = 0;
			alreadySponsorFriendMaxAll_ = true;
			for (int i = 0; i < apdat_.sponsorList_.Length; i++) {
				if (apdat_.sponsorList_[i].find_ == 0) {
					++alreadySponsorNum_;
				}
				// The found count and the friend-point maximum count are kept separately, so a
				// sponsor can count toward one and not the other.
				if (apdat_.sponsorList_[i].IsFriendPointMax()) {
					++alreadySponsorFriendMaxNum_;
				} else {
					alreadySponsorFriendMaxAll_ = false;
				}
			}

			alreadyInventionOk_ = false;
			alreadyInventionNum_ = 0;
			alreadyInventionAll_ = true;
			for (int i = 0; i < apdat_.inventionList_.Length; i++) {
				Invention inv = apdat_.inventionList_ [i];
				// alreadyInventionOk_ means at least one invention has been found, while the count
				// and the all flag track inventions that have run at least once.
				if (inv.find_ == 0) {
					alreadyInventionOk_ = true;
				}
				if (0 < inv.exeNum_) {
					++alreadyInventionNum_;
				} else {
					alreadyInventionAll_ = false;
				}
			}

			// buildnum count
			if (alreadyAllModelNum_ == null) {
				alreadyAllModelNum_ = new int[apdat_.chipModelList_.Length];
				alreadyHotelModelNum_ = new int[ChipModel.HOTEL_BUILD_TYPES.Length];
				alreadyPisteModelNum_ = new int[ChipModel.PISTE_BUILD_TYPES.Length];
			}
			// The three count arrays are reused between calls, so each is zeroed before the
			// recount.
			for (int i = 0; i < 3; i++) {
				int[] l = null;
				if ( i == 0) {
					l = alreadyAllModelNum_;
				}
				if ( i == 1) {
					l = alreadyHotelModelNum_;
				}
				if ( i == 2) {
					l = alreadyPisteModelNum_;
				}
				for (int n = 0; n < l.Length; n++) {
					l[n] = 0;
				}
			}

			List<List<Building>> buildListArray = new List<List<Building>>();
			Map map = (Map)apdat_.player_.GetCurrentMap();
			buildListArray.Add(map.entrance_);
			buildListArray.Add(map.hotelBuild_);
			buildListArray.Add(map.pisteBuild_);
			// Every building counts toward its model id. Hotel buildings also count by hotel type
			// and piste buildings by piste type, while entrance buildings count only by model id.
			for (int i = 0; i < buildListArray.Count; i++) {
				for (int j = 0; j < buildListArray[i].Count; j++) {
					Building b = buildListArray[i][j];
					ChipModel model = b.GetModel();
					++alreadyAllModelNum_[model.id_];
					if (buildListArray[i] == map.hotelBuild_) {
						++alreadyHotelModelNum_[model.buildHotelType_];
					} else if (buildListArray[i] == map.pisteBuild_) {
						++alreadyPisteModelNum_[model.buildPisteType_];
					}
				}
			}

			// 時間
			int cruntRank = apdat_.save_.ints[2];
			int cruntTimer = apdat_.save_.ints[3];
			// The save timer is divided by 3600 to get the hour, so a timer of 7500 gives hour 2.
			int		nowHour = cruntTimer / 60 / 60;
			int		nowSecond = (cruntTimer - nowHour * 60 * 60) / 60;
			// 時間
			alreadyMomen_ = false;
			if ( alreadyMomenOldHour_ == -1) {
				alreadyMomenOldHour_ = nowHour;
			}
			// alreadyMomen_ is true only on the call where the hour differs from the last one
			// recorded. For example, going from 5 to 6 sets it once and stores 6, and the next
			// call at hour 6 clears it again.
			if ( alreadyMomenOldHour_ != nowHour) {
				alreadyMomenOldHour_ = nowHour;
				alreadyMomen_ = true;
			}

			// ファン
			alreadyCustomerFindNum_ = 0;
			alreadyCustomerFindAll_ = true;
			for (int i = 0; i < apdat_.customerList_.Length; i++) {
				Customer c = apdat_.customerList_ [i];
				// Customers with noUse_ of 0 are left out of both the count and the all flag, as
				// in the customer-find script step.
				if (c.noUse_ == 0) {
					continue;
				}
				if (c.find_ == 0) {
					++alreadyCustomerFindNum_;
				} else {
					alreadyCustomerFindAll_ = false;
				}
			}

			// 成果事前計算
			alreadyAchieveNum_ = 0;
			alreadyAchieveAll_ = true;
			int achT = 0;
			for (int i = 0; i < apdat_.achieveList_.Length; i++) {
				Achieve a = apdat_.achieveList_[i];
				// Only achievements with a non-empty condition list are counted, in achT.
				if (a.term_.Length <= 0) {
					continue;
				}
				++achT;
				if (a.clear_ == 0) {
					++alreadyAchieveNum_;
				}
			}
			// The all flag allows one achievement to be missing. For example, with 10 counted
			// achievements, 9 cleared is enough.
			alreadyAchieveAll_ = (achT - 1) <= alreadyAchieveNum_;

			// 料理事前計算
			alreadyFoodFindNum_ = 0;
			for (int i = 0; i < apdat_.foodList_.Length; i++) {
				Food f = apdat_.foodList_[i];
				// A food counts only when it has a script and buildFind_ is set.
				if ( 0 < f.script_.Length && f.buildFind_) {
					++alreadyFoodFindNum_;
				}
			}

			// ポップキン
			alreadyPumpkinOk_ = false;
			for (int i = 0; i < apdat_.pumpkinList_.Length; i++) {
				// Set when at least one pumpkin item is in the lineup. This gates the pumpkin
				// popup and visit script steps.
				if (apdat_.pumpkinList_[i].IsLineup()) {
					alreadyPumpkinOk_ = true;
					break;
				}
			}

			// 発明ホテル建築数
			alreadyHotelAddCount_ = 0;
			for (int i = 0; i < apdat_.inventionList_.Length; i++) {
				Invention p = apdat_.inventionList_[i];
				if ( p.exeNum_ <= 0) {
					continue;
				}
				// Each invention that has run counts at most once, whatever the number of matching
				// get entries it has, because of the break.
				for (int j = 0; j < p.get_.Length; j++) {
					if ( p.get_[j][0] == 7) {
						++alreadyHotelAddCount_;
						break;
					}
				}
			}

			// 移動した観光地の数
			alreadySpotMoveNum_ = 0;
			// Counts the spots whose active_ flag is set.
			for (int i = 0; i < apdat_.spotList_.Length; i++) {
				if (apdat_.spotList_[i].active_){
					++alreadySpotMoveNum_;
				}
			}
		}
		
		/// <summary>
		/// 成立条件計算
		/// </summary>
		/// <returns><c>true</c> if this instance term the specified script; otherwise, <c>false</c>.</returns>
		/// <param name="script">Script.</param>
		public static bool Term(int[][] script)
		{
			// A null or empty condition script fails, so events without conditions cannot fire
			// through ExeAutoEvent unless term is false.
			if (script == null || script.Length <= 0) {
				return false;
			}

			// 時間
			int cruntRank = apdat_.save_.ints[1];
			int cruntMonth = apdat_.save_.ints[2];
			int cruntTimer = apdat_.save_.ints[3];
			// Same hour calculation as AlreadyTermCount, but rank and month are read from save
			// slots 1 and 2.
			int nowHour = cruntTimer / 60 / 60;
			int nowSecond = (cruntTimer - nowHour * 60 * 60) / 60;
			// マップ
			Map map = (Map)apdat_.player_.GetCurrentMap();

			// スクリプトをサーチ
			int num = -1; // ERROR
			try {
				for (int i = 0; i < script.Length; i++) {
					int[] scr = script [i];
					int type = num = scr [0];
					// イベント成立をチェック
					if (type == TERM_MOVE_EVENT) {
						// Passes once the named event has run at least once.
						if (apdat_.eventList_ [scr [1]].CheckEvent () == false) {
							return false;
						}
						// 時間条件
					} else if (type == TERM_YEAR || type == TERM_MONTH || type == TERM_HOUR) {
						int p1 = 0;
						if (type == TERM_YEAR) {
							p1 = cruntRank;
						}
						if (type == TERM_MONTH) {
							p1 = cruntMonth;
						}
						if (type == TERM_HOUR) {
							p1 = nowHour;
						}
						// The time conditions compare the chosen value (rank, month or hour) with
						// the line's two operands through Lib.Comp.
						if (Lib.Comp (scr[1], scr[2], p1) == false) {
							return false;
						}
						// 初期資金条件
					} else if (type == TERM_MONEY) {
						long money = apdat_.player_.GetMoney ();
						if (Lib.Comp (scr[1], scr[2], money) == false) {
							return false;
						}
						// ラリークリア数条件
					} else if (type == TERM_RALLY_CLEAR_NUM) {
						// Uses the cached count from AlreadyTermCount, so this check is only as
						// current as that call's last run.
						if (Lib.Comp (scr[1], scr[2], alreadyRallyClearNum_) == false) {
							return false;
						}
						// ラリークリア条件
					} else if (type == TERM_RALLY_CLERA) {
						// Returns the rally's win state directly, so any condition lines after
						// this one are not checked.
						return apdat_.rallyDataList_ [scr [1]].IsWin ();
						// スポンサー
					} else if (type == TERM_SPONSOR) {
						if (Lib.Comp (scr[1], scr[2], alreadySponsorNum_) == false) {
							return false;
						}
						// 広告
					} else if (type == TERM_ADVERT) {
						int sponsorId = scr [1];
						int v1 = scr [2];
						int v2 = scr [3];
						if (Lib.Comp (v1, v2, apdat_.advertList_ [sponsorId].exeNum_) == false) {
							return false;
						}
						// ファン人数
					} else if (type == TERM_FAN) {
						int group = scr [1];
						int kind = scr [2];
						int v1 = scr [3];
						int v2 = scr [4];
						if (Lib.Comp (v1, v2, apdat_.player_.fan_ [group] [kind]) == false) {
							return false;
						}
						// 先陣
					} else if (type == TERM_PIONEER_NUM) {
						int v1 = scr [1];
						int v2 = scr [2];
						if (Lib.Comp (v1, v2, apdat_.player_.count_ [0]) == false) {
							return false;
						}
						// ラリーアイテム
					} else if (type == TERM_RALLY_ITEM) {
						int haveNum = apdat_.rallyItemList_ [scr [1]].GetNum ();
						int v1 = scr [2];
						int v2 = scr [3];
						if (Lib.Comp (v1, v2, haveNum) == false) {
							return false;
						}
						// 発明発見
					} else if (type == TERM_INVENTION_OK) {
						if (alreadyInventionOk_ == false) {
							return false;
						}
						// 発明ID
					} else if (type == TERM_INVENTION) {
						if (apdat_.inventionList_ [scr [1]].exeNum_ <= 0) {
							return false;
						}
						// 発明総合使用回数
					} else if (type == TERM_INVENTION_NUM) {
						int v1 = scr [1];
						int v2 = scr [2];
						if (Lib.Comp (v1, v2, alreadyInventionNum_) == false) {
							return false;
						}
						// シーズン中
					} else if (type == TERM_SEASON) {
						if (scr [1] != apdat_.GetSeason ()) {
							return false;
						}
						// 建築前
					} else if (type == TERM_BUILD_BEFORE) {
						// 建築前 + まだ入込いない
						ChipModel model = apdat_.chipModelList_ [scr [1]];
						// Fails when find_ is 1 or buildBeforeAfter_ is 0. The elapsed value is
						// buildEventTime_ divided by 24 with integer division, so 50 gives 2.
						if (model.find_ == 1 || model.buildBeforeAfter_ == 0) {
							return false;
						}
						int v1 = scr [2];
						int v2 = scr [3];
						if (Lib.Comp (v1, v2, model.buildEventTime_ / 24) == false) {
							return false;
						}
						// 建築後
					} else if (type == TERM_BUILD_AFTER) {
						// 建築後 + まだ入込いない
						ChipModel model = apdat_.chipModelList_ [scr [1]];
						// Mirrors the check before building, but fails when buildBeforeAfter_ is
						// 1.
						if (model.find_ == 1 || model.buildBeforeAfter_ == 1) {
							return false;
						}
						int v1 = scr [2];
						int v2 = scr [3];
						if (Lib.Comp (v1, v2, model.buildEventTime_ / 24) == false) {
							return false;
						}
						// 契約数
					} else if (type == TERM_SPONSOR_CONTRACT) {
						if (apdat_.sponsorList_ [scr [1]].IsContract () == false) {
							return false;
						}
						// 収穫所量
					} else if (type == TERM_HARVEST) {
						int v1 = scr [2];
						int v2 = scr [3];
						if (Lib.Comp (v1, v2, apdat_.harvestList_ [scr [1]].GetNum ()) == false) {
							return false;
						}
						// 成果 clear
					} else if (type == TERM_ACHIEVE) {
						// Passes only while the achievement's clear_ is not 1. The next condition
						// passes only while clear_ is not 0.
						if (apdat_.achieveList_ [scr [1]].clear_ == 1) {
							return false;
						}
						// 成果 not clear
					} else if (type == TERM_NOT_ACHIEVED) {
						if (apdat_.achieveList_ [scr [1]].clear_ == 0) {
							return false;
						}
						// 指定したスクリプトを発生させていない条件
					} else if (type == TERM_NOT_MOVE_EVENT) {
						// Passes only while the named event has never run, the opposite of
						// TERM_MOVE_EVENT.
						if (0 < apdat_.eventList_ [scr [1]].exeNum_) {
							return false;
						}
						// ビルド数条件
					} else if (type == TERM_BUILD_NUM) {
						int v1 = scr [2];
						int v2 = scr [3];
						// Reads the cached per-model count, so AlreadyTermCount must have run at
						// least once or this array is still null.
						int buildNum = alreadyAllModelNum_[scr[1]];
						if (Lib.Comp (v1, v2, buildNum) == false) {
							return false;
						}
					} else if (type == TERM_HOTEL_BUILD_NUM) {
						int v1 = scr [2];
						int v2 = scr [3];
						int buildNum = alreadyHotelModelNum_[scr[1]];
						if (Lib.Comp (v1, v2, buildNum) == false) {
							return false;
						}
					} else if (type == TERM_PISTE_BUILD_NUM) {
						int v1 = scr [2];
						int v2 = scr [3];
						int buildNum = alreadyPisteModelNum_[scr[1]];
						if (Lib.Comp (v1, v2, buildNum) == false) {
							return false;
						}
					} else if (type == TERM_MOMENT) {
						// Passes only on the check right after the hour changes, and only if the
						// new hour equals scr[1].
						if (alreadyMomen_ == false || alreadyMomenOldHour_ != scr [1]) {
							return false;
						}
					} else if (type == TERM_FOOD) {
						int haveNum = apdat_.foodList_[scr[1]].buyCount_;
						int v1 = scr [2];
						int v2 = scr [3];
						if (Lib.Comp (v1, v2, haveNum) == false) {
							return false;
						}
					} else if (type == TERM_RANK) {
						if (apdat_.rankList_ [scr [1]].clear_ == 1) {
							return false;
						}
					} else if (type == TERM_POPULAR) {
						int v1 = scr [1];
						int v2 = scr [2];
						if (Lib.Comp (v1, v2, map.popular_) == false) {
							return false;
						}
					} else if (type == TERM_MOOD) {
						int v1 = scr [1];
						int v2 = scr [2];
						if (Lib.Comp (v1, v2, map.mood_) == false) {
							return false;
						}
					} else if (type == TERM_TERM_PIONEER_RATIO) {
						int v = scr [1];
						int v1 = 1;
						// The second operand is fixed at 1, and only the first comes from the
						// script.
						if ( Lib.Comp(v, v1, map.GetDevelopRatio()) == false) {
							return false;
						}
					} else if (type == TERM_RANKING) {
						int id1 = scr [1];
						int v1 = scr [2];
						int v2 = scr [3];
						int rank = apdat_.player_.GetOldRank(id1);
						// A negative old rank fails before the comparison.
						if ( rank < 0) {
							return false;
						}
						if (Lib.Comp (v1, v2, apdat_.player_.GetOldRank(id1)) == false) {
							return false;
						}
					} else if (type == TERM_SPOT) {
						// Returns whether the spot is active directly, so any later condition
						// lines are not checked.
						return apdat_.spotList_ [scr [1]].active_;
					} else if (type == TERM_FALL_DOWN_COUNT) {
						int v = scr [1];
						int v1 = scr [2];
						if (Lib.Comp (v, v1, apdat_.player_.count_ [6]) == false) {
							return false;
						}
					} else if (type == TERM_BUILD_AFTER_TIME) {
						ChipModel model = apdat_.chipModelList_ [scr [1]];
						int v = scr [2];
						int v1 = scr [3];
						if (Lib.Comp (v, v1, model.buildTotalTime_ / 24) == false) {
							return false;
						}
					} else if (type == TERM_HOTEL_BUILD_ALL_NUM) {
						// Save slot 13 chooses which element to use as the first operand, and the
						// last element is always the second. For example, a slot value of 0 uses
						// scr[1].
						int len = apdat_.save_.ints [13] + 1;
						int v = scr [len];
						int v1 = scr [scr.Length - 1];
						if (Lib.Comp (v, v1, map.hotelBuild_.Count) == false) {
							return false;
						}
					}
				}
			} catch (System.Exception e) {
				kairo.unity.util.Log.Info (e);
				Lib.Log ("err=" + num);
			}
			return true;
		}


		/// <summary>
		/// 保存
		/// </summary>
		public override void Save(OutputStream os)
		{
			// Only the run count is written. Load reads it back in the same order, and everything
			// else comes from the data stream.
			StreamUtil.WriteInt(os, exeNum_);
		}

		/// <summary>
		/// 読込
		/// </summary>
		public override void Load(InputStream var_is)
		{
			exeNum_ = StreamUtil.ReadInt(var_is);
		}


	}
}
