/*
 * Runs the development of reserved map areas with a pool of workers. reserve_ queues area
 * coordinates, and entry 0 is the area being worked. Init and AddWorker place up to the player's
 * STATE_WORKER count of workers on cells of that area that still hold a develop chip, one worker
 * per cell. Update ticks each worker, replaces finished ones, and once none remain it settles the
 * area: it adds harvests and popups, starts the event, removes develop data and refreshes the map,
 * then moves on to the next reserved area. Save and Load write and read the three lists in the
 * same order.
 */
using System.Collections.Generic;
using game.map;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.graph;
using ext.util;
using java.io;

namespace game
{
	/// <summary>
	/// ワーカー管理クラス.
	/// </summary>
	public class WorkerManager
	{
		/// <summary>
		/// Static, so every manager and the nested Worker class share it; each constructor fetches
		/// it again before any instance method runs.
		/// </summary>
		private static main.AppData apdat_;
		/// <summary>
		/// ゲットアップしたアイテムのリスト.
		/// </summary>
		/// <remarks>ゲレンデ開発側で利用したのもすべてこちらに記録していくため、Player.get_データとはちがいます</remarks>
		public List<int[]> totalGets_ = new List<int[]>();

		/// <summary>
		/// ワーカー.
		/// </summary>
		/// <remarks>
		/// { 座標, 経過時間, gets[][itemid, num], seb_, frame_ }
		/// </remarks>
		public List<Worker> workers_ = new List<Worker>();

		/// <summary>
		/// Pairs of {ax, ay}; entry 0 is the area currently worked, and ax_ and ay_ read it.
		/// </summary>
		public List<int[]> reserve_ = new List<int[]>();

		/// <summary>
		/// Needs reserve_ to be non-empty; indexing an empty List throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public int ax_ { get { return reserve_[0][0]; } }
		public int ay_ { get { return reserve_[0][1]; } }

		/// <summary>
		/// Rounds down to a multiple of 3 for non-negative values, e.g. ax_ 7 gives 7 - 1 = 6, and
		/// 9 stays 9.
		/// </summary>
		public int developAx { get { return ax_ - (ax_ % 3); } }
		public int developAy { get { return ay_ - (ay_ % 3); } }

		/** 現在のチップを返す */
		public MapChip GetChip()
		{
			// The base chip at the current reserve position is looked up on the current map and
			// cast to MapChip.
			MapChip chip = (MapChip)apdat_.player_.GetCurrentMap().GetAryBaseChip(ax_, ay_);
			return chip;
		}

		/**
		 * コンストラクタ.
		 */
		public WorkerManager()
		{
			// Leaves reserve_ and workers_ empty; Load is what fills them for this constructor.
			apdat_ = main.AppData.GetInstance();
		}

		/// <summary>
		/// This overload wraps the single chip in a list and passes it to Init.
		/// </summary>
		public WorkerManager(MapChip chip)
		{
			List<MapChip> list = new List<MapChip>();
			list.Add(chip);
			Init(list);
		}

		public WorkerManager(List<MapChip> list)
		{
			Init(list);
		}

		/**
		 * 初期化.
		 */
		private void Init(List<MapChip> list)
		{
			// reserve_ must be filled before AddWorker runs, because AddWorker locates the area
			// through ax_ and ay_, which read reserve_[0].
			apdat_ = main.AppData.GetInstance();
			reserve_ = new List<int[]>();
			for (int i = 0; i < list.Count; i++)
			{
				reserve_.Add(new int[] { list[i].ax_, list[i].ay_ });
			}
			// One AddWorker call per worker slot; each call adds at most one worker, so an area
			// with fewer free develop cells than slots gets fewer workers.
			int chipMax = (int)apdat_.player_.state_[Player.STATE_WORKER];
			for (int i = 0; i < chipMax; i++)
			{
				AddWorker();
			}
		}

		/// <summary>
		/// 現在の工事区画で開発対象となっているチップの数を返す.
		/// </summary>
		public int GetDevChipNum()
		{
			Map map = (Map)apdat_.player_.GetCurrentMap();
			MapChip chip = map.mapchips_[ay_][ax_];

			data.DevelopArea area = chip.GetDevelopArea();
			int num = 0;
			// Walks the develop area grid from its last row and column back to (0,0), offset from
			// the chip's develop origin, and counts map cells that still return a develop chip.
			for (int y = area.chipSet_.Length - 1; 0 <= y; y--)
			{
				for (int x = area.chipSet_[y].Length - 1; 0 <= x; x--)
				{
					int devX = chip.GetDevelopAx() + x;
					int devY = chip.GetDevelopAy() + y;

					if (chip.map_.mapchips_[devY][devX].GetDevelopChip() != null)
					{
						num++;
						continue;
					}
				}
			}
			return num;
		}

		/// <summary>
		/// 現在発見されている工事区画の最大数.
		/// </summary>
		public int GetDevChipMaxNum()
		{
			Map map = (Map)apdat_.player_.GetCurrentMap();
			MapChip chip = map.mapchips_[ay_][ax_];

			data.DevelopArea area = chip.GetDevelopArea();
			// Returns the area's stored chipNum_, not a count of cells.
			return area.chipNum_;
		}

		/// <summary>
		/// 現在発見されている工事区画の中から開発可能な区画を発見し、ワーカーを追加する.
		/// </summary>
		private void AddWorker()
		{
			Map map = (Map)apdat_.player_.GetCurrentMap();
			MapChip chip = map.mapchips_[ay_][ax_];

			data.DevelopArea area = chip.GetDevelopArea();
			Worker worker = null;
			// Scans in the same bottom-right to top-left order as GetDevChipNum, so the first free
			// cell found in that order gets the worker.
			for (int y = area.chipSet_.Length - 1; 0 <= y; y--)
			{
				for (int x = area.chipSet_[y].Length - 1; 0 <= x; x--)
				{
					int devX = chip.GetDevelopAx() + x;
					int devY = chip.GetDevelopAy() + y;

					data.DevelopChip devChip = chip.map_.mapchips_[devY][devX].GetDevelopChip();
					if (devChip != null)
					{
						//既にオブジェクトがいる場合処理しない
						bool check = true;
						// A cell already held by a worker is skipped, so AddWorker never places a
						// second worker on a cell that this manager's list holds.
						for (int i = 0; i < workers_.Count; i++)
						{
							if (workers_[i].ax_ == devX && workers_[i].ay_ == devY)
							{
								check = false;
								break;
							}
						}
						if (!check)
						{
							continue;
						}

						worker = new Worker(this);
						worker.ax_ = devX;
						worker.ay_ = devY;
						worker.developChipID_ = devChip.id_;
						worker.type_ = devChip.type_;
						// Type 0 reads the chain saw flag and type 1 the rock drill flag; any
						// other type keeps workLv_ at its default 0.
						if (worker.type_ == 0)
						{
							worker.workLv_ = apdat_.player_.CheckEventFlag(Player.FLAG_CHAIN_SAW) ? 1 : 0;
						}
						else if (worker.type_ == 1)
						{
							worker.workLv_ = apdat_.player_.CheckEventFlag(Player.FLAG_ROCK_DRILL) ? 1 : 0;
						}

						// ResetSeb picks seb_ from type_ and workLv_, so it must run after both
						// are set; life_ is the amount Worker.Update drains.
						worker.ResetSeb();
						worker.life_ = devChip.GetLife();
						workers_.Add(worker);
						// Returns after the first placement, which is what limits each call to one
						// worker.
						return;
					}
				}
			}
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public bool Update()
		{
			// Iterating backward keeps RemoveAt from shifting unvisited entries; a worker added by
			// AddWorker is appended beyond index i, so it is not updated until the next tick.
			for (int i = workers_.Count - 1; 0 <= i; i--)
			{
				if (!workers_[i].Update())
				{
					workers_.RemoveAt(i);
					AddWorker();
				}
			}

			// The area counts as finished when the list empties, and COUNT_DEVELOP rises once for
			// it.
			if (workers_.Count == 0)
			{
				apdat_.player_.count_[Player.COUNT_DEVELOP]++;

				//構築完了
				MapChip chip = GetChip();
				data.DevelopArea area = chip.GetDevelopArea();

				// Harvest pairs are copied as (id, num) for the popup, and each num is then
				// appended to harvestList_[id]; e.g. a harvest {5, 3} adds 3 to the list for id 5.
				List<int[]> popups = new List<int[]>();
				for (int i = 0; i < area.GetHarvestList().Length; i++)
				{
					int[] harvest = area.GetHarvestList()[i];
					popups.Add(new int[] { harvest[0], harvest[1] });
				}
				apdat_.AddDevelopEndPopup(popups);
				for (int i = 0; i < popups.Count; i++)
				{
					int id = popups[i][0];
					int num = popups[i][1];
					apdat_.harvestList_[id].Add(num);
				}

				//イベントリスト:0件目は事前に処理しているため重複
				if (Lib.CheckLength(apdat_.eventList_, area.event_))
				{
					apdat_.StartEvent(area.event_);
				}

				Map map = chip.map_;
				// Develop data is removed before UpdataMapInfo, so the refresh runs after the
				// removal.
				map.RemoveDevelopData(chip);

				// Only baseType_ 3 adds an extra popup; other base types add none.
				switch (chip.baseType_)
				{
					case 3:
						apdat_.AddPopup(
							kairo.unity.util.Language.LT("ゲレンデの拡張が完了しました", string.Empty),
							null);
						break;
				}

				chip.map_.UpdataMapInfo();

				//最後の". 反映処理が終わってから次のワーカーを立ち上げる
				if (1 < reserve_.Count)
				{
					reserve_.RemoveAt(0);
					int chipMax = (int)apdat_.player_.state_[Player.STATE_WORKER];
					for (int i = 0; i < chipMax; i++)
					{
						//掘ってしまったチップにワーカーをセットするため
						AddWorker();
					}
				}
			}
			// False only when no workers remain, i.e. the last reserved area is done or the next
			// area had no free develop cell.
			return (0 < workers_.Count);
		}

		/// <summary>
		/// マップチップをソートに差し込む.
		/// </summary>
		public void RegistZSort(int ofsX, int ofsY)
		{
			// GetChip reads reserve_[0], so the current area's map is used; each worker is
			// inserted at its own tile depth plus 2.
			Map map = GetChip().map_;
			for (int i = 0; i < workers_.Count; i++)
			{
				Worker worker = workers_[i];
				int depth = map.GetDepth(worker.x_, worker.y_, null);
				MapChip chip = map.mapchips_[worker.ay_][worker.ax_];
				apdat_.InsertGameObject(0, 16, depth + 2, ofsX, ofsY, worker, chip);
			}
		}

		/// <summary>
		/// ログ記録用のセーブメソッド。
		/// </summary>
		public void Save(OutputStream os)
		{
			//建築予約
			StreamUtil.WriteInt(os, reserve_.Count);
			// Layout is a count followed by int arrays, repeated for reserve_, totalGets_ and
			// workers_; Load reads the sections in this order, so both sides must change together.
			for (int i = 0; i < reserve_.Count; i++)
			{
				Lib.WriteIntArray(os, reserve_[i]);						// ax, ay
			}

			// 管理外アイテムリスト
			StreamUtil.WriteInt(os, totalGets_.Count);
			for (int i = 0; i < totalGets_.Count; i++)
			{
				Lib.WriteIntArray(os, totalGets_[i]);						// item.id, num
			}

			// 作業員
			StreamUtil.WriteInt(os, workers_.Count);
			for (int i = 0; i < workers_.Count; i++)
			{
				workers_[i].Save(os);
			}
		}

		/// <summary>
		/// ログ記録用のロードメソッド。
		/// </summary>
		public void Load(InputStream ism)
		{
			reserve_ = new List<int[]>();
			int num = StreamUtil.ReadInt(ism);
			for (int i = 0; i < num; i++)
			{
				reserve_.Add(Lib.ReadIntArray(ism));
			}

			num = StreamUtil.ReadInt(ism);
			totalGets_ = new List<int[]>();
			for (int i = 0; i < num; i++)
			{
				totalGets_.Add(Lib.ReadIntArray(ism));
			}

			num = StreamUtil.ReadInt(ism);
			workers_ = new List<Worker>();
			for (int i = 0; i < num; i++)
			{
				// Workers are restored with this manager as parent, so their step 2 merges items
				// into the totalGets_ loaded just before.
				Worker worker = new Worker(this);
				worker.Load(ism);

				workers_.Add(worker);
			}
		}

		/// <summary>
		/// 工事作業員.
		/// </summary>
		public class Worker
		{
			/// <summary>
			/// Gives step 2 of Update access to the manager's totalGets_.
			/// </summary>
			private WorkerManager parent_;
			
			public int ax_;
			public int ay_;
			public int developChipID_;
			public int workStep_ = 0;
			public int type_;
			public int workLv_;

			public int life_;
			public List<int[]> gets_ = new List<int[]>();

			public int frame_;
			public int count_;
			public int seb_;

			public Worker(WorkerManager parent)
			{
				parent_ = parent;
			}

			/// <summary>
			/// Isometric screen x: (ax_ - ay_) * STEP_X plus a tool offset by type and level; e.g.
			/// ax_ 3, ay_ 1 gives 2 * STEP_X before the offset. Types other than 0 and 1 get no
			/// offset.
			/// </summary>
			public int x_
			{
				get
				{
					int px = ax_ * Map.STEP_X - ay_ * Map.STEP_X;
					if (type_ == 0)
					{
						px += Map.STEP_X - 16;
					}
					else if (type_ == 1)
					{
						if (workLv_ == 0)
						{
							px += Map.STEP_X - 16;
						}
						else if (workLv_ == 1)
						{
							px += 9;
						}
					}

					return px;
				}
			}

			/// <summary>
			/// Isometric screen y: (ax_ + ay_) * STEP_Y plus the matching offset for type and
			/// level.
			/// </summary>
			public int y_
			{
				get
				{
					int py = ay_ * Map.STEP_Y + ax_ * Map.STEP_Y;
					if (type_ == 0)
					{
						py += Map.STEP_Y * 2 - 12;
					}
					else if (type_ == 1)
					{
						if (workLv_ == 0)
						{
							py += Map.STEP_Y * 2 - 6;
						}
						else if (workLv_ == 1)
						{
							py += 7;
						}
					}

					return py;
				}
			}
		
			/// <summary>
			/// Type and level combinations other than the four listed leave seb_ unchanged.
			/// </summary>
			public void ResetSeb()
			{
				if (type_ == 0)
				{
					if (workLv_ == 0)
					{
						seb_ = 33;
					}
					else if (workLv_ == 1)
					{
						seb_ = 35;
					}
				}
				else if (type_ == 1)
				{
					if (workLv_ == 0)
					{
						seb_ = 20;
					}
					else if (workLv_ == 1)
					{
						seb_ = 39;
					}
				}
			}

			public int GetWorkPow()
			{
				// Life removed per work tick; with life 100, level 0 drops below zero on the 51st
				// tick (100 - 2 * 51 = -2).
				return (workLv_ == 0) ? 2 : 4;
			}

			/// <summary>
			/// 構築対象のチップモデル取得.
			/// </summary>
			public data.DevelopChip GetChipModel()
			{
				// developChipID_ comes from AddWorker or Load and indexes the shared developChip_
				// table.
				return apdat_.developChip_[developChipID_];
			}

			/// <summary>
			/// 構築対象のチップ取得.
			/// </summary>
			public MapChip GetChip()
			{
				MapChip chip = (MapChip)apdat_.player_.GetCurrentMap().GetAryBaseChip(ax_, ay_);
				return chip;
			}
			
			/// <summary>
			/// オブジェクトアニメーション更新処理.
			/// </summary>
			/// <returns>生存フラグ</returns>
			public bool Update()
			{
				//構築中
				if (workStep_ == 0)
				{
					// Level 0 animates and drains every tick; level 1 first plays seb 35 (or 39)
					// until frame_ wraps to 0, then switches to 36 (or 40), and only that second
					// sprite drains life.
					if (type_ == 0)
					{
						if (workLv_ == 0)
						{
							//工具アニメーション
							frame_ = (frame_ + 1) % apdat_.resGame_.seb[seb_].GetMaxFrame();

							//体力更新
							life_ -= GetWorkPow();
						}
						else if (workLv_ == 1)
						{
							//工具アニメーション
							if (seb_ == 35)
							{
								frame_ = (frame_ + 1) % apdat_.resGame_.seb[seb_].GetMaxFrame();
								if (frame_ == 0) {
									seb_ = 36;
								}
							}
							else if (seb_ == 36)
							{
								//体力更新
								life_ -= GetWorkPow();
								frame_ = (frame_ + 1) % apdat_.resGame_.seb[seb_].GetMaxFrame();
							}
						}
					}
					else if (type_ == 1)
					{
						if (workLv_ == 0)
						{
							//工具アニメーション
							frame_ = (frame_ + 1) % apdat_.resGame_.seb[seb_].GetMaxFrame();

							//体力更新
							life_ -= GetWorkPow();
						}
						else if (workLv_ == 1)
						{
							//工具アニメーション
							if (seb_ == 39)
							{
								frame_ = (frame_ + 1) % apdat_.resGame_.seb[seb_].GetMaxFrame();
								if (frame_ == 0)
								{
									seb_ = 40;
								}
							}
							else if (seb_ == 40)
							{
								//体力更新
								life_ -= GetWorkPow();
								frame_ = (frame_ + 1) % apdat_.resGame_.seb[seb_].GetMaxFrame();
							}
						}
					}

					// Life must fall below zero, not just reach it; the chip's develop_[1] is set
					// to -1, and step 1 starts from count 0 and frame 0.
					if (life_ < 0)
					{
						//終了フラグを設置
						GetChip().develop_[1] = -1;
						count_ = 0;//カウント開始
						workStep_ = 1;//次のステップ
						frame_ = 0;

						if (type_ == 0 && workLv_ == 1)
						{
							seb_ = 37;
						}
						else if (type_ == 1 && workLv_ == 1)
						{
							seb_ = 41;
						}
					}
				}
				//完成した建物を表示する
				else if (workStep_ == 1)
				{
					// Step 1 ends once count_ squared reaches 90: count 9 gives 81, count 10 gives
					// 100, so it lasts 10 ticks. Draw uses the same count_ * count_ for the fade
					// and the rotation.
					count_++;
					if (90 <= count_ * count_)
					{
						count_ = 0;
						workStep_ = 2;//次のステップ
					}
				}
				//獲得アイテムを表示する
				else if (workStep_ == 2)
				{
					count_++;
					// Step 2 ends on the tick count_ reaches 11; gets_ is merged by item id,
					// summing num for ids already present and adding new pairs otherwise, then
					// false tells the manager to remove this worker.
					if (10 < count_)
					{
						//獲得アイテムを管理外アイテム登録
						for (int i = 0; i < gets_.Count; i++)
						{
							int id = gets_[i][0];
							int num = gets_[i][1];
							bool check = true;
							for (int j = 0; j < parent_.totalGets_.Count; j++)
							{
								if (parent_.totalGets_[j][0] == id)
								{
									parent_.totalGets_[j][1] += num;
									check = false;
									break;
								}
							}
							if (check)
							{
								parent_.totalGets_.Add(new int[] { id, num });
							}
						}
						
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// 描画処理.
			/// </summary>
			public void Draw(Graphics g, int ofsX, int ofsY)
			{
				int x = x_ + ofsX;
				int y = y_ + ofsY;

				apdat_.resGame_.DrawSeb(g, x, y, seb_, frame_);

				if (workStep_ == 0)
				{
					//体力を数える
					int hp = 100 - Lib.GetRatio(life_, GetChipModel().GetLife());
					Lib.DrawMater(g, 46, x - 12, y - 30, hp, null);
				}
				else if (workStep_ == 1)
				{
					MapChip chip = GetChip();
					data.DevelopChip model = GetChipModel();
					Seb seb = model.GetSeb();
					ResourceManager imgRsm = seb.GetManager();

					// Frame 1 is drawn if the seb has more than one frame; the alpha comes from
					// Graph.Easing driven by count_ * count_, the value step 1 stops at 90.
					if (type_ == 1)
					{
						int cx = chip.x_ + ofsX;
						int cy = chip.y_ + ofsY;
						int frame = 0;
						if (1 < seb.GetMaxFrame())
						{
							frame = 1;
						}

						//完成したゲレンデを表示する
						int alpha = Graph.Easing(255, 0, 90, count_ * count_, 80);
						Lib.SetAlpha(g, alpha);
						seb.DrawFrame(g, cx, cy, imgRsm.img, frame, -1);
						Lib.ClearAlpha(g);
					}
					else if (type_ == 0)
					{
						// The sprites are drawn twice around a pivot at the bottom centre of the
						// bounding rect: pass 0 clips to the bottom heightCarve pixels without
						// rotation, and pass 1 clips to the rest and rotates by count_ squared,
						// capped at 90.
						int[][] aryAry = seb.GetSprites(model.frame_);
						int[] sprite = aryAry[0];
						int[] imgInfo = imgRsm.img[sprite[1]].GetOptimize(sprite[2] / sprite[4], sprite[3] / sprite[5], 0);

						short[] bounds = seb.GetBoundingRect(model.frame_);
						int seX = bounds[0];
						int seY = bounds[1];
						int seW = bounds[2];
						int seH = bounds[3];
						if (imgInfo != null)
						{
							int imgH = imgInfo[2];
							int imgOfsY = imgInfo[6];
							seH = imgH + imgOfsY;
						}
						int cx = chip.x_ + ofsX;
						int cy = chip.y_ + ofsY;

						//完成したリフトを表示する
						int px = cx + seX + seW / 2;
						int py = cy + seY + seH;
						// Pass 1 pushes two matrices, translate then rotate, and pops both, so the
						// matrix stack stays balanced.
						for (int i = 0; i < 2; i++)
						{
							g.PushMatrix(Matrix.Translate(px, py));
							if (i == 1)
							{
								int rotate = count_ * count_;
								if (90 < rotate)
								{
									rotate = 90;
								}
								g.PushMatrix(Matrix.Rotate(rotate, 0, 0));
							}
							for (int j = 0; j < aryAry.Length; j++)
							{
								sprite = aryAry[j];
								if (sprite[1] < 0)
								{
									continue;
								}
								Matrix matrix = Matrix.Translate(sprite[6] - seW / 2, sprite[7] - seY - seH);
								g.PushMatrix(matrix);
								int heightCarve = 20;
								if (i == 0)
								{
									g.SetImageClip(0, seH - heightCarve, seW, heightCarve);
								}
								else
								{
									g.SetImageClip(0, 0, seW, seH - heightCarve);
								}
								g.DrawImage(imgRsm.img[sprite[1]], 0, 0, sprite[2], sprite[3], sprite[4], sprite[5]);
								g.ClearImageClip();
								g.PopMatrix();
							}

							g.PopMatrix();
							if (i == 1)
							{
								g.PopMatrix();
							}
						}
					}
				}
				//獲得アイテムを表示する
				else if (workStep_ == 2)
				{
					MapChip chip = GetChip();
					int[] center = chip.GetCellCenter();
					center[0] += ofsX;
					center[1] += ofsY;

					// y2 grows by 204 per tick and is capped at 4096, e.g. count 5 gives 1020;
					// each item is stacked 16 pixels above the previous one.
					int y2 = 204 * count_;
					if (4096 < y2)
					{
						y2 = 4096;
					}
					for (int i = 0; i < gets_.Count; i++)
					{
						Get.Draw(g, center[0], center[1] - i * 16 + Lib.Bezier(0, -60, 0, y2) - 16, 2, Get.Harvest(gets_[i][0], gets_[i][1]), false, false, true, 1.0f);
					}
					apdat_.DrawEffect(g, center[0], center[1], 6, count_);
				}
			}

			/// <summary>
			/// ログ記録用のセーブメソッド。
			/// </summary>
			public void Save(OutputStream os)
			{
				// Field order must match Load exactly; a new field goes into both methods at the
				// same position.
				StreamUtil.WriteInt(os, ax_);
				StreamUtil.WriteInt(os, ay_);
				StreamUtil.WriteInt(os, developChipID_);
				StreamUtil.WriteInt(os, workStep_);
				StreamUtil.WriteInt(os, type_);
				StreamUtil.WriteInt(os, workLv_);

				StreamUtil.WriteInt(os, life_);
				StreamUtil.WriteInt(os, frame_);
				StreamUtil.WriteInt(os, count_);
				StreamUtil.WriteInt(os, seb_);
				StreamUtil.WriteInt(os, gets_.Count);
				for (int i = 0; i < gets_.Count; i++)
				{
					Lib.WriteIntArray(os, gets_[i]);			// item.id, num
				}
			}

			/// <summary>
			/// ログ記録用のロードメソッド。
			/// </summary>
			public void Load(InputStream ism)
			{
				ax_ = StreamUtil.ReadInt(ism);
				ay_ = StreamUtil.ReadInt(ism);
				developChipID_ = StreamUtil.ReadInt(ism);

				workStep_ = StreamUtil.ReadInt(ism);
				type_ = StreamUtil.ReadInt(ism);
				workLv_ = StreamUtil.ReadInt(ism);

				life_ = StreamUtil.ReadInt(ism);
				frame_ = StreamUtil.ReadInt(ism);
				count_ = StreamUtil.ReadInt(ism);
				seb_ = StreamUtil.ReadInt(ism);
				int num = StreamUtil.ReadInt(ism);
				gets_ = new List<int[]>();
				for (int i = 0; i < num; i++)
				{
					gets_.Add(Lib.ReadIntArray(ism));
				}
			}
		}
	}
}
