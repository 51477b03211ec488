/*
 * Draws and drives several SubForm screens: the build window with its tab strip, scrollable grid
 * of build candidates and info bar; an event screen that announces a harvest item; and an
 * animation that feeds harvest items into a chip model. The build window reads the current tab
 * from ary1_ and tab_ and the grid position from scrollList_. It keeps the animation state of the
 * -4 cell in value7_ and value8_ across frames. For the two event screens, factories store their
 * parameters in fields that the init, process and draw methods then share, along with frame_,
 * value1_, list_ and processStep_. After their animation ends, each event screen closes through
 * Pop on key pulse 1048576.
 */
using ext.ui;
using ext.util;
using game.map;
using System;
using System.Collections.Generic;
using System.Linq;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using surface;
using main;

namespace form {

	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		/**
		 * 建設
		 */
		void DrawBuild2(Graphics g) {

			// Window size depends on mode. With value4_ 0 the window sits at half of VIEW_Y and is
			// 299 by 164. Otherwise it is 224 by 219, reduced to 155 tall and flagged lowResouler
			// when fewer than 270 pixels remain below the map view; that flag also shortens the
			// list by 64.
			int width = 224;
			int height = 205 + 14;
			int yPart = WINDOW_OFFSET_Y;
			bool lowResouler = false;
			if(value4_ == 0) {
				yPart = MapFormBase.VIEW_Y / 2;
				width = width + 75;
				height = height - 55;
			} else {
				int rest = view_.GetGameHeight() - MapFormBase.VIEW_Y;
				if(rest < 270) {
					width = 224;
					height = height - 64;
					lowResouler = true;
				}
			}
			Lib.SetCenterOrigin(g, width, height);
			// The centered origin is shifted up by yPart, so everything drawn below moves with it.
			g.SetOrigin(g.GetOriginX(), g.GetOriginY() - yPart);
			Lib.DrawRepeatBox(g, apdat_.resWindow_, 75, -2, -1, width + 2, height + 1);

			{
				for(int i = 0; i < ary1_.Size(); i++) {
					BuildTab tab = (BuildTab)ary1_.ElementAt(i);
					// Tabs sit 50 pixels apart, offset by half the spare width so the strip is
					// centered. Each tab registers a touch area whose id carries the tab index in
					// its low bits (0x1A0000 | i).
					int x = (width - 199) / 2 + i * 50;
					int y = 2;
					int w = 45;
					int h = 24;
					apdat_.resWindow_.DrawSeb(g, x, y, 6, tab_ == i ? 1 : 0);
					bool isNew = tab.IsNew();
					if(isNew) {
						DrawNewMark(g, x, y - 5, true);
					}
					g.SetColor(i == tab_ ? AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB(255, 255, 255));
					g.PushFont(11);
					g.DrawString2(tab.GetName(), x + w / 2, y + h / 2 - 1, 34);
					g.PopFont();
					// Only the tab whose own tab_ is 0 can show the player's build warning mark.
					if(tab.tab_ == 0) {
						if(apdat_.player_.IsBuildWarning()) {
							apdat_.resWindow_.DrawSeb(g, x + 50 - 2 - 12 - 2, y - 1 + 4 + 2, 57);
						}
					}
					surface.GameView.AddTouch(g, 45, x - 2, y, w + 4, h, 0x1A0000 | i);
				}
			}

			int listX = 12;
			int listY = 26;
			int listW = 192;
			int listH = 192 + (lowResouler ? -64 : 0);
			{
				int xPart = 2;
				if(value4_ == 0) {
					xPart = 0;
					listX = 5;
					listY = 29;
					listW = 192 + 89;
					listH = 128;
				}
				BuildTab tab = (BuildTab)ary1_.ElementAt(tab_);
				// The count given to the scroll list is raised to at least showMax_ and then
				// rounded up to even. For example, 5 items with showMax_ 8 become 8, and 7 items
				// with showMax_ 4 become 8.
				int num = tab.content_.Count;
				int len = tab.showMax_;
				int div = tab.div_;
				if(num < len) {
					num = len;
				}
				if(num % 2 == 1) {
					num++;
				}
				scrollList_.AddTouchSlipScroll(g, listX, listY, listW, listH, 64, num, len + div, div);
				scrollList_.DrawScrollBar(g, listX + listW + 3 + xPart, listY, listH, true, false);
				g.SetClip(listX, listY, listW, listH);
				// Only the visible slice starting at scrollValue_ is drawn: len + div cells, one
				// row beyond showMax_. A cell's column is i % div_ and its row is i / div_, with
				// rows 64 pixels apart and shifted by camY_. For example, with div_ 2, index 5
				// lands in column 1, row 2.
				for(int i = scrollList_.scrollValue_; i < scrollList_.scrollValue_ + len + div; i++) {
					object o = scrollList_.GetSelectItem(i);
					bool selected = (i == scrollList_.select_);
						int w = value4_ == 0 ? 95 : 101;
					int x = listX + 1 + i % tab.div_ * w;
					int y = listY + 1 + i / tab.div_ * 64 - (int)scrollList_.camY_;
					int h = 90;
					int h2 = 62;
					// The cell frame is drawn at half scale, while the 90 by 62 size is used for
					// touch and clipping.
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
					apdat_.resWindow_.DrawSeb(g, x, y, 76, selected ? 1 : 0);
					g.PopMatrix();
					scrollList_.AddTouchSlipClick(g, x, y, h, h2, 0x1E0000 | i, true);
					// Contents are clipped to the frame interior, with a 4 pixel inset when the
					// cell is selected; PopClip at the end of the iteration restores the list
					// clip.
					if(!selected) {
						g.ClipRect(x + 1, y + 1, h - 2, h2 - 2);
					} else {
						g.ClipRect(x + 4, y + 4, h - 8, h2 - 8);
					}
					if(o is data.ChipModel) {
						data.ChipModel model = (data.ChipModel)o;
						int reason = model.GetNoBuildReason();
						model.DrawCenter(g, x, y, h, h2);
						// A nonzero GetNoBuildReason darkens the cell with a half-transparent
						// black overlay.
						if(reason != 0) {
							Lib.SetAlpha(g, 128);
							g.SetColor(0, 0, 0);
							g.FillRect(x + 1, y + 1, h - 2, h2 - 2);
							Lib.ClearAlpha(g);
						}
						model.newDelete_ = 0;
						int roomNum = 0;
						// For type 7 models with hotel type 5 or 3 and an active room or locker
						// warning, no new mark is drawn. A positive wait count then shows a
						// warning mark and wait info in place of the build type icon.
						if(model.type_ == 7 && model.buildHotelType_ == 5 && apdat_.player_.IsRoomWarning()) {
							roomNum = apdat_.player_.GetRoomWaitNum();
						} else {
							if(model.type_ == 7 && model.buildHotelType_ == 3 && apdat_.player_.IsLockerWarning()) {
								roomNum = apdat_.player_.GetLockerWaitNum();
							} else if(model.new_ == 0) {
								DrawNewMark(g, x + 2, y + 2, true);
							}
						}
						if(0 < roomNum) {
							apdat_.resWindow_.DrawSeb(g, x + 3, y + 4, 57);
							int x2 = x + 24;
							int y2 = y + h2 - 11 - 2 + (selected ? -4 : -1);
							apdat_.player_.DrawWaitInfo(g, roomNum, x2, y2);
						} else {
							model.DrawBuildTypeIcon(g, x + 3, y + 49 + (selected ? -3 : 0));
						}
						// With noNumLimit_ 1, the count from GetNum is printed at the top right.
						if(model.noNumLimit_ == 1) {
							apdat_.DrawNumImage(g, 57, ":" + model.GetNum(), x + h - 5, y + 5, 0, 4);
						}
					} else if(o is int[]) {
						// int[] cells are fixed actions keyed by their first element. Codes -1 to
						// -3 show a fixed sprite, and -4 shows an animation driven by how much of
						// the cell is visible.
						int[] temp = (int[])o;
						if(temp[0] == -1) {
							apdat_.resGame_.DrawSeb(g, x + (h - Map.CHIP_W) / 2, y + (h2 - Map.CHIP_H) / 2, 0);
						} else if(temp[0] == -2) {
							apdat_.resCom_.DrawSeb(g, x + 8, y - 12 + 16, 18);
						} else if(temp[0] == -3) {
							apdat_.resGame_.DrawSeb(g, x + (h - Map.CHIP_W) / 2, y + (h2 - Map.CHIP_H) / 2, 38);
						} else if(temp[0] == -4) {
							int[] clip = Lib.ClipArea(g, x, y, h, h2);
							if(clip != null) {
								// per is the visible clip height as a percentage of the cell,
								// rescaled so that 96 percent counts as full: 60 of 62 pixels
								// gives 96, then 100. max is twice the frame count, so GetMaxFrame
								// 9 gives max 20.
								int per = clip[3] * 100 / h2;
								per = per * 100 / 96;
								int max = apdat_.resWindow_.seb[101].GetMaxFrame();
								max = max + 1;
								max = max * 2;
								int val = max * per / 100;
								// While the cell is fully visible, value8_ climbs one step per
								// frame up to max. Below 90 percent it follows the visible share
								// (per 50 with max 20 gives 10). Once it reaches 0, value7_
								// latches at 1 until the cell is fully visible again. Between 90
								// and 99 percent nothing changes.
								if(value7_ == 1) {
									if(100 <= per) {
										value7_ = 0;
									}
								} else {
									if(value7_ == 0) {
										if(100 <= per) {
											value8_ += 1;
											if(max < value8_) {
												value8_ = max;
											}
										} else if(per < 90) {
											value8_ = val;
											if(value8_ <= 0) {
												value8_ = 0;
												value7_ = 1;
											}
										}
									}
								}
								// The frame drawn is value8_ / 2 - 1, so nothing appears until
								// value8_ reaches 2. At max, frame max / 2 - 2 is held, and the
								// Welcome badge is added, plus a new mark when
								// Billing.SearchNewMark returns true.
								int rest = value8_ / 2 - 1;
								bool newMarkFlag = data.Billing.SearchNewMark();
								if(0 <= rest) {
									if(value8_ < max) {
										apdat_.resWindow_.DrawSeb(g, x, y, 101, rest);
									} else {
										apdat_.resWindow_.DrawSeb(g, x, y, 101, max / 2 - 1 - 1);
										apdat_.resWindow_.DrawSeb(g, x + 10, y + 21, 102);
										int[] temp2 = apdat_.resWindow_.seb[102].GetSprite(0, 1);
										g.SetColor(0, 94, 226);
										data.BalloonData.DrawString(g, "Welcome!!", 10 + x + temp2[6] + temp2[4], 21 + y + temp2[7], 34, 9);
										if(newMarkFlag) {
											DrawNewMark(g, x + 2, y + h2 - 12 - 2, true);
										}
									}
								}
							}
						}
					} else if(o is LiftModel) {
						LiftModel model = (LiftModel)o;
						model.Draw(g, x + 2, y + 2);
						// A lift is darkened when the player's money is below buildCost_ or
						// GetBuildLiftNum is zero or less.
						if(apdat_.player_.GetMoney() < model.buildCost_ || apdat_.player_.GetBuildLiftNum() <= 0) {
							Lib.SetAlpha(g, 128);
							g.SetColor(0, 0, 0);
							g.FillRect(x + 1, y + 1, h - 2, h2 - 2);
							Lib.ClearAlpha(g);
						}
						model.newDelete_ = 0;
						if(model.new_ == 0) {
							DrawNewMark(g, x + 2, y + 2, true);
						}
					} else if(o is List<WallDoor>) {
						// A wall or door cell groups variants, and an empty group draws nothing.
						// The group shows a new mark if any member has new_ 0, and every member's
						// newDelete_ is reset.
						List<WallDoor> list = (List<WallDoor>)o;
						if(list.Count <= 0) {
							continue;
						}
						bool newMarkFlag = false;
						{
							for(int j = 0; j < list.Count; j++) {
								list[j].newDelete_ = 0;
								if(list[j].new_ == 0) {
									newMarkFlag = true;
								}
							}
						}
						// The shown variant is chosen by value5_ for type 1 groups and by value6_
						// otherwise, with sprite sequence 4 or 6 respectively. The index goes
						// straight into the list, so it must be below list.Count.
						int selectIndex = list[0].type_ == 1 ? value5_ : value6_;
						int seqNo = list[0].type_ == 1 ? 4 : 6;
						WallDoor doorselect = list[selectIndex];
						int[][] sprites = apdat_.resWall_.seb[0].GetSprites(seqNo);
						int x2 = x + (h - 60) / 2;
						int y2 = y + 30;
						if(doorselect.type_ == 1) {
							y2 = y2 + 15;
						}
						{
							for(int j = 0; j < sprites.Length; j++) {
								int[] sprite = sprites[j];
								Image img = null;
								// Only sprite parts matching the variant's type are drawn, using
								// the image selected by wall_[0]. Type 1 variants are placed 15
								// pixels lower.
								if(sprite[1] == 0 && doorselect.type_ == 2) {
									img = apdat_.resWall_.img[doorselect.wall_[0]];
								}
								if(sprite[1] == 1 && doorselect.type_ == 1) {
									img = apdat_.resWall_.img[doorselect.wall_[0]];
								}
								if(img == null) {
									continue;
								}
								g.DrawImage(img, x2 + sprite[6], y2 + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
							}
						}
						if(newMarkFlag) {
							DrawNewMark(g, x + 2, y + 2, true);
						}
						x2 = 0;
						y2 = 0;
						if(selected) {
							x2 = -3;
							y2 = 2;
						}
						// A counter such as 2/5 (index 1 of five variants) is drawn at the top
						// right, nudged inward when the cell is selected.
						g.SetColor(20, 20, 255);
						g.DrawStringBold((selectIndex + 1) + "/" + list.Count, x + h - 2 + x2, y + 2 + y2, Graphics.GetColorOfRGB(255, 255, 255), 4);
					}
					g.PopClip();
				}
				g.ClearClip();
			}
			{
				// The info bar under the window describes the selected item; null is passed when
				// Lib.CheckLength fails for select_.
				BuildTab tab = (BuildTab)ary1_.ElementAt(tab_);
				object select = null;
				if(Lib.CheckLength(tab.content_, scrollList_.select_)) {
					List<object> list = tab.content_;
					select = list.ElementAt(scrollList_.select_);
				}
				DrawBuildInfoBar(g, select, (width - 198) / 2, height + 4);
			}
			// The construction-site balloon stays visible when more than 295 pixels remain below
			// the map view; otherwise it shows only while loopCounter_ is under 40. It also needs
			// at least one active spot.
			bool v1 = 0 < view_.GetGameHeight() - MapFormBase.VIEW_Y - 295;
			if(v1 || (!v1 && loopCounter_ < 40)) {
				int num = 0;
				{
					for(int i = 0; i < apdat_.spotList_.Length; i++) {
						Spot spot = apdat_.spotList_[i];
						if(spot.active_) {
							num++;
						}
					}
				}
				if(0 < num) {
					g.PushOrigin(0, 0);
					g.SetColor(20, 20, 255);
					data.BalloonData.DrawFukidashi(g, LT("建設地点", num), 35, view_.GetGameHeight() - view_.GetSideSoftHeight(), false);
					g.PopOrigin();
				}
			}
		}
		/// <summary>
		/// Cells with code -4 draw nothing. Codes -1 to -3 draw a fixed description, and chip or
		/// lift models draw an icon, name, cost and explanation. Any other object, including null,
		/// draws only the empty bar.
		/// </summary>
		void DrawBuildInfoBar(Graphics g, object o, int x, int y) {
			if(o is int[]) {
				if(((int[])o)[0] == -4) {
					return;
				}
			}
			int width = 192 + 4 + 2;
			Lib.DrawRepeatBox(g, apdat_.resWindow_, 77, x, y, width, -1);
			if(o is int[]) {
				int type = ((int[])o)[0];
				string box = string.Empty;
				if(type == -1) {
					box = LT("施設を撤去します");
				} else if(type == -2) {
					box = LT("施設を配置換えします");
				} else if(type == -3) {
					box = LT("ゲレンデを開拓し、<co=20,20,255>資源</co>を獲得します");
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.PushFont(10);
					g.DrawString(LT("開拓"), x + 37 - 6, y + 2 + 1);
					g.PopFont();
					apdat_.resWindow_.DrawSeb(g, x + 14, y + 1, 13, 15);
				}
				// An int[] code other than -1 to -3 leaves box empty, so only the background is
				// drawn.
				if(box.Length <= 0) {
					return;
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.PushFont(10);
				g.DrawString2(box, x + width / 2, y + 21, 34);
				g.PopFont();
			} else {
				if(o is data.ChipModel || o is LiftModel) {
					string name = string.Empty;
					int cost = 0;
					string lead = string.Empty;
					int type = 0;
					if(o is data.ChipModel) {
						data.ChipModel model = (data.ChipModel)o;
						name = model.name_;
						cost = model.buildCost_;
						// Chip models use buildSubType_ as the icon frame, and a negative value
						// hides the icon; lifts always use frame 1.
						type = model.buildSubType_;
						lead = model.explain_;
					} else if(o is LiftModel) {
						LiftModel model = (LiftModel)o;
						name = model.name_;
						cost = model.buildCost_;
						type = 1;
						lead = model.explain_;
						// Every 40 frames the lift name alternates with the remaining-lift text,
						// and during that phase the cost is hidden.
						if(loopCounter_ / 40 % 2 == 0) {
							name = StringUtil.Replace(LT("ｹﾞﾚﾝﾃﾞ全体であと <0>台"), string.Empty + apdat_.player_.GetBuildLiftNum());
						}
					}
					if(0 <= type) {
						apdat_.resWindow_.DrawSeb(g, x + 14, y + 1, 13, type);
					}
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.PushFont(10);
					g.DrawString(name, x + 37 - 6, y + 2 + 1);
					g.PopFont();
					if(o is LiftModel && loopCounter_ / 40 % 2 == 0) {
					} else {
						// When money is below cost, a balloon is queued through
						// AddDelayPaintBuffer to paint later, bobbing one pixel every 12 frames.
						// In that case the cost is passed to DrawCommaNum negated.
						int width2 = Lib.GetNumWidth(cost) * 8 + 8;
						if(apdat_.player_.GetMoney() < cost) {
							view_.AddDelayPaintBuffer(g, (Graphics render, float posX, float posY) => {
								data.BalloonData.DrawFukidashi(render, 0, posX, posY, false);
							},
								x + 178 - width2 / 2, y + loopCounter_ / 12 % 2
							);
							cost = -cost;
						}
						apdat_.resCom_.DrawSeb(g, x + 178 - width2 - 16 - 2, y + 3, 40);
						Lib.DrawCommaNum(g, cost, x + 178, y + 3);
					}
					g.PushFont(10);
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString2(lead, x + 14, y + 16 + 1);
					g.PopFont();
				}
			}
		}
		/**
		 * 収穫経験決定
		 */
		public static SubForm CreateFindProcessSkill(int id) {
			// The id goes into value1_, which later indexes harvestList_ for the name and icon.
			SubForm sub = new SubForm(TYPE_FIND_PROCESS_SKILL);
			sub.value1_ = id;
			return sub;
		}
		/// <summary>
		/// Uses event message 21, passing its text and the harvest name through apdat_.Replace.
		/// </summary>
		void InitFindProcessSkill() {
			EvMessage em = apdat_.evMessageList_[21];
			evMessage_ = em;
			eventText_ = apdat_.Replace(evMessage_.text_, apdat_.harvestList_[value1_].name_);
			resEvent_ = em.GetResource();
		}
		/// <summary>
		/// The jingle plays only when frame_ is 0. frame_ then advances each call and stops at the
		/// last frame of sequence 0; only from then on can key pulse 1048576 close the form.
		/// </summary>
		bool ProFindProcessSkill() {
			if(frame_ == 0) {
				apdat_.PlayJingle(evMessage_.GetJingleSe());
			}
			frame_++;
			if(resEvent_.seb[0].GetMaxFrame() - 1 < frame_) {
				frame_ = resEvent_.seb[0].GetMaxFrame() - 1;
				if(canvas_.CheckKeyPulse(1048576)) {
					return Pop();
				}
			}
			return true;
		}
		/// <summary>
		/// The animation is drawn relative to (22, 23) inside the window and clipped to the
		/// rectangle of frame 0's first sprite.
		/// </summary>
		void DrawFindProcessSkill(Graphics g) {
			int width = 224;
			int height = 173;
			DrawWindow(g, width, height, 0, WINDOW_OFFSET_Y, LT("イベント"));

			int x = 22;
			int y = 23;
			int[] corr = resEvent_.seb[0].GetSprite(0, 0);

			g.PushOrigin(g.GetOriginX() + x, g.GetOriginY() + y);
			g.SetClip(corr[6], corr[7], corr[4], corr[5]);
			int[][] sprites = resEvent_.seb[0].GetSprites(frame_);
			for(int i = 0; i < sprites.Length; i++) {
				int[] sprite = sprites[i];
				int type = sprite[1];
				// A type -2 sprite fills the whole game area with the color in sprite[11]; for
				// example, 0x80FF0000 gives red with alpha 128. That alpha is applied through
				// SetRenderMode only when sprite[10] is 1.
				if(type == -2) {
					int alpha = (int)((sprite[11] & 0xFF000000) >> 24);
					int col2 = sprite[11] & 0xFFFFFF;
					int r = (col2 & 0xff0000) >> 16;
					int gg = (col2 & 0x00ff00) >> 8;
					int b = (col2 & 0x0000ff);
					if(sprite[10] == 1) {
						g.SetRenderMode(1, alpha, 255 - alpha);
					}
					g.PushOrigin(0, 0);
					g.PushClip(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					g.SetColor(r, gg, b);
					g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					g.PopClip();
					g.PopOrigin();
					if(sprite[10] == 1) {
						g.SetRenderMode();
					}
				} else {
					// A type 1 sprite is replaced by the harvest's icon at double scale, and other
					// negative types are skipped.
					if(type == 1) {
						int nx = sprite[6];
						int ny = sprite[7];
						g.PushMatrix(Matrix.Scale(2, 2, 0, 0));
						apdat_.harvestList_[value1_].DrawIcon(g, nx, ny, 1, false);
						g.PopMatrix();
						continue;
					}
					if(type < 0) {
						continue;
					}
				}
				Lib.DrawSprite(g, resEvent_, sprite, 0, 0);
			}
			g.ClearClip();
			g.PopOrigin();
			apdat_.DrawBox(g, 7, 106, 209, 63, false);

			int mt = 7;
			int my = 106;
			int mw = 209;
			int mh = 63;
			// The text is revealed 3 pixels per frame and reaches the full 63 pixels at frame 21.
			// From then on, AddTouch(4) is registered on every draw.
			int textHeight = frame_ * 3;
			if(mh < textHeight) {
				textHeight = mh;
				surface.GameView.AddTouch(4);
			}
			g.SetClip(mt, my, mw, textHeight);
			TextLayout.Draw(g, eventText_, mt, my, mw, mh, AppData.COLOR_FONT_BLACK, 5, 34);
			apdat_.resCom_.DrawSeb(g, 206, 161, 12);
			g.ClearClip();
		}
		/**
		 * 食材メニュー.
		 */
		static SubForm CreateChipUpdateEvent2(data.ChipModel model, List<object> list) {
			// Each list entry is an object array holding a Harvest and an int array whose first
			// element is the quantity.
			SubForm sub = new SubForm(TYPE_CHIP_UPDATE_EVENT_2);
			sub.chipModel_ = model;
			sub.list_ = list;
			return sub;
		}
		/// <summary>
		/// Rebuilds list_ keeping only positive quantities, each with an int[] state: quantity,
		/// phase, phase counter, start delay, effect id and sound id. Delays step by 20 per kept
		/// entry, so the third waits 40 frames. Queue 0 holds fee effects and queue 1 popularity
		/// effects.
		/// </summary>
		void InitChipUpdateEvent2() {
			List<object> list = new List<object>();
			for(int i = 0; i < list_.Count; i++) {
				object[] o = (object[])list_[i];
				data.Harvest harvest = (data.Harvest)o[0];
				int num = ((int[])o[1])[0];
				if(num <= 0) {
					continue;
				}
				int d = list.Count * 20;
				list.Add(new object[] { harvest, new int[] { num, 0, 0, d, 0, 0 } });
			}
			list_ = list;
			chipUpdateEffect_ = new List<int[]>[2];
			chipUpdateEffect_[0] = new List<int[]>();
			chipUpdateEffect_[1] = new List<int[]>();
		}
		/// <summary>
		/// A queue entry is {type, age, counter, amount, compatibility}; fee true selects queue 0.
		/// </summary>
		void AddChipUpdateEffect(bool fee, int type, int exp = 0, int comp = 0) {
			int[] temp =  {
				type, 0, 0, exp, comp
			};
			chipUpdateEffect_[fee ? 0 : 1].Add(temp);
		}
		void UpdateChipUpdateEffect(bool popular, List<int[]> list, LvupObject lvo) {
			// The list is walked backward so that RemoveAt skips nothing. Each entry ages once per
			// call and is removed once its age passes 20, so it lasts 21 calls.
			for(int j = list.Count - 1; 0 <= j; j--) {
				int[] choice = list[j];
				choice[2]--;
				choice[1]++;
				// Type 2 entries hand out amount over ten eased steps by adding the difference
				// between consecutive Easing values. When AddExp returns a positive result, the
				// first type 0 entry in the same queue restarts, or a new one is appended past j,
				// so this pass does not age it.
				if(choice[0] == 2) {
					int old = Graph.Easing(0, choice[3], 10, choice[1] - 1);
					int now = Graph.Easing(0, choice[3], 10, choice[1]);
					int diff = now - old;
					if(0 < diff) {
						if(0 < lvo.AddExp(diff)) {
							bool f = true;
							for(int k = 0; k < list.Count; k++) {
								int[] choice2 = list[k];
								if(choice2[0] == 0) {
									choice2[1] = 0;
									f = false;
									break;
								}
							}
							if(f) {
								AddChipUpdateEffect(popular, 0);
							}
						}
					}
				}
				if(20 < choice[1]) {
					list.RemoveAt(j);
				}
			}
		}
		/// <summary>
		/// Both queues advance on every call: fee against bonusFeeLv_ and popularity against
		/// bonusPopularLv_. The method always returns true.
		/// </summary>
		bool ProChipUpdateEvent2() {
			data.ChipModel model = chipModel_;
			{
				for(int i = 0; i < chipUpdateEffect_.Length; i++) {
					UpdateChipUpdateEffect(i == 0, chipUpdateEffect_[i], i == 0 ? model.bonusFeeLv_ : model.bonusPopularLv_);
				}
			}
			if(processStep_ == 0) {
				// value1_ loops through the frames of resGame_ sequence 18. Step 0 ends only when
				// that loop wraps to 0 while list_ and both queues are empty.
				value1_ = (value1_ + 1) % apdat_.resGame_.seb[18].GetMaxFrame();
				if(value1_ == 0 && list_.Count <= 0 && chipUpdateEffect_[0].Count <= 0 && chipUpdateEffect_[1].Count <= 0) {
					processStep_ = 1;
					return true;
				}
				// Each entry waits out its delay, then spends 21 frames in phase 0 before its
				// harvest is added to the model and its bonuses are computed.
				for(int i = list_.Count - 1; 0 <= i; i--) {
					object[] temp = (object[])list_[i];
					data.Harvest choice = (data.Harvest)temp[0];
					int[] val = (int[])temp[1];
					val[3]--;
					if(0 < val[3]) {
						continue;
					}
					if(val[1] == 0) {
						val[2]++;
						if(20 < val[2]) {
							val[1] = 1;
							val[2] = 0;
							data.ChipModel.AddHarvest(model.harvest_, choice, val[0]);
							int compati = model.GetUseHarvestCompati(choice);
							// Bonuses scale with quantity and compatibility. buildFee_ 3 with
							// quantity 2 gives fee 6, which becomes 12 for compatibility 1 and 3
							// for compatibility 2. A value of zero queues no effect.
							int popular = choice.buildPopular_ * val[0];
							int fee = choice.buildFee_ * val[0];
							if(compati == 0) {
							} else if(compati == 1) {
								popular = popular * 2;
								fee = fee * 2;
							} else if(compati == 2) {
								popular = popular / 2;
								fee = fee / 2;
							}
							if(0 < fee) {
								AddChipUpdateEffect(true, 2, fee, compati);
							}
							if(0 < popular) {
								AddChipUpdateEffect(false, 2, popular, compati);
							}
							// The effect and sound pair stored here is used in phase 1.
							// Compatibility 1 with a gain, any other gain, and no gain each select
							// a different pair.
							if(0 < popular || 0 < fee) {
								if(compati == 1) {
									val[4] = 10;
									val[5] = 14;
								} else {
									val[4] = 5;
									val[5] = 18;
								}
							} else {
								val[4] = 6;
								val[5] = 22;
							}
						}
					} else {
						// Phase 1 plays the sound on its first frame and removes the entry when
						// the counter wraps after GetEffectMaxFrame frames.
						if(val[1] == 1) {
							if(val[2] == 0) {
								apdat_.PlaySe(val[5]);
							}
							int max = apdat_.GetEffectMaxFrame(val[4]);
							val[2] = (val[2] + 1) % max;
							if(val[2] == 0) {
								list_.RemoveAt(i);
							}
						}
					}
				}
			} else {
				if(processStep_ == 1) {
					// After Pop, foodList_ is walked from the end. Each food whose CheckFind
					// accepts this model is recorded in every chip model listed in its modelIDs_,
					// and a new menu form is pushed for it.
					if(canvas_.CheckKeyPulse(1048576)) {
						Pop();
						for(int i = apdat_.foodList_.Length - 1; 0 <= i; i--) {
							data.Food food = apdat_.foodList_[i];
							if(food.CheckFind(model) == false) {
								continue;
							}
							{
								for(int j = 0; j < food.modelIDs_.Length; j++) {
									apdat_.chipModelList_[food.modelIDs_[j]].foodList_.Add(food.id_);
								}
							}
							Push(CreateNewMenu(model, food));
						}
					}
				}
			}
			return true;
		}
	}
}
