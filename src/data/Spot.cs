using ext.util;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// 施設スポット。chips_ の施設がホテル内に揃うと有効（active_）になり、effect_ が効く。
	/// </summary>
	public class Spot : BaseData
	{
		/// <summary>
		/// Names of the effect_ kinds: 0 fee, 1 popularity, 2 mood.
		/// </summary>
		public static string[] SCR_LIST = { Language.LT("料金"), Language.LT("人気"), Language.LT("ムード") };

		public string name_;
		public sbyte firstFind_;
		/// <summary>
		/// Rows {chip model, count}.
		/// </summary>
		public int[][] chips_;
		/// <summary>
		/// Rows {kind, value}.
		/// </summary>
		public int[][] effect_;
		/// <summary>
		/// Set while some hotel holds the spot.
		/// </summary>
		public bool active_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			firstFind_ = sa.GetByte();
			chips_ = sa.GetDoubleArray();
			effect_ = sa.GetDoubleArray();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
			active_ = false;
		}

		/// <summary>
		/// Chip model of row i of chips_, or null past the end.
		/// </summary>
		public ChipModel GetModel(int i)
		{
			if (!Lib.CheckLength(chips_, i)) {
				return null;
			}
			return apdat_.chipModelList_[chips_[i][0]];
		}

		/// <summary>
		/// The effects in one line, e.g. "人気+10 料金+500".
		/// </summary>
		public string GetExplain()
		{
			string ret = string.Empty;
			for (int i = 0; i < effect_.Length; i++) {
				if (0 < i) {
					ret += " ";
				}
				ret += SCR_LIST[effect_[i][0]] + (effect_[i][1] < 0 ? "" : "+") + effect_[i][1];
			}
			return ret;
		}
	}
}
