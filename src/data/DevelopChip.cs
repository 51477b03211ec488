using ext.util;
using kairo.unity.ui;

namespace data
{
	/// <summary>
	/// 開拓するチップ（木・岩など）。type_ 0 は倒して、1 は現れて消える。
	/// </summary>
	public class DevelopChip : BaseData
	{
		public int type_;
		/// <summary>
		/// Sprite set in the chip resources, and its frame for this chip.
		/// </summary>
		public int seb_;
		public int frame_;
		/// <summary>
		/// resEffect_ set drawn over the chip while it stands, -1 none.
		/// </summary>
		public int effect_;
		public int life_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			type_ = sa.GetInt();
			seb_ = sa.GetInt();
			frame_ = sa.GetInt();
			effect_ = sa.GetInt();
			life_ = sa.GetInt();
		}

		/// <summary>
		/// Work a worker needs to clear the chip.
		/// </summary>
		public int GetLife()
		{
			return life_;
		}

		public Seb GetSeb()
		{
			return apdat_.resChip_.seb[seb_];
		}
	}
}
