using ext.util;
using java.io;
using kairo.unity.util;
using main;

namespace data
{
	/// <summary>
	/// One row of a data table. AppData.LoadData makes each record, then calls DataLoad, NewGame
	/// and FindNewDelete in that order.
	/// </summary>
	public class BaseData
	{
		public static AppData apdat_;

		/// <summary>
		/// resWindow_ sprite sets named by the data classes.
		/// </summary>
		public enum RES_WINDOW {
			ACHIEVE = 28,
		}

		// Rally genres: the style types of Ski (ソリ, スキー, スノボ).
		public const int GENRE_CHILD = 0;
		public const int GENRE_GIRL = 1;
		public const int GENRE_HEAD = 2;

		// Part kinds (sprite cell 1) of the guest sprite sets; 0 is the body, 2 and 3 the feet.
		public const int IMAGE_INDEX_HEAD = 1;
		public const int IMAGE_INDEX_EYE = 4;
		public const int IMAGE_INDEX_FUTON = 5;
		public const int IMAGE_INDEX_FOOT_SHADOW = 6;
		public const int IMAGE_INDEX_BAG = 7;
		public const int IMAGE_INDEX_GOODS = 8;
		public const int IMAGE_INDEX_BOARD = 9;
		public const int IMAGE_INDEX_HEART = 10;
		public const int IMAGE_INDEX_HARVEST = 11;
		public const int IMAGE_INDEX_SIGN = 12;
		public const int IMAGE_INDEX_WEAR_SHADOW = 13;
		public const int IMAGE_INDEX_HAIR = 14;
		public const int IMAGE_INDEX_EAR = 15;

		public int id_;
		/// <summary>0 = found.</summary>
		public sbyte find_ = 1;
		/// <summary>0 = shows the NEW mark.</summary>
		public sbyte new_;
		/// <summary>0 = seen since the last FindNewDelete.</summary>
		public sbyte newDelete_ = 1;

		public virtual void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
		}

		public virtual void NewGame()
		{
			new_ = find_ == 0 ? (sbyte)1 : (sbyte)0;
			newDelete_ = 1;
		}

		/// <summary>
		/// Records seen since the last call lose their NEW mark.
		/// </summary>
		public virtual void FindNewDelete()
		{
			if (newDelete_ == 0) {
				new_ = 1;
			}
			newDelete_ = 1;
		}

		public virtual void Save(OutputStream os)
		{
			StreamUtil.WriteByte(os, find_);
			StreamUtil.WriteByte(os, new_);
		}

		public virtual void Load(InputStream ism)
		{
			find_ = StreamUtil.ReadByte(ism);
			new_ = StreamUtil.ReadByte(ism);
		}

		/// <summary>
		/// What a record carries over to the next game (AppData.SaveNextGame).
		/// </summary>
		public virtual void SaveTakeData(OutputStream os)
		{
		}

		public virtual void LoadTakeData(InputStream ism)
		{
		}
	}
}
