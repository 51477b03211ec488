// Stands in for the framework's stream helpers (kairo.unity.util.StreamUtil): values written to and
// read from java.io streams, big-endian as Java's data streams. A string is its UTF-8 length as an
// int (-1 for null) and then its bytes.
using System;
using System.Buffers.Binary;
using java.io;

namespace kairo.unity.util {
public static class StreamUtil {
    static byte[] ReadBytes(InputStream ism, int n) {
        byte[] b = new byte[n];
        ism.ReadFully(b);
        return b;
    }

    public static void WriteInt(OutputStream os, int v) {
        byte[] b = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(b, v);
        os.Write(b);
    }

    public static int ReadInt(InputStream ism) {
        return BinaryPrimitives.ReadInt32BigEndian(ReadBytes(ism, 4));
    }

    public static void WriteLong(OutputStream os, long v) {
        byte[] b = new byte[8];
        BinaryPrimitives.WriteInt64BigEndian(b, v);
        os.Write(b);
    }

    public static long ReadLong(InputStream ism) {
        return BinaryPrimitives.ReadInt64BigEndian(ReadBytes(ism, 8));
    }

    public static void WriteFloat(OutputStream os, float v) {
        WriteInt(os, BitConverter.SingleToInt32Bits(v));
    }

    public static float ReadFloat(InputStream ism) {
        return BitConverter.Int32BitsToSingle(ReadInt(ism));
    }

    public static void WriteByte(OutputStream os, sbyte v) {
        os.Write((byte)v);
    }

    public static sbyte ReadByte(InputStream ism) {
        return (sbyte)ReadBytes(ism, 1)[0];
    }

    public static void WriteBoolean(OutputStream os, bool v) {
        os.Write(v ? 1 : 0);
    }

    public static bool ReadBoolean(InputStream ism) {
        return ReadBytes(ism, 1)[0] != 0;
    }

    public static void WriteString(OutputStream os, string v) {
        if (v == null) {
            WriteInt(os, -1);
            return;
        }
        byte[] b = System.Text.Encoding.UTF8.GetBytes(v);
        WriteInt(os, b.Length);
        os.Write(b);
    }

    public static string ReadString(InputStream ism) {
        int n = ReadInt(ism);
        return n < 0 ? null : System.Text.Encoding.UTF8.GetString(ReadBytes(ism, n));
    }
}
}
