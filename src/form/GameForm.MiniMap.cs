/*
 * Draws the map-editing overlays and the minimap for the game form, and snapshots shop counters.
 * The build preview, chip frames and build frames draw onto the main map, using loopCounter_ and
 * buildTouchFrame_ for animation. The minimap is a lazily created offscreen. Its static layer, one
 * sprite per map chip, is redrawn only when miniMapResetOffscreen_ is set. The per-frame layer
 * draws the viewport box, people and warning icons on top, shifted by GetTouchOff. The info bar
 * shows three counters whose change-age counters are advanced by UpdateMiniMapInfo.
 */
using System;
using System.Collections.Generic;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.graph;
using game;
using data;
using ext.util;
using kairo.unity.graphics;
using kairo.unity.math;
using game.map;
using main;


namespace form
{


	public partial class GameForm : MapFormBase  {

		/// <summary>
		/// Holds a copy of a Building's shop counters: guest counts, monthly totals, per-item
		/// arrays and harvest timers.
		/// </summary>
		public class SaveShopInfo {
			public int[][] guestNum_;
			public long monthlyProfit_;		//月の利益
			public long monthlyCost_;		//月の売上
			public int[] foodProfit_;		//品別利益.
			public int[] foodCost_;			//品別売り上げ.
			public int[] foodStock_;		//在庫数.
			public int[][] harvestTime_;	//収穫場.
			
			/// <summary>
			/// Each array and each inner array is copied, so later changes to the building's arrays
			/// do not show in this snapshot. A null array on the building stays null here.
			/// </summary>
			public SaveShopInfo(Building build) {
				if (build.guestNum_ != null) {
					guestNum_ = new int[build.guestNum_.Length][];
					for (int i = 0; i < build.guestNum_.Length; ++i) {
						guestNum_[i] = CopyAry(build.guestNum_[i]);
					}
				}
				monthlyProfit_ = build.monthlyProfit_;
				monthlyCost_ = build.monthlyCost_;
				foodProfit_ = CopyAry(build.foodProfit_);
				foodCost_ = CopyAry(build.foodCost_);
				foodStock_ = CopyAry(build.foodStock_);
				if (build.harvestTime_ != null) {
					harvestTime_ = new int[build.harvestTime_.Length][];
					for (int i = 0; i < build.harvestTime_.Length; ++i) {
						harvestTime_[i] = CopyAry(build.harvestTime_[i]);
					}
				}
			}

			/// <summary>
			/// Returns null for null input. Otherwise it returns a new array of the same length
			/// with the elements copied, which for the int arrays used here gives an independent
			/// copy.
			/// </summary>
			private static T[] CopyAry<T>(T[] src) {
				if (src == null) return null;
				T[] dest = new T[src.Length];
				Array.Copy(src, dest, src.Length);
				return dest;
			}
		}

		/// <summary>
		/// Previews the pending action at the cursor chip. In build or replace mode it draws the
		/// chip model, plus a waiting-count badge for hotel room or locker models. In cancel mode
		/// it draws the selected model. In lift-setting mode it draws the lift end being placed.
		/// </summary>
		public void DrawBuildPreview(Graphics g, Map map, MapChip curChip, int ofsX, int ofsY) {
			if (curChip == null) return;
			int bx = curChip.x_ + ofsX;
			int by = curChip.y_ + ofsY;
			// buildPush_[0] indexes BUILD_PUSH for an extra vertical shift added to the preview
			// position.
			if (buildPush_ != null) by += BUILD_PUSH[buildPush_[0]];
			if ((state_ == STATE_BUILD && buildNo_ != -1) ||
			    (state_ == STATE_REPLACE && replaceModel_ != null)) {
				// Build mode takes the model from buildNo_, while replace mode takes it from the
				// id of the model being replaced.
				ChipModel chipModel = MyFormBase.apdat_.chipModelList_[(state_ == STATE_BUILD)? buildNo_ : replaceModel_.id_];
				// When map.BuildArea returns any entries for this model, rotation and cell, the
				// preview is drawn at alpha 128. ClearAlpha afterwards keeps later draws opaque.
				bool fAlpha = (0 < map.BuildArea(chipModel, curChip.ax_, curChip.ay_, buildRotate_).Count);
				if (fAlpha) Lib.SetAlpha(g, 128);				
				if (chipModel.IsGridBuildModel()) {
					// Grid models snap to 3x3 blocks and anchor on the block's third cell in each
					// axis. For example, ax 7 gives 7/3*3 = 6, then 8.
					int gmx = curChip.ax_ / 3 * 3;
					int gmy = curChip.ay_ / 3 * 3;
					gmx += 2;
					gmy += 2;
					
					// Screen position is recomputed from the snapped cell with the isometric
					// formula: x = (gmx - gmy) * STEP_X and y = (gmx + gmy) * STEP_Y. The offset
					// and push are then reapplied as for the unsnapped position.
					bx = gmx * Map.STEP_X - gmy * Map.STEP_X;
					by = gmy * Map.STEP_Y + gmx * Map.STEP_Y;
					bx += ofsX;
					by += ofsY;
					if (buildPush_ != null) by += BUILD_PUSH[buildPush_[0]];
				}
				chipModel.Draw(g, bx, by, buildRotate_, 0, buildLightColor_, buildEntrance_, buildExRotate_);
				if (fAlpha) {
					Lib.ClearAlpha(g);
				}
					
				//詰みキャラ Draw
				if (state_ == STATE_BUILD) {
					// waitNum stays 0 for every model other than a hotel room or locker, so no
					// badge is drawn for them.
					int waitNum = 0;
					if (chipModel.type_ == ChipModel.TYPE_HOTEL_BUILD && chipModel.buildHotelType_ == ChipModel.HOTEL_ROOM) {
						//ビジネス宿プレビューは、部屋積みを表示
						waitNum = MyFormBase.apdat_.player_.GetRoomWaitNum();
					} else if (chipModel.type_ == ChipModel.TYPE_HOTEL_BUILD && chipModel.buildHotelType_ == ChipModel.HOTEL_LOCKER) {
						//ビジネス宿プレビューは、ロッカー積みを表示
						waitNum = MyFormBase.apdat_.player_.GetLockerWaitNum();
					}
					if (0 < waitNum) {
						MyFormBase.apdat_.player_.DrawWaitInfo(g, waitNum, bx + 5, by - 16);
					}
				}
			} else if (state_ == STATE_CANCEL) {
				//Struct Replace
				ChipModel chipModel = MyFormBase.apdat_.chipModelList_[buildNo_];
				chipModel.Draw(g, bx, by, buildRotate_);
			} else if (state_ == STATE_SET_LIFT) {
				//エスカレーター編集.
				if (editLift_.node_.Count <= 0) {
					// No nodes yet means the first end is being placed. liftPrepos holds the cells
					// that GetLiftSetPos returns for the lift's other end, and a half-transparent
					// marker is drawn there.
					List<MapChip> liftPrepos = GetLiftSetPos(curChip.map_, curChip, editLift_, liftReverse_, false, true);
					// The sprite is 3 for a normal lift and 4 when liftReverse_ is set. A
					// horizontally flipped sprite is drawn 60 pixels further right.
					int seb = !liftReverse_? 3 : 4;
					int flip = (MyFormBase.apdat_.resLift_.seb[seb].IsFlipHorizontal())? 60 : 0;
					if (liftModel_.type_ != 1) {
						// The animated body advances one frame every 4 loops and wraps at the
						// sprite's frame count. Models of type 1 skip it and draw only the cover.
						MyFormBase.apdat_.resLift_.DrawSeb(g, bx + flip, by, seb, (loopCounter_ / 4) % MyFormBase.apdat_.resLift_.seb[seb].GetMaxFrame());
					}
					seb = !liftReverse_? liftModel_.landingCoverSeb_ : liftModel_.landingCoverSebU_;
					// A negative cover index means the model has no cover sprite.
					if (0 <= seb) {
						MyFormBase.apdat_.resLift_.DrawSeb(g, bx + flip, by, seb, 0);
					}
					//昇降のときだけ、カゴ先も表示.
					if (0 < liftPrepos.Count) {
						Lib.SetAlpha(g, 128);
						MyFormBase.apdat_.resLift_.DrawSeb(g, liftPrepos[0].x_ + ofsX, liftPrepos[0].y_ + ofsY, 0);
						LiftSet.Node.DrawShaftHead(g, liftPrepos[0].x_ + ofsX, liftPrepos[0].y_ + ofsY, (liftReverse_)? 4 : 2);
						Lib.ClearAlpha(g);
					}
				} else if (liftEnd_) {
					// The end piece uses sprite 7 or 8 by direction. It becomes 19 when the first
					// node's standDir_ is 1 and the lift is reversed, and 21 when standDir_ is not
					// 1 and the lift is not reversed.
					int seb = !liftReverse_? 7 : 8;
					if (editLift_.node_[0].standDir_ == 1 && liftReverse_) {
						seb = 19;
					} else if (editLift_.node_[0].standDir_ != 1 && !liftReverse_) {
						seb = 21;
					}
					int flip = (MyFormBase.apdat_.resLift_.seb[seb].IsFlipHorizontal())? 60 : 0;
					if (liftModel_.type_ != 1) {
						MyFormBase.apdat_.resLift_.DrawSeb(g, bx + flip, by, seb, (loopCounter_ / 4) % MyFormBase.apdat_.resLift_.seb[seb].GetMaxFrame());
					}
					seb = !liftReverse_? liftModel_.getOffCoverSeb_ : liftModel_.getOffCoverSebU_;
					if (0 <= seb) {
						MyFormBase.apdat_.resLift_.DrawSeb(g, bx + flip, by, seb, 0);
					}
					
				} else {
					// After the first end is set and before the end is chosen, only the base
					// sprite and shaft head are drawn at the cursor.
					MyFormBase.apdat_.resLift_.DrawSeb(g, bx, by, 0);
					LiftSet.Node.DrawShaftHead(g, bx, by, 0);
				}
			}
		}

		/// <summary>
		/// Picks the rectangle and colour of the frame to draw around a chip, then delegates to the
		/// coordinate overload without the build-mode pulse. Empty chips get a 1x1 plain frame.
		/// </summary>
		private void DrawChipFrame(Graphics g, MapChip chip, int ofsX, int ofsY, bool check = true) {
			if (chip == null) return;
			
			int ax = chip.ax_;
			int ay = chip.ay_;
			int w = 1;
			int h = 1;
			bool green = false;
			bool red = false;

			if (chip.GetDevelopArea() != null) {
				//未開拓地.
				if (!MyFormBase.apdat_.player_.CheckEventFlag(Player.FLAG_OPEN_DEVELOP)) return;
				green = true;
				// The area is 3x3 and ax/ay are set to its far corner (+2), because the overload
				// subtracts w-1 and h-1 to get back to the near corner.
				ax = chip.GetDevelopAx() + 2;
				ay = chip.GetDevelopAy() + 2;
				w = 3;
				h = 3;
				red = false;
				// With check set, the frame turns red when the worker check fails, when the map
				// rejects development, or when money is below the area's cost. Red always clears
				// green.
				if (check) {
					if (!MyFormBase.apdat_.player_.WorkerCheck(chip)) {
						red = true;
					} else if (!chip.map_.CheckDevelop(chip)) {
						red = true;
					} else {
						DevelopArea da = chip.GetDevelopArea();
						if (da == null || MyFormBase.apdat_.player_.GetMoney() < da.GetCost()) {
							red = true;
						}
					}
				}
				if (red) green = false;
			} else if (chip.building_ != null) {
				// Buildings use their own footprint and the parent chip's cell, so every chip of a
				// building frames the whole building. Green marks a model with noBuild_ == 1 or a
				// lift node for which IsDestruct() is true.
				w = chip.building_.width_;
				h = chip.building_.height_;
				ax = chip.building_.parent_.ax_;
				ay = chip.building_.parent_.ay_;
				if (chip.building_ is Building) {
					Building build = (Building)chip.building_;
					ChipModel model = build.GetModel();
					green = (model.noBuild_ == 1);
				} else if (chip.building_ is LiftSet.Node) {
					LiftSet.Node node = (LiftSet.Node)chip.building_;
					green = node.IsDestruct();
				}
			}

			DrawChipFrame(g, ax, ay, w, h, ofsX, ofsY, green, false, red);
		}

		/// <summary>
		/// ax/ay arrive as the far corner of a w by h area and are moved to the near corner. For
		/// example, ax 10 with w 3 gives 8.
		/// </summary>
		private void DrawChipFrame(Graphics g, int ax, int ay, int w, int h, int ofsX, int ofsY, bool green, bool buildMode, bool red = false) {
			//fix
			ax -= (w - 1);
			ay -= (h - 1);

			// Frame sprite set 9 advances one animation frame every 8 loops.
			int seb = (loopCounter_ / 8) % MyFormBase.apdat_.resGame_.seb[9].GetMaxFrame();
			int[][] p = MyFormBase.apdat_.resGame_.seb[9].GetSprites(seb);
			Image[] img = MyFormBase.apdat_.resGame_.img;

			// Pulse timing for build mode. frame starts at 14 when buildTouchFrame_ is 0 and
			// cycles through 0..19. The scale runs from 1.1 at frame 0 to 2.24 at frame 19, while
			// alpha eases from 128 down to 0.
			int frame = (buildTouchFrame_ + 14) % 20;
			float per = 1.1f + frame * 0.06f;
			int alpha = Graph.Easing(128, 0, 20, frame, 0);

			for (int i = 0; i < p.Length; i++) {
				int[] one = p[i];
				int x = ax;
				int y = ay;
				// Sprites 0 to 3 are placed on the four corners of the area: near, +x edge, far,
				// +y edge. Any further sprites stay at the near corner.
				if (i == 0) {} else if (i == 1) { x += w - 1; } else if (i == 2) { x += w - 1; y += h - 1; } else if (i == 3) { y += h - 1; }
				int X = MapBase.GetIsometricX(x, y, Map.STEP_X) + ofsX + one[6];
				int Y = MapBase.GetIsometricY(x, y, Map.STEP_Y) + ofsY + one[7];
				int height = one[3];
				// The source image is treated as three equal horizontal bands. The fourth value
				// passed to DrawImage is moved down by two bands for green or one band for red.
				// Red is checked last, so it wins if both are set.
				if (green) {
					int unitH = img[one[1]].GetHeight() / 3;
					height = one[3] + unitH * 2;
				}
				if (red) {
					int unitH = img[one[1]].GetHeight() / 3;
					height = one[3] + unitH * 1;
				}
				g.DrawImage(img[one[1]], X, Y, one[2], height, one[4], one[5]);
				if (buildMode) {
					//open
					g.SetRenderMode(1, alpha);
					// The pulse copy is scaled by per. Its offset pushes each corner outward in
					// its own direction, and corners 0 and 3 are moved by twice the half-growth on
					// one axis.
					int sw = (int)(one[4] * per);
					int sh = (int)(one[5] * per);
					int swOfs = (sw - one[4]) / 2;
					int shOfs = (sh - one[5]) / 2;
					if (i == 0) {
						swOfs = -swOfs;
						shOfs = -(shOfs * 2);
					} else if (i == 1) {
						shOfs = -shOfs;
					} else if (i == 2) {
						swOfs = -swOfs;
					} else if (i == 3) {
						swOfs = -(swOfs * 2);
						shOfs = -shOfs;
					}
					
					g.DrawScaledImage(img[one[1]], X + swOfs, Y + shOfs, sw, sh, one[2], height, one[4], one[5]);
					// SetRenderMode() with no arguments restores normal drawing after the blended
					// pulse copy.
					g.SetRenderMode();
				} // end buildMode.
			}
		}

		/// <summary>
		/// Draws the pulsing four-corner frame for a footprint of width by height cells at the
		/// chip.
		/// </summary>
		private void DrawBuildFrame(Graphics g, MapChip chip, int ofsX, int ofsY, int width, int height, bool reverse, bool chipOff) {
			// reverse swaps the two sizes so a rotated model frames correctly.
			if (reverse) {
				//方向によって表示幅を入れ替える.
				int temp = width;
				width = height;
				height = temp;
			}
			
			int seb = (loopCounter_ / 8) % MyFormBase.apdat_.resGame_.seb[9].GetMaxFrame();
			int frame = (buildTouchFrame_ + 14) % 20;
			float per = 1.1f + frame * 0.06f;
			int alpha = Graph.Easing(128, 0, 20, frame, 0);

			int[][] p = MyFormBase.apdat_.resGame_.seb[9].GetSprites(seb);
			Image[] img = MyFormBase.apdat_.resGame_.img;
			for (int i = 0; i < p.Length; i++) {
				int[] one = p[i];
				int ax = chip.ax_;
				int ay = chip.ay_;
				// chipOff centres the footprint on the chip. For example, width 4 moves ax back by
				// 2, so the frame spans ax-2 to ax+1.
				if (chipOff) {
					ax -= width / 2;
					ay -= height / 2;
				}
				if (i == 0) {} else if (i == 1) { ax += width - 1; } else if (i == 2) { ax += width - 1; ay += height - 1; } else if (i == 3) { ay += height - 1; }
				int x = MapBase.GetIsometricX(ax, ay, Map.STEP_X) + ofsX + one[6];
				int y = MapBase.GetIsometricY(ax, ay, Map.STEP_Y) + ofsY + one[7];
				g.DrawImage(img[one[1]], x, y, one[2], one[3], one[4], one[5]);
				//open
				g.SetRenderMode(1, alpha);
				int sw = (int)(one[4] * per);
				int sh = (int)(one[5] * per);
				int swOfs = (sw - one[4]) / 2;
				int shOfs = (sh - one[5]) / 2;
				if (i == 0) {
					swOfs = -swOfs;
					shOfs = -(shOfs * 2);
				} else if (i == 1) {
					shOfs = -shOfs;
				} else if (i == 2) {
					swOfs = -swOfs;
				} else if (i == 3) {
					swOfs = -(swOfs * 2);
					shOfs = -shOfs;
				}
				g.DrawScaledImage(img[one[1]], x + swOfs, y + shOfs, sw, sh, one[2], one[3], one[4], one[5]);
				g.SetRenderMode();
			}
		}

		/// <summary>
		/// MINI_SCALE turns full-map pixel coordinates into minimap pixels, because a minimap cell
		/// step is 4 pixels where the map uses STEP_X. SCALE is its inverse and is used to map
		/// touches back.
		/// </summary>
		private float MINI_SCALE { get { return (float)4 / Map.STEP_X; } }
		private float SCALE { get { return (float)Map.STEP_X / 4; } }
		//=================================================
		/// <summary>
		/// 詳細インフォメーション用ミニマップを描画するオフスクリーンを作成.
		/// </summary>
		private void CreateMiniOffScreen() {
			// Created only once. The offscreen calls back into MiniMapRenderScreen every frame,
			// MiniMapStaticRender for the cached layer, and MiniMapScreenLayout for its size and
			// format.
			if (miniOffScreen_ == null) {
				miniOffScreen_ = Offscreen.CreateOffscreen(MiniMapRenderScreen, MiniMapStaticRender, MiniMapScreenLayout, 0);
			}
		}

		public void MiniMapScreenLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode) {
			// The offscreen covers the whole game view in RGB565 with mipmapped linear filtering.
			width = MyFormBase.view_.GetGameWidth();
			height = MyFormBase.view_.GetGameHeight();
			format = Image.Format.FORMAT_RGB565;
			filterMode = Image.Filter.LINEAR_MIPMAP_NEAREST;
		}

		/// <summary>
		/// ミニマップの表示箇所の登録.
		/// </summary>
		/// <returns>The mini B box.</returns>
		public int[] GetMiniBBox() {
			// The returned array is the shared GetMiniBBoxTmp_ buffer and is overwritten on each
			// call, so a caller that keeps the box must copy it.
			Map map = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
			GetMiniBBoxTmp_[0] = (int)(map.viewX_ * MINI_SCALE);
			GetMiniBBoxTmp_[1] = (int)(map.viewY_ * MINI_SCALE);
			GetMiniBBoxTmp_[2] = (int)(map.viewW_ * MINI_SCALE);
			GetMiniBBoxTmp_[3] = (int)(map.viewH_ * MINI_SCALE);
			return GetMiniBBoxTmp_;
		}

		/// <summary>
		/// Draws the cached minimap layer, one 8x4 isometric sprite per chip, clipped to the scaled
		/// view rectangle. It only draws in state 9. It clears miniMapResetOffscreen_, so the next
		/// frame's RenderStatics is skipped until the flag is set again.
		/// </summary>
		public bool MiniMapStaticRender(Graphics g, Offscreen offscreen) {
			if (state_ != 9) return false;
			Map map = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
			miniMapResetOffscreen_ = false;
			MeshManager meshManager = g.GetMeshManager();
			meshManager.SetDepth(100, false);

			int drawX = (int)(map.viewX_ * MINI_SCALE);
			int drawY = (int)(map.viewY_ * MINI_SCALE);
			int drawW = (int)(map.viewW_ * MINI_SCALE);
			int drawH = (int)(map.viewH_ * MINI_SCALE);
			// Time zone 3 counts as night, which enables darkening of chips by light area.
			bool night = (MyFormBase.apdat_.GetTimeZone() == 3);
			g.SetImageClip(drawX, drawY, drawW, drawH);

			int endX = map.pisteEndX_ * 4 - map.pisteEndY_ * 4;
			int endY = map.pisteEndY_ * 2 + map.pisteEndX_ * 2;

			for (int mapy = 0; mapy < map.mapchips_.Length; mapy++) {
				for (int mapx = 0; mapx < map.mapchips_[mapy].Length; mapx++) {
					MapChip mapchip = map.mapchips_[mapy][mapx];

					// Each chip's minimap position uses the isometric step on 8x4 cells: x = (mapx
					// - mapy) * 4 and y = (mapx + mapy) * 2. For example, cell (3,1) lands at (8,
					// 8).
					int x = mapx * 4 - mapy * 4;
					int y = mapy * 2 + mapx * 2;
					if (mapchip.baseType_ == 3 && mapchip.IsSlope() &&
					    mapchip.building_ == null && mapchip.develop_ == null) {
						// Bare slope chips of base type 3 are raised one pixel.
						y -= 1;
					}

					int seb = 0;
					bool fLight = true;
					// Building chips choose their sprite by kind: 3 for hotel buildings, 6 for
					// piste buildings, 5 for lift nodes. A Building of any other type keeps 0 and
					// is classified by its ground below.
					if (mapchip.building_ != null) {
						ChipModel model = mapchip.building_.GetModel();
						if (mapchip.building_ is Building) {
							if (model.type_ == ChipModel.TYPE_HOTEL_BUILD) {
								seb = 3;		//壁
							} else if (model.type_ == ChipModel.TYPE_PISTE_BUILD) {
								seb = 6;		//小物.
							}
						} else if (mapchip.building_ is LiftSet.Node) {
							seb = 5;		//エスカレーター.
						}
					}
					if (seb == 0) {
						// 建物以外.
						if (mapchip.groundID_ < 0) continue;	//素の状態の地面のみ、ミニマップに出さないでみる.
						if (mapchip.baseType_ == 0 || mapchip.baseType_ == 7) {
							seb = 2;			//草地
						} else if (mapchip.baseType_ == 6) {
							seb = 0;			//囲い
						} else if (mapchip.baseType_ == 2) {
							//屋内
							if (mapchip.IsFloor()) {
								seb = 1;		//床
							} else if (mapchip.groundID_ == 6) {
								seb = 4;		//エスカレーター地面（？）
							} else if (mapchip.building_ == null && (mapchip.groundID_ == 0 || mapchip.groundID_ == 1)) {
								seb = 0;		//柵
							} else {
								seb = 2;		//草地
							}
						} else if (mapchip.GetDevelopArea() != null) {
							seb = 2;			//草地
						} else if (mapchip.groundID_ == 0 || mapchip.groundID_ == 1) {
							seb = 0;			//囲い
						} else if (mapchip.groundID_ == 6) {
							seb = 4;			//エスカレーター地面（？）
						}
					}
					// Cells whose 8x4 sprite does not touch the clip rectangle are skipped before
					// any drawing.
					if (!KairoMath.CheckHitRect(x, y, 8, 4, drawX, drawY, drawW, drawH)) {
						continue;
					}
					// Floors (1) and hotel walls (3) are always drawn lit. Other sprites are lit
					// only in daytime, or at night when lightArea_ is 0.
					if (seb == 1 || seb == 3) {
						fLight = true;
					} else if (night) {
						fLight = (mapchip.lightArea_ == 0);
					}

					// Darkened chips are drawn with a pushed blend mode of 200/200/200. The
					// matching PopBlendMode after the draw keeps later chips unaffected.
					if (!fLight) {
						//暗くする.
						g.PushBlendMode(2, 200, 200, 200, 255);
					}
					MyFormBase.apdat_.resMiniMap_.DrawSeb(g, x, y, 0, seb);
					// The glass overlay is drawn once per building, on its parent chip, for piste
					// buildings of type 8.
					if (mapchip != null && mapchip.building_ != null && mapchip.building_ is Building && mapchip.IsBuildParent()) {
						ChipModel model = mapchip.building_.GetModel();
						if (model.type_ == ChipModel.TYPE_PISTE_BUILD && model.buildPisteType_ == 8) {
							MyFormBase.apdat_.resMiniMap_.DrawSeb(g, x, y, 0, 7);	//窓ガラス.
						}
					}
					if (!fLight) {
						g.PopBlendMode();
					}
				}
			}
			g.ClearImageClip();
			return true;
		}

		/// <summary>
		/// Draws the live minimap each frame in state 9. Layers, in depth order, are: background,
		/// the cached static layer shifted by GetTouchOff, the viewport box, worker icons, people
		/// dots and warning icons.
		/// </summary>
		public bool MiniMapRenderScreen(Graphics g, Offscreen offscreen) {
			if (state_ != 9) return false;
			Map map = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
			int[] ofs = GetTouchOff();
			int ofsX = ofs[0];
			int ofsY = ofs[1];

			// depthOfs is twice the map's width plus height in cells. Setting the depth to it plus
			// 200 keeps the live overlays above the static layer.
			int depthOfs = map.GetHeightNum() * 2 + map.GetWidthNum() * 2;
			MeshManager meshManager = g.GetMeshManager();
			meshManager.SetDepth(0, false);
			MyFormBase.apdat_.DrawSebScale(g, 0, VIEW_Y, MyFormBase.apdat_.resMiniMap_.seb[1], 0, MyFormBase.view_.GetGameWidth(), MyFormBase.view_.GetGameHeight());

			miniOffScreen_.SetStaticsTransform(ofsX, ofsY, 0, 1f, 1f);
			// The static layer is re-rendered only when MiniMapStaticRender has been flagged to
			// run again.
			if (miniMapResetOffscreen_) miniOffScreen_.RenderStatics();

			meshManager.SetDepth(depthOfs + 200, false);
			g.SetColor(0, 0, 255);
			// The blue box shows the area the camera covers, centred on the drag position. Its
			// rectangle is also stored in miniTouchArea_ for touch handling.
			int drugX = (int)(GetDrugPos()[0] * MINI_SCALE + ofsX);
			int drugY = (int)(GetDrugPos()[1] * MINI_SCALE + ofsY);
			int drugW = (int)(MyFormBase.view_.GetGameWidth() * MINI_SCALE);
			int drugH = (int)(MyFormBase.view_.GetGameHeight() * MINI_SCALE);
			miniTouchArea_[0] = drugX - drugW / 2;
			miniTouchArea_[1] = drugY - drugH / 2;
			miniTouchArea_[2] = drugW - 1;
			miniTouchArea_[3] = drugH - 1;
			g.FillRect(drugX - 1, drugY - 1, 2, 2);
			g.DrawRect(drugX - drugW / 2, drugY - drugH/2, drugW - 1, drugH - 1);
			
			//遊び人の表示
			for (int i = 0; i < MyFormBase.apdat_.player_.workers_.Count; i++) {
				WorkerManager worker = MyFormBase.apdat_.player_.workers_[i];
				MapChip chip = worker.GetChip();
				// Icons are anchored one map step right and down of the chip's position, then
				// lifted 8 and 16 minimap pixels.
				MyFormBase.apdat_.DrawManageIcon(g, (chip.x_ + Map.STEP_X) * MINI_SCALE + ofsX - 8, (chip.y_ + Map.STEP_Y) * MINI_SCALE + ofsY - 16, 3, true);
			}


			//キャラ

			g.SetColor(0, 0, 0);
			// Every human in every group is drawn as a 2x2 black dot. A warning sprite is added
			// for a fallen customer or anyone walking slowly.
			for (int k = 0; k < MyFormBase.apdat_.humans_.Length; k++) {
				for (int i = 0; i < MyFormBase.apdat_.humans_[k].Size(); i++) {
					HumanBase human = MyFormBase.apdat_.humans_[k].ElementAt(i);
					float x = human.x_ * MINI_SCALE + ofsX - 1;
					float y = human.y_ * MINI_SCALE + ofsY - 1;
					g.FillRect(x, y, 2, 2);
					
					//表示処理
					bool fDispIcon = false;
					if (human is HumanCustomer && ((HumanCustomer)human).IsFallDown()) {
						fDispIcon = true;
					}
					if (human.IsSlowWalk()) {
						fDispIcon = true;
					}
					if (fDispIcon) {
						MyFormBase.apdat_.resWindow_.DrawSeb(g, x - 4, y - 8 - 6, 52, 2);
					}
				}
			}

			//警告アイコン
			for (int i = 0; i < map.buildAll_.Count; i++) {
				Building build = map.buildAll_[i];
				float x = (build.x_ + Map.STEP_X) * MINI_SCALE + ofsX;
				float y = (build.y_ + Map.STEP_Y) * MINI_SCALE + ofsY;
				// A harvest-ready icon takes priority. Otherwise a warning is shown for a building
				// with no stock or no path.
				if (build.GetFirstHarvest() != null) {
					//収穫!!
					MyFormBase.apdat_.resCom_.DrawSeb(g, x, y - 2, 89);
				} else if (!build.IsShopStockOk() || build.noWay_) {
					//通路閉塞（お店出店できない含む）...
					//店舗とりおきなし...
					MyFormBase.apdat_.resWindow_.DrawSeb(g, x - 4, y - 8 - 6, 52, 2);
				}
			}

			//警告アイコン(エレベーター閉塞)...
			for (int i = 0; i < map.liftSet_.Count; i++) {
				LiftSet lift = map.liftSet_[i];
				if (!lift.noWay_) continue;
				// The blocked-lift warning is placed at the first area chip of the lift's first
				// node.
				LiftSet.Node node = lift.node_[0];
				MapChip mapchip = node.areaChips_[0][0];
				float x = (mapchip.x_ + Map.STEP_X) * MINI_SCALE + ofsX;
				float y = (mapchip.y_ + Map.STEP_Y) * MINI_SCALE + ofsY;
				MyFormBase.apdat_.resWindow_.DrawSeb(g, x - 4, y - 8 - 6, 52, 2);
			}
			return true;
		}

		/// <summary>
		/// Computes where the minimap is drawn on screen. Horizontally it is always centred in the
		/// view. Vertically it follows the camera but is clamped to within rangeY of the centred
		/// position max.
		/// </summary>
		private int[] GetTouchOff() {
			int ofsX = (int)((VIEW_X - camX_) * MINI_SCALE);
			int ofsY = (int)((VIEW_Y - camY_) * MINI_SCALE);
			Map map = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
			int drawX = (int)(map.viewX_ * MINI_SCALE);
			int drawY = (int)(map.viewY_ * MINI_SCALE);
			int drawW = (int)(map.viewW_ * MINI_SCALE);
			int drawH = (int)(map.viewH_ * MINI_SCALE);
			ofsX -= drawX;
			ofsY += drawY;
			int centerX = (MyFormBase.view_.GetGameWidth() - drawW) / 2;
			int centerY = (MyFormBase.view_.GetGameHeight() - drawH) / 2 + VIEW_Y;
			ofsX = -(drawX - centerX);
			int rangeY = 0;
			// rangeY is non-zero only when the minimap is taller than the height below VIEW_Y, and
			// lets it scroll by half the overflow. For example, a height of 640 with VIEW_Y 40
			// leaves 600; drawH 700 then gives a range of 50.
			if (MyFormBase.view_.GetGameHeight() - VIEW_Y < drawH) {
				rangeY = (drawH - (MyFormBase.view_.GetGameHeight() - VIEW_Y)) / 2;
			}
			int max = -(drawY - centerY);
			int min = max - drawH;
			if (max + rangeY < ofsY) ofsY = max + rangeY;
			if (ofsY < max - rangeY) ofsY = max - rangeY;
			
			// The result is the shared GetTouchOffTmp_ buffer, overwritten on each call.
			GetTouchOffTmp_[0] = ofsX;
			GetTouchOffTmp_[1] = ofsY;
			return GetTouchOffTmp_;
		}

		/// <summary>
		/// Returns null when the touch falls outside the drawn minimap rectangle. Otherwise it
		/// removes the minimap offset and multiplies by SCALE, giving full-map pixel coordinates in
		/// the shared touchPoint_ buffer.
		/// </summary>
		private int[] GetTouchPoint(TouchEvent e) {
			Map map = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
			int[] ofs = GetTouchOff();
			int ofsX = ofs[0];
			int ofsY = ofs[1];
			int x = (int)(map.viewX_ * MINI_SCALE);
			int y = (int)(map.viewY_ * MINI_SCALE);
			int w = (int)(map.viewW_ * MINI_SCALE);
			int h = (int)(map.viewH_ * MINI_SCALE);
			if (KairoMath.CheckHitPointRect(e.x, e.y, x + ofsX, y + ofsY, w, h)) {
				int touchX = e.x - ofsX;
				int touchY = e.y - ofsY;
				int drugW = (int)(MyFormBase.view_.GetGameWidth() * MINI_SCALE);
				int drugH = (int)(MyFormBase.view_.GetGameHeight() * MINI_SCALE);
				touchPoint_[0] = (int)(touchX * SCALE);
				touchPoint_[1] = (int)(touchY * SCALE);
				
				return touchPoint_;
			}
			return null;
		}

		/// <summary>
		/// Draws the three counter rows in a 44-pixel bar at the bottom of the view, inside the
		/// side margins. The 240-pixel column is centred in the bar.
		/// </summary>
		private void DrawMiniMapInfoBar(Graphics g) {
			if (miniMapInfo_ == null) return;

			int headerWidth = MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth() * 2;
			g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(), MyFormBase.view_.GetGameHeight() - 44, false);
			Lib.DrawWide(g, MyFormBase.apdat_.resWindow_, 42, 0, 0, headerWidth);
			int headerL = (headerWidth - (240)) / 2;
			g.SetColor(AppData.COLOR_FONT_BLACK);
			for (int i = 0; i < miniMapInfo_.Length; i++) {
				int[] element = miniMapInfo_[i];
				int headerOfsY = 4 + i * 13 - 1;
				string title = string.Empty;
				// element[0] is the shown value and element[1] the frames since it last changed,
				// which is passed to DrawNumAnime.
				long value = element[0];
				int dispType = 0;
				// anmJ selects the digit style and the suffix sprite. It is 13 for a negative
				// profit and for the fall count, and 14 otherwise.
				int anmJ = 14;
				if (i == 1) {
					title = MyFormBase.LT("全体来客数");
					dispType = 1;
				} else if (i == 0) {
					// During ski season, row 0 shows season sales with the predicted ranking from
					// GetRankingRank.
					title = (MyFormBase.apdat_.IsSkiSeason())? MyFormBase.LT("ｼｰｽﾞﾝ売上(予想:<0>)", GetRankingRank()) : MyFormBase.LT("全体利益");
					dispType = 0;
					if (value < 0) anmJ = 13;
				} else if (i == 2) {
					title = MyFormBase.LT("転んだ回数");
					dispType = 1;
					anmJ = 13;
				}

				g.SetColor(255, 255, 255);
				g.DrawString(title, headerL + 16, headerOfsY);
				int drawX = headerL;
				int drawW = 240;
				if (dispType == 1) {
					int[] pos = Lib.DrawNumAnime(g, value, drawX + drawW - 4 - 20 + 4, headerOfsY + 1, 4/*keta*/, anmJ, -1, BuildCommand.NUM_ANIME_TABLE, element[1]);
					MyFormBase.apdat_.resCom_.DrawSeb(g, pos[0] + pos[2] + 2, pos[1] + 1, anmJ, 21);
				} else if (dispType == 0) {
					int[] pos = Lib.DrawNumAnime(g, value, drawX + drawW - 4 - 20 + 2 + 4 - 2, headerOfsY + 1, 4/*keta*/, anmJ, -1, BuildCommand.NUM_ANIME_TABLE, element[1]);
					MyFormBase.apdat_.resCom_.DrawSeb(g, pos[0] + pos[2] + 2, pos[1], anmJ, 10);
				}
			}
			g.PopOrigin();
		}

		/// <summary>
		/// Ranks the current season value among rankingList_. The value is wrapped in its own
		/// long[] so that identity comparison finds it after sorting.
		/// </summary>
		private string GetRankingRank() {
			List<object> list = new List<object>();
			for (int i = 0; i < MyFormBase.apdat_.rankingList_.Length; i++) {
				list.Add(MyFormBase.apdat_.rankingList_[i]);
			}
			long[] nowProfit = new long[] { MyFormBase.apdat_.player_.seasonInfo.GetValue(0) };
			list.Add(nowProfit);

			Lib.Sort(true, list, delegate(object o) {
				if (o is long[]) {
					return ((long[])o)[0];
				} else if (o is Ranking) {
					Ranking ranking = (Ranking)o;
					return ranking.GetValue(0);
				}
				return 0;
			});

			// Sorting to the last slot is reported as the out-of-rank label. Any other slot gives
			// its 1-based position.
			if (list[list.Count - 1] == nowProfit) {
				return MyFormBase.LT("圏外");
			}
			return MyFormBase.LT("<0>位", list.IndexOf(nowProfit) + 1);
		}

		private void CreateMiniMapInfo() {
			// Allocates three rows of two ints each and seeds their values. The change-age
			// counters start at 0.
			miniMapInfo_ = java.util.JTool.MakeArray<int[][]>(3, 2);
			miniMapInfo_[0][0] = MyFormBase.apdat_.player_.count_[Player.COUNT_MONTH_GUEST];
			miniMapInfo_[1][0] = (int)(MyFormBase.apdat_.player_.GetMonthProfit());
			miniMapInfo_[2][0] = MyFormBase.apdat_.player_.count_[Player.COUNT_FALL_DOWN];
		}

		/// <summary>
		/// Re-reads each row's source value. A changed value replaces the stored one and restarts
		/// its age at 0, while an unchanged value ages by one.
		/// </summary>
		private void UpdateMiniMapInfo() {
			if (miniMapInfo_ == null) return;
			for (int i = 0; i < miniMapInfo_.Length; i++) {
				int[] element = miniMapInfo_[i];
				int val = 0;
				// Row 0 follows season sales during ski season and monthly profit otherwise. Row 1
				// follows monthly guests and row 2 the fall count.
				if (i == 0) val = (MyFormBase.apdat_.IsSkiSeason())? (int)MyFormBase.apdat_.player_.seasonInfo.GetValue(0) : (int)MyFormBase.apdat_.player_.GetMonthProfit();
				if (i == 1) val = MyFormBase.apdat_.player_.count_[Player.COUNT_MONTH_GUEST];
				if (i == 2) val = MyFormBase.apdat_.player_.count_[Player.COUNT_FALL_DOWN];

				if (val != element[0]) {
					element[0] = val;
					element[1] = 0;
				} else {
					element[1]++;
				}
			}
		}

		private void MiniMapOnTouchCamera(int type, int v, TouchEvent e) {
		}

	}
}
