/*
 * Runs one frame of the main map screen and draws it. _update does the per-frame work, and calls
 * with frameCount above zero skip the one-shot steps that frameCount 0 performs. In main state it
 * advances at most one overlay effect, then runs events, the map, every human and game time. It
 * ends by handing input to Key, which branches on state_ to handle focus and the pursuit camera,
 * taps, the build command, build states or capture. Draw wraps _draw, which shows overlays in the
 * same priority order that _update advances them, so the animated overlay is the visible one.
 */
using ext.util;
using game;
using game.map;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;
namespace form
{
public partial class GameForm : MapFormBase
{
	private bool _update(int frameCount, bool normalFrame)
	{
		// errLine_ marks how far a frame got; Draw logs its value when drawing throws.
		this.errLine_ = 1;
		this.errLine_ = 2;
		// An open dialog halts the whole frame, and the call reports true.
		if (this.dialog_ != null)
		{
			return true;
		}
		// Only calls after the first are cut short when another form covers this one; the
		// frameCount 0 call always proceeds.
		if (0 < frameCount && this.formMan_.GetTopForm() != this)
		{
			return false;
		}
		this.errLine_ = 5;
		// Wraps to 0 instead of overflowing: 2147483646 + 1 = 2147483647, and % 2147483647 gives
		// 0.
		this.frame_ = (this.frame_ + 1) % 2147483647;
		this.errLine_ = 6;
		MyFormBase.apdat_.UpdataEffect();
		if (frameCount == 0)
		{
			MyFormBase.apdat_.eventList_[data.EventData.EV_FIRST_TALK].ExeEvent(data.Talk.CHAR_NONE, 0, string.Empty);
			// Popups are frozen during capture, matching _draw, which also hides them in that
			// state.
			if (this.state_ != STATE_CAPTURE)
			{
				MyFormBase.apdat_.UpdataPopup(true);
			}
			if (this.IsMainState())
			{
				// At most one overlay advances per frame: ticket info, menu-open and sponsor
				// support take precedence, then piste score, monthly report, achievement banner,
				// and finally the get-popup queue.
				if (!MyFormBase.apdat_.player_.ProWairoTicketInfo() && !MyFormBase.apdat_.player_.ProMenuOpen() && !MyFormBase.apdat_.player_.ProSponsorSupport())
				{
					if (MyFormBase.apdat_.frmGame_.pisteScoreEffect_ != null)
					{
						// Element 0 is the phase and element 1 a frame counter. Phases 0 and 1
						// each last 41 frames (counter 1..41, reset on exceeding 40), and phase 2
						// clears the field, ending the effect.
						int[] pisteScoreEffect = MyFormBase.apdat_.frmGame_.pisteScoreEffect_;
						if (pisteScoreEffect[0] == 0 || pisteScoreEffect[0] == 1)
						{
							pisteScoreEffect[1]++;
							if (40 < pisteScoreEffect[1])
							{
								pisteScoreEffect[1] = 0;
								pisteScoreEffect[0]++;
							}
						}
						else
						{
							MyFormBase.apdat_.frmGame_.pisteScoreEffect_ = null;
						}
					}
					else if (MyFormBase.apdat_.player_.monthlyReport_ != null)
					{
						MyFormBase.apdat_.player_.ProMonthlyReport();
					}
					else if (0 < MyFormBase.apdat_.player_.achievePopup_.Count)
					{
						int[] achievePopup = MyFormBase.apdat_.player_.achievePopup_[0];
						// Each achievement banner runs phases 0 and 1 for 61 frames each and is
						// removed in phase 2. _draw scrolls by 18 pixels per phase from achievePopup[1]
						// and achievePopup[2].
						if (achievePopup[1] < 2)
						{
							achievePopup[2]++;
							if (60 < achievePopup[2])
							{
								achievePopup[2] = 0;
								achievePopup[1]++;
							}
						}
						else
						{
							MyFormBase.apdat_.player_.achievePopup_.RemoveAt(0);
						}
					}
					else
					{
						MyFormBase.apdat_.UpdateGetPopup();
					}
				}
			}
		}
		((Map)MyFormBase.apdat_.player_.GetCurrentMap()).ProScoreEffect();
		if (this.IsMainState())
		{
			Lib.BeginSample("event");
			// When an event run reports true, the rest of the frame, including input, is skipped.
			if (MyFormBase.apdat_.ExeEvent(base.GetId()))
			{
				return false;
			}
			Lib.EndSample();
			Lib.BeginSample("map");
			MyFormBase.apdat_.player_.MapFrame(frameCount);
			Lib.EndSample();
			Lib.BeginSample("human");
			// Each list is walked backwards so RemoveElementAt(j) never shifts an unvisited
			// element. Every human in a list gets Control before any of them gets Update.
			for (int i = 0; i < MyFormBase.apdat_.humans_.Length; i++)
			{
				Vector<HumanBase> vector = MyFormBase.apdat_.humans_[i];
				for (int j = vector.Size() - 1; 0 <= j; j--)
				{
					HumanBase humanBase = vector.ElementAt(j);
					humanBase.Control(j);
				}
				for (int j = vector.Size() - 1; 0 <= j; j--)
				{
					HumanBase humanBase = vector.ElementAt(j);
					// A human whose Update returns false is dropped; survivors record their
					// position for this frame.
					if (!humanBase.Update(j))
					{
						humanBase = null;
						vector.RemoveElementAt(j);
					}
					else
					{
						humanBase.RecordPosition();
					}
				}
			}
			Lib.EndSample();
			// Game time advances by a fixed 19 per main-state call.
			int addTime = 19;
			Lib.BeginSample("progress");
			this.ProgressTime(addTime, frameCount);
			Lib.EndSample();
			// If an event or time progress put another form on top, input is not processed this
			// frame.
			if (!MyFormBase.apdat_.IsTopForm(this))
			{
				return false;
			}
		}
		else if (this.IsBuildState() && this.buildEffectWait_ > 0)
		{
			this.buildEffectWait_--;
		}
		bool keyResult = true;
		if (frameCount == 0)
		{
			// Input and soft-label updates happen once per frame, on the frameCount 0 call.
			keyResult = this.Key();
			this.SetStateSoftLabel();
		}
		return true;
	}
	public bool Key()
	{
		long currentTime = JSystem.CurrentTimeMillis();
		// Elapsed milliseconds since the previous call, clamped so a long pause counts as at most
		// 1000 and a clock step backwards as 0 (a 2500 ms gap gives 1000).
		this.diffKeyTime_ = AppData.Clamp(currentTime - this.lastKeyTime_, 0L, 1000L);
		this.lastKeyTime_ = currentTime;
		// Key pulses 2 or 4 toggle between state 0 and state 9; the minimap info is refreshed only
		// in state 9.
		if (this.IsMainState() && (this.canvas_.CheckKeyPulse(2) || this.canvas_.CheckKeyPulse(4)))
		{
			this.ChangeState((this.state_ == 0) ? 9 : 0);
		}
		if (this.state_ == 9)
		{
			this.UpdateMiniMapInfo();
			// Soft label 3 or a tap pulse returns from state 9 to state 0.
			if (MyFormBase.apdat_.IsPushSoftLabel(3) || this.canvas_.CheckKeyPulse(1048576))
			{
				this.ChangeState(0);
				return true;
			}
		}
		else if (this.state_ == 0)
		{
			// The drag point and tap pulse are read once, so every hit test below uses the same
			// values.
			int[] drugPos = this.GetDrugPos();
			int dragX = drugPos[0];
			int dragY = drugPos[1];
			bool tapped = this.canvas_.CheckKeyPulse(1048576);
			// Moving the cursor drops any focus and leaves pursuit mode.
			if (this.MoveCursor())
			{
				this.focus_ = null;
				this.cameraMode_ = CAMERA_MODE_NORMAL;
			}
			// The open command targets the focused object if there is one, otherwise the chip
			// under the cursor. A completed update closes the command, except for click type 6,
			// which keeps it open and resets the click type to -1.
			if (this.buildCommand_ != null)
			{
				object target = null;
				if (this.focus_ != null)
				{
					target = this.focus_;
				}
				else
				{
					target = (MapChip)this.GetCursorChip();
				}
				if (this.buildCommand_.Update(target))
				{
					if (this.buildCommand_.clickButtonType_ != 6)
					{
						this.buildCommand_ = null;
						return true;
					}
					this.buildCommand_.clickButtonType_ = -1;
				}
			}
			// Focus is validated and picked only while no drag is in progress.
			if (this.drugPos_ == null && this.drugEndPos_ == null)
			{
				bool focusFound = false;
				// A focused lift survives only while a lift set on the current map still holds it.
				// Other focus survives only if it is FocusLock, on the current map and present in
				// some humans_ list. Anything else clears focus and returns to the normal camera.
				if (this.focus_ is LiftSet.Lift)
				{
					Map map = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
					for (int i = 0; i < map.liftSet_.Count; i++)
					{
						LiftSet liftSet = map.liftSet_[i];
						if (liftSet.lift_.Contains((LiftSet.Lift)this.focus_))
						{
							focusFound = true;
							break;
						}
					}
				}
				else if (this.focus_ != null && this.focus_.FocusLock() && this.focus_.map_ == this.GetCurrentMap())
				{
					for (int j = 0; j < MyFormBase.apdat_.humans_.Length; j++)
					{
						if (MyFormBase.apdat_.humans_[j].IndexOf(this.focus_) != -1)
						{
							focusFound = true;
							break;
						}
					}
				}
				if (!focusFound)
				{
					this.focus_ = null;
					this.cameraMode_ = CAMERA_MODE_NORMAL;
				}
				// With nothing focused and cursorHideWait_ positive, the first human with
				// FocusLock, then the first lift, whose 20x30 box above its head contains the drag
				// point gets focus. For draw position (100, 200) and height 10, the box spans x
				// 90..110 and y 160..190, exclusive.
				if (this.focus_ == null && 0 < this.cursorHideWait_)
				{
					int hitWidth = 20;
					int hitHeight = 30;
					for (int k = 0; k < MyFormBase.apdat_.humans_.Length; k++)
					{
						for (int l = 0; l < MyFormBase.apdat_.humans_[k].Size(); l++)
						{
							HumanBase humanBase = MyFormBase.apdat_.humans_[k].ElementAt(l);
							int[] drawPos = humanBase.GetDrawPos();
							int hitX = drawPos[0] - hitWidth / 2;
							int hitY = drawPos[1] - humanBase.GetHeight()[0] - hitHeight;
							bool hit = hitX < dragX && dragX < hitX + hitWidth && hitY < dragY && dragY < hitY + hitHeight;
							if (hit && humanBase.FocusLock())
							{
								this.focus_ = humanBase;
								break;
							}
						}
						if (this.focus_ != null)
						{
							break;
						}
					}
					if (this.focus_ == null)
					{
						Map map = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
						for (int m = 0; m < map.liftSet_.Count; m++)
						{
							LiftSet liftSet = map.liftSet_[m];
							for (int n = 0; n < liftSet.lift_.Count; n++)
							{
								LiftSet.Lift lift = liftSet.lift_[n];
								int[] liftDrawPos = lift.GetDrawPos();
								int hitX = liftDrawPos[0] - hitWidth / 2;
								int hitY = liftDrawPos[1] - lift.GetHeight()[0] - hitHeight;
								if (hitX < dragX && dragX < hitX + hitWidth && hitY < dragY && dragY < hitY + hitHeight)
								{
									this.focus_ = lift;
									break;
								}
							}
							if (this.focus_ != null)
							{
								break;
							}
						}
					}
				}
				// Pursuit moves the cursor halfway toward the focus's head point each frame while
				// it is farther than 8 px (distance squared above 64), then snaps onto it. With dx
				// 20 and dy 0 it moves 10. This is skipped on tap frames.
				if (this.cameraMode_ == CAMERA_MODE_PURSUIT)
				{
					if (this.focus_ != null)
					{
						if (!tapped)
						{
							int[] dragPoint = this.GetDrugPos();
							int[] focusDrawPos = this.focus_.GetDrawPos();
							int dx = focusDrawPos[0] - dragPoint[0];
							int dy = focusDrawPos[1] - this.focus_.GetHeight()[0] - dragPoint[1];
							int distSq = dx * dx + dy * dy;
							if (8 * 8 < distSq)
							{
								this.DirectSetCursor(dragPoint[0] + dx / 2, dragPoint[1] + dy / 2);
							}
							else
							{
								this.DirectSetCursor(focusDrawPos[0], focusDrawPos[1] - this.focus_.GetHeight()[0]);
							}
							dragPoint = this.GetDrugPos();
							this.SetCursor(dragPoint[0], dragPoint[1]);
						}
					}
					else
					{
						this.cameraMode_ = CAMERA_MODE_NORMAL;
					}
				}
			}
			if (tapped)
			{
				if (this.focus_ != null)
				{
					// A first tap on a focused object starts pursuit and moves the camera to it. A
					// tap during pursuit clears the drag state and opens customer detail for a
					// customer with no school_.
					if (this.cameraMode_ == CAMERA_MODE_NORMAL)
					{
						this.cameraMode_ = CAMERA_MODE_PURSUIT;
						int[] focusDrawPos = this.focus_.GetDrawPos();
						this.AddCommandCamera(focusDrawPos[0], focusDrawPos[1], 5, true);
					}
					else if (this.cameraMode_ == CAMERA_MODE_PURSUIT)
					{
						this.drugEndPos_ = null;
						this.drugPos_ = null;
						if (this.focus_ is HumanCustomer && ((HumanCustomer)this.focus_).school_ == null)
						{
							return base.Push(SubForm.CreateCustomerDetail((HumanCustomer)this.focus_));
						}
					}
				}
				else
				{
					ChipBase cursorChip = this.GetCursorChip();
					// Taps that do not land on a map chip are ignored.
					if (!(cursorChip is MapChip))
					{
						return true;
					}
					MapChip mapChip = (MapChip)cursorChip;
					// Collecting a harvest takes priority when no command is open. Element 0
					// indexes harvestList_ and element 2 is the amount, which is zeroed so it
					// cannot be collected twice. The effect sits at the first area chip shifted by
					// STEP_X - 4 and STEP_Y - 44.
					if (mapChip.building_ is Building && this.buildCommand_ == null)
					{
						Building building = (Building)mapChip.building_;
						int[] firstHarvest = building.GetFirstHarvest();
						if (firstHarvest != null)
						{
							MyFormBase.apdat_.harvestList_[firstHarvest[0]].Add(firstHarvest[2]);
							int effectX = building.areaChips_[0][0].x_ + Map.STEP_X - 4;
							int effectY = building.areaChips_[0][0].y_ + Map.STEP_Y - 20 - 16 - 4 - 4;
							MyFormBase.apdat_.AddHarvestGetEffect(effectX, effectY, firstHarvest[0], firstHarvest[2]);
							firstHarvest[2] = 0;
							MyFormBase.apdat_.AddPopup(MyFormBase.LT("施設から資源を回収しました"), null);
							return true;
						}
					}
					// If the open command accepts this chip, the tap opens building info, or lift
					// info for a destructible node, and closes the command. Otherwise a new
					// command is built for the chip. A failed Init leaves none, and develop or
					// harvest chips also move the camera to the chip.
					if (this.buildCommand_ != null && this.buildCommand_.CheckObject(mapChip))
					{
						if (mapChip.building_ is Building)
						{
							this.buildCommand_ = null;
							return base.Push(SubForm.CreateMapChipInfo(mapChip));
						}
						if (mapChip.building_ is LiftSet.Node && ((LiftSet.Node)mapChip.building_).IsDestruct())
						{
							this.buildCommand_ = null;
							return base.Push(SubForm.CreateLiftInfo(mapChip));
						}
						return true;
					}
					else
					{
						this.buildCommand_ = new BuildCommand(this);
						if (!this.buildCommand_.Init(mapChip))
						{
							this.buildCommand_ = null;
						}
						else if (mapChip.GetDevelopArea() != null || mapChip.IsHarvestChip(false))
						{
							this.AddCommandMoveToChip(mapChip);
							return true;
						}
					}
				}
			}
		}
		else if (this.state_ == STATE_BUILD || this.state_ == STATE_CANCEL || this.state_ == STATE_DECONSTRUCTION || this.state_ == STATE_REPLACE || this.state_ == STATE_DEVELOP || this.state_ == STATE_SET_LIFT || this.state_ == STATE_DEVELOP_RESERVE)
		{
			// All seven build-like states route input to ProcessBuild; state 5 only moves the
			// cursor.
			this.ProcessBuild();
		}
		else if (this.state_ == 5)
		{
			this.MoveCursor();
		}
		else if (this.state_ == STATE_CAPTURE)
		{
			this.ProCapture();
		}
		return true;
	}
	/// <summary>
	/// Refreshes after the current map changes: chip view, then map info, then the cursor and scale
	/// are passed back through their setters against the new map, and the offscreen buffer is reset
	/// last.
	/// </summary>
	public void MapChangeUpdate(bool flag = false)
	{
		MapBase currentMap = this.GetCurrentMap();
		currentMap.UpdateMapChipView(false);
		MyFormBase.apdat_.player_.UpdataMapInfo(flag, true);
		int[] cursor = this.GetCursor();
		this.SetCursor(cursor[0], cursor[1]);
		this.SetScale(this.GetScale());
		this.ResetOffscreen();
	}
	/// <summary>
	/// Draws the top bar. ints[3] holds seconds of the day, shown as hours and minutes rounded down
	/// to ten: 45296 gives 12 and 30. Money turns red when negative and shifts right by the width
	/// beyond 240.
	/// </summary>
	public void UpdateOffscreenTopBar(Graphics g, bool offscreen = false)
	{
		Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 2, 0, 0, MyFormBase.view_.GetGameWidth());
		MyFormBase.apdat_.resCom_.DrawSeb(g, 2f, 4f, 41, MyFormBase.apdat_.GetSeason(MyFormBase.apdat_.save_.ints[2]));
		int dateOffsetX = 10;
		MyFormBase.apdat_.DrawNumImage(g, 59, MyFormBase.apdat_.save_.ints[1], 34 + dateOffsetX, 5f, 0, 4, null, 1f);
		MyFormBase.apdat_.resCom_.DrawSeb(g, 36 + dateOffsetX, 7f, 59, 10);
		MyFormBase.apdat_.DrawNumImage(g, 59, MyFormBase.apdat_.save_.ints[2], 68 + dateOffsetX, 5f, 0, 4, null, 1f);
		MyFormBase.apdat_.resCom_.DrawSeb(g, 70 + dateOffsetX, 7f, 59, 11);
		int hours = MyFormBase.apdat_.save_.ints[3] / 3600;
		int minutes = MyFormBase.apdat_.save_.ints[3] % 3600 / 60;
		minutes = minutes / 10 * 10;
		int timeOffsetX = 2;
		timeOffsetX--;
		MyFormBase.apdat_.DrawNumImage(g, 58, hours, 104 + timeOffsetX + 1, 8f, -1, 4, null, 1f);
		MyFormBase.apdat_.resCom_.DrawSeb(g, 104 + timeOffsetX + 2, 9f, 58, 10);
		MyFormBase.apdat_.DrawNumImage(g, 58, StringUtil.FormatString(string.Concat(minutes), 2, '0'), 124 + timeOffsetX + 2, 8f, -1, 4);
		int extraWidth = MyFormBase.view_.GetGameWidth() - 240;
		g.SetColor((MyFormBase.apdat_.player_.GetMoney() < 0L) ? Graphics.GetColorOfRGB(255, 0, 0) : AppData.COLOR_FONT_BLACK);
		g.DrawString(MyFormBase.LT("<0>Ｇ", AppData.CommaSeparate(MyFormBase.apdat_.player_.GetMoney())), 233 + extraWidth, 7f, 4);
	}
	/// <summary>
	/// Returns the shared updateOffscreen_tmp array itself.
	/// </summary>
	public int[][] UpdateOffscreen()
	{
		return this.updateOffscreen_tmp;
	}
	/// <summary>
	/// The map view starts 25 px down, below the top bar, and fills the rest of the game area.
	/// </summary>
	public void SetView()
	{
		MapFormBase.VIEW_X = 0;
		MapFormBase.VIEW_Y = 25;
		MapFormBase.VIEW_W = MyFormBase.view_.GetGameWidth() - MapFormBase.VIEW_X;
		MapFormBase.VIEW_H = MyFormBase.view_.GetGameHeight() - MapFormBase.VIEW_Y;
	}
	public override void Draw(Graphics g)
	{
		base.Draw(g);
		// drawTime_ holds the start time here and, at the end, the milliseconds this draw took.
		GameForm.drawTime_ = JSystem.CurrentTimeMillis();
		if (this.IsNoDraw())
		{
			return;
		}
		// On an exception, errLine_ is logged when Config.PRINT is set and the exception is
		// rethrown. BalloonData.ENABLE is set back to true whether or not drawing failed.
		try
		{
			this._draw(g);
		}
		catch (System.Exception ex)
		{
			if (kairo.common.cfg.Config.PRINT)
			{
				Lib.Log("errLine=" + this.errLine_);
			}
			throw ex;
		}
		finally
		{
			data.BalloonData.ENABLE = true;
		}
		if (this.fadeType_ != GameForm.FADE_NONE)
		{
			// Fade-out eases alpha from 0 to 255 and fade-in from 255 to 0 over FADE_MAX_FRAME.
			// The black overlay is drawn only when alpha is nonzero.
			int alpha = 0;
			if (this.fadeType_ == GameForm.FADE_OUT)
			{
				alpha = Graph.Easing(0, 255, GameForm.FADE_MAX_FRAME, this.fadeFrame_, 0);
			}
			else
			{
				alpha = Graph.Easing(255, 0, GameForm.FADE_MAX_FRAME, this.fadeFrame_, 0);
			}
			if (alpha != 0)
			{
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(0, 0, 0);
				g.FillRect(0f, 0f, MyFormBase.view_.GetGameWidth(), MyFormBase.view_.GetGameHeight());
				g.SetRenderMode();
			}
		}
		GameForm.drawTime_ = JSystem.CurrentTimeMillis() - GameForm.drawTime_;
	}
	public void _draw(Graphics g)
	{
		// Recomputed on every draw so a resized game area takes effect at once.
		MapFormBase.VIEW_W = MyFormBase.view_.GetGameWidth() - MapFormBase.VIEW_X;
		MapFormBase.VIEW_H = MyFormBase.view_.GetGameHeight() - MapFormBase.VIEW_Y;
		this.UpdateOffscreenTopBar(g, false);
		if (MyFormBase.apdat_.IsTopForm(this) && (this.IsMainState() || this.state_ == STATE_DEVELOP || this.IsBuildState() || this.state_ == STATE_DEVELOP_RESERVE || this.state_ == STATE_CAPTURE))
		{
			// While CheckFirstTouch(17) holds, touch region 17 covers a 2000x2000 area far beyond
			// the screen; otherwise it covers only the map view.
			if (MyFormBase.view_.CheckFirstTouch(17))
			{
				GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
			}
			else
			{
				GameView.AddTouch(g, 17, MapFormBase.VIEW_X, MapFormBase.VIEW_Y, MapFormBase.VIEW_W, MapFormBase.VIEW_H, 0, TouchOption.Drag(1, 1));
			}
		}
		if (MyFormBase.apdat_.IsTopForm(this) && this.IsMainState())
		{
			int leftTouchId = 2;
			int rightTouchId = 1;
			bool showMapButtons = true;
			if (showMapButtons)
			{
				// The top bar is split into two touch halves with ids 2 and 1. Buttons are centred
				// in each half at VIEW_W/4 - 35 + i*VIEW_W/2, so a 240-wide view gives x 25 and
				// 145.
				GameView.AddTouch(g, 30, MapFormBase.VIEW_X, 0, MapFormBase.VIEW_W / 2, MapFormBase.VIEW_Y, leftTouchId);
				GameView.AddTouch(g, 30, MapFormBase.VIEW_X + MapFormBase.VIEW_W / 2, 0, MapFormBase.VIEW_W / 2, MapFormBase.VIEW_Y, rightTouchId);
				for (int i = 0; i < 2; i++)
				{
					int buttonX = MapFormBase.VIEW_W / 4 - 35 + i * (MapFormBase.VIEW_W * 2 / 4) + MapFormBase.VIEW_X;
					int buttonFrame = this.showAllMapButtonFrame_;
					this.DrawMapChangeButton(g, buttonX, 2, i, (i == 0) ? leftTouchId : rightTouchId, this.state_ == 0, buttonFrame);
				}
			}
		}
		if (this.oldDrawAreaW_ != MyFormBase.view_.GetGameWidth() || this.oldDrawAreaH_ != MyFormBase.view_.GetGameHeight())
		{
			this.oldDrawAreaW_ = MyFormBase.view_.GetGameWidth();
			this.oldDrawAreaH_ = MyFormBase.view_.GetGameHeight();
		}
		this.DrawMainArea(g);
		if (MyFormBase.apdat_.IsTopForm(this))
		{
			MapChip mapChip = (MapChip)this.GetCursorChip();
			int popupOffsetY = 0;
			int bannerOffsetY = 0;
			if (this.state_ != STATE_CAPTURE)
			{
				MyFormBase.apdat_.DrawPopup(g, 0, MyFormBase.view_.GetGameHeight() - popupOffsetY - 28, true);
			}
			// Raises the achievement banner by 36 px whenever the build command panel is shown;
			// this uses the same condition as showCommand below.
			if (this.buildCommand_ != null && ((this.buildCommand_.obj_ is MapChip && ((MapChip)this.buildCommand_.obj_).GetDevelopArea() == null) || this.buildCommand_.obj_ is HumanCustomer))
			{
				bannerOffsetY = -36;
			}
			if (this.IsMainState())
			{
				if (!MyFormBase.apdat_.player_.DrawWairoTicketInfo(g, MyFormBase.view_.GetGameWidth(), MapFormBase.VIEW_Y) && !MyFormBase.apdat_.player_.DrawMenuOpen(g, MyFormBase.view_.GetGameWidth(), MapFormBase.VIEW_Y) && !MyFormBase.apdat_.player_.DrawSponsorSupport(g, MyFormBase.view_.GetGameWidth(), MapFormBase.VIEW_Y))
				{
					if (MyFormBase.apdat_.frmGame_.pisteScoreEffect_ != null)
					{
						this.DrawPisteScore(g);
					}
					else if (MyFormBase.apdat_.player_.monthlyReport_ != null)
					{
						MyFormBase.apdat_.player_.DrawMonthlyReport(g, MyFormBase.view_.GetGameWidth(), MapFormBase.VIEW_Y);
					}
					else if (0 < MyFormBase.apdat_.player_.achievePopup_.Count)
					{
						int[] achievePopup = MyFormBase.apdat_.player_.achievePopup_[0];
						// Two 18 px text rows scroll up inside a 36 px clip, eased from 18*phase
						// to 18*(phase+1) by the phase counter that _update advances.
						int bannerWidth = MyFormBase.apdat_.resCom_.seb[79].GetBoundingRect()[2];
						int bannerX = MyFormBase.view_.GetGameWidth() - bannerWidth;
						int bannerY = MyFormBase.view_.GetGameHeight() - 40 - 13;
						int scrollY = -Graph.Easing(18 * achievePopup[1], 18 * (achievePopup[1] + 1), 10, achievePopup[2], 80);
						g.PushClip(bannerX, bannerY - 36 - 2 + bannerOffsetY, bannerWidth, 36f);
						g.PushFont(10);
						for (int j = 0; j < 2; j++)
						{
							int rowX = bannerX;
							int rowY = bannerY + scrollY + j * 18 + bannerOffsetY;
							MyFormBase.apdat_.resCom_.DrawSeb(g, rowX, rowY, 79);
							MyFormBase.apdat_.resWindow_.DrawSeb(g, rowX + 2, rowY - 1, 52, 0);
							g.SetColor(AppData.COLOR_FONT_BLACK);
							if (j == 0)
							{
								g.DrawString(MyFormBase.LT("実績が達成されました"), rowX + 15, rowY + 1);
							}
							else
							{
								string str = MyFormBase.apdat_.achieveList_[achievePopup[0]].GetName();
								g.DrawString(str, rowX + 19, rowY + 1);
							}
						}
						g.PopFont();
						g.PopClip();
					}
					else if (!MyFormBase.apdat_.DrawGetPopup(g, MyFormBase.view_.GetGameWidth(), MapFormBase.VIEW_Y))
					{
						// Active warnings stack downward from just below the top bar, one sprite
						// row each: locker (k 0), room (k 1) and rank-up (k 2), using sprite frame
						// k.
						int gameWidth = MyFormBase.view_.GetGameWidth();
						int gameHeight = MapFormBase.VIEW_Y;
						int warningWidth = MyFormBase.apdat_.resGame_.seb[49].GetSprite(0, 0)[4];
						int warningHeight = MyFormBase.apdat_.resGame_.seb[49].GetSprite(0, 0)[5];
						int rowHeight = warningHeight;
						int warningCount = 0;
						for (int k = 0; k < 3; k++)
						{
							string text = string.Empty;
							if (k == 1 && MyFormBase.apdat_.player_.IsRoomWarning())
							{
								text = MyFormBase.LT("客室が不足しています");
							}
							else if (k == 0 && MyFormBase.apdat_.player_.IsLockerWarning())
							{
								text = MyFormBase.LT("ﾛｯｶｰが不足しています");
							}
							else if (k == 2 && MyFormBase.apdat_.player_.CheckRankUp())
							{
								text = MyFormBase.LT("ランクアップ可能です");
							}
							int warningX = gameWidth;
							int warningY = gameHeight + warningCount * rowHeight;
							if (0 < text.Length)
							{
								MyFormBase.apdat_.resGame_.DrawSeb(g, warningX, warningY, 49, k);
								g.PushFont(10);
								g.SetColor(AppData.COLOR_FONT_BLACK);
								g.DrawString(text, warningX + 15 - warningWidth + 8, warningY + 3);
								g.PopFont();
								warningCount++;
							}
						}
						// Research points, fever, spare staff and worker rows appear only when no
						// warning is showing.
						if (warningCount == 0)
						{
							Lib.DrawNumAnime(g, MyFormBase.apdat_.player_.GetResearchPoint(), gameWidth - 3, gameHeight + 4, 4, 38, -1, BuildCommand.NUM_ANIME_TABLE, MyFormBase.apdat_.player_.researchPointAnimeFrame_[0], 1);
							MyFormBase.apdat_.player_.DrawResearchIcon(g, gameWidth - 44, gameHeight + 1);
							if (MyFormBase.apdat_.player_.IsFever())
							{
								int feverX = gameWidth - 99;
								int feverY = gameHeight + 2;
								int[] boundingRect = MyFormBase.apdat_.resGame_.seb[53].GetBoundingRect();
								// The meter shows the remainder of STATE_FEVER over FEVER_MAX, and
								// the shown count is the quotient plus one. With FEVER_MAX 100 and
								// a state of 250, the meter is at 50% and the count shows 3. The
								// label shifts 10 px left when a count is drawn.
								Lib.DrawMater(g, MyFormBase.apdat_.resGame_, 53, feverX, feverY, Lib.GetRatio((int)MyFormBase.apdat_.player_.state_[Player.STATE_FEVER] % Player.FEVER_MAX, Player.FEVER_MAX), null);
								int feverUnits = (int)MyFormBase.apdat_.player_.state_[Player.STATE_FEVER] / Player.FEVER_MAX;
								g.SetColor(111, 0, 0);
								g.PushFont(12);
								g.DrawStringBold((0 < feverUnits) ? MyFormBase.LF("11,,-1") : null, "fever", feverX + boundingRect[2] / 2 + ((0 < feverUnits) ? -10 : 0), feverY + boundingRect[3] / 2, Graphics.GetColorOfRGB(255, 255, 255), 34);
								g.PopFont();
								if (0 < feverUnits)
								{
									Lib.DrawSignNum(g, feverUnits + 1, feverX + 36 - 6 + 2, feverY + 4, 1, 14, 13);
								}
								MyFormBase.apdat_.resGame_.DrawSeb(g, feverX, feverY, 54);
							}
							int staffNum = (int)MyFormBase.apdat_.player_.state_[Player.STATE_WORKER_NUM];
							// Spare staff is STATE_WORKER_NUM minus the number of worker managers.
							// Its row appears only when positive and development is unlocked, and
							// it pushes the worker rows 20 px down.
							int spareStaff = staffNum - MyFormBase.apdat_.player_.workers_.Count;
							if (0 < spareStaff && MyFormBase.apdat_.player_.CheckEventFlag(Player.FLAG_OPEN_DEVELOP))
							{
								int spareX = MyFormBase.view_.GetGameWidth() - 40;
								int spareY = MapFormBase.VIEW_Y + 34 + 2;
								MyFormBase.apdat_.resGame_.DrawSeb(g, spareX, spareY, 34);
								spareX += 3;
								spareY -= 14;
								MyFormBase.apdat_.DrawNumImage(g, 14, spareStaff, spareX + 20, spareY, 0, 4, null, 1f);
								MyFormBase.apdat_.resCom_.DrawSeb(g, spareX + 20, spareY, 14, 16);
								MyFormBase.apdat_.DrawNumImage(g, 14, staffNum, spareX + 20 + 7 + 7 + 2, spareY, 0, 4, null, 1f);
							}
							for (int l = 0; l < MyFormBase.apdat_.player_.workers_.Count; l++)
							{
								int devChipNum = MyFormBase.apdat_.player_.workers_[l].GetDevChipNum();
								int devChipMaxNum = MyFormBase.apdat_.player_.workers_[l].GetDevChipMaxNum();
								for (int m = 0; m < MyFormBase.apdat_.player_.workers_[l].workers_.Count; m++)
								{
									WorkerManager.Worker worker = MyFormBase.apdat_.player_.workers_[l].workers_[m];
									int workerX = MyFormBase.view_.GetGameWidth() - 40;
									// Rows step 20 px by manager index l. The meter shows used
									// life, 100 minus the remaining life percentage.
									int workerY = MapFormBase.VIEW_Y + 34 + l * 20 + ((0 < spareStaff) ? 20 : 0) + 2;
									int usedLife = 100 - Lib.GetRatio(worker.life_, worker.GetChipModel().GetLife());
									Lib.DrawMater(g, 95, workerX - 2, workerY - 4, usedLife, null);
									workerX += 3;
									workerY -= 15;
									MyFormBase.apdat_.DrawNumImage(g, 14, devChipNum, workerX + 20, workerY, 0, 4, null, 1f);
									MyFormBase.apdat_.resCom_.DrawSeb(g, workerX + 20, workerY, 14, 16);
									MyFormBase.apdat_.DrawNumImage(g, 14, devChipMaxNum, workerX + 20 + 7 + 7 + 2, workerY, 0, 4, null, 1f);
									g.PushFont(10);
									// The label is drawn twice, black offset by 1 px, then white.
									// Non-Japanese text shifts 24 px right, 2 px up and uses
									// anchor 4.
									if (MyFormBase.Jp())
									{
										g.SetColor(AppData.COLOR_FONT_BLACK);
										g.DrawString(MyFormBase.LT("開拓中"), workerX - 19 + 1, workerY + 1);
										g.SetColor(255, 255, 255);
										g.DrawString(MyFormBase.LT("開拓中"), workerX - 19, workerY);
									}
									else
									{
										g.SetColor(AppData.COLOR_FONT_BLACK);
										g.DrawString(MyFormBase.LT("開拓中"), workerX - 19 + 1 + 24, workerY + 1 - 2, 4);
										g.SetColor(255, 255, 255);
										g.DrawString(MyFormBase.LT("開拓中"), workerX - 19 + 24, workerY - 2, 4);
									}
									g.PopFont();
								}
							}
						}
					}
				}
			}
			else
			{
				// Outside main state, the build caution replaces the status overlays.
				this.DrawBuildCaution(g);
			}
			if (this.buildCommand_ != null)
			{
				object obj = this.buildCommand_.obj_;
				bool showCommand = false;
				if (obj is MapChip)
				{
					showCommand = (((MapChip)obj).GetDevelopArea() == null);
				}
				else if (obj is HumanCustomer)
				{
					showCommand = true;
				}
				if (showCommand)
				{
					this.buildCommand_.Draw(g, MyFormBase.view_.GetGameWidth(), MyFormBase.view_.GetGameHeight() - 4);
				}
			}
			int weatherX = 4;
			int weatherY = MapFormBase.VIEW_Y + 10 - 6;
			// During a weather change, the current icon slides up out of a 22x22 clip while the
			// next one slides in below it; afterwards only the current icon is drawn.
			if (MyFormBase.apdat_.player_.weatherFrame_ < Player.WEATHER_FRAME)
			{
				int weatherScroll = Graph.Easing(0, -22, Player.WEATHER_FRAME, MyFormBase.apdat_.player_.weatherFrame_, 80);
				g.PushClip(weatherX, weatherY, 22f, 22f);
				for (int n = 0; n < 2; n++)
				{
					MyFormBase.apdat_.resCom_.DrawSeb(g, weatherX, weatherY + n * 22 + weatherScroll, 71, (n == 0) ? MyFormBase.apdat_.player_.weather_ : MyFormBase.apdat_.player_.weatherNext_);
				}
				g.PopClip();
			}
			else
			{
				MyFormBase.apdat_.resCom_.DrawSeb(g, weatherX, weatherY, 71, MyFormBase.apdat_.player_.weather_);
			}
			// The capture button is centred 12 px above the bottom and is shown until a capture
			// has been taken.
			if (this.state_ == STATE_CAPTURE && !this.captured_)
			{
				int[] sprite = MyFormBase.apdat_.resWindow_.seb[15].GetSprite(0, 0);
				int buttonWidth = sprite[4];
				int buttonHeight = sprite[5];
				int x = (MyFormBase.view_.GetGameWidth() - buttonWidth) / 2;
				int y = MyFormBase.view_.GetGameHeight() - buttonHeight - 12;
				MyFormBase.apdat_.resWindow_.DrawSeb(g, x, y, 15, 1);
				g.SetColor(20, 20, 255);
				g.DrawString(MyFormBase.LT("撮影"), x + buttonWidth / 2, y + buttonHeight / 2 - (MyFormBase.En() ? 1 : 0), 34);
				this.AddTouch(g, x, y, buttonWidth, buttonHeight, MyFormBase.Click(0, 0, 1));
			}
		}
	}
	public int AddSubX()
	{
		// Width beyond the 240 px base, the same offset the top bar uses for the money text.
		return MyFormBase.view_.GetGameWidth() - 240;
	}
}
}
