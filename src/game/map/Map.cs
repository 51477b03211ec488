using System;
using System.Collections.Generic;
using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace game.map
{
	/// <summary>
	/// The resort: its chips, buildings and lifts, and what is worked out from them (the lists of
	/// buildings by kind, reachability, lighting, the play area of the skiers, mood and
	/// popularity).
	/// </summary>
	public class Map : MapExBase
	{
		public static new int STEP_X = 30;
		public static new int STEP_Y = 15;
		public static int CHIP_W = 60;
		public static int CHIP_H = 30;

		/// <summary>
		/// Direction of the entrances that face the road (the way into the hotel); the others face
		/// the piste.
		/// </summary>
		public const int DIR_TO_HOTEL = 1;

		/// <summary>
		/// Names of the elevation ranks, which are also the guests' skill classes.
		/// </summary>
		public static string[] ELEVATION_LIST = { Language.LT("初級"), Language.LT("中級"), Language.LT("上級"), Language.LT("超上級") };

		/// <summary>
		/// Cells a lamp lights round itself; frames a popularity change shows.
		/// </summary>
		private const int LIGHT_RANGE = 4;
		private const int SCORE_EFFECT_FRAME = 40;

		public MapChip[][] mapchips_;
		public List<LiftSet> liftSet_ = new List<LiftSet>();

		/// <summary>
		/// Open buildings: all, by kind, and by hotel kind (ChipModel.buildHotelType_).
		/// </summary>
		public List<Building> buildAll_ = new List<Building>();
		public List<Building> hotelBuild_ = new List<Building>();
		public List<Building> pisteBuild_ = new List<Building>();
		public List<Building> entrance_ = new List<Building>();
		public List<Building>[] hotelBuildTypes_;
		/// <summary>
		/// Hotel buildings that heal stamina, hunger and thirst (shopParam_ 0 to 2).
		/// </summary>
		public List<Building>[] hotelHealTypes_;
		/// <summary>
		/// Huts on the piste where tired skiers rest.
		/// </summary>
		public List<Building> breakPoint_ = new List<Building>();
		/// <summary>
		/// Buildings under construction.
		/// </summary>
		public List<Building> buildPos_ = new List<Building>();

		/// <summary>
		/// Cells {ax, ay} of the open part of the hotel.
		/// </summary>
		public int[][] enableIndexs_ = new int[0][];
		/// <summary>
		/// Where the model being placed may go.
		/// </summary>
		public List<MapChip> buildOkPos_ = new List<MapChip>();

		/// <summary>
		/// Arrival areas; guests come in at and go home to a cell of one of them.
		/// </summary>
		public List<List<MapChip>> appearPos_ = new List<List<MapChip>>();
		/// <summary>
		/// Per vehicle type {start ax, start ay, stop ax, stop ay}.
		/// </summary>
		private Dictionary<int, int[]> busPos_ = new Dictionary<int, int[]>();

		public List<DevelopData> developData_ = new List<DevelopData>();
		public int developMaxNum_;
		public int developRatio_;

		public UnityEngine.Color[][] lightMap_;
		public int mood_;
		public int popular_;
		private int oldMood_;
		private int oldPopular_;
		private Dictionary<Building, int> oldBuildPopular_ = new Dictionary<Building, int>();
		/// <summary>
		/// Popularity changes shown over buildings: {x, y, change, frame}.
		/// </summary>
		private List<int[]> scoreEffect_ = new List<int[]>();

		/// <summary>
		/// Lowest cell {ax, ay} of the piste; a run ends on its play-area row.
		/// </summary>
		public int pisteEndX_;
		public int pisteEndY_;
		private int[][] playArea_;

		public int liftRunningCost_;
		private int elevationLow_;
		private int elevationHigh_;

		public Map() : base(CHIP_W, CHIP_H, STEP_X, STEP_Y)
		{
		}

		/// <summary>
		/// A block of land still to be opened, by its first cell.
		/// </summary>
		public class DevelopData
		{
			public int ax_;
			public int ay_;

			public DevelopData(int ax, int ay)
			{
				ax_ = ax;
				ay_ = ay;
			}
		}

		/// <summary>
		/// Reads a map from the data jar. The file is plain text, one command a line, its cells
		/// separated by single spaces; empty lines and lines starting with '#' are skipped:
		///   size W H                  the map is W x H chips
		///   elevation LOW HIGH        metres at the bottom and at the top edge of the map
		///   cell C BASE GROUND SLOPE  legend of the rows: letter C is base type BASE (MapChip), ground
		///                             model GROUND (-1 none), a slope when SLOPE is 1
		///   row LETTERS               the next row of W letters, from ay 0 down
		///   hide ID AX AY W H         the rectangle belongs to hidden hotel area ID (HideArea row)
		///   develop AREA AX AY        the 3x3 block from AX,AY is land of DevelopArea row AREA
		///   build MODEL AX AY DIR     a building of ChipModel MODEL facing DIR, its last cell AX,AY
		///   lift X,Y,D;X,Y,D...       a lift of LiftModel 0 through these cells (LiftSet.UnPack);
		///                             the first is the boarding station, the last the exit
		///   appear AX AY W H          an arrival area, the cells of the rectangle
		///   bus TYPE AX AY AX2 AY2    vehicles of TYPE appear at AX,AY and stop at AX2,AY2
		/// </summary>
		public static Map CreateMap(string name)
		{
			Map map = new Map();
			string[] lines = StringUtil.LoadStringArray(new JarInflater(RecordStore.ReadRecord(1, 0)), name, true);
			Dictionary<char, int[]> legend = new Dictionary<char, int[]>();
			int row = 0;
			foreach (string line in lines) {
				string[] c = line.Split(' ');
				switch (c[0]) {
				case "size":
					map.mapchips_ = new MapChip[int.Parse(c[2])][];
					for (int ay = 0; ay < map.mapchips_.Length; ay++) {
						map.mapchips_[ay] = new MapChip[int.Parse(c[1])];
						for (int ax = 0; ax < map.mapchips_[ay].Length; ax++) {
							map.mapchips_[ay][ax] = new MapChip(map, ax, ay);
						}
					}
					break;
				case "elevation":
					map.elevationLow_ = int.Parse(c[1]);
					map.elevationHigh_ = int.Parse(c[2]);
					break;
				case "cell":
					legend[c[1][0]] = new int[] { int.Parse(c[2]), int.Parse(c[3]), int.Parse(c[4]) };
					break;
				case "row":
					for (int ax = 0; ax < c[1].Length; ax++) {
						int[] cell = legend[c[1][ax]];
						MapChip chip = map.mapchips_[row][ax];
						chip.baseType_ = cell[0];
						chip.groundID_ = cell[1];
						chip.slope_ = cell[2] == 1;
					}
					row++;
					break;
				case "hide":
					foreach (MapChip chip in map.GetRect(int.Parse(c[2]), int.Parse(c[3]), int.Parse(c[4]), int.Parse(c[5]))) {
						chip.hideID_ = int.Parse(c[1]);
					}
					break;
				case "develop":
					map.SetDevelopData(int.Parse(c[1]), int.Parse(c[2]), int.Parse(c[3]));
					break;
				case "build":
					map.mapchips_[int.Parse(c[3])][int.Parse(c[2])].Build(int.Parse(c[1]), 1, sbyte.Parse(c[4]), 0, -1, false);
					break;
				case "lift":
					LiftSet lift = LiftSet.UnPack(map, c[1]);
					lift.UpdateLiftRoot();
					lift.AdjustShaftHead();
					map.liftSet_.Add(lift);
					break;
				case "appear":
					map.appearPos_.Add(map.GetRect(int.Parse(c[1]), int.Parse(c[2]), int.Parse(c[3]), int.Parse(c[4])));
					break;
				case "bus":
					map.busPos_[int.Parse(c[1])] = new int[] { int.Parse(c[2]), int.Parse(c[3]), int.Parse(c[4]), int.Parse(c[5]) };
					break;
				}
			}
			map.developMaxNum_ = map.developData_.Count;
			map.Init();
			return map;
		}

		/// <summary>
		/// Chips of the rectangle, null for cells off the map.
		/// </summary>
		private List<MapChip> GetRect(int ax, int ay, int w, int h)
		{
			List<MapChip> list = new List<MapChip>();
			for (int y = ay; y < ay + h; y++) {
				for (int x = ax; x < ax + w; x++) {
					list.Add(GetMapChip(x, y));
				}
			}
			return list;
		}

		private void SetDevelopData(int area, int ax, int ay)
		{
			int[][] set = apdat_.developArea_[area].chipSet_;
			for (int y = 0; y < set.Length; y++) {
				for (int x = 0; x < set[y].Length; x++) {
					mapchips_[ay + y][ax + x].develop_ = new int[] { area, set[y][x] };
				}
			}
			developData_.Add(new DevelopData(ax, ay));
		}

		/// <summary>
		/// Works out everything that follows from the chips, once they are all in place.
		/// </summary>
		private void Init()
		{
			UpdateMapChipView(false);
			UpdataMapInfo();
			SaveOldScore();
		}

		public override ChipBase[][] GetMapChips()
		{
			return mapchips_;
		}

		public MapChip GetMapChip(int ax, int ay)
		{
			return (MapChip)GetAryBaseChip(ax, ay);
		}

		#region 標高
		/// <summary>
		/// Metres at map pixel y: elevationHigh_ at the top of the map down to elevationLow_ at the
		/// bottom.
		/// </summary>
		public int GetElevation(float y)
		{
			float ratio = AppData.Clamp((int)y - viewY_, 0, viewH_) / (float)viewH_;
			return (int)(elevationHigh_ - (elevationHigh_ - elevationLow_) * ratio);
		}

		/// <summary>
		/// Quarter of the map's height range that y lies in, 0 lowest to 3 highest.
		/// </summary>
		public int GetElevationRank(float y)
		{
			int rank = (GetElevation(y) - elevationLow_) * ELEVATION_LIST.Length / (elevationHigh_ - elevationLow_ + 1);
			return AppData.Clamp(rank, 0, ELEVATION_LIST.Length - 1);
		}
		#endregion

		#region 毎フレーム
		/// <summary>
		/// Runs the lifts and the buildings (construction, instructors, the lobby greeting).
		/// </summary>
		public override void Frame(int frameCount)
		{
			for (int i = 0; i < liftSet_.Count; i++) {
				liftSet_[i].Update();
			}
			List<Building> builds = new List<Building>(buildAll_);
			builds.AddRange(buildPos_);
			for (int i = 0; i < builds.Count; i++) {
				builds[i].Frame(this);
			}
		}

		/// <summary>
		/// The front desks greet: their middle clerk bows.
		/// </summary>
		public void CallLobby()
		{
			for (int i = 0; i < hotelBuildTypes_[ChipModel.HOTEL_FRONT].Count; i++) {
				Building build = hotelBuildTypes_[ChipModel.HOTEL_FRONT][i];
				build.clerks_[1].seb_ = 4;
				build.clerks_[1].frame_ = 0;
			}
		}
		#endregion

		#region 地図情報
		/// <summary>
		/// Recomputes everything that follows from the chips: step costs, the building lists,
		/// reachability and lift links, spots and combinations, mood and popularity, lighting,
		/// ground frames and the skiers' play area.
		/// </summary>
		public override void UpdataMapInfo()
		{
			base.UpdataMapInfo();
			UpdateBuildList();
			UpdateNoWay();
			UpdateScore();
			UpdateLight();
			AdjustGround();
			AdjustCarpet();
			UpdatePlayArea();
		}

		private void UpdateBuildList()
		{
			buildAll_ = new List<Building>();
			hotelBuild_ = new List<Building>();
			pisteBuild_ = new List<Building>();
			entrance_ = new List<Building>();
			breakPoint_ = new List<Building>();
			buildPos_ = new List<Building>();
			hotelBuildTypes_ = NewLists(ChipModel.HOTEL_BUILD_TYPES.Length);
			hotelHealTypes_ = NewLists(3);
			List<int[]> enable = new List<int[]>();
			for (int i = 0; i < apdat_.chipModelList_.Length; i++) {
				if (apdat_.chipModelList_[i] != null) {
					apdat_.chipModelList_[i].buildOk_ = false;
				}
			}
			for (int ay = 0; ay < mapchips_.Length; ay++) {
				for (int ax = 0; ax < mapchips_[ay].Length; ax++) {
					MapChip chip = mapchips_[ay][ax];
					if (chip.baseType_ == 2 && chip.hideID_ == -1) {
						enable.Add(new int[] { ax, ay });
					}
					if (!chip.IsBuildParent() || !(chip.building_ is Building)) {
						continue;
					}
					Building build = (Building)chip.building_;
					ChipModel model = build.GetModel();
					if (build.IsBuild()) {
						buildPos_.Add(build);
						continue;
					}
					model.buildOk_ = true;
					buildAll_.Add(build);
					if (model.type_ == ChipModel.Type.HOTEL) {
						entrance_.Add(build);
					} else if (model.type_ == ChipModel.TYPE_HOTEL_BUILD) {
						hotelBuild_.Add(build);
						hotelBuildTypes_[model.buildHotelType_].Add(build);
						for (int i = 0; i < model.shopParam_.Length && i < hotelHealTypes_.Length; i++) {
							if (0 < model.shopParam_[i]) {
								hotelHealTypes_[i].Add(build);
							}
						}
					} else if (model.type_ == ChipModel.TYPE_PISTE_BUILD) {
						pisteBuild_.Add(build);
						if (model.buildPisteType_ == 8) {
							breakPoint_.Add(build);
						}
					}
				}
			}
			enableIndexs_ = enable.ToArray();
		}

		private static List<Building>[] NewLists(int n)
		{
			List<Building>[] ret = new List<Building>[n];
			for (int i = 0; i < n; i++) {
				ret[i] = new List<Building>();
			}
			return ret;
		}

		/// <summary>
		/// Open buildings whose area comes within range cells of build's area.
		/// </summary>
		public List<Building> GetNearBuild(Building build, int range)
		{
			List<Building> ret = new List<Building>();
			int[] a = build.GetAryArea();
			for (int i = 0; i < buildAll_.Count; i++) {
				int[] b = buildAll_[i].GetAryArea();
				if (buildAll_[i] != build && b[0] <= a[0] + a[2] - 1 + range && a[0] - range <= b[0] + b[2] - 1
						&& b[1] <= a[1] + a[3] - 1 + range && a[1] - range <= b[1] + b[3] - 1) {
					ret.Add(buildAll_[i]);
				}
			}
			return ret;
		}

		/// <summary>
		/// Spots whose buildings all stand, each building's spots, combinations and interest, then
		/// the resort's mood (piste pieces, lifts, spots) and popularity (hotel buildings).
		/// </summary>
		private void UpdateScore()
		{
			for (int i = 0; i < buildAll_.Count; i++) {
				buildAll_[i].buildSpot_ = new List<Spot>();
			}
			mood_ = 0;
			for (int i = 0; i < apdat_.spotList_.Length; i++) {
				Spot spot = apdat_.spotList_[i];
				spot.active_ = true;
				for (int j = 0; j < spot.chips_.Length; j++) {
					if (buildAll_.FindAll(b => b.modelID_ == spot.chips_[j][0]).Count < spot.chips_[j][1]) {
						spot.active_ = false;
					}
				}
				if (!spot.active_) {
					continue;
				}
				for (int j = 0; j < buildAll_.Count; j++) {
					if (0 <= Array.FindIndex(spot.chips_, c => c[0] == buildAll_[j].modelID_)) {
						buildAll_[j].buildSpot_.Add(spot);
					}
				}
				for (int j = 0; j < spot.effect_.Length; j++) {
					if (spot.effect_[j][0] == 2) {
						mood_ += spot.effect_[j][1];
					}
				}
			}
			for (int i = 0; i < hotelBuild_.Count; i++) {
				hotelBuild_[i].UpdateCombo();
			}
			for (int i = 0; i < pisteBuild_.Count; i++) {
				mood_ += pisteBuild_[i].GetModel().pisteMood_;
			}
			for (int i = 0; i < liftSet_.Count; i++) {
				mood_ += liftSet_[i].GetMood();
			}
			popular_ = 0;
			for (int i = 0; i < hotelBuild_.Count; i++) {
				popular_ += hotelBuild_[i].GetPopular();
			}
		}
		#endregion

		#region 到達
		/// <summary>
		/// Walking steps from the given entrances to every cell, -1 unreached. Cells in blocked
		/// are walls; free cells are open (a building that is being moved).
		/// </summary>
		private int[][] GetWalkDistance(bool toHotel, HashSet<MapChip> blocked, HashSet<MapChip> free)
		{
			int[][] dist = JTool.MakeArray<int[][]>(new int[] { mapchips_.Length, mapchips_[0].Length });
			Queue<MapChip> queue = new Queue<MapChip>();
			for (int y = 0; y < dist.Length; y++) {
				for (int x = 0; x < dist[y].Length; x++) {
					dist[y][x] = -1;
				}
			}
			for (int i = 0; i < entrance_.Count; i++) {
				if ((entrance_[i].dir_ == DIR_TO_HOTEL) != toHotel || blocked.Contains(entrance_[i].parent_)) {
					continue;
				}
				dist[entrance_[i].ay_][entrance_[i].ax_] = 0;
				queue.Enqueue(entrance_[i].parent_);
			}
			while (0 < queue.Count) {
				MapChip chip = queue.Dequeue();
				for (int d = 0; d < Lib.DIR_LIST.Length; d++) {
					MapChip next = GetMapChip(chip.ax_ + Lib.DIR_LIST[d][0], chip.ay_ + Lib.DIR_LIST[d][1]);
					if (next == null || dist[next.ay_][next.ax_] != -1 || blocked.Contains(next)
							|| !(next.IsPassable() || free.Contains(next))) {
						continue;
					}
					dist[next.ay_][next.ax_] = dist[chip.ay_][chip.ax_] + 1;
					queue.Enqueue(next);
				}
			}
			return dist;
		}

		/// <summary>
		/// Steps to a building: to the cell in front of one of its arrive cells; to a lift node,
		/// onto one of its cells. -1 unreached.
		/// </summary>
		private static int GetBuildDistance(BuildBase build, int[][] dist)
		{
			int best = -1;
			Building b = build as Building;
			int[][] arrive = b == null ? null : b.GetArriveMap();
			int[] d = b == null ? new int[2] : Lib.DIR_LIST[b.dir_];
			for (int y = 0; y < build.height_; y++) {
				for (int x = 0; x < build.width_; x++) {
					MapChip chip = build.areaChips_[y][x];
					int ax = chip.ax_ + (arrive != null && arrive[y][x] != 0 ? d[0] : 0);
					int ay = chip.ay_ + (arrive != null && arrive[y][x] != 0 ? d[1] : 0);
					if (Lib.CheckLength(dist, ax, ay) && 0 <= dist[ay][ax] && (best < 0 || dist[ay][ax] < best)) {
						best = dist[ay][ax];
					}
				}
			}
			return best;
		}

		/// <summary>
		/// Which buildings and lifts guests cannot reach, the walking cost from the road to each
		/// lift, and the lift links: a lift whose exit lies within five cells of the boarding
		/// station of a lift that ends higher leads up to it.
		/// </summary>
		private void UpdateNoWay()
		{
			HashSet<MapChip> none = new HashSet<MapChip>();
			int[][] fromRoad = GetWalkDistance(true, none, none);
			int[][] fromPiste = GetWalkDistance(false, none, none);
			for (int i = 0; i < hotelBuild_.Count; i++) {
				Building build = hotelBuild_[i];
				build.noWayEntrance_ = GetBuildDistance(build, fromRoad) < 0;
				build.noWay_ = build.noWayEntrance_ || GetBuildDistance(build, fromPiste) < 0;
			}
			for (int i = 0; i < liftSet_.Count; i++) {
				LiftSet lift = liftSet_[i];
				int cost = GetBuildDistance(lift.node_[0], fromRoad);
				lift.noWay_ = cost < 0;
				lift.linkCost_ = cost < 0 ? int.MaxValue : cost * MapChip.ROUTE_COST;
				lift.liftLink_ = new List<LiftSet>[] { new List<LiftSet>(), new List<LiftSet>() };
			}
			for (int i = 0; i < liftSet_.Count; i++) {
				int[] end = liftSet_[i].GetGetOffNode().GetAryArea();
				for (int j = 0; j < liftSet_.Count; j++) {
					int[] start = liftSet_[j].GetGetOnNode().GetAryArea();
					if (i != j && liftSet_[i].GetGetOffNode().parent_.GetElevation() < liftSet_[j].GetGetOffNode().parent_.GetElevation()
							&& start[0] <= end[0] + end[2] + 4 && end[0] - 5 <= start[0] + start[2] - 1
							&& start[1] <= end[1] + end[3] + 4 && end[1] - 5 <= start[1] + start[3] - 1) {
						liftSet_[i].liftLink_[0].Add(liftSet_[j]);
						liftSet_[j].liftLink_[1].Add(liftSet_[i]);
					}
				}
			}
		}

		/// <summary>
		/// Parent chips of the hotel buildings and lift stations that guests could no longer reach
		/// if model were built at (ax, ay) facing rotate, with now (a building being moved)
		/// gone from its place; the new building itself too when it could not be reached.
		/// </summary>
		public List<MapChip> GetNoWayChips(ChipModel model, int ax, int ay, int rotate, MapChip now)
		{
			List<MapChip> ret = new List<MapChip>();
			int[] area = model.GetBuildAreaInfo(ax, ay, rotate);
			HashSet<MapChip> blocked = new HashSet<MapChip>();
			HashSet<MapChip> free = new HashSet<MapChip>();
			if (model.type_ == ChipModel.TYPE_HOTEL_BUILD) {
				blocked.UnionWith(GetRect(area[0], area[1], area[2], area[3]).FindAll(c => c != null));
			}
			if (now != null && now.building_ != null) {
				foreach (MapChip[] chips in now.building_.areaChips_) {
					free.UnionWith(chips);
				}
			}
			int[][] fromRoad = GetWalkDistance(true, blocked, free);
			for (int i = 0; i < hotelBuild_.Count; i++) {
				Building build = hotelBuild_[i];
				if (!build.noWay_ && build.parent_ != now && !build.GetModel().IsNoWayOk() && GetBuildDistance(build, fromRoad) < 0) {
					ret.Add(build.parent_);
				}
			}
			for (int i = 0; i < liftSet_.Count; i++) {
				if (!liftSet_[i].noWay_ && GetBuildDistance(liftSet_[i].node_[0], fromRoad) < 0) {
					ret.Add(liftSet_[i].parent_);
				}
			}
			if (model.type_ == ChipModel.TYPE_HOTEL_BUILD && !model.IsNoWayOk() && Lib.CheckLength(mapchips_, ax, ay)) {
				bool reach = false;
				int[] d = Lib.DIR_LIST[rotate];
				foreach (MapChip chip in blocked) {
					MapChip front = GetMapChip(chip.ax_ + d[0], chip.ay_ + d[1]);
					reach |= front != null && !blocked.Contains(front) && 0 <= fromRoad[front.ay_][front.ax_];
				}
				if (!reach) {
					ret.Add(mapchips_[ay][ax]);
				}
			}
			return ret;
		}

		/// <summary>
		/// Hotel buildings of hotel type roomType that guests can reach.
		/// </summary>
		public List<Building> GetRoomBuild(int roomType)
		{
			return hotelBuildTypes_[roomType].FindAll(b => !b.noWay_);
		}

		/// <summary>
		/// The entrance nearest cell (ax, ay); the cell just outside its door when slope, else
		/// the one just inside. Null without an entrance.
		/// </summary>
		public MapChip GetNearEntrance(int ax, int ay, bool slope)
		{
			Building near = null;
			for (int i = 0; i < entrance_.Count; i++) {
				Building b = entrance_[i];
				if (near == null || Math.Abs(b.ax_ - ax) + Math.Abs(b.ay_ - ay) < Math.Abs(near.ax_ - ax) + Math.Abs(near.ay_ - ay)) {
					near = b;
				}
			}
			if (near == null) {
				return null;
			}
			int[] d = Lib.DIR_LIST[slope ? near.dir_ : (near.dir_ + 2) % 4];
			for (int y = 0; y < near.height_; y++) {
				for (int x = 0; x < near.width_; x++) {
					MapChip side = GetMapChip(near.areaChips_[y][x].ax_ + d[0], near.areaChips_[y][x].ay_ + d[1]);
					if (side != null && side.building_ != near && side.IsPassable()) {
						return side;
					}
				}
			}
			return near.parent_;
		}

		/// <summary>
		/// GetNearEntrance for map pixel (x, y), as the centre of the cell.
		/// </summary>
		public int[] GetNearEntrance(float x, float y, bool slope)
		{
			int[] cell = GetCellLocation(x, y);
			MapChip chip = GetNearEntrance(cell[0], cell[1], slope);
			return chip == null ? null : chip.GetCellCenter();
		}

		/// <summary>
		/// Cell {ax, ay} where a vehicle of type appears (start), else where it stops.
		/// </summary>
		public int[] GetBusPos(int type, bool start)
		{
			int[] pos = busPos_[type];
			return start ? new int[] { pos[0], pos[1] } : new int[] { pos[2], pos[3] };
		}
		#endregion

		#region 経路
		public override int CheckRoute(ChipBase chip, int angle, int c3Type)
		{
			MapChip from = (MapChip)chip;
			MapChip to = GetMapChip(from.ax_ + Lib.DIR_LIST[angle][0], from.ay_ + Lib.DIR_LIST[angle][1]);
			return to != null && from.IsPassable() && to.IsPassable() ? ROUTE_CHECK_OK : 1;
		}

		/// <summary>
		/// Floors and roads are walked on freely, snow costs more and a slope the most.
		/// </summary>
		public override int AddRouteCost(ChipBase chip, int angle)
		{
			MapChip to = GetMapChip(chip.ax_ + Lib.DIR_LIST[angle][0], chip.ay_ + Lib.DIR_LIST[angle][1]);
			if (to.IsFloor()) {
				return 0;
			}
			return to.IsSlope() ? 10 : 4;
		}

		/// <summary>
		/// Guests keep off land still to be opened, lift stations and piste pieces unless they
		/// have to cross them.
		/// </summary>
		public override int AddExRouteCost(ChipBase chip, int angle)
		{
			MapChip to = GetMapChip(chip.ax_ + Lib.DIR_LIST[angle][0], chip.ay_ + Lib.DIR_LIST[angle][1]);
			int cost = to.develop_ != null ? 20 : 0;
			if (to.building_ is LiftSet.Node || (to.building_ != null && to.building_.GetModel().type_ == ChipModel.TYPE_PISTE_BUILD)) {
				cost += 10;
			}
			return cost;
		}

		/// <summary>
		/// Cheapest walks of a mover of moveType from cell (fx, fy) to every cell, by the chips'
		/// step costs (a search over the whole map). Each reached node has cost_, its estimate to
		/// (tx, ty) in hcost_ and the cell it came from in fromX_/fromY_ (-1 at the start);
		/// following them back from the goal gives the way. The goal is FLAG_GOAL and its
		/// neighbours FLAG_NEIGHBOR. With last the goal may be stepped into even when it cannot be
		/// stood on (FLAG_LAST_GOAL). The first step may leave a cell that cannot be stood on;
		/// steps in direction dir are tried first.
		/// </summary>
		public RouteNode[][] GetRouteMap(int moveType, int fx, int fy, int tx, int ty, int dir, bool last)
		{
			RouteNode[][] nodes = new RouteNode[mapchips_.Length][];
			for (int y = 0; y < nodes.Length; y++) {
				nodes[y] = new RouteNode[mapchips_[y].Length];
				for (int x = 0; x < nodes[y].Length; x++) {
					nodes[y][x] = new RouteNode(x, y);
				}
			}
			if (Lib.CheckLength(nodes, tx, ty)) {
				nodes[ty][tx].flag_ |= RouteNode.FLAG_GOAL;
				for (int d = 0; d < Lib.DIR_LIST.Length; d++) {
					if (Lib.CheckLength(nodes, tx + Lib.DIR_LIST[d][0], ty + Lib.DIR_LIST[d][1])) {
						nodes[ty + Lib.DIR_LIST[d][1]][tx + Lib.DIR_LIST[d][0]].flag_ |= RouteNode.FLAG_NEIGHBOR;
					}
				}
			}
			if (!Lib.CheckLength(nodes, fx, fy)) {
				return nodes;
			}
			PriorityQueue<RouteNode, int> queue = new PriorityQueue<RouteNode, int>();
			nodes[fy][fx].cost_ = 0;
			queue.Enqueue(nodes[fy][fx], 0);
			while (0 < queue.Count) {
				RouteNode node = queue.Dequeue();
				if ((node.flag_ & RouteNode.FLAG_FIX) != 0) {
					continue;
				}
				node.flag_ |= RouteNode.FLAG_FIX;
				node.hcost_ = node.cost_ + (Math.Abs(tx - node.x_) + Math.Abs(ty - node.y_)) * MapChip.ROUTE_COST;
				MapChip chip = mapchips_[node.y_][node.x_];
				for (int i = 0; i < Lib.DIR_LIST.Length; i++) {
					int d = (dir + i) % Lib.DIR_LIST.Length;
					int nx = node.x_ + Lib.DIR_LIST[d][0];
					int ny = node.y_ + Lib.DIR_LIST[d][1];
					if (!Lib.CheckLength(nodes, nx, ny)) {
						continue;
					}
					RouteNode next = nodes[ny][nx];
					int cost = chip.neighborRouteCost_[moveType][d];
					if (cost < 0 && node.cost_ == 0 && mapchips_[ny][nx].IsPassable()) {
						cost = MapChip.ROUTE_COST;
					}
					if (cost < 0 && last && nx == tx && ny == ty) {
						cost = MapChip.ROUTE_COST;
						next.flag_ |= RouteNode.FLAG_LAST_GOAL;
					}
					if (cost < 0 || next.cost_ <= node.cost_ + cost) {
						continue;
					}
					next.cost_ = node.cost_ + cost;
					next.fromX_ = node.x_;
					next.fromY_ = node.y_;
					next.flag_ |= RouteNode.FLAG_QUEUE;
					queue.Enqueue(next, next.cost_);
				}
			}
			return nodes;
		}
		#endregion

		#region プレイエリア
		/// <summary>
		/// State of every 3x3 block of the skiers' play area: 0 open piste (all slope, nothing in
		/// the way); 1 out of play (off the map, or nothing of the mountain to stand on);
		/// otherwise 2 + the blocks to the nearest open piste block (mountain a skier may cross).
		/// </summary>
		private void UpdatePlayArea()
		{
			int w = (mapchips_[0].Length + 2) / 3;
			int h = (mapchips_.Length + 2) / 3;
			playArea_ = JTool.MakeArray<int[][]>(new int[] { h, w });
			Queue<int[]> queue = new Queue<int[]>();
			pisteEndY_ = 0;
			for (int py = 0; py < h; py++) {
				for (int px = 0; px < w; px++) {
					int slope = 0;
					int cross = 0;
					int cells = 0;
					foreach (MapChip chip in GetRect(px * 3, py * 3, Math.Min(3, mapchips_[0].Length - px * 3), Math.Min(3, mapchips_.Length - py * 3))) {
						cells++;
						bool mountain = chip.baseType_ == 3 && chip.develop_ == null && chip.IsPassable();
						cross += mountain ? 1 : 0;
						slope += mountain && chip.IsSlope() && !(chip.building_ is LiftSet.Node) ? 1 : 0;
						if (mountain && chip.IsSlope() && pisteEndY_ <= chip.ay_) {
							pisteEndX_ = chip.ax_;
							pisteEndY_ = chip.ay_;
						}
					}
					playArea_[py][px] = slope == 9 ? 0 : cross == 0 ? 1 : -1;
					if (slope == 9) {
						queue.Enqueue(new int[] { px, py });
					}
				}
			}
			while (0 < queue.Count) {
				int[] p = queue.Dequeue();
				int next = playArea_[p[1]][p[0]] == 0 ? 3 : playArea_[p[1]][p[0]] + 1;
				for (int d = 0; d < Lib.DIR_LIST.Length; d++) {
					int px = p[0] + Lib.DIR_LIST[d][0];
					int py = p[1] + Lib.DIR_LIST[d][1];
					if (Lib.CheckLength(playArea_, px, py) && playArea_[py][px] == -1) {
						playArea_[py][px] = next;
						queue.Enqueue(new int[] { px, py });
					}
				}
			}
			for (int py = 0; py < h; py++) {
				for (int px = 0; px < w; px++) {
					if (playArea_[py][px] == -1) {
						playArea_[py][px] = 1;
					}
				}
			}
		}

		public int GetPlayAreaState(int x, int y)
		{
			return Lib.CheckLength(playArea_, x, y) ? playArea_[y][x] : 1;
		}

		/// <summary>
		/// A skier may be in play-area block (x, y).
		/// </summary>
		public bool CheckPlayAreaAry(int x, int y)
		{
			return GetPlayAreaState(x, y) != 1;
		}

		/// <summary>
		/// Play-area block {x, y} holding map pixel (x, y).
		/// </summary>
		public int[] GetPlayAreaCellLocation(float x, float y)
		{
			int[] cell = GetCellLocation(x, y);
			return new int[] { (int)Math.Floor(cell[0] / 3f), (int)Math.Floor(cell[1] / 3f) };
		}

		/// <summary>
		/// Pixel centre of play-area block (x, y), moved by (ofsX, ofsY) cells.
		/// </summary>
		public int[] GetPlayAreaCellCenter(int x, int y, int ofsX, int ofsY)
		{
			return GetCellCenter(x * 3 + 1 + ofsX, y * 3 + 1 + ofsY);
		}
		#endregion

		#region 照明
		/// <summary>
		/// Lit cells (lightArea_ 0) are the hotel and the cells within LIGHT_RANGE of a lamp; the
		/// light map tints the rest by the time of day.
		/// </summary>
		private void UpdateLight()
		{
			int timeZone = apdat_.GetTimeZone();
			lightMap_ = new UnityEngine.Color[mapchips_.Length][];
			for (int ay = 0; ay < mapchips_.Length; ay++) {
				lightMap_[ay] = new UnityEngine.Color[mapchips_[ay].Length];
				for (int ax = 0; ax < mapchips_[ay].Length; ax++) {
					MapChip chip = mapchips_[ay][ax];
					bool lit = chip.baseType_ == 2;
					for (int i = 0; i < pisteBuild_.Count && !lit; i++) {
						Building lamp = pisteBuild_[i];
						lit = lamp.GetModel().pisteLight_ == 0 && Math.Abs(lamp.ax_ - ax) <= LIGHT_RANGE && Math.Abs(lamp.ay_ - ay) <= LIGHT_RANGE;
					}
					chip.lightArea_ = lit ? 0 : 1;
					if (timeZone == 3 && !lit) {
						lightMap_[ay][ax] = new UnityEngine.Color(0.35f, 0.35f, 0.5f);
					} else if (timeZone == 2) {
						lightMap_[ay][ax] = new UnityEngine.Color(1f, 0.8f, 0.7f);
					} else {
						lightMap_[ay][ax] = new UnityEngine.Color(1f, 1f, 1f);
					}
				}
			}
		}
		#endregion

		#region 建築
		/// <summary>
		/// Cells of model's area at (ax, ay) facing dir that have something on them, which
		/// building there replaces; null for cells off the map.
		/// </summary>
		public List<MapChip> BuildArea(ChipModel model, int ax, int ay, int dir)
		{
			List<MapChip> ret = new List<MapChip>();
			int[] area = model.GetBuildAreaInfo(ax, ay, dir);
			for (int y = area[1]; y < area[1] + area[3]; y++) {
				for (int x = area[0]; x < area[0] + area[2]; x++) {
					MapChip chip = GetMapChip(x, y);
					if (chip == null || chip.building_ != null) {
						ret.Add(chip);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// model may be put up at (ax, ay) facing rotate: an entrance on an entrance position, a
		/// ground model on floor cells, a hotel building on the hotel floor, a piste piece on the
		/// mountain; the cells open and cleared, and anything on them a building the player may
		/// replace.
		/// </summary>
		public bool CheckBuild(ChipModel model, int ax, int ay, int rotate)
		{
			if (model.type_ == ChipModel.Type.HOTEL) {
				return GetEntranceBuildPos(model, rotate).Contains(GetMapChip(ax, ay));
			}
			int[] area = model.GetBuildAreaInfo(ax, ay, rotate);
			for (int y = area[1]; y < area[1] + area[3]; y++) {
				for (int x = area[0]; x < area[0] + area[2]; x++) {
					MapChip chip = GetMapChip(x, y);
					if (chip == null || chip.hideID_ != -1 || chip.develop_ != null) {
						return false;
					}
					if (model.type_ < ChipModel.Type.HOTEL) {
						if (!chip.CheckBuildFloor()) {
							return false;
						}
						continue;
					}
					bool ground = model.type_ == ChipModel.TYPE_HOTEL_BUILD ? chip.IsFloor() : chip.baseType_ == 3;
					if (!ground || (chip.building_ != null && !(chip.building_ is Building && chip.IsDestruct(false)))) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A lift node of model may stand at (ax, ay) (its area turned when reverse): on open
		/// ground or the mountain, with nothing on it.
		/// </summary>
		public bool CheckBuildLift(ChipModel model, int ax, int ay, bool reverse)
		{
			int w = reverse ? model.height_ : model.width_;
			int h = reverse ? model.width_ : model.height_;
			for (int y = ay - (h - 1); y <= ay; y++) {
				for (int x = ax - (w - 1); x <= ax; x++) {
					MapChip chip = GetMapChip(x, y);
					if (chip == null || (chip.baseType_ != 0 && chip.baseType_ != 3) || chip.building_ != null
							|| chip.develop_ != null || !chip.IsPassable()) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Last cells where an entrance of model facing dir fits (or stands): its area all wall,
		/// with open ground just outside it in dir and hotel floor just inside.
		/// </summary>
		public List<MapChip> GetEntranceBuildPos(ChipModel model, int dir)
		{
			List<MapChip> ret = new List<MapChip>();
			int[] d = Lib.DIR_LIST[dir];
			for (int ay = 0; ay < mapchips_.Length; ay++) {
				for (int ax = 0; ax < mapchips_[ay].Length; ax++) {
					int[] area = model.GetBuildAreaInfo(ax, ay, dir);
					bool ok = 0 <= area[0] && 0 <= area[1];
					bool outside = false;
					bool inside = false;
					for (int y = area[1]; ok && y < area[1] + area[3]; y++) {
						for (int x = area[0]; x < area[0] + area[2]; x++) {
							MapChip chip = mapchips_[y][x];
							MapChip o = GetMapChip(x + d[0], y + d[1]);
							MapChip i = GetMapChip(x - d[0], y - d[1]);
							ok &= chip.IsWall() && chip.hideID_ == -1 && (chip.building_ == null || chip.building_.GetModel().type_ == ChipModel.Type.HOTEL);
							outside |= o != null && (o.baseType_ == 0 || o.baseType_ == 3) && o.IsPassable();
							inside |= i != null && i.IsFloor() && i.hideID_ == -1;
						}
					}
					if (ok && outside && inside) {
						ret.Add(mapchips_[ay][ax]);
					}
				}
			}
			return ret;
		}

		public void SetFloorOkArea()
		{
			SetOkArea(chip => chip.CheckBuildFloor());
		}

		public void SetBuildOkArea(Player.BuildChipInfo info)
		{
			if (info.model_.type_ == ChipModel.Type.HOTEL) {
				buildOkPos_ = GetEntranceBuildPos(info.model_, info.rotale_);
				return;
			}
			SetOkArea(chip => CheckBuild(info.model_, chip.ax_, chip.ay_, info.rotale_));
		}

		/// <summary>
		/// Where the next node of the lift being placed may stand: a boarding station first, then
		/// towers, the exit once it is being ended.
		/// </summary>
		public void SetLiftOkArea(Player.BuildLiftInfo info)
		{
			ChipModel model = apdat_.chipModelList_[info.lift_.node_.Count <= 0 ? 4 : info.end_ ? 5 : 3];
			SetOkArea(chip => CheckBuildLift(model, chip.ax_, chip.ay_, info.reverse_));
		}

		private void SetOkArea(Predicate<MapChip> ok)
		{
			buildOkPos_ = new List<MapChip>();
			foreach (MapChip[] chips in mapchips_) {
				buildOkPos_.AddRange(Array.FindAll(chips, ok));
			}
		}

		public void ClearBuildAreaInfo()
		{
			buildOkPos_ = new List<MapChip>();
		}
		#endregion

		#region 開拓
		/// <summary>
		/// The chip's block may be opened now: it is land to open, not closed land, and a block
		/// next to it is open.
		/// </summary>
		public bool CheckDevelop(MapChip chip)
		{
			if (chip.GetDevelopArea() == null || chip.baseType_ == 7) {
				return false;
			}
			for (int d = 0; d < Lib.DIR_LIST.Length; d++) {
				MapChip next = GetMapChip(chip.GetDevelopAx() + Lib.DIR_LIST[d][0] * 3, chip.GetDevelopAy() + Lib.DIR_LIST[d][1] * 3);
				if (next != null && next.develop_ == null && next.IsPassable()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The chip's block is open now.
		/// </summary>
		public void RemoveDevelopData(MapChip chip)
		{
			int ax = chip.GetDevelopAx();
			int ay = chip.GetDevelopAy();
			foreach (MapChip c in GetRect(ax, ay, 3, 3)) {
				c.develop_ = null;
			}
			developData_.RemoveAll(d => d.ax_ == ax && d.ay_ == ay);
		}

		/// <summary>
		/// Percent of the land opened so far (set hourly by Player).
		/// </summary>
		public int GetDevelopRatio()
		{
			return developRatio_;
		}
		#endregion

		#region 経費・評価
		/// <summary>
		/// Once an hour each lift adds its share of upkeep.
		/// </summary>
		public void UpdateLiftRunningCost()
		{
			for (int i = 0; i < liftSet_.Count; i++) {
				liftSet_[i].UpdateRunningCost(this);
			}
		}

		/// <summary>
		/// Upkeep of the period {total, buildings, lifts}; the lifts' share is what they ran up
		/// since the last call.
		/// </summary>
		public int[] GetRunningCost()
		{
			int build = 0;
			for (int i = 0; i < buildAll_.Count; i++) {
				build += buildAll_[i].GetModel().GetRunningCost();
			}
			int lift = liftRunningCost_;
			liftRunningCost_ = 0;
			return new int[] { build + lift, build, lift };
		}

		/// <summary>
		/// Keeps the mood and popularity (the resort's and each building's) to compare with later.
		/// </summary>
		public void SaveOldScore()
		{
			oldMood_ = mood_;
			oldPopular_ = popular_;
			oldBuildPopular_ = new Dictionary<Building, int>();
			for (int i = 0; i < hotelBuild_.Count; i++) {
				oldBuildPopular_[hotelBuild_[i]] = hotelBuild_[i].GetPopular();
			}
		}

		/// <summary>
		/// Shows how the mood and popularity changed since SaveOldScore: in the score banner, and
		/// over each building whose popularity changed.
		/// </summary>
		public void CreateScoreEffect()
		{
			if (oldMood_ != mood_ || oldPopular_ != popular_) {
				apdat_.frmGame_.pisteScoreEffect_ = new int[] { 0, 0, oldPopular_, popular_ - oldPopular_, oldMood_, mood_ - oldMood_ };
			}
			for (int i = 0; i < hotelBuild_.Count; i++) {
				Building b = hotelBuild_[i];
				int old;
				if (oldBuildPopular_.TryGetValue(b, out old) && old != b.GetPopular()) {
					int[] c = b.parent_.GetCellCenter();
					scoreEffect_.Add(new int[] { c[0], c[1] - CHIP_H, b.GetPopular() - old, 0 });
				}
			}
		}

		public void ProScoreEffect()
		{
			scoreEffect_.RemoveAll(e => SCORE_EFFECT_FRAME < ++e[3]);
		}

		/// <summary>
		/// The changes rise over their buildings as they fade.
		/// </summary>
		public void DrawBackScoreEffect(Graphics g, int ofsX, int ofsY)
		{
			for (int i = 0; i < scoreEffect_.Count; i++) {
				int[] e = scoreEffect_[i];
				g.SetColor(0 <= e[2] ? Graphics.GetColorOfRGB(20, 20, 255) : Graphics.GetColorOfRGB(255, 0, 0));
				g.DrawString((0 <= e[2] ? "+" : string.Empty) + e[2], e[0] + ofsX, e[1] + ofsY - e[3] / 2, Graphics.HCENTER);
			}
		}
		#endregion

		#region 描画
		/// <summary>
		/// Depth of a point: its screen y, pushed back by how far its cell lies along both axes.
		/// </summary>
		public override int GetDepth(float x, float y, object obj = null)
		{
			int[] cell = GetCellLocation(x, y);
			return (int)y + (cell[0] + cell[1]) * CHIP_H;
		}

		public override void DrawOffScreen(Graphics g, int viewX, int viewY, int viewW, int viewH, int ofX, int ofY)
		{
			for (int ay = 0; ay < mapchips_.Length; ay++) {
				for (int ax = 0; ax < mapchips_[ay].Length; ax++) {
					mapchips_[ay][ax].DrawOffScreen(g, ofX, ofY);
				}
			}
		}

		/// <summary>
		/// Puts the buildings and lift stations in the draw area into the z-sort, with their
		/// clerks and shooting targets. A building sorts by the far corner of its area.
		/// </summary>
		public void RegistZSort(int ofsX, int ofsY, MapChip curChip, BuildCommand command, object obj)
		{
			for (int i = 0; i < drawChipCount_; i++) {
				MapChip chip = mapchips_[drawChips_[i][1]][drawChips_[i][0]];
				if (chip.IsNullModel()) {
					continue;
				}
				BuildBase build = chip.building_;
				int[] area = build.GetAryArea();
				int depth = (area[0] + area[1]) * CHIP_H;
				Seb seb = build.GetSeb();
				int flip = seb.IsFlipHorizontal() ? CHIP_W : 0;
				AddSebZSort(seb, build.GetFrame(), chip.x_ + flip + ofsX, chip.y_ + ofsY, chip.y_, depth, chip);
				if (!(build is Building)) {
					continue;
				}
				Building b = (Building)build;
				for (int j = 0; j < b.clerks_.Count; j++) {
					int k = j % (b.width_ * b.height_);
					MapChip at = b.areaChips_[k / b.width_][k % b.width_];
					AddSebZSort(apdat_.resClerk_.seb[b.clerks_[j].seb_], b.clerks_[j].frame_, at.x_ + ofsX, at.y_ + ofsY, at.y_, depth + 1, chip);
				}
				for (int j = 0; b.shooting_ != null && j < b.shooting_.Length; j++) {
					if (0 <= b.shooting_[j].seb_) {
						AddSebZSort(apdat_.resChip_.seb[b.shooting_[j].seb_], b.shooting_[j].frame_, chip.x_ + ofsX, chip.y_ + ofsY, chip.y_, depth + 1, chip);
					}
				}
			}
		}

		/// <summary>
		/// Each drawn layer of frame of seb at (drawX, drawY), sorted at the foot of the layer
		/// from map y baseY plus depth.
		/// </summary>
		private void AddSebZSort(Seb seb, int frame, int drawX, int drawY, int baseY, int depth, MapChip chip)
		{
			int[][] sprites = seb.GetSprites(frame);
			for (int i = 0; i < sprites.Length; i++) {
				int[] sp = sprites[i];
				if (sp[1] < 0) {
					continue;
				}
				apdat_.InsertGameObject(0, 6, baseY + sp[7] + sp[5] + depth, -1, frame, i, drawX, drawY, seb, 1, chip);
			}
		}
		#endregion

		#region セーブ
		/// <summary>
		/// The whole map: size and fixed data, every chip, the buildings (model, direction, last
		/// cell, then their own state) and the lifts.
		/// </summary>
		public void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, mapchips_[0].Length);
			StreamUtil.WriteInt(os, mapchips_.Length);
			StreamUtil.WriteInt(os, elevationLow_);
			StreamUtil.WriteInt(os, elevationHigh_);
			StreamUtil.WriteInt(os, appearPos_.Count);
			for (int i = 0; i < appearPos_.Count; i++) {
				StreamUtil.WriteInt(os, appearPos_[i].Count);
				for (int j = 0; j < appearPos_[i].Count; j++) {
					StreamUtil.WriteInt(os, appearPos_[i][j].ax_);
					StreamUtil.WriteInt(os, appearPos_[i][j].ay_);
				}
			}
			StreamUtil.WriteInt(os, busPos_.Count);
			foreach (KeyValuePair<int, int[]> bus in busPos_) {
				StreamUtil.WriteInt(os, bus.Key);
				Lib.WriteIntArray(os, bus.Value);
			}
			StreamUtil.WriteInt(os, developMaxNum_);
			StreamUtil.WriteInt(os, developData_.Count);
			for (int i = 0; i < developData_.Count; i++) {
				StreamUtil.WriteInt(os, developData_[i].ax_);
				StreamUtil.WriteInt(os, developData_[i].ay_);
			}
			StreamUtil.WriteInt(os, liftRunningCost_);
			StreamUtil.WriteInt(os, curX_);
			StreamUtil.WriteInt(os, curY_);
			List<Building> builds = new List<Building>();
			foreach (MapChip[] chips in mapchips_) {
				foreach (MapChip chip in chips) {
					chip.Save(os);
					if (chip.IsBuildParent() && chip.building_ is Building) {
						builds.Add((Building)chip.building_);
					}
				}
			}
			StreamUtil.WriteInt(os, builds.Count);
			for (int i = 0; i < builds.Count; i++) {
				StreamUtil.WriteInt(os, builds[i].modelID_);
				StreamUtil.WriteInt(os, builds[i].dir_);
				StreamUtil.WriteInt(os, builds[i].ax_);
				StreamUtil.WriteInt(os, builds[i].ay_);
				builds[i].Save(os);
			}
			StreamUtil.WriteInt(os, liftSet_.Count);
			for (int i = 0; i < liftSet_.Count; i++) {
				liftSet_[i].Save(os);
			}
		}

		public void Load(InputStream ism)
		{
			int w = StreamUtil.ReadInt(ism);
			mapchips_ = new MapChip[StreamUtil.ReadInt(ism)][];
			elevationLow_ = StreamUtil.ReadInt(ism);
			elevationHigh_ = StreamUtil.ReadInt(ism);
			for (int ay = 0; ay < mapchips_.Length; ay++) {
				mapchips_[ay] = new MapChip[w];
				for (int ax = 0; ax < w; ax++) {
					mapchips_[ay][ax] = new MapChip(this, ax, ay);
				}
			}
			appearPos_ = new List<List<MapChip>>();
			for (int i = StreamUtil.ReadInt(ism); 0 < i; i--) {
				List<MapChip> list = new List<MapChip>();
				for (int j = StreamUtil.ReadInt(ism); 0 < j; j--) {
					int ax = StreamUtil.ReadInt(ism);
					list.Add(mapchips_[StreamUtil.ReadInt(ism)][ax]);
				}
				appearPos_.Add(list);
			}
			for (int i = StreamUtil.ReadInt(ism); 0 < i; i--) {
				int type = StreamUtil.ReadInt(ism);
				busPos_[type] = Lib.ReadIntArray(ism);
			}
			developMaxNum_ = StreamUtil.ReadInt(ism);
			developData_ = new List<DevelopData>();
			for (int i = StreamUtil.ReadInt(ism); 0 < i; i--) {
				int ax = StreamUtil.ReadInt(ism);
				developData_.Add(new DevelopData(ax, StreamUtil.ReadInt(ism)));
			}
			liftRunningCost_ = StreamUtil.ReadInt(ism);
			curX_ = StreamUtil.ReadInt(ism);
			curY_ = StreamUtil.ReadInt(ism);
			foreach (MapChip[] chips in mapchips_) {
				foreach (MapChip chip in chips) {
					chip.Load(ism);
				}
			}
			for (int i = StreamUtil.ReadInt(ism); 0 < i; i--) {
				int modelID = StreamUtil.ReadInt(ism);
				sbyte dir = (sbyte)StreamUtil.ReadInt(ism);
				int ax = StreamUtil.ReadInt(ism);
				MapChip chip = mapchips_[StreamUtil.ReadInt(ism)][ax];
				chip.Build(modelID, 1, dir, 0, -1, false);
				((Building)chip.building_).Load(ism);
			}
			liftSet_ = new List<LiftSet>();
			for (int i = StreamUtil.ReadInt(ism); 0 < i; i--) {
				LiftSet lift = new LiftSet(null);
				lift.Load(ism, this);
				lift.AdjustShaftHead();
				liftSet_.Add(lift);
			}
			Init();
		}

		/// <summary>
		/// Once the guests are loaded (before their DeserializeFinal): the lifts take back their
		/// riders, the buildings their guests. Instructors are dropped; their schools take new ones.
		/// </summary>
		public void LoadFinal()
		{
			for (int i = 0; i < liftSet_.Count; i++) {
				liftSet_[i].LoadFinal();
			}
			Vector<HumanBase> humans = apdat_.humans_[0];
			for (int i = humans.Size() - 1; 0 <= i; i--) {
				HumanCustomer h = (HumanCustomer)humans.ElementAt(i);
				h.SetMap(this);
				if (h.type_ == HumanCustomer.TYPE_INSTRUCTOR) {
					h.ClearLiftState();
					humans.RemoveElementAt(i);
					continue;
				}
				MapChip visit = h.GetVisitBuildChip();
				if (visit != null && Lib.CheckLength(((Building)visit.building_).visitHuman_, h.visitBuildIndex_)) {
					((Building)visit.building_).visitHuman_[h.visitBuildIndex_] = h;
				}
				MapChip room = h.GetRoomChip();
				Building roomBuild = room == null ? null : (Building)room.building_;
				if (roomBuild != null && roomBuild.bedRoomBag_ != null && Lib.CheckLength(roomBuild.visitHuman_, h.roomBedIndex_)) {
					roomBuild.visitHuman_[h.roomBedIndex_] = h;
				}
			}
		}
		#endregion
	}
}
