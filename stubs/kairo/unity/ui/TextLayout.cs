// Stands in for the framework's text box (kairo.unity.ui.TextLayout): wraps a text to a width with
// the font's widths, types it out one character a frame (Frame, IsEnd, Flush), and records the
// shown lines when drawn. "<br>" and "\n" break lines.
using System.Collections.Generic;

namespace kairo.unity.ui {
public class TextLayout {
    const int FONT_SIZE = 12;
    int width_ = 240;
    int lineSpace_;
    string text_ = string.Empty;
    int shown_;
    readonly List<string> lines_ = new List<string>();

    public void SetSize(int width, int height) {
        width_ = width;
    }

    public void SetLineSpace(int space) {
        lineSpace_ = space;
    }

    public void SetColor(int color) {
    }

    public void SetText(string text) {
        text_ = text.Replace("<br>", "\n");
        shown_ = 0;
        Wrap();
    }

    /// <summary>Shows the whole text at once.</summary>
    public void Flush() {
        shown_ = text_.Length;
    }

    /// <summary>Shows one more character.</summary>
    public void Frame() {
        if (shown_ < text_.Length) shown_++;
    }

    public bool IsEnd() {
        return text_.Length <= shown_;
    }

    public int GetHeight() {
        return lines_.Count * (FONT_SIZE + lineSpace_);
    }

    public void Draw(Graphics g, float x, float y) {
        int left = shown_;
        for (int i = 0; i < lines_.Count && 0 < left; i++) {
            string line = lines_[i];
            g.DrawString(line.Length <= left ? line : line.Substring(0, left), x, y + i * (FONT_SIZE + lineSpace_));
            left -= line.Length + 1;
        }
    }

    /// <summary>Draws a whole text wrapped to the box at once.</summary>
    public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor) {
        TextLayout layout = new TextLayout();
        layout.SetSize((int)w, (int)h);
        layout.SetLineSpace(lineSpace);
        layout.SetText(text);
        layout.Flush();
        layout.Draw(g, x, y);
    }

    void Wrap() {
        lines_.Clear();
        Font font = new Font(FONT_SIZE);
        foreach (string para in text_.Split('\n')) {
            string line = string.Empty;
            foreach (char c in para) {
                if (line.Length > 0 && width_ < font.StringWidth(line + c)) {
                    lines_.Add(line);
                    line = string.Empty;
                }
                line += c;
            }
            lines_.Add(line);
        }
        // Shown characters count the line breaks between lines as one each.
        text_ = string.Join("\n", lines_);
    }
}
}
