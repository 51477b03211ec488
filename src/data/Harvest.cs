using ext.util;
using kairo.unity.ui;
using kairo.unity.util;
using form;
using main;

namespace data
{
	/// <summary>
	/// 資源（特産品）。所持数、獲得元、施設・装備への投入効果、加工レシピを持つ。
	/// </summary>
	public class Harvest : BaseData
	{
		/// <summary>
		/// 所持数の上限
		/// </summary>
		public const int NUM_MAX = 999;

		public string name_;
		public int iconU_;
		public int iconV_;
		/// <summary>
		/// 0 means the resource cannot be put into buildings or gear.
		/// </summary>
		public sbyte noUse_;
		public sbyte firstFind_;
		/// <summary>
		/// Chip model that yields this resource, or -1 for none.
		/// </summary>
		public int harvestChipID_;
		/// <summary>
		/// Hours a harvest building needs for one of these.
		/// </summary>
		public int harvestHour_;
		/// <summary>
		/// Season bits (AppData.SEASON_FLAG) in which it can be gathered.
		/// </summary>
		public int harvestSeason_;
		public int hikingRatio_;
		// 施設投入
		public int buildFee_;
		public int buildPopular_;
		public int buildCost_;
		// 装備投入
		public int equipRentalPrice_;
		public int equipBoost_;
		public int[] equipParam_;
		public int equipExp_;
		public int equipCost_;
		// 加工
		/// <summary>
		/// Recipe rows {harvest id, count}; empty when the resource is not made by processing.
		/// </summary>
		public int[][] create_;
		public int createExp_;
		public string createExplain_;
		public string explain_;

		public int num_;
		public int createCount_;
		public bool createOk_;
		public sbyte createNew_;
		public sbyte createNewDelete_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			iconU_ = sa.GetInt();
			iconV_ = sa.GetInt();
			noUse_ = sa.GetByte();
			firstFind_ = sa.GetByte();
			harvestChipID_ = sa.GetInt();
			harvestHour_ = sa.GetInt();
			harvestSeason_ = sa.GetInt();
			hikingRatio_ = sa.GetInt();
			buildFee_ = sa.GetInt();
			buildPopular_ = sa.GetInt();
			buildCost_ = sa.GetInt();
			equipRentalPrice_ = sa.GetInt();
			equipBoost_ = sa.GetInt();
			equipParam_ = sa.GetIntArray();
			equipExp_ = sa.GetInt();
			equipCost_ = sa.GetInt();
			create_ = sa.GetDoubleArray();
			createExp_ = sa.GetInt();
			createExplain_ = sa.GetString();
			explain_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
			num_ = 0;
			createCount_ = 0;
			// A resource with no recipe needs no unlocking.
			createOk_ = create_.Length <= 0;
			createNew_ = 1;
			createNewDelete_ = 1;
		}

		public int GetNum()
		{
			return num_;
		}

		/// <summary>
		/// Adds (or with a negative n removes) stock, kept within 0..NUM_MAX. Getting any makes
		/// the resource found.
		/// </summary>
		public void Add(int n)
		{
			num_ = AppData.Clamp(num_ + n, 0, NUM_MAX);
			if (0 < n) {
				find_ = 0;
			}
		}

		public bool IsMaxNum()
		{
			return NUM_MAX <= num_;
		}

		/// <summary>
		/// Money needed per unit put into the target: gear (Ski) uses equipCost_, buildings
		/// (MapChip or ChipModel) buildCost_.
		/// </summary>
		public int GetCost(object target)
		{
			if (target is Ski) {
				return equipCost_;
			}
			return buildCost_;
		}

		public int GetHikingRatio()
		{
			return hikingRatio_;
		}

		public bool IsCreateOk()
		{
			return createOk_ && 0 < create_.Length;
		}

		/// <summary>
		/// True when the stock holds the materials for n pieces.
		/// </summary>
		public bool CheckCreate(int n)
		{
			if (!IsCreateOk()) {
				return false;
			}
			for (int i = 0; i < create_.Length; i++) {
				if (apdat_.harvestList_[create_[i][0]].GetNum() < create_[i][1] * n) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// How many pieces the materials allow, limited by the room left under NUM_MAX.
		/// </summary>
		public int CreateMaxNum()
		{
			int max = NUM_MAX - num_;
			for (int i = 0; i < create_.Length; i++) {
				int n = apdat_.harvestList_[create_[i][0]].GetNum() / create_[i][1];
				if (n < max) {
					max = n;
				}
			}
			return max;
		}

		/// <summary>
		/// 16x16 icon; mark adds the processing mark on resources made by processing.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, float scale = 1f, bool mark = true)
		{
			if (scale != 1f) {
				g.PushMatrix(Matrix.Scale(scale, scale, x, y));
			}
			Lib.DrawSebUV(g, apdat_.resCom_, 19, x, y, iconU_, iconV_, 0);
			if (scale != 1f) {
				g.PopMatrix();
			}
			if (mark && 0 < create_.Length) {
				DrawProcessIcon(g, x + 8, y + 8);
			}
		}

		public static void DrawProcessIcon(Graphics g, float x, float y)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 20);
		}

		/// <summary>
		/// Unlocks the recipes that the player's development power (Player.processMaterialExp_)
		/// now reaches, and shows each one over the calling form with its talk event
		/// (EV_FIRST_PROCESS_MATERIAL_ADD the first time, EV_PROCESS_MATERIAL_ADD after).
		/// </summary>
		public static void AddProcessMaterialEvent(SubForm form)
		{
			int exp = apdat_.player_.UpdateProcessMaterialLv();
			for (int i = 0; i < apdat_.harvestList_.Length; i++) {
				Harvest h = apdat_.harvestList_[i];
				if (h.createOk_ || exp < h.createExp_) {
					continue;
				}
				h.createOk_ = true;
				h.createNew_ = 0;
				h.createNewDelete_ = 1;
				form.Push(SubForm.CreateFindProcessSkill(h.id_));
				if (!apdat_.eventList_[EventData.EV_FIRST_PROCESS_MATERIAL_ADD].ExeEvent(Talk.CHAR_NONE, 0, h.name_)) {
					apdat_.eventList_[EventData.EV_PROCESS_MATERIAL_ADD].ExeEvent(Talk.CHAR_NONE, 0, h.name_);
				}
			}
		}

		public override void Save(java.io.OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteInt(os, num_);
			StreamUtil.WriteInt(os, createCount_);
			StreamUtil.WriteBoolean(os, createOk_);
			StreamUtil.WriteByte(os, createNew_);
			StreamUtil.WriteByte(os, createNewDelete_);
		}

		public override void Load(java.io.InputStream ism)
		{
			base.Load(ism);
			num_ = StreamUtil.ReadInt(ism);
			createCount_ = StreamUtil.ReadInt(ism);
			createOk_ = StreamUtil.ReadBoolean(ism);
			createNew_ = StreamUtil.ReadByte(ism);
			createNewDelete_ = StreamUtil.ReadByte(ism);
		}
	}
}
