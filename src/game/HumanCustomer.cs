/*
 * Holds the per-guest state of a visitor or instructor and the helpers that read and change it.
 * The state covers vitals (physical, hunger, water and a throbbing value), rented equipment and
 * its effect on stats, the building, bed room and locker slots the guest has claimed, lift queue
 * membership, a hiking target and experience or kirameki gains. Most movement is not done
 * directly: methods such as GoBuild, ReturnHiking and ForceGoHome queue commands through the
 * AddCommand helpers. The building helpers register the guest in a building's visitHuman_,
 * bedRoomBag_ and locker_ arrays by index, and the Clear methods undo those entries. Because of
 * this, coordinates and indexes must be cleared through those methods and not just overwritten.
 */
using System;
using System.Collections.Generic;
using kairo;
using kairo.unity;
using kairo.unity.graph;

using ext;
using ext.util;

using UnityEngine;

using Random = UnityEngine.Random;
using Transform = UnityEngine.Transform;

using data;

using game.map;

namespace game
{
public partial class HumanCustomer : HumanBase
{
    /// <summary>
    /// Values for type_. The constructor passes one of them to Init, and TYPE_CUSTOMER is the
    /// default.
    /// </summary>
    public const int TYPE_CUSTOMER = 0;
    public const int TYPE_INSTRUCTOR = 1;

    /// <summary>
    /// Scale from the model's param 0 to maximum physical strength, so a param 0 of 4 gives a
    /// GetPhysicalMax of 1000.
    /// </summary>
    public const int PHYSICAL_MUL = 250;
    const float MAX_SPEED = 6.0f;
    
    /// <summary>
    /// Each locker step is a separate bit. ReturnHiking passes LOCKER_RUCK_OUT through
    /// AddCommandGoSkiPreparationBuild.
    /// </summary>
    const int LOCKER_BAG_IN = 1;
    const int LOCKER_DRESS = 2;
    const int LOCKER_TAKE_OFF = 4;
    const int LOCKER_BAG_OUT = 8;
    const int LOCKER_RUCK_EQUIP = 16;
    const int LOCKER_RUCK_OUT = 32;

    /// <summary>
    /// Argument values for ForceGoHome. CONGESTION also bumps the player's congestion counter, and
    /// ForceGoHome handles -1 as a separate case.
    /// </summary>
    const int GO_HOME_TYPE_NORMAL = 0;
    const int GO_HOME_TYPE_CONGESTION = 1;

    /// <summary>
    /// Values for liftState_. ClearLiftState puts the field back to LIFT_STATE_NONE.
    /// </summary>
    public const int LIFT_STATE_NONE = 0;
    public const int LIFT_STATE_QUEUE = 1;
    public const int LIFT_STATE_RIDE_WAIT = 2;
    public const int LIFT_STATE_RIDE = 3;

    public const int STATE_NORMAL = 0;
    public const int STATE_PLAY_SKI = 1;
    
    const int CONGESTION_COUNT = 1000;

    public const int EXP_DIV = 100;

    /// <summary>
    /// Script command ids kept as the first element of a script entry. For example,
    /// ArriveVisitQueue tests an instructor's first script against SCR_INSTRUCTOR_WAIT.
    /// </summary>
    public const int SCR_LIFTS_QUEUE = 100;         // リフトキュー
    public const int SCR_LIFT_STATE = 101;          // リフトの走行
    public const int SCR_GET_OFF_LIFT = 102;        // 降車ライド
    public const int SCR_SKI_START = 103;           // 滑りスタート
    public const int SCR_SKI_TRICK = 104;           // スキートリック
    public const int SCR_PLAY_SKI_PREPARATION = 106;        // 滑走準備
    public const int SCR_GO_SKI_PREPARATION_BUILD = 107;    // ビルに集団移動
    public const int SCR_VISIT_BUILD_QUEUE = 108;           // ビルに入る待ち
    public const int SCR_VISIT_BUILD = 109;         // ビル内移動
    public const int SCR_CHECK_IN = 110;            // ロッカー+ロッカー上昇移動
    public const int SCR_TAKE_OFF = 111;            // ロッカー+ロッカー下降移動
    public const int SCR_IN_WATER = 112;            // 滑走準備+滑走終了+滑走終了切り替え
    public const int SCR_GO_LOBBY = 113;            // 滑り終了後ロビーに戻る (強制帰宅)
    public const int SCR_SUB_SCRIPT = 114;
    public const int SCR_TAKE_OFF_WEAR = 115;       // 滑走終了+滑走終了切り替え
    public const int SCR_GO_BUILD = 116;            // ビルに移動
    public const int SCR_LIFT_RIDE = 117;   // reserve | ticketでリフト乗車 通常リフトも課金リフトも対応させる
    public const int SCR_VISITING = 118;            // ビルに滞在
    public const int SCR_ADD_INTEREST = 119;        // ビル滞在良かったか判定
    public const int SCR_GET_EXP = 120;             // 経験値取得
    public const int SCR_SKI_END = 121;             // 滑走終了
    public const int SCR_INSTRUCTOR_WAIT = 122;     // インストラクターの指示待ち
    public const int SCR_EQUIP_DRESS = 123;         // ロッカー+ロッカー上昇移動+装着
    public const int SCR_SCHOOL_MEETING = 124;      // スクールジョイン先読み
    public const int SCR_SCHOOL_WAIT = 125;         // スクールジョイン受付
    public const int SCR_BREAK = 126;               // 一時退場
    public const int SCR_HIKING_PREPARATION = 127;  // ハイキング準備
    public const int SCR_GO_HIKING_WAIT = 128;      // ハイキング集合地点移動
    public const int SCR_LETS_HIKING = 129;         // ハイキング開始
    public const int SCR_GET_CUSTOMER_HARVEST = 130;  // 顧客の採取開始
    public const int SCR_EQUIP_RUCK = 131;          // ロッカー+ロッカー上昇移動+リュックにギア


    public const int LIFTS_QUEUE_STEP = 1;

    public int hikingCount_ = 0;

    /// <summary>
    /// Chooses how GetHikingChip checks the target. With 0 the chip needs a develop_ entry, and
    /// otherwise it needs a Building whose model id equals hikingModelID_.
    /// </summary>
    public sbyte hikingDevelop_ = 1; // 0なら開拓地 1ならチップ
    public int hikingModelID_ = -1; // 開拓地idかチップid
    public int hikingAx_ = -1;
    public int hikingAy_ = -1;
    public List<int> hikingGetHarvest_ = new List<int>();
    public sbyte equipRuck_ = 1;

    public List<int[]> passingPiste_ = new List<int[]>();
    int kiramekiFrame_ = -1;
    int kiramekiGetFrame_ = -1;
    List<int[]> splash_ = new List<int[]>();

    int playSkiCount_ = 2;

    const int BED_ROOM_CHECKIN = 0;
    const int BED_ROOM_SLEEP = 1;
    const int BED_ROOM_GO_HOME = 2;

    const int SUB_SCRIPT_RETURN = 0;
    const int SUB_SCRIPT_CONTINUE = 1;
    const int SUB_SCRIPT_END = 2;

    public int type_ = TYPE_CUSTOMER;

    /// <summary>
    /// Per-parameter cache used by GetParam. A negative entry means the value must be recomputed,
    /// and Init marks the first three entries that way.
    /// </summary>
    public int[] paramCache_ = new int[Ski.PARAM_LIST.Length];

    public List<HumanCustomer> group_;
    public Building school_;
    public bool playSkiInterest_ = false;


    /// <summary>
    /// One slot per ski equipment type. A value of -1 means the slot is empty, and any other value
    /// indexes apdat_.skiList_.
    /// </summary>
    public int[] equip_ = new int[Ski.TYPE_LIST.Length];

    public int futonColor_;


    /// <summary>
    /// Equipment only changes stats (GetParam, GetColdGuard, GetStyle) while this value is 0.
    /// </summary>
    public sbyte wearEquip_ = 1;  // 装備 0なら着衣 1なら脱衣
    public sbyte nudeFlag_ = 1;  // ヌードになってるかどうか 0なら着衣中 1なら脱衣中

    public sbyte inWater_ = 1; // 水にいる状態か 0なら沈んでる 1なら水の上


    public int bedRoomInterest_;
    public int sleepCount_ = 0;

    /// <summary>
    /// Set to -1 when the guest has no bag. ClearBedRoom hands the bag back from the room or
    /// locker.
    /// </summary>
    public int bag_ = -1; // バッグチップのバリエーションID

    public List<int> food_ = new List<int>(); // 所有しているフードチップ id
    public List<int> goods_ = new List<int>(); // 所有しているグッズチップ id

    /// <summary>
    /// These fields, together with visitBuildIndex_, identify the building being visited.
    /// GetVisitBuildChip checks them, and ClearVisitBuild resets every one of them to -1.
    /// </summary>
    public int buildID_ = -1;
    public int buildAx_ = -1;
    public int buildAy_ = -1;
    public int buildQueueIndex_ = -1;
    public int buildQueueDir_ = -1; // ビル内移動で向く方向
    public int visitBuildIndex_ = -1;
    public int visitMonth_;
    public List<int[]> visitBuildHistory_ = new List<int[]>(); // 訪れた建設のID


    /// <summary>
    /// The claimed bed room or locker. GetBaseChip resolves these fields, and roomBedIndex_ is the
    /// slot in the building's per-bed arrays.
    /// </summary>
    public int roomID_ = -1;
    public int roomAx_ = -1;
    public int roomAy_ = -1;
    public int roomBedIndex_ = -1;


    public List<FootPrints> footprints_ = new List<FootPrints>();

    public List<TrickNode> skiNode_ = new List<TrickNode>();

    public int skiAngle_  = 0;
    public float skiSpeed_ = 0.0f;

    public List<int[]> trickEndChip_ = new List<int[]>(); // int[] {ax, ay}
    public float turnStartSpeed_ = 0.0f;


    public ExpMulObj expMulObj_;

    JumpEvent jumpEvent_;
    public List<LiftInfo> liftInfo_ = new List<LiftInfo>();
    public bool liftRideSpeed_;
    public int liftQueueIndex_ = -1;
    public int liftState_ = LIFT_STATE_NONE;

    Food currentFood_;


    /// <summary>
    /// Extra script entries. BuildMoveCancel empties them, but ForceGoHome leaves them in place.
    /// </summary>
    public CacheArray<int[]> subScript_ = new CacheArray<int[]>();

    int coldDamage_ = 0;
    int coldHeight_ = 0;
    int coldGuard_ = 0;
    
    int equipFrame_ = 0;

    int kiramekiTest_ = 0;
    int pokoExpTest_ = 0;
    int damageTest_ = 0;

    public Exception exception_;

    public int physical_;
    public int money_;
    public int hungry_;
    public int water_;
    public int throbbing_;
    
    public int modelID_;
    public sbyte rentalSeasonWinter_ = 1;
    public int groupID_ = -1;
    public bool lodging_;
    public bool reserve_;
    public bool ticket_;


    int[] buildEndPos_;

    static int[] getQueuePositionTmp_ = new int[2];

    public static int[][] VISIT_QUEUE_OFFSET = new int[][]{
        new int[]{0, -1},
    };

    public static int[][] HIKING_AREA = new int[][] {
        new int[]{ -2, 0 }, new int[]{ -1, 0 }, new int[]{ 0, 0 }, new int[]{ 0, -1 }, new int[]{ 0, -2 }
    };

    static int[] GetSkiTrickExpTmp_ = new int[3];

    static int[] PLAY_SKI_WALK_SEB = new int[] { 112, 115, 114, 113 };
    static int[] PLAY_BORD_WALK_SEB = new int[] { 223, 226, 225, 224 };
    static int[] PLAY_SLED_WALK_SEB = new int[] { 319, 322, 321, 320 };

    List<int[]> chipTrickNode_;
    public List<int[]> debugTrickCells_;

    public static int[][] PISTE_SEARCH = new int[][]{
        new int[]{-1, 1},
        new int[]{0, 1},
        new int[]{1, 1},
        new int[]{1, 0},
        new int[]{1, -1},
    };

    /// <summary>
    /// Does not call Init, so the model id, stats and cache stay at their field defaults.
    /// </summary>
    public HumanCustomer()
    {
    }

    public HumanCustomer(Customer customer, int type = TYPE_CUSTOMER)
    {
        Init(customer, type);
    }

    /// <summary>
    /// Puts back the same defaults as the field initializers. Assigning a new harvest list, instead
    /// of clearing the old one, leaves any earlier reference to the old list untouched.
    /// </summary>
    public void ClearHiking()
    {
        hikingDevelop_ = 1;
        hikingModelID_ = -1;
        hikingAx_ = -1;
        hikingAy_ = -1;
        hikingGetHarvest_ = new List<int>();
    }


    /// <summary>
    /// Returns the hiking target chip only while it still matches the target. It returns null if
    /// the coordinates are off the map, the cell is empty, the develop area is gone, or the
    /// building has been replaced by a different model.
    /// </summary>
    public MapChip GetHikingChip()
    {
        if (!Lib.CheckLength(map_.mapchips_, hikingAx_, hikingAy_))
            return null;
        var val = map_.mapchips_[hikingAy_][hikingAx_];
        if (val == null)
            return null;

        if (hikingDevelop_ == 0)
        {
            if (val.develop_ == null)
                return null;
        }
        else
        {
            if (val.building_ == null || !(val.building_ is Building))
                return null;
            if (val.building_.GetModel().id_ != hikingModelID_)
                return null;
        }

        return val;
    }

    /// <summary>
    /// Builds {id, ratio} pairs for the target. A develop area reads the drop table for the current
    /// season, and a chip reads its productHarvest_ entries. The list is empty when GetHikingChip
    /// finds no valid target.
    /// </summary>
    public List<int[]> GetHikingInfo()
    {
        var uChip = GetHikingChip();
        var ret = new List<int[]>();
        if (uChip == null)
            return ret;

        if (hikingDevelop_ == 0)
        {
            var dModel = apdat_.developArea_[hikingModelID_];
            var drop = dModel.customer_[apdat_.GetSeason()];
            for (var i = 0; i < drop.Length; i++)
                ret.Add(new int[] { drop[i][0], drop[i][1] });
        }
        else
        {
            var cModel = apdat_.chipModelList_[hikingModelID_];
            for (var i = 0; i < cModel.productHarvest_.Count; i++)
            {
                var har = cModel.productHarvest_[i];
                ret.Add(new int[] { har.id_, har.GetHikingRatio() });
            }
        }

        return ret;
    }

    /// <summary>
    /// Queues the way back from a hike. The guest first steps to a neighbour cell (direction 1,
    /// then 2), walks to the nearest entrance, starts the harvest and then goes to the hotel locker
    /// to unload the rucksack. The commands run in the order they are queued.
    /// </summary>
    void ReturnHiking()
    {
        // 最初のtargetの場所のそばに移動
        int[] roundOrder = new int[] { 1, 2 };
        var underChip = GetUnderChip();
        if(underChip != null)
        {
            MapChip near = null;
            for(int i = 0; i < roundOrder.Length; i++)
            {
                int ax = underChip.ax_ + Lib.DIR_LIST[roundOrder[i]][0];
                int ay = underChip.ay_ + Lib.DIR_LIST[roundOrder[i]][1];


                var val = map_.GetMapChip(ax, ay);

                if (val == null)
                    continue;

                // Index (d + 2) % 4 is the opposite direction, so 1 checks 3 and 2 checks 0. A
                // negative cost on the neighbour's route back toward the guest's cell excludes
                // that neighbour.
                if (val.neighborRouteCost_[1][(roundOrder[i] + 2) % 4] < 0)
                    continue;

                near = val;
                break;
            }

            if(near != null)
                AddCommandMove(map_.GetCellCenter(near.ax_, near.ay_));
        }

        AddCommandMoveRoute(map_.GetNearEntrance(x_, y_, true));

        AddCommandGetCustomerHarvest();

        // 準備解除
        AddCommandGoSkiPreparationBuild(ChipModel.HOTEL_LOCKER, LOCKER_RUCK_OUT);
    }

    /// <summary>
    /// Adds to experience entry scr[scrType], scaled by elevation: mul is 1 + 2 × rank, so at rank
    /// 1 an add of 10 becomes 30. A lost gain sets the entry to 100 instead. Nothing happens for
    /// instructors, whose school_ is set.
    /// </summary>
    void AddExpMul(int[] scr, int scrType, int add, bool lost = false)
    {
        if (school_ != null)
            return;

        var elevationRank = map_.GetElevationRank(y_);

        float mul = 1f + elevationRank / 0.5f;

        add = (int)(add * mul);

        // When the entry is already 100 or less there is no drop to show, so no ExpMulObj is
        // recorded. Otherwise old and new values are kept for display.
        if (lost && scr[scrType] <= 100)
        {
            expMulObj_ = null;
        }
        else
        {
            expMulObj_ = new ExpMulObj();
            expMulObj_.oldValue_ = scr[scrType];
            expMulObj_.value_ = scr[scrType] + add;
            expMulObj_.lost_ = lost;
        }

        if (lost)
        {
            scr[scrType] = 100;
        }
        else
            scr[scrType] += add;
    }

    /// <summary>
    /// Raises the model's kirameki. kiramekiFrame_ restarts each time a multiple of 500 is crossed,
    /// so 480 + 30 = 510 triggers it. Reaching GetKiramekiMax sets kirameki to zero and gives the
    /// player one research point. Nothing happens for instructors.
    /// </summary>
    void AddKirameki(int value)
    {
        if (school_ != null)
            return;

        var model = GetModel();

        var bef = model.kirameki_ / 500;
        var aft = (model.kirameki_ + value) / 500;

        if (bef < aft)
            kiramekiFrame_ = 0;

        model.kirameki_ += value;

        if (model.GetKiramekiMax() <= model.kirameki_)
        {
            model.kirameki_ = 0;
            apdat_.player_.AddResearchPoint(1);
            kiramekiGetFrame_ = 0;
        }
    }


    /// <summary>
    /// Buckets the model's params 0 and 1, without equipment, against 600 using Lib.GetRatio. A
    /// ratio of 80 or more gives level 3, 50 or more gives 2, 25 or more gives 1, and anything
    /// lower gives 0. For example, a ratio of 60 gives level 2.
    /// </summary>
    public int GetClassLevel()
    {
        var model = GetModel();
        var sum = model.GetParam(1) + model.GetParam(0);
        var ratio = Lib.GetRatio(sum, 600);
        var ret = 0;
        if (80 <= ratio)
            ret = 3;
        else if (50 <= ratio)
            ret = 2;
        else if (25 <= ratio)
            ret = 1;
        return ret;
    }

    /// <summary>
    /// True as soon as any equipment slot holds an item.
    /// </summary>
    public bool IsEquipRental()
    {
        for (var i = 0; i < equip_.Length; i++)
            if (equip_[i] != -1)
                return true;
        return false;
    }

    public bool IsSchoolPlay()
    {
        return school_ != null || IsStudent();
    }

    /// <summary>
    /// A guest is a student when the building they are visiting has an instructor assigned.
    /// </summary>
    public bool IsStudent()
    {
        return GetInstructor() != null;
    }

    public HumanCustomer GetInstructor()
    {
        var vChip = GetVisitBuildChip();
        if (vChip == null)
            return null;
        // The direct cast holds because GetActChip only returns chips whose building_ is a
        // Building.
        var vBuild = (Building)vChip.building_;
        return vBuild.instructor_;
    }

    /// <summary>
    /// Ranges from 0 to 2, adding one for each footprint side of the school model that is longer
    /// than 1; a 2×1 school gives 1. Instructors use their own school_, and students use their
    /// instructor's school.
    /// </summary>
    public int GetInstructorLv()
    {
        ChipModel model = null;
        if (school_ != null)
        {
            model = school_.GetModel();
        }
        else if (IsStudent())
        {
            var instructor = GetInstructor();
            model = instructor.school_.GetModel();
        }

        if (model == null)
            return 0;

        var lv = 0;
        if (1 < model.width_)
            lv++;
        if (1 < model.height_)
            lv++;

        return lv;
    }
    

    public int GetSkillRank()
    {
        return GetClassLevel();
    }


    /// <summary>
    /// While riding, the queued lift's speed is used if that lift still exists. Otherwise fever
    /// mode doubles DEFAULT_SPEED.
    /// </summary>
    public override float GetMoveSpeed()
    {
        if (liftRideSpeed_)
        {
            var lifts = GetQueueLifts();
            if (lifts != null)
                return lifts.GetSpeed();
        }

        if (apdat_.player_.IsFever())
            return DEFAULT_SPEED * 2;
        else
            return DEFAULT_SPEED;
    }

    /// <summary>
    /// The player is credited the full amount, and the guest's money_ stops at 0 instead of going
    /// negative. The optional money effect is drawn 32 units above the guest.
    /// </summary>
    public void UseMoney(int money, bool effect = true)
    {
        apdat_.player_.AddMoney(Player.MONEY_TYPE_GUEST, money);
        money_ -= money;
        if (money_ < 0)
            money_ = 0;

        if(effect)
            apdat_.AddMoneyEffect(drawX_, drawY_ - 32, money);
    }

    public int GetPhysicalMax()
    {
        var model = GetModel();
        return model.GetParam(0) * PHYSICAL_MUL;
    }

    public int GetPhysicalRatio()
    {
        return Lib.GetRatio(physical_, GetPhysicalMax());
    }

    /// <summary>
    /// Negative amounts are ignored. When strength falls below 95% of the maximum, Lib.Random(101)
    /// picks water (below 50) or hunger. If the chosen store is not empty, it loses 5 and strength
    /// recovers 5% of the maximum. Example: with a maximum of 1000 and 940 left (94%), the guest
    /// regains 50 and ends at 990.
    /// </summary>
    public void SubPhysical(int sub)
    {
        if (sub < 0)
            return;

        physical_ -= sub;

        var max = GetPhysicalMax();
        var ratio = physical_ * 100 / max;
        if (ratio < 95)
        {
            var consumed = false;
            if (Lib.Random(101) < 50)
            {
                if (0 < water_)
                {
                    consumed = true;
                    water_ -= 5;
                    if (water_ < 0)
                        water_ = 0;
                }
            }
            else
            {
                if (0 < hungry_)
                {
                    consumed = true;
                    hungry_ -= 5;
                    if (hungry_ < 0)
                        hungry_ = 0;
                }
            }

            // If the chosen store was empty, nothing is refilled this call, even when the other
            // store still has some left.
            if (consumed)
            {
                var add = 5 * max / 100;
                physical_ += add;
                if (max < physical_)
                    physical_ = max;
            }
        }

        if (physical_ < 0)
            physical_ = 0;
    }

    /// <summary>
    /// Guests taking part in school play never count as exhausted. Everyone else is exhausted only
    /// when strength, water and hunger are all at zero or below.
    /// </summary>
    public bool IsPhysicalZero()
    {
        if (IsSchoolPlay())
            return false;

        return physical_ <= 0 && water_ <= 0 && !(hungry_ > 0);
    }

    /// <summary>
    /// True when the water ratio or the hunger ratio is 50 or lower.
    /// </summary>
    public bool IsFewPhysical()
    {
        return GetWaterRatio() <= 50 || !(GetHungryRatio() > 50);
    }

    public int GetMoneyMax()
    {
        return GetModel().GetMoneyMax();
    }

    public int GetHungryMax()
    {
        return 100;
    }

    public int GetHungryRatio()
    {
        return Lib.GetRatio(hungry_, GetHungryMax());
    }

    public int GetWaterMax()
    {
        return 100;
    }

    public int GetWaterRatio()
    {
        return Lib.GetRatio(water_, GetWaterMax());
    }

    /// <summary>
    /// Only a lounge inside a hotel counts as a chair. Food eaten anywhere else gives half of any
    /// positive gain.
    /// </summary>
    void FoodHeal(Food food, Building build)
    {
        var model = build.GetModel();

        var isChair = false;

        if (model.type_ == ChipModel.TYPE_HOTEL_BUILD && model.buildHotelType_ == ChipModel.HOTEL_LOUNGE)
            isChair = true;

        Heal(food.param_, isChair);
    }

    /// <summary>
    /// Shop healing keeps chair at its default of true, so gains are not halved.
    /// </summary>
    void BuildHeal(Building build)
    {
        var model = build.GetModel();
        Heal(model.shopParam_);
    }

    /// <summary>
    /// heal[i] maps to physical, hunger, water and throbbing, in that order. The first three are
    /// percentages of their maximum and are clamped to the range 0 to max. Throbbing is added as an
    /// absolute value and only clamped at 0. Without a chair, only positive gains are halved: with
    /// a maximum of 1000 and heal[0] = 20, the gain is 200, halved to 100. Work is done on copies
    /// that are then written back, so values past heal.Length keep their current value.
    /// </summary>
    void Heal(int[] heal, bool chair = true)
    {
        int[][] val = new int[][]
        { 
            new int[]{physical_, GetPhysicalMax()},
            new int[]{hungry_, GetHungryMax()},
            new int[]{water_, GetWaterMax()},
            new int[]{throbbing_},
        };

        for(int i = 0; i < heal.Length; i++)
        {
            var add = heal[i];
            var temp = val[i];
            if (i == 3)
            {
                int add2 = add;
                if(0 < add2)
                {
                    if(!chair)
                        add2 /= 2;
                }
                temp[0] += add2;
                if (temp[0] < 0)
                    temp[0] = 0;
            }
            else
            {
                var max2 = temp[1];
                var add2 = max2 * add / 100;
                if (0 < add2)
                {
                    if(!chair)
                        add2 /= 2;
                }
                temp[0] += add2;
                if (max2 < temp[0])
                    temp[0] = max2;

                if (temp[0] < 0)
                    temp[0] = 0;
            }
        }

        physical_ = val[0][0];
        hungry_ = val[1][0];
        water_ = val[2][0];
        throbbing_ = val[3][0];
    }

    /// <summary>
    /// Uses param 1 with equipment. During school play it uses 150 × (instructor level + 1)
    /// instead, so level 2 gives 450. The result comes from Graph.Easing with the constants 3, 6
    /// and 800.
    /// </summary>
    public float GetSpeedMax()
    {
        var speed = GetParam(1);
        if (IsSchoolPlay())
            speed = 150 * (GetInstructorLv() + 1);

        return Graph.Easing(3f, 6f, 800f, speed, 0f);
    }

    /// <summary>
    /// Uses the same speed input as GetSpeedMax, passed to Graph.Easing with 0.05, 0.1 and 999.
    /// </summary>
    public float GetAccelSpeed()
    {
        var speed = GetParam(1);
        if (IsSchoolPlay())
            speed = 150 * (GetInstructorLv() + 1);

        return Graph.Easing(0.05f, 0.1f, 999f, speed, 0f);
    }

    /// <summary>
    /// Adds up param 0 of the worn equipment only; the customer model itself adds nothing. The
    /// total is 0 when equipment is not worn, and it is never negative.
    /// </summary>
    public int GetColdGuard()
    {
        var value = 0;

        if (wearEquip_ == 0)
        {
            for (var i = 0; i < equip_.Length; i++)
            {
                if (equip_[i] < 0)
                    continue;

                var model = apdat_.skiList_[equip_[i]];
                
                value += model.GetParam(0);
            }
        }

        if (value < 0)
            value = 0;

        return value;
    }

    /// <summary>
    /// Returns the cached value whenever it is 0 or more. A change to equip_ or wearEquip_ is
    /// therefore not seen until that entry is set back to a negative number.
    /// </summary>
    public int GetParam(int type)
    {
        if (0 <= paramCache_[type])
            return paramCache_[type];

        var model = GetModel();
        var value = model.GetParam(type);

        // 脱衣の場合は見た目のみなので数値影響しない
        if (wearEquip_ == 0)
        {
            for (var i = 0; i < equip_.Length; i++)
            {
                if (equip_[i] < 0)
                    continue;

                var model2 = apdat_.skiList_[equip_[i]];
                value += model2.GetParam(type);
            }
        }

        if (value < 0)
            value = 0;

        paramCache_[type] = value;

        return value;
    }

    /// <summary>
    /// Returns the first filled slot among 0, 1 and 2. It returns -1 when equipment is not worn or
    /// all three slots are empty.
    /// </summary>
    public int GetStyle()
    {
        if (wearEquip_ == 0)
        {
            if (equip_[0] != -1)
                return 0;
            if (equip_[1] != -1)
                return 1;
            if (equip_[2] != -1)
                return 2;
        }
        return -1;
    }

    /// <summary>
    /// True only when the guest is dressed (nudeFlag_ is 0) and standing on a building whose model
    /// is a pool.
    /// </summary>
    public bool IsSwimsuit()
    {
        if (nudeFlag_ == 1)
            return false;
        var uChip = GetUnderChip();
        if (uChip == null || !(uChip.building_ is Building))
            return false;
        return uChip.building_.GetModel().IsPool();
    }

    /// <summary>
    /// Sets only the building identity; roomBedIndex_ is left unchanged.
    /// </summary>
    public void SetRoomInfo(int modelID, int ax, int ay)
    {
        roomID_ = modelID;
        roomAx_ = ax;
        roomAy_ = ay;
    }

    /// <summary>
    /// Frees the bed slot and takes the bag back. A bag found in the locker wins over one found in
    /// bedRoomBag_, and the locker entry is reset to {-1, 1, 1}. The room fields are cleared even
    /// when the chip or building is no longer there.
    /// </summary>
    public void ClearBedRoom()
    {
        if(map_ != null && Lib.CheckLength(map_.mapchips_, roomAx_, roomAy_))
        {
            var chip = map_.mapchips_[roomAy_][roomAx_];
            if(chip.building_ is Building)
            {
                var build = (Building)chip.building_;
                if (Lib.CheckLength(build.visitHuman_, roomBedIndex_))
                    build.visitHuman_[roomBedIndex_] = null;

                if (Lib.CheckLength(build.bedRoomBag_, roomBedIndex_))
                {
                    bag_ = build.bedRoomBag_[roomBedIndex_];
                    build.bedRoomBag_[roomBedIndex_] = -1;
                }

                if (Lib.CheckLength(build.locker_, roomBedIndex_))
                {
                    if (build.locker_[roomBedIndex_][0] != -1)
                        bag_ = build.locker_[roomBedIndex_][0];
                    build.locker_[roomBedIndex_][0] = -1;
                    build.locker_[roomBedIndex_][1] = 1;
                    build.locker_[roomBedIndex_][2] = 1;
                }
            }
        }

        roomID_ = -1;
        roomAx_ = -1;
        roomAy_ = -1;
        roomBedIndex_ = -1;
    }

    public bool IsLodging()
    {
        return lodging_;
    }

    /// <summary>
    /// Removes the guest from the building's visit slot if the building still exists, then resets
    /// every visit field to -1.
    /// </summary>
    public void ClearVisitBuild()
    {
        if(map_ != null)
        {
            MapChip chip = null;
            if(Lib.CheckLength(map_.mapchips_, buildAx_, buildAy_))
            {
                chip = map_.mapchips_[buildAy_][buildAx_];
                if(chip.building_ is Building)
                {
                    var build = (Building)chip.building_;
                    if (Lib.CheckLength(build.visitHuman_, visitBuildIndex_))
                        build.visitHuman_[visitBuildIndex_] = null;
                }
            }
        }

        buildID_ = -1;
        buildAx_ = -1;
        buildAy_ = -1;
        buildQueueIndex_ = -1;
        buildQueueDir_ = -1;
        visitBuildIndex_ = -1;
    }

    /// <summary>
    /// Finds the highest buildQueueIndex_ among guests on the same map who are heading to the same
    /// building. It returns -1 if there are none. At a hotel front desk, lodging and non-lodging
    /// guests are kept in separate queues. Every element of humans_[0] is cast to HumanCustomer.
    /// </summary>
    int GetVisitBuildLastQueueIndex(ChipModel model)
    {
        var bid = buildID_;
        var bax = buildAx_;
        var bay = buildAy_;
        var last = -1;
        for (var i = 0; i < apdat_.humans_[0].Size(); i++)
        {
            var human = (HumanCustomer)apdat_.humans_[0].ElementAt(i);
            if (human.map_ != map_)
                continue;
            if (human.buildAx_ != bax || human.buildAy_ != bay)
                continue;
            if (human.buildID_ != bid)
                continue;
            if (last < human.buildQueueIndex_)
            {
                if(model != null && model.type_ == ChipModel.TYPE_HOTEL_BUILD && model.buildHotelType_ == ChipModel.HOTEL_FRONT)
                {
                    if (human.IsLodging() != IsLodging())
                        continue;
                }
                last = human.buildQueueIndex_;
            }
        }
        return last;
    }

    /// <summary>
    /// For hotel buildings, picks a footprint cell to walk to. The top-left corner is the anchor
    /// minus (size - 1), so an anchor at 10 with width 3 starts at column 8. The cell holding the
    /// visit position is preferred, and otherwise a random qualifying cell is chosen. Other
    /// buildings use the chip's own coordinates.
    /// </summary>
    public void GoBuild(MapChip c, int visitIndex = -1, int locker = 0)
    {
        var ax = c.ax_;
        var ay = c.ay_;
        if(c.building_ is Building && ((Building)c.building_).GetModel().type_ == ChipModel.TYPE_HOTEL_BUILD)
        {
            var build = (Building)c.building_;
            var arrive = build.GetArriveMap();

            var standard = new List<MapChip>();
            
            var ax2 = build.ax_ - (build.width_ - 1);
            var ay2 = build.ay_ - (build.height_ - 1);

            for(var y = 0; y < arrive.Length; y++)
            {
                for(var x = 0; x < arrive[y].Length; x++)
                {
                    var val = map_.mapchips_[ay2 + y][ax2 + x];
                    var miss = false;

                    // A cell qualifies if it has any walkable neighbour. The arrive map is only
                    // checked for cells that have none.
                    for (var i = 0; i < val.neighborRouteCost_[1].Length; i++)
                    {
                        if (val.neighborRouteCost_[1][i] < 0)
                            continue;
                        standard.Add(val);
                        miss = true;
                        break;
                    }

                    if (!miss)
                    {
                        if (arrive[y][x] != 0)
                            standard.Add(val);
                    }
                }
            }

            if(0 < standard.Count)
            {
                var pos = build.GetVisitPos(visitIndex);
                var hasVisitPos = false;
                if (pos != null)
                {
                    pos = map_.GetCellLocation(pos[0], pos[1]);
                    for (var i = 0; i < standard.Count; i++)
                    {
                        if (pos[0] == standard[i].ax_ && pos[1] == standard[i].ay_)
                        {
                            ax = standard[i].ax_;
                            ay = standard[i].ay_;
                            hasVisitPos = true;
                            break;
                        }
                    }
                }
                if(!hasVisitPos)
                {
                    var val = standard[Lib.Random(standard.Count)];
                    ax = val.ax_;
                    ay = val.ay_;
                }
            }
        }

        // The model id travels with the command, so GetActChip can later notice if the building
        // has been replaced.
        GoBuild(ax, ay, c.building_.GetModel().id_, visitIndex, -1, locker);
    }

    /// <summary>
    /// The bed index is reused as the visit slot, so the locker matches the guest's bed.
    /// </summary>
    void GoLocker(MapChip c, int locker)
    {
        GoBuild(c, roomBedIndex_, locker);
    }

    void GoBedRoom(int ax, int ay, int modelID, int bedRoom)
    {
        GoBuild(ax, ay, modelID, -1, bedRoom, -1);
    }

    /// <summary>
    /// Only queues a command; the visit slot is claimed later.
    /// </summary>
    public void GoBuild(int ax, int ay, int modelID, int visitIndex = -1, int bedRoom = -1, int lockerRoom = -1)
    {
        AddCommandGoBuild(ax, ay, modelID, visitIndex, bedRoom, lockerRoom);
    }

    public MapChip GetRoomChip()
    {
        return GetBaseChip();
    }

    /// <summary>
    /// Returns null for lodging guests; the non-lodging path resolves through the same room fields.
    /// </summary>
    public MapChip GetLockerChip()
    {
        if (lodging_)
            return null;
        return GetBaseChip();
    }

    public MapChip GetBaseChip()
    {
        return GetActChip(map_, roomID_, roomAx_, roomAy_);
    }

    public MapChip GetVisitBuildChip()
    {
        return GetActChip(map_, buildID_, buildAx_, buildAy_);
    }

    /// <summary>
    /// Returns null when there is no map, the coordinates are off the map, the cell has no
    /// Building, the model is missing, IsBuild() is true, or the model id differs from the one
    /// stored.
    /// </summary>
    public static MapChip GetActChip(Map map, int modelID, int ax, int ay)
    {
        if(map == null || !Lib.CheckLength(map.mapchips_, ax, ay))
        {
            return null;
        }

        var val = map.mapchips_[ay][ax];
        if (!(val.building_ is Building))
            return null;

        var vBuild = (Building)val.building_;
        var model = vBuild.GetModel();
        if (model == null || vBuild.IsBuild() || model.id_ != modelID)
        {
            // このキューから退場する必要がある
            return null;
        }

        return val;
    }

    /// <summary>
    /// Claims a visit slot when the guest reaches the building. Invalid targets send the guest home
    /// with ForceGoHome. A full school, or an instructor who is not at SCR_INSTRUCTOR_WAIT, cancels
    /// the visit. Otherwise it takes the requested index if that slot is free, or a random free
    /// slot, and returns false without cancelling when none is free.
    /// </summary>
    bool ArriveVisitQueue(MapChip chip, int visitIndex)
    {
        if(chip == null || !(chip.building_ is Building))
        {
            ForceGoHome();
            return false;
        }

        var build = (Building)chip.building_;
        var model = build.GetModel();
        var visit = build.visitHuman_;

        if (visit == null || visit.Length == 0)
        {
            ForceGoHome();
            return false;
        }

        // A building with more than one slot gives up the queue position once the guest arrives.
        if (1 < visit.Length)
            buildQueueIndex_ = -1;

        if (model.IsSchool() && build.IsFullHouse())
        {
            BuildMoveCancel();
            return false;
        }

        if (model.IsSchool())
        {
            var scr = build.instructor_.GetFirstScript();
            if (scr == null || scr[0] != SCR_INSTRUCTOR_WAIT)
            {
                BuildMoveCancel();
                return false;
            }
        }

        // A requested in-range index is strict: if that slot is taken, the method returns false
        // and does not fall back to a random slot.
        if(Lib.CheckLength(visit, visitIndex))
        {
            if (visit[visitIndex] != null)
                return false;
            visit[visitIndex] = this;
            visitBuildIndex_ = visitIndex;
            return true;
        }

        var rand = Lib.GetRandTable(visit.Length);
        for (var i = 0; i < rand.Length; i++)
        {
            if (visit[rand[i]] != null)
                continue;
            visit[rand[i]] = this;
            visitBuildIndex_ = rand[i];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Drops lift, visit, hiking, bed room and script state, in that order. An instructor is then
    /// routed back to the first instructor point for the school's direction and turned to face it.
    /// Type -1 walks the guest out through an entrance to a random appear position and removes
    /// them. Any other type calls GoHome.
    /// </summary>
    public void ForceGoHome(int type = GO_HOME_TYPE_NORMAL)
    {
        if(type == GO_HOME_TYPE_CONGESTION)
            apdat_.player_.count_[Player.COUNT_CONGESTION]++;

        reserve_ = false;
        ClearLiftState();
        ClearVisitBuild();
        ClearHiking();
        ClearBedRoom();
        ClearScript();

        if(school_ != null)
        {
            var school = school_.GetModel();
            AddCommandMoveRoute(map_.GetNearEntrance(x_, y_, true));
            var pos = school.instructorPoint_[ChipModel.ConvDir(school_.dir_)][0];
            AddCommandMoveRoute(pos[0] + school_.x_, pos[1] + school_.y_);
            AddCommandRotate(pos[2]);
            return;
        }

        if (type == -1)
        {
            AddCommandMoveRoute(map_.GetNearEntrance(x_, y_, false));
            var list = Lib.Random(map_.appearPos_);
            var val = Lib.Random(list);
            AddCommandMoveRoute(val.GetCellCenter());
            AddCommandRemove();
            return;
        }

        GoHome();
    }

    /// <summary>
    /// A lighter exit than ForceGoHome: it keeps lift, hiking and room state, but also empties
    /// subScript_.
    /// </summary>
    public void BuildMoveCancel()
    {
        reserve_ = false;
        ClearVisitBuild();
        ClearScript();
        subScript_.RemoveAllElements();

        GoHome();
    }


    /// <summary>
    /// modelID_ is set before the stats because GetPhysicalMax and GetMoneyMax read the model. Only
    /// guests interested in skiing get a random bag variation; everyone else starts with -1.
    /// </summary>
    void Init(Customer customer, int type)
    {
        InitBase();
        // Marks the first three cached params as unset so that GetParam computes them.
        paramCache_[0] = -1;
        paramCache_[1] = -1;
        paramCache_[2] = -1;
        type_ = type;
        dir_ = 2;
        modelID_ = customer.id_;
        equip_ = new int[Ski.TYPE_LIST.Length];
        for (var i = 0; i < equip_.Length; i++)
            equip_[i] = -1;

        physical_ = GetPhysicalMax();
        money_ = GetMoneyMax();
        hungry_ = GetHungryMax();
        water_ = GetWaterMax();
        visitMonth_ = apdat_.save_.ints[2];

        playSkiInterest_ = GetModel().PlaySkiInterest();

        if(playSkiInterest_)
            bag_ = Lib.Random(apdat_.resGame_.seb[27].GetMaxFrame());
        else
            bag_ = -1;
        ChangeState(STATE_NORMAL);
    }

    public Customer GetModel()
    {
        return apdat_.customerList_[modelID_];
    }

    /// <summary>
    /// liftID_, liftAx_ and liftAy_ describe the first entry in liftInfo_, and are -1 when the list
    /// is empty.
    /// </summary>
    public int liftID_
    {
        get
        {
            if (0 < liftInfo_.Count)
                return liftInfo_[0].id_;
            return -1;
        }
    }

    public int liftAx_
    {
        get
        {
            if (0 < liftInfo_.Count)
                return liftInfo_[0].Ax_;
            return -1;
        }
    }

    public int liftAy_
    {
        get
        {
            if (0 < liftInfo_.Count)
                return liftInfo_[0].Ay_;
            return -1;
        }
    }

    /// <summary>
    /// Removes the guest from every lift of the queued lift set; the inline comment marks this as
    /// the only removal point. It then sets hide_ to 1, swaps in a new liftInfo_ list and resets
    /// the queue index and state.
    /// </summary>
    public void ClearLiftState()
    {
        var lifts = GetQueueLifts();
        if(lifts != null)
        { // リフトから消すはここでしかしない
            for(var i = 0; i < lifts.lift_.Count; i++)
            {
                lifts.lift_[i].humans_.Remove(this);
            }
        }

        hide_ = 1;
        liftInfo_ = new List<LiftInfo>();
        liftQueueIndex_ = -1;
        liftState_ = LIFT_STATE_NONE;
    }

    public int[] GetCellLocation()
    {
        return map_.GetCellLocation(x_, y_);
    }

    public MapChip GetUnderChip()
    {
        return (MapChip)GetUnderChipBase(null);
    }
}
}
