/*
 * Static wrapper over the Android Java class plugin.WebBox, which is bound once in the static
 * constructor. Each public method runs its Java call inside the current app's RunOnUiThread with
 * the flag true. Where a method returns a value, it unboxes the lambda's result.
 */
using System;
using UnityEngine;
using kairo.unity.ui;

namespace native {
    public static class WebBoxPlugin {
        static AndroidJavaClass WebBox;
        static WebBoxPlugin() {
            WebBox = new AndroidJavaClass("plugin.WebBox");
        }
        public static bool Create() {
            // The true comes from the lambda itself; the outcome of the Java create call is not
            // examined.
            return (bool)IApplication.GetCurrentApp().RunOnUiThread(()=>{
                WebBox.CallStatic("create");
                return true;
            }, true);
        }
        public static void SetViewRect(int x, int y, int width, int height) {
            IApplication.GetCurrentApp().RunOnUiThread(()=>{
                WebBox.CallStatic("setViewRect", x, y, width, height);
            }, true);
        }
        public static void LoadUrl(String url) {
            IApplication.GetCurrentApp().RunOnUiThread(()=>{
                WebBox.CallStatic("loadUrl", url);
            }, true);
        }
        public static void Dispose() {
            IApplication.GetCurrentApp().RunOnUiThread(()=>{
                WebBox.CallStatic("dispose");
            }, true);
        }
        public static bool Visible() {
            return (bool)IApplication.GetCurrentApp().RunOnUiThread(()=>{
                // The visibility flag is read from the Java side on the UI thread and cast back
                // from RunOnUiThread's object result.
                return WebBox.CallStatic<bool>("visible");
            }, true);
        }
        public static void SetVisible(bool visible) {
            IApplication.GetCurrentApp().RunOnUiThread(()=>{
                WebBox.CallStatic("setVisible", visible);
            }, true);
        }
    }
}
