/*
 * Runs several SubForm screens: a list row showing a material or research points with a chosen
 * amount, a new-menu announcement, a list of skis to tune, the tuning animation that applies
 * chosen materials to a ski, and a list of achievements still to get. Each screen follows the same
 * pattern: Create sets fields, Init builds working state, Pro runs once per frame and returns
 * Push/Pop or true to stay, and Draw renders from those same fields. The tuning screen shares
 * list_ (materials still to apply), ary1_ (running effect animations), processStep_, frame_ and
 * value1_ between ProTuneEvent and DrawTuneEvent, so Pro must advance them before Draw reads them.
 */
using java.lang;
using Runnable = java.lang.JRunnable;
using System.Collections.Generic;

using kairo.unity.ui;
using kairo.unity.graph;
using ext.ui;
using ext.util;
using game;
namespace form {
	public partial class SubForm : MyFormBase, Runnable {
		/// <summary>
		/// obj must be an object[] of {item, int[] counts}, where counts[0] is the amount chosen;
		/// the item is either a Harvest or the Player (research points), and the returned {199, 20}
		/// is the row's width and height.
		/// </summary>
		private int[] DrawBuildUpdateBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1){
			object[] objAry = (object[])obj;
			int[] num = (int[])objAry[1];
			// A positive chosen amount tints the row background so selected rows stand out.
			if (0 < num[0]) {
				g.SetColor (200, 255, 200);
				g.FillRect (x + 2, y + 2 - (2) - 1, 199 - 4, 20);
			}

			if (objAry[0] is data.Harvest) {
				data.Harvest harvest = (data.Harvest)objAry[0];
				harvest.DrawIcon (g, x + 4, y + 2, 1, false);

				// The name is drawn grey when none of the material is held.
				g.SetColor (0 < harvest.GetNum () ? main.AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB (128, 128, 128));
				g.DrawString (harvest.name_, x + 4 + (16) + 4, y + 2 + (2));
				// Shows "chosen/held", for example "3/10" when 3 of 10 held units are chosen.
				g.DrawString (string.Format ("{0}/{1}", num [0], harvest.GetNum ()), x + 199 - (20) - (12) - (30), y + 4 + (1), 2);

				if (select) {
					int selectX = x + 199 - (20) - (72) - (12) + 6;
					int selectY = y + 4 + 5 - (14) + 4;
					int selectWidth = 49;
					DrawLRPanel (g, selectX + (10), selectY + 3, selectWidth, 2, 3, 0);
				}

				// The mark stays "??" when object_ is neither a map chip nor a ski, or when that
				// target uses the material zero times.
				string mark = "??";
				if (object_ is game.map.MapChip) {
					data.ChipModel chipModel = ((game.map.MapChip)object_).building_.GetModel ();
					if (0 < chipModel.GetUseHarvestNum (harvest)) {
						// The compatibility value indexes HARVEST_COMPATI_LIST directly, so it has
						// to fall inside that array.
						mark = data.ChipModel.HARVEST_COMPATI_LIST [chipModel.GetUseHarvestCompati (harvest)];
					}
				} else if (object_ is data.Ski) {
					data.Ski ski = (data.Ski)object_;
					if (0 < ski.GetUseHarvestNum (harvest)) {
						mark = data.ChipModel.HARVEST_COMPATI_LIST [ski.GetUseHarvestCompati (harvest)];
					}
				}
				g.SetColor (main.AppData.COLOR_FONT_BLACK);
				g.DrawString2(mark, x + 199 - (20) + 6, y + 4, 2);

			} else if (objAry[0] is game.Player) {
				game.Player player = (game.Player)objAry[0];

				player.DrawResearchIcon (g, x + 4, y + 2);

				g.SetColor (0 < player.GetResearchPoint () ? main.AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB (128, 128, 128));
				g.DrawString (game.Player.GetPointName (0), x + 4 + (16) + 4, y + 2 + (2));

				g.DrawString (string.Format ("{0}/{1}", num [0], player.GetResearchPoint ()), x + 199 - (20) - (12) - (30), y + 4 + (1), 2);

				if (select) {
					int selectX = x + 199 - (20) - (72) - (12) + 6;
					int selectY = y + 4 + 5 - (14) + 4;
					int selectWidth = 49;
					DrawLRPanel (g, selectX + (10), selectY + 3, selectWidth, 2, 3, 0);
				}
			}

			// Separator line along the bottom edge of the 20-pixel row.
			g.SetColor (62, 67, 75);
			g.FillRect (x, y + 20, 199, 1);

			return new int[]{ 199, 20 };
		}
	}

	//新メニューが追加されるフォーム
	public partial class SubForm : MyFormBase, Runnable {
		/// <summary>
		/// Only stores the building model and food; InitNewMenu and the draw code read them later.
		/// </summary>
		private static SubForm CreateNewMenu(data.ChipModel model, data.Food f){
			return new SubForm(TYPE_NEW_MENU){
				chipModel_ = model,
				food_ = f
			};
		}
		private void InitNewMenu(){
			food_.buildFind_ = true;
			// The food's name replaces the <0> placeholder in the announcement text.
			eventText_ = kairo.unity.util.StringUtil.Replace(LT("新メニュー<br><0> 発売開始!!"), food_.name_);
		}
		private bool ProNewMenu(){

			if (frame_ == 0) {
				apdat_.PlaySe (14);
			}
			frame_++;

			// Input is ignored for the first 20 frames; a key press during that time sets frame_
			// to 20 (below), so the next frame reaches 21 and accepts input, and the text reveal
			// (frame_ * 3, capped at 44) is already complete by then.
			if (20 < frame_) {
				if (canvas_.CheckKeyPulse (1048576) || apdat_.IsPushSoftLabel (3)) {
					//メニュー上限を上げて
					game.map.Map map = (game.map.Map)apdat_.player_.GetCurrentMap();
					// Every building on the current map that keeps a food stock array gets this
					// food's stock written at the food's id; buildings with a null foodStock_ are
					// skipped.
					for (int i = 0; i < map.buildAll_.Count; i++) {
						game.map.Building building = map.buildAll_ [i];
						if (building.foodStock_ == null) {
							continue;
						}
						building.foodStock_ [food_.id_] = food_.GetStock ();
					}

					//イベントを再生する
					if (ext.util.Lib.CheckLength ((object[])apdat_.eventList_, food_.event_)) {
						apdat_.eventList_ [food_.event_].ExeEvent (-99, 0, string.Empty);
					}
					data.Harvest.AddProcessMaterialEvent(this);

					return Pop ();
				}
			}
			if (canvas_.CheckKeyPulse (1048576)) {
				frame_ = 20;
			}
			return true;
		}
		private void DrawNewMenu(Graphics g){
			DrawWindow (g, 224, 173, 0, WINDOW_OFFSET_Y, LT ("施設強化"));

			int[] sebPosi;

			int[] rect = apdat_.DrawBox (g, 10, 36, 203, 131, false);

			int imgX = 66;
			int imgY = 47;
			int minRectx = 90;
			int minRecty = 63;
			int xAcc = -game.map.Map.STEP_X;
			int yAcc = game.map.Map.STEP_Y;
			int scale = 128;

			chipModel_.DrawThumbnail(
				g,
				imgX,
				imgY,
				xAcc,
				yAcc,
				scale);
			// Offsets the 48-pixel icon by half the leftover space in a 90x63 area: (90-48)/2 = 21
			// and (63-48)/2 = 7, so the icon sits at (87, 54) before the 3x scale is applied.
			int iconX = imgX + (minRectx - 48) / 2;
			int iconY = imgY + (minRecty - 48) / 2;

			g.PushMatrix (Matrix.Scale (3f, 3f, 0, 0));
			// Draws the icon eight times, shifted one unit toward each neighbour with blend mode
			// 1, then the normal icon on top, giving it a border made of the blended copies.
			for (int sy = -1; sy < 2; sy++) {
				for (int sx = -1; sx < 2; sx++) {
					if (sx == 0 && sy == 0) {
						continue;
					}
					g.PushBlendMode (1, 255, 255, 255, 255);
					food_.DrawIcon (g, iconX + sx, iconY + sy);
					g.PopBlendMode ();
				}
			}
			food_.DrawIcon (g, iconX, iconY);
			g.PopMatrix ();

			data.Hisyo.DrawJump(g, 185, 105);
			chipModel_.DrawClerk(g, 39, 105, 0);

			sebPosi = DrawBoard (g, 12, 120, 0, 199);

			g.SetColor (255, 255, 255);

			// The text is revealed 3 pixels of clip height per frame, capped at 44.
			int charCnt = frame_ * 3;
			if (44 < charCnt) {
				charCnt = 44;
			}

			g.SetClip (12, 117, 199, charCnt);
			TextLayout.Draw(g, eventText_, 12, 119, 199, 44, Graphics.GetColorOfRGB(255,255,255), 5, 34);
			g.ClearClip ();

			surface.GameView.AddTouch (4);
		}
	}

	public partial class SubForm : MyFormBase, Runnable {
		private void InitTuneList(){
			CreateEquipList (false);
		}
		private bool ProTuneList(){

			// value2_ holds the last value1_ the list was built for, so the equipment list is
			// rebuilt only on the frame value1_ changes.
			if(value1_ != value2_){
				value2_ = value1_;
				ResetEquipList (false);
			}

			scrollList_.Update ();

			if(canvas_.CheckKeyPulse(1048576)){
				//選んだスキーをチューン
				//これ以上チューンできないなら
				data.Ski ski = scrollList_.GetSelectItem<data.Ski> ();
				// With nothing selected (for example an empty list) the key press is ignored.
				if (ski == null) {
					return true;
				}

				// A ski already at max level gets a message dialog instead of the resource scene.
				if (ski.lvo_.IsLvMax ()) {
					return Push (MakeDialog (LT ("これ以上チューンできません")));
				}

				//プロセスシーンを作成する
				return Push (CreateSkiAddResource (ski));

			} else if(apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
			return true;
		}
		private void DrawTuneList(Graphics g){
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("チューン選択"));

			int drawOffsetX = -12;

			// One tab button per qary1_ entry, spaced 26 pixels apart, with the tab index packed
			// into the low bits of the 0xe0000 enter id.
			for(int tab=0; tab < qary1_.Length; tab++){
				button_.Draw(g, 6, 38 + tab * 26 + drawOffsetX, Enter(0xe0000 | tab), new int[]{tab});
			}

			int[] boxSize = apdat_.DrawBox(g, 58, 36 + drawOffsetX, 154, 132, false);

			scrollList_.DrawScrollBar(g, 215, 37 + drawOffsetX, 130, true, true);
			scrollList_.DrawList (g, 61, 45 + drawOffsetX + 2+6, 60, 36 + drawOffsetX + 14, 154, 115, new ScrollList.DrawItem (DrawEquipBox), false, true, true);

			//選択されたアイテムの詳細を表示する
			data.Ski equip = scrollList_.GetSelectItem<data.Ski> ();
			g.SetColor (main.AppData.COLOR_FONT_BLACK);
			g.PushFont (10);
			g.DrawString (equip != null ? equip.name_ : LT ("所持していません"), boxSize [0] + 4, 36 + drawOffsetX+3);
			DrawEquipSponsor (g, equip, boxSize[0] + boxSize[2] - 4, 36 + drawOffsetX + 1);
			g.PopFont ();

			if (equip == null) {
				return;
			}

			int x = 10;
			int y = 145 + 2 + 10;

			// Slot 0 shows the boost points and is 39 pixels wide; each remaining slot shows one
			// parameter and is 56 wide, so with three parameters x runs 10, 49, 105, 161.
			for (int i = 0; i < data.Ski.PARAM_LIST.Length + 1; i++) {
				if (i == 0) {
					apdat_.resWindow_.DrawSeb (g, x, y, 34);
					apdat_.DrawNumImage (g, 38, equip.GetBoostPoint(), x + 12 + 1 + 28, y + 2, 0, 4, null, 1.0f);
					x += 39;
				} else {
					int paramIndex = i - 1;
					data.Customer.DrawParamIcon (g, paramIndex, x, y);
					int param = equip.GetParam (paramIndex);
					// Negative parameters go through DrawSignNum; zero and positive ones use the
					// number image.
					if (param < 0) {
						ext.util.Lib.DrawSignNum (g, param, x + 15 + 2 + 28, y + 2, 4, 13, 15);
					} else {
						apdat_.DrawNumImage (g, 15, equip.GetParam(paramIndex), x + 15 + 2 + 28, y + 2, 0, 4, null, 1.0f);
					}
					x += 56;
				}
			}

			DrawDecideButton(g, LT("資源で強化"), 112, 175, true, true, true, Click(20, 1, 1));
		}
		
		/// <summary>
		/// Draws nothing for a null sponsor; otherwise draws a bar of the given width just below
		/// height, a contract mark when contracted, and the sponsor name placed into the localized
		/// label.
		/// </summary>
		private void DrawContractSponsor(Graphics g, data.Sponsor s, int width, int height){
			if (s == null) {
				return;
			}
			int x = 0;
			int y = height+2;
			ext.util.Lib.DrawWide (g, apdat_.resWindow_, 3, x, y, width);
			if (s.IsContract ()) {
				DrawContractMark(g, x + 8, y + 2, true);
			}
			g.SetColor (main.AppData.COLOR_FONT_BLACK);
			g.DrawString (LT ("<0>製", s.name_), x + width - 8, y + 4, 4);
		}
		/// <summary>
		/// x is the right edge: the bar is as wide as the short name plus 2 pixels on each side and
		/// grows leftward from x. Only Ski and RallyItem have a sponsor; any other object, a null
		/// sponsor or an empty short name draws nothing.
		/// </summary>
		private void DrawEquipSponsor(Graphics g, object obj, int x, int y){
			data.Sponsor sponsor = null;
			if (obj is data.Ski) {
				sponsor = ((data.Ski)obj).GetContractSponsor ();
			} else if (obj is data.RallyItem) {
				sponsor = ((data.RallyItem)obj).GetContractSponsor ();
			}
			if (sponsor == null) {
				return;

			}

			g.PushFont (10);

			// The font is pushed before StringWidth so the width is measured at size 10, which is
			// why this early return has to pop it again.
			if (sponsor.shortNameB_.Length <= 0) {
				g.PopFont ();
				return;
			}
			int barWidth = 2 + g.StringWidth(sponsor.shortNameB_) + 2;
			x -= barWidth;

			g.PushClip (x, y, barWidth, 14);

			int[] sprite = apdat_.resWindow_.seb [30].GetSprite (0, 0);
			// The source x is sprite[4] - barWidth, so the cut-out slice ends at column sprite[4]
			// of the image no matter how wide the bar is.
			g.DrawImage (apdat_.resWindow_.img[sprite[1]], x, y, sprite[4]-barWidth, sprite[3], barWidth, sprite[5]);
			g.SetColor (main.AppData.COLOR_FONT_BLACK);
			g.DrawString (sponsor.shortNameB_, x + 2, y + 4 -2);

			g.PopClip ();

			// The contract label sits just above the bar, centred over its width.
			if (sponsor.IsContract ()) {
				int markX = x;
				int markY = y - 18 + 2 + 2;
				string contractText = LT ("契約中");

				ext.util.Lib.DrawWide (g, apdat_.resWindow_, 63, markX, markY, barWidth);
				g.SetColor (255, 255, 255);
				g.DrawString (contractText, markX + barWidth / 2, markY + 7 , 34);
			}

			g.PopFont ();
		}


		/// <summary>
		/// list entries have the same {item, int[] counts} shape as the rows drawn by
		/// DrawBuildUpdateBox, with counts[0] being the chosen amount.
		/// </summary>
		private static SubForm CreateTuneEvent(data.Ski equip, List<object> list){
			return new SubForm(TYPE_TUNE_EVENT){
				equip_ = equip,
				list_ = list
			};
		}
		private void InitTuneEvent(){
			//選択されたスキーと素材を元に、チューンイベントに必要な数を計算する
			List<object> resultList = new List<object> ();
			for (int i = 0; i < list_.Count; i++) {
				object[] objAry = (object[])list_ [i];
				int[] associate = (int[])objAry [1];
				int num = associate [0];
				if (num <= 0) {
					continue;
				}

				// Entries with zero or negative amounts are dropped. Each kept entry becomes
				// {item, {0, fall frame 0, delay, amount}}, where delay = 20 * k / 2 = 10k for the
				// k-th kept entry, so the items start falling 0, 10, 20... frames apart.
				int delay = 20 * resultList.Count / 2;
				resultList.Add (new object[]{ objAry [0], new int[]{ 0, 0, delay, num } });
			}
			list_ = resultList;

			// Takes a snapshot of the three parameters, the boost points and the rental price
			// before any material is applied.
			list1_ = new int[]{ 
				equip_.GetParam (0),
				equip_.GetParam (1),
				equip_.GetParam (2),
				equip_.GetBoostPoint (),
				equip_.GetRentalPrice ()
			};
			// ary1_ holds effect arrays created by AddTuneEffect.
			ary1_ = new java.util.Vector ();
		}
		private bool ProTuneEvent(){

			// Effects are aged every frame, walking backward so RemoveElementAt does not shift
			// entries not yet visited; effects appended during the loop land past the starting
			// index and are first aged next frame.
			for (int i = ary1_.Size () - 1; 0 <= i; i--) {
				int[] anim = (int[])ary1_.ElementAt (i);
				anim [2]--;
				anim [1] ++;
				if (anim [0] == 2) {
					// The exp gain is eased over 10 frames, and only the difference
					// between this frame's and last frame's eased value is added, so the total fed
					// to AddExp over the animation sums to anim[3].
					int start = Graph.Easing (0, anim [3], 10, anim [1] - 1, 0);
					int end = Graph.Easing (0, anim [3], 10, anim [1], 0);
					int diff = end - start;
					// Exp is applied a slice at a time while the type-2 number is shown, and the
					// bucket reaction below fires only when AddExp returns a positive value.
					if (0 < diff && 0 < equip_.lvo_.AddExp ( diff )) {//スキー情報を更新
						//その分ボーナスのエフェクトを減らす
						bool find = true;
						// An existing type-0 effect gets its frame reset to 0 so its animation
						// restarts; a new one is added only when none is present.
						for (int j = 0; j < ary1_.Size (); j++) {
							int[] effect = (int[])ary1_.ElementAt (j);
							if (effect [0] == 0) {
								effect [1] = 0;
								find = false;
								break;
							}
						}

						//減らすものがない場合はチューンシートを動かして穴埋め
						if (find) {
							AddTuneEffect (0, 0, 0);
						}
					}
				}

				// Each effect lives for 21 updates and is then removed.
				if (20 < anim [1]) {
					ary1_.RemoveElementAt (i);
				}
			}

			// Phase 0 plays clerk animation 12 once; frame_ wraps to 0 at the animation's length,
			// and that moves the screen to phase 1. value1_ tells DrawTuneDesk which animation to
			// draw.
			if (processStep_ == 0) {
				value1_ = 12;
				int len = apdat_.resClerk_.seb [12].GetMaxFrame ();
				frame_ = (frame_ + 1) % len;
				if (frame_ == 0) {
					processStep_++;
				}

			} else if (processStep_ == 1) {
				value1_ = 14;
				int len = apdat_.resClerk_.seb [14].GetMaxFrame ();
				frame_ = (frame_ + 1) % len;

				// In phase 1 each entry first counts its delay down in count[2], then counts fall
				// frames in count[1]. For example, a delay of 10 reaches 0 on the 10th frame, and
				// the item is applied once count[1] passes 20, then removed.
				for (int i = list_.Count - 1; 0 <= i; i--) {
					object[] objAry = (object[])list_ [i];
					int[] count = (int[])objAry [1];
					count [2]--;//カウントを更新
					if (0 < count [2]) {
						//まだカウントが足りない
						continue;
					}
					count [1] ++;//状態表示時間を進める
					if (20 < count [1]) {
						int compati = 0;
						int add_exp = 0;
						if(objAry[0] is data.Harvest){
							data.Harvest harvest = (data.Harvest)objAry [0];
							compati = equip_.GetUseHarvestCompati (harvest);
							//チューンスキーに値を設定する
							//互換性なしの素材の場合エフェクが出ない
							if (data.ChipModel.AddHarvest (equip_.harvest_, harvest, count [3]) && compati == 1) {
								//画面効果がつく
								//チューンによる追加値でたしていく
								equip_.bonus_ [0] += harvest.equipRentalPrice_;
								equip_.bonus_ [1] += harvest.equipBoost_;
								equip_.bonus_ [2] += harvest.equipParam_ [0];
								equip_.bonus_ [3] += harvest.equipParam_ [1];
								equip_.bonus_ [4] += harvest.equipParam_ [2];

								//エフェクト追加
								if (0 < harvest.equipRentalPrice_) {
									AddTuneEffect (1, 0, 0, 0);
								}
								if (0 < harvest.equipBoost_) {
									AddTuneEffect (1, 0, 0, 1);
								}
								if (0 < harvest.equipParam_ [0]) {
									AddTuneEffect (1, 0, 0, 2);
								}
								if (0 < harvest.equipParam_ [1]) {
									AddTuneEffect (1, 0, 0, 3);
								}
								if (0 < harvest.equipParam_ [2]) {
									AddTuneEffect (1, 0, 0, 4);
								}
							}
							//スキーの経験値を上げる
							add_exp = harvest.equipExp_ * count [3];
							if (compati == 1) {
								add_exp *= 2;
							}

						} else if(objAry[0] is game.Player){
							//スキーの経験値を上げる
							add_exp = count [3] * 10;
						}

						// The exp number effect carries the gain; ProTuneEvent feeds it into
						// AddExp over its first 10 frames.
						AddTuneEffect (2, add_exp, compati);
						list_.RemoveAt (i);
					}
				}
				// Moves on only when every item has been applied and the clerk animation has
				// wrapped to frame 0, so the next phase starts at the beginning of an animation.
				if (frame_ == 0 && list_.Count == 0) {
					processStep_++;
				}

			} else if (processStep_ == 2) {
				//1回アニメ終わるのを待つ
				value1_ = 16;
				int len = apdat_.resClerk_.seb [16].GetMaxFrame ();
				frame_ = (frame_ + 1) % len;
				if (frame_ == 0) {
					processStep_++;
				}

			} else if (processStep_ == 3) {
				// Phase 3 holds clerk animation 12 on frame 0 until the key closes the screen.
				value1_ = 12;
				frame_ = 0;

				if (canvas_.CheckKeyPulse (1048576)) {
					return Pop ();
				}
			}

			return true;
		}
		/// <summary>
		/// Types used here: 0 is the sliding bucket at the level display, 1 is a stat bonus marker
		/// chosen by bonusType, and 2 is a rising exp number whose exp and compatibility are stored
		/// in slots 3 and 4.
		/// </summary>
		private void AddTuneEffect(int type, int exp, int comp, int bonusType = 0){
			ary1_.Add (new int[]{ type, 0, 0, exp, comp , bonusType});//type, frame, count
		}
		/// <summary>
		/// Draws each type-1 marker whose bonusType matches type: 0 is rental price, 1 is boost,
		/// and 2-4 are the parameters. Each marker stays fully opaque for 10 frames, then fades
		/// out.
		/// </summary>
		private void DrawTuneBonus(Graphics g, int x, int y, int type){
			for(int i=0; i<ary1_.Size(); i++){
				int[] anim = (int[])ary1_.ElementAt (i);
				if (anim [0] != 1) {
					continue;
				}
				if (anim [5] != type) {
					continue;
				}
				int alpha = 255;
				// Alpha stays full for the first 10 frames, then eases out to 0.
				if (0 < anim [1] - 10) {
					alpha = Graph.Easing (255, 0, 10, anim [1] - 10, 80);
				}
				Lib.SetAlpha (g, alpha);
				apdat_.resCom_.DrawSeb (g, x, y, 75, 1);
				Lib.ClearAlpha (g);
			}
		}
		private void DrawTuneEvent(Graphics g){
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, kairo.unity.util.StringUtil.Replace(LT("<0>をチューン"), equip_.name_));

			int[] rect = apdat_.DrawBox (g, 10, 36, 203, 131, false);

			int expRectX = 66;
			int expRectY = 47;
			int expRectWidth = 90;
			int expRectHeight = 63;
			apdat_.resWindow_.DrawSeb (g, expRectX, expRectY, 22);
			int expRectMarginX = 30;

			int expGaugeMarginY = 2;
			int expGaugeWidth = expRectWidth - expRectMarginX - 4;
			int expGaugeHeight = 6;

			g.SetColor (main.AppData.COLOR_FONT_BLACK);
			g.FillRect (expRectX, expRectY + expRectHeight + expGaugeMarginY, expGaugeWidth, expGaugeHeight);

			// The gauge background is 90 - 30 - 4 = 56 pixels wide and is filled by the percentage
			// ratio, so 50% gives 28 pixels; a width of 0 draws no fill.
			expGaugeWidth = expGaugeWidth * equip_.lvo_.GetNextExpRatio () / 100;
			if (0 < expGaugeWidth) {
				g.SetColor (0, 255, 0);
				g.FillRect (expRectX, expRectY + expRectHeight + expGaugeMarginY, expGaugeWidth, expGaugeHeight);
			}

			int expRectArrowX = expRectX + expRectWidth - expRectMarginX;
			int expRectArrowY = expRectY + expRectHeight + expGaugeMarginY - 1;
			apdat_.resCom_.DrawSeb (g, expRectArrowX, expRectArrowY, 73);

			// At max level a fixed sprite replaces the level number.
			if (equip_.lvo_.IsLvMax ()) {
				apdat_.resCom_.DrawSeb (g, expRectArrowX + 12 + 2, expRectArrowY + 1, 74);
			} else {
				apdat_.DrawNumImage (g, 17, equip_.lv_, expRectArrowX + expRectMarginX, expRectArrowY+1, 0, 4, null, 1.0f);
			}

			g.PushClip (expRectX, expRectY, expRectWidth, expRectHeight);

			data.ChipModel model = apdat_.chipModelList_ [data.ChipModel.TUNE_SHOP_ID];
			ResourceManager res = model.GetResource ();
			Seb seb = model.GetSeb (1);
			int[] bound = seb.GetBoundingRect ();
			// The shop seb is copied once and kept in tuneShopSeb_ across frames. Sprite 0 is
			// drawn as an image, sprite 2 is replaced by the animated desk, and any other sprite
			// is skipped.
			if (tuneShopSeb_ == null) {
				tuneShopSeb_ = ext.util.Lib.GetCopySeb (seb);
			}
			int[][] sprites = tuneShopSeb_ [0];
			// Shifts the bounding rect so the shop picture is centred inside the exp area.
			int imgX = expRectX - bound [0] + (expRectWidth - bound [2]) / 2;
			int imgY = expRectY - bound [1] + (expRectHeight - bound [3]) / 2;
			for (int i = 0; i < sprites.Length; i++) {
				int[] sprite = sprites [i];
				if (sprite [1] < 0) {
					continue;
				}
				if (i == 0) {
					g.DrawImage (res.img [sprite [1]], imgX + sprite [6], imgY + sprite [7], sprite [2], sprite [3], sprite [4], sprite [5]);
				} else if (i == 2) {
					DrawTuneDesk (g, imgX + sprite [6], imgY + sprite[7], value1_, frame_, equip_);
				}
			}

			// Only phase 1 draws falling items; entries still in their delay are hidden, and the
			// rest ease from -40 to expRectHeight - 20 over 20 frames, offset by -16.
			if (processStep_ == 1) {
				for (int i = 0; i < list_.Count; i++) {
					object[] objAry = (object[])list_ [i];
					int[] anim = (int[])objAry[1];
					int[] spt = null;
					if(objAry[0] is data.Harvest){
						spt = Get.Harvest (((data.Harvest)objAry [0]).id_, anim[3]);
					} else if(objAry[0] is game.Player){
						spt = Get.Point (anim [3]);
					}

					if (0 < anim [2]) {
						continue;
					}

					int itemX = expRectX + expRectWidth / 2;
					int itemY = expRectY - 16 + Graph.Easing (-40, expRectHeight - 20, 20, anim [1], 80);

					Get.Draw (g, itemX + 4, itemY, 2, spt, false, false, true, 1.0f);
				}
			}

			for(int i=0; i<ary1_.Size(); i++){
				int[] anim = (int[])ary1_.ElementAt (i);
				int type = anim [0];
				// The bucket is clipped to a 50x26 box at the level arrow and slides in from -34
				// to 0 over 10 frames.
				if (type == 0) {
					//バケツが落ちてくるのを レベル表示の上に被せる
					g.SetClip (expRectArrowX, expRectArrowY - 1, 50, 26);
					int bucketX = Graph.Easing (-34, 0, 10, anim [1], 80);
					apdat_.resCom_.DrawSeb (g, expRectArrowX + bucketX, expRectArrowY-1, 76);

					g.ClearClip ();
				} else if (type == 1) {
				} else if (type == 2) {
					// The exp number rises 20 pixels over 20 frames and fades after frame 10;
					// compatibility 1 picks number sprite 38 instead of 15.
					int alpha = 255;
					if (0 < anim [1] - 10) {
						alpha = Graph.Easing (255, 0, 10, anim [1] - 10, 80);
					}
					int y = Graph.Easing (0, 20, 20, anim [1], 80);

					ext.util.Lib.SetAlpha (g, alpha);
					int seb3 = anim [4] == 1 ? 38 : 15;
					ext.util.Lib.DrawSignNum (g, anim [3], expRectX + expRectWidth / 2, expRectY + expRectHeight - 20 - y, 2, seb3, 14);
					ext.util.Lib.ClearAlpha (g);
				}
			}

			g.PopClip ();

			int[] boadPos = DrawBoard (g, 12, 120,0,199);
			// Moves the origin to the board's corner, so the following coordinates are relative to
			// it until PopOrigin.
			g.PushOrigin (g.GetOriginX()+boadPos[0], g.GetOriginY() + boadPos[1], false);
			g.PushFont (10);
			g.SetColor (255, 255, 255);

			apdat_.DrawStateIcon (g, 2, 4, 3);
			g.DrawString (LT ("ﾚﾝﾀﾙ価格"), 20, 6);
			Lib.DrawMoney (g, equip_.GetRentalPrice (), 104, 6, 4, 1);
			DrawTuneBonus (g, 45, -4, 0);

			apdat_.resWindow_.DrawSeb (g, 109, 3, 34);
			g.DrawString (LT ("加速回数"), 127, 6);
			apdat_.DrawNumImage (g, 38, equip_.GetBoostPoint(), 190, 6, 0, 4, null, 1.0f);
			DrawTuneBonus (g, 152, -4, 1);

			// Maps parameter index 0-2 to bonusType 2-4, matching the AddTuneEffect calls for
			// equipParam_[0..2].
			int[] createOffsetList = new int[]{ 2, 3, 4 };
			for (int i = 0; i < data.Ski.PARAM_LIST.Length; i++) {
				int offsetX = i * 63 - 2;
				int offsetY = -2;
				data.Customer.DrawParamIcon (g, i, 3 + offsetX, 27 + offsetY - 1);
				g.DrawString (data.Ski.PARAM_LIST [i], 21 + offsetX, 28 + offsetY);
				int param = equip_.GetParam (i);
				if (param < 0) {
					Lib.DrawCommaNum (g, param, 62 + offsetX + 4, 28 + offsetY, 4, 1, 1, 0);
				} else {
					apdat_.DrawNumImage (g, 15, equip_.GetParam(i), 62 + offsetX + 4, 28 + offsetY, 0, 4, null, 1.0f);
				}
				DrawTuneBonus (g, 3 + offsetX + 30, 27 + offsetY - 1 - 8, createOffsetList [i]);
			}

			g.PopOrigin ();
			g.PopFont ();

			// The prompt sprite at the board's bottom-right appears only while the screen is
			// waiting for the closing key.
			if (processStep_ == 3) {
				apdat_.resCom_.DrawSeb (g, boadPos [0] + boadPos [2] - 10, boadPos [1] + boadPos [3] - 10 + 2, 12);
				surface.GameView.AddTouch (4);
			}
		}

		/// <summary>
		/// Each sprite of the clerk animation is replaced by a picture chosen by sprite[1]. Slot 0
		/// is the image of clerkList_[4], and slots 5 and 13 are fixed images. Slots 6-8 and 10-12
		/// show the ski icon only when equip.type_ matches the slot, and slot 9 shows a wear icon
		/// rotated 270 for type 4. Any other slot, or a slot whose type does not match, draws
		/// nothing.
		/// </summary>
		private void DrawTuneDesk(Graphics g, int x, int y, int seb, int frame, data.Ski equip){
			foreach (int[] sprite in apdat_.resClerk_.seb [seb].GetSprites (frame)) {
				if (sprite [1] < 0) {
					continue;
				}
				int num = sprite [1];
				kairo.unity.ui.Image img = null;
				bool isSki = false;
				bool isRally = false;
				if (num == 0) {
					img = apdat_.resClerk_.img [apdat_.clerkList_ [4].imgID_];
				} else if (num == 5) {
					img = apdat_.resClerk_.img [102];
				} else if (num == 6 && equip.type_ == 0) {
					isSki = true;
				} else if (num == 7 && equip.type_ == 1) {
					isSki = true;
				} else if (num == 8 && equip.type_ == 2) {
					isSki = true;
				} else if (num == 9 && equip.type_ == 4) {//リュック
					img = apdat_.resWear_.img [equip.GetIconImgID()];
					isRally = true;
				} else if (num == 10 && equip.type_ == 5) {
					isSki = true;
				} else if (num == 11 && equip.type_ == 6) {
					isSki = true;
				} else if (num == 12 && equip.type_ == 7) {
					isSki = true;
				} else if (num == 13) {//加速ディスク
					img = apdat_.resClerk_.img [103];
				}

				if (isSki) {
					img = apdat_.resSki_.img[equip.GetIconImgID()];
				}
				if (img == null) {
					continue;
				}
				if (isRally) {
					ext.util.Lib.DrawRotateImage (g, img, x + sprite [6], y + sprite [7], sprite [2], sprite [3], sprite [4], sprite [5], ext.util.Lib.FLIP_ROTATE, 270);
				} else {
					ext.util.Lib.DrawSprite (g, img, sprite, x, y, 1.0f);
				}
			}
		}
	}

//実績確認フォーム
	public partial class SubForm : MyFormBase, Runnable {
		/// <summary>
		/// achieve may be null; when given and listed, it becomes the preselected row.
		/// </summary>
		public static SubForm CreateAchieve(data.Achieve achieve){
			return new SubForm(TYPE_ACHIEVE){
				achieve_ = achieve
			};
		}
		private void InitAchieve(){
			scrollList_ = GetAchieveList ();
			if (achieve_ != null) {
				// IndexOf returns -1 when the achievement is not in the list, which leaves the
				// default selection in place.
				int index = scrollList_.list_.IndexOf (achieve_);
				if (0 <= index) {
					scrollList_.select_ = index;
					scrollList_.ResetCamera ();
				}
			}
		}
		private ext.ui.ScrollList GetAchieveList(){
			return new ext.ui.ScrollList (
				new ext.ui.ScrollList.SetList (() => {
					List<object> list = new List<object>();
					for (int i = 0; i < apdat_.achieveList_.Length; i++) {
						data.Achieve achieve = apdat_.achieveList_ [i];
						// Achievements with a null or empty term_ are skipped; the rest are listed
						// only while find_ or clear_ is still 0.
						if (achieve.term_ == null || achieve.term_.Length <= 0) {
							continue;
						}
						//未取得なら
						if (achieve.find_ == 0 || achieve.clear_ == 0) {
							list.Add (achieve);
						}
					}
					return list;
				}),
				4,
				32,
				1,
				0
			);
		}
		private bool ProAchieve(){
			scrollList_.Update ();
			if (apdat_.IsPushSoftLabel (3)) {
				return Pop ();
			}
			return true;
		}
		private void DrawAchieve(Graphics g){
			_DrawAchieve (g, 1, 1);
		}
	}
		
}//namespace form
