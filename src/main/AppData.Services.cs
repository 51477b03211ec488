/*
 * A single AppData instance holds the game's shared state and services: save records, resources,
 * data tables, the calendar, sound, server queries and drawing helpers. Saving and loading run
 * through SaveData and WriteRecord, always in one fixed order: the save_ block, the 40 data tables
 * in the order ForEachData lists them, the player, then the guests. LoadGame and SaveGame must
 * keep that order in step, and the take-over record written by SaveNextGame is read once by
 * NewGame. Objects to draw are first queued per layer with InsertGameObject, then sorted by depth
 * with Zsort, then drawn and removed with DrawZSortObjects.
 */
using System;
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using form;
using game;
using game.map;
using ext.util;
using java.io;
using java.util;
using surface;

namespace main {
/// <summary>
/// アプリ全体のデータ: フォーム, セーブ, リソース, データ表, 季節と時間, 共通の描画・演出・音・通信.
/// </summary>
public partial class AppData {
	/// <summary>
	/// The only instance, assigned inside the constructor; other code reads it directly or through
	/// GetInstance.
	/// </summary>
	public static AppData apdat_;

	public BootForm frmBoot_;
	public TitleForm frmTitle_;
	public GameForm frmGame_;

	public static AppData GetInstance() {
		// The constructor stores itself in apdat_, so the new object's value is not needed here.
		if (apdat_ == null) {
			new AppData();
		}
		return apdat_;
	}

	AppData() {
		// Assigned before the forms are built, so any GetInstance call made while their
		// constructors run gets this instance instead of creating a second one.
		apdat_ = this;
		RecordStore.SetListener(new RecordStoreResume());
		frmBoot_ = new BootForm();
		frmTitle_ = new TitleForm();
	}

	public static void Gc() {
		GC.Collect();
	}

	// ================================================================
	// セーブ
	// ================================================================

	/// <summary>
	/// セーブの値の組: ints, strs, bins, lngs.
	/// sysSave_: ints[0] 版, [3] BGM 音量 0-5, [5] 認証までの起動回数, [6] -1 で送信ダイアログ, [17] root;
	/// strs[0]/[1] ハイスコアの名前, [10] エラーログ; lngs[0]/[1] クリアポイント, [2]/[3] 最高資金;
	/// bins[0] サービス, [13] リソースのパッチ.
	/// save_: ints[1] 年, [2] 月, [3] 一日の秒, [11] プレイ秒, [12] リフト id, [13] マップ id.
	/// </summary>
	public class SaveData {
		/// <summary>
		/// Slot meanings are listed above; a new SaveData starts with every int and long at zero
		/// and every bins entry null.
		/// </summary>
		public int[] ints = new int[32];
		public string[] strs = new string[16];
		public byte[][] bins = new byte[16][];
		public long[] lngs = new long[8];

		public SaveData() {
			// Strings start empty rather than null, because Save writes every entry of strs.
			for (int i = 0; i < strs.Length; i++) strs[i] = string.Empty;
		}

		/// <summary>
		/// Stream layout: the int array, then a count and each string, then a count and for each
		/// binary its length (-1 for null) and its bytes, then the long array. Load must read
		/// exactly this order.
		/// </summary>
		public void Save(OutputStream os) {
			Lib.WriteIntArray(os, ints);
			StreamUtil.WriteInt(os, strs.Length);
			for (int i = 0; i < strs.Length; i++) StreamUtil.WriteString(os, strs[i]);
			StreamUtil.WriteInt(os, bins.Length);
			for (int i = 0; i < bins.Length; i++) {
				// A null entry is written as length -1 with no bytes, so Load can restore it as
				// null.
				StreamUtil.WriteInt(os, bins[i] == null ? -1 : bins[i].Length);
				if (bins[i] != null) os.Write(bins[i]);
			}
			Lib.WriteLongArray(os, lngs);
		}

		public void Load(InputStream ism) {
			// The arrays are replaced with the stored ones, so after loading their lengths are
			// whatever was saved, not the defaults above.
			ints = Lib.ReadIntArray(ism);
			strs = new string[StreamUtil.ReadInt(ism)];
			for (int i = 0; i < strs.Length; i++) strs[i] = StreamUtil.ReadString(ism);
			bins = new byte[StreamUtil.ReadInt(ism)][];
			for (int i = 0; i < bins.Length; i++) {
				int len = StreamUtil.ReadInt(ism);
				// A length of -1 leaves the slot null, the same as when it was saved.
				if (len < 0) continue;
				bins[i] = new byte[len];
				ism.ReadFully(bins[i]);
			}
			lngs = Lib.ReadLongArray(ism);
		}
	}

	/// <summary>セーブ領域 (store 0) のレコード.</summary>
	const int RECORD_SYSTEM = 0;
	const int RECORD_GAME = 1;
	const int RECORD_NEXT_GAME = 2;
	/// <summary>アプリの版.</summary>
	const int VERSION = 113;

	/// <summary>
	/// System data (settings, high scores, error log) is kept in record 0 apart from the game
	/// record, so it survives starting a new game.
	/// </summary>
	public SaveData sysSave_;
	public SaveData save_;
	public Player player_;

	/// <summary>システムデータを読む. 無ければ (初回起動) false.</summary>
	public bool LoadSystem() {
		// Record RECORD_SYSTEM of store 0; a missing or empty record means no system data has been
		// saved yet.
		byte[] data = RecordStore.ReadRecord(0, RECORD_SYSTEM);
		if (data == null || data.Length == 0) {
			return false;
		}
		sysSave_ = new SaveData();
		sysSave_.Load(new ByteArrayInputStream(data));
		return true;
	}

	public void SaveSystem() {
		WriteRecord(RECORD_SYSTEM, sysSave_.Save);
	}

	/// <summary>
	/// Fresh system data: the version is stamped into ints[0] and the BGM volume in ints[3] starts
	/// at 3 of the 0-5 range.
	/// </summary>
	public void InitSystemSaveData() {
		sysSave_ = new SaveData();
		sysSave_.ints[0] = VERSION;
		sysSave_.ints[3] = 3;
	}

	/// <summary>
	/// The whole record is built in memory first and written in one call, so a record is only
	/// replaced by a complete byte array.
	/// </summary>
	void WriteRecord(int record, Action<OutputStream> write) {
		ByteArrayOutputStream bos = new ByteArrayOutputStream();
		write(bos);
		RecordStore.WriteRecord(0, record, bos.ToByteArray());
	}

	/// <summary>ゲームのセーブがあるか.</summary>
	public bool IsGameSave() {
		// SaveNextGame and NewGame use the same test for their own record: null or zero length
		// means absent.
		byte[] data = RecordStore.ReadRecord(0, RECORD_GAME);
		return data != null && 0 < data.Length;
	}

	/// <summary>
	/// ゲームを保存する: save_, 各データ表, プレイヤー (マップ, リフト), お客の順.
	/// withSystem ならシステムデータも保存する.
	/// </summary>
	public void SaveGame(bool withSystem) {
		// The order written here (save_, tables, player, guest count, guests) is the order
		// LoadGame reads back; changing one side alone breaks old and new saves.
		WriteRecord(RECORD_GAME, (os) => {
			save_.Save(os);
			ForEachData((d) => d.Save(os));
			player_.Save(os);
			// Only humans_[0] is saved; the list in humans_[1] is rebuilt empty when a game is
			// loaded.
			Vector<HumanBase> guests = humans_[0];
			StreamUtil.WriteInt(os, guests.Size());
			for (int i = 0; i < guests.Size(); i++) {
				guests.ElementAt(i).Save(os);
			}
		});
		if (withSystem) {
			SaveSystem();
		}
	}

	/// <summary>
	/// 保存したゲームを読む. お客はプレイヤーの後に読み, リフトの乗客をつないでから
	/// (Player.LoadFinal) お客を仕上げる (DeserializeFinal).
	/// </summary>
	public void LoadGame() {
		// Precondition: a game record exists (see IsGameSave).
		InputStream ism = new ByteArrayInputStream(RecordStore.ReadRecord(0, RECORD_GAME));
		frmGame_ = new GameForm();
		save_ = new SaveData();
		save_.Load(ism);
		ForEachData((d) => d.Load(ism));
		// Both human lists are replaced, so anything left from a previous game is dropped.
		humans_ = new Vector<HumanBase>[] { new Vector<HumanBase>(), new Vector<HumanBase>() };
		player_ = new Player();
		player_.Load(ism);
		// The count written by SaveGame says how many HumanCustomer entries follow.
		int customerCount = StreamUtil.ReadInt(ism);
		for (int i = 0; i < customerCount; i++) {
			HumanCustomer h = new HumanCustomer();
			h.Load(ism);
			humans_[0].AddElement(h);
		}
		// The second pass runs only after every guest is in humans_[0], so LoadFinal and
		// DeserializeFinal can look up other guests by their loaded state.
		player_.LoadFinal();
		for (int i = 0; i < customerCount; i++) {
			humans_[0].ElementAt(i).DeserializeFinal();
		}
		// The chip set follows the loaded month, e.g. a save made in month 7 switches resChip_ to
		// resSeason_[1].
		LoadSeason(GetSeason());
	}

	/// <summary>
	/// 新しいゲーム: データ表を初めに戻し, 引き継ぎ (SaveNextGame) があれば読んでから消し, マップ 0 で始める.
	/// </summary>
	public void NewGame() {
		frmGame_ = new GameForm();
		save_ = new SaveData();
		// Year 1, month START_MONTH and second START_SECOND; with 7 * 3600 = 25200 seconds,
		// GetHour gives 7 and GetTimeZone gives 0.
		save_.ints[1] = 1;
		save_.ints[2] = START_MONTH;
		save_.ints[3] = START_SECOND;
		// Every table row is reset before any take-over data is applied on top of it.
		ForEachData((d) => {
			d.NewGame();
			d.FindNewDelete();
		});
		humans_ = new Vector<HumanBase>[] { new Vector<HumanBase>(), new Vector<HumanBase>() };
		player_ = new Player();
		// Take-over data is read with the same table order SaveNextGame wrote it.
		byte[] take = RecordStore.ReadRecord(0, RECORD_NEXT_GAME);
		if (take != null && 0 < take.Length) {
			InputStream ism = new ByteArrayInputStream(take);
			ForEachData((d) => d.LoadTakeData(ism));
			player_.LoadTakeData(ism);
			// The record is overwritten with an empty array right away, so the carried-over data
			// is used by only one new game.
			RecordStore.WriteRecord(0, RECORD_NEXT_GAME, new byte[0]);
		}
		// Called after the take-over load, so the player starts with any carried-over values in
		// place.
		player_.NewGame(0);
		LoadSeason(GetSeason());
	}

	/// <summary>次のゲームへの引き継ぎを保存する (新しいゲームで読む).</summary>
	public void SaveNextGame() {
		WriteRecord(RECORD_NEXT_GAME, (os) => {
			ForEachData((d) => d.SaveTakeData(os));
			player_.SaveTakeData(os);
		});
		SaveSystem();
	}

	/// <summary>エラーログに足す (最後の 1024 文字を残す) .</summary>
	public void AddErrorLog(string log) {
		// Only the newest 1024 characters are kept; a 1000-character log plus a 100-character
		// entry keeps characters 76 onward.
		string s = sysSave_.strs[10] + log;
		sysSave_.strs[10] = s.Length > 1024 ? s.Substring(s.Length - 1024) : s;
		// The system record is rewritten on every entry, so the log is stored even if the app
		// stops right after.
		SaveSystem();
	}

	/// <summary>エラー報告: タグとエラーログ (withSave ならゲームのセーブも) をサーバへ送る.</summary>
	public void SendSaveData(string tag, bool withSave, Exception err) {
		// The error is logged first, so the log sent below already contains it.
		AddErrorLog(tag + ":" + err + "\n");
		// With withSave the raw game record goes along, Base64-encoded and then URL-escaped like
		// the other fields.
		byte[] save = withSave ? RecordStore.ReadRecord(0, RECORD_GAME) : null;
		Cgi(cfg.MyConfig.URL_DATA, "tag=" + Uri.EscapeDataString(tag) + "&log=" + Uri.EscapeDataString(sysSave_.strs[10])
			+ (save == null ? string.Empty : "&save=" + Uri.EscapeDataString(Convert.ToBase64String(save))));
	}

	public long GetMoneyHighScore() {
		return sysSave_.lngs[2];
	}

	/// <summary>
	/// Both long slots get the same value.
	/// </summary>
	public void SetMoneyHighScore(long money) {
		sysSave_.lngs[2] = money;
		sysSave_.lngs[3] = money;
	}

	// ================================================================
	// 通信
	// ================================================================

	/// <summary>ユーザー登録. 返事の行: [0] 結果 (0 = 成功), [1] 最新の版.</summary>
	public byte[] CgiRegist(string uid, string ver) {
		return Cgi(cfg.MyConfig.URL_REGIST, "uid=" + uid + "&ver=" + ver);
	}

	/// <summary>以前のスコア. 返事の行: [0] 結果, [1] key の各値 (カンマ区切り).</summary>
	public byte[] CgiGetScore(string key) {
		return Cgi(cfg.MyConfig.URL_GET_SCORE, "key=" + key);
	}

	/// <summary>サーバへの問い合わせ. 結果が 0 でなければ失敗.</summary>
	byte[] Cgi(string url, string query) {
		// Every query starts with pid from the configuration, followed by the caller's own fields.
		byte[] data = Http.Get(url + "?pid=" + cfg.MyConfig.PID + "&" + query);
		// The reply is read as UTF-8 text; its first line must be exactly "0", otherwise, or on no
		// reply, an exception names the URL. The caller gets the raw bytes and parses the later
		// lines itself.
		if (data == null || StringUtil.Split(System.Text.Encoding.UTF8.GetString(data), "\n")[0] != "0") {
			throw new Exception("cgi error:" + url);
		}
		return data;
	}

	public string GetHttpErrorText() {
		return Language.LT("通信に失敗しました。") + "\n" + Http.GetErrorText();
	}

	// ================================================================
	// リソース
	// ================================================================

	public ResourceManager resCom_;
	public ResourceManager resSound_;
	public ResourceManager resGame_;
	public ResourceManager resWindow_;
	public ResourceManager resEffect_;
	public ResourceManager resLift_;
	public ResourceManager resBody_;
	public ResourceManager resWear_;
	public ResourceManager resHead_;
	public ResourceManager resNude_;
	public ResourceManager resSwim_;
	public ResourceManager resSki_;
	public ResourceManager resClerk_;
	public ResourceManager resAnimal_;
	public ResourceManager resHisyo_;
	public ResourceManager resMiniMap_;
	public ResourceManager resWall_;
	public ResourceManager resRace_;
	public ResourceManager resRaceParts_;
	/// <summary>季節 (春夏秋冬) ごとのマップチップ (レコード 25-28). resChip_ は今の季節のもの.</summary>
	public ResourceManager[] resSeason_ = new ResourceManager[4];
	/// <summary>
	/// The current season's chip set; it points at one of resSeason_ and changes only in
	/// LoadSeason.
	/// </summary>
	public ResourceManager resChip_;

	/// <summary>パッケージ (store 1) のレコードのファイル名 [store][record].</summary>
	public static string[][] RSFILENAMESS = {
		new string[0],
		new string[] { "1/0", "1/1", "1/2" },
	};

	/// <summary>音のうち BGM の番号 (PlayBgm の番号順). 4 はループしない.</summary>
	public static int[] BGM = { 0, 1, 2, 3, 4 };

	/// <summary>array の中の value の位置. 無ければ -1.</summary>
	public static int Search(int[] array, int value) {
		// Returns the first match, or -1 when value is absent.
		return Array.IndexOf(array, value);
	}

	/// <summary>パッケージのレコード番号のリソース.</summary>
	public ResourceManager GetResourceManager(int record) {
		// Record numbers not listed here have no manager and return null; this switch and
		// SetResourceManager must list the same numbers.
		switch (record) {
		case 1: return resCom_;
		case 2: return resSound_;
		case 4: return resGame_;
		case 6: return resWindow_;
		case 7: return resEffect_;
		case 9: return resLift_;
		case 11: return resBody_;
		case 14: return resWear_;
		case 15: return resHead_;
		case 16: return resNude_;
		case 17: return resSwim_;
		case 18: return resSki_;
		case 20: return resClerk_;
		case 21: return resAnimal_;
		case 22: return resRace_;
		case 23: return resRaceParts_;
		// Records 25 to 28 map in order to spring, summer, autumn and winter, e.g. record 27 is
		// resSeason_[2].
		case 25: case 26: case 27: case 28: return resSeason_[record - 25];
		case 29: return resHisyo_;
		case 30: return resMiniMap_;
		case 31: return resWall_;
		}
		return null;
	}

	public void SetResourceManager(int record, ResourceManager res) {
		// Unknown record numbers are ignored.
		switch (record) {
		case 1: resCom_ = res; break;
		case 2: resSound_ = res; break;
		case 4: resGame_ = res; break;
		case 6: resWindow_ = res; break;
		case 7: resEffect_ = res; break;
		case 9: resLift_ = res; break;
		case 11: resBody_ = res; break;
		case 14: resWear_ = res; break;
		case 15: resHead_ = res; break;
		case 16: resNude_ = res; break;
		case 17: resSwim_ = res; break;
		case 18: resSki_ = res; break;
		case 20: resClerk_ = res; break;
		case 21: resAnimal_ = res; break;
		case 22: resRace_ = res; break;
		case 23: resRaceParts_ = res; break;
		case 25: case 26: case 27: case 28: resSeason_[record - 25] = res; break;
		case 29: resHisyo_ = res; break;
		case 30: resMiniMap_ = res; break;
		case 31: resWall_ = res; break;
		}
	}

	/// <summary>季節のマップチップに切り替える.</summary>
	public void LoadSeason(int season) {
		// Season index 0 to 3, as GetSeason returns it.
		resChip_ = resSeason_[season];
	}

	// ================================================================
	// データ表
	// ================================================================

	public Talk[] talkList_;
	public EventData[] eventList_;
	public News[] newsList_;
	public EvMessage[] evMessageList_;
	public Help[] helpList_;
	public BalloonData[] fukidashiList_;
	public HideArea[] hideArea_;
	public ChipModel[] chipModelList_;
	public Name[] nameList_;
	public Wall[] wallList_;
	public DevelopChip[] developChip_;
	public DevelopArea[] developArea_;
	public LiftModel[] liftModelList_;
	public Customer[] customerList_;
	public Ski[] skiList_;
	public Trick[] trickList_;
	public ClerkModel[] clerkList_;
	public RaceChipModel[] raceChipList_;
	public Harvest[] harvestList_;
	public Invention[] inventionList_;
	public Advert[] advertList_;
	public Sponsor[] sponsorList_;
	public RallyData[] rallyDataList_;
	public RallyEntry[] rallyEntryList_;
	public RallyItem[] rallyItemList_;
	public RallySkill[] rallySkillList_;
	public EventChar[] eventCharList_;
	public Achieve[] achieveList_;
	public Food[] foodList_;
	public BuildCombo[] buildComboList_;
	public RallyTrick[] rallyTrick_;
	public AnimalModel[] animalList_;
	public Rank[] rankList_;
	public WallDoor[] wallDoorList_;
	public Pumpkin[] pumpkinList_;
	public Spot[] spotList_;
	public Ranking[] rankingList_;
	public Billing[] billingList_;
	public Hisyo[] hisyoList_;
	public WairoTicket[] wairoTicket_;

	/// <summary>scr.inf の行の順 (LoadData の順).</summary>
	Type[] typeList = {
		typeof(Talk), typeof(EventData), typeof(News), typeof(EvMessage), typeof(Help),
		typeof(BalloonData), typeof(HideArea), typeof(ChipModel), typeof(Name), typeof(Wall),
		typeof(DevelopChip), typeof(DevelopArea), typeof(LiftModel), typeof(Customer), typeof(Ski),
		typeof(Trick), typeof(ClerkModel), typeof(RaceChipModel), typeof(Harvest), typeof(Invention),
		typeof(Advert), typeof(Sponsor), typeof(RallyData), typeof(RallyEntry), typeof(RallyItem),
		typeof(RallySkill), typeof(EventChar), typeof(Achieve), typeof(Food), typeof(BuildCombo),
		typeof(RallyTrick), typeof(AnimalModel), typeof(Rank), typeof(WallDoor), typeof(Pumpkin),
		typeof(Spot), typeof(Ranking), typeof(Billing), typeof(Hisyo), typeof(WairoTicket),
	};

	/// <summary>40 のデータ表の各行 (typeList の順) に act をする.</summary>
	void ForEachData(Action<BaseData> act) {
		// This list must follow typeList's order and the order in which saves were written,
		// because loads read the tables back in this sequence. Every table must already be set,
		// since its Length is read.
		BaseData[][] tables = {
			talkList_, eventList_, newsList_, evMessageList_, helpList_,
			fukidashiList_, hideArea_, chipModelList_, nameList_, wallList_,
			developChip_, developArea_, liftModelList_, customerList_, skiList_,
			trickList_, clerkList_, raceChipList_, harvestList_, inventionList_,
			advertList_, sponsorList_, rallyDataList_, rallyEntryList_, rallyItemList_,
			rallySkillList_, eventCharList_, achieveList_, foodList_, buildComboList_,
			rallyTrick_, animalList_, rankList_, wallDoorList_, pumpkinList_,
			spotList_, rankingList_, billingList_, hisyoList_, wairoTicket_,
		};
		for (int i = 0; i < tables.Length; i++) {
			for (int j = 0; j < tables[i].Length; j++) {
				// Empty rows are skipped, so act never receives null.
				if (tables[i][j] != null) act(tables[i][j]);
			}
		}
	}

	/// <summary>団体客 (イベントの移動スクリプト 8 番ごと).</summary>
	public List<GroupCustomer> groupCustomer_;
	/// <summary>マップの人: [0] お客, [1] 乗り物.</summary>
	public Vector<HumanBase>[] humans_;
	/// <summary>ランキング画面の並び.</summary>
	public List<Ranking> rankViewList_;
	/// <summary>建築リストの並びで施設の id から引く値.</summary>
	public int chipModelIdOffset_;

	// ================================================================
	// 季節と時間
	// ================================================================

	public static string[] SEASON_LIST = { "春", "夏", "秋", "冬" };
	/// <summary>季節のビット (Harvest.harvestSeason_ など).</summary>
	public static int[] SEASON_FLAG = { 1, 2, 4, 8 };
	public const int SEASON_SUMMER = 1;
	public const int SEASON_WINTER = 3;
	/// <summary>新しいゲームの月と時刻 (12月 朝7時).</summary>
	const int START_MONTH = 12;
	const int START_SECOND = 7 * 3600;
	/// <summary>月 (1-12) の季節.</summary>
	static int[] MONTH_SEASON = { 3, 3, 3, 0, 0, 1, 1, 1, 2, 2, 2, 3 };
	/// <summary>時刻の区分: 0 朝 (6時から), 1 昼 (10時から), 2 夕方 (16時から), 3 夜 (18時から).</summary>
	static int[] TIME_ZONE_HOUR = { 6, 10, 16, 18 };
	/// <summary>季節ごとの影の色.</summary>
	static int[][] SEASON_SHADOW_COLOR = {
		new int[] { 60, 80, 40 }, new int[] { 40, 70, 30 }, new int[] { 80, 60, 30 }, new int[] { 100, 110, 150 },
	};

	public int GetSeason() {
		return GetSeason(save_.ints[2]);
	}

	public int GetSeason(int month) {
		// Month 1 to 12 moves to index 0 to 11: month 1 gives index 0 and season 3 (winter), month
		// 4 gives index 3 and season 0 (spring), month 12 gives index 11 and season 3.
		return MONTH_SEASON[(month + 11) % 12];
	}

	public int GetSeasonFlag() {
		return SEASON_FLAG[GetSeason()];
	}

	public bool IsWinter() {
		return GetSeason() == SEASON_WINTER;
	}

	/// <summary>スキーシーズン: 11月から4月.</summary>
	public bool IsSkiSeason() {
		// Months 1 to 4 and 11 to 12 count; months 5 to 10 do not.
		int month = save_.ints[2];
		return month <= 4 || 11 <= month;
	}

	public int[] GetSeasonShadowColor() {
		return SEASON_SHADOW_COLOR[GetSeason()];
	}

	public int GetHour() {
		// Whole hours from the seconds of the day, e.g. 61200 seconds gives 17.
		return save_.ints[3] / 3600;
	}

	public int GetTimeZone() {
		return GetTimeZone(GetHour());
	}

	public static int GetTimeZone(int hour) {
		// Hours wrap at 24, so 25 is treated as 1.
		hour %= 24;
		// Finds the latest zone that has already started, e.g. hour 17 passes 18 and stops at 16,
		// giving 2 (evening).
		for (int i = TIME_ZONE_HOUR.Length - 1; 0 <= i; i--) {
			if (TIME_ZONE_HOUR[i] <= hour) return i;
		}
		// Hours before 6 match no zone and count as night (3), the same as hours from 18.
		return TIME_ZONE_HOUR.Length - 1;
	}

	// ================================================================
	// 色と文字
	// ================================================================

	public static readonly int COLOR_FONT_BLACK = Graphics.GetColorOfRGB(72, 48, 24);
	public static readonly int COLOR_FONT_BLUE = Graphics.GetColorOfRGB(40, 60, 200);
	public static readonly int COLOR_FONT_GRAY = Graphics.GetColorOfRGB(128, 128, 128);
	public static readonly int COLOR_COMMAND_BG = Graphics.GetColorOfRGB(255, 232, 160);

	/// <summary>ソフトラベルの文字 (番号順). 空でない文字はどれも違う (文字から番号を引く).</summary>
	public static string[] softLabels_ = {
		"", "閉じる", "決定", "戻る", "", "", "", "セーブ", "", "",
		"", "Web", "", "", "施設情報", "", "", "", "", "",
		"", "", "", "", "", "", "ヘルプ", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "実績", "ランキング", "スポット",
		"棄権", "加工", "メニュー",
	};

	/// <summary>一番上のフォームのソフトラベル label がこのフレームで押されたか.</summary>
	public bool IsPushSoftLabel(int label) {
		MyFormBase top = FormManager.GetInstance().GetTopForm() as MyFormBase;
		// Label 0 is the empty slot and never counts as pressed.
		if (top == null || label == 0) return false;
		Canvas canvas = Canvas.GetInstance();
		// A label counts on either soft key, but only if that key holds this label on the top form
		// and its key bit pulsed this frame.
		return (top.softLabel_[0] == label && canvas.CheckKeyPulse(1 << MyFormBase.KEY_SOFT1))
			|| (top.softLabel_[1] == label && canvas.CheckKeyPulse(1 << MyFormBase.KEY_SOFT2));
	}

	/// <summary>通貨の種類 (Player.AddMoney).</summary>
	public enum MoneyType {
		StampItem = Player.MONEY_TYPE_BUILD,
	}

	/// <summary>建築コマンドのアイコン (BuildCommand.TYPE_ICON_LIST の番号).</summary>
	public static ShortCutIcon[] SHORTCUT_ICON = {
		new ShortCutIcon("決定", 0, 0, ShortCutIcon.FONT_TYPE_BLUE),
		new ShortCutIcon("閉じる", 36, 0, ShortCutIcon.FONT_TYPE_BLUE),
		new ShortCutIcon("開拓", 72, 0, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("予約", 108, 0, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("削除", 144, 0, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("情報", 0, 36, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("移動", 36, 36, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("撤去", 72, 36, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("補充", 108, 36, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("切替", 144, 36, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("ﾁｭｰﾝ", 0, 72, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("強化", 36, 72, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("回転", 72, 72, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("編集", 108, 72, ShortCutIcon.FONT_TYPE_BROWN),
		new ShortCutIcon("戻る", 144, 72, ShortCutIcon.FONT_TYPE_BLUE),
	};

	/// <summary>経営の指標 {見出し, 説明}: 0 人気, 1 環境, 2 ムード, 3 開拓率.</summary>
	public static string[][] MANAGE_LIST = {
		new string[] { "人気", "人気度" },
		new string[] { "環境", "環境度" },
		new string[] { "ムード", "ムード" },
		new string[] { "開拓", "開拓率" },
	};

	public static bool wairoWindowMode_;

	public bool IsWairoWindowMode() {
		return wairoWindowMode_;
	}

	/// <summary>template の &lt;0&gt; を arg で置き換える.</summary>
	public string Replace(string template, string arg) {
		// Only the placeholder "<0>" is replaced.
		return StringUtil.Replace(template, "<0>", arg);
	}

	public static string CommaSeparate(long value) {
		// Group separators follow the current culture, e.g. 1234567 gives 1,234,567.
		return value.ToString("#,0");
	}

	public static T Clamp<T>(T value, T min, T max) where T : IComparable<T> {
		// The low bound is applied first and the high bound last, e.g. Clamp(7, 0, 5) gives 5; if
		// min is greater than max, the result is max.
		return ClampMax(ClampMin(value, min), max);
	}

	public static T ClampMax<T>(T value, T max) where T : IComparable<T> {
		return value.CompareTo(max) > 0 ? max : value;
	}

	public static T ClampMin<T>(T value, T min) where T : IComparable<T> {
		return value.CompareTo(min) < 0 ? min : value;
	}

	// ================================================================
	// フォームとイベント
	// ================================================================

	public bool IsTopForm(FormBase form) {
		return FormManager.GetInstance().GetTopForm() == form;
	}

	public bool Push(FormBase form) {
		return FormManager.GetInstance().Push(form);
	}

	/// <summary>
	/// フォーム formId が一番上のとき, 条件の数を数え直し (EventData.AlreadyTermCount), 条件の揃った
	/// 自動イベントを積み, 積んだ先頭のイベントを進める. 画面を出したら true (そのフレームの処理を止める).
	/// </summary>
	public bool ExeEvent(int formId) {
		FormBase top = FormManager.GetInstance().GetTopForm();
		// Events run only for the form that asked, and only while it is on top.
		if (!(top is MyFormBase) || ((MyFormBase)top).GetId() != formId) return false;
		Vector<DelayEvent> stock = player_.delayEventStock_;
		// Term counts are refreshed before any event checks its conditions.
		EventData.AlreadyTermCount();
		for (int i = 0; i < eventList_.Length; i++) {
			if (eventList_[i] == null) continue;
			// Each event whose conditions hold adds one delayed event to the player's queue.
			DelayEvent d = eventList_[i].ExeAutoEvent(true);
			if (d != null) stock.AddElement(d);
		}
		if (stock.Size() == 0) return false;
		DelayEvent ev = stock.ElementAt(0);
		SubForm f = EventData.ExeEvent(ev, true);
		// Only the head is executed per call; it leaves the queue once its active_ is 1, otherwise
		// it is run again on a later call.
		if (ev.active_ == 1) stock.RemoveElementAt(0);
		// True only when a sub-form came back and was pushed, which tells the caller to stop its
		// frame.
		return f != null && Push(f);
	}

	/// <summary>イベント id を先頭に積む. rep は文中の &lt;0&gt;.</summary>
	public void StartEvent(int id, string rep = "") {
		// The event is started with no speaking character (Talk.CHAR_NONE).
		eventList_[id].StartEvent(Talk.CHAR_NONE, 0, rep);
	}

	// ================================================================
	// 音
	// ================================================================

	SoundBase bgm_;

	public void PlaySe(int id) {
		resSound_.sound[id].Play();
	}

	/// <summary>BGM 番号 (BGM の並び) の曲に替える.</summary>
	public void PlayBgm(int no) {
		// The previous track is stopped first, so only one BGM plays at a time.
		if (bgm_ != null) bgm_.Stop();
		bgm_ = resSound_.sound[BGM[no]];
		bgm_.Play();
	}

	/// <summary>ジングル: 鳴り終わるまで BGM を消す (Main.SetJingle).</summary>
	public void PlayJingle(int id) {
		SoundBase s = resSound_.sound[id];
		s.Play();
		// The jingle is handed to Main so the BGM stays silent while it sounds.
		Main.SetJingle(s);
	}

	/// <summary>画質を下げているか (DataKeys.DATA_QUALITY が 0 でない).</summary>
	public bool IsQualityLow() {
		return save_.ints[DataKeys.DATA_QUALITY] != 0;
	}

	/// <summary>描画の前に画質を確かめる. 高画質なら true.</summary>
	public bool CheckQuality() {
		return !IsQualityLow();
	}

	// ================================================================
	// 描画
	// ================================================================

	/// <summary>枠の箱. dark なら暗い箱. 箱の {x, y, w, h} を返す.</summary>
	public int[] DrawBox(Graphics g, int x, int y, int w, int h, bool dark = false) {
		// Box style 1 is the dark frame and 0 the normal one; the returned array just echoes the
		// arguments.
		Lib.DrawRepeatBox(g, resWindow_, dark ? 1 : 0, x, y, w, h);
		return new int[] { x, y, w, h };
	}

	/// <summary>
	/// 画面中央 (x だけずらす), 上端 y の w×h のウィンドウを出して原点をその左上にする.
	/// back: 後ろを暗く, frame: 枠, titleBar: 題.
	/// </summary>
	public void DrawWindow(Graphics g, int w, int h, int x, int y, string title, bool back, bool frame, bool titleBar) {
		GameView view = MyFormBase.view_;
		// The dimming fill uses screen coordinates, so the origin is reset before drawing it.
		g.SetOrigin(0, 0);
		if (back) {
			g.SetColor(0, 0, 0, 96);
			g.FillRect(0, 0, view.GetGameWidth(), view.GetGameHeight());
		}
		// Centres the window: with a game width of 240, w = 200 and x = 0, the origin moves to
		// (20, y). The origin stays there after the call, so the caller draws inside the window in
		// local coordinates.
		g.SetOrigin((view.GetGameWidth() - w) / 2 + x, y);
		if (frame) {
			Lib.DrawRepeatBox(g, resWindow_, 2, 0, 0, w, h);
		}
		if (titleBar && title != null) {
			g.PushFont(12);
			g.SetColor(COLOR_FONT_BLACK);
			g.DrawString(title, w / 2, 4, Graphics.HCENTER);
			g.PopFont();
		}
	}

	/// <summary>x を中心に y の上に出す吹き出し. 中の {x, y, w, h} を返す.</summary>
	public int[] DrawBalloon(Graphics g, int x, int y, int w, int h) {
		// The box sits above the point with an 8-pixel gap for the tail, e.g. x = 100, y = 200, w
		// = 80, h = 40 gives a box at (60, 152).
		int bx = x - w / 2;
		int by = y - h - 8;
		Lib.DrawRepeatBox(g, resWindow_, 4, bx, by, w, h);
		resWindow_.DrawSeb(g, x, y - 8, 5);
		return new int[] { bx, by, w, h };
	}

	/// <summary>数字の絵 (resCom_ の seb) の文字列. anchor は Graphics の左右.</summary>
	public void DrawNumImage(Graphics g, ResourceManager res, int seb, string str, float x, float y, int layer = 0, int anchor = 0, DelayPaintSeb paint = null, float scale = 1f) {
		// Each character is as wide as the bounding width of the seb's first frame.
		int w = res.seb[seb].GetBoundingRect()[2];
		// A zero or negative width falls back to 8 pixels, and scale multiplies the step.
		float step = (w <= 0 ? 8 : w) * scale;
		// Anchoring shifts the left edge by the full or half string width, e.g. "123" with step 8
		// and RIGHT starts at x - 24, and with HCENTER at x - 12.
		float left = x - ((anchor & Graphics.RIGHT) != 0 ? step * str.Length : (anchor & Graphics.HCENTER) != 0 ? step * str.Length / 2 : 0);
		for (int i = 0; i < str.Length; i++) {
			// The frame is the character's place in NUM_CHARS, e.g. '7' gives frame 7 and ':'
			// gives frame 10.
			int frame = NUM_CHARS.IndexOf(str[i]);
			// A character not in NUM_CHARS draws nothing but still takes up its slot, since
			// positions use i.
			if (frame < 0) continue;
			if (paint != null) {
				paint(g, res, left + i * step, y, seb, frame, layer);
			} else {
				res.DrawSeb(g, left + i * step, y, seb, frame, layer);
			}
		}
	}

	/// <summary>数字の絵の並び: 0-9 の後に記号.</summary>
	const string NUM_CHARS = "0123456789:/-+%.,";

	/// <summary>GameView.AddDelayPaintBuffer の形: 後から描く.</summary>
	public delegate void DelayPaintSeb(Graphics g, ResourceManager res, float x, float y, int seb, int frame, int layer);

	public void DrawNumImage(Graphics g, int seb, string str, float x, float y, int layer = 0, int anchor = 0, DelayPaintSeb paint = null, float scale = 1f) {
		DrawNumImage(g, resCom_, seb, str, x, y, layer, anchor, paint, scale);
	}

	/// <summary>
	/// The number is drawn in its default decimal form, so a negative value starts with '-', which
	/// has its own frame.
	/// </summary>
	public void DrawNumImage(Graphics g, int seb, long value, float x, float y, int layer = 0, int anchor = 0, DelayPaintSeb paint = null, float scale = 1f) {
		DrawNumImage(g, resCom_, seb, "" + value, x, y, layer, anchor, paint, scale);
	}

	/// <summary>head + value + tail.</summary>
	public void DrawNumImage(Graphics g, int seb, string head, long value, string tail, float x, float y, int layer = 0, int anchor = 0, DelayPaintSeb paint = null, float scale = 1f) {
		// head and tail pass through the same lookup, so only NUM_CHARS characters appear.
		DrawNumImage(g, resCom_, seb, head + value + tail, x, y, layer, anchor, paint, scale);
	}

	public void DrawEffect(Graphics g, float x, float y, int id, int frame) {
		resEffect_.DrawSeb(g, x, y, id, frame);
	}

	public int GetEffectMaxFrame(int id) {
		return resEffect_.seb[id].GetMaxFrame();
	}

	/// <summary>状態のアイコン (resCom_ の絵の番号 id).</summary>
	public void DrawStateIcon(Graphics g, float x, float y, int id) {
		resCom_.DrawSeb(g, x, y, 30, id);
	}

	/// <summary>経営の指標 (MANAGE_LIST) のアイコン. small は小さい絵.</summary>
	public void DrawManageIcon(Graphics g, float x, float y, int type, bool small) {
		resCom_.DrawSeb(g, x, y, small ? 62 : 61, type);
	}

	/// <summary>seb を幅 w, 高さ h に伸ばして描く (-1 はそのまま).</summary>
	public void DrawSebScale(Graphics g, float x, float y, Seb seb, int frame, int w, int h) {
		int[] rect = seb.GetBoundingRect();
		// The scale is the target size over the bounding size, e.g. a 32-pixel-wide frame drawn at
		// w = 64 gives sx = 2. A negative target or a zero-sized frame keeps scale 1.
		float sx = w < 0 || rect[2] == 0 ? 1f : (float)w / rect[2];
		float sy = h < 0 || rect[3] == 0 ? 1f : (float)h / rect[3];
		Image[] img = seb.GetManager().img;
		int[][] sprites = seb.GetSprites(frame);
		for (int i = 0; i < sprites.Length; i++) {
			int[] sp = sprites[i];
			// Sprites with a negative image index are skipped.
			if (sp[1] < 0) continue;
			g.DrawScaledImage(img[sp[1]], x + sp[6] * sx, y + sp[7] * sy, sp[4] * sx, sp[5] * sy, sp[2], sp[3], sp[4], sp[5]);
		}
	}

	/// <summary>施設に要る資源 {id, 数} の帯 (画面の幅 width, 上端 y).</summary>
	public void DrawHarvestCostBar(Graphics g, int width, int y, int[][] cost, int frame) {
		// Nothing is drawn, not even the strip, when there is no cost.
		if (cost.Length == 0) return;
		g.SetColor(0, 0, 0, 128);
		g.FillRect(0, y, width, 20);
		g.PushFont(10);
		for (int i = 0; i < cost.Length; i++) {
			Harvest h = harvestList_[cost[i][0]];
			int x = 4 + i * 60;
			h.DrawIcon(g, x, y + 2);
			// The count turns red while the stock is below what is needed, e.g. 3 held against 5
			// required.
			g.SetColor(h.GetNum() < cost[i][1] ? Graphics.GetColorOfRGB(255, 80, 80) : Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawString(h.GetNum() + "/" + cost[i][1], x + 18, y + 4);
		}
		g.PopFont();
	}

	/// <summary>見下ろしの座標にする: 升目の菱形が軸にそろった正方形になる.</summary>
	public int[] TransormTopView(int x, int y) {
		// Rotates diamond map coordinates into an upright square, e.g. (16, 8) becomes (16, 0) and
		// (-16, 8) becomes (0, 16).
		return new int[] { y + x / 2, y - x / 2 };
	}

	// ================================================================
	// 演出とポップアップ
	// ================================================================

	/// <summary>マップの演出 {種類 (0 お金, 1 資源), x, y, 値, 経過, 資源}.</summary>
	List<int[]> mainEffect_ = new List<int[]>();
	const int MAIN_EFFECT_FRAME = 30;
	/// <summary>下に出す知らせ {文, 経過}.</summary>
	List<object[]> popup_ = new List<object[]>();
	const int POPUP_FRAME = 60;
	/// <summary>開拓で得た資源 {資源, 数, 経過}.</summary>
	List<int[]> getPopup_ = new List<int[]>();
	const int GET_POPUP_FRAME = 40;

	/// <summary>マップの演出 id を (x, y) に.</summary>
	public void AddEffect(int x, int y, int id) {
		AddEffect(id, x, y, 0);
	}

	public void AddEffect(int id, int x, int y, int frame) {
		// Goes into the player's own effect list, not into mainEffect_.
		player_.effect_.AddElement(new int[] { Player.EFFECT_NORMAL_EFFECT, id, x, y, frame });
	}

	public void AddMoneyEffect(int x, int y, int money) {
		// Slot 4 is the age counter, which starts at 0; slot 5 is unused for money.
		mainEffect_.Add(new int[] { 0, x, y, money, 0, 0 });
	}

	public void AddHarvestGetEffect(int x, int y, int harvest, int count) {
		mainEffect_.Add(new int[] { 1, x, y, count, 0, harvest });
	}

	public void UpdataEffect() {
		player_.UpdataEffect();
		for (int i = mainEffect_.Count - 1; 0 <= i; i--) {
			// Entries are removed once the age passes MAIN_EFFECT_FRAME, so each lives 31 frames;
			// the loop runs backwards so removals do not skip any.
			if (MAIN_EFFECT_FRAME < ++mainEffect_[i][4]) mainEffect_.RemoveAt(i);
		}
	}

	public void RegistZSortEffect(MapBase map, int ofsX, int ofsY) {
		player_.RegistZsortEffect(map, ofsX, ofsY);
	}

	/// <summary>お金と資源の演出: 上へ昇る.</summary>
	public void DrawMainAreaEffect(Graphics g, int ofsX, int ofsY) {
		for (int i = 0; i < mainEffect_.Count; i++) {
			int[] e = mainEffect_[i];
			float x = e[1] + ofsX;
			// The age doubles as the rise, so an entry climbs one pixel per frame, up to 30
			// pixels.
			float y = e[2] + ofsY - e[4];
			if (e[0] == 0) {
				Lib.DrawSignNum(g, e[3], x, y, Graphics.HCENTER, e[3] < 0 ? Graphics.GetColorOfRGB(255, 80, 80) : Graphics.GetColorOfRGB(255, 255, 80), 57);
			} else {
				harvestList_[e[5]].DrawIcon(g, x - 8, y - 16);
				DrawNumImage(g, 57, "+" + e[3], x + 8, y - 12);
			}
		}
	}

	/// <summary>知らせを足す. icon があれば文の前に描く.</summary>
	public void AddPopup(string text, DrawSebFunc icon = null) {
		// Slot 2 is the age of the popup; only the first entry in the list ever ages.
		popup_.Add(new object[] { text, icon, 0 });
	}

	public void RemoveAllPopup() {
		popup_.Clear();
	}

	/// <summary>先頭の知らせを進める (progress のとき).</summary>
	public void UpdataPopup(bool progress) {
		// The queue advances only when progress is true, so the caller can hold a popup on screen.
		if (!progress || popup_.Count == 0) return;
		object[] p = popup_[0];
		p[2] = (int)p[2] + 1;
		// The head leaves after 61 counted frames, and the next popup starts at age 0.
		if (POPUP_FRAME < (int)p[2]) popup_.RemoveAt(0);
	}

	/// <summary>先頭の知らせを (x, y) の帯に. back なら帯を敷く.</summary>
	public void DrawPopup(Graphics g, int x, int y, bool back) {
		// Only the head popup is drawn; the rest wait in order.
		if (popup_.Count == 0) return;
		object[] p = popup_[0];
		int w = MyFormBase.view_.GetGameWidth();
		if (back) {
			g.SetColor(0, 0, 0, 160);
			g.FillRect(x, y, w, 20);
		}
		DrawSebFunc icon = (DrawSebFunc)p[1];
		if (icon != null) icon(g, x + 4, y + 2, 0);
		g.PushFont(10);
		g.SetColor(255, 255, 255);
		g.DrawString((string)p[0], x + w / 2, y + 4, Graphics.HCENTER);
		g.PopFont();
	}

	/// <summary>開拓が終わって得た資源 {資源, 数} を順に知らせる.</summary>
	public void AddDevelopEndPopup(List<int[]> harvests) {
		for (int i = 0; i < harvests.Count; i++) {
			getPopup_.Add(new int[] { harvests[i][0], harvests[i][1], 0 });
		}
	}

	public void UpdateGetPopup() {
		if (getPopup_.Count == 0) return;
		// Same head-only queue as the popups, with each entry shown for 41 frames.
		if (GET_POPUP_FRAME < ++getPopup_[0][2]) getPopup_.RemoveAt(0);
	}

	/// <summary>得た資源の帯 (幅 width, 上端 y). 出す物が無ければ false.</summary>
	public bool DrawGetPopup(Graphics g, int width, int y) {
		// The false result lets the caller know nothing was drawn.
		if (getPopup_.Count == 0) return false;
		int[] p = getPopup_[0];
		Harvest h = harvestList_[p[0]];
		g.SetColor(0, 0, 0, 160);
		g.FillRect(0, y, width, 22);
		h.DrawIcon(g, 8, y + 3);
		g.PushFont(10);
		g.SetColor(255, 255, 255);
		g.DrawString(Language.LT("<0>を<1>個手に入れた", h.name_ + "\t" + p[1]), 28, y + 5);
		g.PopFont();
		return true;
	}

	// ================================================================
	// 奥行き順の描画
	// ================================================================

	/// <summary>奥行き順に描く物.</summary>
	class GameObject {
		/// <summary>
		/// The type decides how obj_ is cast and drawn in DrawZSortObjects.
		/// </summary>
		public int type_;
		public long depth_;
		public int id_;
		public int frame_;
		public int x_;
		public int y_;
		public object obj_;
		public ChipBase chip_;
	}

	/// <summary>層ごとの描く物.</summary>
	List<GameObject>[] zsort_ = { new List<GameObject>() };

	/// <summary>
	/// 物 obj を描く: 種類 5 人 (HumanBase.Draw), 11 足跡, 16 作業員 (x, y は画面のずれ), 他はチップ (ChipBase.Draw).
	/// chip はその下のマップチップ.
	/// </summary>
	public void InsertGameObject(int layer, int type, int depth, int x, int y, object obj, ChipBase chip) {
		// This form leaves id_ and frame_ at 0; humans, footprints, workers and chips need only
		// the object and its position.
		zsort_[layer].Add(new GameObject { type_ = type, depth_ = depth, x_ = x, y_ = y, obj_ = obj, chip_ = chip });
	}

	/// <summary>
	/// 絵を描く: 種類 0 演出 (id, frame), 6 obj の Seb の絵 frame の部品 id, 1 目印.
	/// 奥行きは depth + subDepth.
	/// </summary>
	public void InsertGameObject(int layer, int type, int depth, int subDepth, int id, int frame, int x, int y, object obj, sbyte flag, ChipBase chip) {
		// The depth is summed as long, so depth + subDepth cannot overflow int.
		zsort_[layer].Add(new GameObject { type_ = type, depth_ = (long)depth + subDepth, id_ = id, frame_ = frame, x_ = x, y_ = y, obj_ = obj, chip_ = chip });
	}

	public void InsertGameObject(int layer, int type, int depth, int subDepth, int id, int frame, int x, int y, sbyte flag, ChipBase chip) {
		InsertGameObject(layer, type, depth, subDepth, id, frame, x, y, null, flag, chip);
	}

	/// <summary>層を奥から並べる. 一番手前の奥行きを返す.</summary>
	public int Zsort(int layer) {
		List<GameObject> list = zsort_[layer];
		// Sorting a copy with keys avoids reordering the list while it is read.
		GameObject[] sorted = list.ToArray();
		long[] keys = new long[sorted.Length];
		// Ties in depth keep the order of insertion because the index is the low part of the key,
		// e.g. two objects at depth 10 queued as 0 and 1 get keys 655360 and 655361. This holds
		// while a layer has fewer than 65536 objects.
		for (int i = 0; i < keys.Length; i++) keys[i] = sorted[i].depth_ * 65536 + i;
		Array.Sort(keys, sorted);
		list.Clear();
		list.AddRange(sorted);
		// The front-most depth is the last entry's, capped to int; an empty layer gives 0.
		return list.Count == 0 ? 0 : (int)Math.Min(int.MaxValue, list[list.Count - 1].depth_);
	}

	/// <summary>層の物を奥から count 個 (-1 は全部) 描く. keep でなければ描いた物を外す. ofs はチップのずれ.</summary>
	public void DrawZSortObjects(Graphics g, int layer = 0, int count = -1, bool keep = false, int ofsX = 0, int ofsY = 0) {
		List<GameObject> list = zsort_[layer];
		// count limits how many from the back are drawn, so a layer can be drawn in two passes:
		// count items now, the rest later.
		int n = count < 0 ? list.Count : Math.Min(count, list.Count);
		for (int i = 0; i < n; i++) {
			GameObject o = list[i];
			switch (o.type_) {
			case 0: DrawEffect(g, o.x_, o.y_, o.id_, o.frame_); break;
			case 1: g.SetColor(255, 0, 0); g.FillRect(o.x_ - 1, o.y_ - 1, 3, 3); break;
			case 5: ((HumanBase)o.obj_).Draw(g, o.x_, o.y_); break;
			case 6: Seb seb = (Seb)o.obj_; Lib.DrawSprite(g, seb.GetManager(), seb.GetSprite(o.frame_, o.id_), o.x_, o.y_); break;
			case 11: DrawFootPrints(g, (HumanCustomer.FootPrints)o.obj_, o.x_, o.y_); break;
			case 16: ((WorkerManager.Worker)o.obj_).Draw(g, o.x_, o.y_); break;
			// Any other type is taken to be a map chip and drawn with the chip offsets instead of
			// x_ and y_.
			default: ((ChipBase)o.obj_).Draw(g, ofsX, ofsY); break;
			}
		}
		// Only the drawn items are removed, so a later call starts with the first one not yet
		// drawn.
		if (!keep) list.RemoveRange(0, n);
	}

	/// <summary>足跡: 絵が無ければ次の足跡までの滑った跡. 古いほど薄い.</summary>
	void DrawFootPrints(Graphics g, HumanCustomer.FootPrints fp, int x, int y) {
		// Opacity falls with remaining life, e.g. life 2 of 5 draws at alpha 102.
		Lib.SetAlpha(g, 255 * fp.life_ / fp.lifeMax_);
		// A footprint with no seb is a ski track drawn as a line to the next footprint, whose
		// point the queuing code stores in nextX_ and nextY_.
		if (0 <= fp.seb_) {
			resGame_.DrawSeb(g, x, y, fp.seb_, fp.frame_);
		} else {
			g.SetColor(200, 210, 230);
			g.DrawLine(x, y, fp.nextX_, fp.nextY_, 2);
		}
		Lib.ClearAlpha(g);
	}

	public void ClearZSortObjects() {
		for (int i = 0; i < zsort_.Length; i++) zsort_[i].Clear();
	}

	// ================================================================
	// マップの補助
	// ================================================================

	/// <summary>
	/// 建物 (ax, ay) の dir 側 (0 上, 1 右, 2 下, 3 左) にできる列の index 番目の位置.
	/// 0 番は隣の升の中心, 後ろは半升ずつ下がる.
	/// </summary>
	public int[] GetOrderPosition(MapBase map, int ax, int ay, int dir, int index, HumanBase human) {
		// dir indexes Lib.DIR_LIST, and the queue starts in the neighbouring cell on that side.
		int[] d = Lib.DIR_LIST[dir];
		int[] c = map.GetCellCenter(ax + d[0], ay + d[1]);
		int x = d[0] * index;
		int z = d[1] * index;
		// Each place in the queue moves 8 pixels across and 4 down per step, e.g. a step of (1, 0)
		// with index 2 gives the cell centre plus (16, 8).
		return new int[] { c[0] + x * 8 - z * 8, c[1] + x * 4 + z * 4 };
	}

	/// <summary>経路で届いたゴールの升 (RouteNode.FLAG_GOAL) のうち一番近い物. 無ければ null.</summary>
	public ChipBase GetLowestMapChip(MapBase map, RouteNode[][] route, int ax, int ay) {
		RouteNode best = null;
		for (int y = 0; y < route.Length; y++) {
			for (int x = 0; x < route[y].Length; x++) {
				RouteNode n = route[y][x];
				// Only goal cells that the route reached (cost not int.MaxValue) count.
				if (n == null || (n.flag_ & RouteNode.FLAG_GOAL) == 0 || n.cost_ == int.MaxValue) continue;
				// On equal cost the first one in row order is kept.
				if (best == null || n.cost_ < best.cost_) best = n;
			}
		}
		return best == null ? null : map.GetAryBaseChip(best.x_, best.y_);
	}

	/// <summary>(ax, ay) の隣で経路が届いた一番近い升. dir が -1 でなければその側だけ.</summary>
	public RouteNode GetNearNeighborNode(MapBase map, RouteNode[][] route, int ax, int ay, int dir) {
		RouteNode best = null;
		for (int i = 0; i < Lib.DIR_LIST.Length; i++) {
			if (dir != -1 && dir != i) continue;
			int x = ax + Lib.DIR_LIST[i][0];
			int y = ay + Lib.DIR_LIST[i][1];
			// Neighbours outside the route grid are skipped.
			if (!Lib.CheckLength(route, x, y)) continue;
			RouteNode n = route[y][x];
			// Unreached neighbours are skipped; if no neighbour qualifies the result is null.
			if (n == null || n.cost_ == int.MaxValue) continue;
			if (best == null || n.cost_ < best.cost_) best = n;
		}
		return best;
	}
}
}
