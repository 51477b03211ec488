using System.Collections.Generic;
using ext.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// ライバルのリゾート。シーズンごとに値が伸び、プレイヤーのシーズン成績と順位を競う。
	/// </summary>
	public class Ranking : BaseData
	{
		/// <summary>
		/// Ranking types, in the order of Player.SeasonInfo.GetValue: profit, popularity, mood.
		/// </summary>
		public static string[] TYPE_LIST = { Language.LT("売上"), Language.LT("人気"), Language.LT("ムード") };
		public static string[] TYPE_SHORT_LIST = { Language.LT("売上"), Language.LT("人気"), Language.LT("ムード") };
		public static string[] EXPLAIN = {
			Language.LT("シーズンの売上で競います"),
			Language.LT("シーズン末の人気で競います"),
			Language.LT("シーズン末のムードで競います"),
		};

		public string name_;
		/// <summary>
		/// Starting value of each type.
		/// </summary>
		public int[] base_;
		/// <summary>
		/// Percent each value grows per season.
		/// </summary>
		public int[] growth_;
		public long[] value_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			base_ = sa.GetIntArray();
			growth_ = sa.GetIntArray();
		}

		public override void NewGame()
		{
			base.NewGame();
			value_ = new long[base_.Length];
			for (int i = 0; i < value_.Length; i++) {
				value_[i] = base_[i];
			}
		}

		/// <summary>
		/// Season step: every value grows by its percentage.
		/// </summary>
		public void Update()
		{
			for (int i = 0; i < value_.Length; i++) {
				value_[i] += value_[i] * growth_[i] / 100;
			}
		}

		public long GetValue(int type)
		{
			return value_[type];
		}

		public long SortValue(int type)
		{
			return GetValue(type);
		}

		/// <summary>
		/// Copies of the entries, so a view can add and sort without touching the table.
		/// </summary>
		public static List<Ranking> CopyList(Ranking[] list)
		{
			List<Ranking> ret = new List<Ranking>();
			for (int i = 0; i < list.Length; i++) {
				ret.Add(CreateRankData(list[i].name_, list[i].value_, -1));
			}
			return ret;
		}

		/// <summary>
		/// An entry with a copy of data. The list tells entries apart by name, so uid is not kept.
		/// </summary>
		public static Ranking CreateRankData(string name, long[] data, long uid)
		{
			Ranking r = new Ranking();
			r.name_ = name;
			r.value_ = (long[])data.Clone();
			return r;
		}

		public static void DrawIcon(Graphics g, int type, int x, int y)
		{
			if (type == 0) {
				apdat_.resCom_.DrawSeb(g, x, y, 40);
			} else {
				apdat_.DrawManageIcon(g, x, y, type == 1 ? 0 : 2, false);
			}
		}

		public override void Save(java.io.OutputStream os)
		{
			base.Save(os);
			Lib.WriteLongArray(os, value_);
		}

		public override void Load(java.io.InputStream ism)
		{
			base.Load(ism);
			value_ = Lib.ReadLongArray(ism);
		}
	}
}
