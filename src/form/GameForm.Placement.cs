/*
 * Runs the placement side of the map form. It enters the develop, lift-build and lift-edit states,
 * works out the cursor frame and the dragged road rectangle with its price, places and removes
 * chips, runs the screenshot share flow, and renders the map. The current `state_` decides which
 * frame `GetBuildFrameInfo` produces. A drag start in `buildRoadStartX_`/`buildRoadStartY_` flows
 * through `GetDestructRect`, then `GetBuildRoadList`, then `GetBuildRoadPrice`. `DestructCheck`
 * validates a removal without changing anything, and `DestructChip` performs it. The arrays
 * `GetBuildChipInfoTmp_` and `getBuildRoadRect_tmp` are reused and overwritten on every call, so a
 * caller must copy a result before calling again.
 */
using System;
using System.Collections.Generic;
using kairo.unity;
using game;
using game.map;
using main;
using kairo.common.cfg;
using ext.util;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.util;
using java.lang;
using java.util;
using data;

namespace form
{
/**
 * 新規オブジェクト配置フォーム
 *
 * @version 1.0.0
 * @since 2014/11/18
 */
public partial class GameForm : MapFormBase
{
    /* ゲレンデ開拓 */
    public void DevelopMode()
    {
        // Candidates are the chips named by the map's develop data that pass both
        // `map.CheckDevelop` and the player's `WorkerCheck`; a chip failing either is skipped.
        List<game.map.MapChip> esArea = new List<game.map.MapChip>();

        Map map = (Map)GetCurrentMap();
        for (int i = 0; i < map.developData_.Count; i++)
        {
            Map.DevelopData data = map.developData_[i];
            game.map.MapChip esChip = map.mapchips_[data.ay_][data.ax_];
            if (!map.CheckDevelop(esChip))
            {
                continue;
            }

            if (!apdat_.player_.WorkerCheck(esChip))
            {
                continue;
            }

            esArea.Add(esChip);
        }

        // The develop state is entered only when at least one chip qualifies; otherwise the state
        // is left unchanged and a single popup replaces any open ones.
        if (0 < esArea.Count)
        {
            this.ChangeState(STATE_DEVELOP);
            this.developArea_ = esArea;

            //開拓地以外の時は開拓する場所までカメラを移動する。
            int minLen = int.MaxValue;
            int minLenIndex = 0;
            int[] pos = GetDrugPos();
            for (int i = 0; i < developArea_.Count; i++)
            {
                game.map.MapChip chip = developArea_[i];
                int dx = chip.x_ - pos[0];
                int dy = chip.y_ - pos[1];
                int len = dx * dx + dy * dy;
                if (len < minLen)
                {
                    minLen = len;
                    minLenIndex = i;
                }
            }
            // The camera target is the chosen chip's origin shifted by one `STEP_X` and two
            // `STEP_Y`.
            int sx = developArea_[minLenIndex].x_ + Map.STEP_X;
            int sy = developArea_[minLenIndex].y_ + Map.STEP_Y * 2;
            // Until the first-develop event has run, the target is handed to that event's command
            // instead of a plain camera command.
            if (!apdat_.eventList_[EventData.EV_FIRST_DEVELOP].CheckEvent())
            {
                AddCommandToObject(new int[] {sx, sy}, EventData.EV_FIRST_DEVELOP, string.Empty);
            }
            else
            {
                AddCommandCamera(sx, sy, 5, true);
            }
        }
        else
        {
            apdat_.RemoveAllPopup();
            apdat_.AddPopup(LT("開拓できる場所がありません"), null);
        }
    }

    public void BuildLiftMode(LiftModel model)
    {
        // Starts a new lift: the empty `LiftSet` gets only the model ID. `liftOldLength_` of -1
        // and a null `liftEdit_` mark it as new rather than an edit of an existing set.
        this.ChangeState(GameForm.STATE_SET_LIFT);

        this.editLift_ = new game.map.LiftSet(null);
        this.liftReverse_ = false;
        this.liftEnd_ = false;

        this.liftModel_ = model;
        this.editLift_.modelID_ = model.id_;

        // The player's map info is refreshed with the empty lift and both flags cleared, so the
        // display matches the fresh edit state.
        apdat_.player_.UpdataMapInfo(new game.Player.BuildLiftInfo(this.editLift_, this.liftReverse_ , this.liftEnd_), false);

        this.liftOldLength_ = -1;
        this.liftEdit_ = null;
    }

    public void EditLiftMode(game.map.LiftSet.Node node)
    {
        this.ChangeState(GameForm.STATE_SET_LIFT);

        // Edits a copy rather than the original: node copies go into a new `LiftSet` that shares
        // the original `id_`, while the original is kept in `liftEdit_`.
        game.map.LiftSet set = node.liftSet_;
        Map map = (Map)this.GetCurrentMap();

        this.editLift_ = new game.map.LiftSet(null);
        this.editLift_.id_ = set.id_;

        this.liftModel_ = set.GetModel();
        this.editLift_.modelID_ = liftModel_.id_;

        for (int i = 0; i < set.node_.Count; i++)
        {
            this.editLift_.node_.Add(set.node_[i].GetCopy(this.editLift_));
        }
        // The last node is dropped from the copy so that placement resumes from it. The set must
        // hold at least one node, since the index below is Count - 1. For example, a 4-node set
        // leaves 3 nodes, and `liftOldLength_` becomes 3.
        game.map.LiftSet.Node lastNode = this.editLift_.node_[this.editLift_.node_.Count - 1];
        this.editLift_.node_.RemoveAt(this.editLift_.node_.Count - 1);
        this.liftEnd_ = false;
        this.liftReverse_ = false;
        this.liftOldLength_ = this.editLift_.node_.Count;
        this.liftEdit_ = set;

        // The camera moves to the centre of the dropped node's cell, using the node saved before
        // its removal.
        int[] lastXY = map.GetCellCenter(lastNode.ax_, lastNode.ay_);
        this.Push(SubForm.CreateMoveCamera(lastXY[0], lastXY[1], 10));

        apdat_.player_.UpdataMapInfo(new game.Player.BuildLiftInfo(this.editLift_, this.liftReverse_ , this.liftEnd_), false);
    }

    /**
	 * 建設枠情報取得
	 *
	 * @return 枠情報配列
	 *         [モデルID, x, y, width, height]
	 */
    private int[] GetBuildFrameInfo()
    {
        // Returns null when there is no cursor chip, when the state is not one of the four handled
        // here, or when no model is resolved.
        MapChip chip = (MapChip)GetCursorChip();
        if (chip == null)
        {
            return null;
        }

        if (state_ != GameForm.STATE_BUILD
            && state_ != GameForm.STATE_REPLACE
            && state_ != GameForm.STATE_SET_LIFT
            && state_ != GameForm.STATE_DECONSTRUCTION
        ) {
            return null;
        }

        ChipModel model = null;
        int x = chip.ax_;
        int y = chip.ay_;
        int w = 1;
        int h = 1;
        // Width and height are swapped when `buildRotate_` is even. For example, a model 2 wide
        // and 3 high at rotation 0 gives w=3, h=2.
        bool rotate = buildRotate_ % 2 == 0;
        if (state_ == GameForm.STATE_BUILD)
        {
            model = apdat_.chipModelList_[buildNo_];
            if (model.IsGridBuildModel())
            {
                // Grid models snap to the last cell of their 3x3 block. For example, x=7 gives 6,
                // then 8.
                x = x / 3 * 3;
                y = y / 3 * 3;
                x += 2;
                y += 2;
            }
        }
        else if (state_ == GameForm.STATE_REPLACE)
        {
            // With a `replaceModel_` the frame is worked out as in build mode. Without one, a
            // replaceable building's own footprint is returned at once, anchored at its parent
            // chip and with no rotation swap.
            if (replaceModel_ != null)
            {
                model = replaceModel_;
                if (model.IsGridBuildModel())
                {
                    x = x / 3 * 3;
                    y = y / 3 * 3;
                    x += 2;
                    y += 2;
                }
            }
            else if (CheckReplace(chip))
            {
                BuildBase parentBuilding = chip.building_;
                GetBuildChipInfoTmp_[0] = parentBuilding.GetModel().id_;
                GetBuildChipInfoTmp_[1] = parentBuilding.parent_.ax_;
                GetBuildChipInfoTmp_[2] = parentBuilding.parent_.ay_;
                GetBuildChipInfoTmp_[3] = parentBuilding.width_;
                GetBuildChipInfoTmp_[4] = parentBuilding.height_;
                return GetBuildChipInfoTmp_;
            }
        }
        else if (state_ == GameForm.STATE_DECONSTRUCTION)
        {
            // In deconstruction, the frame is the footprint of the building under the cursor. If
            // the chip is not destructible or has no building, `model` stays null and the result
            // is null.
            if (chip != null && chip.IsDestruct(false))
            {
                BuildBase parentBuilding = chip.building_;
                if (parentBuilding != null)
                {
                    GetBuildChipInfoTmp_[0] = parentBuilding.GetModel().id_;
                    GetBuildChipInfoTmp_[1] = parentBuilding.parent_.ax_;
                    GetBuildChipInfoTmp_[2] = parentBuilding.parent_.ay_;
                    GetBuildChipInfoTmp_[3] = parentBuilding.width_;
                    GetBuildChipInfoTmp_[4] = parentBuilding.height_;
                    return GetBuildChipInfoTmp_;
                }
            }
        }
        else if (state_ == GameForm.STATE_SET_LIFT)
        {
            // Lift placement never rotates. A frame is shown only for the first node or once
            // `liftEnd_` is set; intermediate nodes leave `model` null.
            rotate = false;
            if (editLift_.node_.Count <= 0)
            {
                model = apdat_.chipModelList_[4];
            }
            else if (liftEnd_)
            {
                model = apdat_.chipModelList_[5];
            }
        }

        if (model == null)
        {
            return null;
        }

        if (model != null)
        {
            //向きに合わせて幅をいれかえ
            w = model.width_;
            h = model.height_;
            if (rotate)
            {
                w = model.height_;
                h = model.width_;
            }
        }
        // This shared array is overwritten by every call.
        GetBuildChipInfoTmp_[0] = model.id_;
        GetBuildChipInfoTmp_[1] = x;
        GetBuildChipInfoTmp_[2] = y;
        GetBuildChipInfoTmp_[3] = w;
        GetBuildChipInfoTmp_[4] = h;
        return GetBuildChipInfoTmp_;
    }

    public Vector GetBuildRoadList()
    {
        // Builds an entry [ax, ay, 0] for each chip inside the drag rectangle that passes
        // `CheckBuildFloor`. When no drag has started, the result is an empty Vector.
        int[] cur = GetCursor();
        Vector list = new Vector();

        Map map = (Map)GetCurrentMap();
        int[] curChip = map.GetCellLocation(cur[0], cur[1]);

        int[] rect = GetDestructRect();
        if (rect != null)
        {
            int iX = 0;
            int iY = 1;
            int iW = 2;
            int iH = 3;
            MapChip[][] chips = map.mapchips_;
            for (int y = rect[iY]; y < rect[iY] + rect[iH]; y++)
            {
                for (int x = rect[iX]; x < rect[iX] + rect[iW]; x++)
                {
                    // Cells failing `Lib.CheckLength` are skipped before `chips[y][x]` is indexed.
                    if (!Lib.CheckLength(chips, x, y))
                    {
                        continue;
                    }

                    MapChip chip = chips[y][x];
                    if (chip.CheckBuildFloor())
                    {
                        list.AddElement(new int[] {chip.ax_, chip.ay_, 0});
                    }
                }
            }
        }

        return list;
    }

    private int[] GetDestructRect()
    {
        // A start Y of -1 means no drag has begun.
        if (buildRoadStartY_ == -1)
        {
            return null;
        }

        Map map = (Map)GetCurrentMap();
        MapChip[][] c = ((Map)GetCurrentMap()).mapchips_;
        int[] cur = GetCursor();
        int[] curChip = map.GetCellLocation(cur[0], cur[1]);
        int sx = buildRoadStartX_;
        int sy = buildRoadStartY_;
        // Only the cursor end is clamped to the grid; the start is used as stored. The rectangle
        // is normalised and inclusive, so its size is at least 1x1. For example, start (5,2) and
        // cursor (3,4) give origin (3,2) and size 3x3.
        int ex  = AppData.Clamp(curChip[0], 0, c[0].Length - 1);
        int ey  = AppData.Clamp(curChip[1], 0, c.Length - 1);
        int minX = sx < ex ? sx : ex;
        int minY = sy < ey ? sy : ey;
        int maxX = sx < ex ? ex : sx;
        int maxY = sy < ey ? ey : sy;

        getBuildRoadRect_tmp[0] = minX;
        getBuildRoadRect_tmp[1] = minY;
        getBuildRoadRect_tmp[2] = maxX - minX + 1;
        getBuildRoadRect_tmp[3] = maxY - minY + 1;

        return getBuildRoadRect_tmp;
    }

    public int GetBuildRoadPrice()
    {
        int price = 0;

        // Each listed chip costs `buildCost_` unless its ground already has this model's ID. For
        // example, 6 cells with 2 already paved cost 4 * `buildCost_`.
        Vector list = GetBuildRoadList();
        ChipModel model = apdat_.chipModelList_[buildNo_];
        Map map = (Map)GetCurrentMap();
        for (int i = 0; i < list.Size(); i++)
        {
            int[] curChip = (int[])list.ElementAt(i);
            MapChip chip = map.mapchips_[curChip[1]][curChip[0]];
            if (chip.groundID_ == model.id_)
            {
                continue;
            }
            price += model.buildCost_;
        }

        return price;
    }

    public int DestructRoadPrice()
    {
        return 0;
    }

    public bool IsBuildState()
    {
        // Includes the cancel and develop states, which `GetBuildFrameInfo` gives no frame for.
        return
           state_ == GameForm.STATE_BUILD
        || state_ == GameForm.STATE_DECONSTRUCTION
        || state_ == GameForm.STATE_CANCEL
        || state_ == GameForm.STATE_REPLACE
        || state_ == GameForm.STATE_DEVELOP
        || state_ == GameForm.STATE_SET_LIFT;
    }

    public ChipBase GetBuildRoadLast()
    {
        int[] cur = GetBuildRoadLastLocation();
        // The cursor cell location is [x, y], so it indexes the chip grid as [y][x].
        return GetCurrentMap().GetMapChips()[cur[1]][cur[0]];
    }

    public int[] GetBuildRoadLastLocation()
    {
        return GetCurCellLocation();
    }

    /* ====================================================================== */
    // 店情報のセーブ・ロード（置き換えで戻すため）
    /* ====================================================================== */
    void SaveChipChipInfo(game.map.MapChip chip)
    {
        // Snapshots the stats of the Building under the chip. Any other occupant, or a null chip,
        // clears the snapshot.
        if (chip == null
            || ((chip.building_ is game.map.Building) == false)
        ) {
            this.saveShopInfo_ = null ;
            return ;
        }

        this.saveShopInfo_ = new SaveShopInfo( (game.map.Building)chip.building_ ) ;
    }

    void LoadChipChipInfo(game.map.MapChip chip)
    {
        // Applies the snapshot to the Building now on the chip, and the snapshot is then cleared.
        // If the chip no longer holds a Building, the snapshot is discarded unapplied.
        if (this.saveShopInfo_ == null) {
            return ;
        }

        if (chip == null
            || ((chip.building_ is game.map.Building) == false)
        ) {
            this.saveShopInfo_ = null ;
            return ;
        }

        game.map.Building building = (game.map.Building)chip.building_ ;
        GameForm.SaveShopInfo info = this.saveShopInfo_ ;

        building.guestNum_     = info.guestNum_ ;
        building.monthlyProfit_= info.monthlyProfit_ ;
        building.monthlyCost_  = info.monthlyCost_ ;
        building.foodProfit_   = info.foodProfit_ ;
        building.foodCost_     = info.foodCost_ ;
        building.foodStock_    = info.foodStock_ ;
        building.harvestTime_  = info.harvestTime_ ;

        this.saveShopInfo_ = null ;
    }

    /**
	 * オブジェクト配置
	 *
	 */
    public void BuildChip(MapChip chip, ChipModel model, sbyte build = 0, bool payMoney = true)
    {
        // Payment subtracts `buildCost_` and, for each harvest pair [index, amount], subtracts
        // that amount from the matching harvest entry.
        buildPush_ = new int[]{ 0 };
        //お金を払って
        if (payMoney)
        {
            apdat_.player_.AddMoney(Player.MONEY_TYPE_BUILD, - model.buildCost_);
            if (model.buildCostHarvest_ != null)
            {
                for (int i = 0; i < model.buildCostHarvest_.Length; i++)
                {
                    int harvestNo = model.buildCostHarvest_[i][0];
                    int harvestNum = model.buildCostHarvest_[i][1];
                    apdat_.harvestList_[harvestNo].Add(- harvestNum);
                }
            }
        }

        // The area info is used as [x, y, w, h], and the building is placed on the chip at the
        // area's far corner. For example, an area at (4,6) of size 2x3 builds on chip (5,8).
        int[] areaInfo = model.GetBuildAreaInfo(chip.ax_, chip.ay_, buildRotate_);
        int buildX = areaInfo[0] + (areaInfo[2] - 1);
        int buildY = areaInfo[1] + (areaInfo[3] - 1);

        chip = chip.map_.GetMapChip(buildX, buildY);
        // Rotation, light colour and extra rotation come from the current form fields, so these
        // must be set before calling.
        chip.Build(model.id_, build, (sbyte)buildRotate_, buildLightColor_, buildExRotate_);

        // ×１だったらDBから減らしておこうー
        if (model.noNumLimit_ == 1)
        {
            model.Add(-1);
        }

        // SE
        apdat_.PlaySe(25);

        // The map info is updated and the offscreen reset so the static layer is re-rendered with
        // the new chip.
        apdat_.player_.UpdataMapInfo(new Player.BuildChipInfo(model, this.buildRotate_), true);

        ResetOffscreen();
    }

    /**
	 * オブジェクト撤去
	 *
	 */
    public bool DestructChip(MapChip chip, bool effect = true, bool forceEntrance = false, bool forceRequiredRoomType = false)
    {
        // Returns false without side effects for a null or non-destructible chip.
        if (chip == null || !chip.IsDestruct(false))
        {
            return false;
        }

        bool destruct = false;

        if (chip.building_ is Building)
        {
            Building building = (Building)chip.building_;
            ChipModel model = building.GetModel();
            Map map = (Map)apdat_.player_.GetCurrentMap();
            // Removing a hotel is refused, with a dialog, if no other entrance would remain in the
            // hotel direction or none in any other direction. The building itself is excluded from
            // the count, and `forceEntrance` skips this check.
            if (model.type_ == ChipModel.Type.HOTEL
                && !forceEntrance)
            {
                int hotelEntCount = 0;
                int slopeEntCount = 0;
                for (int i = 0; i < map.entrance_.Count; i++)
                {
                    if (chip.building_ == map.entrance_[i])
                    {
                        continue;
                    }

                    if (map.entrance_[i].dir_ == Map.DIR_TO_HOTEL)
                    {
                        hotelEntCount++;
                    }
                    else
                    {
                        slopeEntCount++;
                    }
                }
                if (hotelEntCount == 0)
                {
                    Push(SubForm.MakeDialog(LT("ホテルに入れなくなります")));
                    return false;
                }
                if (slopeEntCount == 0)
                {
                    Push(SubForm.MakeDialog(LT("ゲレンデに出られなくなります")));
                    return false;
                }
            }

            // ×１だったDBに返しておこうー
            if (model.noNumLimit_ == 1)
            {
                model.Add(1);
            }

            // Passing `effect` as false skips the smoke and its sound.
            if (effect)
            {
                AddDestructSmoke(chip);
            }

            chip.Destruct();
            destruct = true;
        }
        else if (chip.building_ is game.map.LiftSet.Node)
        {
            // Every rider on every car is sent home before the lift's nodes are destroyed. The
            // loop runs from the end, so it stays correct if `ForceGoHome` removes the rider from
            // `humans_`.
            game.map.LiftSet.Node node = (game.map.LiftSet.Node)chip.building_;
            game.map.LiftSet set = node.liftSet_;
            for (int i = 0; i < set.lift_.Count; i++)
            {
                for (int ii = set.lift_[i].humans_.Count - 1; 0 <= ii; ii--)
                {
                    set.lift_[i].humans_[ii].ForceGoHome(0);
                }
            }

            for (int i = 0; i < set.node_.Count; i++)
            {
                game.map.LiftSet.Node eachNode = set.node_[i];
                // Each node's chip gets smoke, but the sound plays only for the first node. The
                // whole set is then removed from the map's lift list.
                AddDestructSmoke(eachNode.parent_, i == 0);
                eachNode.parent_.Destruct();
            }
            chip.map_.liftSet_.Remove(set);
            destruct = true;
        }

        if (destruct)
        {
            // After any removal the offscreen is reset, the map info is updated with {-1}, and a
            // removal effect is placed at the chip's cell with a wait of 40.
            ResetOffscreen();

            apdat_.player_.UpdataMapInfo(new int[] {-1}, true);

            /* エフェクト */
            this.buildEffectX_ = chip.ax_;
            this.buildEffectY_ = chip.ay_;
            this.buildEffectWait_ = 40;
        }

        return destruct;
    }

    public bool DestructCheck(MapChip chip)
    {
        List<game.map.MapChip> list = new List<game.map.MapChip>();
        list.Add(chip);
        return DestructCheck(list, null);
    }

    /// <summary>
    /// Checks the same rules as removal without changing anything, and stops at the first chip that
    /// fails, showing a dialog.
    /// </summary>
    private bool DestructCheck(List<game.map.MapChip> list, ChipModel replaceModel = null)
    {
        for (int i = 0; i < list.Count; i++)
        {
            MapChip chip = list[i];

            if (chip.building_ is Building)
            {
                Building building = (Building)chip.building_;
                ChipModel model = building.GetModel();

                Map map = (Map)apdat_.player_.GetCurrentMap();
                if (model.type_ == ChipModel.Type.HOTEL)
                {
                    int hotelEntCount = 0;
                    int slopeEntCount = 0;
                    for (int ii = 0; ii < map.entrance_.Count; ii++)
                    {
                        if (chip.building_ == map.entrance_[ii])
                        {
                            continue;
                        }

                        if (map.entrance_[ii].dir_ == Map.DIR_TO_HOTEL)
                        {
                            hotelEntCount++;
                        }
                        else
                        {
                            slopeEntCount++;
                        }
                    }
                    // Refused when no other entrance of a kind would remain.
                    if (hotelEntCount < 1)
                    {
                        Push(SubForm.MakeDialog(LT("ホテルに入れなくなります")));
                        return false;
                    }
                    if (slopeEntCount < 1)
                    {
                        Push(SubForm.MakeDialog(LT("ゲレンデに出れなくなります")));
                        return false;
                    }
                }

                // The last building of a required room type cannot go. A replacement of the same
                // type counts as one more. For example, one existing room plus a same-type
                // replacement gives 2, which is allowed; one room with no replacement gives 1,
                // which is refused.
                if (model.IsRequiredRoomType())
                {
                    int newCount = 0;
                    if (replaceModel != null && model.buildHotelType_ == replaceModel.buildHotelType_)
                    {
                        newCount = 1;
                    }
                    if (map.hotelBuildTypes_[model.buildHotelType_].Count + newCount <= 1)
                    {
                        Push(SubForm.MakeDialog(LT("<0>の<br>最後の一つは撤去できません", model.name_)));
                        return false;
                    }
                }
            }
            else if (chip.building_ is game.map.LiftSet.Node)
            {
                // A lift is refused when it is the map's only lift set.
                if (chip.map_.liftSet_.Count == 1)
                {
                    Push(SubForm.MakeDialog(LT("リフトの最後の一つは<br>撤去出来ません")));
                    return false;
                }
            }
        }
        return true;
    }

    private void AddDestructSmoke(MapChip chip, bool se = true)
    {
        if (se)
        {
            apdat_.PlaySe(SoundData.SE_DESTRUCTION);
        }

        // Places one effect at the centre of every area chip of the building, so `chip.building_`
        // must be non-null.
        for (int i = 0; i < chip.building_.areaChips_.Length; i++)
        {
            for (int ii = 0; ii < chip.building_.areaChips_[i].Length; ii++)
            {
                int cx = chip.building_.areaChips_[i][ii].x_ ;
                int cy = chip.building_.areaChips_[i][ii].y_ ;
                apdat_.AddEffect(1, cx + Map.CHIP_W / 2, cy + Map.CHIP_H / 2, 0);
            }
        }
    }

    private bool ProCapture()
    {
        // After a capture has started, nothing more is done while the share is pending. Otherwise
        // the cursor moves, PAD_B captures, and soft label 3 leaves without capturing.
        if (captured_)
        {
            return true;
        }

        MoveCursor();

        if (canvas_.CheckKeyPulse(Config.PAD_B))
        {
            Capture();
            return true;
        }

        if (apdat_.IsPushSoftLabel(3))
        {
            FinishCapture();
        }

        return true;
    }

    public void CaptureMode()
    {
        this.captured_ = false;
        // The quality setting is backed up and set to 0, then the offscreen is reset so the map
        // redraws at that setting before capture.
        this.captureBackupQuality_ = apdat_.save_.ints[DataKeys.DATA_QUALITY];
        apdat_.save_.ints[DataKeys.DATA_QUALITY] = 0;
        this.ResetOffscreen();
        ChangeState(STATE_CAPTURE);
    }

    void Capture()
    {
        captured_ = true;

        // The callback first restores the form through `FinishCapture`, then queues the finish
        // sub-form. If the capture flag is set and the first-painting event has not run, it also
        // queues a wait of 20 and that event.
        SNSShareUtil.ShareScreenshot(
            LT("きらめきスキー白書でゲレンデをつくっているんだよ\n#callelin\n"),
            cfg.MyConfig.SHARE_URL,
            delegate()
            {
                FinishCapture();

                AddCommandSubForm(STATE_CAPTURE_FINISH);

                if (apdat_.player_.CheckEventFlag(Player.FLAG_CAPTURE)
                    &&  !apdat_.eventList_[DataKeys.EVSEQ_FIRST_DRAW_PAINTING].CheckEvent()
                ) {
                    AddCommandWait(20);
                    AddCommandEvent(DataKeys.EVSEQ_FIRST_DRAW_PAINTING, Talk.CHAR_NONE, 0, string.Empty);
                }
            }
        );

    }

    void FinishCapture()
    {
        this.ChangeState(FORM_STATE);
        // The quality is restored before `ResetOffscreen` so that the static layer is rebuilt with
        // the user's setting, and then every form is redrawn.
        apdat_.save_.ints[DataKeys.DATA_QUALITY] = this.captureBackupQuality_;
        ResetOffscreen();
        this.formMan_.DrawAllForms();
    }

    public void ShowDebug(Graphics g, Map map, MapChip curChip, int ofsX, int ofsY)
    {
        if (!Config.DEBUG)
        {
            return;
        }
        if (curChip == null)
        {
            return;
        }

        if (pad_.hide_)
        {
            return;
        }
    }

    public override void  ScreenLayout(out int width, out int height, out kairo.unity.ui.Image.Format format, out kairo.unity.ui.Image.Filter filterMode)
    {
        // The screen is the game size scaled by 100 / `GetScaleMin()`, plus 1. For example, width
        // 960 at a minimum scale of 50 gives 1921.
        width = MyFormBase.view_.GetGameWidth() * 100 / GetScaleMin() + 1;
        height = MyFormBase.view_.GetGameHeight() * 100 / GetScaleMin() + 1;
        format = Image.Format.RGBA5555;
        filterMode = Image.Filter.NEAREST;
    }

    public override bool StaticRender(Graphics g, Offscreen offscreen)
    {
        MapBase map = GetCurrentMap();
        this.SetView();
        int camDivX = VIEW_X - this.camX_;
        int camDivY = VIEW_Y - this.camY_;

        //------------------
        // ステージを書く
        //------------------
        long sT0 = JSystem.CurrentTimeMillis();

        // Draws the whole map into the static layer and logs the time taken in milliseconds.
        // Clearing `resetOffscreen_` stops `RenderScreen` from rendering the statics again until
        // the next reset.
        map.DrawOffScreen(g, 0, 0, 0, 0, 0, 0);

        Log.Info("[ DrawOffScreen : " + (JSystem.CurrentTimeMillis() - sT0) + " ]");
        resetOffscreen_ = false;
        return true;
    }

    private bool IsNoDraw() {

        FormBase topForm = this.formMan_.GetTopForm();

        return false ;
    }

    public override bool RenderScreen(Graphics g, Offscreen offscreen)
    {
        // Balloons are disabled while blur is on, and the outer finally turns them back on even if
        // drawing throws.
        if (this.blur_.enabled)
        {
            data.BalloonData.ENABLE = false;
        }

        try
        {
            if (IsNoDraw()) {
                return true;
            }

            MapBase map = GetCurrentMap();
            ChipBase curChip = GetCursorChip();
            int camDivX = VIEW_X - this.camX_;
            int camDivY = VIEW_Y - this.camY_;
            bool pull = !sceneMode_;

            if (fadeType_ != FADE_NONE)
            {
                pull = false;

            }

            bool quality = apdat_.CheckQuality();
            int vw = VIEW_W;
            int vh = VIEW_H;
            try
            {
                // `VIEW_W` and `VIEW_H` are set to the game size only for this frame, and the
                // inner finally restores the previous values.
                VIEW_W = GetGameWidth();
                VIEW_H = GetGameHeight();
                map.SetDrawArea(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, -(VIEW_X - this.camX_), -(VIEW_Y - this.camY_), GetScale());

                offscreen.SetStaticsTransform(camDivX, camDivY, 0, 1, 1);


                //----------------------
                // ステージを書く
                //----------------------
                if (resetOffscreen_)
                {
                    // The statics are rendered again only after a reset has been requested since
                    // the last static render.
                    offscreen.RenderStatics();
                }

                //----------------------
                // Ｚオーダー用登録クリア
                //----------------------
                apdat_.ClearZSortObjects();

                UpdateOffscreen();

                if (map is Map)
                {
                    DrawMainMap(g, (Map)map, (MapChip)curChip, camDivX, camDivY);

                    // 雪は揺れています
                    this.snows_.Draw(g);

                    Map smap = (Map)map;
                }

            }
            finally
            {
                VIEW_W = vw;
                VIEW_H = vh;
            }

        }
        finally
        {
            data.BalloonData.ENABLE = true;
        }

        return true;
    }

}
}
