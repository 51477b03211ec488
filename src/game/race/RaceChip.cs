/*
 * Race track tile that is laid out isometrically, carries an optional object model, and draws its
 * ground through the map's light map.
 */
using java.io;
using game.race;
using data;
using kairo.unity.ui;
using main;
using game.map;

namespace game.race
{
	public class RaceChip : ChipExBase {
		
		public RaceMap map_;
		public int baseType_;
		public int frame_;
		public int modelID_ = - 1;
		
		
		public RaceChip (RaceMap map, int ax, int ay) : base (ax, ay) {
			map_ = map;
		}
		
		
		override public bool IsSlope () {
			return groundID_ == 1;
		}
		
		
		/// <summary>
		/// Always -1, so AdjustCarpet skips every race chip.
		/// </summary>
		override public int GetCarpetID () {
			return -1;
		}
		
		
		/// <summary>
		/// Isometric projection of the grid cell. For example, ax_ 3 and ay_ 1 give x_ = (3 - 1) *
		/// 30 = 60 and y_ = (1 + 3) * 15 = 60.
		/// </summary>
		public override int x_ {
			get { return ax_ * RaceMap.STEP_X - ay_ * RaceMap.STEP_X; }
			
		}
		
		
		public override int y_ {
			get { return ay_ * RaceMap.STEP_Y + ax_ * RaceMap.STEP_Y; }
			
		}
		
		
		public override void Draw (Graphics g, int ofx, int ofy) {
		}
		
		
		/// <summary>
		/// Draws the ground sprite, then draws it again through MapChip.DrawMapChip with the light
		/// map. The frame is wrapped by the sprite's frame count.
		/// </summary>
		override public void DrawOffScreen (Graphics g, int ofsX, int ofsY) {
			int drawX = x_ + ofsX;
			int drawY = y_ + ofsY;
			apdat_.resRace_.DrawSeb (g, drawX, drawY, apdat_.raceChipList_[groundID_].seb_, 
				groundFrame_);
			Seb seb = apdat_.resRace_.seb[apdat_.raceChipList_[groundID_].seb_];
			MapChip.DrawMapChip (g, map_.lightMap_, ax_, ay_, drawX, drawY, seb, groundFrame_ % 
				seb.GetMaxFrame (), -1, null);
		}
		
		
		public RaceChipModel GetModel () {
			if (modelID_ < 0) {
				return null;
			}
			return apdat_.raceChipList_[modelID_];
		}
		
		
		/// <summary>
		/// Fills and returns the shared bboxTmp_ array. Without a model it is a box CHIP_W wide and
		/// two chip heights tall, starting one chip height above the tile.
		/// </summary>
		override public int[] GetBBox () {
			RaceChipModel model = GetModel ();
			if (model != null) {
				int[] rect = apdat_.resRace_.seb[model.seb_].GetBoundingRect ();
				bboxTmp_[0] = x_ + rect[0];
				bboxTmp_[1] = y_ + rect[1];
				bboxTmp_[2] = rect[2];
				bboxTmp_[3] = rect[3];
			}
			else {
				bboxTmp_[0] = x_;
				bboxTmp_[1] = y_ - RaceMap.CHIP_H;
				bboxTmp_[2] = RaceMap.CHIP_W;
				bboxTmp_[3] = RaceMap.CHIP_H * 2;
			}
			return bboxTmp_;
		}
		
		
		override public bool IsShow () {
			return true;
		}
		
		
		override public bool IsNullModel () {
			return false;
		}
		
		
		override public void UpdateNeighborRouteCost (MapBase map) {
		}
		
		
		override public void Save (OutputStream os) {
		}
		
		
		override public void Load (InputStream ism) {
		}
	
	}
}
