/*
 * Draws and drives the information screens of SubForm: an animated fan chart for an advert's
 * effect, a static fan-bar box, and the map-chip detail view. The chip factories set chip_ and
 * mode_. InitChipInfo then reads the chip's model to fill chipPage_ with page ids and scrolls_
 * with up to five scroll lists. ProChipInfo must run after it: it cycles chipPageScroll_ through
 * chipPage_ and points scrollList_ at the list for the current page. The advert chart reads
 * qlist1_, processStep_ and frame_ to animate per-cell fan increments in three steps.
 */
using ext.ui;
using ext.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

using System;
using System.Collections.Generic;

namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		/// <summary>
		/// Draws the advert fan chart, with fan_ cells indexed [group][gender] and gender 0 drawn
		/// blue, 1 red, to match the legend below. When qlist1_ holds increments, step 0 blinks
		/// each nonzero increment, step 1 grows the bar and slides in the new total, and step 2
		/// shows the stored total.
		/// </summary>
		void _DrawAdvertEffect(Graphics g, int page = 1, int pageMax = 1) {
			GameView.AddTouch(4);
			string title = LT("ファン層");
			// With an advert, the title shows its name and run count, passed as one tab-joined
			// argument string for the two template slots.
			if (advert_ != null) {
				title = LT("<0> <1>回目", advert_.name_ + "\t" + advert_.exeNum_);
			}
			DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, title, page, pageMax);
			apdat_.DrawBox(g, 10, 24, 203, 131, false);
			apdat_.resWindow_.DrawSeb(g, 11, 25, 30, 0);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.PushFont(10);
			g.DrawString(StringUtil.Replace(LT("<0>のファン"), apdat_.player_.saveName_), 14, 28);
			g.DrawString(StringUtil.Replace(LT("合計 <0>"), "" + apdat_.player_.GetFanNum()), 209, 28, Graphics.RIGHT);
			g.PopFont();
			g.SetColor(91, 138, 204);
			g.DrawRect(12, 41, 198, 111);
			int dy = 4;
			apdat_.resWindow_.DrawSeb(g, 18, 63 + dy, 48);
			for(int p, i = 0; i < apdat_.player_.fan_.Length; i++) {
				for(int j = 0; j < apdat_.player_.fan_[i].Length; j++) {
					int num = apdat_.player_.fan_[i][j];
					// fi flattens the cell into one sprite index; with two genders, group 1 gender
					// 1 gives 2*1+1 = 3.
					int fi = apdat_.player_.fan_[i].Length * i + j;
					// In step 1 only, the bar grows by an eased share of the increment, driven by
					// frame_ with 20 as the duration argument.
					if(qlist1_ != null && qlist1_[i][j] != 0 && processStep_ == 1) {
						num += Graph.Easing(0, qlist1_[i][j], 20, frame_, 0);
					}
					// The scale is against 9999: the ratio of num to 9999, times 60, divided by
					// 100. With dy 4, the bar top is 137 - h, so h 30 gives y 107.
					int w = 14, h = 60 * Lib.GetRatio(num, 9999) / 100;
					// Groups sit 46 pixels apart and genders 21 apart, so group 1 female starts at
					// x = 34+46+21 = 101.
					int x = 34 + 46 * i + 21 * j + 6 - 4 - 2, y = 132 - h + 1 + dy;
					// A zero or negative count draws no bar, but the icon is still placed, sitting
					// on the baseline.
					if(0 < h) {
						g.SetColor(j == 0 ? Graphics.GetColorOfRGB(3, 96, 175) : Graphics.GetColorOfRGB(230, 0, 18));
						g.FillRect(x, y, w, h);
					}
					Lib.DrawSebUV(g, apdat_.resWindow_, 49, x + w / 2, y, fi, apdat_.IsWinter() ? 0 : 1, 0, null);
					if(qlist1_ != null) {
						int px = x + w / 2, py = y - 28 - 6;
						if(processStep_ == 0) {
							// Blinks the increment, shown for 10 frames and hidden for the next
							// 10.
							if(qlist1_[i][j] != 0 && frame_ / 10 % 2 == 0) {
								Lib.DrawMiniNum(g, qlist1_[i][j], px, py, 2, true);
							}
						} else if(processStep_ == 1) {
							if(qlist1_[i][j] != 0) {
								// The clip limits the number to a 7-pixel strip, so it seems to
								// slide in as its y offset eases from 20 to 0.
								g.SetClip(px - 20, py, 40, 7);
								Lib.DrawMiniNum(g, apdat_.player_.fan_[i][j] + qlist1_[i][j], px, py + Graph.Easing(20, 0, 20, frame_, 100), 2, false);
								g.ClearClip();
							}
						} else {
							if(qlist1_[i][j] != 0) {
								// Changed cells show the stored total clamped into 0..9999, the
								// same upper bound used for bar scaling.
								p = apdat_.player_.fan_[i][j];
								if(p < 0) {
									p = 0;
								}
								if(9999 < p) {
									p = 9999;
								}
								Lib.DrawMiniNum(g, p, px, py, 2, false);
							} else {
								apdat_.DrawNumImage(g, 17, apdat_.player_.fan_[i][j], px, py, 0, 2);
							}
						}
					}
				}
			}
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.PushFont(9);
			// A positive value2_ replaces the fever countdown. When feverExp_ is at max level, the
			// countdown shows --.
			if(0 < value2_) {
				g.DrawString(LT("人気急上昇!!"), 28, 141);
			} else {
				g.DrawString(LT("ﾌｨｰﾊﾞｰまで <0>", apdat_.player_.feverExp_.IsLvMax() ? "--" : "" + apdat_.player_.feverExp_.GetNextExp()), 28, 141);
			}
			g.PopFont();
			for(int i = 0; i < 2;i ++) {
				g.SetColor(i == 0 ? Graphics.GetColorOfRGB(3, 96, 175) : Graphics.GetColorOfRGB(230, 0, 18));
				g.FillRect(98 + i * 38 + 38, 145, 3, 3);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.PushFont(9);
				g.DrawString(i == 0 ? LT("男性客") : LT("女性客"), 104 + i * 38 + 38, 141);
				g.PopFont();
			}
			if(qlist1_ != null && processStep_ == 2) {
				apdat_.resCom_.DrawSeb(g, 205, 163, 12);
			}
			g.SetColor(AppData.COLOR_FONT_BLACK);
			// The bottom message is chosen in order. First comes the no-effect notice, once step 2
			// is reached with value1_ 1. Next is the weather bonus, before step 2 while value1_ is
			// 0. Otherwise the season change is shown.
			if(qlist1_ != null && processStep_ == 2 && value1_ == 1) {
				g.PushFont(11);
				g.DrawString(LT("この広告では効果が無いようです"), 112, 157, Graphics.HCENTER);
				g.PopFont();
			} else if(advert_ != null && advert_.IsWeatherUp() && value1_ == 0 && processStep_ != 2) {
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(LT("お天気で広告効果20%UP!!"), 112, 157, Graphics.HCENTER);
			} else {
				// For example, 120 fans now against 150 last season gives add -30, printed as sign
				// "-" and magnitude 30.
				int add = apdat_.player_.GetFanNum() - apdat_.player_.oldSeasonFan_;
				g.PushFont(11);
				g.DrawString(LT("前シーズンからの全体の伸び <0><1>", ((add < 0 ? "-" : "+") + "\t" + Math.Abs(add))), 112, 157, Graphics.HCENTER);
				g.PopFont();
			}
		}

		/// <summary>
		/// Static form of the chart, without animation. Cells with zero or negative counts are
		/// skipped entirely, and bars reach 70 pixels, scaled against the caller's FAN_MAX instead
		/// of 9999.
		/// </summary>
		static void DrawFunBox(Graphics g, string title, int[][] fan, int FAN_MAX) {
			apdat_.resWindow_.DrawSeb(g, 11, 25, 30, 0);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(title, 111, 28, Graphics.HCENTER);
			int dy = 4;
			apdat_.resWindow_.DrawSeb(g, 18, 63 + dy, 48);
			for(int i = 0; i < fan.Length; i++) {
				for(int j = 0; j < fan[i].Length; j++) {
					int num = fan[i][j];
					int fi = fan[i].Length * i + j;
					if(num <= 0) {
						continue;
					}
					int w = 14, h = 70 * Lib.GetRatio(num, FAN_MAX) / 100;
					int x = 34 + 46 * i + 21 * j + 6 - 4 - 2, y = 132 - h + 1 + dy;
					if(0 < h) {
						g.SetColor(j == 0 ? Graphics.GetColorOfRGB(3, 96, 175) : Graphics.GetColorOfRGB(230, 0, 18));
						g.FillRect(x, y, w, h);
					}
					Lib.DrawSebUV(g, apdat_.resWindow_, 49, x + w / 2, y, fi, apdat_.IsWinter() ? 0 : 1, 0, null);
				}
			}
			for(int i = 0; i < 2; i++) {
				g.SetColor(i == 0 ? Graphics.GetColorOfRGB(3, 96, 175) : Graphics.GetColorOfRGB(230, 0, 18));
				g.FillRect(98 + i * 38 + 38, 145, 3, 3);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.PushFont(9);
				g.DrawString(i == 0 ? LT("男性客") : LT("女性客"), 104 + i * 38 + 38, 141);
				g.PopFont();
			}
		}

		/// <summary>
		/// Mode 0 is the interactive view: it gets the spot/combo page plus the soft-label and fire
		/// actions in ProChipInfo.
		/// </summary>
		public static SubForm CreateMapChipInfo(game.map.MapChip chip) {
			SubForm sub = new SubForm(TYPE_CHIP_INFO);
			sub.chip_ = chip;
			sub.mode_ = 0;
			return sub;
		}

		/// <summary>
		/// The same form type in mode 1. InitChipInfo also counts matching instances into value1_
		/// and leaves out the spot/combo page and the mode-0 actions.
		/// </summary>
		public static SubForm CreateChipDetail(game.map.MapChip chip) {
			return new SubForm(TYPE_CHIP_INFO) {
				chip_ = chip,
				mode_ = 1,
			};
		}

		/// <summary>
		/// The order of chipPage_ is the order the left and right keys cycle through. ProChipInfo
		/// maps page ids to scrolls_ slots as 1→3, 2→0, 3→1, 4→2 and 5→4, while type 8 keeps its
		/// harvest list in slot 0.
		/// </summary>
		void InitChipInfo() {
			data.ChipModel model = chip_.building_.GetModel();
			chipPage_ = new List<int>();
			value1_ = 0;
			// In mode 1, value1_ counts entrances for type 6 models; for other types it counts
			// buildings on the current map that share the model id.
			if(mode_ == 1) {
				game.map.Map map = (game.map.Map)apdat_.player_.GetCurrentMap();
				if(model.type_ == 6) {
					value1_ = map.entrance_.Count;
				} else {
					for(int i = 0; i < map.buildAll_.Count; i++) {
						if(map.buildAll_[i].GetModel().id_ == model.id_) {
							value1_++;
						}
					}
				}
			}
			// Unused slots stay null. ProChipInfo reads only the slot of a page added here, so
			// every page must be added with its slot.
			scrolls_ = new ScrollList[5];
			if(model.type_ == 7) {
				game.map.Building build = (game.map.Building)chip_.building_;
				if(model.buildHotelType_ == 1) {
					chipPage_.Add(6);
				}
				if(model.buildHotelType_ == 2) {//ゲレンデ
					chipPage_.Add(0);
					chipPage_.Add(4);
					List<object> tups2 = new List<object>();
					bool winter2 = apdat_.IsWinter();
					for(int i = 0; i < apdat_.skiList_.Length; i++) {
						data.Ski ski = apdat_.skiList_[i];
						// A ski is listed only when it is present, its find_ is not 1, and
						// CheckSeason passes.
						if(ski == null || ski.find_ == 1) {
							continue;
						}
						if(!ski.CheckSeason()) {
							continue;
						}
						tups2.Add(ski);
					}
					scrolls_[2] = new ScrollList(tups2, 8, 16, 1, 0);
				} else if(model.IsInterestChip(false)) {
					chipPage_.Add(0);
					if(model.IsRestaurant() && 0 < model.foodList_.Count) {
						chipPage_.Add(3);
						scrolls_[1] = new ScrollList(model.GetFoodList(build), 4, 16, 1, 0);
					}
					chipPage_.Add(1);
					// Holds placeholder rows: two in mode 0 and one in mode 1.
					scrolls_[3] = new ScrollList(() => {
						List<object> tups3 = new List<object>();
						if(mode_ == 0) {
							tups3.Add(null);
							tups3.Add(null);
						} else if(mode_ == 1) {
							tups3.Add(null);
						}
						return tups3;
					}, 1, 1, 1, 0);
					// The spot/combo page exists only in mode 0 and lists spots before combos.
					if(mode_ == 0) {
						chipPage_.Add(2);
						List<object> tups = new List<object>();
						for(int i = 0; i < build.buildSpot_.Count; i++) {
							tups.Add(build.buildSpot_[i]);
						}
						for(int i = 0; i < build.buildCombo_.Count; i++) {
							tups.Add(build.buildCombo_[i]);
						}
						scrolls_[0] = new ScrollList(tups, 5, 16, 1, 0);
					}
				} else if(model.IsPisteHarvestChip(true)) {
					chipPage_.Add(0);
					chipPage_.Add(5);
					scrolls_[4] = new ScrollList(() => {
						List<object> tups3 = new List<object>();
						for(int i = 0; i < build.harvestTime_.Length; i++) {
							tups3.Add(build.harvestTime_[i]);
						}
						return tups3;
					}, 8, 16, 1, 0);
				}
			} else if(model.type_ == 8) {
				// Type 8 always gets page 0, so chipPage_ is never empty for the cycling in
				// ProChipInfo.
				chipPage_.Add(0);
				if(model.buildPisteType_ == 4) {
					chipPage_.Add(5);
					scrolls_[0] = new ScrollList(() => {
						List<object> tups3 = new List<object>();
						game.map.Building build = (game.map.Building)chip_.building_;
						for(int i = 0; i < build.harvestTime_.Length; i++) {
							tups3.Add(build.harvestTime_[i]);
						}
						return tups3;
					}, 8, 16, 1, 0);
				}
			}
		}

		/// <summary>
		/// Handles per-frame input for the chip form. It returns the result of Push or Pop when
		/// switching forms, and true otherwise.
		/// </summary>
		bool ProChipInfo() {
			data.ChipModel model = chip_.building_.GetModel();
			if(model.type_ == 7) {
				int page = -1;
				// The guard keeps the modulo from dividing by zero when InitChipInfo added no
				// pages; page then stays -1.
				if(0 < chipPage_.Count) {
					if(canvas_.CheckKeyRepeat(AppCanvas.KEY_LEFT)) {
						// Adding Count before the modulo keeps the index non-negative: with 3
						// pages, left from 0 gives (0-1+3)%3 = 2.
						chipPageScroll_ = (chipPageScroll_ - 1 + chipPage_.Count) % chipPage_.Count;
					}
					if(canvas_.CheckKeyRepeat(AppCanvas.KEY_RIGHT)) {
						chipPageScroll_ = (chipPageScroll_ + 1 + chipPage_.Count) % chipPage_.Count;
					}
					page = chipPage_[chipPageScroll_];
					// Pages 0 and 6 have no list, so scrollList_ keeps the last list it pointed
					// to.
					if(page == 2) {
						scrollList_ = scrolls_[0];
						scrollList_.Update();
					} else if(page == 3) {
						scrollList_ = scrolls_[1];
						scrollList_.Update();
					} else if(page == 4) {
						scrollList_ = scrolls_[2];
						scrollList_.Update();
					} else if(page == 1) {
						scrollList_ = scrolls_[3];
						scrollList_.Update();
					} else if(page == 5) {
						scrollList_ = scrolls_[4];
						scrollList_.Update();
					}
				}
				if(mode_ == 0) {
					// Label 68 opens the build-rank form on pages 0 and 6 or for any hotel type 2
					// chip. Other pages set label id 0 in that slot instead.
					if(page == 0 || page == 6 || model.buildHotelType_ == 2) {
						SetSoftLabel(68, 3);
						if(apdat_.IsPushSoftLabel(68)) {
							return Push(CreateBuildRank((game.map.Building)chip_.building_));
						}
					} else {
						SetSoftLabel(0, 3);
					}
					// Fire opens the resource form for interest chips or the tune list for hotel
					// type 4; other chips ignore it.
					if(canvas_.CheckKeyPulse(AppCanvas.KEY_FIRE)) {
						if(model.IsInterestChip(false)) {
							return Push(CreateChipAddResource(chip_));
						}else if(model.buildHotelType_ == 4) {
							return Push(new SubForm(TYPE_TUNE_LIST));
						}
					}
				}
			} else if(model.type_ == 8) {
				// No Count guard is needed here, since InitChipInfo added pages 0 and 5 for this
				// case.
				if(model.buildPisteType_ == 4) {
					if(canvas_.CheckKeyRepeat(AppCanvas.KEY_LEFT)) {
						chipPageScroll_ = (chipPageScroll_ - 1 + chipPage_.Count) % chipPage_.Count;
					}
					if(canvas_.CheckKeyRepeat(AppCanvas.KEY_RIGHT)) {
						chipPageScroll_ = (chipPageScroll_ + 1 + chipPage_.Count) % chipPage_.Count;
					}
					int page = chipPage_[chipPageScroll_];
					if(page == 5) {
						scrollList_ = scrolls_[0];
						scrollList_.Update();
					}
				}
			}
			// Soft label 3 closes the form in every type and mode.
			if(apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}
	}
}
