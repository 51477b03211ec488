using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace game.map
{
	/// <summary>
	/// One cell of the resort. baseType_: 0 open ground, 2 inside the hotel, 3 the mountain
	/// (piste and trails), 6 the fence round the map, 7 land that cannot be opened. groundID_ is
	/// the ChipModel of the ground laid on it (0 and 1 are walls and fences), -1 for bare ground.
	/// </summary>
	public class MapChip : ChipExBase
	{
		/// <summary>
		/// Kinds of mover with their own step costs (HumanBase.ConvMoveType): 0 plain, 1 a walking
		/// guest, who keeps to floors and roads.
		/// </summary>
		public const int ROUTE_TYPE_NUM = 2;
		internal const int ROUTE_COST = 10;

		public Map map_;
		public BuildBase building_;
		public int baseType_;
		public bool slope_;
		/// <summary>
		/// Hidden hotel area (HideArea row) the chip belongs to, -1 none.
		/// </summary>
		public int hideID_ = -1;
		/// <summary>
		/// {DevelopArea row, DevelopChip row (-1 cleared)} while the chip lies in land still to be
		/// opened, else null.
		/// </summary>
		public int[] develop_;
		/// <summary>
		/// Cost of a step to each neighbour (Lib.DIR_LIST) by route type, -1 where no step is
		/// possible.
		/// </summary>
		public int[][] neighborRouteCost_;
		/// <summary>
		/// 0 lit at night.
		/// </summary>
		public int lightArea_;
		public bool roomDark_;

		public MapChip(Map map, int ax, int ay) : base(ax, ay)
		{
			map_ = map;
			neighborRouteCost_ = JTool.MakeArray<int[][]>(new int[] { ROUTE_TYPE_NUM, Lib.DIR_LIST.Length });
		}

		public override int x_ {
			get { return MapBase.GetIsometricX(ax_, ay_, Map.STEP_X); }
		}

		public override int y_ {
			get { return MapBase.GetIsometricY(ax_, ay_, Map.STEP_Y); }
		}

		public int[] GetCellCenter()
		{
			return map_.GetCellCenter(ax_, ay_);
		}

		#region 地形
		public bool IsWall()
		{
			return groundID_ == 0 || groundID_ == 1;
		}

		public bool IsFloor()
		{
			return baseType_ == 2 && 0 <= groundID_ && !IsWall();
		}

		public override bool IsSlope()
		{
			return slope_;
		}

		/// <summary>
		/// Floors join up with the neighbours of the same floor.
		/// </summary>
		public override int GetCarpetID()
		{
			return IsFloor() ? groundID_ : -1;
		}

		/// <summary>
		/// A floor may be laid or taken up here.
		/// </summary>
		public bool CheckBuildFloor()
		{
			return baseType_ == 2 && hideID_ == -1 && building_ == null && !IsWall();
		}

		/// <summary>
		/// Guests may stand here: not a fence, wall, closed land or hidden area; of the buildings
		/// only entrances, lift nodes and piste pieces are stood on.
		/// </summary>
		public bool IsPassable()
		{
			if (hideID_ != -1 || baseType_ == 6 || baseType_ == 7) {
				return false;
			}
			if (building_ is Building) {
				int type = building_.GetModel().type_;
				return type == ChipModel.Type.HOTEL || type == ChipModel.TYPE_PISTE_BUILD;
			}
			return !IsWall();
		}

		public int GetElevation()
		{
			return map_.GetElevation(GetCellCenter()[1]);
		}

		public int GetElevationRank()
		{
			return map_.GetElevationRank(GetCellCenter()[1]);
		}

		public string GetElevationRankText()
		{
			return Map.ELEVATION_LIST[GetElevationRank()];
		}
		#endregion

		#region 開拓
		public DevelopArea GetDevelopArea()
		{
			return develop_ == null ? null : apdat_.developArea_[develop_[0]];
		}

		/// <summary>
		/// First cell of the 3x3 block the chip lies in.
		/// </summary>
		public int GetDevelopAx()
		{
			return ax_ / 3 * 3;
		}

		public int GetDevelopAy()
		{
			return ay_ / 3 * 3;
		}

		/// <summary>
		/// What still stands on the chip (a tree, a rock), or null.
		/// </summary>
		public DevelopChip GetDevelopChip()
		{
			if (develop_ == null || develop_[1] < 0) {
				return null;
			}
			return apdat_.developChip_[develop_[1]];
		}
		#endregion

		#region 建物
		public bool IsBuildParent()
		{
			return building_ != null && building_.parent_ == this;
		}

		public bool IsHarvestChip(bool season)
		{
			return building_ is Building && building_.GetModel().IsPisteHarvestChip(season);
		}

		/// <summary>
		/// Puts up model modelID with this chip as its last cell; a ground model is laid as the
		/// chip's floor instead. build 0 starts a construction, 1 stands at once. newBuild marks a
		/// model built for the first time.
		/// </summary>
		public void Build(int modelID, sbyte build, sbyte dir, int lampColor, int exRotate, bool newBuild = true)
		{
			ChipModel model = apdat_.chipModelList_[modelID];
			if (model.type_ < ChipModel.Type.HOTEL) {
				groundID_ = modelID;
				return;
			}
			building_ = new Building(this, modelID, dir, build, lampColor, exRotate);
			building_.SetArea(map_);
			if (newBuild && model.buildBeforeAfter_ == 1) {
				model.buildBeforeAfter_ = 0;
				model.buildEventTime_ = 0;
			}
		}

		/// <summary>
		/// Removes the building standing on the chip (all of its cells).
		/// </summary>
		public void Destruct()
		{
			if (building_ != null) {
				building_.Dispose();
			}
		}

		/// <summary>
		/// Something here may be removed: a player's building (any building with force), a lift
		/// station, or a laid floor.
		/// </summary>
		public bool IsDestruct(bool force)
		{
			if (building_ is Building) {
				return force || building_.GetModel().noBuild_ == 1;
			}
			if (building_ is LiftSet.Node) {
				return ((LiftSet.Node)building_).IsDestruct();
			}
			return IsFloor() && groundID_ != ChipModel.EMPTY_FLOOR_ID;
		}
		#endregion

		#region 経路
		public override void UpdateNeighborRouteCost(MapBase map)
		{
			for (int d = 0; d < Lib.DIR_LIST.Length; d++) {
				bool ok = map.CheckRoute(this, d, 1) == MapBase.ROUTE_CHECK_OK;
				int extra = ok ? map.AddRouteCost(this, d) + map.AddExRouteCost(this, d) : 0;
				neighborRouteCost_[0][d] = ok ? ROUTE_COST : -1;
				neighborRouteCost_[1][d] = ok ? ROUTE_COST + extra : -1;
			}
		}
		#endregion

		#region 描画
		public override void Draw(Graphics g, int ofsX, int ofsY)
		{
		}

		/// <summary>
		/// The ground: the laid floor or wall, else the bare ground of the base type, in the frame
		/// that fits the neighbours; lit by the map's light.
		/// </summary>
		public override void DrawOffScreen(Graphics g, int ofsX, int ofsY)
		{
			Seb seb = 0 <= groundID_ ? apdat_.chipModelList_[groundID_].GetSeb(1) : apdat_.resChip_.seb[baseType_];
			DrawMapChip(g, map_.lightMap_, ax_, ay_, x_ + ofsX, y_ + ofsY, seb, groundFrame_ % seb.GetMaxFrame(), -1, null);
		}

		/// <summary>
		/// Draws frame of seb at (x, y) tinted by the light of cell (ax, ay); layer -1 draws all
		/// layers, img null the set's own images.
		/// </summary>
		public static void DrawMapChip(Graphics g, UnityEngine.Color[][] lightMap, int ax, int ay, int x, int y, Seb seb, int frame, int layer, Image[] img)
		{
			UnityEngine.Color col = lightMap[ay][ax];
			g.PushBlendMode(2, (int)(col.r * 255), (int)(col.g * 255), (int)(col.b * 255), 255);
			seb.DrawFrame(g, x, y, img ?? seb.GetManager().img, frame, layer);
			g.PopBlendMode();
		}

		/// <summary>
		/// The chip's diamond, grown to the sprite of the building it anchors.
		/// </summary>
		public override int[] GetBBox()
		{
			bboxTmp_[0] = x_;
			bboxTmp_[1] = y_;
			bboxTmp_[2] = Map.CHIP_W;
			bboxTmp_[3] = Map.CHIP_H;
			if (IsBuildParent()) {
				int[] r = building_.GetSeb().GetBoundingRect();
				int x = System.Math.Min(x_, x_ + r[0]);
				int y = System.Math.Min(y_, y_ + r[1]);
				bboxTmp_[2] = System.Math.Max(x_ + Map.CHIP_W, x_ + r[0] + r[2]) - x;
				bboxTmp_[3] = System.Math.Max(y_ + Map.CHIP_H, y_ + r[1] + r[3]) - y;
				bboxTmp_[0] = x;
				bboxTmp_[1] = y;
			}
			return bboxTmp_;
		}

		public override bool IsShow()
		{
			return baseType_ != 6;
		}

		public override bool IsNullModel()
		{
			return !IsBuildParent();
		}
		#endregion

		/// <summary>
		/// What may change in play; the building standing here is saved by the map.
		/// </summary>
		public override void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, baseType_);
			StreamUtil.WriteInt(os, groundID_);
			StreamUtil.WriteInt(os, hideID_);
			StreamUtil.WriteBoolean(os, slope_);
			Lib.WriteIntArray(os, develop_);
		}

		public override void Load(InputStream ism)
		{
			baseType_ = StreamUtil.ReadInt(ism);
			groundID_ = StreamUtil.ReadInt(ism);
			hideID_ = StreamUtil.ReadInt(ism);
			slope_ = StreamUtil.ReadBoolean(ism);
			develop_ = Lib.ReadIntArray(ism);
		}
	}
}
