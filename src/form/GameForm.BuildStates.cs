/*
 * Runs the main map screen's frame step and its build states: building, teardown, moving
 * facilities, laying floors, developing land and placing lifts. state_ selects the handler that
 * ProcessBuild calls, while fields such as buildNo_, buildRoadStartX_/Y_, replaceModel_ and
 * editLift_ carry an unfinished operation across frames and are reset when a mode is entered.
 * Camera moves, waits, events, sub-forms, scale resets and pointers are queued in script_; while
 * any is queued, Update pushes the event sub-form, which calls Script once per frame to advance
 * the head command. A save requested through reserveSave_ runs after the frame's update passes.
 */
using System.Collections.Generic;
using data;
using ext.util;
using game;
using game.map;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.m3d4.util3d;
using kairo.unity.ui;
using main;

namespace form {

/// <summary>
/// メイン画面の残り: 状態と毎フレームの処理, 建築・撤去・移動・道・リフト・開拓の操作,
/// 台本 (カメラ移動, 待ち, イベント, サブフォーム), 全体マップのボタン.
/// </summary>
public partial class GameForm : MapFormBase {
	//== 状態 (state_). 0 メイン, 5 始点・終点選び, 9 全体マップ.
	public const int STATE_BUILD = 1;
	public const int STATE_DECONSTRUCTION = 2;
	/// <summary>道・床を敷く.</summary>
	public const int STATE_CANCEL = 3;
	public const int STATE_REPLACE = 4;
	public const int STATE_DEVELOP = 6;
	public const int STATE_SET_LIFT = 7;
	public const int STATE_DEVELOP_RESERVE = 10;
	public const int STATE_CAPTURE = 11;
	/// <summary>撮影の後に開くサブフォームの種類 (セーブ).</summary>
	public const int STATE_CAPTURE_FINISH = 6;
	/// <summary>撮影から戻る状態.</summary>
	public const int FORM_STATE = 0;

	const int MODE_MAIN = 0;
	const int MODE_MAP = 1;
	public const int CAMERA_MODE_NORMAL = 0;
	public const int CAMERA_MODE_PURSUIT = 1;
	const int FADE_NONE = -1;
	const int FADE_OUT = 0;
	const int FADE_MAX_FRAME = 10;
	/// <summary>動かした後カーソルを出しておくフレーム数.</summary>
	const int CURSOR_HIDE_WAIT = 40;

	/// <summary>save_.ints の日時: 年, 日 (13 で一巡), 一日の秒.</summary>
	const int IDX_YEAR = 1;
	const int IDX_DAY = 2;
	const int IDX_MIN = 3;
	/// <summary>Player.state_ の同期までの残り時間.</summary>
	const int AP_SYNC_COUNT_DOWN = 9;
	/// <summary>Player.count_ の番号.</summary>
	const int DATA_PLY_FOOD_TOTAL = Player.COUNT_CONGESTION;
	const int DATA_PLY_SALE_LAST = Player.COUNT_OLD_MONTH_GUEST;
	const int DATA_PLY_SALE_MONTH = Player.COUNT_MONTH_GUEST;
	const int DATA_PLY_HOTEL_MON_NEW = Player.COUNT_MONTH_GUEST;
	const int DATA_PLY_PERSON_NEW = Player.COUNT_YEAR_GUEST;

	/// <summary>建てた直後にプレビューが弾む y のずれ (1フレームに1つ).</summary>
	static int[] BUILD_PUSH = { -6, -3, -1, 0 };
	/// <summary>リフトの次の柱までの升の数.</summary>
	const int LIFT_SPAN_MIN = 3;
	/// <summary>
	/// With LIFT_SPAN_MIN, GetLiftSetPos tries the 4 cells at distances 3, 4, 5 and 6 from the last
	/// node.
	/// </summary>
	const int LIFT_SPAN_MAX = 6;

	/// <summary>状態ごとのソフトラベル {左, 右} (AppData.softLabels_ の番号). 右の 72 はメニュー, 3 は戻る.</summary>
	static int[][] softLabels_ = {
		new int[] { 0, 72 }, new int[] { 0, 3 }, new int[] { 0, 3 }, new int[] { 0, 3 },
		new int[] { 0, 3 }, new int[] { 0, 3 }, new int[] { 0, 3 }, new int[] { 0, 3 },
		null, new int[] { 0, 3 }, new int[] { 0, 3 }, new int[] { 0, 3 },
	};

	/// <summary>
	/// ProcessBuild reads this to pick a handler and IsMainState reads it to pick the frame rate
	/// path; every mode entry here sets it through ChangeState.
	/// </summary>
	public int state_;
	int mode_ = MODE_MAIN;
	int mapCursorX_;
	int mapCursorY_;
	public HumanBase focus_;
	int cameraMode_ = CAMERA_MODE_NORMAL;
	bool trackingFocus_;
	bool sceneMode_;
	FormBase logPage_;
	int frame_;
	int errLine_;
	int errFunc_;
	static long drawTime_;

	//== 建築
	public BuildCommand buildCommand_;
	/// <summary>
	/// Index into chipModelList_ of the model being built; -1 until BuildMode sets it.
	/// </summary>
	public int buildNo_ = -1;
	/// <summary>スポット辞典から建てるときのスポット (-1 は建築リストから).</summary>
	int buildSpot_ = -1;
	/// <summary>
	/// Direction index into Lib.DIR_LIST, used by CheckBuild, BuildArea and the entrance cells; it
	/// is 0 on entering build mode and is copied from the building when moving.
	/// </summary>
	public int buildRotate_;
	public int buildExRotate_ = -1;
	public int buildLightColor_;
	public int buildEntrance_;
	int buildFrame_;
	/// <summary>
	/// First cell holds the current index into BUILD_PUSH; Update advances it and sets the field to
	/// null once it reaches BUILD_PUSH.Length.
	/// </summary>
	int[] buildPush_;
	/// <summary>
	/// -1 means no start corner is chosen; ProcessRoad and ProcessDestruct use the pair as one
	/// corner of a rectangle, and CancelBuild clears it before it leaves the state.
	/// </summary>
	int buildRoadStartX_ = -1;
	int buildRoadStartY_ = -1;
	int buildDownX_;
	int buildDownY_;
	bool buildLock_;
	int buildTouchFrame_;
	int constructBlinkWait_;
	bool touchBuildDrag_;
	int touchBuildDragFrame_;
	bool isBuildTrack_;
	public int buildEffectWait_;
	int buildEffectX_;
	int buildEffectY_;
	/// <summary>
	/// null while the player is still choosing which facility to move; once SelectReplace sets it,
	/// the next decide rebuilds that model at the cursor.
	/// </summary>
	public ChipModel replaceModel_;
	/// <summary>
	/// Anchor cell (parent_ ax_, ay_) of the building being moved; GetOverwriteChips leaves that
	/// building's cells out so it is not counted as something to demolish.
	/// </summary>
	public int replaceX_ = -1;
	public int replaceY_ = -1;
	SaveShopInfo saveShopInfo_;
	List<MapChip> developArea_;
	/// <summary>
	/// Reserved blocks in order; the last one is where GetDevelopReserveArea grows from and what
	/// TYPE_BACKSPACE removes.
	/// </summary>
	public List<MapChip> developReserve_ = new List<MapChip>();
	/// <summary>置いている途中のリフト (まだマップに無い).</summary>
	public LiftSet editLift_;
	/// <summary>編集しているマップのリフト (新しく建てるときは null).</summary>
	LiftSet liftEdit_;
	LiftModel liftModel_;
	/// <summary>
	/// Chooses the stand direction (3 when set, 1 otherwise) and the DIR_LIST entry (3 or 0) along
	/// which the next node is searched.
	/// </summary>
	public bool liftReverse_;
	/// <summary>
	/// When set, the next decided node is the exit, and placing it finishes the lift.
	/// </summary>
	public bool liftEnd_;
	int liftOldLength_;

	//== 台本: {命令 (int[]), イベントの置き換え文字}
	List<object[]> script_ = new List<object[]>();
	/// <summary>{0, x, y, フレーム数, 真ん中 (1), 経過, 始めの x, 始めの y}</summary>
	const int SCRIPT_CAMERA = 0;
	/// <summary>{1, 残りフレーム}</summary>
	const int SCRIPT_WAIT = 1;
	/// <summary>{2, イベント, 話す人の種類, 話す人}</summary>
	const int SCRIPT_EVENT = 2;
	/// <summary>{3, サブフォームの種類}</summary>
	const int SCRIPT_SUB_FORM = 3;
	/// <summary>{4, フレーム数, 経過, 始めの拡大率}</summary>
	const int SCRIPT_RESET_SCALE = 4;
	/// <summary>{5, x, y, 矢印の絵のフレーム, 経過}: 場所を矢印で指す (DrawMainMap が描く).</summary>
	const int SCRIPT_POINT = 5;
	/// <summary>
	/// A pointer command lasts this many Script calls before it is removed.
	/// </summary>
	const int SCRIPT_POINT_FRAME = 60;

	//== カーソルとタッチ
	int cursorHideWait_;
	int cursorPressCnt_;
	float cursorAccel_;
	long diffKeyTime_;
	long lastKeyTime_;
	int[] drugPos_;
	int[] drugEndPos_;
	Vector3D touchCameraSpeed_ = new Vector3D();
	Vector3D touchCameraDecimal_ = new Vector3D();
	FastVector touchCameraPoint_ = new FastVector();
	bool touchDragCamera_;
	bool touchCursorRevision_;
	bool touchSkip_;

	//== 描画
	Offscreen miniOffScreen_;
	bool miniMapResetOffscreen_;
	int[][] miniMapInfo_;
	int[] miniTouchArea_ = new int[4];
	int[] touchPoint_ = new int[2];
	int[] GetMiniBBoxTmp_ = new int[4];
	int[] GetTouchOffTmp_ = new int[2];
	int[] GetBuildChipInfoTmp_ = new int[5];
	int[] getBuildRoadRect_tmp = new int[4];
	int[] getCurCellLocation_tmp = new int[2];
	int[][] updateOffscreen_tmp;
	int oldDrawAreaW_;
	int oldDrawAreaH_;
	int drawBottomChipInfoOpenFrame_;
	int drawBottomChipInfoCloseFrame_;
	bool DrawBottomChipInfoOpen_;
	/// <summary>全体マップのボタンを出してからのフレーム.</summary>
	public int showAllMapButtonFrame_;
	public int[] pisteScoreEffect_;
	/// <summary>上に暗くするサブフォームがある間, マップをぼかす (その間は吹き出しを出さない).</summary>
	public class Blur {
		public bool enabled;
	}
	public Blur blur_ = new Blur();
	Snow snows_;
	bool captured_;
	int captureBackupQuality_;
	int fadeType_ = FADE_NONE;
	int fadeFrame_;

	//== 時間
	int proHour_;
	int proMin_;
	int proSec_;
	/// <summary>日が変わった: セーブを頼む.</summary>
	bool reserveSave_;

	public GameForm() : base(3) {
	}

	/// <summary>
	/// The Snow callbacks are lambdas, so they read the player's weather every time they are called
	/// rather than once here.
	/// </summary>
	public override bool Init() {
		base.Init();
		apdat_.player_.updateDatasFlag_ = true;
		SetView();
		CreateOffScreen();
		snows_ = new Snow(GetScale,
			(x, y) => Player.WEATHER_SNOW <= apdat_.player_.weather_,
			() => apdat_.player_.weather_ == Player.WEATHER_SNOW ? -1f : -4f,
			() => new int[] { Lib.GetRand(10, 20), Lib.GetRand(10, 20) });
		ChangeState(0);
		MapChangeUpdate();
		PlayBGM();
		return true;
	}

	/// <summary>
	/// 台本が残っていればそれを進めるサブフォームを出す. メインではメニューのソフトラベルでメインメニューを開く.
	/// _update を回し, 日が変わっていればセーブする (最高資金などのシステムデータも: 続きとタイトルの記録が揃う).
	/// </summary>
	public override bool Update() {
		base.Update();
		// While a script command is queued the whole frame goes to the event sub-form, so the
		// build push, the frame counter and _update do not run this frame.
		if (0 < script_.Count) {
			return Push(new SubForm(SubForm.TYPE_GAME_FORM_EVENT));
		}
		if (state_ == 0) {
			showAllMapButtonFrame_++;
			if (apdat_.IsPushSoftLabel(72)) {
				return Push(new SubForm(1));
			}
		}
		if (buildPush_ != null && BUILD_PUSH.Length <= ++buildPush_[0]) {
			buildPush_ = null;
		}
		buildFrame_++;
		// In the main states _update runs as many times as Lib.GetFpsSkipNum returns; every other
		// state resets the boost and steps once.
		int frameCount = 1;
		if (IsMainState()) {
			Lib.CheckFpsBoost();
			frameCount = Lib.GetFpsSkipNum();
		} else {
			Lib.InitFpsBoost();
		}
		for (int i = 0; i < frameCount; i++) {
			// Only the first pass gets true as its second argument, and the loop stops as soon as
			// a pass returns false.
			if (!_update(i, i == 0)) {
				break;
			}
		}
		// The save runs after all passes, so one request in any pass saves once.
		if (reserveSave_) {
			reserveSave_ = false;
			apdat_.SaveGame(true);
		}
		return true;
	}

	public bool IsMainState() {
		return state_ == 0 || state_ == 9;
	}

	/// <summary>
	/// Flags both the map and the mini-map offscreen buffers; ProcessDestruct calls it after
	/// stripping floors.
	/// </summary>
	public void ResetOffscreen() {
		resetOffscreen_ = true;
		miniMapResetOffscreen_ = true;
	}

	//== カメラとカーソル

	/// <summary>カメラを (x, y) に. center ならカーソルも画面の真ん中に置く.</summary>
	public void SetCameraPosition(int x, int y, bool center) {
		// Example: with a 240×320 game area, SetCameraPosition(100, 50, …) puts the cursor at
		// (220, 210), half a screen past the camera corner.
		SetCursor(x + GetGameWidth() / 2, y + GetGameHeight() / 2, center);
	}

	/// <summary>カメラを動かさずにカーソルを置く.</summary>
	public void DirectSetCursor(int x, int y) {
		// SetCursor may scroll the camera; saving and restoring camX_ and camY_ cancels that
		// scroll.
		int camX = camX_;
		int camY = camY_;
		SetCursor(x, y);
		camX_ = camX;
		camY_ = camY;
	}

	public void ScaleReset() {
		// The pinch value and the scale both go back to 100.
		pinchScaleValue_ = 100;
		SetScale(100);
	}

	/// <summary>上の帯の左右 (タッチで全体マップ) の目印. メインに戻ってしばらく出して消す.</summary>
	void DrawMapChangeButton(Graphics g, int x, int y, int index, int value, bool active, int frame) {
		// Nothing is drawn when inactive or from frame 60 on; before that, alpha eases from 255
		// toward 0 across 60 frames.
		if (!active || 60 <= frame) {
			return;
		}
		Lib.SetAlpha(g, Graph.Easing(255, 0, 60, frame, 0));
		apdat_.DrawBox(g, x, y, 70, VIEW_Y - 4);
		g.PushFont(10);
		g.SetColor(AppData.COLOR_FONT_BLACK);
		g.DrawString(LT("全体マップ"), x + 35, y + 4, Graphics.HCENTER);
		g.PopFont();
		Lib.ClearAlpha(g);
	}

	//== 建築の各状態に入る

	/// <summary>建築リスト (spot -1) かスポット辞典から, 施設 id を建てる. 床・道は敷く状態に.</summary>
	public void BuildMode(int id, int spot) {
		// Models below Type.HOTEL go to the laying state with the -3 map info; the others get the
		// build state, build-chip map info and a command panel. Every build field is reset first
		// so nothing from an earlier mode carries over.
		ChipModel model = apdat_.chipModelList_[id];
		ChangeState(model.type_ < ChipModel.Type.HOTEL ? STATE_CANCEL : STATE_BUILD);
		buildNo_ = id;
		buildSpot_ = spot;
		buildRotate_ = 0;
		buildExRotate_ = -1;
		buildLightColor_ = 0;
		buildEntrance_ = 0;
		buildRoadStartX_ = -1;
		buildRoadStartY_ = -1;
		buildCommand_ = null;
		if (state_ == STATE_BUILD) {
			apdat_.player_.UpdataMapInfo(new Player.BuildChipInfo(model, buildRotate_), false);
			OpenBuildCommand(state_);
		} else {
			apdat_.player_.UpdataMapInfo(new int[] { -3 }, false);
		}
	}

	/// <summary>撤去: 施設を選んで壊す. 床の上なら範囲を選んで床を剥がす.</summary>
	public void DestructMode(int type) {
		// The road start is cleared so the first decide picks either a facility or a floor start
		// afresh.
		ChangeState(STATE_DECONSTRUCTION);
		buildCommand_ = null;
		buildRoadStartX_ = -1;
		buildRoadStartY_ = -1;
		apdat_.player_.UpdataMapInfo(new int[] { -1 }, false);
	}

	/// <summary>移動: chip の施設 (null なら選んだ施設) を別の場所に建て直す.</summary>
	public void ReplaceMode(MapChip chip) {
		ChangeState(STATE_REPLACE);
		buildCommand_ = null;
		replaceModel_ = null;
		replaceX_ = -1;
		replaceY_ = -1;
		apdat_.player_.UpdataMapInfo(new int[] { -2 }, false);
		// A movable chip passed in is selected at once and opens the panel; otherwise the player
		// picks one with the next decide.
		if (CheckReplace(chip)) {
			SelectReplace(chip);
		}
	}

	/// <summary>移動できる施設 (プレイヤーが建てた物) か.</summary>
	public bool CheckReplace(MapChip chip) {
		return chip != null && chip.building_ is Building && chip.IsDestruct(false);
	}

	/// <summary>
	/// Position, direction, lamp color and extra rotation are copied from the building, so the
	/// preview and the rebuilt facility keep its look.
	/// </summary>
	void SelectReplace(MapChip chip) {
		Building build = (Building)chip.building_;
		replaceModel_ = build.GetModel();
		replaceX_ = build.parent_.ax_;
		replaceY_ = build.parent_.ay_;
		buildRotate_ = build.dir_;
		buildLightColor_ = build.lampColor_;
		buildExRotate_ = build.exRotate_;
		apdat_.player_.UpdataMapInfo(new Player.BuildChipInfo(replaceModel_, buildRotate_), false);
		OpenBuildCommand(state_);
	}

	/// <summary>
	/// buildCommand_ stays null when Init rejects obj, so callers test the field for null.
	/// </summary>
	void OpenBuildCommand(object obj) {
		buildCommand_ = new BuildCommand(this);
		if (!buildCommand_.Init(obj)) {
			buildCommand_ = null;
		}
	}

	//== 建築の各状態の操作

	/// <summary>建築の各状態の操作 (Key から毎フレーム). 決定で置く, 戻るで抜ける.</summary>
	public void ProcessBuild() {
		MoveCursor();
		if (apdat_.IsPushSoftLabel(3)) {
			CancelBuild();
			return;
		}
		Map map = (Map)GetCurrentMap();
		MapChip chip = (MapChip)GetCursorChip();
		// decide is false whenever the cursor is off the map, so the build, road, teardown and
		// move handlers get a non-null chip.
		bool decide = canvas_.CheckKeyPulse(1048576) && chip != null;
		// The lift and develop states run their own command panel and return before the shared
		// panel update below.
		if (state_ == STATE_SET_LIFT) {
			ProcessLift(map, chip, decide);
			return;
		}
		if (state_ == STATE_DEVELOP || state_ == STATE_DEVELOP_RESERVE) {
			ProcessDevelop(chip, decide);
			return;
		}
		// 移動のコマンドから来ると, 押したコマンドと一緒に閉じられているので出し直す.
		if (buildCommand_ == null && state_ == STATE_REPLACE && replaceModel_ != null) {
			OpenBuildCommand(state_);
		}
		if (buildCommand_ != null) {
			buildCommand_.Update(state_);
		}
		if (!decide) {
			return;
		}
		if (state_ == STATE_BUILD) {
			ProcessBuildChip(map, chip);
		} else if (state_ == STATE_CANCEL) {
			ProcessRoad(map, chip);
		} else if (state_ == STATE_DECONSTRUCTION) {
			ProcessDestruct(map, chip);
		} else if (state_ == STATE_REPLACE) {
			ProcessReplace(map, chip);
		}
	}

	/// <summary>道の始点を選んでいれば取り消す. そうでなければメインに戻り, 建築リスト (かスポット辞典) を開き直す.</summary>
	void CancelBuild() {
		// In the laying and teardown states, the first back press only drops the chosen start
		// corner and stays in the state.
		if ((state_ == STATE_CANCEL || state_ == STATE_DECONSTRUCTION) && buildRoadStartX_ != -1) {
			buildRoadStartX_ = -1;
			buildRoadStartY_ = -1;
			return;
		}
		SubForm form = null;
		if (state_ == STATE_BUILD || state_ == STATE_CANCEL) {
			// The list to return to is the spot dictionary when building started there (buildSpot_
			// not -1), otherwise the build list at the current model; a lift returns to the list
			// only when it is new, not when it is edited.
			form = buildSpot_ != -1 ? SubForm.CreateSpotDictionary(buildSpot_) : SubForm.CreateReturnBuild(apdat_.chipModelList_[buildNo_]);
		} else if (state_ == STATE_SET_LIFT && liftEdit_ == null) {
			form = SubForm.CreateReturnBuild(liftModel_);
		}
		buildCommand_ = null;
		// The sub-form is pushed after ChangeState(0), so it opens over the main state.
		ChangeState(0);
		if (form != null) {
			Push(form);
		}
	}

	/// <summary>
	/// model をここに建てられるなら, 置き換わって壊れる施設の升 (無ければ空). 建てられない, 通れなくなる所が出る,
	/// 壊せない施設がある (ダイアログを出す) なら null.
	/// </summary>
	List<MapChip> CheckBuildHere(Map map, ChipModel model, MapChip chip) {
		List<MapChip> noWay = apdat_.player_.buildNoWay_;
		if (!map.CheckBuild(model, chip.ax_, chip.ay_, buildRotate_) || (noWay != null && 0 < noWay.Count)) {
			return null;
		}
		List<MapChip> over = GetOverwriteChips(map, model, chip);
		// An empty list is a valid result that means nothing is overwritten; only null tells the
		// caller to stop.
		return DestructCheck(over, model) ? over : null;
	}

	/// <summary>建てると置き換わる (壊れる) 施設のある升. 移動中の施設は除く.</summary>
	List<MapChip> GetOverwriteChips(Map map, ChipModel model, MapChip chip) {
		// BuildArea may give null cells, and these are dropped. While moving, the moving
		// building's own cells are dropped too, so moving a facility onto its own footprint does
		// not demolish it.
		List<MapChip> list = map.BuildArea(model, chip.ax_, chip.ay_, (sbyte)buildRotate_);
		list.RemoveAll(c => c == null || (state_ == STATE_REPLACE && c.building_.parent_.ax_ == replaceX_ && c.building_.parent_.ay_ == replaceY_));
		return list;
	}

	/// <summary>カーソルの所に建てると下の施設と置き換わるか.</summary>
	public bool IsBuildOverwrite() {
		// false off the map or with no build model; otherwise true only when the model fits here
		// and at least one other facility would be replaced.
		ChipModel model = GetBuildModel();
		MapChip chip = (MapChip)GetCursorChip();
		if (model == null || chip == null) {
			return false;
		}
		Map map = (Map)GetCurrentMap();
		return map.CheckBuild(model, chip.ax_, chip.ay_, buildRotate_) && 0 < GetOverwriteChips(map, model, chip).Count;
	}

	void DestructChips(List<MapChip> list) {
		for (int i = 0; i < list.Count; i++) {
			DestructChip(list[i]);
		}
	}

	void ProcessBuildChip(Map map, MapChip chip) {
		ChipModel model = apdat_.chipModelList_[buildNo_];
		// Reason 1 is lack of money; any other non-zero reason shows the resource shortage dialog.
		int reason = model.GetNoBuildReason();
		if (reason != 0) {
			Push(reason == 1 ? Player.CreateLowMoneyDialog() : Player.CreateLowCostResource(0));
			return;
		}
		List<MapChip> over = CheckBuildHere(map, model, chip);
		if (over == null) {
			return;
		}
		// The old score is saved before any demolition, so the effect created afterwards covers
		// both the removed facilities and the new one.
		map.SaveOldScore();
		DestructChips(over);
		BuildChip(chip, model);
		map.CreateScoreEffect();
		// This is checked again after building: if another copy can no longer be built, the mode
		// ends instead of waiting for a decide that would only open a dialog.
		if (model.GetNoBuildReason() != 0) {
			buildCommand_ = null;
			ChangeState(0);
		}
	}

	/// <summary>始点を決め, 次の決定で始点からカーソルまでの四角に道 (床) を敷く.</summary>
	void ProcessRoad(Map map, MapChip chip) {
		// The first decide only records a start cell, and only on a chip that accepts a floor; the
		// second decide lays the rectangle.
		if (buildRoadStartX_ == -1) {
			if (chip.CheckBuildFloor()) {
				buildRoadStartX_ = chip.ax_;
				buildRoadStartY_ = chip.ay_;
			}
			return;
		}
		// The price of the whole rectangle is checked before any cell is laid, so a shortage lays
		// nothing.
		if (apdat_.player_.GetMoney() < GetBuildRoadPrice()) {
			Push(Player.CreateLowMoneyDialog());
			return;
		}
		ChipModel model = apdat_.chipModelList_[buildNo_];
		Vector list = GetBuildRoadList();
		for (int i = 0; i < list.Size(); i++) {
			int[] p = (int[])list.ElementAt(i);
			MapChip c = map.mapchips_[p[1]][p[0]];
			// Cells that already have this floor are skipped.
			if (c.groundID_ != model.id_) {
				BuildChip(c, model);
			}
		}
		buildRoadStartX_ = -1;
		buildRoadStartY_ = -1;
	}

	/// <summary>施設を壊す. 床なら始点にして, 次の決定で四角の床を剥がす.</summary>
	void ProcessDestruct(Map map, MapChip chip) {
		// With a start corner set, the decide strips every removable cell in the rectangle back to
		// the empty floor, then refreshes the map info and the offscreen.
		if (buildRoadStartX_ != -1) {
			Vector list = GetBuildRoadList();
			for (int i = 0; i < list.Size(); i++) {
				int[] p = (int[])list.ElementAt(i);
				MapChip c = map.mapchips_[p[1]][p[0]];
				if (c.IsDestruct(false)) {
					c.Build(ChipModel.EMPTY_FLOOR_ID, 1, 0, 0, -1);
				}
			}
			buildRoadStartX_ = -1;
			buildRoadStartY_ = -1;
			apdat_.PlaySe(SoundData.SE_DESTRUCTION);
			apdat_.player_.UpdataMapInfo(new int[] { -1 }, true);
			ResetOffscreen();
			return;
		}
		if (!chip.IsDestruct(false)) {
			return;
		}
		// A removable chip with no building is a floor, so it becomes the start corner instead of
		// being removed at once.
		if (chip.building_ == null) {
			buildRoadStartX_ = chip.ax_;
			buildRoadStartY_ = chip.ay_;
			return;
		}
		if (!DestructCheck(chip)) {
			return;
		}
		map.SaveOldScore();
		DestructChip(chip);
		map.CreateScoreEffect();
	}

	/// <summary>移動する施設を選び, 次の決定でそこへ建て直す (店の数字は引き継ぐ, お金はかからない).</summary>
	void ProcessReplace(Map map, MapChip chip) {
		if (replaceModel_ == null) {
			if (CheckReplace(chip)) {
				SelectReplace(chip);
			}
			return;
		}
		List<MapChip> over = CheckBuildHere(map, replaceModel_, chip);
		if (over == null) {
			return;
		}
		// The anchor cell of the moving building is read before anything is demolished.
		MapChip source = map.mapchips_[replaceY_][replaceX_];
		map.SaveOldScore();
		// Order: the shop figures are saved from the source, the overwritten facilities and then
		// the source are removed, and the model is rebuilt at the cursor before the saved figures
		// are loaded into the new chip.
		SaveChipChipInfo(source);
		DestructChips(over);
		DestructChip(source, false, true);
		BuildChip(chip, replaceModel_, 1, false);
		LoadChipChipInfo(chip);
		map.CreateScoreEffect();
		buildCommand_ = null;
		ChangeState(0);
	}

	//== 開拓

	static bool ContainsBlock(List<MapChip> list, MapChip chip) {
		// Blocks are compared by their develop-area corner, so any chip of a block matches every
		// other chip of the same block.
		return list.Exists(c => c.GetDevelopAx() == chip.GetDevelopAx() && c.GetDevelopAy() == chip.GetDevelopAy());
	}

	/// <summary>開拓地 (6) と予約 (10): 緑の枠を決定でコマンドを開き, 開拓・予約の後はメインに戻る.</summary>
	void ProcessDevelop(MapChip chip, bool decide) {
		// When the open panel reports a press, the panel is dropped and clickButtonType_ decides
		// what follows.
		if (buildCommand_ != null && buildCommand_.Update(chip)) {
			int type = buildCommand_.clickButtonType_;
			buildCommand_ = null;
			if (type == BuildCommand.TYPE_BACKSPACE) {
				developReserve_.RemoveAt(developReserve_.Count - 1);
			}
			// Develop and close return to main, and so does the reserve state once backspace has
			// emptied the reservation.
			if (type == BuildCommand.TYPE_DEVELOP || type == BuildCommand.TYPE_CLOSE
					|| (state_ == STATE_DEVELOP_RESERVE && developReserve_.Count <= 0)) {
				ChangeState(0);
				return;
			}
		}
		// In the develop state the clickable blocks are developArea_; in the reserve state they
		// are the blocks next to the last reservation.
		List<MapChip> area = state_ == STATE_DEVELOP ? developArea_ : GetDevelopReserveArea(null);
		if (buildCommand_ == null && decide && ContainsBlock(area, chip)) {
			OpenBuildCommand(chip);
		}
	}

	/// <summary>
	/// chip の区画 (null なら最後に予約した区画) の隣で, 続けて予約できる区画 (左上の升).
	/// まだ開拓されていず, 作業員も予約も入っていない区画.
	/// </summary>
	public List<MapChip> GetDevelopReserveArea(MapChip chip) {
		List<MapChip> list = new List<MapChip>();
		// Each neighbour is looked up 3 cells away along each DIR_LIST direction, one block's
		// width, which matches the block center at corner + 1 that AddCommandMoveToDevelopArea
		// uses.
		MapChip from = chip != null ? chip : 0 < developReserve_.Count ? developReserve_[developReserve_.Count - 1] : null;
		if (from == null) {
			return list;
		}
		for (int i = 0; i < Lib.DIR_LIST.Length; i++) {
			MapChip c = from.map_.GetMapChip(from.GetDevelopAx() + Lib.DIR_LIST[i][0] * 3, from.GetDevelopAy() + Lib.DIR_LIST[i][1] * 3);
			if (c == null || c.GetDevelopArea() == null || c.baseType_ == 7
					|| !apdat_.player_.WorkerCheck(c) || ContainsBlock(developReserve_, c)) {
				continue;
			}
			list.Add(c);
		}
		return list;
	}

	/// <summary>予約した区画と, コマンドを開いている区画の開拓費の合計.</summary>
	public int GetDevelopReserveCost() {
		// The block whose panel is open is counted too, so the total shown while choosing includes
		// the block about to be taken.
		int cost = 0;
		for (int i = 0; i < developReserve_.Count; i++) {
			cost += developReserve_[i].GetDevelopArea().GetCost();
		}
		if (buildCommand_ != null && buildCommand_.obj_ is MapChip && ((MapChip)buildCommand_.obj_).GetDevelopArea() != null) {
			cost += ((MapChip)buildCommand_.obj_).GetDevelopArea().GetCost();
		}
		return cost;
	}

	//== リフト

	/// <summary>
	/// 乗り場, 柱, 降り場を順に置く (コマンドで向き・降り場・一つ戻る). 降り場を置くとマップに建てる.
	/// </summary>
	void ProcessLift(Map map, MapChip chip, bool decide) {
		// A lift panel is kept open: mode 0 while there are no nodes, mode 2 after that; when its
		// Update reports done, the panel is dropped and reopened on the next frame.
		if (buildCommand_ == null) {
			OpenBuildCommand(new int[] { editLift_.node_.Count <= 0 ? 0 : 2 });
		} else if (buildCommand_.Update(buildCommand_.obj_)) {
			buildCommand_ = null;
		}
		if (!decide) {
			return;
		}
		LiftSet.Node node = new LiftSet.Node(chip, editLift_);
		node.standDir_ = (sbyte)(liftReverse_ ? 3 : 1);
		// The first node must pass CheckBuildLift for chip model 4 at the cursor. Later nodes must
		// be one of the cells that GetLiftSetPos(true) offers, which has already tested
		// buildability.
		if (editLift_.node_.Count <= 0) {
			if (!map.CheckBuildLift(apdat_.chipModelList_[4], chip.ax_, chip.ay_, liftReverse_)) {
				return;
			}
			node.type_ = LiftSet.Node.TYPE_START;
		} else if (!GetLiftSetPos(true).Contains(chip)) {
			return;
		} else if (!liftEnd_) {
			node.type_ = LiftSet.Node.TYPE_SHAFT;
		} else {
			// 乗り場と向きの違う降り場は別の絵 (TYPE_END_2).
			node.type_ = (editLift_.node_[0].standDir_ == 1) == liftReverse_ ? LiftSet.Node.TYPE_END_2 : LiftSet.Node.TYPE_END;
		}
		editLift_.node_.Add(node);
		buildCommand_ = null;
		// Placing the exit builds the lift at once; otherwise the map info is refreshed with the
		// partly placed lift.
		if (liftEnd_) {
			FinishLift(map);
		} else {
			apdat_.player_.UpdataMapInfo(new Player.BuildLiftInfo(editLift_, liftReverse_, liftEnd_), false);
		}
	}

	/// <summary>置いたリフトをマップに建てる. 編集なら元のリフトと入れ替える (速さは引き継ぐ), 新しければ払う.</summary>
	void FinishLift(Map map) {
		map.SaveOldScore();
		// When editing, the old lift's speed level is kept and the old lift is demolished through
		// its first node's cell before the new nodes take their cells. A new lift takes a fresh id
		// from new LiftSet(map) and is paid for.
		if (liftEdit_ != null) {
			editLift_.speedLevel_ = liftEdit_.speedLevel_;
			DestructChip(liftEdit_.node_[0].parent_);
		} else {
			editLift_.id_ = new LiftSet(map).id_;
			apdat_.player_.AddMoney(Player.MONEY_TYPE_BUILD, -GetLiftBuildCost());
		}
		for (int i = 0; i < editLift_.node_.Count; i++) {
			LiftSet.Node node = editLift_.node_[i];
			// Each node becomes the building_ of its own cell and sets its area. UpdateLiftRoot
			// and AdjustShaftHead run only after all nodes are placed.
			node.parent_.building_ = node;
			node.SetArea(map);
		}
		editLift_.UpdateLiftRoot();
		editLift_.AdjustShaftHead();
		map.liftSet_.Add(editLift_);
		apdat_.PlaySe(25);
		apdat_.player_.UpdataMapInfo(null, true);
		map.CreateScoreEffect();
		ChangeState(0);
	}

	public List<MapChip> GetLiftSetPos(bool check) {
		return GetLiftSetPos((Map)GetCurrentMap(), (MapChip)GetCursorChip(), editLift_, liftReverse_, liftEnd_, check);
	}

	/// <summary>
	/// lift の次の柱 (end なら降り場) を置ける升: 最後の柱 (まだ無ければ chip を乗り場として) から
	/// 向き (reverse なら左上, そうでなければ右上) にまっすぐ LIFT_SPAN_MIN から LIFT_SPAN_MAX 升.
	/// check なら建てられる升だけ. 近い順.
	/// </summary>
	public List<MapChip> GetLiftSetPos(Map map, MapChip chip, LiftSet lift, bool reverse, bool end, bool check) {
		List<MapChip> list = new List<MapChip>();
		// Example: from a last node at (10, 20) along direction (dx, dy), the cells (10+i·dx,
		// 20+i·dy) for i = 3 to 6 are tried nearest first; cells for which GetMapChip returns null
		// are skipped.
		MapChip from = 0 < lift.node_.Count ? lift.node_[lift.node_.Count - 1].parent_ : chip;
		if (from == null) {
			return list;
		}
		int[] dir = Lib.DIR_LIST[reverse ? 3 : 0];
		// With check on, buildability is tested against chip model 5 for the exit and 3 for a
		// shaft.
		ChipModel model = apdat_.chipModelList_[end ? 5 : 3];
		for (int i = LIFT_SPAN_MIN; i <= LIFT_SPAN_MAX; i++) {
			MapChip c = map.GetMapChip(from.ax_ + dir[0] * i, from.ay_ + dir[1] * i);
			if (c != null && (!check || map.CheckBuildLift(model, c.ax_, c.ay_, reverse))) {
				list.Add(c);
			}
		}
		return list;
	}

	/// <summary>リフトの建設費 (編集ではかからない).</summary>
	public int GetLiftBuildCost() {
		return liftEdit_ == null ? liftModel_.buildCost_ : 0;
	}

	/// <summary>建てようとしている施設の入口 (正面の升) {ax, ay, 向き}. 施設でなければ null.</summary>
	public List<int[]> GetBuildEntrancePos() {
		ChipModel model = GetBuildModel();
		MapChip chip = (MapChip)GetCursorChip();
		if (model == null || chip == null || model.type_ != ChipModel.TYPE_HOTEL_BUILD) {
			return null;
		}
		List<int[]> list = new List<int[]>();
		// For each footprint cell, the neighbour one step in the facing direction is taken, and
		// neighbours still inside the footprint are skipped, so only cells along the front edge
		// remain. Example: a 2×2 area at (4, 4) facing (0, 1) gives (4, 6) and (5, 6).
		int[] area = model.GetBuildAreaInfo(chip.ax_, chip.ay_, buildRotate_);
		int[] d = Lib.DIR_LIST[buildRotate_];
		for (int y = area[1]; y < area[1] + area[3]; y++) {
			for (int x = area[0]; x < area[0] + area[2]; x++) {
				int fx = x + d[0];
				int fy = y + d[1];
				if (area[0] <= fx && fx < area[0] + area[2] && area[1] <= fy && fy < area[1] + area[3]) {
					continue;
				}
				list.Add(new int[] { fx, fy, buildRotate_ });
			}
		}
		return list;
	}

	//== 台本 (SubForm の TYPE_GAME_FORM_EVENT が Script を回す)

	void AddScript(int[] scr, string rep = null) {
		// rep stays null when not given; Script reads it only for event commands.
		script_.Add(new object[] { scr, rep });
	}

	public int[] GetFirstScript() {
		return script_.Count <= 0 ? null : (int[])script_[0][0];
	}

	/// <summary>カーソル (カメラ) を frame かけて (x, y) へ. center ならカメラの真ん中に.</summary>
	public void AddCommandCamera(int x, int y, int frame, bool center) {
		// Cells 5 to 7 hold progress and the start cursor, which Script fills on the first frame.
		AddScript(new int[] { SCRIPT_CAMERA, x, y, frame, center ? 1 : 0, 0, 0, 0 });
	}

	public void AddCommandWait(int frame) {
		AddScript(new int[] { SCRIPT_WAIT, frame });
	}

	/// <summary>イベント id を話す人 (種類 charType, 番号 charIndex) と置き換え文字 rep で起こす.</summary>
	public void AddCommandEvent(int id, int charType, int charIndex, string rep) {
		AddScript(new int[] { SCRIPT_EVENT, id, charType, charIndex }, rep);
	}

	public void AddCommandSubForm(int type) {
		AddScript(new int[] { SCRIPT_SUB_FORM, type });
	}

	/// <summary>拡大率を frame かけて 100 に戻す.</summary>
	public void AddCommandResetScale(int frame) {
		AddScript(new int[] { SCRIPT_RESET_SCALE, frame, 0, 0 });
	}

	/// <summary>カメラをチップ (開拓地なら区画の真ん中) へ.</summary>
	public void AddCommandMoveToChip(MapChip chip) {
		// For a development chip the camera targets the block center (corner + 1 each way) rather
		// than the chip; the move lasts 10 frames.
		int[] p = chip.GetDevelopArea() != null ? chip.map_.GetCellCenter(chip.GetDevelopAx() + 1, chip.GetDevelopAy() + 1) : chip.GetCellCenter();
		AddCommandCamera(p[0], p[1], 10, true);
	}

	/// <summary>カメラを区画 (左上 ax, ay) の真ん中へ動かして矢印で指す.</summary>
	public void AddCommandMoveToDevelopArea(int ax, int ay) {
		int[] p = GetCurrentMap().GetCellCenter(ax + 1, ay + 1);
		AddCommandCamera(p[0], p[1], 10, true);
		// The pointer is queued after the camera move, so it starts only once the camera has
		// arrived.
		AddScript(new int[] { SCRIPT_POINT, p[0], p[1], 0, 0 });
	}

	/// <summary>
	/// まだ起きていない (台本にも無い) イベント id を, obj (位置 {x, y}, お客, 店員) にカメラを向けてから起こす.
	/// お客と店員はその人が話す.
	/// </summary>
	public void AddCommandToObject(object obj, int id, string rep) {
		// Duplicate requests are dropped: nothing is added when CheckEvent is true for the event
		// or when it is already queued.
		if (apdat_.eventList_[id].CheckEvent() || script_.Exists(s => ((int[])s[0])[0] == SCRIPT_EVENT && ((int[])s[0])[1] == id)) {
			return;
		}
		int[] pos = null;
		int charType = Talk.CHAR_NONE;
		int charIndex = 0;
		// A plain position keeps the event's own speaker (CHAR_NONE); a customer or clerk becomes
		// the speaker through its model or clerk id.
		if (obj is int[]) {
			pos = (int[])obj;
		} else if (obj is HumanCustomer) {
			HumanCustomer human = (HumanCustomer)obj;
			pos = human.GetDrawPos();
			charType = Talk.CHAR_CUSTOMER;
			charIndex = human.GetModel().id_;
		} else if (obj is Building.Clerk) {
			Building.Clerk clerk = (Building.Clerk)obj;
			// A clerk's position is the anchor cell of the building in buildAll_ that lists it
			// among its clerks.
			pos = ((Map)GetCurrentMap()).buildAll_.Find(b => b.clerks_.Contains(clerk)).parent_.GetCellCenter();
			charType = Talk.CHAR_CLERK;
			charIndex = clerk.modelID_;
		}
		AddCommandCamera(pos[0], pos[1], 10, true);
		AddCommandEvent(id, charType, charIndex, rep);
	}

	/// <summary>台本の先頭を1フレーム進める. 台本が無ければ false.</summary>
	public bool Script() {
		// Each call runs the head command for one frame; a finished command is removed, so the
		// next call starts the following one.
		int[] sc = GetFirstScript();
		if (sc == null) {
			return false;
		}
		bool next = true;
		switch (sc[0]) {
		case SCRIPT_CAMERA:
			// On a camera move's first frame, the start cursor is stored in cells 6 and 7 and any
			// drag positions are cleared.
			if (sc[5] == 0) {
				int[] cursor = GetCursor();
				sc[6] = cursor[0];
				sc[7] = cursor[1];
				drugPos_ = null;
				drugEndPos_ = null;
			}
			sc[5]++;
			// Example: moving cursor x from 100 to 300 over 20 frames sets an eased value between
			// them each frame, and the command ends on frame 20.
			SetCursor(Graph.Easing(sc[6], sc[1], sc[3], sc[5], 80), Graph.Easing(sc[7], sc[2], sc[3], sc[5], 80), sc[4] == 1);
			next = sc[3] <= sc[5];
			break;
		case SCRIPT_WAIT:
			// A wait of n frames ends on the nth call, e.g. 3 counts down 2, 1, 0.
			next = --sc[1] <= 0;
			break;
		case SCRIPT_EVENT:
			// Event and sub-form commands keep next true, so they run once and are removed in the
			// same call.
			apdat_.eventList_[sc[1]].ExeEvent(sc[2], sc[3], (string)script_[0][1]);
			break;
		case SCRIPT_SUB_FORM:
			Push(new SubForm(sc[1]));
			break;
		case SCRIPT_RESET_SCALE:
			// The starting scale is taken on the first frame so the easing runs from the scale at
			// that moment.
			if (sc[2] == 0) {
				sc[3] = GetScale();
			}
			sc[2]++;
			SetScale(Graph.Easing(sc[3], 100, sc[1], sc[2], 80));
			next = sc[1] <= sc[2];
			break;
		case SCRIPT_POINT:
			sc[4]++;
			// The arrow frame advances every 4 calls and wraps at the frame count of image set 12.
			sc[3] = sc[4] / 4 % apdat_.resGame_.seb[12].GetMaxFrame();
			next = SCRIPT_POINT_FRAME <= sc[4];
			break;
		}
		if (next) {
			script_.RemoveAt(0);
		}
		return true;
	}
}
}
