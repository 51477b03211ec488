using System;
using ext.util;
using kairo.unity.math;
using kairo.unity.ui;
using main;

namespace game.map
{
	/// <summary>
	/// Isometric grid of chips. Chip (ax, ay) has its bounding box corner at
	/// ((ax - ay) * STEP_X, (ax + ay) * STEP_Y) and is a diamond whose top corner lies STEP_X to the
	/// right of that point; its centre is one step right and down from the corner.
	/// </summary>
	public abstract class MapBase
	{
		public static AppData apdat_;

		/// <summary>
		/// CheckRoute's answer for a step that may be taken.
		/// </summary>
		public const int ROUTE_CHECK_OK = 0;

		public int STEP_X;
		public int STEP_Y;
		private int chipW_;
		private int chipH_;

		/// <summary>
		/// Cells {ax, ay} of the chips inside the last draw area; the first drawChipCount_ are valid.
		/// </summary>
		public int[][] drawChips_ = new int[0][];
		public int drawChipCount_;
		private int[] drawArea_;

		/// <summary>
		/// Pixel box of the shown chips, which the cursor stays inside.
		/// </summary>
		public int bboxX_;
		public int bboxY_;
		public int bboxW_;
		public int bboxH_;

		/// <summary>
		/// Pixel box of every chip of the map.
		/// </summary>
		public int viewX_;
		public int viewY_;
		public int viewW_;
		public int viewH_;

		/// <summary>
		/// Cursor position in map pixels.
		/// </summary>
		public int curX_;
		public int curY_;

		public MapBase(int chipW, int chipH, int stepX, int stepY)
		{
			apdat_ = AppData.GetInstance();
			chipW_ = chipW;
			chipH_ = chipH;
			STEP_X = stepX;
			STEP_Y = stepY;
		}

		public abstract ChipBase[][] GetMapChips();

		public abstract void Frame(int frameCount);

		public virtual void RegistZSort(int ofX, int ofY)
		{
		}

		public abstract int GetDepth(float x, float y, object obj = null);

		public abstract void DrawOffScreen(Graphics g, int viewX, int viewY, int viewW, int viewH, int ofX, int ofY);

		/// <summary>
		/// ROUTE_CHECK_OK when a mover of type c3Type may step from chip towards direction angle
		/// (an index of Lib.DIR_LIST).
		/// </summary>
		public abstract int CheckRoute(ChipBase chip, int angle, int c3Type);

		/// <summary>
		/// Extra cost of that step for the ground.
		/// </summary>
		public abstract int AddRouteCost(ChipBase chip, int angle);

		/// <summary>
		/// Extra cost of that step for what stands on the ground.
		/// </summary>
		public abstract int AddExRouteCost(ChipBase chip, int angle);

		public int GetWidthNum()
		{
			return GetMapChips()[0].Length;
		}

		public int GetHeightNum()
		{
			return GetMapChips().Length;
		}

		/// <summary>
		/// The chip of cell (ax, ay), or null outside the grid.
		/// </summary>
		public ChipBase GetAryBaseChip(int ax, int ay)
		{
			ChipBase[][] chips = GetMapChips();
			if (!Lib.CheckLength(chips, ax, ay)) {
				return null;
			}
			return chips[ay][ax];
		}

		public static int GetIsometricX(int ax, int ay, int stepX)
		{
			return (ax - ay) * stepX;
		}

		public static int GetIsometricY(int ax, int ay, int stepY)
		{
			return (ax + ay) * stepY;
		}

		/// <summary>
		/// Bounding box corner of cell (ax, ay) in pixels.
		/// </summary>
		public int[] GetIsometric(int ax, int ay)
		{
			return new int[] { GetIsometricX(ax, ay, STEP_X), GetIsometricY(ax, ay, STEP_Y) };
		}

		public int[] GetCellCenter(int ax, int ay)
		{
			return new int[] { GetIsometricX(ax, ay, STEP_X) + STEP_X, GetIsometricY(ax, ay, STEP_Y) + STEP_Y };
		}

		/// <summary>
		/// Cell {ax, ay} of the diamond that holds pixel (x, y); may lie outside the grid.
		/// </summary>
		public int[] GetCellLocation(float x, float y)
		{
			float u = (x - STEP_X) / STEP_X;
			float v = y / STEP_Y;
			return new int[] { (int)Math.Floor((v + u) / 2), (int)Math.Floor((v - u) / 2) };
		}

		/// <summary>
		/// Collects the chips whose bounding box meets the view, given in screen pixels (viewX,
		/// viewY, viewW, viewH) with the map shifted by (camX, camY) and zoomed to scale percent.
		/// False when the area is the one collected last time.
		/// </summary>
		public virtual bool SetDrawArea(int viewX, int viewY, int viewW, int viewH, int camX, int camY, int scale)
		{
			int[] area = { viewX + camX, viewY + camY, viewW * 100 / scale, viewH * 100 / scale };
			if (drawArea_ != null && drawArea_[0] == area[0] && drawArea_[1] == area[1] && drawArea_[2] == area[2] && drawArea_[3] == area[3]) {
				return false;
			}
			drawArea_ = area;
			drawChipCount_ = 0;
			ChipBase[][] chips = GetMapChips();
			for (int ay = 0; ay < chips.Length; ay++) {
				for (int ax = 0; ax < chips[ay].Length; ax++) {
					ChipBase chip = chips[ay][ax];
					if (!chip.IsShow()) {
						continue;
					}
					int[] box = chip.GetBBox();
					if (!KairoMath.CheckHitRect(box[0], box[1], box[2], box[3], area[0], area[1], area[2], area[3])) {
						continue;
					}
					if (drawChips_.Length <= drawChipCount_) {
						Array.Resize(ref drawChips_, drawChipCount_ * 2 + 16);
					}
					drawChips_[drawChipCount_++] = new int[] { ax, ay };
				}
			}
			return true;
		}

		/// <summary>
		/// Forgets the draw area, so the next SetDrawArea collects the chips again.
		/// </summary>
		public void InitDrawArea()
		{
			drawArea_ = null;
			drawChipCount_ = 0;
		}

		/// <summary>
		/// Measures the pixel boxes of the map (view*) and of its shown chips (bbox*). Unless
		/// keepDrawArea, the draw area is collected afresh too.
		/// </summary>
		public void UpdateMapChipView(bool keepDrawArea)
		{
			int[] all = null;
			int[] shown = null;
			ChipBase[][] chips = GetMapChips();
			for (int ay = 0; ay < chips.Length; ay++) {
				for (int ax = 0; ax < chips[ay].Length; ax++) {
					int[] box = { GetIsometricX(ax, ay, STEP_X), GetIsometricY(ax, ay, STEP_Y), chipW_, chipH_ };
					all = Union(all, box);
					if (chips[ay][ax].IsShow()) {
						shown = Union(shown, box);
					}
				}
			}
			shown = shown ?? all;
			viewX_ = all[0];
			viewY_ = all[1];
			viewW_ = all[2];
			viewH_ = all[3];
			bboxX_ = shown[0];
			bboxY_ = shown[1];
			bboxW_ = shown[2];
			bboxH_ = shown[3];
			if (!keepDrawArea) {
				InitDrawArea();
			}
		}

		private static int[] Union(int[] a, int[] b)
		{
			if (a == null) {
				return (int[])b.Clone();
			}
			int x = Math.Min(a[0], b[0]);
			int y = Math.Min(a[1], b[1]);
			return new int[] { x, y, Math.Max(a[0] + a[2], b[0] + b[2]) - x, Math.Max(a[1] + a[3], b[1] + b[3]) - y };
		}

		/// <summary>
		/// Refreshes what depends on the chips; here, each chip's step costs.
		/// </summary>
		public virtual void UpdataMapInfo()
		{
			ChipBase[][] chips = GetMapChips();
			for (int ay = 0; ay < chips.Length; ay++) {
				for (int ax = 0; ax < chips[ay].Length; ax++) {
					chips[ay][ax].UpdateNeighborRouteCost(this);
				}
			}
		}
	}
}
