// Stands in for the framework's offscreen buffer (kairo.unity.graphics.Offscreen). Nothing is
// drawn, so the buffer keeps no picture: when its Image is drawn, the offscreen runs its render
// method once that frame, recording into the frame that draws it; RenderStatics runs the statics
// method the same way.
using kairo.unity.ui;

namespace kairo.unity.graphics {
public class Offscreen {
    public delegate bool RenderMethod(Graphics g, Offscreen offscreen);
    public delegate void LayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode);

    readonly RenderMethod render_;
    readonly RenderMethod statics_;
    Graphics drawing_;
    object lastFrame_;

    public Image Image { get; }

    Offscreen(RenderMethod render, RenderMethod statics, LayoutMethod layout) {
        render_ = render;
        statics_ = statics;
        int width, height;
        Image.Format format;
        Image.Filter filter;
        layout(out width, out height, out format, out filter);
        Image = new Image(width, height, this);
    }

    public static Offscreen CreateOffscreen(RenderMethod render, RenderMethod statics, LayoutMethod layout, int mode) {
        return new Offscreen(render, statics, layout);
    }

    internal void Draw(Graphics g) {
        if (lastFrame_ == g.items_) return;
        lastFrame_ = g.items_;
        drawing_ = new Graphics(g.items_);
        render_(drawing_, this);
        drawing_ = null;
    }

    public void RenderStatics() {
        statics_(drawing_ ?? new Graphics(new System.Collections.Generic.List<string>()), this);
    }

    public void SetStaticsTransform(float x, float y, float z, float scaleX, float scaleY) {
    }

    public void Dispose() {
    }
}
}
