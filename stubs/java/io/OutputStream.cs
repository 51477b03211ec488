// Stands in for java.io.OutputStream and the byte-array and data streams built on it: bytes
// written in order; ByteArrayOutputStream keeps them in memory; DataOutputStream passes a flush on
// (the record store hands one to its listener to retry a write).
using System.IO;

namespace java.io {
public class OutputStream {
    protected Stream stream_;

    public void Write(int b) {
        stream_.WriteByte((byte)b);
    }

    public void Write(byte[] b) {
        stream_.Write(b, 0, b.Length);
    }

    public virtual void Flush() {
        stream_.Flush();
    }
}

public class ByteArrayOutputStream : OutputStream {
    public ByteArrayOutputStream() {
        stream_ = new MemoryStream();
    }

    public byte[] ToByteArray() {
        return ((MemoryStream)stream_).ToArray();
    }
}

public class DataOutputStream : OutputStream {
    readonly OutputStream out_;

    public DataOutputStream(OutputStream os) {
        out_ = os;
    }

    public override void Flush() {
        out_.Flush();
    }
}
}
