// Stands in for the framework's curve helpers (kairo.unity.graph.Graph): easing between two values
// and quadratic Bezier points.
namespace kairo.unity.graph {
public static class Graph {
    /// <summary>
    /// The value from start to end at time of length (time clamped to 0..length). curve is the
    /// bend in percent: 0 straight, positive eases out (fast, then slow), negative eases in.
    /// </summary>
    public static float Easing(float start, float end, float length, float time, float curve) {
        return (float)Easing((double)start, end, length, time, curve);
    }

    static double Easing(double start, double end, double length, double time, double curve) {
        double r = length <= 0 ? 1 : System.Math.Clamp(time / length, 0, 1);
        double bent = curve >= 0 ? r * (2 - r) : r * r;
        double f = r + (bent - r) * System.Math.Abs(curve) / 100;
        return start + (end - start) * f;
    }

    public static int Easing(int start, int end, int length, int time, int curve = 0) {
        return (int)Easing((double)start, end, length, time, curve);
    }

    public static long Easing(long start, long end, long length, long time, int curve = 0) {
        return (long)Easing((double)start, end, length, time, curve);
    }

    /// <summary>The point at t (0..4096) of the quadratic Bezier a-b-c. result is null at every call.</summary>
    public static int[] Bezier(int ax, int ay, int bx, int by, int cx, int cy, int t, int[] result = null) {
        return new int[] { ext.util.Lib.Bezier(ax, bx, cx, t), ext.util.Lib.Bezier(ay, by, cy, t) };
    }
}
}
