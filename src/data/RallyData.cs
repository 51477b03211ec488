using System.Collections.Generic;
using ext.util;
using kairo.unity.util;
using game.race;

namespace data
{
	/// <summary>
	/// 大会。コースの作り、天候、出場条件、記録を持つ。
	/// </summary>
	public class RallyData : BaseData
	{
		public string name_;
		public string sponsorName_;
		public string comment_;
		public sbyte firstFind_;
		public int difficult_;
		/// <summary>
		/// Ski type every entrant must ride, or -1 for any.
		/// </summary>
		public int genre_;
		/// <summary>
		/// Rank index the player must have reached.
		/// </summary>
		public int rank_;
		/// <summary>
		/// 0..11; from 8 the course is in the evening, from 10 at night.
		/// </summary>
		public int weather_;
		/// <summary>
		/// Course length in columns.
		/// </summary>
		public int length_;
		public int courseRough_;
		public int courseMiniJump_;
		public int courseBigJump_;
		public int layoutStart_;
		public sbyte layoutSignboard_;
		public sbyte layoutNet_;
		public sbyte layoutFlag_;
		/// <summary>
		/// 0 = may be run again after a win.
		/// </summary>
		public sbyte infinite_;
		/// <summary>
		/// RallyEntry ids of the other racers.
		/// </summary>
		public int[] entry_;
		/// <summary>
		/// Event started for the player's place (index = rank, the last entry for lower places).
		/// </summary>
		public int[] resultEvent_;
		public int ceremonyBack_;
		public int ceremonyPodium_;
		public int ceremonyTrophy_;
		public int ceremonyAudience_;

		/// <summary>
		/// Place of the record run (0 = first), -1 without a record.
		/// </summary>
		public int bestRank_;
		/// <summary>
		/// Time of the record run, -1 without a record.
		/// </summary>
		public int clearTime_;
		public int clearCustomer_;
		public int clearStyle_;
		/// <summary>
		/// Times the player won.
		/// </summary>
		public int clearNum_;
		/// <summary>
		/// 0 after entering until the next day sets it to 1.
		/// </summary>
		public int entrantWait_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			sponsorName_ = sa.GetString();
			firstFind_ = sa.GetByte();
			difficult_ = sa.GetInt();
			genre_ = sa.GetInt();
			rank_ = sa.GetInt();
			weather_ = sa.GetInt();
			length_ = sa.GetInt();
			courseRough_ = sa.GetInt();
			courseMiniJump_ = sa.GetInt();
			courseBigJump_ = sa.GetInt();
			layoutStart_ = sa.GetInt();
			layoutSignboard_ = sa.GetByte();
			layoutNet_ = sa.GetByte();
			layoutFlag_ = sa.GetByte();
			infinite_ = sa.GetByte();
			entry_ = sa.GetIntArray();
			resultEvent_ = sa.GetIntArray();
			ceremonyBack_ = sa.GetInt();
			ceremonyPodium_ = sa.GetInt();
			ceremonyTrophy_ = sa.GetInt();
			ceremonyAudience_ = sa.GetInt();
			comment_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
			bestRank_ = -1;
			clearTime_ = -1;
			clearCustomer_ = -1;
			clearStyle_ = -1;
			clearNum_ = 0;
			entrantWait_ = 1;
		}

		public bool IsWin()
		{
			return 0 < clearNum_;
		}

		/// <summary>
		/// Found, and not a one-off tournament that is already won.
		/// </summary>
		public bool IsLineup()
		{
			return find_ == 0 && (infinite_ == 0 || !IsWin());
		}

		public bool IsNight()
		{
			return 10 <= weather_;
		}

		public bool CheckRank()
		{
			return rank_ <= apdat_.player_.rankNum_;
		}

		public int GetShowRankNum()
		{
			return rank_ + 1;
		}

		/// <summary>
		/// One entry a day, with at least one guest able to start.
		/// </summary>
		public bool CheckEntry()
		{
			return entrantWait_ != 0 && 0 < GetEntrant(false).Count;
		}

		/// <summary>
		/// Found guests who can ride the tournament's style. With recordFirst the guest who set
		/// the record leads the list.
		/// </summary>
		public List<object> GetEntrant(bool recordFirst)
		{
			List<object> list = new List<object>();
			for (int i = 0; i < apdat_.customerList_.Length; i++) {
				Customer c = apdat_.customerList_[i];
				if (c.find_ != 0 || c.noUse_ == 0) {
					continue;
				}
				if (genre_ != -1 && System.Array.IndexOf(c.GetGenre(), genre_) < 0) {
					continue;
				}
				if (recordFirst && c.id_ == clearCustomer_) {
					list.Insert(0, c);
				} else {
					list.Add(c);
				}
			}
			return list;
		}

		public string GetLimit()
		{
			if (entrantWait_ == 0) {
				return Language.LT("本日は出場済みです");
			}
			if (genre_ == -1) {
				return Language.LT("どのスタイルでも出場できます");
			}
			return Language.LT("<0>のみ出場できます", Ski.TYPE_LIST[genre_]);
		}

		public int GetDifficult()
		{
			return difficult_;
		}

		public string GetDifficultText()
		{
			return new string('★', difficult_ / 5 + 1);
		}

		public int GetWeatherLv()
		{
			return weather_ / 4;
		}

		/// <summary>
		/// Cold the course deals, less the athlete's cold-guard skill.
		/// </summary>
		public int GetColdDamage(int guard)
		{
			return main.AppData.ClampMin(weather_ * 10 - guard, 0);
		}

		/// <summary>
		/// Course length in metres.
		/// </summary>
		public int GetMeterLength()
		{
			return GetMeterLength(length_ * RaceMap.STEP_X * 10);
		}

		/// <summary>
		/// Metres for ten times a distance in course pixels: one column step (STEP_X) is 10 m.
		/// </summary>
		public static int GetMeterLength(int length)
		{
			return length / RaceMap.STEP_X;
		}

		public string GetMeter()
		{
			return Language.LT("<0>m", "" + GetMeterLength());
		}

		public void ExeResultEvent(int rank)
		{
			if (resultEvent_.Length <= 0) {
				return;
			}
			int id = resultEvent_[main.AppData.ClampMax(rank, resultEvent_.Length - 1)];
			if (0 <= id) {
				apdat_.eventList_[id].StartEvent(Talk.CHAR_NONE, 0, name_);
			}
		}

		public override void Save(java.io.OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteInt(os, bestRank_);
			StreamUtil.WriteInt(os, clearTime_);
			StreamUtil.WriteInt(os, clearCustomer_);
			StreamUtil.WriteInt(os, clearStyle_);
			StreamUtil.WriteInt(os, clearNum_);
			StreamUtil.WriteInt(os, entrantWait_);
		}

		public override void Load(java.io.InputStream ism)
		{
			base.Load(ism);
			bestRank_ = StreamUtil.ReadInt(ism);
			clearTime_ = StreamUtil.ReadInt(ism);
			clearCustomer_ = StreamUtil.ReadInt(ism);
			clearStyle_ = StreamUtil.ReadInt(ism);
			clearNum_ = StreamUtil.ReadInt(ism);
			entrantWait_ = StreamUtil.ReadInt(ism);
		}
	}
}
