/*
 * Draws the facility-information sub-window for the selected map chip, with the page layout chosen
 * from chipPage_ at the chipPageScroll_ position. DrawChipInfo(Graphics) sizes a box for the
 * current page and draws the shared header on the first page. It then branches on the model's
 * type_ and sub-type fields to draw stat tables, interest charts, influence lists, harvest, goods
 * or rental pages, or the generic DrawChipInfo(Graphics, ChipModel) layout. List pages draw
 * whatever scrollList_ already holds, and DrawBuildComboBox renders each row. value1_ is shared
 * state: DrawBuildNumBar shows it as a count in mode_ 1, while InitHotelExtension stores a
 * hide-area index in it that GetExtensionChips later matches against.
 */
using System;
using System.Collections.Generic;

using kairo.unity.ui;
using kairo.unity.util;

using ext.ui;
using ext.util;

using data;
using game.map;
using main;

namespace form
{

	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{

		void DrawChipInfo(Graphics g)
		{
			ChipModel chip = chip_.building_.GetModel();

			// The page type falls back to -1 when Lib.CheckLength rejects the scroll position; -1
			// matches none of the interest-chip pages, so those draw only the header, while the
			// non-interest branch treats -1 like page 0.
			int type = Lib.CheckLength(chipPage_, chipPageScroll_) ? chipPage_[chipPageScroll_] : -1;

			// Box defaults are adjusted per page type; for example, type 2 gives top 36 - 12 = 24
			// and h 131 + 14 = 145.
			int soft = 10;
			int top = 36;
			int w = 203;
			int h = 131;

			if (type == 1)
			{
				top = 24;
			}
			else if (type == 2 || type == 5)
			{
				top -= 12;
				h += 14;
			}
			else if (type == 0)
			{
				h = h + 2;
			}
			else if (type == 4)
			{
				top -= 12;
			}

			// The scroll position and the page count are passed so the window can show which page
			// is current.
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("施設情報"), chipPageScroll_, chipPage_.Count);
			// The returned box is read as {x, y, width, height}: box[0] + box[2] is used as the
			// right edge and box[3] - 18 as the list height below a 16 px header.
			int[] box = apdat_.DrawBox(g, soft, top, w, h, false);

			// The name and running cost appear only on the first page, drawn 13 px above the box
			// top, with the cost right-aligned to the box's inner edge.
			if (chipPageScroll_ == 0)
			{
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(chip.name_, box[0] + 4, box[1] - 14 + 1);

				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(LT("維持費"), box[0] + box[2] - 4 - 48 - 2, box[1] - 14 + 1, Graphics.RIGHT);
				Lib.DrawMoney(g, chip.GetRunningCost(), box[0] + box[2] - 4, box[1] - 14 + 1, Graphics.RIGHT, 1);
			}

			// Chips of type_ 7 that are interest chips or have buildHotelType_ 2 get the
			// multi-page layout; other type_ 7 chips use the simpler branch further down.
			if (chip.type_ == 7)
			{
				if (chip.IsInterestChip(false) || chip.buildHotelType_ == 2)
				{
					Building building = (Building)chip_.building_;

					// On page 0, buildHotelType_ 2 falls back to the generic layout, and
					// everything else gets the thumbnail and stat table.
					if (type == 0)
					{
						if (chip.buildHotelType_ == 2)
						{
							DrawChipInfo(g, chip);
						}
						else
						{
							chip.DrawThumbnail(g, box[0] + 4, box[1] + 4, 0, 0, 0);
							if (apdat_.player_.CheckEventFlag(game.Player.FLAG_OPEN_SHOP_UPDATE))
							{
								chip.DrawBonusLv(g, box[0] + 4 + 4, box[1] + 4 + 63 + 4, 45);
							}

							apdat_.DrawBox(g, 108, 54, 104, 49, true);

							// Each row is {title, value, optional icon}: an icon of -1 draws a
							// fixed sprite, any other number goes to DrawManageIcon, and rows
							// without a third element get neither an icon nor the 16 px title
							// indent.
							object[][] desc = new object[][]{
							new object[]{LT("料金"), building.GetDefVisitFee(), -1},
							new object[]{AppData.MANAGE_LIST[0][1], building.GetPopular(), 0},
							new object[]{AppData.MANAGE_LIST[1][1], building.GetEnvironment(), 1},
							new object[]{LT("ﾎﾞｰﾅｽ"), building.GetVisitFeeBonus()},
							new object[]{LT("一番人気"), building.GetMostPopular()}
						 };

							// Rows are 16 px apart and start 5 px below the box top; the last row
							// is pushed 2 px lower, so row 4 sits at box[1] + 4 + 64 + 1 + 2 =
							// box[1] + 71.
							for (int i1 = 0; i1 < desc.Length; i1++)
							{
								int x1 = box[0] + 4 + 90 + 10 - 4;
								int y = box[1] + 4 + i1 * 16 + 1;
								int x2 = box[0] + box[2] - 4;

								if (i1 == 4) y += 2;

								object[] dat = desc[i1];
								String title = (String)(dat[0]);
								object val = dat[1];

								g.SetColor(AppData.COLOR_FONT_BLUE);
								g.DrawString(title, x1 + (2 < dat.Length ? 16 : 0), y);

								if (2 < dat.Length)
								{
									int value = (int)dat[2];
									if (value == -1)
									{
										apdat_.resCom_.DrawSeb(g, x1, y, 40);
									}
									else
									{
										apdat_.DrawManageIcon(g, x1, y - 2, value, false);
									}
								}

								// The row index picks the value format: money for the fee, a
								// number image for the two manage values, a comma number for the
								// bonus, and plain text for the last row.
								if (i1 == 0)
								{
									// When the chip has foods, the fee moves 12 px left to leave
									// room for the sprite drawn after it.
									if (0 < chip.foodList_.Count)
									{
										Lib.DrawMoney(g, (int)val, x2 - 12, y, Graphics.RIGHT, 1);
										apdat_.resCom_.DrawSeb(g, x2 - 9, y + 2, 72);
									}
									else
									{
										Lib.DrawMoney(g, (int)val, x2, y, Graphics.RIGHT, 1);
									}
								}
								else if (i1 == 1 || i1 == 2)
								{
									apdat_.DrawNumImage(g, 38, (int)val, x2, y, 0, Graphics.RIGHT);
								}
								else if (i1 == 3)
								{
									Lib.DrawCommaNum(g, ((int)val), x2, y, Graphics.RIGHT, 0, 0);
								}
								else if (i1 == 4)
								{
									g.SetColor(AppData.COLOR_FONT_BLACK);
									g.DrawString2((String)val, x2, y, Graphics.RIGHT);
								}
							}

							// The explanation is centred in the board below the box, and the 34
							// passed to Lib.DrawString2 is kept the same on every page that draws
							// it.
							int[] useibox = DrawBoard(g, 12, 122, 0, 199);
							g.SetColor(255, 255, 255);
							g.PushFont(11);
							Lib.DrawString2(g, chip.explain_, useibox[0] + (useibox[2] / 2), useibox[1] + (useibox[3] / 2), 34, Graphics.HCENTER);
							g.PopFont();
						}
					}
					else if (type == 1)
					{

						// On page 1, scroll position 0 shows the single interest box, and any
						// other position shows the per-group guest breakdown.
						scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1] + 16 + 2, box[3] - 18, true, true);
						g.PushFont(11);
						g.DrawString(LT("興味が高いほどお客さんの満足度ｱｯﾌﾟ"), 112, 157, Graphics.HCENTER);
						g.PopFont();
						if (scrollList_.scrollValue_ == 0)
						{
							DrawFunBox(g, LT("<0>への興味", building.GetModel().name_), building.interest_, 50);
						}
						else
						{
							apdat_.resWindow_.DrawSeb(g, 11, 25, 30, 0);
							g.SetColor(AppData.COLOR_FONT_BLACK);
							g.DrawString(LT("利用客詳細"), 111, 28, Graphics.HCENTER);

							// The current origin is pushed so that PopOrigin below restores it
							// after the breakdown is drawn.
							g.PushOrigin(g.GetOriginX(), g.GetOriginY(), false);
							int ox = -10;
							int oy = 10;
							g.SetColor(214, 255, 237);
							g.FillRect(95 + ox, 52 + oy, 52, 90);
							g.FillRect(163 + ox, 52 + oy, 52, 90);
							g.SetColor(17, 80, 255);
							g.DrawString(Customer.GENDER_LIST[0], 106, 47);
							g.SetColor(255, 2, 2);
							g.DrawString(Customer.GENDER_LIST[1], 106 + 66, 47);

							// Rows follow Customer.AGE_LIST and columns follow the two GENDER_LIST
							// headers; guestNum_ is indexed with the same [y][x], so it must be at
							// least as large as interest_.
							for (int y = 0; y < building.interest_.Length; y++)
							{
								g.SetColor(AppData.COLOR_FONT_BLACK);
								g.DrawString(Customer.AGE_LIST[y], 26, 66 + 24 * y);

								for (int x = 0; x < building.interest_[y].Length; x++)
								{
									int dat = building.interest_[y][x];
									// si flattens the cell to a sprite index; with two columns,
									// cell y = 1, x = 1 gives 2 * 1 + 1 = 3.
									int si = building.interest_[y].Length * y + x;
									// Cells with an interest of zero or less are skipped entirely,
									// so neither their guest count nor their sprite is drawn.
									if (dat <= 0) continue;
									int ratio = Lib.GetRatio(dat, 50);
									int sx = 52 * ratio / 100;
									if (sx < 2) sx = 2;
									g.SetColor(x == 0 ? Graphics.GetColorOfRGB(3, 96, 175) : Graphics.GetColorOfRGB(230, 0, 18));
									int getx = 95 + x * 68 - 12;
									int gety = 56 + y * 24;
									int fonti = x == 0 ? 15 : 13;
									apdat_.DrawNumImage(g, fonti, building.guestNum_[y][x], getx + 52 - 8 - 8, gety + oy, 0, Graphics.RIGHT);
									apdat_.resCom_.DrawSeb(g, getx + 52 - 8 - 8, gety + 1 + oy, fonti, 21);
									// The clip limits the sprite-sheet draw to a 30×22 window left
									// of the number, and IsWinter selects which sheet variant is
									// shown.
									g.PushClip(getx - 20 - 10, gety, 30, 22);
									Lib.DrawSebUV(g, apdat_.resWindow_, 49, getx - 6 + ((y == 3) ? (-2) : 0), gety + 26 + 5, si, apdat_.IsWinter() ? 0 : 1, 0);
									g.PopClip();
								}
							}
							g.PopOrigin();
						}
					}
					else if (type == 2)
					{
						apdat_.resWindow_.DrawSeb(g, box[0] + 1, box[1] + 1, 30, 0);
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(StringUtil.Replace(LT("<0>に影響のある施設"), chip.name_), 112, box[1] + 3, Graphics.HCENTER);
						// With an empty scrollList_, only a message is drawn; otherwise the list,
						// the board and details for the selected item are drawn.
						if (0 < scrollList_.list_.Count)
						{
							scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1] + 18, box[3] - 18, true, true);
							scrollList_.DrawList(g, box[0] + 2, box[1] + 1 + 16, box[0] - 20, box[1] + 1 + 16, box[2] + 40, 83, DrawBuildComboBox, false, true, true);
							int[] useibox = DrawBoard(g, 12, 122, 0, 199);

							// The selected item is either an object[] headed by a BuildCombo,
							// whose interest deltas are drawn, or a Spot, whose contained chips
							// are listed.
							object obj = scrollList_.GetSelectItem(scrollList_.select_);
							if (obj is object[])
							{
								object[] objs = (object[])obj;
								if (objs[0] is BuildCombo)
								{
									BuildCombo bc = (BuildCombo)objs[0];

									g.PushFont(10);
									g.SetColor(255, 255, 255);
									g.DrawString(LT("興味への影響"), useibox[0] + 4, useibox[1] + 4);
									g.PopFont();

									for (int y = 0; y < bc.interest_.Length; y++)
									{
										for (int x = 0; x < bc.interest_[y].Length; x++)
										{
											int dat = bc.interest_[y][x];
											int si = bc.interest_[y].Length * y + x;
											// Zero deltas are skipped; negative deltas use colour
											// 22 and font 10, and positive ones use colour 21 and
											// font 11.
											if (dat == 0) continue;
											int colori;
											// Groups are 46 px apart and columns 21 px apart; for
											// example, y = 1, x = 1 lands at useibox[0] + 46 + 21
											// + 20 = useibox[0] + 87.
											int getx = useibox[0] + 46 * y + 21 * x + 6 - 4 - 2 + 20;
											int gety = useibox[1] + useibox[3] - 4;
											colori = dat < 0 ? 22 : 21;
											Lib.DrawSignNum(g, dat, getx, gety - 26 + 2, Graphics.HCENTER, colori, dat < 0 ? 10 : 11);
											g.PushClip(getx - 15, gety - 26 + 4, 30, 22);
											Lib.DrawSebUV(g, apdat_.resWindow_, 49, getx, gety + 3 + 4 + 2, si, apdat_.IsWinter() ? 0 : 1, 0);
											g.PopClip();
										}
									}
								}
							}
							else if (obj is Spot)
							{
								Spot spot = (Spot)obj;

								String spotCaption = LT("スポット内容");

								g.PushFont(9);
								g.SetColor(255, 255, 255);
								g.DrawString(spotCaption, useibox[0] + 4, useibox[1] + 4);

								int xx = g.StringWidth(spotCaption) + useibox[0] + 16 + 4;
								int yy = useibox[1] + 4 + 12 - 6;
								int height = 0;
								// Each chips_ row is read as {model id, count}, and the model name
								// is repeated count times; height counts lines across all rows, so
								// every entry moves 10 px down.
								for (int y = 0; y < spot.chips_.Length; y++)
								{
									for (int x = 0; x < spot.chips_[y][1]; x++)
									{
										ChipModel model = apdat_.chipModelList_[spot.chips_[y][0]];

										g.DrawString(model.name_, xx, yy + height * 10);
										model.DrawBuildTypeIcon(g, xx - 16, yy + height * 10 - 2);
										height++;
									}
								}
								g.PopFont();
							}
						}
						else
						{
							g.SetColor(AppData.COLOR_FONT_BLACK);
							g.DrawString(LT("影響のある施設はありません"), 112, box[1] + 16 + 12, Graphics.HCENTER);
						}
					}
					else if (type == 3)
					{
						DrawGoodsPage(g, 224, (Building)chip_.building_, chip_.building_.GetModel());
					}
					else if (type == 4)
					{
						// Page 4 lists the rental equipment through scrollList_, and its footer
						// names the model at ChipModel.TUNE_SHOP_ID.
						apdat_.resWindow_.DrawSeb(g, box[0] + 1, box[1] + 1, 30, 0);
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(StringUtil.Replace(LT("レンタルしている装備品一覧"), chip.name_), 112, box[1] + 3, Graphics.HCENTER);

						scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1] + 16 + 2, box[3] - 18, true, true);
						scrollList_.DrawList(g, box[0], box[1] + 1 + 16, box[0] - 20, box[1] + 1 + 16, box[2] + 20, box[3] - 18, DrawBuildComboBox, false, true, true);

						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString2(LT("<co=20,20,255><0></co>で装備を強化できます", apdat_.chipModelList_[ChipModel.TUNE_SHOP_ID].name_), 112, 158, Graphics.HCENTER);
					}

					// The upgrade button appears only in mode_ 0, once the shop-update event flag
					// is set, and only for interest chips; restaurants get a different label plus
					// the create and new markers.
					if (mode_ == 0 && apdat_.player_.CheckEventFlag(game.Player.FLAG_OPEN_SHOP_UPDATE)
						&& chip.IsInterestChip(false))
					{
						DrawDecideButton(g, chip.IsRestaurant() ? LT("強化・商品開発") : LT("資源で強化"), 112, 175, true, true, true);
						if (chip.IsRestaurant())
						{
							DrawCreateAndNewMark(g, 71, 173, chip.CheckCreateFood(), chip.CheckNewFood(), false);
						}
					}
				}
				else
				{
					// Non-interest type_ 7 chips use the generic layout for type -1 or 0, the
					// harvest list for page 5, and a three-row table with the map mood for page 6.
					if (type < 0 || type == 0)
					{
						DrawChipInfo(g, chip);
					}
					else if (type == 5)
					{
						DrawHarvestPage(g, box);
					}
					else if (type == 6)
					{
						Building building = (Building)chip_.building_;

						chip.DrawThumbnail(g, box[0] + 4, box[1] + 4, 0, 0, 0);

						apdat_.DrawBox(g, 108, 54, 104, 49, true);

						object[][] desc = new object[][]{
						new object[]{LT("料金"), building.GetDefVisitFee(), -1},
						new object[]{AppData.MANAGE_LIST[2][1], chip_.map_.mood_, 2},
						new object[]{LT("ﾎﾞｰﾅｽ"), building.GetVisitFeeBonus()}
					 };
						int[] useibox = DrawBoard(g, 12, 122, 0, 199);

						for (int i1 = 0; i1 < desc.Length; i1++)
						{
							int x2 = box[0] + box[2] - 4;
							// Rows here are 24 px apart, and every row after the first is lifted 4
							// px, so row 1 sits at box[1] + 4 + 24 + 1 - 4 = box[1] + 25.
							int y = box[1] + 4 + (i1) * 24 + 1;
							int x1 = box[0] + 4 + 90 + 10 - 4;

							if (0 < i1) y -= 4;

							object[] dat = desc[i1];
							String title = (String)(dat[0]);
							object val = dat[1];

							g.SetColor(AppData.COLOR_FONT_BLUE);
							g.DrawString(title, x1 + (2 < dat.Length ? 16 : 0), y);

							if (2 < dat.Length)
							{
								int value = (int)dat[2];
								if (value == -1)
								{
									apdat_.resCom_.DrawSeb(g, x1, y, 40);
								}
								else
								{
									apdat_.DrawManageIcon(g, x1, y - 2, value, false);
								}
							}

							if (i1 == 0)
							{
								Lib.DrawMoney(g, (int)val, x2, y, Graphics.RIGHT, 1);
							}
							else if (i1 == 1)
							{
								apdat_.DrawNumImage(g, 38, (int)val, x2, y, 0, Graphics.RIGHT);
							}
							else if (i1 == 2)
							{
								Lib.DrawCommaNum(g, ((int)val), x2, y, Graphics.RIGHT, 0, 0);
							}
						}

						g.SetColor(255, 255, 255);
						g.PushFont(11);
						Lib.DrawString2(g, chip.explain_, useibox[0] + (useibox[2] / 2), useibox[1] + (useibox[3] / 2), 34, Graphics.HCENTER);
						g.PopFont();
					}

					if (mode_ == 0 && chip.buildHotelType_ == 4)
					{
						DrawDecideButton(g, LT("資源で強化"), 112, 175, true, true, true);
					}
				}
			}
			else if (chip.type_ == 8)
			{
				// Type_ 8 chips with buildPisteType_ 4 show the harvest list on page 5; every
				// other page, and every other piste type, uses the generic layout.
				if (chip.buildPisteType_ == 4)
				{
					Building building = (Building)chip_.building_;

					if (type == 5)
					{
						DrawHarvestPage(g, box);
					}
					else
					{
						DrawChipInfo(g, chip);
					}
				}
				else
				{
					DrawChipInfo(g, chip);
				}
			}
			else
			{
				DrawChipInfo(g, chip);
			}

			// In mode_ 1 the count bar is added at the bottom, and type_ 7 or 6 selects the hotel
			// styling.
			if (mode_ == 1)
			{
				DrawBuildNumBar(g, chip.type_ == 7 || chip.type_ == 6, value1_);
			}
		}

		/// <summary>
		/// Builds the count text, replacing it when num is zero or negative, and wraps it in
		/// composit markup whose style constant depends on hotel. It then sets the origin to the
		/// side margin, 26 px above the game height, and stretches the bar across the width between
		/// both side margins.
		/// </summary>
		void DrawBuildNumBar(Graphics g, bool hotel, int num)
		{
			String str = StringUtil.Replace(LT("<co=20,20,255><0></co>個あります"), "" + num);
			if (num <= 0)
			{
				str = LT("ありません");
			}
			if (hotel)
			{
				str = LT("#hotel<composit><style=" + WOOD_STYLE_HOTEL + ">¶</style>" + str + "</composit>");
			}
			else
			{
				str = LT("#sout<composit><style=" + WOOD_STYLE_STAR + ">¶</style>" + str + "</composit>");
			}

			g.SetOrigin(view_.GetSideSoftWidth(false), view_.GetGameHeight() - 26);
			int gw = view_.GetGameWidth() - view_.GetSideSoftWidth(false) * 2;
			Lib.DrawWide(g, apdat_.resGame_, 14, 0, 0, gw);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString2(str, view_.GetGameWidth() / 2, 7, Graphics.HCENTER);
		}

		/// <summary>
		/// Draws the two column captions on the box's header strip, then the scroll bar and the
		/// list, whose rows DrawBuildComboBox renders from int[] items.
		/// </summary>
		void DrawHarvestPage(Graphics g, int[] box)
		{
			apdat_.resWindow_.DrawSeb(g, box[0] + 1, box[1] + 1, 30, 0);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("獲得できる資源"), box[0] + 10, box[1] + 3, 1);
			g.DrawString(LT("獲得時期"), box[0] + box[2] - 10, box[1] + 3, Graphics.RIGHT);

			scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1] + 16 + 2, box[3] - 18, true, true);
			scrollList_.DrawList(g, box[0], box[1] + 1 + 16, box[0] - 20, box[1] + 1, box[2] + 40, box[3] - 2, DrawBuildComboBox, false, true, true);
		}

		/// <summary>
		/// Row renderer passed to scrollList_.DrawList; it switches on the item's runtime type:
		/// Spot, object[] headed by Food or BuildCombo, Ski, or int[] whose first element indexes
		/// apdat_.harvestList_. Selected rows get a background and a cursor sprite, but Ski rows
		/// never do; every row ends with a 1 px separator and reports its size as {193, 16}.
		/// </summary>
		int[] DrawBuildComboBox(Graphics g, int x, int y,
			 object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{

			if (obj is data.Spot)
			{
				Spot info = (Spot)obj;
				if (select)
				{
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(x, y + 1 + 1, 193, 14);

					apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2, 3);
				}

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString2(info.name_, x + 4 + 4, y + 3);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString2(info.GetExplain(), x + 193, y + 3, Graphics.RIGHT);
			}
			else if (obj is object[])
			{
				object[] objs = (object[])obj;
				if (objs[0] is Food)
				{
					Food info = (Food)objs[0];
					ChipModel model = ((ChipModel)objs[1]);
					Building building = ((Building)objs[2]);

					if (select)
					{
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(x, y + 1 + 1, 193, 14);

						apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2, 3);
					}
					int add = 3;
					// Foods the model has not found are drawn with the icon in an alternate render
					// mode and a placeholder name, with no level or price.
					if (model.CheckFoodFind(info))
					{
						info.DrawIcon(g, x + 4 + add, y - 1);

						// A food at max level shows a single max sprite; otherwise a level sprite
						// and its level number are drawn.
						if (info.lvo_.IsLvMax())
						{
							apdat_.resCom_.DrawSeb(g, x + 4 + 16 + add - 17, y + 16 - 7 + 2, 74, 0);
						}
						else
						{
							apdat_.resCom_.DrawSeb(g, x + 4 - 6 + add, y + 16 - 8 + 1, 73);
							apdat_.DrawNumImage(g, 17, info.lv_, x + 4 + 16 + add, y + 16 - 7 + 1, 0, Graphics.RIGHT);
						}
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(info.name_, x + 16 + 4 + add + 2, y + 3);

						// Stock is looked up by food id; when the row carries no building, the
						// price is always shown and the sold-out text never is.
						if (building != null && building.foodStock_[info.id_] <= 0)
						{
							g.SetColor(20, 20, 255);
							g.DrawString(LT("完売!!"), x + 193 - 2, y + 4, Graphics.RIGHT);
						}
						else
						{
							Lib.DrawMoney(g, info.GetPrice(), x + 193 - 2, y + 4, Graphics.RIGHT, 1);
						}
					}
					else
					{
						g.SetRenderMode(0, 0);
						info.DrawIcon(g, x + 4 + add, y - 1);
						g.SetRenderMode();
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString("??????", x + 16 + 4 + 5, y + 3);
					}
				}
				else if (objs[0] is BuildCombo)
				{
					BuildCombo info = (BuildCombo)objs[0];
					ChipModel model = ((ChipModel)objs[1]);

					if (select)
					{
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(x, y + 1 + 1, 193, 14);

						apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2, 3);
					}

					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(model.name_, x + 4 + 4, y + 3);
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString2(info.name_, x + 193, y + 3, Graphics.RIGHT);

				}
			}
			else if (obj is data.Ski)
			{
				Ski info = (Ski)obj;

				int i = 10;
				info.DrawIcon(g, x + 4 + i, y);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(info.name_, x + 4 + 16 + 4 + i, y + 3);

				Lib.DrawMoney(g, info.GetRentalPrice(), x + 193 - 2, y + 4, Graphics.RIGHT, 1);
			}
			else if (obj is int[])
			{
				int[] wk = (int[])obj;
				data.Harvest info = apdat_.harvestList_[wk[0]];
				if (select)
				{
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(x, y + 1 + 1 + 1, 193, 13);

					apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2, 3);
				}

				int i = 10;
				info.DrawIcon(g, x + 4 + i, y + 1);

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(info.name_, x + 4 + 16 + 4 + i, y + 3);
				String txt = string.Empty;
				// Each season whose bit is set in harvestSeason_ adds its name, and each unset
				// season adds a full-width space so the columns stay aligned; for example, with
				// only the second flag set, the text is a space, then the second season's name,
				// then spaces.
				for (int si = 0; si < AppData.SEASON_LIST.Length; si++)
				{
					if ((info.harvestSeason_ & AppData.SEASON_FLAG[si]) != 0)
					{
						txt += LT(AppData.SEASON_LIST[si]);
					}
					else
					{
						txt += "　";
					}
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString2(txt, x + 193, y + 3, Graphics.RIGHT);

			}
			g.SetColor(62, 67, 75); g.FillRect(x, y + 16 + 1, 193, 1);

			return new int[] { 193, 16 };
		}

		/// <summary>
		/// Generic layout: a thumbnail in a 90×63 area at (66, 47), an optional caption and value
		/// near its bottom edge, and the explanation on a board at y 120.
		/// </summary>
		void DrawChipInfo(Graphics g, ChipModel model)
		{
			int x = 66;
			int y = 47;
			int w = 90;
			int h = 63;

			model.DrawThumbnail(g, x, y, 0, 0, 0);

			String caption = string.Empty;
			int value = 0;
			// Only type_ 7 with buildHotelType_ 7 (environment) or type_ 8 with a positive
			// pisteMood_ set a caption; an empty caption skips the whole value line.
			if (model.type_ == 7 && model.buildHotelType_ == 7)
			{
				caption = AppData.MANAGE_LIST[1][1];
				value = model.GetEnvironment();
			}
			else if (model.type_ == 8 && 0 < model.pisteMood_)
			{
				caption = AppData.MANAGE_LIST[2][1];
				value = model.pisteMood_;
			}

			if (0 < caption.Length)
			{
				g.SetColor(20, 20, 255);
				g.PushFont(10);
				g.DrawStringBold(caption, x + 4, y + h - 4 - 10, Graphics.GetColorOfRGB(255, 255, 255));
				g.PopFont();
				apdat_.DrawNumImage(g, 38, value, x + w - 4, y + h - 4 - 10, 0, Graphics.RIGHT);
			}

			int[] board = DrawBoard(g, 12, 120, 0, 199);
			g.SetColor(255, 255, 255);
			g.PushFont(11);
			Lib.DrawString2(g, model.explain_, board[0] + (board[2] / 2), board[1] + (board[3] / 2), 34, Graphics.HCENTER);
			g.PopFont();
		}

		/// <summary>
		/// Sets value1_ to the index of the first hide area whose open_ is 1, or leaves it at -1
		/// when no area matches.
		/// </summary>
		void InitHotelExtension()
		{
			backAlpha_ = false;

			value1_ = -1;

			for (int i = 0; i < apdat_.hideArea_.Length; i++)
			{
				if (apdat_.hideArea_[i].open_ == 1)
				{
					value1_ = i;
					break;
				}
			}
			if (value1_ == -1)
			{
				return;
			}
		}

		/// <summary>
		/// Returns {minX, minY, maxX, maxY} over the chips' x_ and y_; an empty list returns
		/// int.MaxValue for both minimums and int.MinValue for both maximums.
		/// </summary>
		int[] GetExtensionBBox(List<MapChip> list)
		{
			int minx = int.MaxValue;
			int miny = minx;
			int maxx = int.MinValue;
			int maxy = maxx;

			for (int i = 0; i < list.Count; i++)
			{
				MapChip chip = list[i];
				if (chip.x_ < minx) minx = chip.x_;
				if (chip.y_ < miny) miny = chip.y_;
				if (maxx < chip.x_) maxx = chip.x_;
				if (maxy < chip.y_) maxy = chip.y_;
			}

			return new int[] { minx, miny, maxx, maxy };
		}

		/// <summary>
		/// Scans mapchips_ row by row for the first chip whose hideID_ equals value1_, and the
		/// outer loop condition stops once it is found. With no match, the list comes back empty.
		/// Otherwise a visited grid sized from the row count and the first row's length is handed,
		/// with the key chip's ax_ and ay_ and hideID, to _GetExtensionChips, which fills the list.
		/// </summary>
		List<MapChip> GetExtensionChips(Map map, int hideID)
		{
			List<MapChip> list = new List<MapChip>();

			MapChip keyChip = null;

			for (int y = 0; y < map.mapchips_.Length && keyChip == null; y++)
			{
				for (int x = 0; x < map.mapchips_[y].Length; x++)
				{
					MapChip chip = map.mapchips_[y][x];
					if (chip.hideID_ == value1_)
					{
						keyChip = chip;
						break;
					}
				}
			}

			if (keyChip != null)
			{
				bool[][] trace = java.util.JTool.MakeArray<bool[][]>(new Int32[] { map.mapchips_.Length, map.mapchips_[0].Length });

				_GetExtensionChips(list, map.mapchips_, trace, keyChip.ax_, keyChip.ay_, hideID);
			}
			return list;
		}
	}
}
