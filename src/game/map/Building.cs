using System.Collections.Generic;
using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace game.map
{
	/// <summary>
	/// A facility on the map: an entrance, a hotel facility or a piste piece. Its parent chip is
	/// the last cell of its area. Visit slots are the beds of a room, the lockers of a locker
	/// room, and otherwise the cells of the area in row order.
	/// </summary>
	public class Building : BuildBase
	{
		public static int[] LAMP_COLOR = {
			Graphics.GetColorOfRGB(255, 255, 200), Graphics.GetColorOfRGB(255, 120, 120),
			Graphics.GetColorOfRGB(120, 255, 120), Graphics.GetColorOfRGB(120, 160, 255),
			Graphics.GetColorOfRGB(255, 200, 60),
		};

		/// <summary>
		/// Frames a new building stays under construction.
		/// </summary>
		private const int BUILD_FRAME = 60;

		/// <summary>
		/// Chip model number, facing direction and the frame of an exRotate_ model.
		/// </summary>
		public int modelID_;
		public int dir_;
		public int exRotate_;
		public int lampColor_;
		/// <summary>
		/// 0 while under construction, 1 open.
		/// </summary>
		public sbyte build_;
		private int buildWait_;

		/// <summary>
		/// Guests cannot reach it; noWayEntrance_ tells whether from the hotel entrance (else from
		/// the piste).
		/// </summary>
		public bool noWay_;
		public bool noWayEntrance_;

		/// <summary>
		/// The guest holding each visit slot; for rooms the guest staying in each bed.
		/// </summary>
		public HumanCustomer[] visitHuman_;
		public HumanCustomer instructor_;
		/// <summary>
		/// Bag left on each bed of a room, -1 none.
		/// </summary>
		public int[] bedRoomBag_;
		/// <summary>
		/// Each locker {bag (-1 none), 1 free / 0 reserved, door 0 shut / 2 open}.
		/// </summary>
		public List<int[]> locker_ = new List<int[]>();
		public List<Clerk> clerks_ = new List<Clerk>();
		public List<Chair> chairs_ = new List<Chair>();
		public EsteBed[] esteBed_;
		public Shooting[] shooting_;
		public Running[] running_;

		/// <summary>
		/// Guests of the period and their interest, by [age][gender].
		/// </summary>
		public int[][] guestNum_;
		public int[][] interest_;

		public long monthlyProfit_;
		public long monthlyCost_;
		/// <summary>
		/// Per food id: stock, takings and material cost of the period.
		/// </summary>
		public int[] foodStock_;
		public int[] foodProfit_;
		public int[] foodCost_;
		public int foodStockAllNum_;
		public int foodStockAllMax_;
		/// <summary>
		/// Items sold since the last reset; the model's foods gain them as exp at the period's end.
		/// </summary>
		public int saleNum_;

		/// <summary>
		/// One row per resource the building yields: {harvest id, hours grown, amount ready}.
		/// </summary>
		public int[][] harvestTime_;

		/// <summary>
		/// {BuildCombo, partner ChipModel} in reach, and the spots the building takes part in.
		/// </summary>
		public List<object[]> buildCombo_ = new List<object[]>();
		public List<Spot> buildSpot_ = new List<Spot>();

		public Building(MapChip chip, int modelID, int dir, sbyte build, int lampColor, int exRotate) : base(chip)
		{
			modelID_ = modelID;
			dir_ = dir;
			build_ = build;
			buildWait_ = BUILD_FRAME;
			lampColor_ = lampColor;
			exRotate_ = exRotate;
			ChipModel model = GetModel();
			int hotelType = model.type_ == ChipModel.TYPE_HOTEL_BUILD ? model.buildHotelType_ : -1;
			int conv = ChipModel.ConvDir(dir);
			int visitNum = 0;
			if (hotelType == ChipModel.HOTEL_ROOM) {
				visitNum = model.bedPoint_[conv].Length;
				bedRoomBag_ = new int[visitNum];
				for (int i = 0; i < visitNum; i++) {
					bedRoomBag_[i] = -1;
				}
			} else if (hotelType == ChipModel.HOTEL_LOCKER) {
				visitNum = model.lockerPoint_[conv].Length;
				for (int i = 0; i < visitNum; i++) {
					locker_.Add(new int[] { -1, 1, 0 });
				}
			} else if (0 <= hotelType) {
				visitNum = model.width_ * model.height_;
			}
			visitHuman_ = new HumanCustomer[visitNum];
			if (hotelType == ChipModel.HOTEL_FRONT) {
				for (int i = 0; i < 3; i++) {
					clerks_.Add(new Clerk(model.shopClerk_));
				}
			} else if (0 <= model.shopClerk_) {
				clerks_.Add(new Clerk(model.shopClerk_));
			}
			if (hotelType == ChipModel.HOTEL_LOUNGE) {
				for (int i = 0; i < visitNum; i++) {
					chairs_.Add(new Chair(this, i));
				}
			}
			if (model.IsEste()) {
				esteBed_ = new EsteBed[] { new EsteBed() };
			}
			if (model.IsShootingRoom()) {
				shooting_ = new Shooting[] { new Shooting(), new Shooting() };
			}
			if (hotelType == ChipModel.HOTEL_TRAMPOLINE) {
				running_ = new Running[visitNum];
				for (int i = 0; i < visitNum; i++) {
					running_[i] = new Running();
				}
			}
			if (0 <= hotelType) {
				guestNum_ = JTool.MakeArray<int[][]>(new int[] { Customer.AGE_LIST.Length, Customer.GENDER_LIST.Length });
			}
			interest_ = JTool.MakeArray<int[][]>(new int[] { Customer.AGE_LIST.Length, Customer.GENDER_LIST.Length });
			if (model.IsShopBuild()) {
				int n = apdat_.foodList_.Length;
				foodStock_ = new int[n];
				foodProfit_ = new int[n];
				foodCost_ = new int[n];
				ResetShopInfo();
			}
			harvestTime_ = new int[model.productHarvest_.Count][];
			for (int i = 0; i < harvestTime_.Length; i++) {
				harvestTime_[i] = new int[] { model.productHarvest_[i].id_, 0, 0 };
			}
		}

		public override ChipModel GetModel()
		{
			return apdat_.chipModelList_[modelID_];
		}

		/// <summary>
		/// An exRotate_ model shows its turn as a frame of its direction-1 set.
		/// </summary>
		private bool IsExRotate()
		{
			return GetModel().exRotate_ == 0 && 0 <= exRotate_;
		}

		public override Seb GetSeb()
		{
			return GetModel().GetSeb(IsExRotate() ? 1 : dir_);
		}

		public override int GetFrame()
		{
			return IsExRotate() ? exRotate_ : 0;
		}

		/// <summary>
		/// An even direction lays the model's width along the y axis.
		/// </summary>
		public override void SetArea(Map map)
		{
			ChipModel model = GetModel();
			SetArea(map, model.width_, model.height_, dir_ % 2 == 0);
		}

		/// <summary>
		/// Buildings are drawn through the map's z-sort (Map.RegistZSort).
		/// </summary>
		public override void Draw(Graphics g, int x, int y)
		{
		}

		public override void DrawOffScreen(Graphics g, int x, int y)
		{
		}

		/// <summary>
		/// Sends a school's instructor away, then frees the area.
		/// </summary>
		public override void Dispose()
		{
			if (instructor_ != null) {
				instructor_.school_ = null;
				instructor_.ForceGoHome(-1);
				instructor_ = null;
			}
			base.Dispose();
		}

		/// <summary>
		/// Under construction (guests keep away).
		/// </summary>
		public bool IsBuild()
		{
			return build_ == 0;
		}

		/// <summary>
		/// Per frame: finishes construction, ends the bow of a front desk's middle clerk
		/// (Map.CallLobby), and gives an open school its instructor.
		/// </summary>
		public void Frame(Map map)
		{
			if (IsHotelType(ChipModel.HOTEL_FRONT)) {
				Clerk c = clerks_[1];
				if (c.seb_ != 0 && apdat_.resClerk_.seb[c.seb_].GetMaxFrame() <= ++c.frame_) {
					c.seb_ = 0;
					c.frame_ = 0;
				}
			}
			if (IsBuild() && --buildWait_ <= 0) {
				build_ = 1;
				map.UpdataMapInfo();
			}
			if (!IsBuild() && instructor_ == null && GetModel().IsSchool()) {
				ChipModel model = GetModel();
				int[] p = model.instructorPoint_[ChipModel.ConvDir(dir_)][0];
				HumanCustomer h = new HumanCustomer(apdat_.clerkList_[model.shopClerk_].GetCustomer(), HumanCustomer.TYPE_INSTRUCTOR);
				h.school_ = this;
				h.SetMap(map);
				h.SetPosition(new int[] { x_ + p[0], y_ + p[1] }, p[2]);
				apdat_.humans_[0].Add(h);
				instructor_ = h;
			}
		}

		#region 利用
		private int[] GetPoint(int[][][] table, int i)
		{
			return table[ChipModel.ConvDir(dir_)][i];
		}

		private bool IsHotelType(int hotelType)
		{
			ChipModel model = GetModel();
			return model.type_ == ChipModel.TYPE_HOTEL_BUILD && model.buildHotelType_ == hotelType;
		}

		/// <summary>
		/// Pixel position of visit slot i, or null without one.
		/// </summary>
		public int[] GetVisitPos(int i)
		{
			if (!Lib.CheckLength(visitHuman_, i)) {
				return null;
			}
			if (IsHotelType(ChipModel.HOTEL_ROOM)) {
				return GetBedPos(i);
			}
			if (IsHotelType(ChipModel.HOTEL_LOCKER)) {
				int[] p = GetPoint(GetModel().lockerPoint_, i);
				return new int[] { x_ + p[2], y_ + p[3] };
			}
			return areaChips_[i / width_][i % width_].GetCellCenter();
		}

		/// <summary>
		/// Direction a guest faces at visit slot i: along the bed, else towards the building.
		/// </summary>
		public int GetVisitDir(int i)
		{
			if (IsHotelType(ChipModel.HOTEL_ROOM) && Lib.CheckLength(visitHuman_, i)) {
				return GetPoint(GetModel().bedPoint_, i)[2];
			}
			return (dir_ + 2) % 4;
		}

		public int[] GetBedPos(int i)
		{
			int[] p = GetPoint(GetModel().bedPoint_, i);
			return new int[] { x_ + p[0], y_ + p[1] };
		}

		/// <summary>
		/// The guest sprite set played at a slot (-1 where the model gives none), and its frames.
		/// </summary>
		public int GetVisitSeb(int i)
		{
			int[] seb = GetModel().visitSeb_;
			return Lib.CheckLength(seb, i) ? seb[i] : -1;
		}

		public int GetVisitSebMaxFrame(int i)
		{
			int seb = GetVisitSeb(i);
			return seb < 0 ? 1 : apdat_.resWear_.seb[seb].GetMaxFrame();
		}

		/// <summary>
		/// Cells of the area a guest may walk up to: those whose side in the facing direction is
		/// open (1).
		/// </summary>
		public int[][] GetArriveMap()
		{
			int[][] ret = JTool.MakeArray<int[][]>(new int[] { height_, width_ });
			int[] d = Lib.DIR_LIST[dir_];
			for (int y = 0; y < height_; y++) {
				for (int x = 0; x < width_; x++) {
					ret[y][x] = Lib.CheckLength(areaChips_, x + d[0], y + d[1]) ? 0 : 1;
				}
			}
			return ret;
		}

		/// <summary>
		/// Queues the walk inside the building from (sx, sy) to (ex, ey): through the centre of
		/// the area cell nearest the start, then to the end.
		/// </summary>
		public void AddBuildInMove(HumanCustomer human, int sx, int sy, int ex, int ey)
		{
			MapChip door = areaChips_[0][0];
			int best = int.MaxValue;
			for (int y = 0; y < height_; y++) {
				for (int x = 0; x < width_; x++) {
					int[] c = areaChips_[y][x].GetCellCenter();
					int d = (c[0] - sx) * (c[0] - sx) + (c[1] - sy) * (c[1] - sy);
					if (d < best) {
						best = d;
						door = areaChips_[y][x];
					}
				}
			}
			int[] p = door.GetCellCenter();
			if (p[0] != ex || p[1] != ey) {
				human.AddSubMove(p[0], p[1]);
			}
			human.AddSubMove(ex, ey);
		}

		public Chair GetChair(int i)
		{
			return Lib.CheckLength(chairs_, i) ? chairs_[i] : null;
		}

		public bool IsFullHouse()
		{
			return GetVisitEmptyNum() <= 0;
		}

		public int GetVisitEmptyNum()
		{
			int n = 0;
			for (int i = 0; i < visitHuman_.Length; i++) {
				if (visitHuman_[i] == null) {
					n++;
				}
			}
			return n;
		}

		public int GetLockerEmptyNum()
		{
			int n = 0;
			for (int i = 0; i < locker_.Count; i++) {
				if (locker_[i][1] == 1) {
					n++;
				}
			}
			return n;
		}

		public int GetGuestNum()
		{
			int n = 0;
			for (int i = 0; guestNum_ != null && i < guestNum_.Length; i++) {
				for (int j = 0; j < guestNum_[i].Length; j++) {
					n += guestNum_[i][j];
				}
			}
			return n;
		}

		/// <summary>
		/// Lounges within reach of the building (where restaurant guests sit down).
		/// </summary>
		public List<MapChip> GetAreaTable()
		{
			List<MapChip> ret = new List<MapChip>();
			List<Building> near = parent_.map_.GetNearBuild(this, 2);
			for (int i = 0; i < near.Count; i++) {
				if (near[i].IsHotelType(ChipModel.HOTEL_LOUNGE) && !near[i].noWay_) {
					ret.Add(near[i].parent_);
				}
			}
			return ret;
		}

		/// <summary>
		/// Satisfaction the guest gets from the visit.
		/// </summary>
		public int GetInterest(HumanCustomer human)
		{
			Customer c = human.GetModel();
			return interest_[c.age_][c.gender_];
		}

		/// <summary>
		/// Charm experience of the visit: the environment, weighed by the guest's interest.
		/// </summary>
		public int GetCharmExp(HumanCustomer human)
		{
			return GetEnvironment() * System.Math.Max(0, GetInterest(human)) / 50;
		}

		/// <summary>
		/// Guest sprite sets at a counter facing the building: taking the food (the paying pose),
		/// then eating or drinking it standing.
		/// </summary>
		public int GetFoodGetSeb()
		{
			return dir_ == 1 ? 25 : 24;
		}

		public int GetStandupFoodSeb()
		{
			return 40 + (dir_ + 2) % 4;
		}

		public int GetStandupDrinkSeb()
		{
			return 36 + (dir_ + 2) % 4;
		}
		#endregion

		#region 料金・評価
		private int GetSpotEffect(int kind)
		{
			int n = 0;
			for (int i = 0; i < buildSpot_.Count; i++) {
				int[][] effect = buildSpot_[i].effect_;
				for (int j = 0; j < effect.Length; j++) {
					if (effect[j][0] == kind) {
						n += effect[j][1];
					}
				}
			}
			return n;
		}

		private int GetSponsorBonus(int[] bonus)
		{
			ChipModel model = GetModel();
			if (model.type_ != ChipModel.TYPE_HOTEL_BUILD || !Lib.CheckLength(bonus, model.buildHotelType_)) {
				return 0;
			}
			return bonus[model.buildHotelType_];
		}

		public int GetDefVisitFee()
		{
			return GetModel().GetDefFee();
		}

		/// <summary>
		/// Fee added by sponsors and spots.
		/// </summary>
		public int GetVisitFeeBonus()
		{
			return GetSponsorBonus(apdat_.player_.sponsorBonusFee_) + GetSpotEffect(0);
		}

		/// <summary>
		/// Price of food itemId, or of the visit for -1.
		/// </summary>
		public int GetVisitFee(int itemId)
		{
			if (0 <= itemId) {
				return apdat_.foodList_[itemId].GetPrice();
			}
			return GetDefVisitFee() + GetVisitFeeBonus();
		}

		public int GetPopular()
		{
			return GetModel().GetPopular(true) + GetSponsorBonus(apdat_.player_.sponsorBonusPopular_) + GetSpotEffect(1);
		}

		/// <summary>
		/// Environment of the interiors within reach.
		/// </summary>
		public int GetEnvironment()
		{
			int n = 0;
			List<Building> near = parent_.map_.GetNearBuild(this, 2);
			for (int i = 0; i < near.Count; i++) {
				if (near[i].IsHotelType(ChipModel.HOTEL_INTERIOR)) {
					n += near[i].GetModel().GetEnvironment();
				}
			}
			return n;
		}

		/// <summary>
		/// Best seller of a shop, else the kind of guest that came most; "-" before any.
		/// </summary>
		public string GetMostPopular()
		{
			int best = 0;
			string ret = "-";
			if (foodProfit_ != null) {
				for (int i = 0; i < foodProfit_.Length; i++) {
					if (best < foodProfit_[i]) {
						best = foodProfit_[i];
						ret = apdat_.foodList_[i].name_;
					}
				}
				return ret;
			}
			for (int a = 0; guestNum_ != null && a < guestNum_.Length; a++) {
				for (int g = 0; g < guestNum_[a].Length; g++) {
					if (best < guestNum_[a][g]) {
						best = guestNum_[a][g];
						ret = Customer.AGE_LIST[a] + Customer.GENDER_LIST[g];
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Interest by [age][gender]: the model's, plus that of every combination in reach.
		/// Combinations pair the model with another of the combination's models standing within
		/// two cells (four for an este).
		/// </summary>
		public void UpdateCombo()
		{
			ChipModel model = GetModel();
			buildCombo_ = new List<object[]>();
			for (int a = 0; a < interest_.Length; a++) {
				for (int g = 0; g < interest_[a].Length; g++) {
					interest_[a][g] = model.interest_[a][g];
				}
			}
			if (!model.GiveBuildComboChip()) {
				return;
			}
			List<Building> near = parent_.map_.GetNearBuild(this, model.IsEste() ? 4 : 2);
			for (int i = 0; i < apdat_.buildComboList_.Length; i++) {
				BuildCombo combo = apdat_.buildComboList_[i];
				if (System.Array.IndexOf(combo.chips_, modelID_) < 0) {
					continue;
				}
				ChipModel partner = null;
				for (int j = 0; j < near.Count && partner == null; j++) {
					if (near[j].modelID_ != modelID_ && 0 <= System.Array.IndexOf(combo.chips_, near[j].modelID_)) {
						partner = near[j].GetModel();
					}
				}
				if (partner == null) {
					continue;
				}
				buildCombo_.Add(new object[] { combo, partner });
				for (int a = 0; a < interest_.Length; a++) {
					for (int g = 0; g < interest_[a].Length; g++) {
						interest_[a][g] += combo.interest_[a][g];
					}
				}
			}
		}
		#endregion

		#region 商品
		/// <summary>
		/// Records a sale: food itemId (counted as bought), or the visit (-1) for price (the visit fee when 0).
		/// </summary>
		public void SetSaleInfo(int itemId, int price)
		{
			if (itemId < 0) {
				monthlyProfit_ += 0 < price ? price : GetVisitFee(-1);
				return;
			}
			int fee = GetVisitFee(itemId);
			int cost = fee / 2;
			apdat_.foodList_[itemId].buyCount_++;
			saleNum_++;
			foodStock_[itemId] = System.Math.Max(0, foodStock_[itemId] - 1);
			foodProfit_[itemId] += fee;
			foodCost_[itemId] += cost;
			monthlyProfit_ += fee;
			monthlyCost_ += cost;
			SetFoodStockInfo();
		}

		/// <summary>
		/// Items on sale with stock, as {food id, stock}.
		/// </summary>
		public List<int[]> GetShopItem()
		{
			List<int[]> ret = new List<int[]>();
			List<int> foods = GetModel().foodList_;
			for (int i = 0; foodStock_ != null && i < foods.Count; i++) {
				if (0 < foodStock_[foods[i]]) {
					ret.Add(new int[] { foods[i], foodStock_[foods[i]] });
				}
			}
			return ret;
		}

		/// <summary>
		/// Totals the stock of the items on sale against their full stock.
		/// </summary>
		public void SetFoodStockInfo()
		{
			foodStockAllNum_ = 0;
			foodStockAllMax_ = 0;
			List<int> foods = GetModel().foodList_;
			for (int i = 0; foodStock_ != null && i < foods.Count; i++) {
				foodStockAllNum_ += foodStock_[foods[i]];
				foodStockAllMax_ += apdat_.foodList_[foods[i]].GetStock();
			}
		}

		/// <summary>
		/// A shop has something left to sell; other buildings always pass.
		/// </summary>
		public bool IsShopStockOk()
		{
			return foodStock_ == null || 0 < GetShopItem().Count;
		}

		/// <summary>
		/// Starts a new period: the shop figures go back to 0 and every item on sale is restocked.
		/// </summary>
		public void ResetShopInfo()
		{
			monthlyProfit_ = 0;
			monthlyCost_ = 0;
			saleNum_ = 0;
			if (foodStock_ == null) {
				return;
			}
			for (int i = 0; i < foodStock_.Length; i++) {
				foodProfit_[i] = 0;
				foodCost_[i] = 0;
				foodStock_[i] = apdat_.foodList_[i].GetStock();
			}
			SetFoodStockInfo();
		}
		#endregion

		#region 収穫
		/// <summary>
		/// Hourly: each resource in season grows; after its harvestHour_ one more is ready.
		/// </summary>
		public void UpdateHarvest()
		{
			for (int i = 0; i < harvestTime_.Length; i++) {
				int[] row = harvestTime_[i];
				Harvest h = apdat_.harvestList_[row[0]];
				if ((h.harvestSeason_ & main.AppData.SEASON_FLAG[apdat_.GetSeason()]) == 0) {
					continue;
				}
				if (h.harvestHour_ <= ++row[1]) {
					row[1] = 0;
					row[2] = System.Math.Min(row[2] + 1, Harvest.NUM_MAX);
				}
			}
		}

		/// <summary>
		/// The first row with something ready, or null.
		/// </summary>
		public int[] GetFirstHarvest()
		{
			for (int i = 0; i < harvestTime_.Length; i++) {
				if (0 < harvestTime_[i][2]) {
					return harvestTime_[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Daily: collects everything ready; true when something was.
		/// </summary>
		public bool MonthHarvest()
		{
			bool ret = false;
			for (int[] row = GetFirstHarvest(); row != null; row = GetFirstHarvest()) {
				apdat_.harvestList_[row[0]].Add(row[2]);
				row[2] = 0;
				ret = true;
			}
			return ret;
		}
		#endregion

		/// <summary>
		/// The building's own state; Map.Save writes the model, direction and position first.
		/// </summary>
		public void Save(OutputStream os)
		{
			StreamUtil.WriteByte(os, build_);
			StreamUtil.WriteInt(os, buildWait_);
			StreamUtil.WriteInt(os, lampColor_);
			StreamUtil.WriteInt(os, exRotate_);
			StreamUtil.WriteLong(os, monthlyProfit_);
			StreamUtil.WriteLong(os, monthlyCost_);
			Lib.WriteIntDoubleArray(os, guestNum_);
			Lib.WriteIntArray(os, foodStock_);
			Lib.WriteIntArray(os, foodProfit_);
			Lib.WriteIntArray(os, foodCost_);
			StreamUtil.WriteInt(os, saleNum_);
			Lib.WriteIntDoubleArray(os, harvestTime_);
			Lib.WriteIntArray(os, bedRoomBag_);
			Lib.WriteIntDoubleArray(os, locker_.ToArray());
		}

		public void Load(InputStream ism)
		{
			build_ = StreamUtil.ReadByte(ism);
			buildWait_ = StreamUtil.ReadInt(ism);
			lampColor_ = StreamUtil.ReadInt(ism);
			exRotate_ = StreamUtil.ReadInt(ism);
			monthlyProfit_ = StreamUtil.ReadLong(ism);
			monthlyCost_ = StreamUtil.ReadLong(ism);
			guestNum_ = Lib.ReadIntDoubleArray(ism);
			foodStock_ = Lib.ReadIntArray(ism);
			foodProfit_ = Lib.ReadIntArray(ism);
			foodCost_ = Lib.ReadIntArray(ism);
			saleNum_ = StreamUtil.ReadInt(ism);
			harvestTime_ = Lib.ReadIntDoubleArray(ism);
			bedRoomBag_ = Lib.ReadIntArray(ism);
			locker_ = new List<int[]>(Lib.ReadIntDoubleArray(ism));
			SetFoodStockInfo();
		}

		/// <summary>
		/// A clerk: resClerk_ sprite set and frame, what is handed over (passType_, passIndex_)
		/// and the ClerkModel.
		/// </summary>
		public class Clerk
		{
			public int seb_;
			public int frame_;
			public int passType_;
			public int passIndex_;
			public int modelID_;

			public Clerk(int modelID)
			{
				modelID_ = modelID;
			}
		}

		/// <summary>
		/// A lounge seat. Process moves the guest on to the seat, or back off it once seated:
		/// 1 while moving, 2 when done, 0 without a guest.
		/// </summary>
		public class Chair
		{
			private const int MOVE_FRAME = 6;
			public HumanCustomer human_;
			public int addX_;
			public int addY_;
			public int dir_;
			private int count_;
			private bool seated_;

			public Chair(Building build, int index)
			{
				dir_ = build.GetVisitDir(index);
			}

			public int Process()
			{
				if (human_ == null) {
					return 0;
				}
				count_ += seated_ ? -1 : 1;
				addY_ = -4 * count_ / MOVE_FRAME;
				addX_ = Lib.DIR_LIST[dir_][0] * 4 * count_ / MOVE_FRAME;
				if (count_ <= 0 || MOVE_FRAME <= count_) {
					seated_ = !seated_;
					return 2;
				}
				return 1;
			}
		}

		/// <summary>
		/// The este bed: the customer lying on it, -1 none.
		/// </summary>
		public class EsteBed
		{
			public int customerID_ = -1;
		}

		/// <summary>
		/// A trampoline: the customer jumping on it (-1 none) and the jump's frame.
		/// </summary>
		public class Running
		{
			private const int JUMP_FRAME = 20;
			public int modelID_ = -1;
			public int frame_;

			public int GetMaxFrame()
			{
				return JUMP_FRAME;
			}
		}

		/// <summary>
		/// A shooting room target: resChip_ sprite set and frame, and its balloon (-1 none).
		/// </summary>
		public class Shooting
		{
			public int seb_;
			public int frame_;
			public int balloon_;

			public Shooting()
			{
				Reset();
			}

			public void Reset()
			{
				seb_ = -1;
				frame_ = 0;
				balloon_ = -1;
			}
		}
	}
}
