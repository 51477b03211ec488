// Stands in for java.lang.Runnable and Thread: JThread runs a JRunnable on a real background thread.
using System.Threading;

namespace java.lang {
public interface JRunnable {
    void Run();
}

public class JThread {
    readonly Thread thread_;

    public JThread(JRunnable runnable) {
        thread_ = new Thread(runnable.Run) { IsBackground = true };
    }

    public void Start() {
        thread_.Start();
    }

    public static void Sleep(int ms) {
        Thread.Sleep(ms);
    }
}
}
