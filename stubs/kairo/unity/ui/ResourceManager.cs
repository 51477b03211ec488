// Stands in for the framework's resource set (kairo.unity.ui.ResourceManager): sprite sequences,
// images and sounds loaded from a package record. The package holds no art or sound, so every set
// loads as placeholders: SETS blank one-frame sequences, blank images and silent sounds. Each set
// gets a number, in order of making, that the host's `screen` shows as the sprite's resource.
// Where the code reads positions and markers from sprites, the record's folder (src/res/1/N) may
// hold a sprite table, seb.txt, that gives those sequences; the others stay blank. seb.txt: lines
// that are empty or start with "#" are skipped; every other line is the next frame (from 0) of one
// sequence: SEQ<TAB>LAYERS, the layers separated by ";", each layer the sprite's int values from
// [0] separated by "," (missing ones 0), e.g. "9<TAB>0,0,0,0,16,16;0,-1,3,0,0,0,19,-25".
using System;
using System.Collections.Generic;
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
        Dictionary<int, List<int[][]>> table = ReadSebTable(data);
        Seb[] sebs = new Seb[SETS];
        Image[] imgs = new Image[SETS];
        SoundBase[] sounds = new SoundBase[SETS];
        for (int i = 0; i < SETS; i++) {
            sebs[i] = new Seb(this, i, table.ContainsKey(i) ? table[i].ToArray() : null);
            imgs[i] = new Image(Seb.SIZE, Seb.SIZE);
            sounds[i] = new SoundBase();
        }
        seb = sebs;
        img = imgs;
        sound = sounds;
    }

    /// <summary>The record's sprite table (seb.txt, format above): sequence -> its frames.</summary>
    static Dictionary<int, List<int[][]>> ReadSebTable(byte[] data) {
        Dictionary<int, List<int[][]>> table = new Dictionary<int, List<int[][]>>();
        string[] lines = data == null ? null : StringUtil.LoadStringArray(new JarInflater(data), "seb.txt", true);
        if (lines == null) return table;
        foreach (string line in lines) {
            string[] cells = line.Split('\t');
            int[][] layers = Array.ConvertAll(cells[1].Split(';'), layer => {
                int[] sprite = new int[12];
                string[] values = layer.Split(',');
                for (int i = 0; i < values.Length; i++) sprite[i] = int.Parse(values[i]);
                return sprite;
            });
            int seb = int.Parse(cells[0]);
            if (!table.ContainsKey(seb)) table[seb] = new List<int[][]>();
            table[seb].Add(layers);
        }
        return table;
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
