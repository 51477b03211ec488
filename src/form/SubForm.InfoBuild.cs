/*
 * Implements several SubForm screens: a row drawer for food-creation and harvest lists, the
 * animated harvest-processing result, a five-page player information view, a customer list with a
 * per-customer detail mode, and the build menu. Each screen keeps its state in shared fields such
 * as scrollList_, page_, frame_, tab_ and the generic value1_..value8_, and these fields mean
 * something different on each screen. Most screens have an Init method that builds lists and state
 * and a Pro method called each frame. Pro reads input and returns the result of Push or Pop, or
 * true to stay. A Draw method renders from the same fields.
 */
using System.Collections.Generic;
using ext.ui;
using ext.util;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using game.map;
using main;
using system.form;

using java.lang;

namespace form
{
	using
		ArrayList = java.util.Vector;
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Row drawer passed to a scroll list; it always reports a 199 by 30 row. obj is either an
		/// object[] pair of a ChipModel and its list of object[] entries whose [0] is a Food, or a
		/// Harvest. Any other type draws only the highlight and the separator.
		/// </summary>
		private int[] DrawCreateFoodListBoxDrawListBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			int rowHeight = 30;
			if (select)
			{
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, 199, rowHeight);

				// The selection marker is queued in the delayed paint buffer at the row's right
				// edge, centred vertically, inside a clip widened by 20 pixels.
				g.PushClip(x, y, 199 + 20, rowHeight);
				MyFormBase.view_.AddDelayPaintBuffer(g, MyFormBase.apdat_.resCom_, x + 199, y + rowHeight / 2, 2, -1, -1);
				g.PopClip();
			}
			if (obj is object[])
			{
				object[] pair = (object[])obj;
				ChipModel chipModel = (ChipModel)pair[0];
				List<object> foods = (List<object>)pair[1];
				int iconX = x + 5;
				int iconY = y + 1;
				chipModel.DrawBoxIcon(g, iconX, iconY);
				if (chipModel.CheckCreateFood())
				{
					MyFormBase.apdat_.resWindow_.DrawSeb(g, iconX - 6, iconY - 2, 18);
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(chipModel.name_, iconX + 39, iconY + 8);
				// Counts found foods, and sets hasNew when any food has new_ equal to 0.
				int findCount = 0;
				bool hasNew = false;
				for (int i = 0; i < foods.Count; i++)
				{
					object[] entry = (object[])foods[i];
					if (((Food)entry[0]).IsFind())
					{
						findCount++;
					}
					if (((Food)entry[0]).new_ == 0)
					{
						hasNew = true;
					}
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				// findCount and the total go in as one tab-separated argument for the <0> and <1>
				// slots, so 2 of 5 foods found reads "2/5種".
				g.DrawString(LF(",-2"), LT("<0>/<1>種", "" + findCount + "\t" + foods.Count), 199 - 20, iconY + 8, 2);
				if (hasNew)
				{
					DrawNewMark(g, x + 36, y + 1, true);
				}
			}
			else if (obj is Harvest)
			{
				Harvest harvest = (Harvest)obj;
				int iconX = x + 5;
				int iconY = y + 1;
				g.SetColor(255, 255, 255);
				g.FillRect(iconX, iconY, 28, 28);
				harvest.DrawIcon(g, iconX, iconY);
				if (harvest.CheckCreate(1))
				{
					MyFormBase.apdat_.resWindow_.DrawSeb(g, iconX - 6, iconY - 2, 18);
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				// A harvest that is not yet unlocked has its name raised 7 pixels and its unlock
				// text (line below) lowered 7, so the two lines stack within the row.
				g.DrawString(harvest.name_, iconX + 39, iconY + 8 + ((!harvest.createOk_) ? (-7) : 0));
				if (harvest.createOk_)
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(LT("<0>個", (long)harvest.GetNum()), 199 - 20, iconY + 8, 4);
					// Painting a creatable row resets createNewDelete_ to 0 as a side effect of
					// drawing.
					harvest.createNewDelete_ = 0;
					if (harvest.createNew_ == 0)
					{
						DrawNewMark(g, x + 36, y + 1, true);
					}
				}
				else
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					// The remaining amount is createExp_ minus the player's processMaterialExp_.
					// For example, 500 - 320 shows 180.
					g.DrawString(LT("開発力あと<0>で解禁", (long)(harvest.createExp_ - MyFormBase.apdat_.player_.processMaterialExp_)), 199, iconY + 8 + ((!harvest.createOk_) ? 7 : 0), 4);
				}
			}
			// The separator sits at y + 31, one pixel below the height returned to the list.
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + rowHeight + 1, 199, 1);
			return new int[]
			{
				199,
				rowHeight
			};
		}
		/// <summary>
		/// Builds form type 62. value1_ is the index into harvestList_ of the produced harvest, and
		/// value2_ is the quantity shown with its icon.
		/// </summary>
		private static SubForm CreateHarvestProcessEvent(int id, int num)
		{
			SubForm subForm = new SubForm(62);
			subForm.value1_ = id;
			subForm.value2_ = num;
			return subForm;
		}
		private void InitHarvestProcessEvent()
		{
			this.resEvent_ = EvMessage.GetResource(18);
		}
		private bool ProHarvestProcessEvent()
		{
			// frame_ advances until the animation's last frame, then stays clamped there. value3_
			// then counts frames spent on that last frame: the sound plays when it first reaches
			// 1, and only from then on can the confirm key or soft label 3 close the form.
			this.frame_++;
			if (this.resEvent_.seb[0].GetMaxFrame() - 1 < this.frame_)
			{
				this.frame_ = this.resEvent_.seb[0].GetMaxFrame() - 1;
				this.value3_++;
				if (this.value3_ == 1)
				{
					MyFormBase.apdat_.PlaySe(18);
				}
				if (this.canvas_.CheckKeyPulse(1048576) || MyFormBase.apdat_.IsPushSoftLabel(3))
				{
					return base.Pop();
				}
			}
			return true;
		}
		private void DrawHarvestProcessEvent(Graphics g)
		{
			int[] sprite = this.resEvent_.seb[0].GetSprite(0, 0);
			Lib.SetCenterOrigin(g);
			int baseX = sprite[6];
			int baseY = sprite[7];
			int baseWidth = sprite[4];
			int baseHeight = sprite[5];
			// Shifts the origin by 120 minus the centre of the first frame's base sprite box (x
			// [6], y [7], width [4], height [5]). With x 20 and width 200, the x shift is 120 - 20
			// - 100 = 0.
			g.SetOrigin(g.GetOriginX() + 240 / 2 - sprite[6] - sprite[4] / 2, g.GetOriginY() + 240 / 2 - sprite[7] - sprite[5] / 2);
			int[][] sprites = this.resEvent_.seb[0].GetSprites(this.frame_);
			Harvest harvest = MyFormBase.apdat_.harvestList_[this.value1_];
			bool lastFrame = this.resEvent_.seb[0].GetMaxFrame() - 1 <= this.frame_;
			for (int k = 0; k < sprites.Length; k++)
			{
				sprite = sprites[k];
				// Negative sprite kinds are markers. -100 draws the ingredient icons, -101 the
				// produced harvest and count, and -102 a white full-screen flash. Those three
				// still fall through to the normal sprite draw below; other negative kinds are
				// skipped.
				int kind = sprite[1];
				if (kind == -100)
				{
					int iconWidth = sprite[4];
					// Centres the row of ingredient icons on the marker, using the marker's width
					// as each icon's width. For 3 ingredients at width 20, startX = x + (20 - 60)
					// / 2 = x - 20.
					int totalWidth = harvest.create_.Length * iconWidth;
					int startX = sprite[6] + (sprite[4] - totalWidth) / 2;
					int startY = sprite[7];
					g.PushMatrix(Matrix.Scale(2f, 2f, 0f, 0f));
					for (int l = 0; l < harvest.create_.Length; l++)
					{
						// Each create_ entry's [0] is an index into harvestList_.
						MyFormBase.apdat_.harvestList_[harvest.create_[l][0]].DrawIcon(g, startX + l * iconWidth, startY);
					}
					g.PopMatrix();
				}
				else if (kind == -101)
				{
					float scale = 2f;
					g.PushMatrix(Matrix.Scale(2f, 2f, 0f, 0f));
					int bounce = 0;
					if (lastFrame)
					{
						// On the last frame the count bobs with amplitude 4 pixels, driven by
						// value3_, which grows by one each frame.
						bounce = (int)(4f * Lib.Sin(this.value3_ * 3));
					}
					if (0 < this.value3_)
					{
                      // The effect and its frame are drawn only after the animation has ended.
                      MyFormBase.apdat_.DrawEffect(g, baseX + baseWidth / 2, sprite[7] - 30, 5, this.value3_);
						MyFormBase.apdat_.resCom_.DrawSeb(g, baseX + (baseWidth - 58) / 2, sprite[7] - 30, 6);
					}
					int offsetX = 0;
					int numWidth = Lib.GetNumWidth(this.value2_);
					// When Lib.GetNumWidth returns more than 1, the count moves left by twice that
					// value. A width of 3 gives -6.
					if (1 < numWidth)
					{
						offsetX -= numWidth * 2;
					}
					game.Get.Draw(g, sprite[6] + sprite[4] + offsetX, sprite[7] + bounce, 2, Get.Harvest(harvest.id_, this.value2_), false, false, true, scale);
					g.PopMatrix();
				}
				else if (kind == -102)
				{
					// The top byte of sprite[11] is taken as the flash alpha, so 0x80FFFFFF gives
					// 128. Blending is used only when sprite[10] is 1.
					int alpha = (int)((ulong)(sprite[11] & 4278190080u) >> 24);
					if (sprite[10] == 1)
					{
						g.SetRenderMode(1, alpha, 255 - alpha);
					}
					// Resets the origin so the white fill covers the whole game area despite the
					// shifted origin.
					g.PushOrigin(0, 0, false);
					g.SetColor(255, 255, 255);
					g.FillRect(0, 0, MyFormBase.view_.GetGameWidth(), MyFormBase.view_.GetGameHeight());
					g.PopOrigin();
					if (sprite[10] == 1)
					{
						g.SetRenderMode();
					}
				}
				else if (kind < 0)
				{
					continue;
				}
				Lib.DrawSprite(g, this.resEvent_, sprite, 0f, 0f, 1f);
			}
			// The completion button appears only once the animation has reached its last frame.
			if (0 < this.value3_)
			{
				DrawDecideButton(g, LT("加工完了!!"), baseX + baseWidth / 2, baseY + baseHeight + 4, true, true, true, null);
			}
		}
		private void InitAllInfo()
		{
			this.list_ = new List<object>();
			Map map = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
			// rankNo is the player's index in rankList_, or rankList_.Length when the player has
			// no rank, and is shown one-based. Index 2 shows 3. With no rank and 10 ranks, it
			// shows 11. A rank not found in the list shows 1.
			int rankNo = 0;
			if (MyFormBase.apdat_.player_.rank_ == null)
			{
				rankNo = MyFormBase.apdat_.rankList_.Length;
			}
			else
			{
				for (int i = 0; i < MyFormBase.apdat_.rankList_.Length; i++)
				{
					if (MyFormBase.apdat_.rankList_[i] == MyFormBase.apdat_.player_.rank_)
					{
						rankNo = i;
						break;
					}
				}
			}
			rankNo++;
			// The third argument selects how DrawAllInfoBox renders the value. -1 draws a plain
			// number, 0 or more also draws icon frame 15 with that index, and -2 draws a
			// comma-grouped number.
			this.AddInfo(LT("ランク"), rankNo, -1);
			this.AddInfo(LT("総来客数"), MyFormBase.apdat_.player_.count_[Player.COUNT_TOTAL_GUEST], 21);
			this.AddInfo(LT("月間来客数"), MyFormBase.apdat_.player_.count_[Player.COUNT_MONTH_GUEST], 21);
			this.AddInfo(LT("年間来客数"), MyFormBase.apdat_.player_.count_[Player.COUNT_YEAR_GUEST], 21);
			this.AddInfo(AppData.MANAGE_LIST[0][0], map.popular_, -1);
			this.AddInfo(AppData.MANAGE_LIST[2][0], map.mood_, -1);
			this.AddInfo(AppData.MANAGE_LIST[3][0], map.GetDevelopRatio(), 24);
			this.AddInfo(LT("ｽﾎﾟﾝｻｰ同時契約数"), (int)MyFormBase.apdat_.player_.state_[Player.STATE_CONTRACT], -1);
			this.AddInfo(LT("開拓員数"), (int)MyFormBase.apdat_.player_.state_[Player.STATE_WORKER_NUM], -1);
			this.AddInfo(LT("リフト建築上限"), (int)MyFormBase.apdat_.player_.state_[Player.STATE_LIFT_NUM], -1);
			this.AddInfo(LT("研究数"), EventData.alreadyInventionNum_, -1);
			this.AddInfo(LT("商品開発数"), EventData.alreadyFoodFindNum_, -1);
			this.AddInfo(LT("客発見数"), EventData.alreadyCustomerFindNum_, -1);
			this.AddInfo(LT("大会優勝数"), EventData.alreadyRallyClearNum_, -1);
            // The stored maximum is shown as at least 100.
            int customerMulDif = MyFormBase.apdat_.player_.count_[Player.COUNT_MAX_EXP_MUL];
            if (customerMulDif < 100)
                customerMulDif = 100;

            this.AddInfo(LT("最高経験値倍率"), customerMulDif, -2);
			// One slot per page, indexed by page_. Pages 2 and 3 have no list and are drawn by
			// their own routines.
			this.scrolls_ = new ScrollList[5];
			this.scrolls_[0] = new ScrollList(this.list_, 8, 15, 1, 0);
			this.scrolls_[1] = this.GetAchieveList();
			this.scrolls_[2] = null;
			this.scrolls_[3] = null;
			this.scrolls_[4] = this.GetRaceRecordList();
			this.scrollList_ = this.scrolls_[0];
		}
		private ScrollList GetRaceRecordList()
		{
			// Only rallies whose find_ is 0 are listed.
			List<object> list = new List<object>();
			for (int i = 0; i < MyFormBase.apdat_.rallyDataList_.Length; i++)
			{
				RallyData rallyData = MyFormBase.apdat_.rallyDataList_[i];
				if (rallyData.find_ == 0)
				{
					list.Add(rallyData);
				}
			}
			return new ScrollList(list, 7, 18, 1, 0);
		}
		/// <summary>
		/// Stores {title, value, sign} in the order DrawAllInfoBox unpacks them.
		/// </summary>
		private void AddInfo(string title, int value, int sign = -1)
		{
			this.list_.Add(new object[]
			{
				title,
				value,
				sign
			});
		}
		private bool ProAllInfo()
		{
			if (this.canvas_.CheckKeyRepeat(65536))
			{
				// Pages wrap in both directions. From page 0 this gives (0 - 1 + 5) % 5 = 4.
				this.page_ = (this.page_ - 1 + this.scrolls_.Length) % this.scrolls_.Length;
			}
			if (this.canvas_.CheckKeyRepeat(262144))
			{
				this.page_ = (this.page_ + 1 + this.scrolls_.Length) % this.scrolls_.Length;
			}
			this.scrollList_ = this.scrolls_[this.page_];
			// scrollList_ is null on pages 2 and 3, so no list update runs there.
			if (this.scrollList_ != null)
			{
				this.scrollList_.Update();
			}
			// On page 3 either of these keys toggles value1_ between 0 and 1.
			if (this.page_ == 3)
			{
				if (this.canvas_.CheckKeyRepeat(131072) || this.canvas_.CheckKeyRepeat(524288))
				{
					this.value1_ = (this.value1_ + 1) % 2;
				}
			}
			if (this.canvas_.CheckKeyPulse(2))
			{
				return base.Push(CreateRanking(0));
			}
			if (MyFormBase.apdat_.IsPushSoftLabel(3))
			{
				return base.Pop();
			}
			return true;
		}
		private void DrawAllInfo(Graphics g)
		{
			// Page 0 shows play time, difficulty mode and the info rows built by InitAllInfo.
			if (this.page_ == 0)
			{
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("<0>の情報", MyFormBase.apdat_.player_.saveName_), this.page_, this.scrolls_.Length);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("起動"), 14, 23);
				// The stored count is split as seconds into h:mm:ss. For example, 3725 gives hours
				// 1, minutes (3725 - 3600) / 60 = 2, and seconds 5, so "1:02:05".
				int playSeconds = MyFormBase.apdat_.save_.ints[11];
				int hours = playSeconds / 60 / 60;
				int minutes = (playSeconds - hours * 60 * 60) / 60;
				g.DrawString(hours + ":" + StringUtil.FormatString(string.Empty + minutes, 2, '0') + ":" + StringUtil.FormatString(string.Empty + playSeconds % 60, 2, '0'), 12 + 98, 23, 4);
				// Index 1 of MODE_LIST is shown when the hard flag is set, otherwise index 0.
				g.DrawString2(WairoTicket.MODE_LIST[(MyFormBase.apdat_.player_.CheckEventFlag(Player.FLAG_HARD) ? 1 : 0)], 214, 23, 4);
				int[] box = MyFormBase.apdat_.DrawBox(g, 11, 38, 12 + 191, 40 + 87, false);
				this.scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1], box[3], true, true);
				this.scrollList_.DrawList(g, box[0] + 2, box[1] + 2, box[0] + 2 - 20, box[1] + 2, box[2] - 4 + 20, box[3] - 4, new ScrollList.DrawItem(this.DrawAllInfoBox), false, false, true);
			}
			else if (this.page_ == 1)
			{
				this._DrawAchieve(g, this.page_, this.scrolls_.Length);
			}
			else if (this.page_ == 2)
			{
				this._DrawAdvertEffect(g, this.page_, this.scrolls_.Length);
			}
			else if (this.page_ == 3)
			{
				this._DrawBalanceTable(g, this.page_, this.scrolls_.Length);
			}
			else if (this.page_ == 4)
			{
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("レースレコード"), this.page_, this.scrolls_.Length);
				g.SetColor(20, 20, 255);
				g.DrawString(LT("名前"), 14 + 3, 25);
				g.DrawString(LT("ﾍﾞｽﾄﾀｲﾑ"), 167 - 4, 25);
                int boxOffset = 4;
				int[] recordBox = MyFormBase.apdat_.DrawBox(g, 10, 35 + boxOffset, 12 + 191, 40 + 91, false);
				this.scrollList_.DrawScrollBar(g, recordBox[0] + recordBox[2] + 2, recordBox[1], recordBox[3], true, true);
				// An empty record list shows a message instead of rows.
				if (0 < this.scrollList_.list_.Count)
				{
					this.scrollList_.DrawList(g, 12, 37 + boxOffset, 1, 37 + boxOffset, 221, 40 + 91 - 2, new ScrollList.DrawItem(this.DrawAllInfoRaceRecordBox), false, false, true);
				}
				else
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(LT("レースレコードがありません"), 112, 53, 2);
				}
			}
			// The ranking button is drawn on every page.
			DrawDecideButton(g, LT("ランキング"), 112, 177, true, true, true, MyFormBase.Click(1, 1, 1));
		}
		/// <summary>
		/// Race record row drawer, 199 by 16. A win icon precedes the name, and a negative
		/// clearTime_ shows a no-record text instead of a time.
		/// </summary>
		private int[] DrawAllInfoRaceRecordBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			int rowHeight = 16;
			if (select)
			{
				g.SetColor(AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, 199, rowHeight);
                MyFormBase.view_.AddDelayPaintBuffer(g, MyFormBase.apdat_.resCom_, x + 199, y + rowHeight / 2, 2, -1, -1);
			}
			RallyData rallyData = (RallyData)obj;
			g.SetColor(AppData.COLOR_FONT_BLACK);
			if (rallyData.IsWin())
			{
				MyFormBase.apdat_.DrawStateIcon(g, x + 6 - 4, y + 1, 14);
			}
			g.DrawString(rallyData.name_, x + 6 + 16, y + 1 + 3);
			if (rallyData.clearTime_ < 0L)
			{
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("記録なし"), x + 199 - 12 + 6, y + 4, 4);
			}
			else
			{
				RaceForm.DrawTime(g, rallyData.clearTime_, x + 199 - 12 + 6, y + 4);
			}
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + rowHeight + 1, 199, 1);
			return new int[]
			{
				199,
				rowHeight
			};
		}

        /// <summary>
        /// Info row drawer, 207 by 14, for the {title, value, sign} arrays from AddInfo.
        /// </summary>
        private int[] DrawAllInfoBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			object[] info = (object[])obj;
			string title = (string)info[0];
			int value = (int)info[1];
			int sign = (int)info[2];
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(title, x + 18, y + 3);
            if (sign == -2)
			{
				HumanCustomer.ExpMulObj.DrawCommaNum(g, value, x + 185, y + 6, 4, 17);
			}
			else
			{
				int offsetX = 0;
				// With an icon, the number moves 10 pixels left to make room. For icon 21 outside
				// Japanese text, the icon moves 10 right instead and the number stays put.
				if (0 <= sign)
				{
					offsetX = -10;
					int iconOffsetX = 0;
					int iconOffsetY = 0;
					if (sign == 21)
					{
						iconOffsetY = 1;
						if (!MyFormBase.Jp())
						{
							offsetX = 0;
							iconOffsetX = 10;
						}
					}
					MyFormBase.apdat_.resCom_.DrawSeb(g, x + 185 - 9 + iconOffsetX, y + 4 + iconOffsetY, 15, sign);
				}
				MyFormBase.apdat_.DrawNumImage(g, 15, value, x + 185 + offsetX, y + 4, 0, 4, null, 1f);
			}
			g.SetColor(200, 200, 200);
			g.FillRect(x + 2, y + 14 + 1, 207, 1);
			return new int[]
			{
				207,
				14
			};
		}
		private void InitCustomerList()
		{
			// The list is supplied by a callback, so ScrollList can rebuild it. A customer is
			// listed when noUse_ is nonzero and find_ is not 1.
			this.scrollList_ = new ScrollList(new ScrollList.SetList(() =>
				{
				    var list = new List<object>();
				    for (var num = 0; num < MyFormBase.apdat_.customerList_.Length; num++)
				    {
				        var customer = MyFormBase.apdat_.customerList_[num];
				        if (customer.noUse_ != 0 && customer.find_ != 1)
				        {
				            list.Add(customer);
				        }
				    }
				    return list;
				}), 4, 32, 1, 0);
		}
		private bool ProCustomerList()
		{
			// Step 0 browses the list, and this key only advances customerPage_, wrapping at the
			// page count. Confirm enters step 1, which moves the selection left or right with
			// wrap-around; soft label 3 returns to step 0 and resets the list camera.
			if (this.processStep_ == 0)
			{
				this.scrollList_.Update();
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.customerPage_ = (this.customerPage_ + 1 + SubForm.CUSTOMER_PAGE_LIST.Length) % SubForm.CUSTOMER_PAGE_LIST.Length;
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					this.processStep_ = 1;
				}
				else if (MyFormBase.apdat_.IsPushSoftLabel(3))
				{
					return base.Pop();
				}
			}
			else if (this.processStep_ == 1)
			{
				int count = this.scrollList_.list_.Count;
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.scrollList_.select_ = (this.scrollList_.select_ - 1 + count) % count;
				}
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.scrollList_.select_ = (this.scrollList_.select_ + 1 + count) % count;
				}
				if (MyFormBase.apdat_.IsPushSoftLabel(3))
				{
					this.processStep_ = 0;
					this.scrollList_.ResetCamera();
				}
			}
			return true;
		}
		private void DrawCustomerList(Graphics g)
		{
			if (this.processStep_ == 0)
			{
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("お客一覧"));
				g.SetColor(0, 84, 255);
				g.DrawString(LT("◆<0>にやって来るお客様◆", MyFormBase.apdat_.player_.saveName_), 112, 23, 2);
				MyFormBase.apdat_.DrawBox(g, 10, 36, 203, 131, false);
				this.scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
				this.scrollList_.DrawList(g, 12, 37, 1, 37, 221, 129, new ScrollList.DrawItem(this.DrawListBox), false, false, true);
				DrawDecideButton(g, LT("情報切替"), 112, 175, true, true, true, MyFormBase.Click(16, 1, 1));
			}
			else if (this.processStep_ == 1)
			{
				Customer customer = this.scrollList_.GetSelectItem<Customer>();
				// human_ is rebuilt only when the selected customer changes, so the same
				// HumanCustomer is reused across frames.
				if (this.human_ == null || this.human_.GetModel() != customer)
				{
					this.human_ = new HumanCustomer(customer, 0);
				}
				this._DrawCustomerDetail(g, this.scrollList_.select_, this.scrollList_.list_.Count);
			}
		}
		public static SubForm CreateReturnBuild(object obj)
		{
			// Form type 65 carries obj in object_, which InitBuild2 searches for in each tab to
			// restore the selection.
			return new SubForm(65)
			{
				object_ = obj
			};
		}
		private void ChangeBuildScrollList(BuildTab bTab)
		{
			// Pads the list with nulls to at least showMax_ entries and an even count. Five items
			// with showMax_ 8 become 8, and nine become 10.
			this.scrollList_ = new ScrollList(bTab.content_, bTab.showMax_, 64, bTab.div_, 0);
			int count = this.scrollList_.list_.Count;
			int showMax_ = this.scrollList_.showMax_;
			int div_ = this.scrollList_.div_;
			if (count < showMax_)
			{
				count = showMax_;
			}
			if (count % 2 == 1)
			{
				count++;
			}
			while (this.scrollList_.list_.Count < count)
			{
				this.scrollList_.list_.Add(null);
			}
		}
		private void InitBuild2()
		{
			// One BuildTab per TAB_LIST entry, with command cells added to the first tab only.
			this.ary1_ = new();
			for (int i = 0; i < BuildTab.TAB_LIST.Length; i++)
			{
				this.ary1_.Add(new BuildTab(i));
			}
			BuildTab buildTab = (BuildTab)this.ary1_.FirstElement();
			List<WallDoor> list = new List<WallDoor>();
			List<WallDoor> list2 = new List<WallDoor>();
			this.value5_ = 0;
			this.value6_ = 0;
			if (1 < list.Count)
			{
				buildTab.content_.Add(list);
			}
			if (1 < list2.Count)
			{
				buildTab.content_.Add(list2);
			}
			// Command cells are int[] codes: -2 replace, -1 destroy, -3 develop, -4 billing. -3 is
			// inserted first, so it shifts the position where -4 lands, which is 5 or 6 depending
			// on whether the first-open event has been checked.
			buildTab.content_.Add(new int[]
			{
				-2
			});
			buildTab.content_.Add(new int[]
			{
				-1
			});
			if (MyFormBase.apdat_.player_.CheckEventFlag(Player.FLAG_OPEN_DEVELOP))
			{
				buildTab.content_.Insert(0, new int[]
				{
					-3
				});
			}
			int index = 5;
			if (!MyFormBase.apdat_.eventList_[EventData.EV_FIRST_OPEN_BUILD].CheckEvent())
			{
				index = 6;
			}
			buildTab.content_.Insert(index, new int[]
			{
				-4
			});
			// value4_ records orientation: 0 when wider than tall, otherwise 1. ProBuild2 compares
			// against it.
			this.value4_ = 1;
			if (MyFormBase.view_.GetGameHeight() < MyFormBase.view_.GetGameWidth())
			{
				this.value4_ = 0;
			}
			this.ChangeBuildScrollList(buildTab);
			// When reopened with an object, the first tab whose content contains it becomes
			// current, and its index is selected and scrolled into view.
			if (this.object_ != null)
			{
				for (int j = 0; j < this.ary1_.Size(); j++)
				{
					buildTab = (BuildTab)this.ary1_.ElementAt(j);
					int position = buildTab.content_.IndexOf(this.object_);
					if (Lib.CheckLength<object>(buildTab.content_, position))
					{
						this.value1_ = (this.tab_ = j);
						this.ChangeBuildScrollList(buildTab);
						this.scrollList_.select_ = position;
                        this.scrollList_.ForceUpdateSlipScroll();
						this.scrollList_.Update();
						break;
					}
				}
			}
			this.value7_ = 1;
			this.value8_ = 0;
		}
		private bool ProBuild2()
		{
			// While the first-open event runs, it consumes the frame.
			if (MyFormBase.apdat_.eventList_[EventData.EV_FIRST_OPEN_BUILD].ExeEvent(Talk.CHAR_NONE, 0, string.Empty))
			{
				return true;
			}
			this.frame_++;
			// frame_ counts frames since the tracked selection or tab last changed.
			if (this.value2_ != this.select_ || this.value3_ != this.tab_)
			{
				this.value2_ = this.scrollList_.select_;
				this.value3_ = this.tab_;
				this.frame_ = 0;
			}
			BuildTab buildTab = (BuildTab)this.ary1_.ElementAt(this.tab_);
			int count = buildTab.content_.Count;
			int showMax_ = buildTab.showMax_;
			if (count < showMax_)
			{
				count = showMax_;
			}
			if (count % 2 == 1)
			{
				count++;
			}
			// The selection is saved before Update, so a tab switch happens only when the cursor
			// was already in the edge column. With div_ 2, selection 4 is in column 0 and moves to
			// the previous tab.
			int select_ = this.scrollList_.select_;
			int tab_ = this.tab_;
			this.scrollList_.Update();
			if (this.scrollList_.slipScrollControlKeyState_[2] && select_ % buildTab.div_ == 0)
			{
				this.tab_ = (this.tab_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
				buildTab = (BuildTab)this.ary1_.ElementAt(this.tab_);
			}
			else if (this.scrollList_.slipScrollControlKeyState_[3] && select_ % buildTab.div_ == buildTab.div_ - 1)
			{
				this.tab_ = (this.tab_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
				buildTab = (BuildTab)this.ary1_.ElementAt(this.tab_);
			}
			if (select_ != this.scrollList_.select_ || tab_ != this.tab_ || this.tab_ != this.value1_)
			{
				this.frame_ = 0;
			}
			// A change of orientation also rebuilds the list.
			sbyte orientation = (MyFormBase.view_.GetGameHeight() < MyFormBase.view_.GetGameWidth()) ? (sbyte)0 : (sbyte)1;
			bool orientationChanged = false;
			if (orientation != this.value4_)
			{
				this.value4_ = orientation;
				orientationChanged = true;
			}
			// The list is rebuilt when the tab changed this frame or value1_ no longer matches
			// tab_.
			if (tab_ != this.tab_ || this.tab_ != this.value1_ || orientationChanged)
			{
				this.value1_ = this.tab_;
				this.ChangeBuildScrollList((BuildTab)this.ary1_.ElementAt(this.tab_));
			}
			object selectItem = this.scrollList_.GetSelectItem<object>();
			base.SetSoftLabel(69, 3);
			if (MyFormBase.apdat_.IsPushSoftLabel(69))
			{
				return base.Push(new SubForm(53));
			}
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				// Null padding cells match none of these type tests, so confirming on them does
				// nothing.
				if (selectItem is int[])
				{
					int command = ((int[])selectItem)[0];
					if (command == -1)
					{
						// Commands -1 to -3 put the game form into a mode and switch to it; -4
						// pushes a billing form instead.
						MyFormBase.apdat_.frmGame_.DestructMode(0);
						MyFormBase.apdat_.frmGame_.buildEffectWait_ = 0;
						this.formMan_.ChangeCurrentForm(MyFormBase.apdat_.frmGame_, false);
					}
					else if (command == -2)
					{
						MyFormBase.apdat_.frmGame_.ReplaceMode(null);
						this.formMan_.ChangeCurrentForm(MyFormBase.apdat_.frmGame_, false);
					}
					else if (command == -3)
					{
						MyFormBase.apdat_.RemoveAllPopup();
						MyFormBase.apdat_.AddPopup(LT("ｹﾞﾚﾝﾃﾞの<co=70,200,60>緑枠</co>をタッチで開拓"), null);
						MyFormBase.apdat_.frmGame_.DevelopMode();
						this.formMan_.ChangeCurrentForm(MyFormBase.apdat_.frmGame_, false);
					}
					else if (command == -4)
					{
						return base.Push(new BillingForm(5));
					}
				}
				else
				{
					if (selectItem is ChipModel)
					{
						ChipModel chipModel = (ChipModel)selectItem;
						// Building starts only when GetNoBuildReason returns 0; otherwise the menu
						// stays open.
						if (chipModel.GetNoBuildReason() == 0)
						{
							MyFormBase.apdat_.frmGame_.BuildMode(chipModel.id_, -1);
							MyFormBase.apdat_.frmGame_.buildEffectWait_ = 0;
							this.formMan_.ChangeCurrentForm(MyFormBase.apdat_.frmGame_, false);
						}
						return true;
					}
					if (selectItem is LiftModel)
					{
						// A lift needs money of at least buildCost_ and at least one remaining
						// lift slot. If either check fails, the menu stays open.
						if (MyFormBase.apdat_.player_.GetMoney() < ((LiftModel)selectItem).buildCost_)
						{
							return true;
						}
						if (MyFormBase.apdat_.player_.GetBuildLiftNum() <= 0)
						{
							return true;
						}
						MyFormBase.apdat_.frmGame_.BuildLiftMode((LiftModel)selectItem);
						this.formMan_.ChangeCurrentForm(MyFormBase.apdat_.frmGame_, false);
						MyFormBase.apdat_.eventList_[EventData.EV_FIRST_BUILD_LIFT].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
					}
				}
			}
			else if (MyFormBase.apdat_.IsPushSoftLabel(3))
			{
				return base.Pop();
			}
			return true;
		}
	}
}
