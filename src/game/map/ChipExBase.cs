namespace game.map
{
	/// <summary>
	/// A chip with a ground sprite whose frame is picked from its neighbours (MapExBase.AdjustGround
	/// for slopes, AdjustCarpet for carpets).
	/// </summary>
	public abstract class ChipExBase : ChipBase
	{
		/// <summary>
		/// Ground kind; -1 none.
		/// </summary>
		public int groundID_ = -1;
		public int groundFrame_;

		public ChipExBase(int ax, int ay) : base(ax, ay)
		{
		}

		public abstract bool IsSlope();

		/// <summary>
		/// Carpet kind the chip joins with its neighbours; negative for none.
		/// </summary>
		public abstract int GetCarpetID();
	}
}
