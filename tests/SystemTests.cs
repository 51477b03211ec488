using System;
using System.Linq;
using data;
using form;
using game;
using java.io;
using kairo.unity.form;
using kairo.unity.io;
using main;
using UnityEngine;
using Xunit;

namespace tests {
/// <summary>Jobs 13-19: events, save and load, photo, system menu, errors, text entry, native calls.</summary>
public class SystemTests {
	static AppData Apdat => GameRun.Apdat;

	/// <summary>The main menu (right soft key on the main screen) with its system category open.</summary>
	static void OpenSystemMenu() {
		GameRun.Key(GameRun.KEY_SOFT2, 1);
		Assert.Equal(1, Assert.IsType<SubForm>(GameRun.Top).type_);
		GameRun.Driver.Frames(12);
		GameRun.Key(GameRun.KEY_UP, 1);
		GameRun.Key(GameRun.KEY_OK, 1);
		Assert.Contains("ゲーム終了", GameRun.Screen());
	}

	/// <summary>Runs frames until the top form is a SubForm of kind type.</summary>
	static SubForm WaitFor(int type, int max = 200) {
		for (int i = 0; i < max && !(GameRun.Top is SubForm f && f.type_ == type); i++) GameRun.Driver.Frames(1);
		SubForm form = Assert.IsType<SubForm>(GameRun.Top);
		Assert.Equal(type, form.type_);
		return form;
	}

	/// <summary>Sets the clock frames game frames before hour:00 (19 game seconds pass a frame).</summary>
	static void SetClockBefore(int hour, int frames) {
		Apdat.save_.ints[3] = hour * 3600 - 19 * frames;
	}

	static int Hour => Apdat.save_.ints[3] / 3600;

	static AppData.SaveData ReadRecord(int record) {
		AppData.SaveData data = new AppData.SaveData();
		data.Load(new ByteArrayInputStream(RecordStore.ReadRecord(0, record)));
		return data;
	}

	//== Events

	/// <summary>Event 6 waits for 10:00, then shows its talk, and after its delay step its news (its whole text) and event message.</summary>
	[Fact]
	public void EventFiresByItsTermShowsTalkThenNewsAfterItsDelay() {
		GameRun.NewGame();
		SetClockBefore(10, 20);
		GameRun.Driver.Frames(15);
		Assert.IsType<GameForm>(GameRun.Top);
		WaitFor(SubForm.TYPE_NEW_TALK, 20);
		for (int i = 0; i < 40 && GameRun.Top is SubForm; i++) GameRun.Key(GameRun.KEY_OK, 1);
		Assert.IsType<GameForm>(GameRun.Top);
		GameRun.Driver.Frames(20);
		Assert.IsType<GameForm>(GameRun.Top);
		WaitFor(7, 40);
		Assert.Contains("ゲレンデ情報", GameRun.Screen());
		Assert.Contains("\"ゲレンデにたくさんのお客様が来てい\"", GameRun.Screen());
		GameRun.Key(GameRun.KEY_OK, 1);
		WaitFor(SubForm.TYPE_FIND_CUSTOMER, 5);
		Assert.Contains("新しいお客様が見つかりました", GameRun.Screen());
		GameRun.Settle();
		Assert.Equal(1, Apdat.eventList_[6].exeNum_);
	}

	/// <summary>A once-only event stays done when its term holds again; a repeatable one on the hour (15:00) fires each time the hour comes, not during it.</summary>
	[Fact]
	public void OnceOnlyAndOnTheHourTerms() {
		GameRun.NewGame();
		EventData once = Apdat.eventList_[6];
		SetClockBefore(10, 2);
		GameRun.RunUntil(() => 0 < once.exeNum_ && Apdat.player_.delayEventStock_.Size() == 0 && GameRun.Top is GameForm);
		SetClockBefore(10, 2);
		GameRun.RunUntil(() => 10 * 3600 + 600 < Apdat.save_.ints[3]);
		Assert.Equal(1, once.exeNum_);
		EventData moment = Apdat.eventList_[8];
		SetClockBefore(15, 60);
		GameRun.RunUntil(() => Hour == 14 && GameRun.Top is GameForm);
		Assert.Equal(0, moment.exeNum_);
		GameRun.RunUntil(() => Hour == 15 && 30 < Apdat.save_.ints[3] % 3600 / 60);
		Assert.Equal(1, moment.exeNum_);
		SetClockBefore(15, 3);
		GameRun.RunUntil(() => Hour == 15 && 5 < Apdat.save_.ints[3] % 3600 / 60);
		Assert.Equal(2, moment.exeNum_);
	}

	/// <summary>An event started while a menu is open waits for the main screen, then shows its talk with its name.</summary>
	[Fact]
	public void StartedEventWaitsForTheMainScreen() {
		GameRun.NewGame();
		GameRun.Key(GameRun.KEY_SOFT2, 1);
		Apdat.StartEvent(2, "ミナト");
		GameRun.Driver.Frames(12);
		Assert.Equal(1, Assert.IsType<SubForm>(GameRun.Top).type_);
		GameRun.Key(GameRun.KEY_SOFT2, 1);
		WaitFor(SubForm.TYPE_NEW_TALK, 5);
		GameRun.Driver.Frames(30);
		Assert.Contains("ミナトです。", GameRun.Screen());
		GameRun.Settle();
	}

	//== Save and load

	/// <summary>Saving from the menu's save dialog, then continuing from the title, brings the resort back as it was saved.</summary>
	[Fact]
	public void MenuSaveThenContinueRestoresTheResort() {
		GameForm game = GameRun.NewGame();
		GameRun.Driver.Frames(450);
		GameRun.Settle();
		Player player = Apdat.player_;
		game.map.Map map = (game.map.Map)player.GetCurrentMap();
		Sponsor sponsor = Apdat.sponsorList_[0];
		sponsor.Contract();
		Invention inv = Apdat.inventionList_[0];
		inv.exeTime_ = 0;
		player.AddMoney(Player.MONEY_TYPE_OTHER, -1234);
		game.SetCursor(100, 200);
		GameRun.Key(GameRun.KEY_SOFT2, 1);
		GameRun.Driver.Frames(12);
		GameRun.Key(GameRun.KEY_SOFT1, 1);
		WaitFor(6, 5);
		for (int i = 0; i < 100 && !GameRun.Screen().Contains("セーブしました"); i++) GameRun.Driver.Wait(10);
		object[] saved = {
			player.GetMoney(), Apdat.save_.ints[1], Apdat.save_.ints[2], Apdat.save_.ints[3], map.buildAll_.Count,
			map.liftSet_.Count, Apdat.humans_[0].Size(), sponsor.startMonth_, inv.exeTime_, game.GetCursor()[0], game.GetCursor()[1],
		};
		Assert.True(0 < (int)saved[6], "no guests yet");
		GameRun.Key(GameRun.KEY_OK, 1);
		Assert.IsType<GameForm>(GameRun.Top);
		player.AddMoney(Player.MONEY_TYPE_OTHER, -1);
		sponsor.startMonth_ = -1;
		inv.exeTime_ = -1;
		GameRun.ToTitle();
		GameRun.TapText("Continue");
		player = Apdat.player_;
		map = (game.map.Map)player.GetCurrentMap();
		game = Assert.IsType<GameForm>(GameRun.Top);
		object[] loaded = {
			player.GetMoney(), Apdat.save_.ints[1], Apdat.save_.ints[2], Apdat.save_.ints[3], map.buildAll_.Count,
			map.liftSet_.Count, Apdat.humans_[0].Size(), sponsor.startMonth_, inv.exeTime_, game.GetCursor()[0], game.GetCursor()[1],
		};
		Assert.Equal(saved, loaded);
		Assert.True(sponsor.IsContract() && inv.IsExe());
	}

	/// <summary>A game save read back and written again is the same, byte for byte (guests, workers, lifts, map, data tables).</summary>
	[Fact]
	public void SaveReadBackGivesTheSameResort() {
		GameRun.NewGame();
		Apdat.player_.AddWorker(((game.map.Map)Apdat.player_.GetCurrentMap()).mapchips_[3][6]);
		GameRun.Driver.Frames(900);
		GameRun.Settle();
		Assert.True(0 < Apdat.humans_[0].Size());
		Apdat.SaveGame(false);
		byte[] written = RecordStore.ReadRecord(0, 1);
		Apdat.LoadGame();
		Apdat.SaveGame(false);
		Assert.Equal(written, RecordStore.ReadRecord(0, 1));
		GameRun.ToTitle();
	}

	/// <summary>At midnight the day turns and the game saves itself, with the system save (money high score) beside it.</summary>
	[Fact]
	public void NewDaySavesTheGameAndTheSystem() {
		GameRun.NewGame();
		int day = Apdat.save_.ints[2];
		Apdat.player_.AddMoney(Player.MONEY_TYPE_OTHER, 10000000);
		long highScore = Apdat.GetMoneyHighScore();
		SetClockBefore(24, 20);
		GameRun.RunUntil(() => day != Apdat.save_.ints[2]);
		Assert.Equal(Apdat.save_.ints[2], ReadRecord(1).ints[2]);
		Assert.True(highScore <= ReadRecord(0).lngs[2]);
		GameRun.Settle();
	}

	/// <summary>The ending (year 3) shows the clear points; its "next" carries the guests' levels and satisfaction into the next new game only.</summary>
	[Fact]
	public void EndingCarriesGuestsIntoTheNextGameOnce() {
		GameRun.NewGame();
		Customer guest = Apdat.customerList_[0];
		guest.satisfaction_ = 77;
		guest.lvo_[0].AddExp(50000);
		int level = guest.lvo_[0].lv_;
		Assert.True(1 < level);
		Apdat.save_.ints[1] = 3;
		WaitFor(SubForm.TYPE_CLEAR_POINT, 10);
		for (int i = 0; i < 200 && GameRun.Top is SubForm f && f.type_ == SubForm.TYPE_CLEAR_POINT; i++) GameRun.Key(2, 1);
		Assert.True(0 < RecordStore.ReadRecord(0, 2).Length);
		GameRun.Settle();
		GameRun.NewGame();
		Assert.Equal(77, Apdat.customerList_[0].satisfaction_);
		Assert.Equal(level, Apdat.customerList_[0].lvo_[0].lv_);
		Assert.Empty(RecordStore.ReadRecord(0, 2));
		GameRun.NewGame();
		Assert.Equal(0, Apdat.customerList_[0].satisfaction_);
	}

	/// <summary>The next start reads the system save: settings, the boot counter and the high score come back and the title shows the score.</summary>
	[Fact]
	public void SystemSaveIsReadOnTheNextStart() {
		GameRun.NewGame();
		AppData.SaveData sys = Apdat.sysSave_;
		sys.ints[3] = 4;
		sys.lngs[0] = 12345;
		sys.strs[0] = "ゆき";
		sys.strs[10] = "old error";
		Apdat.SaveSystem();
		int boots = sys.ints[5];
		sys.ints[3] = 0;
		sys.lngs[0] = 0;
		FormManager.GetInstance().ChangeCurrentForm(Apdat.frmBoot_, false);
		for (int i = 0; i < 400 && !(GameRun.Top is TitleForm); i++) GameRun.Driver.Wait(10);
		GameRun.Driver.Frames(1);
		sys = Apdat.sysSave_;
		Assert.Equal(new object[] { 4, 12345L, "old error", boots - 1 }, new object[] { sys.ints[3], sys.lngs[0], sys.strs[10], sys.ints[5] });
		Assert.Contains("12,345P ゆき", GameRun.Screen());
		sys.strs[10] = string.Empty;
		sys.lngs[0] = 0;
		Apdat.SaveSystem();
	}

	//== Photo

	static int Quality => Apdat.save_.ints[DataKeys.DATA_QUALITY];
	static int SharedNum => kairo.unity.util.SNSShareUtil.Shared.Count;

	/// <summary>A new game at the lower quality (1), which capture mode lowers to 0 while it lasts.</summary>
	static GameForm NewGameAtQuality() {
		GameForm game = GameRun.NewGame();
		Apdat.save_.ints[DataKeys.DATA_QUALITY] = 1;
		return game;
	}

	/// <summary>The menu's photo button saves and opens capture mode; the shutter shares the shot and the resort comes back at its quality.</summary>
	[Fact]
	public void CaptureFromTheMenuSharesTheShot() {
		GameForm game = NewGameAtQuality();
		int shared = SharedNum;
		OpenSystemMenu();
		GameRun.Key(1 << 9, 1);
		Assert.Same(game, GameRun.Top);
		Assert.Equal(GameForm.STATE_CAPTURE, game.state_);
		Assert.Equal(0, Quality);
		GameRun.Driver.Frames(1);
		GameRun.TapText("撮影");
		Assert.Equal(shared + 1, SharedNum);
		Assert.Equal(cfg.MyConfig.SHARE_URL, kairo.unity.util.SNSShareUtil.Shared.Last()[1]);
		Assert.Equal(new[] { GameForm.FORM_STATE, 1 }, new[] { game.state_, Quality });
		GameRun.Settle();
	}

	/// <summary>Leaving capture mode with Back shares nothing and puts the quality back.</summary>
	[Fact]
	public void CaptureBackSharesNothing() {
		GameForm game = NewGameAtQuality();
		int shared = SharedNum;
		game.CaptureMode();
		GameRun.Key(GameRun.KEY_SOFT2, 1);
		Assert.Equal(new[] { GameForm.FORM_STATE, 1, shared }, new[] { game.state_, Quality, SharedNum });
	}

	//== System menu

	/// <summary>The system menu's web page goes through the web-box plugin; "to the title" saves and shows the title.</summary>
	[Fact]
	public void SystemMenuWebPageThenBackToTitle() {
		GameRun.NewGame();
		int calls = AndroidJavaClass.Calls.Count;
		OpenSystemMenu();
		GameRun.Key(GameRun.KEY_SOFT1, 1);
		GameRun.Key(GameRun.KEY_OK, 1);
		Assert.Equal(SubForm.TYPE_WEB, Assert.IsType<SubForm>(GameRun.Top).type_);
		GameRun.Key(GameRun.KEY_SOFT2, 1);
		Assert.Equal(new[] {
			"plugin.WebBox.create()", "plugin.WebBox.setViewRect(0, 0, 240, 400)", "plugin.WebBox.loadUrl(" + kairo.common.cfg.Config.URL_SITE + ")",
			"plugin.WebBox.setVisible(True)", "plugin.WebBox.dispose()",
		}, AndroidJavaClass.Calls.Skip(calls));
		long money = Apdat.player_.GetMoney() - 777;
		Apdat.player_.AddMoney(Player.MONEY_TYPE_OTHER, -777);
		GameRun.Key(GameRun.KEY_UP, 1);
		GameRun.Key(GameRun.KEY_UP, 1);
		GameRun.Key(GameRun.KEY_OK, 1);
		GameRun.Key(GameRun.KEY_LEFT, 1);
		GameRun.Key(GameRun.KEY_OK, 1);
		GameRun.Driver.Frames(1);
		Assert.IsType<TitleForm>(GameRun.Top);
		GameRun.TapText("Continue");
		Assert.Equal(money, Apdat.player_.GetMoney());
	}

	/// <summary>The shop and secretary buttons replace the menu: the shop sells nothing, the secretary screen switches the secretary.</summary>
	[Fact]
	public void ShopSellsNothingAndSecretaryChanges() {
		GameRun.NewGame();
		long money = Apdat.player_.GetMoney();
		OpenSystemMenu();
		GameRun.Key(1 << 6, 1);
		Assert.IsType<GameForm>(GameRun.Top);
		Assert.Equal(money, Apdat.player_.GetMoney());
		OpenSystemMenu();
		GameRun.Key(1 << 7, 1);
		Assert.Equal(SubForm.TYPE_HISYO_SELECT, Assert.IsType<SubForm>(GameRun.Top).type_);
		GameRun.Key(GameRun.KEY_RIGHT, 1);
		GameRun.Key(GameRun.KEY_OK, 1);
		Assert.IsType<GameForm>(GameRun.Top);
		Assert.Equal(new[] { 1, 0 }, Apdat.hisyoList_.Select(h => (int)h.use_));
	}

	/// <summary>"Quit game", once confirmed, takes every form off: the program ends.</summary>
	[Fact]
	public void QuitEndsTheProgram() {
		GameRun.NewGame();
		OpenSystemMenu();
		GameRun.Key(GameRun.KEY_UP, 1);
		GameRun.Key(GameRun.KEY_OK, 1);
		Assert.Contains("ゲームを終了します", GameRun.Screen());
		GameRun.Key(GameRun.KEY_LEFT, 1);
		GameRun.Key(GameRun.KEY_OK, 1);
		GameRun.Driver.Frames(1);
		Assert.True(GameRun.Driver.IsEnded());
		GameRun.ToTitle();
	}

	//== Errors

	/// <summary>A form that fails in a frame throws into the main loop.</summary>
	class FailingForm : FormBase {
		public override bool Update() {
			throw new InvalidOperationException("frame failed");
		}
	}

	/// <summary>An exception in a frame: the error dialog, the log (its last 1024 characters) in the system save, then the report screen mails it.</summary>
	[Fact]
	public void FrameErrorLogsAndReportScreenMailsIt() {
		GameRun.NewGame();
		Apdat.sysSave_.strs[10] = new string('x', 1100);
		int calls = AndroidJavaClass.Calls.Count;
		GameRun.Driver.Answer(4);
		FormManager.GetInstance().Push(new FailingForm());
		GameRun.Driver.Frames(1);
		Assert.IsType<SpForm>(GameRun.Top);
		Assert.Equal(1, FormManager.GetInstance().GetFormsNum());
		string log = ReadRecord(0).strs[10];
		Assert.Contains("frame failed", log);
		Assert.True(log.Length <= 1024, "log of " + log.Length);
		GameRun.Driver.Frames(1);
		Assert.Contains("Error report", GameRun.Screen());
		GameRun.Key(GameRun.KEY_OK, 1);
		string mail = AndroidJavaClass.Calls.Skip(calls).Single();
		Assert.StartsWith("plugin.Utility.launchMailer(", mail);
		Assert.Contains("frame failed", mail);
		Assert.Equal(string.Empty, ReadRecord(0).strs[10]);
		Assert.True(GameRun.Driver.IsEnded());
		GameRun.ToTitle();
	}

	/// <summary>Closing the report screen sends nothing and keeps the log.</summary>
	[Fact]
	public void ReportScreenCloseKeepsTheLog() {
		GameRun.NewGame();
		int calls = AndroidJavaClass.Calls.Count;
		GameRun.Driver.Answer(4);
		FormManager.GetInstance().Push(new FailingForm());
		GameRun.Driver.Frames(1);
		GameRun.Key(GameRun.KEY_SOFT1, 1);
		Assert.True(GameRun.Driver.IsEnded());
		Assert.Equal(calls, AndroidJavaClass.Calls.Count);
		Assert.Contains("frame failed", ReadRecord(0).strs[10]);
		Apdat.sysSave_.strs[10] = string.Empty;
		GameRun.ToTitle();
	}

	//== Text entry

	/// <summary>A new game asks the resort's name on the text-entry panel and keeps what was entered; an empty entry keeps the default name.</summary>
	[Fact]
	public void NewGameTakesTheNameFromTheTextPanel() {
		GameRun.ToTitle();
		GameRun.Driver.Text("しろがね高原");
		GameRun.TapText("New game");
		Assert.Equal("しろがね高原", Apdat.player_.saveName_);
		GameRun.ToTitle();
		GameRun.Driver.Text(string.Empty);
		GameRun.TapText("New game");
		Assert.Equal(Player.defTeamName, Apdat.player_.saveName_);
		GameRun.Settle();
	}

	//== Native calls

	/// <summary>The Android plugin calls reach the plugin stand-in; page views, their parts joined with "/", reach the analytics stand-in.</summary>
	[Fact]
	public void NativeCallsReachThePlugins() {
		GameRun.ToTitle();
		Assert.Contains(AndroidJavaClass.Calls, c => c.StartsWith("plugin.Config.init(1, "));
		Assert.Contains(kairo.unity.analytics.AnalyticsTracker.PageViews, v => v == "UA-XXXXXXXX-X:title");
		int views = kairo.unity.analytics.AnalyticsTracker.PageViews.Count;
		analytics.AnalyticsTracker.TrackPageView(true, "menu", "shop");
		analytics.AnalyticsTracker.TrackPageView(true);
		Assert.Equal(new[] { "UA-XXXXXXXX-X:menu/shop", "UA-XXXXXXXX-X:" }, kairo.unity.analytics.AnalyticsTracker.PageViews.Skip(views));
		int calls = AndroidJavaClass.Calls.Count;
		Assert.Equal(0, native.AppPlugin.ShowPurchaseLog("購入履歴", 3, "text", false));
		Assert.Null(native.AppPlugin.LaunchBonusFlow("data", 7));
		native.AppPlugin.LaunchMailer("subject", "body");
		GameRun.Driver.End();
		Assert.Equal(new[] {
			"plugin.Utility.showPurchaseLog(購入履歴, 3, text, False)", "plugin.Utility.launchBonusFlowAsync(data, 7)",
			"plugin.Utility.launchMailer(subject, body)", "plugin.Config.finish()",
		}, AndroidJavaClass.Calls.Skip(calls));
	}
}
}
