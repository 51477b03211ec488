/*
 * Plans a skier customer's trick route over the map's play-area grid and holds the small nested
 * records the customer uses for jumps, footprints, multiplier pop-ups and lift positions.
 * CreateTrickNode picks a direction order, gets a cell walk from GetTrickCells, chooses trick IDs
 * from the customer's style and a parameter, and turns the cells into straight nodes or
 * Bezier-sampled curve nodes. _GetTrickCells steps from the customer's cell toward larger grid
 * coordinates until it passes pisteEndY_ / 3, and takes jump ramps found by GetTrickChip along the
 * way. GetTrickCells then shifts each cell's chip ID one slot later. Each nested type's Load reads
 * fields in exactly the order its Save writes them, so the two must change together.
 */
namespace game
{
	using System.Collections.Generic;
	using game.map;
	using kairo.common.cfg;
	using kairo.unity.graph;
	using kairo.unity.math;
	using kairo.unity.ui;
	using kairo.unity.util;

	public partial class HumanCustomer : HumanBase
	{
		/// <summary>
		/// A singly linked footprint entry (next_) holding a sprite index, frame, position and a
		/// life count that the constructor starts at lifeMax_, 20 unless given; nextX_ and nextY_
		/// are left at zero by the constructor.
		/// </summary>
		public class FootPrints
		{
			public HumanCustomer.FootPrints next_;
		
			public int seb_;
		
			public int frame_;
		
			public int life_;
		
			public int lifeMax_;
		
			public int x_;
		
			public int y_;
		
			public int nextX_;
		
			public int nextY_;

			public FootPrints(int seb, int frame, int x, int y, int lifeMax = 0x14)
			{
				this.seb_ = seb;
				this.frame_ = frame;
				this.life_ = lifeMax;
				this.lifeMax_ = lifeMax;
				this.x_ = x;
				this.y_ = y;
			}
		}

		/// <summary>
		/// Per-frame jump state for a customer: step_ 0 is the airborne phase and step_ 1 the
		/// landing animation, as Update treats them.
		/// </summary>
		public class JumpEvent
		{
			public int modelID_;
		
			public float vx_;
		
			public float vy_;
		
			public int step_;
		
			public int jumpSeb_;
		
			public int landingSeb_;
		
			public int frame_;
		
			/// <summary>
			/// Counts airborne frames; it drives both the growing gravity and the size of the
			/// landing rewards.
			/// </summary>
			public int jumpFrame_;
		
			public float jumpPow_;
		
			public float jumpHeight_;
		
			public JumpEvent()
			{
			}

			/// <summary>
			/// Call once per frame. Velocity is copied to h on every call. Step 0 only advances
			/// while jumpHeight_ is positive, so a jump started with zero height stays in step 0
			/// and never lands. Returns true only on the frame the landing sprite reaches its last
			/// frame, which is when a caller can end the jump.
			/// </summary>
			public bool Update(HumanCustomer h, int[] scr, int expType, int expMulType, int subHPMul)
			{
				h.vx_ = this.vx_;
				h.vy_ = this.vy_;
				if (this.step_ == 0)
				{
					if (0f < this.jumpHeight_)
					{
						h.overwriteSeb_ = this.jumpSeb_;
						// The frame is clamped to the sprite's last frame, so a long flight holds
						// the final jump pose instead of indexing past it.
						int jumpMaxFrame = ScriptObjectBase.apdat_.resWear_.seb[h.overwriteSeb_].GetMaxFrame();
						this.frame_++;
						if (jumpMaxFrame - 0x1 < this.frame_)
						{
							this.frame_ = jumpMaxFrame - 0x1;
						}
						h.frame_ = this.frame_;
						this.jumpFrame_++;
						// Gravity grows with the square of airborne frames: frame 1 gives 0.0245,
						// frame 2 gives 0.098 and frame 4 gives 0.392. It is taken from jumpPow_
						// before jumpPow_ is added to the height, so the rise slows and then turns
						// into a fall.
						float gravity = this.jumpFrame_ * this.jumpFrame_ * 0.098f * 0.25f;
						this.jumpPow_ -= gravity;
						this.jumpHeight_ += this.jumpPow_;
						// Touchdown. Rewards scale with airtime and elevation. For example, 10
						// airborne frames at elevation rank 2 (so 3 here) give 900 exp and 500 +
						// 120 = 620 kirameki, and cost (10 + 3) * PHYSICAL_MUL * subHPMul
						// physical. The exp multiplier added is 100 for model 0x12e and 200 for
						// any other model.
						if (this.jumpHeight_ <= 0f)
						{
							int elevationRank = h.map_.GetElevationRank(h.y_) + 0x1;
							h.AddExp(scr, expType, (this.jumpFrame_ * elevationRank) * 0x1e);
							h.AddKirameki((this.jumpFrame_ * 0x32) + (this.jumpFrame_ * elevationRank) * 0x4);
							h.SubPhysical((this.jumpFrame_ + elevationRank) * PHYSICAL_MUL * subHPMul);
							h.AddExpMul(scr, expMulType, (this.modelID_ != 0x12e ? 0x64 : 0x32) * 0x2, false);
							// Physics state is cleared and the frame restarted at 0 so the landing
							// sprite plays from its start in step 1.
							this.jumpFrame_ = 0x0;
							this.jumpPow_ = 0f;
							this.jumpHeight_ = 0f;
							this.step_ = 0x1;
							h.overwriteSeb_ = this.landingSeb_;
							h.frame_ = this.frame_ = 0x0;
						}
					}
				}
				else if (this.step_ == 0x1)
				{
					h.overwriteSeb_ = this.landingSeb_;
					int landingMaxFrame = ScriptObjectBase.apdat_.resWear_.seb[h.overwriteSeb_].GetMaxFrame();
					this.frame_++;
					if (landingMaxFrame - 0x1 < this.frame_)
					{
						this.frame_ = landingMaxFrame - 0x1;
						h.frame_ = this.frame_;
						return true;
					}
					h.frame_ = this.frame_;
				}
				return false;
			}
			/// <summary>
			/// Field order here is the save format; Load reads the same ten values in the same
			/// order.
			/// </summary>
			public void Save(java.io.OutputStream os)
			{
				kairo.unity.util.StreamUtil.WriteInt(os, this.modelID_);
				kairo.unity.util.StreamUtil.WriteFloat(os, this.vx_);
				kairo.unity.util.StreamUtil.WriteFloat(os, this.vy_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.step_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.jumpSeb_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.landingSeb_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.frame_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.jumpFrame_);
				kairo.unity.util.StreamUtil.WriteFloat(os, this.jumpPow_);
				kairo.unity.util.StreamUtil.WriteFloat(os, this.jumpHeight_);
			}
			public void Load(java.io.InputStream ism)
			{
				this.modelID_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.vx_ = kairo.unity.util.StreamUtil.ReadFloat(ism);
				this.vy_ = kairo.unity.util.StreamUtil.ReadFloat(ism);
				this.step_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.jumpSeb_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.landingSeb_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.frame_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.jumpFrame_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.jumpPow_ = kairo.unity.util.StreamUtil.ReadFloat(ism);
				this.jumpHeight_ = kairo.unity.util.StreamUtil.ReadFloat(ism);
			}
		}

		/// <summary>
		/// A pop-up showing a value kept in hundredths (DIV_RATE 100), drawn as integer part,
		/// separator sprite and zero-padded two-place remainder; for example, 250 is drawn as 2,
		/// separator, 50.
		/// </summary>
		public class ExpMulObj
		{
			public const int DIV_RATE = 0x64;
		
			public int oldValue_;
		
			public int value_;
		
			public int frame_;
		
			public bool lost_;

			/// <summary>
			/// Vertical offsets for the first six frames, giving the number a small upward bounce
			/// of 1, 2, 1 pixels before it settles.
			/// </summary>
			public static int[] NUM_ANIME_TABLE = new int[] { 0x0, -1, -2, -1, 0x0, 0x0 };

			public ExpMulObj()
			{
				this.lost_ = false;
			}

			/// <summary>
			/// frame_ starts at 0, so the first 20 calls return true and the 21st returns false,
			/// letting the owner drop the pop-up after 20 updates.
			/// </summary>
			public bool Update()
			{
				this.frame_++;
				if (20 < this.frame_)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// When lost_ is set, the pop-up drifts vertically along Lib.Bezier over effect 6's
			/// length, uses sprite 0x16, and takes its shown value from Graph.Easing between value_
			/// and 100 over 15 frames. Otherwise it uses sprite 0x11 and eases between oldValue_
			/// and value_ over 10 frames.
			/// </summary>
			public void Draw(kairo.unity.ui.Graphics g, float x, float y)
			{
				float originX = x;
				float originY = y;
				if (this.lost_)
				{
					y += ext.util.Lib.Bezier(0L, -20L, 0L, 4096 / ScriptObjectBase.apdat_.GetEffectMaxFrame(0x6) * this.frame_);
				}
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, x, y, 0x57);
				ScriptObjectBase.apdat_.resGame_.DrawSeb(g, x - 8f, y - 23f, 0x33);
				int shownValue = 0x0;
				int seb = (!this.lost_) ? 0x11 : 0x16;
				if (this.lost_)
				{
					shownValue = Graph.Easing(this.value_, 0x64, 0xf, this.frame_, 0x0);
				}
				else
				{
					shownValue = Graph.Easing(this.oldValue_, this.value_, 0xa, this.frame_, 0x0);
				}
				// Layout widths: 6 pixels for the leading sprite, 5 per integer digit, 3 for the
				// separator and 5 per fractional digit. The total centres the number on x.
				int intWidth = ext.util.Lib.GetNumWidth(shownValue / 0x64) * 0x5;
				int fracWidth = (ext.util.Lib.GetNumWidth(0x64L) - 0x1) * 0x5;
				int totalWidth = 0x6 + intWidth + 0x3 + fracWidth;
				float drawX = x - totalWidth / 0x2;
				float drawY = y - 14f;
				// The bounce table only covers frames 0 to 5; later frames draw at the base
				// height.
				if (this.frame_ < NUM_ANIME_TABLE.Length)
				{
					drawY += NUM_ANIME_TABLE[this.frame_];
				}
				// The integer part is shownValue / 100 and the fraction shownValue % 100, padded
				// with '0', so 105 draws as 1 and 05.
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, drawX, drawY, seb, 0xd);
				drawX += 6f;
				ScriptObjectBase.apdat_.DrawNumImage(g, seb, shownValue / 0x64, drawX, drawY, 0x0, 0x1, null, 1f);
				drawX += intWidth;
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, drawX, drawY + 4f, seb, 0xe);
				drawX += 3f;
				ScriptObjectBase.apdat_.DrawNumImage(g, seb, kairo.unity.util.StringUtil.FormatString(string.Empty + shownValue % 0x64, ext.util.Lib.GetNumWidth(0x64L) - 0x1, '0'), drawX, drawY);
				if (this.lost_)
				{
					ScriptObjectBase.apdat_.DrawEffect(g, originX, originY, 0x6, this.frame_);
				}
			}

			/// <summary>
			/// The same number layout as Draw, without animation. Anchor bit 0x2 shifts left by
			/// half the width and bit 0x4 by the full width; with both bits set, both shifts apply.
			/// Without either bit, sx is the left edge.
			/// </summary>
			public static void DrawCommaNum(kairo.unity.ui.Graphics g, int val, float sx, float sy, int anchor, int seb)
			{
				int intWidth = ext.util.Lib.GetNumWidth(val / 0x64) * 0x5;
				int fracWidth = (ext.util.Lib.GetNumWidth(0x64L) - 0x1) * 0x5;
				int totalWidth = 0x6 + intWidth + 0x3 + fracWidth;
				if ((anchor & 0x2) != 0)
				{
					sx -= totalWidth / 0x2;
				}
				if ((anchor & 0x4) != 0)
				{
					sx -= totalWidth;
				}
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, sx, sy, seb, 0xd);
				sx += 6f;
				ScriptObjectBase.apdat_.DrawNumImage(g, seb, val / 0x64, sx, sy, 0x0, 0x1, null, 1f);
				sx += intWidth;
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, sx, sy + 4f, seb, 0xe);
				sx += 3f;
				ScriptObjectBase.apdat_.DrawNumImage(g, seb, kairo.unity.util.StringUtil.FormatString(string.Empty + val % 0x64, ext.util.Lib.GetNumWidth(0x64L) - 0x1, '0'), sx, sy);
			}

			/// <summary>
			/// Load must read these four values in this order.
			/// </summary>
			public void Save(java.io.OutputStream os)
			{
				kairo.unity.util.StreamUtil.WriteInt(os, this.oldValue_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.value_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.frame_);
				kairo.unity.util.StreamUtil.WriteBoolean(os, this.lost_);
			}
			public void Load(java.io.InputStream ism)
			{
				this.oldValue_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.value_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.frame_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.lost_ = kairo.unity.util.StreamUtil.ReadBoolean(ism);
			}
		}

		/// <summary>
		/// An id with a point (Ax_, Ay_); the copy constructor copies all three fields.
		/// </summary>
		public class LiftInfo
		{
			public int id_;
		
			public int Ax_;
		
			public int Ay_;
		
			public LiftInfo()
			{
			}

			public LiftInfo(HumanCustomer.LiftInfo info)
			{
				this.id_ = info.id_;
				this.Ax_ = info.Ax_;
				this.Ay_ = info.Ay_;
			}

			public LiftInfo(int id, int ax, int ay)
			{
				this.id_ = id;
				this.Ax_ = ax;
				this.Ay_ = ay;
			}

			public void Save(java.io.OutputStream os)
			{
				kairo.unity.util.StreamUtil.WriteInt(os, this.id_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.Ax_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.Ay_);
			}
			public void Load(java.io.InputStream ism)
			{
				this.id_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.Ax_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.Ay_ = kairo.unity.util.StreamUtil.ReadInt(ism);
			}
		}

		/// <summary>
		/// One point of a trick route: the grid cell it came from, a chip model ID (-1 for none), a
		/// position in map pixels, the trick to play and a direction. Nodes sampled from a curve
		/// carry curve_ and frame_ values other than -1; straight nodes carry -1 in both.
		/// </summary>
		public class TrickNode
		{
			public const int DIR_LEFT = 0x0;
		
			public const int DIR_CENTER = 0x1;
		
			public const int DIR_RIGHT = 0x2;
		
			public const int CURVE_LEFT_RIGHT = 0x0;
		
			public const int CURVE_RIGHT_LEFT = 0x1;
		
			public int aryX_;
		
			public int aryY_;
		
			public int trickChipModelID_;
		
			public int x_;
		
			public int y_;
		
			public int curve_;
		
			public int frame_;
		
			public int dir_;
		
			public int trickID_;

			/// <summary>
			/// Grid steps indexed by DIR_LEFT, DIR_CENTER and DIR_RIGHT: left adds 1 to y, right
			/// adds 1 to x, and centre adds 1 to both. No step decreases either coordinate, so a
			/// walk always moves forward.
			/// </summary>
			public static int[][] DIRS = new int[][]
			{
				new int[] 
				{
					0x0,
					0x1
				},
				new int[] 
				{
					0x1,
					0x1
				},
				new int[] 
				{
					0x1,
					0x0
				}
			};

			/// <summary>
			/// Direction pairs for each curve kind: index 0 is left then right and index 1 is right
			/// then left, matching CURVE_LEFT_RIGHT and CURVE_RIGHT_LEFT.
			/// </summary>
			public static int[][] CURVES = new int[][]
			{
				new int[] 
				{
					0x0,
					0x2
				},
				new int[] 
				{
					0x2,
					0x0
				}
			};

			public TrickNode()
			{
			}

			public TrickNode(int aryX, int aryY, int trickChipModel, int x, int y, int trickID, int dir, int curve = -1, int frame = -1)
			{
				this.aryX_ = aryX;
				this.aryY_ = aryY;
				this.trickChipModelID_ = trickChipModel;
				this.x_ = x;
				this.y_ = y;
				this.curve_ = curve;
				this.frame_ = frame;
				this.dir_ = dir;
				this.trickID_ = trickID;
			}

			/// <summary>
			/// Returns null for nodes without a chip, which CreateTrickNode marks with -1.
			/// </summary>
			public data.ChipModel GetChipModel()
			{
				if (this.trickChipModelID_ < 0)
				{
					return null;
				}
				return ScriptObjectBase.apdat_.chipModelList_[this.trickChipModelID_];
			}

			public data.Trick GetTrick()
			{
				return ScriptObjectBase.apdat_.trickList_[this.trickID_];
			}

			/// <summary>
			/// Straight nodes use the trick's straight-run sprite. Curve nodes use the curve sprite
			/// for their curve_ index.
			/// </summary>
			public int GetSeb()
			{
				data.Trick trick = ScriptObjectBase.apdat_.trickList_[this.trickID_];
				int seb = trick.schussSeb_;
				if (this.curve_ != -1 && this.frame_ != -1)
				{
					seb = trick.curveSeb_[this.curve_];
				}
				return seb;
			}

			/// <summary>
			/// Curve nodes use the sample index stored at creation. Straight nodes derive the frame
			/// from the ski angle toward (x_, y_) divided by 30 and clamped to the sprite's frame
			/// range. For example, an angle of 95 gives 3, and a 3-frame sprite clamps that to 2.
			/// </summary>
			public int GetFrame(HumanCustomer h)
			{
				int frame = 0x0;
				if (this.curve_ != -1 && this.frame_ != -1)
				{
					frame = this.frame_;
				}
				else
				{
					int angleFrame = h.ColSkiAngle(this.x_, this.y_) / 0x1e;
					int maxFrame = ScriptObjectBase.apdat_.resWear_.seb[this.GetSeb()].GetMaxFrame();
					if (angleFrame < 0)
					{
						angleFrame = 0x0;
					}
					if (maxFrame - 0x1 < angleFrame)
					{
						angleFrame = maxFrame - 0x1;
					}
					frame = angleFrame;
				}
				return frame;
			}

			/// <summary>
			/// Load reads these nine ints in this same order.
			/// </summary>
			public void Save(java.io.OutputStream os)
			{
				kairo.unity.util.StreamUtil.WriteInt(os, this.aryX_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.aryY_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.trickChipModelID_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.x_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.y_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.curve_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.frame_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.dir_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.trickID_);
			}

			public void Load(java.io.InputStream ism)
			{
				this.aryX_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.aryY_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.trickChipModelID_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.x_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.y_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.curve_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.frame_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.dir_ = kairo.unity.util.StreamUtil.ReadInt(ism);
				this.trickID_ = kairo.unity.util.StreamUtil.ReadInt(ism);
			}
		}

		/// <summary>
		/// Builds the trick route from the customer's current position. It returns an empty list
		/// when the cell walk yields no cells.
		/// </summary>
		private List<HumanCustomer.TrickNode> CreateTrickNode()
		{
			int style = this.GetStyle();
			List<int> pattern = new List<int>();
			int param = GetParam(0x1);
			bool schoolPlay = this.IsSchoolPlay();
			// pattern is empty at this point, so the base order is always left, right, right,
			// left.
			if (pattern.Count <= 0)
			{
				pattern.Add(0x0);
				pattern.Add(0x2);
				pattern.Add(0x2);
				pattern.Add(0x0);
			}
			// School play keeps that order. Otherwise a coin flip rotates it by a random offset or
			// walks it backwards. With offset 1, forward gives right, right, left, left, and
			// backward gives right, left, left, right.
			List<int> dirOrder = new List<int>();
			int offset = ext.util.Lib.Random(pattern.Count);
			if (schoolPlay)
			{
				for (int i = 0x0; i < pattern.Count; i++)
				{
					dirOrder.Add(pattern[i]);
				}
			}
			else if (ext.util.Lib.Random(0x2) == 0x0)
			{
				for (int j = 0x0; j < pattern.Count; j++)
				{
					dirOrder.Add(pattern[(offset + j) % pattern.Count]);
				}
			}
			else
			{
				for (int k = pattern.Count - 0x1; 0x0 <= k; k--)
				{
					dirOrder.Add(pattern[(offset - k + pattern.Count) % pattern.Count]);
				}
			}
			List<int[]> trickCells = this.GetTrickCells(dirOrder, schoolPlay);
			if (Config.DEBUG)
			{
				this.debugTrickCells_ = trickCells;
			}
			List<HumanCustomer.TrickNode> nodes = new List<HumanCustomer.TrickNode>();
			if (trickCells.Count <= 0)
			{
				return nodes;
			}
			// Style 0 uses one trick for the whole route. In school play it depends on instructor
			// level (1 gives trick 2, 2 gives trick 1, otherwise trick 0); outside school play,
			// param of 400 or more gives 1, 200 or more gives 2, and otherwise 0. Style 1 draws
			// from a pool that grows past strict thresholds; for example, param 350 gives {3, 7,
			// 4, 5}. Style 2 uses trick 8. Any other style keeps trick 0.
			int trickID = 0x0;
			List<int> trickPool = new List<int>();
			if (style == 0x0)
			{
				if (schoolPlay)
				{
					trickID = 0x0;
					int instructorLv = this.GetInstructorLv();
					if (instructorLv == 0x1)
					{
						trickID = 0x2;
					}
					if (instructorLv == 0x2)
					{
						trickID = 0x1;
					}
				}
				else if (400 <= param)
				{
					trickID = 0x1;
				}
				else if (200 <= param)
				{
					trickID = 0x2;
				}
			}
			else if (style == 0x1)
			{
				trickPool.Add(0x3);
				if (200 < param)
				{
					trickPool.Add(0x7);
				}
				if (300 < param)
				{
					trickPool.Add(0x4);
					trickPool.Add(0x5);
				}
				if (400 < param)
				{
					trickPool.Add(0x6);
				}
				trickID = ext.util.Lib.Random<int>(trickPool);
			}
			else if (style == 0x2)
			{
				trickID = 0x8;
			}
			data.Trick trick = HumanBase.apdat_.trickList_[trickID];
			// Walks consecutive cell pairs. The curve branch also advances l to consume the middle
			// cell, so a curve uses three cells.
			for (int l = 0x0; l < trickCells.Count - 0x1; l++)
			{
				// Only style 1 fills trickPool, so only style 1 rerolls, once every two pairs.
				if (l % 0x2 == 0x0 && 0x0 < trickPool.Count)
				{
					trickID = ext.util.Lib.Random<int>(trickPool);
					trick = HumanBase.apdat_.trickList_[trickID];
				}
				int[] cell = trickCells[l];
				int[] nextCell = trickCells[l + 0x1];
				// A straight pair gets one node a quarter of the way from this cell's centre to
				// the next; for example, centres (100, 200) and (140, 240) give (110, 210).
				if (cell[0x2] == nextCell[0x2])
				{
					int[] playAreaCellCenter = this.map_.GetPlayAreaCellCenter(cell[0x0], cell[0x1], 0x0, 0x0);
					int nodeX = playAreaCellCenter[0x0];
					int nodeY = playAreaCellCenter[0x1];
					playAreaCellCenter = this.map_.GetPlayAreaCellCenter(nextCell[0x0], nextCell[0x1], 0x0, 0x0);
					int nextX = playAreaCellCenter[0x0];
					int nextY = playAreaCellCenter[0x1];
					nodeX += (nextX - nodeX) / 0x4;
					nodeY += (nextY - nodeY) / 0x4;
					// A node less than 10 pixels below the customer's y is moved to where its
					// segment crosses the vertical line under the customer, from y+10 to y+1000.
					// If the segment does not reach that line, the next centre is used instead, so
					// the route never starts behind the customer.
					if (nodeY < this.y_ + 0xa)
					{
						float[] hit = new float[0x2];
						if (KairoMath.CheckHitLine(nodeX, nodeY, nextX, nextY, this.x_, this.y_ + 0xa, this.x_, this.y_ + 0x3e8, hit))
						{
							nodeX = (int)hit[0x0];
							nodeY = (int)hit[0x1];
						}
						else
						{
							nodeX = nextX;
							nodeY = nextY;
						}
					}
					nodes.Add(new HumanCustomer.TrickNode(cell[0x0], cell[0x1], cell[0x3], nodeX, nodeY, trickID, cell[0x2], -0x1, -0x1));
				}
				else if (l + 0x2 < trickCells.Count)
				{
					// Curve kind comes from the CURVES pair matching the two directions. It stays
					// 0 when none matches, as with a pair that involves centre.
					int curveKind = 0;
					for (int m = 0x0; m < HumanCustomer.TrickNode.CURVES.Length; m++)
					{
						if (HumanCustomer.TrickNode.CURVES[m][0x0] == cell[0x2] && HumanCustomer.TrickNode.CURVES[m][0x1] == nextCell[0x2])
						{
							curveKind = m;
							break;
						}
					}
					int[] endCell = trickCells[l + 0x2];
					// A tight offset is used when the route swings out and straight back (the
					// first and third directions match and the middle differs) or when the curve
					// starts from centre.
					bool oneStepOffset = false;
					if (cell[0x2] == endCell[0x2] && cell[0x2] != nextCell[0x2])
					{
						oneStepOffset = true;
					}
					if (cell[0x2] == 0x1)
					{
						oneStepOffset = true;
					}
					int[] playAreaCellCenter = this.map_.GetPlayAreaCellCenter(cell[0x0], cell[0x1], 0x0, 0x0);
					int startX = playAreaCellCenter[0x0];
					int startY = playAreaCellCenter[0x1];
					// When nodes already exist, the curve starts at the last node so the route
					// stays continuous.
					if (0x0 < nodes.Count)
					{
						HumanCustomer.TrickNode trickNode = nodes[nodes.Count - 0x1];
						startX = trickNode.x_;
						startY = trickNode.y_;
					}
					playAreaCellCenter = this.map_.GetPlayAreaCellCenter(nextCell[0x0], nextCell[0x1], 0x0, 0x0);
					int controlX = playAreaCellCenter[0x0];
					int controlY = playAreaCellCenter[0x1];
					// The start is pulled in front of the customer as for straight nodes, but on a
					// miss the start is left unchanged.
					if (startY < this.y_ + 0xa)
					{
						float[] hit = new float[0x2];
						if (KairoMath.CheckHitLine(startX, startY, controlX, controlY, this.x_, this.y_ + 0xa, this.x_, this.y_ + 0x3e8, hit))
						{
							startX = (int)hit[0x0];
							startY = (int)hit[0x1];
						}
					}
					// The tight case moves the control point one STEP_X: rightward from a left
					// start and leftward from a right start. Otherwise it is pushed outward by a
					// curveBulge_ entry times STEP_X, a random entry or the last one in school
					// play.
					if (oneStepOffset)
					{
						if (cell[0x2] == 0x0)
						{
							controlX += Map.STEP_X;
						}
						if (cell[0x2] == 0x2)
						{
							controlX -= Map.STEP_X;
						}
					}
					else
					{
						int bulgeIndex = ext.util.Lib.Random(trick.curveBulge_.Length);
						if (schoolPlay)
						{
							bulgeIndex = trick.curveBulge_.Length - 0x1;
						}
						if (cell[0x2] == 0x0)
						{
							controlX -= trick.curveBulge_[bulgeIndex] * Map.STEP_X;
						}
						if (cell[0x2] == 0x2)
						{
							controlX += trick.curveBulge_[bulgeIndex] * Map.STEP_X;
						}
					}
					playAreaCellCenter = this.map_.GetPlayAreaCellCenter(endCell[0x0], endCell[0x1], 0x0, 0x0);
					int endX = playAreaCellCenter[0x0];
					int endY = playAreaCellCenter[0x1];
					// A curve starting from centre gets three plain straight nodes at start,
					// control and end instead of sampled points.
					if (cell[0x2] == 0x1)
					{
						nodes.Add(new HumanCustomer.TrickNode(cell[0x0], cell[0x1], cell[0x3], startX, startY, trickID, cell[0x2], -0x1, -0x1));
						nodes.Add(new HumanCustomer.TrickNode(nextCell[0x0], nextCell[0x1], nextCell[0x3], controlX, controlY, trickID, nextCell[0x2], -0x1, -0x1));
						nodes.Add(new HumanCustomer.TrickNode(endCell[0x0], endCell[0x1], endCell[0x3], endX, endY, trickID, endCell[0x2], -0x1, -0x1));
					}
					else
					{
						// The curve kind is corrected from where the control point lies: kind 0
						// becomes 1 when the control is right of the start, and kind 1 becomes 0
						// when it is left, so the sprite follows the actual bend.
						int actualCurve = curveKind;
						if (curveKind == 0x0)
						{
							if (startX < controlX)
							{
								actualCurve = 0x1;
							}
						}
						else if (curveKind == 0x1 && controlX < startX)
						{
							actualCurve = 0x0;
						}
						int curveMaxFrame = trick.GetCurveMaxFrame(actualCurve);
						for (int n = 0x0; n < curveMaxFrame; n++)
						{
							// The Bezier parameter steps in 4096ths. With 8 frames the samples are
							// 512, 1024 and so on up to 4096; integer division can fall just
							// short, as 7 frames end at 4095.
							int bezierParam = 0x1000 / curveMaxFrame * (n + 0x1);
							int[] point = Graph.Bezier(startX, startY, controlX, controlY, endX, endY, bezierParam, null);
							// Samples are kept at least 18 pixels below the customer's y.
							if (point[0x1] < this.y_ + 0x12)
							{
								point[0x1] = (int)this.y_ + 0x12;
							}
							// Storing the sample index as frame_ and the curve kind as curve_
							// makes GetSeb and GetFrame use the curve sprite and step through it
							// node by node.
							nodes.Add(new HumanCustomer.TrickNode(cell[0x0], cell[0x1], endCell[0x3], point[0x0], point[0x1], trickID, endCell[0x2], actualCurve, n));
						}
					}
					l++;
				}
				else
				{
					// Last pair, or a turn too near the end for a curve: one node at the next
					// cell's centre. Its chip is taken from this cell, or from the next cell when
					// this cell has none.
					int[] playAreaCellCenter = this.map_.GetPlayAreaCellCenter(nextCell[0x0], nextCell[0x1], 0x0, 0x0);
					int chipModelID = cell[0x3];
					int aryX = cell[0x0];
					int aryY = cell[0x1];
					if (chipModelID == -0x1)
					{
						chipModelID = nextCell[0x3];
						aryX = nextCell[0x0];
						aryY = nextCell[0x1];
					}
					nodes.Add(new HumanCustomer.TrickNode(aryX, aryY, chipModelID, playAreaCellCenter[0x0], playAreaCellCenter[0x1], trickID, nextCell[0x2], -0x1, -0x1));
				}
			}
			return nodes;
		}

		/// <summary>
		/// Uses the customer's own map and position.
		/// </summary>
		private List<int[]> GetTrickCells(List<int> indexs, bool school)
		{
			return GetTrickCells(indexs, this.map_, this.x_, this.y_, school);
		}

		/// <summary>
		/// After the walk, each cell's chip ID moves to the following cell and the first cell gets
		/// -1. For example, chips [-1, 5, 5, -1] become [-1, -1, 5, 5], so a ramp is tagged on the
		/// cells after the one where it was found.
		/// </summary>
		public static List<int[]> GetTrickCells(List<int> indexs, Map map, float x, float y, bool school)
		{
			List<int[]> cells = _GetTrickCells(indexs, map, x, y, school);
			int[] chipIDs = new int[cells.Count];
			for (int i = 0x0; i < chipIDs.Length; i++)
			{
				chipIDs[i] = cells[i][0x3];
			}
			cells[0x0][0x3] = -0x1;
			for (int j = 0x0; j < cells.Count - 0x1; j++)
			{
				cells[j + 0x1][0x3] = chipIDs[j];
			}
			return cells;
		}

		/// <summary>
		/// Each entry is {cellX, cellY, direction index, chip model ID or -1}. Cell coordinates are
		/// a third of map-chip coordinates, which is why the end test divides pisteEndY_ by 3 and
		/// GetTrickChip multiplies by 3. The walk repeats until a step reaches that end row.
		/// </summary>
		public static List<int[]> _GetTrickCells(List<int> indexs, Map map, float x, float y, bool school)
		{
			List<int[]> cells = new List<int[]>();
			int[] playAreaCellLocation = map.GetPlayAreaCellLocation(x, y);
			int cellX = playAreaCellLocation[0x0];
			int cellY = playAreaCellLocation[0x1];
			int[][] dirs = HumanCustomer.TrickNode.DIRS;
			int orderPos = 0x0;
			bool done = false;
			int retryCount = 0x0;
			while (!done)
			{
				int index = indexs[orderPos];
				int nextX = cellX + dirs[index][0x0];
				int nextY = cellY + dirs[index][0x1];
				int playAreaState = map.GetPlayAreaState(nextX, nextY);
				int[] trickChip = null;
				bool freeNearby = false;
				// Checks whether any direction in the order, starting from the current position in
				// it, leads to a cell in play-area state 0.
				for (int i = 0x0; i < indexs.Count; i++)
				{
					int index2 = indexs[(orderPos + i) % indexs.Count];
					int checkX = cellX + dirs[index2][0x0];
					int checkY = cellY + dirs[index2][0x1];
					int playAreaState2 = map.GetPlayAreaState(checkX, checkY);
					if (playAreaState2 == 0x0)
					{
						freeNearby = true;
						break;
					}
				}
				// Ramps are always taken when no free cell is near, and in school play; otherwise
				// they are taken about half the time.
				if (!freeNearby || school || ext.util.Lib.Random(101) < 50)
				{
					// Without a state-0 neighbour, and always in school play, ramps are sought.
					// The centre direction is tried first, then the planned direction.
					trickChip = HumanCustomer.GetTrickChip(cellX, cellY, 0x1, map);
					if (trickChip == null)
					{
						trickChip = HumanCustomer.GetTrickChip(cellX, cellY, index, map);
					}
				}
				// A ramp adds two cells, the take-off and the landing, both tagged with the ramp's
				// direction and model. The walk then moves to the landing cell without advancing
				// the order, and returns at once when the landing is past the end row.
				if (trickChip != null)
				{
					index = trickChip[0x0];
					nextX = cellX + dirs[index][0x0];
					nextY = cellY + dirs[index][0x1];
					cells.Add(new int[] { cellX, cellY, index, trickChip[0x1] });
					cells.Add(new int[] { nextX, nextY, index, trickChip[0x1] });
					cellX = nextX;
					cellY = nextY;
					if (map.pisteEndY_ / 0x3 <= nextY)
					{
						return cells;
					}
				}
				else
				{
					// A state-1 target makes the walk try the next direction in place, up to one
					// try per direction in the order; when all have been tried, it steps centre.
					if (playAreaState == 0x1)
					{
						retryCount++;
						if (retryCount < indexs.Count)
						{
							orderPos = (orderPos + 0x1) % indexs.Count;
							continue;
						}
						index = 0x1;
						nextX = cellX + dirs[index][0x0];
						nextY = cellY + dirs[index][0x1];
						retryCount = 0x0;
					}
					else if (playAreaState == 0x0)
					{
						orderPos = (orderPos + 0x1) % indexs.Count;
					}
					else
					{
						bool noFreeCell = true;
						for (int j = 0x0; j < indexs.Count; j++)
						{
							int tryDir = indexs[(orderPos + j) % indexs.Count];
							int tryX = cellX + dirs[tryDir][0x0];
							int tryY = cellY + dirs[tryDir][0x1];
							playAreaState = map.GetPlayAreaState(tryX, tryY);
							if (playAreaState == 0x0)
							{
								orderPos = (orderPos + j) % indexs.Count;
								index = tryDir;
								nextX = tryX;
								nextY = tryY;
								noFreeCell = false;
								break;
							}
						}
						if (noFreeCell)
						{
							int minScore = 0x7fffffff;
							int bestDir = 0x0;
							for (int k = 0x0; k < dirs.Length; k++)
							{
								nextX = cellX + dirs[k][0x0];
								nextY = cellY + dirs[k][0x1];
								int score = map.GetPlayAreaState(nextX, nextY) - 0x2;
								if (0x0 < score && score < minScore)
								{
									minScore = score;
									bestDir = k;
								}
							}
							index = bestDir;
							nextX = cellX + dirs[index][0x0];
							nextY = cellY + dirs[index][0x1];
						}
						else
						{
							orderPos = (orderPos + 0x1) % indexs.Count;
						}
					}
					// Before stepping, a candidate is rejected when this cell and the two before
					// it share one centre y. It is also rejected when its centre equals one of the
					// last three recorded cells, or shares a y with two of them. Rejection retries
					// from the same cell with the order already advanced.
					retryCount = 0x0;
					if (0x0 < cells.Count)
					{
						int[] recentCell = cells[cells.Count - 0x1];
						int[] playAreaCellCenter = map.GetPlayAreaCellCenter(recentCell[0x0], recentCell[0x1], 0x0, 0x0);
						int lastCenterY = playAreaCellCenter[0x1];
						playAreaCellCenter = map.GetPlayAreaCellCenter(nextX, nextY, 0x0, 0x0);
						if (lastCenterY == playAreaCellCenter[0x1] && 0x1 < cells.Count)
						{
							recentCell = cells[cells.Count - 0x2];
							playAreaCellCenter = map.GetPlayAreaCellCenter(recentCell[0x0], recentCell[0x1], 0x0, 0x0);
							if (lastCenterY == playAreaCellCenter[0x1])
							{
								continue;
							}
						}
						int hitLimit = 0x2;
						int hits = 0x0;
						playAreaCellCenter = map.GetPlayAreaCellCenter(nextX, nextY, 0x0, 0x0);
						int nextCenterX = playAreaCellCenter[0x0];
						int nextCenterY = playAreaCellCenter[0x1];
						for (int l = 0x0; l < 0x3; l++)
						{
							if (cells.Count - 0x1 - l < 0x0)
							{
								break;
							}
							recentCell = cells[cells.Count - l - 0x1];
							playAreaCellCenter = map.GetPlayAreaCellCenter(recentCell[0x0], recentCell[0x1], 0x0, 0x0);
							if (nextCenterX == playAreaCellCenter[0x0] && nextCenterY == playAreaCellCenter[0x1])
							{
								hits = hitLimit;
								break;
							}
							if (nextCenterY == playAreaCellCenter[0x1])
							{
								hits++;
							}
						}
						if (hitLimit <= hits)
						{
							continue;
						}
					}
					// A plain step records the cell being left, with the chosen direction and no
					// chip.
					cells.Add(new int[] { cellX, cellY, index, -0x1 });
					cellX = nextX;
					cellY = nextY;
					if (map.pisteEndY_ / 0x3 <= nextY)
					{
						done = true;
						break;
					}
				}
			}
			return cells;
		}

		/// <summary>
		/// Inspects the neighbouring cell in dir at map-chip scale and returns {dir, chip model ID}
		/// when it holds a jump-ramp Building. A PISTE_POKO ramp counts only for the centre
		/// direction. A PISTE_JUMP ramp counts only when the building's dir_ fits: 1 for right, 2
		/// for centre, 3 for left. Otherwise it returns null.
		/// </summary>
		private static int[] GetTrickChip(int sx, int sy, int dir, Map map)
		{
			int x = (sx + HumanCustomer.TrickNode.DIRS[dir][0x0]) * 0x3;
			int y = (sy + HumanCustomer.TrickNode.DIRS[dir][0x1]) * 0x3;
			MapChip mapChip = map.GetMapChip(x, y);
			int foundDir = -0x1;
			int chipModelID = -0x1;
			if (mapChip != null && mapChip.building_ is Building && mapChip.building_.GetModel().IsJumpRamp())
			{
				Building building = (Building)(object)mapChip.building_;
				data.ChipModel model = building.GetModel();
				if (model.buildPisteType_ == data.ChipModel.PISTE_POKO)
				{
					if (dir == 0x1)
					{
						foundDir = dir;
						chipModelID = model.id_;
					}
				}
				else if (model.buildPisteType_ == data.ChipModel.PISTE_JUMP)
				{
					bool dirMatches = false;
					if (dir == 0x2 && building.dir_ == 0x1)
					{
						dirMatches = true;
					}
					if (dir == 0x1 && building.dir_ == 0x2)
					{
						dirMatches = true;
					}
					if (dir == 0x0 && building.dir_ == 0x3)
					{
						dirMatches = true;
					}
					if (dirMatches)
					{
						foundDir = dir;
						chipModelID = model.id_;
					}
				}
			}
			if (foundDir < 0x0 || chipModelID < 0x0)
			{
				return null;
			}
			return new int[] { foundDir, chipModelID };
		}

		/// <summary>
		/// Reads element 1 of an object array. That element must be a boxed float, because unboxing
		/// any other boxed type to float throws InvalidCastException.
		/// </summary>
		private static double GetSortValue(object obj)
		{
			object[] entry = (object[])obj;
			return (float)entry[0x1];
		}
	}
}
