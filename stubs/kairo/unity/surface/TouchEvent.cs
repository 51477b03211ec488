// Stands in for the framework's touch event (kairo.unity.surface.TouchEvent). type: 0 press,
// 8 drag (dx, dy: the move since the last event), 5 click (release on the area pressed), 1 release,
// 12 pinch; x, y in game coordinates; component: the touch area pressed.
namespace kairo.unity.surface {
public class TouchEvent {
    public readonly int type;
    public readonly int x;
    public readonly int y;
    public readonly int dx;
    public readonly int dy;
    public readonly int pinch;
    public readonly TouchComponent component;

    internal TouchEvent(int type, int x, int y, int dx, int dy, TouchComponent component) {
        this.type = type;
        this.x = x;
        this.y = y;
        this.dx = dx;
        this.dy = dy;
        this.component = component;
    }
}
}
