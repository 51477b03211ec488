/*
 * Draws and drives several SubForm screens: the lift info and lift change views, the monthly or
 * yearly balance table, the resource-investment list for a building or ski course, and the goods
 * page. The screens share instance state: processStep_ and value1_ pick the view, object_ holds
 * the target, and scrolls_ and scrollList_ hold the lists. Each Pro method reads keys and returns
 * the result of Push or Pop when the form changes, otherwise true, while the matching Draw method
 * renders from the same fields. For resource investment, Init builds rows that pair a source with
 * a one-element count array, and Pro edits those counts. When the player confirms, Pro charges the
 * money, deducts the resources and pushes an event form that receives copies of the counts.
 */
using System;
using System.Collections.Generic;


using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;

using main;
using data;
using game.map;

namespace form
{
	/// <summary>
	/// サブフォーム
	/// </summary>
	public partial class SubForm
		: MyFormBase
		, java.lang.JRunnable
	{
		#region DrawLiftInfo

		/// <summary>
		/// リフト
		/// </summary>
		/// <param name="g"></param>
		void DrawLiftInfo(Graphics g) {
			// Step 0 shows the lift currently built, and step 1 browses candidate lifts in list_
			// with value1_ as the index; the cast assumes chip_.building_ is a lift node.
			if(processStep_ == 0) {
				var node = (game.map.LiftSet.Node)chip_.building_;
				var set = node.liftSet_;
				var model = node.liftSet_.GetModel();
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("施設情報"));
				// DrawBox returns x, y, width and height, and every position below is offset from
				// that array, so moving the box moves its contents.
				int[] boardXywh = apdat_.DrawBox(g, 10, 36, 203, 119, false);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(model.name_, boardXywh[0] + 4, boardXywh[1] - 14 + 1);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(LT("維持費"), boardXywh[0] + boardXywh[2] - 4 - 56, boardXywh[1] - 14 + 1, 4);
				ext.util.Lib.DrawMoney(g, set.GetRunningCost(), boardXywh[0] + boardXywh[2] - 4, boardXywh[1] - 14 + 1, 4, 1);

				int ix = boardXywh[0] + 4;
				int iy = boardXywh[1] + 4;
				apdat_.resWindow_.DrawSeb(g, ix, iy, 22);
				model.Draw(g, ix + 2, iy + 2);

				int iYoko = 4;
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(LT("ｼｬﾌﾄ数"), boardXywh[0] + boardXywh[2] - 4 - 56 - 36, boardXywh[1] + 4 + 6 + iYoko);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				// Two of the set's nodes are not counted as shafts, so a set holding 5 nodes shows
				// 3.
				g.DrawString(LT("<0>本", set.node_.Count - 2), boardXywh[0] + boardXywh[2] - 4, boardXywh[1] + 4 + 6 + iYoko + 16, 4);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(LT("速さ"), boardXywh[0] + boardXywh[2] - 4 - 56 - 36, boardXywh[1] + 4 + 6 + 30 + iYoko);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(set.GetSpeedStr(), boardXywh[0] + boardXywh[2] - 4 - 35 - 16 + 4, boardXywh[1] + 4 + 6 + 30 + iYoko + 16, 2);
				DrawLRArrow(g, boardXywh[0] + boardXywh[2] - 4 - 40 - 15 - 20 - 16 + 4, boardXywh[1] + 4 + 6 + 30 + 5 + iYoko + 16, 78);

				// The explanation text is centred on the board that DrawBoard returns as x, y,
				// width and height.
				int[] snows = DrawBoard(g, 12, 108, 0, 199);
				g.SetColor(255, 255, 255);
				g.PushFont(11);
				ext.util.Lib.DrawString2(g, model.explain_, snows[0] + snows[2] / 2, snows[1] + snows[3] / 2, 34, 2);
				g.PopFont();
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("速いほど維持費がかかります"), 112, 157, 2);

				// The change button is drawn only when there is at least one candidate lift to
				// switch to.
				if(0 < list_.Count)
					DrawDecideButton(g, LT("変更する"), 112, 175);
			}
			else if(processStep_ == 1) {
				//リフト変更
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("リフト変更"));
				int[] boardXywh = apdat_.DrawBox(g, 10, 36, 203, 131, false);
				// value1_ must stay within list_ here, because it indexes list_ directly.
				var model = (LiftModel)list_[value1_];
				int ix = 66;
				int iy = 47;
				int BOARD_W = 90;
				int BOARD_H = 63;
				apdat_.resWindow_.DrawSeb(g, ix, iy, 22);
				model.Draw(g, ix + 2, iy + 2);

				// The arrows and counter appear only when there is more than one candidate;
				// value1_ is zero-based, so the first of 3 reads "1/3".
				if(1 < list_.Count) {
					DrawLRArrow(g, ix + BOARD_W / 2 - 60, iy + BOARD_H / 2, 120);
					g.SetColor(20, 20, 255);
					g.DrawStringBold((value1_ + 1) + "/" + list_.Count, ix + BOARD_W - 4, iy + BOARD_H - 12 - 4, Graphics.GetColorOfRGB(255, 255, 255), 4);
				}

				int[] snows = DrawBoard(g, 12, 120, 0, 199);
				string describe = model.name_ + "<br>" + model.explain_;
				g.SetColor(255, 255, 255);
				g.PushFont(11);
				ext.util.Lib.DrawString2(g, describe, snows[0] + snows[2] / 2, snows[1] + snows[3] / 2, 34, 2);
				g.PopFont();

				// The button is enabled only when the change cost is no more than the player's
				// money; for example, a cost of 500 with 400 in hand disables it.
				bool bCostPriceOk = GetChangeLiftCost() <= apdat_.player_.GetMoney();
				DrawDecideButton(g, ext.util.Lib.CommaMoney(GetChangeLiftCost()), 112, 175, bCostPriceOk, bCostPriceOk);
			}
		}

		/// <summary>
		/// There is nothing to prepare, because the balance table reads the player's money table
		/// each time it draws.
		/// </summary>
		void InitBalanceTable() {
		}

		/// <summary>
		/// 収支表の際の更新
		/// </summary>
		/// <returns></returns>
		bool ProBalanceTable() {
			// Either repeat key toggles value1_ between 0 and 1: (0+1)%2 gives 1 and (1+1)%2 gives
			// 0, which switches the table between its two periods.
			if(canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144))
				value1_ = (value1_ + 1) % 2;

			if(apdat_.IsPushSoftLabel(3))
				return Pop();

			return true;
		}

		/// <summary>
		/// 収支表の際の描画
		/// </summary>
		/// <param name="g"></param>
		void DrawBalanceTable(Graphics g) {
			// The default page arguments are used, so the window title shows page 1 of 1.
			_DrawBalanceTable(g);
		}

		/// <summary>
		/// 収支表の際の描画
		/// </summary>
		/// <param name="g"></param>
		void _DrawBalanceTable(Graphics g, int page = 1/*現在表示Box番号*/, int pageMax = 1/*Box総数*/) {
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("収支表"), page, pageMax);

			int[] xywh = apdat_.DrawBox(g, 12, 36, 197, 132, false);
			//スクロールバー
			DrawScroll(g, xywh[0] + xywh[2] + 2 + 3, xywh[1], xywh[3], 2, 1,
				917504, 262144);

			g.PushFont(11);
			g.SetColor(20, 20, 255);
			{
				if(Jp()) {
					// The Japanese text substitutes the period word into a template, while other
					// languages show the period word alone.
					g.DrawString2(StringUtil.Replace(LT("<0>収支"), value1_ == 0 ? LT("月間") : LT("<co=255,0,0>年</co>間")), 30, 23);
				}
				else {
					g.DrawString2(value1_ == 0 ? LT("月間") : LT("<co=255,0,0>年</co>間"), 30, 23);
				}
			}
			g.SetColor(20, 20, 255);
			{
				if(Jp()) {
					g.DrawString(LT("収入"), 104, 23);
					g.DrawString(LT("支出"), 172, 23);
				}
				else {
					g.DrawString(LT("収入"), 128, 23, 4);
					g.DrawString(LT("支出"), xywh[2], 23, 4);
				}
			}

			//背景
			long incomeSum = 0;
			long expenseSum = 0;
			{
				g.SetColor(223, 239, 255);
				//背景
				for(int i = 0; i < apdat_.player_.moneyTable_.Length + 1; i++) {
					g.FillRect(26, 64 + i * 16 - 6 - 12, 169, 6);
				}

				var table = apdat_.player_.moneyTable_;
				//科目毎
				for(int i = 0; i < apdat_.player_.moneyTable_.Length; i++) {
					// Row i sits at 52 + 16*i, so row 0 is at y 52 and row 3 is at y 100.
					int iy = 22 + 42 + (i * 16) - 12;
					string name = (string)game.Player.MONEY_TYPE_LIST[i][0];
					int type = (int)game.Player.MONEY_TYPE_LIST[i][1];
					g.SetColor(AppData.COLOR_FONT_GRAY);
					g.DrawString(name, 30, iy);
					// value1_ 0 reads slot 1 of each row and value1_ 1 reads slot 0; inside that
					// slot, [0] is income and [1] is expense.
					long income = table[i][value1_ == 0 ? 1 : 0][0];
					long expense = table[i][value1_ == 0 ? 1 : 0][1];

					//収入
					if(type == 0 || type == 1) {
						g.SetColor(AppData.COLOR_FONT_BLUE);
						g.DrawString(ext.util.Lib.CommaMoney(income), 128, iy, 4);
					}
					incomeSum += income;
					//支出
					if(type == 0 || type == 2) {
						g.SetColor(255, 0, 0);
						g.DrawString(ext.util.Lib.CommaMoney(expense), 196, iy, 4);
					}
					expenseSum += expense;
				}

				//合計
				int iSumY = 22 + 42 + (game.Player.MONEY_TYPE_LIST.Length * 16) - 12;
			
				// The total row takes the slot one past the last row, using MONEY_TYPE_LIST.Length
				// as the row count.
				g.SetColor(AppData.COLOR_FONT_GRAY);
				g.DrawString(LT("合計"), 34, iSumY);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(ext.util.Lib.CommaMoney(incomeSum), 128, iSumY, 4);
				g.SetColor(255, 0, 0);
				g.DrawString(ext.util.Lib.CommaMoney(expenseSum), 196, iSumY, 4);
			}
			g.PopFont();
		}
		#endregion //DrawLiftInfo


		#region ChipAddResource
		/// <summary>
		/// The target is stored in object_; Draw and Pro later branch on whether it is a MapChip or
		/// a Ski.
		/// </summary>
		public static SubForm CreateChipAddResource(game.map.MapChip chip) {
			return new SubForm(SubForm.TYPE_CHIP_ADD_RESOURCE) {
				object_ = chip,
			};
		}

		/// <summary>
		/// This uses the same form type as the chip version, so the only difference is the Ski held
		/// in object_, which leads to the tune title and the tune event.
		/// </summary>
		static SubForm CreateSkiAddResource(data.Ski ski) {
			return new SubForm(SubForm.TYPE_CHIP_ADD_RESOURCE) {
				object_ = ski,
			};
		}

		/// <summary>
		/// 資源を使った増築
		/// </summary>
		void InitChipAddResource() {
			// Each row is an object[] holding the source (a Harvest or the Player) and an int[1]
			// with the amount chosen to spend, which Pro changes in place.
			scrolls_ = new ext.ui.ScrollList[1];
			scrolls_[0] = new ext.ui.ScrollList(() => {
				var list = new List<object>();

				// Research points become the first row only for ski courses, and only while the
				// player has more than zero points.
				if(object_ is data.Ski && 0 < apdat_.player_.GetResearchPoint()) {
					list.Add(new object[] { apdat_.player_, new int[1] });
				}
				for(int i = 0; i < apdat_.harvestList_.Length; i++) {
					data.Harvest h = apdat_.harvestList_[i];
					// Harvests with find_ equal to 1, noUse_ equal to 0 or a count of zero or less
					// are skipped.
					if(h.find_ == 1 || h.noUse_ == 0)
						continue;
					if(h.GetNum() <= 0)
						continue;

					list.Add(new object[] { h, new int[1] });
				}

				return list;
			}, 5, 23, 1, 0);
			scrollList_ = scrolls_[0];
		}
		#endregion //ChipAddResource

		/// <summary>
		/// 資源を使った施設の増築
		/// </summary>
		/// <returns></returns>
		bool ProChipAddResource() {
			// On returning from a pushed dialog, every pending count is cleared to 0 and the
			// dialog reference is dropped, whatever the dialog returned.
			if(dialog_ != null) {
				bool bDecideOn = dialog_.value1_ == 0;
				dialog_ = null;
				for(int i = 0; i < scrollList_.list_.Count; i++) {
					var add = (object[])scrollList_.list_[i];
					var useNum = (int[])add[1];
					useNum[0] = 0;
				}
			}

			//水色で表示するか
			bool bBlue = true;
			// The stack is scanned from the top down; if a chip info or tune list form is open,
			// soft label 14 (back to chip info) is not offered.
			for(int i = formMan_.GetFormsNum() - 1; 0 <= i; i--) {
				var f = formMan_.GetForm(i);
				if(f is SubForm) {
					var sub = (SubForm)f;
					if(sub.type_ == TYPE_CHIP_INFO || sub.type_ == TYPE_TUNE_LIST) {
						bBlue = false;
						break;
					}
				}
			}

			SetSoftLabel(bBlue ? 14 : 0, 3);

			if(canvas_.CheckKeyRepeat(65536) ||
				canvas_.CheckKeyRepeat(262144)
			) {
				// page_ wraps over scrolls_.Length; with the single list that Init creates, it
				// always stays 0.
				page_ = (page_ + 1) % scrolls_.Length;
				scrollList_ = scrolls_[page_];
			}
			scrollList_.Update();

			if(page_ == 0) {
				bool bUp = canvas_.CheckKeyRepeat(4);
				bool bDown = canvas_.CheckKeyRepeat(8);
				if((bUp || bDown) && 0 < scrollList_.list_.Count) {
					var add = scrollList_.GetSelectItem<object[]>();
					int num = 0;
					if(add[0] is data.Harvest) {
						num = ((data.Harvest)add[0]).GetNum();
					}
					else if(add[0] is game.Player) {
						num = ((game.Player)add[0]).GetResearchPoint();
					}
					var useNum = (int[])add[1];

					//減らす
					if(bUp) {
						useNum[0]--;
						//個数が0以下になるならnumまで加算
						if(useNum[0] < 0) {
							useNum[0] = num;
						}
					}
					else if(bDown) {
						useNum[0]++;
						//個数がnumを超えるなら0へ
						if(num < useNum[0]) {
							useNum[0] = 0;
						}
					}
				}

				// The goods list opens only for restaurant chips; it is stored in dialog_ so that
				// the counts are cleared when it returns.
				if(canvas_.CheckKeyPulse(64)) {
					var chip = object_ as MapChip;
					if(chip != null && chip.building_.GetModel().IsRestaurant()) {
						dialog_ = CreateGoodsList(chip.building_.GetModel());
						return Push(dialog_);
					}
				}

				// The total is summed over every row, and research-point rows add to the count but
				// cost no money.
				if(canvas_.CheckKeyPulse(1048576)) {
					int num = 0;
					int moneySum = 0;
					for(int i = 0; i < scrollList_.list_.Count; i++) {
						var add = (object[])scrollList_.list_[i];
						int costM = 0;
						if(add[0] is data.Harvest) {
							costM = ((data.Harvest)add[0]).GetCost(object_);
						}
						else if(add[0] is game.Player) {
							costM = 0;
						}
						var useNum = (int[])add[1];
						num += useNum[0];
						moneySum += useNum[0] * costM;
					}

					// Nothing happens when every count is 0. Money is checked before anything
					// changes, so when funds are short only the low-money dialog is pushed and the
					// counts stay as they were.
					if(0 < num || 0 < moneySum) {
						if(apdat_.player_.GetMoney() < moneySum)
							return Push(game.Player.CreateLowMoneyDialog());
						apdat_.player_.AddMoney(6, -moneySum);

						var items = new List<object>();
						for(int i = 0; i < scrollList_.list_.Count; i++) {
							var add = (object[])scrollList_.list_[i];
							var useNum = (int[])add[1];
							if(add[0] is data.Harvest) {
								((data.Harvest)add[0]).Add(-useNum[0]);
							}
							else if(add[0] is game.Player) {
								((game.Player)add[0]).AddResearchPoint(-useNum[0]);
							}
							// A fresh int[] copies each count before the row is reset, so the
							// event form gets the amounts spent; rows with 0 are passed as well.
							items.Add(new object[] { add[0], new int[] { useNum[0] } });
							useNum[0] = 0;
						}

						// The next form depends on the target type; if object_ is neither a
						// MapChip nor a Ski, the method falls through and returns true.
						if(object_ is MapChip) {
							var chip = (MapChip)object_;
							return Push(CreateChipUpdateEvent2(chip.building_.GetModel(), items));
						}
						else if(object_ is data.Ski) {
							return Push(CreateTuneEvent((data.Ski)object_, items));
						}
					}
				}
			}

			if(apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			// Label 14 replaces this form with chip info, and the cast assumes object_ is a
			// MapChip.
			if(apdat_.IsPushSoftLabel(14)) {
				Pop();
				return Push(CreateMapChipInfo((MapChip)object_));
			}

			return true;
		}
		void DrawChipAddResource(Graphics g) {
			string name = LT("施設強化");
			if(object_ is MapChip) {
				var chip = (MapChip)object_;
				var model = chip.building_.GetModel();
				if(model.type_ == 7 && model.IsRestaurant()) {
					name = LT("グッズ一覧", name);
				}
			}
			else if(object_ is data.Ski) {
				name = StringUtil.Replace(LT("<0>をチューン"), ((data.Ski)object_).name_);
			}
			else if(0 < page_) {
				name = LT("商品一覧");
			}
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, name, page_, scrolls_.Length);

			//各Pageで更新
			if(page_ == 0) {
				int[] xywh = apdat_.DrawBox(g, 10, 36, 203, 115, false);
				g.SetColor(20, 20, 255);
				if(!Jp()) {
					g.PushFont(11);
				}
				g.DrawString(LT("名前"), xywh[0] + 20 + 4, xywh[1] - 13);
				g.DrawString(LT("投入個数"), xywh[0] + xywh[2] - 20 + 12 - 6 - 30 + (Jp() ? 0 : -10), xywh[1] - 13, 4);
				g.DrawString(LT("相性"), xywh[0] + xywh[2] - 20 + 12 + (Jp() ? 0 : 4), xywh[1] - 13, 4);
				if(!Jp()) {
					g.PopFont();
				}
				// An empty list shows a message and returns early, before GetSelectItem would be
				// asked for a selection that does not exist.
				if(scrollList_.list_.Count <= 0) {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(LT("資源がありません"), 112, xywh[1] + 10, 2);
					return;
				}
				scrollList_.DrawScrollBar(g, xywh[0] + xywh[2] + 2, xywh[1], xywh[3], true, true);
				scrollList_.DrawList(g, xywh[0], xywh[1] + 1, xywh[0], xywh[1] + 1,
					xywh[2], xywh[3] - 4, DrawBuildUpdateBox,
					false, true, true);

				// The total cost is recomputed from the counts every frame, so the button follows
				// each change made in Pro.
				int sumCostM = 0;
				int sumNum = 0;
				for(int i = 0; i < scrollList_.list_.Count; i++) {
					var info = (object[])scrollList_.list_[i];
					var useNum = (int[])info[1];
					if(info[0] is data.Harvest) {
						data.Harvest h = (data.Harvest)info[0];
						sumCostM += useNum[0] * h.GetCost(object_);
					}
					sumNum += useNum[0];
				}

				object[] sel = scrollList_.GetSelectItem<object[]>();
				if(sel[0] is data.Harvest) {
					data.Harvest gi = (data.Harvest)sel[0];
					if(object_ is MapChip) {
						//Lv効果を表示
						int x, y;
						x = xywh[0] + 4;
						y = 155;
						g.SetColor(255, 126, 0);
						g.DrawStringBold(LF("10,-2"), LT("効果"), x, y, Graphics.GetColorOfRGB(255, 255, 255));
						x = x + 28;
						//人気と開発度
						for (int i = 0; i < 2; i++) {
							if (i == 0 && 0 < gi.buildFee_) {
								apdat_.resCom_.DrawSeb(g, x, y, 40);
								apdat_.resCom_.DrawSeb(g, x + 14, y + 4, 15, 14);
								x = x + 24;
							}
							else if (i == 1 && 0 < gi.buildPopular_) {
								apdat_.DrawManageIcon(g, x, y - 2, 0, false);
								apdat_.resCom_.DrawSeb(g, x + 14 - 2, y + 4, 15, 14);
								x = x + 24;
							}
						}
					}

					g.SetColor(AppData.COLOR_FONT_BLACK);
					string costMoneyStr = ext.util.Lib.CommaMoney(gi.GetCost(object_));
					// The price turns red when adding one more of the selected item would exceed
					// the player's money; for example, 900 already chosen plus a cost of 200
					// against 1000 in hand.
					if(apdat_.player_.GetMoney() < sumCostM + gi.GetCost(object_))
						costMoneyStr = "<co=255,0,0>" + costMoneyStr + "</co>";
					g.DrawString2(LT("<0>必要", costMoneyStr), xywh[0] + xywh[2] - 20 + 12, 155, 4);
				}
				else if(sel[0] is game.Player) {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString2(LT("<0>を使って<co=20,20,255>無料</co>で強化", game.Player.GetPointName(0)), 112, 155, 2);
				}

				// Restaurants show a goods button on the left with the confirm button on the
				// right, which is enabled only with funds and a nonzero count; other targets show
				// the confirm button only once something is chosen.
				if(object_ is MapChip && ((MapChip)object_).building_.GetModel().IsRestaurant()) {
					DrawDecideButton(g, LT("商品一覧"), 62, 175, true, true, true, Click(6, 1));
					var m = ((MapChip)object_).building_.GetModel();
					DrawCreateAndNewMark(g, 21, 173, m.CheckCreateFood(), m.CheckNewFood());
					bool blue = sumCostM <= apdat_.player_.GetMoney() && 0 < sumNum;
					DrawDecideButton(g, ext.util.Lib.CommaMoney(sumCostM), 162, 175, blue, blue);
				}
				else if(0 < sumNum) {
					bool blue = sumCostM <= apdat_.player_.GetMoney();
					DrawDecideButton(g, ext.util.Lib.CommaMoney(sumCostM), 112, 175, blue, blue);
				}
			}
		}

		#region Building_

		/// <summary>
		/// This expects every row of scrollList_ to be an object[] whose first element is a Food.
		/// </summary>
		void DrawGoodsPage(Graphics g, int width, Building build, ChipModel model) {
			//点線の枠線
			int[] xywh = apdat_.DrawBox(g, 10, 24, 203, 145, false);
			apdat_.resWindow_.DrawSeb(g, xywh[0] + 1, xywh[1] + 1, 30, 0);

			//小さいウィンドウ
			g.SetColor(AppData.COLOR_FONT_BLACK);
			string title = (model.buildHotelType_ == 12 ? LT("メニュー") : LT("商品"));
			int findNum = 0;
			// The found foods are counted so the header reads found/total, for example "3/8".
			for(int i = 0; i < scrollList_.list_.Count; i++) {
				var add = (object[])scrollList_.list_[i];
				if(((Food)add[0]).IsFind())
					findNum++;
			}
			// The tab-separated values fill placeholders <0>, <1> and <2> in order.
			g.DrawString(LT("<0>一覧 <1>/<2>種", title + "\t" + findNum + "\t" + scrollList_.list_.Count), width / 2, xywh[1] + 3, 2);

			scrollList_.DrawScrollBar(g, xywh[0] + xywh[2] + 2, xywh[1] + 18, xywh[3] - 18,
				true, true);
			scrollList_.DrawList(g, xywh[0] + 2, xywh[1] + 1 + 16, xywh[0] - 20, xywh[1] + 1 + 16,
				xywh[2] + 14, 67, DrawBuildComboBox,
				/*MaxFont*/false, /*スクロール*/true, /*ループ*/true);

			//以降選択商品に対する表示
			var addSel = scrollList_.GetSelectItem<object[]>();
			var sel = (Food)addSel[0];
			if(build != null) {
				// The experience line is placed just under the visible rows: list top + 17 +
				// 16*showMax_ + 4.
				DrawFoodExpInfo(g, 0, xywh[1] + 1 + 16 + 16 * scrollList_.showMax_ + 4, width, model, sel);
			}
			//資源一覧
			DrawFindFoodBoard(g, 12, 122, model, sel, build);
		}
		void DrawFoodExpInfo(Graphics g, int x, int y, int width, ChipModel model, Food f, bool mode = true) {
			g.SetColor(mode ? AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB(255, 255, 255));
			// With mode false the text is white and colour tags are stripped from it.
			if(f.lvo_.IsLvMax()) {
				g.DrawString(LT("Lvは最大です"), width / 2, y, 2);
			}
			else {
				string str = LT("あと<co=20,20,255><0></co>個の売上でﾚﾍﾞﾙｱｯﾌﾟ",
					model.CheckFoodFind(f) ? ("" + f.lvo_.GetNextExp()) : "????");
				if(!mode) {
					str = ext.util.Lib.GetEraseTagStr(str, "");
				}
				g.DrawString2(str, width / 2, y, 2);
			}
		}
		public void DrawFindFoodBoard(Graphics g, int x, int y, ChipModel model, Food f, Building build) {
			int[] snows = DrawBoard(g, x, y, 0, 199);
			// For a found food, the sales, cost and stock figures appear only when a building is
			// given; for an unfound food, its ingredient list is shown instead.
			if(model.CheckFoodFind(f)) {
				if(build != null) {
					string[] datas = {LT("売上"), LT("材料費"), LT("在庫数")
					};
					for(int i = 0; i < datas.Length; i++) {
						if(En()) {
							// In English, a colon is appended to any label that does not already
							// have one.
							if(!datas[i].Contains(":"))
								datas[i] = datas[i] + ":";
						}
						int px = snows[0] + 20;
						int py = snows[1] + 4 + i * 12;
						g.SetColor(255, 255, 255);
						g.DrawString(datas[i], px, py);
						py += 1;
						if(i == 0) {
							ext.util.Lib.DrawCommaNum(g, build.foodProfit_[f.id_], snows[0] + snows[2] - 20, py, 4);
						}
						else if(i == 1) {
							// The material cost is negated before drawing.
							ext.util.Lib.DrawCommaNum(g, -build.foodCost_[f.id_], snows[0] + snows[2] - 20, py, 4, mlt: 0);
						}
						else if(i == 2) {
							int ex = 4;
							// Two numbers flank a separator sprite: the food's GetStock value on
							// the right and the building's stock on the left.
							apdat_.DrawNumImage(g, 15, f.GetStock(),
						snows[0] + snows[2] - 20 - 20 + ex, py, 0);
							apdat_.resCom_.DrawSeb(g, snows[0] + snows[2] - 20 - 20 - 7 - 3 + ex, py, 15, 16);
							apdat_.DrawNumImage(g, 15, build.foodStock_[f.id_],
						snows[0] + snows[2] - 20 - 20 - 7 - 3 - 3 + ex, py, 0, 4);
						}
					}
				}
			}
			else {
				g.PushFont(10);
				for(int i = 0; i < f.script_.Length; i++) {
					int py = snows[1] + 5 + i * 18 + 2;
					// Each script row holds a harvest index and the required count; harvests with
					// find_ equal to 1 are greyed.
					var h = apdat_.harvestList_[f.script_[i][0]];
					int code = f.script_[i][1];
					g.SetColor(h.find_ == 1 ? Graphics.GetColorOfRGB(200, 200, 200) : Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawString(LT("資源<0>: <1>", (i + 1) + "\t" + h.name_), 22, py);
					// The row shows how many of this harvest the model uses out of the number
					// required.
					g.DrawString2("(\u3000   × " + model.GetUseHarvestNum(h) + "/" + code + " )", 128, py);
					h.DrawIcon(g, 135, py - 4);
					if(0 < h.create_.Length) {
						Harvest.DrawProcessIcon(g, 133 - 20 + 4, py - 1);
					}
				}
				g.PopFont();
			}
		}

		/// <summary>
		/// 小さいボード描画
		/// </summary>
		/// <param name="g"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		int[] DrawMiniBoard(Graphics g, int x, int y, int w = 199) {
			// The height comes from element 5 of the sprite data, and the shared DrawBoardTmp_
			// array is returned, so a later board call overwrites values a caller still holds.
			ext.util.Lib.DrawWide(g, apdat_.resWindow_, 74, x, y, w, -1);
			int h = apdat_.resWindow_.seb[74].GetSprite(0)[5];
			DrawBoardTmp_[0] = x;
			DrawBoardTmp_[1] = y;
			DrawBoardTmp_[2] = w;
			DrawBoardTmp_[3] = h;
			return DrawBoardTmp_;
		}
		#endregion

	}
}
