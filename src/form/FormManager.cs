/*
 * Keeps one shared screen stack. After each frame's stack step, it refreshes the player's data
 * whenever a game is loaded.
 */
using kairo.unity.form;

namespace form {
/// <summary>
/// このゲームの画面の積み重ね (アプリに一つ).
/// </summary>
public class FormManager : FormManagerBase {
	static FormManager instance_ = new FormManager();

	public static FormManager GetInstance() {
		return instance_;
	}

	/// <summary>
	/// 一番上の画面を進め, ゲーム中ならその上にどの画面があってもプレイヤーのデータを毎フレーム整える.
	/// </summary>
	public override void Execute() {
		base.Execute();
		main.AppData apdat = main.AppData.GetInstance();
		if (apdat.player_ != null) apdat.player_.UpdateDatas();
	}
}
}
