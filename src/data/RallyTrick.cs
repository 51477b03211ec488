using ext.util;

namespace data
{
	/// <summary>
	/// 大会のジャンプで出すトリック。
	/// </summary>
	public class RallyTrick : BaseData
	{
		public string name_;
		/// <summary>
		/// Ski type that can do it.
		/// </summary>
		public int style_;
		/// <summary>
		/// Sprite set in the race resource.
		/// </summary>
		public int seb_;
		/// <summary>
		/// Trick points it scores.
		/// </summary>
		public int point_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			style_ = sa.GetInt();
			seb_ = sa.GetInt();
			point_ = sa.GetInt();
		}
	}
}
