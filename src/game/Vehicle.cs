using System.Collections.Generic;
using kairo.unity.ui;

namespace game
{
	/// <summary>
	/// A vehicle that brings guests. The bus (type 1) drives from where it appears to its stop
	/// (Map.GetBusPos), lets its passengers off there as lodging guests, waits and drives back. It
	/// lives for a few seconds and is not saved.
	/// </summary>
	public class Vehicle : HumanBase
	{
		const int STATE_DRIVE_IN = 0;
		const int STATE_ARRIVE = 1;
		const int STATE_DRIVE_OUT = 2;

		/// <summary>
		/// Sprite set of the bus in resGame_, one frame per direction.
		/// </summary>
		const int BUS_SEB = 88;

		public int type_;
		/// <summary>
		/// {group id, customer id} per passenger.
		/// </summary>
		public List<int[]> passenger_;

		public Vehicle(int type)
		{
			InitBase();
			type_ = type;
		}

		/// <summary>
		/// On its first frame the bus queues its trip: to the stop, wait, back where it came from.
		/// </summary>
		public override void Control(int index)
		{
			if (state_ != STATE_DRIVE_IN || 0 < script_.Size()) {
				return;
			}
			int[] start = new int[] { (int)x_, (int)y_ };
			int[] stop = map_.GetBusPos(type_, false);
			AddCommandMove(map_.GetCellCenter(stop[0], stop[1]));
			AddCommandState(STATE_ARRIVE);
			AddCommandWait(60);
			AddCommandMove(start);
			AddCommandRemove();
		}

		public override bool Update(int index)
		{
			switch (UpdateStart(index)) {
			case 1: return true;
			case 2: return false;
			}
			if (state_ == STATE_ARRIVE) {
				int[] cell = map_.GetCellLocation(x_, y_);
				for (int i = 0; i < passenger_.Count; i++) {
					apdat_.player_.AddCustomerReserve(passenger_[i][1], cell[0], cell[1], passenger_[i][0], i * 5, true);
				}
				passenger_.Clear();
				ChangeState(STATE_DRIVE_OUT);
			}
			return UpdateEnd();
		}

		public override void Draw(Graphics g, float px, float py)
		{
			apdat_.resGame_.DrawSeb(g, px, py, BUS_SEB, dir_);
		}
	}
}
