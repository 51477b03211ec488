// Stands in for the framework's level holder (ext.ui.LvupObject): a level worked out from the total
// experience gained. LvExp(lv) is the total experience at which level lv is reached (so level 0 at
// no experience), LvMax() the highest level.
using java.io;
using kairo.unity.util;

namespace ext.ui {
public class LvupObject {
    public delegate int LvMax();
    public delegate long LvExp(int lv);

    public int lv_;
    public LvMax lvMax_;
    LvExp lvExp_;
    long exp_;

    public void SetLvMax(LvMax lvMax) {
        lvMax_ = lvMax;
    }

    public void SetLvExp(LvExp lvExp) {
        lvExp_ = lvExp;
    }

    public bool IsLvMax() {
        return lv_ >= lvMax_();
    }

    /// <summary>Adds experience and returns the levels gained.</summary>
    public int AddExp(long exp) {
        exp_ += exp;
        int old = lv_;
        lv_ = System.Math.Max(lv_, GetExpLv());
        return lv_ - old;
    }

    /// <summary>The level that the experience gained reaches.</summary>
    public int GetExpLv() {
        int lv = 0;
        while (lv < lvMax_() && exp_ >= lvExp_(lv + 1)) lv++;
        return lv;
    }

    /// <summary>The experience still needed for the next level.</summary>
    public int GetNextExp() {
        return IsLvMax() ? 0 : (int)(lvExp_(lv_ + 1) - exp_);
    }

    /// <summary>How far the experience is from this level to the next, in percent (100 at the top).</summary>
    public int GetNextExpRatio() {
        if (IsLvMax()) return 100;
        long from = lvExp_(lv_);
        return (int)((exp_ - from) * 100 / (lvExp_(lv_ + 1) - from));
    }

    public void Save(OutputStream os) {
        StreamUtil.WriteInt(os, lv_);
        StreamUtil.WriteLong(os, exp_);
    }

    public void Load(InputStream ism) {
        lv_ = StreamUtil.ReadInt(ism);
        exp_ = StreamUtil.ReadLong(ism);
    }
}
}
