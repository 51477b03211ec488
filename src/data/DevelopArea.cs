using System.Collections.Generic;
using ext.util;
using main;

namespace data
{
	/// <summary>
	/// 開拓区画。chipSet_ は区画内の開拓チップ（DevelopChip の番号、-1 なし）。
	/// </summary>
	public class DevelopArea : BaseData
	{
		/// <summary>
		/// Rows shown at once in the area's balloon.
		/// </summary>
		private const int SHOW_MAX = 4;

		public int cost_;
		/// <summary>
		/// Tool needed: 0 chainsaw, 1 rock drill, -1 none (BuildCommand.TYPE_DESTRUCT/TYPE_MOVE).
		/// </summary>
		public int developItem_;
		/// <summary>
		/// Event started when the area is done, -1 none.
		/// </summary>
		public int event_;
		public int[][] chipSet_;
		public int chipNum_;
		/// <summary>
		/// {harvest id, count} gained when the area is done.
		/// </summary>
		public int[][] harvest_;
		/// <summary>
		/// Per season, {harvest id, ratio} that hikers pick up here.
		/// </summary>
		public int[][][] customer_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			cost_ = sa.GetInt();
			developItem_ = sa.GetInt();
			event_ = sa.GetInt();
			chipSet_ = sa.GetDoubleArray();
			harvest_ = sa.GetDoubleArray();
			customer_ = sa.GetIntTripleArray();
			chipNum_ = 0;
			for (int y = 0; y < chipSet_.Length; y++) {
				for (int x = 0; x < chipSet_[y].Length; x++) {
					if (0 <= chipSet_[y][x]) chipNum_++;
				}
			}
		}

		public static int ShowMax()
		{
			return SHOW_MAX;
		}

		public int GetCost()
		{
			return cost_;
		}

		public int[][] GetHarvestList()
		{
			return harvest_;
		}

		/// <summary>
		/// Every harvest hikers find here, {harvest id, season bits (AppData.SEASON_FLAG)}.
		/// </summary>
		public List<int[]> GetHarvestAllSeason()
		{
			List<int[]> ret = new List<int[]>();
			for (int s = 0; s < customer_.Length; s++) {
				for (int i = 0; i < customer_[s].Length; i++) {
					int id = customer_[s][i][0];
					int[] e = ret.Find(x => x[0] == id);
					if (e == null) {
						e = new int[] { id, 0 };
						ret.Add(e);
					}
					e[1] |= AppData.SEASON_FLAG[s];
				}
			}
			return ret;
		}

		/// <summary>
		/// The entries of GetHarvestAllSeason found in season.
		/// </summary>
		public int[][] GetHarvestListSeason(int season)
		{
			return GetHarvestAllSeason().FindAll(e => (e[1] & AppData.SEASON_FLAG[season]) != 0).ToArray();
		}
	}
}
