/*
 * GameForm draws the info bars and overlays around the map view and switches the form between its
 * states. DrawMainArea is the per-frame entry point. It copies the offscreen image into the view,
 * or the mini-map image in state 9, then adds build-command guides and touch-drag edge arrows. It
 * then draws one bottom bar chosen by state: human info when focus_ is set, the build bar in
 * STATE_BUILD, a message and price bar for the replace, cancel, deconstruction, 5 and lift states,
 * and otherwise chip info through DrawBottomChipInfo. That chip bar keeps its slide-in and
 * slide-out frame counters in fields from one frame to the next. ChangeState resets the per-state
 * fields and creates or disposes the mini offscreen; SetStateSoftLabel picks the soft labels from
 * the softLabels_ table, indexed by state.
 */
namespace form
{
	using System;
	using System.Collections.Generic;
	using main;
	using game;
	using game.map;
	using data;
	using kairo.unity.ui;
	using kairo.unity.graphics;
	using kairo.unity.util;
	using kairo.unity.graph;
	using kairo.unity;
	using kairo.common.cfg;
	public partial class GameForm : MapFormBase
	{
		/// <summary>
		/// Draws a caution panel at the right of the game width only when IsBuildOverwrite is true.
		/// Element 6 of the panel sprite is added to x, and element 4 is the span the text is
		/// centred in.
		/// </summary>
		private void DrawBuildCaution(Graphics g)
		{
			if (!this.IsBuildOverwrite())
			{
				return;
			}
			int x = MyFormBase.view_.GetGameWidth();
			int y = MapFormBase.VIEW_Y;
			MyFormBase.apdat_.resGame_.DrawSeb(g, x, y, 50);
			int[] sprite = MyFormBase.apdat_.resGame_.seb[50].GetSprite(0, 0);
			x += sprite[6];
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.PushFont(10);
			string text = MyFormBase.LT("下の施設と置き換え");
			int textWidth = 16 + g.StringWidth(text);
			// The text width includes a 16 px lead. For example, a span of 200 and text 100 wide
			// give textWidth 116, so textX is x + 42.
			int textX = x + (sprite[4] - textWidth) / 2;
			// loopCounter_ / 20 % 2 flips every 20 frames, so the background is drawn on frames
			// 0–19, hidden on 20–39, and so on, which makes it blink.
			if (GameForm.loopCounter_ / 20 % 2 == 0)
			{
				MyFormBase.apdat_.resWindow_.DrawSeb(g, textX, y, 57);
			}
			// Moves past the 16 px lead already counted in textWidth, so the text sits to the
			// right of the blinking background's start.
			textX += 16;
			g.DrawString(text, textX, y + 4);
			g.PopFont();
		}
		/// <summary>
		/// Draws three manage rows 15 px apart in the order 2, 0, 3, with the develop ratio beside
		/// type 3. When pisteScoreEffect_ is set and this form is on top, the mood and popularity
		/// values are animated. Index 0 is the phase and index 1 the frame. Index 5 is the mood
		/// delta with its base at 4, and index 3 is the popularity delta with its base at 2.
		/// </summary>
		public void DrawPisteScore(Graphics g)
		{
			int x = MyFormBase.view_.GetGameWidth();
			int y = MapFormBase.VIEW_Y;
			int[] effect = this.pisteScoreEffect_;
			MyFormBase.apdat_.resGame_.DrawSeb(g, x, y, 46);
			Map cm = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
			x += MyFormBase.apdat_.resGame_.seb[46].GetSprite(0, 0)[6];
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.PushFont(10);
			int[] manageTypes = new int[]
			{
				2,
				0,
				3
			};
			// The extra font is pushed only when Jp() is false and popped under the same test
			// after the loop, so the pushes and pops stay paired.
			if (!MyFormBase.Jp())
			{
				g.PushFont(9);
			}
			for (int i = 0; i < manageTypes.Length; i++)
			{
				int type = manageTypes[i];
				string text = AppData.MANAGE_LIST[type][0];
				if (MyFormBase.Jp() && type == 3)
				{
					text = "　" + MyFormBase.LT(text);
				}
				int labelX = x + 79;
				int rowY = y + 4 + i * 15;
				g.DrawString(text, x + 79, rowY, 4);
				if (type == 3)
				{
					g.DrawString(cm.GetDevelopRatio() + "%", x + 108, rowY, 4);
				}
				int iconOffset = 0;
				if (!MyFormBase.Jp())
				{
					if (type == 0 || type == 3)
					{
						iconOffset = 3;
					}
				}
				// Puts the icon left of the label: labelX minus the text width, a 2 px gap and the
				// 16 px icon. For example, text 40 wide gives x + 21, plus iconOffset for rows 0
				// and 3 when Jp() is false.
				MyFormBase.apdat_.DrawManageIcon(g, labelX - g.StringWidth(text) - 2 - 16 + iconOffset, rowY - 3, type, true);
			}
			if (!MyFormBase.Jp())
			{
				g.PopFont();
			}
			if (effect != null && MyFormBase.apdat_.IsTopForm(this))
			{
				// Pass j = 0 is the mood row at y + 4; j = 1 is the popularity row one 15 px step
				// lower.
				for (int j = 0; j < 2; j++)
				{
					int delta = 0;
					if (j == 0 && effect[5] != 0)
					{
						delta = effect[5];
					}
					if (j == 1 && effect[3] != 0)
					{
						delta = effect[3];
					}
					// A zero delta draws the plain stored value in black. The popularity row uses
					// y + 19, the same place as the unanimated branch.
					if (delta == 0)
					{
						g.SetColor(AppData.COLOR_FONT_BLACK);
						if (j == 0)
						{
							g.DrawString(cm.mood_, x + 108, y + 4, 4);
						}
						if (j == 1)
						{
							g.DrawString(cm.popular_, x + 108, y + 20 - 1, 4);
						}
					}
					else if (effect[0] == 0)
					{
						string deltaText = ((delta >= 0) ? "+" : string.Empty) + delta;
						g.SetColor((delta >= 0) ? Graphics.GetColorOfRGB(20, 20, 255) : Graphics.GetColorOfRGB(255, 0, 0));
						// Phase 0 eases the slide from -25 to 0 over 10 frames of effect[1]. The
						// signed delta moves right into place at x + 108, and the 25 px clip from
						// x + 83 hides whatever lies left of the column.
						int slide = Graph.Easing(-25, 0, 10, effect[1], 80);
						g.PushClip(x + 83, y + j * 15, 25f, 15f);
						g.DrawString(deltaText, x + 108 + slide, y + 4 + j * 15, 4);
						g.PopClip();
					}
					else if (effect[0] == 1)
					{
						int baseValue = (j == 0) ? effect[4] : effect[2];
						// Phase 1 eases step from 0 to delta over 20 frames, so the shown number
						// counts from baseValue toward baseValue + delta. Gains are blue and
						// losses red.
						int step = Graph.Easing(0, delta, 20, effect[1], 80);
						g.SetColor((delta >= 0) ? Graphics.GetColorOfRGB(20, 20, 255) : Graphics.GetColorOfRGB(255, 0, 0));
						g.DrawString(baseValue + step, x + 108, y + 4 + j * 15, 4);
					}
				}
			}
			else
			{
				g.DrawString(cm.mood_, x + 108, y + 4, 4);
				g.DrawString(cm.popular_, x + 108, y + 19, 4);
			}
			g.PopFont();
		}
		/// <summary>
		/// Draws the map view for one frame, then its overlays, then the bottom bar for the current
		/// state.
		/// </summary>
		private void DrawMainArea(Graphics g)
		{
			this.SetView();
			// State 9 shows only the mini-map image and its info bar, and returns before any map
			// overlays are drawn.
			if (this.state_ == 9)
			{
				g.DrawScaledImage(this.miniOffScreen_.Image, MapFormBase.VIEW_X, MapFormBase.VIEW_Y, MapFormBase.VIEW_W, MapFormBase.VIEW_H, MapFormBase.VIEW_X, MapFormBase.VIEW_Y, MyFormBase.view_.GetGameWidth(), MyFormBase.view_.GetGameHeight());
				this.DrawMiniMapInfoBar(g);
				return;
			}
			MapBase currentMap = this.GetCurrentMap();
			ChipBase cursorChip = this.GetCursorChip();
			// These offsets turn map coordinates into view coordinates by removing the camera
			// position. The build-command overlays get them together with GetScale.
			int offsetX = MapFormBase.VIEW_X - this.camX_;
			int offsetY = MapFormBase.VIEW_Y - this.camY_;
			g.DrawScaledImage(this.offScreen_.Image, MapFormBase.VIEW_X, MapFormBase.VIEW_Y, MapFormBase.VIEW_W, MapFormBase.VIEW_H, MapFormBase.VIEW_X, MapFormBase.VIEW_Y, base.GetGameWidth(), base.GetGameHeight());
			if (this.state_ == STATE_BUILD && MyFormBase.apdat_.chipModelList_[this.buildNo_].buildCostHarvest_ != null)
			{
				MyFormBase.apdat_.DrawHarvestCostBar(g, MyFormBase.view_.GetGameWidth(), MapFormBase.VIEW_Y, MyFormBase.apdat_.chipModelList_[this.buildNo_].buildCostHarvest_, this.buildFrame_);
			}
			if (currentMap is Map)
			{
				Map map = (Map)currentMap;
				MapChip cursorMapChip = (MapChip)cursorChip;
				if (this.buildCommand_ != null)
				{
					// Clips the build-command overlays to the view rectangle until the matching
					// PopClip.
					g.PushClip(MapFormBase.VIEW_X, MapFormBase.VIEW_Y, MapFormBase.VIEW_W, MapFormBase.VIEW_H);
					if (this.state_ == STATE_SET_LIFT)
					{
						if (cursorMapChip != null)
						{
							int scale = this.GetScale();
							int[] cellCenter = cursorMapChip.GetCellCenter();
							// Adds the offsets and a 60 px shift, then scales by percent. The next
							// line adds 60*(100-scale)/100 back, so the net result is (y +
							// offsetY)*scale/100 + 60. For example, at scale 50 with y + offsetY =
							// 100: 160*50/100 = 80, plus 30, gives 110.
							cellCenter[0] = (cellCenter[0] + offsetX) * scale / 100;
							cellCenter[1] = (cellCenter[1] + offsetY + 60) * scale / 100;
							cellCenter[1] += 60 * (100 - scale) / 100;
							this.buildCommand_.Draw(g, cellCenter[0], cellCenter[1]);
						}
					}
					else if (this.state_ == STATE_BUILD || this.state_ == STATE_REPLACE)
					{
						this.buildCommand_.Draw(g, MyFormBase.view_.GetGameWidth(), MyFormBase.view_.GetGameHeight() - 4 - 2);
						this.buildCommand_.DrawOverwriteInfo(g, offsetX, offsetY, this.GetScale());
					}
					else
					{
						this.buildCommand_.DrawDevelopAreaInfo(g, offsetX, offsetY, this.GetScale());
						this.buildCommand_.DrawHarvestInfo(g, offsetX, offsetY, this.GetScale());
						this.buildCommand_.DrawLobbyInfo(g, offsetX, offsetY, this.GetScale());
						this.buildCommand_.DrawLiftInfo(g, offsetX, offsetY, this.GetScale());
					}
					g.PopClip();
				}
				// The drag hint shows in build states on a first touch of 17 while not tracking
				// and while touchBuildDrag_ is set. The four arrows stay fully opaque for 20
				// frames, then fade to 0 over the next 20.
				if (this.IsBuildState() && MyFormBase.view_.CheckFirstTouch(17) && !this.isBuildTrack_ && this.touchBuildDrag_)
				{
					this.touchBuildDragFrame_++;
					int alpha = 255;
					if (this.touchBuildDragFrame_ > 20)
					{
						alpha = Graph.Easing(255, 0, 20, this.touchBuildDragFrame_ - 20, 0);
					}
					if (alpha > 0)
					{
						ChipBase dragChip = this.GetCursorChip();
						if (dragChip != null)
						{
							g.SetRenderMode(1, alpha);
							// Places the cursor chip on screen with the camera removed and the
							// percent scale applied; the four arrows are drawn about 60 px out
							// from it.
							int chipX = MapFormBase.VIEW_X + (dragChip.x_ + Map.STEP_X - this.camX_) * this.GetScale() / 100;
							int chipY = MapFormBase.VIEW_Y + (dragChip.y_ + Map.STEP_Y - this.camY_) * this.GetScale() / 100;
							MyFormBase.apdat_.resGame_.DrawSeb(g, chipX + 60, chipY - 30, 4, 0);
							MyFormBase.apdat_.resGame_.DrawSeb(g, chipX + 60, chipY + 30, 4, 1);
							MyFormBase.apdat_.resGame_.DrawSeb(g, chipX - 60, chipY + 30, 4, 2);
							MyFormBase.apdat_.resGame_.DrawSeb(g, chipX - 60 - 2, chipY - 30 - 7, 4, 3);
							g.SetRenderMode();
						}
					}
					int touchX = MyFormBase.view_.lastTouchX;
					int touchY = MyFormBase.view_.lastTouchY;
					int areaW = MapFormBase.VIEW_W;
					// Each view edge within 24 px of the last touch gets a band and an arrow. The
					// bottom edge is measured from VIEW_H minus 22.
					int areaH = MapFormBase.VIEW_H - 22;
					if (touchY < MapFormBase.VIEW_Y + 24)
					{
						MyFormBase.apdat_.DrawSebScale(g, MapFormBase.VIEW_X, MapFormBase.VIEW_Y, MyFormBase.apdat_.resGame_.seb[6], 0, areaW, -1);
						MyFormBase.apdat_.resGame_.DrawSeb(g, MapFormBase.VIEW_X + areaW / 2, MapFormBase.VIEW_Y, 5, 0);
					}
					if (touchX > MapFormBase.VIEW_X + areaW - 24)
					{
						MyFormBase.apdat_.DrawSebScale(g, MapFormBase.VIEW_X + areaW, MapFormBase.VIEW_Y, MyFormBase.apdat_.resGame_.seb[6], 1, -1, areaH);
						MyFormBase.apdat_.resGame_.DrawSeb(g, MapFormBase.VIEW_X + areaW, MapFormBase.VIEW_Y + areaH / 2, 5, 1);
					}
					if (touchY > MapFormBase.VIEW_Y + areaH - 24)
					{
						MyFormBase.apdat_.DrawSebScale(g, MapFormBase.VIEW_X, MapFormBase.VIEW_Y + areaH, MyFormBase.apdat_.resGame_.seb[6], 2, areaW, -1);
						MyFormBase.apdat_.resGame_.DrawSeb(g, MapFormBase.VIEW_X + areaW / 2, MapFormBase.VIEW_Y + areaH, 5, 2);
					}
					if (touchX < MapFormBase.VIEW_X + 24)
					{
						MyFormBase.apdat_.DrawSebScale(g, MapFormBase.VIEW_X, MapFormBase.VIEW_Y, MyFormBase.apdat_.resGame_.seb[6], 3, -1, areaH);
						MyFormBase.apdat_.resGame_.DrawSeb(g, MapFormBase.VIEW_X, MapFormBase.VIEW_Y + areaH / 2, 5, 3);
					}
				}
				// Bottom bars are drawn only when this form is on top and the state is not
				// STATE_CAPTURE.
				if (MyFormBase.apdat_.IsTopForm(this) && this.state_ != STATE_CAPTURE)
				{
					if (this.focus_ != null)
					{
						this.DrawHumanInfo(g, this.focus_);
					}
					else if (cursorChip is MapChip)
					{
						MapChip chip = (MapChip)cursorChip;
						if (this.state_ == STATE_BUILD)
						{
							this.DrawBuildInfoBar(g, map, chip);
						}
						else if (this.state_ == STATE_REPLACE || this.state_ == STATE_CANCEL || this.state_ == STATE_DECONSTRUCTION || this.state_ == 5 || this.state_ == STATE_SET_LIFT)
						{
							string message = string.Empty;
							int price = 0;
							if (this.state_ == STATE_REPLACE)
							{
								// While replaceX_ is -1, the message depends on CheckReplace for
								// the chip under the cursor; once replaceX_ is set, a fixed
								// second-step message is shown.
								if (this.replaceX_ == -1)
								{
									if (this.CheckReplace(chip))
									{
										message = kairo.unity.util.StringUtil.Replace(MyFormBase.LT("<co=25,25,255><0></co>を移動します"), chip.building_.GetModel().name_);
									}
									else
									{
										message = MyFormBase.LT("移動<co=25,25,255>元</co>を選択してください");
									}
								}
								else
								{
									message = MyFormBase.LT("移動<co=255,0,0>先</co>を選択してください");
								}
							}
							else if (this.state_ == STATE_CANCEL)
							{
								message = MyFormBase.LT("どこから<0>を敷きますか", MyFormBase.apdat_.chipModelList_[this.buildNo_].name_);
								// Once buildRoadStartX_ is set, the prompt switches to the second
								// message. The road price is shown in both cases.
								if (this.buildRoadStartX_ != -1)
								{
									message = MyFormBase.LT("どこまで敷きますか?");
								}
								price = this.GetBuildRoadPrice();
							}
							else if (this.state_ == STATE_DECONSTRUCTION)
							{
								if (this.buildRoadStartX_ != -1)
								{
									message = MyFormBase.LT("どこまで撤去しますか?");
								}
								else
								{
									string s = string.Empty;
									// A name is found only for chips that pass IsDestruct(false).
									// The building model is preferred, and CheckLength guards
									// groundID_ as an index into chipModelList_.
									if (chip.IsDestruct(false))
									{
										if (chip.building_ != null)
										{
											s = chip.building_.GetModel().name_;
										}
										else if (ext.util.Lib.CheckLength(MyFormBase.apdat_.chipModelList_, chip.groundID_))
										{
											s = MyFormBase.apdat_.chipModelList_[chip.groundID_].name_;
										}
									}
									if (0 < java.lang.StringEx.Length(s))
									{
										message = MyFormBase.LT("", s);
									}
								}
							}
							else if (this.state_ == 5)
							{
								message = ((this.buildRoadStartX_ == -1) ? MyFormBase.LT("始点を選択してください") : MyFormBase.LT("終点を選択してください"));
							}
							else if (this.state_ == STATE_SET_LIFT)
							{
								message = MyFormBase.LT("<0>の建築", this.liftModel_.name_);
								price = this.GetLiftBuildCost();
							}
							// Saves the origin and restores it in finally, so an exception while
							// drawing leaves no shifted origin for later drawing.
							int originX = g.GetOriginX();
							int originY = g.GetOriginY();
							g.SetOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 240);
							try
							{
								ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 218, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
								if (0 < java.lang.StringEx.Length(message))
								{
									g.SetColor(AppData.COLOR_FONT_BLACK);
									g.DrawString2(message, ANCRX(232), 224f, 4);
								}
								if (0 < price)
								{
									// When money is short, a balloon is drawn and the price is
									// negated before it is drawn. DrawBuildInfoBar uses the same
									// pattern.
									if (MyFormBase.apdat_.player_.GetMoney() < price)
									{
										BalloonData.DrawFukidashi(g, 0, 32f, 221f, false);
										price = -price;
									}
									MyFormBase.apdat_.resCom_.DrawSeb(g, 10f, 223f, 40);
									ext.util.Lib.DrawCommaNum(g, price, 28f, 224f, 1, 1, 0, 1);
								}
							}
							finally
							{
								g.SetOrigin(originX, originY);
							}
						}
						else
						{
							// The stored result is true only after the chip bar's close slide has
							// finished.
							this.DrawBottomChipInfoOpen_ = this.DrawBottomChipInfo(g, 0, 0, chip);
						}
					}
				}
			}
		}
		private void DrawMonthlyReportBar(Graphics g, int ofsY)
		{
		}
		/// <summary>
		/// Draws a bar along the bottom. For a customer, trickExp stays null when the customer is
		/// in a school or when every entry is zero. Then the name and physical meter are shown;
		/// otherwise there is one 54 px column per trick plus one for the meter.
		/// </summary>
		private void DrawHumanInfo(Graphics g, HumanBase h)
		{
			g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 26 + 4, false);
			int barWidth = MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2;
			ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, barWidth);
			if (h is HumanCustomer)
			{
				HumanCustomer customer = (HumanCustomer)h;
				Customer model = customer.GetModel();
				int[] trickExp = null;
				if (customer.school_ == null)
				{
					trickExp = customer.GetSkiTrickExp();
					bool hasExp = false;
					for (int i = 0; i < trickExp.Length; i++)
					{
						if (0 < trickExp[i])
						{
							hasExp = true;
							break;
						}
					}
					if (!hasExp)
					{
						trickExp = null;
					}
				}
				if (customer.school_ != null)
				{
					ClerkModel clerkModel = MyFormBase.apdat_.clerkList_[customer.school_.GetModel().shopClerk_];
					Customer.DrawHead(g, 13, 18, clerkModel.instructorHeadImg_, 2);
				}
				else
				{
					model.DrawHead(g, 13, 18, 2);
				}
				if (trickExp == null)
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(model.name_, 30f, 6f);
				}
				if (trickExp == null)
				{
					MyFormBase.apdat_.resCom_.DrawSeb(g, ANCRX(179), 5f, 69, 0);
					ext.util.Lib.DrawMater(g, 70, ANCRX(208), 7f, customer.GetPhysicalRatio(), null);
				}
				else
				{
					// Centres the columns. For example, a barWidth of 480 with 3 tricks gives 4
					// columns, 216 px, so startX is 132.
					int startX = (barWidth - 54 * (trickExp.Length + 1)) / 2;
					for (int j = 0; j < trickExp.Length + 1; j++)
					{
						int itemX = startX + j * 54 + 16;
						int itemY = 8;
						if (j < trickExp.Length)
						{
							// Column 0 uses icon type 1, column 1 type 0 and column 2 type 2; any
							// later column keeps type 0.
							int attrType = 0;
							if (j == 0)
							{
								attrType = 1;
							}
							if (j == 1)
							{
								attrType = 0;
							}
							if (j == 2)
							{
								attrType = 2;
							}
							Customer.DrawParamIcon(g, attrType, itemX, itemY - 4 - 2);
							MyFormBase.apdat_.resGame_.DrawSeb(g, itemX, itemY + 6, 51);
							// Values below 1000 go through DrawCommaNum; larger ones go through
							// DrawSignNum at a slightly lower y.
							if (trickExp[j] < 1000)
							{
								ext.util.Lib.DrawCommaNum(g, trickExp[j], itemX + 28 + 8, itemY - 2, 2, 0, 1);
							}
							else
							{
								ext.util.Lib.DrawSignNum(g, trickExp[j], itemX + 28 + 8, itemY, 2, 17, 11);
							}
						}
						else
						{
							MyFormBase.apdat_.resCom_.DrawSeb(g, itemX, 3f, 69, 0);
							ext.util.Lib.DrawMater(g, 70, itemX, 14f, customer.GetPhysicalRatio(), null);
						}
					}
				}
				if (customer.school_ == null)
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					// Only customers outside a school get the balloon, picked from ELEVATION_LIST
					// by class level.
					BalloonData.DrawFukidashi(g, Map.ELEVATION_LIST[customer.GetClassLevel()], 32f, 6f, false);
				}
			}
			g.PopOrigin();
		}
		private void DrawMap(Graphics g, Map map, MapChip curChip, int ofsX, int ofsY, bool noScene, bool quality)
		{
		}
		/// <summary>
		/// A chip with a building is drawn at once with no slide. Otherwise, while cursorHideWait_
		/// is positive and a drag position is set, the bar slides in over 5 frames from offset 22
		/// to 0. If not, it slides out from 0 to 22 and returns true once the slide is over. Each
		/// branch resets the other counter and clamps its own at 5, so a reversal restarts the
		/// slide from its beginning.
		/// </summary>
		private bool DrawBottomChipInfo(Graphics g, int ofsX, int ofsY, MapChip chip)
		{
			if (chip != null && chip.building_ != null)
			{
				this.DrawChipInfo(g, chip, ofsX, ofsY, 0);
				return false;
			}
			if (0 < this.cursorHideWait_ && (this.drugPos_ != null || this.drugEndPos_ != null))
			{
				this.drawBottomChipInfoCloseFrame_ = 0;
				this.drawBottomChipInfoOpenFrame_++;
				if (this.drawBottomChipInfoOpenFrame_ <= 5)
				{
					this.DrawChipInfo(g, chip, ofsX, ofsY, Graph.Easing(22, 0, 5, this.drawBottomChipInfoOpenFrame_, 80));
					return false;
				}
				this.drawBottomChipInfoOpenFrame_ = 5;
				this.DrawChipInfo(g, chip, ofsX, ofsY, 0);
				return false;
			}
			else
			{
				this.drawBottomChipInfoOpenFrame_ = 0;
				this.drawBottomChipInfoCloseFrame_++;
				if (this.drawBottomChipInfoCloseFrame_ <= 5)
				{
					this.DrawChipInfo(g, chip, ofsX, ofsY, Graph.Easing(0, 22, 5, this.drawBottomChipInfoCloseFrame_, 80));
					return false;
				}
				this.drawBottomChipInfoCloseFrame_ = 5;
				return true;
			}
		}
		/// <summary>
		/// barOffset shifts the bar down for the slide. A base type 3 chip with no building and a
		/// positive elevation draws the elevation bar and returns true. Buildings whose model is
		/// null or has noBuild_ 0 return false without drawing.
		/// </summary>
		private bool DrawChipInfo(Graphics g, MapChip chip, int ofX, int ofY, int barOffset)
		{
			if (chip != null && chip.building_ == null && chip.baseType_ == 3)
			{
				int elevation = chip.GetElevation();
				if (0 < elevation)
				{
					g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 26 + 4 + barOffset, false);
					ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString2(MyFormBase.LT("標高") + " " + ext.util.Lib.GetFt(elevation) + " " + chip.GetElevationRankText(), ANCRX(236), 6f, 4);
					g.PopOrigin();
					return true;
				}
			}
			else if (chip.building_ == null)
			{
				this.DrawMonthlyReportBar(g, barOffset);
			}
			if (chip == null || chip.building_ == null)
			{
				return false;
			}
			if (chip.building_ is Building)
			{
				Building building = (Building)chip.building_;
				ChipModel model = chip.building_.GetModel();
				if (model == null || model.noBuild_ == 0)
				{
					return false;
				}
				g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 26 + 4 + barOffset, false);
				ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
				model.DrawBuildTypeIcon(g, 2, 4);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(model.name_, 18f, 6f);
				if (model.IsInterestChip(false))
				{
					// Interest chips show popularity and environment side by side, each with its
					// manage icon, at ANCRX(236) - 100 and - 50.
					int[][] pairs = new int[][]
					{
						new int[]
						{
							0,
							building.GetPopular()
						},
						new int[]
						{
							1,
							building.GetEnvironment()
						}
					};
					for (int i = 0; i < pairs.Length; i++)
					{
						int type = pairs[i][0];
						int value = pairs[i][1];
						int itemX = ANCRX(236) - 100 + i * 50;
						MyFormBase.apdat_.DrawManageIcon(g, itemX, 4f, type, false);
						MyFormBase.apdat_.DrawNumImage(g, 38, value, itemX + 16 + 24 + 4, 6f, 0, 4, null, 1f);
					}
				}
				g.PopOrigin();
			}
			else if (chip.building_ is LiftSet.Node)
			{
				g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 26 + 4 + barOffset, false);
				ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
				LiftSet liftSet = ((LiftSet.Node)chip.building_).liftSet_;
				LiftModel liftModel = liftSet.GetModel();
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(liftModel.name_, 18f, 6f);
				g.PopOrigin();
			}
			return true;
		}
		/// <summary>
		/// Draws the build bar with the origin saved and restored in finally. Name and cost come
		/// from the model only in STATE_BUILD, and the harvest costs are drawn only when cost is
		/// positive.
		/// </summary>
		public void DrawBuildInfoBar(Graphics g, Map map, MapChip chip)
		{
			int originX = g.GetOriginX();
			int originY = g.GetOriginY();
			try
			{
				g.SetOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 240 + 4);
				ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 214, MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2);
				string name = string.Empty;
				int cost = 0;
				int[][] harvestCost = null;
				if (this.state_ == STATE_BUILD)
				{
					ChipModel chipModel = MyFormBase.apdat_.chipModelList_[this.buildNo_];
					name = chipModel.name_;
					cost = chipModel.buildCost_;
					harvestCost = chipModel.buildCostHarvest_;
				}
				int offsetY = -4;
				if (0 < cost)
				{
					if (MyFormBase.apdat_.player_.GetMoney() < cost)
					{
						// The shortage balloon bobs by 1 px every 12 frames through loopCounter_ /
						// 12 % 2.
						BalloonData.DrawFukidashi(g, 0, 32f, 221 + offsetY + GameForm.loopCounter_ / 12 % 2, false);
						cost = -cost;
					}
					MyFormBase.apdat_.resCom_.DrawSeb(g, 10f, 223 + offsetY, 40);
					ext.util.Lib.DrawCommaNum(g, cost, 28f, 224 + offsetY, 1, 1, 0, 1);
					int costWidth = ext.util.Lib.GetNumWidth(cost) * 8;
					for (int i = 0; harvestCost != null && i < harvestCost.Length; i++)
					{
						int harvestType = harvestCost[i][0];
						int harvestNum = harvestCost[i][1];
						Harvest harvest = MyFormBase.apdat_.harvestList_[harvestType];
						// Harvest icons follow the cost, 30 px apart. For example,
						// GetNumWidth(cost) of 3 gives 24, so the first icon is at 28 + 24 + 8 +
						// 12 = 72 and the second at 102.
						int iconX = 28 + costWidth + 8 + i * 30 + 12;
						int iconY = 217 + offsetY;
						harvest.DrawIcon(g, iconX, iconY);
						int numType = 17;
						// A stock below the required number switches the number image from 17 to
						// 22 and adds a bobbing balloon over that icon.
						if (harvest.GetNum() < harvestNum)
						{
							numType = 22;
						}
						MyFormBase.apdat_.resCom_.DrawSeb(g, iconX, iconY + 16 - 7 + 1 + 5, numType, 13);
						MyFormBase.apdat_.DrawNumImage(g, numType, harvestNum, iconX + 16, iconY + 16 - 7 + 5, 0, 4, null, 1f);
						if (harvest.GetNum() < harvestNum)
						{
							BalloonData.DrawFukidashi(g, 0, iconX + 8, 221 + offsetY + GameForm.loopCounter_ / 12 % 2, false);
						}
					}
				}
				int yofs = 223;
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(name, ANCRX(232), yofs + offsetY, 4);
			}
			finally
			{
				g.SetOrigin(originX, originY);
			}
		}
		public override bool Finish()
		{
			base.Finish();
			return true;
		}
		/// <summary>
		/// Drag positions are cleared only on a real change of state. State 9 creates the mini
		/// offscreen and its info and sets the scale to 100; any other state disposes a mini
		/// offscreen if one exists. The soft label is set before state_ is assigned, so it still
		/// sees the old state_. Exceptions are logged only when Config.DEBUG is set and are
		/// otherwise swallowed, which can leave the reset partly done.
		/// </summary>
		public void ChangeState(int state)
		{
			try
			{
				if (this.state_ != state)
				{
					this.drugPos_ = null;
					this.drugEndPos_ = null;
				}
				if (state == 9)
				{
					this.CreateMiniOffScreen();
					this.CreateMiniMapInfo();
					this.SetScale(100);
				}
				else if (this.miniOffScreen_ != null)
				{
					this.miniOffScreen_.Dispose();
					this.miniOffScreen_ = null;
				}
				this.SetStateSoftLabel(state);
				this.frame_ = 0;
				this.dialog_ = null;
				this.state_ = state;
				this.developReserve_ = new List<MapChip>();
				this.sceneMode_ = false;
				this.cameraMode_ = GameForm.CAMERA_MODE_NORMAL;
				this.focus_ = null;
				this.developArea_ = null;
				this.editLift_ = null;
				MapBase currentMap = this.GetCurrentMap();
				currentMap.InitDrawArea();
				((Map)currentMap).ClearBuildAreaInfo();
				this.ResetOffscreen();
				this.liftEdit_ = null;
				if (this.logPage_ != null)
				{
					this.logPage_.Finish();
				}
				this.logPage_ = null;
			}
			catch (Exception ex)
			{
				if (Config.DEBUG)
				{
					Log.Info(ex);
				}
			}
		}
		public void SetStateSoftLabel()
		{
			this.SetStateSoftLabel(this.state_);
		}
		/// <summary>
		/// Returns without change during a fade or when this form is not on top. A null table entry
		/// keeps the current labels; otherwise its two entries index AppData.softLabels_.
		/// </summary>
		public void SetStateSoftLabel(int state)
		{
			if (this.fadeType_ != FADE_NONE)
			{
				return;
			}
			if (!MyFormBase.apdat_.IsTopForm(this))
			{
				return;
			}
			int[] labels = GameForm.softLabels_[state];
			if (labels != null)
			{
				int leftLabel = labels[0];
				int rightLabel = labels[1];
				if (state != 1 && state != 0 && this.state_ != STATE_REPLACE && this.state_ == STATE_SET_LIFT)
				{
					leftLabel = 0;
				}
				base.SetSoftLabel(AppData.softLabels_[leftLabel], AppData.softLabels_[rightLabel], null, null);
			}
		}
	}
}
