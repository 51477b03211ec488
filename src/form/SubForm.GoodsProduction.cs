/*
 * Implements several SubForm screens: a goods or menu development list for one or more chip
 * models, a resource processing screen, a paged help reader, an announcement for two inventions
 * found together, and a chooser of restaurant models. Each screen splits into an Init method that
 * builds scrollList_, a Pro method run per frame that reads keys and returns true to stay or the
 * result of Push or Pop, and a Draw method. The screens share list_, page_, scrollList_, value1_,
 * processStep_, dialog_ and textLay_, so each relies on its own Init having set them first. Data
 * flows from the chooser, which pushes a goods list over every listed model, to the goods list,
 * which can push the processing screen or spend resources and money and push a chip update event.
 */
namespace form
{
    using data;
    using game.map;
    using kairo.common.cfg;
    using kairo.unity.form;
    using kairo.unity.ui;
    using main;
    using System;
    using System.Collections.Generic;
    using System.IO.Compression;
    using UnityEngine;

    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Draws the text twice, first one pixel right and down in dark blue and then in white at
        /// the given point, which gives a drop shadow; the font size is pushed and popped so the
        /// caller's font is left as it was.
        /// </summary>
        private void DrawSeasonString(kairo.unity.ui.Graphics g, string text, int x, int y, int anchor,
            int fontSize = 14, kairo.unity.ui.TextFormat lf = null)
        {
            g.PushFont(fontSize);
            g.SetColor(0, 50, 132);
            g.DrawString(lf, text, x + 1, y + 1, anchor);
            g.SetColor(255, 255, 255);
            g.DrawString(lf, text, x, y, anchor);
            g.PopFont();
        }
        /// <summary>
        /// page_ is not set here, so the screen indexes list_ with whatever page_ the constructor
        /// leaves.
        /// </summary>
        public static SubForm CreateGoodsList(data.ChipModel model)
        {
            SubForm menuForm = new SubForm(TYPE_GOODS_LIST);
            menuForm.list_ = new List<object>();
            menuForm.list_.Add(model);
            return menuForm;
        }
        /// <summary>
        /// Models are copied in order, and select becomes page_; it must be a valid index because
        /// InitGoodsList and DrawGoodsList read list_[page_] with no bounds check.
        /// </summary>
        public static SubForm CreateGoodsList(List<data.ChipModel> models, int select)
        {
            SubForm menuForm = new SubForm(TYPE_GOODS_LIST);
            menuForm.list_ = new List<object>();
            for (int i = 0; i < models.Count; i++)
            {
                menuForm.list_.Add(models[i]);
            }
            menuForm.page_ = select;
            return menuForm;
        }
        /// <summary>
        /// Rows come from the current model's GetFoodList; the code below casts each row to an
        /// object array whose first element is the Food, and the row drawer also takes a ChipModel
        /// and a Building from it.
        /// </summary>
        void InitGoodsList()
        {
            scrollList_ = new ext.ui.ScrollList(((data.ChipModel)list_[page_]).GetFoodList(),
                5, 18, 1, 0);
            value1_ = 1;
        }
        /// <summary>
        /// Reads keys for the goods list: the processing shortcut, paging between models,
        /// developing the selected food, and leaving.
        /// </summary>
        bool ProGoodsList()
        {
            // The shortcut on soft label 71 is offered only once the processing screen has been
            // found; it gathers each ingredient of the selected food that has a create_ recipe and
            // pushes a processing screen over them, and an ingredient listed twice is added twice.
            if (NewMarks.CheckFindItem(TYPE_HARVEST_PROCESS))
            {
                SetSoftLabel(71, 3);
                if (apdat_.IsPushSoftLabel(71))
                {
                    List<data.Harvest> harvesture_ = new List<data.Harvest>();
                    object[] selected = scrollList_.GetSelectItem<object[]>();
                    Food food = (Food)selected[0];
                    data.ChipModel chipModel = (data.ChipModel)list_[page_];
                    for (int i = 0; i < food.script_.Length; i++)
                    {
                        data.Harvest harvest = apdat_.harvestList_[food.script_[i][0]];
                        if (0 < harvest.create_.Length)
                        {
                            harvesture_.Add(harvest);
                        }
                    }
                    return Push(CreateHarvestProcess(harvesture_));
                }
            }
            else
            {
                SetSoftLabel(0, 3);
            }
            // Paging wraps around; with 3 models, going back from page 0 gives (0 - 1 + 3) % 3 =
            // 2, and going forward from 2 gives (2 + 1 + 3) % 3 = 0.
            int pagePre = page_;
            if (canvas_.CheckKeyRepeat(65536))
            {
                page_ = (page_ - 1 + list_.Count) % list_.Count;
            }
            if (canvas_.CheckKeyRepeat(262144))
            {
                page_ = (page_ + 1 + list_.Count) % list_.Count;
            }
            // The scroll list is rebuilt only when the page changed, so the selection resets for
            // the new model but is kept otherwise.
            if (page_ != pagePre)
            {
                scrollList_ = new ext.ui.ScrollList(((data.ChipModel)list_[page_]).GetFoodList(),
                    5, 18, 1, 0);
            }
            scrollList_.Update();
            // Deciding does nothing for a food already developed on this model; otherwise it works
            // out what is needed before changing any stock.
            if (canvas_.CheckKeyPulse(1048576))
            {
                object[] selected = scrollList_.GetSelectItem<object[]>();
                Food food = (Food)selected[0];
                data.ChipModel chipModel = (data.ChipModel)list_[page_];
                // チェック
                if (chipModel.CheckFoodFind(food))
                {
                    return true;
                }
                int cost = 0;
                List<object> list = new List<object>();
                for (int i = 0; i < food.script_.Length; i++)
                {
                    data.Harvest harvest = apdat_.harvestList_[food.script_[i][0]];
                    // Each script_ row is a harvest index and a required count, minus what the
                    // model already uses; for a row needing 5 where 2 are in use, needed is 3 and
                    // cost grows by 3 times GetCost for this model, and a stock below 3 stops
                    // here.
                    int needed = food.script_[i][1] - chipModel.GetUseHarvestNum(harvest);
                    if (0 < needed)
                    {
                        list.Add(new object[] { harvest, new int[] { needed } });
                        cost += needed * harvest.GetCost(chipModel);
                        if (harvest.GetNum() < needed)
                        {
                            return true;
                        }
                    }
                }
                // Money is checked only after every ingredient passed, and stock is deducted only
                // after both checks, so a failed check leaves stock and money as they were.
                if (apdat_.player_.GetMoney() < cost)
                {
                    return true;
                }
                // Each entry keeps the harvest and its needed count, and the same list is handed
                // to the update event below.
                for (int i = 0; i < list.Count; i++)
                {
                    object[] entry = (object[])list[i];
                    data.Harvest harvest = (data.Harvest)entry[0];
                    int needed = ((int[])entry[1])[0];
                    harvest.Add(-needed);
                }
                // Money is taken under the StampItem money type, and value1_ is reset to 0 before
                // the event is pushed.
                apdat_.player_.AddMoney((int)AppData.MoneyType.StampItem, -cost);
                value1_ = 0;
                return Push(CreateChipUpdateEvent2(chipModel, list));
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                // On leaving, every food in apdat_.foodList_, not just this page's, gets new_ set
                // to 1 if it was drawn here, since DrawGoodsListBox clears newDelete_, or if it is
                // found; newDelete_ is then set back to 1 for all.
                for (int i = 0; i < apdat_.foodList_.Length; i++)
                {
                    data.Food food = apdat_.foodList_[i];
                    if (food.newDelete_ == 0 || food.IsFind())
                    {
                        food.new_ = 1;
                    }
                    food.newDelete_ = 1;
                }
                return Pop();
            }
            return true;
        }
        /// <summary>
        /// Draws the window with the model page indicator, the list, and a board for the selected
        /// food: its explanation and experience info if it is already developed on this model, or
        /// its ingredients and cost button if not.
        /// </summary>
        void DrawGoodsList(kairo.unity.ui.Graphics g)
        {
            int boxX = 10;
            int boxY = 24;
            int boxW = 203;
            int boxH = 145;
            data.ChipModel chipModel = (data.ChipModel)list_[page_];
            // buildHotelType_ 12 picks one kind label and any other value the other; when Jp() is
            // false the second label is used in every case.
            string kind = chipModel.buildHotelType_ == 12 ? LT("メニュー") : LT("商品");
            if(!Jp())
            {
                kind = LT("商品");
            }
            DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("", kind), page_, list_.Count);
            int[] box = apdat_.DrawBox(g, boxX, boxY, boxW, boxH, false);
            apdat_.resWindow_.DrawSeb(g, box[0] + 1, box[1] + 1, 30, 0);
            // The heading counts foods whose IsFind holds, while each row and the board below use
            // the model's CheckFoodFind, so the two can differ.
            int find_ = 0;
            for (int i = 0; i < scrollList_.list_.Count; i++)
            {
                object[] entry = (object[])scrollList_.list_[i];
                Food food = (Food)entry[0];
                if(food.IsFind())
                {
                    find_++;
                }
            }
            g.SetColor(AppData.COLOR_FONT_BLACK);
            g.DrawString(LT("<0>一覧 <1>/<2>種", kind + "\t" + find_ + "\t" + scrollList_.list_.Count), 112,
                box[1] + 3, 2);
            scrollList_.DrawScrollBar(g, box[0] + box[2] + 2, box[1] + 18, box[3] - 18, true, true);
            scrollList_.DrawList(g, box[0] + 2, box[1] + 1 + 16, box[0] - 20, box[1] + 1 + 16,
                box[2] + 14, box[3] - 2 - 34 - 4 - 16,
                new ext.ui.ScrollList.DrawItem(DrawGoodsListBox), false, true, true);
            object[] selected = scrollList_.GetSelectItem<object[]>();
            Food selectedFood = (Food)selected[0];
            int miniBoardX = 12;
            int miniBoardW = 132;
            int[] pos = DrawMiniBoard(g, miniBoardX, miniBoardW, 203 - 4);
            bool found = chipModel.CheckFoodFind(selectedFood);
            if (found)
            {
                g.PushFont(10);
                g.SetColor(255, 255, 255);
                g.DrawString(selectedFood.explain_, 112, pos[1] + 12 - 7, 2);
                DrawFoodExpInfo(g, 0, pos[1] + 12 + 14 - 7,
                    224, chipModel, selectedFood, false);
                g.PopFont();
                DrawDecideButton(g, LT("開発済"), 224 / 2, 182 - 7, false, false, true, null);
            }
            else
            {
                g.PushFont(10);
                // Ingredient rows are 15 pixels apart from pos[1] + 5; outside Japanese the name
                // moves 8 left and the count 20 right, a harvest with find_ 1 is grey, a short
                // stock shows its count in orange markup, and a harvest with a recipe gets a
                // process icon.
                for (int j = 0; j < selectedFood.script_.Length; j++)
                {
                    int px = pos[1] + 5 + j * 15;
                    int add_xx = Jp() ? 0 : -8;
                    int add_2xx = Jp() ? 0 : 20;
                    data.Harvest harvest = apdat_.harvestList_[selectedFood.script_[j][0]];
                    int required = selectedFood.script_[j][1];
                    int word_w_offset = 12;
                    g.SetColor(harvest.find_ == 1 ? kairo.unity.ui.Graphics.GetColorOfRGB(200, 200, 200) :
                        kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                    g.DrawString(LT("資源<0>: <1>",
                        (j + 1) + "\t" + harvest.name_), 32 + add_xx, px);
                    word_w_offset = 10;
                    if (harvest.GetNum() < required)
                    {
                        if(Jp())
                        {
                            g.DrawString2("(　   × <co=255,122,0>" + harvest.GetNum() + "/" + required + "</co> )", 118 + word_w_offset + add_2xx, px);
                        }
                        else
                        {
                            g.DrawString2("(　    <co=255,122,0>" + harvest.GetNum() + "/" + required + "</co> )", 118 + word_w_offset + add_2xx, px);
                        }
                    }
                    else
                    {
                        if (Jp())
                        {
                            g.DrawString2("(　   × " + harvest.GetNum() + "/" + required + " )", 118 + word_w_offset + add_2xx, px);
                        }
                        else
                        {
                            g.DrawString2("(　    " + harvest.GetNum() + "/" + required + " )", 118 + word_w_offset + add_2xx, px);
                        }
                    }
                    harvest.DrawIcon(g, 123 + word_w_offset + add_2xx, px - 4, 1f, false);
                    if (0 < harvest.create_.Length)
                    {
                        data.Harvest.DrawProcessIcon(g, 123 + word_w_offset - 18 + add_2xx, px - 1);
                    }
                }
                g.PopFont();
                int cost = 0;
                // CheckCreate fills cost by ref; a result of 0 enables the button with the
                // comma-formatted cost, 1 swaps in a shortage label, and any other value keeps the
                // cost text but leaves the button off.
                int check = selectedFood.CheckCreate(chipModel, ref cost);
                string costStr = ext.util.Lib.CommaMoney(cost);
                bool check_ok = check == 0;
                if (check == 1)
                {
                    costStr = LT("資源不足");
                }
                DrawDecideButton(g, costStr, 224 / 2, 182 - 7, check_ok, check_ok, true, null);
            }
        }
        /// <summary>
        /// Row drawer for the goods list, returning a 193 by 18 size; it clears the food's
        /// newDelete_, which ProGoodsList reads on leaving to drop the new mark of foods that were
        /// drawn.
        /// </summary>
        int[] DrawGoodsListBox(kairo.unity.ui.Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
        {
            object[] entry = (object[])obj;
            int ADV_Y = 2;
            data.Food food = (Food)entry[0];
            data.ChipModel chipModel = (data.ChipModel)entry[1];
            Building building = (Building)entry[2];
            if (select)
            {
                g.SetColor(AppData.COLOR_COMMAND_BG);
                g.FillRect(x, y + 1 + 1, 193, 16);
                apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2, 3);
            }
            int add_xx = 3;
            food.newDelete_ = 0;
            // A developed food shows its icon, a max badge or its level number, its name and its
            // price; any other food has its icon drawn in a special render mode and its name
            // masked.
            if (chipModel.CheckFoodFind(food))
            {
                food.DrawIcon(g, x + 4 + add_xx, y - 1 + ADV_Y);
                if (food.lvo_.IsLvMax())
                {
                    apdat_.resCom_.DrawSeb(g, x + 4 + 16 + add_xx - 17, y + 16 - 7 + 2,
                        74, 0);
                }
                else
                {
                    apdat_.resCom_.DrawSeb(g, x + 4 - 6 + add_xx, y + 16 - 8 + 1,
                        73);
                    apdat_.DrawNumImage(g, 17, food.lv_, x + 4 + 16 + add_xx, y + 16 - 7 + 1, 0, 4,
                        null, 1f);
                }
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(food.name_, x + 16 + 4 + add_xx + 2, y + 3 + ADV_Y);
                ext.util.Lib.DrawMoney(g, food.GetPrice(), x + 193 - 2, y + 4, 4, 1);
            }
            else
            {
                g.SetRenderMode(0, 0);
                food.DrawIcon(g, x + 4 + add_xx, y - 1 + ADV_Y);
                g.SetRenderMode();
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString("??????", x + 16 + 4 + 5, y + 3 + ADV_Y);
                var check = 0;
                // The new mark blinks on a 24-frame cycle, shown while loopCounter_ / 12 is even,
                // so counter 0 to 11 shows it and 12 to 23 hides it; in the hidden half the marker
                // for a food that CheckCreate reports as makeable can show instead.
                if (food.new_ == 0 && (loopCounter_ / 12) % 2 == 0)
                {
                    DrawNewMark(g, x + 193 - 25 - 2, y + 6, true);
                }
                else if (food.CheckCreate(chipModel, ref check) == 0)
                {
                    apdat_.resCom_.DrawSeb(g, x + 193 - 25 - 2, y + 4 + 2, 91);
                }
            }
            //区切り線
            g.SetColor(62, 67, 75);
            g.FillRect(x, y + 18 + 1, 193, 1);

            return new int[] { 193, 18 };
        }
        /// <summary>
        /// Stores the two invention indices in list1_, which ProMultiFindInvention reads as exactly
        /// two entries.
        /// </summary>
        public static SubForm CreateMultiFindInvention(int find1, int find2)
        {
            return new SubForm(TYPE_MULTI_FIND_INVENTION) { list1_ = new int[] { find1, find2 } };
        }

        /// <summary>
        /// Step 0 pushes every talk line of each invention, skipping those with no findTalk_, then
        /// moves to step 1; on a later call step 1 clears find_ on both, pushes one message event
        /// naming both, and pops.
        /// </summary>
        bool ProMultiFindInvention()
        {
            if (processStep_ == 0)
            {
                processStep_ = 1;
                for (int i = 0; i < list1_.Length; i++)
                {
                    Invention invention = apdat_.inventionList_[list1_[i]];
                    if (invention.findTalk_ == null) { continue; }
                    for (int j = 0; j < invention.findTalk_.Length; j++)
                    {
                        Push(MakeTalkForm(invention.findTalk_[j], -99,
                            -1, invention.GetItemName(), null, null));
                    }
                }
            }
            else if (processStep_ == 1)
            {
                Invention invention1 = apdat_.inventionList_[list1_[0]];
                Invention invention2 = apdat_.inventionList_[list1_[1]];
                invention1.find_ = 0;
                invention2.find_ = 0;
                string addString1 = invention2.name_;
                // In English the second name is put after a dash and coloured with markup.
                if (En())
                {
                    addString1 = "<co=30,30,30>-</co> <co=0070c0>" + addString1 + "</co>";
                }
                Push(MakeEvent(apdat_.evMessageList_[0], invention1.name_ + "<br>" + addString1));
                return Pop();
            }
            return true;
        }
        void InitHelp2()
        {
            // Every help entry becomes a row, in helpList_ order.
            scrollList_ = new ext.ui.ScrollList(() =>
            {
                List<object> list = new List<object>();
                for (int i = 0; i < apdat_.helpList_.Length; i++)
                {
                    list.Add(apdat_.helpList_[i]);
                }
                return list;
            }
            , 7, 20, 1, 0);
        }
        /// <summary>
        /// Step 0 browses the help list; step 1 shows one page of the chosen entry and pages
        /// through it.
        /// </summary>
        bool ProHelp2()
        {
            if (processStep_ == 0)
            {
                scrollList_.Update();
                // Deciding opens page 0 of the selected entry in a fresh text layout sized from
                // HELP_WIDTH, 12 pixels wider outside Japanese.
                if (canvas_.CheckKeyPulse(1048576))
                {
                    processStep_ = 1;
                    data.Help help = scrollList_.GetSelectItem<data.Help>();
                    page_ = 0;
                    textLay_ = new kairo.unity.ui.TextLayout();
                    textLay_.SetSize(HELP_WIDTH - 34 + (Jp() ? 0 : 12), 124);
                    textLay_.SetLineSpace(6);
                    textLay_.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                    textLay_.SetText(help.text_[page_]);
                    textLay_.Flush();
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (processStep_ == 1)
            {
                // Forward or decide gives +1 and back gives -1, and back wins if both fire since
                // it is set later; for an entry with 3 pages at page 2, +1 gives 3, which is past
                // the end, so the next entry opens at page 0, and stepping back before page 0
                // opens the previous entry at its last page.
                bool change = false;
                int move = 0;
                if (canvas_.CheckKeyRepeat(262144) || canvas_.CheckKeyPulse(1048576))
                {
                    move = 1;
                }
                if (canvas_.CheckKeyRepeat(65536))
                {
                    move = -1;
                }
                if (move != 0)
                {
                    data.Help help = scrollList_.GetSelectItem<data.Help>();
                    change = true;
                    page_ += move;
                    if (page_ < 0)
                    {
                        // The entry index wraps around the list in the same way as the goods list
                        // paging.
                        scrollList_.select_ = (scrollList_.select_ + move + scrollList_.list_.Count) % scrollList_.list_.Count;
                        help = scrollList_.GetSelectItem<data.Help>();
                        page_ = help.text_.Length - 1;
                        scrollList_.ResetCamera();
                    }
                    else if (help.text_.Length - 1 < page_)
                    {
                        scrollList_.select_ = (scrollList_.select_ + move + scrollList_.list_.Count) % scrollList_.list_.Count;
                        help = scrollList_.GetSelectItem<data.Help>();
                        page_ = 0;
                        scrollList_.ResetCamera();
                    }
                    help = scrollList_.GetSelectItem<data.Help>();
                    textLay_.SetText(help.text_[page_]);
                    textLay_.Flush();
                }
                // Soft label 3 goes back to the list and keeps the current selection.
                if (apdat_.IsPushSoftLabel(3))
                {
                    processStep_ = 0;
                }
            }
            return true;
        }
        void DrawHelp2(kairo.unity.ui.Graphics g)
        {
            int w_ = HELP_WIDTH;
            if (processStep_ == 0)
            {
                DrawWindow(g, w_, 180, 0,
                    WINDOW_OFFSET_Y, LT("遊び方"));
                int[] pos = apdat_.DrawBox(g, 8, 27, w_ - 14 - 6, 147, false);
                scrollList_.DrawScrollBar(g, pos[0] + pos[2] + 2, pos[1], pos[3], true, true);
                scrollList_.DrawList(g, pos[0] + 2, pos[1] + 2, pos[0] + 2 - 20, pos[1] + 2, pos[2] - 4 + 20, pos[3] - 4, new ext.ui.ScrollList.DrawItem(DrawHelpListBox), false, false, true);
            }
            else if (processStep_ == 1)
            {
                data.Help help = scrollList_.GetSelectItem<data.Help>();
                MyFormBase.DrawWindowLRTouch_ = true;
                DrawWindow(g, w_, 180, 0, WINDOW_OFFSET_Y, help.headLine_, page_,
                    help.text_.Length);
                int[] pos = apdat_.DrawBox(g, 8, 27, w_ - 14, 147, false);
                // The last help entry draws a fixed about page with an animated image, the
                // application name with a trial suffix when TRIAL_VERSION is set, and a credit
                // line, in place of its text.
                if (scrollList_.list_.Count - 1 == scrollList_.select_)
                {
                    g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LT("このゲームについて"), w_ / 2, 53 - 10, 2);
                    g.SetClip(pos[0] + 5, pos[1], pos[2] - 10, pos[3]);
                    apdat_.resWindow_.seb[73].Frame();
                    ext.util.Lib.DrawAnchorSeb(g, apdat_.resWindow_, w_ / 2, 63, 73, 2);
                    g.ClearClip();
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    g.DrawString(cfg.MyConfig.APPLICATION_NAME + (kairo.common.cfg.Config.TRIAL_VERSION ? LT(" 体験版") : string.Empty), w_ / 2, 134, 2);
                    g.DrawString(LT("(C)カイロソフト"), w_ / 2, 150, 2);
                }
                else
                {
                    textLay_.Draw(g, 20 + (Jp() ? 0 : -6), 51 - 10);
                }
            }
        }
        /// <summary>
        /// Row drawer for the help list; rows are HELP_WIDTH - 28 wide and 20 high, with the
        /// headline centred on the whole help width.
        /// </summary>
        int[] DrawHelpListBox(kairo.unity.ui.Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1)
        {
            int w = HELP_WIDTH;
            int listW = w - 14 - 8 - 6;
            if (select)
            {
                g.SetColor(AppData.COLOR_COMMAND_BG);
                g.FillRect(x + 2, y + 1 + 1 + 1, listW, 17);
                apdat_.resCom_.DrawSeb(g, x - 6, y + 8 + 2 + 2, 3);
            }
            data.Help help = (data.Help)obj;
            g.SetColor(AppData.COLOR_FONT_BLACK);
            g.DrawString(help.headLine_, w / 2, y + 3 + 2, 2);

            g.SetColor(62, 67, 75);
            g.FillRect(x + 2, y + 20 + 1, listW, 1);

            return new int[] { listW, 20 };
        }
        static SubForm CreateHarvestProcess(List<data.Harvest> list)
        {
            return new SubForm(TYPE_HARVEST_PROCESS) { harvestList_ = list };
        }
        void InitHarvestProcess()
        {
            scrollList_ = new ext.ui.ScrollList(hk, 4, 32, 1, 0);
        }
        /// <summary>
        /// Step 0 picks a recipe from the list; step 1 chooses a quantity and makes it.
        /// </summary>
        bool ProHarvestProcess()
        {
            if (processStep_ == 0)
            {
                scrollList_.Update();
                if (canvas_.CheckKeyPulse(1048576))
                {
                    data.Harvest harvest = scrollList_.GetSelectItem<data.Harvest>();
                    // Harvests whose createOk_ is false cannot be opened; otherwise the quantity
                    // starts at 1, or at 0 when CreateMaxNum says none can be made.
                    if (!harvest.createOk_)
                    {
                        return true;
                    }
                    processStep_ = 1;
                    value1_ = 0;
                    if (0 < harvest.CreateMaxNum())
                    {
                        value1_ = 1;
                    }
                    return false;
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    // Leaving sets createNew_ to 1 on any harvest whose createNewDelete_ is 0,
                    // then sets createNewDelete_ to 1 on all of them.
                    for (int i = 0; i < scrollList_.list_.Count; i++)
                    {
                        data.Harvest harvest = (data.Harvest)scrollList_.list_[i];
                        if (harvest.createNewDelete_ == 0)
                        {
                            harvest.createNew_ = 1;
                        }
                        harvest.createNewDelete_ = 1;
                    }
                    return Pop();
                }
            }
            else if (processStep_ == 1)
            {
                // In step 1 the back and forward keys cycle through the recipes with wraparound,
                // and a change resets the quantity as on entry.
                int selectPre = scrollList_.select_;
                if (canvas_.CheckKeyRepeat(65536))
                {
                    scrollList_.select_ = (scrollList_.select_ - 1 + scrollList_.list_.Count)
                        % scrollList_.list_.Count;
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    scrollList_.select_ = (scrollList_.select_ + 1 + scrollList_.list_.Count)
                        % scrollList_.list_.Count;
                }
                data.Harvest harvest = scrollList_.GetSelectItem<data.Harvest>();
                if (selectPre != scrollList_.select_)
                {
                    value1_ = 0;
                    if (0 < harvest.CreateMaxNum())
                    {
                        value1_ = 1;
                    }
                }
                // The quantity wraps within 1 to maxNum; with maxNum 4, raising 4 gives 5 and
                // becomes 1, and lowering 1 gives 0 and becomes 4; with maxNum 0 it is forced to
                // 0, which blocks the decide below.
                int maxNum = harvest.CreateMaxNum();
                if (0 < maxNum)
                {
                    if (canvas_.CheckKeyRepeat(4))
                    {
                        value1_--;
                    }
                    if (canvas_.CheckKeyRepeat(8))
                    {
                        value1_++;
                    }
                    if (value1_ < 1)
                    {
                        value1_ = maxNum;
                    }
                    if (maxNum < value1_)
                    {
                        value1_ = 1;
                    }
                }
                else
                {
                    value1_ = 0;
                }
                // Making 3 units of a recipe needing 2 of an ingredient per unit removes 6 of it
                // and adds 3 of the product; createCount_ grows by one per batch whatever the
                // quantity, and processStep_ goes back to 0 before the event is pushed.
                if (0 < value1_ && canvas_.CheckKeyPulse(1048576))
                {
                    processStep_ = 0;
                    for (int i = 0; i < harvest.create_.Length; i++)
                    {
                        Harvest hv = apdat_.harvestList_[harvest.create_[i][0]];
                        hv.Add(-harvest.create_[i][1] * value1_);
                    }
                    harvest.Add(value1_);
                    harvest.createCount_++;
                    return Push(CreateHarvestProcessEvent(harvest.id_, value1_));
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    // Cancelling resets the list camera and goes back to step 0.
                    scrollList_.ResetCamera();
                    processStep_ = 0;
                    return false;
                }
            }
            return true;
        }
        void DrawHarvestProcess(kairo.unity.ui.Graphics g)
        {
            if (processStep_ == 0)
            {
                // In side mode the window is raised by half of VIEW_Y; when the selected harvest
                // is not makeable, a board with a hint is drawn at the bottom in place of the
                // explanation box.
                DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y + (view_.IsSideMode() ? -MapFormBase.VIEW_Y / 2 : 0), LT("資源加工"));
                g.SetColor(0, 84, 255);
                g.PushFont(11);
                g.DrawString(LT("◆資源を加工をして新しい資源を作ります◆"), 112, 23, 2);
                g.PopFont();
                apdat_.DrawBox(g, 10, 36, 203, 131, false);
                scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
                scrollList_.DrawList(g, 12, 37, 1, 37,
                    211, 129, new ext.ui.ScrollList.DrawItem(DrawCreateFoodListBoxDrawListBox), false, false, true);
                data.Harvest harvest = scrollList_.GetSelectItem<data.Harvest>();
                if(harvest != null && harvest.createOk_)
                {
                    DrawHarvestExplainBox(g, harvest, 173);
                }
                else
                {
                    g.SetOrigin(view_.GetSideSoftWidth(), view_.GetGameHeight() - 26);
                    int boardW = view_.GetGameWidth() - view_.GetSideSoftWidth() * 2;
                    ext.util.Lib.DrawWide(g, apdat_.resGame_, 14, 0, 0, boardW);
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    g.DrawString(LT("研究・商品開発で開発力UP"), boardW / 2, 13, 34);
                }
            }
            else if (processStep_ == 1)
            {
                DrawWindow(g, 224, 137, 0, WINDOW_OFFSET_Y, LT("資源加工"),
                    scrollList_.select_, scrollList_.list_.Count);
                data.Harvest harvest = scrollList_.GetSelectItem<data.Harvest>();
                int[] pos = apdat_.DrawBox(g, 11, 27, 202, 88, false);
                g.SetColor(62, 67, 75);
                for (int i = 0; i < 3; i++)
                {
                    int bx = pos[0] + 2;
                    int by = pos[1] + 22 + i * 21;
                    int lw = pos[2] - 4;
                    g.FillRect(bx, by, lw, 1);
                }
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(LT("<0>の作成 (<1>個所持)", harvest.name_ + "\t" + harvest.GetNum()),
                    112, 32, 2);
                // Required counts scale with the quantity, treating 0 as 1; at 3 per unit and
                // quantity 2 a row shows stock/6, in red markup when the stock is lower.
                for (int i = 0; i < harvest.create_.Length; i++)
                {
                    int id = harvest.create_[i][0];
                    int required = harvest.create_[i][1]
                        * (value1_ < 1 ? 1 : value1_);
                    data.Harvest hv = apdat_.harvestList_[id];
                    hv.DrawIcon(g, 16, 53 + i * 21, 1f, false);
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    g.DrawString(hv.name_, 36, 56 + i * 21);
                    string str = hv.GetNum() + "/" + required;
                    if (hv.GetNum() < required)
                    {
                        str = "<co=255,0,0>" + str + "</co>";
                    }
                    g.DrawString2(LT("",str), 184, 55 + i * 21, 2);
                }
                harvest.DrawIcon(g, 96, 96, 1f, false);
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(value1_, 112, 98);
                DrawLRPanel(g, 87, 96, 50, 2, 3, 0);
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(harvest.createExplain_, 112, 120, 2);
                string hv_str = LT("作成する");
                bool state = true;
                // The button label checks the stock limit first, then CheckCreate for a single
                // unit, so it can read as makeable even when the chosen quantity exceeds the
                // stock.
                if (harvest.IsMaxNum())
                {
                    state = false;
                    hv_str = LT("所持限界");
                }
                else if (!harvest.CheckCreate(1))
                {
                    state = false;
                    hv_str = LT("資源不足");
                }
                
                DrawDecideButton(g, hv_str, 224 / 2, 173 - 32, true, state, true, null);
            }
        }
        void InitCreateFood()
        {
            // Rows pair each model with its food list; models that are null, have find_ 1, fail
            // IsRestaurant or have an empty foodList_ are left out.
            scrollList_ = new ext.ui.ScrollList(() =>
            {
                List<object> list = new List<object>();
                for (int i = 0; i < apdat_.chipModelList_.Length; i++)
                {
                    ChipModel chipModel = apdat_.chipModelList_[i];
                    if (chipModel == null) { continue; }
                    if (chipModel.find_ == 1) { continue; }
                    if (chipModel.IsRestaurant())
                    {
                        if (0 < chipModel.foodList_.Count)
                        {
                            list.Add(new object[] { chipModel, chipModel.GetFoodList() });
                        }
                    }
                }
                return list;
            }
            , 4, 32, 1, 0);
        }

        bool ProCreateFood()
        {
            // While dialog_ is set the goods list pushed earlier is read back once: its page_,
            // perhaps changed by paging there, becomes this list's selection, and the frame ends
            // here.
            if (dialog_ != null)
            {
                scrollList_.select_ = dialog_.page_;
                dialog_ = null;
                scrollList_.ResetCamera();
                return true;
            }
            SetSoftLabel(0, 3);
            scrollList_.Update();
            if (canvas_.CheckKeyPulse(1048576))
            {
                // Models are gathered in row order, so the goods list page index and this list's
                // selection index name the same model.
                List<data.ChipModel> chipModels = new List<data.ChipModel>();
                for (int j = 0; j < scrollList_.list_.Count; j++)
                {
                    object[] entry = (object[])scrollList_.list_[j];
                    data.ChipModel chipModel = (data.ChipModel)entry[0];
                    chipModels.Add(chipModel);
                }
                dialog_ = SubForm.CreateGoodsList(chipModels, scrollList_.select_);
                return Push(dialog_);
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        void DrawCreateFood(kairo.unity.ui.Graphics g)
        {
            DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("商品開発"));
            g.SetColor(0, 84, 255);
            g.PushFont(11);
            g.DrawString(LT("◆資源を使って新商品を開発します◆"), 112, 23, 2);
            g.PopFont();
            apdat_.DrawBox(g, 10, 36, 203, 131, false);
            scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
            // Outside Japanese only the rows use the 11 point font, which is popped again after
            // the list is drawn.
            if (!Jp())
            {
                g.PushFont(11);
            }
            scrollList_.DrawList(g, 12, 37, 1, 37,
                211, 129, new ext.ui.ScrollList.DrawItem(DrawCreateFoodListBoxDrawListBox), false, false, true);
            if (!Jp())
            {
                g.PopFont();
            }
        }
    }
}
