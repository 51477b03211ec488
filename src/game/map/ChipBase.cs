using java.io;
using kairo.unity.ui;
using main;

namespace game.map
{
	/// <summary>
	/// One cell of an isometric grid: its cell (ax_, ay_) and the pixel position (x_, y_) of the
	/// top-left corner of its bounding box.
	/// </summary>
	public abstract class ChipBase
	{
		public static AppData apdat_;

		public int ax_;
		public int ay_;

		/// <summary>
		/// Shared result buffer of GetBBox.
		/// </summary>
		public int[] bboxTmp_ = new int[4];

		public ChipBase(int ax, int ay)
		{
			ax_ = ax;
			ay_ = ay;
			apdat_ = AppData.GetInstance();
		}

		public abstract int x_ { get; }

		public abstract int y_ { get; }

		public abstract void Draw(Graphics g, int ofsX, int ofsY);

		/// <summary>
		/// Draws the chip's static ground into the map's offscreen layer.
		/// </summary>
		public abstract void DrawOffScreen(Graphics g, int ofsX, int ofsY);

		/// <summary>
		/// {x, y, w, h} in map pixels of everything the chip draws.
		/// </summary>
		public abstract int[] GetBBox();

		public abstract bool IsShow();

		public abstract bool IsNullModel();

		/// <summary>
		/// Recomputes the cost of stepping from this chip to each neighbour.
		/// </summary>
		public abstract void UpdateNeighborRouteCost(MapBase map);

		public abstract void Save(OutputStream os);

		public abstract void Load(InputStream ism);
	}
}
