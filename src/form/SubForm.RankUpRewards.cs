/*
 * Runs several SubForm screens: the achievement list, the building list, the rank-up page, a
 * script-driven game event, the animated reward list, seasonal harvest info and the pumpkin shop.
 * Most screens come as Init/Pro/Draw methods: Init prepares state, Pro handles input once per
 * frame and returns the result of Pop or Push when leaving or opening another form (true
 * otherwise), and Draw renders from the same state. The screens share instance fields such as
 * scrollList_, list_, processStep_, value1_, value2_, tab_, page_ and focus_, whose meaning
 * depends on the active screen. Rewards are granted through Get.Add, and money moves through
 * player_.AddMoney.
 */
using System;
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.ui;
using ext.util;
using main;
using surface;
using data;
using game;
using ext.ui;

namespace form
{
	//==========================================================
	/*
	===========================================================
	SubForm

	===========================================================
	*/
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Counts achieved entries as those with clear_ equal to 0, so 3 such entries out of 10
		/// show "3/10". It draws the list and, when an item is selected, that item's explain_ text
		/// in a strip along the bottom of the screen.
		/// </summary>
		private void _DrawAchieve(kairo.unity.ui.Graphics g, int page = 1, int pageMax = 1)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("実績一覧"), page, pageMax);
			int[] box = apdat_.DrawBox(g, 10, 37, 203, 131, false);
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			int achievedCount = 0;
			for (int i = 0; i < this.scrollList_.list_.Count; i++) {
				Achieve achieve = (Achieve)this.scrollList_.list_[i];
				if (achieve.clear_ == 0) {
					achievedCount++;
				}
			}
			g.PushFont(10);
			// The two values are joined with a tab to fill the <0> and <1> placeholders. The text
			// is placed at the box's right edge x (box[0] + box[2]), 14 pixels above the box's
			// top.
			g.DrawString(LT("<0>/<1>達成", achievedCount + "\t" + this.scrollList_.list_.Count), box[0] + box[2], box[1] - 14, 4);
			g.PopFont();
			this.scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
			this.scrollList_.DrawList(g, 12, 39, 1, 39, 221, 129, new ScrollList.DrawItem(this.DrawListBox), false, false, true);
			if (this.scrollList_.list_.Count <= 0) {
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("実績はありません"), 112f, box[1] + 24, 2);
			}
			// With no selection the bottom explanation strip is skipped entirely.
			Achieve selectItem = this.scrollList_.GetSelectItem<Achieve>();
			if (selectItem == null) {
				return;
			}
			// Moves the origin to a 26-pixel strip at the bottom of the game area. The strip width
			// excludes the side soft area on both sides, so the text drawn at width / 2 is centred
			// in it.
			g.SetOrigin(MyFormBase.view_.GetSideSoftWidth(false), MyFormBase.view_.GetGameHeight() - 26);
			int width = MyFormBase.view_.GetGameWidth() - MyFormBase.view_.GetSideSoftWidth(false) * 2;
			Lib.DrawWide(g, apdat_.resGame_, 14, 0, 0, width);
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString(selectItem.explain_, width / 2, 12 - 5, 2);
		}
		/// <summary>
		/// The SetList gb is created only while it is null, so later calls reuse the same one. A
		/// fresh ScrollList is still built on every call.
		/// </summary>
		private void InitBuildList()
		{
			if (gb == null) {
				gb = new ScrollList.SetList(he);
			}
			this.scrollList_ = new ScrollList(gb, 6, 18, 1, 0);
		}
		private bool ProBuildList()
		{
			this.scrollList_.Update();
			// On the confirm key (1048576), the camera is sent to the centre of the cell of the
			// selected building's parent and the list closes. Soft label 3 closes it without
			// moving the camera.
			if (canvas_.CheckKeyPulse(1048576)) {
				// 選択した施設の中心点を表示する指示
				game.map.Building selectItem = this.scrollList_.GetSelectItem<game.map.Building>();
				int[] cellCenter = selectItem.parent_.GetCellCenter();
				apdat_.frmGame_.AddCommandCamera(cellCenter[0], cellCenter[1], 10, true);
				return Pop();
			} else {
				if (apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}
			return true;
		}
		private void DrawBuildList(kairo.unity.ui.Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("施設一覧"));
			int offsetY = 4;
			g.SetColor(128, 128, 128);
			g.DrawString(LT("名前"), 6 + 8, 6 + 19);
			g.DrawString(LT("人気"), 6 + 8 + 95, 6 + 19);
			g.DrawString(LT("環境"), 6 + 8 + 125, 6 + 19);
			g.DrawString(LT("客数"), 6 + 8 + 163, 6 + 19);
			int[] box = apdat_.DrawBox(g, 10, 35 + offsetY, 203, 113, false);
			this.scrollList_.DrawScrollBar(g, box[0] + box[2], box[1], box[3], true, true);
			this.scrollList_.DrawList(g, 12, 37 + offsetY, 1, 37 + offsetY, 221, 111, new ScrollList.DrawItem(this.DrawListBox), true, false, true);
			// Counts the listed buildings that share the selected building's model id. With three
			// buildings of that id, the footer reads the model name with 3.
			game.map.Building selectItem = this.scrollList_.GetSelectItem<game.map.Building>();
			data.ChipModel model = selectItem.GetModel();
			int sameModelCount = 0;
			for (int i = 0; i < this.scrollList_.list_.Count; i++) {
				if (((game.map.Building)this.scrollList_.list_[i]).GetModel().id_ == model.id_) {
					sameModelCount++;
				}
			}
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("<0>の総数", model.name_), 6 + 6, 6 + 151);
			g.DrawString(LT("", sameModelCount), box[0] + box[2], 6 + 151, 4);
		}
		/// <summary>
		/// Marks the rank page as opened in the player's event flags each time this screen starts.
		/// </summary>
		private void InitRankUp()
		{
			apdat_.player_.EventFlagOn(Player.FLAG_RANK_PAGE_OPEN);
		}
		private bool ProRankUp()
		{
			// A null rank_ means there is no further rank. This form pops itself and then pushes
			// the "cannot rank up" dialog in its place.
			if (apdat_.player_.rank_ == null) {
				Pop();
				return this.Push(MakeDialog(LT("これ以上ランクアップ<br>できません")));
			}
			// Confirm checks in order: the request cost against current money, then every term in
			// index order, stopping at the first failing one with a dialog. Only when both pass is
			// the cost deducted, rank.clear_ set to 0, and find_ set to 0 for each achievement
			// index listed in openAchieve_.
			if (canvas_.CheckKeyPulse(1048576)) {
				data.Rank rank = apdat_.player_.rank_;
				// 申請費用が足りない
				if (apdat_.player_.GetMoney() < rank.requestCost_) {
					return Push(game.Player.CreateLowMoneyDialog(0));
				}
				// 昇格条件未達成
				for (int i = 0; i < rank.GetTermNum(); i++) {
					if (!rank.CheckTerm(i)) {
						return this.Push(SubForm.MakeDialog(LT("条件を満たしていません")));
					}
				}
				// 昇格完了確定
				apdat_.player_.AddMoney(6, -rank.requestCost_);
				rank.clear_ = 0;
				for (int i = 0; i < rank.openAchieve_.Length; i++) {
					apdat_.achieveList_[rank.openAchieve_[i]].find_ = 0;
				}
				return Pop();
			} else {
				if (apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
				// Soft label 67 opens the achievement list on top of this page.
				if (apdat_.IsPushSoftLabel(67)) {
					return Push(new SubForm(TYPE_ACHIEVE));
				}
			}
			return true;
		}
		/// <summary>
		/// Draws nothing when there is no next rank, matching the dialog path in ProRankUp.
		/// </summary>
		private void DrawRankUp(kairo.unity.ui.Graphics g)
		{
			if (apdat_.player_.rank_ == null) {
				return;
			}
			data.Rank rank = apdat_.player_.rank_;
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, kairo.unity.util.StringUtil.Replace(LT("<0>ランクアップ"), apdat_.player_.saveName_));
			apdat_.DrawBox(g, 9, 6 + 19, 209, 113, false);
			apdat_.resWindow_.DrawSeb(g, 6 + 4, 6 + 22, 30, 0);
			for (int j = 0; j < 2; j++) {
				for (int k = 0; k < 3; k++) {
					int x = ((j == 0) ? 38 : 146) + k * 15;
					int y = 27;
					apdat_.resWindow_.DrawSeb(g, x, y, 61, 2 + j);
				}
			}
			g.SetColor(29, 32, 136);
			g.DrawString(LT("昇格条件"), 112, 30, 2);
			// Rank numbers are drawn as id_ + 1 and id_ + 2 around an arrow sprite, so a rank with
			// id_ 0 shows 1 followed by 2.
			apdat_.DrawNumImage(g, 83, rank.id_ + 1, 162, 29 + 21 - 2, 0, 4, null, 1f);
			apdat_.resWindow_.DrawSeb(g, 162 + 5, 29 + 21, 61, 0);
			apdat_.DrawNumImage(g, 83, rank.id_ + 2, 200, 29 + 21 - 2, 0, 4, null, 1f);
			g.SetColor(24, 33, 140);
			g.DrawString(LT("次ランク"), 25, 50);
			// Draws one row per term, 22 pixels apart from y = 72, so term 2 sits at y = 116. Each
			// row shows the term text, the footer with the comma-separated target value in place
			// of its placeholder, and a white checkbox using sprite frame 0 when the term is met
			// and 1 otherwise.
			for (int j = 0; j < rank.GetTermNum(); j++) {
				int termValue = rank.GetTermValue(j);
				bool termCleared = rank.CheckTerm(j);
				int termX = 25;
				int termY = 72 + j * 22;
				g.SetColor(24, 33, 140);
				g.DrawString(rank.GetTerm(j), termX, termY);
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				g.DrawString(kairo.unity.util.StringUtil.Replace(rank.GetTermFooter(j), AppData.CommaSeparate(termValue)), termX + 142, termY, 4);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(135, 139, 145));
				g.DrawRect(termX + 155, termY - 4, 19f, 19f);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.FillRect(termX + 155 + 1, termY - 4 + 1, 18f, 18f);
				apdat_.resWindow_.DrawSeb(g, termX + 155 + 3, termY - 4 + 3, 55, (!termCleared) ? 1 : 0);
			}
			apdat_.DrawBox(g, 9, 6 + 136, 209, 24, false);
			apdat_.resWindow_.DrawSeb(g, 25f, 6 + 139, 61, 1);
			g.SetColor(24, 33, 140);
			g.DrawString(LT("申請費用"), 6 + 46, 6 + 143);
			// The cost is negated when the player cannot afford it, so DrawCommaNum receives a
			// negative value in that case.
			long oldCost = rank.requestCost_;
			if (apdat_.player_.GetMoney() < rank.requestCost_) {
				oldCost = -oldCost;
			}
			Lib.DrawCommaNum(g, oldCost, 201f, 149, 4, 1, 0, 1);
			// The decide button is enabled and highlighted only when CheckAll passes.
			bool canRankUp = rank.CheckAll();
			base.DrawDecideButton(g, LT("ランクアップ"), 112, 175, canRankUp, canRankUp, true, MyFormBase.Click(20, 1, 1));
		}
		/// <summary>
		/// Turns off backAlpha_ for the event screen.
		/// </summary>
		private void InitGameFormEvent()
		{
			backAlpha_ = false;
		}
		private bool ProGameFormEvent()
		{
			// Advances the game form's script once per frame and closes this form as soon as
			// Script returns false.
			if (!MyFormBase.apdat_.frmGame_.Script()) {
				return this.Pop();
			}
			return true;
		}
		private void DrawGameFormEvent(kairo.unity.ui.Graphics g)
		{
		}
		/// <summary>
		/// Both factories build form type 47 with the reward list. The sponsor variant sets mode_
		/// to 1, which only changes the window title in DrawLinkGet.
		/// </summary>
		public static SubForm CreateLinkget(List<int[]> get)
		{
			return new SubForm(47) {
				linkGet_ = get
			};
		}
		private static SubForm CreateSponsorReward(List<int[]> get)
		{
			return new SubForm(47) {
				linkGet_ = get,
				mode_ = 1
			};
		}
		/// <summary>
		/// Converts each event entry to a reward. A wall-door reward (get[0] == 8) whose door type_
		/// is nonzero is granted at once and not shown. Every other reward is queued as {state,
		/// get}, where state is {phase 0, counter 0, delay}.
		/// </summary>
		private void InitLinkGet()
		{
			this.list_ = new List<object>();
			for (int i = 0; i < this.linkGet_.Count; i++) {
				// The delay is taken before the add, so queued entries get 0, 10, 20 and so on.
				// Skipped wall doors do not widen the gap.
				int delay = this.list_.Count * 10;
				int[] get = this.EventToGet(this.linkGet_[i]);
				if (get[0] == 8) {
					data.WallDoor wallDoor = apdat_.wallDoorList_[get[1]];
					if (wallDoor.type_ != 0) {
						Get.Add(get);
						continue;
					}
				}
				this.list_.Add(new int[][] {
					new int[] {
						0,
						0,
						delay
					},
					get
				});
			}
			// The visible list starts empty, and ProLinkGet moves entries into it as their delays
			// run out.
			this.scrollList_ = new ScrollList(new java.util.Vector(), 4, 32, 1, 0);
		}
		/// <summary>
		/// Maps an event code in scr[0] to the matching Get builder, using scr[1] as the id. Code 6
		/// goes through EventData.GetScriptToGet, and any other code returns null.
		/// </summary>
		private int[] EventToGet(int[] scr)
		{
			if (scr[0] == 6) {
				return data.EventData.GetScriptToGet(scr, 0);
			}
			if (scr[0] == 9) {
				return Get.Invention(scr[1]);
			}
			if (scr[0] == 12) {
				return Get.Equip(scr[1]);
			}
			if (scr[0] == 18) {
				return Get.Ad(scr[1]);
			}
			if (scr[0] == 15) {
				return Get.Lift(scr[1]);
			}
			if (scr[0] == 14) {
				return Get.WallDoor(scr[1]);
			}
			return null;
		}
		/// <summary>
		/// Step 0 animates the rewards and step 1 waits for confirmation. Rewards queued here are
		/// granted only in step 1, after the animation has finished.
		/// </summary>
		private bool ProLinkGet()
		{
			if (this.processStep_ == 0) {
				// Pressing confirm during step 0 makes the while loop repeat whole ticks until
				// every entry finishes, completing the animation in one frame. Without it, only
				// one tick runs per call.
				bool skipAll = canvas_.CheckKeyPulse(1048576);
				while (true) {
					// Walks pending entries backwards so RemoveAt does not shift entries not yet
					// visited. An entry with delay 0 becomes -1 and appears on the first tick, and
					// one with delay 10 appears on the tenth.
					for (int i = this.list_.Count - 1; 0 <= i; i--) {
						int[][] entry = (int[][])this.list_[i];
						int[] state = entry[0];
						state[2]--;
						if (0 < state[2]) {
							continue;
						}
						this.scrollList_.list_.Add(entry);
						this.scrollList_.select_ = this.scrollList_.list_.Count - 1;
						this.scrollList_.ResetCamera();
						this.list_.RemoveAt(i);
					}
					// Finished means no entries are pending and every shown entry has reached
					// phase 2. An empty reward list is therefore finished on the first tick.
					bool allDone = this.list_.Count == 0;
					for (int i = 0; i < this.scrollList_.list_.Count; i++) {
						int[][] entry = (int[][])this.scrollList_.list_[i];
						int[] state = entry[0];
						if (state[0] != 2) {
							allDone = false;
						}
						// Phase 0 (slide-in) lasts until the counter exceeds 20, which is 21
						// ticks. Phase 1 plays sound 19 on its first tick and lasts for effect 5's
						// maximum frame count before moving to phase 2.
						if (state[0] == 0) {
							state[1]++;
							if (20 < state[1]) {
								state[1] = 0;
								state[0] = 1;
							}
						} else if (state[0] == 1) {
							if (state[1] == 0) {
								apdat_.PlaySe(19);
							}
							state[1]++;
							if (apdat_.GetEffectMaxFrame(5) - 1 < state[1]) {
								state[1] = 0;
								state[0] = 2;
							}
						}
					}
					if (allDone) {
						this.processStep_ = 1;
						return true;
					}
					if (!skipAll) {
						break;
					}
				}
			}
			else if (this.processStep_ == 1) {
				this.scrollList_.Update();
				// Confirm grants every shown reward in list order and closes the form.
				if (canvas_.CheckKeyPulse(1048576)) {
					for (int i = 0; i < this.scrollList_.list_.Count; i++) {
						int[][] entry = (int[][])this.scrollList_.list_[i];
						int[] get = entry[1];
						Get.Add(get);
					}
					return Pop();
				}
			}
			return true;
		}
		private void DrawLinkGet(kairo.unity.ui.Graphics g)
		{
			// The title depends on mode_: 0 is the rank-up reward, anything else the sponsor
			// reward.
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, (this.mode_ != 0) ? LT("スポンサー報酬") : LT("ランクアップ報酬"));
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 84, 255));
			g.PushFont(11);
			g.DrawString(LT("◆報酬をたくさんもらいました◆"), 112, 6 + 17, 2);
			g.PopFont();
			apdat_.DrawBox(g, 10, 36, 203, 131, false);
			this.scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
			this.scrollList_.DrawList(g, 12, 36 + 1, 10, 36 + 1, 221, 129, new ScrollList.DrawItem(this.DrawLinkGetList), false, true, this.processStep_ == 1);
			if (this.processStep_ == 1) {
				base.DrawDecideButton(g, "OK", 112, 175, true, true, true, MyFormBase.Click(20, 1, 1));
			}
			else {
				// ダイアログが動いていない時も報酬をスキップできるように、ここに書く
				GameView.AddTouch(4);
			}
		}
		/// <summary>
		/// Draws one 199x30 reward row. In phase 0 the row slides in by easing from -199 to 0 over
		/// 20 frames using the counter. Phases 1 and 2 draw a marker sprite at the right, and phase
		/// 1 also draws effect 5 at the counter's frame. The highlight and cursor appear only in
		/// step 1.
		/// </summary>
		private int[] DrawLinkGetList(kairo.unity.ui.Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
		{
			int[][] entry = (int[][])obj;
			int[] state = entry[0];
			int[] scr = entry[1];
			if (select && this.processStep_ == 1) {
				g.SetColor(main.AppData.COLOR_COMMAND_BG);
				g.FillRect(x, y, 199f, 30f);
			}
			if (state[0] == 0) {
				x += kairo.unity.graph.Graph.Easing(-199, 0, 20, state[1], 80);
			}
			else if (state[0] == 1 || state[0] == 2) {
				int effectX = x + 10 + 173;
				int effectY = y + 2 + 14;
				apdat_.resCom_.DrawSeb(g, effectX - 14, effectY - 6, 6);
				if (state[0] == 1) {
					apdat_.DrawEffect(g, effectX, effectY, 5, state[1]);
				}
			}
			string str = Get.DrawIcon(g, x + 10 - 4, y + 2, scr, true);
			g.SetColor(29, 32, 136);
			g.PushFont(11);
			g.DrawString2(str, x + 10 + 34 - 4, y + 15, 32);
			g.PopFont();
			g.SetColor(62, 67, 75);
			g.FillRect(x, y + 31, 199f, 1f);
			if (select && this.processStep_ == 1) {
				apdat_.resCom_.DrawSeb(g, x + 199, y + 15, 2);
			}
			return new int[] {
				199,
				30
			};
		}
		/// <summary>
		/// Creates form type 48 for the given development area.
		/// </summary>
		public static SubForm CreateHarvestInfo(data.DevelopArea area)
		{
			return new SubForm(48) {
				developArea_ = area
			};
		}
		/// <summary>
		/// Sets tab_ and value1_ to the current season together so ProHarvestInfo does not rebuild
		/// the list on its first frame. Each season tab is drawn with frame 1 and black text when
		/// selected, and frame 0 and white text otherwise. The current season's label is shifted 10
		/// pixels right to make room for its season icon.
		/// </summary>
		private void InitHarvestInfo()
		{
			this.value1_ = (this.tab_ = apdat_.GetSeason());
			this.ChangeHarvestInfo(this.tab_);
			this.button_ = new MyFormBase.Button(this, null);
			this.button_.SetArea(delegate(object obj) {
				return apdat_.resWindow_.seb[6].GetBoundingRect();
			});
			this.button_.SetRender(delegate(kairo.unity.ui.Graphics g, float x, float y, object obj) {
				int season = ((int[])obj)[0];
				apdat_.resWindow_.DrawSeb(g, x, y, 6, (this.tab_ != season) ? 0 : 1);
				int buttonWidth = 45;
				int buttonHeight = 24;
				bool isCurrentSeason = season == apdat_.GetSeason();
				g.SetColor((this.tab_ != season) ? kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255) : main.AppData.COLOR_FONT_BLACK);
				g.PushFont(11);
				g.DrawString2(main.AppData.SEASON_LIST[season], x + buttonWidth / 2 + ((!isCurrentSeason) ? 0 : 10), y + buttonHeight / 2 - 2f, 34);
				g.PopFont();
				if (isCurrentSeason) {
					apdat_.resCom_.DrawSeb(g, x + 2f, y + 2f, 41, season);
				}
			});
		}
		/// <summary>
		/// The SetList closure captures season and reads the area's harvest list for that season
		/// each time the list is filled.
		/// </summary>
		private void ChangeHarvestInfo(int season)
		{
			this.scrollList_ = new ScrollList(new ScrollList.SetList(() => {
				List<object> list = new List<object>();
				int[][] harvestListSeason = this.developArea_.GetHarvestListSeason(season);
				for (int i = 0; i < harvestListSeason.Length; i++) {
					list.Add(harvestListSeason[i]);
				}
				return list;
			}), 6, 20, 1, 0);
		}
		private bool ProHarvestInfo()
		{
			// Left or right toggles page_ between 0 and 1: (0 + 1) % 2 = 1 and (1 + 1) % 2 = 0.
			if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144)) {
				this.page_ = (this.page_ + 1) % 2;
			}
			// value2_ remembers the page the list was last built for. Page 0 rebuilds the
			// per-season list for tab_, and page 1 builds the list of all seasons.
			if (this.page_ != this.value2_) {
				this.value2_ = this.page_;
				if (this.page_ == 0) {
					this.ChangeHarvestInfo(this.tab_);
				}
				else {
					this.scrollList_ = new ScrollList(new ScrollList.SetList(() => {
						List<object> list = new List<object>();
						List<int[]> harvestAllSeason = this.developArea_.GetHarvestAllSeason();
						for (int i = 0; i < harvestAllSeason.Count; i++) {
							list.Add(harvestAllSeason[i]);
						}
						return list;
					} ), 6, 20, 1, 0);
				}
			}
			// value1_ remembers the tab last built, so a tab change rebuilds the season list only
			// once.
			if (this.value1_ != this.tab_) {
				this.value1_ = this.tab_;
				this.ChangeHarvestInfo(this.tab_);
			}
			this.scrollList_.Update();
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}
		/// <summary>
		/// Page 0 draws a narrow box beside a column of season buttons, one per SEASON_LIST entry
		/// and 36 pixels apart, each entered with 1703936 ORed with its index. Page 1 uses a wider
		/// box with an extra column showing when each harvest can be obtained.
		/// </summary>
		private void DrawHarvestInfo(kairo.unity.ui.Graphics g)
		{
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("獲得資源情報"), this.page_, 2);
			if (this.page_ == 0) {
				int[] box = apdat_.DrawBox(g, 67, 36, 6 + 139, 6 + 126, false);
				g.SetColor(128, 128, 128);
				g.DrawString(LT("所持数"), box[0] + box[2] - 4, 6 + 17, 4);
				for (int i = 0; i < main.AppData.SEASON_LIST.Length; i++) {
					this.button_.Draw(g, 6 + 8, box[1] + i * 36, MyFormBase.Enter(1703936 | i), new int[] {
						i
					});
				}
				this.scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
				this.scrollList_.DrawList(g, box[0] + 4, box[1] + 8, box[0], box[1] + 2, box[2], box[3] - 4, new ScrollList.DrawItem(this.DrawHarvestInfoBox), false, true, true);
			}
			else {
				int[] box = apdat_.DrawBox(g, 10, 36, 6 + 197, 6 + 126, false);
				g.SetColor(128, 128, 128);
				g.DrawString(LT("所持数"), box[0] + box[2] - 4 - 60, 6 + 17, 4);
				g.DrawString(LT("獲得時期"), box[0] + box[2] - 4, 6 + 17, 4);
				this.scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1], box[3], true, true);
				this.scrollList_.DrawList(g, box[0] + 4, box[1] + 8, box[0], box[1] + 2, box[2], box[3] - 4, new ScrollList.DrawItem(this.DrawHarvestInfoBox), false, true, true);
			}
		}
		/// <summary>
		/// Accepts either a plain harvest id (row width 145) or an int[] of {harvest id, season
		/// flags} (row width 203). Both return a row height of 20. A find_ of 1 is drawn in grey as
		/// not yet obtained, and otherwise the held count is shown.
		/// </summary>
		private int[] DrawHarvestInfoBox(kairo.unity.ui.Graphics g, int x, int y, object obj, bool select, int index, int touchType, int touchValue)
		{
			int width = 145;
			int height = 20;
			if (obj is int) {
				data.Harvest harvest = apdat_.harvestList_[(int)obj];
				harvest.DrawIcon(g, x, y);
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				g.DrawString(harvest.name_, x + height, y + 4);
				g.SetColor((harvest.find_ != 1) ? main.AppData.COLOR_FONT_BLACK : kairo.unity.ui.Graphics.GetColorOfRGB(128, 128, 128));
				g.DrawString((harvest.find_ != 1) ? LT("<0>個", harvest.GetNum()) : LT("未取得"), x + width - 8, y + 4, 4);
			}
			else if (obj is int[]) {
				width = 203;
				int[] harvestEntry = (int[])obj;
				int harvestId = harvestEntry[0];
				int seasonFlags = harvestEntry[1];
				// Rows whose flags include the current season's bit get a pale green background.
				if ((seasonFlags & main.AppData.SEASON_FLAG[apdat_.GetSeason()]) != 0) {
					g.SetColor(200, 255, 200);
					g.FillRect(x + 2 - 2, y + 2 - 2 - 1 + 1, width - 12 + 4, height - 3 + 2 + 1 - 2);
				}
				data.Harvest harvest = apdat_.harvestList_[harvestId];
				harvest.DrawIcon(g, x, y);
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				g.DrawString(harvest.name_, x + height, y + 4 - 1);
				g.SetColor((harvest.find_ != 1) ? main.AppData.COLOR_FONT_BLACK : kairo.unity.ui.Graphics.GetColorOfRGB(128, 128, 128));
				g.DrawString((harvest.find_ != 1) ? LT("<0>個", harvest.GetNum()) : LT("未取得"), x + width - 8 - 60, y + 4 - 1, 4);
				string str = string.Empty;
				// Builds the season column by appending each season's name whose flag bit is set,
				// and a full-width space otherwise, so the names stay in fixed columns.
				for (int i = 0; i < main.AppData.SEASON_LIST.Length; i++) {
					if ((seasonFlags & main.AppData.SEASON_FLAG[i]) != 0) {
						str += main.AppData.SEASON_LIST[i];
					} else {
						str += "　";
					}
				}
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				g.DrawString2(str, x + width - 8, y + 4 - 1, 4);
			}
			return new int[] {
				width,
				height
			};
		}
		/// <summary>
		/// Flattens every pumpkin's lineup into list_. ProPumpkin reads each element as an object[]
		/// whose first item is an int[] of {type, price, arguments}.
		/// </summary>
		private void InitPumpkin()
		{
			this.list_ = new List<object>();
			for (int i = 0; i < MyFormBase.apdat_.pumpkinList_.Length; i++) {
				data.Pumpkin pumpkin = MyFormBase.apdat_.pumpkinList_[i];
				List<object[]> lineupList = pumpkin.GetLineupList();
				for (int j = 0; j < lineupList.Count; j++) {
					this.list_.Add(lineupList[j]);
				}
			}
		}
		/// <summary>
		/// The half-price day is when the player's STATE_PUMPKIN_HALF state is 0.
		/// </summary>
		private bool IsHalfDay()
		{
			return (int)MyFormBase.apdat_.player_.state_[Player.STATE_PUMPKIN_HALF] == 0;
		}
		/// <summary>
		/// Step 0 runs the greeting event once, using the special greeting on a half-price day.
		/// Step 1 handles shopping and step 2 runs the ending event and closes the form.
		/// </summary>
		private bool ProPumpkin()
		{
			if (this.processStep_ == 0) {
				this.processStep_ = 1;
				if (this.IsHalfDay()) {
					MyFormBase.apdat_.eventList_[EventData.EV_PUMPKIN_SPECIAL_GREETING].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
				}
				else {
					MyFormBase.apdat_.eventList_[EventData.EV_PUMPKIN_GREETING].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
				}
				return true;
			}
			if (this.processStep_ == 1) {
				// An empty lineup closes the form directly, without running the ending event.
				if (this.list_.Count <= 0) {
					this.processStep_ = 2;
					return Pop();
				}
				if (canvas_.CheckKeyPulse(65536)) {
					// Focus wraps around: with 5 items, moving up from 0 goes to 4. Up reacts to a
					// single press, while down uses key repeat.
					this.focus_ = (this.focus_ - 1 + this.list_.Count) % this.list_.Count;
				}
				if (canvas_.CheckKeyRepeat(262144)) {
					this.focus_ = (this.focus_ + 1 + this.list_.Count) % this.list_.Count;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					object[] lineup = (object[])this.list_[this.focus_];
					int[] lineupData = (int[])lineup[0];
					int itemType = lineupData[0];
					int price = lineupData[1];
					// Halving uses integer division, so a price of 75 becomes 37.
					if (this.IsHalfDay()) {
						price /= 2;
					}
					// ムギ払えない
					if (MyFormBase.apdat_.player_.GetMoney() < price) {
						return Push(game.Player.CreateLowMoneyDialog(0));
					}
					// The price is paid before the item is built. Item types 0 to 4 map to Get
					// builders, and any other type adds nothing.
					MyFormBase.apdat_.player_.AddMoney(6, -price);
					int[] get = null;
					if (itemType == 0) {
						get = Get.Harvest(lineupData[2], lineupData[3]);
					}
					else if (itemType == 1) {
						get = Get.RallyItem(lineupData[2], lineupData[3]);
					}
					else if (itemType == 2) {
						get = Get.MapChip(lineupData[2], lineupData[3]);
					}
					else if (itemType == 3) {
						get = Get.Equip(lineupData[2]);
					}
					else if (itemType == 4) {
						get = Get.Spot(lineupData[2]);
					}
					if (get != null) {
						Get.Add(get);
					}
					// After removal the focus is clamped to the new last index. Buying the last of
					// 3 items at focus 2 leaves focus 1.
					this.list_.RemoveAt(this.focus_);
					if (this.list_.Count - 1 < this.focus_) {
						this.focus_ = this.list_.Count - 1;
					}
					// value1_ counts purchases. The shop moves to its ending after the fifth
					// purchase or when the lineup runs out, and the buy event runs after every
					// purchase.
					this.value1_++;
					if (5 <= this.value1_ || this.list_.Count <= 0) {
						this.processStep_ = 2;
					}
					MyFormBase.apdat_.eventList_[EventData.EV_PUMPKIN_BUY].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
				} else if (apdat_.IsPushSoftLabel(3)) {
					this.processStep_ = 2;
				}
			}
			else if (this.processStep_ == 2) {
				MyFormBase.apdat_.eventList_[EventData.EV_PUMPKIN_END].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
				return Pop();
			}
			return true;
		}
	}
}
