/*
 * Runs and draws several SubForm screens: the facility upgrade panel, the animated item-get popup,
 * the ending clear-point tally, the high-score view, a chain of sponsor contract-end dialogs, and
 * the paged building list. They share the form's fields: list_ and list1_ hold each screen's rows
 * or reward, value1_, value2_, frame_ and processStep_ are counters, and scrollList_ and page_
 * hold list state. For each screen the Init method fills this state first. The Pro method then
 * advances the counters once per frame, and the Draw method only reads them.
 */
using System.Collections.Generic;
using data;
using ext.ui;
using ext.util;
using game.map;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Draws the upgraded facility's thumbnail and its falling harvest icons, then rows for
		/// fee, popularity and running cost, each with a level bar where present, and then the
		/// per-row effects held in chipUpdateEffect_.
		/// </summary>
		private void DrawChipUpdateEvent2(Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("施設強化"));
			//  施設情報
			int[] wb = apdat_.DrawBox(g, 10, 36, 203, 131, false);
			chipModel_.DrawThumbnail(g, 66, 47, 0, 0, 0);
			apdat_.resGame_.DrawSeb(g, 66 + 10, 47 + 63 - 4, 18, value1_);
			g.SetClip(66, 47, 90, 63);
			// Walks backwards so entry 0 is drawn last and ends up on top of the others.
			for (int i = list_.Count - 1; 0 <= i; i--)
			{
				object[] os = (object[])list_[i];
				Harvest harvest = (Harvest)os[0];
				int[] p = (int[])os[1];
				// An entry whose p[3] is still positive has not started yet and is not drawn.
				if (0 < p[3])
				{
					continue;
				}
				if (p[1] == 0)
				{
					int x = 66 + 90 / 2;
					// The icon eases from offset -40 to 33 over 15 frames of p[2], so y runs from
					// -9 up to 64. It starts above the clip top at 47 and falls into view.
					int y = 47 - 16 + Graph.Easing(-40, 33, 15, p[2], 80);
					game.Get.Draw(g, x, y, 2, game.Get.Harvest(harvest.id_, p[0]), false, false, true, 1f);
				}
				else if (p[1] == 1)
				{
					int x = 66 + (90 - 16) / 2;
					int y = 47 - 16 + 30;
					apdat_.DrawEffect(g, x + 8, y + 16, p[4], p[2]);
				}
			}
			g.ClearClip();
			//  画面下
			int[] wp = DrawBoard(g, 12, 120, 0, 199);
			g.SetColor(255, 255, 255);
			// Each row holds a label, an optional LvupObject and a value. The running-cost row has
			// a null LvupObject, so it gets no level bar.
			object[][] ws = new object[][]
			{
				new object[] { LT("料金"), chipModel_.bonusFeeLv_, chipModel_.GetDefFee() },
				new object[] { LT("人気"), chipModel_.bonusPopularLv_, chipModel_.GetPopular(false) },
				new object[] { LT("維持費"), null, chipModel_.GetRunningCost() },
			};
			g.PushFont(11);
			for (int i = 0; i < ws.Length; i++)
			{
				string wk = (string)ws[i][0];
				LvupObject lvo = (LvupObject)ws[i][1];
				int vm = (int)ws[i][2];
				// Rows are 13 px apart: row i sits at wp[1] + 4 + 13 * i, the same y that the
				// effect loop below uses for row i.
				int y = wp[1] + 6 + i * 13 - 2;
				int iconX = wp[0] + 4 + 4;
				if (i == 0)
				{
					apdat_.resCom_.DrawSeb(g, iconX, y, 40);
				}
				else if (i == 1)
				{
					apdat_.DrawManageIcon(g, iconX, y - 2, 0, false);
				}

				g.SetColor(255, 255, 255);
				g.DrawString(wk, 66 - 4, y, 4);
				if (lvo != null)
				{
					DrawExpBar(g, 66 + 2, y + 1, 90 - 4, lvo);
				}
				g.SetColor(255, 255, 255);
				// Popularity is shown as a plain number, while fee and running cost are
				// money-formatted.
				string vs = i != 1 ? Lib.CommaMoney(vm) : "" + vm;
				g.DrawString(vs, wp[0] + wp[2] - 20, y, 4);
			}
			g.PopFont();
			//  エフェクト
			for (int i = 0; i < chipUpdateEffect_.Length; i++)
			{
				for (int k = 0; k < chipUpdateEffect_[i].Count; k++)
				{
					int[] m = chipUpdateEffect_[i][k];
					// Kind 2 is a floating signed number m[3]. It rises 10 px over 20 frames of
					// m[1] and stays fully opaque for 10 frames before fading over the next 10.
					if (m[0] == 2)
					{
						int alpha = 255;
						if (0 < m[1] - 10)
						{
							alpha = Graph.Easing(255, 0, 10, m[1] - 10, 80);
						}
						Lib.SetAlpha(g, alpha);
						int y = wp[1] + 6 + i * 13 - 2 - Graph.Easing(0, 10, 20, m[1], 80);
						// m[4] equal to 1 selects number style 38; any other value selects style
						// 15.
						int type = m[4] == 1 ? 38 : 15;
						Lib.DrawSignNum(g, m[3], 66 + (90 - 26) / 2 - 4, y, 2, type, 14);
						Lib.ClearAlpha(g);
					}
					else if (m[0] == 0)
					{
						// cx works out to 124, the same x as the level box in DrawExpBar (68 + 86
						// - 30). Sprite 76 is drawn at cy - 1, which is the row's y, so it lands
						// exactly on that box.
						int cx = 66 + 2 + 90 - 4 - 30 - 4 + 4;
						int cy = wp[1] + 6 + i * 13 - 2 - 1 + 2;
						g.SetClip(cx, cy - 1, 50, 26);
						// Inside the clip the sprite slides in from -34 px to 0 over 10 frames, so
						// it appears from behind the clip edge.
						int cd = Graph.Easing(-34, 0, 10, m[1], 80);
						apdat_.resCom_.DrawSeb(g, cx + cd, cy - 1, 76);
						g.ClearClip();
					}
				}
			}
			// Only in step 1 are the continue marker shown and the touch area registered.
			if (processStep_ == 1)
			{
				apdat_.resCom_.DrawSeb(g, wp[0] + wp[2] - 10, wp[1] + wp[3] - 10, 12);
				surface.GameView.AddTouch(4);
			}
		}

		/// <summary>
		/// Draws a bar that is boxW - 34 wide, with a green fill of (width - 2) * ratio / 100. For
		/// example, boxW 86 gives a 52 px bar, and a ratio of 50 fills 25 px. The right 30 px hold
		/// box sprite 73 with either the max-level sprite or the level number.
		/// </summary>
		private void DrawExpBar(Graphics g, int boxX, int boxY, int boxW, LvupObject lvo)
		{
			int baseW = boxW - 30 - 4;
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.FillRect(boxX, boxY, baseW, 6);
			baseW = (baseW - 2) * lvo.GetNextExpRatio() / 100;
			if (0 < baseW)
			{
				g.SetColor(0, 255, 0);
				g.FillRect(boxX + 1, boxY + 1, baseW, 4);
			}
			int buildW = boxX + boxW - 30;
			int btunY = boxY - 1;
			// BOX
			apdat_.resCom_.DrawSeb(g, buildW, btunY, 73);
			if (lvo.IsLvMax())
			{
				apdat_.resCom_.DrawSeb(g, buildW + 12 + 2, btunY + 1, 74);
			}
			else
			{
				apdat_.DrawNumImage(g, 17, lvo.lv_, buildW + 30, btunY + 1, 0, 4, null);
			}
		}
		#region GET_EVENT
		/// <summary>
		/// get is laid out as type, id or amount, and count. It is kept in list1_ and handed to
		/// game.Get.Add only when the popup is dismissed.
		/// </summary>
		public static SubForm CreateGetEvent(int[] get)
		{
			var form = new SubForm(TYPE_GET_EVENT_2);
			form.list1_ = get;
			return form;
		}

		/// <summary>
		/// Builds the message text from list1_. Type 0 formats the money amount, types 1 to 3 add
		/// the count and switch to the plural template when the count is above 1, and types 4 and 7
		/// use the item name. Types 5, 6 and 8 leave the name empty.
		/// </summary>
		private void InitGetEvent2()
		{
			var type = list1_[0];
			var name = "";
			var success = game.Get.single;
			if (type == 0)
			{
				name = Lib.CommaMoney(list1_[1]);
			}
			else if (type == 1)
			{
				name = LT("資源 <0> \t<1>", (apdat_.harvestList_[list1_[1]].name_ + "\t" + list1_[2]));
				if (1 < list1_[2])
				{
					success = game.Get.multiple;
				}
			}
			else if (type == 2)
			{
				name = LT("大会ｱｲﾃﾑ <0> \t<1>", (apdat_.rallyItemList_[list1_[1]].name_ + "\t" + list1_[2]));
				if (1 < list1_[2])
				{
					success = game.Get.multiple;
				}
			}
			else if (type == 3)
			{
				name = (apdat_.chipModelList_[list1_[1]].name_ + "\t" + list1_[2]);
				if (1 < list1_[2])
				{
					success = game.Get.multiple;
				}
			}
			else if (type == 4)
			{
				name = apdat_.skiList_[list1_[1]].name_;
			}
			else if (type == 5)
			{
			}
			else if (type == 6)
			{
			}
			else if (type == 7)
			{
				name = apdat_.liftModelList_[list1_[1]].name_;
			}
			else if (type == 8)
			{
			}
			eventText_ = StringUtil.Replace(success, name);
			resEvent_ = data.EvMessage.GetResource(8);
			// value1_ is the animation frame. value2_ starts at 1 and is cleared by ProGetEvent2
			// when the animation reaches its marker frame.
			value1_ = 0;
			value2_ = 1;
		}

		/// <summary>
		/// First steps value1_ through the event animation, and after the last frame counts frame_
		/// instead. A frame whose first sprite carries -99 clears value2_ and plays sound 14.
		/// </summary>
		private bool ProGetEvent2()
		{
			value1_++;
			if (value1_ < resEvent_.seb[0].GetMaxFrame())
			{
				if (resEvent_.seb[0].GetSprite(value1_, 0)[1] == -99)
				{
					value2_ = 0;
					apdat_.PlaySe(14);
				}
			}
			else
			{
				frame_++;
			}
			// The reward is granted only here, when the popup closes after frame_ passes 20.
			if (20 < frame_)
			{
				if (canvas_.CheckKeyPulse(1048576) == true || apdat_.IsPushSoftLabel(3) == true)
				{
					game.Get.Add(list1_);
					return Pop();
				}
			}
			// A confirm press before that jumps frame_ to 20, which reveals the text at once.
			// Because the close check runs first, the same press cannot also close the popup, and
			// frame_ can only pass 20 once the animation has ended.
			if (canvas_.CheckKeyPulse(1048576) == true)
			{
				frame_ = 20;
			}
			return true;
		}

		private void DrawGetEvent2(Graphics g)
		{
			Lib.SetCenterOrigin(g);
			// Sprite 1 of frame 0 gives the reward box: [4] and [5] are its size, [6] and [7] its
			// position. The origin is shifted so that box is centred in 240 x 240. For example, a
			// box 100 wide at x 20 is shifted by -20 + 70.
			int[] p = resEvent_.seb[0].GetSprite(0, 1);
			int boxX = p[6];
			int boxY = p[7];
			int boxW = p[4];
			int boxH = p[5];
			g.SetOrigin(g.GetOriginX() - p[6] + (240 - p[4]) / 2, g.GetOriginY() - p[7] + (240 - p[5]) / 2);
			if (value1_ < resEvent_.seb[0].GetMaxFrame())
			{
				int[][] ps = resEvent_.seb[0].GetSprites(value1_);
				for (int i = 0; i < ps.Length; i++)
				{
					p = ps[i];
					int type = p[1];
					// The -100 marker draws the reward box at that point in the sprite order, and
					// the marker sprite itself is still drawn after it. Other negative types are
					// skipped.
					if (type == -100)
					{
						DrawGetBox(g, list1_, boxX, boxY, boxW, boxH);
					}
					else if (type < 0)
					{
						continue;
					}
					Lib.DrawSprite(g, resEvent_, p, 0, 0, 1f);
				}
			}
			else
			{
				DrawGetBox(g, list1_, boxX, boxY, boxW, boxH);
				g.PushMatrix(Matrix.Scale(2f, 2f, 0f, 0f));
				apdat_.DrawEffect(g, boxX + boxW / 2, boxY - 30, 5, frame_);
				apdat_.resCom_.DrawSeb(g, boxX + (boxW - 58) / 2, boxY - 30, 6);
				g.PopMatrix();
			}
			// メッセージ
			int[] wp = DrawBoard(g, boxX + (boxW - 199) / 2, boxY + boxH, 0, 199);
			// The message is revealed 3 px per frame_, capped at 64. For example, frame_ 10 shows
			// 30 px, and the early jump to 20 shows 60 px.
			int lineCount = frame_ * 3;
			if (64 < lineCount)
			{
				lineCount = 64;
			}
			g.SetClip(wp[0], wp[1], 199, lineCount);
			TextLayout.Draw(g, eventText_, wp[0], wp[1], 199, 44, Graphics.GetColorOfRGB(255, 255, 255), 5, 34);
			apdat_.resCom_.DrawSeb(g, wp[0] + wp[2] - 10, wp[1] + wp[3] - 10 + 2, 12);
			g.ClearClip();
			surface.GameView.AddTouch(4);
		}

		/// <summary>
		/// Chooses the drawing by list1_[0] rather than by get. Types 5, 6 and 8 draw nothing.
		/// </summary>
		private void DrawGetBox(Graphics g, int[] get, int boxX, int boxY, int boxW, int boxH)
		{
			if (list1_[0] == 0)
			{
				//  お金
				boxY += (boxH - 10) / 2;
				game.Get.Draw(g, boxX + boxW / 2, boxY, 2, list1_, true, false, true, 1f);
			}
			else if (list1_[0] == 1 || list1_[0] == 2)
			{
				float scale = 2f;
				g.PushMatrix(Matrix.Scale(scale, scale, 0f, 0f));
				int vx = 0;
				int w = Lib.GetNumWidth(value2_);
				// A value2_ more than one digit wide shifts the icon left by 2 px per digit.
				if (1 < w)
				{
					vx -= w * 2;
				}
				var px = boxX + (boxW - 32) / 2;
				var py = boxY + (boxH - 32) / 2;
				int[] iconGet = list1_[0] == 1 ? game.Get.Harvest(list1_[1], list1_[2]) : game.Get.RallyItem(list1_[1], list1_[2]);
				game.Get.Draw(g, px + vx, py, 2, iconGet, false, false, true, scale);
				g.PopMatrix();
			}
			else if (list1_[0] == 3)
			{
				ChipModel data = apdat_.chipModelList_[list1_[1]];
				float scale = 1f;
				data.DrawBoxIcon(g, boxX, boxY, boxW, boxH, scale, false);
				// The count badge is right-aligned and is 13 px plus 8 px per digit wide. For
				// example, a count of 12 gives n = 16, so it starts at boxX + boxW - 33.
				if (1 < list1_[2])
				{
					var n = Lib.GetNumWidth(list1_[2]) * 8;
					var numX = boxX + boxW - 4;
					numX -= 13 + n;
					var numY = boxY + boxH - 14;
					apdat_.resCom_.DrawSeb(g, numX, numY, 14, 13);
					numX += 13;
					apdat_.DrawNumImage(g, 14, list1_[2], numX, numY - 1, 0, 1, null);
				}
				g.ClearClip();
			}
			else if (list1_[0] == 4)
			{
				Ski ski = apdat_.skiList_[list1_[1]];
				int[] skiSp = apdat_.resSki_.seb[0].GetSprite(ski.type_, 1);
				Lib.DrawScaleCenter(g, boxX, boxY - 10, boxW, boxH, skiSp[4], skiSp[5], 2f, (drawX, drawY) =>
				{
					ski.DrawIcon(g, drawX - skiSp[6], drawY - skiSp[7]);
				});
			}
			else if (list1_[0] == 7)
			{
				LiftModel data = apdat_.liftModelList_[list1_[1]];
				data.Draw(g, boxX + 2, boxY + 2);
			}
		}
		#endregion
		#region CLEAR_POINT
		/// <summary>
		/// Builds one row per score source with its weight: rank x10000, guests x1, inventions,
		/// products and customers found x100, rally wins x2000, and achievement points. For
		/// example, rank 3 gives 30000 P. totalPoint_ is the sum of the rows.
		/// </summary>
		private void InitClearPoint()
		{
			list_ = new List<object>();
			AddClearCommand(LT("ランク"), apdat_.player_.rankNum_ * 10000, "" + apdat_.player_.rankNum_);
			AddClearCommand(LT("総来客数"), apdat_.player_.count_[game.Player.COUNT_TOTAL_GUEST] * 1, LT("<0>人", apdat_.player_.count_[game.Player.COUNT_TOTAL_GUEST]));
			AddClearCommand(LT("研究数"), EventData.alreadyInventionNum_ * 100, LT("<0>回", EventData.alreadyInventionNum_));
			AddClearCommand(LT("商品開発数"), EventData.alreadyFoodFindNum_ * 100, LT("<0>回", EventData.alreadyFoodFindNum_));
			AddClearCommand(LT("客発見数"), EventData.alreadyCustomerFindNum_ * 100, LT("<0>人", EventData.alreadyCustomerFindNum_));
			AddClearCommand(LT("大会優勝数"), EventData.alreadyRallyClearNum_ * 2000, LT("<0>回", EventData.alreadyRallyClearNum_));
			int achivePoint = 0;
			for (int i = 0; i < apdat_.achieveList_.Length; i++)
			{
				var achieve = apdat_.achieveList_[i];
				// Achievements not yet cleared (clear_ 1), or that have no terms, add no points.
				if (achieve.clear_ == 1 || achieve.term_.Length <= 0)
				{
					continue;
				}
				achivePoint += achieve.point_;
			}
			AddClearCommand(LT("実績"), achivePoint, "" + achivePoint + "pt");
			totalPoint_ = 0;
			for (int i = 0; i < list_.Count; i++)
			{
				var os = (object[])list_[i];
				int[] p = (int[])os[1];
				totalPoint_ += p[0];
			}
			scrollList_ = new ScrollList(list_, 4, 32);
		}

		/// <summary>
		/// Each row is {title, {points, done flag, frame counter}, text}. The flag and counter
		/// drive the reveal in ProClearPoint and DrawClearPointBox.
		/// </summary>
		private void AddClearCommand(string title, int point, string text)
		{
			list_.Add(new object[] { title, new int[] { point, 0, 0 }, text });
		}

		/// <summary>
		/// Step 0 starts the ending talk, step 1 reveals the rows, and step 2 waits for
		/// confirmation and then records the result.
		/// </summary>
		private bool ProClearPoint()
		{
			if (processStep_ == 0)
			{
				processStep_ = 1;
				apdat_.eventList_[EventData.EV_ENDING_TALK].ExeEvent(Talk.CHAR_NONE, 0, "");
			}
			else if (processStep_ == 1)
			{
				int c = 1;
				// Each frame rescans from the top. A finished row raises c, so the scan continues
				// and moves the selection to the next row. The first unfinished row advances its
				// counter and stops the scan, so one row counts up at a time, taking 11 frames
				// each. Once every row is done the scan passes the end and moves to step 2.
				for (int i = 0; i < c; i++)
				{
					if (scrollList_.list_.Count <= i)
					{
						processStep_ = 2;
						break;
					}
					var os = (object[])scrollList_.list_[i];
					int[] p = (int[])os[1];
					if (p[1] == 0)
					{
						p[2]++;
						if (10 < p[2])
						{
							p[1] = 1;
						}
						else
						{
							break;
						}
					}
					else
					{
						scrollList_.select_ = c;
						scrollList_.ResetCamera();
						c++;
					}
				}
			}
			else if (processStep_ == 2)
			{
				value1_++;
				scrollList_.Update();
				if (canvas_.CheckKeyPulse(2) == true)
				{
					// sysSave_.lngs[0] is the stored clear-point high score. Only a higher total
					// overwrites it, along with the save name, and plays the high-score event; a
					// tie counts as low.
					if (apdat_.sysSave_.lngs[0] < totalPoint_)
					{
						apdat_.sysSave_.lngs[0] = totalPoint_;
						apdat_.sysSave_.strs[0] = apdat_.player_.saveName_;
						apdat_.eventList_[EventData.EV_ENDING_HIGH_SCORE].ExeEvent(Talk.CHAR_NONE, 0, main.AppData.CommaSeparate(totalPoint_) + "P");
					}
					else
					{
						apdat_.eventList_[EventData.EV_ENDING_LOW_SCORE].ExeEvent(Talk.CHAR_NONE, 0, main.AppData.CommaSeparate(totalPoint_) + "P");
					}
					// Either way, the ending flag is set, 100 tickets are given, the next game is
					// saved and the form closes.
					apdat_.player_.EventFlagOn(game.Player.FLAG_ENDING);
					apdat_.player_.GetWairoTicket(100);
					apdat_.SaveNextGame();
					return Pop();
				}
			}
			return true;
		}

		private void DrawClearPoint(Graphics g)
		{
			DrawWindow(g, 229, 182, 0, WINDOW_OFFSET_Y, LT("クリアポイント"));
			apdat_.resWindow_.DrawSeb(g, 114, 2, 97);
			//  リスト
			int[] wp = apdat_.DrawBox(g, 11, 22, 207, 139, false);
			// The scroll bar and the total appear only in step 2. Until then only the rows being
			// revealed are drawn.
			bool pat = processStep_ == 2;
			if (pat == true)
			{
				scrollList_.DrawScrollBar(g, wp[0] + wp[2] + 2, wp[1], wp[3], true, true);
			}
			scrollList_.DrawList(g, wp[0] + 2, wp[1] + 2, wp[0] + 2 - 20, wp[1] + 2, wp[2] - 4 + 20, wp[3] - 4 - 4, DrawClearPointBox, false, true, pat);
			if (pat == false)
			{
				return;
			}
			// Both sprites use pattern 0 until value1_ reaches 10, and pattern 1 after that.
			apdat_.resWindow_.DrawSeb(g, 46, 214, 99, value1_ < 10 ? 0 : 1);
			apdat_.resWindow_.DrawSeb(g, 183, 214, 98, value1_ < 10 ? 0 : 1);
			g.SetColor(main.AppData.COLOR_FONT_BLUE);
			g.DrawString(LT("合計"), wp[0] + 2 + 25 + 6, 166);
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString(main.AppData.CommaSeparate(totalPoint_) + "P", 163, 166, 4);
			// This uses the same comparison as ProClearPoint, so sprite 80 appears exactly when
			// confirming will record a new high score.
			if (apdat_.sysSave_.lngs[0] < totalPoint_)
			{
				apdat_.resWindow_.DrawSeb(g, 114, 151, 80);
			}
			DrawDecideButton(g, LT("次へ"), 114, 184, true, true, true, Click(1, 1, 1));
		}

		/// <summary>
		/// Draws one tally row for the list. A row whose flag and counter are both zero shows only
		/// its separator line. The method always returns null.
		/// </summary>
		private int[] DrawClearPointBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			x += 6;
			y += 4;
			if (select == true)
			{
				g.SetColor(main.AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y - 2, 187, 30);
			}
			g.SetColor(128, 128, 128);
			g.FillRect(x, y + 30 - 1, 187, 1);
			object[] os = (object[])obj;
			string s = (string)os[0];
			int[] p = (int[])os[1];
			string t = (string)os[2];
			if (p[1] != 0 || p[2] != 0)
			{
				g.SetColor(main.AppData.COLOR_FONT_BLUE);
				g.DrawString(s, x + 25, y);
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				g.DrawString(t + " =>", 112, y + 16, 4);
				int n = p[0];
				if (p[1] == 0)
				{
					// The tally eases from 0 up to the points over 10 frames. Rows
					// that have not started are left blank.
					n = Graph.Easing(0, p[0], 10, p[2], 100);
				}
				g.DrawString(main.AppData.CommaSeparate(n) + "P", 163, y + 16, 4);
			}
			return null;
		}
		#endregion

		#region HI_SCORE
		private void InitHiScrore()
		{
		}

		/// <summary>
		/// Only soft label 3 closes this view.
		/// </summary>
		private bool ProHiScore()
		{
			if (apdat_.IsPushSoftLabel(3) == true)
			{
				return Pop();
			}
			return true;
		}

		private void DrawHiScore(Graphics g)
		{
			DrawWindow(g, 224, 183, 0, WINDOW_OFFSET_Y, LT("ハイスコア"));
			//  メッセージ
			apdat_.resWindow_.DrawSeb(g, 13, 26, 81);
			g.SetColor(20, 20, 255);
			g.DrawString(LT("最高スコアポイント"), 112, 29, 2);
			apdat_.resWindow_.DrawSeb(g, 11, 48, 82);
			//  ハイスコア
			for (int i = 0; i < 2; i++)
			{
				int vy = i * 22;
				apdat_.DrawBox(g, 14, 135 + vy, 197, 17, false);
				// Row 0 is the money high score in G. Row 1 is the clear-point score in P, from
				// the same slot ProClearPoint writes. A zero or negative value shows the no-record
				// text.
				long value = i == 0 ? apdat_.GetMoneyHighScore() : apdat_.sysSave_.lngs[0];
				if (value <= 0)
				{
					g.SetColor(128, 128, 128);
					g.DrawString(LT("記録がありません"), 112, 138 + vy, 2);
				}
				else
				{
					string head = i == 0 ? LT("最高資金") : LT("ハイスコア");
					string vs = main.AppData.CommaSeparate(value) + (i == 0 ? "G" : "P");
					g.SetColor(255, 255, 102);
					g.DrawStringBold(head, 26, 138 + vy, Graphics.GetColorOfRGB(165, 78, 34));
					g.DrawStringBold(vs, 197, 138 + vy, Graphics.GetColorOfRGB(165, 78, 34), 4);
				}
			}
		}
		#endregion

		public static SubForm CreateContractEndSort(List<object> list)
		{
			var form = new SubForm(TYPE_CONTRACT_END_SORT);
			form.list_ = list;
			return form;
		}

		/// <summary>
		/// On each call, marks the next sponsor's start month as -1 and pushes its contract-end
		/// form, using value1_ as the cursor. The form closes after the last sponsor.
		/// </summary>
		private bool ProContractEndSort()
		{
			if (value1_ < list_.Count)
			{
				var s = (data.Sponsor)list_[value1_];
				s.startMonth_ = -1;
				value1_++;
				return Push(CreateContractEnd(s));
			}
			return Pop();
		}

		private void InitBuildList2()
		{
			ChangeBuildList(0);
		}

		/// <summary>
		/// Mode 1 keeps type 6 and type 7 models whose hotel type is not 7. Mode 2 keeps only type
		/// 7 with hotel type 7, mode 3 only type 8, and any other mode keeps everything. Buildings
		/// are grouped by model instance into rows {model, {count, summed running cost}, lift}.
		/// </summary>
		private void ChangeBuildList(int mode)
		{
			Map map = (Map)apdat_.player_.GetCurrentMap();
			List<object> list = new List<object>();
			for (int i = 0; i < map.buildAll_.Count; i++)
			{
				Building building = map.buildAll_[i];
				ChipModel model = building.GetModel();
				if (mode == 1)
				{
					if (model.type_ == 6)
					{
					}
					else if (model.type_ == 7)
					{
						if (model.buildHotelType_ == 7)
							continue;
					}
					else
						continue;
				}
				else if (mode == 2)
				{
					if (model.type_ != 7)
						continue;
					if (model.buildHotelType_ != 7)
						continue;
				}
				else if (mode == 3)
				{
					if (model.type_ != 8)
						continue;
				}
				bool judge = true;
				for (int k = 0; k < list.Count; k++)
				{
					var os = (object[])list[k];
					ChipModel rowModel = (ChipModel)os[0];
					int[] p = (int[])os[1];
					LiftModel l = (LiftModel)os[2];
					if (model == rowModel)
					{
						p[0]++;
						p[1] += rowModel.GetRunningCost();
						judge = false;
						break;
					}
				}
				if (judge == true)
				{
					list.Add(new object[] { model, new int[] { 1, model.GetRunningCost() }, null });
				}
			}
			// Lifts are listed only on pages 0 and 3. They are grouped by LiftModel into rows
			// whose chip model is null.
			if (mode == 0 || mode == 3)
			{
				for (int k = 0; k < map.liftSet_.Count; k++)
				{
					LiftSet set = map.liftSet_[k];
					bool judge = true;
					for (int i = 0; i < list.Count; i++)
					{
						var os = (object[])list[i];
						ChipModel rowModel = (ChipModel)os[0];
						int[] p = (int[])os[1];
						LiftModel l = (LiftModel)os[2];
						if (set.GetModel() == l)
						{
							p[0]++;
							p[1] += set.GetRunningCost();
							judge = false;
							break;
						}
					}
					if (judge == true)
					{
						list.Add(new object[] { null, new int[] { 1, set.GetRunningCost() }, set.GetModel() });
					}
				}
			}
			Lib.Sort(false, list, (o, t) =>
			{
				var rowA = (object[])o;
				var rowB = (object[])t;
				ChipModel modelA = (ChipModel)rowA[0];
				int[] countsA = (int[])rowA[1];
				LiftModel liftA = (LiftModel)rowA[2];
				ChipModel modelB = (ChipModel)rowB[0];
				int[] countsB = (int[])rowB[1];
				LiftModel liftB = (LiftModel)rowB[2];
				// Chip rows sort by id minus the id offset, and lift rows by 1000 + typeId * EXT +
				// id.
				var ms = modelA != null ? modelA.id_ - apdat_.chipModelIdOffset_ : 1000 + (liftA.typeId_ * LiftModel.EXT) + liftA.id_;
				var mt = modelB != null ? modelB.id_ - apdat_.chipModelIdOffset_ : 1000 + (liftB.typeId_ * LiftModel.EXT) + liftB.id_;
				return ms - mt;
			});
			scrollList_ = new ScrollList(list, 6, 18);
		}

		private bool ProBuildList2()
		{
			// dialog_ is the detail form pushed below. A non-null object_ is a Building, or a
			// LiftSet whose boarding node is used. The camera moves to that cell and the list
			// closes. Any other object leaves the list open.
			if (dialog_ != null)
			{
				object select = dialog_.object_;
				dialog_ = null;
				if (select != null)
				{
					var map = (Map)apdat_.player_.GetCurrentMap();
					int[] p = null;
					if (select is Building)
					{
						var b = (Building)select;
						p = map.GetCellCenter(b.ax_, b.ay_);
					}
					else if (select is LiftSet)
					{
						var l = (LiftSet)select;
						p = map.GetCellCenter(l.GetGetOnNode().ax_, l.GetGetOnNode().ay_);
					}
					if (p == null)
					{
						return true;
					}
					//  移動する
					apdat_.frmGame_.AddCommandCamera(p[0], p[1], 10, true);
					return Pop();
				}
			}
			int oldPage = page_;
			if (canvas_.CheckKeyRepeat(65536) == true)
			{
				//  上
				page_ = (page_ - 1 + BUILD_LIST_PAGE.Length) % BUILD_LIST_PAGE.Length;
			}
			if (canvas_.CheckKeyRepeat(262144) == true)
			{
				//  下
				page_ = (page_ + 1 + BUILD_LIST_PAGE.Length) % BUILD_LIST_PAGE.Length;
			}
			// The rows are rebuilt only when the page actually changes.
			if (oldPage != page_)
			{
				ChangeBuildList(page_);
			}
			scrollList_.Update();
			if (canvas_.CheckKeyPulse(1048576) == true)
			{
				var os = scrollList_.GetSelectItem<object[]>();
				ChipModel chipModel = (ChipModel)os[0];
				int[] p = (int[])os[1];
				LiftModel l = (LiftModel)os[2];
				// A lift row has a null chip model, so the detail form gets its LiftModel instead.
				dialog_ = CreateBuildListPage2(chipModel != null ? chipModel : l);
				return Push(dialog_);
			}
			if (apdat_.IsPushSoftLabel(3) == true)
			{
				return Pop();
			}
			return true;
		}

		private void DrawBuildList2(Graphics g)
		{
			int dy = 4;
			//  画面全体
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("施設一覧 <0>", BUILD_LIST_PAGE[page_]), page_, BUILD_LIST_PAGE.Length);
			// For languages other than Japanese, the smaller font is pushed here and popped at the
			// end.
			if (Jp() == false)
			{
				g.PushFont(11);
			}
			g.SetColor(20, 20, 255);
			g.DrawString(LT("名前"), 17, 25);
			g.DrawString(LT("設置数"), 115, 25);
			g.DrawString(LT("維持費"), 169, 25);
			//  リスト
			int[] wp = apdat_.DrawBox(g, 10, 35 + dy, 203, 113, false);
			scrollList_.DrawScrollBar(g, wp[0] + wp[2] + 2, wp[1], wp[3], true, true);
			scrollList_.DrawList(g, 12, 37 + dy, 1, 37 + dy, 221, 111, DrawBuildListBox, false, false, true);
			//  総合
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString2(StringUtil.Replace(LT("<co=20,20,255>合計</co><0>種類"), "" + scrollList_.list_.Count), 17, 157);
			// The footer total is the sum of the summed running costs of every row on the current
			// page.
			int v = 0;
			for (int i = 0; i < scrollList_.list_.Count; i++)
			{
				var os = (object[])scrollList_.list_[i];
				ChipModel chipModel = (ChipModel)os[0];
				int[] p = (int[])os[1];
				v += p[1];
			}
			g.DrawString(Lib.CommaMoney(v), 205, 157, 4);
			if (Jp() == false)
			{
				g.PopFont();
			}
		}
	}
}
