/*
 * Holds several SubForm screens that share the form's step, frame, focus, page and value fields: a
 * purchase detail panel for the focused shop entry, a paged food experience screen, a building
 * ranking list and a lift count. The food screen needs InitFoodAddExp to build qary1_ first. After
 * that, ProFoodAddExp moves processStep_ through its steps and DrawFoodAddExp reads the same
 * fields to draw each step. The ranking screen rebuilds scrollList_ through SortBuildRank whenever
 * its page changes, and DrawBuildRankBox draws each row for that list.
 */
using System;
using System.Collections.Generic;
using kairo.unity.ui;
using ext.util;
using ext.ui;
using kairo.unity.math;
using kairo.unity.graph;
using surface;
using data;
using kairo.unity.util;
using game.map;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Draws only while processStep_ is 1. The focused list_ entry is an object[] of {int[]
		/// {type, price, id, count}, description string}, and type 0 to 4 picks which data list
		/// supplies the name and which game.Get lookup fills spot for the icon code below.
		/// </summary>
		private void DrawPumpkin( Graphics g )
		{
			if( processStep_ != 1 ) return;
			object[] lineup = (object[])list_[focus_];
			int[] lineupData = (int[])lineup[0];
			int type = lineupData[0];
			int price = lineupData[1];
			int[] spot = null;
			string str = (string)lineup[1];
			// Integer halving drops the remainder, so a price of 301 shows as 150.
			if( IsHalfDay() ) price /= 2;
			DrawWindow( g, 224, 173, 0, WINDOW_OFFSET_Y, LT( "アイテム購入" ), focus_, list_.Count );
			apdat_.DrawBox( g, 10, 37, 203, 131, false );
			string itemName = String.Empty;
			string imageName = String.Empty;
			if( type == 0 )
			{
				spot = game.Get.Harvest( lineupData[2], lineupData[3] );
				itemName = LT( "<0>×<1>", apdat_.harvestList_[lineupData[2]].name_ + "\t" + lineupData[3] );
				imageName = apdat_.harvestList_[lineupData[2]].name_ + "\t" + lineupData[3];
			}
			else if( type == 1 )
			{
				spot = game.Get.RallyItem( lineupData[2], lineupData[3] );
				itemName = LT( "<0>×<1>", apdat_.rallyItemList_[lineupData[2]].name_ + "\t" + lineupData[3] );
				imageName = apdat_.rallyItemList_[lineupData[2]].name_ + "\t" + lineupData[3];
			}
			else if( type == 2 )
			{
				spot = game.Get.MapChip( lineupData[2], lineupData[3] );
				itemName = LT( "<0>×<1>", apdat_.chipModelList_[lineupData[2]].name_ + "\t" + lineupData[3] );
				imageName = apdat_.chipModelList_[lineupData[2]].name_ + "\t" + lineupData[3];
			}
			else if( type == 3 )
			{
				spot = game.Get.Equip( lineupData[2] );
				itemName = apdat_.skiList_[lineupData[2]].name_;
				imageName = apdat_.skiList_[lineupData[2]].name_ + "\t" + 1;
			}
			else if( type == 4 )
			{
				spot = game.Get.Spot( lineupData[2] );
				itemName = apdat_.spotList_[lineupData[2]].name_;
				imageName = apdat_.spotList_[lineupData[2]].name_;
				// Type 4 names go through Lib.GetEraseTagStr before being passed into the
				// description, so only this type strips tags first.
				imageName = Lib.GetEraseTagStr( imageName, String.Empty );
			}
			// The entry's description string goes through StringUtil.Replace with imageName, so
			// the item's name and count end up in the text shown in the board below.
			str = kairo.unity.util.StringUtil.Replace( str, imageName );
			g.SetColor( AppData.COLOR_FONT_BLACK );
			g.DrawString2( itemName, 112, 23, kairo.unity.ui.Graphics.HCENTER );
			int x = 68, y = 40, w = 90, h = 63;
			// drawColor 0 means no tint, so the blend push and pop below are skipped together and
			// stay paired.
			int drawColor = 0;
			if( type == 0 )
			{
				drawColor = Graphics.GetColorOfRGB( 145, 227, 248 );
			}
			if( type == 1 )
			{
				drawColor = Graphics.GetColorOfRGB( 125, 236, 151 );
			}
			if( drawColor != 0 ) g.PushBlendMode( 2, drawColor );
			apdat_.resWindow_.DrawSeb( g, x, y, 22 );
			if( drawColor != 0 ) g.PopBlendMode();
			int ownedCount = -1;
			// For types 0 and 1, spot[0] picks the list the icon comes from: 1 is the harvest list
			// and 2 is the rally item list. ownedCount stays at -1 for any other value, so no owned count
			// is drawn.
			if( type == 0 || type == 1 )
			{
				// Centres a 48-pixel icon in the 90x63 box: db_x = 68 + (90 - 48) / 2 = 89 and
				// db_y = 40 + (63 - 48) / 2 = 47.
				int db_x = x + ( w - 48 ) / 2;
				int db_y = y + ( h - 48 ) / 2;
				g.PushMatrix( Matrix.Scale( 3, 3, 0, 0 ) );
				if( spot[0] == 1 )
				{
					apdat_.harvestList_[spot[1]].DrawIcon( g, db_x, db_y );
					ownedCount = apdat_.harvestList_[spot[1]].GetNum();
				}
				else if( spot[0] == 2 )
				{
					apdat_.rallyItemList_[spot[1]].DrawIcon( g, db_x, db_y );
					ownedCount = apdat_.rallyItemList_[spot[1]].GetNum();
				}
				g.PopMatrix();
			}
			else if( type == 2 )
			{
				ChipModel cModel = apdat_.chipModelList_[spot[1]];
				// A chip model's owned count is shown only when noNumLimit_ is non-zero. Otherwise
				// ownedCount stays at -1.
				if( cModel.noNumLimit_ != 0 ) ownedCount = cModel.GetNum();
				int sebId = cModel.GetSebID( 1 );
				ResourceManager res = cModel.GetResource();
				int[] bRect = res.seb[sebId].GetBoundingRect();
				int spriteX = bRect[0],spriteY = bRect[1],spriteW = bRect[2],spriteH = bRect[3];
				// The clip is one pixel inside the box on each side, so large chip sprites cannot
				// overdraw its border.
				g.SetClip( x + 1, y + 1, w - 2, h - 2 );
				// A sprite that is taller than it is wide and taller than the 63-pixel box is
				// centred horizontally and placed from its height minus Map.CHIP_H. Every other
				// sprite goes through DrawCenter.
				if( spriteW < spriteH && h < spriteH )
				{
					res.DrawSeb( g, x - spriteX + ( w - spriteW ) / 2, y + spriteH - Map.CHIP_H, sebId );
				}
				else
				{
					cModel.DrawCenter( g, x, y, w, h );
				}
				g.ClearClip();
			}
			else if( type == 3 )
			{
				Ski ski = apdat_.skiList_[spot[1]];
				int[] sp = apdat_.resSki_.seb[0].GetSprite( ski.type_, 1 );
				// The sprite's size sp[4] and sp[5] is handed to DrawScaleCenter, and the callback
				// subtracts the offsets sp[6] and sp[7] so that the drawn sprite lands where the
				// centring expects.
				Lib.DrawScaleCenter( g, x, y, w, h, sp[4], sp[5], 2, delegate( float drawX, float drawY ) {
					ski.DrawIcon( g, drawX - sp[6], drawY - sp[7] );
				} );
			}
			else if( type == 4 )
			{
				int[] sp = apdat_.resWindow_.seb[79].GetSprite( 0, 0 );
				Lib.DrawScaleCenter( g, x, y, w, h, sp[4], sp[5], 2, delegate( float drawX, float drawY ) {
					apdat_.resWindow_.DrawSeb( g, drawX - sp[6], drawY - sp[7], 79 );
				} );
			}
			int ofsY = -3;
			if( IsHalfDay() )
			{
				apdat_.resCom_.DrawSeb( g, 19, 108+ofsY-16, 85 );
			}
			g.SetColor( 28, 48, 170 );
			g.DrawString( LF( "10" ), LT( "値段" ), 19, 108+ofsY );
			// When the player cannot afford the item, the price is negated, for example 150
			// becomes -150. That negative value is drawn, and it also turns off the buy button
			// below, because 0 < price is then false.
			if( apdat_.player_.GetMoney() < price ) {
				price = -price;
			}
			Lib.DrawCommaNum( g, price, 100, 108+ofsY, 4, 1, 0, 1 );
			// An ownedCount of -1 hides the owned row.
			if( 0 <= ownedCount )
			{
				g.SetColor( 28, 48, 170 );
				g.DrawString( LF( "10,-10" ), LT( "所有" ), 143, 108+ofsY );
				g.DrawString( LT( "個" ), 198, 108+ofsY );
				apdat_.DrawNumImage( g, 38, ownedCount, 194, 108+ofsY, 0, 4 );
			}
			int[] rect = DrawBoard( g, 12, 117, 0, 199 );
			g.SetColor( 255, 255, 255 );
			g.PushFont( 10 );
			g.DrawString2( str, rect[0] + rect[2] / 2, rect[1] + rect[3] / 2, 34 );
			g.PopFont();
			DrawDecideButton( g, LT( "購入する" ), 112, 175, 0 < price, 0 < price, true, null );
		}

		public static SubForm CreateFoodAddExp( ChipModel model, int exp )
		{
			// The experience total waits in value1_ until InitFoodAddExp moves it into value2_.
			return new SubForm( TYPE_FOOD_ADD_EXP ) { value1_ = exp, chipModel_ = model };
		}

		/// <summary>
		/// Builds one Vector per page in qary1_. Each element is {int[] state, Food, parameter
		/// snapshot}, where state holds [0] x, [1] y, [2] slide offset starting at -60, [3] delay
		/// ticks, [4] easing frame, [5] experience to give and [6] levels gained. For example, i =
		/// 13 goes to page 1 with idx 3, x = 0, y = 96 and a delay of 6.
		/// </summary>
		private void InitFoodAddExp()
		{
			// A page holds 10 foods. Each page lays them
			// out in columns of 5 rows, 86 pixels apart horizontally and 32 pixels apart
			// vertically.
			int count = 10;
			qary1_ = new java.util.Vector[Lib.GetPageMax( chipModel_.foodList_.Count, count )];
			int all_exp = value1_;
			// value1_ is reset because ProFoodAddExp uses it as a tick counter from here on, while
			// value2_ keeps the total for the header text.
			value1_ = 0;
			for( int n = 0; n < qary1_.Length; n++ ) qary1_[n] = new java.util.Vector();
			value2_ = all_exp;
			for( int i = 0; i < chipModel_.foodList_.Count; i++ )
			{
				int idx = i % count;
				int x = idx / 5 * 86;
				int y = idx % 5 * 32;
				int w = 60;
				int h = idx * 2;
				Food food = apdat_.foodList_[chipModel_.foodList_[i]];
				int[] param = new int[Food.PARAM_LIST.Length];
				// Parameters are captured before any experience is added, so the level-up window
				// can later draw each parameter's gain as current minus snapshot.
				for( int j = 0; j < param.Length; j++ ) param[j] = food.GetParam( j );
				// Each food is given the full all_exp, not a share of it.
				qary1_[i / count].AddElement( new object[]{ new int[]{ x, y, -w, h, 0, all_exp, 0 }, food, param } );
			}
		}

		/// <summary>
		/// Runs the food screen one tick at a time. Step 0 opens the window, 1 slides the items in,
		/// 2 counts experience up, 3 and 4 show parameter-up windows from ary1_, 5 and 6 show
		/// level-up windows from ary2_, 7 waits for the page change, and 8 closes. It returns
		/// Pop()'s result when closing and true otherwise.
		/// </summary>
		private bool ProFoodAddExp( )
		{
			java.util.Vector<object> pageItems = qary1_[page_];
			// The tick counter wraps before overflow. The draw code reads value1_/8%2 to blink
			// things on and off every 8 ticks.
			value1_ = ( value1_+1 ) % int.MaxValue;
			bool isDecide = canvas_.CheckKeyPulse( 1048576 ) || apdat_.IsPushSoftLabel( 3 );
			if( processStep_ == 0 ) {
				frame_++;
				if( 6 < frame_ || isDecide ) {
					frame_ = 0;
					processStep_ = 1;
				}
			}
			else if( processStep_ == 1 ) {
				if( isDecide )
				{
					for( int i = 0; i < pageItems.Size(); i++ )
					{
						object[] elem= (object[])pageItems.ElementAt( i );
						int[] arr = (int[])elem[0];
						// Pressing decide skips the slide-in: the offset becomes 0 and the easing
						// frame becomes 8, the end of the easing range.
						arr[2] = 0;
						arr[4] = 8;
					}
				}
				else
				{
					for( int i = 0; i < pageItems.Size(); i++ )
					{
						object[] elem= (object[])pageItems.ElementAt( i );
						int[] arr = (int[])elem[0];
						// The delay is counted down before it is tested, so an item with delay
						// idx*2 starts moving on tick idx*2+1. Item 0 moves on the first tick and
						// item 3 on the seventh.
						arr[3]--;
						if( arr[3] < 0 )
						{
							arr[2] = Graph.Easing( -60, 0, 8, arr[4], 80 );
							arr[4]++;
						}
					}
				}
				bool isNext = true;
				for( int i = 0; i < pageItems.Size(); i++ )
				{
					object[] elem= (object[])pageItems.ElementAt( i );
					int[] arr = (int[])elem[0];
					if( arr[2] != 0 ) isNext = false;
				}
				// Leaving step 1 needs a decide press as well as every item resting at offset 0. A
				// press sets all offsets to 0 in the same tick, so it moves on at once.
				if( isNext && isDecide )
				{
					frame_ = 0;
					processStep_ = 2;
				}
			}
			else if( processStep_ == 2 )
			{
				// Each tick adds the eased step between frame_-1 and frame_. Frame 0 adds nothing,
				// and negative steps are skipped, so the items receive the eased curve's rise over
				// frames 1 to 20.
				if( frame_ <= 20 )
				{
					int repeat = 1;
					// Pressing decide runs all remaining frames up to 19 in one tick. Frame 20 is
					// then handled on the following tick, after which frame_ passes 20.
					if( isDecide ) repeat = 20 - frame_;
					for( int k = 0; k < repeat; k++ )
					{
						for( int i = 0; i < pageItems.Size(); i++ )
						{
							if( frame_ <= 0 ) continue;
							object[] elem= (object[])pageItems.ElementAt( i );
							int[] arr = (int[])elem[0];
							Food food = (Food)elem[1];
							int current_exp = Graph.Easing( 0, arr[5], 20, frame_-1, 0 );
							int next_exp = Graph.Easing( 0, arr[5], 20, frame_, 0 );
							int difference = next_exp - current_exp;
							if( difference < 0 ) continue;
							int current_lv = arr[6];
							// The value returned by AddExp is summed into arr[6]. The level-up
							// queue and the "LV from → to" text both read that sum.
							arr[6] += food.lvo_.AddExp( difference );
						}
						frame_++;
					}
				}
				else
				{
					blink_ = true;
					if( isDecide )
					{
						blink_ = false;
						ary1_ = new java.util.Vector();
						ary2_ = new java.util.Vector();
						frame_ = 0;
						focus_ = 0;
						for( int i = 0; i < pageItems.Size(); i++ )
						{
							object[] elem= (object[])pageItems.ElementAt( i );
							int[] arr = (int[])elem[0];
							// Only foods that gained at least one level are queued for the
							// level-up windows.
							if( 0 < arr[6] ) ary2_.Add( elem );
						}
						if( 0 < ary1_.Size() ) {
							processStep_ = 3;
						} else if( 0 < ary2_.Size() ) {
							processStep_ = 5;
						} else {
							processStep_ = 7;
						}
					}
				}
			}
			else if( processStep_ == 5 || processStep_ == 3 ) {
				// Steps 3 and 5 are six-tick window openings that a decide press cuts short. Step
				// 5 plays sound 18 as it moves to step 6.
				frame_++;
				if( 6 < frame_ || isDecide ) {
					frame_ = 0;
					if( processStep_ == 3 ) {
						processStep_ = 4;
					} else if( processStep_ == 5 ) {
						apdat_.PlaySe( 18 );
						processStep_ = 6;
					}
				}
			}
			else if( processStep_ == 6 || processStep_ == 4 ) {
				// For the first 20 frames, a decide press only jumps frame_ to 20. After that, a
				// decide press moves focus_ to the next queued food. Once the list is used up,
				// step 4 goes to 5 or 7 and step 6 goes to 7.
				frame_ = (frame_+1) % int.MaxValue;
				blink_ = ( 20 < frame_ );
				if( 20 < frame_ && isDecide ) {
					java.util.Vector currentList = null;
					if( processStep_ == 4 ) {
						currentList = ary1_;
					} else if( processStep_ == 6 ) {
						currentList = ary2_;
					}
					focus_++;
					frame_ = 0;
					if( currentList.Size()-1 < focus_ ) {
						focus_ = 0;
						if( processStep_ == 4 ) {
							if( 0 < ary2_.Size() ) {
								processStep_ = 5;
							} else {
								processStep_ = 7;
							}
						} else if( processStep_ == 6 ) {
							processStep_ = 7;
						}
					}
				} else if( isDecide ) {
					frame_ = 20;
				}
			} else if( processStep_ == 7 ) {
				blink_ = true;
				if( isDecide ) {
					// After the last page, page_ is put back to the last index so that
					// DrawFoodAddExp can still index qary1_ during step 8. Step 8 then pops on the
					// next tick.
					page_++;
					if( page_ < qary1_.Length ) {
						// ページ切り替え
						processStep_ = 1;
					} else if( 0 < ary2_.Size() ) {
						page_ = qary1_.Length - 1;
						processStep_ = 8;
					} else {
						return Pop();
					}
				}
			} else if( processStep_ == 8 ) {
				return Pop();
			}
			return true;
		}

		private void DrawFoodAddExp( Graphics g )
		{
			// Steps 1 to 7 draw inside the window rectangle by moving the origin, which is reset
			// to 0,0 before the second window is drawn.
			java.util.Vector<object> pageItems = qary1_[page_];
			GameView.AddTouch( 4 );
			string text = LT( "経験値<0>ゲット!", main.AppData.CommaSeparate( value2_ ) );
			// The page counter is added only when there is more than one page, for example " 2/3".
			if( 1 < qary1_.Length ) text += " " + ( page_+1 ) + "/" + qary1_.Length;
			if( processStep_ == 0 ) {
				DrawMoveWindow( g, text, 0, 190, 187, frame_, 6 );
			} else if( processStep_ == 1 || processStep_ == 2 || processStep_ == 3 || processStep_ == 4 || processStep_ == 5 || processStep_ == 6 || processStep_ == 7 ) {
				int[] rect = DrawMoveWindow( g, text, 0, 190, 187, false );
				g.SetOrigin( rect[0], rect[1] );
				for( int i = 0; i < pageItems.Size(); i++ )
				{
					object[] elem= (object[])pageItems.ElementAt( i );
					int[] pos = (int[])elem[0];
					Food food = (Food)elem[1];
					g.SetClip( pos[0]+10, pos[1]+20, 30, 30 );
					g.SetColor( Graphics.GetColorOfRGB( 153, 172, 237 ) );
					// The fill and icon move by the slide offset inside a fixed clip, so at -60
					// they fall wholly outside the clip and slide into view as the offset eases to
					// 0.
					g.FillRect( pos[0]+pos[2]+10, pos[1]+20, 30, 30 );
					int ty = 0;
					food.DrawIcon( g, pos[0]+pos[2]+10+7, pos[1]+20+12 - ty );
					g.ClearClip();
					if( processStep_ == 7 ) {
						apdat_.resCom_.DrawSeb( g, pos[0]+10+32, pos[1]+20+10, 73 );
						// Number style 14 marks foods that gained levels, and style 15 marks foods
						// that did not.
						apdat_.DrawNumImage( g, 0 < pos[6] ? 14 : 15, food.lv_, pos[0]+10+48, pos[1]+20+9, 0, 1 );
						Lib.DrawMater( g, apdat_.resWindow_, 64, pos[0]+10+31, pos[1]+20+20, food.lvo_.GetNextExpRatio(), null );
					} else {
						int ratio = food.lvo_.GetNextExpRatio();
						g.SetClip( pos[0]+10+31, pos[1]+20+8, 50, 20 );
						int effY = Graph.Easing( -50, 0, 8, pos[4], 80 );
						if( food.lvo_.IsLvMax() ) {
							apdat_.resCom_.DrawSeb( g, pos[0]+10+31+9+effY+3, pos[1]+20+10, 7 );
						} else if( processStep_ == 1 ) {
							// Step 1 shows the experience to give, with a label sprite placed to
							// the left of the number at 8 pixels per unit of GetNumWidth.
							int num_type = 15;
							int num_x = pos[0]+10+31+effY+50, num_y = pos[1]+20+10;
							int num_w = Lib.GetNumWidth( pos[5] ) * 8;
							apdat_.resCom_.DrawSeb( g, num_x-num_w-10, num_y+1, num_type, 14 );
							apdat_.DrawNumImage( g, num_type, pos[5], num_x, num_y );
						} else {
							apdat_.DrawNumImage( g, 15, food.lvo_.GetNextExp(), pos[0]+10+31+effY+50, pos[1]+20+10 );
						}
						effY = Graph.Easing( -50, 0, 8, pos[4], 80 );
						Lib.DrawMater( g, apdat_.resWindow_, 64, pos[0]+10+31+effY, pos[1]+20+20, ratio, null );
						g.ClearClip();
						// Foods that gained levels get a marker that blinks in step with value1_.
						if( processStep_ == 2 && value1_/8%2 == 0 && 0 < pos[6] )
						{
							apdat_.resCom_.DrawSeb( g, pos[0]+10+32+24, pos[1]+20, 75 );
						}
					}
				}
				if( processStep_ == 2 || processStep_ == 7)
				{
					if( blink_ && value1_/8%2 == 0 ) {
						apdat_.resCom_.DrawSeb( g, 178, 178, 47, 3 );
					}
				}
				g.SetOrigin( 0, 0 );
				java.util.Vector currentList = null;
				int windowPos = 0;
				// The second window sits at position 1 for the ary1_ list and at position 0 for
				// the ary2_ list, and focus_ picks the food from the active list.
				if( processStep_ == 3 || processStep_ == 4 ) {
					windowPos = 1;
					currentList = ary1_;
				} else if( processStep_ == 5 || processStep_ == 6 ) {
					windowPos = 0;
					currentList = ary2_;
				}
				if( processStep_ == 5 || processStep_ == 3 ) {
					object[] elem= (object[])currentList.ElementAt( focus_ );
					int[] elem0= (int[])elem[0];
					Food food = (Food)elem[1];
					DrawMoveWindow( g, food.name_, 0, 190, 89, frame_, 6, false, windowPos );
				} else if( processStep_ == 6 || processStep_ == 4 ) {
					object[] elem= (object[])currentList.ElementAt( focus_ );
					int[] elem0= (int[])elem[0];
					Food food = (Food)elem[1];
					int[] param = (int[])elem[2];
					rect = DrawMoveWindow( g, food.name_, 0, 190, 89, false, windowPos );
					g.SetOrigin( rect[0], rect[1] );
					g.SetColor( 255,255,255 );
					string message = String.Empty;
					if( processStep_ == 4 ) {
						message = Language.TranslateText( "パラメータがアップした", true );
					} else if( processStep_ == 6 ) {
						// The old level is the current level minus the levels gained, so a level 7
						// food that gained 2 reads "LV 5 → 7".
						message = LT( "LV <0> → <1>になった", (food.lv_-elem0[6])+"\t"+food.lv_ );
					}
					g.DrawString( message, 95, 19, Graphics.HCENTER );
					for( int j = 0; j < Food.PARAM_LIST.Length; j++ )
					{
						int x = 40;
						int y = j * 17;
						g.SetColor( 255, 255, 255 );
						g.DrawString( Food.PARAM_LIST[j], 23+x, 36+y-2 );
						g.SetColor( 170,197,255 );
						int param_add = 0;
						if( processStep_ == 6 ) {
							param_add = food.GetParam( j ) - param[j];
						}
						// Only rows with a positive gain get a number. In step 4, param_add stays
						// 0, so every row shows its name alone.
						if( param_add <= 0 ) continue;
						g.SetClip( 63+x, 30+y, 41, 20 );
						// Each gain number eases up from (j+1)*20 pixels below its row over 20
						// frames, so lower rows travel farther.
						int effy = Graph.Easing( (j+1) * 20, 0, 20, frame_, 80 );
						Lib.DrawCommaNum( g, param_add, 65+x, 36+y + effy-1, 1, 0, 1 );
						g.ClearClip();
					}
					if( blink_ && value1_/8%2 == 0 ) {
						apdat_.resCom_.DrawSeb( g, 179, 80, 12 );
					}
				}
			}
		}

		private static SubForm CreateBuildRank( Building building )
		{
			// build_ is the building that the ranking list highlights and selects first.
			return new SubForm( TYPE_BUILD_RANK ) { build_ = building };
		}

		/// <summary>
		/// Gathers the current map's buildings whose model type is 7 and that are interest chips or
		/// hotel types 1 or 2. It then orders them by criterion type 0 to 4 and rebuilds
		/// scrollList_. Any type outside 0 to 4 compares as false.
		/// </summary>
		private void SortBuildRank( int type )
		{
			// マップ内の施設リスト作成
			Map map = (Map) apdat_.player_.GetCurrentMap();
			var temp = new List<object>();
			for( int i=0; i<map.buildAll_.Count; i++ )
			{
				Building building = map.buildAll_[i];
				ChipModel model = building.GetModel();
				if( model.type_ != 7 ) continue;
				if( model.IsInterestChip( false ) || model.buildHotelType_ == 2 || model.buildHotelType_ == 1 ) temp.Add( building );
			}
			Lib.SortJudge judge = delegate( object a, object b )
			{
				Building buildA = (Building)a;
				Building buildB = (Building)b;
				if( type == 0 ) {
					return buildA.monthlyProfit_ < buildB.monthlyProfit_;
				}
				else if( type == 1 ) {
					return buildA.GetGuestNum() < buildB.GetGuestNum();
				}
				else if( type == 2 ) {
					// Criterion 2 ranks by the number of combo entries plus spot entries.
					return buildA.buildCombo_.Count+buildA.buildSpot_.Count < buildB.buildCombo_.Count+buildB.buildSpot_.Count;
				}
				else if( type == 3 ) {
					return buildA.GetPopular() < buildB.GetPopular();
				}
				else if( type == 4 ) {
					return buildA.GetEnvironment() < buildB.GetEnvironment();
				}
				return false;
			};
			Lib.Sort( true, temp, judge );

			scrollList_ = new ext.ui.ScrollList( temp, 7, 18, 1, 0 );
			// When build_ is not in the list, IndexOf returns -1 and the scroll list keeps its
			// default selection.
			int focus_pos = scrollList_.list_.IndexOf( build_ );
			if( 0 <= focus_pos ) {
				scrollList_.select_ = focus_pos;
				scrollList_.ResetCamera();
			}
		}

		private void InitBuildRank()
		{
			SortBuildRank( 0 );
		}

		private bool ProBuildRank()
		{
			int prev_page = page_;
			if( canvas_.CheckKeyRepeat( 65536 ) ) {
				// Adding the length before the modulo keeps the result non-negative. With 5
				// entries, page 0 steps back to (0 - 1 + 5) % 5 = 4.
				page_ = ( page_ - 1 + BUILD_RANK_LIST.Length ) % BUILD_RANK_LIST.Length;
			}
			if( canvas_.CheckKeyRepeat( 262144 ) ) {
				page_ = ( page_ + 1 + BUILD_RANK_LIST.Length ) % BUILD_RANK_LIST.Length;
			}
			// The list is rebuilt only when the page actually changed.
			if( page_ != prev_page ) {
				SortBuildRank( page_ );
			}

			scrollList_.Update();

			if( canvas_.CheckKeyPulse( 1048576 ) ) {
				// Decide switches back to the game form, queues a camera move to the selected
				// building's parent cell centre, and then closes this form.
				Building building = scrollList_.GetSelectItem<Building>();
				int[] pos = building.parent_.GetCellCenter();
				formMan_.ChangeCurrentForm( apdat_.frmGame_, false );
				apdat_.frmGame_.AddCommandCamera( pos[0], pos[1], 10, true );
				return Pop();
			}
			if( apdat_.IsPushSoftLabel( 3 ) ) {
				return Pop();
			}
			return true;
		}

		private void DrawBuildRank( Graphics g )
		{
			DrawWindow( g, 224, 173, 0, WINDOW_OFFSET_Y, LT( "<0>ランク", BUILD_RANK_LIST[page_] ), page_, BUILD_RANK_LIST.Length );
			int interval_h = 4;
			int[] rect = apdat_.DrawBox( g, 10, 19+interval_h, 203, 129, false );
			scrollList_.DrawScrollBar( g, rect[0]+rect[2]+2, rect[1], rect[3], true, false );
			scrollList_.DrawList( g, 12, 19+interval_h, 1, 19+interval_h, 221, 129, DrawBuildRankBox, true, false, true );
			g.SetColor( AppData.COLOR_FONT_BLACK );
			g.DrawString( LT( "タッチで施設へ移動" ), 112, 156, Graphics.HCENTER );
		}

		/// <summary>
		/// Row callback for scrollList_. It draws the rank, the name and the value for the current
		/// page criterion, and returns the row size of 199x16. The green fill for build_ is drawn
		/// before the selection fill, so the selection covers it.
		/// </summary>
		private int[] DrawBuildRankBox( Graphics g, int x, int y, object obj, bool select, int index, int touchType = -1, int touchValue = -1 )
		{
			Building building = (Building)obj;
			ChipModel model = building.GetModel();
			int rowWidth = 199, rowHeight = 16;
			if(building == build_) {
				g.SetColor( 200, 255, 200 );
				g.FillRect( x+2, y+2-1, 195, 16 );
			}
			if( select )
			{
				g.SetColor( AppData.COLOR_COMMAND_BG );
				g.FillRect( x, y, rowWidth, rowHeight );
			}
			g.SetColor( AppData.COLOR_FONT_BLACK );
			g.DrawString( LT( "<0>位 <1>", ( index+1 ) + "\t" + model.GetName() ), x+6, y+1+3 );
			int type = page_;
			int num_x = x+rowWidth-8, num_y = y+1+3;
			// On pages other than 0 and 1, buildings that are not interest chips show two fixed
			// sprites instead of a value.
			if( !model.IsInterestChip( false ) && type != 0 && type != 1 )
			{
				apdat_.resCom_.DrawSeb( g, num_x-16-8, num_y, 15, 15 );
				apdat_.resCom_.DrawSeb( g, num_x-8-8, num_y, 15, 15 );
			}
			else if( type == 0 )
			{
				Lib.DrawCommaNum( g, building.monthlyProfit_, num_x, num_y, 4, 1, 0 );
			}
			else if( type == 1 )
			{
				apdat_.DrawNumImage( g, 14, building.GetGuestNum(), num_x-8, num_y );
				apdat_.resCom_.DrawSeb( g, num_x-8, num_y+1, 14, 21 );
			}
			else if( type == 2 )
			{
				apdat_.DrawNumImage( g, 14, building.buildCombo_.Count + building.buildSpot_.Count, num_x-8, num_y );
				apdat_.resCom_.DrawSeb( g, num_x-8, num_y+1, 14, 22 );
			}
			else if( type == 3 )
			{
				apdat_.DrawNumImage( g, 14, building.GetPopular(), num_x-8, num_y );
			}
			else if( type == 4 )
			{
				apdat_.DrawNumImage( g, 14, building.GetEnvironment(), num_x-8, num_y );
			}
			g.SetColor( 62, 67, 75 );
			g.FillRect( x, y+rowHeight+1, rowWidth, 1 );
			return new int[]{ rowWidth, rowHeight };
		}

		private static SubForm CreateLiftDetail( int modelID )
		{
			return new SubForm( TYPE_LIFT_DETAIL ) { value1_ = modelID };
		}

		/// <summary>
		/// Adds one to value2_ for each lift set on the current map whose model id equals the id
		/// stored in value1_.
		/// </summary>
		private void InitLiftDetail()
		{
			Map map = (Map) apdat_.player_.GetCurrentMap();
			for( int i = 0; i < map.liftSet_.Count; i++ ) {
				LiftSet set = map.liftSet_[ i ];
				LiftModel model = set.GetModel();
				if( model.id_ == value1_ ) value2_++;
			}
		}

		private bool ProLiftDetail()
		{
			// Only soft label 3 closes this form.
			if( apdat_.IsPushSoftLabel( 3 ) ) {
				return Pop();
			}
			return true;
		}
	}
}
