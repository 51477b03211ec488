// Stands in for java.lang.System, Runtime, Math, String, Integer and Long: the calls the game makes.
using System;

namespace java.lang {
public static class JSystem {
    public static void Arraycopy(Array src, int srcPos, Array dest, int destPos, int length) {
        Array.Copy(src, srcPos, dest, destPos, length);
    }

    public static long CurrentTimeMillis() {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static void Gc() {
        GC.Collect();
    }
}

public class JRuntime {
    static readonly JRuntime runtime_ = new JRuntime();

    public static JRuntime GetRuntime() {
        return runtime_;
    }

    public long FreeMemory() {
        return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes - GC.GetTotalMemory(false);
    }
}

/// <summary>
/// Abs of int.MinValue or long.MinValue throws an OverflowException in this stub, unlike Java's
/// Math.abs, which returns that negative value unchanged.
/// </summary>
public static class JMath {
    public static int Abs(int v) {
        return Math.Abs(v);
    }

    public static long Abs(long v) {
        return Math.Abs(v);
    }

    public static float Abs(float v) {
        return Math.Abs(v);
    }
}

public static class JString {
    /// <summary>The text of UTF-8 bytes.</summary>
    public static string New(byte[] data) {
        return System.Text.Encoding.UTF8.GetString(data);
    }
}

public static class JInteger {
    public static int ParseInt(string s) {
        return int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
    }
}

public static class JLong {
    public static long ParseLong(string s) {
        return long.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
    }
}

/// <summary>Java's String methods on string: length and substring(begin[, end]).</summary>
public static class StringEx {
    public static int Length(string s) {
        return s.Length;
    }

    public static string SubstringJ(this string s, int begin) {
        return s.Substring(begin);
    }

    public static string SubstringJ(this string s, int begin, int end) {
        return s.Substring(begin, end - begin);
    }
}
}
