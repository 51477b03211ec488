// Stands in for the framework's game view (surface.GameView): the game screen (240x400, no side
// soft-key areas), its touch areas, touch dispatch, delayed paints and touch marks.
//
// Touch areas: while the forms draw, AddTouch registers areas for the frame (position relative
// to the Graphics origin); only the top form's areas count, and where areas overlap the smallest
// wins (a button over the map or over a whole-screen area), the last registered among equals.
// AddTouch(id) covers the whole screen with value 20. The host's touches (AppDriver.Tap/Drag) are
// dispatched at the start of the next frame, to the top form, against the areas of the last
// frame drawn: press (0) on the area under the point, drag (8) to an area with TouchOption.Drag,
// click (5) when released on the area pressed, then release (1); a pinch (12) goes to the area under
// its point with the change of the pinch. The form's OnTouchEvent gets
// each; when it returns true for the click, the framework acts on the area's value: a value with
// bits in the upper 16 is a touch type, given to the form as SetTouchValue(value, value & 0xFFFF);
// any other value n clicks key 1 << n (Canvas.KeyClick).
using System;
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;

namespace surface {
public class GameView {
    public delegate void DelayPaint(Graphics g, float x, float y);

    const int WIDTH = 240;
    const int HEIGHT = 400;
    const int PRESS = 0;
    const int RELEASE = 1;
    const int CLICK = 5;
    const int DRAG = 8;
    const int PINCH = 12;
    const int FULL_SCREEN_KEY = 20;
    static readonly GameView instance_ = new GameView();

    public int lastTouchX;
    public int lastTouchY;
    readonly List<TouchComponent> touches_ = new List<TouchComponent>();
    readonly List<Action<Graphics>> delayed_ = new List<Action<Graphics>>();
    readonly Queue<int[]> events_ = new Queue<int[]>();
    TouchComponent pressed_;

    public static GameView GetInstance() {
        return instance_;
    }

    public int GetGameWidth() {
        return WIDTH;
    }

    public int GetGameHeight() {
        return HEIGHT;
    }

    public bool IsSideMode() {
        return false;
    }

    public int GetSideSoftWidth(bool side = false) {
        return 0;
    }

    public int GetSideSoftHeight() {
        return 0;
    }

    /// <summary>Whether a touch is held that was pressed on an area of this id.</summary>
    public bool CheckFirstTouch(int id) {
        return pressed_ != null && pressed_.id == id;
    }

    public TouchEffect AddEffect(int id, int x, int y, int frames, object arg) {
        return new TouchEffect { arg_ = arg };
    }

    // ---- touch areas ----
    public static void AddTouch(int id) {
        instance_.touches_.Add(new TouchComponent(id, FULL_SCREEN_KEY, 0, 0, WIDTH, HEIGHT, null));
    }

    public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option = null) {
        instance_.touches_.Add(new TouchComponent(id, value, g.GetOriginX() + x, g.GetOriginY() + y, w, h, option));
    }

    internal void ClearTouches() {
        touches_.Clear();
    }

    internal List<TouchComponent> GetTouches() {
        return touches_;
    }

    // ---- delayed paints: drawn after the form that asked for them ----
    public void AddDelayPaintBuffer(Graphics g, ResourceManager res, float x, float y, int seb, int frame, int layer) {
        AddDelay(g, render => res.DrawSeb(render, x, y, seb, frame, layer));
    }

    public void AddDelayPaintBuffer(Graphics g, DelayPaint paint, float x, float y) {
        AddDelay(g, render => paint(render, x, y));
    }

    void AddDelay(Graphics g, Action<Graphics> paint) {
        int ox = g.GetOriginX();
        int oy = g.GetOriginY();
        delayed_.Add(render => {
            render.PushOrigin(ox, oy);
            paint(render);
            render.PopOrigin();
        });
    }

    internal void DrawDelayPaint(Graphics g) {
        Action<Graphics>[] paints = delayed_.ToArray();
        delayed_.Clear();
        foreach (Action<Graphics> paint in paints) paint(g);
    }

    // ---- touches from the host ----
    internal void Press(int x, int y) {
        events_.Enqueue(new int[] { PRESS, x, y });
    }

    internal void Move(int x, int y) {
        events_.Enqueue(new int[] { DRAG, x, y });
    }

    internal void Release(int x, int y) {
        events_.Enqueue(new int[] { RELEASE, x, y });
    }

    internal void Pinch(int x, int y, int amount) {
        events_.Enqueue(new int[] { PINCH, x, y, amount });
    }

    /// <summary>Hands the touches queued since the last frame to the top form.</summary>
    internal void Dispatch(FormBase top) {
        while (events_.Count > 0) {
            int[] ev = events_.Dequeue();
            int x = ev[1], y = ev[2];
            int dx = x - lastTouchX, dy = y - lastTouchY;
            lastTouchX = x;
            lastTouchY = y;
            if (ev[0] == PRESS) {
                pressed_ = Hit(x, y);
                Send(top, PRESS, x, y, 0, 0);
            } else if (ev[0] == PINCH) {
                pressed_ = Hit(x, y);
                Send(top, PINCH, x, y, 0, 0, ev[3]);
                pressed_ = null;
            } else if (ev[0] == DRAG) {
                TouchOption drag = pressed_ == null ? null : pressed_.option_;
                if (drag != null) Send(top, DRAG, x, y, dx * drag.dragX_, dy * drag.dragY_);
            } else if (pressed_ != null) {
                TouchComponent area = pressed_;
                if (area.Contains(x, y) && Send(top, CLICK, x, y, 0, 0)) Act(top, area);
                Send(top, RELEASE, x, y, 0, 0);
                pressed_ = null;
            }
        }
    }

    TouchComponent Hit(int x, int y) {
        TouchComponent hit = null;
        foreach (TouchComponent t in touches_) {
            if (t.Contains(x, y) && (hit == null || t.Area() <= hit.Area())) hit = t;
        }
        return hit;
    }

    bool Send(FormBase top, int type, int x, int y, int dx, int dy, int pinch = 0) {
        return pressed_ == null || top.OnTouchEvent(new TouchEvent(type, x, y, dx, dy, pressed_, pinch));
    }

    static void Act(FormBase top, TouchComponent area) {
        int v = area.value;
        if ((v & unchecked((int)0xFFFF0000)) != 0) {
            top.SetTouchValue(v, v & 0xFFFF);
        } else {
            Canvas.GetInstance().KeyClick(1 << v);
        }
    }
}
}
