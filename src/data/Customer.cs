/*
 * Customer holds one customer's master data, read by DataLoad, and per-game state, set by NewGame
 * or restored by Load. It derives stats from both: GetParam scales a level-based value by the
 * interest ratio, and GetEquipParam adds what equipped items give. Equipment lives in equip_ as
 * item ids indexed by Ski type, with -1 meaning empty, and style_ picks which foot type is the
 * active style. The Draw methods fetch sprite rows for a seb and frame from apdat_ resources. Each
 * row holds a part type, a source rectangle, an offset and flip flags. Save and Load must keep the
 * same field order.
 */
using kairo.unity.ui;
using kairo.unity.util;
using kairo.common.cfg;
using ext.ui;
using ext.util;
using System.Collections.Generic;
using java.io;

namespace data{
public class Customer : BaseData{
	public const int HEAD_EQUIP_NONE = -1;
	public const int HEAD_EQUIP_SMALL = 0;
	public const int HEAD_EQUIP_BRIRILIN = 1;
	public const int GENDER_MAN = 0;
	public const int GENDER_WOMAN = 1;
	public static int[] SHOP_BUY_RATE = new int[]{120,200,280,360};	//ショップ購入に対する満足度アップ

	//マスターデータ
	public string name_;
	/// <summary>
	/// Compared with the HEAD_EQUIP_ constants in GetGenre, and passed to DrawWearBody, where it
	/// shifts the ear item's source row.
	/// </summary>
	public int spHeadEquip_;
	public int spImgHead_;  //個別定義１：顔画像番号(-1の場合はデフォルトを使用)
	public int spImgNude_;  //個別定義２：体画像番号(-1の場合はデフォルトを使用)
	public int spImgWear_;  //個別定義３：運動着画像番号(-1の場合はデフォルトを使用)
	public sbyte noUse_;	//直接呼出不可
	public sbyte firstFind_;
	public sbyte firstVisitor_;
	public int rallySkill_;
	public int gender_;	//0:male 1:female
	public static string[] GENDER_LIST = new string[]{"男","女"};
	public int age_;	//0:chaild 1:adult 2:middle 3:aged
	public static string[] AGE_LIST = new string[]{"子供","成人","中年","老人"};
	public const int AGE_CHILD = 0;
	public const int AGE_ADULT = 1;
	public const int AGE_MIDDLE = 2;
	public const int AGE_AGED = 3;
	public int imgHead_;
	public int imgSummerBody_;
	public int imgWinterBody_;
	public int defInterest_;
	public int maxInterest_;
	public int[][] defParam_;
	public int defMoney_;
	public int[][][] harvest_;
	public string explain_;

	//セーブデータ
	public int interest_; //スキー上達ポイント値(0:初心者 maxInterest:満点)
	public int interestLv_;
	public int entryNum_;
	public int popular_;
	private const int KIRAMEKI_MAX = 1000;
	public const int KIRAMEKI_DIV = 500;
	/// <summary>
	/// Grows by KIRAMEKI_DIV for each age step: a child gets 1000, while an aged customer (age_ 3)
	/// gets 1000 + 3*500 = 2500.
	/// </summary>
	public int GetKiramekiMax(){
		return KIRAMEKI_MAX + age_ * KIRAMEKI_DIV;
	}

	/// <summary>
	/// GetParam treats any entry of zero or more as a cached result, and stores each value it
	/// computes here.
	/// </summary>
	public int[] paramCache_ = new int[Ski.PARAM_LIST.Length];
	/// <summary>
	/// Holds one item id per Ski type, or -1 for an empty slot. NewGame sizes it to Ski.TYPE_LIST
	/// and fills it with -1.
	/// </summary>
	public int[] equip_;
	public const int EQUIP_STYLE = 0;
	public const int EQUIP_WEAR = 1;
	public const int EQUIP_HEAD = 2;
	public const int EQUIP_FACE = 3;
	public const int EQUIP_EAR = 4;
	public static string[] EQUIP_LIST = new string[]{"ｽﾀｲﾙ","体","頭","顔","耳"};
	/// <summary>
	/// The Ski type of the foot slot in use. SetEquip changes it when a foot part is equipped, and
	/// GetEquipType maps EQUIP_STYLE to it.
	/// </summary>
	public int style_;
	public int satisfaction_;
	public int satisfactionLv_;
	public LvupObject[] lvo_;
	public int kirameki_;

	public static bool wearChildTrick_ = false;

	/// <summary>
	/// Picks the winter or summer body image from the current season in apdat_.
	/// </summary>
	public int GetBodyImgID(){
		return apdat_.IsWinter() ? imgWinterBody_ : imgSummerBody_;
	}

	/// <summary>
	/// Maps an EQUIP_LIST slot index to a Ski type. The style slot follows style_, and any value
	/// outside the five slots falls back to TYPE_LIFT.
	/// </summary>
	public int GetEquipType(int value){
		switch(value){
		case EQUIP_STYLE:	return style_;
		case EQUIP_WEAR:	return Ski.TYPE_WEAR;
		case EQUIP_HEAD:	return Ski.TYPE_HEAD;
		case EQUIP_FACE:	return Ski.TYPE_FACE;
		case EQUIP_EAR:		return Ski.TYPE_EAR;
		default:	return Ski.TYPE_LIFT;
		}
	}

	/// <summary>
	/// Fields are read in a fixed column order, so moving or adding one read shifts every later
	/// field. Before returning, the method passes the three label lists to Lib.LT.
	/// </summary>
	public override void DataLoad(StringArrayStream sa){
		id_ = sa.GetInt();
		name_ = sa.GetString();
		spHeadEquip_ = sa.GetInt();
		spImgHead_ = sa.GetInt();
		spImgNude_ = sa.GetInt();
		spImgWear_ = sa.GetInt();
		noUse_ = sa.GetByte();
		firstFind_ = sa.GetByte();
		firstVisitor_ = sa.GetByte();
		rallySkill_ = sa.GetInt();
		gender_ = sa.GetInt();
		age_ = sa.GetInt();
		imgHead_ = sa.GetInt();
		imgSummerBody_ = sa.GetInt();
		imgWinterBody_ = sa.GetInt();
		defInterest_ = sa.GetInt();
		maxInterest_ = sa.GetInt();
		defParam_ = sa.GetDoubleArray();
		defMoney_ = sa.GetInt();
		harvest_ = sa.GetIntTripleArray();
		explain_ = sa.GetString();
		Lib.LT(new string[][]{GENDER_LIST,AGE_LIST,EQUIP_LIST});
	}
	/// <summary>
	/// The customer starts visible only if firstFind_ is set, and new_ is 1 exactly when find_ is
	/// 0. Every slot starts empty and the style starts as lift.
	/// </summary>
	public override void NewGame(){
		find_ = firstFind_;
		new_ = find_ == 0 ? (sbyte)1 : (sbyte)0;
		lvo_ = new LvupObject[Ski.PARAM_LIST.Length];
		for(int i = 0; i < lvo_.Length; i++){
			lvo_[i] = CreateLvupObject(i);
		}
		interest_ = defInterest_;
		interestLv_ = 1;
		satisfaction_ = 0;
		satisfactionLv_ = 1;
		equip_ = new int[Ski.TYPE_LIST.Length];
		for(int i = 0; i < equip_.Length; i++){
			equip_[i] = -1;
		}
		style_ = Ski.TYPE_LIFT;	//ﾘﾌﾄ
		kirameki_ = 0;
	}
	/// <summary>
	/// The type argument is ignored, so every parameter levels the same way. Max level is 99 and
	/// the exp figure is lv*lv*1000, so level 3 gives 9000. Load and LoadTakeData call this before
	/// reading, so the delegates exist first.
	/// </summary>
	private LvupObject CreateLvupObject(int type){
		LvupObject ret = new LvupObject();
		ret.SetLvMax(new LvupObject.LvMax(delegate(){ return 99; }));
		ret.SetLvExp(new LvupObject.LvExp(delegate(int lv){return lv * lv * 250 * 4; }));
		return ret;
	}
	/// <summary>
	/// Returns null until interest reaches maxInterest_. After that, rallySkill_ indexes the shared
	/// skill list.
	/// </summary>
	public RallySkill GetSkill(){
		if(!IsMaxInterest()){
			return null;
		}
		return apdat_.rallySkillList_[rallySkill_];
	}
	public string GetSkillName(){
		RallySkill s = GetSkill();
		string ret = Language.LT("ｽｷﾙ:");
		if(s != null){
			ret += s.name_;
		}else{
			ret += Language.LT("？？？？");
		}
		return ret;
	}
	/// <summary>
	/// Gives 0 while the skill is locked or its type differs from the one asked for.
	/// </summary>
	public int GetSkillValue(int type){
		RallySkill s = GetSkill();
		if(s == null || s.type_ != type){
			return 0;
		}
		return s.value_;
	}

	//確率０～１００
	public int GetInterestRatio(){
		return Lib.GetRatio(interest_, maxInterest_);
	}
	public bool IsMaxInterest(){
		return maxInterest_ <= interest_;
	}
	/// <summary>
	/// True once interest is at least half of its maximum, by the 0-100 ratio.
	/// </summary>
	public bool PlaySkiInterest(){
		return 50 <= GetInterestRatio();
	}

	public int GetSatisfactionRatio(){
		return Lib.GetRatio(satisfaction_, GetSatisfactionNextExp());
	}
	/// <summary>
	/// Level 1 needs (1+1)*200 = 400 to fill the satisfaction ratio.
	/// </summary>
	public int GetSatisfactionNextExp(){
		return (satisfactionLv_ + 1) * 200;
	}
	/// <summary>
	/// The id goes under the item's own type, so each type holds one item and a new one replaces
	/// the old. Foot parts also become the active style.
	/// </summary>
	public void SetEquip(Ski ski){
		if(ski.IsFootParts()){
			style_ = ski.type_;
		}
		equip_[ski.type_] = ski.id_;
	}
	public Ski GetStyle(){
		return GetEquip(style_);
	}
	/// <summary>
	/// A negative type or an empty slot yields null. The upper bound of type is not checked here.
	/// </summary>
	public Ski GetEquip(int type){
		if(type < 0){
			return null;
		}
		if(equip_[type] < 0){
			return null;
		}
		return apdat_.skiList_[equip_[type]];
	}
	/// <summary>
	/// Adds cold guard from every non-empty slot in equip_, not just the five EQUIP_LIST slots.
	/// </summary>
	public int GetColdGuard(){
		int ret = 0;
		for(int i = 0; i < equip_.Length; i++){
			if(equip_[i] < 0) continue;
			Ski ski = apdat_.skiList_[equip_[i]];
			ret += ski.GetParam(Ski.PARAM_COLD_GUARD);
		}
		return ret;
	}
	/// <summary>
	/// Uses integer division. With defMoney_ 1000 at level 3: 1000 + (2*100)/2 = 1100, and level 1
	/// gives defMoney_ unchanged.
	/// </summary>
	public int GetMoneyMax(){
		int ret = defMoney_;
		ret += ((satisfactionLv_ - 1) * (defMoney_ / 10)) / 2;
		return ret;
	}
	/// <summary>
	/// Lib.GetLvParam turns the level into a value between defParam_[type][0] and [1]. That value
	/// is scaled by the interest percent, then clamped to at most [1] and at least half of [0].
	/// Example: bounds {20,100}, level value 80, interest 50 gives 40, inside [10,100], so 40 is
	/// cached.
	/// </summary>
	public int GetParam(int type){
		if(0 <= paramCache_[type]) return paramCache_[type];
		int ret = Lib.GetLvParam(lvo_[type].lv_, lvo_[type].lvMax_(),
			defParam_[type][0], defParam_[type][1]);
		int base1 = ret * GetInterestRatio() / 100;
		if(defParam_[type][1] < base1){
			base1 = defParam_[type][1];
		}
		if(base1 < defParam_[type][0] / 2){
			base1 = defParam_[type][0] / 2;
		}
		paramCache_[type] = base1;
		return base1;
	}
	public int GetTotalParam(){
		int ret = 0;
		for(int i = 0; i < Ski.PARAM_LIST.Length; i++){
			ret += GetParam(i);
		}
		return ret;
	}
	/// <summary>
	/// Starts from GetParam and adds the item in each equip slot, then floors the sum at 0. When s
	/// is given, equipped items other than s are skipped if they share s's type or if both are foot
	/// parts. s itself is counted only if it is already equipped.
	/// </summary>
	public int GetEquipParam(int type, Ski s = null){
		int ret = GetParam(type);
		for(int i = 0; i < EQUIP_LIST.Length; i++){
			Ski ski = GetEquip(GetEquipType(i));
			if(ski == null) continue;
			if(s != null && s != ski){
				if(ski.IsFootParts() && s.IsFootParts()) continue;
				if(ski.type_ == s.type_) continue;
			}
			ret += ski.GetParam(type);
		}
		if(ret < 0) ret = 0;
		return ret;
	}
	/// <summary>
	/// Param types 0, 1 and 2 map to state icons 5, 6 and 13, and any other type also draws icon 5.
	/// </summary>
	public static void DrawParamIcon(Graphics g, int type, float x, float y){
		int id = 5;
		switch(type){
		case 0:	id = 5;	break;
		case 1:	id = 6;	break;
		case 2:	id = 13;	break;
		}
		apdat_.DrawStateIcon(g, x, y, id);
	}

	/// <summary>
	/// Adds the boost of each item in the five slots to the base of 3, skipping s, then floors the
	/// result at 0.
	/// </summary>
	public int GetBoostPoint(Ski s = null){
		int ret = 3;	//非初心者として処理
		for(int i = 0; i < EQUIP_LIST.Length; i++){
			Ski ski = GetEquip(GetEquipType(i));
			if(ski == null || ski == s) continue;
			ret += ski.GetBoostPoint();
		}
		if(ret < 0) ret = 0;
		return ret;
	}

	/// <summary>
	/// Every call fills and returns this one static array, so a caller must copy the result before
	/// calling again.
	/// </summary>
	private static int[] GetGenreTmp_ = new int[2];
	public int[] GetGenre(){
		if(spHeadEquip_ == HEAD_EQUIP_BRIRILIN){
			GetGenreTmp_[0] = GENRE_GIRL;
			GetGenreTmp_[1] = GENRE_HEAD;
			return GetGenreTmp_;
		}
		//子供以外
		if(age_ == AGE_CHILD){
			GetGenreTmp_[0] = GENRE_CHILD;
			GetGenreTmp_[1] = GENRE_HEAD;
		}else{
			GetGenreTmp_[0] = GENRE_CHILD;
			GetGenreTmp_[1] = GENRE_GIRL;
		}
		return GetGenreTmp_;
	}

	public bool CheckEquip(Ski ski, bool winter){
		return ski.UseCheck(this, winter);
	}

	private const int AGED_HEAD_Y = 2;
	/// <summary>
	/// Each row gives the x and y offset of an aged head for one head column, where the column is u
	/// / w. Columns from 12 upward get no offset.
	/// </summary>
	private static int[][] AGED_HEAD = new int[][]{
		new int[]{ 0, 2}, new int[]{ 1, 2}, new int[]{ 2, 2}, new int[]{ 2, 2}, new int[]{ 0, 2},
		new int[]{ 2, 2}, new int[]{ 2, 2}, new int[]{ 0, 0}, new int[]{ 2, 2}, new int[]{ 2, 2},
		new int[]{ 0, 2}, new int[]{ 0, 2}
	};

	#region draw

	/// <summary>
	/// A part of type 0 is the body, picked as gender_*3 plus 0 for a child, 1 for adult or middle
	/// age, and 2 for aged, so a middle-aged woman uses image 4. Type 1 is the head, type 3 is
	/// fixed image 20, and other types are skipped. The flip mode is set and reset around each
	/// part, so flips don't leak into the next one.
	/// </summary>
	public void DrawNude(Graphics g, float x, float y, int seb, int frame, bool inWater){
		int[][] drawSet = apdat_.resNude_.seb[seb].GetSprites(frame);
		for(int i = 0; i < drawSet.Length; i++){
			int[] set = drawSet[i];
			if(set[1] < 0) continue;
			int type = set[1];
			Image img = null;
			int u = set[2];
			int v = set[3];
			int w = set[4];
			int h = set[5];
			int ofsX = 0;
			int ofsY = 0;
			if(type == 0){
				if(spImgNude_ != -1){
					img = apdat_.resBody_.img[spImgNude_];
				}else{
					int index = gender_ * 3;
					//大人
					if(age_ == AGE_ADULT || age_ == AGE_MIDDLE){
						index += 1;
					}
					if(age_ == AGE_AGED){
						index += 2;
					}
					img = apdat_.resNude_.img[index];
				}
			}else if(type == 1){
				img = apdat_.resHead_.img[imgHead_];
				GetHeadOffset(ref ofsX, ref ofsY, u, w, set[8]);
			}else if(type == 3){
				img = apdat_.resNude_.img[20];
			}
			if(img == null) continue;
			int reverse = set[8] * Graphics.FLIP_X + set[9] * Graphics.FLIP_Y;
			if(reverse != 0){
				g.SetFlipMode(reverse);
			}
			float px = x + set[6] + ofsX;
			float py = y + set[7] + ofsY;
			g.DrawImage(img, px, py, u, v, w, h);
			// In water, image 10 is drawn over the head with the same source rectangle.
			if(type == 1 && inWater){
				img = apdat_.resNude_.img[10];
				g.DrawImage(img, px, py, set[2], set[3], set[4], set[5]);
			}
			if(reverse != 0){
				g.SetFlipMode(Graphics.FLIP_NONE);
			}
		}
	}

	/// <summary>
	/// Uses the same body index rule as DrawNude, but with swimsuit images. For seb 12 and 13 the
	/// head sits one pixel lower.
	/// </summary>
	public void DrawSwimsuit(Graphics g, float x, float y, int seb, int frame, bool inWater){
		int[][] drawSet = apdat_.resSwim_.seb[seb].GetSprites(frame);
		for(int i = 0; i < drawSet.Length; i++){
			int[] set = drawSet[i];
			if(set[1] < 0) continue;
			int type = set[1];
			Image img = null;
			int u = set[2];
			int v = set[3];
			int w = set[4];
			int h = set[5];
			int ofsX = 0;
			int ofsY = 0;
			if(type == 0){
				if(spImgNude_ != -1){
					img = apdat_.resBody_.img[spImgNude_];
				}else{
					int index = gender_ * 3;
					//大人
					if(age_ == AGE_ADULT || age_ == AGE_MIDDLE){
						index ++;
					}
					if(age_ == AGE_AGED){
						index += 2;
					}
					img = apdat_.resSwim_.img[index];
				}
			}else if(type == 1){
				img = apdat_.resHead_.img[imgHead_];
				GetHeadOffset(ref ofsX, ref ofsY, u, w, set[8]);
				if(seb == 12 || seb == 13){
					ofsY ++;
				}
			}else if(type == 20){
				img = apdat_.resSwim_.img[20];
			}
			if(img == null) continue;
			int reverse = set[8] * Graphics.FLIP_X + set[9] * Graphics.FLIP_Y;
			if(reverse != 0){
				g.SetFlipMode(reverse);
			}
			float px = x + set[6] + ofsX;
			float py = y + set[7] + ofsY;
			g.DrawImage(img, px, py, u, v, w, h);
			if(reverse != 0){
				g.SetFlipMode(Graphics.FLIP_NONE);
			}
		}
	}

	public void GetHeadOffset(ref int ofsX, ref int ofsY, int u, int w, int reversU){
		GetHeadOffset(ref ofsX, ref ofsY, u, w, reversU, age_);
	}
	/// <summary>
	/// For aged heads, the column u / w picks a row of AGED_HEAD, and a flipped sprite mirrors the
	/// x offset: u 96 with w 32 gives column 3, so (2,2). Children get 3 more pixels downward, and
	/// other ages are left unchanged.
	/// </summary>
	public static void GetHeadOffset(ref int ofsX, ref int ofsY, int u, int w, int reversU, int age){
		if(age == AGE_AGED){
			int x = u / w;
			if(x < AGED_HEAD.Length){
				ofsX = AGED_HEAD[x][0];
				ofsY = AGED_HEAD[x][1];
				if(reversU != 0){
					ofsX = -ofsX;
				}
			}
		}else if(age == AGE_CHILD){
			ofsY += 3;
		}
	}

	/// <summary>
	/// Copies of the food, goods and bag sprite tables, built once on the first DrawBody call and
	/// kept for all customers.
	/// </summary>
	private static int[][][] foodSeb_;
	private static int[][][] goodsSeb_;
	private static int[][][] bagSeb_;

	public void DrawBody(Graphics g, float x, float y, int seb, int frame, sbyte smile = 1, int bag = -1, Food food = null, List<int> goods = null, int futonColor = -1, int gender = GENDER_MAN, List<int> harvest = null){
		DrawBody(g, x, y, seb, frame, apdat_.IsWinter(), smile, bag, food, goods, futonColor, gender, harvest);
	}
	/// <summary>
	/// The head moves its source to column 8 when smile is 0. The foot shadow is never flipped. A
	/// bag part is skipped when bag is below 0, and its column is bag times the bag table's width.
	/// </summary>
	public void DrawBody(Graphics g, float x, float y, int seb, int frame, bool winter, sbyte smile = 1, int bag = -1, Food food = null, List<int> goods = null, int futonColor = -1, int gender = GENDER_MAN, List<int> harvest = null){
		if(foodSeb_ == null){
			foodSeb_ = Lib.GetCopySeb(apdat_.resCom_.seb[68]);
		}
		if(goodsSeb_ == null){
			goodsSeb_ = Lib.GetCopySeb(apdat_.resCom_.seb[84]);
		}
		if(bagSeb_ == null){
			bagSeb_ = Lib.GetCopySeb(apdat_.resBody_.seb[62]);
		}
		int[][] drawSet = apdat_.resBody_.seb[seb].GetSprites(frame);
		for(int i = 0; i < drawSet.Length; i++){
			int[] set = drawSet[i];
			if(set == null) continue;
			if(set[1] < 0) continue;
			int type = set[1];
			Image img = null;
			int u = set[2];
			int v = set[3];
			int w = set[4];
			int h = set[5];
			int ofsX = 0;
			int ofsY = 0;
			bool noReverse = false;
			if(type == 0){
				img = apdat_.resBody_.img[winter ? imgWinterBody_ : imgSummerBody_];
			}else if(type == IMAGE_INDEX_HEAD){
				img = apdat_.resHead_.img[imgHead_];
				if(smile == 0){
					u = w * 8;
				}
				GetHeadOffset(ref ofsX, ref ofsY, u, w, set[8]);
			}else if(type == IMAGE_INDEX_EYE){
			}else if(type == IMAGE_INDEX_FUTON){
				if(futonColor != -1){
					img = apdat_.resChip_.img[futonColor];
				}else{
					img = apdat_.resBody_.img[201];
				}
			}else if(type == IMAGE_INDEX_FOOT_SHADOW){
				img = apdat_.resBody_.img[200];
				noReverse = true;
			}else if(type == IMAGE_INDEX_BAG){
				img = apdat_.resBody_.img[202];
				if(bag < 0) continue;
				u = bagSeb_[0][0][4] * bag;
			}else if(type == IMAGE_INDEX_GOODS){
				if(food != null){
					int[] foodSet = foodSeb_[0][0];
					img = apdat_.resCom_.img[foodSet[1]];
					u = foodSet[4] * food.iconU_;
				}else if(goods != null){
					int[] goodSet = goodsSeb_[0][0];
					img = apdat_.resCom_.img[goodSet[1]];
					int reverse_ = set[8] * Graphics.FLIP_X + set[9] * Graphics.FLIP_Y;
					if(!noReverse && reverse_ != 0){
						g.SetFlipMode(reverse_);
					}
					for(int j = 0; j < goods.Count; j++){
						Food f = apdat_.foodList_[goods[j]];	//買出しグッズだけFoodを流用している
						u = goodSet[4] * f.iconU_;
						v = goodSet[5] * f.iconV_;
						g.DrawImage(img, x + set[6] + ofsX, y + set[7] + ofsY - j * 10, u, v, w, h);
					}
					if(!noReverse && reverse_ != 0){
						g.SetFlipMode(Graphics.FLIP_NONE);
					}
					continue;
				}
			}else if(type == IMAGE_INDEX_BOARD){
			}else if(type == IMAGE_INDEX_HEART){
				img = apdat_.resBody_.img[gender == GENDER_MAN ? 204 : 205];
			}else if(type == IMAGE_INDEX_HARVEST && harvest != null){
				int ux = set[6];
				int vy = set[7];
				for(int j = 0; j < harvest.Count; j++){
					Harvest h_ = apdat_.harvestList_[harvest[j]];
					h_.DrawIcon(g, x + ux, y + vy - j * 10);
				}
			}else if(type == IMAGE_INDEX_SIGN){
				img = apdat_.resBody_.img[206];
			}
			if(img == null) continue;
			int reverse = set[8] * Graphics.FLIP_X + set[9] * Graphics.FLIP_Y;
			if(!noReverse && reverse != 0){
				g.SetFlipMode(reverse);
			}
			g.DrawImage(img, x + set[6] + ofsX, y + set[7] + ofsY, u, v, w, h);
			if(!noReverse && reverse != 0){
				g.SetFlipMode(Graphics.FLIP_NONE);
			}
		}
	}

	/// <summary>
	/// Uses spImgHead_ in place of the default head whenever it is 0 or more.
	/// </summary>
	public void DrawWear(Graphics g, float x, float y, int seb, int frame, int[] equip, int angle = -1, int equipFrame = 0, bool bib = false, bool winter = true){
		int img = spImgHead_ < 0 ? imgHead_ : spImgHead_;
		DrawWearBody(g, x, y, seb, frame, img, equip, age_, gender_, angle, equipFrame, bib, winter, spHeadEquip_, spImgWear_);
	}

	/// <summary>
	/// Holds the image id of the first sprite in each frame of wear seb 33, built on first use.
	/// Index 0 is the default bib, 1 is for women and 2 is for children.
	/// </summary>
	private static int[] bibIndex_ = null;

	//5 6 7:ヘアゴム
	private static int[] HEAD_SET = new int[]{Ski.TYPE_EAR, Ski.TYPE_HEAD, Ski.TYPE_FACE};
	/// <summary>
	/// When angle is above 0, the body pivots about (x, y-13). Each part is then translated
	/// relative to that pivot and drawn at (0,0). There is one pop per part, plus the two pops at
	/// the end to match the two pushes, and the push and pop counts must stay equal.
	/// </summary>
	public static void DrawWearBody(Graphics g, float x, float y, int seb, int frame, int imgHead, int[] equip, int age, int gender, int angle = -1, int equipFrame = 0, bool bib = false, bool winter = true, int headEquip = HEAD_EQUIP_NONE, int spWear = -1){
		if(bibIndex_ == null){
			Seb bibSeb = apdat_.resWear_.seb[33];
			bibIndex_ = new int[bibSeb.GetMaxFrame()];
			for(int h = 0; h < bibIndex_.Length; h++){
				bibIndex_[h] = bibSeb.GetSprite(h, 0)[1];
			}
		}
		int[][] drawSet = apdat_.resWear_.seb[seb].GetSprites(frame);
		int bindBegin = 13;
		Ski[] ski = apdat_.skiList_;
		if(0 < angle){
				g.PushMatrix(Matrix.Translate(x, y - bindBegin));
			g.PushMatrix(Matrix.Rotate(angle, 0, 0));
		}
		for(int i = 0; i < drawSet.Length; i++){
			int[] set = drawSet[i];
			if(set == null){
				if(!Config.DEBUG) continue;
				Log.Info("[ seb:" + seb + " frame:" + frame + " max:" + apdat_.resWear_.seb[seb].GetMaxFrame() + " ]");
				continue;
			}
			if(set[1] < 0) continue;
			int type = set[1];
			Image img = null;
			int ofsX = 0;
			int ofsY = 0;
			if(type == 0){	//子供以外
				if(equip[Ski.TYPE_WEAR] != -1){
					// A valid special wear image wins. Otherwise the item's image for the
					// requested season is tried first, then the other season.
					if(Lib.CheckLength(apdat_.resWear_.img, spWear)){
						img = apdat_.resWear_.img[spWear];
					}else{
						for(int j = 0; j < 2; j++){
							bool w = j == 0 ? winter : !winter;
							int id = ski[equip[Ski.TYPE_WEAR]].GetImgID(age, gender, w, 0);
							if(Lib.CheckLength(apdat_.resWear_.img, id)){
								img = apdat_.resWear_.img[id];
								break;
							}
						}
					}
				}
			}else if(type == IMAGE_INDEX_HEAD){
				img = apdat_.resHead_.img[imgHead];
				// A child wearing clothes has the head drawn 3 pixels lower, except for seb 19 and
				// seb 200 or above.
				if(seb != 19 && seb < 200 && equip[Ski.TYPE_WEAR] != -1 && age == AGE_CHILD){	//子供耳隠し
					ofsY += 3;
				}
			}else if(type == 2 && equip[Ski.TYPE_SKII] != -1){
				int id = ski[equip[Ski.TYPE_SKII]].GetImgID(age, gender, winter, 0);
				// A nonzero equipFrame switches to the item's second image when it has one.
				if(equipFrame != 0 && ski[equip[Ski.TYPE_SKII]].GetImgID(age, gender, winter, 1) != -1){
					id = ski[equip[Ski.TYPE_SKII]].GetImgID(age, gender, winter, 1);
				}
				img = apdat_.resSki_.img[id];
			}else if(type == 3 && equip[Ski.TYPE_LIFT] != -1){
				int id = ski[equip[Ski.TYPE_LIFT]].GetImgID(age, gender, winter, 0);
				if(equipFrame != 0 && ski[equip[Ski.TYPE_LIFT]].GetImgID(age, gender, winter, 1) != -1){
					id = ski[equip[Ski.TYPE_LIFT]].GetImgID(age, gender, winter, 1);
				}
				img = apdat_.resSki_.img[id];
			}else if(type == IMAGE_INDEX_WEAR_SHADOW){
				img = apdat_.resWear_.img[200];
			}else if(type == IMAGE_INDEX_HAIR && equip[Ski.TYPE_SNOW_BOARD] != -1){
				int id = ski[equip[Ski.TYPE_SNOW_BOARD]].GetImgID(age, gender, winter ? true : true, 0);
				if(equipFrame != 0 && ski[equip[Ski.TYPE_SNOW_BOARD]].GetImgID(age, gender, winter ? true : true, 1) != -1){
					id = ski[equip[Ski.TYPE_SNOW_BOARD]].GetImgID(age, gender, winter ? true : true, 1);
				}
				if(id < 0) continue;
				img = apdat_.resSki_.img[id];
			}else if(type == IMAGE_INDEX_EAR && equip[3] != -1){
				img = apdat_.resSki_.img[ski[equip[3]].GetImgID(age, gender, winter, 0)];
			}
			if(img == null) continue;
			
			int reverse = set[8] * Graphics.FLIP_X + set[9] * Graphics.FLIP_Y;
			if(reverse != 0){
				g.SetFlipMode(reverse);
			}
			float px = x + set[6] + ofsX;
			float py = y + set[7] + ofsY;
			if(0 < angle){
				g.PushMatrix(Matrix.Translate(set[6] + ofsX, set[7] + bindBegin + ofsY));
				px = py = 0;
			}
			g.DrawImage(img, px, py, set[2], set[3], set[4], set[5]);
			//ビブ描画
			if(type == 0 && bib && equip[Ski.TYPE_WEAR] != -1){
				int biID = bibIndex_[0];
				if(age == AGE_CHILD){
					biID = bibIndex_[2];
				}else if(gender == GENDER_WOMAN){
					biID = bibIndex_[1];
				}
				g.DrawImage(apdat_.resWear_.img[biID], px, py, set[2], set[3], set[4], set[5]);
			}
			//頭部
			if(type == IMAGE_INDEX_HEAD){
				// Ear, head and face items are drawn over the head in that order. An ear item's
				// source row moves down two sprite heights for HEAD_EQUIP_SMALL and one for
				// HEAD_EQUIP_BRIRILIN.
				for(int j = 0; j < HEAD_SET.Length; j++){
					int id = equip[HEAD_SET[j]];
					if(id < 0) continue;
					img = apdat_.resSki_.img[ski[id].GetImgID(age, gender, winter, 0)];
					int height = set[3];
					if(ski[id].type_ == Ski.TYPE_EAR && headEquip != HEAD_EQUIP_NONE){
						if(headEquip == HEAD_EQUIP_SMALL){	//ショッキングピンクウェア
							height += set[5] * 2;
						}else if(headEquip == HEAD_EQUIP_BRIRILIN){
							height += set[5] * 1;
						}
					}
					g.DrawImage(img, px, py, set[2], height, set[4], set[5]);
				}
			}
			
			if(0 < angle){
				g.PopMatrix();
			}
			if(reverse != 0){
				g.SetFlipMode(Graphics.FLIP_NONE);
			}
		}
		if(0 < angle){
			g.PopMatrix();	//translate
			g.PopMatrix();	//rotate
		}
	}

	public void DrawHead(Graphics g, int x, int y, int frame = 0){
		DrawHead(g, x, y, imgHead_, frame);
	}
	/// <summary>
	/// frame steps the source x across by one sprite width.
	/// </summary>
	public static void DrawHead(Graphics g, int x, int y, int imgHead, int frame){
		int[] set = apdat_.resHead_.seb[0].GetSprite(0, 0);
		Image img = apdat_.resHead_.img[imgHead];
		g.DrawImage(img, x + set[6], y + set[7], set[2] + set[4] * frame, set[3], set[4], set[5]);
	}

	private static int[] DrawRallyEquipTmp_;
	/// <summary>
	/// Fills a shared static buffer with this customer's five slot ids, -1 elsewhere, then draws
	/// with no bib, winter images and equipFrame 0.
	/// </summary>
	public void DrawRallyEquip(Graphics g, float x, float y, int seb, int frame, int angle = -1){
		if(DrawRallyEquipTmp_ == null){
			DrawRallyEquipTmp_ = new int[Ski.TYPE_LIST.Length];
		}
		for(int j = 0; j < DrawRallyEquipTmp_.Length; j++) DrawRallyEquipTmp_[j] = -1;
		for(int j = 0; j < EQUIP_LIST.Length; j++){
			int index = GetEquipType(j);
			Ski ski = GetEquip(index);
			DrawRallyEquipTmp_[index] = ski == null ? -1 : ski.id_;
		}
		DrawWear(g, x, y, seb, frame, DrawRallyEquipTmp_, angle, 0, false, true);
	}
	/// <summary>
	/// Returns the waiting seb for lift, ski or snowboard style, and -1 for any other style.
	/// </summary>
	public int GetRallyWaitSeb(){
		int seb = -1;
		if(style_ == Ski.TYPE_LIFT){
			seb = 107;
		}else if(style_ == Ski.TYPE_SKII){
			seb = 201;
		}else if(style_ == Ski.TYPE_SNOW_BOARD){
			seb = 301;
		}
		return seb;
	}
	/// <summary>
	/// The frame colors, drawn outermost first, with each rectangle inset one pixel inside the one
	/// before.
	/// </summary>
	private static int[] COLOR = new int[]{
		Graphics.GetColorOfRGB(41,14,9),
		Graphics.GetColorOfRGB(191,191,191),
		Graphics.GetColorOfRGB(255,255,255),
		Graphics.GetColorOfRGB(188,210,249)
	};
	/// <summary>
	/// The bar is (w-6)*ratio/100 pixels wide, so w 106 at ratio 50 gives 50. Nothing is drawn when
	/// that width is below 1.
	/// </summary>
	public static void DrawMater(Graphics g, int x, int y, int ratio, int w, int barColor, bool frame = true){
		if(frame){
			for(int i = 0; i < COLOR.Length; i++){
				g.SetColor(COLOR[i]);
				g.FillRect(x + i, y + i, w - i * 2, 11 - i * 2);
			}
		}
		int base1 = ((w - 6) * ratio) / 100;
		if (base1 < 1) {
			return;
		}
		g.SetColor(barColor);
		g.FillRect(x + 3, y + 3, base1, 5);
	}
	#endregion draw

	/// <summary>
	/// The base fields are written first, then the level objects with their count, then the
	/// scalars. Load reads them back in exactly this order.
	/// </summary>
	public override void Save(OutputStream os){
		base.Save(os);
		
		StreamUtil.WriteInt(os, lvo_.Length);
		for(int i = 0; i < lvo_.Length; i++){
			lvo_[i].Save(os);
		}

		StreamUtil.WriteInt(os, interest_);
		StreamUtil.WriteInt(os, interestLv_);
		StreamUtil.WriteInt(os, entryNum_);
		StreamUtil.WriteInt(os, popular_);
		Lib.WriteIntArray(os, equip_);
		StreamUtil.WriteInt(os, style_);
		StreamUtil.WriteInt(os, satisfaction_);
		StreamUtil.WriteInt(os, satisfactionLv_);
		StreamUtil.WriteInt(os, kirameki_);
	}

	/// <summary>
	/// Level objects are rebuilt with their delegates before loading, and lv_ is recomputed from
	/// the loaded exp.
	/// </summary>
	public override void Load(InputStream ism){
		base.Load(ism);

		int len = StreamUtil.ReadInt(ism);
		lvo_ = new LvupObject[len];
		for(int i = 0; i < lvo_.Length; i++){
			lvo_[i] = CreateLvupObject(i);
			lvo_[i].Load(ism);
			lvo_[i].lv_ = lvo_[i].GetExpLv();
		}
		interest_ = StreamUtil.ReadInt(ism);
		interestLv_ = StreamUtil.ReadInt(ism);
		entryNum_ = StreamUtil.ReadInt(ism);
		popular_ = StreamUtil.ReadInt(ism);
		equip_ = Lib.ReadIntArray(ism);
		style_ = StreamUtil.ReadInt(ism);
		satisfaction_ = StreamUtil.ReadInt(ism);
		satisfactionLv_ = StreamUtil.ReadInt(ism);
		kirameki_ = StreamUtil.ReadInt(ism);
	}

	/// <summary>
	/// Writes only the levels and satisfaction. LoadTakeData reads back the same fields in the same
	/// order.
	/// </summary>
	public override void SaveTakeData(OutputStream os){
		StreamUtil.WriteInt(os, lvo_.Length);
		for(int i = 0; i < lvo_.Length; i++){
			lvo_[i].Save(os);
		}
		
		StreamUtil.WriteInt(os, satisfaction_);
		StreamUtil.WriteInt(os, satisfactionLv_);
	}
	
	public override void LoadTakeData(InputStream ism){
		int len = StreamUtil.ReadInt(ism);
		lvo_ = new LvupObject[len];
		for(int i = 0; i < lvo_.Length; i++){
			lvo_[i] = CreateLvupObject(i);
			lvo_[i].Load(ism);
		}
		satisfaction_ = StreamUtil.ReadInt(ism);
		satisfactionLv_ = StreamUtil.ReadInt(ism);
	}
}
}
