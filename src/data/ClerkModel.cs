using ext.util;

namespace data
{
	/// <summary>
	/// 店員・インストラクター。
	/// </summary>
	public class ClerkModel : BaseData
	{
		/// <summary>
		/// The clerk's picture in resClerk_.
		/// </summary>
		public int imgID_;
		public int instructorHeadImg_;
		/// <summary>
		/// Customer model giving the instructor's age and gender.
		/// </summary>
		public int customer_;
		/// <summary>
		/// Instructor gear: foot, wear, head, face, ear; each {winter ski id, summer ski id}.
		/// </summary>
		public int[][] instructorInfo_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			imgID_ = sa.GetInt();
			instructorHeadImg_ = sa.GetInt();
			customer_ = sa.GetInt();
			instructorInfo_ = sa.GetDoubleArray();
		}

		public Customer GetCustomer()
		{
			return apdat_.customerList_[customer_];
		}
	}
}
