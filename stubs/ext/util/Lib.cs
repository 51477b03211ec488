// Stands in for the framework's helper library (ext.util.Lib): random numbers, ratios and small
// maths, formatting, index checks, sorting, unit conversion, and saving arrays and lists over java.io
// streams (an array or list is its length, -1 for null, then its items). The drawing helpers are in
// LibDraw.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using java.io;
using kairo.common.cfg;
using kairo.unity.util;

namespace ext.util {
public static partial class Lib {
    /// <summary>The four neighbours of a map cell as {dx, dy}, turning clockwise: up, right, down, left.</summary>
    public static readonly int[][] DIR_LIST = { new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 } };

    /// <summary>A comparison: negative when a comes first.</summary>
    public delegate float Compare(object a, object b);
    /// <summary>An order test: true when a ranks below b.</summary>
    public delegate bool SortJudge(object a, object b);
    /// <summary>The value an item is sorted by.</summary>
    public delegate long SortValue(object o);

    // ---- random ----

    static System.Random random_ = new System.Random();

    /// <summary>Test hook: the numbers that follow are the same on every run with this seed.</summary>
    public static void SetRandomSeed(int seed) {
        random_ = new System.Random(seed);
    }

    /// <summary>0 to n - 1.</summary>
    public static int Random(int n) {
        return random_.Next(n);
    }

    public static T Random<T>(T[] items) {
        return items[Random(items.Length)];
    }

    public static T Random<T>(List<T> items) {
        return items[Random(items.Count)];
    }

    /// <summary>min to max, both included.</summary>
    public static int GetRand(int min, int max) {
        return min + Random(max - min + 1);
    }

    /// <summary>0 to n - 1 in random order.</summary>
    public static int[] GetRandTable(int n) {
        int[] table = Enumerable.Range(0, n).ToArray();
        random_.Shuffle(table);
        return table;
    }

    /// <summary>The value scaled by a random percentage from min to max.</summary>
    public static int GetRatioValue(int value, int min, int max) {
        return value * GetRand(min, max) / 100;
    }

    // ---- ratios and maths ----

    /// <summary>value as a percentage of max, at most 100 (0 when max is 0): callers index tables and size bars by it.</summary>
    public static int GetRatio(long value, long max) {
        return max == 0 ? 0 : (int)Math.Min(100, value * 100 / max);
    }

    public static int GetRatio(float value, float max) {
        return max == 0 ? 0 : (int)Math.Min(100, value * 100 / max);
    }

    /// <summary>The pages that count items fill at perPage a page (at least 1).</summary>
    public static int GetPageMax(int count, int perPage) {
        return Math.Max(1, (count + perPage - 1) / perPage);
    }

    /// <summary>The parameter at level lv: min at level 0 rising evenly to max at lvMax.</summary>
    public static int GetLvParam(int lv, int lvMax, int min, int max) {
        return min + (max - min) * lv / lvMax;
    }

    /// <summary>
    /// Compares target with value by mode: 0 equal, 1 at least value, 2 at most value (event terms
    /// hold value and mode).
    /// </summary>
    public static bool Comp(int value, int mode, long target) {
        switch (mode) {
        case 0: return target == value;
        case 1: return target >= value;
        case 2: return target <= value;
        }
        return false;
    }

    /// <summary>Sine of an angle in degrees.</summary>
    public static float Sin(int degree) {
        return (float)Math.Sin(degree * Math.PI / 180);
    }

    public static float Cos(int degree) {
        return (float)Math.Cos(degree * Math.PI / 180);
    }

    public static int Pow(int x, int y) {
        return (int)Math.Pow(x, y);
    }

    /// <summary>The heading in degrees (0 to 360, counter-clockwise on screen, 0 = right) from point 1 to point 2.</summary>
    public static float GetDegree(float x1, float y1, float x2, float y2) {
        float deg = (float)(Math.Atan2(y1 - y2, x2 - x1) * 180 / Math.PI);
        return deg < 0 ? deg + 360 : deg;
    }

    public static float Length(int ax, int ay, int bx, int by) {
        return (float)Math.Sqrt((double)(bx - ax) * (bx - ax) + (double)(by - ay) * (by - ay));
    }

    /// <summary>The quadratic Bezier curve through p0, p1, p2 at t (0 to 4096); it repeats every 4096.</summary>
    public static long Bezier(long p0, long p1, long p2, long t) {
        t = (t % 4096 + 4096) % 4096;
        long u = 4096 - t;
        return (u * u * p0 + 2 * u * t * p1 + t * t * p2) / (4096 * 4096);
    }

    public static int Bezier(int p0, int p1, int p2, int t) {
        return (int)Bezier((long)p0, p1, p2, t);
    }

    // ---- text ----

    /// <summary>The number of characters of the number written out.</summary>
    public static int GetNumWidth(long n) {
        return n.ToString(CultureInfo.InvariantCulture).Length;
    }

    /// <summary>The amount with thousands separators, e.g. 1,234,567.</summary>
    public static string CommaMoney(long money) {
        return money.ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>The text with each tag (&lt;…&gt;) replaced.</summary>
    public static string GetEraseTagStr(string text, string replacement) {
        return Regex.Replace(text, "<[^<>]*>", replacement);
    }

    /// <summary>Each text of the tables put through the text table.</summary>
    public static void LT(string[][] tables) {
        foreach (string[] table in tables) {
            for (int i = 0; i < table.Length; i++) table[i] = Language.LT(table[i]);
        }
    }

    /// <summary>Logs while Config.PRINT is on.</summary>
    public static void Log(string text) {
        if (Config.PRINT) kairo.unity.util.Log.Info(text);
    }

    /// <summary>The profiler's sample marks: nothing to measure here.</summary>
    public static void BeginSample(string name) {
    }

    public static void EndSample() {
    }

    /// <summary>The game server's host name: nothing connects, so it is not needed.</summary>
    public static void SetHost(string host) {
    }

    // ---- units: metres and km/h, or feet and miles when the language is not Japanese ----

    public static bool IsMile() {
        return !Language.Japanese();
    }

    public static float ChangeFt(float metre) {
        return IsMile() ? metre * 3.28084f : metre;
    }

    public static float ChangeMile(float kmh) {
        return IsMile() ? kmh * 0.621371f : kmh;
    }

    public static string GetFtUnit() {
        return IsMile() ? "ft" : "m";
    }

    /// <summary>An elevation in metres written in the unit, e.g. "1,200m".</summary>
    public static string GetFt(int metre) {
        return CommaMoney((long)ChangeFt(metre)) + GetFtUnit();
    }

    // ---- frame skipping: the game steps one update a frame here ----

    public static void InitFpsBoost() {
    }

    public static void CheckFpsBoost() {
    }

    public static int GetFpsSkipNum() {
        return 1;
    }

    // ---- index checks ----

    public static bool CheckLength<T>(IList<T> list, int index) {
        return list != null && 0 <= index && index < list.Count;
    }

    /// <summary>Whether array[y][x] exists.</summary>
    public static bool CheckLength<T>(T[][] array, int x, int y) {
        return CheckLength(array, y) && CheckLength(array[y], x);
    }

    // ---- sorting (stable; the list itself is sorted and returned) ----

    /// <summary>With order true, by the comparison; else the reverse.</summary>
    public static List<T> Sort<T>(bool order, List<T> list, Compare compare) {
        return SortBy(list, (a, b) => Math.Sign(order ? compare(a, b) : compare(b, a)));
    }

    /// <summary>With order true, from the highest rank down; else from the lowest up.</summary>
    public static List<T> Sort<T>(bool order, List<T> list, SortJudge below) {
        return SortBy(list, (a, b) => below(order ? b : a, order ? a : b) ? -1 : below(order ? a : b, order ? b : a) ? 1 : 0);
    }

    /// <summary>With order true, from the highest value down; else from the lowest up.</summary>
    public static List<T> Sort<T>(bool order, List<T> list, SortValue value) {
        return SortBy(list, (a, b) => order ? value(b).CompareTo(value(a)) : value(a).CompareTo(value(b)));
    }

    static List<T> SortBy<T>(List<T> list, Comparison<object> comparison) {
        T[] sorted = list.OrderBy(x => (object)x, Comparer<object>.Create(comparison)).ToArray();
        list.Clear();
        list.AddRange(sorted);
        return list;
    }

    // ---- arrays and lists over streams ----

    static void WriteArray<T>(OutputStream os, T[] a, Action<OutputStream, T> write) {
        StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
        if (a != null) foreach (T v in a) write(os, v);
    }

    static T[] ReadArray<T>(InputStream ism, Func<InputStream, T> read) {
        int n = StreamUtil.ReadInt(ism);
        if (n < 0) return null;
        T[] a = new T[n];
        for (int i = 0; i < n; i++) a[i] = read(ism);
        return a;
    }

    public static void WriteIntArray(OutputStream os, int[] a) {
        WriteArray(os, a, StreamUtil.WriteInt);
    }

    public static int[] ReadIntArray(InputStream ism) {
        return ReadArray(ism, StreamUtil.ReadInt);
    }

    public static void WriteIntDoubleArray(OutputStream os, int[][] a) {
        WriteArray(os, a, WriteIntArray);
    }

    public static int[][] ReadIntDoubleArray(InputStream ism) {
        return ReadArray(ism, ReadIntArray);
    }

    public static void WriteLongArray(OutputStream os, long[] a) {
        WriteArray(os, a, StreamUtil.WriteLong);
    }

    public static long[] ReadLongArray(InputStream ism) {
        return ReadArray(ism, StreamUtil.ReadLong);
    }

    public static void WriteLongDoubleArray(OutputStream os, long[][] a) {
        WriteArray(os, a, WriteLongArray);
    }

    public static long[][] ReadLongDoubleArray(InputStream ism) {
        return ReadArray(ism, ReadLongArray);
    }

    public static void WriteIntList(OutputStream os, List<int> list) {
        WriteIntArray(os, list?.ToArray());
    }

    public static List<int> ReadIntList(InputStream ism) {
        int[] a = ReadIntArray(ism);
        return a == null ? null : new List<int>(a);
    }

    public static void WriteExIntArray(OutputStream os, SecureInt[] a) {
        WriteIntArray(os, a?.Select(v => (int)v).ToArray());
    }

    public static SecureInt[] ReadExIntArray(InputStream ism) {
        return ReadIntArray(ism)?.Select(v => (SecureInt)v).ToArray();
    }
}
}
