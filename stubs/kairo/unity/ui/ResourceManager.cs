// Stands in for the framework's resource set (kairo.unity.ui.ResourceManager): sprite sequences,
// images and sounds loaded from a package record. The package holds no art or sound, so every set
// loads as placeholders: SETS blank one-frame sequences, blank images and silent sounds. Each set
// gets a number, in order of making, that the host's `screen` shows as the sprite's resource.
using kairo.unity.util;

namespace kairo.unity.ui {
public class ResourceManager {
    const int SETS = 512;
    static int count_;
    internal readonly int id_;
    public Seb[] seb = new Seb[0];
    public Image[] img = new Image[0];
    public SoundBase[] sound = new SoundBase[0];

    public ResourceManager() {
        id_ = System.Threading.Interlocked.Increment(ref count_);
    }

    public ResourceManager(object a, object b, object c, object d, object e, object f, object g) : this() {
    }

    public void Load(byte[] data, int mode) {
        Seb[] sebs = new Seb[SETS];
        Image[] imgs = new Image[SETS];
        SoundBase[] sounds = new SoundBase[SETS];
        for (int i = 0; i < SETS; i++) {
            sebs[i] = new Seb(this, i);
            imgs[i] = new Image(Seb.SIZE, Seb.SIZE);
            sounds[i] = new SoundBase();
        }
        seb = sebs;
        img = imgs;
        sound = sounds;
    }

    /// <summary>The set of a package file (e.g. "1/2"); placeholders as for a record.</summary>
    public void Load(string file, int mode) {
        Load((byte[])null, mode);
    }

    public void Dispose() {
        seb = new Seb[0];
        img = new Image[0];
        sound = new SoundBase[0];
    }

    /// <summary>Draws sequence sebNo at a frame (-1: its current one), one layer or all (-1).</summary>
    public void DrawSeb(Graphics g, float x, float y, int sebNo, int frame = -1, int layer = -1) {
        seb[sebNo].DrawFrame(g, x, y, img, frame, layer);
    }
}
}
