// Stands in for the framework's record store (kairo.unity.io.RecordStore): records kept in files.
// Store 1 is the read-only package: record N is res/1/N beside the built program; a folder there is
// read as a zip made in memory, a file as its bytes. Store 0 holds the saves: record N is the file
// N in SaveFolder (the host sets it; default "save"). A record that isn't there reads as null.
// When writing a record fails, the listener set by SetListener gets the write, which it may retry
// (Flush) after freeing memory; the failure stands when there is no listener or it returns false.
using System;
using System.IO;
using System.IO.Compression;
using java.io;

namespace kairo.unity.io {
public class RecordStore {
    public static string SaveFolder = "save";
    static readonly object lock_ = new object();
    static RecordStoreListener listener_;
    int store_;

    RecordStore(int store) {
        store_ = store;
    }

    static string RecordPath(int store, int record) {
        string folder = store == 0 ? SaveFolder : Path.Combine(AppContext.BaseDirectory, "res", store.ToString());
        return Path.Combine(folder, record.ToString());
    }

    /// <summary>Makes the save folder (store 0).</summary>
    public static void CreateRecordStore() {
        Directory.CreateDirectory(SaveFolder);
    }

    public static RecordStore OpenRecordStore(int store) {
        return new RecordStore(store);
    }

    public void CloseRecordStore() {
    }

    /// <summary>Adds an empty record after the last one and returns its number. The size is only
    /// the room the record is meant to take; files grow as needed.</summary>
    public int AddRecord(int size) {
        lock (lock_) {
            int record = 0;
            while (File.Exists(RecordPath(store_, record))) record++;
            File.WriteAllBytes(RecordPath(store_, record), new byte[0]);
            return record;
        }
    }

    public byte[] ReadRecord(int record) {
        return ReadRecord(store_, record);
    }

    public static byte[] ReadRecord(int store, int record) {
        string path = RecordPath(store, record);
        lock (lock_) {
            if (File.Exists(path)) return File.ReadAllBytes(path);
        }
        return Directory.Exists(path) ? ZipFolder(path) : null;
    }

    public static void SetListener(RecordStoreListener listener) {
        listener_ = listener;
    }

    /// <summary>Replaces record N of the store with the data.</summary>
    public static void WriteRecord(int store, int record, byte[] data) {
        DataOutputStream dos = new DataOutputStream(new RecordOutputStream(RecordPath(store, record), data));
        try {
            dos.Flush();
        } catch (IOException e) {
            if (listener_ == null || !listener_.OnWriteRecordError(dos, e)) throw;
        }
    }

    /// <summary>A record's new data: Flush writes it to the record's file.</summary>
    class RecordOutputStream : java.io.OutputStream {
        readonly string path_;
        readonly byte[] data_;

        public RecordOutputStream(string path, byte[] data) {
            path_ = path;
            data_ = data;
        }

        public override void Flush() {
            lock (lock_) {
                File.WriteAllBytes(path_, data_);
            }
        }
    }

    static byte[] ZipFolder(string folder) {
        MemoryStream mem = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(mem, ZipArchiveMode.Create, true)) {
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories)) {
                zip.CreateEntryFromFile(file, Path.GetRelativePath(folder, file).Replace('\\', '/'));
            }
        }
        return mem.ToArray();
    }
}
}
