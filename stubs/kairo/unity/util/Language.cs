// Stands in for the framework's language support (kairo.unity.util.Language). The language is the
// game's setting Config.LANGUAGE (0 Japanese, 1 English). The text table (text.txt) holds rows of
// key and text split on tabs: LT(fmt, args) first puts a fmt that is a key of the table into its
// text, then replaces "<0>", "<1>" … by the args, which are joined by tabs; an empty fmt gives the
// args as they are. The soft-key labels come from the game's own list (AppData.softLabels_), so
// the soft-label table is not kept.
using System.Collections.Generic;
using kairo.common.cfg;

namespace kairo.unity.util {
public static class Language {
    public enum Type { JAPANESE, ENGLISH }

    static Dictionary<string, string> text_ = new Dictionary<string, string>();

    public static Type Get() {
        return (Type)Config.LANGUAGE;
    }

    public static bool Japanese() {
        return Get() == Type.JAPANESE;
    }

    public static bool English() {
        return Get() == Type.ENGLISH;
    }

    public static void SetTextTable(string[][] table) {
        Dictionary<string, string> text = new Dictionary<string, string>();
        foreach (string[] row in table) {
            text[row[0]] = row[1];
        }
        text_ = text;
    }

    public static void SetSoftLabelTable(string[][] table) {
    }

    /// <summary>The text of a key of the text table (when translate is true), else the text itself.</summary>
    public static string TranslateText(string text, bool translate) {
        return translate && text_.TryGetValue(text, out string s) ? s : text;
    }

    public static string LT(string fmt) {
        return TranslateText(fmt, true);
    }

    public static string LT(string fmt, string args) {
        return fmt.Length == 0 ? args : StringUtil.Replace(LT(fmt), args);
    }
}
}
