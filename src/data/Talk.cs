using ext.util;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace data
{
	/// <summary>
	/// 会話。一行が一人分の台詞（複数ページ）。
	/// </summary>
	public class Talk : BaseData
	{
		// 話し手の種類
		public const int CHAR_NONE = -99;
		public const int CHAR_HISYO = 0;
		public const int CHAR_CUSTOMER = 1;
		public const int CHAR_EVENT = 2;
		public const int CHAR_CLERK = 3;

		public int charType_;
		public int charIndex_;
		/// <summary>
		/// 5 is the secretary's own window (AppData.wairoWindowMode_).
		/// </summary>
		public int talkType_;
		public int boxFrame_;
		public int wait_;
		public string name_;
		public string[] text_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			charType_ = sa.GetInt();
			charIndex_ = sa.GetInt();
			talkType_ = sa.GetInt();
			boxFrame_ = sa.GetInt();
			wait_ = sa.GetInt();
			name_ = sa.GetString();
			text_ = sa.GetStringArray(true);
		}

		/// <summary>
		/// The event's speaker (charType other than CHAR_NONE) replaces the row's. rep fills
		/// the &lt;0&gt; marks of the name and the pages; name, when given, replaces the name;
		/// plus is added to the face frame.
		/// </summary>
		public Obj GetTalkObj(int charType, int charIndex, string rep, string name, int plus)
		{
			Obj o = new Obj();
			o.talkType_ = talkType_;
			o.boxFrame = boxFrame_;
			o.wait_ = wait_;
			o.charType_ = charType == CHAR_NONE ? charType_ : charType;
			o.charIndex_ = charType == CHAR_NONE ? charIndex_ : charIndex;
			o.face_ = plus;
			o.name_ = Language.LT(name == null ? name_ : name, rep);
			o.textAry_ = new string[text_.Length];
			for (int i = 0; i < text_.Length; i++) {
				o.textAry_[i] = Language.LT(text_[i], rep);
			}
			o.textIdx_ = 0;
			o.textLay_ = new TextLayout();
			o.textLay_.SetSize(190, 80);
			o.textLay_.SetColor(AppData.COLOR_FONT_BLACK);
			o.textLay_.SetText(o.textAry_[0]);
			return o;
		}

		/// <summary>
		/// 表示中の台詞
		/// </summary>
		public class Obj
		{
			public int talkType_;
			public int boxFrame;
			public int wait_;
			public int charType_;
			public int charIndex_;
			public int face_;
			public string name_;
			public string[] textAry_;
			public int textIdx_;
			public TextLayout textLay_;

			/// <summary>
			/// Draws the speaker's face and gives the speaker's name.
			/// </summary>
			public void DrawChar(Graphics g, int x, int y, ref string name)
			{
				name = name_;
				if (charType_ == CHAR_HISYO) {
					Hisyo.DrawHead(g, x, y);
				} else if (charType_ == CHAR_CUSTOMER) {
					Customer c = apdat_.customerList_[charIndex_];
					Customer.DrawHead(g, x, y, c.imgHead_, face_);
					if (name.Length <= 0) name = c.name_;
				} else if (charType_ == CHAR_EVENT) {
					EventChar c = apdat_.eventCharList_[charIndex_];
					c.DrawHead(g, x, y, face_ == 0);
					if (name.Length <= 0) name = c.name_;
				} else if (charType_ == CHAR_CLERK) {
					ClerkModel c = apdat_.clerkList_[charIndex_];
					Customer.DrawHead(g, x, y, c.instructorHeadImg_, face_);
					if (name.Length <= 0) name = c.GetCustomer().name_;
				}
			}
		}
	}
}
