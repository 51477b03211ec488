using ext.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// 大会で使うアイテム。type_ 0 ダッシュ、1 体力回復、2 オーラ、3 テンション回復、4 ダッシュ回復。
	/// </summary>
	public class RallyItem : BaseData
	{
		public const int NUM_MAX = 99;

		public string name_;
		public int type_;
		public int value_;
		public int iconU_;
		public int iconV_;
		public sbyte firstFind_;
		/// <summary>
		/// Explanation template; &lt;0&gt; is replaced by value_.
		/// </summary>
		public string explain_;
		/// <summary>
		/// Sponsor that supplies the item, or -1 (set after loading).
		/// </summary>
		public int sponsorID_;

		public int num_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			type_ = sa.GetInt();
			value_ = sa.GetInt();
			iconU_ = sa.GetInt();
			iconV_ = sa.GetInt();
			firstFind_ = sa.GetByte();
			explain_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
			num_ = 0;
		}

		public int GetNum()
		{
			return num_;
		}

		/// <summary>
		/// Adds (or removes) stock within 0..NUM_MAX; getting any makes the item found.
		/// </summary>
		public void Add(int n)
		{
			num_ = main.AppData.Clamp(num_ + n, 0, NUM_MAX);
			if (0 < n) {
				find_ = 0;
			}
		}

		/// <summary>
		/// The sponsor linked to the item, contracted or not.
		/// </summary>
		public Sponsor GetContractSponsor()
		{
			if (sponsorID_ < 0) {
				return null;
			}
			return apdat_.sponsorList_[sponsorID_];
		}

		public bool IsContractSponsor()
		{
			Sponsor s = GetContractSponsor();
			return s != null && s.IsContract();
		}

		public string GetExplain()
		{
			return Language.LT(explain_, "" + value_);
		}

		public void DrawIcon(Graphics g, float x, float y)
		{
			Lib.DrawSebUV(g, apdat_.resWindow_, 38, x, y, iconU_, iconV_, 0);
		}

		/// <summary>
		/// The item slot button (frame 1 of the empty slot) with the icon in it.
		/// </summary>
		public void DrawButton(Graphics g, float x, float y)
		{
			apdat_.resWindow_.DrawSeb(g, x, y, 40, 1);
			DrawIcon(g, x + 9, y + 9);
		}

		public override void Save(java.io.OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteInt(os, num_);
		}

		public override void Load(java.io.InputStream ism)
		{
			base.Load(ism);
			num_ = StreamUtil.ReadInt(ism);
		}
	}
}
