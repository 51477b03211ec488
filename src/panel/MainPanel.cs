/*
 * Thin subclass of kfw.panel.MainPanel whose constructors fix the base's last two arguments to 2
 * and null, with a default length limit of 14; both Show overloads only forward to the base.
 */
using System;
using kairo.unity.ui;
using kfw.panel;

namespace panel {
public class MainPanel : kfw.panel.MainPanel {
    public MainPanel() {
    }
    public MainPanel(String label, String defaultText) : base(label, defaultText, 14, 2, null) {
    }
    public MainPanel(String label, String defaultText, int maxLength) : base(label, defaultText, maxLength, 2, null) {
    }
    public override String Show(Canvas canvas) {
        return base.Show(canvas);
    }
    public override void Show(Canvas canvas, OnFinishMethod onFinishMethod) {
        base.Show(canvas, onFinishMethod);
    }
}
}
