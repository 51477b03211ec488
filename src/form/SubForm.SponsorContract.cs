/*
 * Runs several modes of the sub-form, each as a per-frame Pro method paired with a Draw method:
 * the end-of-contract sponsor evaluation, the sponsor contract event scene, the resource list, the
 * invention talk dispatch, and the advert fan gain. The Pro methods advance processStep_ and
 * frame_, and the Draw methods read the same fields to decide what to show, so both must agree on
 * step numbers and frame thresholds. Shared fields such as effect_, indexs_, qlist1_ and value1_
 * to value3_ carry per-mode state between them. Control leaves a mode through Push, Pop or a form
 * change, and the result of those calls is returned as the frame result.
 */
using System;
using System.Collections.Generic;
using java.lang;
using java.util;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using surface;
using data;
using main;
using ext.ui;
using ext.util;

namespace form
{

//##############################################################
//# class SubForm
//##############################################################
//==============================================================
/// <summary>
/// サブフォーム
/// </summary>
//==============================================================
    public partial class SubForm : MyFormBase, JRunnable
    {
    	/// <summary>
    	/// Step 0 starts the contract-end event, step 1 waits while the evaluation meter fills,
    	/// step 2 eases friendship from old to new and queues each invention whose marker is
    	/// passed, step 3 animates and announces queued inventions before returning to step 2, and
    	/// step 4 fires friendship events and moves on to SubForm(26).
    	/// </summary>
    	private bool ProContractEnd()
    	{
    		// Read once per frame and shared by every step below.
    		bool touch = canvas_.CheckKeyPulse(1048576);
    		if (processStep_ == 0) {
    			processStep_ = 1;
    			// Step 0 runs only once because the step changes on the same frame the event
    			// starts.
    			apdat_.eventList_[EventData.EV_CONTRACT_END].ExeEvent(2, sponsor_.eventChar_, sponsor_.name_);
    		} else if (processStep_ == 1) {
    			frame_ = frame_ + 1;
    			// Without a touch this moves on at frame 31; a touch skips the rest of the wait.
    			if (30 < frame_ || touch) {
    				frame_ = 0;
    				processStep_ = 2;
    			}
    		} else if (processStep_ == 2) {
    			// A touch jumps to frame 30, so after the increment frame_ is 31, which already
    			// passes the 30 < frame_ check below; with nothing queued, one touch skips the
    			// animation and confirms the results.
    			if (touch) {
    				frame_ = 30;
    			}
    			frame_ = frame_ + 1;
    			// This is the same easing call the draw code uses for the friendship bar, so
    			// inventions unlock as the bar visibly passes their markers.
    			int easing = Graph.Easing(this.sponsor_.oldFriendship_, this.sponsor_.friendship_, 20, this.frame_, 80);
    			int ratio = Lib.GetRatio(easing, this.sponsor_.friendshipMax_);
    			for (int i = 0; i < this.sponsor_.invention_.Length; i++) {
    				// invention_[i][0] is a threshold in the same percent scale as ratio (the draw
    				// code places markers at that percent of the meter); inventions not yet
    				// reached or already used are skipped.
    				if (ratio < this.sponsor_.invention_[i][0] || this.sponsor_.inventionOk_[i] == 0) {
    					continue;
    				}
    				// effect_ must hold one row per invention here; setting [3] to 0 means an
    				// invention is queued only once even though this loop runs every frame.
    				if (this.effect_[i][3] == 0) {
    					continue;
    				}
    				this.effect_[i][3] = 0;
    				this.indexs_.Add(i);
    			}
    			// Any newly queued invention pauses the easing; frame_ is kept so the bar resumes
    			// where it stopped when step 3 hands back.
    			if (0 < this.indexs_.Count) {
    				this.processStep_ = 3;
    			} else if (30 < this.frame_ && touch) {
    				// Reward sizes scale with the evaluation percent, for example donations 2000
    				// at a 40 percent evaluation gives a fee of 800.
    				int friendPointRatio = this.sponsor_.GetFriendPointRatio();
    				int evaluationRatio = Lib.GetRatio(this.sponsor_.evaluation_, this.sponsor_.evaluationMax_);
    				// effect_ is replaced by reward rows for the step 4 draw: [0] kind (0 fee, 1
    				// harvest), [1] amount or harvest id, [2] count, [3] start delay, [4]
    				// animation frame, [5] mark state.
    				this.effect_ = new List<int[]>();
    				List<int[]> rewardList = new List<int[]>();
    				int sponsorFee = this.sponsor_.donations_ * evaluationRatio / 100;
    				// The fee has a floor of 500, so 2000 at a 10 percent evaluation gives 200,
    				// which is raised to 500.
    				if (sponsorFee < 500) {
    					sponsorFee = 500;
    				}
    				this.effect_.Add(new int[]
    				{
    					0,
    					sponsorFee,
    					0,
    					0,
    					0,
    					0
    				});
    				// rewardList holds the same rewards in the layout CreateSponsorReward takes;
    				// the fee row is {6, 0, fee}.
    				rewardList.Add(new int[]
    				{
    					6,
    					0,
    					sponsorFee
    				});
    				for (int i = 0; i < this.sponsor_.harvest_.Length; i++) {
    					int threshold = this.sponsor_.harvest_[i][0];
    					int harvestId = this.sponsor_.harvest_[i][1];
    					int harvestCount = this.sponsor_.harvest_[i][2];
    					// A harvest row is granted when the friendship percent reaches its
    					// threshold; the integer division can drop it, for example 3 items at 30
    					// percent gives 0 and the row is skipped.
    					if (friendPointRatio >= threshold) {
    						harvestCount = harvestCount * evaluationRatio / 100;
    						if (harvestCount > 0) {
    							// The delay is ten times the rows already present, so the first
    							// harvest row gets 10 and the second 20, while the fee row has 0;
    							// the draw code shows a row only once [3] is at most 0.
    							int startDelay = this.effect_.Count * 10;
    							this.effect_.Add(new int[]
    							{
    								1,
    								harvestId,
    								harvestCount,
    								startDelay,
    								0,
    								0
    							});
    							rewardList.Add(new int[]
    							{
    								6,
    								1,
    								harvestId,
    								harvestCount
    							});
    						}
    					}
    				}
    				// The step is set to 4 before the reward form is pushed, so this form
    				// continues at step 4 when control returns to it.
    				this.frame_ = 0;
    				this.processStep_ = 4;
    				return this.Push(SubForm.CreateSponsorReward(rewardList));
    			}
    		} else if (processStep_ == 3) {
    			// With the queue empty, control returns to the easing step.
    			if (this.indexs_.Count <= 0) {
    				this.processStep_ = 2;
    			} else {
    				// Only the head of the queue is animated; its effect_ row doubles as the icon
    				// state, with [0] as the finished flag and [1] as the frame counter.
    				int index = this.indexs_[0];
    				int[] iconState = this.effect_[index];
    				// Clearing inventionOk_ here makes the draw code show the marker as used and
    				// start the rising icon; iconState[1] counts that icon's animation frames.
    				this.sponsor_.inventionOk_[index] = 0;
    				iconState[1]++;
    				if (30 < iconState[1]) {
    					iconState[0] = 1;
    					// The head is removed before the push, so on return the next queued
    					// invention is handled, or step 2 resumes when none are left.
    					this.indexs_.RemoveAt(0);
    					// After 30 frames the icon is marked finished (iconState[0]=1) and the find
    					// dialogue for that invention is pushed.
    					return this.Push(SubForm.CreateFindInvention(apdat_.inventionList_[this.sponsor_.invention_[index][1]], 0, 0));
    				}
    			}
    		} else if (processStep_ == 4) {
    			// Each event whose threshold the friendship percent reaches is started once;
    			// clearing eventOk_ keeps it from firing again.
    			int friendPointRatio = this.sponsor_.GetFriendPointRatio();
    			for (int j = 0; j < this.sponsor_.event_.Length; j++) {
    				if (this.sponsor_.eventOk_[j] != 0) {
    					int[] eventRow = this.sponsor_.event_[j];
    					if (friendPointRatio >= eventRow[0]) {
    						this.sponsor_.eventOk_[j] = 0;
    						apdat_.StartEvent(eventRow[1]);
    					}
    				}
    			}
    			// The second next-sponsor event runs only when the first one's ExeEvent returns
    			// false.
    			if (!apdat_.eventList_[EventData.EV_NEXT_SPONSOR].ExeEvent(Talk.CHAR_NONE, 0, string.Empty)) {
    				apdat_.eventList_[EventData.EV_NEXT_SPONSOR_2].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
    			}
    			// The next form is pushed before this one pops itself, and the Pop result becomes
    			// this frame's result.
    			this.Push(new SubForm(26));
    			return this.Pop();
    		}
    		return true;
    	}
    	
    	private void DrawContractEnd(Graphics g)
    	{
    		// Nothing is drawn while the step 0 event is running.
    		if (processStep_ == 0) {
    			return;
    		}
    		DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("スポンサー評価"));
    		GameView.AddTouch(4);
    		// Steps 1 to 3 show the evaluation and friendship meters; step 4 shows the reward list
    		// instead.
    		if (processStep_ != 4) {
    			apdat_.DrawBox(g, 10, 22, 203, 131, false);
    			apdat_.resWindow_.DrawSeb(g, 10f, 23f, 30, 0);
    			g.SetColor(AppData.COLOR_FONT_BLACK);
    			g.DrawString(sponsor_.name_, 112f, 25f, 2);
    			sponsor_.Draw(g, 58f, 72f, false);
    			g.SetColor(AppData.COLOR_FONT_BLACK);
    			g.DrawString(LT("今期契約の評価"), 141f, 51f, 2);
    			g.PushFont(8);
    			g.SetColor(AppData.COLOR_FONT_BLACK);
    			g.DrawString(LT("評価"), 18f, 78f);
    			g.PopFont();
    			int meterX = 23;
    			int meterY = 97;
    			int meterWidth = 177;
    			int meterHeight = 8;
    			int meterValue = sponsor_.evaluation_;
    			// The evaluation meter counts up from 0 only during step 1 and shows the final
    			// value afterwards.
    			if (processStep_ == 1) {
    				meterValue = Graph.Easing(0, sponsor_.evaluation_, 20, frame_, 80);
    			}
    			DrawSponsorMater(g, meterX, meterY, Lib.GetRatio(meterValue, sponsor_.evaluationMax_), false);
    			apdat_.DrawNumImage(g, 17, meterValue, meterX + meterWidth - 2, meterY + 4, 0, 4, null);
    			g.PushFont(8);
    			g.SetColor(AppData.COLOR_FONT_BLACK);
    			g.DrawString(LT("友好度"), 18f, 110f);
    			g.PopFont();
    			meterX = 23;
    			meterY = 139;
    			meterWidth = 177;
    			meterHeight = 8;
    			meterValue = sponsor_.oldFriendship_;
    			// Friendship shows the old value during step 1 and the eased value during steps 2
    			// and 3, matching the Pro method's unlock check.
    			if (processStep_ == 2 || processStep_ == 3) {
    				meterValue = Graph.Easing(sponsor_.oldFriendship_, sponsor_.friendship_, 20, frame_, 80);
    			}
    			DrawSponsorMater(g, meterX, meterY, Lib.GetRatio(meterValue, sponsor_.friendshipMax_), true);
    			apdat_.DrawNumImage(g, 17, meterValue, meterX + meterWidth - 2, meterY + 4, 0, 4, null);
    			for (int i = 0; i < sponsor_.invention_.Length; i++) {
    				// The marker sits at the threshold percent of the 175-pixel inner width, for
    				// example 40 gives 70 pixels.
    				int markerX = (meterWidth - 2) * sponsor_.invention_[i][0] / 100;
    				// Frame 1 of the marker is used once the invention is spent (inventionOk_ 0),
    				// frame 0 otherwise.
    				apdat_.resWindow_.DrawSeb(g, meterX + markerX, meterY, 47, (sponsor_.inventionOk_[i] == 0) ? 1 : 0);
    				if (processStep_ == 3 && sponsor_.inventionOk_[i] == 0) {
    					int[] iconState = effect_[i];
    					Invention invention = apdat_.inventionList_[sponsor_.invention_[i][1]];
    					if (iconState[0] != 1) {
    						// The icon rises along a curve driven by iconState[1] times 204; it is
    						// hidden once iconState[0] is 1.
    						int riseProgress = 204 * iconState[1];
    						invention.DrawIcon(g, meterX + markerX - 14, meterY - 28 - 4 + Lib.Bezier(0L, -40L, 0L, riseProgress));
    					}
    				}
    			}
    			for (int i = 0; i < sponsor_.event_.Length; i++) {
    				int markerX = (meterWidth - 2) * sponsor_.event_[i][0] / 100;
    				apdat_.resWindow_.DrawSeb(g, meterX + markerX, meterY, 47, (sponsor_.eventOk_[i] == 0) ? 1 : 0);
    			}
    			// The prompt appears on exactly the frames on which step 2 accepts a touch to
    			// finish.
    			if (processStep_ == 2 && 30 < frame_) {
    				apdat_.resCom_.DrawSeb(g, 204f, 165f, 12);
    				return;
    			}
    		} else {
    			// DrawBox returns the box as x, y, width and height, used below for clipping and
    			// alignment.
    			int[] boxRect = apdat_.DrawBox(g, 10, 22, 203, 131, false);
    			apdat_.resWindow_.DrawSeb(g, 10f, 23f, 30, 0);
    			g.SetColor(AppData.COLOR_FONT_BLACK);
    			g.DrawString(LT("報酬内容"), 112f, 25f, 2);
    			for (int i = 0; i < effect_.Count; i++) {
    				int[] rewardRow = effect_[i];
    				// Rows are 20 pixels apart, starting at y 47.
    				int rowY = 37 + i * 20 + 10;
    				int slideX = 0;
    				int numberOffsetX = -20;
    				// Rows whose delay is still above 0 are not drawn.
    				if (0 >= rewardRow[3]) {
    					// While [5] is 0, the row slides in from the left by one box width, eased
    					// by its frame counter [4].
    					if (rewardRow[5] == 0) {
    						slideX = Graph.Easing(-boxRect[2], 0, 20, rewardRow[4], 80);
    					}
    					// The clip keeps the sliding text inside the box.
    					g.SetClip(boxRect[0] + 4, boxRect[1], boxRect[2] - 8, boxRect[3]);
    					if (rewardRow[0] == 0) {
    						g.SetColor(AppData.COLOR_FONT_BLACK);
    						g.DrawString(LT("スポンサー料"), boxRect[0] + 4 + 16 + slideX, rowY);
    						Lib.DrawCommaNum(g, rewardRow[1], boxRect[0] + boxRect[2] - 5 + slideX + numberOffsetX, rowY, 4, 1, 0);
    					} else if (rewardRow[0] == 1) {
    						Harvest harvest = apdat_.harvestList_[rewardRow[1]];
    						int harvestCount = rewardRow[2];
    						g.SetColor(AppData.COLOR_FONT_BLACK);
    						harvest.DrawIcon(g, boxRect[0] + 4 + slideX, rowY - 2);
    						g.DrawString(harvest.name_, boxRect[0] + 4 + 16 + slideX, rowY);
    						apdat_.DrawNumImage(g, 57, ":" + harvestCount, boxRect[0] + boxRect[2] - 5 + slideX + numberOffsetX, rowY, 0, 4);
    					}
    					g.ClearClip();
    					// States 1 and 2 both draw the mark at the right edge; state 1 also plays
    					// an effect driven by [4].
    					if (rewardRow[5] == 1 || rewardRow[5] == 2) {
    						int x = boxRect[0] + boxRect[2] - 10 + 3;
    						int markY = rowY + 10;
    						if (rewardRow[5] == 1) {
    							apdat_.DrawEffect(g, x, markY - 6, 5, rewardRow[4]);
    						}
    						apdat_.resCom_.DrawSeb(g, x - 14, markY - 12, 6);
    					}
    				}
    			}
    			apdat_.resCom_.DrawSeb(g, 204f, 165f, 12);
    		}
    	}
    	
    	/// <summary>
    	/// Draws a 177 by 8 frame in the current colour with a grey gradient inside, then fills
    	/// ratio percent of the 175-pixel inner width, orange for friendship and blue for
    	/// evaluation; for example ratio 50 gives 87 pixels, and ratio 0 draws no fill.
    	/// </summary>
    	private int DrawSponsorMater(Graphics g, int x, int y, int ratio, bool friendship)
    	{
    		int left = x;
    		int top = y;
    		int width = 177;
    		int height = 8;
    		g.FillRect(left, top, width, height);
    		Lib.FillGradationRectV(g, left + 1, top + 1, width - 2, height - 2, Lib.GetColorOfRGB(91, 91, 91), Lib.GetColorOfRGB(63, 63, 63), 2);
    		int fillWidth = (width - 2) * ratio / 100;
    		if (fillWidth > 0) {
    			g.SetColor(friendship ? Graphics.GetColorOfRGB(255, 126, 0) : Graphics.GetColorOfRGB(0, 126, 255));
    			g.FillRect(left + 1, top + 1, fillWidth, height - 2);
    		}
    		return width;
    	}
    	
    	/// <summary>
    	/// Mode 28; sponsor_ must be set here because InitContractEvent reads its name.
    	/// </summary>
    	private static SubForm CreateContractEvent(Sponsor sp)
    	{
    		SubForm subForm = new SubForm(28);
    		subForm.sponsor_ = sp;
    		return subForm;
    	}
    	
    	/// <summary>
    	/// value1_ at 1 means the scene cannot be closed yet and hides the continue prompt.
    	/// </summary>
    	private void InitContractEvent()
    	{
    		evMessage_ = apdat_.evMessageList_[1];
    		resEvent_ = evMessage_.GetResource();
    		text_ = apdat_.Replace(evMessage_.text_, sponsor_.name_);
    		value1_ = 1;
    	}
    	
    	private bool ProContractEvent()
    	{
    		if (frame_ == 0) {
    			// The jingle plays only on the first frame.
    			apdat_.PlayJingle(evMessage_.GetJingleSe());
    		}
    		// A sprite id of -99 in the current frame marks the point from which the scene may be
    		// closed.
    		if (resEvent_.seb[0].GetSprite(frame_, 0)[1] == -99) {
    			value1_ = 0;
    		}
    		bool touch = canvas_.CheckKeyPulse(1048576);
    		frame_++;
    		// At the end of the animation the frame is held on the last one and closing is
    		// allowed.
    		if (resEvent_.seb[0].GetMaxFrame() - 1 < frame_) {
    			frame_ = resEvent_.seb[0].GetMaxFrame() - 1;
    			value1_ = 0;
    		} else if (touch) {
    			frame_ = resEvent_.seb[0].GetMaxFrame() - 1;
    			return true;
    		}
    		// Stays open until closing is allowed and a touch arrives, then pops.
    		return (value1_ != 0 || !touch) || Pop();
    	}
    	
    	private void DrawContractEvent(Graphics g)
    	{
    		DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("イベント"));
    		int[] boxRect = apdat_.DrawBox(g, 10, 31, 203, 131, false);
    		int[][] sprites = resEvent_.seb[0].GetSprites(frame_);
    		Customer customer = sponsor_.GetCustomer();
    		for (int i = 0; i < sprites.Length; i++) {
    			int[] sprite = sprites[i];
    			// sprite[1] picks the image: 0, 1, 4 and 6 come from the event resource, 2 is the
    			// customer's head with its offset, 3 is the body and 5 is the Hisyo jump image;
    			// other ids and negative ids draw nothing.
    			if (0 <= sprite[1]) {
    				int spriteId = sprite[1];
    				Image image = null;
    				int offsetX = 0;
    				int offsetY = 0;
    				if (spriteId == 0 || spriteId == 1 || spriteId == 4 || spriteId == 6) {
    					image = resEvent_.img[spriteId];
    				} else if (spriteId == 2) {
    					image = apdat_.resHead_.img[customer.imgHead_];
    					customer.GetHeadOffset(ref offsetX, ref offsetY, sprite[2], sprite[4], sprite[8]);
    				} else if (spriteId == 3) {
    					image = apdat_.resBody_.img[customer.GetBodyImgID()];
    				} else if (spriteId == 5) {
    					image = Hisyo.GetHisyo().GetJumpImg();
    				}
    				if (image != null) {
    					Lib.DrawSprite(g, image, sprite, boxRect[0] + offsetX, boxRect[1] + offsetY, 1f);
    				}
    			}
    		}
    		apdat_.resWindow_.DrawSeb(g, 10f, 100f, 30, 0);
    		g.SetColor(AppData.COLOR_FONT_BLACK);
    		g.DrawString(sponsor_.name_, 112f, 102f, 2);
    		int boardX = 12;
    		int boardY = 117;
    		int boardWidth = 199;
    		int boardHeight = 44;
    		DrawBoard(g, boardX, boardY, 1, 199);
    		// The text is revealed by a clip growing 3 pixels per frame, fully shown after 15
    		// frames.
    		int visibleHeight = frame_ * 3;
    		if (boardHeight < visibleHeight) {
    			visibleHeight = boardHeight;
    		}
    		g.SetClip(boardX, boardY, boardWidth, visibleHeight);
    		g.SetColor(255, 255, 255);
    		Lib.DrawString2(g, text_, boardX + boardWidth / 2, boardY + boardHeight / 2, 34, 4);
    		// The prompt shows only when ProContractEvent allows closing.
    		if (value1_ == 0) {
    			apdat_.resCom_.DrawSeb(g, boardX + boardWidth - 10, boardY + boardHeight - 10 + 2, 12);
    		}
    		g.ClearClip();
    		GameView.AddTouch(4);
    	}
    	
    	private void InitHarvestList()
    	{
    		// Every harvest is listed, including ones whose find_ is not 0.
    		List<object> list = new List<object>();
    		for (int i = 0; i < apdat_.harvestList_.Length; i++) {
    			list.Add(apdat_.harvestList_[i]);
    		}
    		scrollList_ = new ScrollList(list, 15, 39, 5, 38);
    		button_ = new Button(this, null);
    		button_.SetArea((object obj) => {
    			buttonArea_[0] = 0;
    			buttonArea_[1] = 0;
    			buttonArea_[2] = 34;
    			buttonArea_[3] = 34;
    			return buttonArea_;
    		});
    		// The render receives the object[] {harvest, selected} built in DrawHarvestList;
    		// harvests with find_ 0 get a colour by selection, their icon and their count, others
    		// only a box in COLOR_TABLE[2].
    		button_.SetRender(delegate(Graphics g, float x, float y, object obj) {
    			object[] item = (object[])obj;
    			Harvest harvest = (Harvest)item[0];
    			bool selected = (bool)item[1];
    			if (selected) {
    				DrawSelectBox(g, x, y, 34, 34);
    			}
    			int[] pColor = SubForm.COLOR_TABLE[2];
    			if (harvest.find_ == 0) {
    				pColor = (selected ? SubForm.COLOR_TABLE[0] : SubForm.COLOR_TABLE[1]);
    			}
    			Lib.DrawBox(g, x, y, 34f, 34f, pColor);
    			if (harvest.find_ == 0) {
    				if (harvest.create_.Length > 0) {
    					harvest.DrawIcon(g, x + 9f, y + 9f, 1f, false);
    				} else {
    					harvest.DrawIcon(g, x + 9f, y + 9f);
    				}
    				apdat_.DrawNumImage(g, selected ? 14 : 15, harvest.GetNum(), x + 34f, y + 34f - 10f, 0, 4, null);
    			}
    		});
    	}
    	
    	private bool ProHarvestList()
    	{
    		scrollList_.Update();
    		// Stays open until soft label 3 is pushed, then pops.
    		return (!apdat_.IsPushSoftLabel(3)) || Pop();
    	}
    	
    	private void DrawHarvestList(Graphics g)
    	{
    		// In side mode the window moves up by half of VIEW_Y.
    		DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y + ((!view_.IsSideMode()) ? 0 : (-MapFormBase.VIEW_Y / 2)), LT("資源"));
    		// The origin is raised 6 pixels only for the list and restored before the title is
    		// drawn.
    		g.PushOrigin(g.GetOriginX(), g.GetOriginY() - 6, false);
    		apdat_.DrawBox(g, 10, 30, 203, 143, false);
    		scrollList_.DrawScrollBar(g, 215, 31, 136, true, true);
    		scrollList_.DrawList(g, 20, 51, 16, 47, 193, 120, delegate(Graphics render, int x, int y, object obj, bool select, int index, int touchType, int touchValue) {
    			return button_.DrawScrollList(render, x, y, new int[]
    			{
    				touchType,
    				touchValue
    			}, new object[]
    			{
    				obj,
    				select
    			});
    		}, false, false, true);
    		g.PopOrigin();
    		Harvest harvest = scrollList_.GetSelectItem<Harvest>();
    		g.SetColor(AppData.COLOR_FONT_BLACK);
    		g.PushFont(10);
    		// The title shows the name only for find_ 0; any other value shows the undiscovered
    		// label.
    		g.DrawString((harvest.find_ == 0) ? harvest.name_ : LT("未発見"), 112f, 28f, 2);
    		g.PopFont();
    		// The explanation is skipped only for find_ 1.
    		if (harvest.find_ == 1) {
    			return;
    		}
    		DrawHarvestExplainBox(g, harvest, 173);
    	}
    	
    	private void DrawHarvestExplainBox(Graphics g, Harvest h, int height)
    	{
    		int boxX = 12;
    		// The board starts 2 pixels below the given height, so 173 puts it at y 175, with the
    		// text centred in its 199 by 44 area.
    		int boxY = height + 2;
    		int boxWidth = 199;
    		int boxHeight = 44;
    		DrawBoard(g, boxX, boxY, 0, 199);
    		g.SetColor(255, 255, 255);
    		g.PushFont(9);
    		Lib.DrawString2(g, h.explain_, boxX + (boxWidth >> 1), boxY + (boxHeight >> 1), 34, 3);
    		g.PopFont();
    	}
    	
    	public static SubForm CreateFindInvention(Invention inv, int eventFlag, int eventID = 0)
    	{
    		return _CreateFindInvention(inv, 0, eventFlag, eventID);
    	}
    	
    	public static SubForm CreateStartInvention(Invention inv)
    	{
    		return _CreateFindInvention(inv, 1, 1, -1);
    	}
    	
    	public static SubForm CreateEndInvention(Invention inv)
    	{
    		return _CreateFindInvention(inv, 2, 1, -1);
    	}
    	
    	/// <summary>
    	/// Mode 30; value1_ holds the type (0 find, 1 start, 2 end), value2_ the event flag and
    	/// value3_ the event id.
    	/// </summary>
    	private static SubForm _CreateFindInvention(Invention inv, int type, int eventFlag = 1, int eventID = -1)
    	{
    		SubForm subForm = new SubForm(30);
    		subForm.inv_ = inv;
    		subForm.value1_ = type;
    		subForm.value2_ = eventFlag;
    		subForm.value3_ = eventID;
    		return subForm;
    	}
    	
    	private void InitFindInvention()
    	{
    	}
    	
    	/// <summary>
    	/// Runs once: the find type marks the invention found, then the talk list for the type is
    	/// chosen, and a null list just pops.
    	/// </summary>
    	private bool ProFindInvention()
    	{
    		int[] talkIds = null;
    		if (value1_ == 0) {
    			inv_.find_ = 0;
    		}
    		if (value1_ == 0) {
    			talkIds = inv_.findTalk_;
    		}
    		if (value1_ == 1) {
    			talkIds = inv_.startTalk_;
    		}
    		if (value1_ == 2) {
    			talkIds = inv_.endTalk_;
    		}
    		if (talkIds == null) {
    			return this.Pop();
    		}
    		// One talk form is pushed per id, in list order.
    		for (int i = 0; i < talkIds.Length; i++) {
    			int type = -99;
    			this.Push(MyFormBase.MakeTalkForm(talkIds[i], type, -1, inv_.GetItemName(), null, null));
    		}
    		// Only the find type announces; for example the contract-end call with (0, 0) leaves
    		// value2_ 0 and value3_ 0, so event message 0 is pushed with the invention name, while
    		// any other flag or an id of -1 adds a popup instead.
    		if (value1_ == 0) {
    			if (value2_ == 0 && value3_ != -1) {
    				this.Push(MyFormBase.MakeEvent(apdat_.evMessageList_[value3_], inv_.name_));
    			} else {
    				apdat_.AddPopup(StringUtil.Replace(MyFormBase.LT("<co=20,20,255>発明</co> <0> を発見"), inv_.name_), null);
    			}
    		}
    		return this.Pop();
    	}
    	
    	private void DrawFindInvention(Graphics g)
    	{
    	}
    	
    	/// <summary>
    	/// Mode 31 with an advert; InitAdvertEffect computes the fan gains from it.
    	/// </summary>
    	public static SubForm CreateAdvertEffect(Advert ad)
    	{
    		SubForm subForm = new SubForm(31);
    		subForm.advert_ = ad;
    		return subForm;
    	}
    	
    	/// <summary>
    	/// Mode 31 with gains given directly per fan cell; values may be negative and are applied
    	/// as given.
    	/// </summary>
    	public static SubForm CreateAddFan(int[][] add)
    	{
    		return new SubForm(31)
    		{
    			qlist1_ = add
    		};
    	}
    	
    	/// <summary>
    	/// Mode 31 with neither an advert nor gains, so qlist1_ stays null and the Pro method shows
    	/// the list until soft label 3 is pushed.
    	/// </summary>
    	public static SubForm CreateLookFanList()
    	{
    		SubForm subForm = new SubForm(31);
    		return subForm;
    	}
    	
    	private void InitAdvertEffect()
    	{
    		// value1_ at 1 means no fan count changes; it becomes 0 as soon as any gain is
    		// nonzero.
    		value1_ = 1;
    		if (advert_ != null) {
    			qlist1_ = JTool.MakeArray<int[][]>(new int[]
    			{
    				advert_.age_.Length,
    				advert_.age_[0].Length
    			});
    			// qlist1_ and age_ are indexed with the fan array's indices, so age_ must have at
    			// least the fan array's shape; fan cells at 9999 or above get no new gain.
    			for (int i = 0; i < apdat_.player_.fan_.Length; i++) {
    				for (int j = 0; j < apdat_.player_.fan_[i].Length; j++) {
    					if (9999 > apdat_.player_.fan_[i][j]) {
    						int gain = advert_.effect_ * advert_.age_[i][j] / 10;
    						gain = Lib.GetRatioValue(gain, 80, 120);
    						// Good weather raises the gain by a fifth, for example 50 becomes 60.
    						if (advert_.IsWeatherUp()) {
    							gain = gain * 120 / 100;
    						}
    						if (0 < gain) {
    							int newCount = apdat_.player_.fan_[i][j] + gain;
    							// A gain that would pass effectMax_ shrinks to Random(9) / 3 and
    							// drops to 0 if even that takes the count past 120 percent of
    							// effectMax_; with effectMax_ 1000, a cell at 1200 gets 0 for any
    							// positive gain.
    							if (advert_.effectMax_ < newCount) {
    								gain = Lib.Random(9) / 3;
    								if (advert_.effectMax_ * 120 / 100 < apdat_.player_.fan_[i][j] + gain) {
    									gain = 0;
    								}
    							}
    						}
    						if (gain != 0) {
    							value1_ = 0;
    						}
    						qlist1_[i][j] = gain;
    					}
    				}
    			}
    		}
    		// This second pass also covers gains supplied by CreateAddFan.
    		if (qlist1_ != null) {
    			for (int i = 0; i < qlist1_.Length; i++) {
    				for (int j = 0; j < qlist1_[i].Length; j++) {
    					if (qlist1_[i][j] != 0) {
    						value1_ = 0;
    					}
    				}
    			}
    		}
    	}
    	
    	/// <summary>
    	/// With gains present: step 0 waits 40 frames, step 1 waits 20 more and then applies the
    	/// gains, step 2 waits for a touch, and steps 3 and 4 start fevers and then switch to the
    	/// game form; each step change returns at once, so the new step starts on the next frame.
    	/// </summary>
    	private bool ProAdvertEffect()
    	{
    		if (qlist1_ != null) {
    			bool touch = canvas_.CheckKeyPulse(1048576);
    			if (this.processStep_ == 0) {
    				frame_ = frame_ + 1;
    				if (40 <= frame_ || touch) {
    					if (value1_ == 0) {
    						// The sound plays only when some fan count actually changes.
    						apdat_.PlaySe(18);
    					}
    					frame_ = 0;
    					processStep_ = 1;
    					return true;
    				}
    			} else if (processStep_ == 1) {
    				this.frame_++;
    				if (20 < frame_ || touch) {
    					int totalGain = 0;
    					int num2 = 0;
    					for (int i = 0; i < apdat_.player_.fan_.Length; i++) {
    						for (int j = 0; j < apdat_.player_.fan_[i].Length; j++) {
    							// Counts are clamped to 0 to 9999, for example 5 plus -10 stores
    							// 0.
    							int newCount = apdat_.player_.fan_[i][j] + qlist1_[i][j];
    							if (newCount < 0) {
    								newCount = 0;
    							}
    							if (9999 < newCount) {
    								newCount = 9999;
    							}
    							// Only positive gains add to the experience total, so losses never
    							// reduce it.
    							if (0 < qlist1_[i][j]) {
    								totalGain += qlist1_[i][j];
    							}
    							apdat_.player_.fan_[i][j] = newCount;
    						}
    					}
    					// AddExp's result is kept in value2_ and used below as the number of
    					// fevers to start.
    					value2_ = apdat_.player_.feverExp_.AddExp(totalGain);
    					frame_ = 0;
    					processStep_ = 2;
    					return true;
    				}
    			} else if (processStep_ == 2) {
    				if (touch) {
    					if (advert_ != null) {
    						for (int k = 0; k < advert_.event_.Length; k++) {
    							int[] eventRow = advert_.event_[k];
    							// Advert events fire only for rows whose [0] matches the advert's
    							// exeNum_.
    							if (eventRow[0] == advert_.exeNum_) {
    								apdat_.eventList_[eventRow[1]].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
    							}
    						}
    					}
    					if (0 < value2_) {
    						processStep_ = 3;
    					} else {
    						return Pop();
    					}
    				}
    			} else {
    				if (processStep_ == 3) {
    					processStep_ = 4;
    					for (int i = 0; i < value2_; i++) {
    						apdat_.player_.StartFever();
    					}
    					// The step is set to 4 before the push, so when the event form returns
    					// control this form switches to the game form.
    					return base.Push(MyFormBase.MakeEvent(apdat_.evMessageList_[20], string.Empty));
    				}
    				if (processStep_ == 4) {
    					return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
    				}
    			}
    		} else {
    			// Without gains only soft label 3 is offered, and pushing it pops this form.
    			SetSoftLabel(0, 3);
    			if (apdat_.IsPushSoftLabel(3)) {
    				return Pop();
    			}
    		}
    		return true;
    	}
    	
    	private void DrawAdvertEffect(Graphics g)
    	{
    		_DrawAdvertEffect(g, 1, 1);
    	}
    }
}
