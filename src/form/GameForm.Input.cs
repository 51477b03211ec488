/*
 * Advances game time and handles cursor, camera and touch input for the map form. ProgressTime
 * adds seconds to the saved clock and rolls over days, years and seasons. It then runs hourly and
 * daily work on chips, buildings, sponsors, hotels and money, and shows results by pushing
 * subforms. MoveCursor runs per frame: keys, finger contact at the view edges during build drags,
 * or leftover fling speed move the cursor or camera. OnTouchCamera is fed by OnTouchEvent and
 * records its state in fields (drugPos_, drugEndPos_, touchCameraPoint_, touchCameraSpeed_,
 * touchBuildDrag_) that MoveCursor, GetDrugPos and the chip and human lookups read later.
 */
using System;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.math;
using kairo.unity.surface;
using kairo.unity.util;
using km = kairo.unity.math.KairoMath;
using ext.util;
using surface;
using main;
using kairo.unity.m3d4.util3d;
using java.lang;
using game;
using game.map;
using data;
using System.Collections.Generic;

namespace form
{
    public partial class GameForm : MapFormBase
    {
        /// <summary>
        /// Adds add seconds to the clock and runs every effect that depends on elapsed time. Hourly
        /// and daily blocks run at most once per call, however many hours or days the step crosses.
        /// It always returns false.
        /// </summary>
        public bool ProgressTime(int add, int frameCount)
        {
            //現在のマップを得る
            var map = (game.map.Map)apdat_.player_.GetCurrentMap();

            // In DEBUG builds ctrlPressed reads a key state; otherwise it is false.
            bool ctrlPressed = Config.DEBUG ? canvas_.CheckKeyState(Input.Key_M_0) : false;
            // errFunc_ and errLine_ are set as the method runs, marking how far it got.
            errFunc_ = 10;
            errLine_ = 0;
            int befMin = apdat_.save_.ints[IDX_MIN];
            // IDX_MIN holds seconds within the day: 3600 per hour, 86400 per day. befLunarDay is
            // the minute within the hour; for example 86000 gives hour 23 and minute (86000 -
            // 82800) / 60 = 53.
            int befHour = befMin / 3600;
            int befLunarDay = (befMin - (befHour * (60 * 60))) / 60;
            int befDay = apdat_.save_.ints[IDX_DAY];
            int befYear = apdat_.save_.ints[IDX_YEAR];

            errLine_ = 10000;
            apdat_.save_.ints[IDX_MIN] += add;
            errLine_ = 1;

            // befSeason is read after the add but before any day rollover, and the season depends
            // on the day, so it still reflects the old day.
            int befSeason = apdat_.GetSeason();

            // This loop handles steps longer than a day: each pass moves one day forward and takes
            // 86400 seconds off the clock until fewer than 86400 remain.
            while (86400 <= apdat_.save_.ints[IDX_MIN])
            {
                int daySeason = apdat_.GetSeason();
                apdat_.save_.ints[IDX_DAY]++;
                apdat_.save_.ints[IDX_MIN] -= 86400;

                // When the new day reaches a multiple of DAY_OF_MONTH it becomes 1, so a day
                // starting in 1..DAY_OF_MONTH-1 stays in that range.
                if (apdat_.save_.ints[IDX_DAY] % MyFormBase.DAY_OF_MONTH == 0)
                {
                    apdat_.save_.ints[IDX_DAY] = 1;
                }
                // The year advances on entering winter, compared with the season of the day before
                // each rollover; if several days roll in one call while still in winter, daySeason
                // is already winter for each and no extra year is added.
                if (daySeason != AppData.SEASON_WINTER && apdat_.GetSeason() == AppData.SEASON_WINTER)
                {
                    apdat_.save_.ints[IDX_YEAR]++;
                }
            }

            // The season is taken from the day after rollover. A change reloads season data and
            // resets the offscreen image here, and the winter/summer handling runs at the end.
            int nextSeason = apdat_.GetSeason(apdat_.save_.ints[IDX_DAY]);
            errLine_ = 2;
            if (befSeason != nextSeason)
            {
                apdat_.LoadSeason(nextSeason);
                ResetOffscreen();
            }
            // Each running invention gains the elapsed seconds. Once exeTime_ reaches time_, an
            // end subform is pushed.
            for (int i = 0; i < apdat_.inventionList_.Length; i++)
            {
                var invention = apdat_.inventionList_[i];
                if (invention.IsExe())
                {
                    invention.exeTime_ += add;
                    if (invention.time_ <= invention.exeTime_)
                    {
                        Push(SubForm.CreateInventionEnd(invention));
                    }
                }
            }
            // The sync countdown goes down by the elapsed seconds and stops at zero.
            apdat_.player_.state_[AP_SYNC_COUNT_DOWN] -= add;
            if (apdat_.player_.state_[AP_SYNC_COUNT_DOWN] < 0)
            {
                apdat_.player_.state_[AP_SYNC_COUNT_DOWN] = 0;
            }
            int newDay = apdat_.save_.ints[IDX_DAY];
            int newMin = apdat_.save_.ints[IDX_MIN];
            int newHour = newMin / 3600;
            int newLunarDay = (newMin - (newHour * (60 * 60))) / 60;
            // Example: 86000 plus 1000 wraps to 600 on the next day, giving new hour 0 and minute
            // 10. proMin_ = 10 - 53 = -43, which becomes 17. proHour_ = 0 - 23 = -23, and proSec_
            // = 600 - 86000, both taken from the wrapped clock.
            proSec_ = newMin - befMin;
            proMin_ = newLunarDay - befLunarDay;
            if (proMin_ < 0) proMin_ = 60 + proMin_;
            proHour_ = newHour - befHour;

            //プレイヤー処理
            apdat_.player_.Process(this, newHour, befHour != newHour, befDay != newDay);

            //1時間毎の処理
            if (newHour != befHour)
            {
                // Chips whose find_ is not 1 gain one buildEventTime_ unit per hour change. The
                // next loop gives chips with buildOk_ one buildTotalTime_ unit.
                for (int i = 0; i < apdat_.chipModelList_.Length; i++)
                {
                    ChipModel chip = apdat_.chipModelList_[i];
                    if (chip == null) continue;
                    if (chip.find_ == 1) continue;
                    chip.buildEventTime_++;
                }
                for (int i = 0; i < apdat_.chipModelList_.Length; i++)
                {
                    ChipModel chip = apdat_.chipModelList_[i];
                    if (chip == null) continue;
                    if (chip.buildOk_ == false) continue;
                    chip.buildTotalTime_ += 1;
                }

                // Only buildings whose model passes IsPisteHarvestChip(true) update their harvest.
                // The daily block below uses the same filter.
                for (int i = 0; i < map.buildAll_.Count; i++)
                {
                    Building build = map.buildAll_[i];
                    if (build.GetModel().IsPisteHarvestChip(true) == false) continue;
                    build.UpdateHarvest();
                }

                // Map info is refreshed only when the hour crosses into a different time zone.
                if (AppData.GetTimeZone(newHour) != AppData.GetTimeZone(befHour))
                {
                    //地図情報の変更
                    apdat_.player_.map_.UpdataMapInfo();
                }
                //早朝
                if (newHour == 1)
                {
                    apdat_.player_.AddBus();
                }

                // Contracted sponsors run their hourly work and lose one startMonth_ per hour
                // change. A sponsor whose count reaches zero or below is set to 0 and collected.
                // All of them are shown in one sorted contract-end subform.
                List<object> contractEndList = new List<object>();

                for (int i = 0; i < apdat_.sponsorList_.Length; i++)
                {
                    Sponsor sponsor = apdat_.sponsorList_[i];
                    if (sponsor.IsContract() == false) continue;

                    sponsor.OneHourProcess(this);
                    sponsor.startMonth_--;
                    if (sponsor.startMonth_ <= 0)
                    {
                        sponsor.startMonth_ = 0;
                        contractEndList.Add(sponsor);
                    }
                }
                if (0 < contractEndList.Count)
                {
                    Push(SubForm.CreateContractEndSort(contractEndList));
                }
            }
            //1日の更新
            if (befDay != apdat_.save_.ints[IDX_DAY])
            {
                // The popup appears once if any harvest building reports MonthHarvest as true, not
                // once per building.
                bool isHarvestInfo = false;
                for (int i = 0; i < map.buildAll_.Count; i++)
                {
                    Building build = map.buildAll_[i];
                    if (build.GetModel().IsPisteHarvestChip(true) == false) continue;
                    if (build.MonthHarvest())
                    {
                        isHarvestInfo = true;
                    }
                }
                if (isHarvestInfo)
                {
                    apdat_.AddPopup(LT("施設から資源を回収しました"), null);
                }

                // Outside winter, one random building from hotelBuildTypes_[2] gets a cue command
                // for its first clerk. The count check keeps Lib.Random from getting an empty
                // list.
                if (apdat_.IsWinter() == false && 0 < map.hotelBuildTypes_[2].Count)
                {
                    Building build = Lib.Random(map.hotelBuildTypes_[2]);
                    AddCommandToObject(build.clerks_[0], HumanBase.COMMAND_CUE, string.Empty);
                }

                // Rallies whose entrantWait_ is 0 are set to 1. Other values are left as they are.
                for (int i = 0; i < apdat_.rallyDataList_.Length; i++)
                {
                    RallyData rally = apdat_.rallyDataList_[i];
                    if (rally.entrantWait_ == 0)
                    {
                        rally.entrantWait_ = 1;
                    }
                }

                // Buildings with a guestNum_ table have every cell zeroed. Buildings without one
                // are skipped.
                for (int i = 0; i < map.hotelBuild_.Count; i++)
                {
                    Building build = map.hotelBuild_[i];
                    if (build.guestNum_ == null) continue;
                    for (int j = 0; j < build.guestNum_.Length; j++)
                    {
                        for (int k = 0; k < build.guestNum_[j].Length; k++)
                        {
                            build.guestNum_[j][k] = 0;
                        }
                    }
                }
                // Each facility model's foods gain the items its buildings sold in the period.
                Dictionary<ChipModel, int> sold = new Dictionary<ChipModel, int>();
                // Sales are summed per model before ResetShopInfo runs on the same buildings. Two
                // buildings of one model selling 3 and 5 give one CreateFoodAddExp push with 8.
                // Buildings with no sales add no entry.
                for (int i = 0; i < map.hotelBuild_.Count; i++)
                {
                    Building build = map.hotelBuild_[i];
                    if (build.saleNum_ <= 0) continue;
                    int n;
                    sold.TryGetValue(build.GetModel(), out n);
                    sold[build.GetModel()] = n + build.saleNum_;
                }
                foreach (KeyValuePair<ChipModel, int> e in sold)
                {
                    Push(SubForm.CreateFoodAddExp(e.Key, e.Value));
                }
                for (int i = 0; i < map.hotelBuild_.Count; i++)
                {
                    map.hotelBuild_[i].ResetShopInfo();
                }

                //月次の売り上げ計算
                apdat_.player_.count_[DATA_PLY_FOOD_TOTAL] = 0;
                // Both counters are read before they roll over: SALE_LAST takes SALE_MONTH's value
                // and SALE_MONTH is set to 0. The monthly report gets the values from before the
                // roll.
                int workerCost = apdat_.player_.count_[DATA_PLY_SALE_LAST];	//先月
                int salarycount = apdat_.player_.count_[DATA_PLY_SALE_MONTH];	//今月
                long profit = apdat_.player_.GetMonthProfit();

                apdat_.player_.count_[DATA_PLY_SALE_LAST] = apdat_.player_.count_[DATA_PLY_SALE_MONTH];
                apdat_.player_.count_[DATA_PLY_SALE_MONTH] = 0;
                apdat_.player_.count_[DATA_PLY_HOTEL_MON_NEW] = 0;	//月内での新規顧客数初期化
                apdat_.player_.InitMoneyTable(true);
                reserveSave_ = true;

                //支出 設備費
                int[] facilityCost = map.GetRunningCost();
                // Only the first element of the running-cost array is charged as a negative
                // running-money entry and passed on to the report.
                apdat_.player_.AddMoney(Player.MONEY_TYPE_RUNNING, -facilityCost[0]);

                apdat_.player_.CreateMonthlyReport(profit, workerCost, salarycount, facilityCost[0]);

                //評価を出す
                map.SaveOldScore();

                //地形情報
                map.UpdataMapInfo();

                map.CreateScoreEffect();
            }

            // Entering winter adds a new SeasonInfo record. Entering summer pushes the season
            // subform. Other season changes only do the reload done earlier.
            if (befSeason != nextSeason)
            {
                //季節情報の整理
                if (nextSeason == AppData.SEASON_WINTER)
                {
                    apdat_.player_.seasonInfoList_.Add(new Player.SeasonInfo());
                }
                else if (nextSeason == AppData.SEASON_SUMMER)
                {
                    Push(new SubForm(SubForm.FORM_SEASON));
                }
            }
            // A year change, which only happens when rollover enters winter, resets the yearly
            // new-person count and the yearly money table.
            if (befYear != apdat_.save_.ints[IDX_YEAR])
            {
                apdat_.player_.count_[DATA_PLY_PERSON_NEW] = 0;	//年内での新規顧客数初期化
                apdat_.player_.InitMoneyTable(false);
            }
            return false;
        }

        /// <summary>
        /// Called per frame. It moves the map cursor, build cursor or camera from the pressed keys,
        /// from the finger at the view edges during a build drag, or from leftover fling speed. It
        /// returns whether the cursor position changed, except on the fling path, which always
        /// returns true.
        /// </summary>
        public bool MoveCursor()
        {
            //カーソル加速係数
            this.cursorAccel_ = AppData.Clamp(diffKeyTime_ / 50.0f, 1.0f, 2.0f);

            int moveX = 0;
            int moveY = 0;
            int stepX;
            int stepY;
            // The step grows the longer movement is held. Example with accel 1.5: up to press
            // count 2 the steps are x 4 / y 6, up to 13 they are 9 / 12, after that 18 / 15.
            if (cursorPressCnt_ <= (int)(3f / cursorAccel_))
            {
                stepX = (int)(3 * cursorAccel_);
                stepY = (int)(4 * cursorAccel_);
            }
            else if (cursorPressCnt_ <= (int)(20f / cursorAccel_))
            {
                stepX = (int)(6 * cursorAccel_);
                stepY = (int)(8 * cursorAccel_);
            }
            else
            {
                stepX = (int)(12 * cursorAccel_);
                stepY = (int)(10 * cursorAccel_);
            }

            // The four key-state flags are taken as up, down, left and right. Any of them clears
            // drugEndPos_, so later chip lookups follow the cursor again.
            bool btUp = canvas_.CheckKeyState(131072);
            bool btDown = canvas_.CheckKeyState(524288);
            bool btLeft = canvas_.CheckKeyState(65536);
            bool btRight = canvas_.CheckKeyState(262144);

            bool isTouchChangeDir = false;
            if (btUp || btDown || btLeft || btRight)
            {
                drugEndPos_ = null;
            }

            if (!btUp && !btDown && !btLeft && !btRight)
            {
                // With no key held, a build drag whose finger is within 24 pixels of a view edge
                // acts like the matching direction key. The bottom edge is measured from VIEW_H -
                // 22. Two edges at a corner give a diagonal.
                if (IsBuildState() &&
                    view_.CheckFirstTouch(17) &&
                    isBuildTrack_ == false &&
                    touchBuildDrag_)
                {
                    int lx = view_.lastTouchX;
                    int ly = view_.lastTouchY;
                    int w = VIEW_W;
                    int h = VIEW_H - 22;
                    if (ly < VIEW_Y + 24)
                    {
                        btUp = true;
                    }
                    if (VIEW_X + w - 24 < lx)
                    {
                        btRight = true;
                    }
                    if (VIEW_Y + h - 24 < ly)
                    {
                        btDown = true;
                    }
                    if (lx < VIEW_X + 24)
                    {
                        btLeft = true;
                    }

                    isTouchChangeDir = btUp || btRight || btDown || btLeft;
                }
            }

            //上下左右：
            if (btRight && btUp)
            {	//NE
                moveX = stepY / 1;
                moveY = -(stepY / 2);
            }
            else if (btRight && btDown)
            {  //SE
                moveX = stepY / 1;
                moveY = (stepY / 2);
            }
            else if (btLeft && btUp)
            {  //NW
                moveX = -(stepY / 1);
                moveY = -(stepY / 2);
            }
            else if (btLeft && btDown)
            {  //SW
                moveX = -(stepY / 1);
                moveY = (stepY / 2);
            }
            else if (btUp)
            {  //N
                moveY = -stepX;
            }
            else if (btDown)
            {  //S
                moveY = stepX;
            }
            else if (btRight)
            {  //E
                moveX = stepX;
            }
            else if (btLeft)
            {  //W
                moveX = -stepX;
            }

            int befPosX, befPosY;
            //適用前のカーソル位置調べ
            if (mode_ == MODE_MAP)
            {
                befPosX = mapCursorX_;
                befPosY = mapCursorY_;
            }
            else
            {
                int[] cu = GetCursor();
                befPosX = cu[0];
                befPosY = cu[1];
            }
            int tmpX = befPosX;
            int tmpY = befPosY;

            // With no movement input, the press count resets and any fling speed left from a touch
            // release keeps scrolling.
            if (moveX == 0 && moveY == 0)
            {
                cursorPressCnt_ = 0;
                if (touchCameraSpeed_.GetX() != 0 || touchCameraSpeed_.GetZ() != 0)
                {
                    // Speed builds up in a fractional accumulator. Each frame the speed is divided
                    // by 1.75, and an x or z part below 0.5 in size becomes 0. Only the whole part
                    // of the accumulator is applied, and the rest stays. Example: speed 10 moves
                    // 10; then the speed is about 5.71, which moves 5 and keeps about 0.71.
                    touchCameraDecimal_.Add(touchCameraSpeed_);
                    touchCameraSpeed_.Set(
                        touchCameraSpeed_.GetX() / 1.75f,
                        touchCameraSpeed_.GetY() / 1.75f,
                        touchCameraSpeed_.GetZ() / 1.75f);
                    if (JMath.Abs(touchCameraSpeed_.GetX()) < 0.5f)
                    {
                        touchCameraSpeed_.SetX(0);
                    }
                    if (JMath.Abs(touchCameraSpeed_.GetZ()) < 0.5f)
                    {
                        touchCameraSpeed_.SetZ(0);
                    }

                    moveX = (int)touchCameraDecimal_.GetX();
                    moveY = (int)touchCameraDecimal_.GetZ();
                    touchCameraDecimal_.Add(-moveX, 0, -moveY);

                    // In build state the fling moves the cursor, and AddBuildCursor keeps it
                    // inside the map box. Otherwise it moves the camera.
                    if (IsBuildState())
                    {
                        int[] cu = GetCursor();
                        var re = AddBuildCursor(cu[0], cu[1], moveX, moveY);
                        if (re != null)
                        {
                            SetCursor(cu[0] + re[0], cu[1] + re[1]);
                        }
                        else
                        {
                            SetCursor(cu[0] + moveX, cu[1] + moveY);
                        }
                    }
                    else
                    {
                        SetCameraPosition(camX_ + moveX, camY_ + moveY, true);
                    }
                    return true;
                }
            }
            else
            {
                ++cursorPressCnt_;

                // Edge scrolling during a build drag keeps the cursor inside the map box and
                // clamps the camera to the map's view origin. The far camera limit is the box's
                // far edge minus the game width or height.
                if (isTouchChangeDir)
                {
                    //マップの外には行かせないようにする
                    MapBase curMap = GetCurrentMap();
                    int xLimit = curMap.bboxX_ + curMap.bboxW_;
                    int yLimit = curMap.bboxY_ + curMap.bboxH_;
                    int[] cu = GetCursor();
                    int tx = AppData.Clamp(cu[0] + moveX, curMap.bboxX_, xLimit);
                    int ty = AppData.Clamp(cu[1] + moveY, curMap.bboxY_, yLimit);
                    DirectSetCursor(tx, ty);

                    camX_ = AppData.Clamp(camX_ + moveX, curMap.viewX_, xLimit - GetGameWidth());
                    camY_ = AppData.ClampMin(camY_ + moveY, curMap.viewY_);
                    camY_ = AppData.ClampMax(camY_, yLimit - GetGameHeight());

                }
                else
                {
                    // After a touch, the cursor first snaps to the centre of the view before the
                    // key move is applied.
                    if (touchCursorRevision_)
                    {
                        SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
                        touchCursorRevision_ = false;
                    }
                    SetCursor(befPosX + moveX, befPosY + moveY);
                }
                // Key or edge movement stops any fling speed.
                touchCameraSpeed_.Set(0, 0, 0);
            }
            if (mode_ == MODE_MAP)
            {
                befPosX = mapCursorX_;
                befPosY = mapCursorY_;
            }
            else
            {
                int[] cu = GetCursor();
                befPosX = cu[0];
                befPosY = cu[1];
            }
            // Movement restarts the cursor hide countdown. A frame without movement counts it
            // down, with a floor of 0.
            bool isChange = tmpX != befPosX || tmpY != befPosY;
            if (isChange)
            {
                cursorHideWait_ = CURSOR_HIDE_WAIT;
            }
            else
            {
                cursorHideWait_ = AppData.ClampMin(cursorHideWait_ - 1, 0);
            }
            return isChange;
        }

        /// <summary>
        /// Returns the offset to apply to a build cursor at (x, y). Inside the map box the move is
        /// kept only if the target is also inside; otherwise the offset is zero. Outside the box
        /// the request is ignored and the offset pulls the cursor back to the box edge. Example:
        /// box x 100..300 and x = 320 gives tx = -20.
        /// </summary>
        private int[] AddBuildCursor(int x, int y, int addX, int addY)
        {
            MapBase curMap = GetCurrentMap();
            if (km.CheckHitPointRect(x, y, curMap.bboxX_, curMap.bboxY_, curMap.bboxW_, curMap.bboxH_))
            {
                if (km.CheckHitPointRect(x + addX, y + addY, curMap.bboxX_, curMap.bboxY_, curMap.bboxW_, curMap.bboxH_))
                {
                    return new int[] { addX, addY };
                }
                return new int[2];
            }
            int tx = 0; int ty = 0;
            if (x < curMap.bboxX_) tx = curMap.bboxX_ - x;
            if (curMap.bboxX_ + curMap.bboxW_ < x) tx = curMap.bboxX_ + curMap.bboxW_ - x;
            if (y < curMap.bboxY_) ty = curMap.bboxY_ - y;
            if (curMap.bboxY_ + curMap.bboxH_ < y) ty = curMap.bboxY_ + curMap.bboxH_ - y;
            return new int[] { tx, ty };
        }

        public ChipBase GetCursorChip()
        {
            return GetCursorChip(true);
        }
        /// <summary>
        /// Finds the chip under the position chosen by GetDrugPos. If the cell lookup throws, it
        /// logs the error and returns null.
        /// </summary>
        private ChipBase GetCursorChip(bool flag)
        {
            MapBase map = GetCurrentMap();
            if (map == null) return null;
            int[] drug = GetDrugPos();
            int num = 0;
            try
            {
                int[] locations = map.GetCellLocation(drug[0], drug[1]);

                return map.GetAryBaseChip(locations[0], locations[1]);
            }
            catch (System.Exception)
            {
                Lib.Log("err=" + num);
            }
            return null;
        }
        /// <summary>
        /// Returns the cell under the GetDrugPos position in a reused field array, so each call
        /// overwrites what the last one returned.
        /// </summary>
        private int[] GetCurCellLocation()
        {
            MapBase map = GetCurrentMap();
            int[] drug = GetDrugPos();
            int[] locations = map.GetCellLocation(drug[0], drug[1]);

            this.getCurCellLocation_tmp[0] = locations[0];
            this.getCurCellLocation_tmp[1] = locations[1];

            return this.getCurCellLocation_tmp;
        }
        /// <summary>
        /// Setting a type resets the frame counter, so the fade starts over.
        /// </summary>
        public void SetFadeType(int type)
        {
            fadeFrame_ = 0;
            fadeType_ = type;
        }
        /// <summary>
        /// Plays track 2 in winter and track 1 in any other season.
        /// </summary>
        public void PlayBGM()
        {
            if (apdat_.GetSeason() == AppData.SEASON_WINTER)
            {
                apdat_.PlayBgm(2);
            }
            else
            {
                apdat_.PlayBgm(1);
            }
        }
        /// <summary>
        /// Right-anchors an x that is laid out for a 240-wide area. The result keeps the same
        /// distance from the right edge of the usable width, which is the game width minus both
        /// side widths. Example: width 320 and value 200 give 320 - 40 = 280.
        /// </summary>
        public static int ANCRX(int value)
        {
            int w = view_.GetGameWidth() - view_.GetSideSoftWidth(false) * 2;
            if (w == 240)
            {
                return value;
            }
            return w - (240 - value);
        }
        /// <summary>
        /// Only the upper 16 bits of type are compared. Type 0 and 2097152 give 0, and all other
        /// types go to the base class.
        /// </summary>
        public override int GetTouchValue(int type, int index)
        {
            type &= unchecked((int)0xFFFF0000);
            if (type == 0) return 0;
            switch (type)
            {
                case 2097152:
                    return 0;            //なにも返さない
            }
            return base.GetTouchValue(type, index);
        }

        /// <summary>
        /// The 2097152 type toggles state_ between 0 and 9. Any state other than 0 goes to 0. Other
        /// types go to the base, and any exception there is swallowed and only logged in DEBUG
        /// builds.
        /// </summary>
        public override void SetTouchValue(int type, int value)
        {
            type &= unchecked((int)0xFFFF0000);
            if (type == 0) return;
            switch (type)
            {
                case 2097152:
                    ChangeState(state_ == 0 ? 9 : 0);
                    break;
                default:
                    try
                    {
                        base.SetTouchValue(type, value);
                    }
                    catch (System.Exception e)
                    {
                        if (Config.DEBUG)
                        {
                            Log.Info(e);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Touches on component 17, the map, are passed to OnTouchCamera and return false. All
        /// other components return true.
        /// </summary>
        public override bool OnTouchEvent(TouchEvent e)
        {
            switch (e.component.id)
            {
                case 17:
                    //マップの上の操作
                    OnTouchCamera(e.type, e.component.value, e);
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Handles one map touch event by its type. Nothing happens while a script is queued. Case
        /// 0 resets the touch state and picks what the touch targets. Case 8 drags the cursor or
        /// camera. Case 5 runs when no drag was recorded. Case 1 turns the drag into fling speed.
        /// Case 12 applies pinch zoom.
        /// </summary>
        public void OnTouchCamera(int type, int v, TouchEvent e)
        {
            if (0 < script_.Count)
            {
                return;
            }

            TouchComponent comp = e.component;
            int[] p = null;
            // Screen to world conversion: scale is a percentage, so at scale 200 a touch 100
            // pixels right of the view lands camX_ + 50. The drag deltas x and y are scaled the
            // same way.
            int tx = camX_ + e.x * 100 / GetScale();
            int ty = camY_ + (e.y - VIEW_Y) * 100 / GetScale();
            float x = (e.dx * 100) / GetScale();
            float y = (e.dy * 100) / GetScale();

            bool blockSetCameraPosition = false;

            switch (type)
            {
                case 0:
                    {
                        // This reset clears touchCameraPoint_, which later tells case 5 whether
                        // the finger moved.
                        InitTouchInfo(e.x, e.y);
                        if (state_ == 9)
                        {
                            int[] touchPoint = GetTouchPoint(e);
                            if (touchPoint != null)
                            {
                                DirectSetCursor(touchPoint[0], touchPoint[1]);
                            }
                        }
                        else if (state_ == 0)
                        {
                            if (mode_ == MODE_MAIN && focus_ == null)
                            {
                                DirectSetCursor(tx, ty);
                            }
                            else if (mode_ == MODE_MAP)
                            {
                                mapCursorX_ = tx;
                                mapCursorY_ = ty;
                            }
                            touchCursorRevision_ = true;
                            // drugPos_ is set so GetTouchHuman tests the touched point. A hit
                            // clears it, switches focus with a touch effect and sets the normal
                            // camera mode. A touch on empty ground drops focus.
                            drugPos_ = new int[2] { tx, ty };
                            if (state_ == 0)
                            {
                                HumanBase chara = GetTouchHuman();
                                if (chara != null)
                                {
                                    drugPos_ = null;
                                    if (chara != focus_)
                                    {
                                        TouchEffect me = view_.AddEffect(TouchEffect.ID_HUMAN, 0, 0, -1, null);
                                        int vx = VIEW_X - camX_;
                                        int vy = VIEW_Y - camY_;
                                        me.arg_ = new object[] { chara, vx, vy };
                                        focus_ = chara;
                                        cameraMode_ = CAMERA_MODE_NORMAL;
                                    }
                                }
                                else
                                {
                                    focus_ = null;
                                    cameraMode_ = CAMERA_MODE_NORMAL;
                                }
                            }
                        }
                        else if (state_ == STATE_DEVELOP || state_ == STATE_DEVELOP_RESERVE)
                        {
                            DirectSetCursor(tx, ty);
                            touchCursorRevision_ = true;
                            drugPos_ = new int[] { tx, ty };
                        }
                        else if (IsBuildState())
                        {
                            // In build states, drugPos_ points at the touch only while
                            // GetCursorChip looks up the chip under it. If there is no chip, the
                            // cell comes from the map directly.
                            touchBuildDrag_ = false;
                            drugPos_ = new int[] { tx, ty };
                            MapBase map = GetCurrentMap();
                            ChipBase tb = GetCursorChip();
                            int ax = -1;
                            int ay = -1;
                            if (tb != null)
                            {
                                ax = tb.ax_;
                                ay = tb.ay_;
                            }
                            else
                            {
                                int[] cur = map.GetCellLocation(tx, ty);
                                ax = cur[0];
                                ay = cur[1];
                            }

                            drugPos_ = null;
                            //道路建造の始点が前後しないように
                            int[] lo = GetBuildRoadLastLocation();
                            if (blockSetCameraPosition)
                            {
                                touchDragCamera_ = false;
                            }
                            // A build drag starts only when the touch lands on the last road build
                            // location or inside its frame block, as tested by CheckTouchCell.
                            // Camera dragging is then turned off for this touch.
                            if ((ax == lo[0] && ay == lo[1])
                                || CheckTouchCell(lo[0], lo[1], tx, ty)
                                //指をすっとばしている場合もドラッグを許可
                                )
                            {
                                touchBuildDrag_ = true;
                                touchDragCamera_ = false;

                                // With no road start set in the cancel state, a zero entry in
                                // touchCameraPoint_ makes case 5 skip its tap handling on release.
                                if (state_ == STATE_CANCEL && buildRoadStartX_ == -1)
                                {
                                    //開始座標が決まっていないので、指の位置にあるセルをデータに入れる
                                    touchCameraPoint_.AddElement(new int[2]);
                                    canvas_.KeyClick(1048576);
                                }
                            }
                        }
                        break;
                    }
                case 8:
                    {
                        // Multi-touch moves are ignored here, leaving them to the pinch case.
                        if (UnityEngine.Input.touchCount >= 2) break;
                        // Until the finger leaves a 4-pixel square around the down point, moves
                        // are ignored. After that, buildLock_ stays off for the rest of the touch.
                        if (buildLock_ &&
                            JMath.Abs(buildDownX_ - e.x) < 4 &&
                            JMath.Abs(buildDownY_ - e.y) < 4)
                        {
                            //開始位置から動いていないなら
                            break;
                        }
                        buildLock_ = false;
                        drugEndPos_ = null;
                        if (touchDragCamera_)
                        {
                            if (touchCursorRevision_)
                            {
                                SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
                                touchCursorRevision_ = false;
                            }
                            //移動距離が大きいならスキップ
                            if (x * x + y * y > 625f)
                            {
                                touchSkip_ = true;
                            }
                            if (IsBuildState())
                            {
                                int[] cu = GetCursor();
                                // The build cursor moves against the drag. If the target leaves
                                // the map box on an axis, that axis is set one unit inside the box
                                // edge. Example: box x 100 and width 200 with nx 310 gives 299.
                                int nx = cu[0] - (int)x;
                                int ny = cu[1] - (int)y;

                                int tx2 = cu[0] - (int)x;
                                int ty2 = cu[1] - (int)y;
                                //マップの外には行かせないようにする
                                MapBase curMap = GetCurrentMap();
                                if (nx < curMap.bboxX_) tx2 = curMap.bboxX_ + 1;
                                if (curMap.bboxX_ + curMap.bboxW_ < nx) tx2 = curMap.bboxX_ + curMap.bboxW_ - 1;
                                if (ny < curMap.bboxY_) ty2 = curMap.bboxY_ + 1;
                                if (curMap.bboxY_ + curMap.bboxH_ < ny) ty2 = curMap.bboxY_ + curMap.bboxH_ - 1;

                                SetCursor(tx2, ty2);
                            }
                            else if (state_ == 9)
                            {
                                MapBase curMap = GetCurrentMap();
                                this.camX_ = curMap.curX_ - GetGameWidth() / 2;
                                this.camY_ = curMap.curY_ - GetGameHeight() / 2;

                                SetCameraPosition(camX_ + (int)(x * SCALE), (int)(camY_ + y * SCALE), true);
                            }
                            else
                            {
                                SetCameraPosition(camX_ - (int)x, camY_ - (int)y, true);
                            }
                        }
                        // During a build drag the cursor follows the finger's world position
                        // directly.
                        if (touchBuildDrag_ || blockSetCameraPosition)
                        {
                            DirectSetCursor(tx, ty);
                        }
                        if (IsBuildState())
                        {
                            cursorHideWait_ = CURSOR_HIDE_WAIT;
                        }
                        //前の情報を削除
                        p = null;
                        // touchCameraPoint_ keeps the last five deltas with the newest at index 0.
                        // When it is full, the oldest array is reused for the new delta.
                        if (touchCameraPoint_.Size() < 5)
                        {
                            p = new int[] { (int)x, (int)y };
                        }
                        else
                        {
                            p = (int[])touchCameraPoint_.LastElement();
                            p[0] = (int)x;
                            p[1] = (int)y;
                            touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
                        }
                        touchCameraPoint_.InsertElementAt(p, 0);
                        break;
                    }
                case 5:
                    {
                        // The tap branch runs only when no drag delta was recorded since the touch
                        // began.
                        if (touchCameraPoint_.Size() == 0)
                        {
                            if (state_ == 0)
                            {
                                drugPos_ = new int[] { tx, ty };
                                HumanBase chara = GetTouchHuman();
                                if (focus_ != null)
                                {
                                    //フォーカスが当たっていたら
                                    if (cameraMode_ == CAMERA_MODE_PURSUIT)
                                    {
                                        int w = 27;
                                        int h = 31;
                                        int lx = focus_.drawX_ - w / 2;
                                        int ly = focus_.drawY_ - h - focus_.drawH_ / 4096;
                                        bool isHit = lx < tx && tx < lx + w && ly < ty && ty < ly + h;
                                        if (isHit && focus_.Visible())
                                        {
                                            canvas_.KeyClick(1048576);
                                        }
                                    }
                                    else
                                    {
                                        SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
                                        //先にカーソル位置を変更してから追従に切り替え
                                        cameraMode_ = CAMERA_MODE_PURSUIT;

                                        drugPos_ = null;

                                        if (focus_ is LiftSet.Lift)
                                        {
                                            drugPos_ = null;
                                        }
                                        else
                                        {
                                            buildCommand_ = new BuildCommand(this);
                                            if (buildCommand_.Init(focus_) == false)
                                            {
                                                buildCommand_ = null;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    canvas_.KeyClick(1048576);
                                }
                            }
                            else if (state_ == STATE_DEVELOP || state_ == STATE_DEVELOP_RESERVE)
                            {
                                canvas_.KeyClick(1048576);
                            }
                            else if (state_ == 9)
                            {
                                // The minimap area test is moved up by half of VIEW_Y. A hit
                                // centres the camera on the map cursor before the click.
                                int[] area = miniTouchArea_;
                                if (km.CheckHitPointRect(e.x, e.y, area[0], area[1] - VIEW_Y / 2, area[2], area[3]))
                                {
                                    MapBase curMap = GetCurrentMap();
                                    camX_ = curMap.curX_ - GetGameWidth() / 2;
                                    camY_ = curMap.curY_ - GetGameHeight() / 2;
                                    canvas_.KeyClick(1048576);
                                }
                            }

                            // Releasing after a build drag clicks, and in the build state it also
                            // shows a map-chip effect at the current cell with the build number.
                            if (touchBuildDrag_)
                            {
                                //ドラッグしていて離したのなら、セットする
                                canvas_.KeyClick(1048576);
                                if (state_ == STATE_BUILD)
                                {
                                    int[] cu = GetCurCellLocation();
                                    TouchEffect me = view_.AddEffect(TouchEffect.ID_MAPCHIP, 0, 0, -1, null);
                                    me.arg_ = new int[] { cu[0], cu[1], buildNo_ };
                                }
                            }
                            else if (IsBuildState())
                            {
                                //建物上で指を離したなら、その上座標にズームを合わせる
                                int itx = camX_ + e.x * 100 / GetScale();
                                int ity = camY_ + (e.y - VIEW_Y) * 100 / GetScale();

                                drugPos_ = new int[] { itx, ity };

                                MapBase curMap = GetCurrentMap();
                                ChipBase tb = GetCursorChip();
                                drugPos_ = null;
                                if (tb != null)
                                {
                                    int tx2 = tb.x_ + curMap.STEP_X;
                                    int ty2 = tb.y_ + curMap.STEP_Y;

                                    Push(SubForm.CreateMoveCamera(tx2, ty2, 20));
                                }
                            }


                        }
                        break;
                    }
                case 1:
                    {
                        // The fling speed is this event's delta minus the newest stored one. The
                        // accumulator is cleared so MoveCursor starts fresh.
                        if (touchCameraPoint_.Size() > 0 && touchDragCamera_)
                        {
                            int[] first = (int[])touchCameraPoint_.FirstElement();
                            touchCameraSpeed_.Set(
                                (int)x - first[0],
                                0,
                                (int)y - first[1]);
                            touchCameraDecimal_.Set(0, 0, 0);
                        }
                        // The last touched point is kept in drugEndPos_, with CURSOR_HIDE_WAIT as
                        // a third value. GetDrugPos returns it until the next touch or key move
                        // clears it.
                        if (drugPos_ != null)
                        {
                            drugEndPos_ = new int[] { drugPos_[0], drugPos_[1], CURSOR_HIDE_WAIT };
                        }
                        touchDragCamera_ = false;
                        drugPos_ = null;
                        break;
                    }
                case 12:
                    {
                        touchBuildDrag_ = false;
                        // pinchScaleValue_ may go PINCH_SACLE_PADDING above the maximum. Above 100
                        // the padding is subtracted with a floor of 100, so values from 100 to 100
                        // + padding all show scale 100.
                        pinchScaleValue_ = AppData.Clamp(
                            pinchScaleValue_ + e.pinch,
                            GetScaleMin(),
                            GetScaleMax() + PINCH_SACLE_PADDING);

                        int js = pinchScaleValue_;
                        if (js > 100)
                        {
                            js = AppData.ClampMin(js - PINCH_SACLE_PADDING, 100);
                        }
                        SetScale(js);
                        touchDragCamera_ = false;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Chip and human lookups use the released point first, then the held touch point, then the
        /// cursor.
        /// </summary>
        private int[] GetDrugPos()
        {
            if (drugEndPos_ != null)
            {
                return drugEndPos_;
            }
            return drugPos_ != null ? drugPos_ : GetCursor();
        }

        /// <summary>
        /// A new touch starts as a camera drag, with the build drag off and buildLock_ on until the
        /// finger passes the 4-pixel slop. It also clears the stored drag deltas, speed and touch
        /// points and restarts the hide countdown.
        /// </summary>
        public void InitTouchInfo(int x, int y)
        {
            touchCameraPoint_.RemoveAllElements();
            touchCameraSpeed_.Set(0, 0, 0);
            //基本的にドラッグカメラ
            touchDragCamera_ = true;
            touchBuildDrag_ = false;

            cursorHideWait_ = CURSOR_HIDE_WAIT;
            buildDownX_ = x;
            buildDownY_ = y;
            isBuildTrack_ = false;
            buildLock_ = true;
            touchBuildDragFrame_ = 0;
            drugPos_ = null;
            drugEndPos_ = null;
        }

        /// <summary>
        /// Scale is a percentage of world units per screen pixel (see the *100 / GetScale
        /// conversions), limited to 40..200.
        /// </summary>
        public override int GetScaleMin()
        {
            return 40;
        }
        public override int GetScaleMax()
        {
            return 200;
        }

        /// <summary>
        /// Adding this to a world x gives its screen x; GetViewOffsetY does the same for y.
        /// </summary>
        public int GetViewOffsetX()
        {
            return MapFormBase.VIEW_X - camX_;
        }

        public int GetViewOffsetY()
        {
            return MapFormBase.VIEW_Y - camY_;
        }
        /// <summary>
        /// With build frame info, tests each cell of a stepx by stepy block whose far corner is
        /// (xi, yi). Example: steps 2 and 3 at (10, 10) test x 9..10 and y 8..10. Without frame
        /// info it tests the single cell.
        /// </summary>
        private bool CheckTouchCell(int xi, int yi, int tx, int ty)
        {
            int[] frame = GetBuildFrameInfo();
            if (frame != null)
            {
                int buildDirection = frame[1];
                int buildDirectionStep = frame[2];
                int stepx = frame[3];
                int stepy = frame[4];

                xi -= stepx - 1;
                yi -= stepy - 1;
                for (int j = 0; j < stepy; ++j)
                {
                    for (int i = 0; i < stepx; ++i)
                    {
                        if (_CheckTouchCell(xi + i, yi + j, tx, ty))
                        {
                            //ブロックを走査して当たれば終了
                            return true;
                        }
                    }
                }
                return false;
            }
            return this._CheckTouchCell(xi, yi, tx, ty);
        }
        private bool _CheckTouchCell(int xi, int yi, int tx, int ty)
        {
            MapBase curMap = MyFormBase.apdat_.player_.GetCurrentMap();

            //座標を元に戻す
            int[] pt = MyFormBase.apdat_.TransormTopView(tx, ty);
            tx = pt[0];
            ty = pt[1];

            int[] out1;
            int p0, p1, p2, p3;
            // The vertical margin is 2000 / scale_ units, so it grows when zoomed out: 20 at scale
            // 100, 50 at 40 and 10 at 200.
            int roundx = 2000 / scale_;
            // The touch and the cell's top and bottom points go through TransormTopView, and the
            // hit is a rectangle test in that space. The cell spans from its top point minus the
            // margin to two STEP_Y lower plus the margin.
            pt = curMap.GetIsometric(xi, yi);
            pt[0] += Map.STEP_X;
            out1 = MyFormBase.apdat_.TransormTopView(pt[0], pt[1] - roundx);
            p0 = out1[0];
            p1 = out1[1];
            out1 = MyFormBase.apdat_.TransormTopView(pt[0], pt[1] + Map.STEP_Y * 2 + roundx);
            p2 = out1[0];
            p3 = out1[1];

            if (KairoMath.CheckHitPointRect(tx, ty, p0, p1, p2 - p0, p3 - p1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first visible human on the current map whose 27x31 box, above its draw point
        /// and raised by drawH_ / 4096, strictly contains the GetDrugPos point. If none matches, it
        /// tests lifts with the same box but no height offset and no visibility check. Returns null
        /// when nothing is hit.
        /// </summary>
        private HumanBase GetTouchHuman()
        {
            int[] p = GetDrugPos();
            int tx = p[0];
            int ty = p[1];
            Map map = (Map)GetCurrentMap();
            int w = 27;
            int h = 31;
            for (int i = 0; i < apdat_.humans_.Length; ++i)
            {
                for (int j = 0; j < apdat_.humans_[i].Size(); ++j)
                {
                    HumanBase chara = apdat_.humans_[i].ElementAt(j);
                    if (chara.map_ != map)
                    {
                        continue;
                    }
                    int lx = chara.drawX_ - w / 2;
                    int ly = chara.drawY_ - h - chara.drawH_ / 4096;
                    bool isHit = lx < tx && tx < lx + w && ly < ty && ty < ly + h;
                    if (isHit && chara.Visible())
                    {
                        return chara;
                    }
                }
            }
            for (int i = 0; i < map.liftSet_.Count; ++i)
            {
                LiftSet lifts = map.liftSet_[i];
                for (int j = 0; j < lifts.lift_.Count; ++j)
                {
                    LiftSet.Lift chara = lifts.lift_[j];
                    int lx = chara.drawX_ - w / 2;
                    int ly = chara.drawY_ - h;
                    bool isHit = lx < tx && tx < lx + w && ly < ty && ty < ly + h;
                    if (isHit)
                    {
                        return chara;
                    }
                }
            }
            return null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// In build state with a build number, or in replace state with a replace model, returns
        /// that chip model by index; otherwise null.
        /// </summary>
        public ChipModel GetBuildModel()
        {
            if ((state_ == STATE_BUILD && buildNo_ != -1) ||
                (state_ == STATE_REPLACE && this.replaceModel_ != null))
            {
                return apdat_.chipModelList_[state_ == 1 ? buildNo_ : replaceModel_.id_];
            }
            return null;
        }
        /// <summary>
        /// Returns the chips GetNoWayChips reports for placing the build or replace model at the
        /// cursor chip with the current rotation. In replace mode with set coordinates, the chip
        /// being replaced is passed too. Returns null outside these states or with no chip under
        /// the cursor.
        /// </summary>
        public List<MapChip> GetNoWayChip()
        {
            MapChip cb = (MapChip)GetCursorChip();
            Map m = (Map)GetCurrentMap();

            if ((state_ == STATE_BUILD && buildNo_ != -1) ||
                (state_ == STATE_REPLACE && this.replaceModel_ != null))
            {
                if (cb != null)
                {
                    ChipModel model = apdat_.chipModelList_[state_ == 1 ? buildNo_ : replaceModel_.id_];

                    MapChip now = null;
                    if (state_ == STATE_REPLACE
                        && this.replaceY_ != -1 && this.replaceX_ != -1)
                    {
                        now = m.mapchips_[replaceY_][replaceX_];
                    }
                    return m.GetNoWayChips(model, cb.ax_, cb.ay_, buildRotate_, now);
                }
            }

            return null;
        }
    }

}
