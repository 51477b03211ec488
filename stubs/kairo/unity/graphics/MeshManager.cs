// Stands in for the framework's draw-depth control (kairo.unity.graphics.MeshManager). Nothing is
// drawn, so depths change nothing.
namespace kairo.unity.graphics {
public class MeshManager {
    public void SetDepth(int depth, bool relative) {
    }

    public void SetDepthFront() {
    }
}
}
