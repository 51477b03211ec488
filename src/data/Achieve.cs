/*
 * Holds one achievement record read from a string-array stream. term_[0] picks a TERM_ condition
 * kind and the later entries hold its target, while prize_ describes the reward. GetName puts the
 * target into the name text, and Check tests the condition against shared game state in apdat_ and
 * EventData. GetPrizeName turns prize_ into display text. clear_ is the only field this class adds
 * to save streams, and Check returns false once it is 0, the same value it reads as reached on
 * rank records.
 */
using System;
using main;
using game.map;
using ext.util;

namespace data
{
	public class Achieve : BaseData
	{
		/// <summary>
		/// Code 14 is not defined here, and codes from 19 on are tested by Check but get no special
		/// text in GetName.
		/// </summary>
		public const int TERM_RALLY_WIN = 0;//ラリーを勝つ（ラリーid）
		public const int TERM_RALLY_WIN_NUM = 1;//ラリー（数）を勝つ
		public const int TERM_RALLY_ALL_WIN = 2;//全てのラリーを勝つ
		public const int TERM_INVENTION = 3;//発明品を開発する
		public const int TERM_INVENTION_NUM = 4;//発明品（数）を開発する
		public const int TERM_INVENTION_ALL = 5;//全ての発明品を開発する
		public const int TERM_SPONSOR_MAX = 6;//スポンサーと友好を結ぶ（５段階）
		public const int TERM_SPONSOR_NUM = 7;//スポンサー（数）と友好を結ぶ（５段階）
		public const int TERM_SPONSOR_ALL_MAX = 8;//全てのスポンサーと友好を結ぶ（５段階）
		public const int TERM_DEVELOP_NUM = 9;//区画開発（数）を買い取る
		public const int TERM_DEVELOP_ALL = 10;//区画開発を全て買い取る
		public const int TERM_FIND_CUSTOMER = 11;//客（id）を見つける
		public const int TERM_FIND_CUSTOMER_NUM = 12;//客（数）を見つける
		public const int TERM_FIND_CUSTOMER_ALL = 13;//全ての客を見つける
		public const int TERM_VISITOR_YEAR = 15;//観光客（数）を迎える
		public const int TERM_MONEY = 16;//所持金（金額）に達する
		public const int TERM_ACHIEVE = 17;//達成条件（数）をクリアする
		public const int TERM_ACHIEVE_ALL = 18;//全ての達成条件をクリアする
		public const int TERM_RANK_UP = 19;//売上ランク（id）に到達する
		public const int TERM_FOOD_NUM = 20;//食べ物を（数）個見つける
		public const int TERM_SKI_MUL = 21;//スキー倍率を（倍率）に達する
		public const int TERM_SPOT_NUM = 22;//移動スポットを（数）個見つける
		
		string name_;
		public int iconU_;
		public int iconV_;
		public sbyte firstOpen_;
		public int[] term_;
		public int[] prize_;
		public int point_;
		public string tips_;
		public string explain_;
		/// <summary>
		/// Starts at 1 and is reset to 1 by NewGame; Check always answers false while this is 0.
		/// </summary>
		public sbyte clear_ = 1;

		public Achieve ()
		{
		}
		
		/// <summary>
		/// Fields are read in this fixed order, so the stream layout must match it field for field.
		/// </summary>
		public override void DataLoad (StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			iconU_ = sa.GetInt();
			iconV_ = sa.GetInt();
			firstOpen_ = sa.GetByte();
			term_ = sa.GetIntArray();
			prize_ = sa.GetIntArray();
			point_ = sa.GetInt();
			tips_ = sa.GetString();
			explain_ = sa.GetString();
		}
		
		public override void NewGame ()
		{
			base.NewGame ();
			// Visibility at the start of a game comes from the loaded firstOpen_ value.
			find_ = firstOpen_;
			clear_ = 1;
		}
		
		public string GetName()
		{
			string name = string.Empty;
			// An achievement with no condition shows its raw name_ unchanged.
			if(term_.Length <= 0) return name_;
			// Kinds that take an id use the name of the referenced rally, invention, sponsor or
			// customer, and count kinds use the number as text. For example, term_ {16, 50000}
			// gives CommaMoney(50000). The ALL kinds and kinds not listed leave an empty string.
			int type = term_[0];
			if(type == TERM_RALLY_WIN)
			{
				name = apdat_.rallyDataList_[term_[1]].name_;
			}
			else if(type == TERM_RALLY_WIN_NUM){
				name = string.Empty+term_[1];
			}
			else if(type == TERM_RALLY_ALL_WIN){
			}
			else if(type == TERM_INVENTION){
				name = apdat_.inventionList_[term_[1]].name_;
			}
			else if(type == TERM_INVENTION_NUM){
				name = string.Empty+term_[1];
			}
			else if(type == TERM_INVENTION_ALL){
			}
			else if(type == TERM_SPONSOR_MAX){
				name = apdat_.sponsorList_[term_[1]].name_;
			}
			else if(type == TERM_SPONSOR_NUM){
				name = string.Empty+term_[1];
			}
			else if(type == TERM_SPONSOR_ALL_MAX){
			}
			else if(type == TERM_DEVELOP_NUM){
				name = string.Empty+term_[1];
			}
			else if(type == TERM_DEVELOP_ALL){
			}
			else if(type == TERM_FIND_CUSTOMER){
				name = apdat_.customerList_[term_[1]].name_;
			}
			else if(type == TERM_FIND_CUSTOMER_NUM){
				name = string.Empty+term_[1];
			}
			else if(type == TERM_FIND_CUSTOMER_ALL){
			}
			else if(type == TERM_VISITOR_YEAR){
				name = string.Empty+term_[1];
			}
			else if(type == TERM_MONEY){
				name = string.Empty+Lib.CommaMoney(term_[1]);
			}
			else if(type == TERM_ACHIEVE){
				name = string.Empty+term_[1];
			}
			else if(type == TERM_ACHIEVE_ALL){
			}
			
			// name_ and the chosen text go to StringUtil.Replace to build the shown name.
			return kairo.unity.util.StringUtil.Replace(name_, name);
		}
		
		/// <summary>
		/// Only TERM_SKI_MUL reads expMul, so callers testing that kind must pass the current
		/// multiplier. With the default of 0 it holds only for targets of 0 or less.
		/// </summary>
		public bool Check(int expMul = 0)
		{
			if(clear_ == 0 || term_.Length == 0) return false;
			int type = term_[0];
			if(type == TERM_RALLY_WIN){
				return apdat_.rallyDataList_[term_[1]].IsWin();
			}
			else if(type == TERM_RALLY_WIN_NUM){
				// Count kinds hold once the tracked total reaches the target: a target of 3 with 3
				// rallies cleared gives true.
				return term_[1] <= EventData.alreadyRallyClearNum_;
			}
			else if(type == TERM_RALLY_ALL_WIN){
				return EventData.alreadyRallyAllClear_;
			}
			else if(type == TERM_INVENTION){
				return 0 < apdat_.inventionList_[term_[1]].exeNum_;
			}
			else if(type == TERM_INVENTION_NUM){
				return term_[1] <= EventData.alreadyInventionNum_;
			}
			else if(type == TERM_INVENTION_ALL){
				return EventData.alreadyInventionAll_;
			}
			else if(type == TERM_SPONSOR_MAX){
				return apdat_.sponsorList_[term_[1]].IsFriendPointMax();
			}
			else if(type == TERM_SPONSOR_NUM){
				return term_[1] <= EventData.alreadySponsorFriendMaxNum_;
			}
			else if(type == TERM_SPONSOR_ALL_MAX){
				return EventData.alreadySponsorFriendMaxAll_;
			}
			else if(type == TERM_DEVELOP_NUM){
				// The target is the one for the map in save_.ints[13]: map 0 reads term_[1].
				int num_ = term_[1+BaseData.apdat_.save_.ints[13]];
				// term_ must hold one target per map after the kind code, or the offset index runs
				// past the array.
				return num_ <= apdat_.player_.count_[game.Player.COUNT_DEVELOP];
			}
			else if(type == TERM_DEVELOP_ALL){
				// The current map needs a develop ratio of 100 or more.
				return 100 <= ((Map)apdat_.player_.GetCurrentMap()).GetDevelopRatio();
			}
			else if(type == TERM_FIND_CUSTOMER){
				// A customer counts as found when its find_ is 0.
				return apdat_.customerList_[term_[1]].find_ == 0;
			}
			else if(type == TERM_FIND_CUSTOMER_NUM){
				return term_[1] <= EventData.alreadyCustomerFindNum_;
			}
			else if(type == TERM_FIND_CUSTOMER_ALL){
				return EventData.alreadyCustomerFindAll_;
			}
			else if(type == TERM_VISITOR_YEAR){
				return term_[1] <= apdat_.player_.count_[game.Player.COUNT_YEAR_GUEST];
			}
			else if(type == TERM_MONEY){
				return term_[1] <= apdat_.player_.GetMoney();
			}
			else if(type == TERM_ACHIEVE){
				return term_[1] <= EventData.alreadyAchieveNum_;
			}
			else if(type == TERM_ACHIEVE_ALL){
				return EventData.alreadyAchieveAll_;
			}
			else if(type == TERM_RANK_UP){
				return apdat_.rankList_[term_[1]].clear_ == 0;
			}
			else if(type == TERM_FOOD_NUM){
				return term_[1] <= EventData.alreadyFoodFindNum_;
			}
			else if(type == TERM_SKI_MUL){
				return term_[1] <= expMul;
			}
			else if(type == TERM_SPOT_NUM){
				return term_[1] <= EventData.alreadySpotMoveNum_;
			}
			// Undefined kinds, including 14, never count as met.
			return false;
		}
		
		/// <summary>
		/// prize_[1] is an amount for kind 0 and a list index for kinds 1 to 3. Any other kind
		/// gives an empty string.
		/// </summary>
		public string GetPrizeName(){
			int type = prize_[0];
			string prize = string.Empty;
			//現金
			if(type == 0)
			{
				prize = Lib.CommaMoney(prize_[1]);
			}
			//特産品
			else if(type == 1)
			{
				prize = BaseData.apdat_.harvestList_[prize_[1]].name_;
			}
			//ラリーアイテム
			else if(type == 2)
			{
				prize = BaseData.apdat_.rallyItemList_[prize_[1]].name_;
			}
			//発明品チップ
			else if(type == 3)
			{
				prize = BaseData.apdat_.chipModelList_[prize_[1]].name_;
			}
			return prize;
		}
		
		public void DrawIcon(kairo.unity.ui.Graphics g, int x, int y){
			Lib.DrawSebUV(g, apdat_.resWindow_, (int)BaseData.RES_WINDOW.ACHIEVE, x, y, iconU_, iconV_, 0);	
		}
		
		/// <summary>
		/// clear_ is written after the base fields, and Load must read it back in the same order.
		/// </summary>
		public override void Save (java.io.OutputStream os)
		{
			base.Save (os);
			kairo.unity.util.StreamUtil.WriteByte(os, clear_);
		}
		
		public override void Load (java.io.InputStream ism)
		{
			base.Load (ism);
			clear_ = kairo.unity.util.StreamUtil.ReadByte(ism);
		}
	}
}
