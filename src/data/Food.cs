using ext.ui;
using ext.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// 料理・商品。店の施設で売られ、売上でレベルが上がると値段・在庫・効果が上がる。
	/// script_ の資源を施設に投入すると見つかる（新メニュー）。
	/// </summary>
	public class Food : BaseData
	{
		public const int LV_MAX = 10;

		/// <summary>
		/// Names of param_ entries: the healing of stamina, hunger and thirst, and the excitement.
		/// </summary>
		public static string[] PARAM_LIST = { Language.LT("体力"), Language.LT("空腹"), Language.LT("のど"), Language.LT("ドキドキ") };

		public string name_;
		/// <summary>
		/// 0 food, 1 drink, 2 goods.
		/// </summary>
		public int type_;
		public int iconU_;
		public int iconV_;
		public int price_;
		public int stock_;
		public int[] param_;
		/// <summary>
		/// Resources {harvest id, count} a shop must be given for the item to appear; empty for
		/// items sold from the start.
		/// </summary>
		public int[][] script_;
		/// <summary>
		/// Chip models that sell the item.
		/// </summary>
		public int[] modelIDs_;
		/// <summary>
		/// 0 = eaten standing.
		/// </summary>
		public sbyte standupMeal_;
		public int[] startBalloon_;
		public int[] endBalloon_;
		/// <summary>
		/// Event run when the item first goes on sale, or -1.
		/// </summary>
		public int event_;
		public string explain_;

		public bool buildFind_;
		public int buyCount_;
		public LvupObject lvo_;

		public int lv_ {
			get { return lvo_.lv_; }
		}

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			type_ = sa.GetInt();
			iconU_ = sa.GetInt();
			iconV_ = sa.GetInt();
			price_ = sa.GetInt();
			stock_ = sa.GetInt();
			param_ = sa.GetIntArray();
			script_ = sa.GetDoubleArray();
			modelIDs_ = sa.GetIntArray();
			standupMeal_ = sa.GetByte();
			startBalloon_ = sa.GetIntArray();
			endBalloon_ = sa.GetIntArray();
			event_ = sa.GetInt();
			explain_ = sa.GetString();
		}

		public override void NewGame()
		{
			base.NewGame();
			buildFind_ = false;
			buyCount_ = 0;
			lvo_ = new LvupObject();
			lvo_.SetLvMax(new LvupObject.LvMax(delegate() { return LV_MAX; }));
			// Level 1 from the start; the sales needed for the next level grow by ten each level
			// (10 to level 2, 20 more to level 3 ...).
			lvo_.SetLvExp(new LvupObject.LvExp(delegate(int lv) { return (lv - 1) * lv * 5; }));
			lvo_.AddExp(0);
		}

		/// <summary>
		/// On sale: items without a recipe always, the others once found.
		/// </summary>
		public bool IsFind()
		{
			return script_.Length <= 0 || buildFind_;
		}

		/// <summary>
		/// True when the item is not on sale yet and model, which sells it, has been given all
		/// of its resources.
		/// </summary>
		public bool CheckFind(ChipModel model)
		{
			if (IsFind() || System.Array.IndexOf(modelIDs_, model.id_) < 0) {
				return false;
			}
			for (int i = 0; i < script_.Length; i++) {
				if (model.GetUseHarvestNum(apdat_.harvestList_[script_[i][0]]) < script_[i][1]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Whether the resources still missing at model can be put in now: 0 yes, 1 not enough
		/// resources, 2 not enough money. cost gets the money they need.
		/// </summary>
		public int CheckCreate(ChipModel model, ref int cost)
		{
			cost = 0;
			int ret = 0;
			for (int i = 0; i < script_.Length; i++) {
				Harvest h = apdat_.harvestList_[script_[i][0]];
				int num = script_[i][1] - model.GetUseHarvestNum(h);
				if (num <= 0) {
					continue;
				}
				cost += num * h.GetCost(model);
				if (h.GetNum() < num) {
					ret = 1;
				}
			}
			if (ret == 0 && apdat_.player_.GetMoney() < cost) {
				ret = 2;
			}
			return ret;
		}

		public int GetPrice()
		{
			return ChipModel.LvUp(price_, lvo_);
		}

		public int GetStock()
		{
			return ChipModel.LvUp(stock_, lvo_);
		}

		public int GetParam(int i)
		{
			return ChipModel.LvUp(param_[i], lvo_);
		}

		public void DrawIcon(Graphics g, float x, float y)
		{
			Lib.DrawSebUV(g, apdat_.resCom_, 21, x, y, iconU_, iconV_, 0);
		}

		public override void Save(java.io.OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteBoolean(os, buildFind_);
			StreamUtil.WriteInt(os, buyCount_);
			lvo_.Save(os);
		}

		public override void Load(java.io.InputStream ism)
		{
			base.Load(ism);
			buildFind_ = StreamUtil.ReadBoolean(ism);
			buyCount_ = StreamUtil.ReadInt(ism);
			lvo_.Load(ism);
		}
	}
}
