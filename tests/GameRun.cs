using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using form;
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

	/// <summary>Runs frames until done, answering every talk or form that opens (Settle); fails after max frames.</summary>
	public static void RunUntil(Func<bool> done, int max) {
		for (int i = 0; i < max && !done(); i++) {
			Driver.Frames(1);
			if (!(Top is GameForm)) Settle();
		}
		Assert.True(done(), "not reached in " + max + " frames");
	}

	/// <summary>Taps the touch area under the drawn string that holds text.</summary>
	public static void TapText(string text) {
		string screen = Screen();
		Match s = Regex.Matches(screen, @"^string (-?\d+),(-?\d+) (\d+) ""(.*)""$", RegexOptions.Multiline)
			.FirstOrDefault(m => m.Groups[4].Value.Contains(text));
		Assert.True(s != null, "no string \"" + text + "\" on screen:\n" + screen);
		int x = int.Parse(s.Groups[1].Value), y = int.Parse(s.Groups[2].Value) + 4;
		var area = Regex.Matches(screen, @"^touch \S+ \S+ (-?\d+),(-?\d+),(\d+),(\d+)$", RegexOptions.Multiline)
			.Select(m => m.Groups.Values.Skip(1).Select(g => int.Parse(g.Value)).ToArray())
			.Where(r => new[] { x, x - 4, x + 4 }.Any(px => r[0] <= px && px < r[0] + r[2] && r[1] <= y && y < r[1] + r[3]))
			.OrderBy(r => r[2] * r[3]).FirstOrDefault();
		Assert.True(area != null, "no touch area under \"" + text + "\":\n" + screen);
		Driver.Tap(area[0] + area[2] / 2, area[1] + area[3] / 2);
	}
}
}
