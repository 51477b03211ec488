// Stands in for the framework's text-entry callback (kairo.unity.ui.OnFinishMethod): it receives
// the text entered.
namespace kairo.unity.ui {
public delegate void OnFinishMethod(string text);
}
