/*
 * Animal model record that draws one sprite-animation frame from the animal resource, using its
 * own image wherever the frame refers to shared image index 0.
 */
using main;
using ext.util;
using kairo.unity.ui;

namespace data
{
	public class AnimalModel : BaseData
	{
		public const int ID_COW			= 0; // 牛
		public const int ID_SHEEP		= 1; // 羊
		public const int ID_CHICKEN	    = 2; // ニワトリ
		public const int ID_PENGUIN	    = 3; // ペンギン
		
		public int imgID_;
			
		public AnimalModel ()
		{
		}
		
		public override void DataLoad(StringArrayStream sa)
		{
			id_    = sa.Get<int>();
			imgID_ = sa.Get<int>();
		}
		
		public void Draw(Graphics g, float x, float y, int seb, int frame){
			int[][] sps = BaseData.apdat_.resAnimal_.seb[seb].GetSprites(frame);
			bool horizontal = BaseData.apdat_.resAnimal_.seb[seb].IsFlipHorizontal();
			for(int i = 0; i < sps.Length; i++){
				int[] s = sps[i];
				// Index 0 means this animal's own image, imgID_, and negative indexes are skipped.
				// Index 50 is drawn directly with an offset, which only penguins get: 6 or -6
				// pixels across depending on the flip, and 4 up.
				int imgID = s[1];
				kairo.unity.ui.Image img = null;
				//アニマルのスプライトはアニメ差分用の0の画像が存在するため」、特別な処理魏
				if(imgID == 0)
				{
					img = BaseData.apdat_.resAnimal_.img[imgID_];
				}else if(imgID < 0){
					continue;
				}else if(imgID == 50)
				{
					int oX = 0;
					int oY = 0;
					if(id_ == ID_PENGUIN)
					{
						oX = (horizontal) ? 6 : -6;
						oY = -4;
					}
					img = BaseData.apdat_.resAnimal_.img[imgID];
					g.DrawImage(img, s[6]+x+oX, s[7]+y+oY, s[2], s[3], s[4], s[5]);
					continue;
				}else{
					img = BaseData.apdat_.resAnimal_.img[imgID];
				}
				// Image slots that are empty in the resource are skipped rather than drawn.
				if(img == null) continue;
				Lib.DrawSprite(g, img, s, x, y);
			}
		}
	}
}
