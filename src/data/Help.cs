/*
 * Holds one help entry read from a data row: the id, a headline, then its page texts.
 */
using ext.util;

namespace data
{
	/// <summary>
	/// ヘルプ。見出しとページごとの本文。
	/// </summary>
	public class Help : BaseData
	{
		public string headLine_;
		public string[] text_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			headLine_ = sa.GetString();
			text_ = sa.GetStringArray(true);
		}
	}
}
