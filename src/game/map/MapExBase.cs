/*
 * Assigns each map chip a ground animation frame from the chips around it, so that slope and
 * carpet tiles pick edge and corner art that matches their neighbours. Both passes read the grid
 * from the subclass's GetMapChips, cast it to ChipExBase rows, and write only groundFrame_. Run
 * AdjustGround after each chip's IsSlope result is settled, because a chip's frame depends on its
 * neighbours' values and not on its own.
 */
using game.map;
using game.race;
using java.io;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.m3d4.util3d;
using main;
using java.util;
using data;




namespace game.map
{
	public abstract class MapExBase : MapBase {
		
		
		public MapExBase (int chipW, int chipH, int stepX, int stepY) : base (chipW, chipH, stepX, 
			stepY) {
		}
		
		
		/// <summary>
		/// Gives each slope chip a frame that encodes which of its eight neighbours are also
		/// slopes. Frames 0 to 3 are straight edges, 4 to 7 are inner corners, 8 to 11 are outer
		/// corners, and -1 is any pattern not listed. Chips that are not slopes are left unchanged.
		/// </summary>
		public void AdjustGround () {
			bool[] isAround = new bool[4];
			bool[] isAround4 = new bool[4];
			ChipExBase[][] chips = (ChipExBase[][])GetMapChips ();
			for (int j = 0; j < chips.Length; j++) {
				for (int i = 0; i < chips[j].Length; i++) {
					ChipExBase chip = chips[j][i];
					if (!chip.IsSlope ()) {
						continue;
					}
					// Neighbours outside the grid count as not slope. The right-hand limit uses
					// the width of row 0, so the grid is assumed to be rectangular.
					bool isTop = 0 <= j - 1;
					bool isBottom = j + 1 < chips.Length;
					bool isLeft = 0 <= i - 1;
					bool isRight = i + 1 < chips[0].Length;
					bool isAroundSlope1 = isTop && chips[j - 1][i].IsSlope ();
					bool isAroundSlope2 = isBottom && chips[j + 1][i].IsSlope ();
					bool isAroundSlope3 = isLeft && chips[j][i - 1].IsSlope ();
					bool isAroundSlope4 = isRight && chips[j][i + 1].IsSlope ();
					isAround4[0] = isTop && isLeft && chips[j - 1][i - 1].IsSlope ();
					isAround4[1] = isTop && isRight && chips[j - 1][i + 1].IsSlope ();
					isAround4[2] = isBottom && isLeft && chips[j + 1][i - 1].IsSlope (
					);
					isAround4[3] = isBottom && isRight && chips[j + 1][i + 1].IsSlope (
					);
					// When all four side neighbours are slopes, only the diagonals can mark an
					// inner corner. Exactly one missing diagonal picks frame 7, 5, 4 or 6. Zero or
					// several missing diagonals give -1.
					if (isAroundSlope1 && isAroundSlope2 && isAroundSlope3 && isAroundSlope4) {
						if (!isAround4[0] && isAround4[1] && isAround4[2] && isAround4[3]) {
							//1111 0111
							chip.groundFrame_ = 7;
						}
						else if (isAround4[0] && !isAround4[1] && isAround4[2] && isAround4[3]) {
							//1111 1011
							chip.groundFrame_ = 5;
						}
						else if (isAround4[0] && isAround4[1] && !isAround4[2] && isAround4[3]) {
							//1111 1101
							chip.groundFrame_ = 4;
						}
						else if (isAround4[0] && isAround4[1] && isAround4[2] && !isAround4[3]) {
							//1111 1110
							chip.groundFrame_ = 6;
						}
						else {
							chip.groundFrame_ = -1;
						}
					}
					else {
						// Exactly one missing side neighbour gives a straight edge. For example,
						// no slope above but slopes below, left and right gives frame 2.
						if (!isAroundSlope1 && isAroundSlope2 && isAroundSlope3 && isAroundSlope4) {
							chip.groundFrame_ = 2;
						}
						else if (isAroundSlope1 && !isAroundSlope2 && isAroundSlope3 && isAroundSlope4) {
							chip.groundFrame_ = 0;
						}
						else if (isAroundSlope1 && isAroundSlope2 && !isAroundSlope3 && isAroundSlope4) {
							chip.groundFrame_ = 3;
						}
						else if (isAroundSlope1 && isAroundSlope2 && isAroundSlope3 && !isAroundSlope4) {
							chip.groundFrame_ = 1;
						}
						else if (!isAroundSlope1 && isAroundSlope2 && !isAroundSlope3 && isAroundSlope4) {
							// Two adjacent missing sides give an outer corner. Here the top and
							// left are missing, which gives frame 11.
							chip.groundFrame_ = 11;
						}
						else if (!isAroundSlope1 && isAroundSlope2 && isAroundSlope3 && !isAroundSlope4) {
							chip.groundFrame_ = 9;
						}
						else if (isAroundSlope1 && !isAroundSlope2 && !isAroundSlope3 && isAroundSlope4) {
							chip.groundFrame_ = 8;
						}
						else if (isAroundSlope1 && !isAroundSlope2 && isAroundSlope3 && !isAroundSlope4) {
							chip.groundFrame_ = 10;
						}
						else {
							chip.groundFrame_ = -1;
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// Chooses a carpet frame from which side neighbours have the same carpet ID. Chips with a
		/// negative carpet ID are skipped.
		/// </summary>
		public void AdjustCarpet () {
			bool[] isAround = new bool[4];
			ChipExBase[][] chips = (ChipExBase[][])GetMapChips ();
			for (int j = 0; j < chips.Length; j++) {
				for (int i = 0; i < chips[j].Length; i++) {
					ChipExBase chip = chips[j][i];
					int carpetID = chips[j][i].GetCarpetID ();
					if (carpetID < 0) {
						continue;
					}
					bool isAround1 = 0 <= j - 1;
					bool isAround2 = j + 1 < chips.Length;
					bool isAround3 = 0 <= i - 1;
					bool isAround4 = i + 1 < chips[0].Length;
					isAround[0] = isAround1 && chips[j - 1][i].GetCarpetID () == carpetID;
					isAround[1] = isAround2 && chips[j + 1][i].GetCarpetID () == carpetID;
					isAround[2] = isAround3 && chips[j][i - 1].GetCarpetID () == carpetID;
					isAround[3] = isAround4 && chips[j][i + 1].GetCarpetID () == carpetID;
					// Packs the four matches into bits: 0x01 for above, 0x02 for below, 0x04 for
					// left and 0x08 for right. For example, matches above and to the right give
					// 0x09, which selects frame 12.
					int aroundFlag = 0;
					if (isAround[0]) {
						aroundFlag |= 0x01;
					}
					if (isAround[1]) {
						aroundFlag |= 0x02;
					}
					if (isAround[2]) {
						aroundFlag |= 0x04;
					}
					if (isAround[3]) {
						aroundFlag |= 0x08;
					}
					// The chain lists all sixteen bit patterns, so every carpet chip is given a
					// frame from 0 to 15.
					if (aroundFlag == 0) {
						chip.groundFrame_ = 0;
					}
					else if (aroundFlag == (0x04 | 0x08)) {
						chip.groundFrame_ = 1;
					}
					else if (aroundFlag == (0x01 | 0x02)) {
						chip.groundFrame_ = 2;
					}
					else if (aroundFlag == 0x0F) {
						chip.groundFrame_ = 3;
					}
					else if (aroundFlag == (0x08)) {
						chip.groundFrame_ = 4;
					}
					else if (aroundFlag == (0x02)) {
						chip.groundFrame_ = 5;
					}
					else if (aroundFlag == (0x04)) {
						chip.groundFrame_ = 6;
					}
					else if (aroundFlag == (0x01)) {
						chip.groundFrame_ = 7;
					}
					else if (aroundFlag == (0x01 | 0x02 | 0x08)) {
						chip.groundFrame_ = 8;
					}
					else if (aroundFlag == (0x02 | 0x04 | 0x08)) {
						chip.groundFrame_ = 9;
					}
					else if (aroundFlag == (0x01 | 0x04 | 0x08)) {
						chip.groundFrame_ = 10;
					}
					else if (aroundFlag == (0x01 | 0x02 | 0x04)) {
						chip.groundFrame_ = 11;
					}
					else if (aroundFlag == (0x01 | 0x08)) {
						chip.groundFrame_ = 12;
					}
					else if (aroundFlag == (0x02 | 0x04)) {
						chip.groundFrame_ = 13;
					}
					else if (aroundFlag == (0x02 | 0x08)) {
						chip.groundFrame_ = 14;
					}
					else if (aroundFlag == (0x01 | 0x04)) {
						chip.groundFrame_ = 15;
					}
				}
			}
		}
	
	}
}
