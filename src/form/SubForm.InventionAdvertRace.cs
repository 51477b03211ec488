/*
 * Draws list rows and runs the invention-result, advert and race dialogs of the multi-page sub
 * form. DrawListBox is passed to ScrollList.DrawList as the row painter: it picks a layout by the
 * runtime type of each item and returns the row size. Each dialog has an Init, Pro and Draw
 * routine that share frame_, processStep_, scrollList_, select_ and inv_, rally_ or customer_ on
 * the form. The Pro routines return a bool and move between dialogs with Push and Pop, and some
 * steps advance processStep_ before pushing. ProInventionEnd chains the slide-in notice, the bonus
 * result or hotel extension form, the end form and a harvest event.
 */
using game.map;
using ext;
using ext.ui;
using ext.util;
using kairo.unity.form;
using kairo.unity.ui;
using main;
using surface;
using data;
using game;
using kairo.unity.util;
using kairo.unity.graph;

namespace form {

/*
 * サブフォーム
 * ・複数ページで１つのダイアログを構成したいとき
 */
public partial class SubForm : MyFormBase, java.lang.JRunnable {

	/// <summary>
	/// Paints one row at (x, y) and returns {width, height}: width is fixed at 199, height is 30,
	/// or 16 for a Building. Drawing any BaseData row resets its newDelete_ to 0, which
	/// FinishInvention later reads to clear the new mark.
	/// </summary>
	int[] DrawListBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1) {
		const int w		= 199;
		int h			= 30;

		if(obj is Building) {
			h			= 16;
		}

		// Achieve rows are left out here and draw their own marker after the grey cleared fill,
		// which would otherwise paint over this highlight. The clip is 219 wide, 20 px past the
		// row, so the marker drawn at the right edge x + w fits.
		if(select && !(obj is Achieve)) {
			g.SetColor(AppData.COLOR_COMMAND_BG);
			g.FillRect(x, y, w, h);
			g.PushClip(x, y, 219, h);
			MyFormBase.view_.AddDelayPaintBuffer(g, apdat_.resCom_, x + w, y + h / 2, 2, -1, -1);
			g.PopClip();
		}

		if(obj is BaseData) {
			((BaseData)obj).newDelete_ = 0;
		}

		if(obj is Invention) {
			Invention inv = (Invention)obj;
			inv.DrawBox(g, x + 5, y + 1);

			// new_ == 0 means the item still shows the new mark.
			if(inv.new_ == 0) {
				DrawNewMark(g, x + 36, y + 1, true);
			}

			g.SetColor(AppData.COLOR_FONT_BLACK);
			// The name moves up 6 px while the invention runs, leaving room for the progress meter
			// at y + 18.
			g.DrawString(inv.name_, x + 44, y + 10 + (inv.IsExe() ? -6 : 0));

			if(inv.IsExe()) {
				ext.util.Lib.DrawMater(g, 49, x + 44, y + 18, inv.GetExeRatio(), null);
			} else if(!inv.CheckRank()) {
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.PushFont(8);
				g.DrawString(inv.GetRankText(), x + w - 8, y + h / 2, 36);
				g.PopFont();
			}
		} else if(obj is Advert) {
			Advert advert = (Advert)obj;
			advert.Draw(g, x + 5, y + 1);

			if(advert.new_ == 0) {
				DrawNewMark(g, x + 36, y + 1, true);
			}

			g.SetColor(AppData.COLOR_FONT_BLACK);
			// The name shifts 18 px right when the new mark occupies the slot before it.
			g.DrawString(advert.name_, x + 42 + (advert.new_ == 0 ? 18 : 0), y + 3);

			g.PushFont(10);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("/効果UP"), x + w - 20, y + 3 + 1, 4);
			g.PopFont();

			g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
			apdat_.resCom_.DrawSeb(g, x + w - 16, y + 2, 93, advert.weather_);
			g.PopMatrix();

			// Red when the player cannot pay. ProAdvert uses the same money-below-cost test to
			// open the low-money dialog.
			g.SetColor(apdat_.player_.GetMoney() < advert.cost_ ? Graphics.GetColorOfRGB(255, 0, 0) : AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("費用"), x + 124 - 10 - 10, y + 20 - 2);
			g.DrawString(ext.util.Lib.CommaMoney(advert.cost_), x + 194, y + 20 - 2, 4);
		} else if(obj is RallyData) {
			RallyData rally = (RallyData)obj;
			// Integer division picks the frame: difficulty 12 gives frame 2.
			apdat_.resWindow_.DrawSeb(g, x + 11, y + 6, 29, rally.GetDifficult() / 5);

			if(rally.new_ == 0) {
				DrawNewMark(g, x + 1, y + 1, true);
			}

			if(rally.infinite_ == 0) {
				// Shifted 20 px right when the new mark is drawn in the same corner.
				apdat_.resCom_.DrawSeb(g, x + 1 + (rally.new_ == 0 ? 20 : 0), y + 1, 62);
			}

			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(rally.name_, x + 44, y + 10);
		} else if(obj is Customer) {
			Customer cust = (Customer)obj;
			apdat_.resWindow_.DrawSeb(g, x, y, 33, cust.gender_);

			// Type 20 is the form built by CreateRaceEntrant, so the marker appears only beside
			// the customer that form was given.
			if(type_ == 20 && object.ReferenceEquals(customer_, cust)) {
				DrawMark(g, x + w - 60 + 10, y + 2, LT("選択中"), true);
			}

			cust.DrawBody(g, x + 23, y + 27, 11, 0, 1, -1, null, null, -1, 0, null);

			int cx = x + 44;
			int cy = y;

			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(cust.name_, cx + 4, cy + 3);

			// customerPage_ chooses the second line: 0 shows boost point and parameters, 1 the
			// skill name, 2 each parameter level.
			if(customerPage_ == 0) {
				apdat_.resWindow_.DrawSeb(g, cx + 5 - 2, cy + 19 - 3, 34);
				apdat_.DrawNumImage(g, 38, cust.GetBoostPoint(null), cx + 17, cy + 18, 0, 1, null, 1f);

				for(int i=0; i<Ski.PARAM_LIST.Length; i++) {
					Customer.DrawParamIcon(g, i, cx + 26 + i * 42, cy + 16);
					// Columns are 42 px apart, so parameter 2's value sits at cx + 126.
					apdat_.DrawNumImage(g, 15, cust.GetParam(i), cx + 42 + i * 42, cy + 18, 0, 1, null, 1f);
				}
			} else if(customerPage_ == 1) {
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(cust.GetSkillName(), cx + 4, cy + 3 + 16 - 2);
			} else if(customerPage_ == 2) {
				for(int i=0; i<Ski.PARAM_LIST.Length; i++) {
					int px = cx + 3 + i * 50;
					int py = cy + 16;

					Customer.DrawParamIcon(g, i, px, py);
					apdat_.resCom_.DrawSeb(g, px + 16, py + 4, 73);

					// A level at maximum draws an image instead of the number.
					if(cust.lvo_[i].IsLvMax()) {
						apdat_.resCom_.DrawSeb(g, px + 16 + 16, py + 2 + 4, 74);
					} else {
						apdat_.DrawNumImage(g, 17, cust.lvo_[i].lv_, px + 16 + 16 + 12, py + 5, 0, 4, null, 1f);
					}
				}
			}
		} else if(obj is Sponsor) {
			Sponsor sponsor = (Sponsor)obj;
			sponsor.DrawIconChar(g, x + 19, y + 28);

			if(sponsor.new_ == 0) {
				DrawNewMark(g, x + 36, y + 1, true);
			}

			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(sponsor.name_, x + 42 + (sponsor.new_ == 0 ? 18 : 0), y + 3);

			if(sponsor.IsContract()) {
				// Japanese picks badge frame 0 with white text, other languages frame 1 with black
				// text.
				apdat_.resWindow_.DrawSeb(g, x + 19, y + 16, 78, Jp() ? 0 : 1);

				g.PushFont(10);
				g.SetColor(Jp() ? Graphics.GetColorOfRGB(255, 255, 255) : AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("契"), x + 19 + 5, y + 16 + 1);
				g.PopFont();

				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.PushFont(10);
				g.DrawString(LF("9,+4,-1"), LT("残り <0>", sponsor.GetRemainingPeriod(true)), x + 131, y + 19, 4);
				g.PopFont();
			}

			apdat_.DrawManageIcon(g, x + 137 - 2, y + 18 - 2, 1, false);
			sponsor.DrawMater(g, x + 150, y + 19);
		} else if(obj is Achieve) {
			Achieve achieve = (Achieve)obj;

			// Cleared achievements get a grey row and grey name.
			if(achieve.clear_ == 1) {
				g.SetColor(200, 200, 200);
				g.FillRect(x, y, w, h);
			}

			if(select) {
				apdat_.resCom_.DrawSeb(g, x + w, y + h / 2, 2);
			}

			achieve.DrawIcon(g, x + 5, y + 1);

			if(achieve.clear_ == 0) {
				apdat_.resWindow_.DrawSeb(g, x + 5, y + 1, 52, 0);
			}

			if(achieve.new_ == 0) {
				DrawNewMark(g, x + 36, y + 1, true);
			}

			g.SetColor(achieve.clear_ == 1 ? AppData.COLOR_FONT_GRAY : AppData.COLOR_FONT_BLACK);
			g.DrawString(achieve.GetName(), x + 44, y + 10);

			if(achieve.clear_ == 0) {
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("達成済"), x + w - 12, y + 10, 4);
			}
		} else if(obj is Building) {
			Building building	= (Building)obj;
			ChipModel model		= building.GetModel();

			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(model.GetName(), x + 6, y + 1 + 3);

			// Only buildings where IsInterestChip(false) holds show the popularity, environment
			// and guest figures, placed leftward from nx.
			if(model.IsInterestChip(false)) {
				int nx = x + w - 8;
				int ny = y + 1 + 3;

				apdat_.DrawNumImage(g, 38, building.GetPopular(), nx - 60 - 10, ny, 0, 4, null, 1f);
				apdat_.DrawNumImage(g, 38, building.GetEnvironment(), nx - 30 - 10, ny, 0, 4, null, 1f);
				apdat_.DrawNumImage(g, 14, building.GetGuestNum(), nx - 8, ny, 0, 4, null, 1f);
				apdat_.resCom_.DrawSeb(g, nx - 8, ny + 1, 14, 21);
			}
		}

		g.SetColor(62, 67, 75);
		// The separator sits 1 px below the row, at y + h + 1.
		g.FillRect(x, y + h + 1, w, 1);

		return new int[] { w, h };
	}

	/// <summary>
	/// Every invention whose newDelete_ was reset to 0 by drawing its row gets new_ = 1, which
	/// hides its new mark. Every newDelete_ is then set back to 1, so only rows drawn again
	/// afterwards qualify next time.
	/// </summary>
	void FinishInvention() {
		for(int a=0; a<apdat_.inventionList_.Length; a++) {
			Invention inv = apdat_.inventionList_[a];

			if(inv.newDelete_ == 0) {
				inv.new_ = 1;
			}

			inv.newDelete_ = 1;
		}
	}

	static SubForm CreateInventionComplete(Invention inv) {
		SubForm dst = new SubForm(TYPE_INVENTION_COMPLETE);
		dst.inv_ = inv;
		return dst;
	}

	/// <summary>
	/// Applies every bonus in inv_.get_, keyed by bonus[0] with bonus[1] as the target index. The
	/// message template comes from the last bonus handled and the name from the first only. For
	/// {{1,3,5}} harvestList_[3] gains 5 and textName becomes the name, a tab and 5. The tab
	/// separates the two values substituted into the template, as DrawRace does for difficulty and
	/// length. Types not listed, including 7, change nothing here.
	/// </summary>
	void InitInventionComplete() {
		string textStep	= string.Empty;
		string textName	= string.Empty;

		for(int a=0; a<inv_.get_.Length; a++) {
			int[] bonus = inv_.get_[a];
			
			switch(bonus[0]) {
			case 0:
				// A two-element entry has no amount, so one is added.
				if(2 < bonus.Length) {
					apdat_.chipModelList_[bonus[1]].Add(bonus[2]);
				} else {
					apdat_.chipModelList_[bonus[1]].Add(1);
				}

				textStep = game.Get.single;

				if(a == 0) {
					textName = apdat_.chipModelList_[bonus[1]].name_;
				}

				break;

			case 1:
				apdat_.harvestList_[bonus[1]].Add(bonus[2]);

				textStep = game.Get.multiple;

				if(a == 0) {
					textName = apdat_.harvestList_[bonus[1]].name_ + "\t" + bonus[2];
				}

				break;
			
			case 5:
				apdat_.rallyItemList_[bonus[1]].Add(bonus[2]);

				textStep = game.Get.multiple;

				if(a == 0) {
					textName = apdat_.rallyItemList_[bonus[1]].name_ + "\t" + bonus[2];
				}

				break;

			case 2:
				apdat_.liftModelList_[bonus[1]].find_ = 0;

				textStep = game.Get.single;

				if(a == 0) {
					textName = apdat_.liftModelList_[bonus[1]].name_;
				}

				break;
			
			case 3:
				apdat_.skiList_[bonus[1]].find_ = 0;

				textStep = game.Get.single;

				if(a == 0) {
					textName = apdat_.skiList_[bonus[1]].name_;
				}

				break;

			// These bonus types set a flag or count and a fixed message. When such a bonus comes
			// first, textName stays empty.
			case 6:
				apdat_.player_.EventFlagOn(Player.FLAG_CHAIN_SAW);
				textStep = LT("木の伐採が早くなり<br>開拓が早くなりました");
				break;
			
			case 8:
				apdat_.player_.EventFlagOn(Player.FLAG_ROCK_DRILL);
				textStep = LT("岩の撤去が早くなり<br>開拓が早くなりました");
				break;

			case 9:
				textStep = LT("開拓員が増え<br>一度に開拓できる場所が増えました");
				apdat_.player_.state_[Player.STATE_WORKER_NUM]++;
				break;
			}
		}

		// eventText_ is revealed gradually by DrawInventionComplete.
		eventText_		= StringUtil.Replace(textStep, textName);
		resEvent_		= EvMessage.GetResource(12);
		value1_			= 0;

		value2_			= 1;
	}

	/// <summary>
	/// The sound plays on the first call only, because frame_ is still 0 before the increment.
	/// After frame 20 the key or soft label 3 closes the form. An earlier key press jumps frame_ to
	/// 20, so the next call accepts input and the text reveal has already finished.
	/// </summary>
	bool ProInventionComplete() {
		if(frame_ == 0) {
			apdat_.PlaySe(14);
		}

		frame_++;
		if(20 < frame_) {
			if(canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
		}
		
		if(canvas_.CheckKeyPulse(1048576)) {
			frame_ = 20;
		}

		return true;
	}

	void DrawInventionComplete(Graphics g) {
		DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("研究結果"));
		
		int[] size = apdat_.DrawBox(g, 10, 36, 203, 131, false);
		
		inv_.DrawThumbnail(g, 66, 37);

		Hisyo.DrawJump(g, 185, 97);
		apdat_.resWindow_.DrawSeb(g, 11, 100, 21);
		g.SetColor(AppData.COLOR_FONT_BLACK);
		g.DrawString(inv_.name_, 112, 102, 2);

		DrawBoard(g, 12, 117, 1, 199);
		// The clip grows 3 px per frame and is capped at 44: frame 14 gives 42, frame 15 the full
		// 44.
		int num = frame_ * 3;
		if(44 < num) {
			num = 44;
		}
		g.SetClip(12, 117, 199, num);
		TextLayout.Draw(g, eventText_, 12, 117, 199, 44, Graphics.GetColorOfRGB(255, 255, 255), 5, 34);
		g.ClearClip();
		GameView.AddTouch(4);
	}

	public static SubForm CreateInventionEnd(Invention inv) {
		SubForm dst = new SubForm(TYPE_INVENTION_END);
		dst.inv_ = inv;
		return dst;
	}

	/// <summary>
	/// Increments exeNum_ and sets exeTime_ to -1 as soon as the end notice opens.
	/// </summary>
	void InitInventionEnd() {
		inv_.exeNum_++;
		inv_.exeTime_ = -1;
	}

	/// <summary>
	/// processStep_ is advanced before each Push, so when control returns here the following step
	/// runs instead of repeating the push.
	/// </summary>
	bool ProInventionEnd() {
		switch(processStep_) {
		// 開始
		case 0:
			if(frame_ == 0) {
				apdat_.PlaySe(24);
			}

			frame_++;
			// Ten frames, matching the easing length used by DrawInventionEnd.
			if(10 < frame_) {
				frame_ = 0;
				processStep_++;
			}

			break;

		// フリック
		case 1:
			if(canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3)) {
				processStep_++;

				// A first bonus of type 7 opens a hidden area and the hotel extension form instead
				// of the usual result form.
				switch(inv_.get_[0][0]) {
				case 7:
					// 閉じている隠し区画を一つ開ける
					for(int a=0; a<apdat_.hideArea_.Length; a++) {
						// Only the first area with open_ == -1 is opened. If none is closed, the
						// hotel extension form is still pushed.
						if(apdat_.hideArea_[a].open_ == -1) {
							apdat_.hideArea_[a].open_ = 1;
							break;
						}
					}
					Push(new SubForm(TYPE_HOTEL_EXTENSION));
					break;

				default:
					Push(CreateInventionComplete(inv_));
					break;
				}
			}

			break;
		
		case 2:
			processStep_++;
			Push(CreateEndInvention(inv_));
			break;
		
		case 3:
			// After the end form returns, a harvest processing event is added and this form
			// closes.
			Harvest.AddProcessMaterialEvent(this);
			return Pop();
		}
		return true;
	}

	void DrawInventionEnd(Graphics g) {
		const int bw		= 214;
		const int bh		= 112;
		int bx				= 0;

		if(processStep_ == 0) {
			// During step 0 the window eases in from the game width to x 0 over 10 frames.
			bx				= Graph.Easing(MyFormBase.view_.GetGameWidth(), 0, 10, frame_, 100);
		} else {
			GameView.AddTouch(4);
		}

		string title	= LT("研究");

		DrawWindow(g, bw, bh, bx, WINDOW_OFFSET_Y / 2, title);

		int[] bSize		= apdat_.DrawBox(g, 8, 24, 198, 82, false);
		ext.util.Lib.DrawWide(g, apdat_.resWindow_, 25, 14, 29, 72);

		inv_.DrawClient(g, 50, 94, false, false);

		BalloonData.DrawFukidashi(g, 79, 49, 60, false);
		g.SetColor(AppData.COLOR_FONT_BLUE);
		g.DrawString(inv_.name_, 143, 37, 2);

		g.SetColor(AppData.COLOR_FONT_BLACK);

		// English draws both lines at x 143 with the same anchor as the name. Other languages use
		// fixed x positions 128 and 110.
		if(MyFormBase.En()) {
			g.DrawString(LT("研究が"), 143, 62, 2);
			g.DrawString(LT("完了しました"), 143, 79, 2);
		} else {
			g.DrawString(LT("研究が"), 128, 62);
			g.DrawString(LT("完了しました"), 110, 79);
		}
	}

	// 広告をしてお客を呼ぶ
	void InitAdvert() {
		System.Collections.Generic.List<object> dst = new System.Collections.Generic.List<object>();

		// Adverts with find_ == 1 are left out of the list.
		for(int a=0; a<apdat_.advertList_.Length; a++) {
			Advert advert = apdat_.advertList_[a];

			if(advert.find_ == 1) {
				continue;
			}

			dst.Add(advert);
		}

		scrollList_ = new ScrollList(dst, 4, 32, 1, 0);
	}

	bool ProAdvert() {
		// While the advert-open event runs, it takes every frame and the list gets no input.
		if(apdat_.eventList_[EventData.EV_ADVERT_OPEN].ExeEvent(Talk.CHAR_NONE, 0, string.Empty)) {
			return true;
		}

		scrollList_.Update();

		if(canvas_.CheckKeyPulse(1048576)) {
			Advert advert = scrollList_.GetSelectItem<Advert>();

			if(apdat_.player_.GetMoney() < advert.cost_) {
				return Push(Player.CreateLowMoneyDialog(0));
			}

			// The cost is deducted only after the money check passes, so the balance is never
			// reduced below zero by this path.
			apdat_.player_.AddMoney(4, -advert.cost_);
			advert.exeNum_++;

			// The advert's talk form is pushed first, then the effect form, and the result of that
			// second push is returned.
			Push(MakeTalkForm(advert.talk_, -99, -1, string.Empty, null, null));
			return Push(CreateAdvertEffect(advert));
		}

		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}

		return true;
	}

	public void DrawAdvert(Graphics g) {
		DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("広告"));
		g.SetColor(0, 84, 255);
		g.DrawString(LT("◆ﾌﾟﾛﾓｰｼｮﾝをしてお客を呼びます◆"), 112, 23, 2);

		int[] bSize = apdat_.DrawBox(g, 10, 36, 203, 131, false);
		
		scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
		scrollList_.DrawList(g, 12, 37, 1, 37, 211, 129, DrawListBox, true, false, true);

		// The origin is reset so the weather icon is placed relative to MapFormBase.VIEW_Y rather
		// than the window.
		g.SetOrigin(0, 0);

		int x = 4;
		int y = MapFormBase.VIEW_Y + 10 - 6;

		apdat_.resCom_.DrawSeb(g, x, y, 71, apdat_.player_.weather_);

		Advert advert = scrollList_.GetSelectItem<Advert>();
		LvupObject fever	= apdat_.player_.feverExp_;
		// "--" replaces the remaining experience once the fever level is at maximum.
		DrawUnderBarText(g, StringUtil.Replace(LT("広告回数 <0>回"), "" + advert.exeNum_), LT("フィーバーまで <0>", fever.IsLvMax() ? "--" : "" + fever.GetNextExp()));
	}

	/// <summary>
	/// Only rallies whose IsLineup holds are listed. Starting at step 1 opens the single-rally
	/// detail page; step 0 is the list page, which ProRace leaves without input.
	/// </summary>
	void InitRace() {
		System.Collections.Generic.List<object> dst	= new System.Collections.Generic.List<object>();

		for(int a=0; a<apdat_.rallyDataList_.Length; a++) {
			RallyData rally = apdat_.rallyDataList_[a];

			if(!rally.IsLineup()) {
				continue;
			}

			dst.Add(rally);
		}

		scrollList_		= new ScrollList(dst, 4, 32, 1, 0);
		processStep_	= 1;
	}

	bool ProRace() {
		// An empty list closes this form and shows the "no races" dialog in its place.
		if(scrollList_.list_.Count <= 0) {
			Pop();
			return Push(MakeDialog(LT("大会はありません")));
		}

		if(ExeEvent(1)) {
			return true;
		}
		
		switch(processStep_) {
		case 0:
			break;
		case 1:
			if(canvas_.CheckKeyRepeat(65536)) {
				// Selection wraps: with 3 rallies, moving back from 0 gives (0 - 1 + 3) % 3 = 2,
				// and forward from 2 gives 0.
				select_ = (select_ - 1 + scrollList_.list_.Count) % scrollList_.list_.Count;
			}

			if(canvas_.CheckKeyRepeat(262144)) {
				select_ = (select_ + 1 + scrollList_.list_.Count) % scrollList_.list_.Count;
			}
			
			RallyData rally	= (RallyData)scrollList_.list_[select_];

			bool ok			= canvas_.CheckKeyPulse(1048576);
			bool checkRank	= rally.CheckRank();

			// When the rank fails, the soft label is checked instead. When the rank passes but
			// CheckEntry fails, a press does nothing.
			if(ok && checkRank) {
				if(rally.CheckEntry()) {
					return Push(CreateStyleSelect(rally));
				}
			} else if(apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			break;
		}

		return true;
	}

	void DrawRace(Graphics g) {
		switch(processStep_) {
		case 0:
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("大会出場"));
			g.SetColor(0, 84, 255);

			apdat_.DrawBox(g, 10, 36, 203, 131, false);
			scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
			scrollList_.DrawList(g, 12, 37, 1, 37, 221, 129, DrawListBox, false, false, true);
			break;

		case 1:
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("大会出場"), select_, scrollList_.list_.Count);

			RallyData rally = (RallyData)scrollList_.list_[select_];
			int[] size = apdat_.DrawBox(g, 10, 22, 203, 131, false);
			apdat_.resWindow_.DrawSeb(g, 10, 23, 30, 0);
			
			// Viewing the detail page resets newDelete_, just as drawing a list row does.
			rally.newDelete_ = 0;
			
			if(rally.new_ == 0) {
				DrawNewMark(g, 12, 27, true);
			}

			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(rally.name_, 112, 25, 2);

			int w = g.StringWidth(rally.name_);
			// The state icons flank the centered name: a 100 px name puts them at x 44 and x 163.
			apdat_.DrawStateIcon(g, (224 - w) / 2 - 18, 23, 14);
			apdat_.DrawStateIcon(g, 224 - (224 - w) / 2 + 1, 23, 14);

			if(rally.infinite_ == 0) {
				apdat_.resCom_.DrawSeb(g, 13, 34, 62);
			}

			g.PushFont(11);
			g.SetColor(235, 97, 0);
			g.DrawString2(StringUtil.Replace(EnglishReplace(LT("主催者 <co=30,30,30><0></co>")), rally.sponsorName_), size[0] + 6, 43, 1);

			string text = LT("--位");
			// bestRank_ is zero-based, with -1 meaning no result, so 0 shows first place.
			if(rally.bestRank_ != -1) {
				text = LT("<0>位", rally.bestRank_ + 1);
			}
			g.SetColor(235, 97, 0);
			g.DrawString2(StringUtil.Replace(EnglishReplace(LT("最高 <co=30,30,30><0></co>")), text), size[0] + size[2] - 6, 43, 4);

			g.SetColor(235, 97, 0);
			g.DrawString2(StringUtil.Replace(EnglishReplace(LT("難易度:<co=30,30,30><0></co> コースの長さ:<co=30,30,30><1></co>")), rally.GetDifficultText() + "\t" + rally.GetMeter()), 112, 57, 2);

			g.DrawString(LT("天候"), 84, 73, 4);
			g.PopFont();
			
			apdat_.resWindow_.DrawSeb(g, 88, 74, 32, rally.GetWeatherLv());

			DrawBoard(g, 12, 108, 0, 199);

			g.SetColor(255, 255, 255);
			g.PushFont(10);
			ext.util.Lib.DrawString2(g, LT("●主催者コメント<br><0>", rally.comment_), 17, 112, 1, 3);
			g.PopFont();

			DrawBottomText(g, rally.GetLimit(), 224, 173);
			string selText		= LT("参加する");
			bool sel			= true;
			
			// A failed rank check takes precedence over a failed entry check. Either one disables
			// the button and replaces its label.
			if(!rally.CheckRank()) {
				selText			= LT("ランク<0>以上", rally.GetShowRankNum());
				sel				= false;
			} else if(!rally.CheckEntry()) {
				selText			= LT("参加不可");
				sel				= false;
			}
			

			DrawDecideButton(g, selText, 112, 175, sel, sel, true, null);
			
			break;
		}
	}

	//== やっつけ言語対応うんこ
	string EnglishReplace(string text) {
		if(!MyFormBase.En()) {
			return text;
		}
		
		text = text.Replace("<0>", "<co=30,30,30><0></co>");
		text = text.Replace("<1>", "<co=30,30,30><1></co>");

		return text;
	}


	// 大会参加者リスト
	static SubForm CreateRaceEntrant(RallyData rally, Customer select) {
		SubForm dst = new SubForm(20);
		dst.rally_ = rally;
		dst.customer_ = select;
		return dst;
	}

	void InitRaceEntrant() {
		ChangeRallyEntrant(0);
	}

	/// <summary>
	/// mode 0 sorts by customer id, 1 by skill name, 2 by guest name; the first argument of Lib.Sort
	/// is true for modes 0 and 2 only.
	/// </summary>
	void ChangeRallyEntrant(int mode) {
    	// Rebuilds the entrant list from GetEntrant(false) on every call, so a mode change also
    	// picks up current entrants. A mode outside 0 to 2 compares every pair as equal.
    	System.Collections.Generic.List<object> entrant	= rally_.GetEntrant(false);
    	
    	ext.util.Lib.Sort<object>(mode == 0 || mode == 2, entrant, delegate(object t1, object t2) {
    		int result		= 0;
    		
    		if(mode == 0) {
    			// 番号順
    			result		= (t1 as Customer).id_ - (t2 as Customer).id_;
    		} else if(mode == 1) {
    			// スキル名で並び替え
    			result		= (t1 as Customer).GetSkillName().CompareTo((t2 as Customer).GetSkillName());
    		} else if(mode == 2) {
    			// 来賓名で並び替え
    			result		= (t1 as Customer).name_.CompareTo((t2 as Customer).name_);
    		}
    		
    		return result;
    	});
    	
    	scrollList_			= new ScrollList(entrant, 4, 32, 1, 0);
    	// IndexOf returns -1 when customer_ is null or not among the entrants.
    	scrollList_.select_	= scrollList_.list_.IndexOf(customer_);
    	scrollList_.ResetCamera();
    	scrollList_.Update();
	}
}
}
