// Stands in for the framework's touch-area options (kairo.unity.surface.TouchOption). Drag(x, y):
// the area gets drag events, following the x and y moves where the argument is 1.
namespace kairo.unity.surface {
public class TouchOption {
    internal readonly int dragX_;
    internal readonly int dragY_;

    TouchOption(int dragX, int dragY) {
        dragX_ = dragX;
        dragY_ = dragY;
    }

    public static TouchOption Drag(int x, int y) {
        return new TouchOption(x, y);
    }

    /// <summary>Extra behaviour flags; the stand-in reads none of them.</summary>
    public TouchOption Flag(int flags) {
        return this;
    }
}
}
