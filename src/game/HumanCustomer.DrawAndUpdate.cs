/*
 * Draws a guest, takes one update step for it, and picks the next building it goes to. Draw,
 * DrawOpt and RegistZSort turn state into sprites, overlays and depth-sorted entries. Update
 * advances effect timers, cold damage, footprints, ski motion or walk frames between UpdateStart
 * and UpdateEnd. Control calls SelectBuild, which tries ChoiceBuild on several building lists.
 * Draw, GetDrawInfo, GetWalkSebHead and GetResource all branch on wearEquip_, IsSwimsuit() and
 * nudeFlag_ in that order, so the sprite group, frame limit and renderer stay matched.
 * DrawLiftRide passes a pose to Draw through overwriteSeb_ and frame_.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using java.lang;
using ext;
using main;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.util;
using ext.util;
using data;
using game.map;
using Math = System.Math;

namespace game
{
	public partial class HumanCustomer : HumanBase
	{
		public override void Draw(Graphics g, float px, float py)
		{
			int[] script = GetFirstScript();
			int scr_id = -1;
			if (script != null) scr_id = script[0];

			// ret[0] is the sprite group and ret[1] the frame. The array is the shared
			// drawInfoTmp_ buffer, which the next GetDrawInfo call overwrites.
			int[] ret = GetDrawInfo();
			float jumpHeight = jumpEvent_ == null ? 0 : jumpEvent_.jumpHeight_;

			if (0 < jumpHeight)
			{
				// The shadow shrinks as the jump rises, with a floor of 10 pixels. For a height of
				// 6, r = 0.6 and w = 12, giving a 12x6 ellipse 6 pixels below py.
				float r = 1f - jumpHeight / 15f;
				int w = (int)(20 * r);
				if (w < 10) w = 10;
				int[] col = apdat_.GetSeasonShadowColor();
				if (1 < w)
				{
					g.SetColor(col[0], col[1], col[2], 160);
					g.FillArc((float)(px - w / 2), (float)(py + jumpHeight), w, w / 2, 0, 360);
				}
			}

			Customer customer = apdat_.customerList_[modelID_];
			if (wearEquip_ == 0)
			{
                // A guest with a school_ is drawn in the instructor's outfit and head image.
                // Column 0 of instructorInfo_ is used in winter and column 1 otherwise. These
                // values are written into this guest's own equip_ slots 0 and 4 to 7 on every
                // draw.
                if (school_ != null)
                {
                    ClerkModel instructor = apdat_.clerkList_[school_.GetModel().shopClerk_];
                    Customer instructor_customer = instructor.GetCustomer();

                    bool winter = apdat_.IsWinter();
                    equip_[0] = instructor.instructorInfo_[0][winter ? 0 : 1];
                    equip_[4] = instructor.instructorInfo_[1][winter ? 0 : 1];
                    equip_[5] = instructor.instructorInfo_[2][winter ? 0 : 1];
                    equip_[6] = instructor.instructorInfo_[3][winter ? 0 : 1];
                    equip_[7] = instructor.instructorInfo_[4][winter ? 0 : 1];
                    // (equipFrame_/1000)%2 flips the pose at each 1000 units. AddEquipFrame keeps
                    // equipFrame_ between 0 and 4000, so a value of 2500 gives pose 0.
                    Customer.DrawWearBody(g, px, py, ret[0], ret[1], instructor.instructorHeadImg_, equip_, instructor_customer.age_, instructor_customer.gender_, -1, (equipFrame_/1000)%2, false, apdat_.IsWinter(), Customer.HEAD_EQUIP_NONE, -1);
                }
                else
                {
                    customer.DrawWear(g, px, py, ret[0], ret[1], equip_, -1, (equipFrame_/1000)%2, IsStudent(), apdat_.IsWinter());
                }
            }
			else if (IsSwimsuit())
			{
				customer.DrawSwimsuit(g, px, py, ret[0], ret[1], inWater_ == 0);
			}
			else if (nudeFlag_ == 0)
			{
				customer.DrawNude(g, px, py, ret[0], ret[1], inWater_ == 0);
			}
			else
			{
				// currentFood_ is refreshed from food_ at the start of each Update.
				Food food = currentFood_;
				customer.DrawBody(g, px, py, ret[0], ret[1], apdat_.IsWinter(), 1, bag_, food, goods_, futonColor_, customer.gender_, hikingGetHarvest_);
			}

			//ひらめき
			if (kiramekiFrame_ != -1)
			{
				apdat_.DrawEffect(g, px, py, 15, kiramekiFrame_);
			}
			int get_delta = 0;
			// kiramekiGetFrame_ runs in two phases. For frames 0 to 10 the icon moves on a Bezier
			// curve that starts and ends at ky, with its middle control point 30 pixels higher and
			// the parameter advancing by 409 per frame. After that, effect 5 plays from 0 behind a
			// static icon.
			if (kiramekiGetFrame_ != -1)
			{
				int kx = (int)px;
				int ky = (int)py - 40;
				if (kiramekiGetFrame_ <= 10)
				{
					int deg = 409 * kiramekiGetFrame_;
					ky = Lib.Bezier(ky, ky - 30, ky, deg);
					Get.Draw(g, kx, ky, 2, Get.Point(1), false, false, true, 1f);
				}
				else
				{
					int fr = kiramekiGetFrame_ - 10;
					apdat_.DrawEffect(g, kx - 4, ky, 5, fr);
					apdat_.resCom_.DrawSeb(g, kx - 15 + 2, ky - 12, 6);
					Get.Draw(g, kx, ky, 2, Get.Point(1), false, false, true, 1f);
				}
				// get_delta moves the experience multiplier up so it sits above the icon. Once the
				// curve has finished, ky is back at its base and the delta is -12.
				get_delta = ky - ((int)py - 40) - 12;
			}

			if (expMulObj_ != null)
			{
				expMulObj_.Draw(g, px, py - 40 + get_delta);
			}
		}

		/// <summary>
		/// Draws the overlays above the guest that depend on the first script: an interest or
		/// satisfaction meter, an experience gain, or a harvested item. The speech balloon is drawn
		/// last.
		/// </summary>
		public override void DrawOpt(Graphics g, float ofX, float ofY)
		{
			int[] dp = GetDrawPos();
			int sx = dp[0] + (int)ofX;
			int sy = dp[1] + (int)ofY;

			int[] script = GetFirstScript();
			if (script != null && script[0] == SCR_ADD_INTEREST)
			{
				Customer customer = GetModel();

				int w = 60;

				int x = sx - w / 2;
				int y = sy - 28 - 10;
				// script[5] == 1 selects the blue interest meter. Any other value selects the
				// orange satisfaction meter.
				int r = script[5] == 1 ? customer.GetInterestRatio() : customer.GetSatisfactionRatio();
				int c = script[5] == 1 ? Graphics.GetColorOfRGB(0, 126, 255) : Graphics.GetColorOfRGB(255, 126, 0);
				Customer.DrawMater(g, x, y, r, w, c, true);

				int num = script[6];
				// script[2] acts as a tick count. For the first 10 ticks the full amount is shown.
				// After that, Graph.Easing is given script[6] and 0 as its end values and df =
				// script[2] - 10 over a span of 20.
				if (10 < script[2])
				{
					int df = script[2] - 10;
					num = Graph.Easing(script[6], 0, 20, df, 0);
				}
				Lib.DrawCommaNum(g, num, sx + 30, y, 4, 0, 1);
			}
			else if (script != null && script[0] == SCR_GET_EXP)
			{
				int w = 52;
				int x = sx - w / 2;
				int y = sy - 28 - 4;
				// script[4] selects the parameter. Its level object supplies the level number and
				// the progress ratio for the meter.
				ext.ui.LvupObject lvo = GetModel().lvo_[script[4]];
				Customer.DrawParamIcon(g, script[4], x, y - 16);
				apdat_.resCom_.DrawSeb(g, x + w - 9 - 2 - 10, y - 8, 17, 12);
				apdat_.DrawNumImage(g, 17, lvo.lv_, x + w, y - 8, 0, 4, null);
				Lib.DrawMater(g, 81, x, y, lvo.GetNextExpRatio(), null);

				int num = script[3];
				if (10 < script[2])
				{
					int df = script[2] - 10;
					num = Graph.Easing(script[3], 0, 20, df, 0);
				}
				Lib.DrawCommaNum(g, num, x + w, y - 2, 4, 0, 1);
			}
			else if (script != null && (script[0] == SCR_LETS_HIKING && script[1] == 1))
			{
				// script[3] indexes hikingGetHarvest_. For the first 20 ticks the icon follows a
				// curve with control point 40 pixels up, at 204 parameter units per tick. From
				// tick 20, effect 5 plays from frame 0.
				if (script[4] == 1)
				{
					int item = hikingGetHarvest_[script[3]];

					int x = sx;
					int y = sy - 28 - 4 - 8;

					if (script[2] < 20)
					{
						y += Lib.Bezier(0, -40, 0, 204 * script[2]);
					}
					else
					{
						int fr = script[2] - 20;
						apdat_.DrawEffect(g, x, y, 5, fr);
					}
					apdat_.harvestList_[item].DrawIcon(g, x - 8, y - 8);
				}
			}

			if (slowBalloon_ != -1)
			{
				g.SetColor(255, 0, 0);
				// The vertical bob is loopCounter_/4 % 8 % 4, which is 0 to 3. For example,
				// loopCounter_ = 22 gives 5, then 5, then 1.
				BalloonData.DrawFukidashi(g, 118, sx, sy - 28 + form.GameForm.loopCounter_ / 4 % 8 % 4, false);
			}
			else
			{
				if (IsSwimsuit() && inWater_ == 0)
				{
					// A swimsuit guest out of the water shifts the balloon by the left edge of the
					// bounding rectangle of its nude-resource sprite.
					int[] ret = GetDrawInfo();
					short[] rect = apdat_.resNude_.seb[ret[0]].GetBoundingRect(ret[1]);
					sx += rect[0];
				}
				DrawFukidashi(g, null, sx, sy);
			}
		}

		/// <summary>
		/// Forces a seated or leg-out pose through overwriteSeb_ and frame_, then calls Draw.
		/// GetDrawInfo uses that group and skips its frame wrap. For a style other than 0 to 2,
		/// seb_lift_out stays -1; in the leg-out cases this clears the override, so the walking
		/// sprite is used.
		/// </summary>
		public void DrawLiftRide(Graphics g, float x, float y, LiftSet.Lift lift)
		{
			int timing = lift.GetRootTiming();
			int next_timing = lift.GetNextRootTiming();

			int seb_lift_stand = 12;
			int seb_lift_out = -1;

			int style = GetStyle();
			if (style == 0)
			{
				seb_lift_stand = 13;
				seb_lift_out = 14;
			}
			else if (style == 1)
			{
				seb_lift_stand = 25;
				seb_lift_out = 26;
			}
			else if (style == 2)
			{
				seb_lift_stand = 27;
				seb_lift_out = 28;
			}

			//リフト中盤くらいまで
			if (timing == LiftSet.Lift.TIMING_RIDE)
			{
				overwriteSeb_ = seb_lift_out;
				// The leg-out pose uses frame 0 when dir_ is 1 and frame 1 otherwise, which is the
				// reverse of the standing pose's frame choice.
				frame_ = lift.dir_ == 1 ? 0 : 1;
			}
			//リフト降り時
			else if (next_timing == LiftSet.Lift.TIMING_GET_OFF_SOON)
			{
				//足をどっちに出しているか
				float ratio = lift.GetNextRootRatio();
				// While the approach to the drop-off point is between 28% and 73% done, the
				// leg-out pose is shown. Outside that range the standing pose is shown.
				if (0.28f <= ratio && ratio <= 0.73f)
				{
					overwriteSeb_ = seb_lift_out;
					frame_ = lift.dir_ == 1 ? 0 : 1;
				}
				//左足
				else
				{
					overwriteSeb_ = seb_lift_stand;
					frame_ = lift.dir_;
				}
			}
			else
			{
				overwriteSeb_ = seb_lift_stand;
				frame_ = lift.dir_;
			}
			Draw(g, x, y);
		}

		/// <summary>
		/// Returns the sprite group (walk base plus dir_) and the frame in the shared drawInfoTmp_
		/// array. Without an override, frame_ itself is wrapped modulo the frame count of the
		/// resource that matches the current outfit, and written back. The count is taken from the
		/// walk group even when an override later replaces index 0.
		/// </summary>
		internal override int[] GetDrawInfo()
		{
			int seb = drawInfoTmp_[0] = GetWalkSebHead() + dir_;
			drawInfoTmp_[1] = frame_;
			if (overwriteSeb_ != -1)
			{
				drawInfoTmp_[0] = overwriteSeb_;
			}
			else
			{
				int max_frame = 1;
				if (wearEquip_ == 0)
				{
					max_frame = apdat_.resWear_.seb[seb].GetMaxFrame();
				}
				else if (IsSwimsuit())
				{
					max_frame = apdat_.resSwim_.seb[seb].GetMaxFrame();
				}
				else if (nudeFlag_ == 0)
				{
					max_frame = apdat_.resNude_.seb[seb].GetMaxFrame();
				}
				else
				{
					max_frame = apdat_.resBody_.seb[seb].GetMaxFrame();
				}
				drawInfoTmp_[1] = frame_ = frame_ % max_frame;
			}
			return drawInfoTmp_;
		}

		/// <summary>
		/// Returns a base sprite group, to which callers add dir_. In ski wear, a floor chip or a
		/// lift start of model type 1 gives the indoor or riding group, chosen per style. A null
		/// chip sets lift, so chip.IsFloor() is only reached with a non-null chip.
		/// </summary>
		private int GetWalkSebHead()
		{
			if (wearEquip_ == 0)
			{
				MapChip chip = GetUnderChip();
				bool lift = false;
				if (chip == null)
				{
					lift = true;
				}
				else if (chip.building_ as LiftSet.Node != null)
				{
					LiftSet.Node node = chip.building_ as LiftSet.Node;
					data.LiftModel model = node.liftSet_.GetModel();
					if (node.type_ == LiftSet.Node.TYPE_START && model.type_ == 1)
					{
						lift = true;
					}
				}

				int seb = 100;
				int style = GetStyle();
				if (style == 0)
				{
					if (lift || chip.IsFloor()) return 15;
					else return 100;
				}
				else if (style == 1)
				{
					if (lift || chip.IsFloor()) return 21;
					else return 204;
				}
				else if (style == 2)
				{
					if (lift || chip.IsFloor()) return 29;
					else return 304;
				}
				else
				{
					return seb;
				}
			}
			else if (IsSwimsuit())
			{
				// Swimsuit and nude use the same groups: 8 out of the water and 4 in it.
				return inWater_ == 0 ? 8 : 4;
			}
			else if (nudeFlag_ == 0)
			{
				return inWater_ == 0 ? 8 : 4;
			}

			// Groups for ordinary clothes. Without a rucksack the group is 58, or 63 while
			// carrying a harvest. With a bag it is 16, or 79 for aged guests. With food it is 71,
			// and otherwise 0. AddFootPrint recognises groups 0 and 16.
			if (equipRuck_ == 0)
			{
				if (hikingGetHarvest_ != null && 0 < hikingGetHarvest_.Count)
				{
					return 63;
				}

				return 58;
			}
			else if (bag_ != -1)
			{
				return GetModel().age_ == Customer.AGE_AGED ? 79 : 16;
			}
			else if (currentFood_ != null)
			{
				return 71;
			}
			return 0;
		}

		/// <summary>
		/// Both helpers map style 0, 1 or 2 to a pair of sprite groups, picked by the flag. Any
		/// other style returns -1.
		/// </summary>
		private int GetLiftGetOffseb(bool reverse)
		{
			int style = GetStyle();
			if (style == 0)
			{
				return reverse ? 133 : 121;
			}
			else if (style == 1)
			{
				return reverse ? 222 : 221;
			}
			else if (style == 2)
			{
				return reverse ? 326 : 325;
			}
			return -1;
		}

		private int GetFallSeb(bool left)
		{
			int style = GetStyle();
			if (style == 0)
			{
				return left ? 130 : 129;
			}
			else if (style == 1)
			{
				return left ? 218 : 217;
			}
			else if (style == 2)
			{
				return left ? 316 : 315;
			}
			return -1;
		}

		/// <summary>
		/// Registers the guest and its trail for depth sorting, but only when the guest is visible
		/// and on the given map.
		/// </summary>
		public override void RegistZSort(MapBase map, int index, int ofX, int ofY)
		{
			if (!Visible() || map_ == null || map_ != map)
			{
				return;
			}

			int[] dp = GetDrawPos();

			if (IsSleep())
			{
				// A sleeping guest is placed at its bed in its room building. Sprite 15 is moved
				// one pixel left.
				MapChip chip = GetRoomChip();
				if (chip != null && chip.building_ as Building != null)
				{
					Building build = (Building)chip.building_;
					int[] pos = build.GetBedPos(roomBedIndex_);
					dp[0] = pos[0];
					dp[1] = pos[1];

					//+15のオフセット
					if (overwriteSeb_ == 15)
					{
						dp[0] -= 1;
					}
				}
			}

			float jumpHeight = jumpEvent_ == null ? 0 : jumpEvent_.jumpHeight_;
			depth_ = map_.GetDepth(dp[0], dp[1], this);
			MapChip baseChip = GetUnderChip();

			int x = dp[0] + ofX;
			int y = dp[1] + ofY;
			// The depth is raised by the jump height while the screen y is raised by the same
			// amount, so the guest keeps its sort order during a jump.
			apdat_.InsertGameObject(0, 5, depth_ + (int)jumpHeight
				, x, y - (int)jumpHeight, this, baseChip);

			if (!apdat_.IsQualityLow())
			{
				// Each footprint gets the position of the next one, and the newest gets the
				// guest's own position, so consecutive points form a chain. Airborne traces (seb
				// -1, frame 1) are left out, which breaks the chain there. Footprints sort 2 below
				// the guest and splashes 1 below. On low quality none are registered, though
				// Update still ages them.
				for (int i = 0; i < footprints_.Count; ++i)
				{
					FootPrints fp = footprints_[i];
					if (fp.seb_ == -1 && fp.frame_ == 1)
					{
						continue;
					}

					if (i + 1 < footprints_.Count)
					{
						FootPrints next_fp = footprints_[i + 1];
						fp.nextX_ = next_fp.x_ + ofX;
						fp.nextY_ = next_fp.y_ + ofY;
					}
					else
					{
						fp.nextX_ = x;
						fp.nextY_ = y;
					}
					apdat_.InsertGameObject(0, 11, depth_ - 2
						, fp.x_ + ofX, fp.y_ + ofY, fp, baseChip);
				}

				for (int i = splash_.Count - 1; 0 <= i; --i)
				{
					int[] data = splash_[i];
					apdat_.InsertGameObject(0, 0, 0, depth_ - 1
						, data[0], data[3], data[1] + ofX, data[2] + ofY, 0, baseChip);
				}
			}
		}

		/// <summary>
		/// Runs in this order: effect timers, the multiplier object, current food, cold damage,
		/// footprint and splash aging, then UpdateStart. UpdateStart can end the step with true (1)
		/// or false (2). Otherwise the step continues with the harvest drop-off, then ski motion or
		/// walk animation, and ends with UpdateEnd.
		/// </summary>
		public override bool Update(int index)
		{
			//イベント用.
			if (kiramekiFrame_ != -1)
			{
				++kiramekiFrame_;
				// The flash runs through frames 0 to max-1 of effect 15 and then turns off (-1).
				// For a 12-frame effect, frame 12 resets it.
				if (apdat_.GetEffectMaxFrame(15) - 1 < kiramekiFrame_)
				{
					kiramekiFrame_ = -1;
				}
			}
			if (kiramekiGetFrame_ != -1)
			{
				++kiramekiGetFrame_;
				// The lifetime matches the two phases in Draw: 10 frames of rising, then every
				// frame of effect 5.
				if (10 + apdat_.GetEffectMaxFrame(5) - 1 < kiramekiGetFrame_)
				{
					kiramekiGetFrame_ = -1;
				}
			}

			if (expMulObj_ != null)
			{
				if (expMulObj_.Update() == false)
				{
					expMulObj_ = null;
				}
			}

			currentFood_ = null;
			if (food_ != null && 0 < food_.Count)
			{
				currentFood_ = apdat_.foodList_[food_[0]];
			}

			//寒さ.
			if (apdat_.IsWinter() && wearEquip_ == 0)
			{
				int firstScr = GetFirstScriptID();
				if (firstScr == SCR_SKI_TRICK && apdat_.IsWinter())
				{
					int elevation = map_.GetElevation(y_) / 10;
					int guard = GetColdGuard();

					int weather = apdat_.player_.weather_;
					if (weather == 1)//雪.
					{
						elevation = elevation * 125 / 100;
					}
					else if (weather == 3)//吹雪.
					{
						elevation = elevation * 150 / 100;
					}
					else if (weather == 5)//猛吹雪.
					{
						elevation = elevation * 250 / 100;
					}

					if (guard < 0) guard = 0;
					if (100 < guard) guard = 100;
					guard = 100 - guard;

					int damage = elevation * guard / 100;//装備分だけ減算.

					coldDamage_ = damage;
					coldHeight_ = elevation;
					coldGuard_ = guard;

					if (0 < damage)
					{
						SubPhysical(damage);
					}
				}
			}

			// Reverse loops let RemoveAt run without skipping entries. Footprints start with a
			// life of 20 updates. splash_[i][3] is a frame counter for effect sprite 0.
			for (int i = footprints_.Count - 1; 0 <= i; --i)
			{
				FootPrints fp = footprints_[i];
				fp.life_ -= 1;
				if (fp.life_ <= 0)
				{
					footprints_.RemoveAt(i);
				}
			}

			for (int i = splash_.Count - 1; 0 <= i; --i)
			{
				++splash_[i][3];
				if (apdat_.resEffect_.seb[0].GetMaxFrame() - 1 < splash_[i][3])
				{
					splash_.RemoveAt(i);
				}
			}

			switch (UpdateStart(index))
			{
			case 1: return true;
			case 2: return false;
			}

			// A guest carrying a harvest who stands on a chip with baseType_ 2 and hideID_ -1
			// drops its script queue. It then queues a harvest hand-over followed by a trip to the
			// locker.
			if (hikingGetHarvest_ != null && 0 < hikingGetHarvest_.Count)
			{
				MapChip cr = GetUnderChip();
				//空いているときのみ.
				if (cr != null && cr.baseType_ == 2 && cr.hideID_ == -1)
				{
					ClearScript();
					AddCommandGetCustomerHarvest();
					AddCommandGoSkiPreparationBuild(ChipModel.HOTEL_LOCKER, LOCKER_RUCK_OUT);
				}
			}

			//一般客の場合スキー滑走.
			if (state_ == 1)
			{
				int firstScr = GetFirstScriptID();
				int ski_speed = 10;
				//スキー速度から映りを速めていく.
				{
					if (0 < (int)skiSpeed_)
					{
						// The ratio is treated as a percentage of maximum speed, and the animation
						// speeds up as it grows. At 50%, base_count = 11, so each update adds 90.
						// At 100% it adds 1000, which flips the pose every update.
						int ratio = ext.util.Lib.GetRatio(skiSpeed_, GetSpeedMax());
						int base_count = 20 - ((20 * ratio) / 100) + 1;
						AddEquipFrame(1000 / base_count);
					}
				}

				// The velocity is computed from the speed before this update's change, so
				// acceleration takes effect on the next step. The y velocity is negated because
				// screen y grows downwards. Slopes add GetAccelSpeed(), other chips keep 80% of
				// the speed, and the speed never goes above GetSpeedMax(). Leaving the map stops
				// the guest.
				if ((firstScr != SCR_SKI_TRICK) && (firstScr != SCR_BREAK) && (0.1f <= skiSpeed_))
				{
					float moveSpeed = skiSpeed_;

					vx_ = moveSpeed * Lib.Cos(skiAngle_);
					vy_ = -moveSpeed * Lib.Sin(skiAngle_);

					MapChip chipU = GetUnderChip();
					if (chipU == null)//画面から外界に出たら.
					{
						vx_ = 0;
						vy_ = 0;
						skiSpeed_ = 0;
					}
					else
					{
						if (chipU.IsSlope())
						{
							skiSpeed_ += GetAccelSpeed();
						}
						else
						{
							skiSpeed_ *= 0.8f;//減速.
						}

						if (GetSpeedMax() < skiSpeed_)
						{
							skiSpeed_ = GetSpeedMax();
						}
					}
				}

				// Adds a ski trace point at the current draw position. This happens in winter
				// only.
				AddTrace();
			}
			else
			{
				//ギャラリーみたいに表示を変更している場合は、移動することが無い.
				if (overwriteSeb_ == -1)
				{
					//移動か静止か.
					bool move = (Math.Abs(vx_) * 1000) + (Math.Abs(vy_) * 1000) > 0;
					drawInfoIsStop_ = !move;

					if (move)
					{
						int seb = GetWalkSebHead();

						// The frame count comes from the resource that matches the outfit, so
						// walking frames wrap the same way as in GetDrawInfo.
						kairo.unity.ui.Seb seb_env = GetResource().seb[seb + dir_];
						int max_frame = seb_env.GetMaxFrame();

						frame_ = (frame_ + 1) % max_frame;
						MapChip chip = GetUnderChip();
						if (chip != null)
						{
							//登山道
							if (equipRuck_ == 0 && chip.baseType_ == 3)
							{
								// The hiking balloon fires only when the loop counter plus a
								// random value lands exactly on a multiple of 100.
								int rnd = (form.GameForm.loopCounter_ + ext.util.Lib.Random(40)) % 100;
								if (rnd == 0)
								{
									SetFukidashiRnd(data.BalloonData.HIKING_WALK, 50);
								}
							}
						}

						// Walking off floor chips adds 125, which flips the outfit pose every 8
						// moving updates.
						if (chip != null && !chip.IsFloor())
						{
							AddEquipFrame(125);
						}

						AddFootPrint(seb);
					}
					else
					{
						frame_ = 0;
					}
				}
			}

			return UpdateEnd();
		}

		/// <summary>
		/// equipFrame_ resets to 0 after it exceeds 4000, keeping Draw's pose index
		/// (equipFrame_/1000)%2 cycling.
		/// </summary>
		private void AddEquipFrame(int add)
		{
			equipFrame_ += add;
			if (4000 < equipFrame_)
			{
				equipFrame_ = 0;
			}
		}

		private float GetJumpHeight()
		{
			return jumpEvent_ == null ? 0 : jumpEvent_.jumpHeight_;
		}

		public void AddTrace()
		{
			if (!apdat_.IsWinter())
			{
				return;
			}

			// seb -1 marks a plain trace point. Frame 1 marks it as airborne, and RegistZSort
			// skips those.
			footprints_.Add(new FootPrints(-1, 0 < GetJumpHeight() ? 1 : 0, drawX_, drawY_, 20));
		}

		/// <summary>
		/// Runs in winter on non-floor chips only. Walk groups 0 and 16 use footprint sprite 22,
		/// and all other groups leave a trace point. With sprite 22, only frames whose sprite entry
		/// has -99 at index 1 leave a print.
		/// </summary>
		private void AddFootPrint(int walkSeb)
		{
			if (!apdat_.IsWinter())
			{
				return;
			}

			MapChip mc = GetUnderChip();
			if (mc == null || mc.IsFloor())
			{
				return;
			}

			int seb = -1;
			if (walkSeb == 0 || walkSeb == 16)
			{
				seb = 22;
			}

			if (seb < 0)
			{
				footprints_.Add(new FootPrints(-1, 0 < GetJumpHeight() ? 1 : 0, drawX_, drawY_, 20));
				return;
			}

			if (apdat_.resGame_.seb[seb].GetSprite(frame_, 0)[1] == -99) footprints_.Add(new FootPrints(seb + dir_, frame_, drawX_, drawY_, 20));
		}

		public override bool FocusLock()
		{
			// The focus is also locked while the guest rides a lift.
			return base.FocusLock() || liftState_ == LIFT_STATE_RIDE;
		}

		public kairo.unity.ui.ResourceManager GetResource()
		{
			if (wearEquip_ == 0)
			{
				return apdat_.resWear_;
			}
			else if (IsSwimsuit())
			{
				return apdat_.resSwim_;
			}
			else if (nudeFlag_ == 0)
			{
				return apdat_.resNude_;
			}
			// Uses the same branch order as Draw and GetDrawInfo, so frame counts match the
			// sprites that are drawn.
			return apdat_.resBody_;
		}

		public override void Control(int index)
		{
			//リフト中イベント後.
			if (GetFirstScriptID() == SCR_LIFTS_QUEUE)
			{
				// While a lift-queue script is first, the guest is put back into ski wear before
				// the pending-script check returns.
				wearEquip_ = 0;
			}

			if (0 < script_.Size())
			{
				return;
			}

			//リフト利用中処理.
			if (liftState_ != LIFT_STATE_NONE)
			{
				// A guest on a lift with no controllable queue is sent home instead of waiting.
				if (GetQueueLifts() == null)//操作できないリフトの場合.
				{
					ForceGoHome(GO_HOME_TYPE_NORMAL);
				}
				return;
			}

			if (type_ == TYPE_CUSTOMER)//客.
			{
				if (state_ == 0)
				{
					SelectBuild();
				}
			}
			else if (type_ == TYPE_INSTRUCTOR)//講師.
			{
				AddCommandInstructorWait();
			}
		}

		private bool IsFewMoney()
		{
			return ( money_ <= 1000 && !( map_.hotelBuildTypes_[ChipModel.HOTEL_ARCADE].Count > 0 ) );
		}

		/// <summary>
		/// Tries destinations in priority order and stops at the first one taken. The order is: a
		/// one-time summer hike, the locker when no rucksack is worn, skiing, a cheap arcade for
		/// low-money ski fans, needs-based healing buildings, general buildings, and finally the
		/// room or home.
		/// </summary>
		private void SelectBuild()
		{
			//スキー場移動系.
			if (!apdat_.IsWinter())
			{
				if (ext.util.Lib.Random(101) < 25 && hikingCount_ == 0)
				{
					hikingCount_ = 1;
					AddCommandHikingPreparation();
					return;
				}
			}

			//リュックを背負っていない場合
			if (equipRuck_ == 0)
			{
				//滑走準備に向かう.
				AddCommandGoSkiPreparationBuild(ChipModel.HOTEL_LOCKER, LOCKER_RUCK_OUT);
				return;
			}
			//リュックを背負っている場合
			else
			{
				if (CheckPlaySki() && hikingCount_ == 0)
				{
					if (ext.util.Lib.Random(101) < 50)
					{
						int[] talk = new int[] { 123, 124 };
						SetFukidashi(ext.util.Lib.Random<int>(talk), 20);
					}
					AddCommandPlaySkiPreparation();
					return;
				}
			}

            //お金が少ない＋初めてスキー場のお店の興味があり訪れる→安く泊まれない
            //→ゲレンデでさぼることだけして終わるが、一つだけ安いお店は認知できる.
            if (money_ <= 1000 && playSkiInterest_)
            {
                System.Collections.Generic.List<game.map.Building> build_list = map_.hotelBuildTypes_[ChipModel.HOTEL_ARCADE];
                if (0 < build_list.Count)
                {
                    Building build = ext.util.Lib.Random(build_list);
                    GoBuild(build.parent_, -1);
                    return;
                }
                else
                {
                    //宿がない場合 = 値段が高くて入れない, 一つだけ入って様子を見ようチュートリ
                    if (!apdat_.eventList_[EventData.EV_GET_ATM].CheckEvent())
                    {
                        if (!apdat_.player_.fewMoneyCustomer_.Contains(id_))
                        {
                            apdat_.player_.fewMoneyCustomer_.Add(id_);
                            Log.Info("[ few count=" + apdat_.player_.fewMoneyCustomer_.Count + " ]");
                        }
                        if (20 < apdat_.player_.fewMoneyCustomer_.Count)
                        {
                            apdat_.eventList_[EventData.EV_GET_ATM].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
                        }
                    }
                }
            }


            //体力回復.
            int[] ret = new int[]{
				100 - GetPhysicalRatio(),
				100 - GetHungryRatio(),
				100 - GetWaterRatio()
			};
			// Each need is 100 minus its ratio, so a physical ratio of 30 gives a 70 roll
			// threshold. Needs are tried in random order. Index i selects the matching list in
			// hotelHealTypes_, so both orders must agree.
			int[] indices = ext.util.Lib.GetRandTable(ret.Length);
			foreach (int i in indices)
			{
				if (ext.util.Lib.Random(101) < ret[i])
				{
					if (ChoiceBuild(map_.hotelHealTypes_[i])) return;
				}
			}

			System.Collections.Generic.List<game.map.Building> all = new System.Collections.Generic.List<game.map.Building>();

			for (int i = 0; i < map_.hotelBuild_.Count; ++i)
			{
				Building b = map_.hotelBuild_[i];
				data.ChipModel chip = b.GetModel();

				// Schools count only for rental-equipped guests with equip_[0] set. In winter,
				// waiting places count only for rental-equipped guests.
				if (chip.IsSchool() && IsEquipRental())
				{
					if (equip_[0] != -1)
					{
						all.Add(b);
					}
				}
				else if (chip.IsWaitingPlace())
				{
					//冬＆スキー場も待機施設に含む.
					if (apdat_.IsWinter())
					{
						if (IsEquipRental()) all.Add(b);
					}
					else
					{
						all.Add(b);
					}
				}
				else if (chip.IsInterestChip(true))
				{
					all.Add(b);
				}
			}

			if (ChoiceBuild(all)) return;

			//宿泊.
			if (lodging_)
			{
				GoBedRoom(roomAx_, roomAy_, roomID_, 1);
			}
			//帰宅.
			else
			{
				SetFukidashiRnd(121, 50);
				GoHome();
			}
		}

		/// <summary>
		/// Picks a building by weighted random choice and sends the guest there. It returns false
		/// if more than 5 past visits were to shops, if the list is empty, or if no candidate
		/// passes a roll.
		/// </summary>
		private bool ChoiceBuild(System.Collections.Generic.List<game.map.Building> orgList)
		{
			int shopBC = 0;
			for (int i = 0; i < visitBuildHistory_.Count; ++i)
			{
				int model_id = visitBuildHistory_[i][0];
				if (apdat_.chipModelList_[model_id].IsShopBuild())
				{
					++shopBC;
				}
			}
			if (5 < shopBC)
			{
				return false;
			}

			if (orgList == null || orgList.Count <= 0)
			{
				return false;
			}

			System.Collections.Generic.List<object[]> newList = new System.Collections.Generic.List<object[]>();

			MapChip bchip = GetBaseChip();

			Customer customer = GetModel();

			for (int i = 0; i < orgList.Count; ++i)
			{
				Building build = orgList[i];
				data.ChipModel model = build.GetModel();

				// Candidates are skipped if they have no route, no stock, a fee above money_, or a
				// model the guest has already visited.
				if (build.noWay_)
				{
					continue;
				}
				if (!build.IsShopStockOk())
				{
					continue;
				}

				//入場料が足りない場合.
				if (money_ < build.GetVisitFee(-1))
				{
					continue;
				}

				bool find_flag = false;
				for (int j = 0; j < visitBuildHistory_.Count; ++j)
				{
					if (visitBuildHistory_[j][0] == model.id_)
					{
						//同じ建物は無理.
						find_flag = true;
						break;
					}
				}
				if (find_flag)
				{
					continue;
				}

				//同じ場所にある同じ施設には行かない.
				find_flag = true;
				for (int j = 0; j < visitBuildHistory_.Count; ++j)
				{
					int model_id = visitBuildHistory_[j][0];
					int ax = visitBuildHistory_[j][1];
					int ay = visitBuildHistory_[j][2];
					if (model.id_ == model_id && build.ax_ == ax && build.ay_ == ay)
					{
						find_flag = false;
						break;
					}
				}
				if (!find_flag)
				{
					continue;
				}

				int dist = 1;
				if (bchip != null)
				{
					//マンハッタン距離.
					int x_dist = Math.Abs(build.ax_ - bchip.ax_);
					int y_dist = Math.Abs(build.ay_ - bchip.ay_);
					dist = (x_dist + y_dist);
					if (dist < 1)
					{
						dist = 1;
					}
				}

				int interest = 0;

				//学校施設＆待機施設は距離関係なく広い施設順.
				if (model.IsSchool() || model.IsWaitingPlace())
				{
					//人がMaxではない場合そのまま興味.
					if (!build.IsFullHouse())
					{
						dist = 1;
						// A school or waiting place that is not full ignores distance and scores
						// by its footprint. A 2x3 building gives 30+20+40 = 90. A full one keeps
						// interest 0 and is skipped.
						interest = 30 + ((model.width_ - 1) * 20) + ((model.height_ - 1) * 20);
					}
				}
				else
				{
					interest = build.interest_[customer.age_][customer.gender_];
				}
				//幼児興味なしとか.
				if (interest <= 0)
				{
					continue;
				}

				// The score is popularity times interest over 50, divided by Manhattan distance,
				// with a minimum distance of 1. For example, popularity 100, interest 40 and
				// distance 4 give 80/4 = 20.
				float money = build.GetPopular() * 1f * interest / 50f;
				//本当に行くか計算式.
				money /= dist;

				newList.Add(new object[3] { build, money, new int[1] });
			}

			if (newList.Count <= 0)
			{
				return false;
			}

			newList = ext.util.Lib.Sort(true, newList, (object o0, object o1) =>
			{
				object[] d0 = (object[])o0;
				object[] d1 = (object[])o1;

				float money0 = (float)d0[1];
				float money1 = (float)d1[1];

				return (money1 - money0);
			});

			// newList[0] is taken as the highest score. Each score becomes a percent of it,
			// clamped to 10 to 75. With a top score of 20, a score of 4 gives 20 and the top gives
			// 75.
			float max_money = (float)newList[0][1];

			for (int i = 0; i < newList.Count; ++i)
			{
				float per = (float)newList[i][1];
				int[] flg = (int[])newList[i][2];
				flg[0] = (int)((per / max_money) * 100);
				//近場待ちとかもできるように多少低下をかける
				if (75 < flg[0])
				{
					flg[0] = 75;
				}
				if (flg[0] < 10)
				{
					flg[0] = 10;
				}
			}

			// Each candidate gets one roll, in random order, against its percent. If every roll
			// fails, the method returns false.
			int[] table = ext.util.Lib.GetRandTable(newList.Count);
			for (int i = 0; i < table.Length; ++i)
			{
				object[] o = newList[table[i % table.Length]];
				Building build = (Building)o[0];
				float num = (float)o[1];
				int den = ((int[])o[2])[0];

				//乱数チェック.
				if (ext.util.Lib.Random(101) < den)
				{
					GoBuild(build.parent_, -1);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Skiing needs ski interest, a base chip, water and hunger above 50, and ski sessions
		/// left. Without the night flag, time zone 3 must also be neither now nor three hours
		/// ahead. The saved seconds in ints[3] are converted to hours for that check.
		/// </summary>
		private bool CheckPlaySki()
		{
			if (!playSkiInterest_)//スキー関心なし.
			{
				return false;
			}

			//避難等.
			if (GetBaseChip() == null)
			{
				return false;
			}

			if (!apdat_.player_.CheckEventFlag(Player.FLAG_OPEN_NIGHT))
			{
				int time_zone = apdat_.GetTimeZone();
				//19時は強制で帰宅条件.
				if (time_zone == 3) return false;
				int time = apdat_.save_.ints[3] / 60 / 60;
				//三時間後が19時ならfalse
				if (main.AppData.GetTimeZone(time + 3) == 3) return false;
			}

			return (50 < water_ && 50 < hungry_ && 0 < playSkiCount_);
		}

		internal override int ConvMoveType()
		{
			return moveState_;
		}

		/// <summary>
		/// Returns 0.1 only while the guest moves under a move script through a hotel building.
		/// That building must not be the guest's base building, its school, the destination cell,
		/// its own building position, or any building in its visit history. In every other case the
		/// result is 0.
		/// </summary>
		public override float GetSpeedEffect()
		{
			MapChip chip = GetUnderChip();
			if (0 < subScript_.Count)
			{
				return (float)0.0f;
			}
			if (chip == null || chip.building_ == null)
			{
				return (float)0.0f;
			}
			MapChip basechip = GetBaseChip();
			if (basechip != null && basechip.building_ == chip.building_)
			{
				return (float)0.0f;
			}

			float speed = (float)0.1f;
			int firstScr = GetFirstScriptID();
			if (firstScr != SCR_MOVE)
			{
				return (float)0.0f;
			}

			if (chip.building_ as Building != null)
			{
				if (school_ != null && chip.building_ == school_)
				{
					return (float)0.0f;
				}

				data.ChipModel model = chip.building_.GetModel();
				if (model.type_ != ChipModel.TYPE_HOTEL_BUILD)//宿以外なら減速しなくていい...
				{
					return (float)0.0f;
				}

				if (vx_ != 0 || vy_ != 0)
				{
					int[] script = GetFirstScript();

					int[] l = map_.GetCellLocation(script[1], script[2]);

					if (chip.ax_ == l[0] && chip.ay_ == l[1])
					{
						return (float)0.0f;
					}
					if (buildAx_ == l[0] && buildAy_ == l[1])
					{
						return (float)0.0f;
					}

					for (int i = 0; i < visitBuildHistory_.Count; ++i)
					{
						int[] h = visitBuildHistory_.ElementAt(i);
						MapChip m = map_.GetMapChip(h[1], h[2]);
						if (m == null || m.building_ == null)
						{
							continue;
						}
						if (chip.building_ == m.building_)
						{
							return (float)0.0f;
						}
					}

					return speed;
				}
			}

			return (float)0.0f;
		}
	}
}
