/*
 * Keeps a map view for a form: a camera given as the map pixel at the frame's top-left, a zoom
 * percentage, and a cursor stored on the current map. SetScale and SetCursor move the camera, and
 * both then call ClampCamera to keep it inside the map's view rectangle. Drawing goes through an
 * offscreen built by CreateOffScreen from the three abstract callbacks and released in Finish.
 */
using kairo.unity.graphics;
using kairo.unity.ui;
using game.map;

namespace form {

/// <summary>
/// マップを出すフォームの基底: 画面上のマップの枠, カメラ, カーソル, 拡大率, マップを描くオフスクリーン.
/// 座標はマップのピクセル. カメラ (camX_, camY_) は枠の左上に来るマップの位置.
/// </summary>
public abstract class MapFormBase : MyFormBase {
	/// <summary>画面上のマップの枠.</summary>
	public static int VIEW_X = 0;
	public static int VIEW_Y = 0;
	public static int VIEW_W = 240;
	public static int VIEW_H = 400;
	/// <summary>ピンチで 100% を越えるときの遊び.</summary>
	public const int PINCH_SACLE_PADDING = 20;

	public int camX_;
	public int camY_;
	/// <summary>拡大率 (%).</summary>
	public int scale_ = 100;
	/// <summary>ピンチ中の拡大率 (100 を越えると遊びを含む).</summary>
	public int pinchScaleValue_ = 100;
	public Offscreen offScreen_;
	/// <summary>動かないマップの層を描き直す.</summary>
	public bool resetOffscreen_ = true;

	public MapFormBase(int id) : base(id) {
	}

	public virtual MapBase GetCurrentMap() {
		return apdat_.player_.GetCurrentMap();
	}

	/// <summary>枠に入るマップの幅と高さ (拡大率を含む).</summary>
	public int GetGameWidth() {
		// Converts the frame size from screen pixels to map pixels. With a 240-wide view, VIEW_X 0
		// and scale 200, this gives 240*100/200 = 120, and the integer division truncates.
		return (view_.GetGameWidth() - VIEW_X) * 100 / GetScale();
	}

	public int GetGameHeight() {
		return (view_.GetGameHeight() - VIEW_Y) * 100 / GetScale();
	}

	public int GetScale() {
		return scale_;
	}

	public virtual int GetScaleMin() {
		return 100;
	}

	public virtual int GetScaleMax() {
		return 100;
	}

	/// <summary>拡大率を替える. 枠の中央のマップの位置はそのまま.</summary>
	public void SetScale(int scale) {
		// The centre must be taken before scale_ changes, because GetGameWidth depends on it. For
		// example, camera 0 at 100% with width 240 gives centre 120; at 200% the new width is 120,
		// which puts camX_ at 60.
		int cx = camX_ + GetGameWidth() / 2;
		int cy = camY_ + GetGameHeight() / 2;
		// With the base class limits of 100 and 100, the scale stays at 100 unless a subclass
		// overrides GetScaleMin or GetScaleMax.
		scale_ = main.AppData.Clamp(scale, GetScaleMin(), GetScaleMax());
		camX_ = cx - GetGameWidth() / 2;
		camY_ = cy - GetGameHeight() / 2;
		ClampCamera();
	}

	/// <summary>カーソルは今のマップのもの (MapBase.curX_, curY_; マップと一緒にセーブされる).</summary>
	public int[] GetCursor() {
		MapBase map = GetCurrentMap();
		return new int[] { map.curX_, map.curY_ };
	}

	/// <summary>
	/// カーソルをマップの中に置く. center ならカメラをカーソルの真ん中に, そうでなければ
	/// カーソルが枠から出たときだけカメラを動かす.
	/// </summary>
	public void SetCursor(int x, int y, bool center = false) {
		MapBase map = GetCurrentMap();
		// The upper bound is the bbox origin plus its size, so the cursor may sit on the far edge
		// itself.
		map.curX_ = main.AppData.Clamp(x, map.bboxX_, map.bboxX_ + map.bboxW_);
		map.curY_ = main.AppData.Clamp(y, map.bboxY_, map.bboxY_ + map.bboxH_);
		if (center) {
			camX_ = map.curX_ - GetGameWidth() / 2;
			camY_ = map.curY_ - GetGameHeight() / 2;
		} else {
			// Keeps camX_ between curX_ - width and curX_, which is exactly the range where the
			// cursor is inside the frame. The camera therefore moves only by as much as the cursor
			// left it.
			camX_ = main.AppData.Clamp(camX_, map.curX_ - GetGameWidth(), map.curX_);
			camY_ = main.AppData.Clamp(camY_, map.curY_ - GetGameHeight(), map.curY_);
		}
		ClampCamera();
	}

	/// <summary>カメラをマップの見える範囲に収める.</summary>
	void ClampCamera() {
		MapBase map = GetCurrentMap();
		// ClampMax runs before ClampMin, so when the map's view area is narrower than the frame,
		// the left edge viewX_ wins. For example, viewW_ 100 with width 240 first gives viewX_ -
		// 140, then viewX_.
		camX_ = main.AppData.ClampMin(main.AppData.ClampMax(camX_, map.viewX_ + map.viewW_ - GetGameWidth()), map.viewX_);
		camY_ = main.AppData.ClampMin(main.AppData.ClampMax(camY_, map.viewY_ + map.viewH_ - GetGameHeight()), map.viewY_);
	}

	/// <summary>マップを描くオフスクリーンを作る (描き直しは RenderScreen, 動かない層は StaticRender).</summary>
	public void CreateOffScreen() {
		// The layout, static-layer and full-redraw callbacks are handed over together, and the
		// flag is raised so the static layer of the new offscreen gets drawn.
		offScreen_ = Offscreen.CreateOffscreen(RenderScreen, StaticRender, ScreenLayout, 0);
		resetOffscreen_ = true;
	}

	public override bool Finish() {
		base.Finish();
		// Assumes CreateOffScreen ran earlier. The field is cleared after disposal so the released
		// offscreen is not reused.
		offScreen_.Dispose();
		offScreen_ = null;
		return true;
	}

	public abstract void ScreenLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode);

	public abstract bool StaticRender(Graphics g, Offscreen offscreen);

	public abstract bool RenderScreen(Graphics g, Offscreen offscreen);
}
}
