using ext.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// 研究（発明）。研究ポイントを払って開始し、time_ 秒の研究で get_ の報酬を得る。
	/// </summary>
	public class Invention : BaseData
	{
		public string name_;
		public int iconU_;
		public int iconV_;
		public sbyte firstFind_;
		/// <summary>
		/// Rank index the player must have reached, or -1 for none.
		/// </summary>
		public int rank_;
		/// <summary>
		/// Research time in game seconds.
		/// </summary>
		public int time_;
		/// <summary>
		/// Research points paid to start.
		/// </summary>
		public int cost_;
		/// <summary>
		/// Customer model of the client shown with the result, or -1.
		/// </summary>
		public int client_;
		/// <summary>
		/// Reward rows {kind, id[, count]}: 0 chip, 1 resource, 2 lift, 3 gear, 5 rally item,
		/// 6 chainsaw, 7 hotel extension, 8 rock drill, 9 worker.
		/// </summary>
		public int[][] get_;
		public int[] findTalk_;
		public int[] startTalk_;
		public int[] endTalk_;
		public string explain_;

		public int exeNum_;
		/// <summary>
		/// Seconds researched so far, -1 while not running.
		/// </summary>
		public int exeTime_;

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			iconU_ = sa.GetInt();
			iconV_ = sa.GetInt();
			firstFind_ = sa.GetByte();
			rank_ = sa.GetInt();
			time_ = sa.GetInt();
			cost_ = sa.GetInt();
			client_ = sa.GetInt();
			get_ = sa.GetDoubleArray();
			findTalk_ = sa.GetIntArray();
			startTalk_ = sa.GetIntArray();
			endTalk_ = sa.GetIntArray();
			explain_ = sa.GetString();
		}

		public override void NewGame()
		{
			find_ = firstFind_;
			base.NewGame();
			exeNum_ = 0;
			exeTime_ = -1;
		}

		public bool IsExe()
		{
			return 0 <= exeTime_;
		}

		/// <summary>
		/// Research progress in percent, 0..100.
		/// </summary>
		public int GetExeRatio()
		{
			if (!IsExe()) {
				return 0;
			}
			return main.AppData.ClampMax(Lib.GetRatio(exeTime_, time_), 100);
		}

		/// <summary>
		/// Found and not being researched.
		/// </summary>
		public bool IsListup()
		{
			return find_ == 0 && !IsExe();
		}

		public bool CheckRank()
		{
			return rank_ <= apdat_.player_.rankNum_;
		}

		public string GetRankText()
		{
			return Language.LT("ランク<0>以上", "" + (rank_ + 1));
		}

		/// <summary>
		/// True when one of the rewards is the chip model cm.
		/// </summary>
		public bool CheckCreateChip(ChipModel cm)
		{
			for (int i = 0; i < get_.Length; i++) {
				if ((get_[i][0] == 0 || get_[i][0] == 7) && get_[i][1] == cm.id_) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Name of the first reward, for the talk text.
		/// </summary>
		public string GetItemName()
		{
			int[] get = get_[0];
			switch (get[0]) {
			case 0:
			case 7:
				return apdat_.chipModelList_[get[1]].name_;
			case 1:
				return apdat_.harvestList_[get[1]].name_;
			case 2:
				return apdat_.liftModelList_[get[1]].name_;
			case 3:
				return apdat_.skiList_[get[1]].name_;
			case 5:
				return apdat_.rallyItemList_[get[1]].name_;
			}
			return name_;
		}

		public void DrawIcon(Graphics g, float x, float y)
		{
			Lib.DrawSebUV(g, apdat_.resWindow_, 23, x, y, iconU_, iconV_, 0);
		}

		/// <summary>
		/// List icon: the box frame with the icon in it.
		/// </summary>
		public void DrawBox(Graphics g, float x, float y)
		{
			apdat_.resWindow_.DrawSeb(g, x, y, 24);
			DrawIcon(g, x + 6, y + 6);
		}

		/// <summary>
		/// Result picture: the chip of a chip reward, otherwise the icon at triple size.
		/// </summary>
		public void DrawThumbnail(Graphics g, int x, int y)
		{
			int[] get = get_[0];
			if (get[0] == 0 || get[0] == 7) {
				apdat_.chipModelList_[get[1]].DrawThumbnail(g, x, y, 0, 0, 0);
				return;
			}
			g.PushMatrix(Matrix.Scale(3f, 3f, x, y));
			DrawIcon(g, x, y);
			g.PopMatrix();
		}

		public void DrawClient(Graphics g, float x, float y, bool winter, bool smile)
		{
			if (client_ < 0) {
				return;
			}
			apdat_.customerList_[client_].DrawBody(g, x, y, 11, 0, winter, (sbyte)(smile ? 1 : 0));
		}

		public override void Save(java.io.OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteInt(os, exeNum_);
			StreamUtil.WriteInt(os, exeTime_);
		}

		public override void Load(java.io.InputStream ism)
		{
			base.Load(ism);
			exeNum_ = StreamUtil.ReadInt(ism);
			exeTime_ = StreamUtil.ReadInt(ism);
		}
	}
}
