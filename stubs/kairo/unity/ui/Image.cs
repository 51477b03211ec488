// Stands in for the framework's image (kairo.unity.ui.Image): a size. The package holds no art, so
// images are blanks; an offscreen's image renders its offscreen when drawn.
using kairo.unity.graphics;

namespace kairo.unity.ui {
public class Image {
    public enum Format { FORMAT_RGB565, RGBA5555 }
    public enum Filter { NEAREST, LINEAR_MIPMAP_NEAREST, Cheap }

    readonly int width_;
    readonly int height_;
    internal readonly Offscreen offscreen_;

    internal Image(int width, int height, Offscreen offscreen = null) {
        width_ = width;
        height_ = height;
        offscreen_ = offscreen;
    }

    public int GetWidth() {
        return width_;
    }

    public int GetHeight() {
        return height_;
    }

    public void SetImageAtlasId(int atlas) {
    }

    /// <summary>The trimmed area of a cell; a blank image has none.</summary>
    public int[] GetOptimize(int column, int row, int layer) {
        return null;
    }
}
}
