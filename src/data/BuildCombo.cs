using ext.util;

namespace data
{
	/// <summary>
	/// 施設の組み合わせ。chips_ の施設が揃うと、お客の興味が interest_ だけ変わる。
	/// </summary>
	public class BuildCombo : BaseData
	{
		public string name_;
		/// <summary>
		/// Chip models that make up the combination.
		/// </summary>
		public int[] chips_;
		/// <summary>
		/// Interest change by [age][gender].
		/// </summary>
		public int[][] interest_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			chips_ = sa.GetIntArray();
			interest_ = sa.GetDoubleArray();
		}
	}
}
