// Stands in for the framework's native dialog (kairo.unity.ui.Dialog). Show prints the dialog and
// returns the button that the host's `answer N` set; with no answer set, OK (1) for a dialog of
// type 0 and No (8) for the yes/no dialog of type 3 (Yes is 4).
using System.Collections.Generic;

namespace kairo.unity.ui {
public class Dialog {
    const int BUTTON_OK = 1;
    const int BUTTON_NO = 8;
    const int TYPE_YES_NO = 3;
    internal static readonly Queue<int> answers_ = new Queue<int>();

    readonly int type_;
    readonly string title_;
    string text_;

    public Dialog(int type, string title) {
        type_ = type;
        title_ = title;
    }

    public void SetText(string text) {
        text_ = text;
    }

    public int Show() {
        int button;
        lock (answers_) {
            button = answers_.Count > 0 ? answers_.Dequeue() : (type_ == TYPE_YES_NO ? BUTTON_NO : BUTTON_OK);
        }
        System.Console.WriteLine("dialog " + title_ + ": " + text_ + " -> " + button);
        return button;
    }
}
}
