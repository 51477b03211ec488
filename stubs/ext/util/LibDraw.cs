// Stands in for the framework's drawing helpers (ext.util.Lib, part 2). The renderer draws nothing
// and records strings and sprites (see kairo.unity.ui.Graphics), so each helper draws what it shows
// through it: numbers as their text, gauges, bars and boxes as their sprite sequence at the place
// given. The forms of DrawMater without a resource set use the common set (package record 1), got
// through the function the game registered with ThreadLoadResource.
using System;
using kairo.unity.ui;

namespace ext.util {
public static partial class Lib {
    /// <summary>DrawRotateImage's flip mode: turn the image.</summary>
    public const int FLIP_ROTATE = 4;
    /// <summary>The digit sequence of DrawCommaNum (the text is drawn instead).</summary>
    public static int DrawCommaNumSeb_;

    public static int GetColorOfRGB(int r, int g, int b) {
        return Graphics.GetColorOfRGB(r, g, b);
    }

    public static void SetAlpha(Graphics g, int alpha) {
        g.SetRenderMode(1, alpha, 255 - alpha);
    }

    public static void ClearAlpha(Graphics g) {
        g.SetRenderMode();
    }

    /// <summary>Puts the origin where a box of w x h is centred on the screen (240 x 240 when not given).</summary>
    public static void SetCenterOrigin(Graphics g, int w = 240, int h = 240) {
        surface.GameView view = surface.GameView.GetInstance();
        g.SetOrigin((view.GetGameWidth() - w) / 2, (view.GetGameHeight() - h) / 2);
    }

    /// <summary>Clips to the area and gives the part of it still shown {x, y, w, h}: the renderer keeps
    /// no clip region, so that is the whole area.</summary>
    public static int[] ClipArea(Graphics g, int x, int y, int w, int h) {
        g.ClipRect(x, y, w, h);
        return new int[] { x, y, w, h };
    }

    public static void ShowDialog(string text) {
        Dialog dialog = new Dialog(0, string.Empty);
        dialog.SetText(text);
        dialog.Show();
    }

    /// <summary>The frames of a sequence copied: [frame][layer] sprite arrays.</summary>
    public static int[][][] GetCopySeb(Seb seb) {
        int[][][] frames = new int[seb.GetMaxFrame()][][];
        for (int f = 0; f < frames.Length; f++) {
            int[][] sprites = seb.GetSprites(f);
            frames[f] = new int[sprites.Length][];
            for (int i = 0; i < sprites.Length; i++) frames[f][i] = (int[])sprites[i].Clone();
        }
        return frames;
    }

    // ---- numbers, drawn as text ----

    /// <summary>Draws the text at (x, y) by the anchor (2 centred, 4 right) and gives its box
    /// {x, y, w, h}, h being the font's size.</summary>
    static int[] DrawNumber(Graphics g, string text, float x, float y, int anchor) {
        g.DrawString(text, x, y, anchor);
        int w = g.StringWidth(text);
        int left = (int)x - (anchor == Graphics.RIGHT ? w : anchor == Graphics.HCENTER ? w / 2 : 0);
        return new int[] { left, (int)y, w, g.StringWidth("0") * 2 };
    }

    /// <summary>The number with thousands separators. The flags (0 or 1) do not change the text.</summary>
    public static void DrawCommaNum(Graphics g, long num, float x, float y, int anchor = 0, sbyte mlt = 0, sbyte flag2 = 0, sbyte flag3 = 0) {
        DrawNumber(g, CommaMoney(num), x, y, anchor);
    }

    /// <summary>An amount of money; type does not change the text.</summary>
    public static void DrawMoney(Graphics g, long money, float x, float y, int anchor, int type) {
        DrawNumber(g, CommaMoney(money), x, y, anchor);
    }

    /// <summary>The number with its sign, in the colour and digits given.</summary>
    public static void DrawSignNum(Graphics g, long num, float x, float y, int anchor, int color, int seb) {
        DrawNumber(g, (num < 0 ? "" : "+") + num, x, y, anchor);
    }

    /// <summary>The number in small digits, with "+" before a positive one when plus is set.</summary>
    public static void DrawMiniNum(Graphics g, long num, float x, float y, int anchor = 0, bool plus = false) {
        DrawNumber(g, (plus && num > 0 ? "+" : "") + num, x, y, anchor);
    }

    /// <summary>A number whose digits bounce by the table's offsets during an animation: drawn still.
    /// Gives its box {x, y, w, h}.</summary>
    public static int[] DrawNumAnime(Graphics g, long num, float x, float y, int anchor, int color, int digits, int[] table, int frame, int flag = 0) {
        return DrawNumber(g, CommaMoney(num), x, y, anchor);
    }

    // ---- sprites ----

    /// <summary>A gauge filled to ratio (0-100).</summary>
    public static void DrawMater(Graphics g, ResourceManager res, int seb, float x, float y, int ratio, int[] color = null) {
        res.DrawSeb(g, x, y, seb, 0);
    }

    public static void DrawMater(Graphics g, int seb, float x, float y, int ratio, int[] color = null) {
        DrawMater(g, ThreadLoadResource.Get(1), seb, x, y, ratio, color);
    }

    /// <summary>A bar stretched to width from the ends and middle of a sequence.</summary>
    public static void DrawWide(Graphics g, ResourceManager res, int seb, float x, float y, int width, int frame = -1, int option1 = 0, int option2 = 0) {
        res.DrawSeb(g, x, y, seb, frame);
    }

    /// <summary>A box of w x h from the corners, edges and middle of a sequence.</summary>
    public static void DrawRepeatBox(Graphics g, ResourceManager res, int seb, float x, float y, int w, int h) {
        res.DrawSeb(g, x, y, seb);
    }

    /// <summary>One cell (u, v) of a sequence's sheet of icons.</summary>
    public static void DrawSebUV(Graphics g, ResourceManager res, int seb, float x, float y, int u, int v, int frame, object option = null) {
        res.DrawSeb(g, x, y, seb, frame);
    }

    /// <summary>A sequence placed by its anchor (2: centred on x).</summary>
    public static void DrawAnchorSeb(Graphics g, ResourceManager res, float x, float y, int seb, int anchor) {
        if (anchor == Graphics.HCENTER) x -= res.seb[seb].GetBoundingRect()[2] / 2;
        res.DrawSeb(g, x, y, seb);
    }

    /// <summary>A sprite (see Seb) of an image, or of the set's image that the sprite names.</summary>
    public static void DrawSprite(Graphics g, Image img, int[] sprite, float x, float y, float scale = 1f) {
        g.DrawImage(img, x + sprite[6], y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
    }

    public static void DrawSprite(Graphics g, ResourceManager res, int[] sprite, float x, float y, float scale = 1f) {
        DrawSprite(g, res.img[sprite[1]], sprite, x, y, scale);
    }

    public static void DrawRotateImage(Graphics g, Image img, float x, float y, int u, int v, int w, int h, int flip, int degree) {
        g.DrawImage(img, x, y, u, v, w, h);
    }

    /// <summary>A shine passing over an image the caller drew: nothing to record.</summary>
    public static void DrawSlashShiningImg(Graphics g, Image img, float x, float y, int frame, float position) {
    }

    /// <summary>Calls draw with the place where an item of w x h sits centred in the box, scaled about that centre.</summary>
    public static void DrawScaleCenter(Graphics g, float x, float y, float boxW, float boxH, int w, int h, float scale, Action<float, float> draw) {
        float cx = x + boxW / 2;
        float cy = y + boxH / 2;
        g.PushMatrix(Matrix.Scale(scale, scale, cx, cy));
        draw(cx - w / 2, cy - h / 2);
        g.PopMatrix();
    }

    // ---- text and fills ----

    /// <summary>Text over several lines; size is the line height.</summary>
    public static void DrawString2(Graphics g, string text, float x, float y, int size, int anchor) {
        g.DrawString2(text, x, y, anchor);
    }

    /// <summary>A box: filled with color[1], framed with color[0].</summary>
    public static void DrawBox(Graphics g, float x, float y, float w, float h, int[] color) {
        g.SetColor(color[1]);
        g.FillRect(x, y, w, h);
        g.SetColor(color[0]);
        g.DrawRect(x, y, w, h);
    }

    /// <summary>The screen darkened by frame / max.</summary>
    public static void FillFade(Graphics g, int frame, int max) {
        surface.GameView view = surface.GameView.GetInstance();
        SetAlpha(g, 255 * frame / max);
        g.SetColor(0, 0, 0);
        g.FillRect(-g.GetOriginX(), -g.GetOriginY(), view.GetGameWidth(), view.GetGameHeight());
        ClearAlpha(g);
    }

    /// <summary>A rectangle shading from top to bottom, drawn as its two halves.</summary>
    public static void FillGradationRectV(Graphics g, float x, float y, float w, float h, int top, int bottom, int step) {
        g.SetColor(top);
        g.FillRect(x, y, w, h / 2);
        g.SetColor(bottom);
        g.FillRect(x, y + h / 2, w, h - h / 2);
    }
}
}
