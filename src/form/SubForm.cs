/*
 * Runs the main game menu: it builds the menu, handles its input each frame and draws it, and it
 * also draws the message dialog and builds paged news forms. InitMainMenu fills ary1_ with
 * top-level rows, creates the corner button_ (tournament or a random tip) and creates the shared
 * sysButton_. ProMainMenu works in two steps held in processStep_. In step 0 select_ moves over
 * ary1_; in step 1 focus_ moves over the submenu list ary2_. It opens other forms through Push and
 * Pop, and it reads dialog results through dialog_ on a later frame. DrawMainMenu reads the same
 * select_, focus_, processStep_ and the frame counter value1_, which drives the opening clip
 * animation. MakeNews builds a standalone type 7 form whose text layout is split into pages.
 */
using ext.util;
using java.util;
using kairo.common.cfg;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;
using System.Collections.Generic;
using System;
using data;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Draws the message window with text_ and, unless hidden, a centered row of selectButtons_
        /// whose highlighted entry is select_. When there is more than one button, each gets a drag
        /// touch tagged with its index.
        /// </summary>
        private void DrawDialog(Graphics g, bool addSubButton)
        {
            // x and y go to DrawWindow and are reused below: x / 2 centers the button row and y -
            // 22 sets its height, so they act as the window's extent.
            int x = 210;
            int y = 122;
            int yoffset = 0;
            int yoffset2 = 0;
            // Outside Japanese the window is 20 wider, and the text box starts 8 further left and
            // is 36 wider.
            if (!Jp())
            {
                x += 20;
                yoffset2 = -8;
                yoffset = 36;
            }

            DrawWindow(g, x, y, 0, WINDOW_OFFSET_Y, LT("メッセージ"));

            int[] buf = apdat_.DrawBox(g, 13 + yoffset2, 28, 184 + yoffset, 70, false);
            int rows = 0;
            // rows adds the piece counts from both line separators, newline and <br>; once the sum
            // passes 2, line spacing grows from 6 to 8.
            rows = StringUtil.Split(text_, "\n").Length;
            rows += StringUtil.Split(text_, "<br>").Length;
            int space = 6;

            if (2 < rows)
            {
                space += 2;
            }

            TextLayout.Draw(g, text_, buf[0], buf[1], buf[2], buf[3], Graphics.GetColorOfRGB(6, 6, 6), space, 34);
            Font f = g.GetFont(null);

            // Buttons are skipped only for type_ 6 while saveState_ is not 2.
            if (type_ != 6 || saveState_ == 2)
            {
                // Draw buttons
                int maxButtonWidth = 0;

                for (int i = 0; i < selectButtons_.Length; i++)
                {
                    int width = f.StringWidth(selectButtons_[i]);

                    if (maxButtonWidth < width)
                    {
                        maxButtonWidth = width;
                    }
                }

                maxButtonWidth += 2;
                int buttonWidth = 84;

                // Buttons wider than the 84 default are scaled by 15 /
                // 10. With more than two buttons the plain widest text is used, so
                // they fit side by side.
                if (buttonWidth < maxButtonWidth)
                {
                    buttonWidth = maxButtonWidth * 15 / 10;
                }

                if (2 < selectButtons_.Length)
                {
                    buttonWidth = maxButtonWidth;
                }

                for (int i = 0; i < selectButtons_.Length; i++)
                {
                    // Centers the row on x / 2. For example, with x = 210 and two 84-wide buttons,
                    // the start is 105 - 42 = 63, so the buttons sit at 63 and 147. The box width
                    // passed is the widest text plus 20, independent of the spacing buttonWidth.
                    int xx = x / 2 - ((selectButtons_.Length - 1) * buttonWidth / 2) + i * buttonWidth;
                    DrawSelectBox(g, selectButtons_[i], xx, y - 22, maxButtonWidth + 10 + 10, 2, true, i == select_, selectButtons_.Length == 1 ? null : Drug(131072 | i, 1, 0));
                }
            }

            // A lone button gets no drag touch (null above); touch 4 is registered instead.
            if (selectButtons_.Length == 1)
            {
                GameView.AddTouch(4);
            }
        }

        /// <summary>
        /// Builds the state the main menu needs before ProMainMenu and DrawMainMenu run: newMarks_,
        /// the row list ary1_, the corner button_ and sysButton_.
        /// </summary>
        private void InitMainMenu()
        {
            backAlpha_ = false;
            newMarks_ = new NewMarks();

            // Each row is id, label, an sbyte kind and an int target. Kind 0 opens
            // SUB_MENU[target] as a submenu; any other kind pushes SubForm(target) directly.
            // ProMainMenu unboxes column 2 as sbyte and column 3 as int, so the literal types here
            // must stay exactly as written or the cast throws InvalidCastException.
            object[][] ary = new object[][] {
                new object[] { 0, LT("建築"), (sbyte)1, TYPE_BUILD_2 },
                new object[] { 1, LT("開発"), (sbyte)0, 0 },
                new object[] { 2, LT("運営"), (sbyte)0, 1 },
                new object[] { 3, LT("情報"), (sbyte)0, 2 },
                new object[] { 4, LT("ｼｽﾃﾑ"), (sbyte)0, 3 }
            };

            ary1_ = new Vector();

            for (int i = 0; i < ary.Length; i++)
            {
                object[] dat = ary[i];
                int id = (int)dat[0];
                bool ok = true;

                // Row id 1 is left out until NewMarks reports its menu open; every other row is
                // always added, since ok is never cleared.
                if (id == 1 && !newMarks_.CheckOpenCreateMenu())
                {
                    continue;
                }

                if (ok)
                {
                    ary1_.Add(ary[i]);
                }
            }

            // ボタン生成.
            bool etc = false;
            // value2_ starts at 1 and drops to 0 if any lined-up rally has new_ == 0; the
            // tournament button draws a new mark only when it is 0.
            value2_ = 1;

            // The tournament button replaces the tips button only in winter and only when at least
            // one rally is lined up.
            if (apdat_.IsWinter())
            {
                for (int i = 0; i < apdat_.rallyDataList_.Length; i++)
                {
                    RallyData dat = apdat_.rallyDataList_[i];

                    if (!dat.IsLineup())
                    {
                        continue;
                    }

                    if (dat.new_ == 0)
                    {
                        value2_ = 0;
                    }

                    etc = true;
                }
            }

            if (etc)
            {
                // 大会.
                button_ = new Button(this, null);

                // The hit area is taken from sprite 28's bounding rectangle each time the area
                // callback runs.
                button_.SetArea(new Button.Area(((object obj) =>
                {
                    return apdat_.resWindow_.seb[28].GetBoundingRect();
                })));

                button_.SetRender(new Button.Render(((Graphics g, float x, float y, object obj) =>
                {
                    apdat_.resWindow_.DrawSeb(g, x, y, 28);
                    DrawTipsTitle(g, LT("大会"), x + 15f, y + 23f);

                    if (value2_ == 0)
                    {
                        DrawNewMark(g, x + 6f, y - 4f, true);
                    }

                    return;
                })));

                // ProMainMenu pops the menu before calling PushAction, so the race form is pushed
                // in the menu's place.
                button_.SetAction(new Button.Action(((object obj) =>
                {
                    Push(new SubForm(TYPE_RACE));
                    return;
                })));
            }
            else
            {
                // 秘書Tips.
                List<Achieve> arytips = new List<Achieve>();

                // Tip candidates are achievements whose find_ is not 1, whose clear_ is non-zero
                // and whose tips_ text is non-empty.
                for (int i = 0; i < apdat_.achieveList_.Length; i++)
                {
                    Achieve achieve = apdat_.achieveList_[i];

                    if (achieve.find_ == 1 || achieve.clear_ == 0 || achieve.tips_.Length <= 0)
                    {
                        continue;
                    }

                    arytips.Add(achieve);
                }

                if (0 < arytips.Count)
                {
                    // One achievement is picked at random per InitMainMenu and stored as the
                    // button's object, which DrawMainMenu reads for the tip text. With no
                    // candidates, button_ is not assigned here.
                    Achieve achieve = Lib.Random(arytips);
                    button_ = new Button(this, achieve);

                    button_.SetArea(new Button.Area((object obj) =>
                    {
                        return apdat_.resHisyo_.seb[6].GetBoundingRect();
                    }));

                    button_.SetRender(new Button.Render(((Graphics g, float x, float y, object obj) =>
                    {
                        Hisyo.DrawTipsSecretary(g, x, y);
                        DrawTipsTitle(g, LT("秘書Tips"), x + 15f, y + 23f);
                        return;
                    })));

                    button_.SetAction(new Button.Action(((object obj) =>
                    {
                        Push(CreateAchieve(achieve));
                        return;
                    })));
                }
            }

            SetSystemButton();
        }

        /**
         * システムボタン生成.
         * 課金、秘書切り替え、ウェブ、撮影モード
         */
        private void SetSystemButton()
        {
            sysButton_ = new Button(this, null);

            sysButton_.SetArea(new Button.Area(((object o) =>
            {
                int id = (int)o;

                if (id == 0)
                {
                    SetSystemButtonArea_ = apdat_.resWindow_.seb[93].GetBoundingRect();
                }
                else if (id == 1)
                {
                    SetSystemButtonArea_ = apdat_.resWindow_.seb[90].GetBoundingRect();
                }
                else if (id == 2)
                {
                    SetSystemButtonArea_ = apdat_.resWindow_.seb[92].GetBoundingRect();
                }
                else if (id == 3)
                {
                    SetSystemButtonArea_ = apdat_.resWindow_.seb[91].GetBoundingRect();
                    // The photo-mode area is extended down by 28 to cover the
                    // label drawn under the sprite.
                    SetSystemButtonArea_[3] += 28;
                }

                return SetSystemButtonArea_;
            })));

            sysButton_.SetRender(new Button.Render(((Graphics g, float x, float y, object obj) =>
            {
                int id = (int)obj;
                // In side mode only indexes 0 and 1 draw frame 1 of their sprite; 2 and 3 always
                // use the default frame.
                int sideBoost = view_.IsSideMode() ? 1 : 0;

                if (id == 0)
                {
                    apdat_.resWindow_.DrawSeb(g, x, y, 93, sideBoost);

                    if (Billing.SearchNewMark())
                    {
                        DrawNewMark(g, x, y, true);
                    }
                }
                else if (id == 1)
                {
                    apdat_.resWindow_.DrawSeb(g, x, y, 90, sideBoost);

                    if (Hisyo.SearchNewMark())
                    {
                        DrawNewMark(g, x, y, true);
                    }
                }
                else if (id == 2)
                {
                    apdat_.resWindow_.DrawSeb(g, x, y, 92);
                }
                else if (id == 3)
                {
                    apdat_.resWindow_.DrawSeb(g, x, y, 91);
                    // Element 5 of GetSprite is used as height and element 4 as width throughout.
                    // The label plate (sprite 15) is centered on x just below sprite 91, and the
                    // caption sits at the plate's vertical middle.
                    int dy = apdat_.resWindow_.seb[91].GetSprite(0, 0)[5];
                    int[] res = apdat_.resWindow_.seb[15].GetSprite(0, 0);
                    int width = res[4];
                    int height = res[5];
                    apdat_.resWindow_.DrawSeb(g, x - width / 2, y + dy, 15, 1);
                    g.SetColor(20, 20, 255);
                    g.DrawString(LT("撮影モード"), x, y + dy + height / 2, 34);
                }

                return;
            })));
        }

        /// <summary>
        /// Pushes font 9 and pops it afterwards, so the caller's font is unchanged; the title is
        /// drawn bold with a dark outline color.
        /// </summary>
        private void DrawTipsTitle(Graphics g, string name, float x, float y)
        {
            g.PushFont(9);
            g.SetColor(255, 251, 152);
            g.DrawStringBold(name, x, y, Graphics.GetColorOfRGB(105, 100, 0), 2);
            g.PopFont();
        }

        /// <summary>
        /// Per-frame input handler for the main menu. A true result keeps the form running;
        /// otherwise it returns what Push or Pop returns.
        /// </summary>
        private bool ProMainMenu()
        {
            // A confirmation dialog pushed on an earlier frame is read here once control comes
            // back. dialog_ is cleared first so each result is handled once. Result 0 acts on
            // dialogId_ (0 opens the site, 1 ends the app, 2 goes to the title); any other result
            // just closes it.
            if (dialog_ != null)
            {
                int id = dialog_.result_;
                int dialogId = dialog_.dialogId_;
                dialog_ = null;

                if (id == 0)
                {
                    if (dialogId == 0)
                    {
                        return Push(CreateWeb(Config.URL_SITE));
                    }
                    else if (dialogId == 1)
                    {
                        return Push(CreateAppliEnd());
                    }
                    else if (dialogId == 2)
                    {
                        return Push(CreateGoTitle());
                    }
                }
            }

            // While event 12 is still pending, input is ignored; after 10
            // frames the event is run once so the menu can start.
            if (!apdat_.eventList_[EventData.EV_MENU_OPEN].CheckEvent())
            {
                value1_++;

                if (10 < value1_)
                {
                    apdat_.eventList_[EventData.EV_MENU_OPEN].ExeEvent(Talk.CHAR_NONE, 0, string.Empty);
                }

                return true;
            }

            // value1_ keeps counting frames; DrawMainMenu clips rows with an easing while it is
            // below 3.
            value1_++;

            // Soft label 7 replaces the menu with SubForm(6): the menu is popped before the new
            // form is pushed.
            if (apdat_.IsPushSoftLabel(7))
            {
                Pop();
                return Push(new SubForm(6));
            }

            if (apdat_.IsPushSoftLabel(11))
            {
                // dialogId_ 0 routes a result of 0 to the web branch at the top. The message
                // prefix depends on Config.APPLI_TYPE.
                dialog_ = MakeDialog(LT("<0>カイロパークへ接続します", Config.APPLI_TYPE == 0 ? LT("ゲームを終了して\n") : " "), BUTTONSTR_HAI_IIE);
                dialog_.dialogId_ = 0;
                return Push(dialog_);
            }

            if (processStep_ == 0)
            {
                // Key 2 fires the corner button; the menu is popped first, then the action pushes
                // its own form.
                if (button_ != null && canvas_.CheckKeyPulse(2))
                {
                    Pop();
                    button_.PushAction();
                }

                if (canvas_.CheckKeyRepeat(131072))
                {
                    // Adding Size before the modulo keeps the index non-negative. With 5 rows and
                    // select_ 0, (-1 + 5) % 5 = 4, so the selection wraps to the last row.
                    select_ = ((select_ - 1) + ary1_.Size()) % ary1_.Size();
                }

                if (canvas_.CheckKeyRepeat(524288))
                {
                    select_ = ((select_ + 1) + ary1_.Size()) % ary1_.Size();
                }

                if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyPulse(262144))
                {
                    // value1_ is reset so the submenu replays its opening animation from frame 0.
                    value1_ = 0;
                    object[] dat = (object[])ary1_.ElementAt(select_);
                    int type = (sbyte)dat[2];
                    int hisyo = (int)dat[3];
                    ary2_ = new Vector();
                    focus_ = 0;

                    if (type == 0)
                    {
                        processStep_ = 1;

                        // Only submenu entries whose id (column 1) passes NewMarks.CheckFindItem
                        // are listed; column 0 holds the label drawn by DrawMainMenu.
                        for (int i = 0; i < SUB_MENU[hisyo].Length; i++)
                        {
                            object[] obj = SUB_MENU[hisyo][i];
                            int id = (int)obj[1];
                            if (NewMarks.CheckFindItem(id))
                            {
                                ary2_.Add(SUB_MENU[hisyo][i]);
                            }
                        }
                    }
                    else
                    {
                        // Direct rows leave the menu. For example, the build row (kind 1) pushes
                        // SubForm(TYPE_BUILD_2).
                        Pop();
                        return Push(new SubForm(hisyo));
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (processStep_ == 1)
            {
                // Here type is the row id from column 0, so 4 is the system row; system key index
                // 0 works under any row, but the others only under row 4.
                object[] dat = (object[])ary1_.ElementAt(select_);
                int type = (int)dat[0];

                if (sysButton_ != null)
                {
                    // SYS_BUTTON_KEY[i][0] is the key checked here, and [i][1] is the touch key
                    // DrawMainMenu gives the matching button.
                    for (int i = 0; i < SYS_BUTTON_KEY.Length; i++)
                    {
                        if (!canvas_.CheckKeyPulse(SYS_BUTTON_KEY[i][0]))
                        {
                            continue;
                        }

                        if (i == 0)
                        {
                        }
                        else if (type != 4)
                        {
                            continue;
                        }

                        if (i == 0)
                        {
                            Push(new system.form.BillingForm(5));
                            return Pop();
                        }
                        else if (i == 1)
                        {
                            Push(new SubForm(TYPE_HISYO_SELECT));
                            return Pop();
                        }
                        else if (i == 2)
                        {
                            string url = "https://play.google.com/store/apps/developer?id=Welmelia%20Co.%2CLtd";
                            Canvas.OpenBrowser(url);
                        }
                        else if (i == 3)
                        {
                            // The game is saved before capture mode starts.
                            apdat_.SaveGame(true);
                            apdat_.frmGame_.CaptureMode();
                            return Pop();
                        }
                    }
                }

                // Same wrap-around as the top list, applied to focus_ over ary2_.
                if (canvas_.CheckKeyRepeat(131072))
                {
                    focus_ = ((focus_ - 1) + ary2_.Size()) % ary2_.Size();
                }

                if (canvas_.CheckKeyRepeat(524288))
                {
                    focus_ = ((focus_ + 1) + ary2_.Size()) % ary2_.Size();
                }

                if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyPulse(262144))
                {
                    object[] dat2 = (object[])ary2_.ElementAt(focus_);
                    int id = (int)dat2[1];
                    SubForm form = null;

                    // Negative ids are actions: -1 does nothing, -2 and -3 push confirmation
                    // dialogs handled at the top of this method, -4 opens the fan list and -5
                    // opens billing. Non-negative ids are SubForm types.
                    if (id == -1)
                    {
                    }
                    else if (id == -2)
                    {
                        dialog_ = MakeDialog(LT("ゲームを終了します"), BUTTONSTR_HAI_IIE, 1);
                        dialog_.dialogId_ = 1;
                        return Push(dialog_);
                    }
                    else if (id == -3)
                    {
                        dialog_ = MakeDialog(LT("セーブをして<br>タイトルに戻ります"), BUTTONSTR_HAI_IIE, 1);
                        dialog_.dialogId_ = 2;
                        return Push(dialog_);
                    }
                    else if (id == -4)
                    {
                        form = CreateLookFanList();
                    }
                    else if (id == -5)
                    {
                        Pop();
                        return Push(new system.form.BillingForm(5));
                    }
                    else
                    {
                        form = new SubForm(id);
                    }

                    if (form != null)
                    {
                        Pop();
                        return Push(form);
                    }
                }
                else if (apdat_.IsPushSoftLabel(3) || canvas_.CheckKeyPulse(65536))
                {
                    processStep_ = 0;
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Draws the top-level column vertically centered in the game area, plus side panels, the
        /// corner button, score and, in step 1, the submenu and system buttons. In step 0 each row
        /// registers a drag touch tagged with its index.
        /// </summary>
        private void DrawMainMenu(Graphics g)
        {
            AddTouchFullBack();
            int[] res = apdat_.resWindow_.seb[14].GetSprite(0, 0);
            int menuWidth = res[4];
            int menuHeight = res[5];
            int menuFrameSpace = 2;
            int menuLineHeight = menuHeight + menuFrameSpace;
            int totalMenuHeight = ary1_.Size() * menuLineHeight;
            int dy = view_.GetGameHeight() - MapFormBase.VIEW_Y;
            // Centers the list. For example, if sprite 14 is 30 high, five rows take 5 * 32 = 160;
            // with dy = 400 the origin goes to y = 120.
            g.SetOrigin(0, (dy - totalMenuHeight) / 2);
            bool top = apdat_.IsTopForm(this);
            int drawY = 0;
            int rx;

            for (rx = 0; rx < ary1_.Size(); rx++)
            {
                object[] dat = (object[])ary1_.ElementAt(rx);
                int id = (int)dat[0];
                string label = (string)dat[1];
                int x = 0;
                int y = rx * (menuHeight + menuFrameSpace);
                bool focus = rx == select_;

                // In step 0, during the first three frames after opening (value1_ 0 to 2), each
                // row is clipped to a rectangle that Graph.Easing grows from 0.
                if (processStep_ == 0 && value1_ < 3)
                {
                    int clipWidth = Graph.Easing(0, menuWidth + 20, 3, value1_, 100);
                    int clipHeight = Graph.Easing(0, menuHeight, 3, value1_, 100);
                    g.PushClip(x, y, clipWidth, clipHeight);
                }

                apdat_.resWindow_.DrawSeb(g, x, y, 14, focus ? 1 : 0);
                apdat_.resWindow_.DrawSeb(g, x, y, 16, id);
                bool createMark = false;
                bool newMark = false;
                bool ok = false;

                if (id == 0)
                {
                    createMark = newMarks_.buildNew_;
                }
                else if (id == 1)
                {
                    createMark = newMarks_.IsResearchNew();
                    newMark = newMarks_.IsResearceCreate();
                }
                else if (id == 2)
                {
                    createMark = newMarks_.IsManageNew();
                    ok = newMarks_.IsManageOk();
                }
                else if (id == 4)
                {
                    createMark = Hisyo.SearchNewMark() || Billing.SearchNewMark();
                }

                // A warning sprite is drawn near the right edge of the build row while the player
                // has a build warning.
                if (id == 0 && apdat_.player_.IsBuildWarning())
                {
                    apdat_.resWindow_.DrawSeb(g, x + 106 - 14, y + 10, 57);
                }

                DrawCreateAndNewMark(g, x, y - 1, newMark, createMark, ok);
                // The label is centered in the part of the row to the right of its first 27
                // pixels.
                int centerX = x + 27 + (menuWidth - 27) / 2;
                int centerY = y + menuHeight / 2;
                DrawMenuFont(g, label, centerX, centerY, focus, 34);

                // Side panels appear only in step 0 after the animation; the clip is widened to
                // the whole game area so panels right of the row are visible.
                if (processStep_ == 0 && 3 <= value1_)
                {
                    g.PushClip(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());

                    if (id == 1 && 0 < apdat_.player_.createInvention_.Count)
                    {
                        int invX = x + menuWidth + 2;
                        int invY = y;

                        // At most four invention icons are shown, 30 apart, each with a 2-high
                        // progress bar under its 28-high icon.
                        for (int invLoop = 0; invLoop < apdat_.player_.createInvention_.Count && invLoop < 4; invLoop++)
                        {
                            int ix = invX + 3 + invLoop * 30;
                            int iy = invY;
                            Invention inv = apdat_.player_.createInvention_[invLoop];
                            inv.DrawIcon(g, ix, iy);
                            int barWidth = 28;
                            int barHeight = 2;
                            int bx = ix;
                            int by = iy + 28 - barHeight;
                            g.SetColor(0, 0, 0);
                            g.FillRect(bx, by, barWidth, barHeight);
                            // Progress bar width scales with GetExeRatio as a percentage; at 50
                            // percent a 28-wide bar fills half.
                            barWidth = barWidth * inv.GetExeRatio() / 100;

                            if (0 < barWidth)
                            {
                                g.SetColor(27, 234, 16);
                                g.FillRect(bx, by, barWidth, barHeight);
                            }
                        }

                        string label2 = LT("作成中 <0>件", (long)apdat_.player_.createInvention_.Count);
                        g.PushFont(10);
                        int tx = invX + 3;
                        int ty = invY - 18 + 4;
                        apdat_.resWindow_.DrawSeb(g, tx, ty, 20, 0);
                        g.SetColor(255, 255, 255);
                        g.DrawString(label2, tx + 32, ty + 7, 34);
                        g.PopFont();
                    }
                    else if (id == 2 && 0 < apdat_.player_.contractSponsor_.Count)
                    {
                        int sponX = x + menuWidth + 2;
                        int sponY = y;
                        int wideWidth = 240 - sponX;
                        // STATE_CONTRACT gives the number of contract slots; fewer than 3 uses
                        // panel 59, otherwise 60. Slots are 16 apart, a single slot is moved 8
                        // lower, and slots beyond contractSponsor_.Count show the unsigned label.
                        int kind = (int)apdat_.player_.state_[game.Player.STATE_CONTRACT] < 3 ? 59 : 60;
                        Lib.DrawWide(g, apdat_.resWindow_, kind, sponX, sponY, wideWidth);
                        g.PushFont(10);

                        for (int contractLoop = 0; contractLoop < (int)apdat_.player_.state_[game.Player.STATE_CONTRACT]; contractLoop++)
                        {
                            int contractY = sponY + contractLoop * 16 + 12 + 4;

                            if ((int)apdat_.player_.state_[game.Player.STATE_CONTRACT] == 1)
                            {
                                contractY += 8;
                            }

                            g.SetColor(100, 34, 34);

                            if (contractLoop < apdat_.player_.contractSponsor_.Count)
                            {
                                Sponsor sp = apdat_.player_.contractSponsor_[contractLoop];
                                g.DrawString(sp.shortNameA_, sponX + 4, contractY);
                                g.DrawString(sp.GetRemainingPeriod(false), sponX + wideWidth - 4, contractY, 4);
                            }
                            else
                            {
                                g.DrawString(LT("未契約"), sponX + 4, contractY);
                            }
                        }

                        int tx = sponX + 3;
                        int ty = sponY - 18 + 16;
                        apdat_.resWindow_.DrawSeb(g, tx, ty, 20, 2);
                        g.SetColor(255, 255, 255);
                        g.DrawString(LT("契約中"), tx + 32, ty + 7, 34);
                        g.PopFont();
                    }

                    if (processStep_ == 0 && value1_ < 3)
                    {
                        g.PopClip();
                    }
                }

                if (focus)
                {
                    drawY = y;
                }

                // In step 0 rows register drag touches tagged 131072 | row. In step 1 rows are
                // dimmed and touching them sends Click(16, 1, 1), which ProMainMenu's step 1
                // checks as its back key (65536) or soft label 3 do not cover.
                if (processStep_ == 0)
                {
                    if (focus && top)
                    {
                        apdat_.resCom_.DrawSeb(g, x + menuWidth, y + menuHeight / 2, 2);
                    }

                    AddTouch(g, x, y, menuWidth, menuHeight, Drug(131072 | rx, 1, 0));
                }
                else
                {
                    g.SetColor(0, 0, 0, 96);
                    g.FillRect(x, y, menuWidth, menuHeight);
                    AddTouch(g, x, y, menuWidth, menuHeight, Click(16, 1, 1));
                }

                // Each step 0 row pushes exactly one clip, at the easing clip while value1_ < 3 or
                // the full-screen clip otherwise, and this pop balances it.
                if (processStep_ == 0)
                {
                    g.PopClip();
                }
            }

            // The corner button sits at the bottom right, left of the side soft area. Its tip
            // defaults to the tournament message and is replaced by the achievement's tips_ when
            // the button holds an Achieve.
            if (processStep_ == 0 && button_ != null)
            {
                g.PushOrigin(0, 0, false);
                int bx = view_.GetGameWidth() - 51 + 6 - view_.GetSideSoftWidth(false);
                int by = view_.GetGameHeight() - 51;
                button_.Draw(g, bx, by, Click(1, 1, 1), null);
                apdat_.resWindow_.DrawSeb(g, bx - 4, by + 12, 54);
                string tips = LT("大会開催中です。<br>是非参加しましょう!!");

                if (button_.object_ is Achieve)
                {
                    Achieve achieve = (Achieve)button_.object_;
                    tips = achieve.tips_;
                }

                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.PushFont(10);
                g.DrawString2(tips, bx - 10 - 93, by + 12 + 17 - 13, 34);
                g.PopFont();
                g.PopOrigin();
            }

            // type is the selected row's id; the system buttons below are drawn only when it is 4.
            object[] dat2 = (object[])ary1_.ElementAt(select_);
            int type = (int)dat2[0];

            if (processStep_ == 0)
            {
                g.PushOrigin(0, 0, false);
                apdat_.frmGame_.DrawPisteScore(g);
                g.PopOrigin();
            }

            if (processStep_ != 1)
            {
                return;
            }

            // Draw submenu
            int[] resInvention = apdat_.resWindow_.seb[15].GetSprite(0, 0);
            int invWidth = resInvention[4];
            int invHeight = resInvention[5];
            // subDy is the submenu's bottom edge in screen coordinates, and overflow past the game
            // height lifts the whole submenu. For example, drawY 200, four 40-high items and
            // origin 120 give 480; with a game height of 450 the submenu moves up 30.
            int subDy = drawY + invHeight * ary2_.Size() + g.GetOriginY();

            if (0 < subDy - view_.GetGameHeight())
            {
                drawY -= subDy - view_.GetGameHeight();
            }

            for (int subLoop = 0; subLoop < ary2_.Size(); subLoop++)
            {
                object[] dat3 = (object[])ary2_.ElementAt(subLoop);
                string label = (string)dat3[0];
                int id = (int)dat3[1];
                int subX = menuWidth + 2;
                int subY = drawY + subLoop * invHeight;
                bool subFocus = focus_ == subLoop;
                // value1_ was reset on entering step 1, so each submenu item opens with the same
                // easing.
                int clipWidth = Graph.Easing(0, invWidth, 3, value1_, 100);
                int clipHeight = Graph.Easing(0, invHeight, 3, value1_, 100);
                g.SetClip(subX, subY, clipWidth, clipHeight);
                apdat_.resWindow_.DrawSeb(g, subX, subY, 15, subFocus ? 1 : 0);
                DrawMenuFont(g, label, subX + invWidth / 2, subY + invHeight / 2, subFocus, 34);
                bool newMark = newMarks_.IsNew(id);
                bool ok = newMarks_.IsOk(id);
                DrawCreateAndNewMark(g, subX, subY, ok, newMark, false);
                g.ClearClip();

                if (subFocus && top)
                {
                    apdat_.resCom_.DrawSeb(g, subX + invWidth, subY + invHeight / 2, 2);
                }

                // Submenu items register drag touches tagged 1572864 | item index.
                AddTouch(g, subX, subY, invWidth, invHeight, Drug(1572864 | subLoop, 1, 0));
            }

            if (type != 4)
            {
                return;
            }

            // Origin reset so the system buttons below use absolute screen positions.
            g.SetOrigin(0, 0);

            if (!view_.IsSideMode())
            {
                // サイド表示でない位置固定.
                for (int j = 0; j < SYS_BUTTON_KEY.Length; j++)
                {
                    int rkey = SYS_BUTTON_KEY[j][1];
                    int rgw = view_.GetGameWidth();
                    int rgh = view_.GetGameHeight();

                    if (j == 0)
                    {
                    }
                    else if (type != 4)
                    {
                        continue;
                    }

                    if (j == 0)
                    {
                        if (type != 4)
                        {
                            Lib.SetAlpha(g, 178);
                        }

                        sysButton_.Draw(g, 3f, rgh - 46, Click(rkey, 1, 1), j);

                        if (type != 4)
                        {
                            Lib.ClearAlpha(g);
                        }
                    }
                    else if (j == 1 && Hisyo.IsChangeOk())
                    {
                        sysButton_.Draw(g, 67f, rgh - 47, Click(rkey, 1, 1), j);
                    }
                    else if (j == 2)
                    {
                        sysButton_.Draw(g, rgw - 45, 27f, Click(rkey, 1, 1), j);
                    }
                    else if (j == 3)
                    {
                        // When the screen is wider than 0.5625 (9:16), the photo button's vertical
                        // position shrinks by 0.5625 / ratio. For example, a ratio of 0.75 gives
                        // 105 * 0.75 = 78.75.
                        float width = 105f;
                        float ratio = view_.GetGameWidth() / (float)view_.GetGameHeight();
                        float baseRatio = 0.5625f;

                        if (baseRatio < ratio)
                        {
                            width *= baseRatio / ratio;
                        }

                        sysButton_.Draw(g, 178f, width, Click(rkey, 1, 1), j);
                    }
                }
            }
            else
            {
                // サイド表示時浮きボタン.
                for (int j = 0; j < SYS_BUTTON_KEY.Length; j++)
                {
                    int rkey = SYS_BUTTON_KEY[j][1];
                    int rgw = view_.GetGameWidth();
                    int rgh = view_.GetGameHeight();

                    if (j == 0)
                    {
                    }
                    else if (type != 4)
                    {
                        continue;
                    }

                    if (j == 0)
                    {
                        sysButton_.Draw(g, rgw - 68, 28f, Click(rkey, 1, 1), j);
                    }
                    else if (j == 1 && Hisyo.IsChangeOk())
                    {
                        sysButton_.Draw(g, rgw - 153, 28f, Click(rkey, 1, 1), j);
                    }
                    else if (j == 2)
                    {
                        sysButton_.Draw(g, rgw - 112, 28f, Click(rkey, 1, 1), j);
                    }
                    else if (j == 3)
                    {
                        // In side mode the photo button moves left by 10 scaled by the side view
                        // ratio when that ratio is positive.
                        float ratio = pad_.GetSideViewRatio();
                        float plus = -10f;

                        if (0 < ratio)
                        {
                            plus *= ratio;
                        }

                        sysButton_.Draw(g, rgw - view_.GetSideSoftWidth(false) - 40 + plus, 144f, Click(rkey, 1, 1), j);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the OK mark and/or the new mark at a menu row's top-left corner. The main column
        /// passes its created flag as the second argument and its new-mark flag first; submenu
        /// items pass ok first.
        /// </summary>
        private void DrawCreateAndNewMark(Graphics g, int px, int py, bool create, bool newMark, bool ok = false)
        {
            // The ok argument only feeds draw and is then forced to true, so the OK mark is always
            // drawn instead of sprite 18 in the branches below.
            bool draw = create || ok;
            ok = true;

            if (draw && newMark)
            {
                // Alternates between the OK mark and the new mark every 12 frames when both
                // apply.
                if (loopCounter_ / 12 % 2 == 0)
                {
                    if (ok)
                    {
                        apdat_.resCom_.DrawSeb(g, px + 1, py, 91); // OKマーク.
                    }
                    else
                    {
                        apdat_.resWindow_.DrawSeb(g, px, py - 2, 18);
                    }
                }
                else
                {
                    DrawNewMark(g, px + 1, py, true);
                }
            }
            else if (draw)
            {
                if (ok)
                {
                    apdat_.resCom_.DrawSeb(g, px + 1, py, 91); // OKマーク.
                }
                else
                {
                    apdat_.resWindow_.DrawSeb(g, px, py - 2, 18);
                }
            }
            else if (newMark)
            {
                DrawNewMark(g, px + 1, py, true);
            }
        }

        /// <summary>
        /// Clears the game form's showAllMapButtonFrame_ when the main menu finishes.
        /// </summary>
        private void FinishMainMenu()
        {
            apdat_.frmGame_.showAllMapButtonFrame_ = 0;
        }

        /**
         * ニュースを作成.
         */
        public static SubForm MakeNews(int id, string arg)
        {
            return MakeNews(id, arg, 0);
        }

        /// <summary>
        /// Looks up the news entry, substitutes arg into its text and returns a type 7 form holding
        /// the laid-out text, its page count, the headline and the event resource for the news
        /// effect.
        /// </summary>
        private static SubForm MakeNews(int id, string arg, int mode)
        {
            AppData apdat = AppData.GetInstance();
            data.News news = apdat.newsList_[id];
            string str = apdat.Replace(news.text_, arg);
            // English text gets a wider board than Japanese, and the layout width gets
            // 10 extra outside Japanese.
            int boardWidth = Jp() ? 196 : 230;
            SubForm form = new SubForm();
            form.type_ = 7;
            form.x_ = 0;
            form.y_ = 0;
            form.select_ = 0;
            form.text_ = str;
            // Layout width is the board width minus 36, plus 10 outside Japanese: 160 in Japanese,
            // 204 otherwise.
            form.textLay_ = CreateTextLayout(boardWidth - 36 + (Jp() ? 0 : 10), 103, 3000, Graphics.GetColorOfRGB(37, 35, 54), 6, str, false);
            form.textLay_.Flush();
            form.page_ = 0;
            // Page count rounds up: line count is (height + 6) / 18, then ceiling-divided
            // by NEWS_LINES. For example, if that gives 7 lines and NEWS_LINES is 3, (7 + 2) / 3 =
            // 3 pages.
            form.pagesNum_ = ((form.textLay_.GetHeight() + 6) / 18 + (NEWS_LINES - 1)) / NEWS_LINES;
            form.newsHeadLine_ = news.headLine_;
            // The event resource is chosen by indexing EvMessage.NEWS_LIST with the news effect_.
            form.resEvent_ = EvMessage.GetResource(EvMessage.NEWS_LIST[news.effect_]);
            return form;
        }

        private void InitNews()
        {
        }
    }
}
