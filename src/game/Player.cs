/*
 * Holds one game session's player state: money with per-category yearly and monthly ledgers,
 * research points, event flags, numbered state slots, fan counts, season rankings, a queue of
 * customers waiting to appear, workers and on-screen notices. The owner calls Process each tick.
 * It checks achievements, advances workers, releases due entries from the customer queue through
 * CustomerManage and updates the weather; on hour and month boundaries it also picks customers and
 * queues them. UpdateDatas recomputes cached figures such as room and locker use, contracted
 * sponsors, rank and menu unlocks, but only while updateDatasFlag_ is set. Each notice queue has
 * Add, Pro and Draw methods: Add appends, Pro advances the head entry's step and frame and drops
 * it when done, and Draw renders the head through DrawReport. Save and Load write and read the
 * fields in one fixed order that must stay matched.
 */
namespace game {
	using System.Collections.Generic;
	using data;
	using ext.ui;
	using ext.util;
	using form;
	using game.map;
	using kairo.common.cfg;
	using kairo.unity.form;
	using kairo.unity.graph;
	using kairo.unity.ui;
	using kairo.unity.util;
	using main;
	using system.form;

	public class Player {

		public const int GAME_END_YEAR = 10;

		public static string defTeamName = Language.LT("ほがらか高原") + "\u0008";

		public string saveName_ = defTeamName;
		/// <summary>
		/// Changed only by the constructor, Load and AddMoney in this class, so every spend or gain
		/// should go through AddMoney to keep the ledgers and season totals in step.
		/// </summary>
		private SecureLong money_ = (SecureLong)0;

		/// <summary>
		/// Indexes into MENU_OPEN_LIST; AddMenuOpen stores one of these and DrawMenuOpen prints the
		/// matching entry, so the list must keep the same order as the constants.
		/// </summary>
		public const int MENU_OPEN_RALLY = 0;
		public const int MENU_OPEN_INVENTION = 1;
		public const int MENU_OPEN_SHOP_UPDATE = 2;
		public const int MENU_OPEN_MATERIAL = 3;
		public const int MENU_OPEN_STRENGTH = 4;
		public const int MENU_OPEN_RANKUP = 5;
		public const int MENU_OPEN_SPONSOR = 6;
		public const int MENU_OPEN_DEVELOP = 7;
		public static string[] MENU_OPEN_LIST = new string[] {
			"メニューに<co=20,20,255>大会</co>が"
			,"開発に<co=20,20,255>研究</co>が"
			,"開発に<co=20,20,255>商品開発</co>が"
			,"開発に<co=20,20,255>資源加工</co>が"
			,"開発に<co=20,20,255>装備強化</co>が"
			,"運営に<co=20,20,255>ﾗﾝｸｱｯﾌﾟ</co>が"
			,"運営に<co=20,20,255>ｽﾎﾟﾝｻｰ</co>が"
			,"建築に<co=20,20,255>開拓</co>が",
		};

		/// <summary>
		/// Weather ids stored in weather_ and weatherNext_ and drawn from by SetWeather.
		/// </summary>
		public const int WEATHER_SUN = 0;
		public const int WEATHER_CLOUD = 1;
		public const int WEATHER_RAIN = 2;
		public const int WEATHER_SNOW = 3;
		public const int WEATHER_STORM = 4;
		public const int WEATHER_SNOW_STORM = 5;

		/// <summary>
		/// Starts at WEATHER_FRAME, so the first SetWeather call moves it to 31 and the weather
		/// does not change until Process resets the counter to 0 on an hour boundary; 30 calls
		/// after that reset it equals WEATHER_FRAME again.
		/// </summary>
		public int weatherFrame_ = WEATHER_FRAME;
		public const int WEATHER_FRAME = 30;

		/// <summary>
		/// Three slots of rally item ids, with -1 for an empty slot; CheckRallyItem empties slots
		/// that hold more copies of an item than are owned.
		/// </summary>
		public int[] rallyItem_;

		public int oldSeasonFan_;

		/// <summary>
		/// Slot indices into state_; index 9 has no constant, and STATE_END is the array length
		/// that the constructor and Load allocate.
		/// </summary>
		public const int STATE_CONTRACT = 0;
		public const int STATE_WORKER = 1;
		public const int STATE_IN_WALL = 2;
		public const int STATE_OUT_WALL = 3;
		public const int STATE_PUMPKIN_HALF = 4;
		public const int STATE_DOOR = 5;
		public const int STATE_LIFT_NUM = 6;
		public const int STATE_WORKER_NUM = 7;
		public const int STATE_FEVER = 8;
		public const int STATE_RESEARCH = 10;
		public const int STATE_END = 11;

		/// <summary>
		/// Amount StartFever adds to state_[STATE_FEVER]; IsFever reports true while that slot is
		/// positive.
		/// </summary>
		public const int FEVER_MAX = 64800;

		public const int NEW_RECORD_END = 0;

		public int[][] newRecordParam_ = new int[0][];

		/// <summary>
		/// Slot indices into count_, which is sized COUNT_END and reset by NewGame.
		/// </summary>
		public const int COUNT_DEVELOP = 0;
		public const int COUNT_MONTH_GUEST = 1;
		public const int COUNT_YEAR_GUEST = 2;
		public const int COUNT_TOTAL_GUEST = 3;
		public const int COUNT_CONGESTION = 4;
		public const int COUNT_OLD_MONTH_GUEST = 5;
        public const int COUNT_FALL_DOWN = 6;
        public const int COUNT_MAX_EXP_MUL = 7;
        public const int COUNT_END = 8;

        public int[] count_ = new int[COUNT_END];

		public const int POINT_RESOURCES = 0;

        public const int POINT_END = 1;

        public const int POINT_MAX_RESOURCES = 100;

		public const int POINT_MEDAL_START = 5;

        public static int[] damageTable = new int[] {
			1, 1, 0, 0,
		};

		/// <summary>
		/// Replaced in the constructor with a level cap of 10 and a per-level requirement of lv *
		/// 8000.
		/// </summary>
		public LvupObject feverExp_ = new LvupObject();

		public List<WorkerManager> workers_ = new List<WorkerManager>();

		public List<SeasonInfo> seasonInfoList_ = new List<SeasonInfo>();

		/// <summary>
		/// One animation counter per point type; AddResearchPoint resets it to 0 on a gain and
		/// UpdataEffect adds one each tick.
		/// </summary>
		public int[] researchPointAnimeFrame_ = new int[1];
		/// <summary>
		/// Each entry is {achievement id, 0, 0}, queued by Process and CheckAchiveExpMul when an
		/// achievement passes its check.
		/// </summary>
		public List<int[]> achievePopup_ = new List<int[]>();
		public List<int> fewMoneyCustomer_ = new List<int>();
		/// <summary>
		/// Each entry pairs a {sponsor id, step, frame} table with the reward array handed to
		/// Get.Add when the notice finishes.
		/// </summary>
		public List<int[][]> sponsorSupport_ = new List<int[][]>();
		/// <summary>
		/// Each entry is {menu index, step, frame}; only the head entry is animated and drawn.
		/// </summary>
		public List<int[]> menuOpenInfo_ = new List<int[]>();
		/// <summary>
		/// Each entry is {step, frame}; the notice text is fixed, so nothing else is stored.
		/// </summary>
		public List<int[]> addWairoTicket_ = new List<int[]>();

		/// <summary>
		/// Indices into eventFlag_; a flag counts as on when its stored byte is 0 and off when it
		/// is 1.
		/// </summary>
		public const int FLAG_CHAIN_SAW = 0;
		public const int FLAG_ROCK_DRILL = 1;
		public const int FLAG_OPEN_RANK = 2;
		public const int FLAG_ENDING = 3;
		public const int FLAG_CHECK_OPEN_RALLY = 4;
		public const int FLAG_CHECK_OPEN_INVENTION = 5;
		public const int FLAG_CHECK_OPEN_SPONSOR = 6;
		public const int FLAG_OPEN_DEVELOP = 7;
		public const int FLAG_CHECK_OPEN_MATERIAL = 8;
		public const int FLAG_OPEN_SHOP_UPDATE = 9;
		public const int FLAG_RANK_PAGE_OPEN = 10;
		public const int FLAG_OPEN_NIGHT = 11;
		public const int FLAG_HARD = 12;
		public const int FLAG_CHECK_OPEN_TUNE = 13;
		public const int FLAG_CAPTURE = 14;

		/// <summary>
		/// Labels are filled only when Config.DEBUG is set, but the array length sizes eventFlag_
		/// in every build, so a new flag needs an entry here as well as a constant.
		/// </summary>
		public static string[] FLAG_LIST = new string[] {
			Config.DEBUG ? "チェーンソー" : string.Empty,
			Config.DEBUG ? "削岩機" : string.Empty,
			Config.DEBUG ? "ランクアップ" : string.Empty,
			Config.DEBUG ? "エンディング" : string.Empty,
			Config.DEBUG ? "大会解禁済か" : string.Empty,
			Config.DEBUG ? "発明解禁済か" : string.Empty,
			Config.DEBUG ? "ｽﾎﾟﾝｻｰ解禁済か" : string.Empty,
			Config.DEBUG ? "開拓解禁" : string.Empty,
			Config.DEBUG ? "資源加工解禁済か" : string.Empty,
			Config.DEBUG ? "商品開発解禁" : string.Empty,
			Config.DEBUG ? "ﾗﾝｸｱｯﾌﾟﾍﾟｰｼﾞを開いたか(new)" : string.Empty,
			Config.DEBUG ? "ナイター解禁" : string.Empty,
			Config.DEBUG ? "ハードモード" : string.Empty,
			Config.DEBUG ? "一度でもﾁｭｰﾝｼｮｯﾌﾟを建てた" : string.Empty,
			Config.DEBUG ? "記念撮影依頼" : string.Empty,
		};

		/// <summary>
		/// One byte per flag; the constructor sets each to 1 (off), and only EventFlagOn,
		/// EventFlagOff and Load change them.
		/// </summary>
		private SecureByte[] eventFlag_ = new SecureByte[FLAG_LIST.Length];

		/// <summary>
		/// Each entry is {type, seb, x, y, frame}; UpdataEffect advances the frame and
		/// RegistZsortEffect submits the entries for drawing.
		/// </summary>
		public java.util.Vector<int[]> effect_ = new java.util.Vector<int[]>();

		public const int LOW_COST_MONEY = 0;
		public const int LOW_COST_RESOURCES = 1;

		/// <summary>
		/// Returns an empty string for any type other than POINT_RESOURCES.
		/// </summary>
		public static string GetPointName(int type = POINT_RESOURCES) {
			string name = string.Empty;
			if (type == POINT_RESOURCES) {
				name = Language.LT("ﾁｭｰﾝﾎﾟｲﾝﾄ");
			}
			return name;
		}

		/// <summary>
		/// Builds the "not enough" message for money or tune points; a type that matches neither
		/// constant passes an empty name to Language.LT.
		/// </summary>
		public static string GetLowCostText(int type) {
			string name = string.Empty;
			if (type == LOW_COST_MONEY) {
				name = Language.LT("お金");
			}
			if (type == LOW_COST_RESOURCES) {
				name = GetPointName(POINT_RESOURCES);
			}
			return Language.LT("足りません", name);
		}

		public static SubForm CreateLowMoneyDialog(int value = 0) {
			return CreateLowCostDialog(LOW_COST_MONEY, value);
		}

		public static SubForm CreateLowCostResource(int value) {
			return CreateLowCostDialog(LOW_COST_RESOURCES, value);
		}

		public static SubForm CreateLowCostDialog(int type, long value) {
			string name = GetLowCostText(type);
			return SubForm.MakeDialog(name);
		}

		/// <summary>
		/// One SecureInt per point type (only POINT_RESOURCES exists); AddResearchPoint keeps each
		/// value between 0 and GetResearchPointMax.
		/// </summary>
		private SecureInt[] researchPoint_;

		/// <summary>
		/// Passing this type to AddMoney changes the balance and skips the zero check, season
		/// totals, high score and ledger.
		/// </summary>
		public const int MONEY_TYPE_DEBUG = -1;
		/// <summary>
		/// Rows are indexed by the MONEY_TYPE_* constants below, and the row count sizes the first
		/// dimension of moneyTable_, so both must stay in the same order.
		/// </summary>
		public static object[][] MONEY_TYPE_LIST = new object[][] {
			new object[] {"収入", 1 },
			new object[] {"維持費", 2 },
			new object[] {"建築費", 2 },
			new object[] {"発明", 2 },
			new object[] {"広告費", 2 },
			new object[] {"開拓費", 2 },
			new object[] {"その他", 0 },
		};
		public const int MONEY_TYPE_GUEST = 0;
		public const int MONEY_TYPE_RUNNING = 1;
		public const int MONEY_TYPE_BUILD = 2;
		public const int MONEY_TYPE_INVENTION = 3;
		public const int MONEY_TYPE_ADVERT = 4;
		public const int MONEY_TYPE_DEVELOP = 5;
		public const int MONEY_TYPE_OTHER = 6;

		/// <summary>
		/// Indexed [money type][MONEY_YEAR or MONEY_MONTH][0 for income, 1 for expense]; AddMoney
		/// adds absolute amounts, so both cells are non-negative.
		/// </summary>
		public long[][][] moneyTable_;
		/// <summary>
		/// Layout {step, frame, money, oldGuest, guest, cost}; null when no report is showing, and
		/// ProMonthlyReport sets it back to null once the report ends.
		/// </summary>
		public long[] monthlyReport_;

		public const int MONEY_YEAR = 0;
		public const int MONEY_MONTH = 1;

        public const int EFFECT_NORMAL_EFFECT = 0;

		public MapBase GetCurrentMap() {
			return map_;
		}

		public map.Map map_;

		public void MapFrame(int frameCount) {
			map_.Frame(frameCount);
		}

		/// <summary>
		/// Cleared by UpdateDatas whenever no reserved customer is present.
		/// </summary>
		public bool openReserve_;
		/// <summary>
		/// Shared by every Player and assigned by the constructor, so instance methods need a
		/// Player to have been constructed first.
		/// </summary>
		private static AppData apdat_;

		public Player() {
			apdat_ = AppData.GetInstance();

			// Flags are set up before any use of CheckEventFlag; apdat_ is assigned first because
			// the wall loop below reads apdat_.wallDoorList_.
			eventFlag_ = new SecureByte[FLAG_LIST.Length];
			for (int i = 0; i < eventFlag_.Length; i++) {
				eventFlag_[i] = (SecureByte)1;
			}

			money_ = (SecureLong)999999999;
			AddMoney(MONEY_TYPE_OTHER, 0L);

			// A new game starts with 10 tune points in the single point slot.
			researchPoint_ = new SecureInt[1];
			researchPoint_[0] = (SecureInt)10;
			moneyTable_ = java.util.JTool.MakeArray<long[][][]>(MONEY_TYPE_LIST.Length, 2, 2);

			// Every slot starts at 0 before the defaults below; the wall slots use -1 to mean "not
			// chosen yet" until the door loop fills them.
			state_ = new SecureInt[STATE_END];
			for (int i = 0; i < state_.Length; i++) {
				state_[i] = (SecureInt)0;
			}
			state_[STATE_CONTRACT] = (SecureInt)1;
			state_[STATE_WORKER] = (SecureInt)1;
			state_[STATE_IN_WALL] = (SecureInt)(-1);
			state_[STATE_OUT_WALL] = (SecureInt)(-1);
			// Skips doors whose firstFind_ is 1; the first remaining door of type 1 becomes the
			// inner wall and the first of type 2 the outer wall, and later doors are ignored
			// because of the -1 test. For types [2 with firstFind_ 1, 1, 2], the inner wall is the
			// second door's id and the outer wall the third's.
			for (int i = 0; i < apdat_.wallDoorList_.Length; i++) {
				WallDoor w = apdat_.wallDoorList_[i];
				if (w.firstFind_ == 1) {
					continue;
				}
				if (w.type_ == 1) {
					if ((int)state_[STATE_IN_WALL] == -1) {
						state_[STATE_IN_WALL] = (SecureInt)w.id_;
					}
				}
				if (w.type_ == 2) {
					if ((int)state_[STATE_OUT_WALL] == -1) {
						state_[STATE_OUT_WALL] = (SecureInt)w.id_;
					}
				}
			}
			state_[STATE_PUMPKIN_HALF] = (SecureInt)1;
			state_[STATE_LIFT_NUM] = (SecureInt)1;
			state_[STATE_WORKER_NUM] = (SecureInt)2;
			state_[STATE_RESEARCH] = (SecureInt)2;

			newRecordParam_ = new int[0][];

			rallyItem_ = new int[3];
			for (int i = 0; i < rallyItem_.Length; i++) {
				rallyItem_[i] = -1;
			}

			// Fan counts per age and gender bucket; GetFanNum sums them and Process uses each cell
			// to weight customer picks.
			fan_ = java.util.JTool.MakeArray<int[][]>(Customer.AGE_LIST.Length, Customer.GENDER_LIST.Length);

			feverExp_ = new LvupObject();
			// Level 1 needs 8000 points and level 9 needs 72000, with the cap at level 10.
			feverExp_.SetLvMax(() => 10 );
			feverExp_.SetLvExp((lv) => lv * 1000 * 8);
		}

		/// <summary>
		/// For each slot, counts how many slots up to and including it hold the same id and empties
		/// the slot once that count exceeds the owned number. Slots [5, 5, 5] with 2 owned leave
		/// the third slot with a count of 3, so it becomes -1; earlier slots are kept.
		/// </summary>
		public void CheckRallyItem() {
			for (int i = 0; i < rallyItem_.Length; i++) {
				int nowRallyItemId = rallyItem_[i];
				if (nowRallyItemId < 0) {
					continue;
				}

				int nowNum = 1;
				for (int j = 0; j < i; j++) {
					if (rallyItem_[j] == nowRallyItemId) {
						nowNum++;
					}
				}

				if (apdat_.rallyItemList_[nowRallyItemId].GetNum() < nowNum) {
					rallyItem_[i] = -1;
				}
			}
		}

		public SecureInt[] state_;
		public int[][] fan_;

		/// <summary>
		/// Remaining worker capacity: the STATE_WORKER_NUM cap minus active WorkerManager entries;
		/// nothing here clamps the result.
		/// </summary>
		public int GetWorkerNum() {
			return (int)state_[STATE_WORKER_NUM] - workers_.Count;
		}

		/// <summary>
		/// Rounds each reserved cell of every worker down to a multiple of 3 and compares it with
		/// the chip's GetDevelopAx and GetDevelopAy values. A reserve at (7, 4) becomes (6, 3), so
		/// a chip with those values returns false because that block is already taken.
		/// </summary>
		public bool WorkerCheck(MapChip chip) {
			int nowAx = chip.GetDevelopAx();
			int nowAy = chip.GetDevelopAy();
			for (int j = 0; j < workers_.Count; j++) {
				WorkerManager v = workers_[j];
				for (int i = 0; i < v.reserve_.Count; i++) {
					int cAx = v.reserve_[i][0] / 3 * 3;
					int cAy = v.reserve_[i][1] / 3 * 3;
					if (nowAx == cAx && nowAy == cAy) {
						return false;
					}
				}
			}
			return true;
		}

		public void AddWorker(MapChip chip) {
			List<MapChip> workerChips = new List<MapChip>();
			workerChips.Add(chip);
			AddWorker(workerChips);
		}

		/// <summary>
		/// Adds one WorkerManager per call; Process drops it once its Update returns false.
		/// </summary>
		public void AddWorker(List<MapChip> chips) {
			workers_.Add(new WorkerManager(chips));
		}

		/// <summary>
		/// The table starts at step 0, frame 0, and ProSponsorSupport animates it from there.
		/// </summary>
		public void AddSponsorSupport(int id, int[] get) {
			int[] table = { id, 0, 0, };
			sponsorSupport_.Add(new int[][] { table, get });
		}

		/// <summary>
		/// Steps 0 and 1 each last 20 calls: the frame wraps modulo 20 and the step advances on the
		/// wrap. From step 2 on, the frame only counts up, and on the call where it passes 100 the
		/// reward goes to Get.Add and the entry is removed, for 141 calls in all. Returns true
		/// whenever an entry was advanced.
		/// </summary>
		public bool ProSponsorSupport() {
			if (sponsorSupport_.Count <= 0) {
				return false;
			}
			int[] table = this.sponsorSupport_[0][0];
			int[] get = this.sponsorSupport_[0][1];
			if (table[1] == 0 || table[1] == 1) {
				table[2] = (table[2] + 1) % 20;
				if (table[2] == 0) {
					table[1]++;
				}
			} else {
				table[2]++;
				if (100 < table[2]) {
					Get.Add(get);
					this.sponsorSupport_.RemoveAt(0);
				}
			}
			return true;
		}

		/// <summary>
		/// Draws only the head entry: the reward icon is drawn by Get.DrawIcon, whose returned
		/// string is the middle of three lines, and the sponsor's event character head replaces the
		/// default portrait.
		/// </summary>
		public bool DrawSponsorSupport(Graphics g, int width, int viewY) {
			if (sponsorSupport_.Count <= 0) {
				return false;
			}
			int[] table = this.sponsorSupport_[0][0];
			int[] get = this.sponsorSupport_[0][1];
			Sponsor s = apdat_.sponsorList_[table[0]];
			DrawReport(g, Language.LT("スポンサー支援"), 3, table[1], table[2], width, viewY,
				Graphics.GetColorOfRGB(111, 159, 63),
				(boxX, boxY, boxW, boxH) => {
					string[] texts = new string[] {
						Language.LT("<0>から", s.shortNameA_),
						Get.DrawIcon(g, boxX, boxY + 20, get, false),
						Language.LT("をもらいました"),
					};
					g.PushFont(11);
					for (int i = 0; i < texts.Length; i++) {
						g.SetColor(main.AppData.COLOR_FONT_BLACK);
						g.DrawString2(texts[i], boxX + boxW / 2, boxY + 20 + i * 18, 2);
					}
					g.PopFont();
				}, (boxX, boxY, boxW, boxH) => {
					apdat_.eventCharList_[s.eventChar_].DrawHead(g, boxX + 10, boxY + 18, false);
				});
			return true;
		}

		public void AddMenuOpen(int type) {
			int[] table = {
				type,
				0, //アニメ種類
				0, //アニメフレーム
			};
			menuOpenInfo_.Add(table);
		}

		/// <summary>
		/// Same step and frame scheme as ProSponsorSupport, but the entry leaves once the frame
		/// passes 80, giving 121 calls per notice and no reward.
		/// </summary>
		public bool ProMenuOpen() {
			if (menuOpenInfo_.Count <= 0) {
				return false;
			}
			int[] table = menuOpenInfo_[0];
			if (table[1] == 0 || table[1] == 1) {
				table[2] = (table[2] + 1) % 20;
				if (table[2] == 0) {
					table[1]++;
				}
			} else {
				table[2]++;
				if (80 < table[2]) {
					menuOpenInfo_.RemoveAt(0);
				}
			}
			return true;
		}

		/// <summary>
		/// The first line is the MENU_OPEN_LIST entry picked by the stored menu index, and the
		/// second is the fixed "added" text.
		/// </summary>
		public bool DrawMenuOpen(Graphics g, int width, int viewY) {
			if (menuOpenInfo_.Count <= 0) {
				return false;
			}
			int[] scr = menuOpenInfo_[0];
			DrawReport(g, Language.LT("お知らせ"), 2, scr[1], scr[2], width, viewY,
				Graphics.GetColorOfRGB(255, 168, 168),
				(boxX, boxY, boxW, boxH) => {
					for (int i = 0; i < 2; i++) {
						g.SetColor(main.AppData.COLOR_FONT_BLACK);
						g.DrawString2(i == 0 ? MENU_OPEN_LIST[scr[0]] : Language.LT("追加されました"), boxX + boxW / 2, boxY + 20 + i * 18, 2);
					}
				});
			return true;
		}

		/// <summary>
		/// Replaces any report still showing and restarts it from step 0; the leading two zeros are
		/// the step and frame.
		/// </summary>
		public void CreateMonthlyReport(long money, int oldGuest, int guest, int cost) {
			monthlyReport_ = new long[] { 0, 0,
				money, oldGuest, guest, cost,
			};

		}
		/// <summary>
		/// The step sits at index 0 and the frame at index 1 here, unlike the queue tables; after
		/// 141 calls the report is set back to null.
		/// </summary>
		public void ProMonthlyReport() {
			if (monthlyReport_ == null) {
				return;
			}
			long[] table = monthlyReport_;
			if (table[0] == 0 || table[0] == 1) {
				table[1] = (table[1] + 1) % 20;
				if (table[1] == 0) {
					table[0]++;
				}
			} else {
				table[1]++;
				if (100 < table[1]) {
					monthlyReport_ = null;
				}
			}
		}

		/// <summary>
		/// Texts come in label and value pairs, with labels drawn left-aligned and values
		/// right-aligned on one row, so the array length must stay even. Profit is red when
		/// negative, the new guest count is red when below last month's, and maintenance cost is
		/// always red.
		/// </summary>
		public void DrawMonthlyReport(Graphics g, int width, int viewY) {
			if (monthlyReport_ == null) {
				return;
			}
			long[] scr = monthlyReport_;
			DrawReport(g, Language.LT("月間報告"), 3, (int)scr[0], (int)scr[1], width, viewY,
				Graphics.GetColorOfRGB(255, 168, 168),
				(boxX, boxY, boxW, boxH) => {
					string[] texts = new string[] {
						Language.LT("利益"),
						(scr[2] < 0 ? "<co=255,0,0>" : "<co=20,20,255>") + Lib.CommaMoney(scr[2]) +"</co>",
						Language.LT("来客数"),
						Language.LT("<0>人→<1><2>人", scr[3] +"\t" + (scr[4] < scr[3] ? "<co=255,0,0>" : "<co=20,20,255>") + "\t"+ scr[4]) + "</co>",
						Language.LT("維持費"),
						"<co=255,0,0>"+Lib.CommaMoney(scr[5])+"</co>",
					};
					for (int i = 0; i < texts.Length; i += 2) {
						g.SetColor(main.AppData.COLOR_FONT_BLACK);
						g.DrawString2(texts[i], boxX + 4, boxY + 20 + (i / 2) * 18);
						g.DrawString2(texts[i + 1], boxX + boxW - 4, boxY + 20 + (i / 2) * 18,  4);
					}
				});
		}

		/// <summary>
		/// Callback given the box's x, y, width and height, used for both the body text and the
		/// portrait.
		/// </summary>
		public delegate void DrawReportMain(int boxX, int boxY, int boxW, int boxH);

		/// <summary>
		/// The box is right-aligned on width, 120 wide (144 outside Japanese). Step 0 shifts it by
		/// Graph.Easing(maxWidth, 0, 20, frame, 80) and step 1 holds it, both at the 20-pixel title
		/// height. Step 2 grows the height from 20 toward 20 + 18 * itemNum over 3 * itemNum
		/// frames, and later steps draw it full size; with itemNum 3 the full height is 74. The
		/// body is clipped inside the border, and a null chara draws the Hisyo head instead.
		/// </summary>
		public void DrawReport(Graphics g, string title, int itemNum, int step, int frame, int width, int viewY, int rectColor, DrawReportMain main, DrawReportMain chara = null) {
			int maxWidth = 120;
			if (!Language.Japanese()) {
				maxWidth += 24;
			}
			int baseAlpha = 220;
			int backColor = Graphics.GetColorOfRGB(240, 240, 240);
			int boxColor = rectColor;
			int x = width - maxWidth;
			int y = viewY;
			int boxW = maxWidth;
			int boxH = 20 + 18 * itemNum;
			if (step == 0 || step == 1) {
				x = width - maxWidth + (step == 0 ? Graph.Easing(maxWidth, 0, 20, frame, 80) : 0);
				boxH = 20;
			} else if (step == 2) {
				boxH = Graph.Easing(20, 20 + 18 * itemNum, 3 * itemNum, frame, 80);
			}
			Lib.SetAlpha(g, baseAlpha);
			g.SetColor(backColor);
			g.FillRect(x, y, boxW, boxH);
			Lib.ClearAlpha(g);
			g.SetColor(boxColor);
			g.DrawRect(x + 1, y + 1, boxW - 2 - 1, boxH - 2 - 1);
			if (chara == null) {
				data.Hisyo.DrawHead(g, x + 10, y + 18);
			} else {
				chara(x, y, boxW, boxH);
			}
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(title, x + 16 + (maxWidth - 16) / 2, y + 4, 2);
			g.PushClip(x + 2, y + 2, boxW - 4, boxH - 4);
			main(x, y, boxW, boxH);
			g.PopClip();
		}

		/// <summary>
		/// Draws the head ticket notice, using a clipped sprite from resWindow_ in place of a
		/// portrait.
		/// </summary>
		public bool DrawWairoTicketInfo(Graphics g, int width, int viewY) {
			if (addWairoTicket_.Count <= 0) {
				return false;
			}
			int[] scr = addWairoTicket_[0];
			DrawReport(g, Language.LT("お知らせ"), 2, scr[0], scr[1], width, viewY,
				Graphics.GetColorOfRGB(224, 0, 224),
				(boxX, boxY, boxW, boxH) => {
					g.SetColor(main.AppData.COLOR_FONT_BLACK);
					g.PushFont(10);
					g.DrawString2(Language.LT("ワイロチケットを獲得!!<br>ワイロショップへ<br>行きましょう"), boxX + boxW / 2, boxY + 20, 2);
					g.PopFont();
				}, (boxX, boxY, boxW, boxH) => {
					g.PushClip(boxX, boxY, boxW, 16);
					apdat_.resWindow_.DrawSeb(g, boxX + 10 + 10, boxY + 26 + 2, 86, 1);
					g.PopClip();
				});
			return true;
		}

		/// <summary>
		/// A zeroed two-element table is step 0, frame 0.
		/// </summary>
		public void AddWairoTicketInfo() {
			int[] table = new int[2];
			addWairoTicket_.Add(table);
		}

		/// <summary>
		/// Uses the same step and frame scheme as ProMenuOpen, so each ticket notice lasts 121
		/// calls.
		/// </summary>
		public bool ProWairoTicketInfo() {
			if (addWairoTicket_.Count <= 0) {
				return false;
			}
			int[] table = addWairoTicket_[0];
			if (table[0] == 0 || table[0] == 1) {
				table[1] = (table[1] + 1) % 20;
				if (table[1] == 0) {
					table[0]++;
				}
			} else {
				table[1]++;
				if (80 < table[1]) {
					addWairoTicket_.RemoveAt(0);
				}
			}
			return true;
		}

		/// <summary>
		/// Acts only on the call where the counter reaches exactly WEATHER_FRAME. In winter, the
		/// weather chosen last time becomes current and a new one is drawn: time zones 0 to 2 pick
		/// evenly from sun, cloud and snow, and other zones pick from a list where snow fills three
		/// of five slots. Outside winter, current and next are both sunny.
		/// </summary>
		public void SetWeather() {
			weatherFrame_++;
			if (weatherFrame_ == WEATHER_FRAME) {
				if (apdat_.IsWinter()) {
					weather_ = weatherNext_;
					int[] list = { WEATHER_SUN, WEATHER_CLOUD, WEATHER_SNOW };
					int timeZone = apdat_.GetTimeZone();
					if (timeZone == 0) {
					} else if (timeZone == 1 || timeZone == 2) {
					} else {
						list = new int[] { WEATHER_CLOUD, WEATHER_SNOW, WEATHER_SNOW, WEATHER_SNOW, WEATHER_SNOW_STORM };
					}
					weatherNext_ = list[Lib.Random(list.Length)];
				} else {
					weather_ = weatherNext_ = WEATHER_SUN;
				}
			}
		}
		public int weather_;
		public int weatherNext_;

		/// <summary>
		/// Adds to the time left instead of replacing it, so a second start during a fever stacks
		/// another FEVER_MAX.
		/// </summary>
		public void StartFever() {
			this.state_[STATE_FEVER] = (SecureInt)((int)this.state_[STATE_FEVER] + FEVER_MAX);
		}

		public bool IsFever() {
			return 0 < (int)this.state_[STATE_FEVER];
		}

		/// <summary>
		/// Research slots minus inventions whose IsExe is true; it can go negative if more are
		/// running than the slot count.
		/// </summary>
		public int GetPossibleResearchNum() {
			int count = 0;
			for (int i = 0; i < apdat_.inventionList_.Length; i++) {
				Invention inv = apdat_.inventionList_[i];
				if (inv.IsExe()) {
					count++;
				}
			}
			return (int)state_[STATE_RESEARCH] - count;
		}

		/// <summary>
		/// Lift allowance minus lifts already in map_.liftSet_.
		/// </summary>
		public int GetBuildLiftNum() {
			return (int)this.state_[STATE_LIFT_NUM] - this.map_.liftSet_.Count;
		}

		public int GetContractNum() {
			// Reflects contractSponsor_ as it was at the last UpdateDatas, which rebuilds it.
			return this.contractSponsor_.Count;
		}

		/// <summary>
		/// Clamped at 0 so a lowered contract cap never reports a negative number of free
		/// contracts.
		/// </summary>
		public int GetPossibleContractNum() {
			int ret = (int)state_[STATE_CONTRACT] - GetContractNum();
			if (ret < 0) {
				ret = 0;
			}
			return ret;
		}

		public bool IsContractSponsor() {
			return 0 < this.contractSponsor_.Count;
		}

		public List<Sponsor> contractSponsor_ = new List<Sponsor>();

		public void AddContractSponsorGuestNum() {
			for (int i = 0; i < contractSponsor_.Count; i++) {
				contractSponsor_[i].contractGuestNum_++;
			}
		}

		/// <summary>
		/// Counts each matching entry, so a sponsor that lists the same building id twice gets two
		/// visits.
		/// </summary>
		public void AddContractSponsorBuildVisit(ChipModel model) {
			for (int i = 0; i < contractSponsor_.Count; i++) {
				Sponsor spo = contractSponsor_[i];
				for (int j = 0; j < spo.builds_.Length; j++) {
					if (spo.builds_[j] == model.id_) {
						spo.contractBuildVisit_++;
					}
				}
			}
		}

		public int GetFanNum() {
			int count = 0;
			for (int i = 0; i < fan_.Length; i++) {
				for (int j = 0; j < fan_[i].Length; j++) {
					count += fan_[i][j];
				}
			}
			return count;
		}

		/// <summary>
		/// Each fan cell is capped at 9999 in this calculation, so for example 3 ages by 2 genders
		/// gives 59994; fan_ must have at least one row.
		/// </summary>
		public int GetFunMax() {
			return fan_.Length * fan_[0].Length * 9999;
		}

		/// <summary>
		/// The player's name and id in the season ranking (data.Ranking).
		/// </summary>
		public string rankName_ {
			get { return saveName_; }
		}
		public long uniqueId_ = -1;

		/// <summary>
		/// Creates the first season lazily when the list is null or empty, and always returns the
		/// last entry as the current season.
		/// </summary>
		public SeasonInfo seasonInfo {
			get {
				if (seasonInfoList_ == null || seasonInfoList_.Count <= 0) {
					seasonInfoList_ = new List<SeasonInfo>();
					seasonInfoList_.Add(new SeasonInfo());
				}
				return seasonInfoList_[seasonInfoList_.Count - 1];
			}
		}

		/// <summary>
		/// Categories 0, 1 and 2 are money profit, popularity and mood, as in SeasonInfo.GetValue.
		/// Every Ranking is updated once, then each category list holds all Ranking entries plus a
		/// long[] with the player's value. After Lib.Sort orders the list by that key, the index of
		/// the long[] becomes the player's 0-based rank for that category.
		/// </summary>
		public void UpdateRanking() {
			List<object>[] list = new List<object>[3];
			list[0] = new List<object>();
			list[1] = new List<object>();
			list[2] = new List<object>();
			for (int i = 0; i < apdat_.rankingList_.Length; i++) {
				Ranking ran = apdat_.rankingList_[i];
				ran.Update();
			}
			for (int j = 0; j < list.Length; j++) {
				for (int i = 0; i < apdat_.rankingList_.Length; i++) {
					Ranking ran = apdat_.rankingList_[i];
					list[j].Add(ran);
				}
				list[j].Add(new long[] {
					seasonInfo.GetValue(j),
				});
			}
			int i2;
			for (int j = 0; j < list.Length; j++) {
				// The sort runs to completion inside the same iteration, so the lambda reads the j
				// of the current category.
				Lib.Sort<object>(true, list[j],
					(o) => {
						if (o is long[]) {
							return ((long[])o)[0];
						}
						if (o is Ranking) {
							Ranking ran = (Ranking)o;
							return ran.GetValue(j);
						}
						return 0;
					});
				for (i2 = 0; i2 < list[j].Count; i2++) {
					if (list[j][i2] is long[]) {
						if (j == 0) {
							seasonInfo.rankMoney_ = i2;
						}
						if (j == 1) {
							seasonInfo.rankPopular_ = i2;
						}
						if (j == 2) {
							seasonInfo.rankMood_ = i2;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 when the rank number fell since last season, 2 when it rose, 1 when unchanged,
		/// and -1 with fewer than two seasons. Old rank 5 and current rank 3 give a difference of
		/// 2, which returns 0.
		/// </summary>
		public int GetSubOldRank(int type) {
			if (seasonInfoList_.Count <= 1) {
				return -1;
			}
			SeasonInfo oldSeasonInfo = seasonInfoList_[seasonInfoList_.Count - 2];
			SeasonInfo nowSeasonInfo = seasonInfoList_[seasonInfoList_.Count - 1];
			int subRank = oldSeasonInfo.GetRanking(type) - nowSeasonInfo.GetRanking(type);
			int ret = 1;
			if (subRank < 0) {
				ret = 2;
			}
			if (0 < subRank) {
				ret = 0;
			}
			return ret;
		}

		/// <summary>
		/// Returns -1 when there is no previous season, otherwise the previous season's rank for
		/// that category.
		/// </summary>
		public int GetOldRank(int type) {
			if (seasonInfoList_.Count <= 1) {
				return -1;
			}
			return seasonInfoList_[seasonInfoList_.Count - 2].GetRanking(type);
		}

		public SeasonInfo GetOldSeasonInfo() {
			if (seasonInfoList_.Count <= 1) {
				return null;
			}
			return seasonInfoList_[seasonInfoList_.Count - 2];
		}

		public int processMaterialExp_;

		/// <summary>
		/// Draws a 90 by 40 panel ending at ofsX, showing reserved guests over free beds; the count
		/// turns red when the reserved number exceeds the free beds.
		/// </summary>
		public void DrawReserveInfo(Graphics g, int ofsX, int ofsY) {
			g.PushOrigin(ofsX - 90, ofsY, false);
			g.SetColor(96, 96, 96);
			g.DrawRect(0, 0, 90 - 1, 40 - 1);
			g.SetColor(255, 255, 255);
			g.FillRect(0, 0, 90 - 1, 40 - 1);
			g.PushFont(10);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(Language.LT("客室状況"), 45, 2, 2);
			g.DrawString(Language.LT("受付人数/空ﾍﾞｯﾄﾞ"), 45, 14, 2);
			g.SetColor(reserveHumanNum_ <= guestRoomMax_ - guestRoomNum_ ? AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB(255, 0, 0));
			g.DrawString(reserveHumanNum_ + " / " + (this.guestRoomMax_ - this.guestRoomNum_), 45, 26, 2);
			g.PopFont();
			g.PopOrigin();
		}

		public bool IsRoomWarning() {
			return 0 < this.GetRoomWaitNum();
		}
		/// <summary>
		/// Starts from reserved guests minus free beds, then subtracts the visitHuman_ length of
		/// every hotel room building. With 10 reserved, 8 beds, 6 taken and one room building of 4
		/// slots: 10 - 2 = 8, then 8 - 4 = 4.
		/// </summary>
		public int GetRoomWaitNum() {
			int num = reserveHumanNum_ - (guestRoomMax_ - guestRoomNum_);
			for (int j = 0; j < map_.buildPos_.Count; j++) {
				ChipModel model = map_.buildPos_[j].GetModel();
				if (model.type_ == ChipModel.TYPE_HOTEL_BUILD) {
					if (model.buildHotelType_ == ChipModel.HOTEL_ROOM) {
						num -= map_.buildPos_[j].visitHuman_.Length;
					}
				}
			}
			return num;
		}
		public bool IsLockerWarning() {
			return 0 < this.GetLockerWaitNum();
		}
		/// <summary>
		/// Starts from day trippers minus free lockers, then subtracts the locker count of every
		/// locker building; the figures come from the last UpdateDatas.
		/// </summary>
		public int GetLockerWaitNum() {
			int num = dayTripNum_ - (lockerMax_ - lockerNow_);
			for (int j = 0; j < map_.buildPos_.Count; j++) {
				Building build = map_.buildPos_[j];
				ChipModel model = build.GetModel();
				if (model.type_ == ChipModel.TYPE_HOTEL_BUILD) {
					if (model.buildHotelType_ == ChipModel.HOTEL_LOCKER) {
						num -= build.locker_.Count;
					}
				}
			}

			return num;
		}

		public bool IsBuildWarning() {
			return IsRoomWarning() || IsLockerWarning();
		}

		/// <summary>
		/// Room, locker and reservation figures are recomputed by UpdateDatas, so they lag behind
		/// changes made since its last run.
		/// </summary>
		private int guestRoomNum_;
		private int guestRoomMax_;
		public int reserveHumanNum_;
		public bool updateDatasFlag_;
		public List<HumanCustomer> fallDownCustomer_;

		public void DrawWaitInfo(Graphics g, int num, int bx, int by) {
			Lib.DrawWide(g, apdat_.resGame_, 48, bx, by, 49);
			apdat_.resCom_.DrawSeb(g, bx + 49 - 9 - 2, by + 2, 15, 21);
			apdat_.DrawNumImage(g, 15, num, bx + 49 - 9 - 2 - 1, by + 1);
		}

		/// <summary>
		/// Always flags the game form's offscreen for redraw. A null o clears the build highlight;
		/// an int[] whose first value is -3 marks floor areas, while -1 and -2 change nothing more.
		/// A BuildChipInfo or BuildLiftInfo computes the placement area for a building or lift.
		/// </summary>
		public void UpdataMapInfo(object o = null, bool update = true) {
			if (update) {
				map_.UpdataMapInfo();
			}

			apdat_.frmGame_.resetOffscreen_ = true;

			if (o == null) {
				map_.buildOkPos_ = new List<MapChip>();
			} else if (o is int[]) {
				int[] arr = (int[])o;
				int type = arr[0];
				if (type == -1) {
				} else if (type == -2) {
				} else if (type == -3) {
					map_.SetFloorOkArea();
				}
			} else if (o is BuildChipInfo) {
				map_.SetBuildOkArea((BuildChipInfo)o);
			} else if (o is BuildLiftInfo) {
				map_.SetLiftOkArea((BuildLiftInfo)o);
			}
		}

		private int lockerNow_;
		private int lockerMax_;
		private int dayTripNum_;
		public Rank rank_;
		public int rankNum_;
		public List<MapChip> buildNoWay_;

		public string GetMyLandName() {
			return saveName_;
		}

		/// <summary>
		/// Resets counts, stores the map id in save slot 13, loads "map_&lt;id&gt;.map" and sets
		/// find_ to 0 on every hotel and piste model, the value other loops treat as available. It
		/// then moves the cursor to the last front-desk building's parent cell.
		/// </summary>
		public void NewGame(int mapId) {
			count_ = new int[COUNT_END];
			apdat_.save_.ints[13] = mapId;
			map_ = map.Map.CreateMap("map_" + mapId + ".map");
			List<Building>[] list = new List<Building>[] { map_.hotelBuild_, map_.pisteBuild_ };
			for (int j = 0; j < list.Length; j++) {
				for (int i = 0; i < list[j].Count; i++) {
					Building b = list[j][i];
					ChipModel s = b.GetModel();
					s.find_ = 0;
				}
			}

			apdat_.frmGame_.ScaleReset();
			apdat_.frmGame_.SetCursor(0, 0);
			for (int i = 0; i < map_.hotelBuild_.Count; i++) {
				Building b = map_.hotelBuild_[i];
				if (b.GetModel().buildHotelType_ == ChipModel.HOTEL_FRONT) {
					apdat_.frmGame_.SetCursor(b.parent_.x_, b.parent_.y_);
				}
			}

			// first ends up as the last customer with firstVisitor_ 0; defCust collects every
			// customer whose find_ is 0.
			Customer first = null;
			List<Customer> defCust = new List<Customer>();
			for (int i = 0; i < apdat_.customerList_.Length; i++) {
				Customer cust = apdat_.customerList_[i];
				if (cust.firstVisitor_ == 0) {
					first = cust;
				}
				if (cust.find_ == 0) {
					defCust.Add(cust);
				}
			}

			// Picks the appearance chip with the largest x_; on a tie the earlier chip is kept.
			MapChip flstChip = null;
			for (int i = 0; i < map_.appearPos_.Count; i++) {
				for (int j = 0; j < map_.appearPos_[i].Count; j++) {
					MapChip c = map_.appearPos_[i][j];
					if (flstChip == null) {
						flstChip = c;
					} else {
						if (flstChip.x_ < c.x_) {
							flstChip = c;
						}
					}
				}
			}
			AddCustomerReserve(first.id_, flstChip.ax_, flstChip.ay_, -1, 0, false);

			if (0 < defCust.Count) {
				// Queues ten random available customers with growing delays: i = 0 waits 200 to
				// 400 ticks and i = 9 waits 2000 to 4000.
				for (int i = 0; i < 10; i++) {
					List<MapChip> rndChipList = Lib.Random(map_.appearPos_);
					MapChip rndChip = Lib.Random(rndChipList);
					Customer rndCust = Lib.Random(defCust);
					AddCustomerReserve(rndCust.id_, rndChip.ax_, rndChip.ay_, -1, Lib.GetRand((i + 1) * 200, (i + 1) * 400), false);
				}
			}

			// Turning the "checked" flag on here means UpdateDatas will not announce the invention
			// menu when an invention is already available from the start.
			for (int i = 0; i < apdat_.inventionList_.Length; i++) {
				Invention inv = apdat_.inventionList_[i];
				if (inv.find_ == 0) {
					EventFlagOn(FLAG_CHECK_OPEN_INVENTION);
					break;
				}
			}
		}

		/// <summary>
		/// True when the stored byte is 0; an out-of-range index reads as off, and EventFlagOn and
		/// EventFlagOff ignore it.
		/// </summary>
		public bool CheckEventFlag(int index) {
			if (!Lib.CheckLength(this.eventFlag_, index)) {
				return false;
			}
			return this.eventFlag_[index].Get() == 0;
		}
		public void EventFlagOn(int index) {
			if (!Lib.CheckLength(this.eventFlag_, index)) {
				return;
			}
			this.eventFlag_[index] = (SecureByte)0;
		}
		public void EventFlagOff(int index) {
			if (!Lib.CheckLength(this.eventFlag_, index)) {
				return;
			}
			this.eventFlag_[index] = (SecureByte)1;
		}

		/// <summary>
		/// Clears both the income and expense cells of one period (month or year) for every money
		/// type.
		/// </summary>
		public void InitMoneyTable(bool month) {
			for (int i = 0; i < moneyTable_.Length; i++) {
				moneyTable_[i][month ? MONEY_MONTH : MONEY_YEAR][0] = 0;
				moneyTable_[i][month ? MONEY_MONTH : MONEY_YEAR][1] = 0;
			}
		}

		public long GetMoney() {
			return (long)this.money_;
		}

		/// <summary>
		/// The balance changes first. During ski season, a gain adds to the season's profit and a
		/// loss adds to its cost, which stays negative. The high score updates unless the ending
		/// flag is on, and the absolute amount goes into the income or expense cell of both
		/// ledgers. AddMoney(MONEY_TYPE_RUNNING, -500) lowers money by 500 and adds 500 to
		/// moneyTable_[1][0][1] and moneyTable_[1][1][1]. A type outside the table still changes
		/// the balance, and a zero amount changes nothing.
		/// </summary>
		public void AddMoney(int type, long val) {
			if (type == MONEY_TYPE_DEBUG) {
				money_ = (SecureLong)((long)money_ + val);
				return;
			}
			if (val == 0) {
				return;
			}
			money_ = (SecureLong)((long)money_ + val);
			if (apdat_.IsSkiSeason()) {
				if (0 < val) {
					seasonInfo.moneyProfit_ += val;
				} else {
					seasonInfo.moneyCost_ += val;
				}
			}
			if (!CheckEventFlag(FLAG_ENDING)) {
				if (apdat_.GetMoneyHighScore() < money_.Get()) {
					apdat_.sysSave_.strs[1] = saveName_;
					apdat_.SetMoneyHighScore((long)money_);
				}
			}
			if (!Lib.CheckLength(moneyTable_, type)) {
				return;
			}
			int num = val < 0 ? 1 : 0;
			moneyTable_[type][MONEY_YEAR][num] += java.lang.JMath.Abs(val);
			moneyTable_[type][MONEY_MONTH][num] += java.lang.JMath.Abs(val);
		}

		/// <summary>
		/// Sum of this month's income across all types minus this month's expenses.
		/// </summary>
		public long GetMonthProfit() {
			long plus = 0;
			long minus = 0;
			for (int i = 0; i < this.moneyTable_.Length; i++) {
				plus += this.moneyTable_[i][MONEY_MONTH][0];
				minus += this.moneyTable_[i][MONEY_MONTH][1];
			}
			return plus - minus;
		}

		public void DrawResearchIcon(Graphics g, float x, float y) {
			DrawResearchIcon(g, x, y, POINT_RESOURCES);
		}
		/// <summary>
		/// Draws nothing for any type other than POINT_RESOURCES.
		/// </summary>
		public void DrawResearchIcon(Graphics g, float x, float y, int type) {
			if (type == POINT_RESOURCES) {
				apdat_.resCom_.DrawSeb(g, x, y, 88);
			}
		}
		public int GetResearchPoint() {
			return GetResearchPoint(POINT_RESOURCES);
		}

		/// <summary>
		/// Any type other than POINT_RESOURCES reads as 0.
		/// </summary>
		public int GetResearchPoint(int type) {
			int ret = 0;
			if (type == POINT_RESOURCES) {
				ret = researchPoint_[type].Get();
			}
			return ret;
		}

		public int GetResearchPointRatio() {
			return Lib.GetRatio(GetResearchPoint(POINT_RESOURCES), GetResearchPointMax(POINT_RESOURCES));
		}
		public int GetResearchPointRatio(int type) {
			return Lib.GetRatio(GetResearchPoint(type), GetResearchPointMax(type));
		}

		public void AddResearchPoint(int value) {
			AddResearchPoint(POINT_RESOURCES, value);
		}

		/// <summary>
		/// Clamps the result into 0 to GetResearchPointMax, so 990 + 20 stores 999 and a large
		/// negative value stores 0; a positive amount restarts the gain animation. The type is not
		/// range-checked before indexing.
		/// </summary>
		public void AddResearchPoint(int type, int val) {
			researchPoint_[type] = (SecureInt)((int)researchPoint_[type] + val);
			if (0 < val) {
				researchPointAnimeFrame_[type] = 0;
			}
			if (GetResearchPointMax(type) < researchPoint_[type].Get()) {
				researchPoint_[type] = (SecureInt)GetResearchPointMax(type);
			}
			if ((int)researchPoint_[type] < 0) {
				researchPoint_[type] = (SecureInt)0;
			}
		}

		/// <summary>
		/// The cap is 999 for any type.
		/// </summary>
		public int GetResearchPointMax(int type = POINT_RESOURCES) {
			int max = 999;
			return max;
		}

		public void AddEffect(int seb, int x, int y) {
			int func = 0;
			effect_.AddElement(new int[] { EFFECT_NORMAL_EFFECT, seb, x, y, func });
		}

		/// <summary>
		/// Fall-down particles update first, then the point animation counters. Effects are walked
		/// backwards so RemoveElementAt does not skip an entry; each frame wraps modulo the
		/// effect's GetEffectMaxFrame and the effect is removed when it returns to 0, so an effect
		/// with 12 frames lasts 12 ticks.
		/// </summary>
		public void UpdataEffect() {
			UpdateFallDownEffect();
			for (int i = 0; i < this.researchPointAnimeFrame_.Length; i++) {
				this.researchPointAnimeFrame_[i]++;
			}
			for (int i = effect_.Size() - 1; 0 <= i; i--) {
				int[] effect = effect_.ElementAt(i);
				int type = effect[0];
				if (type == EFFECT_NORMAL_EFFECT) {
					int max = apdat_.GetEffectMaxFrame(effect[1]);
					effect[4] = (effect[4] + 1) % max;
					if (effect[4] == 0) {
						effect_.RemoveElementAt(i);
					}
				}
			}
		}

		public void RegistZsortEffect(int ofx, int ofy) {
			RegistZsortEffect(null, ofx, ofy);
		}
		/// <summary>
		/// Walks the effects in reverse and passes each one's seb, current frame and offset
		/// position to apdat_.InsertGameObject for depth-sorted drawing.
		/// </summary>
		public void RegistZsortEffect(MapBase map, int ofx, int ofy) {
			for (int i = effect_.Size() - 1; 0 <= i; i--) {
				int[] effect = effect_.ElementAt(i);
				int type = effect[0];
				if (type == EFFECT_NORMAL_EFFECT) {
					apdat_.InsertGameObject(0, 0, 0, int.MaxValue, effect[1], effect[4], effect[2] + ofx, effect[3] + ofy, null, 1, null);
				}
			}
		}

		/// <summary>
		/// Builds particles for skill, physical and charm as types 0, 1 and 2, then reorders the
		/// combined list by Lib.GetRandTable and gives the i-th particle a start delay of i * 2, so
		/// they appear two ticks apart.
		/// </summary>
		public void AddFallDownEffect(int x, int y, int skill, int physical, int charm) {
			List<int[]> result = new List<int[]>();
			int[] valList = new int[] { skill, physical, charm };
			for (int i = 0; i < valList.Length; i++) {
				List<int[]> list = AddFallDownEffect(x, y, i, valList[i]);
				for (int j = 0; j < list.Count; j++) {
					result.Add(list[j]);
				}
			}
			if (result.Count <= 0) {
				return;
			}
			int[] list2 = Lib.GetRandTable(result.Count);
			for (int i = 0; i < list2.Length; i++) {
				result[list2[i]][4] = i * 2;
				fallDownEffect_.Add(result[list2[i]]);
			}
		}

		/// <summary>
		/// Splits exp into at most 10 chunks with DivGetParamEffect and makes one 15-value record
		/// per chunk. Index 0 is the type, 1 the chunk's column index, 2 the chunk value, 4 the
		/// start delay, 6 and 8 the position times 100, and 9 to 11 random velocities times 100.
		/// Indices 13 and 14 are the remaining and total life, 60 to 80 ticks. A non-positive exp
		/// yields no particles.
		/// </summary>
		private List<int[]> AddFallDownEffect(int x, int y, int type, int exp) {
			List<int[]> result = new List<int[]>();
			if (exp <= 0) {
				return result;
			}
			List<int[]> list = DivGetParamEffect(exp, 10);
			int[] list2 = Lib.GetRandTable(list.Count);
			for (int i = 0; i < list2.Length; i++) {
				int[] effect = list[list2[i]];
				int param = effect[1];
				int func = effect[0];
				int rg = 0;
				int stf = i * 2;
				int frm = 0;
				int cX = 100 * x;
				int vX = 0;
				int cY = 100 * y;
				int vY = Lib.GetRand(-2, 2) * 100;
				int vYY = -Lib.GetRand(5, 10) * 100;
				int vXX = Lib.GetRand(-2, 2) * 100;
				int hrd = 0;
				int ml = Lib.GetRand(60, 80);
				int ml1 = ml;
				result.Add(new int[] {
						type,
						param,
						func,
						rg,
						stf,
						frm,
						cX,
						vX,
						cY,
						vY,
						vYY,
						vXX,
						hrd,
						ml1,
						ml,
					});
			}
			return result;
		}

		/// <summary>
		/// Waits out the delay in index 4, then counts life down in index 13 and removes the
		/// particle at 0. Index 6 moves by index 9, index 8 by index 11, and index 7 by index 10
		/// plus 98 times index 12. While index 7 is negative, index 12 grows each tick, so a
		/// starting step of -700 moves by -700, -602, -504 and so on. Once index 7 reaches 0 or
		/// more, the three velocities are cut to 60% and index 12 is reset.
		/// </summary>
		public void UpdateFallDownEffect() {
			for (int i = fallDownEffect_.Count - 1; 0 <= i; i--) {
				int[] effect = fallDownEffect_[i];
				effect[4]--;
				if (0 < effect[4]) {
					continue;
				}
				effect[13]--;
				if (effect[13] <= 0) {
					fallDownEffect_.RemoveAt(i);
					continue;
				}
				effect[6] += effect[9];
				effect[7] += effect[10] + effect[12] * 98;
				effect[8] += effect[11];
				if (0 <= effect[7]) {
					effect[9] = effect[9] * 60 / 100;
					effect[10] = effect[10] * 60 / 100;
					effect[11] = effect[11] * 60 / 100;
					effect[12] = 0;
				} else {
					effect[12]++;
				}
			}
		}

		private List<int[]> fallDownEffect_ = new List<int[]>();
		/// <summary>
		/// Full opacity until remaining life drops below 80% of the total, then Graph.Easing fades
		/// it. Screen x is index 6 / 100 and y is index 8 / 100 plus index 7 / 100; type 0 draws
		/// icon 1, type 1 icon 0 and type 2 icon 2.
		/// </summary>
		public void DrawFallDownEffect(Graphics g, int ofsX, int ofsY) {
			for (int i = fallDownEffect_.Count - 1; 0 <= i; i--) {
				int[] effect = fallDownEffect_[i];
				effect[4]--;
				if (0 < effect[4]) {
					continue;
				}
				int ratio = Lib.GetRatio(effect[13], effect[14]);
				int alpha = 255;
				if (ratio < 80) {
					alpha = Graph.Easing(255, 0, 80, 80 - ratio, 80);
				}
				g.PushRenderMode(1, alpha, 255 - alpha);

				int posX = (effect[6] / 100) + ofsX;
				int posY = (((effect[8] / 100)) + (effect[7] / 100)) + ofsY;
				int icon = 0;
				if (effect[0] == 0) {
					icon = 1;
				}
				if (effect[0] == 1) {
					icon = 0;
				}
				if (effect[0] == 2) {
					icon = 2;
				}
				Customer.DrawParamIcon(g, icon, posX - 8, posY - 16);
				g.PopRenderMode();
			}
		}

		/// <summary>
		/// Only row 1 is read, by DivGetParamEffect.
		/// </summary>
		private static int[][] GET_DIV_TABLE = new int[][]{
			new int[]{10000,100000,1000000},
			new int[]{10,100,1000},
		};

		/// <summary>
		/// Each pass multiplies the unit by j (1, 2, 3, ...) and peels off unit-sized chunks, with
		/// a final smaller remainder, until the chunk count is at most divMax. Column 0 is tested
		/// first and is the smallest, so every chunk records column 0. For 250: j = 1 gives 25
		/// chunks, j = 2 gives 12 of 20 plus 10 (13 chunks), and j = 3 gives 8 of 30 plus 10 (9
		/// chunks), which is returned. A positive param needs divMax of at least 1, since every
		/// pass yields at least one chunk.
		/// </summary>
		public static List<int[]> DivGetParamEffect(int param, int divMax = 10) {
			int index = 1;
			int[] table = GET_DIV_TABLE[index];
			List<int[]> result = new List<int[]>();
			int j = 0;
			int startParam = param;
			while (true) {
				param = startParam;
				j++;
				result.Clear();
				while (0 < param) {
					int val = -1;
					int i = 0;
					for (int j2 = 0; j2 < table.Length; j2++) {
						if (0 < param / (table[j2] * j)) {
							val = table[j2] * j;
							i = j2;
							break;
						}
					}
					if (val == -1) {
						val = param;
					}
					param -= val;
					result.Add(new int[] { val, i, });
				}
				if (result.Count <= divMax) {
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Any achievement whose Check accepts val is marked with clear_ 0 and queued as a popup.
		/// </summary>
		public void CheckAchiveExpMul(int val) {
			for (int i = 0; i < apdat_.achieveList_.Length; i++) {
				Achieve ach = apdat_.achieveList_[i];
				if (ach.Check(val)) {
					ach.clear_ = 0;
					achievePopup_.Add(new int[] { ach.id_, 0, 0 });
				}
			}
		}

		/// <summary>
		/// Every call checks achievements with Check(0), drops workers whose Update returns false,
		/// releases due queued customers and ticks the weather. Only on an hour boundary does it
		/// pick customers; only when the month also advances does it queue lodging groups.
		/// </summary>
		public void Process(FormBase form, int hour, bool progressHour, bool progressMonth) {
			if (progressHour) {
				// Fires the night-opening event once it has not yet run, the time zone is 3 and at
				// least one piste has buildPisteType_ 0.
				if (!apdat_.eventList_[EventData.EV_OPEN_NIGHT].CheckEvent() && apdat_.GetTimeZone() == 3) {
					for (int i = 0; i < map_.pisteBuild_.Count; i++) {
						Building b = map_.pisteBuild_[i];
						ChipModel m = b.GetModel();
						if (m.buildPisteType_ == 0) {
							apdat_.eventList_[EventData.EV_OPEN_NIGHT].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
							break;
						}
					}
				}
			}

			for (int i = 0; i < apdat_.achieveList_.Length; i++) {
				Achieve ach = apdat_.achieveList_[i];
				if (ach.Check(0)) {
					ach.clear_ = 0;
					achievePopup_.Add(new int[] { ach.id_, 0, 0 });
				}
			}

			for (int i = workers_.Count - 1; 0 <= i; i--) {
				if (!workers_[i].Update()) {
					workers_.RemoveAt(i);
				}
			}

			CustomerManage();

			SetWeather();

			if (!progressHour) {
				return;
			}

			// Restarting the weather counter here makes SetWeather change the weather
			// WEATHER_FRAME ticks after each hour boundary.
			weatherFrame_ = 0;

			this.map_.UpdateLiftRunningCost();

			List<Customer>[][] customers = new List<Customer>[Customer.AGE_LIST.Length][];
			for (int i = 0; i < customers.Length; i++) {
				customers[i] = new List<Customer>[Customer.AGE_LIST.Length];
				for (int j = 0; j < customers[i].Length; j++) {
					customers[i][j] = new List<Customer>();
				}
			}
			// Buckets every customer whose find_ is not 1 by age_ and gender_; empty buckets are
			// dropped below, and if none remain no customers are picked this hour.
			for (int i = 0; i < apdat_.customerList_.Length; i++) {
				Customer cust = apdat_.customerList_[i];
				if (cust.find_ == 1) {
					continue;
				}
				customers[cust.age_][cust.gender_].Add(cust);
			}
			List<object[]> list = new List<object[]>();
			for (int i = 0; i < customers.Length; i++) {
				for (int j = 0; j < customers[i].Length; j++) {
					if (customers[i][j].Count <= 0) {
						continue;
					}
					list.Add(new object[] { customers[i][j], i, j });
				}
			}
			if (list.Count <= 0) {
				return;
			}
			// One point per advert whose AddFan succeeds, plus 0 or 1 from GetRand(0, 1500) /
			// 1000; with no success the count is 1, and a fever adds 2. Three successful adverts
			// during a fever give 5 or 6.
			int randomCustNum = 0;
			for (int i = 0; i < apdat_.advertList_.Length; i++) {
				if (apdat_.advertList_[i].AddFan()) {
					randomCustNum++;
				}
			}
			if (randomCustNum <= 0) {
				randomCustNum = 1;
			} else {
				randomCustNum += Lib.GetRand(0, 1500) / 1000;
			}
			if (IsFever()) {
				randomCustNum += 2;
			}
			List<Customer> custList = new List<Customer>();
			int l = 0;
			while (custList.Count != randomCustNum) {
				l++;
				object[] obj = list[Lib.Random(list.Count)];
				List<Customer> cust = (List<Customer>)obj[0];
				int i = (int)obj[1];
				int j = (int)obj[2];
				// A bucket's chance of being accepted is its fan count as a ratio of 9999, raised
				// to a random 10 to 15 when below 10; after 1000 attempts every pick is accepted,
				// so the loop always ends.
				int skt = Lib.GetRatio(fan_[i][j], 9999);
				if (skt < 10) {
					skt = Lib.GetRand(10, 15);
				}
				if (Lib.Random(101) < skt || 1000 < l) {
					custList.Add(cust[Lib.Random(cust.Count)]);
				}
			}
			// Arrivals are queued only on odd hours from 7 to 19, or 7 to 14 until night opening
			// is on, with the i-th customer waiting i * 20 to i * 40 ticks.
			if (hour % 2 == 1) {
				bool isFirstAppear = 7 <= hour && hour <= 19;
				if (!CheckEventFlag(FLAG_OPEN_NIGHT)) {
					isFirstAppear = 7 <= hour && hour <= 14;
				}
				if (isFirstAppear) {
					for (int i = 0; i < custList.Count; i++) {
						List<MapChip> rndChipList = Lib.Random(map_.appearPos_);
						MapChip rndChip = Lib.Random(rndChipList);
						this.AddCustomerReserve(custList[i].id_, rndChip.ax_, rndChip.ay_, -1, Lib.GetRand(i * 20, i * 40), false);
					}
				}
			}
			if (!progressMonth) {
				return;
			}
			// On a month change, half the hourly count (at least 1, plus 0 or 1) arrives as
			// lodging groups.
			randomCustNum /= 2;
			if (randomCustNum <= 0) {
				randomCustNum = 1;
			} else {
				randomCustNum += Lib.GetRand(0, 1500) / 1000;
			}
			if (randomCustNum <= 0) {
				return;
			}
			int loop = 2;
			// Each group of 1 to 5 shares one appearance chip and is trimmed so the total matches
			// randomCustNum. The first group waits 400 to 800 ticks, the next 800 to 1600, and so
			// on, with members 5 ticks apart; customers are reused modulo custList.Count.
			for (int i = 0; i < randomCustNum;) {
				List<MapChip> rndChipList = Lib.Random(map_.appearPos_);
				MapChip rndChip = Lib.Random(rndChipList);
				int size = Lib.GetRand(1, 5);
				if (randomCustNum < i + size) {
					size = randomCustNum - i;
				}
				for (int k = 0; k < size; k++) {
					this.AddCustomerReserve(custList[(i + k) % custList.Count].id_, rndChip.ax_, rndChip.ay_, -1, Lib.GetRand(loop * 200, loop * 400) + k * 5, true);
				}
				i += size;
				loop += 2;
			}
		}

		/// <summary>
		/// Built lazily by UpdateDatas from events that have a term script; one-shot events are
		/// pruned once executed.
		/// </summary>
		public List<EventData> eventList_;

		/// <summary>
		/// Does nothing unless updateDatasFlag_ is set. It enables the game form's blur only when
		/// the top form is a SubForm or BillingForm with backAlpha_, then rebuilds the cached
		/// counts, lists and flags that the getters and warnings in this class read.
		/// </summary>
		public void UpdateDatas() {
			if (!this.updateDatasFlag_) {
				return;
			}
			form.FormManager formManager = form.FormManager.GetInstance();
			FormBase top = formManager.GetTopForm();
			bool backAlpha = false;
			bool isSubForms = top is SubForm || top is BillingForm;
			if (isSubForms) {
				if (((MyFormBase)top).backAlpha_) {
					backAlpha = true;
				}
			}
			if (apdat_.frmGame_.blur_ != null) {
				apdat_.frmGame_.blur_.enabled = false;
				if (backAlpha) {
					apdat_.frmGame_.blur_.enabled = true;
				}
			}
			Lib.BeginSample("UpdateDatas");
			if (eventList_ == null) {
				eventList_ = new List<EventData>();
				for (int i = 0; i < apdat_.eventList_.Length; i++) {
					EventData ev = apdat_.eventList_[i];
					if (ev == null || ev.termScript_ == null || ev.termScript_.Length <= 0) {
						continue;
					}
					eventList_.Add(ev);
				}
			}
			// Removes events with oneLimit_ 0 that have run at least once, so they are never
			// checked again.
			for (int i = eventList_.Count - 1; 0 <= i; i--) {
				EventData ev = eventList_[i];
				if (ev.oneLimit_ == 0) {
					if (0 < ev.exeNum_) {
						eventList_.RemoveAt(i);
					}
				}
			}
			// Sets every parameter cache of humans, customers and skis to -1 so later reads do not
			// use values from the previous pass.
			HumanBase.callGetUnderChipCount_ = 0;
			for (int j = 0; j < apdat_.humans_[0].Size(); j++) {
				HumanCustomer h = (HumanCustomer)apdat_.humans_[0].ElementAt(j);
				h.paramCache_[0] = -1;
				h.paramCache_[1] = -1;
				h.paramCache_[2] = -1;
			}
			for (int i = 0; i < apdat_.customerList_.Length; i++) {
				Customer c = apdat_.customerList_[i];
				if (c == null) {
					continue;
				}
				c.paramCache_[0] = -1;
				c.paramCache_[1] = -1;
				c.paramCache_[2] = -1;
			}
			for (int i = 0; i < apdat_.skiList_.Length; i++) {
				Ski ski = apdat_.skiList_[i];
				if (ski == null) {
					continue;
				}
				ski.paramCache_[0] = -1;
				ski.paramCache_[1] = -1;
				ski.paramCache_[2] = -1;
			}

			reserveHumanNum_ = 0;
			for (int i = 0; i < apdat_.humans_[0].Size(); i++) {
				HumanCustomer h = (HumanCustomer)apdat_.humans_[0].ElementAt(i);
				if (h.reserve_) {
					reserveHumanNum_++;
				}
			}
			if (reserveHumanNum_ == 0) {
				openReserve_ = false;
			}
			guestRoomMax_ = 0;
			guestRoomNum_ = 0;
			if (map_.hotelBuildTypes_ != null) {
				for (int j2 = 0; j2 < map_.hotelBuildTypes_[ChipModel.HOTEL_ROOM].Count; j2++) {
					Building build = map_.hotelBuildTypes_[ChipModel.HOTEL_ROOM][j2];
					guestRoomMax_ += build.visitHuman_.Length;
					for (int i = 0; i < build.visitHuman_.Length; i++) {
						if (build.visitHuman_[i] != null) {
							guestRoomNum_++;
						}
					}
				}
			}
			lockerNow_ = 0;
			lockerMax_ = 0;
			for (int j2 = 0; j2 < map_.hotelBuildTypes_[ChipModel.HOTEL_LOCKER].Count; j2++) {
				Building build = map_.hotelBuildTypes_[ChipModel.HOTEL_LOCKER][j2];
				lockerMax_ += build.locker_.Count;
				for (int i = 0; i < build.locker_.Count; i++) {
					if (build.locker_[i][1] == 0) {
						lockerNow_++;
					}
				}
			}

			// Counts non-lodging customers at a front-desk hotel building whose first script entry
			// is 108 or 109; those with no script or no visited building are skipped.
			dayTripNum_ = 0;
			for (int j3 = 0; j3 < apdat_.humans_[0].Size(); j3++) {
				HumanCustomer h = (HumanCustomer)apdat_.humans_[0].ElementAt(j3);
				if (h.lodging_) {
					continue;
				}
				int[] evTable = h.GetFirstScript();
				if (evTable == null) {
					continue;
				}
				MapChip onChip = h.GetVisitBuildChip();
				if (onChip == null || onChip.building_ == null) {
					continue;
				}
				ChipModel bModel = onChip.building_.GetModel();
				if (bModel.type_ != ChipModel.TYPE_HOTEL_BUILD) {
					continue;
				}
				if (bModel.buildHotelType_ != ChipModel.HOTEL_FRONT) {
					continue;
				}
				if (evTable[0] == 108 || evTable[0] == 109) {
					dayTripNum_++;
				}
			}

			contractSponsor_ = new List<Sponsor>();
			for (int i = 0; i < apdat_.sponsorList_.Length; i++) {
				Sponsor spo = apdat_.sponsorList_[i];
				if (spo.IsContract()) {
					contractSponsor_.Add(spo);
				}
			}

			// rankNum_ counts ranks with clear_ 0, and rank_ becomes the first rank without it;
			// when all are cleared rankNum_ goes one past the list length, so with 5 ranks all
			// cleared it becomes 6 and rank_ stays null.
			rank_ = null;
			rankNum_ = 0;
			for (int i = 0; i < apdat_.rankList_.Length; i++) {
				Rank rank = apdat_.rankList_[i];
				if (rank.clear_ == 0) {
					rankNum_++;
				} else {
					if (rank_ == null) {
						rank_ = rank;
					}
				}
			}

			if (rankNum_ == apdat_.rankList_.Length) {
				rankNum_++;
			}

			for (int i = 0; i < map_.hotelBuild_.Count; i++) {
				map_.hotelBuild_[i].SetFoodStockInfo();
			}

			// Marks occupied hotel rooms dark while a guest sleeps and finished shops dark when
			// IsShopStockOk fails; the first dark shop found starts the first sold-out event once,
			// and isCheckStockFlag stops further checks this pass.
			bool isCheckStockFlag = false;
			for (int i = 0; i < map_.enableIndexs_.Length; i++) {
				int[] index = map_.enableIndexs_[i];
				MapChip info = map_.mapchips_[index[1]][index[0]];
				info.roomDark_ = false;
				if (!(info.building_ is Building)) {
					continue;
				}
				ChipModel model = info.building_.GetModel();
				Building build = (Building)info.building_;
				if (model.type_ == ChipModel.TYPE_HOTEL_BUILD) {
					if (model.buildHotelType_ == ChipModel.HOTEL_ROOM) {
						bool sleepFlag = false;
						for (int j = 0; j < build.visitHuman_.Length; j++) {
							HumanCustomer human = build.visitHuman_[j];
							if (human == null) {
								continue;
							}
							if (human.IsSleep()) {
								sleepFlag = true;
								break;
							}
						}
						if (sleepFlag) {
							info.roomDark_ = true;
						}
					} else if (model.IsShopBuild() && build.build_ == 1) {
						info.roomDark_ = !build.IsShopStockOk();
						if (!isCheckStockFlag) {
							if (info.roomDark_) {
								isCheckStockFlag = true;
								if (!apdat_.eventList_[EventData.EV_FIRST_SOLD_OUT].CheckEvent()) {
									apdat_.StartEvent(EventData.EV_FIRST_SOLD_OUT);
								}
							}
						}
					}
				}
			}
			createInvention_ = new List<Invention>();
			for (int i = 0; i < apdat_.inventionList_.Length; i++) {
				Invention inv = apdat_.inventionList_[i];
				if (inv.IsExe()) {
					createInvention_.Add(inv);
				}
			}
			this.buildNoWay_ = apdat_.frmGame_.GetNoWayChip();
			// Each row is a data list, its "already checked" flag and its menu notice. A row is
			// skipped once its flag is on. It opens when any Harvest passes IsCreateOk, any
			// RallyData passes IsLineup, or any other entry has find_ 0; the notice is queued and
			// the flag set, so each menu is announced once.
			object[][] tableList = new object[][]{
				new object[]{ apdat_.rallyDataList_, FLAG_CHECK_OPEN_RALLY, MENU_OPEN_RALLY},
				new object[]{ apdat_.inventionList_, FLAG_CHECK_OPEN_INVENTION, MENU_OPEN_INVENTION},
				new object[]{ apdat_.sponsorList_, FLAG_CHECK_OPEN_SPONSOR, MENU_OPEN_SPONSOR},
				new object[]{ apdat_.harvestList_, FLAG_CHECK_OPEN_MATERIAL, MENU_OPEN_MATERIAL},
			};
			for (int i = 0; i < tableList.Length; i++) {
				BaseData[] list = (BaseData[])tableList[i][0];
				int eventFlag = (int)tableList[i][1];
				int menuIndex = (int)tableList[i][2];
				if (CheckEventFlag(eventFlag)) {
					continue;
				}
				bool open = false;
				for (int j = 0; j < list.Length; j++) {
					BaseData data = list[j];
					if (data is Harvest) {
						Harvest h = (Harvest)data;
						if (h.IsCreateOk()) {
							open = true;
							break;
						}
					} else if (data is RallyData) {
						if (((RallyData)data).IsLineup()) {
							open = true;
							break;
						}
					} else if (data.find_ == 0) {
						open = true;
						break;
					}
				}
				if (open) {
					AddMenuOpen(menuIndex);
					EventFlagOn(eventFlag);
				}
			}

			// The first building in hotelBuildTypes_[4] announces equipment tuning once and sets
			// its flag.
			if (0 < this.map_.hotelBuildTypes_[4].Count) {
				if (!CheckEventFlag(FLAG_CHECK_OPEN_TUNE)) {
					AddMenuOpen(MENU_OPEN_STRENGTH);
					EventFlagOn(FLAG_CHECK_OPEN_TUNE);
				}
			}
			this.UpdateProcessMaterialLv();
			// Chips whose baseType_ is 7 count as done and are taken out of both the remaining and
			// maximum counts before developRatio_ = 100 - GetRatio(now, max) is computed.
			int devComp = 0;
			this.map_.developRatio_ = 0;
			for (int i = 0; i < this.map_.developData_.Count; i++) {
				map.Map.DevelopData dd = this.map_.developData_[i];
				MapChip info = this.map_.mapchips_[dd.ay_][dd.ax_];
				if (info.baseType_ == 7) {
					devComp++;
				}
			}
			int now = this.map_.developData_.Count - devComp;
			int max = map_.developMaxNum_ - devComp;
			this.map_.developRatio_ = 100 - Lib.GetRatio(now, max);
			// After rank opening, every invention with a non-negative rank_ no higher than
			// rankNum_ is set to find_ 0.
			if (CheckEventFlag(FLAG_OPEN_RANK)) {
				for (int i = 0; i < apdat_.inventionList_.Length; i++) {
					Invention inv = apdat_.inventionList_[i];
					if (inv.rank_ < 0) {
						continue;
					}
					if (inv.rank_ < rankNum_ + 1) {
						inv.find_ = 0;
					}
				}
			}
			this.UpdateSponsorBonus();
			// The first call stamps the time. Any later call more than 1000 ms after the stamp
			// adds one to save slot 11 and restamps, so time beyond the second is dropped and at
			// most one is added per call.
			if (this.playTime_ == 0) {
				this.playTime_ = java.lang.JSystem.CurrentTimeMillis();
			}
			long log = java.lang.JSystem.CurrentTimeMillis() - this.playTime_;
			if (1000 < log) {
				this.playTime_ = java.lang.JSystem.CurrentTimeMillis();
				apdat_.save_.ints[11]++;
			}

			GetWairoTicket();

			Lib.EndSample();
		}

		public List<Invention> createInvention_ = new List<Invention>();

		private long playTime_;
		/// <summary>
		/// Compares the ticket count before and after running each ticket's Check and Get. On a
		/// change it queues a notice, saves system data, adds a 20-tick command wait when delay is
		/// positive, and starts the first-ticket event when the count is 1 and IsAllNoUse holds,
		/// otherwise the regular ticket event. Returns whether any ticket was gained.
		/// </summary>
		public bool GetWairoTicket(int delay = 0) {
			int load = WairoTicket.GetTicketNum();
			for (int i = 0; i < apdat_.wairoTicket_.Length; i++) {
				WairoTicket w = apdat_.wairoTicket_[i];
				if (w.Check()) {
					w.Get();
				}
			}
			int moi = WairoTicket.GetTicketNum();
			if (load != moi) {
				this.AddWairoTicketInfo();
				apdat_.SaveSystem();
				if (0 < delay) {
					apdat_.frmGame_.AddCommandWait(20);
				}
				if (moi == 1 && WairoTicket.IsAllNoUse()) {
					apdat_.StartEvent(EventData.EV_FIRST_GET_WAIRO_TICKET);
				} else {
					apdat_.StartEvent(EventData.EV_GET_WAIRO_TICKET);
				}
				return true;
            }
			return false;
		}

		/// <summary>
		/// Counts inventions run at least once plus foods with a script whose buildFind_ is set,
		/// and stores the total in processMaterialExp_.
		/// </summary>
		public int UpdateProcessMaterialLv() {
			processMaterialExp_ = 0;
			for (int i = 0; i < apdat_.inventionList_.Length; i++) {
				Invention inv = apdat_.inventionList_[i];
				if (0 < inv.exeNum_) {
					this.processMaterialExp_++;
				}
			}
			for (int i = 0; i < apdat_.foodList_.Length; i++) {
				Food f = apdat_.foodList_[i];
				if (f.script_.Length <= 0) {
					continue;
				}
				if (f.buildFind_) {
					this.processMaterialExp_++;
				}
			}
			return processMaterialExp_;
		}

		public int[] sponsorBonusPopular_ = new int[ChipModel.HOTEL_BUILD_TYPES.Length];
		public int[] sponsorBonusFee_ = new int[ChipModel.HOTEL_BUILD_TYPES.Length];

		/// <summary>
		/// Zeroes both arrays, then for each contracted sponsor with a valid chipEffectType_ adds
		/// every chipEffect_ row to popularity (row[0] 0) or fee (row[0] 1) at that type index.
		/// Types outside the array are skipped.
		/// </summary>
		public void UpdateSponsorBonus() {
			if (this.sponsorBonusPopular_ == null) {
				this.sponsorBonusPopular_ = new int[ChipModel.HOTEL_BUILD_TYPES.Length];
				this.sponsorBonusFee_ = new int[ChipModel.HOTEL_BUILD_TYPES.Length];
			}
			for (int i = 0; i < this.sponsorBonusPopular_.Length; i++) {
				sponsorBonusPopular_[i] = 0;
				sponsorBonusFee_[i] = 0;
			}
			for (int i = 0; i < apdat_.sponsorList_.Length; i++) {
				Sponsor spo = apdat_.sponsorList_[i];
				if (!spo.IsContract()) {
					continue;
				}
				if (spo.chipEffectType_ < 0) {
					continue;
				}
				int type = spo.chipEffectType_;
				if (!Lib.CheckLength(sponsorBonusPopular_, type)) {
					continue;
				}
				for (int j = 0; j < spo.chipEffect_.Length; j++) {
					int[] table = spo.chipEffect_[j];
					if (table[0] == 0) {
						sponsorBonusPopular_[type] += table[1];
					} else if (table[0] == 1) {
						sponsorBonusFee_[type] += table[1];
					}
				}

			}
		}

		/// <summary>
		/// True only when rank opening is on, a next rank exists, money covers its requestCost_ and
		/// every term passes.
		/// </summary>
		public bool CheckRankUp() {
			if (!CheckEventFlag(FLAG_OPEN_RANK)) {
				return false;
			}
			if (rank_ == null) {
				return false;
			}
			if (GetMoney() < rank_.requestCost_) {
				return false;
			}
			for (int i = 0; i < rank_.GetTermNum(); i++) {
				if (!rank_.CheckTerm(i)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the figures cached by UpdateDatas; a map with no rooms (max 0) also counts as full.
		/// </summary>
		public bool BedRoomNoVacancy() {
			if (this.guestRoomMax_ <= this.guestRoomNum_) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the cached locker figures; no lockers at all also counts as full.
		/// </summary>
		public bool LockerNoVacancy() {
			if (this.lockerMax_ <= this.lockerNow_) {
				return true;
			}
			return false;
		}

		public java.util.Vector<DelayEvent> delayEventStock_ = new java.util.Vector<DelayEvent>();

		/// <summary>
		/// Counts successful adverts and halves the count; a result of 1 or less is replaced by a
		/// random 0 or 1, and 0 sends no bus. With 5 successes, 2 active groups are picked, with
		/// repeats allowed. Each pick gets a fresh group id, and every member becomes a {group id,
		/// customer id} passenger on a bus placed at the map's bus position.
		/// </summary>
		public void AddBus() {
			List<GroupCustomer> list = new List<GroupCustomer>();
			for (int i = 0; i < apdat_.groupCustomer_.Count; i++) {
				GroupCustomer gr = apdat_.groupCustomer_[i];
				if (gr.IsActive()) {
					list.Add(gr);
				}
			}
			if (list.Count <= 0) {
				return;
			}
			int randomCustNum = 0;
			for (int i = 0; i < apdat_.advertList_.Length; i++) {
				if (apdat_.advertList_[i].AddFan()) {
					randomCustNum++;
				}
			}
			randomCustNum /= 2;
			if (randomCustNum <= 1) {
				randomCustNum = Lib.GetRand(0, 1);
			}
			if (randomCustNum <= 0) {
				return;
			}
			List<int[]> random = new List<int[]>();
			for (int i = 0; i < randomCustNum; i++) {
				GroupCustomer group = Lib.Random(list);
				for (int j = 0; j < group.list_.Count; j++) {
					random.Add(new int[] { customerGroupCount_, group.list_[j].id_ });
				}
				// The modulo keeps the counter non-negative instead of overflowing.
				customerGroupCount_ = (customerGroupCount_ + 1) % int.MaxValue;
			}
			Vehicle vehicle = new Vehicle(1);
			vehicle.passenger_ = random;
			int[] busIndex = map_.GetBusPos(1, true);
			int[] setPos = map_.GetCellCenter(busIndex[0], busIndex[1]);
			vehicle.SetPosition(setPos, 1);
			vehicle.SetMap(map_);
			apdat_.humans_[1].Add(vehicle);
			map_.CallLobby();
		}

		/// <summary>
		/// Every member of the group shares one group id and arrives 5 ticks after the previous
		/// one; the counter then moves on for the next group.
		/// </summary>
		public void AddCustomerReserve(int[] modelIDs, int ix, int iy, bool lodging) {
			for (int i = 0; i < modelIDs.Length; i++) {
				AddCustomerReserve(modelIDs[i], ix, iy, customerGroupCount_, i * 5, lodging);
			}
			customerGroupCount_ = (customerGroupCount_ + 1) % int.MaxValue;
		}

		private int customerGroupCount_;

		/// <summary>
		/// Layout {model id, x, y, group id, wait, 0 if lodging else 1}; CustomerManage reads these
		/// indices and Save writes the table as is.
		/// </summary>
		public void AddCustomerReserve(int modelID, int ix, int iy, int groupID = -1, int wait = 0, bool lodging = false) {
			int[] table = new int[] {
				modelID,
				ix,
				iy,
				groupID,
				wait,
				lodging ? 0 : 1,
			};
			customerReserve_.Add(table);
		}

		private List<int[]> customerReserve_ = new List<int[]>();

		/// <summary>
		/// Walks the queue backwards so removal is safe and counts each wait down. When due, a
		/// lodging entry calls the lobby and a HumanCustomer is built and placed. If no entrance is
		/// near the cell, the entry stays queued and is retried next tick. Otherwise the human gets
		/// a route to the entrance, a visit command and, for ski interest or lodging, a lobby
		/// command, then joins humans_[0] and the entry is removed.
		/// </summary>
		private void CustomerManage() {
			for (int i = customerReserve_.Count - 1; 0 <= i; i--) {
				int[] table = customerReserve_[i];
				table[4]--;
				if (0 < table[4]) {
					continue;
				}
				if (table[5] == 0) {
					map_.CallLobby();
				}
				Customer cust = apdat_.customerList_[table[0]];
				HumanCustomer h = new HumanCustomer(cust, 0);
				h.groupID_ = table[3];
				h.lodging_ = table[5] == 0;
				h.reserve_ = h.lodging_;
				h.SetMap(map_);
				int[] pos = map_.GetCellCenter(table[1], table[2]);
				h.SetPosition(pos, 2);
				MapChip chip = map_.GetNearEntrance(table[1], table[2], true);
				if (chip == null) {
					continue;
				}
				h.AddCommandMoveRoute(chip.GetCellCenter());
				h.AddCommandVisiting();
				if (h.playSkiInterest_ || h.lodging_) {
					h.AddCommandGoLobby(true);
				}
				apdat_.humans_[0].Add(h);
				customerReserve_.RemoveAt(i);
			}
		}

		/// <summary>
		/// The write order here is the read order in Load; adding, removing or reordering a field
		/// needs the same change there or older saves misread.
		/// </summary>
		public void Save(java.io.OutputStream os) {
			StreamUtil.WriteLong(os, (long)money_);
			StreamUtil.WriteString(os, saveName_);
			StreamUtil.WriteInt(os, this.delayEventStock_.Size());
			for (int i = 0; i < this.delayEventStock_.Size(); i++) {
				DelayEvent d = this.delayEventStock_.ElementAt(i);
				d.Save(os);
			}
			Lib.WriteExIntArray(os, researchPoint_);
			StreamUtil.WriteInt(os, moneyTable_.Length);
			for (int i = 0; i < moneyTable_.Length; i++) {
				Lib.WriteLongDoubleArray(os, moneyTable_[i]);
			}
			StreamUtil.WriteInt(os, eventFlag_.Length);
			for (int i = 0; i < eventFlag_.Length; i++) {
				StreamUtil.WriteByte(os, (sbyte)eventFlag_[i]);
			}
			StreamUtil.WriteInt(os, state_.Length);
			for (int i = 0; i < state_.Length; i++) {
				StreamUtil.WriteInt(os, (int)state_[i]);
			}
			StreamUtil.WriteInt(os, count_.Length);
			for (int i = 0; i < count_.Length; i++) {
				StreamUtil.WriteInt(os, count_[i]);
			}
			StreamUtil.WriteInt(os, effect_.Size());
			for (int i = 0; i < effect_.Size(); i++) {
				Lib.WriteIntArray(os, effect_.ElementAt(i));
			}
			map_.Save(os);
			StreamUtil.WriteInt(os, this.customerReserve_.Count);
			for (int i = 0; i < this.customerReserve_.Count; i++) {
				Lib.WriteIntArray(os, this.customerReserve_[i]);
			}
			StreamUtil.WriteInt(os, this.customerGroupCount_);
			Lib.WriteIntArray(os, rallyItem_);
			Lib.WriteIntDoubleArray(os, fan_);
			StreamUtil.WriteInt(os, this.oldSeasonFan_);
			StreamUtil.WriteInt(os, this.workers_.Count);
			for (int i = 0; i < this.workers_.Count; i++) {
				this.workers_[i].Save(os);
			}
			StreamUtil.WriteBoolean(os, openReserve_);
			StreamUtil.WriteInt(os, weather_);
			StreamUtil.WriteInt(os, weatherNext_);
			StreamUtil.WriteInt(os, this.achievePopup_.Count);
			for (int i = 0; i < this.achievePopup_.Count; i++) {
				Lib.WriteIntArray(os, this.achievePopup_[i]);
			}
			Lib.WriteIntList(os, fewMoneyCustomer_);
			Lib.WriteLongArray(os, this.monthlyReport_);
			StreamUtil.WriteInt(os, this.menuOpenInfo_.Count);
			for (int i = 0; i < this.menuOpenInfo_.Count; i++) {
				Lib.WriteIntArray(os, this.menuOpenInfo_[i]);
			}
			StreamUtil.WriteInt(os, this.sponsorSupport_.Count);
			for (int i = 0; i < this.sponsorSupport_.Count; i++) {
				Lib.WriteIntDoubleArray(os, this.sponsorSupport_[i]);
			}
			StreamUtil.WriteInt(os, this.fallDownEffect_.Count);
			for (int i = 0; i < this.fallDownEffect_.Count; i++) {
				Lib.WriteIntArray(os, this.fallDownEffect_[i]);
			}
			StreamUtil.WriteInt(os, this.seasonInfoList_.Count);
			for (int i = 0; i < this.seasonInfoList_.Count; i++) {
				this.seasonInfoList_[i].Save(os);
			}
			this.feverExp_.Save(os);
		}

		/// <summary>
		/// flg records how far reading got and is added to the rethrown message. Saved moneyTable_
		/// and count_ may be shorter than now, and state_ reads every saved value but keeps only
		/// those that fit. eventFlag_ keeps its current array, so flags missing from the save stay
		/// at their constructor value, while missing state_ slots become 0 rather than the new-game
		/// defaults.
		/// </summary>
		public void Load(java.io.InputStream ism) {
			int flg = 0;
			try {
				money_ = (SecureLong)StreamUtil.ReadLong(ism);
				saveName_ = StreamUtil.ReadString(ism);
				flg = 1;
				delayEventStock_ = new java.util.Vector<DelayEvent>();
				int len = StreamUtil.ReadInt(ism);
				for (int i = 0; i < len; i++) {
					DelayEvent d = new DelayEvent();
					d.Load(ism);
					this.delayEventStock_.AddElement(d);
				}
				flg = 2;
				researchPoint_ = Lib.ReadExIntArray(ism);
				moneyTable_ = java.util.JTool.MakeArray<long[][][]>(MONEY_TYPE_LIST.Length, 2, 2);
				len = StreamUtil.ReadInt(ism);
				for (int i = 0; i < moneyTable_.Length; i++) {
					if (len <= i) {
						break;
					}
					moneyTable_[i] = Lib.ReadLongDoubleArray(ism);
				}
				flg = 3;
				len = StreamUtil.ReadInt(ism);
				for (int i = 0; i < len; i++) {
					if (eventFlag_.Length <= i) {
						break;
					}
					eventFlag_[i] = (SecureByte)StreamUtil.ReadByte(ism);
				}
				len = StreamUtil.ReadInt(ism);
				state_ = new SecureInt[STATE_END];
				for (int i = 0; i < state_.Length; i++) {
					state_[i] = (SecureInt)0;
				}
				for (int i = 0; i < len; i++) {
					int num = StreamUtil.ReadInt(ism);
					if (i < state_.Length) {
						state_[i] = (SecureInt)num;
					}
				}
				len = StreamUtil.ReadInt(ism);
				count_ = new int[COUNT_END];
				for (int i = 0; i < count_.Length; i++) {
					if (len <= i) {
						break;
					}
					count_[i] = StreamUtil.ReadInt(ism);
				}
				flg = 4;
				len = StreamUtil.ReadInt(ism);
				effect_ = new java.util.Vector<int[]>();
				for (int i = 0; i < len; i++) {
					effect_.Add(Lib.ReadIntArray(ism));
				}
				// The map loads inline at this point in the stream; LoadFinal must be called
				// afterwards to finish it.
				map_ = new map.Map();
				map_.Load(ism);
				customerReserve_ = new List<int[]>();
				len = StreamUtil.ReadInt(ism);
				for (int i = 0; i < len; i++) {
					customerReserve_.Add(Lib.ReadIntArray(ism));
				}
				this.customerGroupCount_ = StreamUtil.ReadInt(ism);
				rallyItem_ = Lib.ReadIntArray(ism);
				fan_ = Lib.ReadIntDoubleArray(ism);
				this.oldSeasonFan_ = StreamUtil.ReadInt(ism);
				len = StreamUtil.ReadInt(ism);
				this.workers_ = new List<WorkerManager>();
				for (int i = 0; i < len; i++) {
					WorkerManager v = new WorkerManager();
					v.Load(ism);
					this.workers_.Add(v);
				}
				this.openReserve_ = StreamUtil.ReadBoolean(ism);
				weather_ = StreamUtil.ReadInt(ism);
				this.weatherNext_ = StreamUtil.ReadInt(ism);
				this.achievePopup_ = new List<int[]>();
				len = StreamUtil.ReadInt(ism);
				for (int i = 0; i < len; i++) {
					achievePopup_.Add(Lib.ReadIntArray(ism));
				}
				this.fewMoneyCustomer_ = Lib.ReadIntList(ism);
				this.monthlyReport_ = Lib.ReadLongArray(ism);
				this.menuOpenInfo_ = new List<int[]>();
				len = StreamUtil.ReadInt(ism);
				for (int i = 0; i < len; i++) {
					menuOpenInfo_.Add(Lib.ReadIntArray(ism));
				}
				this.sponsorSupport_ = new List<int[][]>();
				len = StreamUtil.ReadInt(ism);
				for (int i = 0; i < len; i++) {
					sponsorSupport_.Add(Lib.ReadIntDoubleArray(ism));
				}
				this.fallDownEffect_ = new List<int[]>();
				len = StreamUtil.ReadInt(ism);
				for (int i = 0; i < len; i++) {
					fallDownEffect_.Add(Lib.ReadIntArray(ism));
				}
				this.seasonInfoList_ = new List<Player.SeasonInfo>();
				len = StreamUtil.ReadInt(ism);
				for (int i = 0; i < len; i++) {
					SeasonInfo si = new SeasonInfo();
					si.Load(ism);
					seasonInfoList_.Add(si);
				}
				this.feverExp_.Load(ism);
			} catch (System.Exception e) {
				if (Config.DEBUG) {
					Log.Info(e);
				}
				throw new System.Exception("Player.load() err=" + flg + ":" + e);
			}
		}

		public void LoadFinal() {
			map_.LoadFinal();
		}

		public void SaveTakeData(java.io.OutputStream os) {
		}

		public void LoadTakeData(java.io.InputStream ism) {
		}

		/// <summary>
		/// One season's profit, cost, popularity, mood and guest totals with the player's rank in
		/// categories 0 (money), 1 (popularity) and 2 (mood). The ranks stay -1 until UpdateRanking
		/// runs, and other category numbers read as 0. Save and Load use the same field order.
		/// </summary>
		public class SeasonInfo {
			public SeasonInfo() {
			}

			public long GetValue(int type) {
				if (type == 0) {
					return moneyProfit_;
				}
				if (type == 1) {
					return popular_;
				}
				if (type == 2) {
					return mood_;
				}
				return 0;
			}
			/// <summary>
			/// GetValue of every ranking type.
			/// </summary>
			public long[] GetValues() {
				return new long[] { GetValue(0), GetValue(1), GetValue(2) };
			}
			public int GetRanking(int type) {
				if (type == 0) {
					return rankMoney_;
				}
				if (type == 1) {
					return rankPopular_;
				}
				if (type == 2) {
					return rankMood_;
				}
				return 0;
			}
			public void Save(java.io.OutputStream os) {
				StreamUtil.WriteInt(os, rankMoney_);
				StreamUtil.WriteInt(os, rankPopular_);
				StreamUtil.WriteInt(os, rankMood_);
				StreamUtil.WriteLong(os, moneyProfit_);
				StreamUtil.WriteLong(os, moneyCost_);
				StreamUtil.WriteInt(os, popular_);
				StreamUtil.WriteInt(os, mood_);
				StreamUtil.WriteInt(os, guest_);
			}
			public void Load(java.io.InputStream ism) {
				rankMoney_ = StreamUtil.ReadInt(ism);
				rankPopular_ = StreamUtil.ReadInt(ism);
				rankMood_ = StreamUtil.ReadInt(ism);
				moneyProfit_ = StreamUtil.ReadLong(ism);
				moneyCost_ = StreamUtil.ReadLong(ism);
				popular_ = StreamUtil.ReadInt(ism);
				mood_ = StreamUtil.ReadInt(ism);
				guest_ = StreamUtil.ReadInt(ism);
			}
			public long moneyProfit_;
			public long moneyCost_;
			public int popular_;
			public int mood_;
			public int guest_;

			public int rankMoney_ = -1;
			public int rankPopular_ = -1;
			public int rankMood_ = -1;
		}

		/// <summary>
		/// Passed to UpdataMapInfo so the map can work out where this model can be placed at the
		/// given rotation.
		/// </summary>
		public class BuildChipInfo {
			public BuildChipInfo(ChipModel model, int rotate) {
				model_ = model;
				rotale_ = rotate;
			}

			public ChipModel model_;
			public int rotale_;
		}

		/// <summary>
		/// Passed to UpdataMapInfo so the map can work out where this lift can be placed, with the
		/// reverse_ and end_ options.
		/// </summary>
		public class BuildLiftInfo {
			public BuildLiftInfo(LiftSet lift, bool reverse, bool end) {
				lift_ = lift;
				reverse_ = reverse;
				end_ = end;
			}
			public LiftSet lift_;
			public bool reverse_;
			public bool end_;
		}
	}
}
