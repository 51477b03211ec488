using ext.util;
using kairo.unity.ui;

namespace data
{
	/// <summary>
	/// イベント・会話に出る人物（スポンサーの担当者など）。
	/// </summary>
	public class EventChar : BaseData
	{
		public string name_;
		/// <summary>
		/// Head image in the head resource (Customer.DrawHead).
		/// </summary>
		public int imgHead_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			imgHead_ = sa.GetInt();
		}

		/// <summary>
		/// The face: the plain one (frame 0), or else the second frame.
		/// </summary>
		public void DrawHead(Graphics g, int x, int y, bool plain)
		{
			Customer.DrawHead(g, x, y, imgHead_, plain ? 0 : 1);
		}
	}
}
