using System.Collections.Generic;
using ext.util;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// パンプキンさんの品ぞろえ。見つけた行の品物が店に並ぶ。
	/// </summary>
	public class Pumpkin : BaseData
	{
		public sbyte firstFind_;
		/// <summary>
		/// Goods {type, price, id, count}; type 0 resource, 1 rally item, 2 chip, 3 gear, 4 spot.
		/// </summary>
		public int[][] items_;
		/// <summary>
		/// Sales talk; &lt;0&gt; is the item's name, &lt;1&gt; the count.
		/// </summary>
		public string message_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			firstFind_ = sa.GetByte();
			items_ = sa.GetDoubleArray();
			message_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
		}

		public bool IsLineup()
		{
			return 0 < GetLineupList().Count;
		}

		/// <summary>
		/// Entries {goods row, message} of a found row, leaving out gear and spots already had.
		/// </summary>
		public List<object[]> GetLineupList()
		{
			List<object[]> list = new List<object[]>();
			if (find_ != 0) {
				return list;
			}
			for (int i = 0; i < items_.Length; i++) {
				int[] item = items_[i];
				if (item[0] == 3 && apdat_.skiList_[item[2]].find_ == 0) {
					continue;
				}
				if (item[0] == 4 && apdat_.spotList_[item[2]].find_ == 0) {
					continue;
				}
				list.Add(new object[] { item, Language.LT(message_) });
			}
			return list;
		}
	}
}
