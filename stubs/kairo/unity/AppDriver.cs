// Does Unity's part for the program (the frame loop of the framework's player): makes the
// application start (OnCreate), runs frames (touches, keys, OnUpdate, OnDraw), ends it (OnDestroy),
// and takes the host's commands: held keys, taps, drags and pinches, dialog answers, panel texts, and the
// last frame's picture for `screen`.
using System.Text;
using kairo.unity.ui;

namespace kairo.unity {
public class AppDriver {
    const int DRAG_STEPS = 5;
    readonly IApplication app_;
    readonly global::surface.GameView view_ = global::surface.GameView.GetInstance();

    public AppDriver(IApplication app) {
        app_ = app;
    }

    public void Start() {
        app_.OnCreate();
    }

    /// <summary>The program called Terminate, or no form is left.</summary>
    public bool IsEnded() {
        return app_.terminated_ || app_.GetFormManager().GetFormsNum() == 0;
    }

    public void End() {
        app_.OnDestroy();
    }

    /// <summary>Runs one frame with the keys held; false once the program has ended.</summary>
    public bool Frame(int keys = 0) {
        if (IsEnded()) return false;
        view_.Dispatch(app_.GetFormManager().GetTopForm());
        Canvas.GetInstance().NextFrame(keys);
        app_.OnUpdate();
        app_.OnDraw();
        return !IsEnded();
    }

    public void Frames(int n, int keys = 0) {
        for (int i = 0; i < n && Frame(keys); i++) {
        }
    }

    /// <summary>Runs frames at the program's target frame rate for ms milliseconds of real time.</summary>
    public void Wait(int ms) {
        long end = System.Environment.TickCount64 + ms;
        while (System.Environment.TickCount64 < end && Frame()) {
            System.Threading.Thread.Sleep((int)(1000 / app_.GetFormManager().GetTargetFps()));
        }
    }

    public void Tap(int x, int y) {
        view_.Press(x, y);
        view_.Release(x, y);
        Frame();
    }

    /// <summary>Presses at x1,y1, moves to x2,y2 in DRAG_STEPS frames, then releases.</summary>
    public void Drag(int x1, int y1, int x2, int y2) {
        view_.Press(x1, y1);
        Frame();
        for (int i = 1; i <= DRAG_STEPS; i++) {
            view_.Move(x1 + (x2 - x1) * i / DRAG_STEPS, y1 + (y2 - y1) * i / DRAG_STEPS);
            Frame();
        }
        view_.Release(x2, y2);
        Frame();
    }

    /// <summary>A two-finger pinch at x,y that changes the pinch by amount (scale percent; negative to zoom out).</summary>
    public void Pinch(int x, int y, int amount) {
        view_.Pinch(x, y, amount);
        Frame();
    }

    /// <summary>The button the next Dialog.Show returns.</summary>
    public void Answer(int button) {
        lock (Dialog.answers_) {
            Dialog.answers_.Enqueue(button);
        }
    }

    /// <summary>The text the next text-entry panel returns.</summary>
    public void Text(string text) {
        lock (kfw.panel.MainPanel.texts_) {
            kfw.panel.MainPanel.texts_.Enqueue(text);
        }
    }

    /// <summary>What the last frame drew: strings, sprites and images, then the touch areas.</summary>
    public string Screen() {
        StringBuilder sb = new StringBuilder();
        foreach (string item in Graphics.LastFrame()) sb.AppendLine(item);
        foreach (object touch in view_.GetTouches()) sb.AppendLine(touch.ToString());
        return sb.ToString();
    }
}
}
