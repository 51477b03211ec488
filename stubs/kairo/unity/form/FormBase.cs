// Stands in for the framework's screen base (kairo.unity.form.FormBase). FormManagerBase calls
// Init when a form is put on the stack, Update each frame while it is on top, Draw each frame,
// Resume when the forms above it leave and Finish when it leaves. Touches on the touch areas that
// the top form registers while drawing reach OnTouchEvent; an area it leaves to the framework
// (OnTouchEvent true) acts on a click through SetTouchValue (see surface.GameView).
using kairo.unity.surface;
using kairo.unity.ui;

namespace kairo.unity.form {
public class FormBase {
    public virtual bool Init() {
        return true;
    }

    public virtual bool Update() {
        return true;
    }

    public virtual void Draw(Graphics g) {
    }

    public virtual bool Resume() {
        return true;
    }

    public virtual bool Finish() {
        return true;
    }

    /// <summary>Whether the framework should act on the touch itself; true by default.</summary>
    public virtual bool OnTouchEvent(TouchEvent e) {
        return true;
    }

    /// <summary>The form's value for a touch type (type: the upper 16 bits of an area's value).</summary>
    public virtual int GetTouchValue(int type, int index) {
        return 0;
    }

    /// <summary>A click on an area whose value carries a touch type (see surface.GameView).</summary>
    public virtual void SetTouchValue(int type, int value) {
    }
}
}
