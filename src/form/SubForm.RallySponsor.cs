/*
 * Drives three SubForm screens: assigning rally items to the player's item slots, the animated
 * rally award ceremony, and browsing and signing sponsor contracts, plus the goodwill setup for
 * when a contract ends. Each screen has a setup method that builds scrollList_ or loads resources,
 * a per-frame method that reads keys and advances processStep_, frame_ and the valueN_ fields, and
 * a draw method that renders from those same fields. The per-frame and draw methods must therefore
 * agree on what each shared field means. For example, value1_ is the selected slot in item
 * selection but the announced place in the ceremony.
 */
using UnityEngine;
using System;
using kairo;
using kairo.unity.io;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.form;
using main;
using surface;


using ext.util;
using game;
using ext.ui;
using game.map;
using game.race;
using data;


namespace form {
	public partial class SubForm : MyFormBase , java.lang.JRunnable{
		
		void InitRallyItemSelect(){
			MyFormBase.apdat_.player_.CheckRallyItem();
			System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
			// The leading null entry is the "remove" choice. Confirming it in ProRallyItemSelect
			// empties the slot, and the draw methods show it as はずす.
			list.Add(null);
			for(int i = 0; i < MyFormBase.apdat_.rallyItemList_.Length; i++) {
				RallyItem item = MyFormBase.apdat_.rallyItemList_[i];
				if(item.find_ == 0) {
					list.Add(item);
				}
			}
			scrollList_ = new ScrollList(list, 9, 39, 3, 38);
			button_ = new MyFormBase.Button(this, null);
			// The area callback has two modes. An object[] argument is a list cell and gets a
			// fixed 34x34 box held in buttonArea_. An int[] argument is a slot button and takes
			// the bounds of window sprite 40.
			button_.SetArea(delegate(System.Object obj) {
				if(obj is object[]) {
					buttonArea_[0] = 0;
					buttonArea_[1] = 0;
					buttonArea_[2] = 34;
					buttonArea_[3] = 34;
					
				}else if (obj is int[]){
					return apdat_.resWindow_.seb[40].GetBoundingRect();
				}
				return buttonArea_;
			});
			button_.SetRender (delegate( kairo.unity.ui.Graphics g , float x , float y ,  System.Object obj){
			        if(obj is object[]){
					object[] os = (object[])obj;
					RallyItem item = (RallyItem)os[0];
					bool enable = (bool)os[1];
					// An entry with no item gets COLOR_TABLE[2]. A real item gets COLOR_TABLE[0]
					// when enabled and COLOR_TABLE[1] when not.
					int[] c = COLOR_TABLE[2];
					if(item != null){
						c = enable ? COLOR_TABLE[0] : COLOR_TABLE[1];
						// The list cell holding the item that is already in the selected slot
						// (value1_) is outlined.
						if(item.id_ == apdat_.player_.rallyItem_[value1_]) {
							DrawSelectBox(g , x , y , 34 , 34);
						}
					}
					Lib.DrawBox(g, x, y, 34f, 34f, c);
					if(item != null) {
						g.PushRenderMode(1, 64, 191);
						Lib.DrawSebUV(g, apdat_.resWindow_ , 41, x + 1f, y + 1f, item.type_ + 1, 0, 0, null);
						g.PopRenderMode();
						item.DrawIcon(g, x + 9f, y + 9f + 3f);
						if(item.IsContractSponsor()) {
							apdat_.resCom_.DrawSeb(g, x, y, 77);
						}

						// The count shown is GetNum() minus the number of slots already holding
						// this id. For example, 3 owned with two slots using it shows ":1".
						int usedCount = 0;
						for(int i = 0; i < apdat_.player_.rallyItem_.Length; i++) {
							if(apdat_.player_.rallyItem_[i] == item.id_) {
								usedCount++;
							}
						}
						apdat_.DrawNumImage(g , 57, ":" + (item.GetNum() - usedCount), x + 34f - 2f, y + 2f, 0, 4);
					} else {
						apdat_.resCom_.DrawSeb(g, x + 6f, y + 6f, 45);
					}
				}else if(obj is int[]){
					// Slot mode: the int[] holds a slot index, and the slot holds an index into
					// rallyItemList_, or a negative value when empty.
					int index = ((int[])obj)[0];
					int find = apdat_.player_.rallyItem_[index];
					if(index == value1_){
						DrawSelectBox(g , x - 1 , y , 36 , 37);
					}
					if(find < 0){
						apdat_.resWindow_.DrawSeb(g , x , y , 40);
					}else{
						apdat_.rallyItemList_[find].DrawButton(g , x , y );
						if(apdat_.rallyItemList_[find].IsContractSponsor()){
							apdat_.resCom_.DrawSeb(g , x , y , 77);
						}
					}
				}
			});

		}
	
	
		bool ProRallyItemSelect(){
			if(scrollList_.list_.Count <= 0){
				return Push(MakeDialog(LT("アイテムを持っていません")));
			}
			// value2_ remembers which slot the list cursor was last synced to. When the selected
			// slot changes, the cursor jumps to the item in that slot. An empty slot (-1) leaves
			// the cursor where it was.
			if(value1_ != value2_){
				value2_ = value1_;
				int find = apdat_.player_.rallyItem_[value1_];
				if(find != -1){
					select_ = scrollList_.list_.IndexOf(apdat_.rallyItemList_[find]);
					scrollList_.ResetCamera();
				}
			}
			scrollList_.Update();
			// Bit 1 << 20 is the same key as the 0x00100000 used for confirmation elsewhere in
			// this file.
			if(canvas_.CheckKeyPulse(1 << 20)){
				RallyItem item = scrollList_.GetSelectItem<RallyItem>();
				if(item == null){
					MyFormBase.apdat_.player_.rallyItem_[value1_] = -1;
					return true;
				}
				//アイテムがかぶっていないかチェック
				int requiredCount = 1;
				for(int i = 0; i < MyFormBase.apdat_.player_.rallyItem_.Length; i++){
					if(MyFormBase.apdat_.player_.rallyItem_[i] == item.id_){
						requiredCount++;
					}
				}
				if(item.GetNum() < requiredCount){
					return true;
				}
				MyFormBase.apdat_.player_.rallyItem_[value1_] = item.id_;
			}else if(MyFormBase.apdat_.IsPushSoftLabel(1)) {
				//戻る
				return Pop();
			}
			return true;
		}

		void DrawRallyItemSelect(kairo.unity.ui.Graphics g){
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("アイテム選択"));
			int a = -12;
			for(int i = 0; i < apdat_.player_.rallyItem_.Length; i++){
				// Slot buttons are stacked 46 pixels apart, and the whole layout is shifted up by
				// a = -12.
				button_.Draw( g , 27 , 38  + i * 46 + a, Enter(0x000E0000 | i), new int[] { i });
			}
			int[] bound = apdat_.DrawBox(g, 87, 36 + a, 125, 132, false);
			scrollList_.DrawScrollBar(g, 215, 37 + a, 130, true, true);//スクロールバー
			scrollList_.DrawList(g, 95, 45 + a + 2 + 6, 89, 36 + a + 14, 125, 115, DrawEquipBox, false, false , true);//リスト
			RallyItem item = scrollList_.GetSelectItem<RallyItem>();
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.PushFont(10);
			// The header shows the selected item's name, or the "remove" label for the null entry.
			g.DrawString(item != null ? item.name_ : LT("はずす"), bound[0] + 4, 36 + a + 3);
			if(item != null) {
				g.DrawString(item.GetExplain(), 112, 158, 0x0002);
			}
			DrawEquipSponsor(g, item, bound[0] + bound[2] - 4, (36  + a) + 1);
			g.PopFont();
		}

		public static SubForm CreateRallyCeremony(data.RallyData rally , System.Collections.Generic.List<Racer> ranks){
			// The ceremony reads rally_ for names and images and racer_ for the finishing order.
			// racer_ is expected to list at least one racer, best first.
			return new SubForm(TYPE_RALLY_CEREMONY){
				rally_ = rally,
				racer_ = ranks,
			};
		}

		void InitRallyCeremony(){
			resEvent_ = new ResourceManager();
			// Ceremony images come from record 1, 24 and are loaded into a separate resEvent_ that
			// only this screen uses.
			resEvent_.Load(RecordStore.ReadRecord(1, 24) , 3);
			//リストが4人以上いたら削除
			while(3 < racer_.Count){
				racer_.RemoveAt(racer_.Count - 1);
			}
			// A win counts as a clear of this rally. ProRallyCeremony later checks that count to
			// decide whether to start a follow-up event.
			if(racer_[0].IsPlayer()){
				rally_.clearNum_++;
			}
			// value3_ holds the player's place among the remaining podium racers, or -1 if the
			// player is not on it.
			value3_ = -1;
			for(int i = 0; i < racer_.Count; i++){
				if(racer_[i].IsPlayer()) {
					value3_ = i;
				}
			}
			// value2_ = 1 means the player's trophy is not yet revealed. It drops to 0 once the
			// player's place has been announced, and from then on the trophy is drawn still.
			value2_ = 1;
		}

		/// <summary>
		/// Steps: 0 is a 20-frame intro, 1 announces each place for 60 frames, 2 waits for a key,
		/// and 3 leaves for the game form. The confirm key skips the waits in steps 0 and 1.
		/// </summary>
		bool ProRallyCeremony(){
			MyFormBase.apdat_.PlayBgm(0);
			bool f = canvas_.CheckKeyPulse(0x00100000);
			//発表
			if(processStep_ == 0){
				frame_++;
				if(20 < frame_ || f){
					value1_ = 0;
					frame_ = 0;
					processStep_ = 1;
				}
			}else if(processStep_ == 1){
				frame_++;
				if(20 < frame_){
					// value4_ counts frames past the 20-frame delay. DrawRallyCeremony uses it to
					// loop the winner's animation.
					value4_++;
				}
				if(60 < frame_ || f) {
					if(racer_[value1_].IsPlayer()){
						value2_ = 0;
					}
					frame_ = 0;
					value1_++;
					// value1_ is clamped to the last place, so the caption in DrawRallyCeremony
					// still indexes a valid racer during step 2.
					if(racer_.Count-1 < value1_){
						value1_ = racer_.Count-1;
						processStep_ = 2;
					}
				}
			}else if(processStep_ == 2){
				if(f){
					processStep_ = 3;
					if(value3_ != -1){
						// The result event is run only when the player placed.
						rally_.ExeResultEvent(value3_);
					}
				}
			}else{
				formMan_.ChangeCurrentForm(MyFormBase.apdat_.frmGame_, false);
				// The follow-up event starts only while clearNum_ is at most 1. It uses id 25 when
				// the player finished first and 26 otherwise.
				if(rally_.clearNum_ <= 1) {
					
					int e = value3_ == 0 ? 25 : 26;
					MyFormBase.apdat_.StartEvent(e, rally_.name_);
				}
			}

			return true;
		}

		/// <summary>
		/// Each sprite entry in resEvent_ frame 0 picks an image by dat[1] and is placed relative
		/// to an anchor at the bottom centre of the screen, using the offsets dat[6] and dat[7].
		/// </summary>
		void DrawRallyCeremony(kairo.unity.ui.Graphics g){
			if(processStep_ == 3){
				return;
			}
			GameView.AddTouch(4);
			int dw = MyFormBase.view_.GetGameWidth();
			int dh = MyFormBase.view_.GetGameHeight();
			int[][] data = resEvent_.seb[0].GetSprites(0);
			Image[] imgs = resEvent_.img;
			for(int i = 0; i < data.Length; i++){
				int[] dat = data[i];
				int index = dat[1];
				Image img = null;
				int x = dw / 2;
				int y = dh;
				int ease = 0;
				if(processStep_ == 0) {
					// During the intro the scene slides up from 40 pixels below, reaching its rest
					// position after 20 frames.
					ease = Graph.Easing(40, 0, 20, frame_, 100);
				}
				y += ease;
				// On screens taller than 240 the scene is lifted by 44 pixels, the height of the
				// caption board drawn below it.
				if(240 < dh) {
					y -= 44;
				}
				if(index == 0) {
					img = imgs[0];
				} else if(index == 1) {
					img = imgs[1];
					y = 0;
				} else if(index == 2 && rally_.ceremonyBack_ != -1) {
					img = imgs[rally_.ceremonyBack_];
				} else if(index == 3) {
					img = imgs[rally_.ceremonyPodium_];
				} else if(4 <= i && i <= 6) {
					int placeIndex = i - 4;
					Racer racer = racer_[placeIndex];
					int ox = x + dat[6];
					int oy = y + dat[7];
					int actFrame = 10;
					int bwFrame = 0;
					// The racer being announced switches animation after the delay. The winner
					// plays action 34, looping its frame through value4_, and other places play
					// action 20. The idle action is 10.
					if(processStep_ == 1 && value1_ == placeIndex && 20 < frame_) {
						if(placeIndex == 0) {
							actFrame = 34;
							bwFrame = value4_ % apdat_.resWear_.seb[actFrame].GetMaxFrame();
						} else {
							actFrame = 20;
						}
					}
					if(racer.customer_ != null) {
						racer.customer_.DrawWear(g, ox, oy, actFrame, bwFrame,  racer.equip_, -1, 0, false, true);
					} else {
						Customer.DrawWearBody(g, ox, oy, actFrame, bwFrame, racer.imgHead_, racer.equip_, racer.age_, racer.gender_, 0, 0, false, true, -1, -1);
					}
					if(racer.IsPlayer()) {
						apdat_.resCom_.DrawSeb(g, ox - 6, oy - 28 - 8, 80);
					}
					if(racer.IsPlayer()) {
						// The winner's trophy comes from the rally's ceremonyTrophy_. Second place
						// uses imgs[3] and third uses imgs[2].
						img = imgs[rally_.ceremonyTrophy_];
						if(placeIndex == 1) {
							img = imgs[3];
						}
						if(placeIndex == 2) {
							img = imgs[2];
						}
						int w = img.GetWidth();
						int h = img.GetHeight();
						// The trophy is centred horizontally on the racer and placed 50 pixels
						// above its offset.
						int tx = x - w / 2 + dat[6];
						int ty = y - h + dat[7] - 50;
						if(value2_ == 0) {
							g.DrawImage(img, tx, ty);
						} else if(processStep_ == 1 && value1_ == placeIndex) {
							if(frame_ < 20) {
								// Before the delay ends nothing more is drawn for this entry.
								continue;
							}
							// After the 20-frame delay the trophy goes through three phases of
							// 10 frames each (fade in, shine sweep, effect) and then
							// is drawn still; t is the phase and f the frame within it.
							int f = (frame_ - 20) % 10;
							int t = (frame_ - 20) / 10;
							if(t == 0) {
								Lib.SetAlpha(g, Graph.Easing(0 , 0xFF , 10 , f, 80));
								g.DrawImage(img, tx, ty);
								Lib.ClearAlpha(g);
							} else if(t == 1) {
								g.DrawImage(img, tx, ty);
								int n = img.GetWidth() / 3;
								g.SetRenderMode(1 , 0xFF , 0xFF);
								// A shine band a third of the image wide sweeps from the left edge
								// to the right edge over the 10 frames of this phase.
								Lib.DrawSlashShiningImg(g, img, tx, ty, n, tx + Graph.Easing(0, img.GetWidth(), 10, f, 100));
								Lib.ClearAlpha(g);
							} else if(t == 2) {
								g.DrawImage(img, tx, ty);
								apdat_.DrawEffect(g, tx + w, ty, 1, f);
							} else {
								g.DrawImage(img, tx, ty);
							}
						}
					}
				} else if(i == 8) {
					img = imgs[rally_.ceremonyAudience_];
					// The audience is anchored to the bottom edge by its own height dat[5] instead
					// of the common y, and still follows the intro slide.
					g.DrawImage(img, (x + dat[6]), (dh - dat[5]) + ease, dat[2], dat[3], dat[4], dat[5]);
					continue;

				}
				if(img == null) {
					continue;
				}
				g.DrawImage(img, x + dat[6], y + dat[7], dat[2], dat[3], dat[4], dat[5]);
			}
			int WIDTH = 240;
			int HEIGHT = 44;
			// The 240x44 caption board is centred horizontally at the bottom of the screen.
			int px = (dw - WIDTH) / 2;
			int py = dh - HEIGHT;
			Lib.DrawWide(g , apdat_.resWindow_ , 42, px, py, 240 , -1 , 0 , 0);
			g.SetColor(255, 255, 255);
			g.DrawString(rally_.name_, px + WIDTH / 2, py + 7, 2);
			if(processStep_ == 1 || processStep_ == 2) {
				string text = string.Empty;
				if(value1_ == 0) {
					text = LT("優勝");
				}
				if(value1_ == 1) {
					text = LT("準優勝");
				}
				if(value1_ == 2) {
					text = LT("3位");
				}
				text = text + " " + racer_[value1_].GetName();
				int textWidth = g.StringWidth(text);
				int captionX = px + (WIDTH - textWidth) / 2;
				int captionY = py + 24;
				if(processStep_ == 1) {
					// In step 1 the caption types out over 20 frames. At frame 10, for example,
					// half of the characters are shown.
					int shownLength = Graph.Easing(0, text.Length, 20, frame_, 0);
					text = text.Substring(0, shownLength);
				}
				// The player's own name is drawn in bold orange with a white outline colour.
				if(racer_[value1_].IsPlayer()) {
					g.SetColor(255, 126, 0);
					g.DrawStringBold(text, captionX, captionY, kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				} else {
					g.SetColor(255, 255, 255);
					g.DrawString(text, captionX, captionY);
				}
				// The prompt blinks in 12-frame halves: loopCounter_ 0 to 11 shows it and 12 to 23
				// hides it.
				if(processStep_ == 2 && (int) (loopCounter_ / 12f) % 2 == 0) {
					apdat_.resCom_.DrawSeb(g, px + WIDTH - 14, py + HEIGHT - 3, 4);
				}
			}
			if(processStep_ == 0) {
				// The intro fades in as frame_ counts up to 20.
				Lib.FillFade(g, 20 - frame_, 20);
			}
		}
		
		/// <summary>
		/// Returns x, y, width and the board height taken from sprite 42. The array is the shared
		/// DrawBoardTmp_, so each call overwrites the previous result.
		/// </summary>
		int[] DrawBoard(kairo.unity.ui.Graphics g , int x , int y , int type = 0 , int w = 199){
			Lib.DrawWide(g , apdat_.resWindow_ , 42 , x , y , w , -1 , 0 , type);		
			DrawBoardTmp_[0] = x;
			DrawBoardTmp_[1] = y;
			DrawBoardTmp_[2] = w;
			DrawBoardTmp_[3] = MyFormBase.apdat_.resWindow_.seb[42].GetSprite(0 , 0)[5];
			return DrawBoardTmp_;
		}

		void InitSponsor(){
			System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
			// Two passes put sponsors whose friend points are not at maximum first, then those at
			// maximum, keeping list order within each group. Sponsors with find_ == 1 are left
			// out.
			for(int j = 0; j < 2; j++) {
				for(int i = 0; i < apdat_.sponsorList_.Length; i++) {
					Sponsor sp = apdat_.sponsorList_[i];
					if(sp.find_ == 1) {
						continue;
					}
					if(j == 0 && sp.IsFriendPointMax()) {
						continue;
					}
					if(j == 1 && !sp.IsFriendPointMax()) {
						continue;
					}
					list.Add(sp);
				}
			}
			scrollList_ = new ScrollList(list, 4, 32, 1, 0);
		}
		
		bool ProSponsor(){

			// With no sponsors listed, a dialog is pushed and this form pops itself in the same
			// frame.
			if(scrollList_.list_.Count <= 0) {
				Push(MakeDialog(LT("スポンサーがいません")));
				//戻る
				return Pop();
			}
			// While the sponsor opening event runs, it takes over the frame and no input is
			// handled.
			if(apdat_.eventList_[EventData.EV_SPONSOR_OPEN].ExeEvent(Talk.CHAR_NONE, 0, string.Empty)) {
				return true;
			}
			// Step 0 browses the list, and confirming opens step 1, the detail page for the
			// selected sponsor.
			if(processStep_ == 0) {
				scrollList_.Update();
				if(canvas_.CheckKeyPulse(0x00100000)) {
					processStep_ = 1;
				} else {
					if(apdat_.IsPushSoftLabel(3)) {
						//戻る
						return Pop();
					}
				}
			} else if(processStep_ == 1) {
				if(canvas_.CheckKeyRepeat(0x00010000)) {
					// Left and right wrap around the list. For example, select_ 0 with 5 entries
					// goes to (0 - 1 + 5) % 5 = 4.
					scrollList_.select_ = (scrollList_.select_ - 1 + scrollList_.list_.Count) % scrollList_.list_.Count;
				}
				if(canvas_.CheckKeyRepeat(0x00040000)) {
					scrollList_.select_ = (scrollList_.select_ + 1 + scrollList_.list_.Count) % scrollList_.list_.Count;
				}
				//スポンサー契約する
				if(canvas_.CheckKeyPulse(0x00100000) && 0 < MyFormBase.apdat_.player_.GetPossibleContractNum()) {
					Sponsor sponsor = scrollList_.GetSelectItem<Sponsor>();
					if(sponsor.IsContract()) {
						return true;
					}
					sponsor.new_ = 1;
					Map map = (Map) (object) MyFormBase.apdat_.player_.GetCurrentMap();
					// The old score is saved before Contract and UpdateSponsorBonus change it, so
					// CreateScoreEffect afterwards can work from both values.
					map.SaveOldScore();
					sponsor.Contract();
					MyFormBase.apdat_.player_.UpdateSponsorBonus();
					map.UpdataMapInfo();
					map.CreateScoreEffect();
					Push(MakeTalkForm(sponsor.contractTalk_, 2, sponsor.eventChar_, sponsor.name_, null, null));
					Push(CreateContractEvent(sponsor));
					// Gifts are given only once the open-rally flag is set and during winter.
					// Samples are scanned from last to first.
					if(MyFormBase.apdat_.player_.CheckEventFlag(Player.FLAG_CHECK_OPEN_RALLY) && MyFormBase.apdat_.IsWinter()) {
						bool giftEventShown = false;
						for(int sampleIndex = sponsor.sample_.Length - 1; 0 <= sampleIndex; sampleIndex--) {
							int[] gain = sponsor.sample_[sampleIndex];
							int[] bean = null;
							// Type 0 lists ski ids. Each one with a nonzero find_ is set to 0, and
							// the get event is built from the first such ski. Types 1 and 2 build
							// a rally item or harvest from gain[1] and gain[2].
							if(gain[0] == 0) {
								for(int gainIndex = 1; gainIndex < gain.Length; gainIndex++) {
									if(MyFormBase.apdat_.skiList_[gain[gainIndex]].find_ != 0) {
										MyFormBase.apdat_.skiList_[gain[gainIndex]].find_ = 0;
										if(bean == null) {
											bean = global::game.Get.Equip(gain[gainIndex]);
										}
									}
								}
							} else if(gain[0] == 1) {
								bean = global::game.Get.RallyItem(gain[1], gain[2]);
							} else if(gain[0] == 2) {
								bean = global::game.Get.Harvest(gain[1], gain[2]);
							}
							if(bean == null) {
								continue;
							}
							// The present event runs once, before the first gift that actually
							// produced a get event.
							if(!giftEventShown) {
								giftEventShown = true;
								MyFormBase.apdat_.eventList_[EventData.EV_PRESENT_SAMPLE].ExeEvent(2, sponsor.eventChar_, sponsor.name_);
							}
							Push(CreateGetEvent(bean));
						}
					}
					// After a contract the screen returns to the list at step 0.
					scrollList_.ResetCamera();
					processStep_ = 0;
				} else if(MyFormBase.apdat_.IsPushSoftLabel(3)) {
					scrollList_.ResetCamera();
					processStep_ = 0;
					//(戻る 
					return true;
				}
			}

			return true;
		}

		void DrawSponsor(kairo.unity.ui.Graphics g){
			if(processStep_ == 0){
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("スポンサー"));
				g.SetColor(0, 84, 255);
				g.DrawString(LT("◆スポンサーと契約を結びます◆"), 112, 23, 2);
				MyFormBase.apdat_.DrawBox(g, 10, 36, 203, 131, false);
				scrollList_.DrawScrollBar(g, 215, 37 , 130, true, true);//スクロールバー
				scrollList_.DrawList(g, 12, 37, 1, 37, 211, 129, DrawListBox, false, false, true);
				DrawUnderBarText(g, LT("残り契約可能数 <0>", MyFormBase.apdat_.player_.GetPossibleContractNum()));
			}else if(processStep_ == 1){
				DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("スポンサー"), scrollList_.select_, scrollList_.list_.Count);
				Sponsor sponsor = scrollList_.GetSelectItem<Sponsor>();
				MyFormBase.apdat_.DrawBox(g, 10, 22, 203, 131, false);
				MyFormBase.apdat_.resWindow_.DrawSeb(g, 10, 23, 30, 0);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(sponsor.name_, 112, 25, 2);
				sponsor.Draw(g, 58, 72, false);
				int a = 70;
				int b = 61;
				DrawContractMark(g, a, b, sponsor.IsContract());
				g.PushFont(10);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("期間"), 116, 47);
				if(sponsor.IsContract()) {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(sponsor.GetRemainingPeriod(true), 200, 59, 4);
				} else {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(LT("<0>ヵ月", (long) sponsor.contractPeriod_), 200, 53, 4);
				}
				g.PopFont();
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.FillRect(116, 65 + (sponsor.IsContract() ? 6 : 0), 89, 1);
				g.PushFont(8);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("友好度"), 28, 78);
				apdat_.DrawManageIcon(g, 13, 73, 1, false);
				int x = 23;
				int y = 97;
				int w = 177;
				int h = 8;
				g.SetColor(63, 63, 63);
				g.FillRect(x, y, w, h);
				Lib.FillGradationRectV(g, x + 1, y + 1, w - 2, h - 2, Lib.GetColorOfRGB(91, 91, 91), Lib.GetColorOfRGB(63, 63, 63), 2);
				// The fill is the friend point percentage of the inner width. For example, a ratio
				// of 40 gives 175 * 40 / 100 = 70 pixels.
				int barWidth = (w - 2) * sponsor.GetFriendPointRatio() / 100;
				if(0 < barWidth) {
					g.SetColor(255, 241, 0);
					g.FillRect(x + 1, y + 1, barWidth, h - 2);
				}
				for(int i = 0; i < sponsor.invention_.Length; i++) {
					// Invention and event thresholds are marked at their percentage along the bar,
					// using sprite frame 1 while the matching ok flag is 0 and frame 0 otherwise.
					int markX = (w - 2) * sponsor.invention_[i][0] / 100;
					apdat_.resWindow_.DrawSeb(g, x + markX, y, 47, (sponsor.inventionOk_[i] == 0) ? 1 : 0);
				}
				for(int j = 0; j < sponsor.event_.Length; j++) {
					int markX = (w - 2) * sponsor.event_[j][0] / 100;
					apdat_.resWindow_.DrawSeb(g, x + markX, y, 47 , (sponsor.eventOk_[j] == 0) ? 1 : 0);
				}
				g.PopFont();
				DrawBoard(g, 12, 109, 0, 199);
				g.PushFont(10);
				g.SetColor(255, 255, 255);
				Lib.DrawString2(g, sponsor.explain_ , 112, 131, 34, 4);
				g.PopFont();
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("現在契約数 <0>" , (long)MyFormBase.apdat_.player_.GetContractNum()), 10, 158);
				g.DrawString(LT("残り契約可能数 <0>" , MyFormBase.apdat_.player_.GetPossibleContractNum()), 213, 158 , 4);
				string str = sponsor.IsContract() ? LT("契約中です") : LT("契約を結ぶ");
				// The decide button is enabled only when a contract slot remains and this sponsor
				// is not already under contract.
				DrawDecideButton(g, str, 112, 175, true, 0 < MyFormBase.apdat_.player_.GetPossibleContractNum() && !sponsor.IsContract(), true, null);
			}
		}

		void DrawContractMark(kairo.unity.ui.Graphics g, float x, float y, bool contract) {
			string text = contract ? LT("契約中") : LT("未契約");
			// Outside Japanese, separate text keys are used for the mark labels.
			if(!MyFormBase.Jp()) {
				text = contract ? LT("契約中マーク") : LT("未契約マーク");
			}
			DrawMark(g , x , y , text, contract);
		}
		
		public void DrawMark(kairo.unity.ui.Graphics g , float x , float y , string text , bool red){
			if(!MyFormBase.Jp()) {
				// Outside Japanese the colour choice is inverted. A red mark uses sprite frame 0
				// with white text, and otherwise frame 1 with black text.
				red = !red;
			}
			MyFormBase.apdat_.resWindow_.DrawSeb(g, x, y, 19, red ? 0 : 1);
			g.SetColor(red ? kairo.unity.ui.Graphics.GetColorOfRGB(0xFF, 0xFF, 0xFF) : AppData.COLOR_FONT_BLACK);
			g.PushFont(10);
			g.DrawString(text, x + 19, y + 7, 34);
			g.PopFont();
		}



		public static SubForm CreateContractEnd(Sponsor sponsor){
			return new SubForm(TYPE_CONTRACT_END){
				sponsor_ = sponsor,
			};
		}


		/// <summary>
		/// Goodwill is 5 per contract guest, 20 per building visit and 5 per rental of each of the
		/// sponsor's skis. For example, 10 guests, 1 visit and rentals of 3 and 2 give 50 + 20 + 25
		/// = 95.
		/// </summary>
		void InitContractEnd(){
			int goodwill = 0;
			goodwill = goodwill + sponsor_.contractGuestNum_ * 5;
			goodwill += sponsor_.contractBuildVisit_ * 20;
			for(int i = 0; i < sponsor_.skiList_.Count; i++) {
				goodwill = goodwill + sponsor_.skiList_[i].rentCount_ * 5;
			}
			// Friendship takes the full goodwill, while evaluation is capped at evaluationMax_.
			sponsor_.friendship_ += goodwill;
			sponsor_.evaluation_ += goodwill;
			if(sponsor_.evaluationMax_ < sponsor_.evaluation_) {
				sponsor_.evaluation_ = sponsor_.evaluationMax_;
			}
			indexs_ = new System.Collections.Generic.List<int>();
			effect_ = new System.Collections.Generic.List<int[]>();
			// effect_ gets one entry per invention: two zero counters, the inventionOk_ value
			// before any change, and a flag set to 1. indexs_ starts empty.
			for(int i = 0; i < sponsor_.invention_.Length; i++) {
				int num2 = 0;
				int num3 = 0;
				int oldInventionOk = sponsor_.inventionOk_[i];
				int notQueued = 1;
				effect_.Add(new int[] {num2, num3, oldInventionOk, notQueued});
			}
		}
	}

}
