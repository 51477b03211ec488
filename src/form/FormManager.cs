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
}
}
