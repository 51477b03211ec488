// Stands in for the framework's sprite sequence (kairo.unity.ui.Seb): frames of layered sprites.
// A sprite is int[12]: [1] image index, [2] u, [3] v, [4] width, [5] height, [6] x offset,
// [7] y offset, [8] flip x, [9] flip y, [10] flash flag, [11] flash colour. The package holds no
// art, so a sequence is blank: one frame of LAYERS blank 16x16 sprites (as many layers as any
// caller reads), which is also the answer for any frame asked; or it holds the frames that its
// set's sprite table gives (see ResourceManager), a frame past the last read as frame % count.
// Drawing records the sprite as resource/seb/frame and its position.
namespace kairo.unity.ui {
public class Seb {
    internal const int SIZE = 16;
    const int LAYERS = 9;
    readonly ResourceManager manager_;
    readonly int index_;
    readonly int[][][] frames_;

    internal Seb(ResourceManager manager, int index, int[][][] frames) {
        manager_ = manager;
        index_ = index;
        if (frames == null) {
            frames = new int[][][] { new int[LAYERS][] };
            for (int i = 0; i < LAYERS; i++) frames[0][i] = new int[] { 0, 0, 0, 0, SIZE, SIZE, 0, 0, 0, 0, 0, 0 };
        }
        frames_ = frames;
    }

    public ResourceManager GetManager() {
        return manager_;
    }

    public int GetMaxFrame() {
        return frames_.Length;
    }

    public int GetCurFrame() {
        return 0;
    }

    /// <summary>Steps the animation one frame; one frame wraps to itself.</summary>
    public void Frame() {
    }

    public int GetLayersNum() {
        return frames_[0].Length;
    }

    public int[][] GetSprites(int frame) {
        return frames_[frame % frames_.Length];
    }

    public int[] GetSprite(int frame, int layer = 0) {
        return GetSprites(frame)[layer];
    }

    public int[] GetBoundingRect() {
        return new int[] { 0, 0, SIZE, SIZE };
    }

    public short[] GetBoundingRect(int frame) {
        return new short[] { 0, 0, SIZE, SIZE };
    }

    public bool IsFlipHorizontal() {
        return false;
    }

    /// <summary>Draws a frame (-1: the current one).</summary>
    public void Draw(Graphics g, float x, float y, Image[] img, int frame) {
        DrawFrame(g, x, y, img, frame, -1);
    }

    /// <summary>Draws one layer of a frame, or all layers (-1); frame -1 is the current one.</summary>
    public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame, int layer) {
        g.RecordSprite(manager_.id_, index_, frame < 0 ? GetCurFrame() : frame, x, y);
    }
}
}
