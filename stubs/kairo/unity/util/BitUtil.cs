// Stands in for the framework's bit helpers (kairo.unity.util.BitUtil).
namespace kairo.unity.util {
public static class BitUtil {
    /// <summary>True when any of the bits is set in the value.</summary>
    public static bool Check(int value, int bits) {
        return (value & bits) != 0;
    }
}
}
