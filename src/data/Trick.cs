using ext.util;

namespace data
{
	/// <summary>
	/// 滑りの技。直滑降と左右のカーブの絵（resWear_）と、カーブのふくらみ（マス数）。
	/// </summary>
	public class Trick : BaseData
	{
		public int schussSeb_;
		/// <summary>
		/// [0] to the left, [1] to the right.
		/// </summary>
		public int[] curveSeb_;
		public int[] curveBulge_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			schussSeb_ = sa.GetInt();
			curveSeb_ = sa.GetIntArray();
			curveBulge_ = sa.GetIntArray();
		}

		public int GetCurveMaxFrame(int pattern)
		{
			return apdat_.resWear_.seb[curveSeb_[pattern]].GetMaxFrame();
		}
	}
}
