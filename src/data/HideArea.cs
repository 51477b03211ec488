using java.io;
using kairo.unity.util;

namespace data
{
	/// <summary>
	/// ホテルの隠し区画（増築で開く）。番号はマップチップの hideID_。
	/// </summary>
	public class HideArea : BaseData
	{
		/// <summary>
		/// -1 closed, 1 opened and waiting for the extension screen, 0 built out.
		/// </summary>
		public int open_;

		public override void NewGame()
		{
			base.NewGame();
			open_ = -1;
		}

		public override void Save(OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteInt(os, open_);
		}

		public override void Load(InputStream ism)
		{
			base.Load(ism);
			open_ = StreamUtil.ReadInt(ism);
		}
	}
}
