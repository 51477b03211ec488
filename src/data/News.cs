using ext.util;
using java.io;
using kairo.unity.util;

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
		/// <summary>
		/// What the last showing filled in.
		/// </summary>
		public string log_ = string.Empty;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			effect_ = sa.GetInt();
			headLine_ = sa.GetString();
			text_ = sa.GetString();
		}

		/// <summary>
		/// Marks the news as shown, with what it was shown with.
		/// </summary>
		public void SaveLog(string rep)
		{
			find_ = 0;
			log_ = rep;
		}

		public override void Save(OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteString(os, log_);
		}

		public override void Load(InputStream ism)
		{
			base.Load(ism);
			log_ = StreamUtil.ReadString(ism);
		}
	}
}
