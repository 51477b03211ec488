using System;
using System.Collections.Generic;
using kairo.unity.ui;
using kairo.unity.graph;
using ext.util;
using data;
using form;

namespace game.race
{
/// <summary>
/// A skier in a tournament: the player's guest or an entrant (RallyEntry). After the start dash
/// it runs its lane to the goal. Speed grows with skill (param 1) and tension and is cut by
/// running out of stamina (param 0, less the course's cold), rough ground and falls; dashes and
/// the aura help. Jumps carry it into the air for GetMoveAerialCount tricks, which score trick
/// points (RallyTrick, more with sense, param 2) and tension when it lands on its feet.
/// </summary>
public class Racer : HumanBase
{
	const int TICK_MS = 1000 / 30;
	const int DASH_FRAME = 45;
	const int FALL_FRAME = 30;
	const float GRAVITY = 0.5f;
	/// <summary>
	/// Speed that buys one aerial trick.
	/// </summary>
	const float AERIAL_SPEED = 4f;
	/// <summary>
	/// Frame of the straight-run sprite that looks down the lane (about 333 degrees / 30).
	/// </summary>
	const int LANE_FRAME = 11;
	/// <summary>
	/// Course model of the big jump.
	/// </summary>
	const int BIG_JUMP = 11;
	const int ROUGH = 14;

	static int[] WALK_SEB = new int[] { 113, 224, 320 };
	static int[] FALL_SEB = new int[] { 129, 217, 315 };

	RaceMap raceMap_;
	RaceForm form_;
	/// <summary>
	/// The player's guest, null for an entrant.
	/// </summary>
	public Customer customer_;
	RallyEntry entry_;
	int style_;
	int[] param_ = new int[Ski.PARAM_LIST.Length];

	public int[] equip_;
	public int imgHead_;
	public int age_;
	public int gender_;

	public int startX_;
	public int startY_;
	public int goalX_;
	public int goalY_;
	public int seb_;
	public List<HumanCustomer.FootPrints> footprints_ = new List<HumanCustomer.FootPrints>();

	/// <summary>
	/// Height above the ground.
	/// </summary>
	public float h_;
	float vh_;
	float speed_;
	int stamina_;
	int staminaMax_;
	int tension_ = 50;
	int boost_;
	int aura_;
	int fall_;
	int dashStock_ = 3;
	RaceChip jumpChip_;
	bool bigJump_;
	int aerial_;
	List<RallyTrick> tricks_ = new List<RallyTrick>();
	int trick_ = -1;
	int trickFrame_;

	public bool goal_;
	/// <summary>
	/// Milliseconds since the start.
	/// </summary>
	public int time_;
	public int rank_;
	public int showRankTime_;
	/// <summary>
	/// Metres to the racer just ahead (negative) or behind, shown for the player.
	/// </summary>
	public int targetMeter_;
	public int trickPoint_;

	public Racer(RaceMap map, Customer customer, RallyData rally, RaceForm form)
	{
		customer_ = customer;
		equip_ = new int[Ski.TYPE_LIST.Length];
		for (int i = 0; i < equip_.Length; i++) {
			equip_[i] = -1;
		}
		for (int i = 0; i < Customer.EQUIP_LIST.Length; i++) {
			Ski ski = customer.GetEquip(customer.GetEquipType(i));
			if (ski != null) {
				equip_[ski.type_] = ski.id_;
			}
		}
		for (int i = 0; i < param_.Length; i++) {
			param_[i] = customer.GetEquipParam(i);
		}
		Init(map, rally, form, customer, customer.style_, customer.GetColdGuard());
	}

	public Racer(RaceMap map, int entryID, RallyData rally, RaceForm form)
	{
		entry_ = apdat_.rallyEntryList_[entryID];
		equip_ = entry_.equip_;
		param_ = entry_.param_;
		int guard = 0;
		for (int i = 0; i < equip_.Length; i++) {
			if (0 <= equip_[i]) {
				guard += apdat_.skiList_[equip_[i]].GetParam(Ski.PARAM_COLD_GUARD);
			}
		}
		Init(map, rally, form, apdat_.customerList_[entry_.customer_], entry_.style_, guard);
	}

	void Init(RaceMap map, RallyData rally, RaceForm form, Customer look, int style, int coldGuard)
	{
		raceMap_ = map;
		form_ = form;
		imgHead_ = look.imgHead_;
		age_ = look.age_;
		gender_ = look.gender_;
		style_ = main.AppData.Clamp(style, 0, WALK_SEB.Length - 1);
		int cold = rally.GetColdDamage(coldGuard + GetSkillValue(5));
		staminaMax_ = (600 + param_[0] * 4) * 100 / (100 + cold);
		stamina_ = staminaMax_;
		for (int i = 0; i < apdat_.rallyTrick_.Length; i++) {
			if (apdat_.rallyTrick_[i].style_ == style) {
				tricks_.Add(apdat_.rallyTrick_[i]);
			}
		}
	}

	public bool IsPlayer()
	{
		return customer_ != null;
	}

	public string GetName()
	{
		return IsPlayer() ? customer_.name_ : entry_.name_;
	}

	public int GetSkillValue(int type)
	{
		if (IsPlayer()) {
			return customer_.GetSkillValue(type);
		}
		if (entry_.rallySkill_ < 0) {
			return 0;
		}
		RallySkill skill = apdat_.rallySkillList_[entry_.rallySkill_];
		return skill.type_ == type ? skill.value_ : 0;
	}

	public int GetWalkSeb()
	{
		return WALK_SEB[style_];
	}

	/// <summary>
	/// The straight-run sprite of the style's first trick.
	/// </summary>
	public int GetNormalSeb()
	{
		return apdat_.trickList_[HumanCustomer.STYLE_TRICK[style_]].schussSeb_;
	}

	public RaceChip GetUnderChip()
	{
		int[] cell = raceMap_.GetCellLocation(x_, y_);
		return raceMap_.GetMapChip(cell[0], cell[1]);
	}

	public float GetSpeed()
	{
		return speed_;
	}

	public float SpeedMax()
	{
		float max = Graph.Easing(5f, 9f, 500f, param_[1], 0f) * (500 + tension_) / 500;
		if (IsBoost()) {
			max += 3f;
		}
		if (stamina_ <= 0) {
			max *= 0.7f;
		}
		return max;
	}

	public int GetStaminaRatio()
	{
		return Lib.GetRatio(stamina_, staminaMax_);
	}

	public int GetTension()
	{
		return tension_;
	}

	public bool IsBoost()
	{
		return 0 < boost_;
	}

	public bool IsAura()
	{
		return 0 < aura_;
	}

	/// <summary>
	/// A dash of frames frames; -1 for the dash button's length.
	/// </summary>
	public void AddBoost(int frames)
	{
		boost_ += frames < 0 ? DASH_FRAME : frames;
	}

	/// <summary>
	/// Heals value percent of the stamina.
	/// </summary>
	public void HealStamina(int value)
	{
		stamina_ = Math.Min(staminaMax_, stamina_ + staminaMax_ * value / 100);
	}

	public void HealTension(int value)
	{
		tension_ = Math.Min(100, tension_ + value);
	}

	/// <summary>
	/// Wraps the racer in the aura for frames frames: rough ground does not slow it and it lands
	/// even when out of stamina.
	/// </summary>
	public void MoveAura(int frames)
	{
		aura_ += frames;
	}

	/// <summary>
	/// Tricks a jump taken now would give time for.
	/// </summary>
	public int GetMoveAerialCount()
	{
		return (int)(speed_ * (100 + tension_) / 100 / AERIAL_SPEED);
	}

	/// <summary>
	/// Course pixels left to the goal line.
	/// </summary>
	public float GetGoalLength()
	{
		return goalX_ - x_;
	}

	/// <summary>
	/// Lower is further ahead.
	/// </summary>
	public float GetRankRatio()
	{
		return GetGoalLength();
	}

	public float ProgressRatio()
	{
		return main.AppData.Clamp(ProgressRatio2(), 0f, 1f);
	}

	/// <summary>
	/// Share of the course run, past 1 after the goal.
	/// </summary>
	public float ProgressRatio2()
	{
		return (x_ - startX_) / (goalX_ - startX_);
	}

	public void StartDash()
	{
		speed_ = SpeedMax() / 2;
	}

	/// <summary>
	/// Runs every frame of the race screen: the footprints fade, the rank change shows.
	/// </summary>
	public void Update()
	{
		for (int i = footprints_.Count - 1; 0 <= i; i--) {
			if (--footprints_[i].life_ <= 0) {
				footprints_.RemoveAt(i);
			}
		}
		if (0 < showRankTime_) {
			showRankTime_--;
		}
	}

	/// <summary>
	/// One frame of the race from the start dash on; after the goal the racer slows to a stop.
	/// </summary>
	public void Play()
	{
		if (goal_) {
			speed_ *= 0.9f;
			if (0 < h_) {
				Fly();
			}
			Run();
			return;
		}
		time_ += TICK_MS;
		if (!IsPlayer() && 0 < dashStock_ && !IsBoost() && Lib.Random(1000) < (x_ < form_.GetPlayer().x_ ? 10 : 3)) {
			dashStock_--;
			AddBoost(-1);
		}
		stamina_ = Math.Max(0, stamina_ - (IsBoost() ? 3 : 1));
		if (time_ / TICK_MS % 60 == 0) {
			tension_ = Math.Max(0, tension_ - 1);
		}
		if (0 < boost_) {
			boost_--;
		}
		if (0 < aura_) {
			aura_--;
		}
		if (0 < h_) {
			Fly();
		} else if (0 < fall_) {
			fall_--;
			speed_ *= 0.9f;
			int max = apdat_.resWear_.seb[seb_].GetMaxFrame();
			frame_ = Math.Min(frame_ + 1, max - 1);
			if (fall_ == 0) {
				seb_ = GetNormalSeb();
			}
		} else {
			Glide();
		}
		Run();
		if (goalX_ <= x_) {
			goal_ = true;
		}
	}

	void Glide()
	{
		speed_ = Math.Min(SpeedMax(), speed_ + Graph.Easing(0.08f, 0.16f, 500f, param_[1], 0f));
		int max = apdat_.resWear_.seb[seb_].GetMaxFrame();
		frame_ = Math.Min(LANE_FRAME, max - 1);
		footprints_.Add(new HumanCustomer.FootPrints(-1, 0, (int)x_, (int)y_, 5));
		RaceChip chip = GetUnderChip();
		RaceChipModel model = chip == null ? null : chip.GetModel();
		if (model == null) {
			return;
		}
		if (model.id_ == ROUGH && !IsAura()) {
			speed_ *= 0.9f;
		}
		if (model.IsJump() && chip != jumpChip_) {
			jumpChip_ = chip;
			bigJump_ = model.id_ == BIG_JUMP;
			vh_ = speed_ * (bigJump_ ? 1.5f : 0.7f);
			h_ = vh_;
			aerial_ = GetMoveAerialCount();
			NextTrick();
		}
	}

	void NextTrick()
	{
		trick_ = -1;
		trickFrame_ = 0;
		if (0 < aerial_ && 0 < tricks_.Count) {
			trick_ = Lib.Random(tricks_.Count);
		}
	}

	/// <summary>
	/// In the air the tricks follow one another; on landing each trick done scores, unless the
	/// racer is out of stamina without the aura, which is a fall.
	/// </summary>
	void Fly()
	{
		vh_ -= GRAVITY;
		h_ += vh_;
		if (0 <= trick_) {
			int max = apdat_.resRace_.seb[tricks_[trick_].seb_].GetMaxFrame();
			if (max <= ++trickFrame_) {
				trickPoint_ += tricks_[trick_].point_ * (bigJump_ ? 2 : 1) * (100 + param_[2] / 5) / 100;
				HealTension(5);
				aerial_--;
				NextTrick();
			}
		}
		if (0 < h_) {
			return;
		}
		h_ = 0;
		trick_ = -1;
		if (stamina_ <= 0 && !IsAura()) {
			fall_ = FALL_FRAME;
			speed_ *= 0.4f;
			tension_ = Math.Max(0, tension_ - 25);
			seb_ = FALL_SEB[style_];
			frame_ = 0;
		}
	}

	/// <summary>
	/// Moves down the lane: one column is STEP_X across and STEP_Y down.
	/// </summary>
	void Run()
	{
		float d = (float)Math.Sqrt(RaceMap.STEP_X * RaceMap.STEP_X + RaceMap.STEP_Y * RaceMap.STEP_Y);
		vx_ = speed_ * RaceMap.STEP_X / d;
		vy_ = speed_ * RaceMap.STEP_Y / d;
		x_ += vx_;
		y_ += vy_;
	}

	public override void Draw(Graphics g, float px, float py)
	{
		int[] col = apdat_.GetSeasonShadowColor();
		int w = Math.Max(10, (int)(20 - h_ / 2));
		g.SetColor(col[0], col[1], col[2], 160);
		g.FillArc(px - w / 2, py + h_, w, w / 2, 0, 360);
		Customer.DrawWearBody(g, px, py, seb_, frame_, imgHead_, equip_, age_, gender_);
		if (0 <= trick_) {
			apdat_.resRace_.DrawSeb(g, px, py, tricks_[trick_].seb_, trickFrame_);
		}
	}

	/// <summary>
	/// Queues the racer, raised by its height, and its track for the depth sort.
	/// </summary>
	public void RegistZSort(int ofX, int ofY)
	{
		RaceChip chip = GetUnderChip();
		int depth = raceMap_.GetDepth(x_, y_, this);
		int x = (int)x_ + ofX;
		int y = (int)y_ + ofY;
		apdat_.InsertGameObject(0, 5, depth + (int)h_, x, y - (int)h_, this, chip);
		for (int i = 0; i < footprints_.Count; i++) {
			HumanCustomer.FootPrints fp = footprints_[i];
			fp.nextX_ = i + 1 < footprints_.Count ? footprints_[i + 1].x_ + ofX : x;
			fp.nextY_ = i + 1 < footprints_.Count ? footprints_[i + 1].y_ + ofY : y;
			apdat_.InsertGameObject(0, 11, depth - 2, fp.x_ + ofX, fp.y_ + ofY, fp, chip);
		}
	}
}
}
