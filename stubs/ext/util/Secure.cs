// Stands in for the framework's guarded value holders (ext.util.SecureInt, SecureLong, SecureByte):
// plain values here, with the conversions and operators the game uses.
namespace ext.util {
public struct SecureInt {
    int value_;

    public int Get() {
        return value_;
    }

    public static implicit operator SecureInt(int v) {
        return new SecureInt { value_ = v };
    }

    public static implicit operator int(SecureInt v) {
        return v.value_;
    }

    public static SecureInt operator ++(SecureInt v) {
        return v.value_ + 1;
    }
}

public struct SecureLong {
    long value_;

    public long Get() {
        return value_;
    }

    public static implicit operator SecureLong(long v) {
        return new SecureLong { value_ = v };
    }

    public static implicit operator long(SecureLong v) {
        return v.value_;
    }
}

public struct SecureByte {
    sbyte value_;

    public sbyte Get() {
        return value_;
    }

    public static implicit operator SecureByte(sbyte v) {
        return new SecureByte { value_ = v };
    }

    public static implicit operator sbyte(SecureByte v) {
        return v.value_;
    }
}
}
