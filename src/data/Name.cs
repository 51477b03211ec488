namespace data
{
	/// <summary>
	/// 名前の表（読み込むのみ）。
	/// </summary>
	public class Name : BaseData
	{
	}
}
