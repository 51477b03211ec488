/*
 * Builds a race course grid from rally settings, lights it, and feeds its tiles and trackside
 * objects into the depth-sorted draw list. CreateCourse stacks bands of rows by block type, marks
 * slopes around the course rows, and places stands, start and goal markers and lamps. It then lays
 * out chains of signboards and nets, scatters jumps and rough patches across the course rows, and
 * finally computes the light map. Each frame, SetDrawArea culls nets and signboards into index
 * lists, and RegistZSort reads those lists to insert sprites with depths from _getDepth.
 * CreateCourse must run first, because it creates net_, netDrawIndex_ and netDrawCount_.
 */
using System.Collections.Generic;
using game.race;
using java.io;
using java.lang;
using main;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.m3d4.util3d;
using game.map;
using java.util;
using data;
using ext.util;

namespace game.race
{
	public class RaceMap : MapExBase {
		
		public RaceChip[][] mapchips_;
		public int startAX_ = -1;
		public int startAY_ = -1;
		public int goalAX_ = -1;
		public int goalAY_ = -1;
		private int dataID_;
		private List<int[]> signbords_;
		/// <summary>
		/// Two chains of {x, y, frame} pixel entries: index 0 runs along the start band and index 1
		/// along the goal band. A slot is null when that net is not laid out.
		/// </summary>
		private List<int[]>[] net_;
		/// <summary>
		/// Visible entry indices for each net. The lists only grow, and netDrawCount_ says how many
		/// leading entries are current.
		/// </summary>
		private List<System.Collections.Generic.List<int>> netDrawIndex_;
		private List<int> signbordsDrawIndex_ = new List<int>();
		private int[] netDrawCount_;
		private int signbordsDrawCount_;
		/// <summary>
		/// Per-cell light multipliers, indexed [row][column], with channels from 0 to 1.
		/// SetColorMap rebuilds it.
		/// </summary>
		public UnityEngine.Color[][] lightMap_ = new UnityEngine.Color[0][];
		/// <summary>
		/// One list per course row, holding the course chips between the start and goal margins.
		/// </summary>
		public List<System.Collections.Generic.List<RaceChip>> courseList_ = new List<System.Collections.Generic.List<RaceChip>>();
		public static int CHIP_W = 60;
		public static int CHIP_H = 29;
		public static int STEP_X = 30;
		public static int STEP_Y = 15;
		public static readonly int[][] TIMEZONECOLORS = new int[][] {new int[] {255, 255, 255}, new int[] {39, 97, 124}, new int[] {0, 0, 0}};
		/// <summary>
		/// Eight direction vectors stepping round in 45-degree turns, starting from (0, -1).
		/// </summary>
		public static readonly float[][] LIGHT_DIRECTIONS = new float[][] {new float[] {0 , - 1 }, new float[] {1.4f, - 1.4f}, new float[] {1 , 0 }, new float[] {1.4f, 1.4f}, new float[] {0 , 1 }, new float[] {- 1.4f, 1.4f}, new float[] {- 1 , 0 }, new float[] {- 1.4f, - 1.4f}};

		
		public RaceMap (int dataID) : base (CHIP_W, CHIP_H, STEP_X, STEP_Y) {
			dataID_ = dataID;
		}
		
		
		public RallyData GetRallyData () {
			return apdat_.rallyDataList_[dataID_];
		}
		
		
		/// <summary>
		/// Starts each cell from a background RGB triple; pattern 1 is chosen when weather_ is 8 or
		/// more. Every chip with model 15 adds white light that fades with distance. Sums are
		/// clamped to 0 to 255 and scaled into lightMap_. For example, a sum of 455 clamps to 255
		/// and becomes 1.0, so lights can only brighten a cell up to full.
		/// </summary>
		public void SetColorMap () {
			RallyData data = GetRallyData ();
			int pattern = 0;
			if (8 <= data.weather_) {
				pattern = 1;
			}
			if (10 <= data.weather_) {
				pattern = 1;
			}
			int[] backColor = TIMEZONECOLORS[pattern];
			int[][][] ary = JTool.MakeArray<int[][][]> (new int[] {GetHeightNum (), GetWidthNum (), 3});
			for (int j = 0; j < ary.Length; j++) {
				for (int i = 0; i < ary[j].Length; i++) {
					JSystem.Arraycopy (backColor, 0, ary[j][i], 0, ary[j][i].Length);
				}
			}
			lightMap_ = JTool.MakeArray<UnityEngine.Color[][]> (new 
				int[] {GetHeightNum (), GetWidthNum ()});
			for (int j = 0; j < mapchips_.Length; j++) {
				for (int i = 0; i < mapchips_[j].Length; i++) {
					lightMap_[j][i] = new UnityEngine.Color (1, 1, 1);
				}
			}
			int[] rgb = new int[2];
			for (int j = 0; j < mapchips_.Length; j++) {
				for (int i = 0; i < mapchips_[j].Length; i++) {
					RaceChip chip = mapchips_[j][i];
					if (chip.modelID_ != 15) {
						continue;
					}
					int power = 280;
					int colorR = 255;
					int colorG = 255;
					int colorB = 255;
					int colorIndex = 0;
					float[] vec1 = LIGHT_DIRECTIONS[colorIndex];
					float[] vec2 = LIGHT_DIRECTIONS[(colorIndex + 2) % LIGHT_DIRECTIONS.Length];
					int[] xy = GetCellCenter (i, j);
					float tmpX = xy[0] + vec1[0] * rgb[1] + vec2[0] * rgb[0];
					float tmpY = xy[1] + vec1[1] * rgb[1] + vec2[1] * rgb[0];
					// The scan covers the cells between the points power * 2 pixels above and
					// below the light. Cells outside the grid are skipped inside the loop.
					int[] start = GetCellLocation ((int)tmpX, (int)(tmpY - power * 2));
					int sx = start[0];
					int sy = start[1];
					int[] end = GetCellLocation ((int)tmpX, (int)(tmpY + power * 2));
					int ex = end[0];
					int ey = end[1];
					for (int y = sy; y <= ey; y++) {
						for (int x = sx; x <= ex; x++) {
							if (y < 0 || ary.Length <= y || x < 0 || ary[y].Length <= x) {
								continue;
							}
							xy = GetCellCenter (x, y);
							// Horizontal distance is halved, so the lit area is an ellipse twice
							// as wide as it is tall, matching the isometric view.
							float dx = (xy[0] - tmpX) / 2;
							float dy = (xy[1] - tmpY);
							float distance = FastMath.Sqrt ((dx * dx) + (dy * dy));
							// The light's strength comes from Graph.Easing, running from 255 down
							// to 0 over a radius of power pixels at this distance. It then scales
							// each colour channel.
							int alpha = (int)Graph.Easing (255, 0, power, distance, - 40);
							ary[y][x][0] += colorR * alpha / 255;
							ary[y][x][1] += colorG * alpha / 255;
							ary[y][x][2] += colorB * alpha / 255;
						}
					}
				}
			}
			for (int j = 0; j < ary.Length; j++) {
				for (int i = 0; i < ary[j].Length; i++) {
					lightMap_[j][i].r = (AppData.Clamp (ary[j][i][0], 0, 255)) / (float)255;
					lightMap_[j][i].g = (AppData.Clamp (ary[j][i][1], 0, 255)) / (float)255;
					lightMap_[j][i].b = (AppData.Clamp (ary[j][i][2], 0, 255)) / (float)255;
				}
			}
		}
		
		
		public override void Frame (int frameCount) {
		}
		
		
		override public ChipBase[][] GetMapChips () {
			return mapchips_;
		}
		
		
		/// <summary>
		/// Inserts three kinds of sprites: the models of the drawChipCount_ cells listed in
		/// drawChips_, the visible net segments as model 9, and the visible signboards as model 4.
		/// Each object's stored frame is passed through.
		/// </summary>
		public override void RegistZSort (int ofX, int ofY) {
			for (int i = 0; i < drawChipCount_; i++) {
				int ax = drawChips_[i][0];
				int ay = drawChips_[i][1];
				RaceChip chip = mapchips_[ay][ax];
				RaceChipModel model = chip.GetModel ();
				if (model == null) {
					continue;
				}
				int defX = chip.x_;
				int defY = chip.y_;
				int drawX = defX + ofX;
				int drawY = defY + ofY;
				// Each tile's base depth is (ax + ay) * CHIP_H, so chips lower on the isometric
				// screen sort in front.
				int defDepth = _getDepth (ax, ay, 1, 1);
				AddZsort (defX, defY, drawX, drawY, apdat_.resRace_.seb[model.seb_], chip.frame_, 
					defDepth, chip);
			}
			for (int i = 0; i < netDrawCount_.Length; i++) {
				if (net_[i] == null) {
					continue;
				}
				for (int j = 0; j < netDrawCount_[i]; j++) {
					int[] data = net_[i][netDrawIndex_[i][j]];
					int[] cell = GetCellLocation (data[0], data[1]);
					AddRaceObjZSort (data[0], data[1], 9, data[2], ofX, ofY, GetMapChip (cell[0], 
						cell[1]));
				}
			}
			if (signbords_ != null) {
				for (int i = 0; i < signbordsDrawCount_; i++) {
					int[] data = signbords_[signbordsDrawIndex_[i]];
					int[] cell = GetCellLocation (data[0], data[1]);
					AddRaceObjZSort (data[0], data[1], 4, data[2], ofX, ofY, GetMapChip (cell[0], 
						cell[1]));
				}
			}
		}
		
		
		/// <summary>
		/// Inserts every drawable sprite of one object separately. Each depth comes from GetDepth
		/// at that sprite's anchor point, so parts of one object can sort between different chips.
		/// </summary>
		private void AddRaceObjZSort (int posX, int posY, int modelID, int frame, int ofsX, int 
			ofsY, RaceChip chip) {
			RaceChipModel model = apdat_.raceChipList_[modelID];
			int[][] sprites = apdat_.resRace_.seb[model.seb_].GetSprites (frame);
			for (int i = 0; i < sprites.Length; i++) {
				int[] sp = sprites[i];
				if (sp[1] < 0) {
					continue;
				}
				int cellX = posX + sp[6];
				int cellY = posY + sp[7] + sp[5];
				int depth = GetDepth (cellX, cellY);
				apdat_.InsertGameObject (0, 6, depth, -1, frame, i, posX + ofsX, posY + ofsY, apdat_.resRace_.seb[model.seb_], 1, chip);
			}
		}
		
		
		/// <summary>
		/// Skips sprites whose second value is negative, and skips any sprite followed by one
		/// marked -99. When the next sprite is marked -100, that sprite's y offset sets the depth
		/// instead.
		/// </summary>
		private void AddZsort (int defPosX, int defPosY, int drawX, int drawY, Seb seb, int 
			frame, int defDepth, RaceChip chip) {
			if (seb == null || frame == -1) {
				return;
			}
			int[][] sprites = seb.GetSprites (frame);
			for (int i = 0; i < sprites.Length; i++) {
				int[] sp = sprites[i];
				if (sp[1] < 0) {
					continue;
				}
				if (i + 1 < sprites.Length && sprites[i+1][1] == -99) {
					continue;
				}
				int depth = defPosY + sp[7] + sp[5];
				if (i + 1 < sprites.Length && sprites[i+1][1] == -100) {
					depth = defPosY + sprites[i+1][7];
				}
				apdat_.InsertGameObject (0, 6, depth + defDepth, -1, frame, i, drawX, drawY, seb, 1, chip);
			}
		}
		
		
		/// <summary>
		/// Returns the pixel y plus the containing cell's base depth. Width and height are fixed at
		/// 1, so the checks below never change them.
		/// </summary>
		override public int GetDepth (float x, float y, object obj = null) {
			int[] cell = GetCellLocation (x, y);
			int ax = cell[0];
			int ay = cell[1];
			int width = 1;
			int height = 1;
			if (width < 1) {
				width = 1;
			}
			if (height < 1) {
				height = 1;
			}
			return (int)y + _getDepth (ax, ay, width, height);
		}
		
		
		private int _getDepth (int ax, int ay, int width = 1, int height = 1) {
			// For a one-by-one footprint this is (ax + ay) * CHIP_H. For example, cell (3, 2)
			// gives 5 * 29 = 145.
			return (ax - (width - 1)) * CHIP_H + (ay - (height - 1)) * CHIP_H;
		}
		
		
		public override void DrawOffScreen (Graphics g, int viewX, int viewY, int viewW, int 
			viewH, int ofX, int ofY) {
			// Draws every chip in the grid, whatever view rectangle is passed in.
			for (int y = 0; y < mapchips_.Length; y++) {
				for (int x = 0; x < mapchips_[y].Length; x++) {
					mapchips_[y][x].DrawOffScreen (g, ofX, ofY);
				}
			}
		}
		
		
		override public int CheckRoute (ChipBase chip, int angle, int c3Type) {
			return MapBase.ROUTE_CHECK_OK;
		}
		
		
		override public int AddRouteCost (ChipBase chip, int angle) {
			int cost = 0;
			return cost;
		}
		
		
		override public int AddExRouteCost (ChipBase chip, int angle) {
			int cost = 0;
			return cost;
		}
		
		
		/// <summary>
		/// Returns false, with the object counts left as they were, when the base class rejects the
		/// area. Otherwise it resets the counts and re-culls nets and signboards in world
		/// coordinates, which are the view plus the camera offset.
		/// </summary>
		override public bool SetDrawArea (int viewX, int viewY, int viewW, int viewH, int camX, 
			int camY, int scale) {
			if (!base.SetDrawArea (viewX, viewY, viewW, viewH, camX, camY, scale)) {
				return false;
			}
			viewX += camX;
			viewY += camY;
			for (int i = 0; i < netDrawCount_.Length; i++) {
				netDrawCount_[i] = 0;
			}
			RaceChipModel model = apdat_.raceChipList_[9];
			Seb seb = apdat_.resRace_.seb[model.seb_];
			for (int i = 0; i < net_.Length; i++) {
				if (net_[i] == null) {
					continue;
				}
				AreaCountRaceObj (9, net_[i], netDrawIndex_[i], ref netDrawCount_[i], viewX, viewY, 
					viewW, viewH);
			}
			signbordsDrawCount_ = 0;
			if (signbords_ != null) {
				AreaCountRaceObj (9, signbords_, signbordsDrawIndex_, ref signbordsDrawCount_, 
					viewX, viewY, viewW, viewH);
			}
			return true;
		}
		
		
		/// <summary>
		/// Writes the indices of entries whose bounding rectangle overlaps the view into indexs,
		/// growing the list only when needed. For example, if 3 of 6 entries are visible and the
		/// list holds 5 slots, count ends at 3 and slots 3 and 4 keep stale values.
		/// </summary>
		private void AreaCountRaceObj (int modelID, List<int[]> drawInfo, List<int> indexs, ref 
			int count, int viewX, int viewY, int viewW, int viewH) {
			RaceChipModel model = apdat_.raceChipList_[modelID];
			Seb seb = apdat_.resRace_.seb[model.seb_];
			for (int i = 0; i < drawInfo.Count; i++) {
				int[] state = drawInfo[i];
				int cx = state[0];
				int cy = state[1];
				int frame = state[2];
				int[] rect = seb.GetBoundingRect ();
				cx += rect[0];
				cy += rect[1];
				int cw = rect[2];
				int ch = rect[3];
				if (KairoMath.CheckHitRect (cx, cy, cw, ch, viewX, viewY, viewW, viewH)) {
					if (indexs.Count - 1 < count) {
						indexs.Add (0);
					}
					indexs[count] = i;
					count++;
				}
			}
		}
		
		
		/// <summary>
		/// Returns null for cells that Lib.CheckLength rejects. Callers use this to detect when a
		/// walk has left the map.
		/// </summary>
		public RaceChip GetMapChip (int ax, int ay) {
			if (Lib.CheckLength (mapchips_, ax, ay)) {
				return mapchips_[ay][ax];
			}
			return null;
		}
		
		
		public void CreateCourse (RallyData r) {
			CreateCourse (r.length_, r.courseRough_, r.courseMiniJump_, r.courseBigJump_, r.layoutStart_, r.layoutSignboard_, r.layoutNet_, r.layoutFlag_);
		}

			
		public void CreateCourse (int length, int rough, int miniJump, int bigJump, int layoutStart, sbyte layoutSignboard, sbyte layoutNet, sbyte layoutFlag) {
			// Rows per block type. The row index equals the type, and the second value is the band
			// height.
			int[][] tbl = {
				new int[] {0, 3}, 
				new int[] {1, 1}, 
				new int[] {2, 1}, 
				new int[] {3, 1}, 
				new int[] {4, 5}, 
				new int[] {5, 1}, 
				new int[] {6, 1}, 
				new int[] {7, 1}
			};
			// Band order from top to bottom. The heights sum to 3+1+1+1+1+5+1+1+3+3 = 20 rows, so
			// the five course rows (type 4) are rows 7 to 11.
			int[] step = {0, 1, 2, 3, 5, 4, 6, 7, 0, 0};
			int height = 0;
			for (int j = 0; j < step.Length; j++) {
				for (int i = 0; i < tbl.Length; i++) {
					if (step[j] == tbl[i][0]) {
						height += tbl[i][1];
					}
				}
			}
			// Ten margin columns sit on each side of the course. For example, length 100 gives a
			// width of 120.
			int width = 10 + length + 10;
			mapchips_ = JTool.MakeArray<RaceChip[][]> (new int[] {height, width});
			for (int j = 0; j < mapchips_.Length; j++) {
				for (int i = 0; i < mapchips_[j].Length; i++) {
					mapchips_[j][i] = new RaceChip (this, i, j);
				}
			}
			int index = 0;
			for (int i = 0; i < step.Length; i++) {
				int type = tbl[step[i]][0];
				int len = tbl[step[i]][1];
				for (int y = index; y < index + len; y++) {
					for (int x = 0; x < mapchips_[y].Length; x++) {
						mapchips_[y][x].baseType_ = type;
					}
				}
				index += len;
			}
			// 地面等々
			for (int j = 0; j < mapchips_.Length; j++) {
				for (int i = 0; i < mapchips_[j].Length; i++) {
					RaceChip chip = mapchips_[j][i];
					chip.groundID_ = 0;
					chip.groundFrame_ = 0;
					// From column 10 onward, course chips and chips directly above or below a
					// course row become slopes. AdjustGround then gives them edge frames. For
					// example, row 6 has no slope above it, so it gets frame 2, and column 10 has
					// no slope to its left, so it gets frame 3.
					if (chip.baseType_ != 4 && 10 <= i) {
						for (int d = 0; d < 2; d++) {
							RaceChip cur = GetMapChip (i, j + (d == 0 ? 1 : - 1));
							if (cur != null) {
								if (cur.baseType_ == 4) {
									chip.groundID_ = 1;
								}
							}
						}
					}
					else if (10 <= i) {
						chip.groundID_ = 1;
					}
				}
			}
			AdjustGround ();
			int[] startPos = null;
			int[] goalPos = null;
			int blockType = -1;
			int index2 = 0;
			List<List<RaceChip>> rowView = new List<List<RaceChip>>();
			// One pass per row places models by block type. It also records the first start and
			// goal band chips as pixel positions, and the start and goal cells on the first course
			// row.
			bool isNight = GetRallyData().IsNight();
			for (int j = 0; j < mapchips_.Length; j++) {
				RaceChip chip = mapchips_[j][0];
				// ブロックの切り替わりを検知
				if (chip.baseType_ != blockType) {
					blockType = chip.baseType_;
					index2 = 0;
				}
				if (chip.baseType_ == 4) {
					rowView.Add (new List<RaceChip>());
				}
				for (int i = 0; i < mapchips_[j].Length; i++) {
					RaceChip ch = mapchips_[j][i];
					if (ch.baseType_ == 0) {
						// 観客席
						ch.modelID_ = 3;
						RaceChipModel model = apdat_.raceChipList_[ch.modelID_];
						ch.frame_ = Lib.Random (apdat_.resRace_.seb[model.seb_].GetMaxFrame ());
					}
					else if (ch.baseType_ == 3) {
						if (startPos == null) {
							startPos = new int[] {ch.x_, ch.y_};
						}
					}
					else if (ch.baseType_ == 5) {
						// patch
						if (i == 9) {
							if (layoutStart != 2) {
								ch.modelID_ = 12;
							}
						}
					}
					else if (ch.baseType_ == 4) {
						// コース
						if (15 < i && i < mapchips_[j].Length - (10 + 5)) {
							rowView[rowView.Count-1].Add (ch);
						}
						if (layoutStart == 0) {
							if (i == 9) {
								ch.modelID_ = 8;
							}
						}
						else if (layoutStart == 1) {
							if (i == 9) {
								ch.modelID_ = 5;
							}
						}
						else {
							if (i == 9) {
								ch.modelID_ = 5;
							}
							if (i == 10) {
								ch.modelID_ = 7;
							}
						}
						// The column ten from the right end holds the goal marker, model 8,
						// whatever layoutStart is.
						if (i == mapchips_[j].Length - 10) {
							ch.modelID_ = 8;
						}
						if (startAX_ == -1) {
							if (i == 9) {
								startAX_ = i;
								startAY_ = j;
							}
						}
						if (goalAX_ == -1) {
							if (i == mapchips_[j].Length - 10) {
								goalAX_ = i;
								goalAY_ = j;
							}
						}
					}
					else if (ch.baseType_ == 6) {
						// アクセサリ
						if (i == 8 && layoutStart == 2) {
							ch.modelID_ = 6;
						}
						else {
							if (layoutFlag == 0) {
								if (Lib.Random (8) == 0) {
									ch.modelID_ = 13;
								}
							}
						}
					}
					else if (ch.baseType_ == 7) {
						// ゴール
						if (goalPos == null) {
							goalPos = new int[] {ch.x_, ch.y_};
						}
					}
					else if (ch.baseType_ == 1) {
						// Lamps (model 15) go on every twentieth column of band 1 at night,
						// counting from column 0. SetColorMap treats them as light sources.
						if (isNight) {
							if(i % 20 == 0) {
								ch.modelID_ = 15;
							}
						}
					}
				}
				index2++;
			}
			signbords_ = null;
			// Signboard spacing is the anchor difference between sprites 0 and 1 of frame 0 of
			// model 4. Boards continue from the start position until a point falls off the map,
			// then all are shifted left by STEP_X.
			if (startPos != null && layoutSignboard == 0) {
				// 看板
				signbords_ = new System.Collections.Generic.List<int[]>();
				RaceChipModel model = apdat_.raceChipList_[4];
				int maxFrame = apdat_.resRace_.seb[model.seb_].GetMaxFrame ();
				int[] sp = apdat_.resRace_.seb[model.seb_].GetSprite (0, 0);
				int defX = sp[6];
				int defY = sp[7];
				sp = apdat_.resRace_.seb[model.seb_].GetSprite (0, 1);
				int dx = sp[6] - defX;
				int dy = sp[7] - defY;
				int x = startPos[0] + defX;
				int y = startPos[1] + defY;
				while (true) {
					int frame = Lib.Random (maxFrame);
					while (1 < signbords_.Count && signbords_[signbords_.Count - 1][2] == frame) {
						frame = Lib.Random (maxFrame);
					}
					int[] cell = GetCellLocation (x, y);
					if (GetMapChip (cell[0], cell[1]) == null) {
						break;
					}
					signbords_.Add (new int[] {x, y, frame});
					x += dx;
					y += dy;
				}
				for (int i = 0; i < signbords_.Count; i++) {
					signbords_[i][0] -= STEP_X;
				}
			}
			// ネット
			net_ = new List<int[]>[2];
			netDrawIndex_ = new List<List<int>>();
			netDrawIndex_.Add (new List<int>());
			netDrawIndex_.Add (new List<int>());
			netDrawCount_ = new int[2];
			net_[0] = null;
			// Nets are laid out only when layoutNet is 0. The start net follows band 3 and is
			// nudged right by STEP_X + 5, and the goal net follows band 7.
			if (startPos != null && layoutNet == 0) {
				SetNet (startPos, net_[0] = new List<int[]>(), 3);
				for (int i = 0; i < net_[0].Count; i++) {
					net_[0][i][0] += STEP_X + 5;
				}
			}
			net_[1] = null;
			if (goalPos != null && layoutNet == 0) {
				SetNet (goalPos, net_[1] = new List<int[]>(), 7);
			}
			// Big jumps (model 11) span every course row at one column. They are tried in
			// Lib.GetRandTable order, skipping positions below 10 and any position within 10
			// columns of another big jump on the first row. At most bigJump are placed.
			int[] indexs = Lib.GetRandTable (rowView[0].Count);
			// 長いジャンプ（DEFINITION.BIGJUMP）
			courseList_ = rowView;
			int cnt = 0;
			for (int i = 0; i < indexs.Length; i++) {
				if (bigJump <= cnt) {
					break;
				}
				int pos = indexs[i];
				if (pos < 10) {
					continue;
				}
				bool success = true;
				for (int k = - 10; k < 10; k++) {
					int idx = pos + k;
					if (0 <= idx && idx < rowView[0].Count) {
						if(rowView[0][idx].modelID_ == 11){
							success = false;
							break;
						}
					}
				}
				if (!success) {
					continue;
				}
				cnt++;
				for (int j = 0; j < rowView.Count; j++) {
					RaceChip ch = rowView[j][pos];
					// 10チップ
					ch.modelID_ = 11;
					// The top row takes frame 0, the bottom row frame 2, and the rows between
					// frame 1.
					if (j == 0) {
						ch.frame_ = 0;
					}
					else if (j == rowView.Count - 1) {
						ch.frame_ = 2;
					}
					else {
						ch.frame_ = 1;
					}
				}
			}
			
			// Mini jumps (model 10), and then the rough patches below (model 14), are placed up to
			// their counts per row. A position is used only if pos - 4 to pos + 3 have no model
			// yet, so later passes avoid anything placed earlier.
			for (int j = 0; j < rowView.Count; j++) {
				indexs = Lib.GetRandTable (rowView[j].Count);
				// ちょっと（DEFINITION.MINIJUMP）
				cnt = 0;
				for (int i = 0; i < indexs.Length; i++) {
					if (miniJump <= cnt) {
						break;
					}
					int pos = indexs[i];
					if (pos < 2) {
						continue;
					}
					bool success = true;
					for (int k = - 4; k < 4; k++) {
						int idx = pos + k;
						if (0 <= idx && idx < rowView[j].Count) {
							if(rowView[j][idx].modelID_ != - 1){
								success = false;
								break;
							}
						}
					}
					if (!success) {
						continue;
					}
					cnt++;

					RaceChip ch = rowView[j][pos];
					// 角度10チップ
					ch.modelID_ = 10;
				}
			}
			for (int j = 0; j < rowView.Count; j++) {
				indexs = Lib.GetRandTable (rowView[j].Count);
				// 不整地
				cnt = 0;
				for (int i = 0; i < indexs.Length; i++) {
					if (rough <= cnt) {
						break;
					}
					int pos = indexs[i];
					if (pos < 2) {
						continue;
					}
					bool success = true;
					for (int k = - 4; k < 4; k++) {
						int idx = pos + k;
						if (0 <= idx && idx < rowView[j].Count) {
							if(rowView[j][idx].modelID_ != - 1){
								success = false;
								break;
							}
						}
					}
					if(!success){
						continue;
					}
					cnt++;
					RaceChip ch = rowView[j][pos];
					ch.modelID_ = 14;
				}
			}
			UpdataMapInfo ();
			// Runs last, after the lamps are placed and the grid exists, because it reads
			// mapchips_ sizes and model IDs.
			SetColorMap ();
		}
		
		
		/// <summary>
		/// Chains net segments from one step diagonally past startPos, starting with frame 2. Each
		/// step moves to sprite 3's anchor of the last segment's frame, then tries frames in random
		/// order. It takes the first whose sprite 3 lands on a chip of baseType, and stops when a
		/// tried frame lands off the map. If no frame matches and none leaves the map, the segment
		/// is added with frame 0.
		/// </summary>
		private void SetNet (int[] startPos, List<int[]> ary, int baseType) {
			RaceChipModel model = apdat_.raceChipList_[9];
			int maxFrame = apdat_.resRace_.seb[model.seb_].GetMaxFrame ();
			int[] sp = apdat_.resRace_.seb[model.seb_].GetSprite (0, 0);
			int defX = sp[6];
			int defY = sp[7];
			int x = startPos[0] + global::game.map.Map.STEP_X;
			int y = startPos[1] + global::game.map.Map.STEP_Y;
			ary.Add (new int[] {x, y, 2});
			Seb seb = apdat_.resRace_.seb[model.seb_];
			bool success = true;
			while (success) {
				int[] data = ary[ary.Count - 1];
				int cx = data[0];
				int cy = data[1];
				int type = data[2];
				sp = seb.GetSprite (type, 3);
				cx += sp[6];
				cy += sp[7] + sp[5];
				int[] rand = Lib.GetRandTable (maxFrame);
				int frame = 0;
				for (int i = 0; i < rand.Length; i++) {
					sp = seb.GetSprite (rand[i], 3);
					int x2 = cx + sp[6];
					int y2 = cy + sp[7] + sp[5];
					int[] cell = GetCellLocation (x2, y2);
					RaceChip cur = GetMapChip (cell[0], cell[1]);
					if (cur == null) {
						frame = -1;
						success = false;
						break;
					}
					if (cur.baseType_ != baseType) {
						continue;
					}
					frame = rand[i];
					break;
				}
				if (frame != -1) {
					ary.Add (new int[] {cx + 3, cy - 1, frame});
				}
			}
		}
	
	}
}
