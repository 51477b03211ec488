/*
 * Models a chain of map nodes (a start, shafts and an end) and the lift cars that circle a closed
 * route built from them. UpdateLiftRoot turns the nodes' wire points and cover-sprite layers into
 * liftRoot_ records of [x, y, state, timing, node type] and creates the Lift objects on that
 * route. Each tick, LiftSet.Update moves every Lift toward its next record, and the timing codes
 * decide where customers board, sit and get off. The whole set pauses for a tick while any lift
 * waits for its passengers to be ready. Sets link up and down through liftLink_, which CheckRank
 * and GetLink walk. Save and Load share a fixed field order, and passengers are stored as list
 * indices that LoadFinal resolves afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using java.util;
using java.io;

using kairo.unity.ui;
using kairo.unity.math;

using data;
using ext.util;
using main;
using kairo.unity;
using cfg;

namespace game.map
{
	/// <summary>
	/// Most members assume node_ holds at least one node, because ax_, ay_, parent_, Reverse and
	/// the route builders index node_[0] directly.
	/// </summary>
	public class LiftSet
	{

		public bool noWay_;
		/// <summary>
		/// Ordered along the line: UnPack makes index 0 the start, the last entry the end and every
		/// entry between them a shaft.
		/// </summary>
		public List<Node> node_ = new List<Node>();
		public List<Lift> lift_ = new List<Lift>();
		/// <summary>
		/// One record per route point, read by Lift through index_; the route is treated as a loop,
		/// so the record after the last one is the first.
		/// </summary>
		public List<int[]> liftRoot_ = new List<int[]>();
		
		/// <summary>
		/// Set by the constructor from a saved counter, or overwritten by Load.
		/// </summary>
		public int id_;
		/// <summary>
		/// Static and shared by every set; each constructor assigns it again.
		/// </summary>
		private static AppData apdat_;
		public int modelID_;

		/**
		 * 速度レベル (コマンド側も速度レベルで管理)
		 */
		public int speedLevel_;
		/// <summary>
		/// Indexed by speedLevel_, so the valid levels are 0 to 4, the same range that GetSpeed and
		/// Node.GetFrameDiv assume.
		/// </summary>
		public static string[] SPEED_LIST = new string[]{"ゆっくり", "普通", "やや速い", "速い", "とても速い"};

		/// <summary>
		/// Index 0 holds the sets above and index 1 the sets below (see riseLink_ and downLink_);
		/// this array is not allocated in this class.
		/// </summary>
		public List<LiftSet>[] liftLink_;
		public int linkCost_;
		public bool linkFlag_;
		/// <summary>
		/// Per-search scratch state: GetLink clears these flags on every set of the map before it
		/// uses them.
		/// </summary>
		public bool linkSearch_;

		/// <summary>
		/// Without a map, no id is assigned and the saved id counter is left untouched.
		/// </summary>
		public LiftSet(Map map = null)
		{
			testName_ = string.Empty + testIndex_;
			testIndex_ = (testIndex_ + 1) % int.MaxValue;

			apdat_ = AppData.GetInstance();
			if (map != null) {
				// id_ takes the counter's current value. The counter then steps forward, wrapping
				// below int.MaxValue, until it holds a value that no set already in map.liftSet_
				// uses, so the next constructed set starts from that value.
				id_ = apdat_.save_.ints[12];
				for (; ;) {
					apdat_.save_.ints[12] = (apdat_.save_.ints[12] + 1) % int.MaxValue;
					bool ok = true;
					for (int i = 0; i < map.liftSet_.Count; i++) {
						if (map.liftSet_[i].id_ == apdat_.save_.ints[12]) {
							ok = false;
							break;
						}
					}
					if (ok) break;
				}
			}
		}

		public string testName_;
		/// <summary>
		/// Static counter shared by all sets; each construction names the set with the counter's
		/// value and then advances it.
		/// </summary>
		private static int testIndex_;

		/// <summary>
		/// Offsets that let ColRank accept a rank one below, equal to or one above the target.
		/// </summary>
		private static int[] RANK_AREA = new int[]{-1, 0, 1};

		/// <summary>
		/// Worked example: buildCost 10, 3 nodes, speedLevel_ 2 gives 30 + 3*(10*2*5) = 330, then
		/// 330/4 = 82, then rounding down to a multiple of 5 gives 80.
		/// </summary>
		public int GetRunningCost()
		{
			int buildCost = GetModel().buildRunningCost_;
			int total = node_.Count * buildCost;
			total += node_.Count * (buildCost * speedLevel_ * 5);
			total /= 4;
			total = (total / 5) * 5;
			return total;
		}

		public int GetMood()
		{
			// The model's mood value is multiplied by the node count, so longer lines give
			// proportionally more.
			return GetModel().mood_ * (node_.Count);
		}

		public string GetSpeedStr()
		{
			return SPEED_LIST[speedLevel_];
		}
		
		/**
		 * 移動速度
		 */
		public float GetSpeed()
		{
			// The speed rises linearly: level 0 gives 2.7875 per tick and level 4 gives 5.575,
			// exactly twice the slowest speed.
			return 2.78750002f + speedLevel_ * 0.696875f;
		}

		/// <summary>
		/// ax_, ay_ and parent_ describe the first (start) node's chip and throw if node_ is empty.
		/// </summary>
		public int ax_
		{
			get
			{
				return node_[0].ax_;
			}
		}
		public int ay_
		{
			get
			{
				return node_[0].ay_;
			}
		}
		public MapChip parent_
		{
			get
			{
				return node_[0].parent_;
			}
		}
		
		// 上のリフトセット
		public List<LiftSet> riseLink_
		{
			get
			{
				return liftLink_[0];
			}
		}
		// 下のリフトセット
		public List<LiftSet> downLink_
		{
			get
			{
				return liftLink_[1];
			}
		}
		
		/**
		 * 上のリフトセットの要素をランクでチェック
		 */
		public bool CheckRank(int rank)
		{
			// まず自身のチェック
			MapChip cell = node_[node_.Count - 1].parent_;
			// The set's own top is its last node's chip; a rank within one of the requested rank
			// counts as a match before any linked set is searched.
			if (ColRank(cell.GetElevationRank(), rank)) {
				return true;
			}
			
			bool check = false;
			_CheckRank(ref check, this, rank);
			return check;
		}
		
		/// <summary>
		/// Depth-first search through riseLink_ only, checking each linked set's last-node chip;
		/// the ref flag stops every pending loop once a match is found.
		/// </summary>
		private static void _CheckRank(ref bool check, LiftSet set, int rank)
		{
			if (check) return;
			
			for (int i = 0; i < set.riseLink_.Count; i++) {
				LiftSet val = set.riseLink_[i];
				MapChip cell = val.node_[val.node_.Count - 1].parent_;
				if (ColRank(cell.GetElevationRank(), rank)) {
					check = true;
					return;
				}
				_CheckRank(ref check, val, rank);
			}
		}
		
		/// <summary>
		/// True when |rank - target| &lt;= 1; for example, rank 3 matches targets 2, 3 and 4.
		/// </summary>
		private static bool ColRank(int rank, int target)
		{
			for (int i = 0; i < RANK_AREA.Length; i++) {
				if (rank + RANK_AREA[i] == target) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Carries the lowest elevation found so far and the set that has it through the recursive
		/// GetMinLink walk.
		/// </summary>
		private class MinLinkSearch
		{
			public int min_;
			public LiftSet link_;
		}
		
		/// <summary>
		/// Returns the chain of sets from the lowest set reachable downward up to this set, in
		/// bottom-to-top order; if no set lies lower, the list holds only this set.
		/// </summary>
		public List<LiftSet> GetLink()
		{
			List<LiftSet> ret = new List<LiftSet>();
			MinLinkSearch search = new MinLinkSearch();
			search.min_ = node_[0].parent_.GetElevation();
			search.link_ = this;
			List<LiftSet> liftLink = node_[0].parent_.map_.liftSet_;
			// Clears the visited flags on every set of the map, so GetMinLink skips none.
			for (int i = 0; i < liftLink.Count; i++) {
				liftLink[i].linkSearch_ = false;
			}
			// The search starts from this set's own elevation, and GetMinLink only replaces it on
			// a strictly lower one, so ties keep the set found first.
			GetMinLink(this, search);
			LiftSet start = search.link_;
			for (int i = 0; i < liftLink.Count; i++) {
				liftLink[i].linkCost_ = int.MaxValue;
				liftLink[i].linkFlag_ = false;
			}
			ret.Add(start);
			if (start == this) return ret;
			
			// Marks the sets on one upward path from the lowest set to this one, so the loop below
			// follows only flagged sets.
			SetLinkFlag(start, this);
			
			List<LiftSet> set = start.riseLink_;
			for (; ;) {
				for (int i = 0; i < set.Count; i++) {
					if (set[i].linkFlag_) {
						ret.Add(set[i]);
						if (set[i] == this) return ret;
						set = set[i].riseLink_;
					}
				}
			}
		}
		
		/// <summary>
		/// Greedy walk: at each level, the first rise link from which goal can still be reached is
		/// flagged and followed. Goal must be reachable upward from start, because the outer loop
		/// has no other exit.
		/// </summary>
		private void SetLinkFlag(LiftSet start, LiftSet goal)
		{
			List<LiftSet> set = start.riseLink_;
			for (; ;) {
				for (int i = 0; i < set.Count; i++) {
					if (IsConnectLink(set[i], goal)) {
						set[i].linkFlag_ = true;
						if (set[i] == goal) {
							return;
						}
						set = set[i].riseLink_;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Unmarked depth-first reachability over riseLink_; start counts as reaching itself.
		/// </summary>
		private bool IsConnectLink(LiftSet start, LiftSet goal)
		{
			if (start == goal) return true;
			for (int i = 0; i < start.riseLink_.Count; i++) {
				LiftSet link = start.riseLink_[i];
				if (link == goal) return true;
				if (IsConnectLink(link, goal)) return true;
			}
			return false;
		}
		
		/// <summary>
		/// Recursively walks downLink_, marking each visited set through linkSearch_ so that shared
		/// or looping links are entered only once, and records the set whose first-node chip sits
		/// lowest.
		/// </summary>
		private void GetMinLink(LiftSet set, MinLinkSearch search)
		{
			for (int i = 0; i < set.downLink_.Count; i++) {
				LiftSet node = set.downLink_[i];
				if (node.linkSearch_) continue;
				node.linkSearch_ = true;
				if (node.node_[0].parent_.GetElevation() < search.min_) {
					search.min_ = node.node_[0].parent_.GetElevation();
					search.link_ = node;
				}
				GetMinLink(node, search);
			}
		}

		public Node GetGetOffNode()
		{
			return node_[node_.Count - 1];
		}

		public Node GetGetOnNode()
		{
			return node_[0];
		}

		/// <summary>
		/// The stand direction of the first node decides the direction of travel for the whole set;
		/// Lift uses it to step backwards through liftRoot_.
		/// </summary>
		public bool Reverse()
		{
			return node_[0].standDir_ != 1;
		}

		/// <summary>
		/// If any lift reports that it must wait, the set returns before animating nodes or moving
		/// lifts, so every lift on the line halts together.
		/// </summary>
		public void Update()
		{
			for (int i = 0; i < lift_.Count; i++) {
				if (!lift_[i].UpdateCheck()) return;
			}

			for (int i = 0; i < node_.Count; i++) {
				node_[i].Update();
			}
			
			for (int i = 0; i < lift_.Count; i++) {
				lift_[i].Update();
			}
		}
		
		public void UpdateRunningCost(Map map)
		{
			float runningCost = GetRunningCost();
			// Adding 0.5 before the int cast rounds to the nearest whole number for non-negative
			// costs: a cost of 80 gives 80/24 + 0.5 = 3.83, which adds 3.
			float v = ((runningCost) / 24f) + 0.5f;
			map.liftRunningCost_ += (int)v;
		}
		
		public LiftModel GetModel()
		{
			return apdat_.liftModelList_[modelID_];
		}
		
		/// <summary>
		/// Rebuilds the route and the lifts from scratch. A forward pass over the nodes (start to
		/// end) adds each node's point 0, and a backward pass (end to start) adds each node's point
		/// 3, closing the loop. Rows of states 0 and 1 mark the two legs and swap when the set is
		/// reversed. Finally, every new lift is pointed at its next record.
		/// </summary>
		public void UpdateLiftRoot()
		{
			liftRoot_ = new List<int[]>();
			lift_ = new List<Lift>();
			bool rev = node_[0].standDir_ != 1;
			for (int i = 0; i < node_.Count; i++) {
				int num = i;
				// GetWirePos returns the same buffer on every call for a node, so x1 and y1 are
				// copied out before that node is asked again further down.
				int[][] posArr = node_[num].GetWirePos(false);
				int x1 = posArr[0][0];
				int y1 = posArr[0][1];
				
				if (rev) {
					AddLiftRoot(node_[num], x1, y1, 1, 0);
				} else {
					// On an unreversed set, the end node's first forward point is where the lift
					// is told that getting off comes next.
					AddLiftRoot(node_[num], x1, y1, 0, (num == node_.Count - 1) ? Lift.TIMING_GET_OFF_SOON : Lift.TIMING_NONE);
				}
				
				if (node_[num].type_ == Node.TYPE_END || node_[num].type_ == Node.TYPE_END_2) {
					Node node = node_[num];
					int ofx = node.x_;
					int ofy = node.y_;
					int offCoverSebID = -1;
					if (node.type_ == Node.TYPE_END_2) {
						offCoverSebID = (node.standDir_ != 1) ? 20 : 22;
					} else {
						offCoverSebID = (node.standDir_ == 1) ? 9 : 10;
					}
					
					// End nodes add the cover sprite's layers from index 6 onward as route points,
					// with each layer's field 2 used as the timing code.
					int[][] arr = apdat_.resLift_.seb[offCoverSebID].GetSprites(0);
					int offset = (apdat_.resLift_.seb[offCoverSebID].IsFlipHorizontal()) ? 60 : 0;
					
					for (int xx = 6; xx < arr.Length; xx++) {
						int[] obj = arr[xx];
						if (0 < offset) {
							// With a flipped sprite, the layers are read in mirrored order: for 12
							// layers, xx 6 reads layer 11 and xx 11 reads layer 6. The shift of 60
							// applies to the x position only, while the state test still uses xx.
							obj = arr[arr.Length - 1 - (xx - 6)];
						}
						int xx1 = node.x_ + obj[6] + offset;
						int yy1 = node.y_ + obj[7];
						if (rev) {
							AddLiftRoot(node_[num], xx1, yy1, (xx >= 10) ? 0 : 1, obj[2]);
						} else {
							AddLiftRoot(node_[num], xx1, yy1, (xx < 10) ? 0 : 1, obj[2]);
						}
						if (xx == 8) {
							// One lift is placed at the point taken at layer index 8, and its
							// index_ is that point's record.
							lift_.Add(new Lift(this, xx1, yy1, liftRoot_.Count - 1));
						}
					}
				} else if (node_[num].type_ != Node.TYPE_START) {
					// Each shaft spawns a lift on its own entry point before its exit point is
					// added.
					lift_.Add(new Lift(this, x1, y1, liftRoot_.Count - 1));
					
					posArr = node_[num].GetWirePos(true);
					int x2 = posArr[0][0];
					int y2 = posArr[0][1];
					if (rev) {
						AddLiftRoot(node_[num], x2, y2, 1, 0);
					} else {
						AddLiftRoot(node_[num], x2, y2, 0, 0);
					}
				}
			}
			
			// Return leg: point 3 of each node, walked from the end node back to the start node.
			for (int ii = node_.Count - 1; 0 <= ii; ii--) {
				bool s = node_[ii].type_ == Node.TYPE_SHAFT;
				int[][] posArr = node_[ii].GetWirePos(true);
				int x3 = posArr[3][0];
				int y3 = posArr[3][1];
				
				if (rev) {
					AddLiftRoot(node_[ii], x3, y3, 0, (ii == node_.Count - 1) ? Lift.TIMING_GET_OFF_SOON : Lift.TIMING_NONE);
				} else {
					AddLiftRoot(node_[ii], x3, y3, 1, 0);
				}
				if (node_[ii].type_ == Node.TYPE_END) {
				} else if (node_[ii].type_ == Node.TYPE_START) {
					Node node = node_[ii];
					int ofx = node.x_;
					int ofy = node.y_;
					int offCoverSebID = (node.standDir_ == 1) ? 13 : 14;
					int[][] arr = apdat_.resLift_.seb[offCoverSebID].GetSprites(0);
					int offset = (apdat_.resLift_.seb[offCoverSebID].IsFlipHorizontal()) ? 60 : 0;
					
					// The start node's cover layers are walked from the last layer down to layer
					// 6, the mirror of the end-node walk.
					for (int xx = arr.Length - 1; 6 <= xx; xx--) {
						int[] obj = arr[xx];
						if (0 < offset) {
							obj = arr[arr.Length - 1 - (xx - 6)];
						}
						int xx1 = node.x_ + obj[6] + offset;
						int yy1 = node.y_ + obj[7];
						
						if (rev) {
							// Because xx never drops below 6, a reversed set always gets state 1
							// here, and an unreversed set gets state 0 only for layer 6.
							AddLiftRoot(node_[ii], xx1, yy1, (6 > xx) ? 0 : 1, obj[2]);
						} else {
							AddLiftRoot(node_[ii], xx1, yy1, (6 >= xx) ? 0 : 1, obj[2]);
						}
						if (xx == 8) {
							lift_.Add(new Lift(this, xx1, yy1, liftRoot_.Count - 1));
						}
					}
				} else {
					posArr = node_[ii].GetWirePos(false);
					int x5 = posArr[3][0];
					int y5 = posArr[3][1];
					if (rev) {
						AddLiftRoot(node_[ii], x5, y5, 0, 0);
					} else {
						AddLiftRoot(node_[ii], x5, y5, 1, 0);
					}
				}
				// Shafts also spawn a lift on the return leg, at the last point just added.
				if (s) {
					posArr = node_[ii].GetWirePos(false);
					int x6 = posArr[3][0];
					int y6 = posArr[3][1];
					lift_.Add(new Lift(this, x6, y6, liftRoot_.Count - 1));
				}
			}
			
			// Lifts are only oriented after the route is complete, because SetDir reads the record
			// that follows each lift's index.
			for (int iii = 0; iii < lift_.Count; iii++) {
				lift_[iii].SetDir();
			}
		}

		/// <summary>
		/// Record layout: [x, y, state, timing, node type]; Lift compares field 4 of neighbouring
		/// records to detect where the route enters or leaves a shaft.
		/// </summary>
		private void AddLiftRoot(Node node, int x, int y, int state, int timing = 0)
		{
			liftRoot_.Add(new int[]{
				x, y, state, timing, node.type_
			});
		}

		/// <summary>
		/// Draws each span between consecutive nodes: the back points of node i are joined to the
		/// front points of node i+1. The two buffers belong to different nodes, so they do not
		/// overwrite each other.
		/// </summary>
		public void DrawWire(Graphics g, int ofsX, int ofsY, int bx, int by, int bw, int bh)
		{
			for (int i = 0; i < node_.Count - 1; i++) {
				int[][] posArr1 = node_[i + 0].GetWirePos(true, ofsX, ofsY);
				int[][] posArr2 = node_[i + 1].GetWirePos(false, ofsX, ofsY);
				
				// Points come in pairs: j = 0 and 2 are drawn as black lines, and j+1 as grey
				// lines.
				for (int j = 0; j < posArr1.Length; j += 2) {
					int[] pos1 = posArr1[j];
					int[] pos2 = posArr2[j];
					
					bool isCol1 = KairoMath.CheckHitPointRect(pos1[0], pos1[1], bx, by, bw, bh);
					bool isCol2 = KairoMath.CheckHitPointRect(pos2[0], pos2[1], bx, by, bw, bh);
					// A span is drawn only when at least one black endpoint lies inside the
					// rectangle; the grey line shares the same test.
					if (!isCol1 && !isCol2) continue;
					
					g.SetColor(0, 0, 0);
					g.DrawLine(pos1[0], pos1[1], pos2[0], pos2[1], 1f);
					
					pos1 = posArr1[j + 1];
					pos2 = posArr2[j + 1];
					g.SetColor(162, 162, 162);
					g.DrawLine(pos1[0], pos1[1], pos2[0], pos2[1], 1f);
				}
			}
		}

		/// <summary>
		/// Draws the start and end covers, skipping shafts, and tints each one with a blend mode
		/// that is popped after the draw.
		/// </summary>
		public void DrawCover(Graphics g, int ofsX, int ofsY)
		{
			if (MyConfig.GONDOLACHECK) {
				return;
			}
			for (int i = 0; i < node_.Count; i++) {
				Node node = node_[i];
				if (node.type_ == Node.TYPE_SHAFT) continue;
				LiftModel model = GetModel();
				
				int coverSebID = -1;
				if (node.type_ == Node.TYPE_START) {
					coverSebID = (node.standDir_ == 1) ? model.landingCoverSeb_ : model.landingCoverSebU_;
				} else if (node.IsTypeEnd()) {
					coverSebID = (node.standDir_ == 1) ? model.getOffCoverSeb_ : model.getOffCoverSebU_;
				}
				
				if (coverSebID < 0) continue;
				
				bool lightFlag = false;
				int ud = 0;
				// While the build command targets this node's chip, frames 0 to 4 lift the cover
				// by 1, 5, 6, 5 and 1 pixels for a short bounce, and the tint pulses with the
				// frame.
				if (apdat_.frmGame_.buildCommand_ != null && apdat_.frmGame_.buildCommand_.CheckObject(node.parent_)) {
					if (apdat_.frmGame_.buildCommand_.frame_ == 0) {
						ud -= 1;
					}
					if (apdat_.frmGame_.buildCommand_.frame_ == 1) {
						ud -= 5;
					}
					if (apdat_.frmGame_.buildCommand_.frame_ == 2) {
						ud -= 6;
					}
					if (apdat_.frmGame_.buildCommand_.frame_ == 3) {
						ud -= 5;
					}
					if (apdat_.frmGame_.buildCommand_.frame_ == 4) {
						ud -= 1;
					}
					int v = 127 + (int)(64 * (Lib.Sin(15 * apdat_.frmGame_.buildCommand_.frame_) + 1));
					g.PushBlendMode(2, v, v, v, 255);
					lightFlag = true;
				} else {
					if (node.parent_ != null) {
						// Otherwise the cover is tinted with the map light colour at the node's
						// cell, scaled from 0..1 to 0..255.
						UnityEngine.Color col = node.parent_.map_.lightMap_[node.parent_.ay_][node.parent_.ax_];
						g.PushBlendMode(2, (int)(col.r * 255), (int)(col.g * 255), (int)(col.b * 255), 255);
						lightFlag = true;
					}
				}
				
				int ofs = (apdat_.resLift_.seb[coverSebID].IsFlipHorizontal()) ? 60 : 0;
				apdat_.resLift_.DrawSeb(g, node.x_ + ofsX + ofs, node.y_ + ofsY + ud, coverSebID, 0, apdat_.resLift_.seb[coverSebID].GetLayersNum() - 2);
				
				if (lightFlag) {
					g.PopBlendMode();
				}
			}
		}

		/// <summary>
		/// Sets each shaft's head tilt from the directions of its neighbours. prevNode reads
		/// set[i-1], so a shaft may not be at index 0, which UnPack ensures by making index 0 the
		/// start.
		/// </summary>
		public void AdjustShaftHead()
		{
			List<Node> set = node_;
			for (int i = 0; i < node_.Count; i++) {
				Node node = set[i];
				if (node.type_ != Node.TYPE_SHAFT) continue;
				
				Node nextNode = (i + 1 < set.Count) ? set[i + 1] : null;
				Node prevNode = set[i - 1];
				if (nextNode != null && prevNode != null) {
					int[] prevBox = GetShaftHeadPow(node, prevNode);
					int[] nextBox = GetShaftHeadPow(nextNode, node);
					
					int prevDir = prevBox[0];
					int prevPow = prevBox[1];
					int nextDir = nextBox[0];
					int nextPow = nextBox[1];
					
					int w = 0;
					int q = 1;
					if (prevPow != 0 || nextPow != 0) {
						if (prevDir == 3) prevPow = -prevPow;
						if (nextDir == 3) nextPow = -nextPow;
						
						// The signed strengths are averaged with truncation toward zero. For
						// example, (dir 1, 2) and (dir 3, 1) give (2 + -1)/2 = 0, so no tilt; (1,
						// 2) and (1, 1) give 3/2 = 1, a low tilt toward dir 1.
						w = (prevPow + nextPow) / 2;
						if (w < 0) {
							q = 3;
							w = -w;
						}
						if (2 < w) w = 2;
					}
					
					SetShaftHeadDir(node, new int[]{
						q, System.Math.Abs(w)
					});
					
				} else if (prevNode != null) {
					int[] prevBox = GetShaftHeadPow(node, prevNode);
					SetShaftHeadDir(node, prevBox);
				}
			}
		}
		
		/**
		 * 向きによって、1 3のいずれか + 高低ベクトル
		 */
		private static int[] GetShaftHeadPow(Node node, Node target)
		{
			// The vector runs from target to node and is normalised. p is its horizontal share in
			// percent: a mostly horizontal span (p >= 70) gives strength 2, a moderate one (p >=
			// 37) gives 1, and a near-vertical one gives 0.
			float vx = node.x_ - target.x_;
			float vy = node.y_ - target.y_;
			float d = (float)System.Math.Sqrt(vx * vx + vy * vy);
			vx /= d;
			vy /= d;
			int p = (int)System.Math.Abs(vx * 100);
			int uu = 0;
			if (70 <= p) {
				uu = 2;
			} else if (37 <= p) {
				uu = 1;
			}
			return new int[]{
				(vx < 0) ? 3 : 1, uu
			};
		}
		
		/// <summary>
		/// Maps direction and strength onto shaftDir_ 0 to 4: 0 for no tilt, 1 and 2 for dir 3 low
		/// and high, 3 and 4 for dir 1 low and high. shaftDir_ then selects the sprite frame in
		/// GetWirePos and the image cell in DrawShaftHead.
		/// </summary>
		private static void SetShaftHeadDir(Node node, int[] info)
		{
			int dir = info[0];
			int salt = info[1];
			
			if (salt == Node.SHAFT_POW_NONE) {
				node.shaftDir_ = 0;
			} else if (dir == 3) {
				if (salt == Node.SHAFT_POW_LOW) node.shaftDir_ = 1;
				if (salt == Node.SHAFT_POW_HIGH) node.shaftDir_ = 2;
			} else {
				if (salt == Node.SHAFT_POW_LOW) node.shaftDir_ = 3;
				if (salt == Node.SHAFT_POW_HIGH) node.shaftDir_ = 4;
			}
		}

		/// <summary>
		/// Each entry is [cell x, cell y, stand direction]; the first becomes the start, the last
		/// the end and the rest shafts. A single entry yields only a start node. Every node is
		/// installed as its chip's building. lift_ and liftRoot_ stay empty until UpdateLiftRoot
		/// builds them.
		/// </summary>
		public static LiftSet UnPack(Map map, string str)
		{
			StringArrayStream str2 = new StringArrayStream(str);
			int[][] posArr = str2.GetDoubleArray();
			LiftSet ret = new LiftSet(map);
			
			for (int i = 0; i < posArr.Length; i++) {
				MapChip cell = map.mapchips_[posArr[i][1]][posArr[i][0]];
				ret.node_.Add(new Node(cell, ret));
				Node node = ret.node_[ret.node_.Count - 1];
				node.standDir_ = (sbyte)posArr[i][2];
				if (i == 0) {
					node.type_ = Node.TYPE_START;
				} else if (i == posArr.Length - 1) {
					node.type_ = Node.TYPE_END;
				} else {
					node.type_ = Node.TYPE_SHAFT;
				}
				cell.building_ = node;
				cell.building_.SetArea(map);
			}
			return ret;
		}

		/// <summary>
		/// Field order is id, model, nodes (x, y, type, stand byte), lifts, route records and speed
		/// level; Load reads them back in exactly this order.
		/// </summary>
		public void Save(OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteInt(os, id_);
			kairo.unity.util.StreamUtil.WriteInt(os, modelID_);
			
			kairo.unity.util.StreamUtil.WriteInt(os, node_.Count);
			for (int i = 0; i < node_.Count; i++) {
				kairo.unity.util.StreamUtil.WriteInt(os, node_[i].parent_.ax_);
				kairo.unity.util.StreamUtil.WriteInt(os, node_[i].parent_.ay_);
				kairo.unity.util.StreamUtil.WriteInt(os, node_[i].type_);
				kairo.unity.util.StreamUtil.WriteByte(os, node_[i].standDir_);
			}
			
			kairo.unity.util.StreamUtil.WriteInt(os, lift_.Count);
			for (int i = 0; i < lift_.Count; i++) {
				lift_[i].Save(os);
			}
			
			kairo.unity.util.StreamUtil.WriteInt(os, liftRoot_.Count);
			for (int i = 0; i < liftRoot_.Count; i++) {
				Lib.WriteIntArray(os, liftRoot_[i]);
			}
			
			kairo.unity.util.StreamUtil.WriteInt(os, speedLevel_);
		}

		/// <summary>
		/// Nodes are re-attached to their chips here, while each lift's passengers stay as indices
		/// until LoadFinal runs.
		/// </summary>
		public void Load(InputStream ism, Map map)
		{
			id_ = kairo.unity.util.StreamUtil.ReadInt(ism);
			modelID_ = kairo.unity.util.StreamUtil.ReadInt(ism);
			
			node_ = new List<LiftSet.Node>();
			int nodeNum = kairo.unity.util.StreamUtil.ReadInt(ism);
			for (int i = 0; i < nodeNum; i++) {
				int ax = kairo.unity.util.StreamUtil.ReadInt(ism);
				int ay = kairo.unity.util.StreamUtil.ReadInt(ism);
				MapChip cell = map.mapchips_[ay][ax];
				node_.Add(new LiftSet.Node(cell, this));
				Node node = node_[node_.Count - 1];
				node.type_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				node.standDir_ = kairo.unity.util.StreamUtil.ReadByte(ism);
				
				cell.building_ = node;
				cell.building_.SetArea(map);
			}
			
			lift_ = new List<Lift>();
			nodeNum = kairo.unity.util.StreamUtil.ReadInt(ism);
			for (int i = 0; i < nodeNum; i++) {
				Lift lift = new Lift(this, 0, 0, 0);
				lift.Load(ism);
				lift_.Add(lift);
			}
			
			liftRoot_ = new List<int[]>();
			nodeNum = kairo.unity.util.StreamUtil.ReadInt(ism);
			for (int i = 0; i < nodeNum; i++) {
				liftRoot_.Add(Lib.ReadIntArray(ism));
			}

			speedLevel_ = kairo.unity.util.StreamUtil.ReadInt(ism);
		}

		/// <summary>
		/// Runs after loading, once the global human list is filled, so that the saved passenger
		/// indices can be resolved.
		/// </summary>
		public void LoadFinal()
		{
			for (int i = 0; i < lift_.Count; i++) {
				lift_[i].LoadFinal();
			}
		}
		
		/// <summary>
		/// The HumanBase hooks are left empty. This car is driven by UpdateCheck and Update from
		/// LiftSet.Update and drawn through Draw(Graphics, int, int).
		/// </summary>
		public class Lift : HumanBase
		{
			public const int STATE_RISE = 0;
			public const int STATE_DOWN = 1;
			public const int TIMING_NONE = 0;
			public const int TIMING_GET_OFF = 3;
			public const int TIMING_RIDE = 2;
			public const int TIMING_MOVE = 1;
			public const int TIMING_GET_OFF_SOON = 4;
			
			private static AppData apdat_;
			private LiftSet parent_;
			public List<HumanCustomer> humans_ = new List<HumanCustomer>();
			/// <summary>
			/// int.MaxValue is a sentinel: the first Lift constructed reads the height from field 5
			/// of sprite layer 0 in frame 0 of seb 0, and all lifts share it afterwards.
			/// </summary>
			public static int HEIGHT = int.MaxValue;
			
			public static int DEF_HEIGHT = int.MaxValue;
			public bool rise_;
			public float x_;
			public float y_;
			public float vx_;
			public float vy_;
			public int index_;
			public int dir_;

			public Lift(LiftSet parent, float x = 0, float y = 0, int index = 0)
			{
				parent_ = parent;
				x_ = x;
				y_ = y;
				index_ = index;
				apdat_ = AppData.GetInstance();
				if (HEIGHT == int.MaxValue) {
					int[] arr = apdat_.resLift_.seb[0].GetSprite(0, 0);
					HEIGHT = arr[5];
				}
			}
			
			public override void Control(int index){}
			
			internal override bool Script(int index){
				return true;
			}
			
			public override bool Update(int index){
				return true;
			}
			public override void Draw(Graphics g, float px, float py)
			{
			}
			
			public override void DrawOpt(Graphics g, float ofX, float ofY){}
			
			public override void RegistZSort(MapBase map, int index, int ofX, int ofY){}
			
			internal override int[] GetDrawInfo(){
				return drawInfoTmp_;
			}
			
			internal override int ConvMoveType(){
				return moveState_;
			}
			
			public override void DeserializeFinal()
			{
			}
			
			/// <summary>
			/// Reversed sets use the model's alternate sprite.
			/// </summary>
			public int GetSebID()
			{
				LiftModel model = parent_.GetModel();
				return (parent_.Reverse()) ? model.sebU_ : model.seb_;
			}
			
			/// <summary>
			/// Returns the y value used for depth sorting: the car's offset is scaled by the height
			/// ratio, and when the car is not a shadow and is heading into a shaft from another
			/// node type, up to 30 extra pixels are added that fade to zero on arrival.
			/// </summary>
			public int GetDepthY(bool shadow)
			{
				LiftModel model = parent_.GetModel();
				int gondY = apdat_.resLift_.seb[GetSebID()].GetSprite(dir_, 0)[7] - model.height_;
				float ratio = GetHeightRatio(0.4f);
				int v = (int)((HEIGHT + gondY) * ratio);
				
				if (!shadow) {
					int[] root = parent_.liftRoot_[index_];
					int[] next = GetNextRoot();
					if (root[4] != next[4] && next[4] == Node.TYPE_SHAFT) {
						// 補正
						float ratio2 = (1f - GetNextRootRatio());
						v = v + (int)(30 * ratio2);
					}
				}
				return (int)(y_ + v);
			}
			
			/**
			 * 十分近づいたら、終端だとfalseを返す
			 */
			public bool UpdateCheck()
			{
				// Only checks arrival; this sets velocity through MoveBase but does not change x_
				// or y_. False means a boarding point has been reached while a passenger is not
				// yet in RIDE_WAIT.
				int nextIndex = GetNextIndex();
				int[] root = GetNextRoot();
				if (MoveBase(root[0], root[1], parent_.GetSpeed())) {
					// 終端だったら、処理が終わるまで先へ進めない
					if (root[3] == Lift.TIMING_RIDE) {
						for (int i = 0; i < humans_.Count; i++) {
							HumanCustomer human = humans_[i];
							if (human.liftState_ != HumanCustomer.LIFT_STATE_RIDE_WAIT) {
								return false;
							}
						}
					}
				}
				return true;
			}
			
			/// <summary>
			/// Loops so that, after reaching a point whose action succeeds, the lift advances
			/// index_ and starts toward the next point in the same tick. A refused action leaves it
			/// parked at that point for the tick.
			/// </summary>
			public void Update()
			{
				LiftModel model = parent_.GetModel();
				bool f = false;
				for (;;) {
					vx_ = 0f;
					vy_ = 0f;
					int nextIndex = GetNextIndex();
					int[] root = GetNextRoot();
					if (MoveBase(root[0], root[1], parent_.GetSpeed())) {
						f = true;
						// 到着時の処理
						if (ArriveScript(root[3])) {
							index_ = nextIndex;
							SetDir();
							continue;
						} else {
							break;
						}
					}
					
					x_ += vx_;
					y_ += vy_;
					
					drawX_ = (int)x_;
					// Riding passengers receive the same delta as the car, so they stay in their
					// seats; f is set only when the car reached a point during this tick.
					drawY_ = (int)y_ + model.height_ * 2 / 3;
					for (int i = 0; i < humans_.Count; i++) {
						HumanCustomer human = humans_[i];
						if (human.liftState_ == HumanCustomer.LIFT_STATE_RIDE) {
							human.x_ += vx_;
							human.y_ += vy_;
							if (f) human.SetFukidashiRnd(BalloonData.LIFT_RIDE_NOW, 5);
						}
					}
					break;
				}
			}
			
			/**
			 * 到着したポイントの行動
			 */
			private bool ArriveScript(int timing)
			{
				// The timing code comes from field 3 of the reached record. Codes without a
				// branch, such as TIMING_GET_OFF_SOON, do nothing and let the lift continue.
				if (timing == TIMING_NONE) {
					
				} else if (timing == TIMING_MOVE) {
					// Boards at most carryNum_ customers in queue order, each sent to a spot near
					// the cell centre of the set's first chip, offset by half the building's size.
					List<HumanCustomer> queueTmp = GetWaitCustomer();
					LiftModel model = parent_.GetModel();
					HumanCustomer pack = null;
					for (int i = 0; i < queueTmp.Count && i < model.carryNum_; i ++) {
						HumanCustomer human = queueTmp[i];
						pack = human;
						
						MapChip parent = parent_.parent_;
						int airPX = parent.ax_ - parent.building_.width_ / 2;
						int airPY = parent.ay_ - parent.building_.height_ / 2;
						int[] point = apdat_.player_.map_.GetCellCenter(airPX, airPY);
						human.liftQueueIndex_ = -1;
						// The customer's first script entry, the queue wait, is dropped before the
						// ride command is added.
						human.script_.RemoveElementAt(0);
						human.AddCommandLiftRide(point[0] + 6 + 2, point[1] - 3 + 1);
						human.SetFukidashiRnd(BalloonData.LIFT_RIDE, 20);
						
						humans_.Add(human);
					}
					
					// pack is the last customer boarded; with nobody boarded it stays null, and
					// PackHuman does nothing.
					PackHuman(pack);
					
				} else if (timing == TIMING_RIDE) {
					// Every passenger must be in RIDE_WAIT before any of them is seated; otherwise
					// the lift holds here. Seats are taken in list order through GetRidePos.
					for (int i = 0; i < humans_.Count; i++) {
						HumanCustomer human = humans_[i];
						if (human.liftState_ != HumanCustomer.LIFT_STATE_RIDE_WAIT) {
							return false;
						}
					}
					for (int i = 0; i < humans_.Count; i++) {
						HumanCustomer human = humans_[i];
						human.hide_ = 0;
						human.liftState_ = HumanCustomer.LIFT_STATE_RIDE;
						human.SetPosition(GetRidePos(i), human.dir_);
					}
					
				} else if (timing == TIMING_GET_OFF) {
					
					// Everyone leaves at once and the car is emptied.
					for (int i = humans_.Count - 1; 0 <= i; i--) {
						HumanCustomer human = humans_[i];
						human.LiftGetOff();
					}
					humans_.Clear();
				}
				return true;
			}
			
			/// <summary>
			/// Re-numbers the customers still queued for the same lift cell and id. Boarded
			/// customers were given index -1, so they are excluded; for example, indices 0 to 4
			/// with two boarded become 0, 1 and 2.
			/// </summary>
			private void PackHuman(HumanCustomer pack)
			{
				if (pack == null) return;
				List<HumanCustomer> set = new List<HumanCustomer>();
				var vec = apdat_.humans_[0];
				for (int i = 0; i < vec.Size(); i++) {
					HumanCustomer human = (HumanCustomer)vec.ElementAt(i);
					if (human.map_ != pack.map_) continue;
					if (human.liftAx_ != pack.liftAx_) continue;
					if (human.liftAy_ != pack.liftAy_) continue;
					if (human.liftID_ != pack.liftID_) continue;
					if (human.GetFirstScriptID() != HumanCustomer.SCR_LIFTS_QUEUE) continue;
					if (human.liftQueueIndex_ == -1) continue;
					set.Add(human);
				}
				
				// Exchange sort: each pass moves the smallest remaining liftQueueIndex_ to
				// position i, giving ascending order.
				for (int i = 0; i < set.Count - 1; i++) {
					for (int j = set.Count - 1; i < j; j--) {
						HumanCustomer a = set[i];
						HumanCustomer b = set[j];
						if (a.liftQueueIndex_ > b.liftQueueIndex_) {
							set[i] = b;
							set[j] = a;
						}
					}
				}
				
				for (int i = 0; i < set.Count; i++) {
					HumanCustomer human = set[i];
					int[] script = human.GetFirstScript();
					human.liftQueueIndex_ = i;
					int[] waitPos = human.GetLiftsQueuePosition(human.liftQueueIndex_);
					// A customer left without a queue position is sent home; the others walk to
					// their new spot with script field 1 set to 1.
					if (waitPos == null) {
						
						human.ForceGoHome(0);
						
					} else {
						script[1] = 1;
						human.AddSubMove(waitPos[0], waitPos[1]);
					}
				}
			}
			
			/// <summary>
			/// Seats are the layers of frame dir_ whose field 1 is -9. The index wraps, so with 3
			/// seats, index 4 takes seat 1. The frame needs at least one such layer.
			/// </summary>
			public int[] GetRidePos(int index)
			{
				int[][] arr = apdat_.resLift_.seb[GetSebID()].GetSprites(dir_);
				List<int[]> retArray = new List<int[]>();
				for (int i = 0; i < arr.Length; i++) {
					int[] obj = arr[i];
					if (obj[1] != -9) continue;
					retArray.Add(new int[]{
						obj[6] + (int)x_, obj[7] + (int)y_
					});
				}
				return retArray[index % retArray.Count];
			}
			
			/// <summary>
			/// Only customers queued on this set whose queue script has field 1 equal to 2 are
			/// offered a seat; PackHuman writes 1 there, so a moved customer is skipped until that
			/// field is 2 again.
			/// </summary>
			private List<HumanCustomer> GetWaitCustomer()
			{
				List<HumanCustomer> ret = new List<HumanCustomer>();
				for (int i = 0; i < apdat_.humans_[0].Size(); i++) {
					HumanCustomer human = (HumanCustomer)apdat_.humans_[0].ElementAt(i);
					if (human.GetQueueLifts() != parent_) continue;
					if (human.GetFirstScriptID() != HumanCustomer.SCR_LIFTS_QUEUE) continue;
					int[] script = human.GetFirstScript();
					if (script[1] == 2) {
						ret.Add(human);
					}
				}
				
				// キュー番号で小さい順にソート
				for (int i = 0; i < ret.Count - 1; i++) {
					for (int j = ret.Count - 1; i < j; j--) {
						HumanCustomer a = ret[i];
						HumanCustomer b = ret[j];
						if (a.liftQueueIndex_ > b.liftQueueIndex_) {
							ret[i] = b;
							ret[j] = a;
						}
					}
				}
				
				return ret;
			}

			/// <summary>
			/// Picks the frame from the direction toward the next point. A horizontal share of 70%
			/// or more gives a side frame, otherwise a vertical one. State 0 uses frames 0 to 2 and
			/// state 1 frames 3 to 5, with left and right in opposite order (1 and 2 versus 5 and
			/// 4).
			/// </summary>
			public void SetDir()
			{
				int[] root = GetNextRoot();
				float vx = root[0] - x_;
				float vy = root[1] - y_;
				float d = (float)System.Math.Sqrt(vx * vx + vy * vy);
				vx /= d;
				vy /= d;
				int p = (int)System.Math.Abs(vx * 100);
				if (root[2] == 0) {
					// 挿し込み
					if (70 <= p) {
						if (vx < 0) {
							dir_ = 1;
						} else {
							dir_ = 2;
						}
					} else {
						dir_ = 0;
					}
				} else {
					if (70 <= p) {
						if (vx < 0) {
							dir_ = 5;
						} else {
							dir_ = 4;
						}
					} else {
						dir_ = 3;
					}
				}
			}

			/// <summary>
			/// Cached step for the current goal, so the step direction is worked out once per goal
			/// and speed rather than every tick.
			/// </summary>
			private float oldRapid_;
			private float oldVx_;
			private float oldVy_;
			private float oldGoalX_;
			private float oldGoalY_;
			/// <summary>
			/// Sets vx_ and vy_ for one step toward (x, y) and returns true once within 0.5 pixels.
			/// Example: a goal 10 pixels away at speed 2.7875 takes three cached full steps, then
			/// one step of the remaining 1.6375, and reports arrival on the following call.
			/// </summary>
			public bool MoveBase(float x, float y, float rapid)
			{
				// Goals are compared after truncation to int, so a sub-pixel change of goal keeps
				// the cached step.
				if ((int)oldGoalX_ != (int)x || (int)oldGoalY_ != (int)y) {
					oldGoalX_ = x;
					oldGoalY_ = y;
					oldRapid_ = 0;
				}
				float vx = x - x_;
				float vy = y - y_;
				// A negative speed jumps straight to the goal.
				if (rapid < 0) {
					x_ = x;
					y_ = y;
					return true;
				}
				
				float d2 = vx * vx + vy * vy;
				if (d2 < 0.5f * 0.5f) {
					oldRapid_ = 0;
					return true;
				} else if (rapid * rapid < d2) {
					if (oldRapid_ != rapid) {
						oldRapid_ = rapid;
						// 最初とは異なる速度だったらのみ計算
						float d = (float)System.Math.Sqrt(d2);
						oldVx_ = vx * rapid / d;
						oldVy_ = vy * rapid / d;
					}
					vx_ = oldVx_;
					vy_ = oldVy_;
				} else {
					oldRapid_ = 0;
					float d = (float)System.Math.Sqrt(d2);
					// On the last step the speed is cut to the remaining distance, so the step
					// lands on the goal instead of overshooting.
					if (d < rapid && 0 <= kairo.unity.m3d4.util3d.FastMath.FloatToInnerInt(d2)) {
						rapid = d;
					}
					vx_ = (vx * rapid / d);
					vy_ = (vy * rapid / d);
				}
				
				return false;
			}
			
			/// <summary>
			/// Draws the car with any riding passengers, then an elliptical shadow below it.
			/// </summary>
			public void Draw(Graphics g, int ofx, int ofy)
			{
				int c = (int)(x_ + ofx);
				int ly = (int)(y_ + ofy);
				
				// For model type 1, nothing is drawn while neither the current nor the next route
				// point belongs to a shaft.
				bool shadowOnly = parent_.liftRoot_[index_][4] != Node.TYPE_SHAFT;
				
				if (GetNextRoot()[4] == Node.TYPE_SHAFT) {
					shadowOnly = false;
				}
				
				LiftModel model = parent_.GetModel();
				shadowOnly = model.type_ == 1 && shadowOnly;
				if (shadowOnly) return;
				
				// Seat layers (-9, model type 0) draw the passenger whose index is in field 2.
				// Once someone has been drawn, image layers after the first one drawn are skipped.
				if (0 < humans_.Count) {
					int[][] arr = apdat_.resLift_.seb[GetSebID()].GetSprites(dir_);
					int ridingNum = 0;
					int b = 0;
					for (int i = 0; i < arr.Length; i++) {
						int[] obj = arr[i];
						if (obj[1] == -9 && model.type_ == 0) {
							if (obj[2] < humans_.Count) {
								HumanCustomer human = humans_[obj[2]];
								if (human.liftState_ == HumanCustomer.LIFT_STATE_RIDE) {
									int nextIndex = (index_ + 1) % parent_.liftRoot_.Count;
									int[] nextRoot = parent_.liftRoot_[nextIndex];
									
									human.DrawLiftRide(g, obj[6] + x_ + ofx, obj[7] + y_ + ofy, this);
									ridingNum++;
								}
							}
						} else if (0 <= obj[1]) {
							if (0 < ridingNum && 0 < b) continue;
							if (!shadowOnly) {
								Lib.DrawSprite(g, apdat_.resLift_, obj, x_ + ofx, y_ + ofy, 1f);
							}
							b++;
						}
					}
				} else {
					if (!shadowOnly) {
						apdat_.resLift_.DrawSeb(g, c, ly, GetSebID(), dir_);
					}
				}
				
				// The shadow width scales with the height ratio. The vertical offset is 60 times
				// the ratio, at least 40, and the alpha is 160 times (1 - ratio), at least 32; for
				// example, a ratio of 0.4 gives offset 40 and alpha 96.
				float heightRatio = GetHeightRatio(0.4f);
				int shadowW = apdat_.resLift_.seb[GetSebID()].GetBoundingRect()[2] / 2;
				shadowW = (int)(shadowW * heightRatio);
				int shadowH = (int)(60 * heightRatio);
				if (shadowH < 40) shadowH = 40;
				
				int alpha = (int)(160 * (1 - heightRatio));
				if (alpha < 32) alpha = 32;
				
				int[] rgb = apdat_.GetSeasonShadowColor();
				g.SetColor(rgb[0], rgb[1], rgb[2], alpha);
				g.FillArc(c - shadowW / 2, ly + shadowH, shadowW, shadowW / 2, 0, 360);
			}
			
			/// <summary>
			/// Height factor for the shadow and depth. On a segment into a shaft it grows with
			/// progress; out of a shaft it shrinks, with 0.7 as the floor toward an end node.
			/// Segments of one type use 0.6 at an end, min at a start and 1 otherwise. The result
			/// is never below min.
			/// </summary>
			private float GetHeightRatio(float min = 0.4f)
			{
				int[] root = parent_.liftRoot_[index_];
				int[] next = GetNextRoot();
				float ratio = 1f;
				if (root[4] != next[4]) {
					if (next[4] == Node.TYPE_SHAFT) {
						ratio = GetNextRootRatio();
					} else if (next[4] == Node.TYPE_END) {
						ratio = (1f - GetNextRootRatio());
						if (ratio < 0.7f) ratio = 0.7f;
					} else {
						ratio = (1f - GetNextRootRatio());
					}
				} else {
					if (root[4] == Node.TYPE_END) {
						ratio = 0.6f;
					} else if (root[4] == Node.TYPE_START) {
						ratio = min;
					}
				}
				if (ratio < min) ratio = min;
				return ratio;
			}
			
			/// <summary>
			/// Count is added before the modulo so that stepping backward from index 0 wraps: with
			/// 20 records, (0 - 1 + 20) % 20 = 19.
			/// </summary>
			public int GetNextIndex()
			{
				int v = 1;
				if (parent_.Reverse()) v = -1;
				return (index_ + v + parent_.liftRoot_.Count) % parent_.liftRoot_.Count;
			}

			public int GetNextRootTiming()
			{
				return GetNextRoot()[3];
			}

			public int GetRootTiming()
			{
				return parent_.liftRoot_[index_][3];
			}

			public int[] GetNextRoot()
			{
				int v = 1;
				if (parent_.Reverse()) v = -1;
				return parent_.liftRoot_[(index_ + v + parent_.liftRoot_.Count) % parent_.liftRoot_.Count];
			}
			
			/// <summary>
			/// Straight-line distance from the current record, divided by the segment length; this
			/// is not a projection onto the segment, so a car that drifts off the line can read
			/// slightly above 1.
			/// </summary>
			public float GetNextRootRatio()
			{
				// 現在が何パーセント進んだか
				int[] root = parent_.liftRoot_[index_];
				int[] next = GetNextRoot();
				
				float vx = next[0] - root[0];
				float vy = next[1] - root[1];
				float d = (float)System.Math.Sqrt(vx * vx + vy * vy);
				
				float cx = x_ - root[0];
				float cy = y_ - root[1];
				float cd = (float)System.Math.Sqrt(cx * cx + cy * cy);
				return cd / d;
			}

			/// <summary>
			/// Passengers are saved as their index in the global human list, and negative indices
			/// are skipped when LoadFinal resolves them.
			/// </summary>
			public override void Save(OutputStream os)
			{
				kairo.unity.util.StreamUtil.WriteBoolean(os, rise_);
				kairo.unity.util.StreamUtil.WriteFloat(os, x_);
				kairo.unity.util.StreamUtil.WriteFloat(os, y_);
				kairo.unity.util.StreamUtil.WriteFloat(os, vx_);
				kairo.unity.util.StreamUtil.WriteFloat(os, vy_);
				kairo.unity.util.StreamUtil.WriteInt(os, index_);
				kairo.unity.util.StreamUtil.WriteInt(os, dir_);
				
				kairo.unity.util.StreamUtil.WriteInt(os, humans_.Count);
				for (int i = 0; i < humans_.Count; i++) {
					kairo.unity.util.StreamUtil.WriteInt(os, apdat_.humans_[0].IndexOf(humans_[i]));
				}
			}

			public override void Load(InputStream ism)
			{
				rise_ = kairo.unity.util.StreamUtil.ReadBoolean(ism);
				x_ = kairo.unity.util.StreamUtil.ReadFloat(ism);
				y_ = kairo.unity.util.StreamUtil.ReadFloat(ism);
				vx_ = kairo.unity.util.StreamUtil.ReadFloat(ism);
				vy_ = kairo.unity.util.StreamUtil.ReadFloat(ism);
				index_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				dir_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				
				int num = kairo.unity.util.StreamUtil.ReadInt(ism);
				loadFinalHumanIndex_ = new List<int>();
				for (int i = 0; i < num; i++) {
					loadFinalHumanIndex_.Add(
						kairo.unity.util.StreamUtil.ReadInt(ism));
				}
			}
			
			public void LoadFinal()
			{
				humans_ = new List<HumanCustomer>();
				for (int i = 0; i < loadFinalHumanIndex_.Count; i++) {
					int index = loadFinalHumanIndex_[i];
					if (index < 0) continue;
					humans_.Add((HumanCustomer)apdat_.humans_[0].ElementAt(index));
				}
			}
			
			private List<int> loadFinalHumanIndex_;

		}

		/// <summary>
		/// Map building for one point of the line; type_ picks its model, sprite, footprint and
		/// wire points.
		/// </summary>
		public class Node : BuildBase
		{
			public const int TYPE_START = 0;
			
			/**
			 * シャフト
			 */
			public const int TYPE_SHAFT = 1;
			public const int TYPE_END = 2;
			public const int TYPE_END_2 = 3;
			
			public const int SHAFT_POW_NONE = 0;
			public const int SHAFT_POW_LOW = 1;
			public const int SHAFT_POW_HIGH = 2;

			public const int SHAFT_HEAD_LAYER = 2;

			public int type_;

			/// <summary>
			/// A value of 1 is the normal facing; any other value mirrors the node and, on the
			/// first node, reverses the whole set.
			/// </summary>
			public sbyte standDir_ = 1;
			
			public int frame_;
			public LiftSet liftSet_;
			public int shaftDir_;
			
			public Node(MapChip chip, LiftSet liftSet) : base(chip)
			{
				liftSet_ = liftSet;
			}

			public bool IsReverse(){
				return standDir_ != 1;
			}

			public bool IsTypeEnd()
			{
				return type_ == TYPE_END || type_ == TYPE_END_2;
			}

			/// <summary>
			/// The copy points at the same chip but belongs to newSet.
			/// </summary>
			public Node GetCopy(LiftSet newSet)
			{
				Node ret = new Node(parent_, newSet);
				ret.type_ = type_;
				ret.standDir_ = standDir_;
				ret.frame_ = frame_;
				ret.shaftDir_ = shaftDir_;
				return ret;
			}
			
			public bool IsDestruct()
			{
				return type_ != TYPE_SHAFT;
			}
	
			/// <summary>
			/// Start, end (both kinds) and shaft nodes use chip models 4, 5 and 3.
			/// </summary>
			public override ChipModel GetModel()
			{
				if (type_ == TYPE_START) {
					return apdat_.chipModelList_[4];
				} else if (type_ == TYPE_END || type_ == TYPE_END_2) {
					return apdat_.chipModelList_[5];
				} else {
					return apdat_.chipModelList_[3];
				}
			}
			
			public override Seb GetSeb()
			{
				ChipModel m = GetModel();
				ResourceManager r = m.GetResource();
				Seb s = null;
				if (type_ == TYPE_START) {
					int sebID = (standDir_ == 1) ? 3 : 4;
					s = r.seb[sebID];
				} else if (type_ == TYPE_END) {
					s = r.seb[m.GetSebID(standDir_)];
				} else if (type_ == TYPE_SHAFT) {
					s = r.seb[m.GetSebID(1)];
				} else if (type_ == TYPE_END_2) {
					int sebID = (standDir_ != 1) ? 19 : 21;
					s = apdat_.resLift_.seb[sebID];
				}
				return s;
			}
			
			/// <summary>
			/// Each sprite frame lasts GetFrameDiv ticks: level 0 holds a frame for 5 ticks and
			/// level 4 for 1 tick.
			/// </summary>
			public override int GetFrame()
			{
				return (frame_ / GetFrameDiv()) % GetSeb().GetMaxFrame();
			}
			
			/// <summary>
			/// frame_ wraps at frames times divisor, so it never grows without bound.
			/// </summary>
			public void Update()
			{
				frame_ = (frame_ + 1) % GetMaxFrame();
			}
			
			public int GetMaxFrame()
			{
				return GetSeb().GetMaxFrame() * GetFrameDiv();
			}
			
			public int GetFrameDiv()
			{
				return (4 - liftSet_.speedLevel_) + 1;
			}
			
			/// <summary>
			/// One buffer per node, reused by every GetWirePos call, so each call overwrites the
			/// points returned by the previous one.
			/// </summary>
			private int[][] GetWirePosTmp_;
			/// <summary>
			/// Returns four [x, y] wire points from the chip position. Shafts add the head offset
			/// plus layers 1 to 4 (front) or 5 to 8 (back) of seb 2 in frame shaftDir_. Start and
			/// end nodes take layers 2 to 5 of their cover sprite and ignore front.
			/// </summary>
			public int[][] GetWirePos(bool front, int ofx = 0, int ofy = 0)
			{
				int ex = 0;
				int ey = 0;
				if (type_ == TYPE_START) {
					
				} else if (type_ == TYPE_END) {
					
				} else if (type_ == TYPE_SHAFT) {
					int[] headInfo = apdat_.resLift_.seb[0].GetSprite(0, SHAFT_HEAD_LAYER);
					ex = headInfo[6];
					ey = headInfo[7];
				} else if (type_ == TYPE_END_2) {
					
				}
				int x = parent_.x_ + ofx + ex;
				int y = parent_.y_ + ofy + ey;
				
				if (GetWirePosTmp_ == null) {
					GetWirePosTmp_ = JTool.MakeArray<int[][]>(new int[]{4, 2});
				}
				
				for (int i = 0; i < GetWirePosTmp_.Length; i++) {
					GetWirePosTmp_[i][0] = x;
					GetWirePosTmp_[i][1] = y;
				}
				int[][] retArr = GetWirePosTmp_;
				
				if (type_ == TYPE_START || type_ == TYPE_END || type_ == TYPE_END_2) {
					int ss = -1;
					int offset = 0;
					if (type_ == TYPE_START) {
						ss = (standDir_ == 1) ? 13 : 14;
					} else if (type_ == TYPE_END) {
						ss = (standDir_ == 1) ? 9 : 10;
					} else if (type_ == TYPE_END_2) {
						ss = (standDir_ != 1) ? 20 : 22;
					}
					
					int[][] arr = apdat_.resLift_.seb[ss].GetSprites(0);
					int add = (apdat_.resLift_.seb[ss].IsFlipHorizontal()) ? 60 : 0;
					
					// A flipped cover sprite fills the four points in reverse order and adds 60 to
					// x; for example, point 3 takes layer 2.
					if (0 < add) {
						int b = 0;
						for (int i = retArr.Length - 1; 0 <= i; i--) {
							int[] pos = arr[b + 2];
							retArr[i][0] += pos[6] + add;
							retArr[i][1] += pos[7];
							b++;
						}
					} else {
						
						for (int i = 0; i < retArr.Length; i++) {
							int[] pos = arr[i + 2];
							retArr[i][0] += pos[6];
							retArr[i][1] += pos[7];
						}
					}
				}
				if (type_ == TYPE_SHAFT) {
					int[][] arr = apdat_.resLift_.seb[2].GetSprites(shaftDir_);
					for (int i = 0; i < retArr.Length; i++) {
						int[] pos = arr[i + 1 + ((front) ? 0 : 4)];
						retArr[i][0] += pos[6];
						retArr[i][1] += pos[7];
					}
				}
				
				return retArr;
			}

			/// <summary>
			/// Draws the animated shaft head. Field 2 of each layer is advanced by field 4 times
			/// shaftDir_, so the tilt selects a different cell of the same image.
			/// </summary>
			public void DrawShaftHead(Graphics g, int px, int py)
			{
				if (type_ != TYPE_SHAFT) return;
				int[] headInfo = apdat_.resLift_.seb[0].GetSprite(0, SHAFT_HEAD_LAYER);
				px += headInfo[6];
				py += headInfo[7];
				int[][] arr = apdat_.resLift_.seb[1].GetSprites(GetFrame());
				Image[] img = apdat_.resLift_.img;
				for (int i = 0; i < arr.Length; i++) {
					int[] obj = arr[i];
					if (obj[1] < 0) continue;
					int h = obj[2] + obj[4] * shaftDir_;
					int y = obj[3];
					int w = obj[4];
					int h2 = obj[5];
					Image pict = img[obj[1]];
					g.DrawImage(pict, px + obj[6], py + obj[7], h, y, w, h2);
				}
			}
			
			/// <summary>
			/// Static variant for a given tilt, always using animation frame 0.
			/// </summary>
			public static void DrawShaftHead(Graphics g, int px, int py, int shaftDir)
			{
				int[] headInfo = apdat_.resLift_.seb[0].GetSprite(0, SHAFT_HEAD_LAYER);
				px += headInfo[6];
				py += headInfo[7];
				int[][] arr = apdat_.resLift_.seb[1].GetSprites(0);
				Image[] img = apdat_.resLift_.img;
				for (int i = 0; i < arr.Length; i++) {
					int[] obj = arr[i];
					if (obj[1] < 0) continue;
					int h = obj[2] + obj[4] * shaftDir;
					int y = obj[3];
					int w = obj[4];
					int h2 = obj[5];
					Image pict = img[obj[1]];
					g.DrawImage(pict, px + obj[6], py + obj[7], h, y, w, h2);
				}
			}
			
			/// <summary>
			/// Start and end nodes take their footprint from chip model 4 or 5 and mirror it when
			/// standDir_ is not 1; shafts occupy a single cell.
			/// </summary>
			public override void SetArea(Map map)
			{
				int w = 1;
				int h = 1;
				bool rev = false;
				if (type_ == TYPE_START || type_ == TYPE_END || type_ == TYPE_END_2) {
					int d = ((type_ == TYPE_START) ? 4 : 5);
					if (type_ == TYPE_END_2) d = 5;
					ChipModel model = apdat_.chipModelList_[d];
					w = model.width_;
					h = model.height_;
					rev = standDir_ != 1;
				}
				SetArea(map, w, h, rev);
			}

			/// <summary>
			/// Both drawing hooks are empty; the node art drawn in this file comes from DrawCover,
			/// DrawWire and DrawShaftHead.
			/// </summary>
			public override void Draw(Graphics g, int x, int y)
			{
			}
			
			public override void DrawOffScreen(Graphics g, int x, int y)
			{
			}
		}

	}
}
