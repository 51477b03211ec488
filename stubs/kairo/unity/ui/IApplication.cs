// Stands in for the framework's application base (kairo.unity.ui.IApplication): the program's entry
// object. AppDriver does Unity's part and calls its On* methods.
using System;
using kairo.unity.form;

namespace kairo.unity.ui {
public abstract class IApplication {
    static IApplication current_;
    internal bool terminated_;

    public static void Init(IApplication app) {
        current_ = app;
    }

    public static IApplication GetCurrentApp() {
        return current_;
    }

    protected internal virtual void OnCreate() {
    }

    protected internal virtual void OnUpdate() {
    }

    protected internal virtual void OnDraw() {
    }

    protected internal virtual void OnResume() {
    }

    protected internal virtual void OnSuspend() {
    }

    protected internal virtual void OnDestroy() {
    }

    public void Terminate() {
        terminated_ = true;
    }

    public abstract FormManagerBase GetFormManager();

    /// <summary>There is no separate UI thread: the work runs at once on the caller's thread.</summary>
    public object RunOnUiThread(Func<object> work, bool wait) {
        return work();
    }

    public object RunOnUiThread(Action work, bool wait) {
        work();
        return null;
    }
}
}
