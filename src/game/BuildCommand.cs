/*
 * Builds and draws the row of context buttons shown for whatever the player has selected in
 * GameForm: a lift being laid out (int[]), a model being placed or moved (int state), a customer,
 * a map chip with a building, lift node or develop area, or a ChipModel. Init inspects the object
 * once and fills command_ with typed Command entries, each with a key and a closure that acts on
 * parent_, the player or the map. It can also fill buildInfo_ with live monthly-value rows. Update
 * is then called each frame to refresh those rows and run the first command whose key pulses. The
 * Draw* methods paint the buttons with a staggered fade-in plus info balloons through
 * DrawBigBalloon. CheckButtonActive greys out develop and reserve buttons the player cannot afford
 * or use yet.
 */
using System;
using System.Collections.Generic;

using main;
using data;
using ext.util;
using form;

using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.util;
using kairo.unity.graph;

namespace game {
	/// <summary>
	/// One instance serves one selection. Init should be called once after construction, because
	/// commands are only ever appended and each Command takes its key from its position in
	/// command_.
	/// </summary>
	public class BuildCommand {
		private const int UNIT_NINN = 0;
		private const int UNIT_PLUS_G = 1;
		private const int UNIT_MINUS_G = 2;
		private const int UNIT_KO = 3;

		public const int TYPE_DESTRUCT = 0;
		public const int TYPE_MOVE = 1;
		public const int TYPE_INFO = 2;
		public const int TYPE_DEVELOP = 3;
		public const int TYPE_TUNE = 4;
		public const int TYPE_UPDATE = 5;
		public const int TYPE_MODE_CHANGE = 6;
		public const int TYPE_OK = 7;
		public const int TYPE_CLOSE = 8;
		public const int TYPE_ROTATE = 9;
		public const int TYPE_EDIT = 10;
		public const int TYPE_BACK = 11;
		public const int TYPE_SUPPLY = 12;
		public const int TYPE_RESERVE = 13;
		public const int TYPE_BACKSPACE = 14;

		/// <summary>
		/// Indexed by a TYPE_ constant, it gives the index into AppData.SHORTCUT_ICON to draw for
		/// that button; for example TYPE_DEVELOP (3) draws icon 2.
		/// </summary>
		public static int[] TYPE_ICON_LIST = new int[]{ 7, 6, 5, 2, 10, 11, 9, 0, 1, 12, 13, 14, 8, 3, 4 };

		/// <summary>
		/// Passed to Lib.DrawNumAnime together with the per-row change counter kept in buildInfo_,
		/// so a number that has just changed is drawn with these per-frame values.
		/// </summary>
		public static int[] NUM_ANIME_TABLE = new int[]{ 0, -2, -4, -2, 0, 0 };

		/// <summary>
		/// Static, but reassigned from the singletons by every constructor.
		/// </summary>
		private static Canvas canvas_;
		private static AppData apdat_;
		private GameForm parent_;
		/// <summary>
		/// The selection Init was given; command closures and CheckObject read it back later, so it
		/// must stay the same object for the life of the commands.
		/// </summary>
		public object obj_;
		/// <summary>
		/// Counts frames since creation; Draw uses frame_ - i so button i appears i frames after
		/// the first.
		/// </summary>
		public int frame_ = 0;
		public MyFormBase.Button button_;
		public bool hide_ = false;

		public List<Command> command_ = new List<Command>();
		/// <summary>
		/// Type of the last command run by Update, or -1 if none has run yet.
		/// </summary>
		public int clickButtonType_ = -1;
		/// <summary>
		/// Each entry is {title, int[]{unit, last value, frames since change}, value getter,
		/// optional second getter}, as built by AddBuildInfo.
		/// </summary>
		public List<object[]> buildInfo_ = new List<object[]>();

		public BuildCommand(GameForm form) {
			parent_ = form;
			canvas_ = Canvas.GetInstance();
			apdat_ = AppData.GetInstance();
			SetButtonInfo();
		}

		/// <summary>
		/// A single shared Button object draws every command. The per-button state is passed in as
		/// the object argument, which is the command's TYPE_ value.
		/// </summary>
		private void SetButtonInfo() {
			button_ = new MyFormBase.Button(parent_, null);
			button_.SetArea(new MyFormBase.Button.Area((o) => {
				return apdat_.resCom_.seb[39].GetBoundingRect();
			}));
			button_.SetActive(CheckButtonActive);
			button_.SetRender(new MyFormBase.Button.Render((g, x, y, o) => {
				int type = (int)o;
				// TYPE_ICON_LIST holds no -1, so in practice the icon branch is taken.
				if (TYPE_ICON_LIST[type] == -1) {
					apdat_.resCom_.DrawSeb(g, x - 18, y - 18, 32);
				} else {
					AppData.SHORTCUT_ICON[TYPE_ICON_LIST[type]].Draw(g, x, y);
					// For the develop button, a "workers / staff" counter is drawn under the icon.
					// Each digit is 8 px wide and the separators add fixed gaps, so width centres
					// the counter on x; for example 3 workers and 12 staff give 8+1+7+1+16+1+9+4 =
					// 47.
					if (type == TYPE_DEVELOP) {
						g.PushRenderMode(0, 255, 0);
						int workerNum = apdat_.player_.GetWorkerNum();
						int staffNum = (int)apdat_.player_.state_[Player.STATE_WORKER_NUM];
						int width = Lib.GetNumWidth(workerNum) * 8 + 1 + 7 + 1 + Lib.GetNumWidth(staffNum) * 8 + 1 + 9 + 4;
						// The width sum includes 9 px that only apply in Japanese, so they are
						// removed for other languages to keep the counter centred.
						if (!Language.Japanese()) {
							width = width - 9;
						}
						float drawX = x - (width / 2) + 1;
						float ofsY = 16;
						apdat_.DrawNumImage(g, 14, workerNum, drawX, y + ofsY, 0, 1);
						drawX = drawX + Lib.GetNumWidth(workerNum) * 8 + 1;
						apdat_.resCom_.DrawSeb(g, drawX, y + ofsY, 14, 16);
						drawX = drawX + 8;
						apdat_.DrawNumImage(g, 14, staffNum, drawX, y + ofsY, 0, 1);
						drawX = drawX + Lib.GetNumWidth(staffNum) * 8 + 1;
						apdat_.resCom_.DrawSeb(g, drawX, y + 2 + ofsY, 14, 21);
						g.PopRenderMode();
					} else if (type == TYPE_UPDATE) {
						// The update button only adds markers when the selection is a restaurant
						// building; every other selection just shows the plain icon.
						if (!(obj_ is game.map.MapChip)) {
							return;
						}
						game.map.MapChip chip = (game.map.MapChip)obj_;
						if (chip.building_ == null) {
							return;
						}
						ChipModel model = chip.building_.GetModel();
						if (model == null || !model.IsRestaurant()) {
							return;
						}
						bool createFood = model.CheckCreateFood();
						bool newFood = model.CheckNewFood();
						int ofs = 0;
						if (createFood) {
							apdat_.resCom_.DrawSeb(g, x - 9, y - 12 - 12 + ofs, 91);
						}
						if (newFood) {
							parent_.DrawNewMark(g, x - 9, y - 12 - 12 + ofs, true);
						}
					}
				}
			}));
		}

		/// <summary>
		/// Fills command_ from the type of obj and returns true only if at least one command was
		/// added. Some branches return false early, for example a customer with a school, or a
		/// building whose model has noBuild_ equal to 0. The int[] form is lift editing, where
		/// liftInfo[0] selects which commands apply: 0 gives rotate, 1 gives mode change, and 2
		/// gives both.
		/// </summary>
		public bool Init(object obj) {
			this.obj_ = obj;
			if (obj is int[]) {
				int[] liftInfo = (int[])obj;
				int mode = liftInfo[0];
				if (mode == 0 || mode == 2) {
					// Rotate flips liftReverse_ and asks for the candidate placement positions. If
					// the lift is marked as ended and none fit, it falls back to
					// GetLiftSetPos(false) and shows a popup instead of updating the map preview.
					AddCommand(TYPE_ROTATE, new Command.Func(() => {
						parent_.liftReverse_ = parent_.liftReverse_ ? false : true;
						var canPosBool = parent_.GetLiftSetPos(true);
						if(parent_.liftEnd_ && canPosBool.Count <= 0) {
							canPosBool = parent_.GetLiftSetPos(false);
							apdat_.RemoveAllPopup();
							apdat_.AddPopup(Language.LT("下に障害物があります"));
						} else {
							apdat_.player_.UpdataMapInfo(new Player.BuildLiftInfo(parent_.editLift_, parent_.liftReverse_, parent_.liftEnd_), true);
						}
						// Once a candidate position exists and the lift has nodes, the camera
						// moves to the first candidate cell so the player sees where the lift now
						// goes.
						if(0 < canPosBool.Count && 0 < parent_.editLift_.node_.Count) {
							int[] inf = canPosBool[0].GetCellCenter();
							parent_.Push(SubForm.CreateMoveCamera(inf[0], inf[1], 10));
						}
					}));
				}
				if(mode == 1 || mode == 2) {
					// Mode change is only offered once the lift has more than one node.
					if(1 < parent_.editLift_.node_.Count) {
						AddCommand(TYPE_MODE_CHANGE, new Command.Func(() => {
							// This toggles liftEnd_ through apdat_.frmGame_ rather than parent_,
							// then applies the same fallback-and-popup logic as rotate.
							apdat_.frmGame_.liftEnd_ = apdat_.frmGame_.liftEnd_ ? false : true;
							var canPosBool = parent_.GetLiftSetPos(true);
							if(canPosBool.Count <= 0) {
								canPosBool = parent_.GetLiftSetPos(false);
								apdat_.RemoveAllPopup();
								apdat_.AddPopup(Language.LT("下に障害物があります"));
							}
							if(0 < canPosBool.Count) {
								int[] inf = canPosBool[0].GetCellCenter();
								parent_.Push(SubForm.CreateMoveCamera(inf[0], inf[1], 10));
							}
						}));
					}
				}
				if(0 < parent_.editLift_.node_.Count) {
					// Back removes the most recently added node. When that empties the lift, the
					// map preview is refreshed; either way the camera moves to the removed node's
					// cell.
					AddCommand(TYPE_BACK, new Command.Func(() => {
						game.map.LiftSet.Node node = parent_.editLift_.node_[parent_.editLift_.node_.Count - 1];
						parent_.editLift_.node_.Remove(node);
						if(parent_.editLift_.node_.Count <= 0) {
							apdat_.player_.UpdataMapInfo(new Player.BuildLiftInfo(parent_.editLift_, parent_.liftReverse_, parent_.liftEnd_), true);
						}
						int[] inf = apdat_.player_.GetCurrentMap().GetCellCenter(node.ax_, node.ay_);
						parent_.Push(SubForm.CreateMoveCamera(inf[0], inf[1], 10));
					}));
				}
			} else if (obj is ChipModel) {
				ChipModel chipModel = (ChipModel)obj;
				if (chipModel.type_ == ChipModel.TYPE_PISTE_BUILD && chipModel.pisteLight_ == 0) {
					// A ChipModel selection only offers lamp colour cycling for piste builds with
					// pisteLight_ equal to 0. buildLightColor_ wraps over LAMP_COLOR, so with 4
					// colours it goes 3 to 0.
					command_.Add(new Command(TYPE_MODE_CHANGE, command_.Count, () => {
						parent_.buildLightColor_ = (parent_.buildLightColor_ + 1) % game.map.Building.LAMP_COLOR.Length;
					}));
				}
			} else if (obj is HumanCustomer) {
				if (((HumanCustomer)obj).school_ != null) {
					return false;
				}
				command_.Add(new Command(TYPE_INFO, command_.Count, () => {
					parent_.Push(SubForm.CreateCustomerDetail((HumanCustomer)obj_));
				}));
			} else if (obj is int) {
				// An int selection is a GameForm state. In STATE_BUILD the commands come from the
				// model picked by buildNo_; in STATE_REPLACE they come from replaceModel_, but
				// only once a replace position is set (not both -1).
				int state = (int)obj;
				if (state == GameForm.STATE_BUILD) {
					ChipModel buildModel = apdat_.chipModelList_[parent_.buildNo_];
					AddBuildCommand(buildModel);
				} else if (state == GameForm.STATE_REPLACE) {
					if (parent_.replaceX_ == -1 && parent_.replaceY_ == -1) {
					} else {
						AddBuildCommand(parent_.replaceModel_);
					}
				}
			} else if (obj is game.map.MapChip) {
				game.map.MapChip mapChip = (game.map.MapChip)obj;
				if (mapChip.building_ is game.map.Building) {
					game.map.Building build = (game.map.Building)mapChip.building_;
					ChipModel model = build.GetModel();
					if (model.noBuild_ == 0) {
						return false;
					}
					// Model type 6 is handled entirely here. If more than one door variant exists,
					// a single mode-change command cycles the door, inner-wall and outer-wall ids
					// together, and Init returns without adding any other command.
					if (model.type_ == 6) {
						List<WallDoor> doors = WallDoor.GetList(0);
						List<WallDoor> inWalls = WallDoor.GetList(1);
						List<WallDoor> outWalls = WallDoor.GetList(2);
						if (1 < doors.Count) {
							AddCommand(TYPE_MODE_CHANGE, new Command.Func(() => {
								ChangeWall(doors, ref apdat_.player_.state_[Player.STATE_DOOR]);
								ChangeWall(inWalls, ref apdat_.player_.state_[Player.STATE_IN_WALL]);
								ChangeWall(outWalls, ref apdat_.player_.state_[Player.STATE_OUT_WALL]);
							}), null);
							return true;
						} else {
							return false;
						}
					}
					// A shop building that fails IsShopStockOk gets only the resupply command
					// (plus update, if that flag is open). The early return keeps info, move and
					// destruct off the bar until stock is fixed.
					if (model.IsShopBuild() && !build.IsShopStockOk()) {
						if (apdat_.player_.CheckEventFlag(Player.FLAG_OPEN_SHOP_UPDATE)) {
							AddCommand(TYPE_UPDATE, new Command.Func(() => {
								parent_.Push(SubForm.CreateChipAddResource((game.map.MapChip)obj_));
							}));
						}
						AddCommand(TYPE_SUPPLY, new Command.Func(() => {
							build.ResetShopInfo();
							apdat_.AddPopup(Language.LT("商品を補充しました"));
						}));
						return true;
					}
					// Selecting a hotel building fires a command event chosen by buildHotelType_,
					// checked in this order. The character is the first clerk's model id
					// (charaType 3) when clerks exist, otherwise charaType 0. This runs during
					// Init, not when a button is pressed.
					if (model.type_ == ChipModel.TYPE_HOTEL_BUILD) {
						int eventId = -1;
						int charaType = -99;
						int charaId = -1;
						if (model.buildHotelType_ == 4) {
							eventId = 15;
						} else if (model.buildHotelType_ == 2) {
							eventId = 16;
						} else if (model.buildHotelType_ == ChipModel.HOTEL_SHOP) {
							eventId = 17;
						} else if (model.buildHotelType_ == ChipModel.HOTEL_RESTAURANT) {
							eventId = 18;
						} else if (model.IsInterestChip(false)) {
							eventId = 19;
						}
						if (build.clerks_ != null && 0 < build.clerks_.Count) {
							charaType = 3;
							charaId = build.clerks_[0].modelID_;
						} else {
							charaType = 0;
						}
						if (eventId != -1) {
							apdat_.frmGame_.AddCommandEvent(eventId, charaType, charaId, model.name_);
						}
					}
					// Lobby info rows: the front desk shows totals for the whole player, buildings
					// with a food list show guests, sales, cost and stock, and other qualifying
					// hotel types show guests and sales. DrawLobbyInfo draws these rows.
					if (model.type_ == ChipModel.TYPE_HOTEL_BUILD) {
						if (model.buildHotelType_ == ChipModel.HOTEL_FRONT) {
							AddBuildInfo(Language.LT("全体来客数"), UNIT_NINN, () => {
								return apdat_.player_.count_[Player.COUNT_MONTH_GUEST];
							});
							AddBuildInfo(Language.LT("全体利益"), UNIT_PLUS_G, () => {
								return (int)apdat_.player_.GetMonthProfit();
							});
						} else if (0 < model.foodList_.Count) {
							AddBuildInfo(Language.LT("来客人数"), UNIT_NINN, () => {
								return build.GetGuestNum();
							});
							AddBuildInfo(Language.LT("売上"), UNIT_PLUS_G, () => {
								return (int)build.monthlyProfit_;
							});
							AddBuildInfo(Language.LT("材料費"), UNIT_MINUS_G, () => {
								return (int)build.monthlyCost_;
							});
							AddBuildInfo(Language.LT("在庫"), UNIT_KO, () => {
								return build.foodStockAllNum_;
							}, () => {
								return build.foodStockAllMax_;
							});
						} else if (model.IsInterestChip(false) || model.buildHotelType_ == 2 || model.buildHotelType_ == 1) {
							AddBuildInfo(Language.LT("来客人数"), UNIT_NINN, () => {
								return build.GetGuestNum();
							});
							AddBuildInfo(Language.LT("売上"), UNIT_PLUS_G, () => {
								return (int)build.monthlyProfit_;
							});
						}
					}
					if (model.type_ == ChipModel.TYPE_PISTE_BUILD && model.pisteLight_ == 0) {
						AddCommand(TYPE_MODE_CHANGE, new Command.Func(() => {
							build.lampColor_ = (build.lampColor_ + 1) % game.map.Building.LAMP_COLOR.Length;
						}));
					}
					// Hotel type 4 also gets a tune command that opens SubForm 41.
					if (model.type_ == ChipModel.TYPE_HOTEL_BUILD && model.buildHotelType_ == 4) {
						AddCommand(TYPE_TUNE, new Command.Func(() => {
							parent_.Push(new SubForm(41));
						}));
					}
					if (model.IsInterestChip(false) && apdat_.player_.CheckEventFlag(Player.FLAG_OPEN_SHOP_UPDATE)) {
						AddCommand(TYPE_UPDATE, new Command.Func(() => {
							parent_.Push(SubForm.CreateChipAddResource((game.map.MapChip)obj_));
						}));
					}
					// Every building that reaches this point gets info, move and destruct, in that
					// order. That puts them last in command_, so they take the later key slots.
					AddCommand(TYPE_INFO, new Command.Func(() => {
						parent_.Push(SubForm.CreateMapChipInfo((game.map.MapChip)obj_));
					}));
					AddCommand(TYPE_MOVE, new Command.Func(() => {
						parent_.ReplaceMode((game.map.MapChip)obj_);
					}));
					// DestructCheck may refuse. Otherwise the map's score is saved before the chip
					// is removed and the score effect is created after it, so the snapshot
					// reflects the map with the building still present.
					AddCommand(TYPE_DESTRUCT, new Command.Func(() => {
						if (!parent_.DestructCheck((game.map.MapChip)obj_)) {
							return;
						}
						game.map.MapChip chip = (game.map.MapChip)obj_;
						game.map.Map map = chip.map_;
						map.SaveOldScore();
						parent_.DestructChip(chip);
						map.CreateScoreEffect();
					}));
				} else if (mapChip.building_ is game.map.LiftSet.Node) {
					game.map.LiftSet.Node node = (game.map.LiftSet.Node)mapChip.building_;
					// Lift nodes that are not destructible get no bar at all.
					if(!node.IsDestruct()) {
						return false;
					}
					apdat_.frmGame_.AddCommandEvent(20, Talk.CHAR_NONE, 0, string.Empty);
					AddCommand(TYPE_INFO, new Command.Func(() => {
						parent_.Push(SubForm.CreateLiftInfo((game.map.MapChip)obj_));
					}));
					AddCommand(TYPE_EDIT, new Command.Func(() => {
						apdat_.eventList_[EventData.EV_FIRST_BUILD_LIFT].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
						parent_.EditLiftMode(node);
					}));
					AddCommand(TYPE_DESTRUCT, new Command.Func(() => {
						// The last remaining lift set on a map cannot be removed; a dialog is
						// shown instead.
						if(((game.map.MapChip)obj_).map_.liftSet_.Count == 1) {
							parent_.Push(SubForm.MakeDialog(Language.LT("リフトの最後の一つは<br>撤去出来ません")));
						} else {
							parent_.DestructChip((game.map.MapChip)obj_);
						}
					}));
				} else if (mapChip.GetDevelopArea() != null) {
					// Develop-area chips need the develop flag to be open, and are skipped when
					// baseType_ is 7.
					if (!apdat_.player_.CheckEventFlag(Player.FLAG_OPEN_DEVELOP)) {
						return false;
					}
					if (mapChip.baseType_ == 7) {
						return false;
					}
					// With reservations pending, the clicked area is added to developReserve_ as
					// its 3x3 block origin (for example ax 7, ay 4 becomes 6, 3). The combined
					// cost is paid, workers are sent to the whole list, and the list is reset.
					// Without reservations, only this area's cost is paid and one worker is sent.
					AddCommand(TYPE_DEVELOP, new Command.Func(() => {
						if (0 < parent_.developReserve_.Count) {
							int cost = parent_.GetDevelopReserveCost();
							game.map.MapChip tag_chip = (game.map.MapChip)obj_;
							game.map.Map tag_map = (game.map.Map)parent_.GetCurrentMap();
							int x = tag_chip.ax_ / 3 * 3;
							int y = tag_chip.ay_ / 3 * 3;
							parent_.developReserve_.Add(tag_map.mapchips_[y][x]);
							// 開発料払って、作業員追加
							apdat_.player_.AddMoney(5, -cost);
							apdat_.player_.AddWorker(parent_.developReserve_);
							parent_.developReserve_ = new List<game.map.MapChip>();
						} else {
							DevelopArea dev = ((game.map.MapChip)obj_).GetDevelopArea();
							apdat_.player_.AddMoney(5, -dev.GetCost());
							apdat_.player_.AddWorker((game.map.MapChip)obj_);
						}
					}));
					// 予約につけれるか
					if (parent_.developReserve_.Count < 2) {
						List<game.map.MapChip> recheck = apdat_.frmGame_.GetDevelopReserveArea((game.map.MapChip)obj_);
						// 近くに開拓中であれば、予約が出来る
						if (0 < recheck.Count) {
							AddCommand(TYPE_RESERVE, new Command.Func(() => {
								// The first reservation switches GameForm into
								// STATE_DEVELOP_RESERVE; later ones just append the block origin.
								if (parent_.developReserve_.Count <= 0) {
									parent_.ChangeState(GameForm.STATE_DEVELOP_RESERVE);
								}
								game.map.MapChip tag_chip = (game.map.MapChip)obj_;
								game.map.Map tag_map = (game.map.Map)parent_.GetCurrentMap();
								int x = tag_chip.ax_ / 3 * 3;
								int y = tag_chip.ay_ / 3 * 3;
								parent_.developReserve_.Add(tag_map.mapchips_[y][x]);
							}));
						}
					}
					// While reserving, an extra button with an empty action is added:
					// TYPE_BACKSPACE (14) if something is reserved, otherwise TYPE_CLOSE (8).
					if (parent_.state_ == GameForm.STATE_DEVELOP_RESERVE) {
						int sec = 0 < parent_.developReserve_.Count ? 14 : 8;
						AddCommand(sec, new Command.Func(() => {
						}));
					}
					AddCommand(TYPE_INFO, new Command.Func(() => {
						parent_.Push(SubForm.CreateHarvestInfo(((game.map.MapChip)obj_).GetDevelopArea()));
					}));
				}
			}
			return (0 < command_.Count);
		}

		/// <summary>
		/// Moves id to the next entry's id in list, wrapping at the end; if the current id is not
		/// found, it starts from index 0. For example, ids [3,5,9] with id 9 give 3, and an unknown
		/// id gives 5. The list must not be empty.
		/// </summary>
		private void ChangeWall(List<WallDoor> list, ref SecureInt id) {
			int index = 0;
			for (int i = 0; i < list.Count; i++) {
				if(list[i].id_ == (int)id) {
					index = i;
					break;
				}
			}
			id = (SecureInt)list[(index + 1) % list.Count].id_;
		}

		private delegate int BuildValue();

		/// <summary>
		/// Reads the value once as the starting value, with a change counter of 0. English titles
		/// get a trailing colon unless they already have one.
		/// </summary>
		private void AddBuildInfo(string title, int unit, BuildValue value, BuildValue value2 = null) {
			int value1 = value.Invoke();
			if (Language.English() && !title.Contains(":")) {
				title += ":";
			}
			buildInfo_.Add(new object[]{ title, new int[]{ unit, value1, 0 }, value, value2 });
		}

		/// <summary>
		/// Passes the current count as the index, so the Command constructor picks the default key
		/// for that slot unless overwriteKey is given.
		/// </summary>
		private void AddCommand(int type, Command.Func func, int[] overwriteKey = null) {
			command_.Add(new Command(type, command_.Count, func, overwriteKey));
		}

		/// <summary>
		/// Commands for placing a model: lamp colour for piste builds, entrance cycling for type 6
		/// when more than one door exists, and rotation for models that allow it.
		/// </summary>
		private void AddBuildCommand(ChipModel model) {
			if (model.type_ == ChipModel.TYPE_PISTE_BUILD && model.pisteLight_ == 0) {
				AddCommand(TYPE_MODE_CHANGE, new Command.Func(() => {
					parent_.buildLightColor_ = (parent_.buildLightColor_ + 1) % game.map.Building.LAMP_COLOR.Length;
				}));
			}
			if (model.type_ == 6) {
				List<WallDoor> list = WallDoor.GetList(0);
				if (1 < list.Count) {
					AddCommand(TYPE_MODE_CHANGE, new Command.Func(() => {
						parent_.buildEntrance_ = (parent_.buildEntrance_ + 1) % list.Count;
					}));
				}
			}
			if (model.IsRotate()) {
				AddCommand(TYPE_ROTATE, new Command.Func(() => {
					// When exRotate_ is 0, rotation steps buildExRotate_ through the frames of seb
					// 1 (from -1 it first becomes 0, so the first press gives 1). Otherwise it
					// steps buildRotate_ through DIR_LIST until it reaches a direction with a seb
					// id other than -1, trying at most one full turn.
					if (model.exRotate_ == 0) {
						int max = model.GetSeb(1).GetMaxFrame();
						if (parent_.buildExRotate_ == -1) {
							parent_.buildExRotate_ = 0;
						}
						parent_.buildExRotate_ = (parent_.buildExRotate_ + 1) % max;
					} else {
						for (int i = 0; i < Lib.DIR_LIST.Length; i++) {
							parent_.buildRotate_ = (parent_.buildRotate_ + 1) % Lib.DIR_LIST.Length;
							if (model.GetSebID(parent_.buildRotate_) != -1) {
								break;
							}
						}
					}
					apdat_.player_.UpdataMapInfo(new Player.BuildChipInfo(model, parent_.buildRotate_));
				}));
			}
		}

		/// <summary>
		/// Tells whether obj is still the selection these commands were built for. Chips count as
		/// the same if either chip has a develop area and both share a develop origin, or otherwise
		/// if they share a building. Ints compare by value, and anything else by reference, with
		/// null never matching.
		/// </summary>
		public bool CheckObject(object obj) {
			if (obj is game.map.MapChip && this.obj_ is game.map.MapChip) {
				game.map.MapChip chip = (game.map.MapChip)obj;
				if (chip.GetDevelopArea() != null || ((game.map.MapChip)this.obj_).GetDevelopArea() != null) {
					return (chip.GetDevelopAx() == ((game.map.MapChip)this.obj_).GetDevelopAx() && chip.GetDevelopAy() == ((game.map.MapChip)this.obj_).GetDevelopAy());
				}
				return (chip.building_ == ((game.map.MapChip)this.obj_).building_);
			} else if (obj is int && this.obj_ is int) {
				return ((int)obj == (int)this.obj_);
			}
			return (obj != null && obj == this.obj_);
		}

		/// <summary>
		/// Returns false while hidden. It returns true when obj is no longer the selection, and
		/// true after running a command whose key pulsed (only the first one found runs); otherwise
		/// it returns false.
		/// </summary>
		public bool Update(object obj) {
			if (hide_) {
				return false;
			}
			if (!CheckObject(obj)) {
				return true;
			}
			// Each row's change counter grows every frame and resets to 0 when the getter returns
			// a new value. That counter drives the number animation in DrawLobbyInfo.
			if (buildInfo_ != null && 0 < buildInfo_.Count) {
				for (int i = 0; i < buildInfo_.Count; i++) {
					object[] set = buildInfo_[i];
					int[] unit = (int[])set[1];
					int value1 = ((BuildValue)set[2]).Invoke();
					unit[2]++;
					if (unit[1] != value1) {
						unit[1] = value1;
						unit[2] = 0;
					}
				}
			}
			frame_++;
			for (int i = 0; i < command_.Count; i++) {
				Command command = command_[i];
				if (!canvas_.CheckKeyPulse(command.key_)) {
					continue;
				}
				clickButtonType_ = command.type_;
				if (command.func_ != null) {
					command.func_.Invoke();
				}
				return (true);
			}
			return (false);
		}

		public void Frame() {
			frame_++;
		}

		/// <summary>
		/// Buttons sit 40 px apart and each fades and slides in over its own delay. For develop
		/// areas and lift editing, width is used as a centre x and y as the baseline, which is how
		/// DrawDevelopAreaInfo places them under its balloon. Otherwise, width and height are the
		/// screen size: with 3 buttons and width 320, x = (320-120)/2+20 = 120, so buttons sit at
		/// 120, 160 and 200, centred on 160.
		/// </summary>
		public void Draw(Graphics g, int width, int height) {
			if (hide_) {
				return;
			}
			if ((obj_ is game.map.MapChip && ((game.map.MapChip)obj_).GetDevelopArea() != null) || obj_ is int[]) {
				int size = 40 * command_.Count;
				int x = width - size / 2 + 20;
				int y = height;
				for (int i = 0; i < command_.Count; i++) {
					int wait = frame_ - i;
					if (wait < 0) {
						continue;
					}
					Lib.SetAlpha(g, Graph.Easing(0, 255, 5, wait, 80));
					button_.Draw(g, x + i * 40, y + Graph.Easing(40, 0, 5, wait, 80), 
						MyFormBase.Click(command_[i].touch_, 1, 1), command_[i].type_);
					Lib.ClearAlpha(g);
				}
			} else {
				int size = 40 * command_.Count;
				int x = (width - size) / 2 + 20;
				int y = height - 34;
				for (int i = 0; i < command_.Count; i++) {
					int wait = frame_ - i;
					if (wait < 0) {
						continue;
					}
					Lib.SetAlpha(g, Graph.Easing(0, 255, 3, wait, 80));
					button_.Draw(g, x + i * 40, y + Graph.Easing(40, 0, 3, wait, 80), 
						MyFormBase.Click(command_[i].touch_, 1, 1), command_[i].type_);
					Lib.ClearAlpha(g);
				}
			}
		}

		/// <summary>
		/// The bar is also treated as hidden while the top form is a SubForm of type 0.
		/// </summary>
		private bool IsHide() {
			if (hide_) {
				return true;
			}
			FormManager mgr = FormManager.GetInstance();
			FormBase form = mgr.GetTopForm();
			if (form is SubForm) {
				SubForm subForm = (SubForm)form;
				return (subForm.type_ == 0);
			}
			return (false);
		}

		/// <summary>
		/// Draws the develop-area balloon anchored one cell inside the area's origin. The position
		/// is scaled by scale percent and then raised or lowered by 60*(100-scale)/100: +30 at
		/// scale 50, 0 at 100. The buttons are then drawn centred under the balloon that
		/// DrawBigBalloon returns.
		/// </summary>
		public void DrawDevelopAreaInfo(Graphics g, int ofsX, int ofsY, int scale) {
			if (IsHide()) {
				return;
			}
			if (!(obj_ is game.map.MapChip)) {
				return;
			}
			game.map.MapChip chip = (game.map.MapChip)obj_;
			game.map.Map map = chip.map_;
			DevelopArea dev = chip.GetDevelopArea();
			if (dev != null) {
				int[] inf0 = map.GetCellCenter(chip.GetDevelopAx() + 1, chip.GetDevelopAy() + 1);
				inf0[0] = (inf0[0] + ofsX) * scale / 100;
				inf0[1] = (inf0[1] + ofsY - game.map.Map.STEP_Y) * scale / 100;
				inf0[1] = inf0[1] + 60 * (100 - scale) / 100;
				int[][] list = dev.GetHarvestList();
				inf0 = DrawBigBalloon(g, inf0[0], inf0[1], 140, 
					list.Length, new DrawHeader((x, y, w, h) => {
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(Language.LT("開拓で獲得"), x + w / 2, y + 4, 2);
					}), new DrawMainBlock((x, y, w, h, start, showMax, STEP) => {
						for (int i = start; i < start + showMax && i < list.Length; i++) {
							Harvest harv = apdat_.harvestList_[list[i][0]];
							int ay = y + (i - start + 1) * STEP + 4 + 2;
							harv.DrawIcon(g, x + 4, ay - 2);
							g.SetColor(AppData.COLOR_FONT_BLACK);
							g.DrawString(harv.name_, x + 4 + 20, ay);
						}
					}), new DrawFooter((x, y, w, h) => {
						string inf = "";
						// While reserving, the footer shows a missing tool or the combined reserve
						// cost. Otherwise it checks, in order: work already in progress, the
						// surroundings, tools, then this area's own cost. Any cost is shown in red
						// when the player's money is below it.
						if (parent_.state_ == GameForm.STATE_DEVELOP_RESERVE) {
							int cost = parent_.GetDevelopReserveCost();
							if (dev.developItem_ == 0 && !apdat_.player_.CheckEventFlag(Player.FLAG_CHAIN_SAW)) {
								inf = Language.LT("<co=255,0,0>チェーンソー</co>が必要です");
							} else if (dev.developItem_ == 1 && !apdat_.player_.CheckEventFlag(Player.FLAG_ROCK_DRILL)) {
								inf = Language.LT("<co=255,0,0>削岩機</co>が必要です");
							} else {
								string value = Lib.CommaMoney(cost);
								if (apdat_.player_.GetMoney() < cost) {
									value = "<co=255,0,0>" + value + "</co>";
								}
								inf = Language.LT("", value);
							}
						} else if (!apdat_.player_.WorkerCheck(chip)) {
							inf = Language.LT("<co=255,0,0>開拓中です</co>");
						} else if (!map.CheckDevelop(chip)) {
							inf = Language.LT("<co=255,0,0>周囲</co>を開拓しましょう");
						} else if (dev.developItem_ == 0 && !apdat_.player_.CheckEventFlag(Player.FLAG_CHAIN_SAW)) {
							inf = Language.LT("<co=255,0,0>チェーンソー</co>が必要です");
						} else if (dev.developItem_ == 1 && !apdat_.player_.CheckEventFlag(Player.FLAG_ROCK_DRILL)) {
							inf = Language.LT("<co=255,0,0>削岩機</co>が必要です");
						} else {
							string value = Lib.CommaMoney(dev.GetCost());
							if (apdat_.player_.GetMoney() < dev.GetCost()) {
								value = "<co=255,0,0>" + value + "</co>";
							}
							inf = Language.LT("", value);
						}
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.PushFont(11);
						g.DrawString2(inf, x + w / 2, y + h - 20 + 2 + 1 + 1, 2);
						g.PopFont();
					}), 16);
				Draw(g, inf0[0] + inf0[2] / 2, inf0[1] + inf0[3] + 30);
			}
		}

		/// <summary>
		/// Shows one row per harvest entry. In-season rows get a count and a progress bar;
		/// out-of-season rows get a text label instead.
		/// </summary>
		public void DrawHarvestInfo(Graphics g, int ofsX, int ofsY, int scale) {
			if (IsHide()) {
				return;
			}
			if (!(obj_ is game.map.MapChip)) {
				return;
			}
			game.map.MapChip chip = (game.map.MapChip)obj_;
			game.map.Map map = chip.map_;
			if (!chip.IsHarvestChip(true)) {
				return;
			}
			game.map.Building build = (game.map.Building)chip.building_;
			int[] inf0 = map.GetCellCenter(build.ax_ - (build.width_ - 1) + 1, build.ay_ - (build.height_ - 1) + 1);
			inf0[0] = (inf0[0] + ofsX) * scale / 100;
			inf0[1] = (inf0[1] + ofsY - game.map.Map.STEP_Y) * scale / 100;
			// Buildings narrower or shorter than 2 cells are anchored from the parent chip
			// instead, one step higher.
			if (build.width_ < 2 || build.height_ < 2) {
				inf0 = map.GetCellCenter(chip.building_.parent_.ax_ - 1, chip.building_.parent_.ay_ - 1);
				inf0[0] = (inf0[0] + ofsX) * scale / 100;
				inf0[1] = (inf0[1] + ofsY - game.map.Map.STEP_Y * 2) * scale / 100;
			}
			if (100 < scale) {
				inf0[1] = inf0[1] + 60 * (100 - scale) / 100;
			}
			DrawBigBalloon(g, inf0[0], inf0[1], 160, 
				build.harvestTime_.Length, new DrawHeader((x, y, w, h) => {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(Language.LT("獲得数"), x + w - 12, y + 4, 4);
				}), new DrawMainBlock((x, y, w, h, start, showMax, STEP) => {
					for (int i = start; i < start + showMax && i < build.harvestTime_.Length; i++) {
						int[] time = build.harvestTime_[i];
						Harvest harv = apdat_.harvestList_[time[0]];
						int ay = y + (i - start + 1) * STEP + 4 + 2;
						harv.DrawIcon(g, x + 4, ay - 2);
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(harv.name_, x + 4 + 20, ay + 1);
						// The season check is a bit test: a harvest shows progress only when its
						// season mask shares a bit with the current season flag.
						if ((harv.harvestSeason_ & apdat_.GetSeasonFlag()) != 0) {
							int fix = 1;
							apdat_.DrawNumImage(g, 14, time[2], x + w - 16 - 8, ay + fix, 0, 4);
							apdat_.resCom_.DrawSeb(g, x + w - 16 - 8, ay + fix, 14, 22);
							int bx;
							int by;
							int bw;
							int bh;
							bx = x + w - 16 - 8 - 8;
							by = ay + 10 + fix;
							bw = 18;
							bh = 4;
							g.SetColor(0, 0, 0);
							g.FillRect(bx, by, bw, bh);
							// The fill is the inner 16 px times the ratio of time[1] to
							// harvestHour_; for example, a 50 ratio fills 8 px.
							bw = (bw - 2) * Lib.GetRatio(time[1], harv.harvestHour_) / 100;
							if (0 < bw) {
								g.SetColor(0, 255, 0);
								g.FillRect(bx + 1, by + 1, bw, bh - 1 - 1);
							}
						} else {
							g.SetColor(AppData.COLOR_FONT_BLACK);
							g.DrawString(Language.LT("季節外"), x + w - 12, ay + 1, 4);
						}
					}
				}), new DrawFooter((x, y, w, h) => {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString2(Language.LT("翌月に自動回収されます"), x + w / 2, y + h - 20 + 2 + 1, 2);
				}), 16);
		}

		public void DrawOverwriteInfo(Graphics g, int ofsX, int ofsY, int scale) {
		}

		/// <summary>
		/// Only hotel buildings with at least one buildInfo_ row get this balloon. Rows use a 16 px
		/// step when there are at most 2, otherwise 13 px.
		/// </summary>
		public void DrawLobbyInfo(Graphics g, int ofsX, int ofsY, int scale) {
			if (IsHide()) {
				return;
			}
			if (!(obj_ is game.map.MapChip)) {
				return;
			}
			game.map.MapChip chip = (game.map.MapChip)obj_;
			game.map.Map map = chip.map_;
			if (!(chip.building_ is game.map.Building)) {
				return;
			}
			ChipModel model = ((game.map.Building)chip.building_).GetModel();
			if (model.type_ != ChipModel.TYPE_HOTEL_BUILD) {
				return;
			}
			if (buildInfo_.Count == 0) {
				return;
			}
			int[] inf0 = map.GetCellCenter(chip.building_.parent_.ax_ - 1, chip.building_.parent_.ay_ - 1);
			inf0[0] = (inf0[0] + ofsX) * scale / 100;
			inf0[1] = (inf0[1] + ofsY - game.map.Map.STEP_Y * 2) * scale / 100;
			if (100 < scale) {
				inf0[1] = inf0[1] + 60 * (100 - scale) / 100;
			}
			DrawBigBalloon(g, inf0[0], inf0[1], 120, 
				buildInfo_.Count, new DrawHeader((x, y, w, h) => {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(Language.LT("月間情報"), x + w / 2, y + 4, 2);
				}), new DrawMainBlock((x, y, w, h, start, showMax, STEP) => {
					// This loop draws every row, so the paging start mostly shifts the y position.
					for(int i = 0; i < buildInfo_.Count; i++) {
						object[] set = buildInfo_[i];
						string title = (string)set[0];
						int[] unit = (int[])set[1];
						int value1 = ((BuildValue)set[2]).Invoke();
						BuildValue func = (BuildValue)set[3];
						int ay = y + (i - start + 1) * STEP + 4 + 2 + 2;
						int add = 2;
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(title, x + 4, ay);
						if (unit[0] == UNIT_NINN) {
							// 数値
							int[] inf = Lib.DrawNumAnime(g, value1, x + w - 4 - 20 + 4 + add, ay + 1, 4, 
								14, -1, NUM_ANIME_TABLE, unit[2], 1);
							apdat_.resCom_.DrawSeb(g, inf[0] + inf[2] + 2 + add, inf[1] + 1, 14, 21);
						} else if (unit[0] == UNIT_PLUS_G || unit[0] == UNIT_MINUS_G) {
							// Money rows use image set 13 when they are costs or negative,
							// otherwise set 14, for both the digits and the trailing unit sprite.
							int color = (unit[0] == UNIT_MINUS_G || value1 < 0 ? 13 : 14);
							int[] inf = Lib.DrawNumAnime(g, value1, x + w - 4 - 20 + 2 + 4 - 2 + add, ay + 1, 4, 
								color, -1, NUM_ANIME_TABLE, unit[2], 1);
							apdat_.resCom_.DrawSeb(g, inf[0] + inf[2] + 2 + add, inf[1], color, 10);
						} else if (unit[0] == UNIT_KO) {
							// Stock rows read as current value, separator, then the maximum from
							// the second getter.
							add += 4;
							apdat_.DrawNumImage(g, 15, func.Invoke(), x + w - 20 - 20 + add, ay + 1, 0, 1);
							apdat_.resCom_.DrawSeb(g, x + w - 20 - 20 - 7 - 3 + add, ay + 1, 15, 16);
							apdat_.DrawNumImage(g, 15, value1, x + w - 20 - 20 - 7 - 3 - 3 + add, ay + 1, 0, 4);
						}
					}
				}), null, (buildInfo_.Count <= 2 ? 16 : 13));
		}

		/// <summary>
		/// Shaft nodes get no balloon. The destination elevation shown is the parent chip of the
		/// lift set's last node.
		/// </summary>
		public void DrawLiftInfo(Graphics g, int ofsX, int ofsY, int scale) {
			if (IsHide()) {
				return;
			}
			if (!(obj_ is game.map.MapChip)) {
				return;
			}
			game.map.MapChip chip = (game.map.MapChip)obj_;
			game.map.Map map = chip.map_;
			if (!(chip.building_ is game.map.LiftSet.Node)) {
				return;
			}
			game.map.LiftSet.Node node = (game.map.LiftSet.Node)chip.building_;
			if(node.type_ == game.map.LiftSet.Node.TYPE_SHAFT) {
				return;
			}
			int[] inf0 = map.GetCellCenter(chip.building_.parent_.ax_ - 1, chip.building_.parent_.ay_ - 1);
			inf0[0] = (inf0[0] + ofsX) * scale / 100;
			inf0[1] = (inf0[1] + ofsY - game.map.Map.STEP_Y * 2) * scale / 100;
			if (100 < scale) {
				inf0[1] = inf0[1] + 60 * (100 - scale) / 100;
			}
			game.map.MapChip chip2 = node.liftSet_.node_[node.liftSet_.node_.Count - 1].parent_;
			object[][] list = new object[][]{
				new object[]{0, Language.LT("行先")}, 
				new object[]{1, (Language.Japanese() ? Language.LT("標高") : "") + " " 
					+ Lib.GetFt(chip2.GetElevation()) + " " + chip2.GetElevationRankText()}, 
				new object[]{0, Language.LT("速度")}, 
				new object[]{1, node.liftSet_.GetSpeedStr()}
			};
			DrawBigBalloon(g, inf0[0], inf0[1], 120, 
				list.Length, new DrawHeader((x, y, w, h) => {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(Language.LT("リフト情報"), x + w / 2, y + 4, 2);
				}), new DrawMainBlock((x, y, w, h, start, showMax, STEP) => {
					// Each entry is {align, text}: 0 draws left-aligned at the left edge, 1 draws
					// right-aligned at the right edge.
					for (int i = 0; i < list.Length; i++) {
						g.SetColor(AppData.COLOR_FONT_BLACK);
						int ay = y + (i - start + 1) * STEP + 4 + 2 + 2;
						object[] set = list[i];
						int tp = (int)set[0];
						string str = (string)set[1];
						g.SetColor(AppData.COLOR_FONT_BLACK);
						if (tp == 0) {
							g.DrawString2(str, x + 4, ay);
						} else {
							g.DrawString2(str, x + w - 4, ay, 4);
						}
					}
				}), null, 16);
		}

		private delegate void DrawHeader(int x, int y, int w, int h);
		private delegate void DrawFooter(int x, int y, int w, int h);
		private delegate void DrawMainBlock(int x, int y, int w, int h, int start, int showMax, int STEP);

		/// <summary>
		/// Draws a balloon with an optional header, a body of at most ShowMax rows and an optional
		/// footer, then returns its {x, y, w, h}. The height is 4 + rows*STEP + 4, where the rows
		/// include the header and footer, plus 4 px for each one that is absent.
		/// </summary>
		private int[] DrawBigBalloon(Graphics g, int x, int y, int w, int listLength, 
			DrawHeader header, DrawMainBlock main, DrawFooter footer, int STEP = 16) {
			int grid = listLength;
			int showMax = DevelopArea.ShowMax();
			if (showMax < grid) {
				grid = showMax;
			}
			int lofs = 4 + (grid + 2) * STEP + 4;
			// If the balloon's top would rise above MapFormBase.VIEW_Y, y is pushed down so the
			// whole balloon stays in the map view.
			if (y - lofs + 5 < MapFormBase.VIEW_Y) {
				y = MapFormBase.VIEW_Y + lofs + 5;
			}
			int balanceFormat = grid;
			if (header != null) {
				balanceFormat++;
			}
			if (footer != null) {
				balanceFormat++;
			}
			int reverseFormat = 0;
			if (header == null) {
				reverseFormat += 4;
			}
			if (footer == null) {
				reverseFormat += 4;
			}
			g.PushRenderMode(1, 200, 55);
			int[] pos = apdat_.DrawBalloon(g, x, y, w, 4 + balanceFormat * STEP + 4 + reverseFormat);
			g.PopRenderMode();
			if (header != null) {
				header(pos[0], pos[1], pos[2], pos[3]);
				g.SetColor(200, 200, 200);
				g.FillRect(pos[0] + 4, pos[1] + 4 + 15, pos[2] - 8, 1);
			}
			int ofs = 0;
			// Lists longer than showMax cycle pages every 40 loop frames. For example, with 3
			// pages and loopCounter_ 100, the page index is 100/40 % 3 = 2 and start is 2*showMax.
			int page = Lib.GetPageMax(listLength, showMax);
			if (1 < page) {
				ofs = (GameForm.loopCounter_ / 40) % page;
				ofs *= showMax;
			}
			main(pos[0], pos[1], pos[2], pos[3], ofs, showMax, STEP);
			if (1 < page) {
				int ay = pos[1] + showMax * STEP + 4 + 2;
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString((ofs / showMax) + 1 + "/" + page, pos[0] + pos[2] - 4, ay, 4);
				// The green bar under the page number fills over each 40-frame page period: at
				// loopCounter_ % 40 = 20, delay is 50 and the bar is 9 of 18 px.
				int delay = (GameForm.loopCounter_ % 40) * 100 / 40;
				int wid = 18 * delay / 100;
				if (0 < wid) {
					g.SetColor(0, 255, 0);
					g.FillRect(pos[0] + pos[2] - 4 - 18, ay + 12, wid, 1);
				}
			}
			if (footer != null) {
				g.SetColor(200, 200, 200);
				g.FillRect(pos[0] + 4, pos[1] + pos[3] - 20 - 4 + 2 + 2, pos[2] - 8, 1);
				footer(pos[0], pos[1], pos[2], pos[3]);
			}
			return pos;
		}

		/// <summary>
		/// Only develop and reserve buttons are ever deactivated; light is never changed. While
		/// reserving, the button is off when money is below the combined reserve cost, the chip has
		/// no develop area, or a needed tool flag is missing.
		/// </summary>
		private void CheckButtonActive(ref bool active, ref bool light, object obj) {
			int id = (int)obj;
			game.map.Map map = (game.map.Map)parent_.GetCurrentMap();
			if (id == TYPE_DEVELOP || id == TYPE_RESERVE) {
				if (parent_.state_ == GameForm.STATE_DEVELOP_RESERVE) {
					if (apdat_.player_.GetMoney() < parent_.GetDevelopReserveCost()) {
						active = false;
					}
					game.map.MapChip chip = (game.map.MapChip)obj_;
					DevelopArea dev = chip.GetDevelopArea();
					if (dev == null) {
						active = (false);
						return;
					}
					if (dev.developItem_ == 0 && !apdat_.player_.CheckEventFlag(Player.FLAG_CHAIN_SAW)) {
						active = (false);
						return;
					}
					if (dev.developItem_ == 1 && !apdat_.player_.CheckEventFlag(Player.FLAG_ROCK_DRILL)) {
						active = (false);
						return;
					}
				} else if (apdat_.player_.GetWorkerNum() <= 0) {
					active = (false);
				} else if (!apdat_.player_.WorkerCheck((game.map.MapChip)obj_)) {
					active = (false);
				} else if (!map.CheckDevelop((game.map.MapChip)obj_)) {
					active = (false);
				} else {
					game.map.MapChip chip = (game.map.MapChip)obj_;
					DevelopArea dev = chip.GetDevelopArea();
					if (dev == null) {
						active = (false);
						return;
					}
					if (dev.developItem_ == 0 && !apdat_.player_.CheckEventFlag(Player.FLAG_CHAIN_SAW)) {
						active = (false);
						return;
					}
					if (dev.developItem_ == 1 && !apdat_.player_.CheckEventFlag(Player.FLAG_ROCK_DRILL)) {
						active = (false);
						return;
					}
					if (dev == null || apdat_.player_.GetMoney() < dev.GetCost()) {
						active = (false);
					}
				}
			}
		}

		/// <summary>
		/// One bar entry: type_ picks the icon and the click type, key_ is the key tested by
		/// Update, and func_ runs when that key pulses.
		/// </summary>
		public class Command {
			public int type_;
			public int key_;
			public int touch_;
			public Func func_;

			/// <summary>
			/// Without overwriteKey, index selects one of the five key/touch pairs, so the first
			/// command gets key 2048 and the second gets 64. Init's bars stay within five entries
			/// this way. With overwriteKey, element 0 is the key and element 1 is the touch value.
			/// </summary>
			public Command(int type, int index, Func func, int[] overwriteKey = null) {
				int[][] list = new int[][]{
					new int[]{2048, TYPE_BACK}, 
					new int[]{64, TYPE_MODE_CHANGE}, 
					new int[]{128, TYPE_OK}, 
					new int[]{256, TYPE_CLOSE}, 
					new int[]{512, TYPE_ROTATE}
				};
				type_ = type;
				if (overwriteKey != null) {
					key_ = overwriteKey[0];
					touch_ = overwriteKey[1];
				} else {
					key_ = list[index][0];
					touch_ = list[index][1];
				}
				func_ = func;
			}

			public delegate void Func();
		}
	}
}
