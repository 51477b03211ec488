/*
 * Runs one customer's queue of scripted commands for a frame. Each command is an int array whose
 * first element selects a case in the switch. `ScriptBase` gets the first chance at every head
 * command. A case then either finishes and removes itself and uses `continue` to run the next
 * command in the same call, or changes its own phase fields and continues. Otherwise it returns or
 * breaks to wait for a later call. Cases share state through the customer's fields (`skiNode_`,
 * `visitBuildIndex_`, `roomBedIndex_`, queue indexes) and through other customers, whose scripts
 * some cases clear and refill. Any exception sends the customer home, and `EndScript` runs after
 * every pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ext;
using kairo;
using kairo.unity;
using game;
using data;
using game.map;

namespace game
{
public partial class HumanCustomer : HumanBase
{
/// <summary>
/// Returns false only when `ScriptBase` reports 3; every other exit, including an empty queue,
/// returns true. `thisIndex` is used only by `ScriptBase`. Within one call, a `continue` re-runs
/// the loop against whatever command is now at the head, so several instant commands can run before
/// a waiting one stops the call.
/// </summary>
internal override bool Script( int thisIndex )
{
	// Profiling is switched off at compile time. If it were switched on, the `BeginSample` below
	// and the `EndSample` in `finally` would pair up on every pass, including passes that end in
	// continue or return.
	const bool PROFILE = false;
	// The loop stops when the queue is empty or a case returns. A `break` out of the switch also
	// stops it, through the `break` that follows the switch.
	while( 0 < this.script_.Size() ) {
	// The `try` wraps a single pass, so the `finally` block (and `EndScript`) runs once per pass,
	// whether the pass ends in continue, return or an exception.
	try {
		//// PROFILE ////
		if( PROFILE ) {
			ext.util.Lib.BeginSample( "---- " + this.StartScript()[ 0 ] + " ----" );
		}

		// Shared commands are handled first. 1 means `ScriptBase` acted and the head should be
		// read again, 2 means wait (true), and 3 returns false. Any other value falls through to
		// the customer-specific cases.
		int retSub = this.ScriptBase( thisIndex );
		switch( retSub ) {
		case 1: continue;
		case 2:
			return true;
		case 3:
			return false;
		}

		// Element 0 is the command id. Cases below write phase counters and coordinates into later
		// elements of this array, and read them back on later calls while the command is still at
		// the head.
		int[] script = this.StartScript();
		int scriptID = script[ 0 ];
		switch( scriptID ) {
		//リフトに並ぶ
		case SCR_LIFTS_QUEUE :
		{
			// Every lift-queue step needs the lift set. If it is gone, the customer is sent home
			// instead of waiting on a queue that no longer exists.
			LiftSet queueLifts = this.GetQueueLifts();
			if( queueLifts == null ) {
				this.ForceGoHome( GO_HOME_TYPE_NORMAL );
				return true;
			}
			// Phase 0 takes the slot after the last occupied one, so if the last index is 3 this
			// customer takes 4. A missing position for that slot sends the customer home.
			if( script[ 1 ] == 0 ) {
				//<B>0.並び位置の取得
				this.liftQueueIndex_ = this.GetLiftsLastQueueIndex() + 1;
				int[] pos = this.GetLiftsQueuePosition( this.liftQueueIndex_ );
				if( pos == null ) {
					this.ForceGoHome( GO_HOME_TYPE_NORMAL );
					return true;
				}

				//<B>1.目標地点に移動
				script[ 1 ] = 1;
				// The walk is queued as a sub-move, and phase 1 then drives it through `SubScript`
				// on later calls.
				AddSubMove( pos[ 0 ], pos[ 1 ] );//目標
				continue;
			}
			else
			if( script[ 1 ] == 1 ) {
				//<B>2.移動待ち
				int ret = this.SubScript();
				// Phase 2 has no handler here, so after arrival this command only breaks out of
				// the loop on each call.
				if( ret == SUB_SCRIPT_END ) {	//移動完了
					script[ 1 ] = 2;
				}
				else
				if( ret == SUB_SCRIPT_CONTINUE ) {
					continue;	//次のスクリプトへ
				}
				else
				if( ret == SUB_SCRIPT_RETURN ) {	//スクリプト終了
					return true;	//スクリプト終了待機
				}
			}
			// Phase 1 with a result other than END, CONTINUE or RETURN also lands here and waits.
			break;
		}
		//リフト状態変更
		case SCR_LIFT_STATE :
			// `script[1]` is copied into `liftState_` and the command removes itself at once, so
			// the next command runs in the same call.
			this.liftState_ = script[ 1 ];
			this.script_.RemoveElementAt( 0 );
			continue;
		//滑走開始
		case SCR_GET_OFF_LIFT :
		{
			// The sign of `script[2]` picks the side of the lift exit: negative is the up side,
			// which gets a faster, wider curve. Fields 5–8 hold the start and end of the slide,
			// and field 9 counts its ticks.
			bool isUpSpeed = script[ 2 ] < 0;
			if( script[ 1 ] == 0 ) {
				//出口リスト
				var offPos = this.GetOffPos();
				// A random exit chip is used when the lift has any. With none, the chip two rows
				// down and one column left of the one underfoot is used instead.
				MapChip toChip = ( 0 < offPos.Count ) ?
									offPos[ ext.util.Lib.Random( offPos.Count ) ]
									: null;
				if( toChip == null ) {
					MapChip grdChip = this.GetUnderChip();
					toChip = this.map_.mapchips_[ grdChip.ay_ + 2 ][ grdChip.ax_ - 1 ];
				}
				else {
					// The target is the centre of the exit chip (`STEP_X`/`STEP_Y` offset). `addX`
					// tells whether that target lies left or right of the customer.
					int toY = toChip.y_ + Map.STEP_Y;
					int toX = toChip.x_ + Map.STEP_X;
					int addX = (int)( toX - this.x_ );
					bool isMove = false;
					// The customer walks to the exit only if it lies on the side `script[2]`
					// points to. For example, `script[2]`=-1 and an exit 20 px to the left
					// (`addX`=-20) walks; the same exit with `script[2]`=1 slides instead.
					if( script[ 2 ] < 0 && addX < 0 ) {	//左( ↑ )
						isMove = true;
					}
					else
					if( 0 < script[ 2 ] && 0 < addX ) {	//右( ↓ )
						isMove = true;
					}

					// Walking is queued as route, state 1, then ski start with trick 0. This
					// command is removed, so none of the slide fields are needed.
					if( isMove ) {
						//出口まで移動してから滑走開始
						this.AddCommandMoveRoute( toX, toY );
						this.AddCommandState( 1 );
						this.AddCommandSkiStart( 0 );
						this.script_.RemoveElementAt( 0 );
						continue;
					}
				}

				// Start and end points are stored for the Bezier slide. Phase 1 then runs it from
				// the next pass on.
				script[ 5 ] = (int)this.x_;
				script[ 6 ] = (int)this.y_;
				script[ 7 ] = toChip.x_ + Map.STEP_X;
				script[ 8 ] = toChip.y_ + Map.STEP_Y;
				script[ 1 ] = 1;
			}
			else
			if( script[ 1 ] == 1 ) {
				// The slide lasts 40 ticks. The position eases from 0 to 4096 over those 40 ticks,
				// which is the scale the Bezier call takes.
				script[ 9 ]++;
				if( script[ 9 ] <= 40 )
				{
					int easing = kairo.unity.graph.Graph.Easing( 0, 4096, 40, script[ 9 ], 100 );
					int ax = script[ 5 ];
					int ay = script[ 6 ];
					int bx = script[ 7 ];
					int by = script[ 8 ];
					// The control point sits one chip left and up from the start. On the up side
					// it is flipped and doubled to two chip widths to the right, bending the curve
					// outward.
					int vx = -Map.CHIP_W;
					int vy = -Map.CHIP_H;
					if( isUpSpeed )
						vx = -vx * 2;	//上は速度アップ
					int[] point = kairo.unity.graph.Graph.Bezier( ax, ay, ax + vx, ay + vy, bx, by, easing, null );
					int seb = this.GetLiftGetOffseb( isUpSpeed );
					int max = ScriptObjectBase.apdat_.resWear_.seb[ seb ].GetMaxFrame();
					// The sprite frame eases over 36 ticks, so the animation reaches its last
					// frame a few ticks before the motion ends.
					int frame = kairo.unity.graph.Graph.Easing( 0, max, 36, script[ 9 ], 0 );
					overwriteSeb_ = seb;
					// The frame only ever moves forward. It is held at 3 while the target is
					// higher than the start, and never passes the last frame of the sheet.
					if( this.frame_ < frame ) {
						frame_ = frame;
						if( by < ay && 3 < this.frame_ ) {	//↑めり込み対策
							this.frame_ = 3;
						}
						if( max - 1 < frame_  ) {	//ＭＡＸ越え対策
							frame_ = max - 1;
						}
					}
					// Velocity is set to the exact gap to this tick's curve point, so the regular
					// movement step lands on the curve.
					this.vx_ = point[ 0 ] - this.x_;
					this.vy_ = point[ 1 ] - this.y_;
					this.AddTrace();
				}
				else {
					// After the 40 ticks, the final frame picks the starting ski angle: above 3
					// gives 315, 2–3 gives 270, and 1 or less gives 225.
					if( 3 < this.frame_ ) {
						this.skiAngle_ = 315;
					}
					else
					if( 2 <= this.frame_ && this.frame_ <= 3 ) {
						this.skiAngle_ = 270;
					}
					else
					if( this.frame_ <= 1 ) {
						this.skiAngle_ = 225;
					}
					// The state change and the ski-start command hand control to the trick flow,
					// with the trick id from `GetTrickID`.
					this.ChangeState( STATE_PLAY_SKI );	//スキー開始
					this.AddCommandSkiStart( this.GetTrickID() );
					this.script_.RemoveElementAt( 0 );
					continue;
				}
			}
			break;
		}
		//滑走トリック
		case SCR_SKI_START :
			// Turns a ski start into a ski-trick command with the current angle, forwarding
			// `script[2]`. It then removes itself.
			AddCommandSkiTrick( this.skiAngle_, script[ 2 ] );
			script_.RemoveElementAt( 0 );
			continue;
		//滑走
		case SCR_SKI_TRICK :
		{
			// `SCR_SKI_TRICK` phases in `script[1]`: 0 push-off, 1 skiing node to node, 2 fallen,
			// 3 standing up. `script[15]` is the terrain-trick state: 0 none, 1 inside, 2 left the
			// terrain early, 3 finished. Fields 12–14 collect experience, 25 is the experience
			// multiplier, and 22–24 hold the final glide.
			var trickInfo = ScriptObjectBase.apdat_.trickList_[ script[ 6 ] ];
			//前のジャンプトリック中
			if( this.jumpEvent_ != null ) {
				// A jump in flight is updated before anything else. The freestyle factor
				// `noFreestyle` is 1 in daylight and 8 at night (time zone 3) when the chip
				// underfoot is outside a lit area.
				MapChip li = this.GetUnderChip();
				bool isDayLight = true;
				if( ScriptObjectBase.apdat_.GetTimeZone() == 3 ) {	//ナイター
					isDayLight = li.lightArea_ == 0;
				}
				int noFreestyle = ( isDayLight ) ? 1 : 8;
				//ジャンプトリック中
				if( this.jumpEvent_.Update( this, script, 14, 25, noFreestyle ) ) {
					// When the jump lands, a leading node with no chip model is dropped, as long
					// as at least one other node remains.
					this.jumpEvent_ = null;
					if( 1 < this.skiNode_.Count && this.skiNode_[ 0 ].GetChipModel() == null ) {
						this.skiNode_.RemoveAt( 0 );
					}
				}
				else {
					return true;
				}
			}

			//初めての処理はノード生成
			if( script[ 1 ] == 0 || this.skiNode_ == null ) {
				// The node list is built only when it is missing or empty. With one node or fewer
				// there is nowhere to ski, so a ski-end is queued and this command is removed.
				if( this.skiNode_ == null || this.skiNode_.Count <= 0 ) {
					this.skiNode_ = this.CreateTrickNode();
					this.trickEndChip_ = new List< int[] >();	//地形トリックの通過マスリスト
					this.jumpEvent_ = null;
					if( this.skiNode_.Count <= 1 ) {
						AddCommandSkiEnd();
						this.script_.RemoveElementAt( 0 );
						continue;
					}
				}

				// The start-of-ski balloon is requested with a chance value of 20.
				this.SetFukidashiRnd( BalloonData.START_SKI, 20 );

				// The push-off sheet is chosen to face the first node. `script[3]` steps through
				// its frames, one per call.
				TrickNode tn = this.skiNode_[ 0 ];
				overwriteSeb_ = this.GetPlaySkiWalkSeb( this.ColSkiAngle( tn.x_, tn.y_ ) + 180 );
				int max = ScriptObjectBase.apdat_.resWear_.seb[ overwriteSeb_ ].GetMaxFrame();
				script[ 3 ]++;
				frame_ = script[ 3 ];
				bool next = false;
				// The push-off ends either past the sheet's last frame or on a frame whose sprite
				// value is -100. That second case also sets the starting speed to 4.
				if( max - 1 < script[ 3 ] ) {
					script[ 3 ] = this.frame_ = max - 1;
					next = true;
				} else  {
					int[] info = ScriptObjectBase.apdat_.resWear_.seb[ overwriteSeb_ ].GetSprite( script[ 3 ], 0 );
					if( info[ 1 ] == -100 ) {
						skiSpeed_ = 4f;	//初期移動速度
						next = true;
					}
				}
				if( next ) {
					script[ 1 ] = 1;
					continue;
				}
			}
			else
			if( script[ 1 ] == 1 ) {
				// Phase 1 with nodes left. `inted` is the node being skied toward, and `jump` is
				// set only when the chip underfoot holds a jump-ramp building.
				if( 0 < skiNode_.Count ) {
					TrickNode inted = this.skiNode_[ 0 ];//移動トリック情報
					MapChip under = GetUnderChip();	//現在立っているmapchip
					data.ChipModel jump = null;
					if( under != null && under.building_ is Building && under.building_.GetModel().IsJumpRamp() ) {
						jump = under.building_.GetModel();
					}
					// At night, only chips above elevation 500 are checked for lighting. Lower
					// chips keep the daylight factor of 1.
					bool isDayLight = true;
					if( ScriptObjectBase.apdat_.GetTimeZone() == 3 ) {	//ナイター
						if( 500 < map_.GetElevation( y_ ) ) {
							isDayLight = under.lightArea_ == 0;
						}
					}
					int noFreestyle = ( isDayLight ) ? 1 : 8;

					// Rails (lift nodes other than shafts, or piste buildings of type 4) set
					// `isRail`, which forces a fall below. Type 6 adds 2 to `noFreestyle`, so 1
					// becomes 3 and 8 becomes 10.
					var isRail = false;
					if( under != null && under.building_ != null ) {
						if( under.building_ is LiftSet.Node ) {
							var node = ( LiftSet.Node )under.building_;
							if( node.type_ != LiftSet.Node.TYPE_SHAFT ) {
								isRail = true;
							}
						}
						else
						if( under.building_ is Building ) {
							var build = under.building_.GetModel();
							if( build.type_ == ChipModel.TYPE_PISTE_BUILD ) {
								if( build.buildPisteType_ == 4 ) {	//レール処理
									isRail = true;
								}
								else
								if( build.buildPisteType_ == 6 ) {	//s字処理
									noFreestyle += 2;
								}
							}
						}
					}

					// Only nodes that carry a terrain-trick model id run the terrain logic. The
					// trick starts only when the ramp underfoot has that exact model id.
					if( inted.trickChipModelID_ != -1 ) {	//自分の処理する地形トリックを確認
						if( script[ 15 ] == 0 ) {	//地形トリック開始のチェック
							if( jump != null && jump.id_ == inted.trickChipModelID_ ) {
								//同じ地形を通過済みかチェック
								int ax = under.building_.ax_;
								int ay = under.building_.ay_;
								bool isInit = true;
								// `trickEndChip_` lists every ramp cell already used on this run,
								// so each ramp can start a trick at most once per run.
								for( int i = 0; i < this.trickEndChip_.Count; i++ ) {
									int[] c = this.trickEndChip_[ i ];
									if( c[ 0 ] == ax && c[ 1 ] == ay ) {
										isInit = false;
										break;
									}
								}

								// Starting a trick records the ramp cell in fields 19–20 and
								// resets the point index (16), sub-phase (17), direction (18) and
								// run-up counter (21).
								if( isInit ) {
									//地形トリック開始
									this.trickEndChip_.Add( new int[]{ under.building_.ax_, under.building_.ay_ } );
									script[ 19 ] = under.building_.ax_;
									script[ 20 ] = under.building_.ay_;
									script[ 15 ] = 1;
									script[ 16 ] = 0;
									script[ 17 ] = 0;
									script[ 21 ] = 0;
									script[ 18 ] = 0;
									chipTrickNode_ = new List< int[] >();	//使い捨てトリック情報
								}
							}
						}
						else
						if( script[ 15 ] == 1 ) {	//地形終了のチェック（地形トリック中）
							// Leaving the matching ramp while still inside the trick sets state 2,
							// which the fall check below treats as a crash.
							if( jump == null || jump.id_ != inted.trickChipModelID_ ) {
								script[ 15 ] = 2;
								chipTrickNode_ = null;
							}
						}
					}

					// `pokoPoint_` is a list of offsets from the building. `script[16]` indexes
					// the next point and `script[17]` is the sub-phase: 0 choose, 1 plan the hop,
					// 2 fly the planned nodes.
					if( script[ 15 ] == 1 ) {
						if( jump.buildPisteType_ == ChipModel.PISTE_POKO ) { //ポコ地形
							if( script[ 16 ] < data.ChipModel.pokoPoint_.Count ) {
								if( script[ 17 ] == 0 ||
									script[ 17 ] == 1 ) {
									int toX = under.building_.x_ + data.ChipModel.pokoPoint_[ script[ 16 ] ][ 0 ];
									int toY = under.building_.y_ + data.ChipModel.pokoPoint_[ script[ 16 ] ][ 1 ];

									// Sub-phase 0 resets the test tallies and picks the first
									// point below the customer (greater y). If none remains, the
									// trick is marked finished (state 3).
									if( script[ 17 ] == 0 ) {
										//次に向かう点を探す
										this.kiramekiTest_ = 0;
										this.pokoExpTest_ = 0;
										this.damageTest_ = 0;

										script[ 17 ] = 1;	//ジャンプ最初
										script[ 16 ] = -1;
										for( int i = 0; i < data.ChipModel.pokoPoint_.Count; i++ ) {
											toX = under.building_.x_ + data.ChipModel.pokoPoint_[ i ][ 0 ];
											toY = under.building_.y_ + data.ChipModel.pokoPoint_[ i ][ 1 ];
											if( y_ < toY ) {
												script[ 16 ] = i;
												break;
											}
										}

										if( script[ 16 ] == -1 ) {
											script[ 15 ] = 3;
											continue;
										}
									}

									// `script[18]` becomes 1 when the target is to the right and 3
									// otherwise. Pattern 1 (right) or 0 picks the curve sheet.
									script[ 18 ] = ( x_ < toX ) ? 1 : 3;
									//開始アニメ
									var baseTrick = inted.GetTrick();
									int pattern = ( script[ 18 ] == 1) ? 1 : 0;
									int seb = baseTrick.curveSeb_[ pattern ];
									int sebMax = baseTrick.GetCurveMaxFrame( pattern );

									chipTrickNode_ = new List< int[] >();	//使い捨てトリック情報

									var sx = ( int )this.x_;
									var sy = ( int )this.y_;
									// The control point overshoots to 10/9 of the way to the
									// target. From (100,100) to (190,190), that gives 100+90*10/9
									// = 200, so h=(200,200).
									var hx = sx + ( toX - sx )	* 10 / 9;
									var hy = sy + ( toY - sy ) * 10 / 9;
									var ex = toX;
									var ey = toY;
									// The hop is split into `sebMax/2` steps, each with an easing
									// of `4096/(sebMax/2)*(i+1)`. With `sebMax` 10 that is 819,
									// 1638 … 4095. The last point uses frame `i`; other points use
									// frame `i*2`.
									if( script[ 16 ] == data.ChipModel.pokoPoint_.Count - 1 ) {
										for( int i = 0; i < sebMax / 2; i++ ) {	//ジャンプ
											var easing = 4096 / ( sebMax / 2 ) * ( i + 1 );
											int[] p = kairo.unity.graph.Graph.Bezier( sx, sy, hx, hy, ex, ey, easing, null );
											chipTrickNode_.Add( new int[]{ p[ 0 ], p[ 1 ], seb, i, pattern } );
										}
									}
									else {
										int delay = 2;
										for( int i = 0; i < sebMax / delay; i++ ) {//開始
											var easing = 4096 / ( sebMax / delay ) * ( i + 1 );
											int[] p = kairo.unity.graph.Graph.Bezier( sx, sy, hx, hy, ex, ey, easing, null );
											chipTrickNode_.Add( new int[]{ p[ 0 ], p[ 1 ], seb, i * delay, pattern } );
										}
									}
									script[ 17 ] = 2;	//ジャンプ中
									continue;
								}
								else
								if( script[ 17 ] == 2 ) {
									// Each planned node stores x, y, sheet, frame and pattern.
									// They are consumed in order, and the customer moves on only
									// when `MoveBase` reaches a node.
									if( 0 < chipTrickNode_.Count ) {
										int[] info = chipTrickNode_[ 0 ];
										int x = info[ 0 ];
										int y = info[ 1 ];
										int pattern = info[ 4 ];

										this.skiSpeed_ += GetAccelSpeed();

										this.overwriteSeb_ = info[ 2 ];
										this.frame_ = info[ 3 ];

										var sebInfo = ScriptObjectBase.apdat_.resWear_.seb[ this.overwriteSeb_ ].GetSprite( this.frame_, 0 );
										int degree = sebInfo[ 1 ];
										// With elevation rank 2, `slopeLv` is 3. That gives 150
										// charm experience (field 14), `AddKirameki(11)` and a
										// brake factor of 4*3*`noFreestyle`, which is 12 in
										// daylight.
										int slopeLv =  this.map_.GetElevationRank( y_ ) + 1;	//傾斜レベル

										AddExp( script, 14, 50 * slopeLv ); //50 * 傾斜レベル
										AddKirameki( 5 + ( slopeLv * 2 ) );
										this.pokoExpTest_ += 50 * slopeLv;
										this.kiramekiTest_ += 5 + slopeLv;
										this.damageTest_ += Brake( degree, pattern, 4 * slopeLv * noFreestyle );

										// During hops the speed is held between 2 and
										// `GetSpeedMax()`.
										if( skiSpeed_ < 2f ) {
											skiSpeed_ = 2f;
										}
										if( GetSpeedMax() < skiSpeed_ ) {
											skiSpeed_ = GetSpeedMax();
										}

										if( MoveBase( x, y, skiSpeed_ ) ) {
											SetFukidashiRnd( BalloonData.SKI_POKO, 1 );
											AddExpMul( script, 25, 4, false );
											chipTrickNode_.RemoveAt( 0 );
											continue;
										}
									}
									else {
										//１まわり終了時の処理
										script[ 17 ] = 1;
										// An empty node list ends one hop. Sub-phase 1 then plans
										// toward the next index, and once the index runs past the
										// list, state 3 finishes the trick.
										script[ 16 ]++;
									}
								}
							}
							else {
								script[ 15 ] = 3;
							}
						}
						else
						if( jump.buildPisteType_ == ChipModel.PISTE_JUMP ) {	//ジャンプ台
							// `jumpInfo_` is indexed by the building's direction. Each entry gives
							// an x/y offset from the building and a height. `isHard` is true only
							// for model id 303 and selects the sheets `GetJumpInfo` returns.
							Building build = ( Building )under.building_;

							var info = jump.jumpInfo_[ build.dir_ ];
							var isHard = jump.id_ == 303;

							// Sub-phase 0 is the run-up toward point `script[16]`. Only the very
							// first run-up tick (field 21 still 0) gets ten extra acceleration
							// steps.
							if( script[ 17 ] == 0 ) {
								int sx = info[ script[ 16 ] ][ 0 ] + under.building_.x_;
								int sy = info[ script[ 16 ] ][ 1 ] + under.building_.y_;
								int th = info[ script[ 16 ] ][ 2 ];

								this.skiSpeed_ += GetAccelSpeed();

								if( script[ 21 ] == 0 ) {	//開始のみ
									this.skiSpeed_ += this.GetAccelSpeed() * 10; //助走
								}

								this.overwriteSeb_ = this.GetJumpInfo( isHard, 0, ( ( Building )under.building_ ).dir_ );
								script[ 21 ]++;
								int max = ScriptObjectBase.apdat_.resWear_.seb[ overwriteSeb_ ].GetMaxFrame();
								// `script[21]` doubles as the run-up frame counter and stops at
								// the sheet's last frame.
								if( max - 1 < script[ 21 ] ) {
									script[ 21 ] = max - 1;
								}
								this.frame_ = script[ 21 ];

								if( this.skiSpeed_ < 2f ) {
									this.skiSpeed_ = 2f;
								}
								if( GetSpeedMax() < this.skiSpeed_ ) {
									this.skiSpeed_ = GetSpeedMax();
								}

								if( MoveBase( sx, sy, skiSpeed_ ) ) {
									script[ 16 ]++;
									// Reaching point 1 advances the index to 2, which is the
									// take-off.
									if( 1 < script[ 16 ] ) {	//踏み切り
										this.jumpEvent_ = new HumanCustomer.JumpEvent();
										this.jumpEvent_.modelID_ = jump.id_;
										// Flight velocity follows the segment from point 1 to
										// point 2, scaled to the current speed. A (30,-40) segment
										// at speed 5 gives (3,-4).
										float vx = info[ 2 ][ 0 ] - info[1][0];
										float vy = info[ 2 ][ 1 ] - info[1][1];
										float speed = kairo.unity.m3d4.util3d.FastMath.Sqrt( vx * vx + vy * vy ); 
										this.jumpEvent_.vx_ = vx * skiSpeed_ / speed;	//移動角度量
										this.jumpEvent_.vy_ = vy * skiSpeed_ / speed;
										this.jumpEvent_.jumpSeb_ = this.GetJumpInfo( isHard, 1, ( ( Building )under.building_ ).dir_ );
										this.jumpEvent_.landingSeb_ = this.GetJumpInfo( isHard, 2, ( ( Building )under.building_ ).dir_ );
										this.overwriteSeb_ = this.jumpEvent_.jumpSeb_;
										this.frame_ = 0;
										// Jump height is half the height stored with the point
										// just reached, plus the speed. A height of 20 at speed 5
										// gives 15.
										this.jumpEvent_.jumpHeight_ = th * 0.5f + ( skiSpeed_ / 1f ); //始動高さ＋速度

										this.SetFukidashiRnd( BalloonData.SKI_JUMP, 100 );
										script[ 15 ] = 3;	//トリック終了
									}
									continue;
								}
							}
						}
					}
					
					// A finished trick resets to state 0 and re-runs at once. Because the ramp is
					// now in `trickEndChip_`, the same ramp cannot start the trick again.
					if( script[ 15 ] == 3 ) {
						script[ 15 ] = 0;
						continue;
					}
					else
					if( IsPhysicalZero() || IsHitNet( under, inted ) || script[ 15 ] == 2 || isRail ) {
						script[ 11 ]++;//転倒回数
						ScriptObjectBase.apdat_.player_.count_[ Player.COUNT_FALL_DOWN ]++;
						AddExpMul( script, 25, 0, true );
						// The fall slides toward the node's angle (field 10). The fall sheet
						// (field 9) depends on whether the node lies to the left.
						script[ 10 ] = this.ColSkiAngle( inted.x_, inted.y_ );
						script[ 9 ] = this.GetFallSeb( ( inted.x_ - this.x_ < 0 ) );

						// At night, balloon 28 replaces the usual fall balloon.
						if( isDayLight ) {
							this.SetFukidashiRnd( BalloonData.SKI_FALL_DOWN, 50 );
						}
						else {
							this.SetFukidashiRnd( 28, 50 );
						}
						frame_ = 0;
						script[ 3 ] = 0;
						script[ 1 ] = 2;
						continue;
					}
					else
					if( script[ 15 ] == 1 ) {
						// Any state-1 path above that did not continue waits here without moving.
						return true;
					}
					else {
						// Normal skiing toward `inted`. The sprite comes from the node, and its
						// sprite value is passed to `Brake` below.
						overwriteSeb_ = inted.GetSeb();
						frame_ = inted.GetFrame( this );

						// The customer speeds up on slopes or off-map chips and loses 20% per tick
						// on flat ground. On the last node it also loses 20%, and `isZero` is set
						// when the speed drops below 0.01, before the floor of 2 below is applied.
						bool isZero = false;
						if( 1 < this.skiNode_.Count ) {
							if( under != null ) {
								if( under.IsSlope() ) {	//スロープを通過しているかどうか
									this.skiSpeed_ += GetAccelSpeed();
								}
								else {
									this.skiSpeed_ *= 0.8f;
								}
							}
							else {
								this.skiSpeed_ += GetAccelSpeed();
							}
						}
						else {
							this.skiSpeed_ *= 0.8f;
							if( this.skiSpeed_ < 0.01f ) {
								isZero = true;
							}
						}

						// The sprite's second value is passed to `Brake` with pattern 1 for
						// `curve_` 1 and 3 otherwise, scaled by `noFreestyle`.
						int[] info = ScriptObjectBase.apdat_.resWear_.seb[ overwriteSeb_ ].GetSprite( frame_, 0 );
						int degree = info[ 1 ];
						int damage = this.Brake( degree, inted.curve_ == 1 ? 1 : 3, noFreestyle );

						if( skiSpeed_ < 2f ) {
							skiSpeed_ = 2f;
						}

						if( GetSpeedMax() < skiSpeed_ ) {
							skiSpeed_ = GetSpeedMax();
						}

						// The customer leaves the node on arrival, once below it (greater y), or
						// when stopped on the last node.
						if( MoveBase( inted.x_, inted.y_, skiSpeed_ ) ||
							inted.y_ < this.y_ || isZero ) {
							if( ScriptObjectBase.apdat_.GetTimeZone() == 3 ) {	//ナイター
								if( under != null && under.lightArea_ != 0 ) {
									this.SetFukidashiRnd( 28, 25 );
								}
							}

							// Piste buildings around the cell (offsets from `PISTE_SEARCH`) add
							// experience and momentum. Type 7 and moods of 0 or less are skipped.
							int[] curCell = this.GetCellLocation();
							for( int i = 0; i < PISTE_SEARCH.Length; i++ ) {
								int searchAx = curCell[ 0 ] + PISTE_SEARCH[ i ][ 0 ];
								int searchAy = curCell[ 1 ] + PISTE_SEARCH[ i ][ 1 ];
								MapChip mc = this.map_.GetMapChip( searchAx, searchAy );
								if( mc == null ) continue;
								if( !( mc.building_ is Building ) ) continue;
								data.ChipModel chipModel = mc.building_.GetModel();
								if( chipModel.type_ != ChipModel.TYPE_PISTE_BUILD ) continue;
								if( chipModel.buildPisteType_ == 7 ) continue;
								if( chipModel.pisteMood_ <= 0 ) continue;
								bool absence = true;
								for( int k = 0; k < this.passingPiste_.Count; k++ ) {
									int[] pp = this.passingPiste_[ k ];
									if( pp[ 0 ] == mc.building_.ax_ && pp[ 1 ] == mc.building_.ay_ ) {
										absence = false;
										break;
									}
								}

								// `passingPiste_` makes each building pay once per run. A mood of
								// 3 in an unlit building adds 15 to the multiplier and 30
								// momentum; a lit one adds 3.
								if( absence ) {
									//経験値を与える
									AddExpMul( script, 25, chipModel.pisteMood_ *
										( ( chipModel.pisteLight_ == 0 ) ? 5 : 1 )
										, false );

									AddKirameki( chipModel.pisteMood_ * 10 ); //勢い獲得

									this.passingPiste_.Add( new int[] { mc.building_.ax_, mc.building_.ay_ } );
								}
							}

							// Every node passed adds one momentum before it is dropped.
							AddKirameki( 1 );	//勢い獲得
							skiNode_.RemoveAt( 0 );
						
							// When one node remains, its angle (+90), sheet and frame are stored
							// in fields 22–24. The glide-out below replays them.
							if( this.skiNode_.Count == 1 &&
								ext.util.Lib.CheckLength( script, 24 ) )
							{
								TrickNode tn = this.skiNode_[ 0 ];

								script[ 24 ] = (int)ext.util.Lib.GetDegree( tn.x_, tn.y_, this.x_, this.y_ ) + 90;
								script[ 22 ] = tn.GetSeb();
								script[ 23 ] = tn.GetFrame( this );
							}
							else
							if( 3 < skiNode_.Count && IsFewPhysical() ) //体力が少なくなったら
							{	
								// Rows are compared in bands of three cells. The customer stops
								// for a rest only when more than one band is left before the piste
								// end.
								int ay = curCell[ 1 ] / 3;
								int end = map_.pisteEndY_ / 3;
								if( ay + 1 < end )
								{
									// `dis` is `CHIP_W*6/2/2`, so with a 32 px chip it is 48.
									int dis = Map.CHIP_W * 6 / 2 / 2;
									//近くの休憩地点に立ち寄る
									for( int i = 0; i < map_.breakPoint_.Count; i++ )
									{
										Building sb = map_.breakPoint_[ i ];
										int[] lc = sb.parent_.GetCellCenter();
										// Only rest points below the customer (greater y) within
										// `dis` qualify. The first one found wins.
										if( lc[ 1 ] < this.y_ ) continue;	//下にある地点のみ

										float sx = ( lc[ 0 ] - this.x_ );
										float sy = ( lc[ 1 ] - this.y_ );
										// `script[26]` counts rests on this run. The rest spot is
										// jittered by ±`dis`/4 sideways and 0..`dis`/4 downward,
										// and returning lets the inserted break command run on the
										// next call.
										if( sx * sx + sy * sy < dis * dis ) {
											script[ 26 ]++;
											int rndDis = dis / 4;
											InsertCommandBreak( lc[ 0 ] + ext.util.Lib.GetRand( -rndDis, rndDis ),
															   lc[ 1 ] + ext.util.Lib.Random( rndDis ),
															   script[ 26 ], x_, y_, skiNode_[ 0 ].GetTrick().schussSeb_ );
											return true;
										}
									}
								}
							}

							// The ski balloon pool is list 0, plus list 1 in time zone 2 or list 2
							// in time zone 3.
							var list = new List<int>();

							for( int i = 0; i < data.BalloonData.SKIING_LIST[ 0 ].Length; i ++ ) {
								list.Add( data.BalloonData.SKIING_LIST[ 0 ][ i ] );
							}

							int rads = -1;
							if( ScriptObjectBase.apdat_.GetTimeZone() == 2 ) {
								rads = 1;
							}
							if( ScriptObjectBase.apdat_.GetTimeZone() == 3 ) {	//ナイター
								rads = 2;
							}

							if( rads != -1 ) {
								for( int i = 0; i < data.BalloonData.SKIING_LIST[ rads ].Length; i ++ ) {
									list.Add( data.BalloonData.SKIING_LIST[ rads ][ i ] );
								}
							}

							this.SetFukidashiRnd( list.ToArray(), 1 );
							
							// Terrain state resets so the next node can start its own trick.
							script[ 15 ] = 0;
							continue;
						}
						else {
							// Experience per tick is `slopeLv^slopeLv*5/2`, scaled by
							// 1+`speedMax`/6, with a floor of 20. With `slopeLv` 3 and speed max
							// 6: 27*5/2=67, times 2 is 134 into field 12, and 67 into field 13.
							int slopeLv = map_.GetElevationRank( y_ ) + 1;	//傾斜レベル
							int exps = ext.util.Lib.Pow( slopeLv, slopeLv ) * 5 / 2;
							
							//滑走限界速度に応じた倍率
							float mul = 1 + ( this.GetSpeedMax() / 6f );
							exps = (int)( exps * mul );
							if( exps < 20 ) {
								exps = 20;
							}
							
							AddExp( script, 12, exps );
							AddExp( script, 13, exps / 2 ); 
						}
					}
				}
				else {
					// With no nodes left, the customer glides out along the stored angle, losing
					// 20% speed per tick.
					skiSpeed_ *= 0.8f;
					bool commitBreak = false;
					if( ext.util.Lib.CheckLength( script, 22 ) ) {
						commitBreak = true;
						overwriteSeb_ = script[ 22 ];
						frame_ = script[ 23 ];
						vx_ = skiSpeed_ * ext.util.Lib.Cos( script[ 24 ] );
						vy_ = -skiSpeed_ * ext.util.Lib.Sin( script[ 24 ] );
						// `vy_` is kept non-negative, so the glide never moves toward smaller y.
						if( vy_ < 0 ) {
							vy_ = -vy_;
						}
					}
					// The run ends when no glide was stored, the speed falls below 0.1, or the
					// stored sheet is -1.
					if( !commitBreak || skiSpeed_ < 0.1f ||
						script[ 22 ] == -1 ) {
						overwriteSeb_ = -1;
						frame_ = 0;
						skiSpeed_ = 0;

						// `passingPiste_` is cleared so the next run can earn piste bonuses again.
						// The best multiplier (field 25) is checked against the player's record.
						this.passingPiste_.Clear();
						ScriptObjectBase.apdat_.player_.CheckAchiveExpMul( script[ 25 ] );
						if( ScriptObjectBase.apdat_.player_.count_[ Player.COUNT_MAX_EXP_MUL ] < script[ 25 ] )
							ScriptObjectBase.apdat_.player_.count_[ Player.COUNT_MAX_EXP_MUL ] = script[ 25 ];

						if( school_ == null ) {//スクール参加じゃなければ
							// Gains are field × multiplier / 10000. Field 12 at 5000 with
							// multiplier 200 gives 100. Customers in a school get none here.
							this.AddCommandGetExp( 1, script[ 12 ] * script[ 25 ] / 100 / 100, -1 );
							this.AddCommandGetExp( 0, script[ 13 ] * script[ 25 ] / 100 / 100, -1 );
							this.AddCommandGetExp( 2, script[ 14 ] * script[ 25 ] / 100 / 100, -1 );//charm
						}
						AddCommandSkiEnd();
						this.script_.RemoveElementAt( 0 );
						continue;
					}
				}
			}
			else
			if( script[ 1 ] == 2 ) {
				//転倒中
				TrickNode skst = this.skiNode_[ 0 ];
				// Phase 2: the fall sheet plays once and holds on its last frame.
				overwriteSeb_ =	script[ 9 ];
				int max = ScriptObjectBase.apdat_.resWear_.seb[ overwriteSeb_ ].GetMaxFrame();
				frame_ ++;
				if( max - 1 < frame_ ) {
					// The fall event is sent on every tick past the last frame once the player's
					// fall count reaches 15.
					if( 15 <= ScriptObjectBase.apdat_.player_.count_[ Player.COUNT_FALL_DOWN ] ) {
						ScriptObjectBase.apdat_.frmGame_.AddCommandToObject( this, EventData.EV_FIRST_FALL_DOWN, string.Empty );
					}
					frame_ = max - 1;
				}

				// Speed halves each tick and snaps to 0 below 0.1. Velocity uses the fall angle
				// with the x direction flipped.
				skiSpeed_ *= 0.5f;	
				if( skiSpeed_ < 0.1f ) {
					skiSpeed_ = 0f;
				}
				vx_ = -skiSpeed_ * ext.util.Lib.Cos( script[ 10 ] );
				vy_ = skiSpeed_ * ext.util.Lib.Sin( script[ 10 ] );
				
				//完全に止まったら体力を回復する
				if( skiSpeed_ <= 0 && max - 1 <= frame_ ) {
					// Once the customer is stopped and the animation is done, 40 ticks restore
					// stamina along an eased curve up to the maximum.
					script[ 3 ]++;
					physical_ = kairo.unity.graph.Graph.Easing( 0, GetPhysicalMax(), 40, script[ 3 ], 80 );

					if( 40 < script[ 3 ] ) {
						this.skiNode_.RemoveAt( 0 );
						script[ 15 ] = 0;
						script[ 3 ] = 0;
						frame_ = 0;
						// The node fallen on is dropped. With more nodes, phase 3 stands up facing
						// the next one; otherwise phase 1 takes the glide-out branch.
						if( 0 < skiNode_.Count ) {
							TrickNode nt = this.skiNode_[ 0 ];
							script[ 10 ] = this.ColSkiAngle( nt.x_, nt.y_ );
							script[ 9 ] = this.GetPlaySkiWalkSeb( script[ 10 ] + 180 );
							script[ 1 ] = 3;	//立ち上がり
							continue;
						}
						else {
							script[ 1 ] = 1;
							continue;
						}
					}
				}
			}
			else
			if( script[ 1 ] == 3 ) {
				//立ち上がり
				overwriteSeb_ = script[ 9 ];
				// Phase 3 plays the stand-up sheet. A sprite value of -100 sets speed to half the
				// maximum, and movement starts only after that.
				int max = ScriptObjectBase.apdat_.resWear_.seb[ overwriteSeb_ ].GetMaxFrame();
				frame_ ++;
				if( max - 1 < frame_ ) {
					frame_ = max - 1;
				}
				int[] info = ScriptObjectBase.apdat_.resWear_.seb[ overwriteSeb_ ].GetSprite( frame_, 0 );
				if( info[ 1 ] == -100 ) {
					skiSpeed_ = GetSpeedMax() / 2f;
				}

				// Reaching the node ends the stand-up. The node is dropped and terrain state
				// reset.
				if( 0f < skiSpeed_ && MoveBase( this.skiNode_[ 0 ].x_, this.skiNode_[ 0 ].y_, this.skiSpeed_ ) ) {
					//立ち上がり終了
					script[ 1 ] = 1;
					this.skiNode_.RemoveAt( 0 );
					script[ 15 ] = 0;
					continue;
				}
			}
			break;
		}
		//スキー準備
		case SCR_PLAY_SKI_PREPARATION :
		{
			// The commands are queued in this order: ticket (building type 1), rental (type 2),
			// locker, then the lifts.
			if( this.ticket_ == false ) {   //チケットを買いに行く
				AddCommandGoSkiPreparationBuild( 1 , 0 );
			}
			if( this.IsEquipRental() == false ) {   //レンタルで借りる
				AddCommandGoSkiPreparationBuild( 2 , 0 );
			}
			// Locker flags: non-lodging customers store their bag, and customers with `wearEquip_`
			// 1 change clothes. No flags means no locker trip.
			int param = 0;
			if( this.lodging_ == false ) {  //ロッカー
				param |= LOCKER_BAG_IN;
			}
			if( this.wearEquip_ == 1 ) {
				param |= LOCKER_DRESS;
			}
			if( param != 0 ) {              //ロッカーの処理
				AddCommandGoSkiPreparationBuild( ChipModel.HOTEL_LOCKER , param );
			}
			//リフトに向かって移動
			this.GoLifts( -1 );
			// This command only queues others, so it removes itself and the first queued one
			// starts in this call.
			this.script_.RemoveElementAt( 0 );
			continue;
		}
		//ビルドに移動
		case SCR_GO_SKI_PREPARATION_BUILD :
		{
			// `script[2]` is the building type and `script[3]` the locker flags. A random building
			// of that type is picked, and if none exists the customer goes home.
			List<Building> list = map_.GetRoomBuild( script[ 2 ] );
			if( list.Count <= 0 ) {
				this.ForceGoHome( GO_HOME_TYPE_NORMAL );
				return true;
			}

			Building build = list[ ext.util.Lib.Random( list.Count ) ];
			// Type 3 means the locker. A non-lodging customer without an assigned locker may only
			// use the random one when taking off clothes or collecting the rucksack; otherwise the
			// customer goes home.
			if( script[ 2 ] == 3 ) {	//ロッカー
				MapChip locker = GetLockerChip();
				if( !lodging_ ) {
					if( locker == null ) {
						if( kairo.unity.util.BitUtil.Check( script[ 3 ], LOCKER_TAKE_OFF ) ||
							kairo.unity.util.BitUtil.Check( script[ 3 ], LOCKER_RUCK_OUT ) ) {
							locker = build.parent_;
						}
						else {
							this.ForceGoHome( GO_HOME_TYPE_NORMAL );
							return true;
						}
					}
				}
				else {
					locker = build.parent_;
				}
				// Lodging customers always use the randomly picked locker building.
				GoLocker( locker, script[ 3 ] );
			}
			else {
				GoBuild( build.parent_, -1, 0 );
			}
			this.script_.RemoveElementAt( 0 );
			continue;
		}
		//ビルドの待ち列に並ぶ
		case SCR_VISIT_BUILD_QUEUE :
		{
			//入っていいか確認
			MapChip chip = GetVisitBuildChip();
			// Losing the building cancels the visit move and waits.
			if( chip == null ) {
				BuildMoveCancel();
				return true;
			}

			Building build = ( Building )chip.building_;
			data.ChipModel model = build.GetModel();
			// Phase 0 takes the slot after the last one for this building type. Phase 1 walks to
			// it and waits.
			if( script[ 1 ] == 0 ) {
				buildQueueIndex_ = GetVisitBuildLastQueueIndex( chip.building_.GetModel() ) + 1;
				script[ 1 ] = 1;
				continue;
			}
			else
			if( script[ 1 ] == 1 ) {	//1=移動
				script[ 2 ]++;
				// script[2] counts waiting ticks. A balloon shows at tick 250, and the
				// guest gives up and leaves after CONGESTION_COUNT ticks.
				if( script[ 2 ] == 250 ) {
					this.SetFukidashi( 120, 20 );
				}
				if( CONGESTION_COUNT < script[ 2 ] ) {
					this.SetFukidashi( 121, 20 );
					this.ForceGoHome( GO_HOME_TYPE_CONGESTION );
					return true;
				}
				//移動
				int[] pos = ScriptObjectBase.apdat_.GetOrderPosition( map_, this.buildAx_, this.buildAy_, this.buildQueueDir_, this.buildQueueIndex_, this );
				// Slot 0 is the front of the queue and needs no walk. Any other slot waits until
				// the customer reaches its order position.
				if( this.buildQueueIndex_ == 0 || this.Move( pos[ 0 ], pos[ 1 ], 0f ) )
				{
					// The queue direction is turned by half a circle, so the customer faces the
					// building.
					this.dir_ = (this.buildQueueDir_ + 2) % 4;//ビルドに向かって入る
					if( this.buildQueueIndex_ <= 0 ) {
						// At the front, a successful `ArriveVisitQueue` queues the visit itself
						// with `script[4]` and ends the wait.
						bool ret = this.ArriveVisitQueue( chip, script[ 3 ] );
						if( ret ) {
							this.AddCommandVisitBuild( script[ 4 ] );	//<C>2.利用
							this.script_.RemoveElementAt( 0 );	
							continue;
						}
					}
					else {
						// If no one at this building holds the slot just ahead, a gap has opened.
						// Everyone behind moves up one, and so does this customer: a holder of
						// slot 2 with slot 1 empty becomes 1, and slot 3 becomes 2.
						bool checkConflict = true;
						for( int i = 0; i < ScriptObjectBase.apdat_.humans_[ 0 ].Size(); i++ ) {
							HumanCustomer human = ( HumanCustomer )ScriptObjectBase.apdat_.humans_[ 0 ].ElementAt( i );
							if( human.map_ != this.map_ ) continue;
							if( human.buildAx_ == this.buildAx_ && 
								human.buildAy_ == this.buildAy_ &&
								human.buildQueueIndex_ == this.buildQueueIndex_ - 1  ) {
								checkConflict = false;
							}
						}

						if( checkConflict ) {
							for( int i = 0; i < ScriptObjectBase.apdat_.humans_[ 0 ].Size(); i++ ) {
								HumanCustomer human = ( HumanCustomer )ScriptObjectBase.apdat_.humans_[ 0 ].ElementAt( i );
								if( human.map_ != this.map_ ) continue;
								if( human.buildAx_ == this.buildAx_ && 
									human.buildAy_ == this.buildAy_ &&
									human.buildQueueIndex_ > this.buildQueueIndex_ ) {
									human.buildQueueIndex_--;
								}
							}
							this.buildQueueIndex_--;
						}
					}
				}
			}
			break;
		}
		//店の中に入る
		case SCR_VISIT_BUILD :
		{
			// `SCR_VISIT_BUILD` phases: 0 enter, 1 walk to the spot, 2 use, 3 wait, 4 leave. Field
			// 8 is the per-building sub-step.
			MapChip chip = GetVisitBuildChip();
			if( chip == null ) {
				BuildMoveCancel();
				return true;
			}

			Building build = ( Building )chip.building_;
			data.ChipModel model = build.GetModel();

			if( script[ 1 ] == 0 ) {
				// An out-of-stock building cancels the visit before anything is counted or
				// charged.
				if( !build.IsShopStockOk() ) {	//在庫不良
					BuildMoveCancel();
					return true;
				}

				// In a meeting room holding two or more visitors, balloon 119 is shown.
				if( model.type_ == ChipModel.TYPE_HOTEL_BUILD &&
					model.buildHotelType_ == ChipModel.HOTEL_MEETING ) {
					int active = 0;
					for( int i = 0; i < build.visitHuman_.Length; i++ ) {
						if( build.visitHuman_[ i ] != null )
							active++;
					}
					if( 2 <= active )
						SetFukidashi( 119, 20 );
				}

				// The guest tally is per age and gender. Lockers count only visitors storing a bag
				// who also hold a locker chip.
				if( build.guestNum_ != null ) {
					bool work = true;
					if( model.type_ == ChipModel.TYPE_HOTEL_BUILD &&
						model.buildHotelType_ == ChipModel.HOTEL_LOCKER ) {
						work = kairo.unity.util.BitUtil.Check( script[ 7 ], LOCKER_BAG_IN ) && GetLockerChip() != null;
					}
					if( work ) {
						data.Customer cus = GetModel();
						build.guestNum_[ cus.age_ ][ cus.gender_ ]++;
					}
				}
				ScriptObjectBase.apdat_.player_.AddContractSponsorBuildVisit( model );

				// Fields 4–5 record where the customer entered; if `AddBuildInMove` queued a path,
				// its first point is used instead. Phase 4 walks back there.
				script[ 4 ] = (int)this.x_;
				script[ 5 ] = (int)this.y_;

				int[] pos = build.GetVisitPos( this.visitBuildIndex_ );
				build.AddBuildInMove( this, script[ 4 ], script[ 5 ], pos[ 0 ], pos[ 1 ] );
				int[] moveStartPos = GetSubScriptFirstPos( 0 );
				if( moveStartPos != null ) {
					script[ 4 ] = moveStartPos[ 0 ];
					script[ 5 ] = moveStartPos[ 1 ];
				}

				// `buildEndPos_` keeps the outside position, which phase 4 adds as the last leg
				// for every building but the locker.
				if( buildEndPos_ == null ) {
					buildEndPos_ = new int[ 2 ];
				}
				buildEndPos_[ 0 ] = (int)this.x_;
				buildEndPos_[ 1 ] = (int)this.y_;

				script[ 1 ] = 1;
				continue;
			}
			else
			if( script[ 1 ] == 1 ) {	//利用位置まで移動
				// Phase 1 walks in. On arrival the customer faces the spot's direction, and field
				// 3 and the frame reset.
				int subRet = SubScript();
				if( subRet == SUB_SCRIPT_END ) {
					this.dir_ = build.GetVisitDir( this.visitBuildIndex_ );
					this.frame_ = 0;
					script[ 3 ] = 0;
					script[ 1 ] = 2;
					continue;
				}
				else
				if( subRet == SUB_SCRIPT_RETURN ) {
					return true;
				}
				else
				if( subRet == SUB_SCRIPT_CONTINUE ) {
					continue;
				}
			}
			else
			if( script[ 1 ] == 2 ) {//利用
				// Buildings that need a room (front desk, ticket, rental, locker) are handled
				// here. `isEnd` moves to phase 4.
				if( model.IsRequiredRoomType() ) { //部屋が必要なタイプかどうか
					bool isEnd = false;

					if( model.buildHotelType_ == ChipModel.HOTEL_FRONT ) {	//宿泊受付
						// The front desk uses clerk 0 for spot 0 and clerk 2 otherwise. Spot 0
						// handles check-in or locker rental; other spots handle checkout.
						Building.Clerk clerk = build.clerks_[ ( visitBuildIndex_ == 0 ) ? 0 : 2 ];
						script[ 2 ] ++;
						// `work` is the tick count divided by 10: ticks 1–9 give 0, 10–19 give 1,
						// and 20 onward give 2.
						int work = script[ 2 ] / 10;
						if( visitBuildIndex_ == 0 ) {
							if( lodging_ ) {
								// A full hotel is checked only on the first tick. Field 6 counts
								// retries, with balloon 120 at 500 and a trip home past
								// `CONGESTION_COUNT`. Resetting field 2 makes the next call retry
								// from tick 1.
								if( ScriptObjectBase.apdat_.player_.BedRoomNoVacancy() && work == 0 && script[2] == 1 ) {
									script[ 6 ]++;
									if( script[ 6 ] == 500 ) {
										SetFukidashi( 120, 20 );
									}
									if( CONGESTION_COUNT < script[ 6 ] ) {
										this.SetFukidashi( 121, 20 );
										this.ForceGoHome( GO_HOME_TYPE_CONGESTION );
										return true;
									}

									script[ 2 ] = 0;
									break;
								}
								else
								if( work == 0 ) {
									clerk.seb_ = 2;
									clerk.frame_ = 0;
									clerk.passType_ = 1;
									//作業開始
									this.overwriteSeb_ = 6 + dir_;
									this.frame_ = 0;
									// The room is chosen once, on the first tick. Candidates are
									// rooms with at least one empty spot, and none resets the tick
									// count to retry.
									if( script[ 2 ] == 1 ) {
										//空室のある部屋を集める
										List< Building > rooms = new List< Building >();
										for( int i = 0; i < map_.hotelBuildTypes_[ ChipModel.HOTEL_ROOM ].Count; i++ ) {
											var lb = map_.hotelBuildTypes_[ ChipModel.HOTEL_ROOM ][ i ];
											if( 0 < lb.GetVisitEmptyNum() ) {
												rooms.Add( lb );
											}
										}

										if( rooms.Count <= 0 ) {
											script[ 2 ] = 0;
											break;
										}

										int[] table = ext.util.Lib.GetRandTable( rooms.Count );
										Building moveNext = null;
										var res = GetModel();
										// Rooms are tried in a random order for up to 100 rounds.
										// A room is taken when `Random(101)` falls below its
										// interest for this customer's age and gender; otherwise
										// the first room in the order is used.
										for( int i = 0; i < table.Length * 100; i++ ) {
											Building room = rooms[ table[ i % rooms.Count ] ];
											int interest = room.interest_[ res.age_ ][ res.gender_ ];

											if( ext.util.Lib.Random( 101 ) < interest ) {
												moveNext = room;
												break;
											}
										}

										if( moveNext == null ) {
											moveNext = rooms[ table[ 0 ] ];
										}

										// Any earlier room is cleared before the new one is
										// recorded, and then a random free bed is claimed for this
										// customer.
										ClearBedRoom();
										SetRoomInfo( moveNext.GetModel().id_, moveNext.parent_.ax_, moveNext.parent_.ay_ );

										//空いているベッドをランダムで選ぶ
										table = ext.util.Lib.GetRandTable( moveNext.visitHuman_.Length );
										for( int i = 0; i < table.Length; i++ ) {
											int rand = table[ i ];
											if( moveNext.visitHuman_[ rand ] == null ) {
												roomBedIndex_ = rand;
												moveNext.visitHuman_[ rand ] = this;
												break;
											}
										}

										int[] fixPoint = moveNext.parent_.GetCellCenter();
										ScriptObjectBase.apdat_.AddEffect( fixPoint[ 0 ], fixPoint[ 1 ] - 10, 9 );

										// `reserve_` is cleared once the room is assigned.
										reserve_ = false;
									}
								}
								else if( work == 1 ) {
									// At `work` 1 the clerk plays the hand-over animation.
									clerk.passType_ = 0;
									clerk.passIndex_ = 0;
									clerk.seb_ = 4;
									clerk.frame_ = 0;
								}
								else {
									//部屋に向かう
									GoBedRoom( roomAx_, roomAy_, roomID_, 0);
									
									// At `work` 2 the customer heads to the room and the desk
									// visit ends.
									clerk.seb_ = 0;
									clerk.frame_ = 0;
									isEnd = true;
								}
							}
							else {
								// Non-lodging customers rent a locker instead. This step repeats
								// each tick until it succeeds, with the same congestion count and
								// trip home as check-in.
								if( work == 0 ) {
									script[ 6 ]++;
									if( script[ 6 ] == 500 ) {
										SetFukidashi( 120, 20 );
									}
									if( CONGESTION_COUNT < script[ 6 ] ) {
										this.SetFukidashi( 121, 20 );
										this.ForceGoHome( GO_HOME_TYPE_CONGESTION );
										return true;
									}
									if( ScriptObjectBase.apdat_.player_.LockerNoVacancy() ) {
										script[ 2 ] = 0;
										break;
									}

									//空きロッカーがあるかチェック
									List< Building > rooms = new List< Building >();

									// Only locker buildings with a free slot are candidates. The
									// choice uses the same interest draw as rooms.
									for( int i = 0; i < map_.hotelBuildTypes_[ ChipModel.HOTEL_LOCKER ].Count; i++ ) {
										var lb = map_.hotelBuildTypes_[ ChipModel.HOTEL_LOCKER ][ i ];
										if( 0 < lb.GetLockerEmptyNum() ) {
											rooms.Add( lb );
										}
									}

									if( rooms.Count <= 0 ) {
										script[ 2 ] = 0;
										break;	//だめだった
									}

									int[] table = ext.util.Lib.GetRandTable( rooms.Count );
									Building moveNext = null;
									var res = GetModel();
									for( int i = 0; i < table.Length * 100; i++ ) {
										Building room = rooms[ table[ i % rooms.Count ] ];
										int interest = room.interest_[ res.age_ ][ res.gender_ ];

										if( ext.util.Lib.Random( 101 ) < interest ) {
											moveNext = room;
											break;
										}
									}

									if( moveNext == null ) {
										moveNext = rooms[ table[ 0 ] ];
									}

									ClearBedRoom();
									SetRoomInfo( moveNext.GetModel().id_, moveNext.parent_.ax_, moveNext.parent_.ay_ );

									List< HumanCustomer > equipChanges = new List< HumanCustomer >();
									for( int i = 0; i < ScriptObjectBase.apdat_.humans_[ 0 ].Size(); i++ ) {
										HumanCustomer mt = ( HumanCustomer )ScriptObjectBase.apdat_.humans_[ 0 ].ElementAt( i );
										if( mt == this ) continue;

										if( mt.GetLockerChip() == GetLockerChip() ) {
											equipChanges.Add( mt );
										}
									}

									//空いているロッカーをランダムで予約
									table = ext.util.Lib.GetRandTable( moveNext.locker_.Count );
									// A random free slot (`[1]` equal to 1) is reserved by setting
									// it to 0, and the slot index is stored in `roomBedIndex_`.
									for( int i = 0; i < table.Length; i++ ) {
										int tableIndex = table[ i ];
										if( moveNext.locker_[ tableIndex ][ 1 ] == 1 ) {
											moveNext.locker_[ tableIndex ][ 1 ] = 0;
											roomBedIndex_ = tableIndex;
											break;
										}
									}	

									// Adding 10 jumps straight to `work` 1, so a successful rental
									// needs no waiting ticks.
									script[ 2 ] += 10;
								}
								else
								if( work == 1 ) {
									clerk.passType_ = 0;
									clerk.passIndex_ = 0;
									clerk.seb_ = 4;
									clerk.frame_ = 0;
								}
								else {
									// After renting: in winter the customer prepares to ski if
									// `CheckPlaySki` allows. Otherwise, with a locker, a
									// `Random(101)` below 25 skis, and any other roll stores the
									// bag, with a further roll below 50 adding the rucksack and a
									// hiking wait.
									if( ScriptObjectBase.apdat_.IsWinter() ) { //冬なら滑走
										if( CheckPlaySki() ) {
											AddCommandPlaySkiPreparation();
										}
									}
									else {
										MapChip lr = GetLockerChip();
										if( lr != null ) {
											int rand = ext.util.Lib.Random( 101 );
											if( rand < 25 ) {
												if( CheckPlaySki() ) {
													AddCommandPlaySkiPreparation();
												}
											}
											else {
												int param = LOCKER_BAG_IN;
												if( ext.util.Lib.Random( 101 ) < 50 ) {
													hikingCount_ = 1;
													param |= LOCKER_RUCK_EQUIP;
												}
												GoLocker( lr, param );
												if( ( param & LOCKER_RUCK_EQUIP ) != 0 ) {
													AddCommandGoHikingWait();
												}
											}
										}
									}

									clerk.seb_ = 0;
									clerk.frame_ = 0;
									isEnd = true;
								}
							}

						}
						else {
							// Checkout clears the room on the first tick, plays the clerk
							// animation, and then applies the interest saved at check-in.
							if( work == 0 ) {
								if( script[ 2 ] == 1 ) {
									ClearBedRoom();
								}
								clerk.seb_ = 2;
								clerk.frame_ = 0;
								clerk.passType_ = 1;
								//作業開始
								this.overwriteSeb_ = 6 + dir_;
								this.frame_ = 0;
							}
							else if( work == 1 ) {
								clerk.passType_ = 0;
								clerk.passIndex_ = 0;
								clerk.seb_ = 4;
								clerk.frame_ = 0;
							}
							else {
								clerk.seb_ = 0;
								clerk.frame_ = 0;
								isEnd = true;
								InsertCommandAddInterest( -1, this.bedRoomInterest_ );
							}
						}
					}
					else if( model.buildHotelType_ == 1 ) {	//リフト券売り場
						// The ticket building loops the buying animation. The frame whose sprite
						// value is -99 grants the ticket and charges the fee, and the visit ends
						// when the frame wraps back to 0.
						this.overwriteSeb_ = ( build.reverse_ ? 4 : 5 );
						script[ 2 ] = ( script[ 2 ] + 1 ) % ScriptObjectBase.apdat_.resBody_.seb[ this.overwriteSeb_ ].GetMaxFrame();
						this.frame_ = script[ 2 ];
						if( ScriptObjectBase.apdat_.resBody_.seb[ this.overwriteSeb_ ].GetSprite( this.frame_, 0 )[ 1 ] == -99 ) {
							this.ticket_ = true;
							int fee = build.GetVisitFee( -1 );
							UseMoney( fee, true );	//金の減算
							build.SetSaleInfo( -1, fee );
						}
						isEnd = frame_ == 0;
					}
					else if( model.buildHotelType_ == 2 ) {	//スキー用品レンタル
						// Rental has the same 10-tick clerk steps as the desk. On the first tick
						// it picks a random pattern and rents the set.
						Building.Clerk clerk = build.clerks_[ 0 ];
						script[ 2 ] ++;
						int work = script[ 2 ] / 10;
						if( work == 0 ) {
							clerk.seb_ = 2;
							clerk.frame_ = 0;
							clerk.passType_ = 2;
							if( script[ 2 ] == 1 ) {
								//模様をランダムで決める処理
								clerk.passIndex_ = ext.util.Lib.Random( ScriptObjectBase.apdat_.resGame_.seb[ 27 ].GetMaxFrame() );

								//レンタルスキー用具一式
								int price = RentalEquip();
								// A negative rental price sends the customer home and resets the
								// clerk before returning.
								if( price < 0 ) {
									ForceGoHome( GO_HOME_TYPE_NORMAL );
									clerk.seb_ = 0;
									clerk.frame_ = 0;
									return true;
								}

								UseMoney( price, true );	//金の減算
								build.SetSaleInfo( -1, price );	//売上アップ
							}
							this.overwriteSeb_ = 6 + dir_;
							this.frame_ = 0;
						}
						else
						if( work == 1 ) {
							clerk.passType_ = 0;
							clerk.passIndex_ = 0;
							clerk.seb_ = 4;
							clerk.frame_ = 0;
						}
						else {
							clerk.seb_ = 0;
							clerk.frame_ = 0;

							isEnd = true;
						}
					}
					else if( model.buildHotelType_ == ChipModel.HOTEL_LOCKER ) {	//ロッカー
						// Locker sub-steps in field 8: 0 store bag, 1 undress, 2 dress, 3 take
						// bag, 4 drop rucksack, 5 take rucksack. Each step runs only if its flag
						// is set in field 7; otherwise it is skipped in one tick.
						MapChip lr = GetLockerChip();
						int old = script[ 8 ];

						if( script[ 8 ] == 0 ) {
							//荷物を預ける
							if( kairo.unity.util.BitUtil.Check( script[ 7 ], LOCKER_BAG_IN ) && lr != null ) {
								var parentBuild = (Building)( lr.building_ );
								var setBuilds = parentBuild.GetModel();
								// Slot fields: `[0]` holds the bag id or -1, `[1]` is 1 when the
								// slot is free, and `[2]` is set to 2 during use and 0 afterwards.
								if( ext.util.Lib.CheckLength( parentBuild.locker_, this.roomBedIndex_ ) ) {
									int dir = ( setBuilds.lockerPoint_[ ChipModel.ConvDir( parentBuild.dir_ ) ][ this.roomBedIndex_ ] )[ 4 ];
									int seb = ( dir == 0 ) ? 20 : 21;
									this.overwriteSeb_ = seb;
									// The store animation loops once. When it wraps to 0, the fee
									// is charged and `bag_` moves into the slot.
									script[ 2 ] = ( script[ 2 ] + 1 ) % ScriptObjectBase.apdat_.resBody_.seb[ this.overwriteSeb_ ].GetMaxFrame();
									this.frame_ = script[ 2 ];

									parentBuild.locker_[ this.roomBedIndex_ ][ 2 ] = 2;	//開いている

									if( script[ 2 ] == 0 ) {
										UseMoney( build.GetVisitFee( -1 ), true );	//金の減算
										build.SetSaleInfo( -1, 0 );	//売上アップ
										script[ 8 ]++;
										parentBuild.locker_[ this.roomBedIndex_ ][ 2 ] = 0;
										parentBuild.locker_[ this.roomBedIndex_ ][ 0 ] = bag_;
										bag_ = -1;
									}
								}
								else {
									script[ 8 ] += 1;
								}
							}
							else {
								script[ 8 ] += 1;
							}
						}
						else
						if( script[ 8 ] == 1 ) {
							//着替え（脱ぐ）
							if( kairo.unity.util.BitUtil.Check( script[ 7 ], LOCKER_DRESS ) && wearEquip_ == 1 ) {
								// Dressing spins the customer: the tick count rises each call and
								// the direction turns every second tick. With four directions it
								// finishes at tick 8, after four turns.
								script[ 2 ]++;
								if( script[ 2 ] % 2 == 0 ) {
									dir_ = ( dir_ + 1 ) % ext.util.Lib.DIR_LIST.Length;
									if( ext.util.Lib.DIR_LIST.Length - 1 < script[ 2 ] / 2 ) {
										wearEquip_ = 0;
										script[ 8 ] += 1;
									}
								}
							}
							else {
								script[ 8 ] += 1;
							}
						}
						else
						if( script[ 8 ] == 2 ) {
							//着替え（着る）
							if( kairo.unity.util.BitUtil.Check( script[ 7 ], LOCKER_TAKE_OFF ) && wearEquip_ == 0 ) {
								script[ 2 ]++;
								if( script[ 2 ] % 2 == 0 ) {
									dir_ = ( dir_ + 1 ) % ext.util.Lib.DIR_LIST.Length;
									if( ext.util.Lib.DIR_LIST.Length - 1 < script[ 2 ] / 2 ) {
										wearEquip_ = 1;
										script[ 8 ] += 1;
									}
								}
							}
							else {
								script[ 8 ] += 1;
							}
						}
						else
						if( script[ 8 ] == 3 ) {
							//荷物を取り出す
							if( kairo.unity.util.BitUtil.Check( script[ 7 ], LOCKER_BAG_OUT ) && lr != null ) {
								var parentBuild = (Building)( lr.building_ );

								var setBuilds = parentBuild.GetModel();

								// Taking the bag frees the slot and returns the bag to the
								// customer. When the animation wraps, `ClearBedRoom` drops the
								// slot assignment.
								if( ext.util.Lib.CheckLength( parentBuild.locker_, this.roomBedIndex_ ) ) {
									parentBuild.locker_[ this.roomBedIndex_ ][ 2 ] = 2;

									if( parentBuild.locker_[ this.roomBedIndex_ ][ 0 ] != -1 ) {
										bag_ = parentBuild.locker_[ this.roomBedIndex_ ][ 0 ];
										parentBuild.locker_[ this.roomBedIndex_ ][ 0 ] = -1;
										parentBuild.locker_[ this.roomBedIndex_ ][ 1 ] = 1;
										parentBuild.locker_[ this.roomBedIndex_ ][ 2 ] = 0;
									}

									var dir = ( setBuilds.lockerPoint_[ ChipModel.ConvDir( parentBuild.dir_ ) ][ this.roomBedIndex_ ] )[ 4 ];
									int seb = ( dir == 0 ) ? 22 : 23;
									this.overwriteSeb_ = seb;
									script[ 2 ] = ( script[ 2 ] + 1 ) % ScriptObjectBase.apdat_.resBody_.seb[ this.overwriteSeb_ ].GetMaxFrame();
									this.frame_ = script[ 2 ];

									if( script[ 2 ] == 0 ) {
										ClearBedRoom();
										script[ 8 ] += 1;
									}
								}
								else {
									script[ 8 ] += 1;
								}
							}
							else {
								script[ 8 ] += 1;
							}
						}
						else
						if( script[ 8 ] == 4 ) {
							//リュックをおろす
							if( kairo.unity.util.BitUtil.Check( script[ 7 ], LOCKER_RUCK_EQUIP ) && this.equipRuck_ == 1 ) {
								script[ 2 ]++;
								if( script[ 2 ] % 2 == 0 ) {
									dir_ = ( dir_ + 1 ) % ext.util.Lib.DIR_LIST.Length;
									if( ext.util.Lib.DIR_LIST.Length - 1 < script[ 2 ] / 2 ) {
										equipRuck_ = 0;
										script[ 8 ] += 1;
									}
								}
							}
							else {
								script[ 8 ] += 1;
							}
						}
						else
						if( script[ 8 ] == 5 ) {
							//リュックを背負う
							if(	kairo.unity.util.BitUtil.Check( script[ 7 ], LOCKER_RUCK_OUT ) && this.equipRuck_ == 0 ) {
								script[ 2 ]++;
								if( script[ 2 ] % 2 == 0 ) {
									dir_ = ( dir_ + 1 ) % ext.util.Lib.DIR_LIST.Length;
									if( ext.util.Lib.DIR_LIST.Length - 1 < script[ 2 ] / 2 ) {
										equipRuck_ = 1;
										script[ 8 ] += 1;
									}
								}
							}
							else {
								script[ 8 ] += 1;
							}
						}
						else {
							isEnd = true;
						}
						// Each sub-step starts its tick count from 0.
						if( old != script[ 8 ] ) {
							script[ 2 ] = 0;
						}
					}
					// The phase 4 exit runs in the same call.
					if( isEnd ) {
						script[ 1 ] = 4;
						continue;
					}
				}
				else if( model.type_ == ChipModel.TYPE_HOTEL_BUILD ) {
					if( model.IsEste() ) {
						Building.EsteBed bed = build.esteBed_[ 0 ];
						Building.Clerk clerk = build.clerks_[ 0 ];

						// Este sub-steps: 0 bind the bed and show the customer, 1 one clerk loop
						// with a balloon halfway, charged on wrap, 2 wait 20 ticks and then queue
						// interest and charm experience, 3 hide and free the bed.
						if( script[ 8 ] == 0 ) {
							bed.customerID_ = this.GetModel().id_; //客をセットする
							clerk.seb_ = 0;
							clerk.frame_ = 0;

							this.hide_ = 0;
							script[ 8 ] = 1;
							continue;
						}
						else
						if( script[ 8 ] == 1 ) {
							clerk.seb_ = 20;
							int max = ScriptObjectBase.apdat_.resClerk_.seb[ clerk.seb_ ].GetMaxFrame();
							if( clerk.frame_ == max / 2 - 1 ) {
								this.SetFukidashiRnd( model.moveBalloon_, 50 );
							}

							clerk.frame_ = ( clerk.frame_ + 1 ) % max;
							if( clerk.frame_ == 0 ) {
								UseMoney( build.GetVisitFee( -1 ), true );	//金の減算
								build.SetSaleInfo( -1, 0 );	//売上アップ
								clerk.seb_ = 0;
								clerk.frame_ = 0;
								script[ 8 ] = 2;
								continue;
							}
						}
						else
						if( script[ 8 ] == 2 ) {
							script[ 2 ]++;
							if( 20 < script[ 2 ] ) {
								//経験値を入手
								InsertCommandAddInterest( -1, build.GetInterest( this ) );
								int exps = build.GetCharmExp( this );
								if( 0 < exps ) {
									InsertCommandGetExp( 2, exps, -1 );	//charm
								}
								script[ 8 ] = 3;
							}
						}
						else
						if( script[ 8 ] == 3 ) {
							this.hide_ =  1;
							clerk.seb_ = 0;
							clerk.frame_ = 0;
							bed.customerID_ = -1;
							script[ 1 ] = 4;
						}
					}
					else if( model.IsShootingRoom() ) {
						//射撃施設
						int seb = build.GetVisitSeb( visitBuildIndex_ );
						// Shooting sub-steps: 0 reset gun and target, 1 raise target, 2 raise gun,
						// 3 shoot for 10 ticks, 4 drop target, 5 pay after 20 ticks, 6 reset after
						// 20 more.
						int max = build.GetVisitSebMaxFrame( visitBuildIndex_ );
						Building.Shooting gun = build.shooting_[ 0 ];
						Building.Shooting target = build.shooting_[ 1 ];

						if( script[ 8 ] == 0 ) {
							gun.Reset();
							target.Reset();
							dir_ = ( build.reverse_ ) ? 2 : 1;
							script[ 8 ] = 1;
							continue;
						}
						else
						if( script[ 8 ] == 1 ) {
							target.seb_ = 308;
							int sebMax = ScriptObjectBase.apdat_.resChip_.seb[ target.seb_ ].GetMaxFrame();
							target.frame_++;
							target.balloon_ = 198;
							if( sebMax - 1 < target.frame_ ) {
								target.frame_ = sebMax - 1;

								target.balloon_ = -1;
								script[ 8 ] = 2;	//開始
							}
						}
						else
						if( script[ 8 ] == 2 ) {
							gun.seb_ = 302;
							int sebMax = ScriptObjectBase.apdat_.resChip_.seb[ gun.seb_ ].GetMaxFrame();
							gun.frame_++;
							if( sebMax - 1 < gun.frame_ ) {
								gun.seb_ = 304;	//打ち中に
								gun.frame_ = ext.util.Lib.Random( ScriptObjectBase.apdat_.resChip_.seb[ gun.seb_ ].GetMaxFrame() );
								this.overwriteSeb_ = seb;
								this.frame_ = 0;
								this.SetFukidashiRnd( model.moveBalloon_, 50 );

								script[ 3 ] = 0;
								script[ 8 ] = 3;	//シューティング中
								continue;
							}
						}
						else
						if( script[ 8 ] == 3 ) {
							this.overwriteSeb_ = seb;
							this.frame_ = 0;

							script[ 3 ]++;
							if( 10 < script[ 3 ] ) {
								script[ 3 ] = 0;
								target.seb_ = 310;
								target.frame_ = 0;
								target.balloon_ = 199;
								script[ 8 ] = 4;	//終了

								// Ending shooting returns at once rather than running the next
								// sub-step in this call.
								return true;
							}
						}
						else
						if( script[ 8 ] == 4 ) {
							this.overwriteSeb_ = seb;
							this.frame_ = 0;

							target.seb_ = 310;
							int sebMax = ScriptObjectBase.apdat_.resChip_.seb[ target.seb_ ].GetMaxFrame();
							target.frame_++;
							if( sebMax - 1 < target.frame_ ) {
								target.balloon_ = -1;
								target.frame_ = sebMax - 1;
								script[ 8 ] = 5;	//終了
							}
						}
						else
						if( script[ 8 ] == 5 ) {
							this.overwriteSeb_ = seb;
							this.frame_ = 0;

							script[ 3 ]++;
							if( 20 < script[ 3 ] ) {
								script[ 3 ] = 0;
								UseMoney( build.GetVisitFee( -1 ), true );	//金の減算
								build.SetSaleInfo( -1, 0 );	//売上アップ
								script[ 8 ] = 6;	//終了
							}
						}
						else
						if( script[ 8 ] == 6 ) {
							script[ 3 ]++;
							if( 20 < script[ 3 ] ) {
								script[ 3 ] = 0;
								gun.Reset();
								target.Reset();
								script[ 1 ] = 4;	//滞在終了

								InsertCommandAddInterest( -1, build.GetInterest( this ) );
								continue;
							}
						}
					}
					else if( model.buildHotelType_ == ChipModel.HOTEL_ARCADE ) {
						//アーケードゲームコーナー
						int seb = build.GetVisitSeb( visitBuildIndex_ );
						int max = build.GetVisitSebMaxFrame( visitBuildIndex_ );

						// The arcade loops the play animation `moveNum_` times, or waits 20 ticks
						// when there is no sheet. It then refills `money_` to the maximum without
						// charging a fee.
						if( script[ 8 ] == 0 ) {
							if( seb != -1 ) {
								if( script[ 3 ] == 0 &&
									this.frame_ == 0 )
									this.SetFukidashiRnd( model.moveBalloon_, 50 );
								this.overwriteSeb_ = seb;
								this.frame_ = ( this.frame_ + 1 ) % max;

								if( frame_ == 0 ) {
									script[ 3 ]++;
									if( model.moveNum_ <= script[ 3 ] ) {
										this.money_ = this.GetMoneyMax();
										script[ 2 ] = 0;
										script[ 3 ] = 0;
										script[ 1 ] = 4;
									}
								}
							}
							else {
								script[ 3 ]++;
								if( 20 < script[ 3 ] ) {
									this.money_ = this.GetMoneyMax();
									script[ 2 ] = 0;
									script[ 3 ] = 0;
									script[ 1 ] = 4;
								}
							}
						}
					}
					else if( model.buildHotelType_ == ChipModel.HOTEL_WAITING ) {
						// The waiting room only loops its animation and has no exit in this
						// method.
						int seb = build.GetVisitSeb( visitBuildIndex_ );
						int max = build.GetVisitSebMaxFrame( visitBuildIndex_ );

						if( seb != -1 ) {
							this.overwriteSeb_ = seb;
							this.frame_ = ( this.frame_ + 1 ) % max;
						}
					}
					else if( model.buildHotelType_ == ChipModel.HOTEL_MEETING ) {
						//集合して出発
						int seb = build.GetVisitSeb( visitBuildIndex_ );
						int max = build.GetVisitSebMaxFrame( visitBuildIndex_ );
						if( seb != -1 ) {
							this.overwriteSeb_ = seb;
							this.frame_ = ( this.frame_ + 1 ) % max;
						}

						// The group leaves only when every slot is filled and each occupant's head
						// command is a building visit in phase 2. With at least two present, field
						// 9 counts ticks and forces departure after 2000.
						bool sakura = true;
						int acrobat = 0;

						for( int i = 0; i < build.visitHuman_.Length; i++ ) {
							HumanCustomer vh = build.visitHuman_[ i ];
							if( vh == null ) {
								sakura = false;
							}
							else {
								int[] fs = vh.GetFirstScript();
								if( fs == null || fs[ 0 ] != SCR_VISIT_BUILD ) {
									sakura = false;
								}
								else
								if( fs[ 1 ] != 2 ) {
									sakura = false;
								}
								else {
									acrobat++;
								}
							}
						}

						if( 2 <= acrobat ) {
							script[ 9 ] ++;
							if( 2000 < script[ 9 ] ) {
								sakura = true;
							}
						}

						// Until the group is ready, each member waits here.
						if( !sakura ) {
							return true;
						}
						else {
							List<HumanCustomer> humans = new List<HumanCustomer>();
							for( int i = 0; i < build.visitHuman_.Length; i++ ) {
								HumanCustomer vh = build.visitHuman_[ i ];
								if( vh != null ) {
									humans.Add( vh );
								}
							}
						
							// Skiing needs winter and rental gear for every member; otherwise the
							// group goes hiking.
							bool getEquip = true;
							for( int i = 0; i < humans.Count; i++ ) {
								if( !humans[ i ].IsEquipRental() ||
									!ScriptObjectBase.apdat_.IsWinter() ) {
									getEquip = false;
								}
							}

							if( getEquip ) {
								//着替えて滑走に出発
								int slvs = 0;
								for( int i = 0; i < humans.Count; i++ ) {
									HumanCustomer hu = humans[ i ];
									slvs += hu.GetClassLevel();
								}
								// The lift level is the group's average class level, using integer
								// division.
								slvs /= humans.Count;

								// Each member's script is cleared and refilled with waits,
								// dressing and a balloon. Each member waits 10 ticks longer per
								// position in the list, so departures are staggered.
								for( int i = 0; i < humans.Count; i++ ) {
									HumanCustomer hu = humans[ i ];
									hu.ClearScript();
									if( i == 0 )
										this.SetFukidashi( 131, 20 );
									hu.AddCommandWait( 20 );
									hu.AddCommandEquipDress();
									if( i != 0 )
										hu.AddCommandFukidashi( BalloonData.START_SKI, 20 );
									hu.AddCommandWait( 20 );
									hu.AddCommandWait( 20 + i * 10 );
								}

								// Only this customer chooses lifts. The others copy its
								// `liftInfo_` and head to the same lift.
								GoLifts( slvs );

								for( int i = 0; i < humans.Count; i++ ) {
									HumanCustomer hu = humans[ i ];
									if( hu == this ) continue;
									hu.ClearLiftState();
									for( int k = 0; k < liftInfo_.Count; k++ ) {
										hu.liftInfo_.Add( new LiftInfo( liftInfo_[ k ] ) );
									}
									hu.HeadForLift();
								}
							}
							else {
								//リュックを背負って登山に出発
								for( int i = 0; i < humans.Count; i++ ) {
									HumanCustomer hu = humans[ i ];
									if( hu != this )
										hu.ClearScript();

									if( hu == this )
										hu.AddCommandFukidashi( 131, 20 );
									hu.AddCommandWait( 20 );
									hu.AddCommandEquipRuck();
									if( hu != this )
										hu.AddCommandFukidashi( 134, 20 );
									hu.AddCommandWait( 20 );
									hu.AddCommandWait( 20 + i * 10 );
									hu.ClearHiking();
								}

								// All hikers share one random target, routed through the nearest
								// entrance first. With no target, none is assigned.
								var hikingPos = this.HikingPos();
								MapChip hikingChip = ( 0 < hikingPos.Count ) ? ext.util.Lib.Random( hikingPos ) : null;
								int[] toPos = map_.GetNearEntrance( this.x_, this.y_, true );//入口に行く
								for( int i = 0; hikingChip != null && i < humans.Count; i++ ) {
									HumanCustomer hu = humans[ i ];

									hu.hikingAx_ = hikingChip.ax_;
									hu.hikingAy_ = hikingChip.ay_;
									if( hikingChip.building_ != null ) {
										hu.hikingDevelop_ = 1;
										hu.hikingModelID_ = hikingChip.building_.GetModel().id_;
									}
									else {
										hu.hikingDevelop_ = 0;
										hu.hikingModelID_ = hikingChip.develop_[ 0 ];
									}
									hu.AddCommandMoveRoute( toPos );
									int[] toCenter = map_.GetCellCenter( hu.hikingAx_, hu.hikingAy_ );
									hu.AddCommandMoveRoute( toCenter[ 0 ], toCenter[ 1 ] + 4 );
									hu.AddCommandLetsHiking();
								}
							}
						
							for( int i = 0; i < humans.Count; i++ ) {
								HumanCustomer hu = humans[ i ];
								hu.ClearVisitBuild();
							}
						
							// Every member leaves the building before this command is removed.
							script_.RemoveElementAt( 0 );
							continue;
						}
					}
					else if( model.buildHotelType_ == ChipModel.HOTEL_SHOP ) {
						//売店
						Building.Clerk clerk = ( build.clerks_ != null && 0 < build.clerks_.Count ) ?
												build.clerks_[ 0 ] : null;
						// Shop sub-steps: 0 choose goods, 1 balloon pause of 20 ticks, 2 pay and
						// leave after 20 ticks.
						if( script[ 8 ] == 0 ) {
							List< int[] > all = build.GetShopItem();
							if( all.Count <= 0 ) {
								BuildMoveCancel();
								return true;
							}

							this.goods_ = new List<int>();
							int count = 1;
							int mul = 1;
							// `mul` starts at 1 and rises by one for each `SHOP_BUY_RATE`
							// threshold the customer's parameter 2 reaches. With three thresholds
							// met, `mul` is 4 and the count comes from `GetRand(3, 4)`.
							int rateValue = GetParam( 2 );
							for( int i = 0; i < data.Customer.SHOP_BUY_RATE.Length; i++ ) {
								if( data.Customer.SHOP_BUY_RATE[ i ] <= rateValue ) {
									mul++;
								}
							}


							if( 2 < mul ) {
								count = ext.util.Lib.GetRand( mul - 1, mul );
							}
							
							int rest = money_;
							for( int i = 0; i < count; i++ ) {
								if( all.Count <= 0 )
									break;

								int rand = ext.util.Lib.Random( all.Count );
								int itemID = all[ rand ][ 0 ];
								int itemCount = all[ rand ][ 1 ];

								int fee = build.GetVisitFee( itemID );

								// The first item is always taken, even if it costs more than the
								// customer has. After that, buying stops at the first item that
								// does not fit in the remaining money.
								if( this.goods_.Count <= 0 || fee <= rest ) {
									this.goods_.Add( itemID );
									rest -= fee;
									all[ rand ][ 1 ] --;
									if( all[ rand ][ 1 ] <= 0 ) {
										all.RemoveAt( rand );
									}
								}
								else {
									break;
								} 
							}

							// Leaving with no goods cancels the visit.
							if( this.goods_.Count <= 0 ) {
								BuildMoveCancel();
								return true;
							}

							int goodsIndex = ext.util.Lib.Random( goods_.Count );
							data.Food food = ScriptObjectBase.apdat_.foodList_[ goods_[ goodsIndex ] ];
							script[ 8 ] = 2;
							// When `Random(101)` is below 50 and the good has start balloons, one
							// is shown and the pause step runs first.
							if( ext.util.Lib.Random( 101 ) < 50 ) {
								if( 0 < food.startBalloon_.Length ) {
									script[ 8 ] = 1;
									this.SetFukidashi( ext.util.Lib.Random( food.startBalloon_ ), 20 );
								}
							}
						}
						else if( script[ 8 ] == 1 ) {
							script[ 2 ]++;
							if( 20 < script[ 2 ] ) {
								script[ 2 ] = 0;
								script[ 8 ] = 2;
							}
						}
						else
						if( script[ 8 ] == 2 ) {
							if( clerk != null ) {
								clerk.seb_ = 2;
								clerk.passType_ = 0;
								clerk.frame_ = 0;
							}
							this.overwriteSeb_ = ( this.dir_ == 3 ) ? 25 : 24;
							this.frame_ = 0;
							script[ 2 ]++;

							// The whole basket is charged on the first tick, and each good is
							// logged as a sale.
							if( script[ 2 ] == 1 ) {
								int price = 0;
								for( int i = 0; i < goods_.Count; i++ )
								{
									price += build.GetVisitFee( goods_[ i ] ); 
									build.SetSaleInfo( goods_[ i ], 0 );
								}
								UseMoney( price, true );	//金の減算
							}

							if( 20 < script[ 2 ] ) {
								if( clerk != null ) {
									clerk.seb_ = 0;
									clerk.passType_ = 0;
									clerk.frame_ = 0;
								}
								script[ 1 ] = 4;
								InsertCommandAddInterest( -1, build.GetInterest( this ) );
							}
						}
					}
					else if( model.buildHotelType_ == ChipModel.HOTEL_RESTAURANT ) {
						//レストラン
						Building.Clerk clerk = ( build.clerks_ != null && 0 < build.clerks_.Count ) ?
												build.clerks_[ 0 ] : null;
						// The customer faces the building's opposite direction for the whole stay.
						this.dir_ = ( build.dir_ + 2 ) % 4;
						if( script[ 8 ] == 0 ) {
							List< int[] > all = build.GetShopItem();
							if( all.Count <= 0 ) {
								BuildMoveCancel();
								return true;
							}

							// At most one drink and one food are chosen. They are eaten from the
							// end of the list, so the food is eaten before the drink.
							this.food_ = new List<int>();

							List< int > breads = new List< int >();
							List< int > drinks = new List< int >();

							for( int i = 0; i < all.Count; i++ ) {
								data.Food food = ScriptObjectBase.apdat_.foodList_[ all[ i ][ 0 ] ];
								if( food.type_ == 0 )
									breads.Add( food.id_ );
								if( food.type_ == 1 )
									drinks.Add( food.id_ );
							}

							if( 0 < drinks.Count )
								food_.Add( ext.util.Lib.Random( drinks ) );

							if( 0 < breads.Count )
								food_.Add( ext.util.Lib.Random( breads ) );

							script[ 8 ] = 1;
						}

						if( script[ 8 ] == 1 ) {
							bool next = false;
							// Clerk model 11 plays an order animation first; other clerks go
							// straight on. Sub-step 5 orders for seats when the building has seat
							// areas, and sub-step 2 serves at the counter otherwise.
							if( clerk != null && clerk.modelID_ == 11 ) {
								clerk.seb_ = 18;
								clerk.passType_ = 0;
								int max = ScriptObjectBase.apdat_.resClerk_.seb[ clerk.seb_ ].GetMaxFrame();
								clerk.frame_ = ( clerk.frame_ + 1 ) % max;
								if( clerk.frame_ == 0 ) {
									next = true;
								}
							}
							else {
								next = true;
							}

							if( next ) {
								script[ 2 ] = 0;
								List< MapChip > areas = build.GetAreaTable();
								if( 0 < areas.Count ) {
									script[ 9 ] = 0;
									script[ 8 ] = 5;
								}
								else {
									script[ 8 ] = 2;
								}
							}
						}
						else if( script[ 8 ] == 2 ) {
							if( clerk != null ) {
								clerk.seb_ = 2;
								clerk.passType_ = 0;
								clerk.frame_ = 0;
							}
							this.overwriteSeb_ = build.GetFoodGetSeb();
							this.frame_ = 0;
							script[ 2 ]++;
							// The last item is served: charged on the first tick, then 10 ticks of
							// pickup.
							data.Food food = ScriptObjectBase.apdat_.foodList_[ food_[ food_.Count - 1 ] ];
							currentFood_ = food;
							if( script[ 2 ] == 1 ) {
								UseMoney( build.GetVisitFee( food.id_ ), true );	//金の減算
								build.SetSaleInfo( food.id_, 0 );
							}

							if( 10 <= script[ 2 ] ) {
								script[ 8 ] = 3;
								script[ 2 ] = 0;
								this.frame_ = 0;
							}
						}
						else
						if( script[ 8 ] == 3 ) {
							if( clerk != null ) {
								clerk.seb_ = 0;
								clerk.passType_ = 0;
								clerk.frame_ = 0;
							}
							data.Food food = ScriptObjectBase.apdat_.foodList_[ food_[ food_.Count - 1 ] ];
							currentFood_ = food;
							// `standupMeal_` 0 uses the food sheet and any other value the drink
							// sheet. The start balloon plays when the frame is 0.
							if( food.standupMeal_ == 0 ) {
								this.overwriteSeb_ = build.GetStandupFoodSeb();
							}
							else {
								this.overwriteSeb_ = build.GetStandupDrinkSeb();
							}

							if( this.frame_ == 0 ) {
								//スタートセリフ
								SetFukidashiRnd( food.startBalloon_, 50 );
							}

							//立食いアニメ
							this.frame_ = ( this.frame_ + 1 ) % ScriptObjectBase.apdat_.resBody_.seb[ this.overwriteSeb_ ].GetMaxFrame();
							// One full loop of the eating animation consumes the item and heals.
							// Then the next item is served, or the stay ends, with an end balloon
							// when `Random(101)` is below 50.
							if( this.frame_ == 0 ) {
								script[ 2 ] = 0;

								//体力回復
								this.FoodHeal( food, build );

								this.overwriteSeb_ = -1;
								food_.RemoveAt( food_.Count - 1 );

								//残りの食事
								if( 0 < food_.Count ) {
									script[ 8 ] = 2;
								}
								else {
									if( ext.util.Lib.Random( 101 ) < 50 &&
										0 < food.endBalloon_.Length ) {
										this.SetFukidashi( ext.util.Lib.Random( food.endBalloon_ ), 20 );
										script[ 8 ] = 4;
									}
									else {
										script[ 1 ] = 4;	//終了命令
										InsertCommandAddInterest( -1, build.GetInterest( this ) );
									}
								}
							}
						}
						else if( script[ 8 ] == 4 ) {
							script[ 2 ]++;
							if( 20 < script[ 2 ] ) {
								script[ 1 ] = 4;	//終了命令
								InsertCommandAddInterest( -1, build.GetInterest( this ) );
							}
						}
						else if( script[ 8 ] == 5 ) {
							//座席で食べる分の注文
							if( script[ 9 ] < food_.Count ) {
								// For seating, each item takes 30 ticks, is charged on tick 1, and
								// shows the clerk working for the first 19 ticks.
								script[ 2 ]++;

								if( script[ 2 ] < 20 ) {
									if( clerk != null ) {
										clerk.seb_ = 2;
										clerk.passType_ = 0;
										clerk.frame_ = 0;
									}
									this.overwriteSeb_ = ( build.dir_ == 1 ) ? 25 : 24;
									this.frame_ = 0;
									data.Food food = ScriptObjectBase.apdat_.foodList_[ food_[ script[ 9 ] ] ];
									currentFood_ = food;
									if( script[ 2 ] == 1 ) {
										UseMoney( build.GetVisitFee( food.id_ ), true );	//金の減算
										currentFood_ = food;
										build.SetSaleInfo( food.id_, 0 );
									}
								}
								else {
									if( clerk != null ) {
										clerk.seb_ = 0;
										clerk.passType_ = 0;
										clerk.frame_ = 0;
									}
									if( 30 < script[ 2 ] ) {
										script[ 2 ] = 0;
										script[ 9 ] ++;	//次の食事へ
									}
								}
							}
							else {
								//座席に移動
								List< MapChip > areas = build.GetAreaTable();
								// After ordering, the customer walks to a random seat area. This
								// visit is closed, and a path back to the entrance plus an
								// interest command are put in front.
								if( 0 < areas.Count ) {
									GoBuild( ext.util.Lib.Random( areas ), -1, 0 );
									ClearVisitBuild();
									script_.RemoveElementAt( 0 );

									build.AddBuildInMove( this, ( int )x_, ( int )y_, script[ 4 ] , script[ 5 ] );
									InsertCommandSubScript();

									overwriteSeb_ = ( build.dir_ == 1 ) ? 25 : 24;
									frame_ = 0;
									InsertCommandAddInterest( overwriteSeb_, build.GetInterest( this ) );

									continue;
								}
								else {
									script[ 1 ] = 4;
								}
							}
						}
					}
					else if( model.buildHotelType_ == ChipModel.HOTEL_TRAMPOLINE ) //トランポリン
					{
						// The trampoline uses the running slot for this visit spot. It loops
						// `moveNum_` times, charges, waits 20 ticks, queues experience of
						// interest×10×charm multiplier, and then heals.
						Building.Running runing = build.running_[ visitBuildIndex_ ];

						if( script[ 8 ] == 0 ) {
							runing.modelID_ = this.GetModel().id_;
							runing.frame_ = 0;
							this.SetFukidashiRnd( model.moveBalloon_, 50 );
							script[ 3 ] = 0;
							script[ 8 ] = 1;
							this.hide_ = 0;
						}
						else
						if( script[ 8 ] == 1 ) {
							int max = runing.GetMaxFrame();
							runing.frame_ = ( runing.frame_ + 1 ) % max;
							if( runing.frame_ == 0 ) {
								script[ 3 ]++;
								if( model.moveNum_ <= script[ 3 ] ) {
									UseMoney( build.GetVisitFee( -1 ), true );	//金の減算
									build.SetSaleInfo( -1, 0 );	//売上アップ
									script[ 2 ] = 0;
									script[ 8 ] = 2;
								}
							}
						}
						else if( script[ 8 ] == 2 ) {
							script[ 2 ] ++;
							if( 20 < script[ 2 ] ) {
								script[ 8 ] = 3;
								InsertCommandGetExp( 0, (int)(build.GetInterest( this ) * 10 * GetCharmExpMul() ), -1 );
								continue;
							}
						}
						else if( script[ 8 ] == 3 ) {
							this.hide_ = 1;
							runing.modelID_ = -1;
							BuildHeal( build );
							script[ 1 ] = 4;
						}
					}
					else if( model.IsShopBuild() ) {
						// Other shops loop their animation `moveNum_` times, or wait 20 ticks when
						// there is no sheet, then charge. Twenty ticks later they heal and queue
						// interest and charm experience.
						int seb = build.GetVisitSeb( visitBuildIndex_ );
						int max = build.GetVisitSebMaxFrame( visitBuildIndex_ );
						if( script[ 8 ] == 0 ) {
							// When `Random(101)` is below 50, a random move balloon plays at the
							// start.
							if( seb != -1 ) {
								if( script[ 3 ] == 0 &&
									this.frame_ == 0 &&
									0 < model.moveBalloon_.Length &&
									ext.util.Lib.Random( 101 ) < 50 ) {
									int rand = ext.util.Lib.Random( model.moveBalloon_.Length );
									this.SetFukidashi( model.moveBalloon_[ rand ], 20 );
								}
								this.overwriteSeb_ = seb;
								this.frame_ = ( this.frame_ + 1 ) % max;

								if( frame_ == 0 ) {
									script[ 3 ]++;
									if( model.moveNum_ <= script[ 3 ] ) {
										UseMoney( build.GetVisitFee( -1 ), true );	//金の減算
										build.SetSaleInfo( -1, 0 );	//売上アップ
										script[ 2 ] = 0;
										script[ 3 ] = 0;
										script[ 8 ] = 1;
										continue;
									}
								}
							}
							else {
								script[ 3 ]++;
								if( 20 < script[ 3 ] ) {
									UseMoney( build.GetVisitFee( -1 ), true );	//金の減算
									build.SetSaleInfo( -1, 0 );	//売上アップ
									script[ 2 ] = 0;
									script[ 3 ] = 0;
									script[ 8 ] = 1;
									continue;
								}
							}
						}
						else if( script[ 8 ] == 1 ) {
							script[ 2 ] ++;
							if( seb != -1 ) {
								this.overwriteSeb_ = seb;
								this.frame_ = 0;
							}
							if( 20 < script[ 2 ] ) {
								BuildHeal( build );
								InsertCommandAddInterest( seb, build.GetInterest( this ) );
								int exps =build.GetCharmExp( this );
								if( 0 < exps ) {
									InsertCommandGetExp( 2, exps, seb );	//charm
								}
								script[ 1 ] = 4;
							}
						}
					}
					else if( model.buildHotelType_ == ChipModel.HOTEL_LOUNGE )
					{
						//座って食べる
						if( script[ 8 ] == 0 )
						{
							// The lounge needs food bought earlier. With none, the stay ends at
							// once.
							if( food_ == null ||
								food_.Count <= 0 ) {
								script[ 1 ] = 4;    //終了命令
								continue;
							}
							
							// Without chairs the customer eats on the spot. With chairs, `Process`
							// returns 1 or 2 while moving into the seat, and 2 means seated.
							if( build.chairs_.Count == 0 ) {
								this.overwriteSeb_ = 40 + dir_;
								this.frame_ = 0;
								script[ 8 ] = 1;
							}
							else {                                
								Building.Chair freeSet = build.GetChair( visitBuildIndex_ );
								if( freeSet == null ) {
									script[ 1 ] = 4;    //終了命令
									continue;
								}
								freeSet.human_ = this;
								var ret = freeSet.Process();
								drawAddX_ = freeSet.addX_;
								drawAddY_ = freeSet.addY_;
								this.dir_ = freeSet.dir_;
								if( ret == 1 || ret == 2 ) {
									this.hide_ = 0;
									this.overwriteSeb_ = 40 + freeSet.dir_;
									this.frame_ = 0;

									if( ret == 2 ) {
										script[ 8 ] = 1;
									}
								}
							}

							// The lounge fee is charged once, on the tick the customer is seated.
							if( script[ 8 ] == 1 ) {
								UseMoney( build.GetVisitFee( -1 ), true );	//金の減算
								build.SetSaleInfo( -1, 0 );	//売上アップ
							}
						}
						else if( script[ 8 ] == 1 ) {
							this.overwriteSeb_ = 40 + dir_;
							script[ 2 ]++;
							if( 10 < script[ 2 ] ) {
								script[ 2 ] = 0;
								script[ 8 ] = 2;
							}
						}
						else if( script[ 8 ] == 2 ) {
							// The last item is eaten first. `standupMeal_` 0 uses sheet
							// 40+direction and any other value 36+direction.
							var food = ScriptObjectBase.apdat_.foodList_[ food_[ food_.Count - 1 ] ];
							currentFood_ = food;

							if( food.standupMeal_ == 0 ) {
								this.overwriteSeb_ = 40 + dir_;
							}
							else {
								this.overwriteSeb_ = 36 + dir_;
							}

							if( this.frame_ == 0 ) {
								//スタートセリフ
								SetFukidashiRnd( food.startBalloon_, 50 );
							}

							//食事アニメ
							this.frame_ = ( this.frame_ + 1 ) % ScriptObjectBase.apdat_.resBody_.seb[ this.overwriteSeb_ ].GetMaxFrame();
							if( this.frame_ == 0 ) {
								script[ 2 ] = 0;

								//体力回復
								this.FoodHeal( food, build );
								// Each finished item goes back to the pause step for the next one.
								// The last item ends the stay, with an end balloon when
								// `Random(101)` is below 50.
								food_.RemoveAt( food_.Count - 1 );
								if( 0 < food_.Count ) {
									script[ 8 ] = 1;
								}
								else {
									if( ext.util.Lib.Random( 101 ) < 50 &&
										0 < food.endBalloon_.Length ) {
										this.SetFukidashi( ext.util.Lib.Random( food.endBalloon_ ), 20 );
										script[ 8 ] = 3;
									}
									else {
										script[ 1 ] = 4;	//終了命令
										InsertCommandAddInterest( 32 + dir_, build.GetInterest( this ) );
									}
								}
							}
						}
						else if( script[ 8 ] == 3 ) {
							this.overwriteSeb_ = 32 + dir_;
							script[ 2 ]++;
							if( 20 < script[ 2 ] ) {
								// After the end balloon, a chair visit goes to sub-step 4 to stand
								// up, while a chairless one ends.
								if( build.chairs_.Count == 0 ) {
									script[ 1 ] = 4;    //終了命令
								}
								else {                                
									script[ 8 ] = 4;
								}

								InsertCommandAddInterest( 32 + dir_, build.GetInterest( this ) );
							}
						}
						else if( script[ 8 ] == 4 ) {
							// Standing up runs the chair's `Process` again. The customer hides as
							// it moves and leaves when `Process` returns 2.
							Building.Chair freeSet = build.GetChair( visitBuildIndex_ );
							if( freeSet == null ) {
								script[ 1 ] = 4;    //終了命令
								continue;
							}
							var ret = freeSet.Process();
							this.drawAddX_ = freeSet.addX_;
							this.drawAddY_ = freeSet.addY_;
							dir_ = freeSet.dir_;
							overwriteSeb_ = 32 + freeSet.dir_;
							if( ret == 1 || ret == 2 ) {
								this.hide_ = 1;
								this.overwriteSeb_ = -1;
								this.frame_ = 0;

								if( ret == 2 ) {
									script[ 1 ] = 4;
								}
							}
						}
					}
					else {
						// Any other hotel building type ends the visit at once.
						script[ 1 ] = 4;	//不明な施設は処理しない
						continue;
					}
				}
				else {
					// Buildings that are not hotel buildings end the visit at once.
					script[ 1 ] = 4;
					continue;
				}
			}
			else
			if( script[ 1 ] == 3 ) {
				// Phase 3 waits indefinitely; no code in this method moves it on.
				return true;
			}
			else
			if( script[ 1 ] == 4 ) {	//終了
				// Phase 4 frees the chair for this spot, hides the customer, closes the visit and
				// removes the command before queuing the walk out.
				if( build != null ) {
					var chairSet = build.GetChair( visitBuildIndex_ );
					if( chairSet != null ) {
						chairSet.human_ = null;
					}
				}
				this.hide_ = 1;	//hidden
				this.ClearVisitBuild();
				this.script_.RemoveElementAt( 0 );

				//入口まで戻る
				build.AddBuildInMove( this, ( int )x_, ( int )y_, script[ 4 ] , script[ 5 ] );
				// Lockers do not return the customer to the outside spot, so only the path to the
				// entrance is queued.
				if( model.IsRequiredRoomType() &&
					model.buildHotelType_ == ChipModel.HOTEL_LOCKER ) {
					//ロッカーは利用前の位置に戻らない
				}
				else {
					if( buildEndPos_ != null ) {
						subScript_.Add( new int[] { 0, buildEndPos_[ 0 ] , buildEndPos_[ 1 ]  } );
					}
				}
				// The sub-script is inserted at the head, so the walk out runs before any later
				// command.
				InsertCommandSubScript();
				continue;
			}
			break;
		}
		//部屋に戻る
		case SCR_CHECK_IN :
		{
			// `SCR_CHECK_IN` modes in field 3: 0 check in, 1 sleep, 2 check out. Phases: 0 walk
			// in, 1 walking, 2 act, 3–5 leave.
			MapChip chip = GetRoomChip();
			if( chip == null ) {
				this.ForceGoHome( GO_HOME_TYPE_NORMAL );
				return true;
			}

			Building build = ( Building )chip.building_;
			data.ChipModel model = build.GetModel();
			if( script[ 1 ] == 0 ) {
				script[ 6 ] = (int)this.x_;
				script[ 7 ] = (int)this.y_;
				int[] pos = build.GetVisitPos( this.roomBedIndex_ );
				
				build.AddBuildInMove( this, script[ 6 ] , script[ 7 ] , pos[ 0 ], pos[ 1 ] );
				int[] moveStartPos = GetSubScriptFirstPos( 0 );
				if( moveStartPos != null ) {
					script[ 6 ] = moveStartPos[ 0 ];
					script[ 7 ] = moveStartPos[ 1 ];
				}

				// The room's guest tally rises only on check-in, not on sleep or checkout visits.
				if( script[ 3 ] == 0 &&
					build.guestNum_ != null ) {
					data.Customer cus = GetModel();
					build.guestNum_[ cus.age_ ][ cus.gender_ ]++;
				}

				script[ 1 ] = 1;
			}
			else
			if( script[ 1 ] == 1 ) {
				int subRet = SubScript();
				if( subRet == SUB_SCRIPT_END ) {
					this.dir_ = build.GetVisitDir( this.roomBedIndex_ );
					this.frame_ = 0;
					script[ 1 ] = 2;
					continue;
				}
				else
				if( subRet == SUB_SCRIPT_RETURN ) {
					return true;
				}
				else
				if( subRet == SUB_SCRIPT_CONTINUE ) {
					continue;
				}
			}
			else
			if( script[ 1 ] == 2 ) {
				// Check-in charges on its first tick, stores the visit interest for later, and
				// parks the bag in the bed's slot if that slot is empty. It ends after 20 ticks.
				if( script[ 3 ] == 0 ) {
					if( script[ 2 ] == 0 ) {
						ScriptObjectBase.apdat_.player_.AddContractSponsorBuildVisit( model );

						UseMoney( build.GetVisitFee( -1 ), true );	//金の減算
						build.SetSaleInfo( -1, 0 );	//売上アップ
						this.bedRoomInterest_ = build.GetInterest( this );

						if( model.buildHotelType_ == ChipModel.HOTEL_ROOM &&
							ext.util.Lib.CheckLength( build.bedRoomBag_, roomBedIndex_ ) &&
							build.bedRoomBag_[ roomBedIndex_ ] == -1 ) {

							build.bedRoomBag_[ roomBedIndex_ ] = bag_;
							bag_ = -1;
						}
					}
					
					script[ 2 ]++;
					if( 20 < script[ 2 ] ) {
						script[ 1 ] = 3;
						continue;
					}
				}
				else {
					if( script[ 3 ] == 2 )	{
						//チェックアウト
						if( ext.util.Lib.CheckLength( build.bedRoomBag_, roomBedIndex_ ) ) {
							// Checkout takes the bag back and goes to the lobby.
							bag_ = build.bedRoomBag_[ roomBedIndex_ ];
							build.bedRoomBag_[ roomBedIndex_ ] = -1;
						}

						script[ 1 ] = 4;	//終了
						continue;
					}
					if( script[ 3 ] == 1 ) {
						// The first sleep tick counts a night, clears the visit history and
						// records the hour.
						if( script[ 4 ] == 0 ) {
							sleepCount_++;

							visitBuildHistory_.Clear();

							script[ 5 ] = ScriptObjectBase.apdat_.GetHour();
							script[ 4 ] = 1;
						}
						else
						if( script[ 4 ] == 1 )
						{
							//ベッドの向きに合わせた寝姿
							this.overwriteSeb_ = ( build.GetModel().bedPoint_[ ChipModel.ConvDir( build.dir_ ) ][ roomBedIndex_ ][ 2 ] ==  0 ) ? 14 : 15;
							this.frame_ = ( this.frame_ + 1 ) % ScriptObjectBase.apdat_.resBody_.seb[ this.overwriteSeb_ ].GetMaxFrame();
							futonColor_ = build.GetModel().GetSeb( 1 ).GetSprite( 1, 0 )[ 1 ];

							// Each hour change while asleep heals a quarter of maximum stamina,
							// with `PHYSICAL_MUL` as a floor, so a maximum of 200 heals 50. At
							// hour 7 the customer wakes and goes home.
							if( script[ 5 ] != ScriptObjectBase.apdat_.GetHour() )
							{
								script[ 5 ] = ScriptObjectBase.apdat_.GetHour();
								if( script[ 5 ] == 7 ) {
									script[ 1 ] = 5;
									continue;
								}

								int pHMan = GetPhysicalMax() * 25 / 100;
								if( pHMan < PHYSICAL_MUL ) {
									pHMan = PHYSICAL_MUL;
								}
								this.physical_ += pHMan;

								if( GetPhysicalMax() < physical_ ) {
									physical_ = GetPhysicalMax();
									// On the first night, fully healed outside hours 1–7 with
									// little money, the customer goes home (phase 5) if the visit
									// began in a different month than the save's current month
									// value. Otherwise the customer leaves the room (phase 3).
									if( script[ 5 ] <= 0 ||
										7 < script[ 5 ] ) {
										if( sleepCount_ == 1 && this.IsFewMoney() ) {
											if( visitMonth_ != ScriptObjectBase.apdat_.save_.ints[ 2 ] ) {
												script[ 1 ] = 5;
												continue;
											}
											else {
												script[ 1 ] = 3;
												continue;
											}
										}
									}
								}
							}

							this.overwriteSeb_ = ( build.GetModel().bedPoint_[ ChipModel.ConvDir( build.dir_ ) ][ roomBedIndex_ ][ 2 ] ==  0 ) ? 14 : 15;
							this.frame_ = ( this.frame_ + 1 ) % ScriptObjectBase.apdat_.resBody_.seb[ this.overwriteSeb_ ].GetMaxFrame();
							futonColor_ = build.GetModel().GetSeb( 1 ).GetSprite( 1, 0 )[ 1 ];
						}
					}
				}
			}
			else
			if( script[ 1 ] == 3 || script[ 1 ] == 4 || script[ 1 ] == 5 ) {
				// Phase 4 heads to the lobby, phase 5 shows a balloon and goes home, and phase 3
				// just ends.
				if( script[ 1 ] == 4 ) {
					AddCommandGoLobby( false );
				}
				else if( script[ 1 ] == 5 )	{
					this.SetFukidashiRnd( 121, 50 );
					GoHome();
				}
				script_.RemoveElementAt( 0 );
				continue;
			}
			break;
		}
		//休憩所に向かう
		case SCR_GO_LOBBY :
		{
			// Lobby buildings are room type 0. `script[1]` 0 passes 0 to `GoBuild`, and any other
			// value passes 1.
			List< Building > build = map_.GetRoomBuild( 0 );
			if( build.Count <= 0 ) {
				this.ForceGoHome( GO_HOME_TYPE_NORMAL );
				return true;
			}

			Building use = ( build[ ext.util.Lib.Random( build.Count ) ] );
			GoBuild( use.parent_, ( script[ 1 ] == 0 ) ? 0 : 1, 0 );
			this.script_.RemoveElementAt( 0 );
			continue;
		}
		//サブスクリプトの実行
		case SCR_SUB_SCRIPT :
		{
			// A finished sub-script removes itself but still returns, so the next command waits
			// for the next call.
			int ret = this.SubScript();
			if( ret == SUB_SCRIPT_END ) {
				this.script_.RemoveElementAt( 0 );
				return true;
			}
			else
			if( ret == SUB_SCRIPT_CONTINUE ) {
				continue;
			}
			break;
		}
		//スキー準備施設に向かう
		case SCR_TAKE_OFF_WEAR :
		{
			// This runs only when `wearEquip_` is 0 or the bag is being collected. Customers on a
			// base-type-3 chip first walk to the nearest entrance.
			if( wearEquip_ == 0 || kairo.unity.util.BitUtil.Check( script[ 2 ], LOCKER_BAG_OUT ) ) {
				MapChip chip = this.GetUnderChip();
				if( chip != null && chip.baseType_ == 3 ) {
					int[] cl = this.GetCellLocation();
					var nt = this.map_.GetNearEntrance( cl[ 0 ], cl[ 1 ], false );
					this.AddCommandMoveRoute( nt.GetCellCenter() );
				}

				AddCommandGoSkiPreparationBuild( ChipModel.HOTEL_LOCKER, script[ 2 ] );
			}
			this.script_.RemoveElementAt( 0 );
			continue;
		}
		//施設の前まで移動する
		case SCR_GO_BUILD :
		{
			// Fields: target cell, building id, queue parameter, check-in mode (-1 means a visit),
			// and visit parameter.
			int ax = script[ 1 ];
			int ay = script[ 2 ];
			int buildID = script[ 3 ];
			int queueParam = script[ 4 ];
			int checkIn = script[ 5 ];
			int visitParam = script[ 6 ];
			int toAx = ax;
			int toAy = ay;
			int[] cell = map_.GetCellLocation( x_, y_ );
			int fromAx = cell[ 0 ];
			int fromAy = cell[ 1 ];

			RouteNode[][] routeMap = null;
			// The route map is built with its last flag false when already on the target cell, and
			// true otherwise.
			if( fromAx == toAx && fromAy == toAy ) {
				routeMap = map_.GetRouteMap( ConvMoveType(), fromAx, fromAy, toAx, toAy, dir_, false );
			}
			else {
				routeMap = map_.GetRouteMap( ConvMoveType(), fromAx, fromAy, toAx, toAy, dir_, true );
			}
			// For plain visits (queue parameter -1), the lowest chip on the route map replaces the
			// target cell.
			ChipBase lowest = ScriptObjectBase.apdat_.GetLowestMapChip( map_, routeMap, toAx, toAy );
			if( lowest != null && queueParam == -1 ) {
				toAx = lowest.ax_;
				toAy = lowest.ay_;
			}

			//並ぶ方向
			buildQueueDir_ = 0;
			// The neighbour node sets the queue direction: above 0, below 2, left 3, right 1.
			// Later checks override earlier ones.
			RouteNode near = ScriptObjectBase.apdat_.GetNearNeighborNode( map_, routeMap, toAx, toAy, -1 );
			if( near != null ) {
				if( near.y_ == toAy - 1 ) {
					buildQueueDir_ = 0;
				}
				if( near.y_ == toAy + 1 ) {
					buildQueueDir_ = 2;
				}
				if( near.x_ == toAx - 1 ) {
					buildQueueDir_ = 3;
				}
				if( near.x_ == toAx + 1 ) {
					buildQueueDir_ = 1;
				}
			}

			// Visits record the building and add it to `visitBuildHistory_`. A queue index of -1
			// means no slot is taken yet.
			if( checkIn == -1 ) {
				buildID_ = buildID;
				buildAx_ = ax;
				buildAy_ = ay;
				buildQueueIndex_ = -1;
				visitBuildHistory_.Add( new int[]{ buildID_, buildAx_, buildAy_ } );
			}

			// The walk ends at the neighbour cell when it was reached through the route (`fromX_`
			// not -1), and at the target cell otherwise.
			int[] toPos = map_.mapchips_[ toAy ][ toAx ].GetCellCenter();
			if( near != null && near.fromX_ != -1 ) {
				toPos = map_.mapchips_[ near.y_ ][ near.x_ ].GetCellCenter();
			}

			AddCommandMoveRoute( toPos[ 0 ], toPos[ 1 ] );
			if( checkIn != -1 ) {
				AddCommandCheckIn( checkIn );
			}
			else {
				AddCommandVisitBuildQueue( queueParam, visitParam );
			}
			this.script_.RemoveElementAt( 0 );
			continue;
		}
		//リフトに乗る
		case SCR_LIFT_RIDE :
		{
			// The lift set is checked on every step, and the riding-speed flag is cleared before
			// going home.
			LiftSet queueLifts = this.GetQueueLifts();
			if( queueLifts == null ) {
				this.liftRideSpeed_ = false;
				this.ForceGoHome( GO_HOME_TYPE_NORMAL );
				return true;
			}

			// Step 0 turns on riding speed and inserts the walk to the boarding point ahead of
			// this command. Step 1 runs after that walk.
			if( script[ 3 ] == 0 ) {
				this.liftRideSpeed_ = true;
				script[ 3 ] = 1;
				InsertCommandMoveRoute( script[ 1 ], script[ 2 ] );
				continue;
			}
			else
			if( script[ 3 ] == 1 ) {
				this.liftRideSpeed_ = false;
				AddCommandLiftState( 2 );
				script_.RemoveElementAt( 0 );
				continue;
			}
			break;
		}
		//来場登録
		case SCR_VISITING :
		{
			// The season guest count rises only during ski season. The month, year and total
			// counters rise on every arrival.
			if( ScriptObjectBase.apdat_.IsSkiSeason() ) {
				ScriptObjectBase.apdat_.player_.seasonInfo.guest_++;
			}
			ScriptObjectBase.apdat_.player_.count_[ Player.COUNT_MONTH_GUEST ] ++;
			ScriptObjectBase.apdat_.player_.count_[ Player.COUNT_YEAR_GUEST ] ++;
			ScriptObjectBase.apdat_.player_.count_[ Player.COUNT_TOTAL_GUEST ] ++;

			var cus = GetModel();
			ScriptObjectBase.apdat_.frmGame_.AddCommandToObject( this, EventData.EV_FIRST_GUEST, string.Empty );

			// Customers without ski interest also trigger the not-interested event.
			if( !this.playSkiInterest_ ) {
				ScriptObjectBase.apdat_.frmGame_.AddCommandToObject( this, EventData.EV_NOT_INTEREST_GUEST, string.Empty );
			}

			ScriptObjectBase.apdat_.player_.AddContractSponsorGuestNum();
			this.script_.RemoveElementAt( 0 );
			continue;
		}
		//満足度・興味の変化
		case SCR_ADD_INTEREST :
		{
			// Fields: 1 is an optional sheet (-1 keeps the current one), 6 the total change, 3 the
			// step, and 2 the ticks. Fields 4–5 record the starting value and which value it was.
			var cus = GetModel();
			if( script[ 1 ] != -1 ) {
				this.overwriteSeb_ = script[ 1 ];
			}

			if( script[ 3 ] == 0 ) {
				if( cus.IsMaxInterest() ) {
					script[ 5 ] = 0;
					script[ 4 ] = cus.satisfaction_;
				}
				else {
					script[ 5 ] = 1;
					script[ 4 ] = cus.interest_;
				}
				script[ 3 ] = 1;
			}
			else
			if( script[ 3 ] == 1 ) {
				script[ 2 ]++;
				// Ticks 11–30 hand out the total in 20 eased slices. Each slice is the difference
				// between two consecutive eased values, so the slices add up to exactly the full
				// eased change.
				if( 0 < script[ 2 ] - 10 ) {
					int tmpCount = script[ 2 ] - 10;
					var easingPreview = kairo.unity.graph.Graph.Easing( 0, script[ 6 ], 20, tmpCount - 1, 0 );
					var easing = kairo.unity.graph.Graph.Easing( 0, script[ 6 ], 20, tmpCount, 0 );
					var interests = easing - easingPreview;
					if( 0 < interests ) {
						//満足度アップ
						for( int i = 0; i < interests; i++ ) {
							// Each unit raises satisfaction. Reaching the next level's threshold
							// resets it to 0, raises the level and shows a popup.
							cus.satisfaction_ ++;

							if( cus.GetSatisfactionNextExp() <= cus.satisfaction_ ) {
								cus.satisfaction_ = 0;
								cus.satisfactionLv_ ++;
								ScriptObjectBase.apdat_.AddPopup( kairo.unity.util.Language.LT( "<co=20,20,255><0></co>の所持金アップ", cus.name_ ), null );
							}
						}

						// Interest rises only while below maximum. The event fires when the ratio
						// crosses from under 50 to 50 or more, and interest is capped with a
						// popup.
						if( !cus.IsMaxInterest() ) {
							if( ( ext.util.Lib.GetRatio(cus.interest_, cus.maxInterest_) < 50 ) &&
								 50 <= ext.util.Lib.GetRatio(cus.interest_ + interests, cus.maxInterest_) ) {
								ScriptObjectBase.apdat_.frmGame_.AddCommandToObject( this, EventData.EV_INTEREST_50_OVER, string.Empty );
							}
							cus.interest_ += interests;

							if( cus.maxInterest_ <= cus.interest_ ) {
								cus.interest_ = cus.maxInterest_;
								ScriptObjectBase.apdat_.AddPopup( kairo.unity.util.Language.LT( "<co=20,20,255><0></co>の興味が最大", cus.name_ ), null );
							}
						}
					}
				}

				// The command ends after tick 30, once every slice is handed out.
				if( 30 < script[ 2 ] ) {
					script_.RemoveElementAt( 0 );
					continue;
				}
			}
			break;
		}
		//スキー経験アップ
		case SCR_GET_EXP :
		{
			var cus = GetModel();
			// Field 5, when present and non-negative, sets the sheet. Field 4 is the skill index
			// and field 3 the total.
			if( ext.util.Lib.CheckLength( script, 5 ) && 0 <= script[ 5 ] ) {
				this.overwriteSeb_ = script[ 5 ];
				this.frame_ = 0;
			}

			// A skill already at maximum level drops the command without animation.
			if( script[ 1 ] == 0 ) {
				if( cus.lvo_[ script[ 4 ] ].IsLvMax() ) {
					script_.RemoveElementAt( 0 );	//獲得できない場合は処理を抜ける
					continue;
				}
				else {
					script[ 1 ] = 1;
				}
			}
			else
			if( script[ 1 ] == 1 ) {
				// Experience is spread over ticks 11–30 with the same telescoping easing as
				// interest.
				script[ 2 ]++;
				if( 0 < script[ 2 ] - 10 ) {
					int tmpCount = script[ 2 ] - 10;
					var easingPreview = kairo.unity.graph.Graph.Easing( 0, script[ 3 ], 20, tmpCount - 1, 0 );
					var easing = kairo.unity.graph.Graph.Easing( 0, script[ 3 ], 20, tmpCount, 0 );
					var exps = easing - easingPreview;
					if( 0 < exps ) {
						cus.lvo_[ script[ 4 ] ].AddExp( exps );
					}
				}

				if( 30 < script[ 2 ] ) {
					script_.RemoveElementAt( 0 );
					continue;
				}
			}
			break;
		}
		//滑走に向かう
		case SCR_SKI_END :
		{
			ChangeState( STATE_NORMAL );
			// School pupils walk through the nearest entrance to the instructor's first point and
			// turn to its stored direction.
			if( school_ != null ) {
				var sns = school_.GetModel();
				AddCommandMoveRoute( map_.GetNearEntrance( x_, y_, true ) );	//入口に向かう

				//先生の位置に向かって移動する
				int[] tp = sns.instructorPoint_[ ChipModel.ConvDir( school_.dir_ ) ][ 0 ];
				AddCommandMoveRoute( tp[ 0 ] + school_.x_, tp[ 1 ] + school_.y_ );
				AddCommandRotate( tp[ 2 ] );
			}
			else {
				MapChip chip = GetVisitBuildChip();
				if( chip != null ) {
					ClearVisitBuild();
				}

				// Others clear any visit. If `CheckPlaySki` allows, they use up one ski count and
				// queue lifts, with a balloon when `Random(101)` is below 50; otherwise they go to
				// take off their gear.
				if( CheckPlaySki() ) {			
					if( ext.util.Lib.Random( 101 ) < 50 ) {
						SetFukidashi( 125, 20 );
					}
					playSkiCount_ --;
					GoLifts( -1 );
				}
				else {
					AddCommandTakeOffWear( LOCKER_TAKE_OFF );
				}
			}
			script_.RemoveElementAt( 0 );
			continue;
		}
		//集合
		case SCR_INSTRUCTOR_WAIT :
		{
			// An entry with no field 1 dissolves the school: every pupil's visit and script is
			// cleared.
			if( ext.util.Lib.CheckLength( script, 1 ) == false ) {
				for( int i = 0; i < school_.visitHuman_.Length; i++ ) {  
					if( school_.visitHuman_[ i ] == null ) continue;

					HumanCustomer human = school_.visitHuman_[ i ];
					human.ClearVisitBuild();
					human.ClearScript();
				}
				script_.RemoveElementAt( 0 );
				continue;
			}

			//待機中
			overwriteSeb_ = 6 + dir_;
			this.frame_ = ( this.frame_ + 1 ) % ScriptObjectBase.apdat_.resWear_.seb[ this.overwriteSeb_ ].GetMaxFrame();

			// Pupils still on `SCR_SCHOOL_WAIT` are sent home. Pupils whose head is a building
			// visit in phase 2, or who have an empty queue, count as present.
			int presentCount = 0;
			for( int i = 0; i < school_.visitHuman_.Length; i++ ) {  
				if( school_.visitHuman_[ i ] == null ) continue;
				HumanCustomer human = school_.visitHuman_[ i ];

				var fs = human.GetFirstScript();
				if( fs != null &&
					fs[ 0 ] == SCR_SCHOOL_WAIT ) {
					human.ClearVisitBuild();
					human.ForceGoHome( GO_HOME_TYPE_NORMAL );
					continue;
				}

				if( fs != null &&
					fs[ 0 ] != SCR_VISIT_BUILD ) continue;

				if( fs != null && fs[ 1 ] != 2 ) continue;

				presentCount ++;
			}

			// With nobody present, the instructor keeps waiting.
			if( presentCount <= 0 ) {
				return true;
			}

			//全員揃うか時間切れまで待つ
			script[ 1 ] ++;
			// The group waits until every slot holds a present pupil or 2000 ticks pass. Empty
			// slots count against the total, so a partly filled school always waits the full time.
			if( presentCount < school_.visitHuman_.Length &&
				script[ 1 ] < 2000 ) {
				return true;
			}

			int[] ss = { 131, 132, 133 };
			this.SetFukidashi( ext.util.Lib.Random( ss ), 20 );

			AddCommandWait( 40 );

			var build = school_.GetModel();
			int liftsLevel = 0;
			// The lift level comes from the school's size: 2 if both sides are longer than 1, 1 if
			// one is, 0 otherwise.
			if( 1 < build.width_ &&
				1 < build.height_ ) {
				liftsLevel = 2;
			}
			else
			if( 1 < build.width_ ||
				1 < build.height_ ) {
				liftsLevel = 1;
			}

			//リフト選択
			GoLifts( liftsLevel );
			// Each pupil is refilled with waits, dressing and a balloon, staggered by 10 ticks per
			// slot. Each copies the instructor's lifts.
			for( int i = 0; i < school_.visitHuman_.Length; i++ ) { 
				HumanCustomer human = school_.visitHuman_[ i ];
				if( human == null ) continue;
				human.ClearScript();

				human.AddCommandWait( 20 );
				human.AddCommandEquipDress();
				human.AddCommandFukidashi( BalloonData.START_SKI, 20 );
				human.AddCommandWait( 20 );
				human.AddCommandWait( 20 + ( i * 10 ) );

				human.ClearLiftState();
				for( int k = 0; k < liftInfo_.Count; k++ ) {
					human.liftInfo_.Add( new LiftInfo( liftInfo_[ k ] ) );
				}
				human.HeadForLift();
			}
			script_.RemoveElementAt( 0 );
			continue;
		}
		//服を着替える
		case SCR_EQUIP_DRESS :
		{
			// Spinning through one full turn finishes dressing, as in the locker steps, and sets
			// `wearEquip_` to 0.
			script[ 1 ] ++;
			if( script[ 1 ] % 2 == 0 ) {
				dir_ = ( dir_ + 1 ) % ext.util.Lib.DIR_LIST.Length;
				if( ext.util.Lib.DIR_LIST.Length - 1 < script[ 1 ] / 2 ) {
					wearEquip_ = 0;
					script_.RemoveElementAt( 0 );
					continue;
				}
			}
			break;
		}
		//全員で滑走開始
		case SCR_SCHOOL_MEETING :
		{
			// Step 0 inserts the walk to the meeting point. Step 1 waits until every pupil's head
			// is `SCR_SCHOOL_WAIT` in phase 1.
			if( script[ 1 ] == 0 ) {
				script[ 1 ] = 1;
				InsertCommandMoveRoute( script[ 2 ] , script[ 3 ] );
			}
			else
			if( script[ 1 ] == 1 ) {
				for( int i = 0; i < school_.visitHuman_.Length; i++ ) { 
					HumanCustomer human = school_.visitHuman_[ i ];
					if( human == null ) continue;

					var fs = human.GetFirstScript();
					if( fs == null ||
						fs[ 0 ] != SCR_SCHOOL_WAIT ||
						fs[ 1 ] != 1 ) {
						return true;
					}
				}

				// Instructor and pupils share the start angle from field 4. Pupils start 10 ticks
				// later per slot.
				this.skiAngle_ = script[ 4 ];
				AddCommandState( 1 );
				AddCommandSkiStart( 0 );
				for( int i = 0; i < school_.visitHuman_.Length; i++ ) { 
					HumanCustomer human = school_.visitHuman_[ i ];
					if( human == null ) continue;
					human.ClearScript();
					human.skiAngle_ = script[ 4 ];

					human.AddCommandWait( 10 + ( i * 10 ) );
					human.AddCommandState( 1 );
					human.AddCommandSkiStart( 0 );
				}
				script_.RemoveElementAt( 0 );
				continue;
			}
			break;
		}
		//スクールの集合
		case SCR_SCHOOL_WAIT :
		{
			// A pupil whose instructor is gone goes home.
			var instructer = this.GetInstructor();
			if( instructer == null ) { 
				this.ForceGoHome( GO_HOME_TYPE_NORMAL );
				return true;
			}

			if( script[ 1 ] == 0 ) {
				//先生の集合位置に向かう
				for( int i = 0; i < instructer.script_.Count; i++ ) {
					// The pupil walks to the point stored in the instructor's `SCR_SCHOOL_MEETING`
					// entry. It then stays in phase 1 until the instructor replaces its script.
					var scr = instructer.script_[ i ];
					if( scr[ 0 ] == SCR_SCHOOL_MEETING ) {
						script[ 1 ] = 1;
						InsertCommandMoveRoute( scr[ 2 ], scr[ 3 ] );
						break;
					}
				}
			}
			break;
		}
		//休憩地点で休む
		case SCR_BREAK :
		{
			if( script[ 1 ] == 0 ) {
				int[] talks = { 50, 51 };
				SetFukidashiRnd( talks, 50 );

				int seb = script[ 2 ];
				// The frame starts mid-sheet. It is 0 when the target x (field 6) is less than
				// field 8, and the last frame when it is greater.
				int max = ScriptObjectBase.apdat_.resWear_.seb[ seb ].GetMaxFrame();
				script[ 3 ] = max / 2;
				if( script[ 6 ] < script[ 8 ] ) {
					script[ 3 ] = 0;
				}
				else 
				if( script[ 6 ] > script[ 8 ] ) {
					script[ 3 ] = max - 1;
				}

				this.overwriteSeb_ = seb;
				this.frame_ = script[ 3 ];
				script[ 1 ] = 1;
			}
			else
			if( script[ 1 ] == 1 ) {
				int xDist = (int)( script[ 6 ] - this.x_ );
				int yDist = (int)( script[ 7 ] - this.y_ );
				// Within 30 px of the spot the customer slows by 20% per tick; elsewhere, slopes
				// speed it up. Speed is held between 1 and the maximum.
				if( xDist * xDist + yDist * yDist < 30 * 30 ) {
					skiSpeed_ *= 0.8f;
				}
				else {
					MapChip lift = GetUnderChip();
					if( lift != null ) {
						if( lift.IsSlope() ) {
							this.skiSpeed_ += GetAccelSpeed();
						}
						else {
							this.skiSpeed_ *= 0.8f;
						}
					}
					else {
						this.skiSpeed_ += GetAccelSpeed();
					}
				}

				if( skiSpeed_ < 1f ) {
					skiSpeed_ = 1f;
				}
				if( GetSpeedMax() < skiSpeed_ ) {
					skiSpeed_ = GetSpeedMax();
				}

				this.overwriteSeb_ = script[ 2 ];
				this.frame_ = script[ 3 ];
				if( MoveBase( script[ 6 ], script[ 7 ], skiSpeed_ ) ) {
					script[ 1 ] = 2;
				}
			}
			else
			if( script[ 1 ] == 2 ) {
				//立つ
				this.overwriteSeb_ = this.GetPlaySkiWalkSeb( ColSkiAngle( script[ 6 ], script[ 7 ],	script[ 8 ], script[ 9 ] ) );
				this.frame_ = 0;

				// While resting, every 10th tick restores one need and every 40th tick shows a
				// balloon.
				script[ 4 ] ++;
				if( ( script[ 4 ] % 10 ) == 0 ) {
					if( ( script[ 4 ] % 40 ) == 0 ) {
						SetFukidashiRnd( BalloonData.BREAK_NOW, 50 );
					}

					// Field 5 is clamped to at least 1 before dividing. The need cap is 100/field
					// 5, so a field 5 of 2 caps hunger and water at 50.
					if( script[ 5 ] <= 0 ) {
						script[ 5 ] = 1;
					}
					int thermal = 100 / script[ 5 ];

					// Stamina comes first, in steps of a tenth of the maximum with a floor of 5.
					// Then hunger, then water, each in steps of 5.
					if( physical_ < GetPhysicalMax() ) {
						int lifes = GetPhysicalMax() / 10;
						if( lifes < 5 ) {
							lifes = 5;
						}
						physical_ += lifes;
						if( GetPhysicalMax() < physical_ ) {
							physical_ = GetPhysicalMax();
						}
					}
					else if( hungry_ < thermal ) {
						hungry_ += 5;
						if( thermal < hungry_ ) {
							hungry_ = thermal;
						}
					}
					else if( water_ < thermal ) {
						water_ += 5;
						if( thermal < water_ ) {
							water_ = thermal;
						}
					}
					else {
						// Once every need is met, `skiNode_` is cleared, so the next ski-trick
						// command rebuilds its nodes from the current spot.
						skiNode_ = null;
						script_.RemoveElementAt( 0 );
						continue;
					}
				}
			}
			break;
		}
		//登山装備
		case SCR_HIKING_PREPARATION :
		{
			int param = 0;
			// A customer carrying the rucksack first takes it to a locker, preferring the assigned
			// one. With no locker building at all, the customer goes home.
			if( equipRuck_ == 1 ) {
				//リュックをロッカーに置きに行く
				var rooms = map_.GetRoomBuild( ChipModel.HOTEL_LOCKER );
				if( rooms.Count <= 0 ) {
					ForceGoHome( GO_HOME_TYPE_NORMAL );
					return true;
				}

				var room = ext.util.Lib.Random( rooms );
				var locker = GetLockerChip();
				if( locker == null ) {
					locker = room.parent_;
				}
				param = LOCKER_RUCK_EQUIP;
				GoLocker( locker, param );
			}

			//登山待ち
			AddCommandGoHikingWait();
			script_.RemoveElementAt( 0 );
			// `break` ends this call, so the queued commands start on the next one.
			break;
		}
		//登山先の決定
		case SCR_GO_HIKING_WAIT :
		{
			ClearHiking();

			var listPos = this.HikingPos();
			// With no hiking spots the command ends. Otherwise a random spot is stored as a
			// building model id or, when there is no building, as the chip's first develop value.
			if( listPos.Count <= 0 ) {
				script_.RemoveElementAt( 0 );
				continue;
			}

			//素材を取りに行く場所をランダムで決める
			MapChip toPos = ext.util.Lib.Random( listPos );
			hikingAx_ = toPos.ax_;
			hikingAy_ = toPos.ay_;
			if( toPos.building_ != null ) {
				hikingDevelop_ = 1;
				hikingModelID_ = toPos.building_.GetModel().id_;
			}
			else {
				hikingDevelop_ = 0;
				hikingModelID_ = toPos.develop_[ 0 ];
			}

			// The route goes through the nearest entrance, to 4 px below the spot's centre, and
			// then starts harvesting.
			AddCommandMoveRoute( map_.GetNearEntrance( x_, y_ , true ) );	//出口に向かう
			int[] harvestCenter = map_.GetCellCenter( hikingAx_, hikingAy_ );
			AddCommandMoveRoute( harvestCenter[ 0 ], harvestCenter[ 1 ] + 4 );
			AddCommandLetsHiking();
			script_.RemoveElementAt( 0 );
			break;
		}
		//登山素材ゲット
		case SCR_LETS_HIKING :
		{
			// The harvest is rolled once in step 0, and one animation cycle per item follows in
			// step 1.
			if( script[ 1 ] == 0 ) {
				//素材情報取得
				var harvestInfo = this.GetHikingInfo();

				var model = GetModel();
				var season = ScriptObjectBase.apdat_.GetSeason();
				int select = -1;

				//レア素材の確認
				if( ext.util.Lib.CheckLength( model.harvest_, season ) ) {
					// Rare items for the season are each rolled with `Random(1010)` below their
					// rate. There is no early exit, so the last success wins.
					var items = model.harvest_[ season ];
					for( int i = 0; i < items.Length; i++ ) {
						var rate = items[ i ][ 0 ];
						var id = items[ i ][ 1 ]; 
						if( ext.util.Lib.Random( 1010 ) < rate ) {
							select = id;
						}
					}
				}
				
				//通常素材の取得
				if( select == -1 ) {
					// Normal items are rolled in list order with `Random(101)` below their chance,
					// and the first success wins.
					for( int i = 0; i < harvestInfo.Count; i++ ) {
						int item = harvestInfo[ i ][ 0 ];
						int chance = harvestInfo[ i ][ 1 ];

						if( ext.util.Lib.Random( 101 ) < chance ) {
							select = item;
							break;
						}
					}
				}

				// With no item, the customer returns from hiking at once.
				if( select < 0 ) {
					this.ReturnHiking();
					script_.RemoveElementAt( 0 );
					continue;
				}

				this.hikingGetHarvest_.Add( select );
				script[ 1 ] = 1;
			}
			else
			if( script[ 1 ] == 1 ) {
				//採集アニメ
				if( script[ 3 ] < this.hikingGetHarvest_.Count ) {
					// Each item gets one full spin (sub-step 0) and 40 ticks of gathering
					// (sub-step 1). The sheet is 54 plus the current direction.
					this.overwriteSeb_ = 54;
					if( script[ 4 ] == 0 ) {
						script[ 2 ]++;
						if( script[ 2 ] % 2 == 0 ) {
							dir_ = ( dir_ + 1 ) % ext.util.Lib.DIR_LIST.Length;

							if( ext.util.Lib.DIR_LIST.Length - 1 < script[ 2 ] / 2 ) {
								script[ 2 ] = 0;
								script[ 4 ] = 1;
							}
						}
					}
					else if( script[ 4 ] == 1 ) {						
						script[ 2 ]++;
						if( 40 < script[ 2 ] ) {
							script[ 3 ] ++;	//採集した素材の数
							script[ 2 ] = 0;
							script[ 4 ] = 0;
						}
					}
					this.overwriteSeb_ += dir_;
				}
				else {
					ReturnHiking();
					script_.RemoveElementAt( 0 );
					continue;
				}
			}
			break;
		}
		//素材獲得完了
		case SCR_GET_CUSTOMER_HARVEST :
		{
			// Each collected item adds 1 to the park's harvest stock, and then the hiking state is
			// cleared.
			if( this.hikingGetHarvest_ != null ) {
				for( int i = 0; i < this.hikingGetHarvest_.Count; i++ ) {
					ScriptObjectBase.apdat_.harvestList_[ this.hikingGetHarvest_[ i ] ].Add( 1 );
				}
			}
			ClearHiking();
			script_.RemoveElementAt( 0 );
			continue;
		}
		//リュックをおろす
		case SCR_EQUIP_RUCK :
		{
			// Spinning through one full turn removes the rucksack by setting `equipRuck_` to 0.
			script[ 1 ]++;
			if( script[ 1 ] % 2 == 0 ) {
				dir_ = ( dir_ + 1 ) % ext.util.Lib.DIR_LIST.Length;
				if( ext.util.Lib.DIR_LIST.Length - 1 < script[ 1 ] / 2 ) {
					equipRuck_ = 0;
					script_.RemoveElementAt( 0 );
					continue;
				}
			}
			break;
		}
		}

		//==処理終了==
		break;
		} catch( System.Exception e ) {
			// A failing command keeps the exception, shows it and sends the customer home.
			// `continue` then runs whatever the queue now holds, or ends if it is empty.
			exception_ = e;
			ShowScriptException( e );
			ForceGoHome( -1 );
			continue;
		} finally {
			if( PROFILE ) {
				ext.util.Lib.EndSample();
			}

			// `EndScript` runs after every pass, including continues, returns and exceptions.
			EndScript();
		}
	}

	// An emptied queue or any case that broke out of the switch lands here.
	return true;
}
}
}
