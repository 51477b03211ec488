using ext.util;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// 大会用スキル。type_ の能力に value_ を加える（Customer.GetSkillValue）。
	/// </summary>
	public class RallySkill : BaseData
	{
		public string name_;
		public int type_;
		public int value_;
		/// <summary>
		/// Explanation template; &lt;0&gt; is replaced by value_.
		/// </summary>
		public string explain_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			type_ = sa.GetInt();
			value_ = sa.GetInt();
			explain_ = sa.GetString();
		}

		public string GetExplain()
		{
			return Language.LT(explain_, "" + value_);
		}
	}
}
