// Stands in for the framework's touch event (kairo.unity.surface.TouchEvent). type: 0 press,
// 8 drag (dx, dy: the move since the last event), 5 click (release on the area pressed), 1 release,
// 12 pinch (pinch: the change of the pinch, in scale percent); x, y in game coordinates; component: the touch area pressed.
namespace kairo.unity.surface {
public class TouchEvent {
    public readonly int type;
    public readonly int x;
    public readonly int y;
    public readonly int dx;
    public readonly int dy;
    public readonly int pinch;
    public readonly TouchComponent component;

    internal TouchEvent(int type, int x, int y, int dx, int dy, TouchComponent component, int pinch) {
        this.type = type;
        this.pinch = pinch;
        this.x = x;
        this.y = y;
        this.dx = dx;
        this.dy = dy;
        this.component = component;
    }
}
}
