using kairo.unity.ui;
using ext.util;

namespace game
{
	namespace map
	{
		/// <summary>
		/// 大型建築物を扱う基底クラス.
		/// </summary>
		public abstract class BuildBase
		{
			public static main.AppData apdat_;

			/// <summary>
			/// 親となるマップチップ.
			/// </summary>
			public MapChip parent_;

			/// <summary>
			/// エリアに存在するマップチップ.
			/// </summary>
			public MapChip[][] areaChips_;

			/// <summary>
			/// xy逆転フラグ（方向転換した センター家系マップ 専用）.
			/// </summary>
			public bool reverse_ = false;

			/// <summary>
			/// xポジション.
			/// </summary>
			public int x_ { get { return parent_.x_; } }

			/// <summary>
			/// yポジション.
			/// </summary>
			public int y_ { get { return parent_.y_; } }

			/// <summary>
			/// 建物が形成するエリアの中心を基準にするAXポジション.
			/// </summary>
			public int ax_ { get { return parent_.ax_; } }

			/// <summary>
			/// 建物が形成するエリアの中心を基準にするAYポジション.
			/// </summary>
			public int ay_ { get { return parent_.ay_; } }

			/// <summary>
			/// マップチップ Xそろい数.
			/// </summary>
			public int width_ { get { return areaChips_[0].Length; } }

			/// <summary>
			/// マップチップ Yそろい数.
			/// </summary>
			public int height_ { get { return areaChips_.Length; } }

			public BuildBase(MapChip chip)
			{
				parent_ = chip;
				apdat_ = main.AppData.GetInstance();
			}

			/// <summary>
			/// 建物が形成するエリアを設定する.
			/// </summary>
			public void SetArea(Map map, int w, int h, bool reverse)
			{
				this.reverse_ = reverse;
				if (reverse)
				{
					int temp = w;
					w = h;
					h = temp;
				}
				areaChips_ = new MapChip[h][];
				for (int i = 0; i < areaChips_.Length; i++)
				{
					areaChips_[i] = new MapChip[w];
				}
				int chipAx = parent_.ax_;
				int chipAy = parent_.ay_;
				for (int y = 0; y < areaChips_.Length; y++)
				{
					for (int x = 0; x < areaChips_[y].Length; x++)
					{
						// The parent chip is the bottom-right corner of the area. For example, w =
						// 2 and h = 3 at (10, 10) covers ax 9 to 10 and ay 8 to 10. Indexes below
						// 0 throw.
						areaChips_[y][x] = map.mapchips_[chipAy - (h - 1) + y][chipAx - (w - 1) + x];
						areaChips_[y][x].building_ = this;
					}
				}
			}

			/// <summary>
			/// 建物が形成するエリアを解除する.
			/// </summary>
			public void ClearArea()
			{
				for (int y = 0; y < areaChips_.Length; y++)
				{
					for (int x = 0; x < areaChips_[y].Length; x++)
					{
						// The parent chip is cleared again after the loop, so it loses its
						// building even if it lies outside the area.
						areaChips_[y][x].building_ = null;
						areaChips_[y][x] = null;
					}
				}
				parent_.building_ = null;
			}

			/** 破棄処理 */
			public virtual void Dispose()
			{
				ClearArea();
			}

			/// <summary>
			/// 大型オブジェクトに含まれるAX AY AW AHを取得する.
			/// </summary>
			public int[] GetAryArea()
			{
				int aw = width_;
				int ah = height_;
				int ax = parent_.ax_ - (aw - 1);
				int ay = parent_.ay_ - (ah - 1);
				return new int[] { ax, ay, aw, ah };
			}

			/// <summary>
			/// 道に接している面で、　指定範囲内（道を含む）に座標を持つ点線の数を数える.
			/// </summary>
			public int GetWayNum(int boxX, int boxY, int boxW, int boxH)
			{
				int total = 0;

				// Turns width and height into inclusive offsets for the range test below.
				boxW--;
				boxH--;
				for (int y = 0; y < areaChips_.Length; y++)
				{
					for (int x = 0; x < areaChips_[y].Length; x++)
					{
						MapChip mapc = areaChips_[y][x];
						for (int i = 0; i < mapc.neighborRouteCost_[1].Length; i++)
						{
							// A negative cost means no route in that direction.
							if (mapc.neighborRouteCost_[1][i] < 0)
							{
								continue;
							}
							int nax = mapc.ax_ + Lib.DIR_LIST[i][0];
							int nay = mapc.ay_ + Lib.DIR_LIST[i][1];
							int cx = x + Lib.DIR_LIST[i][0];
							int cy = y + Lib.DIR_LIST[i][1];
							// A neighbour inside the building's own area is not counted as an
							// outside edge.
							if (Lib.CheckLength(areaChips_, cx, cy))
							{
								continue;
							}
							// Edges whose neighbour tile lies outside the given box are skipped.
							if (!((boxX <= nax && nax <= boxX + boxW) && (boxY <= nay && nay <= boxY + boxH)))
							{
								continue;
							}

							total++;
						}
					}
				}

				return total;
			}

			private static int[] GetSizeTmp_ = new int[2];
			/// <summary>
			/// マップチップ Xそろい数、Yそろい数を取得.
			/// </summary>
			public int[] GetSize()
			{
				data.ChipModel chipModel = GetModel();
				Seb seb = GetSeb();

				//マップチップ Xそろい数、Yそろい数.
				int width = chipModel.width_;
				int height = chipModel.height_;
				if (seb.IsFlipHorizontal())
				{
					width = chipModel.height_;
					height = chipModel.width_;
				}

				// Returns a shared static array, so the next call overwrites it. Copy the values
				// if you need to keep them.
				GetSizeTmp_[0] = width;
				GetSizeTmp_[1] = height;
				return GetSizeTmp_;
			}

			/// <summary>
			/// 建物が形成するエリアを設定する.
			/// </summary>
			public abstract void SetArea(Map map);

			/// <summary>
			/// 描画処理.
			/// </summary>
			public abstract void Draw(Graphics g, int x, int y);

			/// <summary>
			/// オフスクリーン描画処理.
			/// </summary>
			public abstract void DrawOffScreen(Graphics g, int x, int y);

			/// <summary>
			/// 建物モデルを取得.
			/// </summary>
			public abstract data.ChipModel GetModel();

			/// <summary>
			/// 建物Sebを取得.
			/// </summary>
			public abstract Seb GetSeb();

			/// <summary>
			/// frame値を取得.
			/// </summary>
			public abstract int GetFrame();
		}
	}
}
