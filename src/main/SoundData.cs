namespace main {
/// <summary>
/// 効果音の番号 (AppData.PlaySe) のうち, 名前で引くもの.
/// </summary>
public static class SoundData {
	/// <summary>撤去の音 (建てる音 25 の次).</summary>
	public const int SE_DESTRUCTION = 27;
}
}
