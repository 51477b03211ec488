// Stands in for the framework's on-screen pad (surface.VirtualPad) that sits in the side soft-key
// areas in side mode. The game view has no side mode, so the pad is hidden and shows no side view.
namespace surface {
public class VirtualPad {
    public bool hide_ = true;

    /// <summary>How far the side view is open, 0 (closed) to 1.</summary>
    public float GetSideViewRatio() {
        return 0;
    }
}
}
