/*
 * Shows the title menu, lets the player pick an entry by key or touch, then loads or starts a game
 * and switches to the game form. Init builds the list from whether a save exists. Update moves and
 * confirms the selection. Draw lays out the boxes, their touch areas and the records, and
 * SetTouchValue sends touches down the key path.
 */
using kairo.unity.ui;
using main;

namespace form {

/// <summary>
/// タイトル画面 (起動の後, ゲームからタイトルへ戻ったとき): 新しいゲーム, セーブがあれば続き.
/// ハイスコア (クリアポイントと最高資金) も出す.
/// </summary>
public class TitleForm : MyFormBase {
	/// <summary>項目を押すタッチの種類 (| 項目の番号).</summary>
	const int TOUCH_MENU = 0x10000;
	string[] menu_;
	int select_;

	public TitleForm() : base(1) {
	}

	public override bool Init() {
		base.Init();
		// With a save there are two entries and continuing is index 0, which is what the check in
		// Update relies on.
		menu_ = apdat_.IsGameSave() ? new string[] { LT("つづきから"), LT("はじめから") } : new string[] { LT("はじめから") };
		select_ = 0;
		SetSoftLabel(0, 0);
		apdat_.PlayBgm(0);
		analytics.AnalyticsTracker.TrackPageView(true, "title");
		return true;
	}

	public override bool Update() {
		base.Update();
		if (canvas_.CheckKeyRepeat(131072)) {
			// Adding Length - 1 before the modulo wraps backward without going negative: with two
			// entries, 0 becomes 1.
			select_ = (select_ + menu_.Length - 1) % menu_.Length;
		}
		if (canvas_.CheckKeyRepeat(524288)) {
			select_ = (select_ + 1) % menu_.Length;
		}
		if (!canvas_.CheckKeyPulse(1048576)) {
			return true;
		}
		if (menu_.Length == 2 && select_ == 0) {
			apdat_.LoadGame();
		} else {
			apdat_.NewGame();
			// リゾートの名前. 既定の名前 (末尾の \u0008 が印) のままなら印も残す.
			string def = game.Player.defTeamName.TrimEnd('\u0008');
			string name = new panel.MainPanel(LT("リゾートの名前"), def).Show(canvas_);
			// saveName_ changes only for a non-empty name that differs from the trimmed default,
			// so cancelling leaves it as NewGame left it.
			if (!string.IsNullOrEmpty(name) && name != def) apdat_.player_.saveName_ = name;
			apdat_.SaveGame(true);
		}
		return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
	}

	public override void Draw(Graphics g) {
		base.Draw(g);
		int w = view_.GetGameWidth();
		int h = view_.GetGameHeight();
		g.SetColor(AppData.COLOR_FONT_BLACK);
		g.PushFont(16);
		g.DrawString(cfg.MyConfig.APPLICATION_NAME, w / 2, h / 4, Graphics.HCENTER);
		g.PopFont();
		for (int i = 0; i < menu_.Length; i++) {
			// Rows are 40 apart from mid-height; with h = 480 the boxes start at 240 and 280.
			int y = h / 2 + i * 40;
			apdat_.DrawBox(g, w / 2 - 60, y, 120, 28, i != select_);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(menu_[i], w / 2, y + 7, Graphics.HCENTER);
			AddTouch(g, w / 2 - 60, y, 120, 28, Enter(TOUCH_MENU | i));
		}
		g.PushFont(10);
		for (int i = 0; i < 2; i++) {
			long score = i == 0 ? apdat_.sysSave_.lngs[0] : apdat_.GetMoneyHighScore();
			if (score <= 0) continue;
			g.DrawString(LT(i == 0 ? "ハイスコア <0>P" : "最高資金 <0>G", AppData.CommaSeparate(score)) + " " + apdat_.sysSave_.strs[i], w / 2, h - 60 + i * 16, Graphics.HCENTER);
		}
		g.PopFont();
	}

	public override void SetTouchValue(int type, int value) {
		if ((type & TOUCH_MENU) != 0) {
			select_ = value;
			// This clicks the code Update tests with CheckKeyPulse, so a touch reaches the same
			// load-or-new branch as a key.
			canvas_.KeyClick(1048576);
		}
	}
}
}
