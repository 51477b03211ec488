// Stands in for the framework's touch area (kairo.unity.surface.TouchComponent): an id, a value and
// a rectangle in game coordinates, registered for one frame by surface.GameView.AddTouch.
namespace kairo.unity.surface {
public class TouchComponent {
    public readonly int id;
    public readonly int value;
    internal readonly int x_, y_, w_, h_;
    internal readonly TouchOption option_;

    internal TouchComponent(int id, int value, int x, int y, int w, int h, TouchOption option) {
        this.id = id;
        this.value = value;
        x_ = x;
        y_ = y;
        w_ = w;
        h_ = h;
        option_ = option;
    }

    internal bool Contains(int px, int py) {
        return x_ <= px && px < x_ + w_ && y_ <= py && py < y_ + h_;
    }

    internal long Area() {
        return (long)w_ * h_;
    }

    public override string ToString() {
        return "touch " + id + " " + value + " " + x_ + "," + y_ + "," + w_ + "," + h_;
    }
}
}
