// Stands in for the framework's screen and key input (kairo.unity.ui.Canvas). Keys are bit masks:
// the host holds keys (`key MASK N`) and KeyClick presses keys for one frame (a touch on a button
// does so). Each frame AppDriver calls NextFrame; CheckKeyState reads the held bits,
// CheckKeyPulse the bits newly down this frame, CheckKeyRepeat a pulse or a key held past the
// repeat interval. The browser calls only print the address.
namespace kairo.unity.ui {
public class Canvas {
    static readonly Canvas instance_ = new Canvas();
    int cur_;
    int prev_;
    int clicks_;
    readonly int[] held_ = new int[32];
    int repeatInterval_ = 10;

    public static Canvas GetInstance() {
        return instance_;
    }

    public static void OpenBrowser(string url) {
        System.Console.WriteLine("browser " + url);
    }

    public static void VersionUp(string url) {
        System.Console.WriteLine("version up " + url);
    }

    public void SetBackground(int color) {
    }

    public void SetDisplayCurrent(IApplication app) {
    }

    /// <summary>Takes this frame's keys: the host's held keys and the clicks since the last frame.</summary>
    internal void NextFrame(int keys) {
        int clicks;
        lock (this) {
            clicks = clicks_;
            clicks_ = 0;
        }
        prev_ = cur_;
        cur_ = keys | clicks;
        for (int i = 0; i < held_.Length; i++) {
            held_[i] = (cur_ >> i & 1) != 0 ? held_[i] + 1 : 0;
        }
    }

    public void KeyClick(int mask) {
        lock (this) {
            clicks_ |= mask;
        }
    }

    public int GetKeypadState() {
        return cur_;
    }

    public bool CheckKeyState(int mask) {
        return (cur_ & mask) != 0;
    }

    public bool CheckKeyPulse(int mask) {
        return (cur_ & ~prev_ & mask) != 0;
    }

    public bool CheckKeyRepeat(int mask) {
        for (int i = 0; i < held_.Length; i++) {
            if ((mask >> i & 1) != 0 && (held_[i] == 1 || repeatInterval_ < held_[i])) return true;
        }
        return false;
    }

    /// <summary>Keys down now count as already pressed: they give no pulse until released.</summary>
    public void DecideKeyState() {
        prev_ = cur_;
        for (int i = 0; i < held_.Length; i++) {
            if (held_[i] == 1) held_[i] = 2;
        }
    }

    public void SetKeyRepeatInterval(int frames) {
        repeatInterval_ = frames;
    }

    /// <summary>The program reads no double presses, so the interval changes nothing.</summary>
    public void SetKeyDoubleInterval(int frames) {
    }
}
}
