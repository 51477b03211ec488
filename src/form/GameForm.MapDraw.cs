/*
 * Draws the main map view for one frame. It runs in three stages: every on-screen human, worker,
 * effect and map chip is first registered into the shared z-sort list on apdat_, then the list is
 * sorted and drawn, and finally the overlays are painted on top. The overlays cover shadows,
 * harvest markers, balloons, lift wires, edit previews, the cursor, lift link curves and
 * reservation markers. State shared between the stages lives in GameForm fields such as state_,
 * loopCounter_, buildCommand_ and editLift_, plus the isViewArea_ flag on each human. Registration
 * must finish before Zsort, and Zsort must run before DrawZSortObjects; the depth that Zsort
 * returns is reused for the lift being edited.
 */
using System;
using System.Collections.Generic;
using data;
using game;
using game.map;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.graph;
using kairo.unity.math;
using ext.util;

namespace form {

	public partial class GameForm : MapFormBase {

		/// <summary>
		/// 描画全部
		/// </summary>
		public void DrawMainMap(Graphics g,
				Map map, MapChip curChip,
				int ofsX, int ofsY) {
			// The view size is used both for culling humans and for the image clip pushed before
			// the overlays.
			int vr_w = GetGameWidth();
			int vr_h = GetGameHeight();

			// Effects go into the same z-sort list as humans and chips, so they interleave with
			// them by depth.
			apdat_.RegistZSortEffect(map, ofsX, ofsY);

			// まずz-order を計算
			for (int k = 0; k < apdat_.humans_.Length; k++) {
				java.util.Vector<HumanBase> vcHuman = apdat_.humans_[k];
				for (int i = 0; i < vcHuman.Size(); i++) {
					HumanBase vecHuman = vcHuman.ElementAt(i);
					// The flag is cleared for every human, so those on another map or culled below
					// get no shadow in the later shadow loop.
					vecHuman.isViewArea_ = false;
					if (vecHuman.map_ != map) {
						continue;
					}

					int vr_cx = 20;
					int vr_cy = 30;
					int[] p = vecHuman.GetDrawPos();
					// The human is treated as a 20x30 box centred horizontally on its draw
					// position and lifted by its height. For example, draw pos (100,200) with
					// height 10 gives rx=90 and ry=160 before the offset.
					int rx = p[0] - vr_cx / 2;
					int ry = p[1] - vecHuman.GetHeight()[0] - vr_cy;

					rx += ofsX;
					ry += ofsY;

					// 画面に入ってない奴は飛ばす
					if (rx > VIEW_X + vr_w || ry > VIEW_Y + vr_h || rx + vr_cx < VIEW_X || ry + vr_cy < VIEW_Y) {
						// The human is skipped only when its box lies wholly outside the view;
						// because the comparisons are strict, a box touching an edge still counts
						// as visible.
						continue;
					}
					vecHuman.isViewArea_ = true;
					if (vecHuman is HumanCustomer) {
						HumanCustomer vecCustomer = (HumanCustomer)vecHuman;
						// Customers whose school_ is built are neither drawn nor registered, and
						// they also lose their visibility flag.
						if (vecCustomer.school_ != null && vecCustomer.school_.IsBuild()) {
							vecHuman.isViewArea_ = false;
							continue;
						}
					}

					// The human's index within its own vector is passed along with the map and
					// offsets.
					vecHuman.RegistZSort(map, i, ofsX, ofsY);
				}
			}

			for (int j = 0; j < apdat_.player_.workers_.Count; j++) {
				apdat_.player_.workers_[j].RegistZSort(ofsX, ofsY);
			}

			// zsort の登録

			// デバック用
			if (cfg.MyConfig.DEPTH_TEST) {
				// In depth-test mode, a marker carrying the map depth at the drag position is
				// inserted so it can be compared against sorted objects.
				int[] p = GetDrugPos();
				// 自分の深度
				apdat_.InsertGameObject(0, 1, 0,
						map.GetDepth(p[0], p[1], null),
						0, 0, p[0] + ofsX, p[1] + ofsY, 0, null);
			}
			// Map chips are registered last, with the cursor chip and build command passed in so
			// the map can account for them.
			map.RegistZSort(ofsX, ofsY, curChip, buildCommand_, null);
			// The value returned by the sort is kept as sfx and later used as the base depth for
			// the nodes of the lift being edited.
			int sfx = apdat_.Zsort(0);

			apdat_.DrawZSortObjects(g, 0, -1, false, ofsX, ofsY);

			// Everything up to PopImageClip is clipped to the view rectangle, including shadows,
			// markers, balloons and lift wires.
			g.PushImageClip(VIEW_X, VIEW_Y, vr_w, vr_h);
			// 人間の影

			for (int k = 0; k < apdat_.humans_.Length; k++) {
				java.util.Vector<HumanBase> vcHuman = apdat_.humans_[k];
				for (int i = 0; i < vcHuman.Size(); i++) {
					HumanBase vecHuman = vcHuman.ElementAt(i);
					if (!vecHuman.isViewArea_) {
						continue;
					}
					// Shadows are drawn after the sorted objects, so they always overlay them, and
					// only for humans flagged visible above.
					vecHuman.DrawOpt(g, ofsX, ofsY);
				}
			}

			{
				// シェイプ

				for (int i = 0; i < map.buildAll_.Count; i++) {
					Building build = map.buildAll_[i];
					int[] p = build.GetFirstHarvest();
					// The building targeted by buildCommand_, or a child whose parent_ it is, gets
					// no harvest marker.
					if (buildCommand_ != null
							&& (buildCommand_.obj_ == build || buildCommand_.obj_ == build.parent_)) {
						continue;
					}

					// シェイプ
					if (p == null) {
						// Only buildings that report a first harvest get a marker.
						continue;
					}

					// The marker is anchored on the building's first area chip, moved by one step
					// and raised 20 px.
					int cx = build.areaChips_[0][0].x_ + Map.STEP_X + ofsX;
					int cy = build.areaChips_[0][0].y_ + Map.STEP_Y + ofsY - 20;

					apdat_.resCom_.DrawSeb(g, cx, cy, 87);
					// p[0] selects the harvest icon and p[2] is the number drawn beside it.
					apdat_.harvestList_[p[0]].DrawIcon(g, cx - 8, cy - 16 - 4 - 4);

					// 収益量
					apdat_.DrawNumImage(g, 17, p[2], cx + 18 - 4, cy - 10 - 2 - 2, 0, 4, null, 1f);
					apdat_.resCom_.DrawSeb(g, cx + 18 - 4 - 12 - 3, cy - 11 - 2, 17, 13);
				}
			}

			// 吹き出し
			for (int i = 0; i < map.hotelBuild_.Count; i++) {
				// Shop buildings whose stock check fails get a balloon.
				Building build = map.hotelBuild_[i];
				if (!build.GetModel().IsShopBuild()) {
					continue;
				}
				if (build.IsShopStockOk()) {
					continue;
				}
				int tx = build.areaChips_[0][0].x_ + Map.STEP_X + ofsX;
				int ty = build.areaChips_[0][0].y_ + Map.STEP_Y + ofsY - 30;

				// loopCounter_ / 12 % 2 switches between 0 and 1 every 12 frames, so the balloon
				// bobs by one pixel.
				BalloonData.DrawFukidashi(g, 175, tx, ty + loopCounter_ / 12 % 2, false);
			}

			for (int i = 0; i < map.hotelBuild_.Count; i++) {
				Building build = map.hotelBuild_[i];
				ChipModel model = build.GetModel();
				// The no-way balloon appears only for buildings flagged noWay_ whose model does
				// not allow a missing path.
				if (model.IsNoWayOk() || !build.noWay_) {
					continue;
				}
				int tx = build.areaChips_[0][0].x_ + Map.STEP_X + ofsX;
				int ty = build.areaChips_[0][0].y_ + Map.STEP_Y + ofsY - 30;
				g.SetColor(255, 0, 0);
				string str = build.noWayEntrance_ ? LT("入口から") : LT("ゲレンデから");
				// The text alternates every 12 frames between the origin label and the "cannot
				// reach" label, and bobs in step with it.
				BalloonData.DrawPlane(g, (loopCounter_ / 12 % 2 == 0
						? str : LT("辿りつけない")),
						tx, ty + loopCounter_ / 12 % 2, Graphics.GetColorOfRGB(255, 0, 0), true);
			}

			for (int i = 0; i < map.liftSet_.Count; i++) {
				if (!map.liftSet_[i].noWay_) {
					continue;
				}
				// A lift's balloon is placed at its first node.
				LiftSet.Node node = map.liftSet_[i].node_[0];
				int tx = node.areaChips_[0][0].x_ + Map.STEP_X + ofsX;
				int ty = node.areaChips_[0][0].y_ + Map.STEP_Y + ofsY - 30;
				g.SetColor(255, 0, 0);
				BalloonData.DrawPlane(g, (loopCounter_ / 12 % 2 == 0
						? LT("入口から") : LT("辿りつけない")),
						tx, ty + loopCounter_ / 12 % 2, Graphics.GetColorOfRGB(255, 0, 0), true);
			}
			// エフェクトマネージャから直接描画してる
			apdat_.DrawMainAreaEffect(g, ofsX, ofsY);

			// 海に落ちちゃうエフェクトの描画
			apdat_.player_.DrawFallDownEffect(g, ofsX, ofsY);

			// Development effects are half transparent; taking the frame as loopCounter_ modulo
			// the sprite's frame count makes the animation loop.
			Lib.SetAlpha(g, 128);

			// 開発の描画
			for (int i = 0; i < map.drawChipCount_; i++) {
				// Only the first drawChipCount_ entries are visited; each entry holds x then y,
				// while mapchips_ is indexed [y][x].
				int ix = map.drawChips_[i][0];
				int iy = map.drawChips_[i][1];
				MapChip chip = map.mapchips_[iy][ix];
				DevelopChip dev = chip.GetDevelopChip();
				if (dev == null || dev.effect_ < 0) {
					continue;
				}
				apdat_.resEffect_.DrawSeb(g, chip.x_ + ofsX, chip.y_ + ofsY,
						dev.effect_, loopCounter_ % apdat_.resEffect_.seb[dev.effect_].GetMaxFrame());
			}

			Lib.ClearAlpha(g);

			// Workers being operated are drawn at half alpha.
			Lib.SetAlpha(g, 128);

			// 操作中
			for (int k = 0; k < apdat_.player_.workers_.Count; k++) {
				for (int i = 0; i < apdat_.player_.workers_[k].workers_.Count; i++) {
					apdat_.player_.workers_[k].workers_[i].Draw(g, ofsX, ofsY);
				}
			}

			Lib.ClearAlpha(g);

			// リフトの描画
			for (int k = 0; k < 2; k++) {
				// The two passes draw every wire before any cover. While a lift is being placed,
				// liftEdit_ is left out here.
				for (int i = 0; i < map.liftSet_.Count; i++) {
					if (state_ == STATE_SET_LIFT) {
						if (map.liftSet_[i] == liftEdit_) {
							continue;
						}
					}
					if (k == 0) {
						map.liftSet_[i].DrawWire(g, ofsX, ofsY, VIEW_X, VIEW_Y, vr_w, vr_h);
					} else if (k == 1) {
						map.liftSet_[i].DrawCover(g, ofsX, ofsY);
					}
				}
			}

			map.DrawBackScoreEffect(g, ofsX, ofsY);

			g.PopImageClip();

			// The lift being edited is drawn after the clip pop, so it is not clipped. Each node
			// gets depth sfx+1+i, and SetDepthFront is called before its wire.
			if (state_ == STATE_SET_LIFT) {
				MeshManager mm = g.GetMeshManager();
				for (int i = 0; i < editLift_.node_.Count; i++) {
					mm.SetDepth(sfx + 1 + i, false);
					LiftSet.Node node = editLift_.node_[i];
					Seb seb = node.GetSeb();
					LiftModel model = node.liftSet_.GetModel();
					// Horizontally flipped sprites are shifted 60 px.
					int flip = seb.IsFlipHorizontal() ? 60 : 0;
					// For model type 1, the non-shaft node sprite is not drawn; only its cover and
					// head are.
					if (node.type_ != LiftSet.Node.TYPE_SHAFT && model.type_ == 1) {
						// ダブルスタートは片方非表示
					} else {
						seb.Draw(g, node.x_ + ofsX + flip, node.y_ + ofsY, seb.GetManager().img, -1);
					}
					if (node.type_ != LiftSet.Node.TYPE_SHAFT) {
						int typeEnd = -1;
						if (node.type_ == LiftSet.Node.TYPE_START) {
							// standDir_ 1 picks the plain cover and any other value picks the U
							// variant; a negative result means no cover is drawn.
							typeEnd = node.standDir_ == 1 ? model.landingCoverSeb_ : model.landingCoverSebU_;
						} else if (node.IsTypeEnd()) {
							typeEnd = node.standDir_ == 1 ? model.getOffCoverSeb_ : model.getOffCoverSebU_;
						}
						if (0 <= typeEnd) {
							apdat_.resLift_.DrawSeb(g, node.x_ + ofsX + flip, node.y_ + ofsY, typeEnd);
						}
					}
					node.DrawShaftHead(g, node.x_ + ofsX, node.y_ + ofsY);
				}
				mm.SetDepthFront();
				editLift_.DrawWire(g, ofsX, ofsY, VIEW_X, VIEW_Y, vr_w, vr_h);
			}

			// Capture state hides the cursor and its frame.
			bool checkCsr = state_ != STATE_CAPTURE;
			bool checkSquare = curChip != null;

			if (checkSquare) {
				if (state_ == 0) {
					// In the idle state the frame square is dropped while a focus or tracking is
					// active.
					if (trackingFocus_ || focus_ != null) {
						checkSquare = false;
					}
				} else if (IsBuildState()) {
					// 点滅系
					constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
					buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
				}
			}

			DrawBuildPreview(g, map, curChip, ofsX, ofsY);

			// ドラッグでのメッセージ表示
			List<MapChip> noWay = apdat_.player_.buildNoWay_;
			List<MapChip> entPosList = null;

			// entPosList depends on the state. A hotel being placed or replaced uses its possible
			// entrance cells; a lift with at least one node uses its candidate next positions.
			if (state_ == STATE_REPLACE
					&& replaceModel_ != null && replaceModel_.type_ == ChipModel.Type.HOTEL) {
				entPosList = map.GetEntranceBuildPos(replaceModel_, buildRotate_);
			} else if (state_ == STATE_BUILD
					&& (apdat_.chipModelList_[buildNo_].type_ == ChipModel.Type.HOTEL)) {
				entPosList = map.GetEntranceBuildPos(apdat_.chipModelList_[buildNo_], buildRotate_);
			} else if (state_ == STATE_SET_LIFT && 0 < editLift_.node_.Count) {
				entPosList = GetLiftSetPos(map, curChip, editLift_, liftReverse_, liftEnd_, false);
				if (1 < editLift_.node_.Count) {
					// The loop walks backwards because it removes items. Each candidate is drawn,
					// invalid ones tinted red and then removed, so later code sees only valid
					// cells. With a single node the list is not filtered.
					for (int i = entPosList.Count - 1; 0 <= i; i--) {
						MapChip chip = entPosList[i];
						ChipModel model = apdat_.chipModelList_[liftEnd_ ? 5 : 3];
						bool blend = false;

						if (!map.CheckBuildLift(model, chip.ax_, chip.ay_, false)) {
							blend = true;
						}
						if (blend) {
							g.PushBlendMode(2, 255, 0, 0, 255);
						}
						apdat_.resGame_.DrawSeb(g, chip.x_ + ofsX, chip.y_ + ofsY, 8, 0);
						if (blend) {
							g.PopBlendMode();
							entPosList.RemoveAt(i);
						}
					}
				}
			}
			// The remaining cells are drawn again on top of the first pass.
			if (entPosList != null) {
				for (int i = 0; i < entPosList.Count; i++) {
					apdat_.resGame_.DrawSeb(g, entPosList[i].x_ + ofsX, entPosList[i].y_ + ofsY, 8, 0);
				}
			}

			// 橋をつなぐときの効果
			if (state_ == STATE_CANCEL ||
					(state_ == STATE_DECONSTRUCTION && buildRoadStartX_ != -1)) {
				// Each entry is an int[] holding cell x then y.
				java.util.Vector prevRoadList = GetBuildRoadList();
				for (int i = 0; i < prevRoadList.Size(); i++) {
					int[] ch = (int[])prevRoadList.ElementAt(i);
					MapChip mapChip = map.mapchips_[ch[1]][ch[0]];
					int x = mapChip.x_ + ofsX;
					int y = mapChip.y_ + ofsY;

					apdat_.resGame_.DrawSeb(g, x, y, 8, 0);
				}
			}

			// 開発の予約
			if (state_ == STATE_DEVELOP) {
				for (int i = 0; i < developArea_.Count; i++) {
					DrawChipFrame(g, developArea_[i], ofsX, ofsY, true);
				}
			} else if (state_ == STATE_DEVELOP_RESERVE) {
				{
					// Reservable cells get a frame plus a marker raised three steps.
					List<MapChip> area = GetDevelopReserveArea(null);
					for (int i = 0; i < area.Count; i++) {
						DrawChipFrame(g, area[i], ofsX, ofsY, false);

						int cx = area[i].x_ + Map.STEP_X;
						int cy = area[i].y_ + Map.STEP_Y * 3;
						apdat_.resGame_.DrawSeb(g, cx + ofsX, cy + ofsY, 12);
					}
				}

				for (int i = 0; i < developReserve_.Count; i++) {
					MapChip chip = developReserve_[i];
					int cx = chip.x_ + Map.STEP_X;
					int cy = chip.y_ + Map.STEP_Y * 3 - 16;

					apdat_.resCom_.DrawSeb(g, cx + ofsX, cy + ofsY, 92);

				}
			}

			// The cursor frame is drawn only while this form is on top, not capturing, and nothing
			// is focused.
			if (apdat_.IsTopForm(this) && checkCsr && focus_ == null) {
				if (state_ == 0 || IsBuildState()) {
					if (curChip != null) {
						bool release = false;
						if (state_ == STATE_DECONSTRUCTION) {
							// Deconstruction blinks, showing for 8 frames and hiding for the next
							// 8.
							release = loopCounter_ / 8 % 2 == 0;
						} else if (state_ == STATE_REPLACE) {
							release = true;
						} else {
							// タッチコントロールの機能が入った設定で切り分け
							release = 0 < cursorHideWait_
									&& (drugEndPos_ != null || drugPos_ != null) || IsBuildState();
						}

						if (state_ == 0) {
							if (release) {
								DrawChipFrame(g, curChip, ofsX, ofsY, true);
							}
						} else if (state_ == STATE_BUILD
								|| state_ == STATE_CANCEL
								|| state_ == STATE_REPLACE
								|| state_ == STATE_SET_LIFT
								|| state_ == STATE_DECONSTRUCTION) {
							// xy 位置 
							int pix = curChip.ax_;
							int piy = curChip.ay_;
							int pw = 1;
							int ph = 1;

							// When frame info is returned, r[1]..r[4] replace the single-cell
							// position and the 1x1 size.
							int[] r = GetBuildFrameInfo();
							if (r != null) {
								pix = r[1];
								piy = r[2];
								pw = r[3];
								ph = r[4];
							}

							// Deconstruction draws the frame without lines and with the last flag
							// set instead.
							bool line = state_ != STATE_DECONSTRUCTION;
							DrawChipFrame(g, pix, piy, pw, ph,
									ofsX, ofsY, line, true, !line);

							if (state_ == STATE_BUILD) {
								ChipModel model = apdat_.chipModelList_[buildNo_];
								// The remaining count is shown only for models with noNumLimit_
								// equal to 1.
								if (model.noNumLimit_ == 1) {
									apdat_.DrawNumImage(g, 57, ":", model.GetNum(),
											string.Empty, curChip.x_ + Map.CHIP_W + 11 + ofsX, curChip.y_ - 14 + ofsY,
											2, 4, null, 1f);
								}
							}
							else if (state_ == STATE_DECONSTRUCTION) {
								apdat_.resGame_.DrawSeb(g,
										curChip.x_ + ofsX,
										curChip.y_ + ofsY,
										0, 1);
							}
						}
					}
				}
			}

			if (focus_ != null) {
				int[] pos = focus_.GetDrawPos();
				apdat_.resCom_.DrawSeb(g, pos[0] + ofsX, pos[1] - 30 + ofsY - focus_.GetHeight()[0],
						1);
			}

			if (IsBuildState()) {
				// Build states keep the cursor visible by holding cursorHideWait_ at 1.
				cursorHideWait_ = 1;
			}

			if (checkCsr && apdat_.IsTopForm(this)) {
				if (cursorHideWait_ > 0 || (drugPos_ != null && drugEndPos_ != null)) {
					if (!trackingFocus_) {
						if (focus_ == null || (focus_ != null && cameraMode_ == GameForm.CAMERA_MODE_NORMAL)) {
							// Frame 0 is the normal cursor; frame 1 is chosen when a check on the
							// current spot fails or no chip is under the cursor.
							int frame = 0;
							if (state_ == STATE_BUILD || state_ == STATE_DECONSTRUCTION
									|| state_ == STATE_REPLACE) {
								// Replace with no model chosen leaves frame 0.
								if (state_ == STATE_REPLACE && replaceModel_ == null) {
									// 差し替え
								} else if (curChip == null) {
									frame = 1;
								} else if (state_ == STATE_BUILD || state_ == STATE_REPLACE) {
									if (state_ == STATE_BUILD || replaceModel_ is ChipModel) {
										ChipModel model = apdat_.chipModelList_[
											state_ == STATE_REPLACE ? replaceModel_.id_ : buildNo_];
										if (model.type_ == ChipModel.Type.HOTEL) {
											List<MapChip> stationEntrance = map.GetEntranceBuildPos(model, buildRotate_);
											// A hotel is valid only on one of its entrance cells.
											if (!stationEntrance.Contains(curChip)) {
												frame = 1;
											}
										} else if (!map.CheckBuild(model, curChip.ax_, curChip.ay_, buildRotate_)) {
											frame = 1;
										} else if (noWay != null && 0 < noWay.Count) {
											frame = 1;
										}
									}
								} else if (state_ == STATE_DECONSTRUCTION
										&& !curChip.IsDestruct(false)) {
									frame = 1;
								}
							} else if (state_ == STATE_SET_LIFT) {
								if (curChip == null) {
									frame = 1;
								} else if (editLift_.node_.Count <= 0) {
									if (!map.CheckBuildLift(apdat_.chipModelList_[4],
											curChip.ax_, curChip.ay_, false)) {
										frame = 1;
									}
								} else if (!entPosList.Contains(curChip)) {
									frame = 1;
								}
							}
							// Depth-test mode already drew its own marker at the drag position.
							if (!cfg.MyConfig.DEPTH_TEST) {
								int[] p = GetDrugPos();
								apdat_.resCom_.DrawSeb(g, p[0] + ofsX, p[1] + ofsY,
										0, frame);
							}
						}
					}
				}
			}

			// 操作中の建物用の入口
			List<int[]> entrance = GetBuildEntrancePos();
			if (entrance != null && 0 < entrance.Count) {
				foreach (int[] e in entrance) {
					// e[0] and e[1] are cell coordinates, and e[2] is passed as the sprite's last
					// argument.
					int[] p = map.GetCellCenter(e[0], e[1]);
					apdat_.resGame_.DrawSeb(g, 
							p[0] + ofsX - Map.STEP_X,
							p[1] + ofsY - Map.STEP_Y - 2,
							55, 0, e[2]);
				}
			}

			if (noWay != null && 0 < noWay.Count) {
				for (int i = 0; i < noWay.Count; i++) {
					MapChip chip = noWay[i];
					int[] p = chip.GetCellCenter();
					BalloonData.DrawFukidashi(g, 80, p[0] + ofsX,
							p[1] + ofsY + loopCounter_ / 12 % 2 - 15 - 8, true);
				}
			}

			DrawBuildEffect(g, map, curChip, ofsX, ofsY);

			// リフトを編集
			if (state_ == STATE_SET_LIFT) {
				List<LiftSet> liftSetList = null;
				bool reverse = false;
				// With no nodes yet, the search finds end nodes of nearby lifts, and the curve
				// runs to their get-off node; when liftEnd_ is set it finds start nodes instead.
				if (editLift_.node_.Count == 0) {
					reverse = true;
					liftSetList = GetLiftLinkArea(map, curChip, true);
				} else if (liftEnd_) {
					liftSetList = GetLiftLinkArea(map, curChip, false);
				}
				if (liftSetList != null && curChip != null) {
					int cfx = curChip.x_ + Map.STEP_X + ofsX;
					int cfy = curChip.y_ + Map.STEP_Y + ofsY;
					for (int i = 0; i < liftSetList.Count; i++) {
						int tox = (reverse
								? liftSetList[i].GetGetOffNode().x_
								: liftSetList[i].GetGetOnNode().x_) + Map.STEP_X + ofsX;
						int toy = (reverse
								? liftSetList[i].GetGetOffNode().y_
								: liftSetList[i].GetGetOnNode().y_) + Map.STEP_Y + ofsY;

						// The control point sits at the midpoint raised 60 px. Ten dots are placed
						// at t = 0, 409, ..., 3681 on a 4096 scale, so the end point itself gets
						// no dot.
						int vx = cfx + (tox - cfx) / 2;
						int vy = cfy + (toy - cfy) / 2 - 60;
						int num = 10;
						for (int j = 0; j < num; j++) {
							int[] p = Graph.Bezier(cfx, cfy, vx, vy, tox, toy, 4096 / num * j, null);
							g.SetColor(255, 255, 255);
							g.FillRect(p[0] - 2, p[1] - 2, 4, 4);
							g.SetColor(20, 20, 255);
							g.FillRect(p[0] - 1, p[1] - 1, 2, 2);
						}
					}
				}
			}

			// Selecting a non-shaft lift node through buildCommand_ shows its links to
			// neighbouring lifts.
			if (buildCommand_ != null && buildCommand_.obj_ is MapChip) {
				MapChip chip = (MapChip)buildCommand_.obj_;
				if (chip.building_ is LiftSet.Node
						&& ((LiftSet.Node)chip.building_).type_ != LiftSet.Node.TYPE_SHAFT) {
					LiftSet.Node lNode = (LiftSet.Node)chip.building_;
					DrawLiftLink(g, lNode.liftSet_, ofsX, ofsY, chip, map, lNode.type_ == LiftSet.Node.TYPE_START);
				}
			}

			// 台本用描画
			int[] sc = GetFirstScript();
			if (sc != null) {
				// 台本用の描画　指で隠れないように上に表示
				if (sc[0] == SCRIPT_POINT) {
					// Script points are drawn raised above the cell.
					DrawChipFrame(g, curChip, ofsX, ofsY, true);
					apdat_.resGame_.DrawSeb(g, sc[1] + ofsX, sc[2] + ofsY, 12, sc[3]);
				}
			}

			// ドラッグ予約したのを表示
			for (int k = 0; k < apdat_.player_.workers_.Count; k++) {
				WorkerManager manager = apdat_.player_.workers_[k];
				// Reservation index 0 is skipped, and cell coordinates are shifted by one before
				// being centred.
				for (int i = 1; i < manager.reserve_.Count; i++) {
					int rx = manager.reserve_[i][0] + 1;
					int ry = manager.reserve_[i][1] + 1;
					int[] p = map.GetCellCenter(rx, ry);
					apdat_.resCom_.DrawSeb(g, p[0] + ofsX, p[1] + ofsY - 16, 92);
				}
			}

			// デバックのため描画部で呼ぶ
			ShowDebug(g, map, curChip, ofsX, ofsY);
		}

		/// <summary>
		/// リフトの連結を表示
		/// </summary>
		private static void DrawLiftLink(Graphics g, LiftSet lift, int ofsX, int ofsY, MapChip curChip, Map map, bool start) {
			// start selects end nodes as targets and draws toward their get-off nodes; passing
			// lift keeps the selected lift's own nodes out of the list.
			List<LiftSet> liftSetList = GetLiftLinkArea(map, curChip, start, lift);
			if (liftSetList != null) {
				int cfx = curChip.x_ + Map.STEP_X + ofsX;
				int cfy = curChip.y_ + Map.STEP_Y + ofsY;
				for (int i = 0; i < liftSetList.Count; i++) {
					int tox = (start
							? liftSetList[i].GetGetOffNode().x_
							: liftSetList[i].GetGetOnNode().x_) + Map.STEP_X + ofsX;
					int toy = (start
							? liftSetList[i].GetGetOffNode().y_
							: liftSetList[i].GetGetOnNode().y_) + Map.STEP_Y + ofsY;

					int vx = cfx + (tox - cfx) / 2;
					int vy = cfy + (toy - cfy) / 2 - 60;
					int num = 10;
					for (int j = 0; j < num; j++) {
						int[] p = Graph.Bezier(cfx, cfy, vx, vy, tox, toy, 4096 / num * j, null);
						g.SetColor(255, 255, 255);
						g.FillRect(p[0] - 2, p[1] - 2, 4, 4);
						g.SetColor(20, 20, 255);
						g.FillRect(p[0] - 1, p[1] - 1, 2, 2);
					}
				}
			}
		}

		/// <summary>
		/// リフトと繋がるか
		/// 一定距離まで伸ばす
		/// </summary>
		private static List<LiftSet> GetLiftLinkArea(Map map, MapChip chip, bool start, LiftSet lift = null) {
			// A null chip yields an empty list, not null.
			List<LiftSet> list = new List<LiftSet>();
			if (chip == null) {
				return list;
			}
			ChipModel model = apdat_.chipModelList_[4];
			int width = model.width_;
			int height = model.height_;
			// The scan covers the footprint of model 4 anchored at its bottom-right chip, widened
			// by 5 cells on each side. For example, width 2 and height 3 at (10,10) give ix=9,
			// iy=8, scanning x 4..15 and y 3..15.
			int ix = chip.ax_ - (width - 1);
			int iy = chip.ay_ - (height - 1);
			for (int iby = -5; iby < height + 5; iby++) {
				for (int ibx = -5; ibx < width + 5; ibx++) {
					int tx = ix + ibx;
					int ty = iy + iby;
					MapChip aim = map.GetMapChip(tx, ty);
					if (aim == null || !(aim.building_ is LiftSet.Node)) {
						continue;
					}
					LiftSet.Node node = (LiftSet.Node)aim.building_;
					if (node.liftSet_ == lift) {
						continue;
					}
					if (start) {
						if (!node.IsTypeEnd()) {
							continue;
						}
					} else {
						if (node.type_ != LiftSet.Node.TYPE_START) {
							continue;
						}
					}
					// Nodes inside the footprint itself are ignored.
					if (ix <= tx && tx <= ix + (width - 1) && iy <= ty && ty <= iy + (height - 1)) {
						continue;
					}
					// A lift with several matching nodes is added only once.
					if (list.Contains(node.liftSet_)) {
						continue;
					}
					list.Add(node.liftSet_);
				}
			}
			return list;
		}

		/// <summary>
		/// 建設中のエフェクト
		/// </summary>
		private void DrawBuildEffect(Graphics g,
				Map map, MapChip curChip,
				int ofsX, int ofsY) {
			if (!apdat_.IsTopForm(this)) {
				return;
			}
			if (curChip == null) {
				return;
			}
			ChipModel model = null;

			// The model comes from the selected building when idle, from buildNo_ when building,
			// or from replaceModel_ when replacing.
			if (state_ == 0 && buildCommand_ != null && buildCommand_.obj_ is MapChip) {
				MapChip chip = (MapChip)buildCommand_.obj_;
				if (chip.building_ != null) {
					model = chip.building_.GetModel();
				}
			} else if (state_ == STATE_BUILD && buildNo_ != -1) {
				model = apdat_.chipModelList_[buildNo_];
			} else if (state_ == STATE_REPLACE && replaceModel_ != null) {
				model = apdat_.chipModelList_[replaceModel_.id_];
			}

			if (model != null) {
				// Only models that report a combo chip get the surrounding ring.
				if (!model.GiveBuildComboChip()) {
					return;
				}

				bool etenas = model.type_ == ChipModel.TYPE_HOTEL_BUILD && model.buildHotelType_ == ChipModel.HOTEL_ESTE;
				// Odd rotations swap the model's sizes; here height spans x and width spans y, and
				// the anchor is the bottom-right chip.
				int height = (buildRotate_ % 2 == 0 ? model.height_ : model.width_);
				int width = (buildRotate_ % 2 == 0 ? model.width_ : model.height_);
				int ix = curChip.ax_ - (height - 1);
				int iy = curChip.ay_ - (width - 1);
				// When idle over an existing building, the ring is anchored on that building
				// instead of the cursor chip.
				if (curChip.building_ != null && state_ == 0) {
					ix = curChip.building_.ax_ - (height - 1);
					iy = curChip.building_.ay_ - (width - 1);
				}
				// Pass 0 runs only for the matching hotel type; it uses a 4-cell margin, skips the
				// cells CheckHitPointRect places inside the inner rectangle, and tints the
				// remaining band orange. Pass 1 draws a 2-cell ring at alpha 96.
				for (int k = 0; k < 2; k++) {
					if (k == 0 && !etenas) {
						continue;
					}
					int num = 2;
					if (k == 0 && etenas) {
						num *= 2;
					}
					for (int iby = -num; iby < width + num; iby++) {
						for (int ibx = -num; ibx < height + num; ibx++) {
							if (k == 0) {
								int space = 2;
								if (KairoMath.CheckHitPointRect(ibx, iby,
										-space - 1, -space - 1, space + height + 2 + 1, space + width + 2 + 1)) {
									continue;
								}
							}
							int tx = ix + ibx;
							int ty = iy + iby;
							MapChip aim = map.GetMapChip(tx, ty);
							if (aim == null) {
								continue;
							}
							// Cells of the footprint itself are never marked.
							if (ix <= tx && tx <= ix + (height - 1) && iy <= ty && ty <= iy + (width - 1)) {
								continue;
							}
							if (k == 0 && etenas) {
								g.PushBlendMode(1,
										Graphics.GetColorOfRGB(255, 122, 0));
							}
							if (k == 1) {
								Lib.SetAlpha(g, 64 + 32);
							}
							apdat_.resGame_.DrawSeb(g, aim.x_ + ofsX, aim.y_ + ofsY, 8);
							if (k == 0 && etenas) {
								g.PopBlendMode();
							}
							if (k == 1) {
								Lib.ClearAlpha(g);
							}
						}
					}
				}
			}
		}
	}
}
