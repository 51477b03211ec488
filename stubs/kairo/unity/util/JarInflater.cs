// Stands in for the framework's jar reader (kairo.unity.util.JarInflater): a zip over a byte array
// (the package's data record). GetData gives an entry's bytes, or null when there is no such entry.
using System.IO;
using System.IO.Compression;

namespace kairo.unity.util {
public class JarInflater {
    ZipArchive zip_;

    public JarInflater(byte[] data) {
        zip_ = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
    }

    public byte[] GetData(string name) {
        ZipArchiveEntry entry = zip_.GetEntry(name);
        if (entry == null) return null;
        using (Stream s = entry.Open()) {
            MemoryStream mem = new MemoryStream();
            s.CopyTo(mem);
            return mem.ToArray();
        }
    }

    public void Close() {
        zip_.Dispose();
    }
}
}
