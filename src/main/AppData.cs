/*
 * Loads the static game data tables from a packed archive and then links them to one another.
 * LoadData(jar) reads the list of table file names and fills each list through the generic
 * LoadData, which picks the file by the element type's position in typeList and builds one record
 * per text line. After loading, it resets the sponsor of every ski and rally item, assigns
 * sponsors again from each sponsor's inventions, samples and provided items, and groups skis,
 * rally items and harvests under their owners. It then collects group customers from event move
 * scripts. The linking passes need the tables fully loaded first, and they skip the null gaps that
 * id-indexed tables can contain.
 */
using System;
using System.Collections.Generic;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using ext.util;

namespace main {
public partial class AppData : SaveRecorder {

    /// <summary>
    /// データの読み込み
    /// </summary>
    public void LoadData(JarInflater jar) {
		// scr.inf supplies the table file names, and the generic LoadData indexes it by the
		// element type's position in typeList, so both must list the types in the same order.
		String[] fileList = StringUtil.LoadStringArray(jar, "scr.inf", true);
		// Tables loaded with adjust=true (events, chip models, skis, billing) are indexed by
		// record id and may hold null slots, while the others keep file line order. Talk, news and
		// help records split fields on '|'; events and the tables that give no separator split on
		// tab.
		talkList_ = LoadData<Talk[]>(jar, fileList, false, "|");
		eventList_ = LoadData<EventData[]>(jar, fileList, true, "\t");
		newsList_ = LoadData<News[]>(jar, fileList, false, "|");
		evMessageList_ = LoadData<EvMessage[]>(jar, fileList);
		helpList_ = LoadData<Help[]>(jar, fileList, false, "|");
		fukidashiList_ = LoadData<BalloonData[]>(jar, fileList);
		hideArea_ = LoadData<HideArea[]>(jar, fileList);
		chipModelList_ = LoadData<ChipModel[]>(jar, fileList, true);
		nameList_ = LoadData<Name[]>(jar, fileList);
		wallList_ = LoadData<Wall[]>(jar, fileList);
		developChip_ = LoadData<DevelopChip[]>(jar, fileList);
		developArea_ = LoadData<DevelopArea[]>(jar, fileList);
		liftModelList_ = LoadData<LiftModel[]>(jar, fileList);
		customerList_ = LoadData<Customer[]>(jar, fileList);
		skiList_ = LoadData<Ski[]>(jar, fileList, true);
		trickList_ = LoadData<Trick[]>(jar, fileList);
		clerkList_ = LoadData<ClerkModel[]>(jar, fileList);
		raceChipList_ = LoadData<RaceChipModel[]>(jar, fileList);
		harvestList_ = LoadData<Harvest[]>(jar, fileList);
		inventionList_ = LoadData<Invention[]>(jar, fileList);
		advertList_ = LoadData<Advert[]>(jar, fileList);
		sponsorList_ = LoadData<Sponsor[]>(jar, fileList);
		rallyDataList_ = LoadData<RallyData[]>(jar, fileList);
		rallyEntryList_ = LoadData<RallyEntry[]>(jar, fileList);
		rallyItemList_ = LoadData<RallyItem[]>(jar, fileList);
		rallySkillList_ = LoadData<RallySkill[]>(jar, fileList);
		eventCharList_ = LoadData<EventChar[]>(jar, fileList);
        achieveList_ = LoadData<Achieve[]>(jar, fileList);
        foodList_ = LoadData<Food[]>(jar, fileList);
        buildComboList_ = LoadData<BuildCombo[]>(jar, fileList);
        rallyTrick_ = LoadData<RallyTrick[]>(jar, fileList);
        animalList_ = LoadData<AnimalModel[]>(jar, fileList);
        rankList_ = LoadData<Rank[]>(jar, fileList);
        wallDoorList_ = LoadData<WallDoor[]>(jar, fileList);
        pumpkinList_ = LoadData<Pumpkin[]>(jar, fileList);
        spotList_ = LoadData<Spot[]>(jar, fileList);
        rankingList_ = LoadData<Ranking[]>(jar, fileList);
		billingList_ = LoadData<Billing[]>(jar, fileList, true);
		hisyoList_ = LoadData<Hisyo[]>(jar, fileList);
		wairoTicket_ = LoadData<WairoTicket[]>(jar, fileList);

        // Every ski starts unsponsored at -1 before the sponsor passes below assign owners.
        // skiList_ is id-indexed, so empty slots are skipped.
        for (int i = 0; i < skiList_.Length; i++) {
            Ski s = skiList_[i];
            if (s == null) continue;
            s.sponsorID_ = -1;
        }
        // rallyItemList_ is loaded without adjust, so every slot holds a record and no null check
        // is made.
        for (int i = 0; i < rallyItemList_.Length; i++) {
            RallyItem r = rallyItemList_[i];
            r.sponsorID_ = -1;
        }
        // Each sponsor gets fresh ski and rally item lists, then marks the items it owns from its
        // inventions, samples and provided items. A later sponsor overwrites any sponsorID_ set by
        // an earlier one.
        for (int i = 0; i < sponsorList_.Length; i++) {
            Sponsor s = sponsorList_[i];
            s.skiList_ = new List<Ski>();
            s.rallyItem_ = new List<RallyItem>();
            for (int j = 0; j < s.invention_.Length; j++) {
                Invention inv;
                // Each invention_ entry keeps the invention index in its second element.
                inv = apdat_.inventionList_[s.invention_[j][1]];
                SetSponsorItem(s, inv);
            }
            //広告本体のスキー
            for (int j = 0; j < s.sample_.Length; j++) {
                int[] id = s.sample_[j];
                // In a sample entry, kind 0 lists ski ids from the second element onward, so {0,
                // 4, 7} marks skis 4 and 7. Kind 1 marks only the rally item named in the second
                // element.
                if (id[0] == 0) {
                    for (int k = 1; k < id.Length; k++) {
                        apdat_.skiList_[id[k]].sponsorID_ = s.id_;
                    }
                } else if (id[0] == 1) {
                    apdat_.rallyItemList_[id[1]].sponsorID_ = s.id_;
                }
            }
            //提供用
            for (int j = 0; j < s.rallyItems_.Length; j++) {
                // Provided items use only the second element as the target id: kind 0 means a ski
                // and kind 1 a rally item, and other kinds are ignored.
                int[] id = s.rallyItems_[j];
                if (id[0] == 0) { 
                    apdat_.skiList_[id[1]].sponsorID_ = s.id_;
                } else if (id[0] == 1) {
                    apdat_.rallyItemList_[id[1]].sponsorID_ = s.id_;
                }
            }
        }
        // GetContractSponsor is only called once all sponsorID_ values are final, and the sponsor
        // lists it appends to were created above.
        for (int i = 0; i < apdat_.skiList_.Length; i++) {
            Ski s = apdat_.skiList_[i];
            if (s == null) continue;
            Sponsor ss = s.GetContractSponsor();
            if (ss != null) {
                ss.skiList_.Add(s);
            }
        }
        for (int i = 0; i < apdat_.rallyItemList_.Length; i++) {
            RallyItem r = apdat_.rallyItemList_[i];
            Sponsor ss = r.GetContractSponsor();
            if (ss != null) {
                ss.rallyItem_.Add(r);
            }
        }
        // Every chip model needs its harvest list before the next pass appends to it.
        for (int i = 0; i < apdat_.chipModelList_.Length; i++) {
            ChipModel c = apdat_.chipModelList_[i];
            if (c == null) continue;
            c.productHarvest_ = new List<Harvest>();
        }
        for (int i = 0; i < apdat_.harvestList_.Length; i++) {
            Harvest h = apdat_.harvestList_[i];
            // A negative harvestChipID_ means no chip. Otherwise the value is used directly as an
            // array index, which relies on chipModelList_ being id-indexed.
            if (h.harvestChipID_ < 0) continue;
            apdat_.chipModelList_[h.harvestChipID_].productHarvest_.Add(h);
        }
        
        groupCustomer_ = new List<GroupCustomer>();

        // Scans every move script operation of every loaded event. Each operation whose first
        // element is 8 becomes a GroupCustomer built from that operation's array.
        for (int i = 0; i < eventList_.Length; i++) {
            if (eventList_[i] == null) continue;
            for (int j = 0; j < eventList_[i].moveScript_.Length; j++) {
                int[] op = eventList_[i].moveScript_[j];
                if (op[0] != 8) continue;
                groupCustomer_.Add(new GroupCustomer(op));
            }
        }
    }

    /// <summary>
    /// Marks the skis (get_ kind 3) and rally items (kind 5) that an invention yields as belonging
    /// to sponsor s, and leaves other kinds alone.
    /// </summary>
    private void SetSponsorItem(Sponsor s, Invention inv) {
        for (int i = 0; i < inv.get_.Length; i++) {
            int[] id = inv.get_[i];
            if (id[0] == 3) {
                apdat_.skiList_[id[1]].sponsorID_ = s.id_;
            } else if (id[0] == 5) {
                apdat_.rallyItemList_[id[1]].sponsorID_ = s.id_;
            }
        }
    }

    /// <summary>
    /// T must be an array type whose element type is a BaseData subtype listed in typeList.
    /// </summary>
    private T LoadData<T>(JarInflater jar, String[] fileList, bool adjust=false, String split="\t") {
        return (T)LoadData(jar, fileList, typeof(T), adjust, split);
    }

    private object LoadData(JarInflater jar, String[] fileList, Type aryType, bool adjust, String split) {
        // When the boot form exists, its load counter advances by one for each table loaded.
        if (frmBoot_ != null) frmBoot_.loadCnt_++;

        Type t = aryType.GetElementType();
        // If the element type is not in typeList, IndexOf returns -1 and the fileList lookup
        // throws.
        int fileIndex = Array.IndexOf(typeList, t);
        String[] strs = StringUtil.LoadStringArray(jar, fileList[fileIndex], true);
        Array list = Array.CreateInstance(t, strs.Length);
        int lastID = 0;
        for (int i = 0; i < strs.Length; i++) {
            // Each line becomes one record. Its fields are parsed, then NewGame and FindNewDelete
            // run in that order, and the highest id_ is kept for the adjust step.
            BaseData d = (BaseData)Activator.CreateInstance(t);
            d.DataLoad(new ext.util.StringArrayStream(strs[i], split));
            d.NewGame();
            d.FindNewDelete();
            if (lastID < d.id_) lastID = d.id_;
            list.SetValue(d, i);
        }
        // Without adjust, the array index is the line number, not the record id.
        if (!adjust) {
            return list;
        }
        // With adjust, the array is sized to the highest id plus one and each record is stored at
        // its own id, so ids 0, 2 and 5 give length 6 with nulls at 1, 3 and 4. With a duplicate
        // id the later line wins, and a negative id throws.
        lastID++;
        Array adjustList = Array.CreateInstance(t, lastID);
        for (int i = 0; i < list.Length; i++) {
            BaseData d = (BaseData)list.GetValue(i);
            adjustList.SetValue(d, d.id_);
        }
        return adjustList;
    }
    /// <summary>
    /// One shortcut icon: a sprite cell at u_, v_ taken from resCom_, plus a name drawn in one of
    /// the FONT_COLOR pairs.
    /// </summary>
    public class ShortCutIcon {
        public String name_;
        public int u_;
        public int v_;
        public int fontType_;
        /// <summary>
        /// Each row is a pair of colours drawn in order, shadow first and face second. fontType_
        /// selects the row, so only 0 and 1 are valid.
        /// </summary>
        public static int[][] FONT_COLOR = {
            new int[] { Graphics.GetColorOfRGB(113, 60, 29), Graphics.GetColorOfRGB(253, 253, 253) },
            new int[] { Graphics.GetColorOfRGB(0, 0, 0), Graphics.GetColorOfRGB(255, 255, 255) }
        };
        public const int FONT_TYPE_BROWN = 0;
        public const int FONT_TYPE_BLUE = 1;

        public ShortCutIcon(String name, int u, int v, int type) {
            name_ = name;
            u_ = u;
            v_ = v;
            fontType_ = type;
        }

        public void Draw(Graphics g, float x, float y) {
            Lib.DrawSebUV(g, apdat_.resCom_, 39, x, y, u_, v_, 0);
            int[] c = FONT_COLOR[fontType_];
            g.PushFont(9);
            // Draws the name twice, at (x+1, y+3) for i=0 and at (x, y+2) for i=1, so the second
            // colour sits one pixel up and left of the first.
            for (int i = 0; i < c.Length; i++) {
                g.SetColor(c[i]);
                g.DrawString(name_, x + 1 - i, y + 1 - i + 2, 2);
            }
            g.PopFont();
        }

    }

	/// <summary>
	/// frame and layer default to -1 when a caller leaves them out.
	/// </summary>
	public delegate void DrawSebFunc(Graphics g, float x, float y, int seb, int frame=-1, int layer=-1);
}
}
