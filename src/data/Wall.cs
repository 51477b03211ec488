namespace data
{
	/// <summary>
	/// 壁の表（読み込むのみ）。
	/// </summary>
	public class Wall : BaseData
	{
	}
}
