using System.Collections.Generic;
using ext.ui;
using ext.util;
using java.io;
using kairo.unity.ui;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// 装備（スキー・スノボ・ソリ、ウェア、帽子、ゴーグル、イヤー）。レンタルとチューンの対象。
	/// </summary>
	public class Ski : BaseData
	{
		public static string[] PARAM_LIST = { Language.LT("体力"), Language.LT("技術"), Language.LT("センス") };
		/// <summary>
		/// Gear's param 0 is also its cold guard.
		/// </summary>
		public const int PARAM_COLD_GUARD = 0;

		public const int TYPE_LIFT = 0;
		public const int TYPE_SKII = 1;
		public const int TYPE_SNOW_BOARD = 2;
		public const int TYPE_WEAR = 4;
		public const int TYPE_HEAD = 5;
		public const int TYPE_FACE = 6;
		public const int TYPE_EAR = 7;
		public static string[] TYPE_LIST = {
			Language.LT("スキー"), Language.LT("スノボ"), Language.LT("ソリ"), Language.LT("小物"),
			Language.LT("ウェア"), Language.LT("帽子"), Language.LT("ゴーグル"), Language.LT("イヤー"),
		};
		/// <summary>
		/// The types that are a riding style (foot parts).
		/// </summary>
		public static int[] STYLE_LIST = { TYPE_LIFT, TYPE_SKII, TYPE_SNOW_BOARD };

		public string name_;
		public int type_;
		public sbyte firstFind_;
		/// <summary>
		/// 0 = not offered for tournaments.
		/// </summary>
		public sbyte noUse_;
		/// <summary>
		/// -1 anyone, 0 children only, 1 grown-ups only.
		/// </summary>
		public int useAge_;
		/// <summary>
		/// -1 anyone, else Customer.GENDER_*.
		/// </summary>
		public int useGender_;
		/// <summary>
		/// -1 all year, 0 winter only, 1 summer only.
		/// </summary>
		public int season_;
		public int icon_;
		/// <summary>
		/// Rows: winter frame 0, winter frame 1, summer frame 0, summer frame 1; each {man,
		/// woman, child}. Missing summer rows use the winter ones.
		/// </summary>
		public int[][] img_;
		public int price_;
		public int boost_;
		public int[] param_;
		/// <summary>
		/// {harvest id, compatibility} (ChipModel.HARVEST_COMPATI_LIST).
		/// </summary>
		public int[][] compati_;

		public int sponsorID_ = -1;
		public int[] paramCache_ = new int[PARAM_LIST.Length];
		public LvupObject lvo_;
		/// <summary>
		/// Tune bonus: rental price, boost, params 0-2.
		/// </summary>
		public int[] bonus_;
		/// <summary>
		/// Resources put in by tuning, {harvest id, count}.
		/// </summary>
		public List<int[]> harvest_;
		public int rentCount_;

		public int lv_ {
			get { return lvo_.lv_; }
		}

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			type_ = sa.GetInt();
			firstFind_ = sa.GetByte();
			noUse_ = sa.GetByte();
			useAge_ = sa.GetInt();
			useGender_ = sa.GetInt();
			season_ = sa.GetInt();
			icon_ = sa.GetInt();
			img_ = sa.GetDoubleArray();
			price_ = sa.GetInt();
			boost_ = sa.GetInt();
			param_ = sa.GetIntArray();
			compati_ = sa.GetDoubleArray();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
			lvo_ = ChipModel.CreateLvupObject();
			bonus_ = new int[2 + PARAM_LIST.Length];
			harvest_ = new List<int[]>();
			rentCount_ = 0;
			ClearCache();
		}

		private void ClearCache()
		{
			for (int i = 0; i < paramCache_.Length; i++) {
				paramCache_[i] = -1;
			}
		}

		/// <summary>
		/// Grows with the level, plus the tune bonus.
		/// </summary>
		public int GetParam(int i)
		{
			if (0 <= paramCache_[i]) return paramCache_[i];
			paramCache_[i] = ChipModel.LvUp(param_[i], lvo_) + bonus_[2 + i];
			return paramCache_[i];
		}

		public int GetBoostPoint()
		{
			return boost_ + bonus_[1];
		}

		public int GetRentalPrice()
		{
			return ChipModel.LvUp(price_, lvo_) + bonus_[0];
		}

		public bool IsFootParts()
		{
			return System.Array.IndexOf(STYLE_LIST, type_) >= 0;
		}

		public int UseAge()
		{
			return useAge_;
		}

		public int UseGender()
		{
			return useGender_;
		}

		public bool CheckSeason()
		{
			return season_ < 0 || (season_ == 0) == apdat_.IsWinter();
		}

		/// <summary>
		/// Whether customer may wear it, in winter or in summer.
		/// </summary>
		public bool UseCheck(Customer customer, bool winter)
		{
			if (0 <= useAge_ && (useAge_ == 0) != (customer.age_ == Customer.AGE_CHILD)) {
				return false;
			}
			if (0 <= useGender_ && useGender_ != customer.gender_) {
				return false;
			}
			return season_ < 0 || (season_ == 0) == winter;
		}

		public int GetImgID(int age, int gender, bool winter, int frame)
		{
			int row = frame;
			if (!winter && 2 + frame < img_.Length) {
				row += 2;
			}
			if (img_.Length <= row) {
				return -1;
			}
			return img_[row][age == Customer.AGE_CHILD ? 2 : gender];
		}

		public int GetIconImgID()
		{
			return icon_;
		}

		/// <summary>
		/// The icon: wear from the wear pictures, the rest from the gear pictures.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y)
		{
			ResourceManager res = type_ == TYPE_WEAR ? apdat_.resWear_ : apdat_.resSki_;
			g.DrawImage(res.img[icon_], x, y);
		}

		public int GetUseHarvestNum(Harvest h)
		{
			return ChipModel.GetHarvestNum(harvest_, h);
		}

		public int GetUseHarvestCompati(Harvest h)
		{
			return ChipModel.GetCompati(compati_, h);
		}

		/// <summary>
		/// The sponsor whose gear this is, contracted or not; null for none.
		/// </summary>
		public Sponsor GetContractSponsor()
		{
			return sponsorID_ < 0 ? null : apdat_.sponsorList_[sponsorID_];
		}

		public bool IsContractSponsor()
		{
			return 0 <= sponsorID_ && GetContractSponsor().IsContract();
		}

		public override void Save(OutputStream os)
		{
			base.Save(os);
			lvo_.Save(os);
			Lib.WriteIntArray(os, bonus_);
			ChipModel.WriteHarvest(os, harvest_);
			StreamUtil.WriteInt(os, rentCount_);
		}

		public override void Load(InputStream ism)
		{
			base.Load(ism);
			lvo_.Load(ism);
			bonus_ = Lib.ReadIntArray(ism);
			harvest_ = ChipModel.ReadHarvest(ism);
			rentCount_ = StreamUtil.ReadInt(ism);
			ClearCache();
		}
	}
}
