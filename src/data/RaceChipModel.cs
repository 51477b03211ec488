using ext.util;

namespace data
{
	/// <summary>
	/// 大会コースの部品。絵は resRace_。
	/// </summary>
	public class RaceChipModel : BaseData
	{
		public int seb_;
		/// <summary>
		/// 1 = a jump.
		/// </summary>
		public sbyte jump_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			seb_ = sa.GetInt();
			jump_ = sa.GetByte();
		}

		public bool IsJump()
		{
			return jump_ == 1;
		}
	}
}
