/*
 * Builds sub-forms for messages: a talk screen from one talk entry, and an event message shown on
 * the customer-finding screen with no customers.
 */
using System.Collections.Generic;
using data;

namespace form {

public partial class MyFormBase {

	/// <summary>
	/// 会話 talk を一つ出すフォーム. list があればその後ろに足して続けて出す.
	/// </summary>
	public static SubForm MakeTalkForm(int talk, int charType, int charIndex, string rep, string name, List<Talk.Obj> list) {
		// When a list is passed, the new talk is appended to the caller's own list, so the caller
		// sees the change.
		List<Talk.Obj> talks = list != null ? list : new List<Talk.Obj>();
		talks.Add(apdat_.talkList_[talk].GetTalkObj(charType, charIndex, rep, name, 0));
		return SubForm.CreateNewTalk(talks);
	}

	/// <summary>
	/// イベントメッセージ: 発見したお客のいないお客発見の画面で ev を出す.
	/// </summary>
	public static SubForm MakeEvent(EvMessage ev, string arg) {
		// The customer list is empty but not null.
		return new SubForm(SubForm.TYPE_FIND_CUSTOMER) {
			evMessage_ = ev,
			eventText_ = apdat_.Replace(ev.text_, arg),
			findCustomer_ = new List<Customer>(),
		};
	}
}
}
