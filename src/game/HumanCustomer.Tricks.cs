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

		public class JumpEvent
		{
			public int modelID_;
		
			public float vx_;
		
			public float vy_;
		
			public int step_;
		
			public int jumpSeb_;
		
			public int landingSeb_;
		
			public int frame_;
		
			public int jumpFrame_;
		
			public float jumpPow_;
		
			public float jumpHeight_;
		
			public JumpEvent()
			{
			}

			public bool Update(HumanCustomer h, int[] scr, int expType, int expMulType, int subHPMul)
			{
				h.vx_ = this.vx_;
				h.vy_ = this.vy_;
				if (this.step_ == 0)
				{
					// With a height of zero or below, step 0 does nothing, so a jump must start
					// with a positive height to ever land.
					if (0f < this.jumpHeight_)
					{
						h.overwriteSeb_ = this.jumpSeb_;
						int num = ScriptObjectBase.apdat_.resWear_.seb[h.overwriteSeb_].GetMaxFrame();
						this.frame_++;
						if (num - 0x1 < this.frame_)
						{
							this.frame_ = num - 0x1;
						}
						h.frame_ = this.frame_;
						this.jumpFrame_++;
						// Per-frame gravity term grows with the square of air time, so the upward
						// power drops faster each frame. Example: on the 4th airborne frame it is
						// 4*4*0.098*0.25 = 0.392.
						float num2 = this.jumpFrame_ * this.jumpFrame_ * 0.098f * 0.25f;
						this.jumpPow_ -= num2;
						this.jumpHeight_ += this.jumpPow_;
						// Landing: rewards scale with frames spent in the air and with the
						// elevation rank (plus one, so the lowest rank still counts). Example: 10
						// air frames at rank 2 give exp 10*3*30 = 900 and kirameki 10*50 + 10*3*4
						// = 620.
						if (this.jumpHeight_ <= 0f)
						{
							int elevationRank = h.map_.GetElevationRank(h.y_) + 0x1;
							h.AddExp(scr, expType, (this.jumpFrame_ * elevationRank) * 0x1e);
							h.AddKirameki((this.jumpFrame_ * 0x32) + (this.jumpFrame_ * elevationRank) * 0x4);
							h.SubPhysical((this.jumpFrame_ + elevationRank) * PHYSICAL_MUL * subHPMul);
							// Model 0x12e gives half the multiplier gain (50*2 = 100) of every
							// other ramp (100*2 = 200).
							h.AddExpMul(scr, expMulType, (this.modelID_ != 0x12e ? 0x64 : 0x32) * 0x2, false);
							// Clearing the jump state before switching to step 1 keeps this branch
							// from firing again on the next frame.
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
					int num3 = ScriptObjectBase.apdat_.resWear_.seb[h.overwriteSeb_].GetMaxFrame();
					this.frame_++;
					// Returns true exactly once, when the landing animation has reached its last
					// frame; the caller can take that as the end of the event.
					if (num3 - 0x1 < this.frame_)
					{
						this.frame_ = num3 - 0x1;
						h.frame_ = this.frame_;
						return true;
					}
					h.frame_ = this.frame_;
				}
				return false;
			}
			/// <summary>
			/// Field order must match Load exactly; the stream carries no field tags.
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
		/// Multiplier values are fixed-point with two decimals: DIV_RATE 100 means 1.00x, so 250
		/// shows as "2.50".
		/// </summary>
		public class ExpMulObj
		{
			public const int DIV_RATE = 0x64;
		
			public int oldValue_;
		
			public int value_;
		
			public int frame_;
		
			public bool lost_;

			public static int[] NUM_ANIME_TABLE = new int[] { 0x0, -1, -2, -1, 0x0, 0x0 };

			public ExpMulObj()
			{
				this.lost_ = false;
			}

			public bool Update()
			{
				this.frame_++;
				// The popup lives for 21 updates; false tells the owner to drop it.
				if (20 < this.frame_)
				{
					return false;
				}
				return true;
			}

			public void Draw(kairo.unity.ui.Graphics g, float x, float y)
			{
				float num = x;
				float num2 = y;
				if (this.lost_)
				{
					// A lost multiplier drifts up along a Bezier curve; the parameter is scaled to
					// 0..4096 over the effect's frame count.
					y += ext.util.Lib.Bezier(0L, -20L, 0L, 4096 / ScriptObjectBase.apdat_.GetEffectMaxFrame(0x6) * this.frame_);
				}
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, x, y, 0x57);
				ScriptObjectBase.apdat_.resGame_.DrawSeb(g, x - 8f, y - 23f, 0x33);
				int num3 = 0x0;
				int num4 = (!this.lost_) ? 0x11 : 0x16;
				if (this.lost_)
				{
					// When lost, the shown value eases back down to 100 (1.00x); otherwise it
					// eases from the old value to the new one.
					num3 = Graph.Easing(this.value_, 0x64, 0xf, this.frame_, 0x0);
				}
				else
				{
					num3 = Graph.Easing(this.oldValue_, this.value_, 0xa, this.frame_, 0x0);
				}
				// Layout width: 5 pixels per integer digit, 6 for the leading sign, 3 for the
				// decimal point, and 5 for each of the two decimal digits. Example: 1234 is
				// "12.34", width 6 + 10 + 3 + 10 = 29.
				int num5 = ext.util.Lib.GetNumWidth(num3 / 0x64) * 0x5;
				int num6 = (ext.util.Lib.GetNumWidth(0x64L) - 0x1) * 0x5;
				int num7 = 0x6 + num5 + 0x3 + num6;
				float num8 = x - num7 / 0x2;
				float num9 = y - 14f;
				// The table gives a short bounce on the first six frames; later frames draw at
				// rest.
				if (this.frame_ < NUM_ANIME_TABLE.Length)
				{
					num9 += NUM_ANIME_TABLE[this.frame_];
				}
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, num8, num9, num4, 0xd);
				num8 += 6f;
				ScriptObjectBase.apdat_.DrawNumImage(g, num4, num3 / 0x64, num8, num9, 0x0, 0x1, null, 1f);
				num8 += num5;
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, num8, num9 + 4f, num4, 0xe);
				num8 += 3f;
				// The fraction is zero-padded to two digits, so 105 shows as "1.05", not "1.5".
				ScriptObjectBase.apdat_.DrawNumImage(g, num4, kairo.unity.util.StringUtil.FormatString(string.Empty + num3 % 0x64, ext.util.Lib.GetNumWidth(0x64L) - 0x1, '0'), num8, num9);
				if (this.lost_)
				{
					ScriptObjectBase.apdat_.DrawEffect(g, num, num2, 0x6, this.frame_);
				}
			}

			/// <summary>
			/// Same layout as Draw. Bit 0x2 of anchor centers the text and bit 0x4 right-aligns it;
			/// with both set the offsets add up.
			/// </summary>
			public static void DrawCommaNum(kairo.unity.ui.Graphics g, int val, float sx, float sy, int anchor, int seb)
			{
				int num = ext.util.Lib.GetNumWidth(val / 0x64) * 0x5;
				int num2 = (ext.util.Lib.GetNumWidth(0x64L) - 0x1) * 0x5;
				int num3 = 0x6 + num + 0x3 + num2;
				if ((anchor & 0x2) != 0)
				{
					sx -= num3 / 0x2;
				}
				if ((anchor & 0x4) != 0)
				{
					sx -= num3;
				}
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, sx, sy, seb, 0xd);
				sx += 6f;
				ScriptObjectBase.apdat_.DrawNumImage(g, seb, val / 0x64, sx, sy, 0x0, 0x1, null, 1f);
				sx += num;
				ScriptObjectBase.apdat_.resCom_.DrawSeb(g, sx, sy + 4f, seb, 0xe);
				sx += 3f;
				ScriptObjectBase.apdat_.DrawNumImage(g, seb, kairo.unity.util.StringUtil.FormatString(string.Empty + val % 0x64, ext.util.Lib.GetNumWidth(0x64L) - 0x1, '0'), sx, sy);
			}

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
			/// Cell steps as (dx, dy), indexed by DIR_LEFT, DIR_CENTER and DIR_RIGHT. Every step
			/// moves down by at most one row.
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
			/// Pairs of (from, to) directions for each curve kind: CURVE_LEFT_RIGHT goes from left
			/// to right, CURVE_RIGHT_LEFT from right to left.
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
			/// A node with both curve and frame set belongs to a sampled curve and uses that
			/// curve's sprite; any other node uses the straight-run sprite.
			/// </summary>
			public int GetSeb()
			{
				data.Trick trick = ScriptObjectBase.apdat_.trickList_[this.trickID_];
				int num = trick.schussSeb_;
				if (this.curve_ != -1 && this.frame_ != -1)
				{
					num = trick.curveSeb_[this.curve_];
				}
				return num;
			}

			public int GetFrame(HumanCustomer h)
			{
				int num = 0x0;
				if (this.curve_ != -1 && this.frame_ != -1)
				{
					num = this.frame_;
				}
				else
				{
					// Straight nodes pick their frame from the ski angle in steps of 30, clamped
					// to the sprite's frame range.
					int num2 = h.ColSkiAngle(this.x_, this.y_) / 0x1e;
					int maxFrame = ScriptObjectBase.apdat_.resWear_.seb[this.GetSeb()].GetMaxFrame();
					if (num2 < 0)
					{
						num2 = 0x0;
					}
					if (maxFrame - 0x1 < num2)
					{
						num2 = maxFrame - 0x1;
					}
					num = num2;
				}
				return num;
			}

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
		/// Builds the route the customer will ride. The direction pattern left, right, right, left
		/// is rotated by a random amount and, half the time, walked in reverse; school play keeps
		/// it as is.
		/// </summary>
		private List<HumanCustomer.TrickNode> CreateTrickNode()
		{
			int style = this.GetStyle();
			List<int> list = new List<int>();
			int param = GetParam(0x1);
			bool flag = this.IsSchoolPlay();
			if (list.Count <= 0)
			{
				list.Add(0x0);
				list.Add(0x2);
				list.Add(0x2);
				list.Add(0x0);
			}
			List<int> list2 = new List<int>();
			int num = ext.util.Lib.Random(list.Count);
			if (flag)
			{
				for (int i = 0x0; i < list.Count; i++)
				{
					list2.Add(list[i]);
				}
			}
			else if (ext.util.Lib.Random(0x2) == 0x0)
			{
				for (int j = 0x0; j < list.Count; j++)
				{
					list2.Add(list[(num + j) % list.Count]);
				}
			}
			else
			{
				for (int k = list.Count - 0x1; 0x0 <= k; k--)
				{
					list2.Add(list[(num - k + list.Count) % list.Count]);
				}
			}
			List<int[]> trickCells = this.GetTrickCells(list2, flag);
			if (Config.DEBUG)
			{
				this.debugTrickCells_ = trickCells;
			}
			List<HumanCustomer.TrickNode> list3 = new List<HumanCustomer.TrickNode>();
			if (trickCells.Count <= 0)
			{
				return list3;
			}
			int num2 = 0x0;
			List<int> list4 = new List<int>();
			// Style 0 picks a trick from skill or instructor level. Style 1 draws at random from a
			// pool that widens as param grows, and redraws every second cell. Style 2 always uses
			// trick 8.
			if (style == 0x0)
			{
				if (flag)
				{
					num2 = 0x0;
					int instructorLv = this.GetInstructorLv();
					if (instructorLv == 0x1)
					{
						num2 = 0x2;
					}
					if (instructorLv == 0x2)
					{
						num2 = 0x1;
					}
				}
				else if (400 <= param)
				{
					num2 = 0x1;
				}
				else if (200 <= param)
				{
					num2 = 0x2;
				}
			}
			else if (style == 0x1)
			{
				list4.Add(0x3);
				if (200 < param)
				{
					list4.Add(0x7);
				}
				if (300 < param)
				{
					list4.Add(0x4);
					list4.Add(0x5);
				}
				if (400 < param)
				{
					list4.Add(0x6);
				}
				num2 = ext.util.Lib.Random<int>(list4);
			}
			else if (style == 0x2)
			{
				num2 = 0x8;
			}
			data.Trick trick = HumanBase.apdat_.trickList_[num2];
			for (int l = 0x0; l < trickCells.Count - 0x1; l++)
			{
				if (l % 0x2 == 0x0 && 0x0 < list4.Count)
				{
					num2 = ext.util.Lib.Random<int>(list4);
					trick = HumanBase.apdat_.trickList_[num2];
				}
				int[] array = trickCells[l];
				int[] array2 = trickCells[l + 0x1];
				// Same direction on both cells: a single node a quarter of the way toward the next
				// cell, pulled onto the customer's vertical line if it would sit above them.
				if (array[0x2] == array2[0x2])
				{
					int[] playAreaCellCenter = this.map_.GetPlayAreaCellCenter(array[0x0], array[0x1], 0x0, 0x0);
					int num3 = playAreaCellCenter[0x0];
					int num4 = playAreaCellCenter[0x1];
					playAreaCellCenter = this.map_.GetPlayAreaCellCenter(array2[0x0], array2[0x1], 0x0, 0x0);
					int num5 = playAreaCellCenter[0x0];
					int num6 = playAreaCellCenter[0x1];
					num3 += (num5 - num3) / 0x4;
					num4 += (num6 - num4) / 0x4;
					if (num4 < this.y_ + 0xa)
					{
						float[] array3 = new float[0x2];
						if (KairoMath.CheckHitLine(num3, num4, num5, num6, this.x_, this.y_ + 0xa, this.x_, this.y_ + 0x3e8, array3))
						{
							num3 = (int)array3[0x0];
							num4 = (int)array3[0x1];
						}
						else
						{
							num3 = num5;
							num4 = num6;
						}
					}
					list3.Add(new HumanCustomer.TrickNode(array[0x0], array[0x1], array[0x3], num3, num4, num2, array[0x2], -0x1, -0x1));
				}
				else if (l + 0x2 < trickCells.Count)
				{
					// The direction changes here, so this cell and the next two make one curve,
					// and the extra l++ uses up the middle cell.
					int num7 = 0;
					for (int m = 0x0; m < HumanCustomer.TrickNode.CURVES.Length; m++)
					{
						if (HumanCustomer.TrickNode.CURVES[m][0x0] == array[0x2] && HumanCustomer.TrickNode.CURVES[m][0x1] == array2[0x2])
						{
							num7 = m;
							break;
						}
					}
					int[] array4 = trickCells[l + 0x2];
					bool flag2 = false;
					// A zigzag that comes back to its starting direction, or a start from the
					// center, gets only a one-step side offset instead of a random bulge.
					if (array[0x2] == array4[0x2] && array[0x2] != array2[0x2])
					{
						flag2 = true;
					}
					if (array[0x2] == 0x1)
					{
						flag2 = true;
					}
					int[] playAreaCellCenter = this.map_.GetPlayAreaCellCenter(array[0x0], array[0x1], 0x0, 0x0);
					int num8 = playAreaCellCenter[0x0];
					int num9 = playAreaCellCenter[0x1];
					if (0x0 < list3.Count)
					{
						HumanCustomer.TrickNode trickNode = list3[list3.Count - 0x1];
						num8 = trickNode.x_;
						num9 = trickNode.y_;
					}
					playAreaCellCenter = this.map_.GetPlayAreaCellCenter(array2[0x0], array2[0x1], 0x0, 0x0);
					int num10 = playAreaCellCenter[0x0];
					int num11 = playAreaCellCenter[0x1];
					if (num9 < this.y_ + 0xa)
					{
						float[] array5 = new float[0x2];
						if (KairoMath.CheckHitLine(num8, num9, num10, num11, this.x_, this.y_ + 0xa, this.x_, this.y_ + 0x3e8, array5))
						{
							num8 = (int)array5[0x0];
							num9 = (int)array5[0x1];
						}
					}
					if (flag2)
					{
						if (array[0x2] == 0x0)
						{
							num10 += Map.STEP_X;
						}
						if (array[0x2] == 0x2)
						{
							num10 -= Map.STEP_X;
						}
					}
					else
					{
						int num12 = ext.util.Lib.Random(trick.curveBulge_.Length);
						if (flag)
						{
							num12 = trick.curveBulge_.Length - 0x1;
						}
						if (array[0x2] == 0x0)
						{
							num10 -= trick.curveBulge_[num12] * Map.STEP_X;
						}
						if (array[0x2] == 0x2)
						{
							num10 += trick.curveBulge_[num12] * Map.STEP_X;
						}
					}
					playAreaCellCenter = this.map_.GetPlayAreaCellCenter(array4[0x0], array4[0x1], 0x0, 0x0);
					int num13 = playAreaCellCenter[0x0];
					int num14 = playAreaCellCenter[0x1];
					if (array[0x2] == 0x1)
					{
						list3.Add(new HumanCustomer.TrickNode(array[0x0], array[0x1], array[0x3], num8, num9, num2, array[0x2], -0x1, -0x1));
						list3.Add(new HumanCustomer.TrickNode(array2[0x0], array2[0x1], array2[0x3], num10, num11, num2, array2[0x2], -0x1, -0x1));
						list3.Add(new HumanCustomer.TrickNode(array4[0x0], array4[0x1], array4[0x3], num13, num14, num2, array4[0x2], -0x1, -0x1));
					}
					else
					{
						// The curve kind is flipped when the control point lies on the other side
						// of the start, so the sprite faces the way the skier actually turns.
						int num15 = num7;
						if (num7 == 0x0)
						{
							if (num8 < num10)
							{
								num15 = 0x1;
							}
						}
						else if (num7 == 0x1 && num10 < num8)
						{
							num15 = 0x0;
						}
						int curveMaxFrame = trick.GetCurveMaxFrame(num15);
						for (int n = 0x0; n < curveMaxFrame; n++)
						{
							// The Bezier parameter is on a 0..4096 scale; starting at n+1 leaves
							// out the start point, which the previous node already covers.
							int num16 = 0x1000 / curveMaxFrame * (n + 0x1);
							int[] array6 = Graph.Bezier(num8, num9, num10, num11, num13, num14, num16, null);
							// Curve points are never placed above 18 units below the customer, so
							// the route never points back uphill.
							if (array6[0x1] < this.y_ + 0x12)
							{
								array6[0x1] = (int)this.y_ + 0x12;
							}
							list3.Add(new HumanCustomer.TrickNode(array[0x0], array[0x1], array4[0x3], array6[0x0], array6[0x1], num2, array4[0x2], num15, n));
						}
					}
					l++;
				}
				else
				{
					int[] playAreaCellCenter = this.map_.GetPlayAreaCellCenter(array2[0x0], array2[0x1], 0x0, 0x0);
					int num17 = array[0x3];
					int aryX = array[0x0];
					int aryY = array[0x1];
					if (num17 == -0x1)
					{
						num17 = array2[0x3];
						aryX = array2[0x0];
						aryY = array2[0x1];
					}
					list3.Add(new HumanCustomer.TrickNode(aryX, aryY, num17, playAreaCellCenter[0x0], playAreaCellCenter[0x1], num2, array2[0x2], -0x1, -0x1));
				}
			}
			return list3;
		}

		private List<int[]> GetTrickCells(List<int> indexs, bool school)
		{
			return GetTrickCells(indexs, this.map_, this.x_, this.y_, school);
		}

		/// <summary>
		/// Shifts each cell's chip id one entry forward, so a cell carries the ramp it arrived
		/// over; the first cell gets -1. The list must not be empty.
		/// </summary>
		public static List<int[]> GetTrickCells(List<int> indexs, Map map, float x, float y, bool school)
		{
			List<int[]> list = _GetTrickCells(indexs, map, x, y, school);
			int[] array = new int[list.Count];
			for (int i = 0x0; i < array.Length; i++)
			{
				array[i] = list[i][0x3];
			}
			list[0x0][0x3] = -0x1;
			for (int j = 0x0; j < list.Count - 0x1; j++)
			{
				list[j + 0x1][0x3] = array[j];
			}
			return list;
		}

		/// <summary>
		/// Walks down the play-area grid until it reaches a third of pisteEndY_. A ramp, when one
		/// is taken, adds two cells at once. When walking fails, the state checks pick the next
		/// direction; fallback and dead-end rules guard against sideways loops.
		/// </summary>
		public static List<int[]> _GetTrickCells(List<int> indexs, Map map, float x, float y, bool school)
		{
			List<int[]> list = new List<int[]>();
			int[] playAreaCellLocation = map.GetPlayAreaCellLocation(x, y);
			int num = playAreaCellLocation[0x0];
			int num2 = playAreaCellLocation[0x1];
			int[][] dirs = HumanCustomer.TrickNode.DIRS;
			int num3 = 0x0;
			bool flag = false;
			int num4 = 0x0;
			while (!flag)
			{
				int index = indexs[num3];
				int num5 = num + dirs[index][0x0];
				int num6 = num2 + dirs[index][0x1];
				int playAreaState = map.GetPlayAreaState(num5, num6);
				int[] array = null;
				bool flag2 = false;
				for (int i = 0x0; i < indexs.Count; i++)
				{
					int index2 = indexs[(num3 + i) % indexs.Count];
					int num7 = num + dirs[index2][0x0];
					int num8 = num2 + dirs[index2][0x1];
					int playAreaState2 = map.GetPlayAreaState(num7, num8);
					if (playAreaState2 == 0x0)
					{
						flag2 = true;
						break;
					}
				}
				// Ramps are always taken when no free cell is near, and in school play; otherwise
				// the chance depends on SCR_LIFT_STATE.
				if (!flag2 || school || ext.util.Lib.Random(SCR_LIFT_STATE) < 50)
				{
					array = HumanCustomer.GetTrickChip(num, num2, 0x1, map);
					if (array == null)
					{
						array = HumanCustomer.GetTrickChip(num, num2, index, map);
					}
				}
				if (array != null)
				{
					index = array[0x0];
					num5 = num + dirs[index][0x0];
					num6 = num2 + dirs[index][0x1];
					list.Add(new int[] { num, num2, index, array[0x1] });
					list.Add(new int[] { num5, num6, index, array[0x1] });
					num = num5;
					num2 = num6;
					if (map.pisteEndY_ / 0x3 <= num6)
					{
						return list;
					}
				}
				else
				{
					if (playAreaState == 0x1)
					{
						num4++;
						if (num4 < indexs.Count)
						{
							num3 = (num3 + 0x1) % indexs.Count;
							continue;
						}
						index = 0x1;
						num5 = num + dirs[index][0x0];
						num6 = num2 + dirs[index][0x1];
						num4 = 0x0;
					}
					else if (playAreaState == 0x0)
					{
						num3 = (num3 + 0x1) % indexs.Count;
					}
					else
					{
						bool flag3 = true;
						for (int j = 0x0; j < indexs.Count; j++)
						{
							int num9 = indexs[(num3 + j) % indexs.Count];
							int num10 = num + dirs[num9][0x0];
							int num11 = num2 + dirs[num9][0x1];
							playAreaState = map.GetPlayAreaState(num10, num11);
							if (playAreaState == 0x0)
							{
								num3 = (num3 + j) % indexs.Count;
								index = num9;
								num5 = num10;
								num6 = num11;
								flag3 = false;
								break;
							}
						}
						if (flag3)
						{
							int num12 = 0x7fffffff;
							int num13 = 0x0;
							for (int k = 0x0; k < dirs.Length; k++)
							{
								num5 = num + dirs[k][0x0];
								num6 = num2 + dirs[k][0x1];
								int num14 = map.GetPlayAreaState(num5, num6) - 0x2;
								if (0x0 < num14 && num14 < num12)
								{
									num12 = num14;
									num13 = k;
								}
							}
							index = num13;
							num5 = num + dirs[index][0x0];
							num6 = num2 + dirs[index][0x1];
						}
						else
						{
							num3 = (num3 + 0x1) % indexs.Count;
						}
					}
					num4 = 0x0;
					if (0x0 < list.Count)
					{
						int[] array2 = list[list.Count - 0x1];
						int[] playAreaCellCenter = map.GetPlayAreaCellCenter(array2[0x0], array2[0x1], 0x0, 0x0);
						int num15 = playAreaCellCenter[0x1];
						playAreaCellCenter = map.GetPlayAreaCellCenter(num5, num6, 0x0, 0x0);
						// Skips a third cell in a row at the same height, which keeps the route
						// from running sideways for long.
						if (num15 == playAreaCellCenter[0x1] && 0x1 < list.Count)
						{
							array2 = list[list.Count - 0x2];
							playAreaCellCenter = map.GetPlayAreaCellCenter(array2[0x0], array2[0x1], 0x0, 0x0);
							if (num15 == playAreaCellCenter[0x1])
							{
								continue;
							}
						}
						int num16 = 0x2;
						int num17 = 0x0;
						playAreaCellCenter = map.GetPlayAreaCellCenter(num5, num6, 0x0, 0x0);
						int num18 = playAreaCellCenter[0x0];
						int num19 = playAreaCellCenter[0x1];
						for (int l = 0x0; l < 0x3; l++)
						{
							if (list.Count - 0x1 - l < 0x0)
							{
								break;
							}
							array2 = list[list.Count - l - 0x1];
							playAreaCellCenter = map.GetPlayAreaCellCenter(array2[0x0], array2[0x1], 0x0, 0x0);
							if (num18 == playAreaCellCenter[0x0] && num19 == playAreaCellCenter[0x1])
							{
								num17 = num16;
								break;
							}
							if (num19 == playAreaCellCenter[0x1])
							{
								num17++;
							}
						}
						// Re-entering one of the last three cells, or two same-row hits, throws
						// the step away and tries again.
						if (num16 <= num17)
						{
							continue;
						}
					}
					list.Add(new int[] { num, num2, index, -0x1 });
					num = num5;
					num2 = num6;
					if (map.pisteEndY_ / 0x3 <= num6)
					{
						flag = true;
						break;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Returns {dir, chipModelId} when the cell one step in dir (grid cells are 3 map chips
		/// wide) holds a ramp that can be entered going that way; otherwise null. A ramp of
		/// pisteType 3 accepts only the center direction, and one of pisteType 1 only a matching
		/// building dir.
		/// </summary>
		private static int[] GetTrickChip(int sx, int sy, int dir, Map map)
		{
			int x = (sx + HumanCustomer.TrickNode.DIRS[dir][0x0]) * 0x3;
			int y = (sy + HumanCustomer.TrickNode.DIRS[dir][0x1]) * 0x3;
			MapChip mapChip = map.GetMapChip(x, y);
			int num = -0x1;
			int num2 = -0x1;
			if (mapChip != null && mapChip.building_ is Building && mapChip.building_.GetModel().IsJumpRamp())
			{
				Building building = (Building)(object)mapChip.building_;
				data.ChipModel model = building.GetModel();
				if (model.buildPisteType_ == 0x3)
				{
					if (dir == 0x1)
					{
						num = dir;
						num2 = model.id_;
					}
				}
				else if (model.buildPisteType_ == 0x1)
				{
					bool flag = false;
					if (dir == 0x2 && building.dir_ == 0x1)
					{
						flag = true;
					}
					if (dir == 0x1 && building.dir_ == 0x2)
					{
						flag = true;
					}
					if (dir == 0x0 && building.dir_ == 0x3)
					{
						flag = true;
					}
					if (flag)
					{
						num = dir;
						num2 = model.id_;
					}
				}
			}
			if (num < 0x0 || num2 < 0x0)
			{
				return null;
			}
			return new int[] { num, num2 };
		}

		private static double GetSortValue(object obj)
		{
			object[] array = (object[])obj;
			return (float)array[0x1];
		}
	}
}
