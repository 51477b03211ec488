// Stands in for the framework's hit tests (kairo.unity.math.KairoMath).
namespace kairo.unity.math {
public static class KairoMath {
    public static bool CheckHitPointRect(float px, float py, float x, float y, float w, float h) {
        return x <= px && px < x + w && y <= py && py < y + h;
    }

    public static bool CheckHitRect(float x1, float y1, float w1, float h1, float x2, float y2, float w2, float h2) {
        return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
    }

    /// <summary>Whether segments a-b and c-d cross; the crossing point goes into hit[0], hit[1].</summary>
    public static bool CheckHitLine(float ax, float ay, float bx, float by, float cx, float cy, float dx, float dy, float[] hit) {
        float rx = bx - ax, ry = by - ay, sx = dx - cx, sy = dy - cy;
        float den = rx * sy - ry * sx;
        if (den == 0) return false;
        float t = ((cx - ax) * sy - (cy - ay) * sx) / den;
        float u = ((cx - ax) * ry - (cy - ay) * rx) / den;
        if (t < 0 || 1 < t || u < 0 || 1 < u) return false;
        hit[0] = ax + t * rx;
        hit[1] = ay + t * ry;
        return true;
    }
}
}
