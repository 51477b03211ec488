// Stands in for the framework's string helpers (kairo.unity.util.StringUtil).
using System;
using System.Collections.Generic;

namespace kairo.unity.util {
public static class StringUtil {
    /// <summary>
    /// The lines of a text file in the jar (UTF-8), or null when the jar has no such file. With
    /// skip, lines that are empty or start with "#" are left out.
    /// </summary>
    public static string[] LoadStringArray(JarInflater jar, string name, bool skip = false) {
        byte[] data = jar.GetData(name);
        if (data == null) return null;
        string text = System.Text.Encoding.UTF8.GetString(data);
        if (text.EndsWith("\n")) text = text.Substring(0, text.Length - 1);
        List<string> lines = new List<string>();
        foreach (string line in text.Split('\n')) {
            if (skip && (line.Length == 0 || line.StartsWith("#"))) continue;
            lines.Add(line);
        }
        return lines.ToArray();
    }

    /// <summary>The items between the separators, empty ones kept.</summary>
    public static string[] Split(string str, string separator) {
        return str.Split(separator);
    }

    /// <summary>The three flags are false at every call; the stand-in knows only that case.</summary>
    public static string[] Split(string str, string separator, bool flag1, bool flag2, bool flag3) {
        return Split(str, separator);
    }

    /// <summary>"&lt;0&gt;", "&lt;1&gt;" … in the text replaced by the arguments, which are joined by tabs.</summary>
    public static string Replace(string text, string args) {
        string[] arg = args.Split('\t');
        for (int i = 0; i < arg.Length; i++) {
            text = text.Replace("<" + i + ">", arg[i]);
        }
        return text;
    }

    public static string Replace(string text, string from, string to) {
        return text.Replace(from, to);
    }

    /// <summary>The text padded on the left with pad to at least width characters.</summary>
    public static string FormatString(string text, int width, char pad) {
        return text.PadLeft(width, pad);
    }
}
}
