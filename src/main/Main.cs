/*
 * Drives the application lifecycle on top of IApplication. OnCreate starts the native plugin,
 * shows the boot form and loads the soft-key label and UI text tables from record 1. OnUpdate runs
 * the form manager each frame, settles the frame rate and times out the current jingle, and OnDraw
 * renders the forms. An exception during an update becomes a dialog, optionally followed by an
 * error report; outside the report path, all forms are removed and the app ends when none remain.
 * SetJingle mutes sound channel 0 while a jingle is set and restores the saved volume when it is
 * cleared.
 */
using System;

using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using analytics;
using java.lang;
using java.util;
using form;

namespace main {
public class Main : IApplication {
    /// <summary>
    /// The jingle currently set, or null; channel 0 stays muted while it is set.
    /// </summary>
    public static SoundBase jingle_;
    /// <summary>
    /// Counts the updates left after the jingle stops before it is cleared; SetJingle resets it to
    /// 20.
    /// </summary>
    public static int jingleWait_;

	public Main() {
		Init(this);
    }

    public static Main GetInstance() {
        return (Main)GetCurrentApp();
    }

    protected override void OnCreate() {
        base.OnCreate();
        // The native plugin is initialised first, with the current language, the log flag and the
        // public key.
        native.AppPlugin.Init((int)Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);
        AppData apdat = AppData.GetInstance();
        Canvas canvas = Canvas.GetInstance();
        canvas.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
        FormManager formManager = FormManager.GetInstance();
        canvas.SetDisplayCurrent(this);
        formManager.ChangeCurrentForm(apdat.frmBoot_, false);
        // jis is declared outside the try so the finally block can close it whichever step fails.
        JarInflater jis = null;
        try {
            string[] strs = null;
            string[][] split = null;
            // Record 1, entry 0 is opened as the archive holding softkey.txt and text.txt. Each
            // line is split on tabs into one row of its table.
            jis = new JarInflater(RecordStore.ReadRecord(1, 0));
            strs = StringUtil.LoadStringArray(jis, "softkey.txt");
            if (strs != null) {
                split = new string[strs.Length][];
                for (int i = 0; i < split.Length; i++) {
                    split[i] = StringUtil.Split(strs[i], "\t", false, false, false);
                }
                Language.SetSoftLabelTable(split);
            }
            strs = StringUtil.LoadStringArray(jis, "text.txt");
            if (strs != null) {
                split = new string[strs.Length][];
                for (int i = 0; i < split.Length; i++) {
                    // Literal backslash-n sequences in the text file become real line breaks
                    // before the line is split.
                    strs[i] = StringUtil.Replace(strs[i] , "\\n", "\n");
                    split[i] = StringUtil.Split(strs[i], "\t", false, false, false);
                }
                Language.SetTextTable(split);
            }
        } catch (System.Exception err) {
            if (Config.PRINT) Log.Info(err);
        } finally {
            if (jis != null) jis.Close();
        }
    }


    protected override void OnUpdate() {
        AppData apdat = AppData.GetInstance();
        Canvas canvas = Canvas.GetInstance();
        FormManager formManager = FormManager.GetInstance();
        try {
            // The target rate is reset to 20 on every update before Execute, and the flags below
            // override it afterwards. The last matching override wins, so slow mode beats fast
            // mode.
            formManager.SetTargetFps(20);
            formManager.Execute();

            if (jingle_ != null) {
                // While the jingle is in state 3 or 0, each update counts jingleWait_ down.
                // Starting from 20, it takes 21 such updates to reach -1 and clear the jingle.
                if (jingle_.GetState() == 3 || jingle_.GetState() == 0) {
                	jingleWait_ --;
	                if (jingleWait_ < 0) {
	                	SetJingle(null);
	                }
	            }
            }
            if (Config.FPS_UNLIMITED) {
                formManager.SetTargetFps(120);
            }
            if (Config.DEBUG_FAST && canvas.CheckKeyState(16)) {
                formManager.SetTargetFps(400);
            }
            if (Config.DEBUG_SLOW && canvas.CheckKeyState(1024)) {
                formManager.SetTargetFps(2);
            }
            UnityEngine.QualitySettings.vSyncCount = 0;  // VSyncをOFFにする
            // Unity's frame rate follows the target settled on during this update.
            UnityEngine.Application.targetFrameRate = (int)formManager.GetTargetFps();

        } catch (NotPermitException err) {
            Dialog dialog = new Dialog(0, Language.LT("確認"));
            dialog.SetText(Language.LT("起動できません。") + "<br>" + err.DisplayMessage);
            dialog.Show();
            formManager.RemoveAllForms();
            if (formManager.GetFormsNum() == 0)
                Terminate();
        } catch (System.Exception err) {
            if (Config.PRINT) Log.Info(err);
            bool retryWindow = false;
            // Before a save exists, only a generic dialog appears, with the exception text in
            // DEBUG builds. If key bit 2048 is held at that moment, an SpForm retry screen is
            // pushed after the forms are cleared.
            if (apdat.save_ == null) {
                Dialog dialog = new Dialog(0, Language.LT("ｴﾗｰ"));
                dialog.SetText(Language.LT("エラーが発生しました。") + (Config.DEBUG ? "\n" + err : string.Empty));
                dialog.Show();
                if ((canvas.GetKeypadState() & 2048) != 0) retryWindow = true;
            } else {
                string err_ = string.Empty;
                // With a save, the error and the names of all open forms are appended to
                // sysSave_.strs[10] and trimmed to the last 1024 characters as StringEx measures
                // them, so a 1500-character log keeps characters 476 onward. It is then saved, and
                // a failing save is ignored so the dialog still appears.
                for (int i = 0; i < formManager.GetFormsNum(); i++) {
                    err_ += formManager.GetForm(i) + "\n";
                }
                apdat.sysSave_.strs[10] += err + ":" + err_;
                if (StringEx.Length(apdat.sysSave_.strs[10]) > 1024) {
                    apdat.sysSave_.strs[10] =
                        apdat.sysSave_.strs[10].SubstringJ(StringEx.Length(apdat.sysSave_.strs[10]) - 1024);
                }
                try {
                    apdat.SaveSystem();
                } catch (System.Exception) {
                }
                Dialog dialog = new Dialog(3, Language.LT("ｴﾗｰ"));
                dialog.SetText(Language.LT("エラーが発生しました\n問題解決の為にエラー情報を送信して頂けませんか？\n（※個人情報は送信されません）"));
                int cmd = dialog.Show();
                // Choice 4 adds the country code and the error to the error log, hands over to
                // SpForm.Show and returns without removing forms. Any other choice falls through
                // to removing all forms.
                if (cmd == 4) {
                    try {
                        AppData.GetInstance().AddErrorLog("国ｺｰﾄﾞ:" + JLocale.GetDefault().GetCountry() + "\n");
                    } catch (System.Exception) {
                    }
                    AppData.GetInstance().AddErrorLog("e:" + err + "\n");
                    SpForm.Show(err, false);
                    return;
                }


            }
            if (retryWindow) {
                formManager.RemoveAllForms();
                formManager.Push(new SpForm(err));
            } else {
                formManager.RemoveAllForms();
            }
            if (formManager.GetFormsNum() == 0)
                Terminate();

        }
    }

    /// <summary>
    /// Draw errors are always logged, whatever Config.PRINT is, and do not end the app.
    /// </summary>
    protected override void OnDraw() {
        try {
            FormManager formManager = FormManager.GetInstance();
            formManager.OnDraw();
        } catch (System.Exception err) {
            Log.Info(err);
        }
    }

    protected override void OnResume() {
    }

    protected override void OnSuspend() {
        //サスペンド時にpvが就かない点を修正
        AnalyticsTracker.DispatchPageView();

    }

    protected override void OnDestroy() {
        native.AppPlugin.Finish();
    }

    /// <summary>
    /// Each call restarts the 20-update wait. Clearing restores channel 0 to the saved level
    /// sysSave_.ints[3] times 51 (255/5 in integer division), so level 5 gives 255 and level 3
    /// gives 153. Setting a jingle mutes channel 0.
    /// </summary>
    public static void SetJingle(SoundBase sound) {
        AppData apdat = AppData.GetInstance();
        SoundPlayer player = SoundPlayer.GetInstance();
        jingle_ = sound;
        jingleWait_ = 20;
        if (jingle_ == null) {
			player.SetVolume(0, apdat.sysSave_.ints[3] * (255 / 5));
        } else {
			player.SetVolume(0, 0);
        }
    }

    public static SoundBase GetJingle() {
        return jingle_;
    }

    /// <summary>
    /// アプリケーションのフォームマネージャ
    /// </summary>
    public override kairo.unity.form.FormManagerBase GetFormManager() {
        return FormManager.GetInstance();
    }
}
}
