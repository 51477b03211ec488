// Stands in for the framework's resource loader (ext.util.ThreadLoadResource): loads the package's
// resource sets (store 1 records) one after another on the caller's thread and hands each to the
// game through the set function it registered, after disposing the set the get function gives. The
// sound record is loaded by the game's own loader (RegistLoadSound). The second number of each
// record entry and the two further Init arguments are not used; the patch data comes back as given.
using kairo.unity.io;
using kairo.unity.ui;

namespace ext.util {
public static class ThreadLoadResource {
    public delegate ResourceManager GetResourceManager(int record);
    public delegate void SetResourceManager(int record, ResourceManager res);
    public delegate void LoadSound(ResourceManager res);

    /// <summary>The loading gauge's colour (r, g, b).</summary>
    public static readonly int[] LOAD_ATLAS_COLOR = { 255, 255, 255 };

    static int[][] records_;
    static GetResourceManager get_;
    static SetResourceManager set_;
    static int soundRecord_ = -1;
    static LoadSound loadSound_;

    public static void Init(int[][] records, object option1, object option2) {
        records_ = records;
    }

    public static void RegistGetFunc(GetResourceManager get) {
        get_ = get;
    }

    public static void RegistSetFunc(SetResourceManager set) {
        set_ = set;
    }

    public static void RegistLoadSound(int record, LoadSound load) {
        soundRecord_ = record;
        loadSound_ = load;
    }

    /// <summary>The set of a record through the registered get function.</summary>
    internal static ResourceManager Get(int record) {
        return get_(record);
    }

    /// <summary>Loads every record, counting each in cnt.</summary>
    public static byte[] Load(byte[] patch, ref int cnt, ref int max) {
        foreach (int[] entry in records_) {
            int record = entry[0];
            ResourceManager res = new ResourceManager();
            if (record == soundRecord_) {
                loadSound_(res);
            } else {
                res.Load(RecordStore.ReadRecord(1, record), 3);
            }
            ResourceManager old = get_(record);
            if (old != null) old.Dispose();
            set_(record, res);
            cnt++;
        }
        return patch;
    }
}
}
