using System.Collections.Generic;
using ext.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// スポンサー。契約期間中の来客・施設利用・大会で友好度と評価が上がり、契約終了時に
	/// スポンサー料と資源、友好度に応じた研究とイベントを出す。
	/// </summary>
	public class Sponsor : BaseData
	{
		/// <summary>
		/// One game day is a month: the contract period counts game hours.
		/// </summary>
		public const int HOUR_OF_MONTH = 24;

		public string name_;
		public string shortNameA_;
		public string shortNameB_;
		public string explain_;
		public sbyte firstFind_;
		/// <summary>
		/// Customer model drawn as the sponsor.
		/// </summary>
		public int customer_;
		/// <summary>
		/// EventChar index used in talks and reports.
		/// </summary>
		public int eventChar_;
		public int contractTalk_;
		/// <summary>
		/// Contract length in months.
		/// </summary>
		public int contractPeriod_;
		public int donations_;
		public int friendshipMax_;
		public int evaluationMax_;
		/// <summary>
		/// Chip models whose visits count for the sponsor.
		/// </summary>
		public int[] builds_;
		/// <summary>
		/// Hotel build type that chipEffect_ boosts while contracted, or -1.
		/// </summary>
		public int chipEffectType_;
		/// <summary>
		/// Rows {0 popular / 1 fee, value}.
		/// </summary>
		public int[][] chipEffect_;
		/// <summary>
		/// Rows {friendship percent, invention row}.
		/// </summary>
		public int[][] invention_;
		/// <summary>
		/// Rows {friendship percent, event id}.
		/// </summary>
		public int[][] event_;
		/// <summary>
		/// Contract gifts: {0, ski ids...}, {1, rally item, count} or {2, resource, count}.
		/// </summary>
		public int[][] sample_;
		/// <summary>
		/// Supplied items {0 ski / 1 rally item, id}.
		/// </summary>
		public int[][] rallyItems_;
		/// <summary>
		/// Contract-end resources {friendship percent, resource, count}.
		/// </summary>
		public int[][] harvest_;
		/// <summary>
		/// Support lists, each of get rows as EventData.GetScriptToGet reads them from index 0.
		/// </summary>
		public int[][][] support_;

		public List<Ski> skiList_;
		public List<RallyItem> rallyItem_;

		public int friendship_;
		public int oldFriendship_;
		public int evaluation_;
		/// <summary>
		/// Contract hours left; -1 when not contracted.
		/// </summary>
		public int startMonth_;
		public int contractGuestNum_;
		public int contractBuildVisit_;
		/// <summary>
		/// 0 once the matching invention_ row has been given.
		/// </summary>
		public int[] inventionOk_;
		/// <summary>
		/// 0 once the matching event_ row has run.
		/// </summary>
		public int[] eventOk_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			shortNameA_ = sa.GetString();
			shortNameB_ = sa.GetString();
			firstFind_ = sa.GetByte();
			customer_ = sa.GetInt();
			eventChar_ = sa.GetInt();
			contractTalk_ = sa.GetInt();
			contractPeriod_ = sa.GetInt();
			donations_ = sa.GetInt();
			friendshipMax_ = sa.GetInt();
			evaluationMax_ = sa.GetInt();
			builds_ = sa.GetIntArray();
			chipEffectType_ = sa.GetInt();
			chipEffect_ = sa.GetDoubleArray();
			invention_ = sa.GetDoubleArray();
			event_ = sa.GetDoubleArray();
			sample_ = sa.GetDoubleArray();
			rallyItems_ = sa.GetDoubleArray();
			harvest_ = sa.GetDoubleArray();
			support_ = sa.GetIntTripleArray();
			explain_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
			friendship_ = 0;
			oldFriendship_ = 0;
			evaluation_ = 0;
			startMonth_ = -1;
			contractGuestNum_ = 0;
			contractBuildVisit_ = 0;
			inventionOk_ = NewOkFlags(invention_.Length);
			eventOk_ = NewOkFlags(event_.Length);
		}

		private static int[] NewOkFlags(int length)
		{
			int[] ret = new int[length];
			for (int i = 0; i < length; i++) {
				ret[i] = 1;
			}
			return ret;
		}

		/// <summary>
		/// A contract that has run out stays contracted (at 0) until its end screen sets -1.
		/// </summary>
		public bool IsContract()
		{
			return 0 <= startMonth_;
		}

		/// <summary>
		/// Starts a contract: the period is set and the counts that the end evaluation reads
		/// start again from zero.
		/// </summary>
		public void Contract()
		{
			find_ = 0;
			startMonth_ = contractPeriod_ * HOUR_OF_MONTH;
			oldFriendship_ = friendship_;
			evaluation_ = 0;
			contractGuestNum_ = 0;
			contractBuildVisit_ = 0;
			for (int i = 0; i < skiList_.Count; i++) {
				skiList_[i].rentCount_ = 0;
			}
		}

		public bool IsFriendPointMax()
		{
			return friendshipMax_ <= friendship_;
		}

		public int GetFriendPointRatio()
		{
			return main.AppData.ClampMax(Lib.GetRatio(friendship_, friendshipMax_), 100);
		}

		/// <summary>
		/// Points earned for the sponsor raise friendship and this contract's evaluation.
		/// </summary>
		public void AddFriendPoint(int n)
		{
			friendship_ += n;
			evaluation_ = main.AppData.ClampMax(evaluation_ + n, evaluationMax_);
		}

		/// <summary>
		/// Remaining contract time; full gives months and hours, otherwise the larger unit only.
		/// </summary>
		public string GetRemainingPeriod(bool full)
		{
			int month = startMonth_ / HOUR_OF_MONTH;
			int hour = startMonth_ % HOUR_OF_MONTH;
			if (full) {
				return Language.LT("<0>ヵ月<1>時間", month + "\t" + hour);
			}
			if (0 < month) {
				return Language.LT("<0>ヵ月", "" + month);
			}
			return Language.LT("<0>時間", "" + hour);
		}

		/// <summary>
		/// Called every game hour while contracted. In the last hour of each contract month the
		/// sponsor sends one support item, picked at random from the support list that its
		/// friendship has reached.
		/// </summary>
		public void OneHourProcess(form.GameForm gameForm)
		{
			if (startMonth_ % HOUR_OF_MONTH != 1 || support_.Length <= 0) {
				return;
			}
			int level = main.AppData.ClampMax(GetFriendPointRatio() * support_.Length / 100, support_.Length - 1);
			int[][] list = support_[level];
			if (list.Length <= 0) {
				return;
			}
			apdat_.player_.AddSponsorSupport(id_, EventData.GetScriptToGet(list[Lib.Random(list.Length)], -1));
		}

		public Customer GetCustomer()
		{
			return apdat_.customerList_[customer_];
		}

		public void Draw(Graphics g, float x, float y, bool winter)
		{
			GetCustomer().DrawBody(g, x, y, 11, 0, winter);
		}

		/// <summary>
		/// The sponsor's figure for list rows; (x, y) is its foot point.
		/// </summary>
		public void DrawIconChar(Graphics g, float x, float y)
		{
			Draw(g, x, y, apdat_.IsWinter());
		}

		/// <summary>
		/// Small friendship meter, 46 wide.
		/// </summary>
		public void DrawMater(Graphics g, int x, int y)
		{
			Customer.DrawMater(g, x, y, GetFriendPointRatio(), 46, Graphics.GetColorOfRGB(255, 126, 0));
		}

		public override void Save(java.io.OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteInt(os, friendship_);
			StreamUtil.WriteInt(os, oldFriendship_);
			StreamUtil.WriteInt(os, evaluation_);
			StreamUtil.WriteInt(os, startMonth_);
			StreamUtil.WriteInt(os, contractGuestNum_);
			StreamUtil.WriteInt(os, contractBuildVisit_);
			Lib.WriteIntArray(os, inventionOk_);
			Lib.WriteIntArray(os, eventOk_);
		}

		public override void Load(java.io.InputStream ism)
		{
			base.Load(ism);
			friendship_ = StreamUtil.ReadInt(ism);
			oldFriendship_ = StreamUtil.ReadInt(ism);
			evaluation_ = StreamUtil.ReadInt(ism);
			startMonth_ = StreamUtil.ReadInt(ism);
			contractGuestNum_ = StreamUtil.ReadInt(ism);
			contractBuildVisit_ = StreamUtil.ReadInt(ism);
			inventionOk_ = Lib.ReadIntArray(ism);
			eventOk_ = Lib.ReadIntArray(ism);
		}
	}
}
