// Stands in for the framework's text format (kairo.unity.ui.TextFormat): a font size and a drawing
// offset, written "size,dx,dy" with empty parts left unchanged (e.g. "9,+4,-1", ",-2").
namespace kairo.unity.ui {
public class TextFormat {
    internal readonly int size_;
    internal readonly int dx_;
    internal readonly int dy_;

    public TextFormat(string format) {
        string[] parts = format.Split(',');
        size_ = Part(parts, 0);
        dx_ = Part(parts, 1);
        dy_ = Part(parts, 2);
    }

    static int Part(string[] parts, int i) {
        int v;
        return i < parts.Length && int.TryParse(parts[i], out v) ? v : 0;
    }
}
}
