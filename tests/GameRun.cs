using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using form;
using game.map;
using kairo.unity;
using kairo.unity.form;
using main;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests {
/// <summary>
/// The program as the host runs it: one main.Main per test run, booted once into a fresh save
/// folder; tests drive it with keys, taps and frames and read what the last frame drew.
/// </summary>
public static class GameRun {
	public const int KEY_OK = 1048576;
	public const int KEY_UP = 131072, KEY_DOWN = 524288, KEY_LEFT = 65536, KEY_RIGHT = 262144;
	public const int KEY_SOFT1 = 1 << MyFormBase.KEY_SOFT1, KEY_SOFT2 = 1 << MyFormBase.KEY_SOFT2;
	static AppDriver driver_;

	public static AppDriver Driver {
		get {
			if (driver_ == null) {
				kairo.unity.io.RecordStore.SaveFolder = Path.Combine(Path.GetTempPath(), "ski-tests-" + Guid.NewGuid().ToString("N"));
				driver_ = new AppDriver(new Main());
				driver_.Start();
				for (int i = 0; i < 400 && !(Top is TitleForm); i++) driver_.Wait(25);
			}
			return driver_;
		}
	}

	public static AppData Apdat => AppData.GetInstance();
	public static FormBase Top => FormManager.GetInstance().GetTopForm();

	/// <summary>
	/// From the title (reached as SubForm.CreateGoTitle reaches it): a new game, past the opening talks.
	/// The random numbers are seeded first, so a new game always plays out the same.
	/// </summary>
	public static GameForm NewGame() {
		ToTitle();
		ext.util.Lib.SetRandomSeed(1);
		Driver.Text("テスト");
		TapText("New game");
		Settle();
		return Apdat.frmGame_;
	}

	/// <summary>
	/// A quiet resort from here on, for tests that work the screens: every once-only event counts as
	/// done, so no talk or camera script of one breaks in (the clock and the guests run on); what is
	/// already under way plays out first.
	/// </summary>
	public static void Quiet() {
		foreach (data.EventData e in Apdat.eventList_) {
			if (e != null && e.oneLimit_ == 0) e.exeNum_ = 1;
		}
		Settle();
	}

	public static void ToTitle() {
		AppDriver driver = Driver;
		FormManager.GetInstance().ChangeCurrentForm(Apdat.frmTitle_, false);
		driver.Frames(2);
	}

	/// <summary>Presses OK until the main screen is on top again (talks, events, dialogs).</summary>
	public static void Settle(int max = 400) {
		for (int i = 0, calm = 0; i < max && calm < 4; i++) {
			calm = Top is GameForm ? calm + 1 : 0;
			Driver.Frames(1, calm == 0 && i % 2 == 0 ? KEY_OK : 0);
		}
	}

	public static string Screen() => Driver.Screen();

	/// <summary>Presses keys for one frame, then runs after frames more.</summary>
	public static void Key(int keys, int after = 5) {
		Driver.Frames(1, keys);
		Driver.Frames(after);
	}

	/// <summary>Runs frames until done, pressing OK on every talk or form that opens on the way; fails after 40000 frames.</summary>
	public static void RunUntil(Func<bool> done) {
		for (int i = 0; i < 40000 && !done(); i++) Driver.Frames(1, !(Top is GameForm) && i % 2 == 0 ? KEY_OK : 0);
		Assert.True(done(), "not reached; top " + Top + ":\n" + Screen());
	}

	/// <summary>Runs the resort (as RunUntil) until the top form is a SubForm of kind type.</summary>
	public static SubForm RunUntil(int type) {
		RunUntil(() => Top is SubForm f && f.type_ == type);
		return (SubForm)Top;
	}

	/// <summary>Puts the cursor on the cell, the camera over it, and presses OK (the keys' way of choosing a cell).</summary>
	public static void ChooseCell(MapChip chip) {
		int[] p = chip.GetCellCenter();
		Apdat.frmGame_.SetCursor(p[0], p[1], true);
		Driver.Frames(2);
		Key(KEY_OK, 3);
	}

	/// <summary>Builds the facility id on the cell as the build mode does, turned rotate times, and goes back to the main state.</summary>
	public static void Build(int id, MapChip chip, int rotate = 0) {
		GameForm game = Apdat.frmGame_;
		game.BuildMode(id, -1);
		game.buildRotate_ = rotate;
		ChooseCell(chip);
		game.ChangeState(0);
	}

	/// <summary>The build palette from the main screen: Menu, then 建築.</summary>
	public static void OpenBuildPalette() {
		TapText("Menu");
		Driver.Frames(15);
		TapTouch(131072);
		Driver.Frames(15);
	}

	/// <summary>The rectangle {x, y, w, h} of a touch line of the screen.</summary>
	public static int[] Rect(Match touch) => touch.Groups.Values.Skip(1).Select(g => int.Parse(g.Value)).ToArray();

	/// <summary>Taps the middle of the touch area of a touch line, and runs 5 frames.</summary>
	public static void TapArea(Match touch) {
		int[] r = Rect(touch);
		Driver.Tap(r[0] + r[2] / 2, r[1] + r[3] / 2);
		Driver.Frames(5);
	}

	/// <summary>Taps the touch area that hands on value (TapArea).</summary>
	public static void TapTouch(int value) {
		Match m = Regex.Match(Screen(), @"^touch \d+ " + value + @" (-?\d+),(-?\d+),(\d+),(\d+)$", RegexOptions.Multiline);
		Assert.True(m.Success, "no touch area " + value + ":\n" + Screen());
		TapArea(m);
	}

	/// <summary>Taps the touch area under the drawn string that holds text.</summary>
	public static void TapText(string text) {
		string screen = Screen();
		Match s = Regex.Matches(screen, @"^string (-?\d+),(-?\d+) (\d+) ""(.*)""$", RegexOptions.Multiline)
			.FirstOrDefault(m => m.Groups[4].Value.Contains(text));
		Assert.True(s != null, "no string \"" + text + "\" on screen:\n" + screen);
		int x = int.Parse(s.Groups[1].Value), y = int.Parse(s.Groups[2].Value) + 4;
		var area = Regex.Matches(screen, @"^touch \S+ \S+ (-?\d+),(-?\d+),(\d+),(\d+)$", RegexOptions.Multiline)
			.Select(Rect)
			.Where(r => new[] { x, x - 4, x + 4 }.Any(px => r[0] <= px && px < r[0] + r[2] && r[1] <= y && y < r[1] + r[3]))
			.OrderBy(r => r[2] * r[3]).FirstOrDefault();
		Assert.True(area != null, "no touch area under \"" + text + "\":\n" + screen);
		Driver.Tap(area[0] + area[2] / 2, area[1] + area[3] / 2);
	}
}
}
