/*
 * Saves and restores a customer's state, and drives its trip home and its lift rides. Save and
 * Load stream every field in one fixed order, with a count before each list and a presence flag
 * before each optional object. DeserializeFinal then reattaches map_, which is not written.
 * GoLifts picks a chain of lifts and fills liftInfo_, and HeadForLift walks to the lift named by
 * liftID_, liftAx_ and liftAy_ and joins its queue. LiftGetOff either moves on to the next lift or
 * hands the customer to the ski school, the slope or the trip home, and the queue and slope
 * helpers turn grid positions into world points.
 */
using System.Collections.Generic;
using ext.util;
using game;
using game.map;
using UnityEngine;
using java.io;
using kairo.unity.util;

namespace game
{
public partial class HumanCustomer : HumanBase
{
    /// <summary>
    /// Writes fields in exactly the order Load reads them. Any field added, removed or moved here
    /// must change in Load too, or every later value is misread. Each list goes out as its count
    /// followed by its items.
    /// </summary>
    public override void Save(OutputStream os)
    {
        // Base-class fields come first so that LoadBase consumes them before the customer fields.
        SaveBase(os);
        StreamUtil.WriteInt(os, type_);
        StreamUtil.WriteInt(os, modelID_);
        Lib.WriteIntArray(os, equip_);
        StreamUtil.WriteByte(os, wearEquip_);
        StreamUtil.WriteByte(os, nudeFlag_);
        StreamUtil.WriteByte(os, inWater_);
        StreamUtil.WriteInt(os, groupID_);
        // Stored inverted: 0 means lodging, and Load restores it with == 0.
        StreamUtil.WriteByte(os, lodging_ ? (sbyte)0 : (sbyte)1);
        StreamUtil.WriteBoolean(os, reserve_);
        StreamUtil.WriteInt(os, bag_);
        StreamUtil.WriteBoolean(os, ticket_);
        StreamUtil.WriteInt(os, buildID_);
        StreamUtil.WriteInt(os, buildAx_);
        StreamUtil.WriteInt(os, buildAy_);
        StreamUtil.WriteInt(os, buildQueueIndex_);
        StreamUtil.WriteInt(os, buildQueueDir_);
        StreamUtil.WriteInt(os, visitBuildIndex_);
        StreamUtil.WriteInt(os, visitBuildHistory_.Count);
        for (int i = 0; i < visitBuildHistory_.Count; i++)
        {
            Lib.WriteIntArray(os, visitBuildHistory_[i]);
        }
        StreamUtil.WriteInt(os, liftInfo_.Count);
        for (int i = 0; i < liftInfo_.Count; i++)
        {
            liftInfo_[i].Save(os);
        }
        StreamUtil.WriteInt(os, liftQueueIndex_);
        StreamUtil.WriteInt(os, liftState_);
        StreamUtil.WriteInt(os, subScript_.Count);
        for (int i = 0; i < subScript_.Count; i++)
        {
            Lib.WriteIntArray(os, subScript_[i]);
        }
        StreamUtil.WriteInt(os, skiAngle_);
        StreamUtil.WriteFloat(os, skiSpeed_);
        StreamUtil.WriteFloat(os, turnStartSpeed_);
        StreamUtil.WriteInt(os, skiNode_.Count);
        for (int i = 0; i < skiNode_.Count; i++)
        {
            skiNode_[i].Save(os);
        }
        StreamUtil.WriteInt(os, physical_);
        StreamUtil.WriteInt(os, money_);
        StreamUtil.WriteInt(os, hungry_);
        StreamUtil.WriteInt(os, water_);
        StreamUtil.WriteInt(os, throbbing_);
        StreamUtil.WriteInt(os, splash_.Count);
        for (int i = 0; i < splash_.Count; i++)
        {
            Lib.WriteIntArray(os, splash_[i]);
        }
        StreamUtil.WriteInt(os, roomID_);
        StreamUtil.WriteInt(os, roomAx_);
        StreamUtil.WriteInt(os, roomAy_);
        StreamUtil.WriteInt(os, roomBedIndex_);
        StreamUtil.WriteBoolean(os, liftRideSpeed_);
        Lib.WriteIntList(os, food_);
        StreamUtil.WriteInt(os, playSkiCount_);
        StreamUtil.WriteBoolean(os, playSkiInterest_);
        StreamUtil.WriteInt(os, futonColor_);
        StreamUtil.WriteInt(os, bedRoomInterest_);
        StreamUtil.WriteInt(os, sleepCount_);
        StreamUtil.WriteInt(os, visitMonth_);
        // Presence flag: false writes nothing more for chipTrickNode_, so Load can restore null as
        // distinct from an empty list.
        StreamUtil.WriteBoolean(os, chipTrickNode_ != null);
        if (chipTrickNode_ != null)
        {
            StreamUtil.WriteInt(os, chipTrickNode_.Count);
            for (int i = 0; i < chipTrickNode_.Count; i++)
            {
                Lib.WriteIntArray(os, chipTrickNode_[i]);
            }
        }
        StreamUtil.WriteInt(os, passingPiste_.Count);
        for (int i = 0; i < passingPiste_.Count; i++)
        {
            Lib.WriteIntArray(os, passingPiste_[i]);
        }
        StreamUtil.WriteInt(os, kiramekiFrame_);
        StreamUtil.WriteInt(os, kiramekiGetFrame_);
        StreamUtil.WriteInt(os, trickEndChip_.Count);
        for (int i = 0; i < trickEndChip_.Count; i++)
        {
            Lib.WriteIntArray(os, trickEndChip_[i]);
        }
        // Same presence-flag scheme for jumpEvent_ and expMulObj_.
        StreamUtil.WriteBoolean(os, jumpEvent_ != null);
        if (jumpEvent_ != null) jumpEvent_.Save(os);
        StreamUtil.WriteBoolean(os, expMulObj_ != null);
        if (expMulObj_ != null) expMulObj_.Save(os);
        StreamUtil.WriteInt(os, hikingCount_);
        StreamUtil.WriteByte(os, equipRuck_);
        Lib.WriteIntList(os, goods_);
        StreamUtil.WriteByte(os, rentalSeasonWinter_);
        StreamUtil.WriteByte(os, hikingDevelop_);
        StreamUtil.WriteInt(os, hikingModelID_);
        StreamUtil.WriteInt(os, hikingAx_);
        StreamUtil.WriteInt(os, hikingAy_);
        Lib.WriteIntList(os, hikingGetHarvest_);
    }

    /// <summary>
    /// Builds each collection as a new instance and resets each optional field to null before
    /// reading its flag, so no earlier state survives. map_ is not in the stream; DeserializeFinal
    /// sets it.
    /// </summary>
    public override void Load(InputStream ism)
    {
        LoadBase(ism);
        type_ = StreamUtil.ReadInt(ism);
        modelID_ = StreamUtil.ReadInt(ism);
        equip_ = Lib.ReadIntArray(ism);
        wearEquip_ = StreamUtil.ReadByte(ism);
        nudeFlag_ = StreamUtil.ReadByte(ism);
        inWater_ = StreamUtil.ReadByte(ism);
        groupID_ = StreamUtil.ReadInt(ism);
        // Inverse of the inverted write in Save: a stored 0 becomes true.
        lodging_ = StreamUtil.ReadByte(ism) == 0;
        reserve_ = StreamUtil.ReadBoolean(ism);
        bag_ = StreamUtil.ReadInt(ism);
        ticket_ = StreamUtil.ReadBoolean(ism);
        buildID_ = StreamUtil.ReadInt(ism);
        buildAx_ = StreamUtil.ReadInt(ism);
        buildAy_ = StreamUtil.ReadInt(ism);
        buildQueueIndex_ = StreamUtil.ReadInt(ism);
        buildQueueDir_ = StreamUtil.ReadInt(ism);
        visitBuildIndex_ = StreamUtil.ReadInt(ism);
        visitBuildHistory_ = new List<int[]>();
        // c is reused as the item count for every list read below.
        int i, c = StreamUtil.ReadInt(ism);
        for (i = 0; i < c; i++)
        {
            visitBuildHistory_.Add(Lib.ReadIntArray(ism));
        }
        liftInfo_ = new List<LiftInfo>();
        c = StreamUtil.ReadInt(ism);
        for (i = 0; i < c; i++)
        {
            LiftInfo li = new LiftInfo();
            li.Load(ism);
            liftInfo_.Add(li);
        }
        liftQueueIndex_ = StreamUtil.ReadInt(ism);
        liftState_ = StreamUtil.ReadInt(ism);
        c = StreamUtil.ReadInt(ism);
        // subScript_ is read back into a CacheArray rather than a List.
        subScript_ = new CacheArray<int[]>();
        for (i = 0; i < c; i++)
        {
            subScript_.Add(Lib.ReadIntArray(ism));
        }
        skiAngle_ = StreamUtil.ReadInt(ism);
        skiSpeed_ = StreamUtil.ReadFloat(ism);
        turnStartSpeed_ = StreamUtil.ReadFloat(ism);
        skiNode_ = new List<TrickNode>();
        c = StreamUtil.ReadInt(ism);
        for (i = 0; i < c; i++)
        {
            TrickNode trick = new TrickNode();
            trick.Load(ism);
            skiNode_.Add(trick);
        }
        physical_ = StreamUtil.ReadInt(ism);
        money_ = StreamUtil.ReadInt(ism);
        hungry_ = StreamUtil.ReadInt(ism);
        water_ = StreamUtil.ReadInt(ism);
        throbbing_ = StreamUtil.ReadInt(ism);
        splash_ = new List<int[]>();
        c = StreamUtil.ReadInt(ism);
        for (i = 0; i < c; i++)
        {
            splash_.Add(Lib.ReadIntArray(ism));
        }
        roomID_ = StreamUtil.ReadInt(ism);
        roomAx_ = StreamUtil.ReadInt(ism);
        roomAy_ = StreamUtil.ReadInt(ism);
        roomBedIndex_ = StreamUtil.ReadInt(ism);
        liftRideSpeed_ = StreamUtil.ReadBoolean(ism);
        food_ = Lib.ReadIntList(ism);
        playSkiCount_ = StreamUtil.ReadInt(ism);
        playSkiInterest_ = StreamUtil.ReadBoolean(ism);
        futonColor_ = StreamUtil.ReadInt(ism);
        bedRoomInterest_ = StreamUtil.ReadInt(ism);
        sleepCount_ = StreamUtil.ReadInt(ism);
        visitMonth_ = StreamUtil.ReadInt(ism);
        chipTrickNode_ = null;
        if (StreamUtil.ReadBoolean(ism))
        {
            chipTrickNode_ = new List<int[]>();
            c = StreamUtil.ReadInt(ism);
            for (i = 0; i < c; i++)
            {
                chipTrickNode_.Add(Lib.ReadIntArray(ism));
            }
        }
        passingPiste_ = new List<int[]>();
        c = StreamUtil.ReadInt(ism);
        for (i = 0; i < c; i++)
        {
            passingPiste_.Add(Lib.ReadIntArray(ism));
        }
        kiramekiFrame_ = StreamUtil.ReadInt(ism);
        kiramekiGetFrame_ = StreamUtil.ReadInt(ism);
        trickEndChip_ = new List<int[]>();
        c = StreamUtil.ReadInt(ism);
        for (i = 0; i < c; i++)
        {
            trickEndChip_.Add(Lib.ReadIntArray(ism));
        }
        jumpEvent_ = null;
        if (StreamUtil.ReadBoolean(ism))
        {
            jumpEvent_ = new JumpEvent();
            jumpEvent_.Load(ism);
        }
        expMulObj_ = null;
        if (StreamUtil.ReadBoolean(ism))
        {
            expMulObj_ = new ExpMulObj();
            expMulObj_.Load(ism);
        }
        hikingCount_ = StreamUtil.ReadInt(ism);
        equipRuck_ = StreamUtil.ReadByte(ism);
        goods_ = Lib.ReadIntList(ism);
        rentalSeasonWinter_ = StreamUtil.ReadByte(ism);
        hikingDevelop_ = StreamUtil.ReadByte(ism);
        hikingModelID_ = StreamUtil.ReadInt(ism);
        hikingAx_ = StreamUtil.ReadInt(ism);
        hikingAy_ = StreamUtil.ReadInt(ism);
        hikingGetHarvest_ = Lib.ReadIntList(ism);
    }

    /// <summary>
    /// Runs after Load to point map_ at the player's map, which Save does not write.
    /// </summary>
    public override void DeserializeFinal()
    {
        map_ = apdat_.player_.map_;
    }

    /// <summary> 帰る(出口へ行く) </summary>
    public void GoHome()
    {
        // Sets inWater_, nudeFlag_ and hide_ to 1, drops the goods and food lists and resets the
        // state before any leaving commands are queued.
        inWater_ = 1;
        nudeFlag_ = 1;
        goods_ = null;
        food_ = null;
        hide_ = 1;
        ChangeState(STATE_NORMAL);
        int takeoffWearFlag = 0;
        if (wearEquip_ == 0) takeoffWearFlag |= LOCKER_TAKE_OFF;//服を脱がす
        if (!lodging_ && bag_ == -1 && GetLockerChip() != null) takeoffWearFlag |= LOCKER_BAG_OUT;//ロッカーに預ける
        // ClearBedRoom runs only when neither take-off flag is set and a non-lodging customer has
        // a bag_ other than -1. When a flag is set, the take-off command is queued instead.
        if (takeoffWearFlag != 0)
        {
            AddCommandTakeOffWear(takeoffWearFlag);
        }
        else if (!lodging_ && bag_ != -1)
        {
            ClearBedRoom();//部屋に預けていたら回収しに行く
        }
        // Lodging customers first visit their room, but only if the room chip exists and
        // Lib.CheckLength accepts roomBedIndex_ against that building's bedRoomBag_. Otherwise
        // they go straight to the exit.
        if (IsLodging())
        {//出口に向かう前に部屋に行く
            MapChip mc = GetRoomChip();
            bool roomJudge = false;
            if (mc != null)
            {
                Building build = (Building)mc.building_;
                if (Lib.CheckLength(build.bedRoomBag_, roomBedIndex_))
                {
                    roomJudge = true;
                }
            }
            if (roomJudge)
            {
                GoBedRoom(roomAx_, roomAy_, roomID_, 2);
            }
        }
        // Commands run in queue order: first the nearest entrance, then a random appearance point,
        // then removal from the map.
        AddCommandMoveRoute(map_.GetNearEntrance(x_, y_, false));
        // appearPos_ holds lists of chips; one list is picked at random, then one chip within it.
        List<MapChip> areaList = Lib.Random(map_.appearPos_);
        MapChip mapRandam = Lib.Random(areaList);
        AddCommandMoveRoute(mapRandam.GetCellCenter());
        AddCommandRemove();
    }


    /// <summary> リフトに向かう </summary>
    public void GoLifts(int rank = -1)
    {
        // A negative rank, which is the default, means the customer's own class level.
        if (rank < 0)
        {
            rank = GetClassLevel();
        }
        //行きたいリフトの制限
        List<LiftSet> candidate = new List<LiftSet>();
        // Keeps the lift sets whose CheckRank accepts the rank. If none do, every lift set on the
        // map becomes a candidate.
        for (int i = 0; i < map_.liftSet_.Count; ++i)
        {
            if (!map_.liftSet_[i].CheckRank(rank)) continue;
            candidate.Add(map_.liftSet_[i]);
        }
        if (candidate.Count <= 0)
        {
            for (int i = 0; i < map_.liftSet_.Count; ++i)
            {
                candidate.Add(map_.liftSet_[i]);
            }
        }
        LiftSet targetLifts = Lib.Random(candidate);
        // GetLink returns the chain of lifts to ride from the chosen set. Each one becomes a
        // LiftInfo entry, and LiftGetOff removes one entry per ride.
        List<LiftSet> listLifts = targetLifts.GetLink();

        // Clears any earlier lift plan before the new entries are added.
        ClearLiftState();
        //リフト券購入
        for (int i = 0; i < listLifts.Count; ++i)
        {
            liftInfo_.Add(new LiftInfo(listLifts[i].id_, listLifts[i].ax_, listLifts[i].ay_));
        }
        HeadForLift();
    }
    /// <summary> 乗車予定のリフトに行く </summary>
    bool HeadForLift()
    {
        // Returns false without queuing anything when the lift named by liftID_, liftAx_ and
        // liftAy_ can't be found.
        LiftSet liftSet = GetQueueLifts();
        if (liftSet == null) return false;

        // -1 means no place in line has been assigned yet; GetLiftsLastQueueIndex also uses -1 for
        // an empty line.
        liftQueueIndex_ = -1;
        liftState_ = LIFT_STATE_QUEUE;
        // 乗る予定のリフトに行く
        MapChip[][] areaChips = liftSet.parent_.building_.areaChips_;
        MapChip targetMc = null;
        // The boarding chip is a corner of the lift building's area. It is the last row and first
        // column when the first node is not reversed, otherwise the first row and last column. For
        // a 3 by 4 area that is [2][0] or [0][3].
        if (!liftSet.node_[0].IsReverse())
        {
            targetMc = areaChips[areaChips.Length - 1][0];
        }
        else
        {
            targetMc = areaChips[0][areaChips[0].Length - 1];
        }
        int[] cellCenter = targetMc.GetCellCenter();
        AddCommandMoveRoute(cellCenter[0], cellCenter[1]);
        AddCommandLiftsQueue();
        return true;
    }

    /// <summary> 乗車予定のリフトを取得 </summary>
    public LiftSet GetQueueLifts()
    {
        // Counts as valid only if the chip at liftAx_, liftAy_ holds a lift node whose set carries
        // liftID_. A missing chip, another kind of building or a different id all return null.
        MapChip mc = map_.GetMapChip(liftAx_, liftAy_);
        if (mc == null || !(mc.building_ is LiftSet.Node)) return null;
        LiftSet.Node node = (LiftSet.Node)mc.building_;
        LiftSet liftSet = node.liftSet_;
        if (liftSet.id_ != liftID_) return null;
        return liftSet;
    }

    /// <summary>
    /// Returns the highest liftQueueIndex_ among customers on this map lined up for the same lift
    /// (same liftAx_, liftAy_ and liftID_), or -1 if there are none. With indexes 0, 2 and 1 the
    /// result is 2. Each entry of humans_[0] is cast to HumanCustomer, so that list must hold only
    /// customers.
    /// </summary>
    int GetLiftsLastQueueIndex()
    {
        int result = -1;
        int ax = liftAx_;
        int ay = liftAy_;
        int id = liftID_;
        for (int i = 0; i < apdat_.humans_[0].Size(); ++i)
        {
            HumanCustomer hcustomer = (HumanCustomer)apdat_.humans_[0].ElementAt(i);
            if (hcustomer.map_ != map_ || hcustomer.liftAx_ != ax || hcustomer.liftAy_ != ay || hcustomer.liftID_ != id || result >= hcustomer.liftQueueIndex_) continue;
            result = hcustomer.liftQueueIndex_;
        }
        return result;
    }

    /// <summary> puuba.dat で定義した並ぶ場所を取得 </summary>
    public int[] GetLiftsQueuePosition(int index)
    {
        LiftSet liftSet = GetQueueLifts();
        if (liftSet == null) return null;

        // The queue line runs in direction 0 when the first node is reversed, otherwise in
        // direction 3.
        return GetQueuePosition(map_, liftAx_, liftAy_, index, liftSet.node_[0].IsReverse() ? (sbyte)0 : (sbyte)3);
    }

    /// <summary>
    /// Turns a place in line into a world point. index is capped at 8, so later customers share the
    /// ninth spot. dir rotates the offset VISIT_QUEUE_OFFSET[0] = (a, b) by quarter turns: 0 keeps
    /// (a, b), 1 gives (-b, a), 2 gives (-a, -b) and any other value gives (b, -a).
    /// </summary>
    int[] GetQueuePosition(MapBase map, int ax, int ay, int index, sbyte dir)
    {
        if (8 < index) index = 8;
        int[] cellCenter = map.GetCellCenter(ax, ay);
        int[] vect = null;

        vect = VISIT_QUEUE_OFFSET[0];
        int x = vect[0];
        int z = vect[1];
        if (dir == 0)
        {
            x = vect[0] * index;
            z = vect[1] * index;
        }
        else if (dir == 1)
        {
            x = -vect[1] * index;
            z = vect[0] * index;
        }
        else if (dir == 2)
        {
            x = -vect[0] * index;
            z = -vect[1] * index;
        }
        else
        {
            x = vect[1] * index;
            z = -vect[0] * index;
        }
        int wx = 0;
        int wz = 0;
        wx = cellCenter[0];
        wz = cellCenter[1];

        // Projects the grid step onto the screen at 8 per unit across and 4 per unit down. For
        // example, an offset of (1, 0) with dir 0 and index 2 gives x = 2 and z = 0, so the point
        // is the cell center plus (16, 8).
        int retX = wx + x * 8 - z * 8;
        int retZ = wz + x * 4 + z * 4;

        // Returns the shared getQueuePositionTmp_ array, so the next call overwrites the values a
        // caller holds. Copy them to keep them.
        getQueuePositionTmp_[0] = retX;
        getQueuePositionTmp_[1] = retZ;
        return getQueuePositionTmp_;
    }

    /// <summary> リフトから降りたら呼ぶ </summary>
    public void LiftGetOff()
    {
        // The lift set is looked up before the ride entry is removed and before ClearLiftState
        // runs below.
        hide_ = 1;
        LiftSet liftSet = GetQueueLifts();
        // Drops the finished ride. If more rides remain and HeadForLift finds the next lift, the
        // customer walks there and the method ends.
        if (0 < liftInfo_.Count)
        {
            liftInfo_.RemoveAt(0);
            if (0 < liftInfo_.Count)
            {
                if (HeadForLift()) return;
            }
        }
        // With no known lift the direction can't be read, so the customer leaves.
        if (liftSet == null)
        {
            ForceGoHome(GO_HOME_TYPE_NORMAL);
            return;
        }
        //リフトが終点か始点かおかしい時があるので
        int nodeMax = liftSet.node_.Count - 1;
        // The direction is taken from the last node, the end that was just ridden to.
        bool dirPrev = liftSet.node_[nodeMax].IsReverse();
        ClearLiftState();
        int[] pac = map_.GetPlayAreaCellLocation(x_, y_);
        // Customers tied to the ski school skip the normal get-off. Students wait, and others get
        // a meeting point.
        if (IsStudent() || school_ != null)
        {
            // スキー学校処理
            if (IsStudent())
            {
                AddCommandSchoolWait();
            }
            else if (school_ != null)
            {
                // A slope point serves as the fallback. A random get-off chip, if there is one,
                // replaces it with that chip's center and a third value of 2 or 1, chosen about
                // evenly.
                int[] pos = GetPlaySkiSlopPos(pac, dirPrev);
                List<MapChip> chips = GetOffPos();
                MapChip mc = (0 < chips.Count) ? chips[Lib.Random(chips.Count)] : null;
                if (mc != null)
                {
                    //並び場所が取得できたら変わる
                    int[] cent = map_.GetCellCenter(mc.ax_, mc.ay_);
                    pos = new int[] { cent[0], cent[1], ((Lib.Random(101) < 50) ? 2 : 1) };
                }
                if (pos != null) AddCommandSchoolMeeting(pos);
                else ForceGoHome(GO_HOME_TYPE_NORMAL);
            }
            return;
        }

        bool newVersion = true;
        if (newVersion)
        {
            // Gets off toward -1 when the last node is reversed, otherwise toward 1.
            AddCommandGetOffLift(dirPrev ? -1 : 1);
        }
        else
        {
            int[] pos = GetPlaySkiSlopPos(pac, dirPrev);
            if (pos != null)
            {
                skiAngle_ = ((pos[2] == 2) ? 206 : 333);
                AddCommandMoveRoute(pos[0], pos[1]);
                AddCommandState(1);
                AddCommandSkiStart(0);
            }
            else
            {
                ForceGoHome(GO_HOME_TYPE_NORMAL);
            }
        }
    }

    /// <summary> プレイエリアに入る</summary>
    int[] GetPlaySkiSlopPos(int[] c, bool reverse)
    {
        // Tries the play-area cells next to c in random order: (0, 1) and (1, 1) when reverse is
        // set, otherwise (1, 0) and (1, 1). Cells that fail CheckPlayAreaAry are skipped. Returns
        // a slope of the first usable chip as {x, z, angle}, or null if no cell has one.
        int[][] offsetVec = { new int[] { (reverse ? 0 : 1), (reverse ? 1 : 0) }, new int[] { 1, 1 } };
        int[] table = Lib.GetRandTable(offsetVec.Length);
        for (int i = 0; i < table.Length; ++i)
        {
            int x = c[0] + offsetVec[table[i]][0];
            int z = c[1] + offsetVec[table[i]][1];
            if (!map_.CheckPlayAreaAry(x, z))
            {
                continue;
            }
            // Each play-area cell spans 3 by 3 chips. Scaling by 3 gives the cell's first chip,
            // and each k from the order table picks column k % 3 and row k / 3. For example, cell
            // (4, 5) with k = 7 gives chip (13, 17).
            x *= 3;
            z *= 3;
            int[] ret = null;
            int[] chipOrder = Lib.GetRandTable(9);
            for (int j = 0; j < chipOrder.Length; ++j)
            {
                int ax = x + chipOrder[j] % 3;
                int ay = z + chipOrder[j] / 3;
                MapChip mc = map_.GetMapChip(ax, ay);
                // Chips that have something developed on them, or for which SearchSlope finds no
                // slope, are passed over. The first usable chip returns one of its slopes at
                // random.
                if (mc == null || mc.develop_ != null) continue;
                List<object[]> slopes = SearchSlope(mc.ax_, mc.ay_);
                if (slopes.Count <= 0) continue;
                object[] slope = slopes[Lib.Random(slopes.Count)];
                MapChip slopeChip = (MapChip)slope[0];
                int angle = (int)slope[1];
                int[] mcCenter = slopeChip.GetCellCenter();
                return new int[] { mcCenter[0], mcCenter[1], angle };
            }
        }
        return null;
    }
}
}
