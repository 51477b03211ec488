/*
 * Runs four sub-screens of one form class: a hidden-area extension animation, a customer detail
 * panel, a found-customer event scene and a lift settings screen. Most screens are split into
 * Create, Init, Pro and Draw methods, and they share the instance fields frame_, processStep_ and
 * value1_ as a step counter, animation counter and selection or argument. Each Pro method runs
 * once per tick and returns true to stay open, or closes the form through base.Pop(). The matching
 * Draw method reads the same fields, so Pro must have set them up before drawing, for example
 * mapchips_ before the extension effect is drawn.
 */
#pragma warning disable 109, 114, 219, 429, 162
namespace form {
    public partial class SubForm : MyFormBase, java.lang.JRunnable {
        /// <summary>
        /// Recursive flood fill that collects the starting cell and every cell reachable through
        /// the DIR_LIST offsets whose hideID_ equals hideID. The start cell is added without
        /// checking its own hideID_. The search grid must match chips in shape and be cleared by
        /// the caller. Recursion depth can grow to the size of the connected region.
        /// </summary>
        private void _GetExtensionChips(System.Collections.Generic.List<game.map.MapChip> list, game.map.MapChip[][] chips, bool[][] search, int aryX, int aryY, int hideID) {
            search[aryY][aryX] = true;
            list.Add(chips[aryY][aryX]);
            for (int a = 0; (a < ext.util.Lib.DIR_LIST.Length); a++) {
                int b = (aryX + ext.util.Lib.DIR_LIST[a][0]);
                int c = (aryY + ext.util.Lib.DIR_LIST[a][1]);
                // Offsets that fall outside the grid are skipped before search or chips is
                // indexed.
                if ((ext.util.Lib.CheckLength(chips, b, c) == false)) {
                    continue;
                }
                if (search[c][b]) {
                    continue;
                }
                // The cell is marked before the hideID_ test, so a cell with a different id is
                // examined only once, even when several collected cells border it.
                search[c][b] = true;
                if ((chips[c][b].hideID_ != hideID)) {
                    continue;
                }
                this._GetExtensionChips(list, chips, search, b, c, hideID);
            }
        }
        
        /// <summary>
        /// Drives the extension in steps. Step 0 counts frame_ up to 10 and collects the chips of
        /// hidden area value1_. Step 1 counts frame_ back down. Step 2 eases the cursor over 21
        /// ticks, then clears the chips and moves entrances. Step 3 plays the effect and collects
        /// again, restarting at step 0 while chips remain. A value1_ of -1 closes the form at once.
        /// </summary>
        private bool ProHotelExtension() {
            if ((this.value1_ == -1)) {
                return base.Pop();
            }
            // All forms are redrawn every tick, before the step logic runs.
            this.formMan_.DrawAllForms();
            if ((this.processStep_ == 0)) {
                this.frame_++;
                if ((this.frame_ < 10)) {
                    return true;
                }
                game.map.Map map = ((game.map.Map)(MyFormBase.apdat_.player_.GetCurrentMap()));
                this.mapchips_ = this.GetExtensionChips(map, this.value1_);
                // If the area has no matching chips, the form closes before any cursor or map
                // change.
                if ((this.mapchips_.Count <= 0)) {
                    return base.Pop();
                }
                int[] bBox = this.GetExtensionBBox(this.mapchips_);
                // The cursor starts one STEP_X/STEP_Y offset away from the centre of the first
                // entrance whose dir_ is 1. If there is no such entrance, selectX_ and selectY_
                // keep their earlier values.
                for (int i = 0; (i < map.entrance_.Count); i++) {
                    if ((map.entrance_[i].dir_ == 1)) {
                        game.map.MapChip ent = map.entrance_[i].parent_;
                        int[] pos = ent.GetCellCenter();
                        this.selectX_ = (pos[0] - game.map.Map.STEP_X);
                        this.selectY_ = (pos[1] - game.map.Map.STEP_Y);
                        break;
                    }
                }
                MyFormBase.apdat_.frmGame_.SetScale(100);
                MyFormBase.apdat_.frmGame_.SetCursor(this.selectX_, this.selectY_, true);
                // The easing target is the midpoint between bBox elements 0 and 2 (and 1 and 3).
                // For example, 100 and 260 give 100 + 160/2 = 180. The integer division truncates
                // odd spans.
                this.value2_ = (bBox[0] + ((bBox[2] - bBox[0]) / 2));
                this.value3_ = (bBox[1] + ((bBox[3] - bBox[1]) / 2));
                this.processStep_ = 1;
            }
            else if ((this.processStep_ == 1)) {
                // frame_ arrives here at 10 from step 0 and runs down through 0. The fade drawn in
                // DrawHotelExtension therefore reverses before the cursor moves.
                this.frame_--;
                if ((this.frame_ < 0)) {
                    this.frame_ = 0;
                    this.processStep_ = 2;
                }
            }
            else if ((this.processStep_ == 2)) {
                this.frame_++;
                // frame_ goes 1, 2, … through the ticks of step 2 and is handed to Easing together
                // with the 20-frame length, moving the cursor from the entrance point to the area
                // centre.
                int curX = kairo.unity.graph.Graph.Easing(this.selectX_, this.value2_, 20, this.frame_, 80);
                int curY = kairo.unity.graph.Graph.Easing(this.selectY_, this.value3_, 20, this.frame_, 80);
                MyFormBase.apdat_.frmGame_.SetCursor(curX, curY, true);
                // The step ends on the tick where frame_ reaches 21. frame_ is reset so that step
                // 3 can start its effect from frame 0.
                if ((20 < this.frame_)) {
                    this.frame_ = 0;
                    this.processStep_ = 3;
                    // Each collected chip loses its hide id, has its building disposed and
                    // removed, and becomes an empty floor. After this, the chip no longer matches
                    // value1_ in the flood fill.
                    for (int i = 0; (i < this.mapchips_.Count); i++) {
                        game.map.MapChip chip = this.mapchips_[i];
                        chip.hideID_ = -1;
                        if ((chip.building_ != null)) {
                            chip.building_.Dispose();
                        }
                        chip.building_ = null;
                        chip.groundID_ = data.ChipModel.EMPTY_FLOOR_ID;
                    }
                    game.map.Map map = ((game.map.Map)(MyFormBase.apdat_.player_.GetCurrentMap()));
                    // Entrances are re-placed against the changed floor. An entrance whose current
                    // cell is still among its valid build cells is left alone. Any other entrance
                    // is destroyed and rebuilt on the first free candidate in the same ax_ column,
                    // or on the first free candidate at all.
                    for (int i = 0; (i < map.entrance_.Count); i++) {
                        game.map.Building ent = map.entrance_[i];
                        System.Collections.Generic.List<game.map.MapChip> cells = map.GetEntranceBuildPos(ent.GetModel(), ent.dir_);
                        if (cells.Contains(ent.parent_)) {
                            continue;
                        }
                        int ax = ent.parent_.ax_;
                        int ay = ent.parent_.ay_;
                        game.map.MapChip buildChip = null;
                        for (int j = 0; (j < cells.Count); j++) {
                            game.map.MapChip chip = cells[j];
                            if ((chip.building_ != null)) {
                                continue;
                            }
                            if ((chip.ax_ == ax)) {
                                buildChip = chip;
                                break;
                            }
                        }
                        // Model id and direction are read before DestructChip, so the rebuild uses
                        // the same values as the removed entrance.
                        int modelID = ent.GetModel().id_;
                        int dir = ent.dir_;
                        MyFormBase.apdat_.frmGame_.DestructChip(ent.parent_, false, true, false);
                        if ((buildChip != null)) {
                            // BuildArea returns the cells the new entrance will cover.
                            // Destructible buildings there are removed first, so that
                            // buildChip.Build can place it.
                            System.Collections.Generic.List<game.map.MapChip> retHotelExtension = map.BuildArea(ent.GetModel(), buildChip.ax_, buildChip.ay_, ((sbyte)(dir)));
                            for (int j = 0; (j < retHotelExtension.Count); j++) {
                                game.map.MapChip chip = retHotelExtension[j];
                                // Null entries and chips that report themselves as not
                                // destructible are left untouched.
                                if (((chip == null) 
                                            || (chip.IsDestruct(false) == false))) {
                                    continue;
                                }
                                if ((chip.building_ is game.map.Building)) {
                                    game.map.Building build = ((game.map.Building)(chip.building_));
                                    data.ChipModel model = build.GetModel();
                                    // Only buildings whose model has noNumLimit_ equal to 1 get
                                    // model.Add(1) before disposal.
                                    if ((model.noNumLimit_ == 1)) {
                                        model.Add(1);
                                    }
                                    chip.building_.Dispose();
                                    chip.building_ = null;
                                }
                            }
                            buildChip.Build(modelID, 1, ((sbyte)(dir)), 0, -1, false);
                        }
                        else {
                            // Fallback when no free candidate shares the old column: the entrance
                            // goes on the first candidate without a building. If every candidate
                            // is occupied, the entrance stays destroyed.
                            for (int j = 0; (j < cells.Count); j++) {
                                game.map.MapChip chip = cells[j];
                                if ((chip.building_ != null)) {
                                    continue;
                                }
                                chip.Build(modelID, 1, ((sbyte)(dir)), 0, -1, false);
                                break;
                            }
                        }
                    }
                    // Map info is refreshed once, after all chips and entrances have changed.
                    MyFormBase.apdat_.player_.UpdataMapInfo(null, true);
                }
            }
            else if ((this.processStep_ == 3)) {
                if ((this.frame_ == 0)) {
                    // The sound is played only on the first tick of step 3, because frame_ was
                    // reset to 0 when step 2 ended.
                    MyFormBase.apdat_.PlaySe(26);
                }
                this.frame_++;
                // The effect runs until frame_ passes the last effect frame. For example, with a
                // maximum of 30 frames the step ends when frame_ becomes 30.
                if (((MyFormBase.apdat_.GetEffectMaxFrame(0) - 1) < this.frame_)) {
                    this.frame_ = 0;
                    this.processStep_ = 0;
                    // Setting processStep_ to 0 with frame_ 0 means any chips still found replay
                    // the whole sequence, starting from the fade.
                    this.mapchips_ = this.GetExtensionChips(((game.map.Map)(MyFormBase.apdat_.player_.GetCurrentMap())), this.value1_);
                    if ((this.mapchips_.Count <= 0)) {
                        // The area is marked with open_ 0 only when a fresh collection comes back
                        // empty.
                        MyFormBase.apdat_.hideArea_[this.value1_].open_ = 0;
                        return base.Pop();
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Steps 0 and 1 draw a fade whose strength follows frame_ out of 10. Step 3 draws the
        /// effect at every collected chip. Step 2 adds nothing, because the cursor movement is
        /// shown by the game form.
        /// </summary>
        private void DrawHotelExtension(kairo.unity.ui.Graphics g) {
            if (((this.processStep_ == 0) 
                        || (this.processStep_ == 1))) {
                ext.util.Lib.FillFade(g, this.frame_, 10);
            }
            if ((this.processStep_ == 3)) {
                // Cell centres are in map coordinates. Adding VIEW minus the camera position turns
                // them into screen positions.
                int viewX = (MapFormBase.VIEW_X - MyFormBase.apdat_.frmGame_.camX_);
                int viewY = (MapFormBase.VIEW_Y - MyFormBase.apdat_.frmGame_.camY_);
                for (int i = 0; (i < this.mapchips_.Count); i++) {
                    int[] pos = this.mapchips_[i].GetCellCenter();
                    MyFormBase.apdat_.DrawEffect(g, (pos[0] + viewX), (pos[1] + viewY), 0, this.frame_);
                }
            }
        }
        
        public static SubForm CreateCustomerDetail(game.HumanCustomer h) {
            // The stored customer is read by the detail drawing through human_.
            SubForm ins = new SubForm(34);
            ins.human_ = h;
            return ins;
        }
        
        private void InitCustomerDetail() {
        }
        
        private bool ProCustomerDetail() {
            // The form closes through soft label 3. Every other outcome keeps it open.
            this.ScrollControl(2, 1);
            if (MyFormBase.apdat_.IsPushSoftLabel(3)) {
                return base.Pop();
            }
            return true;
        }
        
        private void DrawCustomerDetail(kairo.unity.ui.Graphics g) {
            this._DrawCustomerDetail(g, 1, 1);
        }
        
        /// <summary>
        /// Draws one of two pages, chosen by select_: 0 is the status page, any other value is the
        /// rental equipment page. Both pages end with a bar of per-parameter levels. On the status
        /// page, value1_ is the highlighted item: 0 and 1 are the parameter rows, 2 to 5 the state
        /// rows, 6 and 7 the meters, and 8 the portrait.
        /// </summary>
        private void _DrawCustomerDetail(kairo.unity.ui.Graphics g, int page = 1, int pageMax = 1) {
            data.Customer customer = this.human_.GetModel();
            this.DrawWindow(g, 224, 173, 0, MyFormBase.WINDOW_OFFSET_Y, MyFormBase.LT("お客情報"), page, pageMax);
            int[] aryInfo = MyFormBase.apdat_.DrawBox(g, 10, 24, 203, 131, false);
            MyFormBase.apdat_.resWindow_.DrawSeb(g, 11f, 25f, 21);
            g.SetColor(main.AppData.COLOR_FONT_BLACK);
            if ((this.select_ == 0)) {
                g.DrawString(customer.name_, (aryInfo[0] + 12), 28f, 1);
                // The customer's class level is used directly as an index into ELEVATION_LIST, so
                // it must lie within that list.
                g.DrawString2(game.map.Map.ELEVATION_LIST[this.human_.GetClassLevel()], ((aryInfo[0]
                                + (aryInfo[2] - 12))), 28, 4);
            }
            else {
                g.DrawString(MyFormBase.LT("レンタルしている装備品"), 112f, 28f, 2);
            }
            if ((pageMax == 1)) {
                // This call site always passes pageMax 1, so the scroll bar is always drawn here.
                this.DrawScroll(g, 217, 24, 131, 2, 1, 131072, 262144);
            }
            if ((this.select_ == 0)) {
                MyFormBase.apdat_.resWindow_.DrawSeb(g, 18f, 43f, 36, customer.gender_);
                customer.DrawBody(g, 58f, 72f, 11, 0, 1, -1, null, null, -1, 0, null);
                // 917512 equals 917504 | 8, the same base value ORed with item id 8 that the other
                // rows use with their own ids.
                this.AddTouch(g, 18, 43, 80, 30, MyFormBase.Drug(917512, ((sbyte)((this.value1_ == 8) ? 0 : 1)), 1));
                if ((this.value1_ == 8)) {
                    MyFormBase.apdat_.resWindow_.DrawSeb(g, 18f, 58f, 67);
                }
                // Item ids 0 and 1 show parameter numbers 1 and 2, through the paramNo choice
                // below.
                int[] paramItemIds = new int[2] {
                        0,
                        1};
                for (int i = 0; (i < 2); i++) {
                    int x = 14;
                    // Rows are 17 pixels apart, at y 78 and 95.
                    int by = (78 + (i * 17));
                    int paramNo = ((i == 0) ? 1 : 2);
                    string paramName = data.Ski.PARAM_LIST[paramNo];
                    data.Customer.DrawParamIcon(g, paramNo, (x - 3 + 6), (by - 1));
                    g.SetColor(main.AppData.COLOR_FONT_BLACK);
                    g.PushFont(10);
                    g.DrawString(paramName, ((x + 16
                                        + 6)), by);
                    g.PopFont();
                    MyFormBase.apdat_.DrawNumImage(g, 15, this.human_.GetParam(paramNo), 98, by, 0, 4);
                    this.AddTouch(g, ((x + 4) 
                                    - 2), (by - 2), 84, 16, MyFormBase.Drug((917504 | paramItemIds[i]), ((sbyte)((this.value1_ == paramItemIds[i]) ? 0 : 1)), 1));
                    if ((this.value1_ == paramItemIds[i])) {
                        MyFormBase.apdat_.resWindow_.DrawSeb(g, (x - 12), by, 67);
                    }
                }
                int[] stateItemIds = new int[4] {
                        2,
                        3,
                        4,
                        5};
                for (int i = 0; (i < 4); i++) {
                    int iconType = 3;
                    string name = string.Empty;
                    if ((i == 0)) {
                        iconType = 3;
                        name = MyFormBase.LT("所持金");
                    }
                    else if ((i == 1)) {
                        iconType = 5;
                        name = MyFormBase.LT("体力");
                    }
                    else if ((i == 2)) {
                        iconType = 11;
                        name = MyFormBase.LT("空腹");
                    }
                    else if ((i == 3)) {
                        iconType = 12;
                        name = MyFormBase.LT("水分");
                    }
                    int x = 110;
                    // The four state rows land at y 44, 61, 78 and 95. The last two share their
                    // heights with the parameter rows, in the right-hand column at x 110.
                    int by = (61 + ((i * 17) - 17));
                    MyFormBase.apdat_.DrawStateIcon(g, (x - 3), (by - 1), iconType);
                    g.SetColor(main.AppData.COLOR_FONT_BLACK);
                    g.PushFont(10);
                    g.DrawString(name, ((x + 16 - 2)),
                            (((by + 2)
                                            - 1)));
                    g.PopFont();
                    if ((iconType == 3)) {
                        ext.util.Lib.DrawMoney(g, this.human_.money_, (x + 16 + 68 + 12), (by + 1), 4, 1);
                    }
                    else if ((iconType == 5)) {
                        // Current and maximum physical values are both shown in units of 250. For
                        // example, physical_ 2000 with a maximum of 3000 displays 8 and 12.
                        int cur = (this.human_.physical_ / 250);
                        int max = (this.human_.GetPhysicalMax() / 250);
                        int bx = (x + 50 + 23 - 6);
                        int numY = (by + 1);
                        MyFormBase.apdat_.resCom_.DrawSeb(g, bx, numY, 15, 16);
                        MyFormBase.apdat_.DrawNumImage(g, 15, (cur + 100), bx, numY, 0, 4);
                        MyFormBase.apdat_.DrawNumImage(g, 15, (max + 100), (((float)(bx)) + 6), numY, 0, 1);
                    }
                    else if ((iconType == 11)) {
                        ext.util.Lib.DrawMater(g, 44, (((float)(x)) + 16 + 2 + 4 + 22 + 6), (((float)(by)) + 1), this.human_.GetHungryRatio());
                    }
                    else if ((iconType == 12)) {
                        ext.util.Lib.DrawMater(g, 44, (((float)(x)) + 16 + 2 + 4 + 22 + 6), (((float)(by)) + 1), this.human_.GetWaterRatio());
                    }
                    this.AddTouch(g, (x - 1), (by - 2), 102, 16, MyFormBase.Drug((917504 | stateItemIds[i]), ((sbyte)((this.value1_ == stateItemIds[i]) ? 0 : 1)), 1));
                    if ((this.value1_ == stateItemIds[i])) {
                        MyFormBase.apdat_.resWindow_.DrawSeb(g, ((x - 12)
                                            - 1), by, 67);
                    }
                }
                int[] meterItemIds = new int[2] {
                        6,
                        7};
                for (int i = 0; (i < 2); i++) {
                    int x = 16;
                    // The two meter rows sit at y 116 and 137. Each has a touch area 196 pixels
                    // wide across the box.
                    int y = (112 + ((i * 21) + 4));
                    g.PushFont(10);
                    g.SetColor(main.AppData.COLOR_FONT_BLACK);
                    g.DrawString(((i == 0) ? MyFormBase.LT("ｽｷｰ興味") : MyFormBase.LT("満足")), x, y);
                    g.PopFont();
                    int ratio = ((i == 0) ? customer.GetInterestRatio() : customer.GetSatisfactionRatio());
                    int color = ((i == 0) ? kairo.unity.ui.Graphics.GetColorOfRGB(0, 126, 255) : kairo.unity.ui.Graphics.GetColorOfRGB(255, 126, 0));
                    data.Customer.DrawMater(g, (x 
                                    + 24 + 24), y, ratio, 142, color, true);
                    this.AddTouch(g, ((x - 1) 
                                    - 2), (y - 2), 196, 16, MyFormBase.Drug((917504 | meterItemIds[i]), ((sbyte)((this.value1_ == meterItemIds[i]) ? 0 : 1)), 1));
                    if ((this.value1_ == meterItemIds[i])) {
                        MyFormBase.apdat_.resWindow_.DrawSeb(g, (((x - 12)
                                            - 1) - 2), y, 67);
                    }
                }
                g.SetColor(main.AppData.COLOR_FONT_BLACK);
                // CUSTOMER_PARAM_EXP_LIST is indexed by value1_ before the override, so it must
                // have an entry for every id from 0 to 8. For id 8, the customer's own explain_
                // text is shown instead.
                string text = CUSTOMER_PARAM_EXP_LIST[this.value1_];
                if ((this.value1_ == 8)) {
                    text = customer.explain_;
                }
                g.DrawString2(text, 112f, 158f, 2);
            }
            else {
                // Skis are looked up only when wearEquip_ is 0. Otherwise every row shows the
                // dashed placeholder.
                for (int i = 0; (i < data.Customer.EQUIP_LIST.Length); i++) {
                    data.Ski ski = null;
                    if ((this.human_.wearEquip_ == 0)) {
                        if ((i == 0)) {
                            // The first row shows the first non-negative equip_ slot found in
                            // STYLE_LIST order. A negative slot means nothing is rented.
                            for (int j = 0; (j < data.Ski.STYLE_LIST.Length); j++) {
                                int iSki = this.human_.equip_[data.Ski.STYLE_LIST[j]];
                                if ((iSki < 0)) {
                                    continue;
                                }
                                ski = MyFormBase.apdat_.skiList_[iSki];
                                break;
                            }
                        }
                        else {
                            int iSki = this.human_.equip_[customer.GetEquipType(i)];
                            if ((0 <= iSki)) {
                                ski = MyFormBase.apdat_.skiList_[iSki];
                            }
                        }
                    }
                    int bx = 28;
                    // Equipment rows are 22 pixels apart, starting at y 47.
                    int by = (43 + ((i * 22) + 4));
                    g.SetColor(main.AppData.COLOR_FONT_BLACK);
                    g.DrawString(data.Customer.EQUIP_LIST[i], ((bx + 12)),
                            by, 2);
                    if ((ski != null)) {
                        ski.DrawIcon(g, (bx + 30 + 2), (by - 4));
                        g.DrawString(ski.name_, ((bx + 30 + 30)), by);
                    }
                    else {
                        g.DrawString("------", ((bx + 30 + 30)), by);
                    }
                }
                g.SetColor(main.AppData.COLOR_FONT_BLACK);
                g.DrawString(MyFormBase.LT("<0>の品揃えで変化", MyFormBase.apdat_.chipModelList_[data.ChipModel.RENTAL_SHOP_ID].name_), 112f, 158f, 2);
            }
            // The bar background is drawn with empty text. The level row below is then drawn on
            // top of it, at the same origin.
            this.DrawUnderBarText(g, string.Empty);
            g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false),
                    (MyFormBase.view_.GetGameHeight() - 26));
            int wBar = (MyFormBase.view_.GetGameWidth() - (MyFormBase.view_.GetSideSoftWidth(false) * 2));
            // The level row is centred in the bar: 170 pixels of content, with cells 60 pixels
            // apart. For example, a 400-pixel bar gives spare 230 and a first cell at x 115.
            int spare = (wBar - 170);
            int rowStartX = (spare / 2);
            int topY = -2;
            for (int i = 0; (i < data.Ski.PARAM_LIST.Length); i++) {
                int x = (rowStartX + (i * 60));
                int y = (topY + 2 + 4);
                data.Customer.DrawParamIcon(g, i, x, y);
                MyFormBase.apdat_.resCom_.DrawSeb(g, (x + 16), (y + 4), 73);
                // A parameter at maximum level shows a marker instead of its number.
                if (customer.lvo_[i].IsLvMax()) {
                    MyFormBase.apdat_.resCom_.DrawSeb(g, (((x + 16) + 16)),
                                        ((y + 2) + 4), 74);
                }
                else {
                    MyFormBase.apdat_.DrawNumImage(g, 15, customer.lvo_[i].lv_, (x + 16 + 16 + 12 + 4), (y + 2), 0, 4);
                }
                int hx = (x + 2);
                int hy = ((y + 16) - 2);
                int hw = 45;
                int hh = 3;
                g.SetColor(0, 0, 0);
                g.FillRect(hx, hy, hw, hh);
                // The green bar is 45 pixels scaled by the percentage toward the next level. For
                // example, 60 gives 45 * 60 / 100 = 27 pixels. A result of 0 leaves only the black
                // track.
                int expBarWidth = (hw * customer.lvo_[i].GetNextExpRatio() / 100);
                if ((0 < expBarWidth)) {
                    g.SetColor(0, 255, 0);
                    g.FillRect(hx, hy, expBarWidth, hh);
                }
            }
            g.PopOrigin();
        }
        
        /// <summary>
        /// Draws the shared bottom bar across the game width, inside the side soft areas. With no
        /// rightText, text is drawn at the bar's midpoint. Otherwise text is drawn 12 pixels from
        /// the left edge and rightText 12 pixels from the right edge.
        /// </summary>
        private void DrawUnderBarText(kairo.unity.ui.Graphics g, string text, string rightText = null) {
            g.PushOrigin(MyFormBase.view_.GetSideSoftWidth(false),
                            ((MyFormBase.view_.GetGameHeight() - 26)));
            int wBar = (MyFormBase.view_.GetGameWidth() - (MyFormBase.view_.GetSideSoftWidth(false) * 2));
            ext.util.Lib.DrawWide(g, MyFormBase.apdat_.resGame_, 14, 0, 0, wBar);
            g.SetColor(main.AppData.COLOR_FONT_BLACK);
            if ((rightText == null)) {
                g.DrawString(text, (wBar / 2), 13f, 34);
            }
            else {
                g.DrawString(text, 12f, 13f, 33);
                g.DrawString(rightText, (wBar - 12), 13f, 36);
            }
            g.PopOrigin();
        }
        
        /// <summary>
        /// Builds the event form from event message 2, with arg substituted into its text. arg must
        /// not be null, since its Length is read.
        /// </summary>
        public static SubForm CreateFindCustoemr(System.Collections.Generic.List<data.Customer> list, string arg) {
            SubForm ins = new SubForm(35);
            main.AppData appData1 = main.AppData.GetInstance();
            ins.evMessage_ = appData1.evMessageList_[2];
            ins.findCustomer_ = list;
            // An empty arg is replaced by the first found customer's name. If the list is also
            // empty, arg stays empty.
            if (((arg.Length <= 0) 
                        && (0 < list.Count))) {
                arg = list[0].name_;
            }
            ins.eventText_ = appData1.Replace(ins.evMessage_.text_, arg);
            return ins;
        }
        
        private void InitFindCustoemr() {
            // The event resource must be loaded here, before the Pro and Draw methods read
            // resEvent_.
            this.resEvent_ = this.evMessage_.GetResource();
        }
        
        private bool ProFindCustoemr() {
            if ((this.frame_ == 0)) {
                // The jingle is played only on the first tick.
                MyFormBase.apdat_.PlayJingle(this.evMessage_.GetJingleSe());
            }
            // Element 1 of a sprite entry is its image id, as in the draw loop. A first sprite
            // with id -99 on the current frame unlocks closing early.
            if ((this.resEvent_.seb[0].GetSprite(this.frame_, 0)[1] == -99)) {
                this.value1_ = 0;
            }
            this.frame_++;
            // Once past the last frame, frame_ is held at the last frame, so the final pose stays
            // on screen and closing is unlocked.
            if (((this.resEvent_.seb[0].GetMaxFrame() - 1) < this.frame_)) {
                this.frame_ = (this.resEvent_.seb[0].GetMaxFrame() - 1);
                this.value1_ = 0;
            }
            // Pressing the key closes the form only after value1_ has been set to 0 by one of the
            // two checks above.
            if (((this.value1_ == 0) 
                        && canvas_.CheckKeyPulse((1 << 20)))) {
                return base.Pop();
            }
            return true;
        }
        
        /// <summary>
        /// Draws the event window and then the animation, clipped to the cut region of the
        /// resource's first sprite. Each sprite entry's image id selects what is drawn. Negative
        /// ids are skipped; 0, 1 and 6 are resource images; 2 and 3 draw the found customers' heads
        /// and bodies; 4 draws a balloon; 5 draws the jump image. Other ids give no image and are
        /// skipped.
        /// </summary>
        private void DrawFindCustoemr(kairo.unity.ui.Graphics g) {
            int w = 224;
            int h = 173;
            this.DrawWindow(g, w, h, 0, MyFormBase.WINDOW_OFFSET_Y, MyFormBase.LT("イベント"));
            int[] sprCut = this.resEvent_.seb[0].GetSprite(0, 1);
            // Sprite elements 6 and 7 act as the offset and elements 4 and 5 as the size, relative
            // to the scene origin at x 22, y 23.
            g.SetClip((22 + sprCut[6]), (23 + sprCut[7]), sprCut[4], sprCut[5]);
            int[][] sprites = this.resEvent_.seb[0].GetSprites(this.frame_);
            for (int i = 0; (i < sprites.GetLength(0)); i++) {
                sprCut = sprites[i];
                int imageId = sprCut[1];
                kairo.unity.ui.Image img = null;
                if ((imageId < 0)) {
                    continue;
                }
                if ((imageId == 0)) {
                    img = this.resEvent_.img[0];
                }
                else if ((imageId == 1)) {
                    img = this.resEvent_.img[1];
                }
                else {
                    if ((imageId == 2)) {
                        // Customers are spaced 20 pixels apart and shifted left by 20 per extra
                        // customer, so the last one lands at base x 22. For example, three
                        // customers are drawn at -18, 2 and 22.
                        int cOfs = (20 * (this.findCustomer_.Count - 1));
                        for (int j = 0; (j < this.findCustomer_.Count); j++) {
                            data.Customer cus = this.findCustomer_[j];
                            int offsetX = 0;
                            int offsetY = 0;
                            cus.GetHeadOffset(ref offsetX, ref offsetY, sprCut[2], sprCut[4], sprCut[8]);
                            ext.util.Lib.DrawSprite(g, MyFormBase.apdat_.resHead_.img[cus.imgHead_], sprCut, ((22 - cOfs)
                                                + ((20 * j) + offsetX)), (23
                                                + offsetY));
                        }
                        continue;
                    }
                    else if ((imageId == 3)) {
                        int cOfs = (20 * (this.findCustomer_.Count - 1));
                        for (int j = 0; (j < this.findCustomer_.Count); j++) {
                            data.Customer cus = this.findCustomer_[j];
                            ext.util.Lib.DrawSprite(g, MyFormBase.apdat_.resBody_.img[cus.GetBodyImgID()], sprCut, ((22 - cOfs)
                                                + (20 * j)), 23f);
                        }
                        continue;
                    }
                    else if ((imageId == 4)) {
                        // The balloon is drawn only for a 5 by 5 sprite box. It is anchored at the
                        // box's horizontal centre and its bottom edge.
                        if (((sprCut[4] != 5) 
                                    || (sprCut[5] != 5))) {
                            continue;
                        }
                        g.SetColor(20, 20, 255);
                        data.BalloonData.DrawFukidashi(g, 119, ((22 
                                            + sprCut[6]) + (sprCut[4] / 2)), ((23
                                            + sprCut[7]) + sprCut[5]), false);
                        continue;
                    }
                    else if ((imageId == 5)) {
                        img = data.Hisyo.GetHisyo().GetJumpImg();
                    }
                    else if ((imageId == 6)) {
                        img = this.resEvent_.img[6];
                    }
                }
                if ((img == null)) {
                    continue;
                }
                ext.util.Lib.DrawSprite(g, img, sprCut, 22f, 23f);
            }
            g.ClearClip();
            MyFormBase.apdat_.DrawBox(g, 7, 106, 209, 63, false);
            // The text box opens 3 pixels per frame until it reaches the full 63. For example,
            // frame 10 shows 30 rows. A value1_ of 0 opens it fully at once, and the touch
            // registration happens only in the fully open state.
            int val = (this.frame_ * 3);
            if (((63 < val) 
                        || (this.value1_ == 0))) {
                val = 63;
                surface.GameView.AddTouch(4);
            }
            g.SetClip(7f, 106f, 209f, val);
            kairo.unity.ui.TextLayout.Draw(g, this.eventText_, 7f, 106f, 209f, 63f, main.AppData.COLOR_FONT_BLACK, 5, 34);
            MyFormBase.apdat_.resCom_.DrawSeb(g, 206f, 161f, 12);
            g.ClearClip();
        }
        
        /// <summary>
        /// The chip must hold a LiftSet.Node building, because InitLiftInfo casts it.
        /// </summary>
        public static SubForm CreateLiftInfo(game.map.MapChip chip) {
            SubForm ins = new SubForm(36);
            ins.chip_ = chip;
            return ins;
        }
        
        private void InitLiftInfo() {
            // list_ receives every lift model with find_ equal to 0, except the model the current
            // lift set already uses. These are the change choices.
            this.list_ = new System.Collections.Generic.List<object>();
            this.liftSet_ = ((game.map.LiftSet.Node)(this.chip_.building_)).liftSet_;
            this.value1_ = 0;
            for (int i = 0; (i < MyFormBase.apdat_.liftModelList_.Length); i++) {
                data.LiftModel model = MyFormBase.apdat_.liftModelList_[i];
                if ((model.find_ == 0)) {
                    if (((this.chip_.building_ is game.map.LiftSet.Node) 
                                && (this.liftSet_.GetModel() == model))) {
                        continue;
                    }
                    this.list_.Add(model);
                }
            }
        }
        
        /// <summary>
        /// The change cost is the chosen model's build cost times the number of nodes. For example,
        /// 5000 with 4 nodes costs 20000. list_ must be non-empty and value1_ must be in range.
        /// </summary>
        private long GetChangeLiftCost() {
            return (((data.LiftModel)(this.list_[this.value1_])).buildCost_ * this.liftSet_.node_.Count);
        }
        
        private bool ProLiftInfo() {
            if ((this.processStep_ == 0)) {
                game.map.LiftSet.Node node = ((game.map.LiftSet.Node)(this.chip_.building_));
                game.map.LiftSet liftSet = node.liftSet_;
                if (canvas_.CheckKeyRepeat((1 << 16))) {
                    // The speed level wraps both ways. For example, level 0 with four speeds steps
                    // down to (0 - 1 + 4) % 4 = 3.
                    liftSet.speedLevel_ = (((liftSet.speedLevel_ - 1) 
                                + game.map.LiftSet.SPEED_LIST.Length)
                                 % game.map.LiftSet.SPEED_LIST.Length);
                }
                if (canvas_.CheckKeyRepeat((1 << 18))) {
                    liftSet.speedLevel_ = (((liftSet.speedLevel_ + 1)
                                 % game.map.LiftSet.SPEED_LIST.Length));
                }
                // Model selection opens only when there is at least one other model. This keeps
                // the modulo in step 1 from dividing by zero.
                if (((0 < this.list_.Count) 
                            && canvas_.CheckKeyPulse((1 << 20)))) {
                    this.value1_ = 0;
                    this.processStep_ = 1;
                }
                else if (MyFormBase.apdat_.IsPushSoftLabel(3)) {
                        return base.Pop();
                    }
            }
            else if ((this.processStep_ == 1)) {
                // The dialog pushed on confirm is read on the next tick after it returns. It is
                // cleared first, so its result is handled only once.
                if ((this.dialog_ != null)) {
                    int ret = this.dialog_.result_;
                    this.dialog_ = null;
                    if ((ret == 0)) {
                        // The cost is taken before the rebuild. The new set receives copies of
                        // every node, and the old set is destroyed through its parent chip.
                        MyFormBase.apdat_.player_.AddMoney(2, -this.GetChangeLiftCost());
                        game.map.LiftSet liftSet = new game.map.LiftSet(((game.map.Map)(MyFormBase.apdat_.player_.GetCurrentMap())));
                        liftSet.modelID_ = ((data.LiftModel)(this.list_[this.value1_])).id_;
                        for (int i = 0; (i < this.liftSet_.node_.Count); i++) {
                            liftSet.node_.Add(this.liftSet_.node_[i].GetCopy(liftSet));
                        }
                        MyFormBase.apdat_.frmGame_.DestructChip(this.liftSet_.parent_, false, false, false);
                        game.map.Map map = ((game.map.Map)(MyFormBase.apdat_.player_.GetCurrentMap()));
                        // Each copied node is put back as the building of its own cell and
                        // re-registered with the map, before the route and shaft are recomputed.
                        for (int i = 0; (i < liftSet.node_.Count); i++) {
                            game.map.LiftSet.Node node = liftSet.node_[i];
                            node.parent_.building_ = node;
                            node.parent_.building_.SetArea(map);
                        }
                        liftSet.UpdateLiftRoot();
                        liftSet.AdjustShaftHead();
                        map.liftSet_.Add(liftSet);
                        MyFormBase.apdat_.player_.UpdataMapInfo(null, true);
                        return base.Pop();
                    }
                }
                if (canvas_.CheckKeyRepeat((1 << 16))) {
                    this.value1_ = (((this.value1_ - 1) 
                                + this.list_.Count)
                                 % this.list_.Count);
                }
                if (canvas_.CheckKeyRepeat((1 << 18))) {
                    // Adding Count before the modulo does not change the result. The index wraps
                    // from the last model back to 0.
                    this.value1_ = (((this.value1_ + 1) 
                                + this.list_.Count)
                                 % this.list_.Count);
                }
                if (canvas_.CheckKeyPulse((1 << 20))) {
                    long cost = this.GetChangeLiftCost();
                    // Money is checked before the confirmation, so the charge in the dialog branch
                    // does not exceed the player's money at this check.
                    if ((MyFormBase.apdat_.player_.GetMoney() < cost)) {
                        return base.Push(game.Player.CreateLowMoneyDialog(0));
                    }
                    string text = MyFormBase.LT("<0>を<br><1>に<br>変更しますか");
                    // Both names are passed as one tab-joined string, the current model's name
                    // first, to fill the <0> and <1> placeholders.
                    text = kairo.unity.util.StringUtil.Replace(text, (this.liftSet_.GetModel().name_ + ("\t" + ((data.LiftModel)(this.list_[this.value1_])).name_)));
                    this.dialog_ = MakeDialog(text, BUTTONSTR_HAI_IIE);
                    return base.Push(this.dialog_);
                }
                if (MyFormBase.apdat_.IsPushSoftLabel(3)) {
                    // Soft label 3 returns to speed adjustment instead of closing the form.
                    this.processStep_ = 0;
                    return true;
                }
            }
            return true;
        }
    }
}
