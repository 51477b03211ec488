/*
 * Base for the game's forms. The constructor fills the shared statics and managers, Update
 * advances the frame counter, and Draw, when the form is on top, queues the soft labels to paint
 * after the form. The rest are helpers for subclasses: text lookup, touch-area factories, decide
 * and NEW-mark drawing, and a Button whose look, hit area, action and state come from callbacks.
 */
using System;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

namespace form {

/// <summary>
/// このゲームのフォームの基底. 共通データ, 画面, キー, ソフトラベル, タッチ領域, 共通ボタン.
/// </summary>
public partial class MyFormBase : FormBase {
	public static AppData apdat_;
	public static GameView view_ = GameView.GetInstance();
	/// <summary>毎フレーム進むカウンタ (点滅・アニメ用).</summary>
	public static int loopCounter_;
	/// <summary>1か月の日数 + 1 (日付は 1..DAY_OF_MONTH-1).</summary>
	public const int DAY_OF_MONTH = 13;
	/// <summary>ウィンドウの上端.</summary>
	public const int WINDOW_OFFSET_Y = 24;
	/// <summary>次のページ付きウィンドウの左右半分をページ送りのタッチにする.</summary>
	public static bool DrawWindowLRTouch_;
	/// <summary>画面のパッド (サイド表示のとき).</summary>
	public static VirtualPad pad_ = new VirtualPad();
	/// <summary>ソフトキー (左, 右) のキー番号.</summary>
	public const int KEY_SOFT1 = 21;
	public const int KEY_SOFT2 = 22;

	public Canvas canvas_;
	public FormManager formMan_;
	public SubForm dialog_;
	/// <summary>一番上のとき後ろのゲーム画面をぼかす.</summary>
	public bool backAlpha_ = true;
	/// <summary>表示中のソフトラベル (左, 右) の番号.</summary>
	public int[] softLabel_ = new int[2];
	int id_;

	public MyFormBase(int id) {
		// apdat_ is static, so each construction reassigns the one instance shared by every form.
		apdat_ = AppData.GetInstance();
		canvas_ = Canvas.GetInstance();
		formMan_ = FormManager.GetInstance();
		id_ = id;
	}

	public int GetId() {
		return id_;
	}

	public override bool Update() {
		// The modulo keeps the counter from overflowing: at int.MaxValue - 1, the next value is
		// int.MaxValue % int.MaxValue = 0.
		loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
		return true;
	}

	/// <summary>一番上のとき, フォームを描いた後でソフトラベルを出す (DrawSoftLabel).</summary>
	public override void Draw(Graphics g) {
		g.SetOrigin(0, 0);
		if (apdat_.IsTopForm(this)) {
			// Delayed painting draws the labels after the form's own drawing. Only the top form
			// adds them, so covered forms show none.
			view_.AddDelayPaintBuffer(g, DrawSoftLabel, 0, 0);
		}
	}

	/// <summary>ソフトラベルを下の左右に出し, タッチでソフトキーを押す (フォームのタッチ領域より上).</summary>
	void DrawSoftLabel(Graphics g, float x, float y) {
		int w = view_.GetGameWidth();
		int h = view_.GetGameHeight();
		g.PushFont(10);
		g.SetColor(AppData.COLOR_FONT_BLACK);
		for (int i = 0; i < softLabel_.Length; i++) {
			// A label number of zero or less means no label on that side, so it gets neither text
			// nor a touch.
			if (softLabel_[i] <= 0) continue;
			g.DrawString(LT(AppData.softLabels_[softLabel_[i]]), i == 0 ? 4 : w - 4, h - 14, i == 0 ? 0 : Graphics.RIGHT);
			// Each touch is a 64 by 18 strip in a bottom corner. With a 240 by 400 screen, the
			// right one starts at x 176, y 382.
			GameView.AddTouch(g, 0, i == 0 ? 0 : w - 64, h - 18, 64, 18, i == 0 ? KEY_SOFT1 : KEY_SOFT2);
		}
		g.PopFont();
	}

	public bool Push(FormBase form) {
		return formMan_.Push(form);
	}

	/// <summary>この画面を閉じる. 次の画面を積んだ後 (Push してから Pop) でも閉じるのはこの画面.</summary>
	public bool Pop() {
		return formMan_.Remove(this);
	}

	/// <summary>ソフトラベルを番号 (AppData.softLabels_ の並び) で出す.</summary>
	public void SetSoftLabel(int left, int right) {
		SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
	}

	/// <summary>ソフトラベルを AppData.softLabels_ の文字で出す. 後の二つは左右の第二ラベルで, このゲームでは使わない.</summary>
	public void SetSoftLabel(string left, string right, string left2, string right2) {
		// IndexOf yields -1 for text not in the table, and Max turns it into 0, which
		// DrawSoftLabel treats as no label. left2 and right2 are ignored.
		softLabel_[0] = System.Math.Max(0, Array.IndexOf(AppData.softLabels_, left));
		softLabel_[1] = System.Math.Max(0, Array.IndexOf(AppData.softLabels_, right));
	}

	public static string LT(string fmt) {
		return Language.LT(fmt);
	}

	/// <summary>fmt の &lt;0&gt; &lt;1&gt; … を args (タブ区切り) で置き換える.</summary>
	public static string LT(string fmt, object args) {
		// Concatenating with an empty string turns args into text, with a null becoming an empty
		// string.
		return Language.LT(fmt, "" + args);
	}

	/// <summary>文字の書式 "サイズ,x,y".</summary>
	public static TextFormat LF(string format) {
		return new TextFormat(format);
	}

	public static bool Jp() {
		return Language.Japanese();
	}

	public static bool En() {
		return Language.English();
	}

	/// <summary>タッチ領域の値と振る舞い.</summary>
	public class TouchArea {
		public int value_;
		public TouchOption option_;

		public TouchArea(int value, TouchOption option) {
			value_ = value;
			option_ = option;
		}
	}

	/// <summary>押すとキー key を押したことにする領域. x, y: ドラッグに付いていくか (1).</summary>
	public static TouchArea Click(int key, int x, int y = 1) {
		return new TouchArea(key, TouchOption.Drag(x, y));
	}

	/// <summary>なぞって選べる領域: 値 (タッチ種類 | 番号) をフォームの SetTouchValue に渡す.</summary>
	public static TouchArea Drug(int value, int x = 1, int y = 1) {
		return new TouchArea(value, TouchOption.Drag(x, y));
	}

	/// <summary>押して決める領域: 値 (タッチ種類 | 番号) をフォームの SetTouchValue に渡す.</summary>
	public static TouchArea Enter(int value) {
		// No touch option is given, unlike Click and Drug, which attach a drag option.
		return new TouchArea(value, null);
	}

	public void AddTouch(Graphics g, float x, float y, float w, float h, TouchArea touch) {
		// The float position and size are cast to int, dropping fractions.
		GameView.AddTouch(g, 0, (int)x, (int)y, (int)w, (int)h, touch.value_, touch.option_);
	}

	/// <summary>
	/// 決定ボタン (中央 x, 上端 y). active でなければ灰色で押せない. touch が null なら決定キーを押す.
	/// </summary>
	public void DrawDecideButton(Graphics g, string text, float x, float y, bool active = true, bool light = true, bool touchOk = true, TouchArea touch = null) {
		int[] r = apdat_.resWindow_.seb[3].GetBoundingRect();
		// Half the sprite's width is subtracted so that x is the centre.
		apdat_.resWindow_.DrawSeb(g, x - r[2] / 2, y, 3, light ? 0 : 1);
		g.SetColor(active ? AppData.COLOR_FONT_BLACK : AppData.COLOR_FONT_GRAY);
		g.DrawString(text, x, y + 3, Graphics.HCENTER);
		if (active && touchOk) {
			// The hit rectangle is fixed at 100 by 24 around the centre, independent of the
			// sprite's size. Without a touch argument it sends key 20.
			AddTouch(g, x - 50, y - 2, 100, 24, touch != null ? touch : Click(20, 1, 1));
		}
	}

	/// <summary>NEW マーク. blink なら点滅.</summary>
	public void DrawNewMark(Graphics g, float x, float y, bool blink) {
		// The frame alternates every 8 updates: counter values 0–7 give frame 0, and 8–15 give
		// frame 1.
		apdat_.resCom_.DrawSeb(g, x, y, 36, blink ? loopCounter_ / 8 % 2 : 0);
	}

	/// <summary>
	/// 絵と当たり領域をコールバックで決めるボタン. Draw でタッチ領域も出す.
	/// </summary>
	public class Button {
		public delegate int[] Area(object obj);
		public delegate void Render(Graphics g, float x, float y, object obj);
		public delegate void Action(object obj);
		public delegate void Active(ref bool active, ref bool light, object obj);

		public object object_;
		MyFormBase form_;
		Area area_;
		Render render_;
		Action action_;
		Active active_;

		public Button(MyFormBase form, object obj = null) {
			form_ = form;
			object_ = obj;
		}

		public void SetArea(Area area) {
			area_ = area;
		}

		public void SetRender(Render render) {
			render_ = render;
		}

		public void SetAction(Action action) {
			action_ = action;
		}

		public void SetActive(Active active) {
			active_ = active;
		}

		public void PushAction() {
			action_(object_);
		}

		/// <summary>obj を描いて, 押せるなら当たり領域に touch を出す. 暗いときは半透明.</summary>
		public void Draw(Graphics g, float x, float y, TouchArea touch, object obj) {
			bool active = true;
			bool light = true;
			// Without an Active callback, the button is drawn lit and gets a touch. render_ and
			// area_ have no such default and must be set before drawing.
			if (active_ != null) active_(ref active, ref light, obj);
			// Alpha 128 wraps render_ only and is cleared right after, so later drawing is opaque.
			if (!light) ext.util.Lib.SetAlpha(g, 128);
			render_(g, x, y, obj);
			if (!light) ext.util.Lib.ClearAlpha(g);
			if (active) {
				int[] r = area_(obj);
				// The area callback returns x, y, width and height relative to the draw position.
				form_.AddTouch(g, x + r[0], y + r[1], r[2], r[3], touch);
			}
		}

		/// <summary>スクロールリストの一行: touch は {タッチ id, 値}. 描いた領域を返す.</summary>
		public int[] DrawScrollList(Graphics g, int x, int y, int[] touch, object obj) {
			render_(g, x, y, obj);
			int[] r = area_(obj);
			// A touch id of -1 draws the row without a touch. The Active callback is not consulted
			// here.
			if (touch[0] != -1) {
				GameView.AddTouch(g, touch[0], x + r[0], y + r[1], r[2], r[3], touch[1]);
			}
			// Returns the hit rectangle in screen coordinates. For example, drawing at (10, 50)
			// with area {0, 2, 200, 30} returns {10, 52, 200, 30}.
			return new int[] { x + r[0], y + r[1], r[2], r[3] };
		}
	}
}
}
