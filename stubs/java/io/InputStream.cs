// Stands in for java.io.InputStream and ByteArrayInputStream: bytes read in order.
using System.IO;

namespace java.io {
public class InputStream {
    protected Stream stream_;

    /// <summary>Reads exactly b.Length bytes; the end of the stream before that is an error.</summary>
    public void ReadFully(byte[] b) {
        stream_.ReadExactly(b, 0, b.Length);
    }
}

public class ByteArrayInputStream : InputStream {
    public ByteArrayInputStream(byte[] data) {
        stream_ = new MemoryStream(data);
    }
}
}
