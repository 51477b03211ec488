// Stands in for the framework's fast maths (kairo.unity.m3d4.util3d.FastMath).
namespace kairo.unity.m3d4.util3d {
public static class FastMath {
    public static float Sqrt(float v) {
        return (float)System.Math.Sqrt(v);
    }

    /// <summary>The bits of a float as an int (negative for a negative float).</summary>
    public static int FloatToInnerInt(float v) {
        return System.BitConverter.SingleToInt32Bits(v);
    }
}
}
