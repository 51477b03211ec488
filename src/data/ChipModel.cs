using System.Collections.Generic;
using ext.ui;
using ext.util;
using java.io;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using game.map;

namespace data
{
	/// <summary>
	/// マップに置くもの（地面・道・リフトの駅・入口・ホテル施設・ゲレンデ施設）の機種。絵は resChip_。
	/// </summary>
	public class ChipModel : BaseData
	{
		/// <summary>
		/// type_ の値
		/// </summary>
		public static class Type
		{
			public const int HOTEL = 6;
		}
		public const int TYPE_HOTEL_BUILD = 7;
		public const int TYPE_PISTE_BUILD = 8;

		public const int EMPTY_FLOOR_ID = 2;
		public const int RENTAL_SHOP_ID = 12;
		public const int TUNE_SHOP_ID = 14;

		// ホテル施設の種類（buildHotelType_）
		public const int HOTEL_FRONT = 0;
		public const int HOTEL_LOCKER = 3;
		public const int HOTEL_ROOM = 5;
		public const int HOTEL_SCHOOL = 6;
		public const int HOTEL_INTERIOR = 7;
		public const int HOTEL_ARCADE = 8;
		public const int HOTEL_WAITING = 9;
		public const int HOTEL_ESTE = 10;
		public const int HOTEL_SHOOTING = 11;
		public const int HOTEL_RESTAURANT = 12;
		public const int HOTEL_POOL = 13;
		public const int HOTEL_TRAMPOLINE = 14;
		public const int HOTEL_SHOP = 15;
		public const int HOTEL_LOUNGE = 16;
		public const int HOTEL_GOODS = 17;
		public const int HOTEL_MEETING = 18;
		public static string[] HOTEL_BUILD_TYPES = {
			Language.LT("受付"), Language.LT("リフト券売り場"), Language.LT("レンタル"), Language.LT("ロッカー"),
			Language.LT("チューン"), Language.LT("客室"), Language.LT("スクール"), Language.LT("インテリア"),
			Language.LT("ゲームコーナー"), Language.LT("休憩所"), Language.LT("エステ"), Language.LT("射的"),
			Language.LT("レストラン"), Language.LT("プール"), Language.LT("トランポリン"), Language.LT("ショップ"),
			Language.LT("ラウンジ"), Language.LT("売店"), Language.LT("集合場所"),
		};
		// ゲレンデ施設の種類（buildPisteType_）
		public const int PISTE_JUMP = 1;
		public const int PISTE_POKO = 3;
		public static string[] PISTE_BUILD_TYPES = {
			Language.LT("照明"), Language.LT("ジャンプ台"), Language.LT("コース"), Language.LT("コブ"),
			Language.LT("レール"), Language.LT("飾り"), Language.LT("S字"), Language.LT("看板"),
			Language.LT("小屋"),
		};
		/// <summary>
		/// Compatibility of a resource: 0 normal, 1 good (double), 2 poor (half).
		/// </summary>
		public static string[] HARVEST_COMPATI_LIST = { "○", "◎", "△" };
		/// <summary>
		/// Bump points of a mogul piece from its building position, top to bottom.
		/// </summary>
		public static List<int[]> pokoPoint_ = new List<int[]> {
			new int[] { 0, 8 }, new int[] { 12, 20 }, new int[] { -12, 32 }, new int[] { 0, 44 },
		};

		public string name_;
		public int type_;
		public int buildHotelType_;
		public int buildPisteType_;
		/// <summary>
		/// Icon frame in the build list (resWindow_ set 13), -1 none.
		/// </summary>
		public int buildSubType_;
		public int width_;
		public int height_;
		public sbyte firstFind_;
		/// <summary>
		/// 1 = only as many as owned can be built (GetNum).
		/// </summary>
		public sbyte noNumLimit_;
		/// <summary>
		/// 0 = part of the map, not the player's building.
		/// </summary>
		public sbyte noBuild_;
		public int buildCost_;
		/// <summary>
		/// {harvest id, count} paid when built.
		/// </summary>
		public int[][] buildCostHarvest_;
		public int runningCost_;
		/// <summary>
		/// Visit fee and popularity at level 1.
		/// </summary>
		public int fee_;
		public int popular_;
		/// <summary>
		/// Guests' interest by [age][gender].
		/// </summary>
		public int[][] interest_;
		/// <summary>
		/// Sprite set for each direction, -1 where the model cannot face.
		/// </summary>
		public int[] seb_;
		/// <summary>
		/// 0 = turns through the frames of its direction-1 set instead of directions.
		/// </summary>
		public int exRotate_;
		/// <summary>
		/// 0 = a lamp (lamp colour), lights the piste at night.
		/// </summary>
		public int pisteLight_;
		public int pisteMood_;
		public int environment_;
		public int[] moveBalloon_;
		public int moveNum_;
		/// <summary>
		/// Guest sprite set (resWear_) played at each slot; a slot past its end has none.
		/// </summary>
		public int[] visitSeb_;
		public int shopClerk_;
		/// <summary>
		/// Heal on leaving: stamina, hunger, thirst (percent), excitement.
		/// </summary>
		public int[] shopParam_;
		/// <summary>
		/// Ramp waypoints {x, y, angle} for each building direction.
		/// </summary>
		public int[][][] jumpInfo_;
		// 位置表（ConvDir の向きごと）: ベッド {x, y, 向き}、ロッカー {x, y, 立つx, 立つy, 扉}、先生 {x, y, 向き}
		public int[][][] bedPoint_;
		public int[][][] lockerPoint_;
		public int[][][] instructorPoint_;
		/// <summary>
		/// {harvest id, compatibility}.
		/// </summary>
		public int[][] compati_;
		public int[] firstFood_;
		public string explain_;

		public List<Harvest> productHarvest_;
		public int num_;
		public List<int[]> harvest_;
		public List<int> foodList_;
		public LvupObject bonusFeeLv_;
		public LvupObject bonusPopularLv_;
		/// <summary>
		/// Hours since found, and since first built.
		/// </summary>
		public int buildEventTime_;
		public int buildTotalTime_;
		public bool buildOk_;
		/// <summary>
		/// 1 not built yet, 0 built.
		/// </summary>
		public int buildBeforeAfter_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			type_ = sa.GetInt();
			buildHotelType_ = sa.GetInt();
			buildPisteType_ = sa.GetInt();
			buildSubType_ = sa.GetInt();
			width_ = sa.GetInt();
			height_ = sa.GetInt();
			firstFind_ = sa.GetByte();
			noNumLimit_ = sa.GetByte();
			noBuild_ = sa.GetByte();
			buildCost_ = sa.GetInt();
			buildCostHarvest_ = sa.GetDoubleArray();
			runningCost_ = sa.GetInt();
			fee_ = sa.GetInt();
			popular_ = sa.GetInt();
			interest_ = sa.GetDoubleArray();
			seb_ = sa.GetIntArray();
			exRotate_ = sa.GetInt();
			pisteLight_ = sa.GetInt();
			pisteMood_ = sa.GetInt();
			environment_ = sa.GetInt();
			moveBalloon_ = sa.GetIntArray();
			moveNum_ = sa.GetInt();
			visitSeb_ = sa.GetIntArray();
			shopClerk_ = sa.GetInt();
			shopParam_ = sa.GetIntArray();
			jumpInfo_ = sa.GetIntTripleArray();
			bedPoint_ = sa.GetIntTripleArray();
			lockerPoint_ = sa.GetIntTripleArray();
			instructorPoint_ = sa.GetIntTripleArray();
			compati_ = sa.GetDoubleArray();
			firstFood_ = sa.GetIntArray();
			explain_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
			num_ = 0;
			harvest_ = new List<int[]>();
			foodList_ = new List<int>(firstFood_);
			bonusFeeLv_ = CreateLvupObject();
			bonusPopularLv_ = CreateLvupObject();
			buildEventTime_ = 0;
			buildTotalTime_ = 0;
			buildOk_ = false;
			buildBeforeAfter_ = 1;
		}

		/// <summary>
		/// Levels 1-10, level n needing n * n * 100 experience (also the gear's tune level).
		/// </summary>
		public static LvupObject CreateLvupObject()
		{
			LvupObject ret = new LvupObject();
			ret.SetLvMax(new LvupObject.LvMax(delegate() { return 10; }));
			ret.SetLvExp(new LvupObject.LvExp(delegate(int lv) { return lv * lv * 100; }));
			return ret;
		}

		public string GetName()
		{
			return name_;
		}

		#region 所持数
		public int GetNum()
		{
			return num_;
		}

		public void Add(int n)
		{
			num_ += n;
		}
		#endregion

		#region 種類
		public bool IsRequiredRoomType()
		{
			return type_ == TYPE_HOTEL_BUILD && buildHotelType_ <= HOTEL_LOCKER;
		}

		private bool IsHotel(int hotelType)
		{
			return type_ == TYPE_HOTEL_BUILD && buildHotelType_ == hotelType;
		}

		public bool IsSchool()
		{
			return IsHotel(HOTEL_SCHOOL);
		}

		public bool IsWaitingPlace()
		{
			return IsHotel(HOTEL_WAITING);
		}

		public bool IsEste()
		{
			return IsHotel(HOTEL_ESTE);
		}

		public bool IsShootingRoom()
		{
			return IsHotel(HOTEL_SHOOTING);
		}

		public bool IsRestaurant()
		{
			return IsHotel(HOTEL_RESTAURANT);
		}

		public bool IsPool()
		{
			return IsHotel(HOTEL_POOL);
		}

		/// <summary>
		/// Facilities with goods in stock.
		/// </summary>
		public bool IsShopBuild()
		{
			return IsRestaurant() || IsHotel(HOTEL_SHOP) || IsHotel(HOTEL_GOODS);
		}

		/// <summary>
		/// Attractions that guests pick by interest and that resources strengthen. season
		/// also asks that it is open now (the pool is shut in winter).
		/// </summary>
		public bool IsInterestChip(bool season)
		{
			if (type_ != TYPE_HOTEL_BUILD || buildHotelType_ < HOTEL_ARCADE || buildHotelType_ == HOTEL_WAITING
					|| buildHotelType_ == HOTEL_MEETING) {
				return false;
			}
			return !season || !IsPool() || !apdat_.IsWinter();
		}

		/// <summary>
		/// Buildings that yield resources; season also asks that one of them grows now.
		/// </summary>
		public bool IsPisteHarvestChip(bool season)
		{
			for (int i = 0; i < productHarvest_.Count; i++) {
				if (!season || (productHarvest_[i].harvestSeason_ & AppData.SEASON_FLAG[apdat_.GetSeason()]) != 0) {
					return true;
				}
			}
			return false;
		}

		public bool IsJumpRamp()
		{
			return type_ == TYPE_PISTE_BUILD && (buildPisteType_ == PISTE_JUMP || buildPisteType_ == PISTE_POKO);
		}

		/// <summary>
		/// Piste pieces that sit on the 3x3 play-area grid.
		/// </summary>
		public bool IsGridBuildModel()
		{
			return type_ == TYPE_PISTE_BUILD && width_ == 3 && height_ == 3;
		}

		/// <summary>
		/// Buildings that guests need not reach.
		/// </summary>
		public bool IsNoWayOk()
		{
			return type_ != TYPE_HOTEL_BUILD || buildHotelType_ == HOTEL_INTERIOR;
		}

		public bool IsRotate()
		{
			if (exRotate_ == 0) {
				return true;
			}
			int n = 0;
			for (int i = 0; i < seb_.Length; i++) {
				if (0 <= seb_[i]) n++;
			}
			return 1 < n;
		}

		public bool GiveBuildComboChip()
		{
			return IsInterestChip(false);
		}

		/// <summary>
		/// Direction of a building to the row of its position tables.
		/// </summary>
		public static int ConvDir(int dir)
		{
			return dir % 2;
		}
		#endregion

		#region 建築
		public int GetRunningCost()
		{
			return runningCost_;
		}

		public int GetEnvironment()
		{
			return environment_;
		}

		/// <summary>
		/// Values grow by a tenth of the base for each level above 1.
		/// </summary>
		public static int LvUp(int value, LvupObject lvo)
		{
			return value + value * (lvo.lv_ - 1) / 10;
		}

		/// <summary>
		/// The visit fee, raised by the fee level.
		/// </summary>
		public int GetDefFee()
		{
			return LvUp(fee_, bonusFeeLv_);
		}

		/// <summary>
		/// The popularity; lv adds what the popularity level gives.
		/// </summary>
		public int GetPopular(bool lv)
		{
			return lv ? LvUp(popular_, bonusPopularLv_) : popular_;
		}

		/// <summary>
		/// 0 can be built; 1 no money, 2 none owned, 3 not enough resources.
		/// </summary>
		public int GetNoBuildReason()
		{
			if (apdat_.player_.GetMoney() < buildCost_) {
				return 1;
			}
			if (noNumLimit_ == 1 && GetNum() <= 0) {
				return 2;
			}
			for (int i = 0; i < buildCostHarvest_.Length; i++) {
				if (apdat_.harvestList_[buildCostHarvest_[i][0]].GetNum() < buildCostHarvest_[i][1]) {
					return 3;
				}
			}
			return 0;
		}

		/// <summary>
		/// {x, y, w, h} of the cells the model covers when built at (ax, ay), which is its last
		/// cell; grid models snap to their 3x3 block.
		/// </summary>
		public int[] GetBuildAreaInfo(int ax, int ay, int rotate)
		{
			if (IsGridBuildModel()) {
				ax = ax / 3 * 3 + 2;
				ay = ay / 3 * 3 + 2;
			}
			int w = rotate % 2 == 0 ? height_ : width_;
			int h = rotate % 2 == 0 ? width_ : height_;
			return new int[] { ax - (w - 1), ay - (h - 1), w, h };
		}
		#endregion

		#region 資源
		public int GetUseHarvestNum(Harvest h)
		{
			return GetHarvestNum(harvest_, h);
		}

		public int GetUseHarvestCompati(Harvest h)
		{
			return GetCompati(compati_, h);
		}

		public static int GetHarvestNum(List<int[]> list, Harvest h)
		{
			int[] e = list.Find(x => x[0] == h.id_);
			return e == null ? 0 : e[1];
		}

		public static int GetCompati(int[][] compati, Harvest h)
		{
			for (int i = 0; i < compati.Length; i++) {
				if (compati[i][0] == h.id_) return compati[i][1];
			}
			return 0;
		}

		/// <summary>
		/// Counts n of h as put in; true when h is new to the list.
		/// </summary>
		public static bool AddHarvest(List<int[]> list, Harvest h, int n)
		{
			int[] e = list.Find(x => x[0] == h.id_);
			if (e != null) {
				e[1] += n;
				return false;
			}
			list.Add(new int[] { h.id_, n });
			return true;
		}

		public static void WriteHarvest(OutputStream os, List<int[]> list)
		{
			StreamUtil.WriteInt(os, list.Count);
			for (int i = 0; i < list.Count; i++) {
				Lib.WriteIntArray(os, list[i]);
			}
		}

		public static List<int[]> ReadHarvest(InputStream ism)
		{
			List<int[]> list = new List<int[]>();
			int n = StreamUtil.ReadInt(ism);
			for (int i = 0; i < n; i++) {
				list.Add(Lib.ReadIntArray(ism));
			}
			return list;
		}
		#endregion

		#region 商品
		public bool CheckFoodFind(Food food)
		{
			return foodList_.Contains(food.id_);
		}

		/// <summary>
		/// Every item this facility may sell, as {food, this, build} rows.
		/// </summary>
		public List<object> GetFoodList(Building build = null)
		{
			List<object> list = new List<object>();
			for (int i = 0; i < apdat_.foodList_.Length; i++) {
				Food f = apdat_.foodList_[i];
				if (System.Array.IndexOf(f.modelIDs_, id_) >= 0) {
					list.Add(new object[] { f, this, build });
				}
			}
			return list;
		}

		/// <summary>
		/// An item not on sale yet whose resources can be put in now.
		/// </summary>
		public bool CheckCreateFood()
		{
			int cost = 0;
			List<object> list = GetFoodList();
			for (int i = 0; i < list.Count; i++) {
				Food f = (Food)((object[])list[i])[0];
				if (!CheckFoodFind(f) && f.CheckCreate(this, ref cost) == 0) {
					return true;
				}
			}
			return false;
		}

		public bool CheckNewFood()
		{
			for (int i = 0; i < foodList_.Count; i++) {
				if (apdat_.foodList_[foodList_[i]].new_ == 0) return true;
			}
			return false;
		}
		#endregion

		#region 描画
		public ResourceManager GetResource()
		{
			return apdat_.resChip_;
		}

		public int GetSebID(int dir)
		{
			return seb_[dir];
		}

		public Seb GetSeb(int dir)
		{
			return GetResource().seb[GetSebID(dir)];
		}

		/// <summary>
		/// A copy of the bounding rectangle of the set facing dir.
		/// </summary>
		public int[] GetBoundingRect(int dir)
		{
			return (int[])GetSeb(dir).GetBoundingRect().Clone();
		}

		/// <summary>
		/// The model at its anchor: exRotate picks the frame of an exRotate_ model, entrance the
		/// door pattern of an entrance, lightColor the lamp colour; scale sizes the lamp.
		/// </summary>
		public void Draw(Graphics g, int x, int y, int rotate, int frame = 0, int lightColor = -1,
				int entrance = -1, int exRotate = -1, float scale = 1f)
		{
			if (exRotate_ == 0 && 0 <= exRotate) {
				rotate = 1;
				frame = exRotate;
			}
			GetResource().DrawSeb(g, x, y, GetSebID(rotate), frame);
			if (type_ == Type.HOTEL && 0 <= entrance) {
				WallDoor door = WallDoor.GetList(0)[entrance];
				g.DrawImage(apdat_.resWall_.img[door.wall_[0]], x, y);
			}
			if (pisteLight_ == 0 && 0 <= lightColor) {
				int r = (int)(8 * scale);
				g.SetColor(Building.LAMP_COLOR[lightColor]);
				g.FillArc(x - r / 2, y - r * 5, r, r, 0, 360);
			}
		}

		/// <summary>
		/// The model centred in the box (x, y, w, h).
		/// </summary>
		public void DrawCenter(Graphics g, int x, int y, int w, int h)
		{
			int[] r = GetSeb(1).GetBoundingRect();
			GetResource().DrawSeb(g, x - r[0] + (w - r[2]) / 2, y - r[1] + (h - r[3]) / 2, GetSebID(1));
		}

		/// <summary>
		/// The model in the 90 x 64 picture box, moved by (ofsX, ofsY) and scaled by scale
		/// percent (0 = 100).
		/// </summary>
		public void DrawThumbnail(Graphics g, int x, int y, int ofsX, int ofsY, int scale)
		{
			float s = (scale <= 0 ? 100 : scale) / 100f;
			g.PushMatrix(Matrix.Scale(s, s, x + 45, y + 32));
			DrawCenter(g, x + ofsX, y + ofsY, 90, 64);
			g.PopMatrix();
		}

		public void DrawBoxIcon(Graphics g, int x, int y, int w = 34, int h = 34, float scale = 1f, bool frame = true)
		{
			if (frame) {
				apdat_.DrawBox(g, x, y, w, h, false);
			}
			g.PushMatrix(Matrix.Scale(scale * 0.5f, scale * 0.5f, x + w / 2, y + h / 2));
			DrawCenter(g, x, y, w, h);
			g.PopMatrix();
		}

		/// <summary>
		/// The facility's clerk in clerk sprite set 0.
		/// </summary>
		public void DrawClerk(Graphics g, int x, int y, int frame)
		{
			if (shopClerk_ < 0) {
				return;
			}
			Image img = apdat_.resClerk_.img[apdat_.clerkList_[shopClerk_].imgID_];
			foreach (int[] s in apdat_.resClerk_.seb[0].GetSprites(frame)) {
				if (s[1] == 0) {
					Lib.DrawSprite(g, img, s, x, y, 1f);
				}
			}
		}

		public void DrawBuildTypeIcon(Graphics g, int x, int y)
		{
			if (0 <= buildSubType_) {
				apdat_.resWindow_.DrawSeb(g, x, y, 13, buildSubType_);
			}
		}

		/// <summary>
		/// The fee and popularity levels, each with its bar to the next level.
		/// </summary>
		public void DrawBonusLv(Graphics g, int x, int y, int w)
		{
			LvupObject[] lvs = { bonusFeeLv_, bonusPopularLv_ };
			string[] names = { Language.LT("料金"), Language.LT("人気") };
			for (int i = 0; i < lvs.Length; i++) {
				int py = y + i * 14;
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(Language.LT("<0> Lv<1>", names[i] + "\t" + lvs[i].lv_), x, py);
				Lib.DrawMater(g, 81, x + w - 40, py + 2, lvs[i].GetNextExpRatio(), null);
			}
		}
		#endregion

		public override void Save(OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteInt(os, num_);
			WriteHarvest(os, harvest_);
			Lib.WriteIntList(os, foodList_);
			bonusFeeLv_.Save(os);
			bonusPopularLv_.Save(os);
			StreamUtil.WriteInt(os, buildEventTime_);
			StreamUtil.WriteInt(os, buildTotalTime_);
			StreamUtil.WriteBoolean(os, buildOk_);
			StreamUtil.WriteInt(os, buildBeforeAfter_);
		}

		public override void Load(InputStream ism)
		{
			base.Load(ism);
			num_ = StreamUtil.ReadInt(ism);
			harvest_ = ReadHarvest(ism);
			foodList_ = Lib.ReadIntList(ism);
			bonusFeeLv_.Load(ism);
			bonusPopularLv_.Load(ism);
			buildEventTime_ = StreamUtil.ReadInt(ism);
			buildTotalTime_ = StreamUtil.ReadInt(ism);
			buildOk_ = StreamUtil.ReadBoolean(ism);
			buildBeforeAfter_ = StreamUtil.ReadInt(ism);
		}
	}
}
