using System.Collections.Generic;
using ext.util;

namespace data
{
	/// <summary>
	/// ホテルの扉（type_ 0）、内壁（1）、外壁（2）の柄。
	/// </summary>
	public class WallDoor : BaseData
	{
		public int type_;
		public sbyte firstFind_;
		/// <summary>
		/// Images in the wall resource.
		/// </summary>
		public int[] wall_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			type_ = sa.GetInt();
			firstFind_ = sa.GetByte();
			wall_ = sa.GetIntArray();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
		}

		/// <summary>
		/// The found patterns of one type, in table order.
		/// </summary>
		public static List<WallDoor> GetList(int type)
		{
			List<WallDoor> list = new List<WallDoor>();
			for (int i = 0; i < apdat_.wallDoorList_.Length; i++) {
				WallDoor w = apdat_.wallDoorList_[i];
				if (w.type_ == type && w.find_ == 0) {
					list.Add(w);
				}
			}
			return list;
		}
	}
}
