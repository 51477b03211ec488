using ext.util;

namespace data
{
	/// <summary>
	/// ニュース。見出しと本文（&lt;0&gt; に差し込み）、演出（EvMessage.NEWS_LIST の番号）。
	/// </summary>
	public class News : BaseData
	{
		public string headLine_;
		public string text_;
		public int effect_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			effect_ = sa.GetInt();
			headLine_ = sa.GetString();
			text_ = sa.GetString();
		}

		/// <summary>
		/// Marks the news as shown; what it was shown with is not kept.
		/// </summary>
		public void SaveLog(string rep)
		{
			find_ = 0;
		}
	}
}
