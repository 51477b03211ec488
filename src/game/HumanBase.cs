using System;
using java.io;
using kairo.unity.ui;
using kairo.unity.util;
using ext.util;
using data;
using game.map;

namespace game
{
/// <summary>
/// A person or vehicle that walks the map by running its command script: an int[] queue whose
/// element 0 of each entry is the command id. ScriptBase runs the generic ids below 100; the
/// subclasses run their own ids from 100 up.
/// </summary>
public abstract class HumanBase : ScriptObjectBase
{
	public const float DEFAULT_SPEED = 1f;

	/// <summary>
	/// Event run with the camera on a shop clerk (GameForm.AddCommandToObject).
	/// </summary>
	public const int COMMAND_CUE = 7;

	public const int SCR_MOVE = 0;			// {id, x, y}
	public const int SCR_MOVE_ROUTE = 1;	// {id, x, y}: replaced by one SCR_MOVE per route cell
	public const int SCR_WAIT = 2;			// {id, frames}
	public const int SCR_ROTATE = 3;		// {id, dir}
	public const int SCR_REMOVE = 4;		// {id}
	public const int SCR_STATE = 5;			// {id, state}
	public const int SCR_FUKIDASHI = 6;		// {id, balloon, frames}

	const int FUKIDASHI_TIME = 20;

	/// <summary>
	/// Times GetUnderChipBase ran since Player.UpdateDatas last cleared it.
	/// </summary>
	public static int callGetUnderChipCount_;

	static int nextID_;

	public int id_;
	public Map map_;

	public float x_;
	public float y_;
	public float vx_;
	public float vy_;
	public int dir_;
	public int frame_;
	public int state_;
	public int moveState_ = 1;	// route move type: 1 = on foot
	public int depth_;

	public int drawX_;
	public int drawY_;
	public int drawH_;	// 4096 = one pixel
	public int drawAddX_;
	public int drawAddY_;
	internal int[] drawInfoTmp_ = new int[2];
	public bool drawInfoIsStop_;
	public bool isViewArea_;

	/// <summary>
	/// 0 while something else draws the person (lift seat, bed, chair ...), else 1.
	/// </summary>
	public int hide_ = 1;
	public int overwriteSeb_ = -1;
	/// <summary>
	/// Frames the slow-walk balloon stays up, -1 when none.
	/// </summary>
	public int slowBalloon_ = -1;

	int fukidashiID_ = -1;
	int fukidashiTime_;

	public java.util.Vector<int[]> script_ = new java.util.Vector<int[]>();
	int[] curScript_;
	int[] lastAdded_;

	int[] drawPosTmp_ = new int[2];
	int[] heightTmp_ = new int[1];

	public virtual void Control(int index)
	{
	}

	public virtual bool Update(int index)
	{
		switch (UpdateStart(index)) {
		case 1: return true;
		case 2: return false;
		}
		return UpdateEnd();
	}

	public abstract void Draw(Graphics g, float px, float py);

	public virtual void DrawOpt(Graphics g, float ofX, float ofY)
	{
	}

	public virtual void RegistZSort(MapBase map, int index, int ofX, int ofY)
	{
		if (!Visible() || map_ == null || map_ != map) {
			return;
		}
		depth_ = map.GetDepth(drawX_, drawY_, this);
		apdat_.InsertGameObject(0, 5, depth_, drawX_ + ofX, drawY_ + ofY, this, GetUnderChipBase(map));
	}

	/// <summary>
	/// Runs commands until one has to wait. False when the person is to be removed.
	/// </summary>
	internal virtual bool Script(int index)
	{
		while (0 < script_.Size()) {
			switch (ScriptBase(index)) {
			case 0:
				script_.RemoveElementAt(0);	// not a command of this object
				break;
			case 2: return true;
			case 3: return false;
			}
		}
		return true;
	}

	internal virtual int[] GetDrawInfo()
	{
		return drawInfoTmp_;
	}

	internal virtual int ConvMoveType()
	{
		return moveState_;
	}

	/// <summary>
	/// What is saved overrides these: the guests (AppData.SaveGame) and the lift cabins (LiftSet.Save).
	/// </summary>
	public virtual void Save(OutputStream os)
	{
	}

	public virtual void Load(InputStream ism)
	{
	}

	public virtual void DeserializeFinal()
	{
	}

	/// <summary>
	/// Whether the camera may stay on this person.
	/// </summary>
	public virtual bool FocusLock()
	{
		return Visible();
	}

	/// <summary>
	/// Walking speed factor, 0 for none.
	/// </summary>
	public virtual float GetSpeedEffect()
	{
		return 0f;
	}

	public virtual float GetMoveSpeed()
	{
		return DEFAULT_SPEED;
	}

	protected void InitBase()
	{
		id_ = nextID_++;
	}

	public void ChangeState(int state)
	{
		state_ = state;
	}

	public void SetMap(Map map)
	{
		map_ = map;
	}

	public void SetPosition(int[] pos, int dir)
	{
		x_ = pos[0];
		y_ = pos[1];
		dir_ = dir;
		RecordPosition();
	}

	/// <summary>
	/// Takes the position the frame ended at as the drawing position.
	/// </summary>
	public void RecordPosition()
	{
		drawX_ = (int)x_ + drawAddX_;
		drawY_ = (int)y_ + drawAddY_;
	}

	/// <summary>
	/// A shared buffer, overwritten by the next call.
	/// </summary>
	public int[] GetDrawPos()
	{
		drawPosTmp_[0] = drawX_;
		drawPosTmp_[1] = drawY_;
		return drawPosTmp_;
	}

	public int[] GetHeight()
	{
		heightTmp_[0] = drawH_ / 4096;
		return heightTmp_;
	}

	public bool Visible()
	{
		return hide_ != 0;
	}

	public bool IsSlowWalk()
	{
		return slowBalloon_ != -1;
	}

	/// <summary>
	/// The chip under the person on map, or on its own map when map is null; null off the grid.
	/// </summary>
	public ChipBase GetUnderChipBase(MapBase map)
	{
		callGetUnderChipCount_++;
		if (map == null) {
			map = map_;
		}
		if (map == null) {
			return null;
		}
		int[] cell = map.GetCellLocation(x_, y_);
		return map.GetAryBaseChip(cell[0], cell[1]);
	}

	/// <summary>
	/// Sets vx_/vy_ to step toward (x, y) at speed; true once within half a pixel. The last step
	/// is shortened so the person stops on the point.
	/// </summary>
	public bool MoveBase(float x, float y, float speed)
	{
		float dx = x - x_;
		float dy = y - y_;
		float d2 = dx * dx + dy * dy;
		if (d2 < 0.5f * 0.5f) {
			return true;
		}
		float d = (float)Math.Sqrt(d2);
		if (d < speed) {
			speed = d;
		}
		vx_ = dx * speed / d;
		vy_ = dy * speed / d;
		return false;
	}

	/// <summary>
	/// A walking step: speed 0 or less walks at GetMoveSpeed, slowed by GetSpeedEffect. The
	/// person turns to the grid direction nearest to the step.
	/// </summary>
	public bool Move(float x, float y, float speed)
	{
		if (speed <= 0f) {
			speed = GetMoveSpeed();
			float effect = GetSpeedEffect();
			if (0f < effect) {
				speed *= effect;
				slowBalloon_ = FUKIDASHI_TIME;
			}
		}
		if (MoveBase(x, y, speed)) {
			return true;
		}
		// Grid steps on screen: +ax is (STEP_X, STEP_Y), +ay is (-STEP_X, STEP_Y).
		float dax = vx_ / Map.STEP_X + vy_ / Map.STEP_Y;
		float day = vy_ / Map.STEP_Y - vx_ / Map.STEP_X;
		float best = float.MinValue;
		for (int i = 0; i < Lib.DIR_LIST.Length; i++) {
			float dot = Lib.DIR_LIST[i][0] * dax + Lib.DIR_LIST[i][1] * day;
			if (best < dot) {
				best = dot;
				dir_ = i;
			}
		}
		return false;
	}

	/// <summary>
	/// Clears the velocity and runs the script. 0 goes on with the update, 1 ends it with the
	/// person kept, 2 removes the person.
	/// </summary>
	internal int UpdateStart(int index)
	{
		vx_ = 0f;
		vy_ = 0f;
		if (map_ == null) {
			return 1;
		}
		if (!Script(index)) {
			return 2;
		}
		return 0;
	}

	/// <summary>
	/// Applies the velocity and counts the balloons down.
	/// </summary>
	internal bool UpdateEnd()
	{
		x_ += vx_;
		y_ += vy_;
		if (0 <= fukidashiTime_ && --fukidashiTime_ < 0) {
			fukidashiID_ = -1;
		}
		if (0 <= slowBalloon_) {
			slowBalloon_--;
		}
		return true;
	}

	/// <summary>
	/// Runs the head command if it is a generic one: 0 not generic, 1 done (go on with the next),
	/// 2 waiting (end the frame), 3 remove the person.
	/// </summary>
	internal int ScriptBase(int index)
	{
		int[] scr = script_.ElementAt(0);
		switch (scr[0]) {
		case SCR_MOVE:
			if (!Move(scr[1], scr[2], 0f)) {
				return 2;
			}
			break;
		case SCR_MOVE_ROUTE:
			script_.RemoveElementAt(0);
			InsertRoute(scr[1], scr[2]);
			return 1;
		case SCR_WAIT:
			if (0 < --scr[1]) {
				return 2;
			}
			break;
		case SCR_ROTATE:
			dir_ = scr[1];
			break;
		case SCR_REMOVE:
			return 3;
		case SCR_STATE:
			ChangeState(scr[1]);
			break;
		case SCR_FUKIDASHI:
			SetFukidashi(scr[1], scr[2]);
			break;
		default:
			return 0;
		}
		script_.RemoveElementAt(0);
		return 1;
	}

	/// <summary>
	/// Puts a walk along the map's route to (x, y) at the head of the script: a move to each
	/// route cell, then to the point. Without a route the walk goes straight there.
	/// </summary>
	void InsertRoute(int x, int y)
	{
		int[] from = map_.GetCellLocation(x_, y_);
		int fx = from[0];
		int fy = from[1];
		int[] to = map_.GetCellLocation(x, y);
		RouteNode[][] route = map_.GetRouteMap(ConvMoveType(), fx, fy, to[0], to[1], dir_, fx != to[0] || fy != to[1]);
		InsertCommand(new int[] { SCR_MOVE, x, y });
		if (!Lib.CheckLength(route, to[0], to[1])) {
			return;
		}
		RouteNode node = route[to[1]][to[0]];
		// Walks back from the goal along fromX_/fromY_; the start cell has none.
		for (int i = 0; node.fromX_ != -1 && i < route.Length * route[0].Length; i++) {
			node = route[node.fromY_][node.fromX_];
			if (node.x_ == fx && node.y_ == fy) {
				break;
			}
			int[] center = map_.GetCellCenter(node.x_, node.y_);
			InsertCommand(new int[] { SCR_MOVE, center[0], center[1] });
		}
	}

	/// <summary>
	/// At the end; while a command runs (StartScript to EndScript), right after it and the ones it
	/// added before, so a command that adds its follow-ups and then removes itself is replaced by
	/// them in place.
	/// </summary>
	internal void AddCommand(int[] scr)
	{
		if (curScript_ == null) {
			script_.AddElement(scr);
			return;
		}
		script_.InsertElementAt(scr, script_.IndexOf(lastAdded_) + 1);
		lastAdded_ = scr;
	}

	/// <summary>
	/// Puts the command at the head, so it runs before the current one goes on.
	/// </summary>
	internal void InsertCommand(int[] scr)
	{
		script_.InsertElementAt(scr, 0);
	}

	public void AddCommandMove(int[] pos)
	{
		AddCommand(new int[] { SCR_MOVE, pos[0], pos[1] });
	}

	public void AddCommandMoveRoute(int[] pos)
	{
		AddCommandMoveRoute(pos[0], pos[1]);
	}

	public void AddCommandMoveRoute(int x, int y)
	{
		AddCommand(new int[] { SCR_MOVE_ROUTE, x, y });
	}

	public void InsertCommandMoveRoute(int x, int y)
	{
		InsertCommand(new int[] { SCR_MOVE_ROUTE, x, y });
	}

	public void AddCommandWait(int frames)
	{
		AddCommand(new int[] { SCR_WAIT, frames });
	}

	public void AddCommandRotate(int dir)
	{
		AddCommand(new int[] { SCR_ROTATE, dir });
	}

	public void AddCommandRemove()
	{
		AddCommand(new int[] { SCR_REMOVE });
	}

	public void AddCommandState(int state)
	{
		AddCommand(new int[] { SCR_STATE, state });
	}

	public void AddCommandFukidashi(int id, int frames)
	{
		AddCommand(new int[] { SCR_FUKIDASHI, id, frames });
	}

	public int[] GetFirstScript()
	{
		if (script_.Size() <= 0) {
			return null;
		}
		return script_.ElementAt(0);
	}

	/// <summary>
	/// -1 when the script is empty.
	/// </summary>
	public int GetFirstScriptID()
	{
		int[] scr = GetFirstScript();
		return scr == null ? -1 : scr[0];
	}

	public void ClearScript()
	{
		script_.RemoveAllElements();
	}

	/// <summary>
	/// The head command, kept as the running one until EndScript.
	/// </summary>
	internal int[] StartScript()
	{
		curScript_ = lastAdded_ = script_.ElementAt(0);
		return curScript_;
	}

	internal void EndScript()
	{
		curScript_ = null;
	}

	internal void ShowScriptException(Exception e)
	{
		Log.Info("[ script error id=" + (curScript_ != null ? curScript_[0] : GetFirstScriptID()) + " " + e + " ]");
	}

	public void SetFukidashi(int id, int frames)
	{
		fukidashiID_ = id;
		fukidashiTime_ = frames;
	}

	/// <summary>
	/// Shows the balloon with the given chance in percent.
	/// </summary>
	public void SetFukidashiRnd(int id, int chance)
	{
		if (Lib.Random(100) < chance) {
			SetFukidashi(id, FUKIDASHI_TIME);
		}
	}

	/// <summary>
	/// Shows one of the balloons, picked at random, with the given chance in percent.
	/// </summary>
	public void SetFukidashiRnd(int[] ids, int chance)
	{
		if (0 < ids.Length) {
			SetFukidashiRnd(ids[Lib.Random(ids.Length)], chance);
		}
	}

	/// <summary>
	/// Draws the balloon over the head at (x, y). The one caller passes no text.
	/// </summary>
	public void DrawFukidashi(Graphics g, string text, float x, float y)
	{
		if (fukidashiID_ != -1) {
			BalloonData.DrawFukidashi(g, fukidashiID_, x, y - 28, false);
		}
	}

	protected void SaveBase(OutputStream os)
	{
		StreamUtil.WriteInt(os, id_);
		StreamUtil.WriteFloat(os, x_);
		StreamUtil.WriteFloat(os, y_);
		StreamUtil.WriteInt(os, dir_);
		StreamUtil.WriteInt(os, frame_);
		StreamUtil.WriteInt(os, state_);
		StreamUtil.WriteInt(os, moveState_);
		StreamUtil.WriteInt(os, hide_);
		StreamUtil.WriteInt(os, overwriteSeb_);
		StreamUtil.WriteInt(os, drawAddX_);
		StreamUtil.WriteInt(os, drawAddY_);
		StreamUtil.WriteInt(os, fukidashiID_);
		StreamUtil.WriteInt(os, fukidashiTime_);
		StreamUtil.WriteInt(os, script_.Size());
		for (int i = 0; i < script_.Size(); i++) {
			Lib.WriteIntArray(os, script_.ElementAt(i));
		}
	}

	protected void LoadBase(InputStream ism)
	{
		id_ = StreamUtil.ReadInt(ism);
		if (nextID_ <= id_) {
			nextID_ = id_ + 1;
		}
		x_ = StreamUtil.ReadFloat(ism);
		y_ = StreamUtil.ReadFloat(ism);
		dir_ = StreamUtil.ReadInt(ism);
		frame_ = StreamUtil.ReadInt(ism);
		state_ = StreamUtil.ReadInt(ism);
		moveState_ = StreamUtil.ReadInt(ism);
		hide_ = StreamUtil.ReadInt(ism);
		overwriteSeb_ = StreamUtil.ReadInt(ism);
		drawAddX_ = StreamUtil.ReadInt(ism);
		drawAddY_ = StreamUtil.ReadInt(ism);
		fukidashiID_ = StreamUtil.ReadInt(ism);
		fukidashiTime_ = StreamUtil.ReadInt(ism);
		ClearScript();
		int num = StreamUtil.ReadInt(ism);
		for (int i = 0; i < num; i++) {
			script_.AddElement(Lib.ReadIntArray(ism));
		}
		RecordPosition();
	}
}
}
