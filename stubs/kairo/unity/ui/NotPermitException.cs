// Stands in for the framework's "may not start" error (kairo.unity.ui.NotPermitException).
namespace kairo.unity.ui {
public class NotPermitException : System.Exception {
    public string DisplayMessage { get; }

    public NotPermitException(string displayMessage) : base(displayMessage) {
        DisplayMessage = displayMessage;
    }
}
}
