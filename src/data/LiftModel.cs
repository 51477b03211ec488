using ext.util;
using kairo.unity.ui;

namespace data
{
	/// <summary>
	/// リフトの機種。絵は resLift_。
	/// </summary>
	public class LiftModel : BaseData
	{
		/// <summary>
		/// Sort key step between lift kinds (typeId_ * EXT + id_).
		/// </summary>
		public const int EXT = 100;

		public string name_;
		/// <summary>
		/// 0 chair lift, 1 cabin lift (cabins hidden inside the stations, one start sprite).
		/// </summary>
		public int type_;
		public int typeId_;
		public sbyte firstFind_;
		public int buildCost_;
		public int buildRunningCost_;
		public int carryNum_;
		public int mood_;
		public int width_;
		/// <summary>
		/// How far the cabin hangs under the rope.
		/// </summary>
		public int height_;
		// カゴ（上り・下り）、乗り場と降り場の覆い（-1 なし）
		public int seb_;
		public int sebU_;
		public int landingCoverSeb_;
		public int landingCoverSebU_;
		public int getOffCoverSeb_;
		public int getOffCoverSebU_;
		public string explain_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			type_ = sa.GetInt();
			typeId_ = sa.GetInt();
			firstFind_ = sa.GetByte();
			buildCost_ = sa.GetInt();
			buildRunningCost_ = sa.GetInt();
			carryNum_ = sa.GetInt();
			mood_ = sa.GetInt();
			width_ = sa.GetInt();
			height_ = sa.GetInt();
			seb_ = sa.GetInt();
			sebU_ = sa.GetInt();
			landingCoverSeb_ = sa.GetInt();
			landingCoverSebU_ = sa.GetInt();
			getOffCoverSeb_ = sa.GetInt();
			getOffCoverSebU_ = sa.GetInt();
			explain_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
		}

		/// <summary>
		/// The cabin, as the picture of the model in a 90 wide box.
		/// </summary>
		public void Draw(Graphics g, int x, int y)
		{
			apdat_.resLift_.DrawSeb(g, x + 43, y + 40, seb_, 0);
		}
	}
}
