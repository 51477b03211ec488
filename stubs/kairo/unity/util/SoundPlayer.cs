// Stands in for the framework's sound player (kairo.unity.util.SoundPlayer): silent; keeps the
// volume (0-255) of each channel.
namespace kairo.unity.util {
public class SoundPlayer {
    static readonly SoundPlayer instance_ = new SoundPlayer();
    readonly int[] volume_ = { 255, 255 };

    public static SoundPlayer GetInstance() {
        return instance_;
    }

    public void SetVolume(int channel, int volume) {
        volume_[channel] = volume;
    }
}
}
