// Stands in for the framework's screen stack (kairo.unity.form.FormManagerBase): the forms on
// screen, bottom first. Push puts a form on top and calls its Init; Pop takes the top form off
// (Finish) and resumes the one below; Remove takes a given form off, wherever it stands (a form
// that closes itself after pushing the next one); ChangeCurrentForm makes a form the only one,
// or, when it is already on the stack, takes off the forms above it and resumes it. Execute
// updates the top form; OnDraw draws every form, bottom first, into a new frame record, with the
// touch areas of the top form.
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.form {
public class FormManagerBase {
    readonly List<FormBase> forms_ = new List<FormBase>();
    float targetFps_ = 20;

    public bool Push(FormBase form) {
        forms_.Add(form);
        form.Init();
        return true;
    }

    public bool Pop() {
        RemoveTop();
        if (forms_.Count > 0) GetTopForm().Resume();
        return true;
    }

    public bool Remove(FormBase form) {
        if (form == GetTopForm()) return Pop();
        if (forms_.Remove(form)) form.Finish();
        return true;
    }

    /// <summary>effect: a transition, which the stand-in does not draw.</summary>
    public bool ChangeCurrentForm(FormBase form, bool effect = false) {
        if (forms_.Contains(form)) {
            while (GetTopForm() != form) RemoveTop();
            form.Resume();
            return true;
        }
        RemoveAllForms();
        return Push(form);
    }

    public bool RemoveAllForms() {
        while (forms_.Count > 0) RemoveTop();
        return true;
    }

    void RemoveTop() {
        FormBase top = GetTopForm();
        forms_.RemoveAt(forms_.Count - 1);
        top.Finish();
    }

    public int GetFormsNum() {
        return forms_.Count;
    }

    public FormBase GetForm(int index) {
        return forms_[index];
    }

    public FormBase GetTopForm() {
        return forms_.Count == 0 ? null : forms_[forms_.Count - 1];
    }

    public virtual void Execute() {
        GetTopForm().Update();
    }

    public void OnDraw() {
        Graphics g = Graphics.BeginFrame();
        global::surface.GameView view = global::surface.GameView.GetInstance();
        FormBase[] forms = forms_.ToArray();
        for (int i = 0; i < forms.Length; i++) {
            if (i == forms.Length - 1) view.ClearTouches();
            forms[i].Draw(g);
            view.DrawDelayPaint(g);
        }
    }

    /// <summary>OnDraw draws every form each frame already.</summary>
    public void DrawAllForms() {
    }

    public void SetTargetFps(float fps) {
        targetFps_ = fps;
    }

    public float GetTargetFps() {
        return targetFps_;
    }
}
}
