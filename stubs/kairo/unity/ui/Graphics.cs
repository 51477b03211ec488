// Stands in for the framework's renderer (kairo.unity.ui.Graphics). It draws nothing: it keeps the
// origin and font state the program reads back, and records each string and sprite drawn in a
// frame, at its screen position, for the host's `screen` (images are blanks and are not
// recorded; an offscreen's image runs its offscreen). Clip, colour, blend, flip and matrix calls
// change nothing.
using System.Collections.Generic;
using kairo.unity.graphics;

namespace kairo.unity.ui {
public class Graphics {
    public const int HCENTER = 2;
    public const int RIGHT = 4;
    public const int FLIP_NONE = 0;
    public const int FLIP_X = 1;
    public const int FLIP_Y = 2;
    const int DEFAULT_FONT = 12;

    static Graphics frame_;
    static readonly MeshManager meshManager_ = new MeshManager();

    /// <summary>What the frame drew, one line an item.</summary>
    internal readonly List<string> items_;
    int originX_;
    int originY_;
    readonly Stack<int[]> origins_ = new Stack<int[]>();
    readonly Stack<int> fonts_ = new Stack<int>();
    int font_ = DEFAULT_FONT;

    internal Graphics(List<string> items) {
        items_ = items;
    }

    /// <summary>Starts a frame's drawing with an empty record.</summary>
    internal static Graphics BeginFrame() {
        frame_ = new Graphics(new List<string>());
        return frame_;
    }

    /// <summary>The items of the last frame drawn.</summary>
    internal static List<string> LastFrame() {
        return frame_ == null ? new List<string>() : frame_.items_;
    }

    public static int GetColorOfRGB(int r, int g, int b) {
        return unchecked((int)0xFF000000) | (r & 255) << 16 | (g & 255) << 8 | (b & 255);
    }

    public static void SetAutoTextLayout(bool auto) {
    }

    public static void SetOutlineWidth(float width) {
    }

    internal void RecordSprite(int res, int seb, int frame, float x, float y) {
        items_.Add("sprite " + res + "/" + seb + "/" + frame + " " + (int)(originX_ + x) + "," + (int)(originY_ + y));
    }

    void RecordString(TextFormat format, string text, float x, float y, int anchor) {
        if (format != null) {
            x += format.dx_;
            y += format.dy_;
        }
        items_.Add("string " + (int)(originX_ + x) + "," + (int)(originY_ + y) + " " + anchor + " \"" + text + "\"");
    }

    void DrawImage(Image img) {
        if (img != null && img.offscreen_ != null) img.offscreen_.Draw(this);
    }

    // ---- text ----
    public void DrawString(string text, float x, float y, int anchor = 0) {
        RecordString(null, text, x, y, anchor);
    }

    public void DrawString(long number, float x, float y, int anchor = 0) {
        RecordString(null, number.ToString(), x, y, anchor);
    }

    public void DrawString(TextFormat format, string text, float x, float y, int anchor = 0) {
        RecordString(format, text, x, y, anchor);
    }

    public void DrawString2(string text, float x, float y, int anchor = 0) {
        RecordString(null, text, x, y, anchor);
    }

    public void DrawStringBold(string text, float x, float y, int color, int anchor = 0) {
        RecordString(null, text, x, y, anchor);
    }

    public void DrawStringBold(TextFormat format, string text, float x, float y, int color, int anchor = 0) {
        RecordString(format, text, x, y, anchor);
    }

    public int StringWidth(string text) {
        return GetFont().StringWidth(text);
    }

    public Font GetFont() {
        return new Font(font_);
    }

    public Font GetFont(TextFormat format) {
        return new Font(format != null && format.size_ > 0 ? format.size_ : font_);
    }

    public void PushFont(int size) {
        fonts_.Push(font_);
        font_ = size;
    }

    public void PopFont() {
        font_ = fonts_.Pop();
    }

    // ---- images ----
    public void DrawImage(Image img, float x, float y) {
        DrawImage(img);
    }

    public void DrawImage(Image img, float x, float y, int u, int v, int w, int h) {
        DrawImage(img);
    }

    public void DrawScaledImage(Image img, float x, float y, float w, float h, int u, int v, int uw, int vh) {
        DrawImage(img);
    }

    // ---- origin ----
    public int GetOriginX() {
        return originX_;
    }

    public int GetOriginY() {
        return originY_;
    }

    public void SetOrigin(float x, float y) {
        originX_ = (int)x;
        originY_ = (int)y;
    }

    public void PushOrigin(float x, float y, bool scaled = false) {
        origins_.Push(new int[] { originX_, originY_ });
        SetOrigin(x, y);
    }

    public void PopOrigin() {
        int[] o = origins_.Pop();
        originX_ = o[0];
        originY_ = o[1];
    }

    // ---- state the stand-in keeps no picture of ----
    public void SetColor(int color) {
    }

    public void SetColor(int r, int g, int b, int a = 255) {
    }

    public void FillRect(float x, float y, float w, float h) {
    }

    public void DrawRect(float x, float y, float w, float h) {
    }

    public void FillArc(float x, float y, float w, float h, int start, int arc) {
    }

    public void DrawLine(float x1, float y1, float x2, float y2, float width) {
    }

    public void SetClip(float x, float y, float w, float h) {
    }

    public void ClipRect(float x, float y, float w, float h) {
    }

    public void ClearClip() {
    }

    public void PushClip(float x, float y, float w, float h) {
    }

    public void PopClip() {
    }

    public void SetImageClip(float x, float y, float w, float h) {
    }

    public void PushImageClip(float x, float y, float w, float h) {
    }

    public void PopImageClip() {
    }

    public void ClearImageClip() {
    }

    public void SetRenderMode(int mode = 0, int src = 255, int dst = 0) {
    }

    public void PushRenderMode(int mode, int src, int dst) {
    }

    public void PopRenderMode() {
    }

    public void PushBlendMode(int mode, int color) {
    }

    public void PushBlendMode(int mode, int r, int g, int b, int a) {
    }

    public void PopBlendMode() {
    }

    public void SetFlipMode(int flip) {
    }

    public void PushMatrix(Matrix matrix) {
    }

    public void PopMatrix() {
    }

    public MeshManager GetMeshManager() {
        return meshManager_;
    }
}
}
