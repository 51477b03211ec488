// Stands in for the framework's 2D transform (kairo.unity.ui.Matrix). Graphics draws nothing, so a
// matrix only keeps its values.
namespace kairo.unity.ui {
public class Matrix {
    readonly float[] values_;

    Matrix(params float[] values) {
        values_ = values;
    }

    public static Matrix Scale(float sx, float sy, float cx, float cy) {
        return new Matrix(sx, sy, cx, cy);
    }

    public static Matrix Translate(float x, float y) {
        return new Matrix(x, y);
    }

    public static Matrix Rotate(float angle, float cx, float cy) {
        return new Matrix(angle, cx, cy);
    }
}
}
