using ext.util;
using kairo.unity.io;
using kairo.unity.ui;

namespace data
{
	/// <summary>
	/// イベントメッセージ。本文、演出アニメ、ジングル。
	/// </summary>
	public class EvMessage : BaseData
	{
		/// <summary>
		/// The event animations are the resource records from here on, one a record.
		/// </summary>
		public const int RECORD_TOP = 32;
		/// <summary>
		/// News effect (News.effect_) to event animation.
		/// </summary>
		public static int[] NEWS_LIST = { 0, 1, 2 };

		public string text_;
		public int resource_;
		public int jingle_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			resource_ = sa.GetInt();
			jingle_ = sa.GetInt();
			text_ = sa.GetString();
		}

		public ResourceManager GetResource()
		{
			return GetResource(resource_);
		}

		public int GetJingleSe()
		{
			return jingle_;
		}

		/// <summary>
		/// Loads event animation id (its sprite set 0 is the animation).
		/// </summary>
		public static ResourceManager GetResource(int id)
		{
			ResourceManager res = new ResourceManager();
			res.Load(RecordStore.ReadRecord(1, RECORD_TOP + id), 3);
			return res;
		}
	}
}
