/*
 * Holds one grid cell's path-search state: its accumulated and estimated costs, its cell position,
 * the cell it was reached from, and a flag byte.
 */
using java.io;
using game.race;
using data;

namespace game.map
{
	public class RouteNode {
		
		public int cost_;
		public int hcost_;
		public int x_;
		public int y_;
		public int fromX_;
		public int fromY_;
		public sbyte flag_;
		/// <summary>
		/// The flags are distinct powers of two, so several can be OR-ed together into flag_.
		/// </summary>
		public static sbyte FLAG_FIX = 1;
		public static sbyte FLAG_QUEUE = 2;
		public static sbyte FLAG_GOAL = 4;
		public static sbyte FLAG_LAST_GOAL = 8;
		public static sbyte FLAG_NEIGHBOR = 16;
		
		
		public RouteNode () {
		}
		
		
		/// <summary>
		/// Starts the cell unvisited: both costs are int.MaxValue, there is no predecessor (-1,
		/// -1), and no flags are set.
		/// </summary>
		public RouteNode (int x, int y) {
			cost_ = int.MaxValue;
			hcost_ = int.MaxValue;
			x_ = x;
			y_ = y;
			fromX_ = -1;
			fromY_ = -1;
			flag_ = 0;
		}
	
	}
}
