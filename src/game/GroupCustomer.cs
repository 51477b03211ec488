using System.Collections.Generic;
using data;

namespace game
{
	/// <summary>
	/// A group of guests found together by an event step (EventData.EVENT_TYPE_FIND_CUSTOMER_GROUP:
	/// {8, title, customer ids ...}); once found, the group may come by bus (Player.AddBus).
	/// </summary>
	public class GroupCustomer
	{
		public List<Customer> list_ = new List<Customer>();

		public GroupCustomer(int[] op)
		{
			main.AppData apdat = main.AppData.GetInstance();
			for (int i = 2; i < op.Length; i++) {
				Customer c = apdat.customerList_[op[i]];
				// The event step leaves out guests that may not be called directly.
				if (c.noUse_ != 0) {
					list_.Add(c);
				}
			}
		}

		/// <summary>
		/// True when the group has members and all of them have been found.
		/// </summary>
		public bool IsActive()
		{
			for (int i = 0; i < list_.Count; i++) {
				if (list_[i].find_ != 0) {
					return false;
				}
			}
			return 0 < list_.Count;
		}
	}
}
