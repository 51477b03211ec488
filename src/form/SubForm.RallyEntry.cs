/*
 * Runs the rally entry screens of SubForm: picking an entrant, the pre-race screen with equipment
 * and carried items, the equipment list, and a factory for the item selector. Each screen pairs a
 * Pro method, which reads input and returns true or the result of Push, Pop or a form change, with
 * a Draw method that renders from the same instance fields. processStep_ picks the mode of entrant
 * selection, value1_ and value2_ hold the chosen action or tab, customer_ holds the current
 * customer, and scrollList_, qary1_ and button_ hold list and button data built at setup. The
 * style screen pushes the entrant picker as dialog_, reads its customer_ back when it closes, then
 * re-runs EquipCheck.
 */
using System;
using System.Collections.Generic;
using java.lang;
using data;
using ext.util;
using ext.ui;
using kairo.unity;
using kairo.unity.ui;
using main;

namespace form {

  public partial class SubForm : MyFormBase, JRunnable {

    #region ////////////////////////////////////////////////////////////////////////////////
    // レース出場メンバー選択
    #endregion ////////////////////////////////////////////////////////////////////////////////
    private bool ProRaceEntrant() {
      // With an empty list a message dialog is pushed and Pop's result is returned, so neither
      // step runs; this also keeps the modulo by list count in step 1 from dividing by zero.
      if (scrollList_.list_.Count <= 0) {
        Push(MakeDialog(LT("参加可能な選手がいません")));
        return Pop();
      }

      // Step 0 browses the list; step 1 shows one customer in detail and lets the keys cycle
      // through the same list.
      if (processStep_ == 0) {
        scrollList_.Update();

        // 表示切り替え
        if (canvas_.CheckKeyRepeat(65536)) {
          // Adding Length before the modulo keeps the page index in range; with 3 pages, page 2
          // becomes (2 + 1 + 3) % 3 = 0, wrapping to the first page.
          customerPage_ = (customerPage_ + 1 + CUSTOMER_PAGE_LIST.Length) % CUSTOMER_PAGE_LIST.Length;
          ChangeRallyEntrant(customerPage_);
        }

        // Taking the highlighted customer and moving to step 1 returns true, so this form stays
        // open for the detail view.
        if (canvas_.CheckKeyPulse(1048576) == true) {
          customer_ = scrollList_.GetSelectItem<Customer>();
          processStep_ = 1;
          return true;
        }

        // Cancelling clears customer_ to null; ProStyleSelect only replaces its customer when the
        // value it reads back is not null, so the previous choice survives.
        if (apdat_.IsPushSoftLabel(3) == true) {
          customer_ = null;
          return Pop();
        }
      }
      else if (processStep_ == 1) {
        if (canvas_.CheckKeyRepeat(65536)) {
          // Backward moves wrap to the end: with 5 entries and select_ 0, (0 - 1 + 5) % 5 = 4.
          scrollList_.select_ = (scrollList_.select_ - 1 + scrollList_.list_.Count) % scrollList_.list_.Count;
        }
        if (canvas_.CheckKeyRepeat(262144)) {
          scrollList_.select_ = (scrollList_.select_ + 1 + scrollList_.list_.Count) % scrollList_.list_.Count;
        }
        if (canvas_.CheckKeyPulse(1048576) == true) {
          // Confirming here takes whichever customer the keys have cycled to, which may differ
          // from the one picked in step 0.
          customer_ = scrollList_.GetSelectItem<Customer>();
          return Pop();
        }

        // Cancelling the detail view resets the list camera and returns to browsing without
        // closing the form.
        if (apdat_.IsPushSoftLabel(3) == true) {
          scrollList_.ResetCamera();
          processStep_ = 0;
          return true;
        }
      }
      return true;
    }
    /// <summary>
    /// Draws the layout matching processStep_, so it must stay in step with the branches of
    /// ProRaceEntrant.
    /// </summary>
    private void DrawRaceEntrant(Graphics g) {
      if (processStep_ == 0) {
        DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("選手選択"));
        g.SetColor(0, 84, 255);
        g.DrawString(LT("◆出場選手を選んでください◆"), 112, 23, 2); 
        apdat_.DrawBox(g, 10, 36, 203, 131);   // 枠

        scrollList_.DrawScrollBar(g, 215, 37, 130, true, true);
        scrollList_.DrawList(g,
          12, 37, 1, 37,
          221, 129, new ScrollList.DrawItem(DrawListBox));
        // The button label comes from CUSTOMER_PAGE_LIST at customerPage_, which ProRaceEntrant
        // keeps in range by wrapping.
        DrawDecideButton(g, CUSTOMER_PAGE_LIST[customerPage_], 112, 175, true, true, true, Click(16, 1, 1));
      }
      else if (processStep_ == 1) {
        DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("選手選択"), scrollList_.select_, scrollList_.list_.Count);

        apdat_.DrawBox(g, 10, 24, 203, 131);   // 枠 
        apdat_.resWindow_.DrawSeb(g, 11, 25, 21);

        var c = scrollList_.GetSelectItem<Customer>();
        g.SetColor(AppData.COLOR_FONT_BLACK);
        g.DrawString(c.name_, 112, 28, 2);
        apdat_.resWindow_.DrawSeb(g, 18, 43, 36, c.gender_);
        c.DrawBody(g, 24 + 34, 72, 11, 0, 1, -1, null, null, -1, 0, null);

        g.SetColor(91, 138, 204);
        g.DrawRect(16, 74, 80 + 1, 33 + 1);

        // Genre entries below zero are skipped, but each row is placed by its index i, so a
        // skipped slot leaves an empty 16 px row.
        for (var i = 0; i < c.GetGenre().Length; ++i) {
          var v = c.GetGenre()[i];
          if (v < 0) { continue; }
          apdat_.resWindow_.DrawSeb(g, 18, 75 + i * 16, 31, v);

          g.SetColor(AppData.COLOR_FONT_BLACK);
          g.DrawString(Ski.TYPE_LIST[v], 57, 79 + i * 16 - 2, 2);
        }

        apdat_.resWindow_.DrawSeb(g, 18, 69, 37);
        // The mark shows when the viewed index equals value1_.
        if (scrollList_.select_ == value1_) {
          DrawMark(g, 171, 45, LT("選択中"), true);
        }

        //ステータス
        g.PushFont(10);
        g.SetColor(AppData.COLOR_FONT_BLACK);
        g.DrawString(LT("性別:<0>", Customer.GENDER_LIST[c.gender_]), 116, 48);
        apdat_.resWindow_.DrawSeb(g, 150 + 10, 48, 35, c.gender_);

        // Row 0 is the boost count drawn with number format 38; rows 1 onward show parameter i - 1
        // with format 15, each row 12 px below the last.
        for (int i = 0; i < 1 + Ski.PARAM_LIST.Length; ++i) {
          var txt = i == 0 ? LT("加速回数") : Ski.PARAM_LIST[i - 1];
          var paramValue = i == 0 ? c.GetBoostPoint() : c.GetParam(i - 1);
          if (i == 0) {
            apdat_.resWindow_.DrawSeb(g, 114, 59 + i * 12, 34);
          }
          else {
            Customer.DrawParamIcon(g, i - 1, 113, 60 + i * 12);
          }
          g.SetColor(AppData.COLOR_FONT_BLACK);
          g.DrawString(txt, 132, 63 + i * 12 - 1);

          apdat_.DrawNumImage(g, i == 0 ? 38 : 15, paramValue, 200, 62 + i * 12, 0, 4);
        }
        g.PopFont();

        //レース補正
        var r = DrawBoard(g, 12, 110, 0, 199);

        // r from DrawBoard is used as x, y, width, height, so the text is centred at r[0] + r[2] /
        // 2, r[1] + r[3] / 2.
        var rs = c.GetSkill();
        // With a skill its name and explanation are shown; without one, a hint and the interest
        // meter from GetInterestRatio take its place.
        if (rs != null) {
          g.SetColor(255, 255, 255);
          g.DrawString2(c.GetSkillName() + "<br>" + rs.GetExplain(), r[0] + r[2] / 2, r[1] + r[3] / 2, 34);
        }
        else {
          g.SetColor(255, 255, 255);
          g.PushFont(9);
          Lib.DrawString2(g, LT("ｽｷｰ興味が最大でスキルが使用できます"), r[0] + r[2]/2, r[1] + r[3] /2 - 5 - 2, 34, 3);

          var mater = c.GetInterestRatio();
          var col = Graphics.GetColorOfRGB(0, 126, 255);          
          Customer.DrawMater(g, r[0] + 24 + 10 + 4, r[1] + r[3] - 11 - 2 - 2, mater, (r[2] - 36 - 6), col, true);
          g.SetColor(255, 255, 255);
          g.DrawString(LT("ｽｷｰ興味"), r[0] + 4, r[1] + r[3] - 13 - 2);
          g.PopFont();
        }

        DrawBottomText(g, LT("大会に参加可能です"), 224, 173);
        DrawDecideButton(g, LT("決定"), 112, 175, true);
      }
    }

    #region ////////////////////////////////////////////////////////////////////////////////
    // スタイル選択
    #endregion ////////////////////////////////////////////////////////////////////////////////

    private static SubForm CreateStyleSelect(RallyData rally) {
      // Only rally_ is set here; InitStyleSelect does the rest of the setup.
      return new SubForm(TYPE_STYLE_SELECT) { rally_ = rally };
    }

    private void InitStyleSelect() {
      apdat_.player_.CheckRallyItem();

      // The first element of GetEntrant(true) becomes the starting customer, so the list must be
      // non-empty and hold a Customer.
      customer_ = (Customer)rally_.GetEntrant(true)[0];
      EquipCheck();

      button_ = new MyFormBase.Button(this);
      // The button callbacks receive int[] { type, index }: type 0 is the two side buttons, type 1
      // the carried-item slots; any other type yields no area.
      button_.SetArea((obj) => {
        var ary = (int[])obj;
        var type = ary[0];
        var index = ary[1];

        if (type == 0) {
          var w = apdat_.resWindow_.seb[51].GetSprite(0, 0);
          return new int[] { w[6], w[7], w[4], w[5] };
        }
        else if (type == 1) {
          return apdat_.resWindow_.seb[40].GetBoundingRect();
        }
        return null;
      });
      button_.SetRender((g, x, y, obj) => {
        var ary = (int[])obj;
        var type = ary[0];
        var index = ary[1];

        if (type == 0) {
          apdat_.resWindow_.DrawSeb(g, x, y, 51);
          g.SetColor(AppData.COLOR_FONT_BLACK);
          g.DrawString(index == 0 ? LT("選手変更") : LT("装備変更"), x + 26 + 9, y + 12 + 1, 34);
        }
        else if (type == 1) {
          // A rallyItem_ entry below zero is an empty slot drawn with sprite 40; otherwise it
          // indexes rallyItemList_, with a sponsor overlay when that item reports one.
          var ri = apdat_.player_.rallyItem_[index];
          if (ri < 0) {
            apdat_.resWindow_.DrawSeb(g, x, y, 40);
          }
          else {
            apdat_.rallyItemList_[ri].DrawButton(g, x, y);
            if (apdat_.rallyItemList_[ri].IsContractSponsor()) { apdat_.resCom_.DrawSeb(g, x, y, 77); }
          }
        }
      });
    }

    /// <summary>
    /// 装備
    /// </summary>
    private void EquipCheck() {
      // Fills empty equipment slots: a rally with genre -1 checks every genre of the customer,
      // otherwise only the rally's genre, and type 4 is always added; for each empty type the
      // first ski in skiList_ order that passes CheckEquip is equipped.
      var wList = new List<int>();
      if (rally_.genre_ == -1) {
        for (int i = 0; i < customer_.GetGenre().Length; ++i) {
          wList.Add(customer_.GetGenre()[i]);
        }
      }
      else {
        wList.Add(rally_.genre_);
      }
      wList.Add(4);

      for (int i = 0; i < wList.Count; ++i) {
        var type = wList[i];
        var equip = customer_.GetEquip(type);
        if (equip == null) {
          for (int j = 0; j < apdat_.skiList_.Length; ++j) {
            var ski = apdat_.skiList_[j];
            // Null entries and skis with find_ equal to 1 are never auto-equipped.
            if (ski == null || 1 == ski.find_) { continue; }
            if (ski.type_ != type) { continue; }
            if (customer_.CheckEquip(ski, true)) {
              customer_.SetEquip(ski);
              break;
            }
          }
        }
      }
    }

    private bool ProStyleSelect() {

      // While the first-rally event runs, it consumes the frame and nothing below executes.
      if (apdat_.eventList_[EventData.EV_FIRST_RALLY_SELECT].ExeEvent(Talk.CHAR_NONE, 0, string.Empty)) { return true; }

      // dialog_ still being set when this form runs again means the pushed entrant picker has
      // closed; it is cleared so its result is read once, and only a non-null customer replaces
      // the current one.
      if (dialog_ != null) {
        var c = dialog_.customer_;
        dialog_ = null;
        if (c != null) {
          customer_ = c;
          EquipCheck();
        }
        return true;
      }

      // Confirm acts only when rally_.CheckRank() passes; value1_ picks the action: 0 entrant, 1
      // equipment, 2 to 4 item slots, anything else starts the race.
      if (canvas_.CheckKeyPulse(1048576) && rally_.CheckRank()) {
        if (value1_ == 0) {
          dialog_ = SubForm.CreateRaceEntrant(rally_, customer_);
          return Push(dialog_);
        }
        else if (value1_ == 1) {
          return Push(CreateEquipList(rally_, customer_, 0));
        }
        else if (value1_ == 2 || value1_ == 3 || value1_ == 4) {
          // Subtracting 2 maps value1_ 2, 3 and 4 to item slots 0, 1 and 2.
          return Push(SubForm.CreateRallyItemSelect(value1_ - 2));
        }
        else {
          // entrantWait_ is reset before the current form is replaced by a RaceForm for this rally
          // and customer.
          rally_.entrantWait_ = 0;
          var f = new RaceForm(rally_.id_, customer_);
          return formMan_.ChangeCurrentForm(f, false);
        }
      }
      else if (apdat_.IsPushSoftLabel(3) == true) {
        return Pop();
      }
      return true;
    }
    private void DrawStyleSelect(Graphics g) {
      DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("大会出場"));

      apdat_.DrawBox(g, 10, 31, 203, 131);   // 枠

      g.SetColor(91, 138, 204);
      g.FillRect(10, 25, 84 + 1 + 38, 19);
      g.SetColor(255, 255, 255);
      g.FillRect(10 + 1, 25 + 1, 83 + 38, 16);
      g.SetColor(AppData.COLOR_FONT_BLACK);
      g.DrawString(LT("装備とアイテム"), 51 + 20, 33+1, 34);

      // 全体位置を調整するために原点を上にずらす
      g.PushOrigin(g.GetOriginX(), g.GetOriginY() - 4, false);

      apdat_.resWindow_.DrawSeb(g, 15+13, 51-1, 36, customer_.gender_);

      apdat_.resWindow_.DrawSeb(g, 19, 49, 37);
      customer_.DrawRallyEquip(g, 35 + 33, 44 + 35, customer_.GetRallyWaitSeb(), 0, -1);
      var rs = customer_.GetSkill();

      g.SetColor(AppData.COLOR_FONT_BLACK);
      g.PushFont(10);
      g.DrawString(customer_.GetSkillName(), 71, 82, 2);

      // coldRes stays 100 when the damage is zero or less; COLD_COMMENT is indexed by coldRes /
      // 20, so 100 gives 5 and 55 gives 2.
      var damageValue = rally_.GetColdDamage(customer_.GetSkillValue(5));
      var coldGuard = customer_.GetColdGuard();
      var coldRes = 100;
      if (0 < damageValue) {
        coldRes = Lib.GetRatio(coldGuard, damageValue);
      }

      g.DrawString(LT("防寒対策:<0>", COLD_COMMENT[coldRes / 20]), 71, 92, 2);
      g.PopFont();

      // Restores the origin pushed above, so only the customer, skill and cold lines sit 4 px
      // higher.
      g.PopOrigin();
      // The Drug ids use 0 and 1 here, 2 onward for item slots and 5 for the start button, the
      // same numbers ProStyleSelect tests in value1_.
      for (int i = 0; i < 2; ++i) {
        var seb = 77;
        button_.Draw(g, 137, 42 + 28 * i, Drug(917504 | i), new int[] { 0, i });
      }

      // Column 0 is the boost count, later columns the parameters, 52 px apart from x = -4; column
      // 0 adds a 22 px offset and draws at 18, column 1 starts at 48.
      for (int i = 0; i < Ski.PARAM_LIST.Length + 1; ++i) {
        var w = 52;
        var x = 44 + i * w - 48;
        var y = 101;
        if (i == 0) {
          var offset = 22;
          apdat_.resWindow_.DrawSeb(g, x + offset, y, 34);
          apdat_.DrawNumImage(g, 38, customer_.GetBoostPoint(), x + 14 + offset, y + 2, 0, 1);
        }
        else {
          var j = i - 1;
          // subW is (52 - 16) / 2 = 18, so each parameter number is drawn 34 px right of its icon.
          var subW = (w - 16) / 2;
          var drawX = x + 16 + subW;
          Customer.DrawParamIcon(g, j, x, y);
          apdat_.DrawNumImage(g, 15, customer_.GetEquipParam(j, null), drawX, y + 2, 0, 2);
        }
      }

      //
      g.SetColor(AppData.COLOR_FONT_BLACK);
      var text = LT("持ち込みアイテム");
      g.PushFont(10);
      var size = g.StringWidth(text);
      g.DrawString(text, 13, 113);
      g.PopFont();
      // The rule starts right after the label's measured width and spans the rest of the box, 199
      // - size - 2 px.
      g.FillRect(13 + size, 119, 199 - size - 2, 1);

      for (int i = 0; i < apdat_.player_.rallyItem_.Length; ++i) {
        button_.Draw(g, 36 + i * 59, 124, Drug(917504 | (2 + i)), new int[] { 1, i });
      }

      var buttonLabel = LT("出発！");
      var isCan = true;
      // When the rank check fails the label shows the required rank rank_ + 1 and the button is
      // disabled, matching the guard in ProStyleSelect.
      if (rally_.CheckRank() == false) {
        buttonLabel = LT("ランク<0>以上", rally_.rank_ + 1);
        isCan = false;
      }
      DrawDecideButton(g, buttonLabel, 112, 175, isCan, isCan, true, Drug(917504 | 5)); 
    }

    #region ////////////////////////////////////////////////////////////////////////////////
    // 装備選択リスト
    #endregion ////////////////////////////////////////////////////////////////////////////////
    private static SubForm CreateEquipList(RallyData rally, Customer c, int type) {
      // value1_ and value2_ start equal, so ProEquipList does not rebuild the list on its first
      // frame.
      var f = new SubForm(TYPE_EQUIP_LIST);
      f.rally_ = rally;
      f.value1_ = f.value2_ = type;
      f.customer_ = c;
      return f;
    }
    /// <summary>
    /// Uses the default rallyEquip = true, so lists are filtered by CheckEquip and the rally genre.
    /// </summary>
    private void InitEquiList() {
      CreateEquipList();
    }
    /// <summary>
    /// Builds five category lists: 0 holds foot parts (limited to the rally genre unless it is -1),
    /// 1 to 4 hold ski types 4, 5, 6 and 7; null entries, find_ equal to 1 and noUse_ equal to 0
    /// are skipped throughout.
    /// </summary>
    private void CreateEquipList(bool rallyEquip = true) {
      qary1_ = new java.util.Vector<object>[5];
      for (int i = 0; i < qary1_.Length; ++i) {
        qary1_[i] = new java.util.Vector<object>();
      }

      for (int i = 0; i < qary1_.Length; ++i) {
        for (int j = 0; j < apdat_.skiList_.Length; ++j) {
          var ski = apdat_.skiList_[j];
          if (ski == null || 1 == ski.find_ || 0 == ski.noUse_) { continue; }
          if (rallyEquip && (customer_.CheckEquip(ski, true) == false)) { continue; }
          if (i == 0) {
            if (ski.IsFootParts() == false) { continue; }
            if (rallyEquip &&(rally_.genre_ != -1 && rally_.genre_ != ski.type_)) { continue; }
          }
          else if (i == 1) {
            if (ski.type_ != 4) { continue; }
          }
          else if (i == 2 && (ski.type_ != 5)) { continue; }
          else if (i == 3 && (ski.type_ != 6)) { continue; }
          else if (i == 4) {
            if (ski.type_ != 7) { continue; }
          }
          qary1_[i].Add(ski);
        }
      }

      // Categories 2 to 4 get a leading null meaning remove; ProEquipList only honours it for
      // equipment types 5, 6 and 7, and categories 0 and 1 get none.
      if (rallyEquip) {
        // 装備品を外す
        for (int i = 0; i < qary1_.Length; ++i) {
          if (i == 0 || i == 1) { continue; }
          qary1_[i].InsertElementAt(null, 0);
        }
      }

      ResetEquipList(rallyEquip);

      button_ = new MyFormBase.Button(this);
      // List entries (object[]) get a 34 x 34 area written into the shared buttonArea_ array, tabs
      // (int[]) use sprite 6's bounds; the same array instance is returned each time.
      button_.SetArea((obj) => {
        if (obj is object[]) {
          buttonArea_[0] = 0;
          buttonArea_[1] = 0;
          buttonArea_[2] = 34;
          buttonArea_[3] = 34;
        }
        else if (obj is int[]) {
          return apdat_.resWindow_.seb[6].GetBoundingRect();
        }
        return buttonArea_;
      }
      );
      button_.SetRender((g, x, y, obj) => {
        if (obj is object[]) {
          var ary = (object[])obj;
          var ski = (Ski)ary[0];
          var isCan = (bool)ary[1];

          // ary[1] is the select flag passed by DrawEquipBox, so COLOR_TABLE[0] marks the selected
          // entry, [1] the others and [2] the remove entry.
          var drugImg = COLOR_TABLE[2];
          if (ski != null) {
            if (rallyEquip) {
              // もし装備済みならば枠を追加
              var eqType = customer_.GetEquipType(value1_);
              var eqSki = customer_.GetEquip(eqType);
              if (eqSki != null && eqSki == ski)  {
                DrawSelectBox(g, x, y, 34, 34);
              }
            }
            drugImg = isCan ? COLOR_TABLE[0] : COLOR_TABLE[1];
          }
          Lib.DrawBox(g, x, y, 34, 34, drugImg);
          if (ski != null) {
            ski.DrawIcon(g, x + 7, y + 7);
            if (ski.IsContractSponsor()) { apdat_.resCom_.DrawSeb(g, x, y, 77); }
            // Badges go to view_'s delayed paint buffer instead of being drawn right away.
            if (ski.UseAge() == 0) {
              //新品
              view_.AddDelayPaintBuffer(g, apdat_.resWindow_, x + 34 - 7, y, 35, 2, -1);
            }
            else if (ski.UseGender() != -1) {
              //性別おすすめ
              view_.AddDelayPaintBuffer(g, apdat_.resWindow_, x + 34 - 9, y, 35, ski.UseGender(), -1);
            }

            view_.AddDelayPaintBuffer(g, apdat_.resCom_, x, y + (34 - 8), 73, -1, -1);
            // A maxed level shows a badge; otherwise the level number is queued through the same
            // delayed buffer.
            if (ski.lvo_.IsLvMax()) {
              //改造済み装
              view_.AddDelayPaintBuffer(g, apdat_.resCom_, x + 34 - 17, y + (34 - 6), 74, -1, -1);
            }
            else {
              apdat_.DrawNumImage(g, 17, ski.lv_, x + 34, y + (34 - 7), 0, 4, view_.AddDelayPaintBuffer);
            }
          }
          else {
            //はずす
            apdat_.resCom_.DrawSeb(g, x + 6, y + 6, 45);
          }
        }
        else if (obj is int[]) {
          var index = ((int[])obj)[0];
          apdat_.resWindow_.DrawSeb(g, x, y, 6, value1_ == index ? 1 : 0);

          var w = 45;
          var h = 24;
          g.SetColor(value1_ == index ? AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB(255, 255, 255));
          g.PushFont(11);
          g.DrawString(Customer.EQUIP_LIST[index], x+w/2, y+h/2, 34);
          g.PopFont();
        }
      });
    }
    private void ResetEquipList(bool rallyEquip = true) {
      if (rallyEquip) {
        // In rally mode the list uses 3 columns and starts on the item currently worn in this tab;
        // otherwise it uses 4 columns.
        scrollList_ = new ScrollList(qary1_[value1_], 9, 39, 3, 38);
        scrollList_.select_ = scrollList_.list_.IndexOf(customer_.GetEquip(customer_.GetEquipType(value1_)));
        scrollList_.ResetCamera();
      }
      else {
        scrollList_ = new ScrollList(qary1_[value1_], 12, 39, 4, 38);
      }
    }
    // 装備品選択枠
    void DrawSelectBox(Graphics g, float x, float y, int w, int h) {
      g.SetColor(237, 99, 0);
      g.DrawRect(x - 2, y - 2, w + 4 - 1, h + 4 - 1);
      g.SetColor(254, 216, 40);
      g.FillRect(x - 2 + 1, y - 2 + 1, w + 4 - 2, h + 4 - 2);
    }
    private bool ProEquipList() {
      // value2_ records the tab the list was built for; when value1_ changes the list is rebuilt,
      // always with the rally filtering.
      if (value1_ != value2_) {
        value2_ = value1_;
        ResetEquipList();
      }
      scrollList_.Update();

      var eqType = customer_.GetEquipType(value1_);
      // Only equipment types 5, 6 and 7 can be left empty.
      var eqRemove = (eqType == 5 || eqType == 6 || eqType == 7);

      if (canvas_.CheckKeyPulse(1048576)) {
        var ski = scrollList_.GetSelectItem<Ski>();
        if (ski != null) {
          customer_.SetEquip(ski);
        }
        else if (eqRemove) {
          // Writing -1 into equip_ unequips the slot directly instead of going through SetEquip.
          customer_.equip_[eqType] = -1;
        }
      }
      else if (apdat_.IsPushSoftLabel(1) == true) {
        // This screen closes on soft label 1, not 3 as the other screens do.
        return Pop();
      }
      return true;
    }
    private void DrawEquipList(Graphics g) {
      DrawWindow(g, 224, 173, 0, WINDOW_OFFSET_Y, LT("装備選択"));

      // yOffset shifts the tabs, box and list 12 px up together.
      var yOffset = -12;

      for (int i = 0; i < qary1_.Length; ++i) {
        button_.Draw(g, 35, 38 + i * 26 + yOffset, Enter(917504 | i), new int[] { i });

        //保持してるスキー表示
        var ski = customer_.GetEquip(customer_.GetEquipType(i));
        if (ski != null) {
          ski.DrawIcon(g, 11, 38 + i * 26 + yOffset);
        }
      }

      // The rect returned for the box places the selected name and sponsor mark.
      var tb = apdat_.DrawBox(g, 87, 36 + yOffset, 125, 132);   // 枠
      scrollList_.DrawScrollBar(g, 215, 37 + yOffset, 130, true, true);

      //
      scrollList_.DrawList(g,
        95, 45 + yOffset + 2 + 6,
        89, 36 + yOffset + 14,
        125, 115,
        new ScrollList.DrawItem(DrawEquipBox),
        true
      );

      //選択してるスキー
      var selectedSki = scrollList_.GetSelectItem<Ski>();
      g.SetColor(AppData.COLOR_FONT_BLACK);
      g.PushFont(10);
      g.DrawString(selectedSki != null ? selectedSki.name_ : LT("はずす"), tb[0] + 4, 36 + yOffset + 3);

      DrawEquipSponsor(g, selectedSki, tb[0] + tb[2] - 4, 36 + yOffset + 1);
      g.PopFont();
      // equip is what the customer wears in the current tab; the numbers below compare the
      // highlighted candidate with it.
      var equip = customer_.GetEquip(customer_.GetEquipType(value1_));

      var x = 10;
      var y = 36 + 3 + 118;
      for (int i = 0; i < Ski.PARAM_LIST.Length + 1; ++i) {
        if (0 == i) {
          //ポイント
          var wornBoost = 0;
          var candidateBoost = 0;
          if (equip != null) {
            wornBoost = equip.GetBoostPoint();
          }
          if (selectedSki != null) {
            candidateBoost = selectedSki.GetBoostPoint();
          }
          // Worn boost 2 and candidate 5 give +3, drawn as a mini number; a zero difference is not
          // drawn.
          var boostDiff = candidateBoost - wornBoost;

          apdat_.resWindow_.DrawSeb(g, x, y, 34);
          apdat_.DrawNumImage(g, 38, customer_.GetBoostPoint(), x + 13, y + 2, 0, 1);
          if (0 != boostDiff) {
            Lib.DrawMiniNum(g, boostDiff, x + 36, y + 4);
          }
          x += 39;
        }
        else {
          var j = i - 1;

          var wornParam = 0;
          var candidateParam = 0;
          if (equip != null) {
            wornParam = equip.GetParam(j);
          }
          if (selectedSki != null) {
            candidateParam = selectedSki.GetParam(j);
          }
          var d = candidateParam - wornParam;

          var drawX = x + 15;
          Customer.DrawParamIcon(g, j, x, y);

          var paramTotal = customer_.GetEquipParam(j, null);
          var paramFmt = 15;
          var textX = 0;
          var textY = 0;
          if (d != 0) {
            // When the total and the difference are wide, for example widths 3 and 2 summing to 5,
            // the smaller format 17 and a shifted position keep both numbers in the column.
            if (5 <= Lib.GetNumWidth(paramTotal) + Lib.GetNumWidth(d)) {
              paramFmt = 17;
              textX = -2;
              textY = 2;
            }
          }
          apdat_.DrawNumImage(g, paramFmt, paramTotal, drawX + 2 + textX, y + 2 + textY, 0, 1);
          if (0 != d) {
            Lib.DrawMiniNum(g, d, x + 51 + 5, y + 4);
          }
          // Parameter columns are 56 px apart, after the 39 px boost column.
          x += 56;
        }
      }

      var damageValue = rally_.GetColdDamage(customer_.GetSkillValue(5));
      var coldGuard = customer_.GetColdGuard();
      var coldRes = 100;
      // The preview applies the change in parameter 0 between candidate and worn item to the
      // guard, then recomputes the ratio the same way as coldRes.
      var previewColdRes = 100;
      if (0 < damageValue) {
        coldRes = Lib.GetRatio(coldGuard, damageValue);
      }
      var wornGuard = 0;
      var candidateGuard = 0;
      if (equip != null) {
        wornGuard = equip.GetParam(0);
      }
      if (selectedSki != null) {
        candidateGuard = selectedSki.GetParam(0);
      }
      var guardDiff = candidateGuard - wornGuard;
      if (0 < damageValue) {
        previewColdRes = Lib.GetRatio(coldGuard + guardDiff, damageValue);
      }

      g.SetColor(20, 20, 255);
      g.DrawStringBold(LT("防寒対策:<0>", COLD_COMMENT[previewColdRes / 20]), 0, 37 * 5 - 6, Graphics.GetColorOfRGB(255, 255, 255));

      var wq = 98;
      // Meters are layered on an empty base: when guarding improves, blue preview goes under the
      // orange current bar so the gain shows; when it drops, blue goes on top to show the lower
      // value.
      Customer.DrawMater(g, 224 - wq, 180, 0, wq, 0);
      if (0 < guardDiff) {
        Customer.DrawMater(g, 224 - wq, 180, previewColdRes, wq, Graphics.GetColorOfRGB(0, 126, 255), false);
      }
      Customer.DrawMater(g, 224 - wq, 180, coldRes, wq, Graphics.GetColorOfRGB(255, 126, 0), false);
      if (guardDiff < 0) {
        Customer.DrawMater(g, 224 - wq, 180, previewColdRes, wq, Graphics.GetColorOfRGB(0, 126, 255), false);
      }
    }
    /// <summary>
    /// 装備品リスト表示
    /// </summary>
    private int[] DrawEquipBox(Graphics g, int x, int y, object obj, bool select, int index, int touchType, int touchValue) {
      // Packs the touch data as int[] and the entry with its select flag as object[], so list
      // entries reach the object[] branches of the shared button callbacks.
      return button_.DrawScrollList(g, x, y, new int[] { touchType, touchValue }, new object[] { obj, select });
    }

    // アイテム選択
    private static SubForm CreateRallyItemSelect(int index) {
      // Both values hold the slot index, the pattern CreateEquipList uses so no rebuild is
      // triggered on the first frame.
      var f = new SubForm(TYPE_RALLY_ITEM_SELECT);
      f.value2_ = f.value1_ = index;
      return f;
    }
  }
}
