/*
 * Describes one rank step: its request cost, its terms and the achievements it opens, with checks
 * against the player's live values. CheckAll first needs money of at least requestCost_, then
 * passes each term row to CheckTerm. CheckTerm compares the row's threshold with the value
 * GetTermNow reads from the current map or the player. clear_ starts at 1 in NewGame and is the
 * only per-game state saved and loaded.
 */
using ext.util;
using kairo.unity.util;
using game.map;

namespace data
{
	/// <summary>
	/// 売上ランク。申請費用と昇格条件を満たすとランクアップする。
	/// </summary>
	public class Rank : BaseData
	{
		public const int TERM_POPULAR = 0;
		public const int TERM_MOOD = 1;
		public const int TERM_FAN = 2;
		public const int TERM_VISITOR = 3;
		public const int TERM_DEVELOP = 4;
		public const int TERM_ACHIEVE = 5;

		/// <summary>
		/// Label and value footer of each term type.
		/// </summary>
		private static string[][] TERM_TEXT = {
			new string[] { Language.LT("人気"), Language.LT("<0>以上") },
			new string[] { Language.LT("ムード"), Language.LT("<0>以上") },
			new string[] { Language.LT("ファン数"), Language.LT("<0>人以上") },
			new string[] { Language.LT("年間来場者数"), Language.LT("<0>人以上") },
			new string[] { Language.LT("開拓率"), Language.LT("<0>%以上") },
			new string[] { Language.LT("達成数"), Language.LT("<0>個以上") },
		};

		public int requestCost_;
		/// <summary>
		/// Rows {TERM_*, value}.
		/// </summary>
		public int[][] term_;
		/// <summary>
		/// Achievements that appear when the rank is reached.
		/// </summary>
		public int[] openAchieve_;
		/// <summary>
		/// 0 once reached.
		/// </summary>
		public sbyte clear_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			requestCost_ = sa.GetInt();
			term_ = sa.GetDoubleArray();
			openAchieve_ = sa.GetIntArray();
		}

		public override void NewGame()
		{
			base.NewGame();
			clear_ = 1;
		}

		public int GetTermNum()
		{
			return term_.Length;
		}

		/// <summary>
		/// term_[i][0] indexes TERM_TEXT, so it must be 0..5.
		/// </summary>
		public string GetTerm(int i)
		{
			return TERM_TEXT[term_[i][0]][0];
		}

		public string GetTermFooter(int i)
		{
			return TERM_TEXT[term_[i][0]][1];
		}

		public int GetTermValue(int i)
		{
			return term_[i][1];
		}

		/// <summary>
		/// Popular, mood and develop ratio come from the current map, fans and yearly guests from
		/// the player, achievements from EventData's count; an unknown type yields 0.
		/// </summary>
		private long GetTermNow(int type)
		{
			Map map = (Map)apdat_.player_.GetCurrentMap();
			switch (type) {
			case TERM_POPULAR:
				return map.popular_;
			case TERM_MOOD:
				return map.mood_;
			case TERM_FAN:
				return apdat_.player_.GetFanNum();
			case TERM_VISITOR:
				return apdat_.player_.count_[game.Player.COUNT_YEAR_GUEST];
			case TERM_DEVELOP:
				return map.GetDevelopRatio();
			case TERM_ACHIEVE:
				return EventData.alreadyAchieveNum_;
			}
			return 0;
		}

		public bool CheckTerm(int i)
		{
			// A term is met once the live value reaches the threshold: a {TERM_FAN, 50} row passes
			// at 50 fans and fails at 49.
			return GetTermValue(i) <= GetTermNow(term_[i][0]);
		}

		/// <summary>
		/// Every term met and the request cost at hand.
		/// </summary>
		public bool CheckAll()
		{
			// Money is checked before the terms; with an empty term_ only the cost must be met.
			if (apdat_.player_.GetMoney() < requestCost_) {
				return false;
			}
			for (int i = 0; i < term_.Length; i++) {
				if (!CheckTerm(i)) {
					return false;
				}
			}
			return true;
		}

		public override void Save(java.io.OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteByte(os, clear_);
		}

		public override void Load(java.io.InputStream ism)
		{
			base.Load(ism);
			clear_ = StreamUtil.ReadByte(ism);
		}
	}
}
