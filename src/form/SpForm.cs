/*
 * Takes over the screen after an exception and offers to mail the error, the build stamp and the
 * saved error log. Every way out of Update ends by removing all forms.
 */
using System;
using kairo.unity.ui;
using main;

namespace form {

/// <summary>
/// エラー報告の画面: エラーとエラーログ (sysSave_.strs[10]) をメールで送るか選ぶ.
/// 送ると (native.AppPlugin.LaunchMailer) ログを空にする. どちらでもアプリを終える.
/// </summary>
public class SpForm : MyFormBase {
	Exception err_;
	bool http_;

	public SpForm(Exception err) : base(2) {
		err_ = err;
	}

	/// <summary>報告の画面だけにする. http: 通信のエラー.</summary>
	public static bool Show(Exception err, bool http) {
		SpForm f = new SpForm(err);
		f.http_ = http;
		return FormManager.GetInstance().ChangeCurrentForm(f, false);
	}

	public override bool Init() {
		base.Init();
		SetSoftLabel(1, 2);
		return true;
	}

	public override bool Update() {
		base.Update();
		// The decide key or soft label 2 sends. The log is cleared and saved only after
		// LaunchMailer returns, so a throwing call keeps the log for the next report.
		if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(2)) {
			native.AppPlugin.LaunchMailer(cfg.MyConfig.APPLICATION_NAME + " " + LT(http_ ? "通信エラー報告" : "エラー報告"),
				err_ + "\nbuild:" + BuildInfos.BuildInfo.BUILD_TIMESTAMP + "\n" + apdat_.sysSave_.strs[10]);
			apdat_.sysSave_.strs[10] = string.Empty;
			apdat_.SaveSystem();
			return formMan_.RemoveAllForms();
		}
		if (apdat_.IsPushSoftLabel(1)) {
			return formMan_.RemoveAllForms();
		}
		return true;
	}

	public override void Draw(Graphics g) {
		base.Draw(g);
		apdat_.DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("エラー報告"), true, true, true);
		g.SetColor(AppData.COLOR_FONT_BLACK);
		g.DrawString(LT("エラー情報をメールで送信します。\n（※個人情報は送信されません）"), 12, 40);
		DrawDecideButton(g, LT("送信"), 112, 140);
	}
}
}
