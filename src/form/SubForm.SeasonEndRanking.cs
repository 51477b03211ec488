/*
 * Implements several screens of one partial SubForm: a facility detail panel, a spot dictionary, a
 * talk window, a ranking list and a season-end result sequence. Most screens use a Create factory
 * that sets the screen type and a starting field, an Init method that builds state, a Pro method
 * run each frame, and a Draw method that renders that same state. Pro methods return the result of
 * Push or Pop when they open or close a screen, true to stay on the screen, and in places false.
 * The fields list_, focus_, value1_, value2_, processStep_ and frame_ are shared by every screen
 * but mean different things in each. Global game data is read through MyFormBase.apdat_.
 */
namespace form {
  /**
   * 施設情報
   */
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
    /**
     * 施設情報
     */
		private void DrawLiftDetail(kairo.unity.ui.Graphics g) {
			// value1_ must be a valid index into liftModelList_; value2_ is only passed on to the
			// facility count bar at the end.
			data.LiftModel lift = MyFormBase.apdat_.liftModelList_[value1_];
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT ("施設情報"));
			// The returned array is used as x, y and width, and the name and cost line are drawn
			// 13 pixels above its top edge.
			int[] detailBox = MyFormBase.apdat_.DrawBox (g, 10, 36, 203, 119, false);
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString (lift.name_, detailBox [0] + 4, detailBox [1] - 14 + 1);
			// 維持費
			g.SetColor(main.AppData.COLOR_FONT_BLUE);
			// The label is right-aligned 56 pixels to the left of the cost, and the cost is
			// right-aligned 4 pixels inside the box's right edge; for a box at x 10 with width 203
			// they end at 153 and 209.
			g.DrawString(MyFormBase.LT("維持費"), detailBox[0] + detailBox[2] - 4 - 56, detailBox[1] - 14 + 1, 4);
			ext.util.Lib.DrawMoney(g, lift.buildRunningCost_, detailBox[0] + detailBox[2] - 4, detailBox[1] - 14 + 1, 4, 1);
			// リフト外見
			int lx = detailBox [0] + (detailBox [2] - 90) / 2, ly = detailBox [1] + 4;
			MyFormBase.apdat_.resWindow_.DrawSeb (g, lx, ly, 22);
			lift.Draw (g, lx + 2, ly + 2);
			// 説明
			int[] box = DrawBoard (g, 12, 108, 0, 199);
			g.SetColor(255, 255, 255);
			g.PushFont(11);
			// The explanation text is centred on the midpoint of the board rectangle returned by
			// DrawBoard.
			ext.util.Lib.DrawString2(g, lift.explain_, box[0] + box[2] / 2, box[1] + box[3] / 2, 34, 2);
			g.PopFont();
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString(MyFormBase.LT("速いほど維持費がかかります"), 112, 157, 2);
			// 施設数
			DrawBuildNumBar(g, false, value2_);
		}
	}

  /**
   * スポット辞典
   */
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
    /**
     * スポット辞典
     */
		public static SubForm CreateSpotDictionary(int id) {
			// Only the spot id is stored here; InitSpotDictionary turns it into a position in
			// list_.
			return new SubForm(TYPE_SPOT_DICTIONARY) {
				spotID_ = id
			};
		}

    /**
     * スポット辞典の初期化
     */
		private void InitSpotDictionary() {
			// リストアップ
			list_ = new System.Collections.Generic.List<System.Object>();
			// Each entry of list_ is an object[] of { spot, usable flag, invention list }; the Pro
			// and Draw methods read these three slots by index.
			for (int n = 0; n < MyFormBase.apdat_.spotList_.Length; n++) {
				data.Spot spot = MyFormBase.apdat_.spotList_[n];
				// Spots whose find_ is 1 are left out completely, so they can be neither browsed
				// nor focused.
				if (spot.find_ == 1) {
					continue;
				}
				bool usable = false;
				System.Collections.Generic.List<data.Invention> invList = null;
				// An active spot gets usable = true and a null invention list. An inactive spot
				// starts as usable, and any required chip whose find_ is 1 makes it unusable.
				if (spot.active_) {
					// そのスポットがアクティブならOK
					usable = true;
				} else {
					// そのスポットがアクティブでないなら、必要が発明出来ないかチェックする。
					usable = true;
					// One entry is added per chip row, null when no invention applies, so
					// invList[j] lines up with spot.chips_[j] and with button j in
					// ProSpotDictionary.
					invList = new System.Collections.Generic.List<data.Invention>();
					for (int chipIndex = 0; chipIndex < spot.chips_.Length; chipIndex++) {
						// Element 0 of a chips_ row is the chip model index; element 1, read in
						// the draw code, is the required count.
						data.ChipModel cm = MyFormBase.apdat_.chipModelList_[spot.chips_[chipIndex] [0]];
						data.Invention inv = null;
						if (cm.find_ == 1) {
							usable = false;
							// 発明できるか
							for (int invIndex = 0; invIndex < MyFormBase.apdat_.inventionList_.Length; invIndex++) {
								data.Invention candidateInv = MyFormBase.apdat_.inventionList_[invIndex];
								if (!candidateInv.IsListup()) {
									continue;
								}
								if (candidateInv.CheckCreateChip(cm)) {
									inv = candidateInv;
									break;
								}
							}
						}
						invList.Add(inv);
					}
				}
				// focus_ is the position in list_, not in spotList_, because skipped spots shift
				// later entries forward; if no spot matches, focus_ is left as it was.
				if (spotID_ == spot.id_) {
					focus_ = list_.Count;
				}
				list_.Add(new System.Object[]{ spot, usable, invList });
			}
		}

    /**
     * スポット辞典の進行
     */
		private bool ProSpotDictionary() {
			// An empty dictionary closes itself at once.
			if (list_.Count <= 0) {
				return Pop();
			}
			if (canvas_.CheckKeyRepeat(65536)) {
				// Adding the count keeps the result non-negative: with 5 entries, moving back from
				// 0 gives (0 - 1 + 5) % 5 = 4, and moving forward from 4 gives (4 + 1 + 5) % 5 =
				// 0.
				focus_ = (focus_ - 1 + list_.Count) % list_.Count;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				focus_ = (focus_ + 1 + list_.Count) % list_.Count;
			}
			object[] sl = (object[])list_[focus_];
			data.Spot spot = (data.Spot)sl[0];
			bool usable = (bool)sl[1];
			System.Collections.Generic.List<data.Invention> invList = (System.Collections.Generic.List<data.Invention>)sl[2];
			// Button j stands for chip row j; element 0 of each SPOT_BUTTON row is the key tested
			// here, and element 1 is used for the touch areas in DrawSpotDictionary.
			for (int j = 0; j < SPOT_BUTTON.Length; j++) {
				if (!canvas_.CheckKeyPulse(SPOT_BUTTON [j] [0])) {
					continue;
				}
				// Inventionリストがあるか
				if (ext.util.Lib.CheckLength(invList, j) && invList [j] != null) {
					return Push (CreateInvention (invList [j]));
				}
				// スポットのアクティブによって仕分け
				data.ChipModel cm = spot.GetModel (j);
				// Otherwise a chip with find_ 0 switches to the game form in build mode for that
				// chip at this spot. The loop then carries on, and the method returns true.
				if (cm != null && cm.find_ == 0) {
					MyFormBase.apdat_.frmGame_.BuildMode (cm.id_, spot.id_);
					MyFormBase.apdat_.frmGame_.buildEffectWait_ = 0;
					formMan_.ChangeCurrentForm (MyFormBase.apdat_.frmGame_, false);
				}
			}
			if (MyFormBase.apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

    /**
     * スポット辞典の描画
     */
		private void DrawSpotDictionary(kairo.unity.ui.Graphics g) {
			// The last two arguments pass the focused position and the entry count to the window.
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("施設スポット辞典"), focus_, list_.Count);
			// 選択中のスポットモデル
			object[] sl = (object[])list_[focus_];
			data.Spot spot = (data.Spot)sl[0];
			bool usable = (bool)sl[1];
			System.Collections.Generic.List<data.Invention> invList = (System.Collections.Generic.List<data.Invention>)sl[2];
			// スポット名
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString2(ext.util.Lib.GetEraseTagStr(spot.name_, System.String.Empty), 112, 23, 2);
			// 使用可否
			g.PushFont(10);
			// Usable spots are shown in blue, unusable ones in red.
			g.SetColor(usable ? kairo.unity.ui.Graphics.GetColorOfRGB(23, 102, 174) : kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
			g.DrawString(usable ? MyFormBase.LT("建築可能") : MyFormBase.LT("建築不可"), 206, 25, 4);
			g.PopFont();
			// 必要な建築物
			int[] chipBox = MyFormBase.apdat_.DrawBox (g, 10, 36, 203, 131, false);
			int slotIndex = 0;
			for (int n = 0; n < spot.chips_.Length; n++) {
				int cipID = spot.chips_ [n] [0];
				int cipNum = spot.chips_ [n] [1];
				// One slot is drawn per required count, but slotIndex advances only per chip row, so
				// repeated copies of the same chip share one position and one touch area.
				for (int i = 0; i < cipNum; i++) {
					data.ChipModel cm = MyFormBase.apdat_.chipModelList_ [cipID];
					// Slots are 66 pixels apart starting at x 14, so rows 0, 1 and 2 sit at 14, 80
					// and 146.
					int from_x = 14 + slotIndex * 66, from_y = 60;
					// 名前
					g.SetColor(cm.find_ == 0 ? main.AppData.COLOR_FONT_BLACK : main.AppData.COLOR_FONT_GRAY);
					g.PushFont(9);
					g.DrawString(cm.name_, from_x + 64 / 2, from_y - 17 + 1, 2);
					g.PopFont();
					int[] slotRect = MyFormBase.apdat_.resWindow_.seb [66] .GetSprite (0, 0);
					int slotWidth = slotRect [4], slotHeight = slotRect [5];
					MyFormBase.apdat_.resWindow_.DrawSeb (g, from_x, from_y, 66);
					// The bounding rect is halved to match the 0.5 scale and then centred in a 64
					// by 52 slot; for a halved rect { -10, -20, 30, 40 } this gives posX = from_x
					// + 10 + 17 and posY = from_y + 20 + 6.
					int[] chipRect = cm.GetBoundingRect (1);
					for (int k = 0; k < chipRect.Length; k++) {
						chipRect [k] /= 2;
					}
					int posX = from_x - chipRect [0] + (64 - chipRect [2]) / 2;
					int posY = from_y - chipRect [1] + (52 - chipRect [3]) / 2;
					// 施設描画
					float scale = 0.5f;
					// The scale matrix is pushed and popped around this one draw so later drawing
					// is not scaled.
					g.PushMatrix (kairo.unity.ui.Matrix.Scale (scale, scale, 0, 0));
					cm.Draw (g, posX, posY, 1, 0, 0, -1, -1, scale);
					g.PopMatrix ();
					// Active spots have no invention list, so the research mark only appears on
					// inactive spots, for rows whose button opens an invention in
					// ProSpotDictionary.
					if (invList != null && invList [n] != null) {
						g.SetColor(20, 20, 255);
						g.DrawStringBold(MyFormBase.LT("研究"), from_x + 64 / 2, from_y + 4, kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255), 2);
					}
					// タッチ
					if (ext.util.Lib.CheckLength((object[])SPOT_BUTTON, slotIndex)) {
						AddTouch(g, from_x, from_y, 64, 52, MyFormBase.Click(SPOT_BUTTON [slotIndex] [1], 1, 1));
					}
				}
				slotIndex++;
			}
			// ボード部分
			int[] box = DrawBoard (g, 12, 120, 0, 199);
			// 必要なスコアリスト
			for (int effectIndex = 0; effectIndex < spot.effect_.Length; effectIndex++) {
				int[] effect = spot.effect_ [effectIndex];
				int drawX = box [0] + 32 + effectIndex * ((box [2] - 32) / 2) - 6;
				int drawY = box [1] + 8;
				if (effect [0] == 0) {
					MyFormBase.apdat_.resCom_.DrawSeb(g, drawX, drawY, 40);
					drawX += 18;
					g.SetColor(255, 255, 255);
					g.DrawString(data.Spot.SCR_LIST [effect [0]], drawX, drawY);
					drawX += g.StringWidth(data.Spot.SCR_LIST [effect [0]]) + 2;
					ext.util.Lib.DrawCommaNum(g, effect[1], drawX, drawY + 1, 1, 0, 0);
				} else {
					MyFormBase.apdat_.DrawManageIcon(g, drawX, drawY - 3, 1, false);
					drawX += 18;
					g.SetColor(255, 255, 255);
					g.DrawString(data.Spot.SCR_LIST [effect [0]], drawX, drawY);
					drawX += g.StringWidth(data.Spot.SCR_LIST [effect [0]]) + 2;
					ext.util.Lib.DrawSignNum(g, effect [1], drawX, drawY + 1, 1, 15, 14);
				}
			}
			// 保持確認
			if (spot.active_) {
				g.SetColor(240, 240, 0);
				System.String word = MyFormBase.LT("ホテル内に存在します");
				int wordWidth = g.StringWidth(word);
				g.DrawString(word, box [0] + box [2] / 2, box [1] + 24, 2);
				// The text is centred, so its left edge is found from its width, and the two icons
				// go just outside each end.
				int posX = box [0] + (box [2] - wordWidth) / 2;
				MyFormBase.apdat_.DrawManageIcon(g, posX - 16 - 2, box [1] + 24 - 1, 2, false);
				MyFormBase.apdat_.DrawManageIcon(g, posX + wordWidth, box [1] + 24 - 1, 2, false);
			} else {
				g.SetColor(255, 255, 255);
				g.DrawString(MyFormBase.LT("ホテル内に存在しません"), box [0] + box [2] / 2, box [1] + 24, 2);
			}
			DrawUnderBarText(g, MyFormBase.LT("タッチで建築出来ます"));
		}
	}

  /**
   * 会話
   */
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		/// <summary>
		/// value1_ is used as the index of the current talk entry in the list.
		/// </summary>
		public static SubForm CreateNewTalk(System.Collections.Generic.List<data.Talk.Obj> list) {
			return new SubForm(TYPE_NEW_TALK) {
				talkList_ = list
			};
		}

		private void InitNewTalk() {
		}

		private bool ProNewTalk() {
			// Step 0 shows text and handles input; step 1 counts down value2_ frames before the
			// next talk entry.
			if (processStep_ == 0) {
				data.Talk.Obj talk = talkList_[value1_];
				talk.textLay_.Frame();
				// && binds tighter than ||, so the debug key state counts only when DEBUG_CMD is
				// set.
				if (canvas_.CheckKeyPulse(1048576) || kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
					// A press after the current text has ended moves to the next string; a press
					// before that calls Flush on the layout instead.
					if (talk.textLay_.IsEnd()) {
						talk.textIdx_++;
						if (talk.textIdx_ < talk.textAry_.Length) {
							talk.textLay_.SetText(talk.textAry_ [talk.textIdx_]);
						} else {
							// After the last string, value1_ moves to the next entry and the wait
							// is set to talk.wait_, or to 0 when that is not positive.
							value1_++;
							value2_ = 0;
							if (0 < talk.wait_) {
								value2_ = talk.wait_;
							}
							processStep_ = 1;
							return false;
						}
					} else {
						talk.textLay_.Flush();
					}
				}
			} else if (processStep_ == 1) {
				// The wait ends once value2_ drops below 0, so a wait of 3 lasts four calls (2, 1,
				// 0, -1) and a wait of 0 lasts one.
				value2_--;
				if (value2_ < 0) {
					processStep_ = 0;
					// The form pops once value1_ has gone past the last entry; otherwise the next
					// entry starts in step 0.
					if (talkList_.Count - 1 < value1_) {
						return Pop();
					}
					return false;
				}
			}
			return true;
		}

		private void DrawNewTalk(kairo.unity.ui.Graphics g) {
			// Nothing is drawn during the wait step.
			if (processStep_ != 0) {
				return;
			}
			// ウィンドウ
			int ww = 224, wh = 137;
			data.Talk.Obj talk = talkList_[value1_];
			// The shared wairoWindowMode_ flag is set from the current talk's type on every draw,
			// and the same value is kept locally for the icon choice.
			bool icient = main.AppData.wairoWindowMode_ = (talk.talkType_ == 5);
			MyFormBase.apdat_.DrawWindow(g, ww, wh, 0, WINDOW_OFFSET_Y, MyFormBase.LT("会話ウィンドウ"), true, true, true);
			// アイコン
			if (MyFormBase.apdat_.IsWairoWindowMode() || icient) {
				MyFormBase.apdat_.resWindow_.DrawSeb(g, 7, 22, 89);
			} else {
				MyFormBase.apdat_.resWindow_.DrawSeb(g, 7, 22, 24, talk.boxFrame);
			}
			// テキスト
			talk.textLay_.Draw(g, 19, 31);
			// The end marker is animated and drawn only after the current text has finished.
			if (talk.textLay_.IsEnd()) {
				MyFormBase.apdat_.resCom_.seb [12].Frame();
				MyFormBase.apdat_.resCom_.DrawSeb(g, 212, 124, 12);
			}
			// 名前
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(7, 7, 7));
			System.String name = System.String.Empty;
			// DrawChar fills name through the ref parameter, and the name is then drawn centred
			// under the text.
			talk.DrawChar(g, 200, 130, ref name);
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString(name, ww / 2, 115, 2);
			// 真っ白
			g.SetColor(255, 255, 255);
			g.FillRect(1, wh - 5, ww - 2, 1);
			
			surface.GameView.AddTouch(4);
		}

  }

  /**
   * ランキング一覧
   */
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		/// <summary>
		/// value1_ is the ranking type, used as an index into Ranking.TYPE_LIST and EXPLAIN.
		/// </summary>
		public static SubForm CreateRanking(int type) {
			return new SubForm(TYPE_RANKING) {
				value1_ = type
			};
		}

		private void InitRanking() {
			ChangeRankList(value1_);
		}

		private void ChangeRankList(int type) {
			// The callback builds the list, so the player's entry is appended when their name
			// is missing, then everything is sorted descending by the chosen type.
			scrollList_ = new ext.ui.ScrollList(() => {
				System.Collections.Generic.List<data.Ranking> list = new();
				// The callback's sorted result is also stored in apdat_.rankViewList_.
				list.AddRange(data.Ranking.CopyList(MyFormBase.apdat_.rankingList_));
				data.Ranking myRankInfo = null;
				foreach(data.Ranking rankInfo in list) {
					// The player's row is the first entry whose name equals the player's
					// rankName_.
					if(MyFormBase.apdat_.player_.rankName_ == rankInfo.name_) {
						myRankInfo = rankInfo;
						break;
					}
				}
				if(myRankInfo == null) {
					myRankInfo = data.Ranking.CreateRankData(
							name: MyFormBase.apdat_.player_.rankName_, 
							data: MyFormBase.apdat_.player_.seasonInfo.GetValues(),
							uid: MyFormBase.apdat_.player_.uniqueId_
					);
					list.Add(myRankInfo);
				}
				// List.Sort is not stable, so rows with equal values can appear in any order.
				list.Sort((x, y) => {
					long valX = x.SortValue(type);
					long valY = y.SortValue(type);
					// 大きい方が上
					return valY.CompareTo(valX);
				});
				return MyFormBase.apdat_.rankViewList_ = list;
			}, 7, 16, 1, 0);
			int size = scrollList_.list_.Count;
			for (int i = 0; i < size; i++) {
				// The row whose name matches the player's rank name is the player's own row; the
				// loop leaves select_ on the last such row.
				data.Ranking row = scrollList_.list_[i] as data.Ranking;
				if (row != null && row.name_ == MyFormBase.apdat_.player_.rankName_) {
					scrollList_.select_ = i;
					scrollList_.ResetCamera();
				}
			}
		}

		private bool ProRanking() {
			// A change of type rebuilds the list; with 3 types, moving back from 0 gives (0 - 1 +
			// 3) % 3 = 2.
			int last = value1_;
			if (canvas_.CheckKeyRepeat(65536)) {
				value1_ = (value1_ - 1 + data.Ranking.TYPE_LIST.Length) % data.Ranking.TYPE_LIST.Length;
			}
			if (canvas_.CheckKeyRepeat(262144)) {
				value1_ = (value1_ + 1 + data.Ranking.TYPE_LIST.Length) % data.Ranking.TYPE_LIST.Length;
			}
			if (last != value1_) {
				ChangeRankList(value1_);
			}
			
			scrollList_.Update();

			if (MyFormBase.apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		private void DrawRanking(kairo.unity.ui.Graphics g) {
			// ウィンドウ
			int ww = 224, wh = 173;
			DrawWindow(g, ww, wh, 0, WINDOW_OFFSET_Y, MyFormBase.LT("<0>ランキング", data.Ranking.TYPE_LIST [value1_]), value1_, data.Ranking.TYPE_LIST.Length);
			// 詳細説明
			g.PushFont(11);
			g.SetColor(20, 20, 255);
			g.DrawString(data.Ranking.EXPLAIN[value1_], ww / 2, 25, 2);
			var smallStr = data.Ranking.EXPLAIN[value1_];
			int size = g.StringWidth(smallStr);
			// The two icons sit 8 pixels to the left and right of the centred explanation text.
			data.Ranking.DrawIcon(g, value1_, (ww - size) / 2 - 8, 21);
			data.Ranking.DrawIcon(g, value1_, (ww - size) / 2 + size + 8, 21);
			g.PopFont();
			// ランキングボックス
			int[] listBox = MyFormBase.apdat_.DrawBox (g, 10, 38, 203, 130, false);

			// スクロールバー
			scrollList_.DrawScrollBar (g, listBox[0] + listBox[2] + 2, listBox[1], listBox[3], true);

			// The list area stops 20 pixels above the bottom of the box, leaving room for the
			// player's own row drawn below.
			scrollList_.DrawList (g, listBox [0] + 2, listBox [1] + 2, listBox [0], listBox [1], listBox [2], listBox [3] - 20, new ext.ui.ScrollList.DrawItem (DrawRankingBox));

			int miy = 1;
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.FillRect (listBox [0] + 1, listBox [1] + listBox [3] - 20 + 2, listBox [2] - 2, 1);
			g.SetColor(main.AppData.COLOR_COMMAND_BG);
			g.FillRect (listBox [0] + 1, listBox [1] + listBox [3] - 20 + 1 + 3 + miy, listBox [2] - 2, 12);

			// 自分
			int myIndex = -1;
			// This finds the player's position by the first name match; -1 shows as out of range.
			for (int n = 0; n < scrollList_.list_.Count; n++) {
				data.Ranking row = scrollList_.list_[n] as data.Ranking;
				if (row != null && row.name_ == MyFormBase.apdat_.player_.rankName_) {
					myIndex = n;
					break;
				}
			}
			g.PushFont(11);
			g.SetColor(130, 40, 0);
			System.String mySeasonInfo = main.AppData.CommaSeparate(MyFormBase.apdat_.player_.seasonInfo.GetValue(value1_));
			// Type 0 values get a "G" suffix, here and in each row.
			if(value1_ == 0) {
				mySeasonInfo += "G";
			}
			if (MyFormBase.Jp()) {
				g.DrawString(myIndex < 0 ? MyFormBase.LT("圏外") : MyFormBase.LT("<0>位", (long)(myIndex + 1)), listBox[0] + 2 + 23, wh - 22 + 2 + miy, 4);
			} else {
				g.DrawString(myIndex < 0 ? "--" : System.String.Empty + (myIndex + 1), listBox[0] + 2 + 23 - 8, wh - 22 + 2 + miy, 4);
			}
			g.DrawString(MyFormBase.apdat_.player_.saveName_, listBox[0] + 2 + 105 + 3 + 6, wh - 22 + 2 + miy, 4);
			g.DrawString(mySeasonInfo, listBox[0] + 2 + listBox[2] - 6 - 4, wh - 22 + 2 + miy, 4);
			g.PopFont();
			// 注意
			g.SetOrigin(view_.GetSideSoftWidth(false), view_.GetGameHeight() - 240);
			int width = view_.GetGameWidth() - view_.GetSideSoftWidth(false) * 2;
			ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 214, width);
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString(MyFormBase.LT("シーズン終了時に更新されます"), width / 2, 221, 2);
		}

		/// <summary>
		/// Draws one row for the scroll list and returns its size as { 199, 16 }. A long[] item
		/// always counts as the player's row, with its value taken from element 0 and its name from
		/// saveName_. A Ranking item uses its own name and the value for type value1_.
		/// </summary>
		private int[] DrawRankingBox(kairo.unity.ui.Graphics g, int x, int y, System.Object obj, bool select, int index, int touchType = -1, int touchValue = -1) {
			System.String name = MyFormBase.apdat_.player_.saveName_;
			System.String value = System.String.Empty;
			if (obj is data.Ranking) {
				data.Ranking ri = (data.Ranking)obj;
				name = ri.name_;
				value = main.AppData.CommaSeparate(ri.GetValue(value1_));
			}
			bool mine = obj is long[] || name == MyFormBase.apdat_.player_.rankName_;
			if (obj is long[]) {
				value = main.AppData.CommaSeparate(((long[])obj) [0]);
			}
			if (mine) {// 自分の行
				// 背景
				g.SetColor(main.AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, 199, 13);
			}
			if (value1_ == 0) {
				value += "G";
			}
			g.PushFont(11);
			var col = mine ? kairo.unity.ui.Graphics.GetColorOfRGB(130, 40, 0) : main.AppData.COLOR_FONT_BLACK;
			g.SetColor(col);
			if (MyFormBase.Jp()) {
				g.DrawString(MyFormBase.LT("<0>位", (long)(index + 1)), x + 23, y + 1, 4);
			} else {
				g.DrawString(System.String.Empty + (index + 1), x + 23 - 8, y + 1, 4);
			}
			g.DrawString(name, x + 105 + 4 + 6, y + 1, 4);
			g.DrawString(value, x + 199 - 6, y + 1, 4);
			g.PopFont();

			return new int[]{ 199, 16 };
		}
	}

  /**
   * シーズン終わり
   */
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		private void InitSeasonEnd() {
			// frame_ is lowered by 4 so the fade step runs longer; starting from 0 it counts from
			// -4 and ends past 16, which takes 21 calls.
			frame_ -= 4;
			// リストを作成
			list_ = new System.Collections.Generic.List<System.Object>();
			for (int i = 0; i < data.Ranking.TYPE_SHORT_LIST.Length; i++) {
				// Each row is an int[] of { type index, state, counter }; ProSeasonEnd advances
				// state and counter, and the row drawer reads them.
				list_.Add(new int[]{ i, 0, 0 });
			}
			// シーズンランキングを更新
			MyFormBase.apdat_.player_.UpdateRanking();
			processStep_ = -1;
		}

		private bool ProSeasonEnd() {
			// Steps run in order: -1 fades in the title, 0 opens the window, 1 animates the rows
			// one after another, and 2 waits for input.
			if (processStep_ == -1) {
				frame_++;
				if (16 < frame_) {
					frame_ = 0;
					processStep_ = 0;
				}
			} else if (processStep_ == 0) {
				frame_++;
				if (16 < frame_) {
					processStep_++;
					frame_ = 0;
					value1_ = 0;
				}
			} else if (processStep_ == 1) {
				if (value1_ < list_.Count) {
					int[] scr = (int[])list_[value1_];
					// Per row: state 0 lasts 11 calls while the value counts up, state 1 lasts
					// NUM_ANIME_TABLE.Length calls for the rank animation, and state 2 waits 11
					// calls. The row then moves to state 3 and the next row starts.
					if (scr [1] == 0) {
						scr [2]++;
						if (10 < scr [2]) {
							scr [1] = 1;
							scr [2] = 0;
						}
					} else if (scr [1] == 1) {
						scr [2]++;
						if (game.BuildCommand.NUM_ANIME_TABLE.Length - 1 < scr [2]) {
							scr [1] = 2;
							scr [2] = 0;
						}
					} else if (scr [1] == 2) {
						scr [2]++;
						if (10 < scr [2]) {
							scr [2] = 0;
							scr [1] = 3;
							value1_++;
						}
					}
				} else {
					processStep_ = 2;
				}
			} else if (processStep_ == 2) {
				frame_++;
				// 選択でランキング
				int type = -1;
				// When several keys are pulsed in the same frame, the last check wins, so type 2
				// beats types 1 and 0.
				if (canvas_.CheckKeyPulse(64)) {
					type = 0;
				}
				if (canvas_.CheckKeyPulse(128)) {
					type = 1;
				}
				if (canvas_.CheckKeyPulse(256)) {
					type = 2;
				}
				if (type != -1) {
					return Push(CreateRanking(type));
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					return Pop();
				}
			}
			return true;
		}

		private void DrawSeasonEndTitleBar(kairo.unity.ui.Graphics g, int x, int y, int width) {
			MyFormBase.apdat_.resWindow_.DrawSeb(g, 0, y, 72, 0);
			System.String title = MyFormBase.LT("シーズンリザルトランキング");
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			// The title is drawn twice, a dark copy 1 pixel lower as a shadow and then the light
			// copy on top.
			g.DrawString(title, width / 2, y + 5 - 1 + 1 + 2, 2);
			g.SetColor(246, 255, 242);
			g.DrawString(title, width / 2, y + 5 - 1 + 2, 2);
		}

		private void DrawSeasonEnd(kairo.unity.ui.Graphics g) {
			ext.util.Lib.SetCenterOrigin(g, 232, 180);
			// In side mode the centred origin is moved up by half of VIEW_Y.
			g.SetOrigin(g.GetOriginX(), g.GetOriginY() + (MyFormBase.view_.IsSideMode() ? -MapFormBase.VIEW_Y / 2 : 0));
			if (processStep_ == -1) {
				ext.util.Lib.SetAlpha(g, kairo.unity.graph.Graph.Easing(0, 255, 16, frame_, 0));
				
				DrawSeasonEndTitleBar(g, 0, 0, 232);
				
				MyFormBase.apdat_.resWindow_.DrawSeb(g, 2, 26, 72, 1);
				
				ext.util.Lib.ClearAlpha(g);
			} else if (processStep_ == 0) {
				int y;
				// The window height eases from 0 to 139 during this step.
				int winHeight = kairo.unity.graph.Graph.Easing(0, 139, 10, frame_, 80);// 全ウィンドウ高さ
				
				y = 0;
				DrawSeasonEndTitleBar(g, 0, y, 232);
				
				y += 26;
				if (0 < winHeight) {
					ext.util.Lib.SetAlpha(g, 128);
					g.SetColor(255, 255, 255);
					g.FillRect(2, y, 228, winHeight);
					ext.util.Lib.ClearAlpha(g);
					
					g.SetClip(2, y, 228, winHeight);
					int w = 44;
					for (int j = 0; j < list_.Count; j++) {
						// Each row slides in from 232 pixels to the left, starting 3 frames later
						// than the row above, and is clipped to the opening window.
						DrawSeasonEnd(g, 2 + kairo.unity.graph.Graph.Easing(-232, 0, 10, frame_ - j * 3, 80), y + 2 + j * w, (int[])list_[j]);
					}
					g.ClearClip();
				}
				y += winHeight;
				
				MyFormBase.apdat_.resWindow_.DrawSeb(g, 2, y, 72, 1);
			} else if (1 <= processStep_) {
				DrawSeasonEndTitleBar(g, 0, 0, 232);
				
				int winHeight = 139;// 全ウィンドウ高さ
				ext.util.Lib.SetAlpha(g, 128);
				g.SetColor(255, 255, 255);
				g.FillRect(2, 26, 228, winHeight);
				ext.util.Lib.ClearAlpha(g);
				
				for (int i = 0; i < list_.Count; i++) {
					int x = 2;
					int y = 28 + i * 44;
					DrawSeasonEnd(g, x, y, (int[])list_[i]);

					// Row touch areas are added only in step 2, when ProSeasonEnd checks for
					// input.
					if (processStep_ == 2) {
						int type = 0;
						if (i == 0) {
							type = 6;
						}
						if (i == 1) {
							type = 7;
						}
						if (i == 2) {
							type = 8;
						}
						AddTouch(g, x, y, 226, 46, MyFormBase.Click(type, 1, 1));
					}
				}
				
				MyFormBase.apdat_.resWindow_.DrawSeb(g, 2, 26 + winHeight, 72, 1);
				
				// ボタン
				if (2 <= processStep_) {
					int y = 26 + winHeight + 2;
					y += ext.util.Lib.Bezier(0, 10, 0, 1365 * frame_);

					System.String word = MyFormBase.LT("順位タップでランキング確認");
					var width = g.StringWidth(word);
					MyFormBase.apdat_.resWindow_.DrawSeb(g, ((232 - width) / 2 - 10), y - 6, 71, 0);
					MyFormBase.apdat_.resWindow_.DrawSeb(g, ((232 - width) / 2 + width + 10), y - 6, 71, 1);
					g.SetColor(20, 20, 255);
					g.DrawString(word, 116, y + 3, 2);
					DrawDecideButton(g, MyFormBase.LT("終了"), 116, 26 + winHeight + 2 + 25, true, true, true, null);
				}
			}
		}

		/**
		 * x,yは0基準
		 */
		private void DrawSeasonEnd(kairo.unity.ui.Graphics g, int x, int y, int[] scr) {
      MyFormBase.apdat_.resWindow_.DrawSeb(g, x, y, 70);
      // rnkInd selects the ranking type; state and anime are the row's animation state and counter
      // from ProSeasonEnd.
      int rnkInd = scr[0];
			int state = scr [1];
			int anime = scr[2];
			g.SetColor(255, 255, 255);
			g.DrawStringBold(data.Ranking.TYPE_SHORT_LIST [rnkInd], x + 24, y + 7, kairo.unity.ui.Graphics.GetColorOfRGB(123, 37, 37), 2);
			System.String rankText = "??";
			int xx = x + 66, yy = y + 14;
			int rank = MyFormBase.apdat_.player_.seasonInfo.GetRanking(rnkInd);
			// Ranks at or past the length of rankingList_ become -1 and are shown as out of range;
			// with 100 entries, rank 100 becomes -1.
			if (MyFormBase.apdat_.rankingList_.Length <= rank) {
				rank = -1;
			}
			// In state 0 the rank text stays "??". State 1 shows the rank offset vertically by
			// NUM_ANIME_TABLE, and later states also draw the old-rank sprite when GetSubOldRank
			// is not negative.
			if (state == 1) {
				rankText = rank < 0 ? "--" : System.String.Empty + (rank + 1);
				if (anime < game.BuildCommand.NUM_ANIME_TABLE.Length) {
					yy += game.BuildCommand.NUM_ANIME_TABLE [anime];
				}
			} else if (1 < state) {
				rankText = rank < 0 ? "--" : System.String.Empty + (rank + 1);
				int oldRank = MyFormBase.apdat_.player_.GetSubOldRank(rnkInd);
				if (0 <= oldRank) {
					MyFormBase.apdat_.resWindow_.DrawSeb(g, x + 20, y + 25, 69, oldRank);
				}
			}
			if (1 <= state && rank < 0) {
				DrawSeasonString(g, MyFormBase.LT("圏外"), xx + 4, yy + 4, 2, 14, LF("12,-10,+6"));
			} else if (MyFormBase.Jp()) {
				DrawSeasonString(g, rankText, xx, yy, 2, 14, null);
				DrawSeasonString(g, MyFormBase.LT("位"), x + 77 + 4, y + 23, 2, 14, null);
			} else {
				DrawSeasonString(g, MyFormBase.LT("位"), x + 77 + 4 - 20 + 2, y + 14 - 4, 2, 8, null);
				DrawSeasonString(g, rankText, xx + 12 + 2 + 4, yy + 10 - 4, 2, 14, null);
			}
			// シーズン報酬
			g.PushFont(13);
			System.String yen = "0";
			if (state == 0) {
				// In state 0 the reward counts up from 0 to its final value as anime advances;
				// later states show the final value.
				yen = main.AppData.CommaSeparate(kairo.unity.graph.Graph.Easing(0L, MyFormBase.apdat_.player_.seasonInfo.GetValue(rnkInd), 10L, anime, 80));
			} else {
				yen = main.AppData.CommaSeparate(MyFormBase.apdat_.player_.seasonInfo.GetValue(rnkInd));
			}
			g.SetColor(0, 50, 132);
			// Type 0 values end with "G", and other types end with "pt".
			g.DrawString(yen + ((rnkInd == 0) ? "G" : "pt"), x + 208, y + 24, 4);
			g.PopFont();
			game.Player.SeasonInfo oldSeason = MyFormBase.apdat_.player_.GetOldSeasonInfo();
			g.PushFont(10);// 小文字に戻す
			// Without a previous season the value shows as "--"; with one, the previous rank is
			// appended and shown as out of range when it is past the ranking list length.
			System.String scrstr = MyFormBase.LT("前回<0><1>", (oldSeason == null) ? "--" + "\t" + ((rnkInd == 0) ? "G" : "pt") : main.AppData.CommaSeparate(oldSeason.GetValue(rnkInd)) + "\t" + ((rnkInd == 0) ? "G" : "pt"));
			if (oldSeason != null) {
				int oldRank = oldSeason.GetRanking(rnkInd);
				scrstr += " " + (oldRank < MyFormBase.apdat_.rankingList_.Length ? MyFormBase.LT("<0>位", (long)(oldRank + 1)) : MyFormBase.LT("圏外"));
			}
			g.SetColor(0, 48, 255);
			g.DrawString(LF("9,,+1"), scrstr, x + 208, y + 9, 4);
			g.PopFont();
		}
	}
}
