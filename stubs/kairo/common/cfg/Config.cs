// Stands in for the framework's settings class kairo.common.cfg.Config.
// The game's cfg.MyConfig derives from it and repeats the settings with this game's values. Code
// reads them through Config, so the first use of Config copies every setting from the class that
// derives from it: Config.X then holds MyConfig's value. MyConfig needs no
// code for this. PAD_B is the framework's own key bit for the pad's B button: key 0, the key that
// the capture screen's shutter button clicks (GameForm: Click(0, 0, 1); ProCapture reads PAD_B).
using System;
using System.Linq;
using System.Reflection;

namespace kairo.common.cfg {
public class Config {
    public const int PAD_B = 1 << 0;

    public static bool DEBUG;
    public static bool PRINT;
    public static bool SHOW_DEBUG;
    public static bool DEBUG_CMD;
    public static bool DEBUG_FAST;
    public static bool DEBUG_SLOW;
    public static bool FPS_UNLIMITED;
    public static bool REGIST_ENABLE;
    public static bool TRIAL_VERSION;
    public static int APPLI_TYPE;
    /// <summary>日本語[0] / 英語[1]: the language Language.Get() reports.</summary>
    public static int LANGUAGE;
    public static string BASE64_PUBLIC_KEY;
    public static string URL_SITE;
    public static string URL_VERSIONUP;

    static Config() {
        string stubs = typeof(Config).Assembly.GetName().Name;
        Type game = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == stubs))
            .SelectMany(a => a.GetTypes())
            .First(t => t.IsSubclassOf(typeof(Config)));
        foreach (FieldInfo f in typeof(Config).GetFields(BindingFlags.Public | BindingFlags.Static)) {
            if (!f.IsLiteral) f.SetValue(null, game.GetField(f.Name).GetValue(null));
        }
    }
}
}
