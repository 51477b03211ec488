// Stands in for the framework's sound (kairo.unity.util.SoundBase): silent, but keeps its play
// state. A silent sound has no length: played once it is at its end at once; looped (SetLoop(-1))
// it stays playing until stopped.
namespace kairo.unity.util {
public class SoundBase {
    public const int STATE_STOP = 0;
    public const int STATE_PLAY = 1;
    public const int STATE_END = 3;

    int state_ = STATE_STOP;
    int loop_;

    public int GetState() {
        return state_;
    }

    /// <summary>0: music, 1: effect; silent either way.</summary>
    public void SetSoundType(int type) {
    }

    /// <summary>-1: loop for ever; 0: play once.</summary>
    public void SetLoop(int loop) {
        loop_ = loop;
    }

    public void Play() {
        state_ = loop_ != 0 ? STATE_PLAY : STATE_END;
    }

    public void Stop() {
        state_ = STATE_STOP;
    }
}
}
