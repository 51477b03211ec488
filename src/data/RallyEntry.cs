using ext.util;

namespace data
{
	/// <summary>
	/// 大会の対戦相手。RallyData.entry_ の id で game.race.Racer に渡される。
	/// </summary>
	public class RallyEntry : BaseData
	{
		public string name_;
		/// <summary>
		/// Customer model that gives the look (age, gender, head, body).
		/// </summary>
		public int customer_;
		/// <summary>
		/// Ski type ridden (Ski.TYPE_*).
		/// </summary>
		public int style_;
		/// <summary>
		/// Ski ids by Ski type, -1 for none.
		/// </summary>
		public int[] equip_;
		/// <summary>
		/// One value per Ski.PARAM_LIST entry.
		/// </summary>
		public int[] param_;
		/// <summary>
		/// RallySkill id, or -1.
		/// </summary>
		public int rallySkill_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			customer_ = sa.GetInt();
			style_ = sa.GetInt();
			equip_ = sa.GetIntArray();
			param_ = sa.GetIntArray();
			rallySkill_ = sa.GetInt();
		}
	}
}
