// Stands in for the framework's sound player (kairo.unity.util.SoundPlayer): silent, so a channel's
// volume changes nothing.
namespace kairo.unity.util {
public class SoundPlayer {
    static readonly SoundPlayer instance_ = new SoundPlayer();

    public static SoundPlayer GetInstance() {
        return instance_;
    }

    public void SetVolume(int channel, int volume) {
    }
}
}
