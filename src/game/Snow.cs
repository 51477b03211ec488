using System;
using System.Collections.Generic;
using kairo.unity.ui;
using ext.util;
using form;

namespace game
{
	/// <summary>
	/// Falling snow over a map view. The owner gives the view scale (percent), whether a flake may
	/// show at a view point, the wind (pixels a frame, negative to the left) and the fall pattern
	/// {lane spacing in pixels, fall speed in tenths of a pixel a frame}.
	/// </summary>
	public class Snow
	{
		Func<int> getScale_;
		Func<int, int, bool> showSnow_;
		Func<float> windPow_;
		Func<int[]> createInfo_;

		/// <summary>
		/// {x, y, size 0..2} in view pixels.
		/// </summary>
		List<float[]> flakes_ = new List<float[]>();

		public Snow(Func<int> getScale, Func<int, int, bool> showSnow, Func<float> windPow, Func<int[]> createInfo)
		{
			getScale_ = getScale;
			showSnow_ = showSnow;
			windPow_ = windPow;
			createInfo_ = createInfo;
		}

		/// <summary>
		/// Lets one new flake fall in a random lane, moves every flake a frame and draws them.
		/// Bigger flakes are nearer: they fall and drift faster.
		/// </summary>
		public void Draw(Graphics g)
		{
			int scale = getScale_();
			int w = MyFormBase.view_.GetGameWidth() * 100 / scale;
			int h = MyFormBase.view_.GetGameHeight() * 100 / scale;
			int[] info = createInfo_();
			flakes_.Add(new float[] { Lib.Random(w * 2 / info[0]) * info[0] - w / 2, 0, Lib.Random(3) });
			float wind = windPow_();
			g.SetColor(255, 255, 255);
			for (int i = flakes_.Count - 1; 0 <= i; i--) {
				float[] f = flakes_[i];
				f[0] += wind * (f[2] + 1) / 3;
				f[1] += (f[2] + 1) * info[1] / 10f;
				if (h < f[1] || f[0] < -w || w * 2 < f[0]) {
					flakes_.RemoveAt(i);
					continue;
				}
				if (showSnow_((int)f[0], (int)f[1])) {
					g.FillRect(f[0], f[1], f[2] + 1, f[2] + 1);
				}
			}
		}
	}
}
