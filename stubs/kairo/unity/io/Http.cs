// Stands in for the framework's HTTP client (kairo.unity.io.Http) talking to the game's server.
// Nothing leaves the machine: Get answers every call locally with the server's reply of lines,
// status "0" then the value "0" (for the registration: no newer version; for the score: no earlier
// score), and no error is ever recorded. Each URL asked is printed as "server URL".
namespace kairo.unity.io {
public static class Http {
    static string url_ = string.Empty;

    public static byte[] Get(string url) {
        url_ = url;
        System.Console.WriteLine("server " + url);
        return System.Text.Encoding.UTF8.GetBytes("0\n0\n");
    }

    /// <summary>0: no error.</summary>
    public static int GetErrorCode() {
        return 0;
    }

    /// <summary>The URL of the last call.</summary>
    public static string GetErrorUrl() {
        return url_;
    }

    public static string GetErrorText() {
        return string.Empty;
    }
}
}
