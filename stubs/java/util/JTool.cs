// Stands in for the framework's array maker (java.util.JTool): MakeArray<T[][]…>(n0, n1, …) makes
// a jagged array with those lengths, every level filled.
using System;

namespace java.util {
public static class JTool {
    public static T MakeArray<T>(params int[] lengths) {
        return (T)(object)Make(typeof(T), lengths, 0);
    }

    static Array Make(Type type, int[] lengths, int level) {
        Type element = type.GetElementType();
        Array array = Array.CreateInstance(element, lengths[level]);
        if (level + 1 < lengths.Length) {
            for (int i = 0; i < array.Length; i++) array.SetValue(Make(element, lengths, level + 1), i);
        }
        return array;
    }
}
}
