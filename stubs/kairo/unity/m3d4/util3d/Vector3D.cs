// Stands in for the framework's 3D vector (kairo.unity.m3d4.util3d.Vector3D).
namespace kairo.unity.m3d4.util3d {
public class Vector3D {
    float x_, y_, z_;

    public void Set(float x, float y, float z) {
        x_ = x;
        y_ = y;
        z_ = z;
    }

    public float GetX() {
        return x_;
    }

    public float GetY() {
        return y_;
    }

    public float GetZ() {
        return z_;
    }

    public void SetX(float x) {
        x_ = x;
    }

    public void SetZ(float z) {
        z_ = z;
    }

    public void Add(float x, float y, float z) {
        Set(x_ + x, y_ + y, z_ + z);
    }

    public void Add(Vector3D v) {
        Add(v.x_, v.y_, v.z_);
    }
}
}
