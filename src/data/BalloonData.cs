using ext.util;
using kairo.unity.ui;

namespace data
{
	/// <summary>
	/// 吹き出しの台詞。行番号が吹き出し番号。
	/// </summary>
	public class BalloonData : BaseData
	{
		// 吹き出し番号
		public const int START_SKI = 134;
		public const int SKI_POKO = 135;
		public const int SKI_JUMP = 136;
		public const int SKI_FALL_DOWN = 137;
		public const int BREAK_NOW = 138;
		public const int HIKING_WALK = 139;
		public const int LIFT_RIDE = 140;
		public const int LIFT_RIDE_NOW = 141;
		/// <summary>
		/// Chatter while skiing: [0] always, [1] at time zone 2, [2] at night.
		/// </summary>
		public static int[][] SKIING_LIST = {
			new int[] { 142, 143 },
			new int[] { 144 },
			new int[] { 145 },
		};

		// resCom_ の吹き出し（横に伸ばす本体、しっぽ）と札
		private const int SEB_BODY = 44;
		private const int SEB_TAIL = 45;
		private const int SEB_PLANE = 46;
		private const int HEIGHT = 16;
		private const int TAIL_X = 8;

		/// <summary>
		/// false hides every balloon (while the screen is blurred).
		/// </summary>
		public static bool ENABLE = true;

		public string text_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			text_ = sa.GetString();
		}

		public static void DrawFukidashi(Graphics g, int id, float x, float y, bool center)
		{
			DrawFukidashi(g, apdat_.fukidashiList_[id].text_, x, y, center);
		}

		/// <summary>
		/// A balloon whose tail points at (x, y), the text in the current colour. center puts
		/// the tail under the middle, otherwise under the left end.
		/// </summary>
		public static void DrawFukidashi(Graphics g, string text, float x, float y, bool center)
		{
			if (!ENABLE) {
				return;
			}
			int w = g.StringWidth(text) + TAIL_X * 2;
			int left = (int)(center ? x - w / 2 : x - TAIL_X);
			int top = (int)y - HEIGHT;
			Lib.DrawWide(g, apdat_.resCom_, SEB_BODY, left, top - HEIGHT, w);
			apdat_.resCom_.DrawSeb(g, x, top, SEB_TAIL);
			g.DrawString(text, left + w / 2, top - HEIGHT + 2, Graphics.HCENTER);
		}

		/// <summary>
		/// A plain plate with the text in color.
		/// </summary>
		public static void DrawPlane(Graphics g, string text, float x, float y, int color, bool center)
		{
			if (!ENABLE) {
				return;
			}
			int w = g.StringWidth(text) + TAIL_X;
			int left = (int)(center ? x - w / 2 : x);
			Lib.DrawWide(g, apdat_.resCom_, SEB_PLANE, left, (int)y - HEIGHT, w);
			g.SetColor(color);
			g.DrawString(text, left + w / 2, y - HEIGHT + 2, Graphics.HCENTER);
		}

		/// <summary>
		/// Text in the balloon font.
		/// </summary>
		public static void DrawString(Graphics g, string text, float x, float y, int anchor, int font)
		{
			g.PushFont(font);
			g.DrawString(text, x, y, anchor);
			g.PopFont();
		}
	}
}
