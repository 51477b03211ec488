// Stands in for the framework's scrolling list (ext.ui.ScrollList): a list shown showMax_ items at a
// time in div_ columns of items itemWidth x itemHeight, with a selection that the up and down keys
// move by a row and the left and right keys by a column. The first item shown (scrollValue_, a row
// start) follows the selection; camY_ is that scroll in pixels. SetList fills the list once, when
// the list is made. DrawList calls the form's DrawItem for each item shown, which draws it and
// returns its size {w, h} (the last two numbers of what it returns; null: the area's width and the
// list's item height). Each item shown is a touch
// area that clicks the list's touch key; the next Update reads where the touch was: on an item it
// selects it, on the selected item it presses the decide key. A drag that starts on an item
// scrolls the list by whole rows and takes the selection along into the rows shown; the areas
// DrawList adds are all the drag area there is, so AddTouchSlipScroll adds nothing.
using System.Collections;
using kairo.unity.ui;
using surface;

namespace ext.ui {
public class ScrollList {
    public delegate int[] DrawItem(Graphics g, int x, int y, object obj, bool select, int index, int touchType, int touchValue);
    public delegate IList SetList();

    const int KEY_UP = 1 << 17;
    const int KEY_DOWN = 1 << 19;
    const int TOUCH_KEY = 23; // a key bit nothing else uses (21 and 22 are the soft keys)

    public IList list_;
    public int select_;
    public int scrollValue_;
    public float camY_;
    public int showMax_;
    public int div_;
    /// <summary>The keys that moved the list in the last Update: up, down, left, right.</summary>
    public bool[] slipScrollControlKeyState_ = new bool[4];
    readonly int itemHeight_;
    readonly int itemWidth_;
    /// <summary>The items drawn last: {index, x, y, w, h} on the screen.</summary>
    readonly System.Collections.Generic.List<int[]> drawn_ = new System.Collections.Generic.List<int[]>();
    /// <summary>The touch y a drag on this list has been followed to, or -1.</summary>
    int dragY_ = -1;

    public ScrollList(IList list, int showMax, int itemHeight, int div = 1, int itemWidth = 0) {
        list_ = list;
        showMax_ = showMax;
        itemHeight_ = itemHeight;
        div_ = div;
        itemWidth_ = itemWidth;
    }

    public ScrollList(SetList setList, int showMax, int itemHeight, int div = 1, int itemWidth = 0)
        : this(setList(), showMax, itemHeight, div, itemWidth) {
    }

    int Rows() {
        return System.Math.Max(1, showMax_ / div_);
    }

    public object GetSelectItem(int index) {
        return 0 <= index && index < list_.Count ? list_[index] : null;
    }

    public T GetSelectItem<T>() {
        return GetSelectItem(select_) is T item ? item : default(T);
    }

    /// <summary>Moves the selection by the keys or a touch and keeps it in view.</summary>
    public void Update() {
        Canvas canvas = Canvas.GetInstance();
        if (canvas.CheckKeyPulse(1 << TOUCH_KEY)) Touch(canvas);
        bool[] keys = slipScrollControlKeyState_;
        keys[0] = canvas.CheckKeyRepeat(KEY_UP);
        keys[1] = canvas.CheckKeyRepeat(KEY_DOWN);
        keys[2] = canvas.CheckKeyRepeat(AppCanvas.KEY_LEFT);
        keys[3] = canvas.CheckKeyRepeat(AppCanvas.KEY_RIGHT);
        int select = select_;
        if (keys[0]) select -= div_;
        if (keys[1]) select += div_;
        if (keys[2] && select % div_ != 0) select--;
        if (keys[3] && select % div_ != div_ - 1) select++;
        if (0 <= select && select < list_.Count) select_ = select;
        Drag();
        ResetCamera();
    }

    /// <summary>Follows a touch held since it was pressed on one of this list's items.</summary>
    void Drag() {
        GameView view = GameView.GetInstance();
        if (!view.CheckFirstTouch(TOUCH_KEY) || dragY_ < 0 && Hit(view) < 0) {
            dragY_ = -1;
            return;
        }
        if (dragY_ < 0) dragY_ = view.lastTouchY;
        int rows = (dragY_ - view.lastTouchY) / itemHeight_;
        if (rows == 0) return;
        dragY_ -= rows * itemHeight_;
        ScrollTo(scrollValue_ / div_ + rows);
        select_ = System.Math.Max(scrollValue_ + select_ % div_, System.Math.Min(select_, scrollValue_ + (Rows() - 1) * div_ + select_ % div_));
    }

    /// <summary>The item drawn under the last touch, or -1.</summary>
    int Hit(GameView view) {
        foreach (int[] r in drawn_) {
            if (r[1] <= view.lastTouchX && view.lastTouchX < r[1] + r[3] && r[2] <= view.lastTouchY && view.lastTouchY < r[2] + r[4]) return r[0];
        }
        return -1;
    }

    void Touch(Canvas canvas) {
        int hit = Hit(GameView.GetInstance());
        if (hit < 0) return;
        if (hit == select_) canvas.KeyClick(AppCanvas.KEY_FIRE);
        select_ = hit;
    }

    /// <summary>Puts the selection in range and scrolls so that its row is shown.</summary>
    public void ResetCamera() {
        select_ = System.Math.Max(0, System.Math.Min(select_, list_.Count - 1));
        int row = select_ / div_;
        int first = scrollValue_ / div_;
        if (row < first) first = row;
        if (first + Rows() <= row) first = row - Rows() + 1;
        ScrollTo(first);
    }

    public void ForceUpdateSlipScroll() {
        ResetCamera();
    }

    void ScrollTo(int row) {
        int last = System.Math.Max(0, (list_.Count + div_ - 1) / div_ - Rows());
        row = System.Math.Max(0, System.Math.Min(row, last));
        scrollValue_ = row * div_;
        camY_ = row * itemHeight_;
    }

    /// <summary>
    /// Draws the items shown from (x, y), clipped to the area. With touch, each item is a touch area.
    /// flag1 and flag2 change nothing here.
    /// </summary>
    public void DrawList(Graphics g, int x, int y, int areaX, int areaY, int areaW, int areaH, DrawItem draw, bool flag1 = false, bool flag2 = false, bool touch = true) {
        drawn_.Clear();
        g.PushClip(areaX, areaY, areaW, areaH);
        for (int i = scrollValue_; i < list_.Count && i < scrollValue_ + showMax_; i++) {
            int ix = x + (i - scrollValue_) % div_ * itemWidth_;
            int iy = y + (i - scrollValue_) / div_ * itemHeight_;
            int[] size = draw(g, ix, iy, list_[i], i == select_, i, -1, -1);
            int w = size != null ? size[size.Length - 2] : areaW, h = size != null ? size[size.Length - 1] : itemHeight_;
            if (!touch) continue;
            GameView.AddTouch(g, TOUCH_KEY, ix, iy, w, h, TOUCH_KEY);
            drawn_.Add(new int[] { i, g.GetOriginX() + ix, g.GetOriginY() + iy, w, h });
        }
        g.PopClip();
    }

    /// <summary>A bar of height h whose thumb shows the part of the list on screen.</summary>
    public void DrawScrollBar(Graphics g, int x, int y, int h, bool flag1, bool flag2 = true) {
        int rows = System.Math.Max(Rows(), (list_.Count + div_ - 1) / div_);
        g.SetColor(91, 138, 204);
        g.FillRect(x, y, 4, h);
        g.SetColor(255, 255, 255);
        g.FillRect(x, y + h * (scrollValue_ / div_) / rows, 4, h * Rows() / rows);
    }

    /// <summary>An area whose drags scroll the list: the items DrawList adds are that area here.</summary>
    public void AddTouchSlipScroll(Graphics g, int x, int y, int w, int h, int itemHeight, int count, int shown, int div) {
    }

    /// <summary>A touch area inside the list that hands its value to the form. The flag is true at every call.</summary>
    public void AddTouchSlipClick(Graphics g, int x, int y, int w, int h, int value, bool flag) {
        GameView.AddTouch(g, 0, x, y, w, h, value);
    }
}
}
