// Stands in for java.io.InputStream and ByteArrayInputStream: bytes read in order; Read() gives -1
// at the end.
using System.IO;

namespace java.io {
public class InputStream {
    protected Stream stream_;

    public virtual int Read() {
        return stream_.ReadByte();
    }

    /// <summary>Reads exactly b.Length bytes; the end of the stream before that is an error.</summary>
    public virtual void ReadFully(byte[] b) {
        stream_.ReadExactly(b, 0, b.Length);
    }

    public virtual void Close() {
    }
}

public class ByteArrayInputStream : InputStream {
    public ByteArrayInputStream(byte[] data) {
        stream_ = new MemoryStream(data);
    }
}
}
