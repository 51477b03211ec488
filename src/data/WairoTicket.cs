using ext.util;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// ワイロチケット。term_ の条件（EventData.Term の書式）を満たすと一度だけ獲得できる。
	/// </summary>
	public class WairoTicket : BaseData
	{
		/// <summary>
		/// The play mode shown in the information screen: normal, and with the bribe shop open
		/// (event flag 12).
		/// </summary>
		public static string[] MODE_LIST = { Language.LT("ノーマルモード"), Language.LT("ワイロモード") };

		public int[][] term_;

		/// <summary>
		/// 0 once the ticket has been spent.
		/// </summary>
		public sbyte use_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			term_ = sa.GetDoubleArray();
		}

		public override void NewGame()
		{
			find_ = 1;
			base.NewGame();
			use_ = 1;
		}

		/// <summary>
		/// Not got yet and its conditions met.
		/// </summary>
		public bool Check()
		{
			return find_ != 0 && EventData.Term(term_);
		}

		public void Get()
		{
			find_ = 0;
		}

		/// <summary>
		/// Tickets got and not spent.
		/// </summary>
		public static int GetTicketNum()
		{
			int num = 0;
			for (int i = 0; i < apdat_.wairoTicket_.Length; i++) {
				WairoTicket w = apdat_.wairoTicket_[i];
				if (w.find_ == 0 && w.use_ != 0) {
					num++;
				}
			}
			return num;
		}

		/// <summary>
		/// No ticket spent yet.
		/// </summary>
		public static bool IsAllNoUse()
		{
			for (int i = 0; i < apdat_.wairoTicket_.Length; i++) {
				if (apdat_.wairoTicket_[i].use_ == 0) {
					return false;
				}
			}
			return true;
		}

		public override void Save(java.io.OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteByte(os, use_);
		}

		public override void Load(java.io.InputStream ism)
		{
			base.Load(ism);
			use_ = StreamUtil.ReadByte(ism);
		}
	}
}
