// Stands in for the framework's debug log (kairo.unity.util.Log): lines go to standard error, so
// that standard output keeps the host's answers.
namespace kairo.unity.util {
public static class Log {
    public static void Info(object message) {
        System.Console.Error.WriteLine(message);
    }

    public static void Info(string message, object detail) {
        System.Console.Error.WriteLine(detail == null ? message : message + " " + detail);
    }
}
}
