/*
 * Holds one advert record: loaded cost, effect limits, weather and a per-cell age table, plus the
 * saved run count exeNum_. AddFan rolls whether the advert gains fans, based on how full the
 * player's targeted fan cells already are.
 */
using System;
using ext.util;
using kairo.unity.ui;
using main;

namespace data
{
	public class Advert : BaseData
	{
		public const int FAN_MAX = 9999;
		public string name_;
		public int weather_;
		public int iconU_;
		public int iconV_;
		public sbyte firstFind_;
		public int cost_;
		public int effect_;
		public int effectMax_;
		public int[][] age_;
		public int talk_;
		public int[][] event_;
		public int exeNum_;

		public Advert ()
		{
		}

		public override void DataLoad (StringArrayStream sa)
		{
			id_ = sa.GetInt ();
			name_ = sa.GetString ();
			weather_ = sa.GetInt ();
			iconU_ = sa.GetInt ();
			iconV_ = sa.GetInt ();
			firstFind_ = sa.GetByte ();
			cost_ = sa.GetInt ();
			effect_ = sa.GetInt ();
			effectMax_ = sa.GetInt ();
			age_ = sa.GetDoubleArray ();
			talk_ = sa.GetInt ();
			event_ = sa.GetDoubleArray ();
		}

		public override void NewGame ()
		{
			// A find_ of 0 sets new_ to 1 and any other value sets it to 0; exeNum_ restarts at 0.
			this.find_ = this.firstFind_;
			if (this.find_ == 0) {
				this.new_ = 1;
			} else {
				this.new_ = 0;
			}
			this.exeNum_ = 0;
		}

		public bool IsWeatherUp ()
		{
			return this.weather_ == BaseData.apdat_.player_.weather_;
		}

		public void Draw (Graphics g, float x, float y)
		{
			Lib.DrawSebUV (g, BaseData.apdat_.resWindow_, 27, x, y, this.iconU_, this.iconV_, 0, null);
		}

		public bool AddFan ()
		{
			// Only fan cells that age_ marks positive are counted and summed, each passed through
			// AppData.ClampMax with effectMax_. age_ must be at least as large as fan_ in both
			// dimensions.
			int fanTotal = 0;
			int cellCount = 0;
			for (int i = 0; i < BaseData.apdat_.player_.fan_.Length; i++) {
				for (int j = 0; j < BaseData.apdat_.player_.fan_ [i].Length; j++) {
					if (0 < this.age_ [i] [j]) {
						cellCount++;
						fanTotal += AppData.ClampMax (BaseData.apdat_.player_.fan_ [i] [j], this.effectMax_);
					}
				}
			}
			// Suppose two marked cells hold 50 and 100, ClampMax returns them unchanged, and
			// effectMax_ is 100. That gives 150*100/200 = 75, halved to 37, so the roll from
			// Lib.Random(101) must come out below 37.
			int chance = fanTotal * 100 / (this.effectMax_ * cellCount);
			chance /= 2;
			return Lib.Random (101) < chance;
		}

		public override void Save (java.io.OutputStream os)
		{
			base.Save (os);
			kairo.unity.util.StreamUtil.WriteInt (os, this.exeNum_);
		}

		public override void Load (java.io.InputStream ism)
		{
			base.Load (ism);
			this.exeNum_ = kairo.unity.util.StreamUtil.ReadInt (ism);
		}
	}
}
