/*
 * Static bridge to the Android Java classes plugin.Config and plugin.Utility, which are bound once
 * in the static constructor. Finish, ShowPurchaseLog and LaunchMailer run their Java calls inside
 * the current app's RunOnUiThread. LaunchBonusFlow goes through AsyncThread and converts the
 * result into a string array.
 */
using System;
using UnityEngine;
using kairo.unity.native.util;
using kairo.unity.ui;

namespace native {
public static class AppPlugin {
    static AndroidJavaClass Config;
    static AndroidJavaClass Utility;
	static AppPlugin() {
        Config = new AndroidJavaClass("plugin.Config");
        Utility = new AndroidJavaClass("plugin.Utility");
    }
    public static void Init(int language, bool log, String licenseKey) {
    	// Called directly rather than through RunOnUiThread, unlike the other calls in this class.
    	Config.CallStatic("init", language, log, licenseKey);
    }
    public static void Finish() {
        IApplication.GetCurrentApp().RunOnUiThread(()=>{
            Config.CallStatic("finish");
        }, true);
    }

    // 応援ボーナス処理
    public static String[] LaunchBonusFlow(String data, int requestCode) {
        var result = AsyncThread.CallStatic(Utility, "launchBonusFlowAsync", new object[] { data, requestCode });
        return StringUtil.GetStrArray(result);
    }

    public static int ShowPurchaseLog(String title, int num, String text, bool log) {
        // The Java int comes back as RunOnUiThread's object result and is cast back to int.
        return (int)IApplication.GetCurrentApp().RunOnUiThread(()=>{
            return Utility.CallStatic<int>("showPurchaseLog", title, num, text, log);
        }, true);
    }

    public static void LaunchMailer(String subject, String text) {
        IApplication.GetCurrentApp().RunOnUiThread(()=>{
            Utility.CallStatic("launchMailer", subject, text);
        }, true);
    }
}
}
