/*
 * Runs one ski rally race screen. Init loads the race resources, builds the course, places the
 * player among rival racers in shuffled lanes and sets up the camera, item slots and buttons.
 * Update then drives a step machine through the fade-in walk to the start, the countdown, play,
 * the finish effect, the result table, the per-sponsor point payout, the experience payout and the
 * end fade, calling _update once or more per frame. Draw and RenderScreen read the same step
 * value, camera cursor and racer list to paint the map, the HUD and the panel for the current
 * step. Play input and the action box buttons share items_ and dashNum_, and dashHeal_ entries
 * refill dashNum_.
 */
using System;
using System.Collections.Generic;
using ext.util;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graphics;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using kairo.unity.io;
using kairo.unity.m3d4.util3d;
using kairo.unity.graph;
using image = kairo.unity.ui.Image;
using app = main.AppData;
using ext.ui;
namespace form {
/// <summary>
/// Owns all race state. processStep_ holds one of the STEP_ values, and both _update and Draw
/// branch on it, so a new step needs handling in both.
/// </summary>
public class RaceForm : MapFormBase {
	/// <summary>
	/// Steps in the order a normal race passes through them. Quitting from play jumps straight to
	/// STEP_END_FADE, and STEP_SPONSOR is skipped when the player has no contract sponsor.
	/// </summary>
	const int STEP_FADE = 0;
	const int STEP_COUNT_DOWN = 1;
	const int STEP_PLAY = 2;
	const int STEP_FINISH_EFFECT = 3;
	const int STEP_RESULT = 4;
	const int STEP_SPONSOR = 5;
	const int STEP_EXP = 6;
	const int STEP_END_FADE = 7;

	/// <summary>
	/// Frames of the opening fade. fadeFrame_ counts down from this value while the camera eases
	/// from its start point to its end point, and Draw's fade overlay uses 24 for the same span.
	/// </summary>
	public const int START_FADE_LENGTH = 24;

	/// <summary>
	/// Height of the bottom action box. DrawActionBox starts at the game height minus this value,
	/// and the stamina and tension meters sit above it.
	/// </summary>
	const int ACTION_BOX_H = 48;

	game.race.RaceMap map_;
	data.RallyData rally_;
	/// <summary>
	/// The index into the contract sponsor list being paid out, the sub-step within that payout (0
	/// reveal, 1 counting), and the frames spent counting. The experience step reuses sponsorStep_
	/// and sponsorFrame_ the same way.
	/// </summary>
	int sponsorIndex_;
	int sponsorStep_;
	int sponsorFrame_;

	/// <summary>
	/// Per-parameter level-up blink counters. -1 means no level up, and 0 is set when AddExp
	/// reports a gain.
	/// </summary>
	int[] lvupEffect_;

	/// <summary>
	/// Set when the quit dialog returns 0. The end fade then leaves without writing the rally
	/// record.
	/// </summary>
	bool abstentionFlag_;

	game.Snow snows_;

	data.Customer customer_;

	List<game.race.Racer> racer_;
	/// <summary>
	/// ranks_ lists finished racers by time, followed by unfinished ones in racer_ order. runRank_
	/// is the order that assigns each racer's rank_.
	/// </summary>
	List<game.race.Racer> ranks_ = new List<game.race.Racer>();
	List<game.race.Racer> runRank_ = new List<game.race.Racer>();

	/// <summary>
	/// The player's position in racer_ after the lane shuffle. GetPlayer reads through it.
	/// </summary>
	int playerIndex_;

	int processStep_;

	/// <summary>
	/// Camera endpoints that are eased between during the fade and the countdown. They are re-based
	/// when the fade ends.
	/// </summary>
	int fadeFrame_;
	int startCamX_;
	int startCamY_;
	int endCamX_;
	int endCamY_;

	/// <summary>
	/// General frame counter for the current step, reset to 0 on most step changes.
	/// </summary>
	int frame_;
	int step_;
	List<StartEffect> startEffect_;

	/// <summary>
	/// One {item id, state} pair per rally item slot. An id of -1 is an empty slot, state 1 is
	/// unused and state 0 is used.
	/// </summary>
	List<int[]> items_;

	/// <summary>
	/// Dash stock spent by the first key. Each dashHeal_ entry is {amount, slot, frame, phase} and
	/// adds its amount to the stock after a short flight.
	/// </summary>
	int dashNum_;
	List<int[]> dashHeal_ = new List<int[]>();

	Button button_;
	public bool touchSkip_;
	public bool touchCursorRevision_;
	internal Vector3D touchCameraSpeed_ = new Vector3D();
	internal Vector3D touchCameraDecimal_ = new Vector3D();
	internal FastVector touchCameraPoint_ = new FastVector();
	internal bool touchDragCamera_;

	/// <summary>
	/// One countdown sign. The four instances start 15 frames apart, and each advances step_ once
	/// every WAIT frames.
	/// </summary>
	private class StartEffect {
		public const int WAIT = 5;

		public int id_;
		public int step_;
		public int frame_;
		public int wait_;

		public StartEffect(int id) {
			this.id_ = id;
			// Delay before the sign moves: id 0 gets 0, id 1 gets 15, id 2 gets 30 and id 3 gets
			// 45 frames.
			this.wait_ = WAIT * id * 3;
		}

		/// <summary>
		/// Returns true once step_ passes 3. wait_ is decremented first, so id 0 starts counting on
		/// its first call. After the delay, frame_ cycles 0 to 4 and step_ rises each time it
		/// wraps, which takes 20 counting calls. So id 0 finishes on call 20 and id 3 on call 64,
		/// and later calls keep returning true.
		/// </summary>
		public bool Update() {
			wait_--;
			if ( 0 < wait_ ) {
				return false;
			}

			frame_ = (frame_+1)%WAIT;
			if ( frame_ == 0 ) {
				step_++;
			}

			return 3 < step_;
		}
	}

	public RaceForm(int modelID, data.Customer customer) : base(7) {
		// modelID indexes the rally list directly. The customer becomes the player's racer.
		rally_ = apdat_.rallyDataList_[modelID];
		customer_ = customer;
	}

	/// <summary>
	/// Must run before Update and Draw. It disposes any race resource managers left from an earlier
	/// race before reloading both, then builds the course, racers, camera path, item slots, buttons
	/// and level-up markers.
	/// </summary>
	public override bool Init() {
		base.Init();
		if ( apdat_.resRace_ != null ) {
			apdat_.resRace_.Dispose();
		}
		apdat_.resRace_ = new ResourceManager(null, null, null, null, null, null, null);
		apdat_.resRace_.Load(RecordStore.ReadRecord(1, 22), 3);
		if ( apdat_.resRaceParts_ != null ) {
			apdat_.resRaceParts_.Dispose();
		}
		apdat_.resRaceParts_ = new ResourceManager(null, null, null, null, null, null, null);
		apdat_.resRaceParts_.Load(RecordStore.ReadRecord(1, 23), 3);

		// Snow is driven by callbacks. WindPow ties the wind strength to the player's speed.
		snows_ = new game.Snow(GetScale, ShowSnow, WindPow, SnowCreateInfo);

		data.RallyData rallyData = rally_;
		map_ = new game.race.RaceMap(rally_.id_);
		map_.CreateCourse(rallyData);

		List<game.race.Racer> entried = new List<game.race.Racer>();
		// The player is always the first entry. Rivals come from the rally's entry list, indexed
		// by the random table, and a table value at or past the list length picks a random entry
		// instead.
		entried.Add( new game.race.Racer(map_, customer_, rally_, this) );

		int[] kk = Lib.GetRandTable(4);
		for ( int i = 0; i < kk.Length; i++ ) {
			int a = kk[i];
			game.race.Racer racer = null;
			if ( a < rallyData.entry_.Length ) {
				racer = new game.race.Racer(map_, rallyData.entry_[a], rallyData, this);
			} else {
				racer = new game.race.Racer(map_, rallyData.entry_[Lib.Random(rallyData.entry_.Length)], rallyData, this);
			}
			entried.Add(racer);
		}

		// A second random table reorders every racer into lanes. playerIndex_ records where the
		// player lands.
		kk = Lib.GetRandTable(entried.Count);
		racer_ = new List<game.race.Racer>();
		for ( int i = 0; i < kk.Length; i++ ) {
			game.race.Racer racer = entried[kk[i]];
			if ( racer.IsPlayer() ) {
				playerIndex_ = i;
			}
			racer_.Add(racer);
		}

		// Lane i: the racer is placed two cells left of the start column in row startAY_+i, walks
		// to the start column in the same row, and aims at goal row goalAY_+i.
		for ( int i = 0; i < racer_.Count; i++ ) {
			int cgx = map_.startAX_ - 2;
			int cgy = map_.startAY_ + i;
			int[] ofv = map_.GetCellCenter(cgx, cgy);
			game.race.Racer ofw = racer_[i];
			ofw.x_ = ofv[0];
			ofw.y_ = ofv[1];

			ofv = map_.GetCellCenter(cgx+2, cgy);
			ofw.startX_ = ofv[0];
			ofw.startY_ = ofv[1];

			ofv = map_.GetCellCenter(map_.goalAX_, map_.goalAY_+i);
			ofw.goalX_ = ofv[0];
			ofw.goalY_ = ofv[1];

			ofw.seb_ = ofw.GetWalkSeb();
			ofw.frame_ = 0;
		}

		// The camera begins one cell right of and two rows below the start anchor. It eases to the
		// anchor column in the same row during the fade.
		int[] chb = map_.GetCellCenter(map_.startAX_+1, map_.startAY_+2);
		startCamX_ = chb[0];
		startCamY_ = chb[1];
		SetCursor(startCamX_, startCamY_);

		chb = map_.GetCellCenter(map_.startAX_, map_.startAY_+2);
		endCamX_ = chb[0];
		endCamY_ = chb[1];
		fadeFrame_ = START_FADE_LENGTH;

		CreateOffScreen();

		items_ = new List<int[]>();
		// Every slot starts unused (state 1). Slots whose id is -1 stay empty.
		for ( int i = 0; i < apdat_.player_.rallyItem_.Length; i++ ) {
			items_.Add( new int[]{apdat_.player_.rallyItem_[i], 1} );
		}

		dashNum_ = customer_.GetBoostPoint(null);

		CreateButton();

		apdat_.PlayBgm(4);

		// One level-up marker per parameter, with -1 meaning none.
		lvupEffect_ = new int[data.Ski.PARAM_LIST.Length];
		for ( int i = 0; i < lvupEffect_.Length; i++ ) {
			lvupEffect_[i] = -1;
		}

		Lib.InitFpsBoost();

		return true;
	}

	/// <summary>
	/// True from STEP_PLAY onward, including the result and payout steps.
	/// </summary>
	public bool IsPlayState() {
		return processStep_ != STEP_FADE && processStep_ != STEP_COUNT_DOWN;
	}

	/// <summary>
	/// Shared buffer returned by GetPlayerCameraPos. Each call overwrites it, so a caller must read
	/// both values before calling again.
	/// </summary>
	static int[] GetPlayerCameraPosTmp_ = new int[2];

	/// <summary>
	/// Camera target is the player position shifted right by 60 px in side mode or 36 px otherwise.
	/// It is raised by any height above 50, so a racer at height 80 lifts the camera by 30.
	/// </summary>
	private int[] GetPlayerCameraPos() {
		game.race.Racer racer = GetPlayer();
		int[] rr = GetPlayerCameraPosTmp_;
		rr[0] = (int)racer.x_;
		rr[1] = (int)racer.y_;
		if ( view_.IsSideMode() ) {
			rr[0] += 60;
		} else {
			rr[0] += 36;
		}
		if ( 50f < racer.h_ ) {
			rr[1] -= (int)racer.h_-50;
		}
		return GetPlayerCameraPosTmp_;
	}

	/// <summary>
	/// Each row is {button key, key pulse mask}. Row 0 is the dash and rows 1 to 3 are item slots 0
	/// to 2. DrawActionBox uses the first column, and play input tests the second.
	/// </summary>
	static int[][] KEY_LIST = new int[][]{
		new int[]{2, 4},
		new int[]{3, 8},
		new int[]{5, 32},
		new int[]{6, 64},
	};

	/// <summary>
	/// Viewing rate points, eased by the rally difficulty. They are added to every sponsor total.
	/// </summary>
	private int ViewingRatePoint() {
		return Graph.Easing(50, 1000, 75, rally_.GetDifficult(), 0);
	}

	/// <summary>
	/// Counts used items (state 0) tied to this sponsor at 200 points each, plus equipped gear tied
	/// to it at 100 each. For example, one used item and two worn pieces give 400. Negative ids are
	/// skipped in both loops, and so are unused item slots.
	/// </summary>
	private int GetSponsorPoint(int contractIndex) {
		// スポンサーアイテムポイント
		data.Sponsor sponsor = apdat_.player_.contractSponsor_[contractIndex];
		int equipNum = 0;
		int useNum = 0;
		for ( int i = 0; i < items_.Count; i++ ) {
			int itemID = items_[i][0];
			int itemStat = items_[i][1];
			if ( itemID < 0 || itemStat == 1 ) {
				continue;
			}
			if ( apdat_.rallyItemList_[itemID].GetContractSponsor() == sponsor ) {
				equipNum++;
			}
		}
		int[] wear = GetPlayer().equip_;
		for ( int i = 0; i < wear.Length; i++ ) {
			if ( wear[i] < 0 ) {
				continue;
			}
			if ( apdat_.skiList_[wear[i]].GetContractSponsor() == sponsor ) {
				useNum++;
			}
		}
		return equipNum*200 + useNum*100;
	}

	/// <summary>
	/// Sponsor total is trick points plus viewing rate points plus sponsor item points, scaled by
	/// the rank multiplier and rounded to nearest. For example, 1,000 raw points give 500 in 3rd
	/// place and 5,000 in 1st.
	/// </summary>
	private int GetAllPoint(int contractIndex) {
		int point = 0;
		// トリックポイント
		point += GetPlayer().trickPoint_;
		// 視聴率ポイント
		point += ViewingRatePoint();
		// スポンサーアイテムポイント
		point += GetSponsorPoint(contractIndex);
		// 順位倍率
		float rankMul = GetRankMul();
		point = (int)(point * rankMul + 0.5f);
		return point;
	}

	/// <summary>
	/// Sponsor multiplier by place: 1st 5, 2nd 1, 3rd 0.5, 4th 0.25, lower places 0.1.
	/// </summary>
	private float GetRankMul() {
		int rank = GetPlayerRank()-1;
		if ( rank == 0 ) {
			return 5f;
		}
		if ( rank == 1 ) {
			return 1f;
		}
		if ( rank == 2 ) {
			return 0.5f;
		}
		if ( rank == 3 ) {
			return 0.25f;
		}
		return 0.1f;
	}

	/// <summary>
	/// Experience multiplier by place: 1st 2, 2nd 1.25, 3rd 1, 4th and lower 0.5.
	/// </summary>
	private float GetExpRankMul() {
		int rank = GetPlayerRank()-1;
		if ( rank == 0 ) {
			return 2f;
		}
		if ( rank == 1 ) {
			return 1.25f;
		}
		if ( rank == 2 ) {
			return 1f;
		}
		if ( rank == 3 ) {
			return 0.5f;
		}
		return 0.5f;
	}

	/// <summary>
	/// Converts the zero-based rank_ set by CheckRank to a 1-based place.
	/// </summary>
	private int GetPlayerRank() {
		return GetPlayer().rank_+1;
	}

	public game.race.Racer GetPlayer() {
		return racer_[playerIndex_];
	}

	/// <summary>
	/// Reports whether an item would take effect now. Type 0 needs no running boost, type 1 stamina
	/// below 100, type 2 no active aura, type 3 tension below 100, and type 4 always passes. Any
	/// other type is refused. Both button lighting and key input use this check.
	/// </summary>
	private bool UseItemCheck(data.RallyItem item) {
		game.race.Racer racer = GetPlayer();
		if ( item.type_ == 0 ) {
			return !racer.IsBoost();
		}
		if ( item.type_ == 1 ) {
			return racer.GetStaminaRatio() < 100;
		}
		if ( item.type_ == 2 ) {
			return !racer.IsAura();
		}
		if ( item.type_ == 3 ) {
			return racer.GetTension() < 100;
		}
		if ( item.type_ == 4 ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each button callback receives {type, index}. Type 0 is the dash button and type 1 is an item
	/// slot, with its index into items_.
	/// </summary>
	private void CreateButton() {
		button_ = new Button(this, null);
		button_.SetActive(
			(ref bool active, ref bool light, object obj) => {
				int[] dat = (int[])obj;
				int type = dat[0];
				int n = dat[1];
				// Dash is lit only while stock remains. Empty or used item slots stay active but
				// unlit, and usable items leave light as passed in.
				if ( type == 0 ) {
					active = 0 < dashNum_;
					light = active;
				} else if ( type == 1 ) {
					int id = items_[n][0];
					int st = items_[n][1];
					if ( id == -1 || st == 0 ) {
						active = true;
						light = false;
					} else {
						active = UseItemCheck(apdat_.rallyItemList_[id]);
					}
				}
			}
		);
		button_.SetArea(
			(obj) => {
				int[] dat = (int[])obj;
				int type = dat[0];
				int n = dat[1];
				int[] area = null;
				// The hit area is the bounding rect of the sprite that the render callback draws
				// for each type.
				if ( type == 0 ) {
					area = apdat_.resRaceParts_.seb[6].GetBoundingRect();
				} else if ( type == 1 ) {
					area = apdat_.resWindow_.seb[40].GetBoundingRect();
				}
				return area;
			}
		);
		button_.SetRender(
			(Graphics g, float x, float y, object obj) => {
				int[] dat = (int[])obj;
				int type = dat[0];
				int n = dat[1];
				if ( type == 0 ) {
					apdat_.resRaceParts_.DrawSeb(g, x, y, 6);
					// Above three stocks, one icon plus a count is drawn. Up to three, one icon is
					// drawn per stock, 10 px apart.
					if ( 3 < dashNum_ ) {
						apdat_.resRaceParts_.DrawSeb(g, x+4, y+33, 5);
						apdat_.DrawNumImage(g, 57, ":"+dashNum_,  x+4+9+2, y+33, 0, 1);
					} else {
						for ( int i = 0; i < dashNum_; i++ ) {
							apdat_.resRaceParts_.DrawSeb(g, x+4+i*10, y+33, 5);
						}
					}
					// The jump hint below appears only for an unfinished player who is on the
					// ground with aerial moves left.
					game.race.Racer racer = GetPlayer();
					if ( racer.goal_ ) {
						return;
					}
					if ( 0 < racer.h_ ) {
						return;
					}
					int aer = racer.GetMoveAerialCount();
					if ( aer <= 0 ) {
						return;
					}
					// Look-ahead in cells eases from 8 to 20 as speed rises toward SpeedMax. The
					// loop scans that many cells right of the chip under the player for a jump
					// chip, skipping empty cells.
					int cca = (int)Graph.Easing(8f, 20f, racer.SpeedMax(), racer.GetSpeed(), 0f);
					bool fq = false;
					game.race.RaceChip chip = racer.GetUnderChip();
					if ( chip == null ) {
						return;
					}
					for ( int i = 0; i < cca; i++ ) {
						game.race.RaceChip gqd = map_.GetMapChip(chip.ax_+i, chip.ay_);
						if ( gqd == null ) {
							continue;
						}
						data.RaceChipModel model = gqd.GetModel();
						if ( model != null && model.IsJump() ) {
							fq = true;
							break;
						}
					}
					if ( !fq ) {
						return;
					}
					// The first two sprites of the current frame are drawn as graphics, and later
					// ones only supply fields 6 and 7 as the position of the aerial count. Sprites
					// with a negative field 1 are skipped.
					int[][] sprites = apdat_.resRaceParts_.seb[18].GetSprites(apdat_.resRaceParts_.seb[18].GetCurFrame());
					for ( int i = 0; i < sprites.Length; i++ ) {
						int[] sprite = sprites[i];
						if ( sprite[1] < 0 ) {
							continue;
						}
						if ( i == 0 || i == 1 ) {
							Lib.DrawSprite(g, apdat_.resRaceParts_, sprite, x, y, 1f);
						} else {
							int cjv = sprite[6];
							int rnj = sprite[7];
							apdat_.DrawNumImage(g, 14, ""+aer, cjv+x, rnj+y, 0, 1);
						}
					}
				} else if ( type == 1 ) {
					int id = items_[n][0];
					int st = items_[n][1];
					if ( id == -1 || st == 0 ) {
						apdat_.resWindow_.DrawSeb(g, x, y, 40, 0);
					} else {
						apdat_.rallyItemList_[id].DrawButton(g, x, y);
					}
				}
			}
		);
	}

	private bool ShowSnow(int px, int py) {
		return true;
	}

	/// <summary>
	/// Wind blows against the direction of travel and grows with speed, so a speed of 3 gives -5.
	/// </summary>
	private float WindPow() {
		return -2f-GetPlayer().GetSpeed();
	}

	private int[] SnowCreateInfoTmp_ = new int[2];

	/// <summary>
	/// Reuses one buffer, refilling both values with new random numbers between 10 and 20 on every
	/// call.
	/// </summary>
	private int[] SnowCreateInfo() {
		SnowCreateInfoTmp_[0] = Lib.GetRand(10, 20);
		SnowCreateInfoTmp_[1] = Lib.GetRand(10, 20);
		return SnowCreateInfoTmp_;
	}

	/// <summary>
	/// Per-frame entry. A returned quit dialog with result 0 switches to the end fade as an
	/// abstention, and the dialog is dropped either way. It then picks the tick count, handles the
	/// play-step soft labels and runs _update that many times.
	/// </summary>
	public override bool Update() {
		if ( dialog_ != null ) {
			if ( dialog_.result_ == 0 ) {
				abstentionFlag_ = true;
				processStep_ = STEP_END_FADE;
				frame_ = 0;
			}
			dialog_ = null;
		}

		apdat_.resRaceParts_.seb[18].Frame();

		base.Update();

		// Wraps before overflow. Draw uses it for blink timing.
		loopCounter_ = (loopCounter_+1)%int.MaxValue;
		int frameCount = 1;
		// Debug builds run 20 ticks per frame while key 16 is held.
		if ( Config.DEBUG ) {
			if ( canvas_.CheckKeyState(16) ) {
				frameCount = 20;
			}
		}

		// During play the tick count comes from the frame-skip helper. In every other step that
		// helper is reset and one tick runs.
		if ( frameCount == 1 ) {
			if ( processStep_ == STEP_PLAY ) {
				Lib.CheckFpsBoost();
				frameCount = Lib.GetFpsSkipNum();
			} else {
				Lib.InitFpsBoost();
			}
		}

		if ( processStep_ == STEP_PLAY ) {
			SetSoftLabel(
				70,
				26
			);
			// Pushing the sub form or the quit dialog returns at once, so no tick runs this frame.
			if ( apdat_.IsPushSoftLabel(26) ) {
				return Push(new SubForm(4));
			}
			if ( apdat_.IsPushSoftLabel(70) ) {
				dialog_ = SubForm.MakeDialog(LT("棄権しますか"), SubForm.BUTTONSTR_HAI_IIE);
				return Push(dialog_);
			}
		} else {
			SetSoftLabel(
				0,
				0
			);
		}
		// Stops early once another form is on top, so a push made inside a tick ends the remaining
		// ticks.
		for ( int i = 0; i < frameCount; i++ ) {
			if ( !apdat_.IsTopForm(this) ) {
				break;
			}
			if ( !_update(i) ) {
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// One logic tick. It advances the shared animations and every racer, re-ranks once the race is
	/// live, settles pending dash refills, then runs the current step. Returning true continues the
	/// tick loop; only the ceremony push returns another result.
	/// </summary>
	private bool _update(int frameCount) {
		apdat_.resRaceParts_.seb[7].Frame();
		apdat_.resRaceParts_.seb[16].Frame();

		for ( int i = 0; i < racer_.Count; i++ ) {
			racer_[i].Update();
		}
		if ( processStep_ != STEP_FADE && processStep_ != STEP_COUNT_DOWN ) {
			CheckRank();
		}

		// Walks backwards so RemoveAt does not skip entries. Phase 0 counts 11 ticks and then adds
		// the amount to dashNum_. Phase 1 lasts until the counter passes the last frame index of
		// effect 5, and then the entry is removed.
		for ( int i = dashHeal_.Count-1; 0 <= i; i-- ) {
			int[] dat = dashHeal_[i];
			if ( dat[3] == 0 ) {
				dat[2]++;
				if ( 10 < dat[2] ) {
					dashNum_ += dat[0];
					dat[2] = 0;
					dat[3] = 1;
				}
			} else if ( dat[3] == 1 ) {
				dat[2]++;
				if ( apdat_.GetEffectMaxFrame(5)-1 < dat[2] ) {
					dashHeal_.RemoveAt(i);
				}
			}
		}

		// Racers walk to their start cells while the camera eases. The step can end only after
		// fadeFrame_ drops below zero (25 ticks from 24) and every racer has arrived.
		if ( processStep_ == STEP_FADE ) {
			fadeFrame_--;
			// プレイヤーがスタートまで歩く
			bool gld = true;
			for ( int i = 0; i < racer_.Count; i++ ) {
				game.race.Racer racer = racer_[i];
				// Move returning true means the racer has reached its start point. Otherwise the
				// racer steps by its velocity, leaves a footprint and advances its walk animation.
				if ( racer.Move(racer.startX_, racer.startY_, 2.23f) ) {
					racer.frame_ = 0;
				} else {
					racer.x_ += racer.vx_;
					racer.y_ += racer.vy_;
					racer.footprints_.Add(new game.HumanCustomer.FootPrints(-1, 0, (int)racer.x_, (int)racer.y_, 5));
					int max = apdat_.resWear_.seb[racer.seb_].GetMaxFrame();
					racer.frame_ = (racer.frame_+1)%max;
					gld = false;
				}
			}
			if ( fadeFrame_ < 0 ) {
				fadeFrame_ = 0;
				if ( gld ) {
					// Re-bases the camera path so the countdown eases from wherever the cursor is
					// now to the player camera position.
					int[] jsy = GetCursor();
					startCamX_ = jsy[0];
					startCamY_ = jsy[1];
					jsy = GetPlayerCameraPos();
					endCamX_ = jsy[0];
					endCamY_ = jsy[1];
					startEffect_ = new List<StartEffect>();
					for ( int i = 0; i < 4; i++ ) {
						startEffect_.Add(new StartEffect(i));
					}
					// While this event call returns true the step stays at fade, so this whole
					// block runs again on the next tick.
					if ( apdat_.eventList_[data.EventData.EV_FIRST_RALLY_START].ExeEvent(data.Talk.CHAR_NONE, 0, "") ) {
						return true;
					}
					frame_ = 0;
					processStep_ = STEP_COUNT_DOWN;

					return true;
				}
			} else {
				// frame counts 0 to 24 as fadeFrame_ counts down from 24 to 0.
				int frame = START_FADE_LENGTH-fadeFrame_;
				int x = Graph.Easing(startCamX_, endCamX_, START_FADE_LENGTH, frame, 80);
				int y = Graph.Easing(startCamY_, endCamY_, START_FADE_LENGTH, frame, 80);
				SetCursor(x, y);
			}
		} else if ( processStep_ == STEP_COUNT_DOWN ) {
			// The camera eases over 10 ticks and then holds. The race starts on the first tick
			// when all four signs report done, which is tick 64 given the delays in StartEffect.
			frame_++;
			int qfv = Graph.Easing(startCamX_, endCamX_, 10, frame_, 80);
			int gfb = Graph.Easing(startCamY_, endCamY_, 10, frame_, 80);
			SetCursor(qfv, gfb);
			bool fh = true;
			for ( int i = 0; i < startEffect_.Count; i++ ) {
				if ( !startEffect_[i].Update() ) {
					fh = false;
				}
			}
			if ( fh ) {
				// Every racer gets its start dash and normal sprite set on the same tick.
				for ( int i = 0; i < racer_.Count; i++ ) {
					racer_[i].StartDash();
					racer_[i].seb_ = racer_[i].GetNormalSeb();
					racer_[i].frame_ = 0;
				}
				apdat_.PlayBgm(3);
				processStep_ = STEP_PLAY;
				return true;
			}
		} else if ( processStep_ == STEP_PLAY ) {
			for ( int i = 0; i < racer_.Count; i++ ) {
				racer_[i].Play();
			}
			game.race.Racer racer = GetPlayer();
			// The camera follows the player until the player finishes. The same tick the player
			// finishes, the step moves to the finish effect.
			if ( !racer.goal_ ) {
				// プレイヤー操作
				int[] qfv = GetPlayerCameraPos();
				SetCursor(qfv[0], qfv[1]);
				// Each pulsed key is handled on its own within one tick. A refused key uses
				// continue, so it does not block the others.
				for ( int i = 0; i < KEY_LIST.Length; i++ ) {
					if ( !canvas_.CheckKeyPulse(KEY_LIST[i][1]) ) {
						continue;
					}
					if ( i == 0 ) {
						// Dash needs stock and no running boost. It spends one stock and calls
						// AddBoost with -1, whereas a boost item passes its own value.
						if ( dashNum_ <= 0 ) {
							continue;
						}
						if ( racer.IsBoost() ) {
							continue;
						}
						dashNum_--;
						racer.AddBoost(-1);
					} else {
						int to = i-1;
						int id = items_[to][0];
						int st = items_[to][1];
						if ( id == -1 || st == 0 ) {
							continue;
						}
						data.RallyItem item = apdat_.rallyItemList_[id];
						if ( !UseItemCheck(item) ) {
							continue;
						}
						// The slot is marked used before the effect applies, so later pulses skip
						// it. Type 4 does not refill now; it queues a dashHeal_ entry that flies
						// from slot to.
						items_[to][1] = 0;
						item.Add(-1);
						if ( item.type_ == 0 ) {
							racer.AddBoost(item.value_);
						} else if ( item.type_ == 1 ) {
							racer.HealStamina(item.value_);
						} else if ( item.type_ == 2 ) {
							racer.MoveAura(item.value_);
						} else if ( item.type_ == 3 ) {
							racer.HealTension(item.value_);
						} else if ( item.type_ == 4 ) {
							dashHeal_.Add(new int[]{item.value_, to, 0, 0});
						}
					}
				}
			} else {
				frame_ = 0;
				processStep_ = STEP_FINISH_EFFECT;
			}
		} else if ( processStep_ == STEP_FINISH_EFFECT ) {
			// Racers keep running for 21 ticks while the finish graphic plays, and then the result
			// table opens.
			for ( int i = 0; i < racer_.Count; i++ ) {
				racer_[i].Play();
			}
			frame_++;
			if ( 20 < frame_ ) {
				step_ = 0;
				frame_ = 0;
				processStep_ = STEP_RESULT;
			}
		} else if ( processStep_ == STEP_RESULT ) {
			for ( int i = 0; i < racer_.Count; i++ ) {
				racer_[i].Play();
			}
			frame_++;
			// Input is ignored until frame_ passes 60. Then key 1048576 leads to the sponsor
			// payout if any contract exists, otherwise to experience.
			if ( 60 < frame_ ) {
				if ( canvas_.CheckKeyPulse(1048576) ) {
					frame_ = 0;
					// スポンサー契約確認
					if ( apdat_.player_.IsContractSponsor() ) {
						sponsorIndex_ = 0;
						sponsorStep_ = 0;
						sponsorFrame_ = 0;
						processStep_ = STEP_SPONSOR;
					} else {
						processStep_ = STEP_EXP;
					}
				}
			}
		} else if ( processStep_ == STEP_SPONSOR ) {
			bool key = canvas_.CheckKeyPulse(1048576);
			// Each sponsor has two sub-steps. Sub-step 0 reveals the sheet and sub-step 1 counts
			// points and then waits for a key before moving to the next sponsor. An empty list
			// goes straight to experience.
			if ( sponsorIndex_ < apdat_.player_.contractSponsor_.Count ) {
				// スポンサー契約
				if ( sponsorStep_ == 0 ) {
					// 結果表示
					if ( key && frame_ < 36 ) {
						// とりあえずスキップ
						frame_ = 36;
					}
					frame_++;
					if ( 36 < frame_ &&  key ) {
						sponsorFrame_ = 0;
						sponsorStep_ = 1;
					}
				} else if ( sponsorStep_ == 1 ) {
					// 収支
					frame_++;
					sponsorFrame_++;
					// Recomputed every tick from current data. The skill value is a percentage
					// bonus, so 1,000 points with skill 10 become 1,100, using integer division.
					int ppen = GetAllPoint(sponsorIndex_);
					int ppet = GetPlayer().GetSkillValue(3);
					// ポイントを使ったスキルの加算
					if ( 0 < ppet ) {
						int uhv = ppen*ppet/100;
						ppen += uhv;
					}
					data.Sponsor spn = apdat_.player_.contractSponsor_[sponsorIndex_];
					// Only the change in the eased value since the previous frame is added. Over
					// the frames, the added friend points therefore sum to the eased value at the
					// last frame minus its value at frame 0. Counting goes on while waiting for
					// the key, but only positive changes are added.
					int avs = Graph.Easing(0, ppen, 20, sponsorFrame_-1, 0);
					int ag_a = Graph.Easing(0, ppen, 20, sponsorFrame_, 0);
					int ahj = ag_a-avs;
					if ( 0 < ahj ) {
						spn.AddFriendPoint(ahj);
					}

					if ( 20 < sponsorFrame_ && key ) {
						frame_ = 0;
						sponsorFrame_ = 0;
						sponsorStep_ = 0;
						sponsorIndex_++;
						// After the last sponsor the step moves to experience, with frame_ and
						// sponsorStep_ already reset for its reveal.
						if ( apdat_.player_.contractSponsor_.Count-1 < sponsorIndex_ ) {
							processStep_ = STEP_EXP;
						}
					}
				}
			} else {
				frame_ = 0;
				processStep_ = STEP_EXP;
			}
		} else if ( processStep_ == STEP_EXP ) {
			// Uses the same reveal-then-count pattern as a sponsor. Trick points times the
			// experience multiplier, truncated, are eased into every parameter, and AddExp
			// returning above 0 starts that parameter's blink.
			int tri = GetPlayer().trickPoint_;
			float rnb = GetExpRankMul();
			tri = (int)(tri * rnb);
			// Started level-up counters advance by one each tick.
			for ( int i = 0; i < lvupEffect_.Length; i++ ) {
				if ( lvupEffect_[i] < 0 ) {
					continue;
				}
				lvupEffect_[i]++;
				if ( 30 < lvupEffect_[i] ) {
				}
			}
			bool key = canvas_.CheckKeyPulse(1048576);
			if ( sponsorStep_ == 0 ) {
					if ( key && frame_ < 36 ) {
						// とりあえずスキップ
						frame_ = 36;
					}
				frame_++;
				if ( 36 < frame_ &&  key ) {
					sponsorFrame_ = 0;
					sponsorStep_ = 1;
				}
			} else if ( sponsorStep_ == 1 ) {
				frame_++;
				sponsorFrame_++;
				int avs = Graph.Easing(0, tri, 20, sponsorFrame_-1, 0);
				int ag_a = Graph.Easing(0, tri, 20, sponsorFrame_, 0);
				int ahj = ag_a-avs;
				if ( 0 < ahj ) {
					for ( int i = 0; i < customer_.lvo_.Length; i++ ) {
						if ( 0 < customer_.lvo_[i].AddExp(ahj) ) {
							lvupEffect_[i] = 0;
						}
					}
				}

				// The key press after counting leads to the end fade.
				if ( 20 < sponsorFrame_ && key ) {
					frame_ = 0;
					sponsorFrame_ = 0;
					sponsorStep_ = 0;
					sponsorIndex_++;
					processStep_ = STEP_END_FADE;
				}
			}
		} else if ( processStep_ == STEP_END_FADE ) {
			// Abstention returns to the game form after 11 ticks without touching the rally
			// record.
			if ( abstentionFlag_ ) {
				frame_++;
				if ( 10 < frame_ ) {
					formMan_.ChangeCurrentForm(apdat_.frmGame_);
				}
			} else {
				// 自分の結果をデータに適用
				game.race.Racer racer = GetPlayer();
				// The record is written when none exists yet (negative time) or the new time is
				// faster, with the rank stored zero-based. This check runs every tick of the step,
				// but after the first write the times are equal, so it does not repeat.
				if ( rally_.clearTime_ < 0 || racer.time_ < rally_.clearTime_ ) {
					rally_.bestRank_ = racer.rank_;
					rally_.clearTime_ = racer.time_;
					rally_.clearCustomer_ = customer_.id_;
					rally_.clearStyle_ = customer_.style_;
				}
				// The result event runs only on the first tick and only for 4th place or lower
				// (zero-based rank 3 or more).
				if ( frame_ == 0 && 3 <= racer.rank_ ) {
					rally_.ExeResultEvent(racer.rank_);
				}
				frame_++;
				if ( 10 < frame_ ) {
					// The top three push the ceremony with the final ranks_. Others return to the
					// game form and start the lose event.
					if ( GetPlayer().rank_ < 3 ) {
						return Push(SubForm.CreateRallyCeremony(rally_, ranks_));
					} else {
						formMan_.ChangeCurrentForm(apdat_.frmGame_);
						apdat_.StartEvent(data.EventData.EV_RALLY_LOSE);
					}
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Rebuilds both orders every tick. Finished racers are exchange-sorted by ascending time.
	/// Unfinished ones are sorted by ascending GetRankRatio, so a lower ratio counts as ahead.
	/// Finished racers then go in front in time order, each racer's rank_ becomes its index, and
	/// any change sets showRankTime_ to 20.
	/// </summary>
	private void CheckRank() {
		ranks_.Clear();
		for ( int i = 0; i < racer_.Count; i++ ) {
			game.race.Racer racer = racer_[i];
			if ( racer.goal_ ) {
				ranks_.Add(racer);
			}
		}
		for ( int i = 0; i < ranks_.Count-1; i++ ) {
			for ( int j = ranks_.Count-1; j > i; j-- ) {
				game.race.Racer a = ranks_[i];
				game.race.Racer b = ranks_[j];
				if ( a.time_ > b.time_ ) {
					ranks_[i] = b;
					ranks_[j] = a;
				}
			}
		}
		for ( int i = 0; i < racer_.Count; i++ ) {
			game.race.Racer racer = racer_[i];
			if ( !racer.goal_ ) {
				ranks_.Add(racer);
			}
		}
		runRank_.Clear();
		for ( int i = 0; i < racer_.Count; i++ ) {
			if ( !racer_[i].goal_ ) {
				runRank_.Add(racer_[i]);
			}
		}
		for ( int i = 0; i < runRank_.Count-1; i++ ) {
			for ( int j = runRank_.Count-1; j > i; j-- ) {
				game.race.Racer a = runRank_[i];
				game.race.Racer b = runRank_[j];
				if ( a.GetRankRatio() > b.GetRankRatio() ) {
					runRank_[i] = b;
					runRank_[j] = a;
				}
			}
		}
		// Walking ranks_ backwards and inserting at 0 keeps the finished racers in time order at
		// the head of runRank_.
		for ( int i = ranks_.Count-1; 0 <= i; i-- ) {
			game.race.Racer racer = ranks_[i];
			if ( racer.goal_ ) {
				runRank_.Insert(0, racer);
			}
		}
		for ( int i = 0; i < runRank_.Count; i++ ) {
			game.race.Racer racer = runRank_[i];
			if ( racer.rank_ != i ) {
				racer.showRankTime_ = 20;
			}
			racer.rank_ = i;
		}
		// Only the player can get a nonzero targetMeter_. When leading, it is the gap to the racer
		// behind (positive); otherwise it is the gap to the racer ahead (negative). It stays 0
		// when that neighbour has finished or does not exist. For example, a goal-length gap of 12
		// is passed as 120.
		for ( int i = 0; i < runRank_.Count; i++ ) {
			game.race.Racer racer = runRank_[i];
			racer.targetMeter_ = 0;
			if ( !racer.IsPlayer() ) {
				continue;
			}
			game.race.Racer swn = null;
			if ( i == 0 ) {
				if ( runRank_.Count-1 < i+1 ) {
					continue;
				}
				swn = runRank_[i+1];
			} else {
				swn = runRank_[i-1];
			}
			if ( swn == null || swn.goal_ ) {
				continue;
			}
			int ulr = (int)Math.Abs(racer.GetGoalLength()-swn.GetGoalLength());
			racer.targetMeter_ = data.RallyData.GetMeterLength(ulr*10);
			if ( i != 0 ) {
				racer.targetMeter_ *= -1;
			}
		}
	}

	/// <summary>
	/// Copies the offscreen map to the view. It then draws the HUD (remaining distance, mini
	/// course, time, speed, trick points, stamina and tension meters, action box) and finally the
	/// overlay for the current step.
	/// </summary>
	public override void Draw(Graphics g) {
		base.Draw(g);

		// VIEW_X and VIEW_Y are fixed at 0, and VIEW_W and VIEW_H follow the game size.
		// RenderScreen swaps VIEW_W and VIEW_H temporarily and restores them.
		VIEW_X = 0;
		VIEW_Y = 0;
		VIEW_W = view_.GetGameWidth()-VIEW_X;
		VIEW_H = view_.GetGameHeight()-VIEW_Y;
		int cameraDrawX = VIEW_X-camX_;
		int cameraDrawY = VIEW_Y-camY_;
		g.DrawScaledImage(offScreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight());

		game.race.Racer player = GetPlayer();
		int vpi = rally_.GetMeterLength();
		float rly = player.ProgressRatio2();
		if ( processStep_ == STEP_FADE ) {
			rly = 0;
		} else if ( processStep_ == STEP_COUNT_DOWN ) {
			rly = 0;
		} else if ( processStep_ == STEP_PLAY ) {
		} else {
			rly = 1;
		}
		// Remaining distance is the meter length times one minus progress, floored at 0. For
		// example, 2,000 at 0.25 progress gives 1,500 before unit conversion.
		int dce = (int)(vpi-(vpi*(player.ProgressRatio2())));
		if ( dce < 0 ) {
			dce = 0;
		}
		g.PushFont(10);
		DrawShadowString(g, LT("ゴールまで"), 6f, 4f, 1);
		Lib.DrawCommaNumSeb_ = 38;
		Lib.DrawCommaNum(g, (int)Lib.ChangeFt(dce), 89f, 4f, 4);
		DrawShadowString(g, Lib.GetFtUnit(), 91f, 4f, 1);
		g.PopFont();

		DrawMiniCourse(g, 3, 20);

		int ba = 2;

		int ch = view_.GetGameWidth();
		DrawTime(g, player.time_, ch, ba);


		// Speed is kept in tenths. The last digit and the rest are drawn separately with a
		// separator sprite between them, so 347 reads as 34 and 7. It shows 0 before the race
		// starts.
		int zbh = (int)Lib.ChangeMile(player.GetSpeed()*2.5f*10f);
		if ( processStep_ == STEP_FADE || processStep_ == STEP_COUNT_DOWN ) {
			zbh = 0;
		}
		apdat_.resRaceParts_.DrawSeb(g, ch-12-2-4, 18, 14, Lib.IsMile() ? 1 : 0);
		int uge = ch-12-2-1-4;
		int anh = 18;
		apdat_.DrawNumImage(g, apdat_.resCom_, 14, ""+(zbh%10), uge, anh, 0, 4);
		apdat_.resCom_.DrawSeb(g, uge-10-1, anh+10-3, 14, 11);
		apdat_.DrawNumImage(g, apdat_.resCom_, 14, ""+(zbh/10), uge-14+3, anh, 0, 4);

		Lib.DrawCommaNum(g, player.trickPoint_, ch-12, 30, 4);
		apdat_.resCom_.DrawSeb(g, ch-10, 32, 78);

		int qls = view_.GetGameWidth()-view_.GetSideSoftWidth()*1-94;
		int qlb = view_.GetGameHeight()-ACTION_BOX_H-29;
		// The two layouts anchor the labels differently, but both place the meters at the same
		// spots.
		if ( Jp() ) {
			DrawShadowString(g, LT("ｽﾀﾐﾅ"), qls, qlb, 1);
			Lib.DrawMater(g, apdat_.resRaceParts_, 1, qls+26, qlb+1, player.GetStaminaRatio());
			DrawShadowString(g, LT("ﾃﾝｼｮﾝ"), qls-4, qlb+14+1, 1);
			Lib.DrawMater(g, apdat_.resRaceParts_, 2, qls+26, qlb+12, player.GetTension());
		} else {
			DrawShadowString(g, LT("ｽﾀﾐﾅ"), qls+26-4, qlb, 4);
			Lib.DrawMater(g, apdat_.resRaceParts_, 1, qls+26, qlb+1, player.GetStaminaRatio());
			DrawShadowString(g, LT("ﾃﾝｼｮﾝ"), qls+26-4, qlb+14+1, 4);
			Lib.DrawMater(g, apdat_.resRaceParts_, 2, qls+26, qlb+12, player.GetTension());
		}

		DrawActionBox(g, view_.GetGameHeight()-ACTION_BOX_H);

		// Fade overlay: o counts up from 0 to 24. Once o is above 0, a banner with the rally name
		// shows, and after 12 the banner fades out over 12 frames.
		if ( processStep_ == STEP_FADE ) {
			Lib.FillFade(g, fadeFrame_, 24);
			int o = 24-fadeFrame_;
			if ( 0 < o ) {
				int nfc = 12;

				int alpha = -1;
				if ( nfc < o ) {
					alpha = o-nfc;
					alpha = Graph.Easing(255, 0, nfc, alpha, 80);
					Lib.SetAlpha(g, alpha);
				}
				int fq = view_.GetGameWidth();
				int lh = 17;
				g.SetColor(23, 101, 174);
				g.FillRect(0, (view_.GetGameHeight()-lh)/2, fq, lh);

				int y = view_.GetGameHeight()/2;
				g.SetColor(255, 255, 255);
				g.DrawString(rally_.name_, fq/2, y, 34);
				int jsa = g.StringWidth(rally_.name_);
				apdat_.DrawStateIcon(g, (fq-jsa)/2-18, y-8, 14);
				apdat_.DrawStateIcon(g, fq-(fq-jsa)/2+1, y-8, 14);
				if ( alpha != -1 ) {
					Lib.ClearAlpha(g);
				}
			}
		} else if ( processStep_ == STEP_COUNT_DOWN ) {
			// Signs still in their delay are not drawn. Step 0 slides from the right edge to the
			// centre on the odd sprite frame, and steps 1 and 2 hold at the centre on the even
			// one. At step 3, the last sign stays centred and fades out, while the others slide to
			// the left edge; later steps draw nothing.
			for ( int i = 0; i < startEffect_.Count; i++ ) {
				StartEffect jmd = startEffect_[i];
				if ( 0 < jmd.wait_ ) {
					continue;
				}
				int hrr = 0;
				int jda = 0;
				int rpr = view_.GetGameWidth();
				bool dqf = false;
				bool ifl = false;
				if ( jmd.step_ == 0 ) {
					hrr = rpr;
					jda = rpr/2;
				} else if ( jmd.step_ == 1 || jmd.step_ == 2 ) {
					hrr = rpr/2;
					jda = rpr/2;
					dqf = true;
				} else if ( jmd.step_ == 3 ) {
					if ( i == startEffect_.Count-1 ) {
						hrr = rpr/2;
						jda = rpr/2;
						dqf = true;
						ifl = true;
					} else {
						hrr = rpr/2;
						jda = 0;
					}
				} else {
					continue;
				}
				if ( ifl ) {
					int qwt = Graph.Easing(255, 0, 5, jmd.frame_, 80);
					g.SetRenderMode(1, qwt, 255-qwt);
				}
				int wcf = Graph.Easing(hrr, jda, 5, jmd.frame_, 80);
				apdat_.resRaceParts_.DrawSeb(g, wcf, view_.GetGameHeight()/2, 0, jmd.id_*2+(dqf ? 0 : 1));
				if ( ifl ) {
					g.SetRenderMode();
				}
			}
		} else if ( processStep_ == STEP_FINISH_EFFECT ) {
			// The finish graphic advances one frame every 2 ticks and holds on its last frame.
			int max = apdat_.resRaceParts_.seb[8].GetMaxFrame();
			int f = frame_/2;
			if ( max-1 < f ) {
				f = max-1;
			}
			apdat_.resRaceParts_.DrawSeb(g, view_.GetGameWidth()/2, view_.GetGameHeight()/2, 8, f);
		} else if ( processStep_ == STEP_RESULT ) {
			DrawRaceResult(g);
		} else if ( processStep_ == STEP_SPONSOR ) {
			DrawSponsorResult(g, sponsorIndex_);
		} else if ( processStep_ == STEP_EXP ) {
			DrawExpResult(g);
		} else if ( processStep_ == STEP_END_FADE ) {
			Lib.FillFade(g, frame_, 10);
		}
	}

	/// <summary>
	/// time is in milliseconds, and negative values are treated as 0. Hundredths, seconds and, when
	/// nonzero, minutes are right-aligned to x. For example, 83,456 gives 1 minute, 23 seconds and
	/// 45 hundredths, with a leading 0 for values under 10.
	/// </summary>
	public static void DrawTime(Graphics g, long time, float x, float y) {
		apdat_.resCom_.DrawSeb(g, x-1-16-5, y, 63, 10);
		if ( time < 0 ) {
			time = 0;
		}
		int msec = (int)((time%1000)/10);
		int sec = (int)((time/1000)%60);
		int min = (int)((time/1000/60));
		apdat_.DrawNumImage(g, 63, msec<10 ? "0" : "", msec, "", x-1, y, 0, 4);
		if ( 0 < min ) {
			apdat_.resCom_.DrawSeb(g, x-1-32-11, y, 63, 10);
		}
		apdat_.DrawNumImage(g, 63, sec<10 ? "0" : "", sec, "", x-1-16-6, y, 0, 4);
		if ( 0 < min ) {
			apdat_.DrawNumImage(g, 63, "", min, "", x-1-32-12, y, 0, 4);
		}
	}
	/// <summary>
	/// The panel opens downward over 12 frames. The title bar and up to five rows slide in 4 frames
	/// apart, each row moving from x 217 to 45. Rows follow ranks_, so unfinished racers show a
	/// measuring label instead of a time. After frame 72 the continue mark blinks and a touch area
	/// is registered.
	/// </summary>
	private void DrawRaceResult(Graphics g) {
		g.PushOrigin((view_.GetGameWidth()-217)/2, (view_.GetGameHeight()-132)/2, false);

		{
			int[] sprite = apdat_.resRaceParts_.seb[12].GetSprite(0, 0);
			int x = 0;
			int y = 0;
			int width = sprite[4];
			int height = Graph.Easing(0, sprite[5], 12, frame_, 80);
			g.PushClip(x, y, width, height);
			apdat_.resRaceParts_.DrawSeb(g, x, y, 12);
			g.PopClip();
		}
		for ( int i = 0; i < 6; i++ ) {
			int limit = frame_ - i*4;
			if ( i == 0 ) {
				int[] sprite = apdat_.resRaceParts_.seb[13].GetSprite(0, 0);
				int x = 6;
				int y = -9;
				int width = Graph.Easing(0, sprite[4], 12, limit, 80);
				int height = sprite[5];
				g.PushClip(x, y, width, height);
				apdat_.resRaceParts_.DrawSeb(g, x, y, 13);
				g.SetColor(255, 255, 255);
				g.DrawString("Result Final", x+11, y+4);
				g.PopClip();
			} else {
				if ( i-1 < ranks_.Count ) {
					int num = i-1;
					game.race.Racer racer = ranks_[num];
					int x = 6;
					int y = 12;
					int width = 205;
					int height = 114;
					g.PushClip(x, y, width, height);
					int mx = Graph.Easing(217, 45, 12, limit, 80);
					int my = 12+num*22;
					apdat_.resRaceParts_.DrawSeb(g, mx, my, 11, i-1);
					data.Customer.DrawWearBody(g, mx+13, my+15+3, 19, 1/*数値が入ってるCusは縮小される*/, racer.imgHead_, racer.equip_, 
					racer.age_, racer.gender_, 0, 0, false, true, -1, -1);
					if ( racer.IsPlayer() ) {
						apdat_.resCom_.DrawSeb(g, mx+6, my, 80);
					}
					g.SetColor(app.COLOR_FONT_BLACK);
					g.DrawString(racer.GetName(), mx+24, my+5);
					if ( racer.goal_ ) {
						DrawTime(g, racer.time_, mx+163, my+12);
						if ( racer.IsPlayer() ) {
							if ( rally_.clearTime_ < 0 || racer.time_ < rally_.clearTime_ ) { // ここでは更新が完了していない可能性がある
								// The record mark blinks on a 12-loop cycle while the player's
								// time beats the stored one.
								if ( loopCounter_/12%2 == 0 ) {
									apdat_.resWindow_.DrawSeb(g, mx+163-18, my+12-8-5, 80);
								}
							}
						}
					} else {
						g.SetColor(0, 0, 255);
						g.DrawStringBold(LT("計測中"), mx+143, my+11, Graphics.GetColorOfRGB(255, 255, 255), 2);
					}
					g.PopClip();
					// The place badge appears once the row has slid for more than 12 frames.
					if ( 12 < limit ) {
						apdat_.resRaceParts_.DrawSeb(g, 6, 12+num*22, 10);
						g.SetColor(app.COLOR_FONT_BLACK);
						g.DrawString(i-1+1, 22, 12+num*22+10, 34);
					}
				}
			}
		}
		if ( 24*3 < frame_ ) {
			if ( frame_/12%2 == 0 ) {
				apdat_.resCom_.DrawSeb(g, 200, 132, 4);
			}
			surface.GameView.AddTouch(4);
		}
		g.PopOrigin();
	}

	/// <summary>
	/// Shows one sponsor's breakdown using the same point functions that _update pays from. The
	/// skill bonus is appended after the total as a separate string, only when it is positive. Rows
	/// reveal 3 frames apart and slide in over 9 frames, and each value appears 9 frames after its
	/// row starts.
	/// </summary>
	private void DrawSponsorResult(Graphics g, int contractIndex) {
		g.PushOrigin((view_.GetGameWidth()-217)/2, (view_.GetGameHeight()-132)/2, false);
		{
			int[] sprite = apdat_.resRaceParts_.seb[12].GetSprite(0, 0);
			int bx = 0;
			int by = 0;
			int width = sprite[4];
			int height = Graph.Easing(0, sprite[5], 9, frame_, 80);
			g.PushClip(bx, by, width, height);
			apdat_.resRaceParts_.DrawSeb(g, bx, by, 12);
			g.PopClip();
		}
		{
			int[] sprite = apdat_.resRaceParts_.seb[13].GetSprite(0, 0);
			int bx = 6;
			int by = -9;
			int width = Graph.Easing(0, sprite[4], 9, frame_, 80);
			int height = sprite[5];
			g.PushClip(bx, by, width, height);
			apdat_.resRaceParts_.DrawSeb(g, bx, by, 13);
			g.SetColor(255, 255, 255);
			g.DrawString(LT("ｽﾎﾟﾝｻｰ宣伝効果"), bx+11, by+4);
			g.PopClip();
		}

		data.Sponsor spn = apdat_.player_.contractSponsor_[contractIndex];
		int ppen = GetAllPoint(contractIndex);
		string ppes = "";
		int ppet = GetPlayer().GetSkillValue(3);
		if ( 0 < ppet ) {
			int uhv = ppen*ppet/100;
			if ( 0 < uhv ) {
				ppes = LT("<0>%UP", uhv);
			}
		}
		string[][] s = new string[][]{
			new string[]{LT("トリックポイント"), GetPlayer().trickPoint_+"pt"},
			new string[]{LT("視聴率ポイント"), ViewingRatePoint()+"pt"},
			new string[]{LT("スポンサーアイテム"), GetSponsorPoint(contractIndex)+"pt"},
			new string[]{LT("順位倍率"), LT("<0>位  <1>倍", GetPlayerRank()+"\t"+GetRankMul())},
			new string[]{LT("合計"), ppen+"pt"+ppes},
			new string[]{LT("友好度"), ""+spn.friendship_},
		};

		int x = 3;
		int y = 13;
		int w = 210;
		int h = Graph.Easing(0, 114, 9, frame_, 80);
		apdat_.DrawBox(g, x, y, w, h);
		g.PushClip(x+8, y, w-16, h);
		g.SetColor(app.COLOR_FONT_BLACK);
		g.DrawString(spn.name_, x+w/2, y+4, 2);
		for ( int i = 0; i < s.Length; i++ ) {
			int limit = frame_ - i*3;
			int x2 = x+8;
			int y2 = y+4+12+4+6+i*16;
			int wr = Graph.Easing(0, w-16, 9, limit, 80);
			int h2 = 6;
			if ( 0 < wr ) {
				g.SetColor(223, 239, 255);
				g.FillRect(x2, y2, wr, h2);
			}
			g.SetColor(app.COLOR_FONT_BLACK);
			g.DrawString(s[i][0], x2+4-Graph.Easing(w-8-4, 0, 9, limit, 80), y2-6);
			if ( 9 < limit ) {
				g.DrawString(s[i][1], x2+wr-4, y2-6, 4);
				if ( i == s.Length-1 ) {
					spn.DrawMater(g, x2+wr-4-46-50, y2-6+2);
				}
			}
		}
		g.PopClip();

		// ボタンの点滅
		bool ppet2 = false;
		// The continue mark blinks when a key would advance: after frame 36 in sub-step 0, or
		// after 20 counting frames in sub-step 1.
		if ( sponsorStep_ == 0 && 36 < frame_ ) {
			ppet2 = true;
		} else if ( sponsorStep_ == 1 && 20 < sponsorFrame_ ) {
				ppet2 = true;
		}
		if ( ppet2 && frame_/12%2 == 0 ) {
			apdat_.resCom_.DrawSeb(g, 206, 126, 12, 0);
		}

		surface.GameView.AddTouch(4);
		g.PopOrigin();
	}

	/// <summary>
	/// Uses the sponsor sheet layout. The first three rows show points, multiplier and total. The
	/// last three show a parameter each, with its icon, level, experience meter, max mark and a
	/// marker that blinks while its lvupEffect_ counter is set.
	/// </summary>
	private void DrawExpResult(Graphics g) {
		g.PushOrigin((view_.GetGameWidth()-217)/2, (view_.GetGameHeight()-132)/2, false);
		{
			int[] sprite = apdat_.resRaceParts_.seb[12].GetSprite(0, 0);
			int bx = 0;
			int by = 0;
			int width = sprite[4];
			int height = Graph.Easing(0, sprite[5], 9, frame_, 80);
			g.PushClip(bx, by, width, height);
			apdat_.resRaceParts_.DrawSeb(g, bx, by, 12);
			g.PopClip();
		}
		{
			int[] sprite = apdat_.resRaceParts_.seb[13].GetSprite(0, 0);
			int bx = 6;
			int by = -9;
			int width = Graph.Easing(0, sprite[4], 9, frame_, 80);
			int height = sprite[5];
			g.PushClip(bx, by, width, height);
			apdat_.resRaceParts_.DrawSeb(g, bx, by, 13);
			g.SetColor(255, 255, 255);
			g.DrawString(LT("経験値獲得"), bx+11, by+4);
			g.PopClip();
		}

		// 獲得経験値
		int tri = GetPlayer().trickPoint_;
		float rnb = GetExpRankMul();
		int trj = (int)(tri * rnb);

		LvupObject[] lvo = customer_.lvo_;
		string[][] s = new string[][]{
			new string[]{LT("獲得経験値"), tri+"pt"},
			new string[]{LT("順位倍率"), LT("<0>位  <1>倍", GetPlayerRank()+"\t"+rnb)},
			new string[]{LT("合計"), trj+"pt"},
			new string[]{data.Ski.PARAM_LIST[0], ""+lvo[0].GetNextExp()},
			new string[]{data.Ski.PARAM_LIST[1], ""+lvo[1].GetNextExp()},
			new string[]{data.Ski.PARAM_LIST[2], ""+lvo[2].GetNextExp()},
		};

		int x = 3;
		int y = 13;
		int w = 210;
		int h = Graph.Easing(0, 114, 9, frame_, 80);
		apdat_.DrawBox(g, x, y, w, h);
		g.PushClip(x+8, y, w-16, h);
		g.SetColor(app.COLOR_FONT_BLACK);
		g.DrawString(customer_.name_, x+w/2, y+4, 2);
		for ( int i = 0; i < s.Length; i++ ) {
			int limit = frame_ - i*3;
			int x2 = x+8;
			int y2 = y+4+12+4+6+i*16;
			int wr = Graph.Easing(0, w-16, 9, limit, 80);
			int h2 = 6;
			if ( 0 < wr ) {
				g.SetColor(223, 239, 255);
				g.FillRect(x2, y2, wr, h2);
			}
			g.SetColor(app.COLOR_FONT_BLACK);
			if ( 3 <= i ) {
				int px = Graph.Easing(w-8-4, 0, 9, limit, 80);
				g.DrawString(s[i][0], x2+4-px+16, y2-6);
				data.Customer.DrawParamIcon(g, i-3, x2+4-px, y2-6);
				LvupObject skl = customer_.lvo_[i-3];
				int cx = x2+4-px+16+48+6-32;
				int cy = y2-6-2;
				apdat_.resCom_.DrawSeb(g, cx+16, cy+4, 73);
				apdat_.DrawNumImage(g, 15, skl.lv_, cx+16+16+12+4, cy+2, 0, 4);
			} else {
				g.DrawString(s[i][0], x2+4-Graph.Easing(w-8-4, 0, 9, limit, 80), y2-6);
			}
			if ( 9 < limit ) {
				if ( 3 <= i ) {
					LvupObject skl = customer_.lvo_[i-3];
					int cx = x2+wr-4-46-50;
					int cy = y2-6+2;
					Lib.DrawMater(g, 44, cx, cy, skl.GetNextExpRatio());
					if ( skl.IsLvMax() ) {
						apdat_.resCom_.DrawSeb(g, cx+10, cy, 7);
					}
					g.DrawString(s[i][1], x2+wr-4, y2-6, 4);
					int efi = lvupEffect_[i-3];
					if ( 0 <= efi && loopCounter_/12%2 == 0 ) {
						apdat_.resCom_.DrawSeb(g, cx+6, cy-4, 76);
					}
				} else {
					g.DrawString(s[i][1], x2+wr-4, y2-6, 4);
				}
			}
		}
		g.PopClip();

		// ボタンの点滅
		bool ppet2 = false;
		if ( sponsorStep_ == 0 && 36 < frame_ ) {
			ppet2 = true;
		} else if ( sponsorStep_ == 1 && 20 < sponsorFrame_ ) {
				ppet2 = true;
		}
		if ( ppet2 && frame_/12%2 == 0 ) {
			apdat_.resCom_.DrawSeb(g, 206, 126, 12, 0);
		}

		surface.GameView.AddTouch(4);
		g.PopOrigin();
	}

	/// <summary>
	/// Draws a shadow 1 px to the right in a brown tone, then the text in black on top.
	/// </summary>
	private void DrawShadowString(Graphics g, string text, float x, float y, int anchor = 1) {
		g.SetColor(166, 147, 124);
		g.DrawString(text, x+1, y, anchor);
		g.SetColor(app.COLOR_FONT_BLACK);
		g.DrawString(text, x, y, anchor);
	}

	/// <summary>
	/// Draws a progress bar with the player marker at ProgressRatio times the bar width. It adds a
	/// marker for each first-course chip whose model id is 11, placed at its column's percent of
	/// the start-to-goal span.
	/// </summary>
	void DrawMiniCourse(Graphics g, int px, int py) {
		game.race.Racer racer = GetPlayer();
		int width = apdat_.resRaceParts_.seb[3].GetSprite(0, 2)[4];
		apdat_.resRaceParts_.DrawSeb(g, px, py, 3, 0, 0);
		width = (int)(width*racer.ProgressRatio());
		apdat_.resRaceParts_.DrawSeb(g, px+width, py, 3, 0, 1);
		width = apdat_.resRaceParts_.seb[3].GetSprite(0, 2)[4];
		for ( int i = 0; i < map_.courseList_[0].Count; i++ ) {
			data.RaceChipModel model = map_.courseList_[0][i].GetModel();
			if ( model == null || model.id_ != 11 ) {
				continue;
			}
			int now = map_.courseList_[0][i].ax_-map_.startAX_;
			int all = map_.goalAX_-map_.startAX_;
			int work = width*Lib.GetRatio(now, all)/100;
			apdat_.resRaceParts_.DrawSeb(g, px+work, py, 9);
		}
	}

	/// <summary>
	/// Draws a white gradient in 2 px strips, opaque at the bottom and alpha 32 at the top. Then it
	/// draws the dash button and the item buttons 48 px apart, followed by the dash refill numbers.
	/// In phase 0 a number moves along a curve whose parameter grows by 409 per frame up to 4096;
	/// in phase 1 effect 5 plays at the dash button.
	/// </summary>
	private void DrawActionBox(Graphics g, int ofsY) {
		int lx = view_.GetSideSoftWidth();
		int width = view_.GetGameWidth()-lx*2;
		g.PushOrigin(lx, ofsY, false);
		for ( int i = 0; i < 48; i += 2 ) {
			g.SetColor(255, 255, 255, Graph.Easing(255, 32, 48, i, 80));
			g.FillRect(0, 48-i, width, 2);
		}
		game.race.Racer racer = GetPlayer();
		int a = apdat_.resRaceParts_.seb[3].GetSprite(0, 2)[4];
		int rt = width-a-2;
		int x = -7;
		int y = 9;
		int grt = 216;
		int px = (width-216)/2;
		button_.Draw(g, px, 4f, MyFormBase.Click(KEY_LIST[0][0], 1, 1), new int[]{0,0});
		px += 85;
		for ( int i = 0; i < items_.Count; i++ ) {
			button_.Draw(g, px, y, MyFormBase.Click(KEY_LIST[i+1][0], 1, 1), new int[]{1,i});
			px += 48;
		}
		for ( int i = 0; i < dashHeal_.Count; i++ ) {
			int[] dat = dashHeal_[i];
			int sx = width-216+85+dat[1]*48+17;
			int sy = y;
			int dx = (width-216)/2+32;
			int dy = 9+9;
			if ( dat[3] == 0 ) {
				int work = 409*dat[2];
				if ( 4096 < work ) {
					work = 4096;
				}
				int[] pos = Graph.Bezier(sx, sy, sx+(dx-sx)/2, sy+(dy-sy)/2-80, dx, dy, work);
				Lib.DrawSignNum(g, dat[0], pos[0], pos[1], 2, 38, 14);
			} else if ( dat[3] == 1 ) {
				apdat_.DrawEffect(g, dx, dy, 5, dat[2]);
				Lib.DrawSignNum(g, dat[0], dx, dy, 2, 38, 14);
			}
		}
		g.PopOrigin();
	}

	/// <summary>
	/// Releases the map and the race resource manager. resRaceParts_ stays loaded until the next
	/// Init disposes it.
	/// </summary>
	public override bool Finish() {
		base.Finish();
		map_ = null;
		if ( apdat_.resRace_ != null ) {
			apdat_.resRace_.Dispose();
		}
		apdat_.resRace_ = null;
		return true;
	}

	public override game.map.MapBase GetCurrentMap() {
		return map_;
	}

	/// <summary>
	/// The offscreen is the game size at the smallest scale plus one pixel, so a width of 240 at
	/// minimum scale 50 gives 481.
	/// </summary>
	public override void ScreenLayout(
		out int width, out int height,
		out Image.Format format, out Image.Filter filterMode
	) {
		width = (view_.GetGameWidth()*100/GetScaleMin()+1);
		height = (view_.GetGameHeight()*100/GetScaleMin()+1);
		format = Image.Format.RGBA5555;
		filterMode = Image.Filter.Cheap;
	}

	public override bool StaticRender(Graphics g, Offscreen offscreen) {
		game.map.MapBase map = GetCurrentMap();
		map.DrawOffScreen(g, 0, 0, 0, 0, 0, 0);
		return true;
	}

	/// <summary>
	/// Clears the offscreen to black and sets the map area from the camera. Statics are re-rendered
	/// only when resetOffscreen_ is set. Then the map and racers are z-sorted together, the start
	/// marker is drawn over the player before play, and snow goes on top. VIEW_W and VIEW_H are
	/// widened to the offscreen game size and restored in finally even if drawing throws.
	/// </summary>
	public override bool RenderScreen(Graphics g, Offscreen offscreen) {
		game.map.MapBase map = GetCurrentMap();
		int cameraDrawX = VIEW_X-camX_;
		int cameraDrawY = VIEW_Y-camY_;

		bool dif = apdat_.CheckQuality();
		int form_ow = VIEW_W;
		int lgh = VIEW_H;
		try {
			VIEW_W = GetGameWidth();
			VIEW_H = GetGameHeight();
			g.SetColor(0, 0, 0);
			g.FillRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
			map.SetDrawArea(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, -(VIEW_X-camX_), -(VIEW_Y-camY_), GetScale());
			offscreen.SetStaticsTransform(cameraDrawX, cameraDrawY, 0, 1f, 1f);
			if ( resetOffscreen_ ) {
				offscreen.RenderStatics();
			}
			apdat_.ClearZSortObjects();
			map.RegistZSort(cameraDrawX, cameraDrawY);
			for ( int i = 0; i < racer_.Count; i++ ) {
				racer_[i].RegistZSort(cameraDrawX, cameraDrawY);
			}
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g);

			if ( processStep_ == STEP_FADE || processStep_ == STEP_COUNT_DOWN ) {
				game.race.Racer racer = GetPlayer();
				apdat_.resRaceParts_.DrawSeb(g, racer.x_+cameraDrawX, racer.y_+cameraDrawY-40, 16);
			}

			snows_.Draw(g);
		} finally {
			VIEW_W = form_ow;
			VIEW_H = lgh;
		}
		return true;
	}

	/// <summary>
	/// Starts a camera drag by clearing the collected points and the camera speed.
	/// </summary>
	public void InitTouchInfo(int x, int y) {
		touchCameraPoint_.RemoveAllElements();
		touchCameraSpeed_.Set(0, 0, 0);
		touchDragCamera_ = true;
	}

	public override int GetTouchValue(int type, int index) {
		// Only the upper 16 bits of type are kept. A zero result returns 0 without asking the
		// base.
		type = (int)(type & 0xFFFF0000);
		if ( type == 0 ) {
			return 0;
		}
		return base.GetTouchValue(type, index);
	}

	public override void SetTouchValue(int type, int value) {
		// Uses the same mask as GetTouchValue. Exceptions from the base setter are swallowed and
		// logged only in debug builds.
		type = (int)(type & 0xFFFF0000);
		if ( type == 0 ) {
			return;
		}
		int t = type;
		try {
			base.SetTouchValue(type, value);
		} catch ( Exception e ) {
			if ( Config.DEBUG ) {
				Log.Info(e);
			}
		}
	}

	public override bool OnTouchEvent(TouchEvent e) {
		// Events from component 17 go to the camera handler and return false. All other events
		// return true.
		if ( e.component.id == 17 ) {
			OnTouchCamera(e.type, e.component.value, e);
			return false;
		}
		return true;
	}

	public void OnTouchCamera(int type, int v, TouchEvent e) {
		TouchComponent cmp = e.component;
		int[] work = null;
		int x = camX_+e.x*100/GetScale();
		int y = camY_+(e.y-VIEW_Y)*100/GetScale();
		float dx = e.dx*100/GetScale();
		float dy = e.dy*100/GetScale();

		switch ( type ) {
		case 12:
			{
				// The pinch accumulates into a value clamped to the scale range plus the padding.
				// Above 100 the padding is taken back off but never below 100, so the padded range
				// holds the scale at 100 before zooming in.
				pinchScaleValue_ = app.Clamp(pinchScaleValue_+e.pinch, GetScaleMin(), GetScaleMax()+PINCH_SACLE_PADDING);
				int value = pinchScaleValue_;
				if ( value > 100 ) {
					value = app.ClampMin(value-PINCH_SACLE_PADDING, 100);
				}
				SetScale(value);
			}
			break;
		}
	}
}
}
