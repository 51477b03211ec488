// Stands in for the parts of Unity the game names: settings it writes (QualitySettings,
// Application), the touch count it reads (Input: no multi-touch here), a colour (Color), and
// Random and Transform, which the game only names in using aliases.
namespace UnityEngine {
public static class QualitySettings {
    public static int vSyncCount;
}

public static class Application {
    public static int targetFrameRate = -1;
}

public static class Input {
    public static int touchCount;
}

public struct Color {
    public float r;
    public float g;
    public float b;

    public Color(float r, float g, float b) {
        this.r = r;
        this.g = g;
        this.b = b;
    }
}

public static class Random {
}

public class Transform {
}
}
