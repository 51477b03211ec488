// Stands in for the framework's text-entry panel (kfw.panel.MainPanel). Show prints the prompt and
// returns the text that the host's `text S` set (cut to the panel's maximum length), or the
// default text when none was set.
using System.Collections.Generic;
using kairo.unity.ui;

namespace kfw.panel {
public class MainPanel {
    internal static readonly Queue<string> texts_ = new Queue<string>();

    readonly string label_;
    readonly string defaultText_;
    readonly int maxLength_;

    public MainPanel() : this(string.Empty, string.Empty, 14, 2, null) {
    }

    /// <summary>mode and onFinish (2 and null at every call) are not used.</summary>
    public MainPanel(string label, string defaultText, int maxLength, int mode, OnFinishMethod onFinish) {
        label_ = label;
        defaultText_ = defaultText;
        maxLength_ = maxLength;
    }

    public virtual string Show(Canvas canvas) {
        string text;
        lock (texts_) {
            text = texts_.Count > 0 ? texts_.Dequeue() : defaultText_;
        }
        if (maxLength_ < text.Length) text = text.Substring(0, maxLength_);
        System.Console.WriteLine("panel " + label_ + " -> " + text);
        return text;
    }

    /// <summary>Shows the panel and hands the text to onFinish.</summary>
    public virtual void Show(Canvas canvas, OnFinishMethod onFinish) {
        onFinish(Show(canvas));
    }
}
}
