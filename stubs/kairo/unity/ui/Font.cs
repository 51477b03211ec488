// Stands in for the framework's font (kairo.unity.ui.Font): widths only, as a fixed-pitch font of
// the given pixel size where half-width characters take half the size.
namespace kairo.unity.ui {
public class Font {
    readonly int size_;

    internal Font(int size) {
        size_ = size;
    }

    public int StringWidth(string text) {
        int w = 0;
        foreach (char c in text ?? string.Empty) {
            bool half = c < 0x100 || (0xFF61 <= c && c <= 0xFF9F);
            w += half ? size_ / 2 : size_;
        }
        return w;
    }
}
}
