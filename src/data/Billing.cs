using ext.util;

namespace data
{
	/// <summary>
	/// ショップの商品。
	/// </summary>
	public class Billing : BaseData
	{
		public string name_;
		public int price_;
		public sbyte firstFind_;
		public string explain_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			price_ = sa.GetInt();
			firstFind_ = sa.GetByte();
			explain_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
		}

		/// <summary>
		/// True while a goods on sale is still unseen (new_ 0). The table is id-indexed and may
		/// have gaps.
		/// </summary>
		public static bool SearchNewMark()
		{
			for (int i = 0; i < apdat_.billingList_.Length; i++) {
				Billing b = apdat_.billingList_[i];
				if (b != null && b.find_ == 0 && b.new_ == 0) {
					return true;
				}
			}
			return false;
		}
	}
}
