namespace main {
/// <summary>
/// セーブ (AppData.save_) の値とイベントの番号のうち, 名前で引くもの.
/// </summary>
public static class DataKeys {
	/// <summary>save_.ints: 画質を下げる (0 は高画質).</summary>
	public const int DATA_QUALITY = 4;
	/// <summary>記念撮影の依頼 (Player.FLAG_CAPTURE) の後, 初めて撮影したときのイベント.</summary>
	public const int EVSEQ_FIRST_DRAW_PAINTING = data.EventData.EV_CAPTURE_REWARD;
}
}
