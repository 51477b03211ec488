using ext.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// 秘書。見つけた秘書から一人を選んで使う（use_ 0 が使用中）。
	/// </summary>
	public class Hisyo : BaseData
	{
		public string name_;
		public sbyte firstFind_;
		/// <summary>
		/// Sprite sets in the secretary resource: the face, the jumping figure, the Tips figure.
		/// </summary>
		public int headSeb_;
		public int jumpSeb_;
		public int tipsSeb_;
		/// <summary>
		/// Image of the jumping figure, for event pictures.
		/// </summary>
		public int jumpImg_;
		public string explain_;

		public sbyte use_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			firstFind_ = sa.GetByte();
			headSeb_ = sa.GetInt();
			jumpSeb_ = sa.GetInt();
			tipsSeb_ = sa.GetInt();
			jumpImg_ = sa.GetInt();
			explain_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
			use_ = (sbyte)(id_ == 0 ? 0 : 1);
		}

		/// <summary>
		/// The secretary in use (the first row if none is marked).
		/// </summary>
		public static Hisyo GetHisyo()
		{
			for (int i = 0; i < apdat_.hisyoList_.Length; i++) {
				if (apdat_.hisyoList_[i].use_ == 0) {
					return apdat_.hisyoList_[i];
				}
			}
			return apdat_.hisyoList_[0];
		}

		public Image GetJumpImg()
		{
			return apdat_.resHisyo_.img[jumpImg_];
		}

		public static void DrawHead(Graphics g, int x, int y)
		{
			apdat_.resHisyo_.DrawSeb(g, x, y, GetHisyo().headSeb_);
		}

		public static void DrawJump(Graphics g, int x, int y)
		{
			apdat_.resHisyo_.DrawSeb(g, x, y, GetHisyo().jumpSeb_);
		}

		public static void DrawTipsSecretary(Graphics g, float x, float y)
		{
			apdat_.resHisyo_.DrawSeb(g, x, y, GetHisyo().tipsSeb_);
		}

		/// <summary>
		/// A choice exists once two secretaries are found.
		/// </summary>
		public static bool IsChangeOk()
		{
			int num = 0;
			for (int i = 0; i < apdat_.hisyoList_.Length; i++) {
				if (apdat_.hisyoList_[i].find_ == 0) {
					num++;
				}
			}
			return 1 < num;
		}

		/// <summary>
		/// True while a found secretary is still unseen (new_ 0).
		/// </summary>
		public static bool SearchNewMark()
		{
			for (int i = 0; i < apdat_.hisyoList_.Length; i++) {
				Hisyo h = apdat_.hisyoList_[i];
				if (h.find_ == 0 && h.new_ == 0) {
					return true;
				}
			}
			return false;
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
