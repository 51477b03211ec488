/*
 * Describes a thing the player obtains as an int array. Element 0 is the kind, element 1 the id
 * (the amount for money), and element 2 the count for kinds that have one. The factory methods
 * build these arrays. Add applies one to the player and the AppData lists, DrawIcon draws its
 * picture and returns its label, and Draw places the picture and count, or the money text.
 */
using ext.util;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace game {

/// <summary>
/// 手に入る物 (報酬, 買った物, 拾った物): {種類, 番号 (お金と研究ポイントは数), 個数} を作り,
/// 絵と名前を描き, プレイヤーに渡す.
/// 種類: 0 お金, 1 資源, 2 大会アイテム, 3 施設, 4 装備, 5 研究, 6 広告, 7 リフト, 8 扉・壁, 9 スポット, 10 研究ポイント.
/// </summary>
public static class Get {
	const int MONEY = 0;
	const int HARVEST = 1;
	const int RALLY_ITEM = 2;
	const int MAP_CHIP = 3;
	const int EQUIP = 4;
	const int INVENTION = 5;
	const int AD = 6;
	const int LIFT = 7;
	const int WALL_DOOR = 8;
	const int SPOT = 9;
	const int POINT = 10;

	/// <summary>
	/// Fetches the AppData instance on every access rather than holding one.
	/// </summary>
	static AppData apdat_ {
		get { return AppData.GetInstance(); }
	}

	/// <summary>手に入れた知らせ: 一つ (&lt;0&gt; 名前).</summary>
	public static string single {
		get { return Language.LT("<0>を手に入れた！"); }
	}

	/// <summary>手に入れた知らせ: いくつも (&lt;0&gt; 名前, &lt;1&gt; 数).</summary>
	public static string multiple {
		get { return Language.LT("<0>を<1>個手に入れた！"); }
	}

	public static int[] Money(int money) {
		return new int[] { MONEY, money };
	}

	public static int[] Harvest(int id, int num) {
		return new int[] { HARVEST, id, num };
	}

	public static int[] RallyItem(int id, int num) {
		return new int[] { RALLY_ITEM, id, num };
	}

	public static int[] MapChip(int id, int num) {
		return new int[] { MAP_CHIP, id, num };
	}

	public static int[] Equip(int id) {
		return new int[] { EQUIP, id };
	}

	public static int[] Invention(int id) {
		return new int[] { INVENTION, id };
	}

	public static int[] Ad(int id) {
		return new int[] { AD, id };
	}

	public static int[] Lift(int id) {
		return new int[] { LIFT, id };
	}

	public static int[] WallDoor(int id) {
		return new int[] { WALL_DOOR, id };
	}

	public static int[] Spot(int id) {
		return new int[] { SPOT, id };
	}

	/// <summary>研究ポイント num.</summary>
	public static int[] Point(int num) {
		// The 0 fills the id slot so the amount sits at index 2, where Add and Count read counts.
		return new int[] { POINT, 0, num };
	}

	/// <summary>プレイヤーに渡す: お金と数は足し, 施設・装備などは見つけたことにする.</summary>
	public static void Add(int[] get) {
		// For MONEY this is the amount; the kinds with a count read get[2], so their arrays need
		// three elements.
		int id = get[1];
		switch (get[0]) {
		case MONEY:
			apdat_.player_.AddMoney(Player.MONEY_TYPE_OTHER, id);
			break;
		case HARVEST:
			apdat_.harvestList_[id].Add(get[2]);
			break;
		case RALLY_ITEM:
			apdat_.rallyItemList_[id].Add(get[2]);
			break;
		case MAP_CHIP:
			// A map chip is both marked found and stocked with the count; EQUIP through SPOT only
			// set find_ to 0.
			apdat_.chipModelList_[id].find_ = 0;
			apdat_.chipModelList_[id].Add(get[2]);
			break;
		case EQUIP:
			apdat_.skiList_[id].find_ = 0;
			break;
		case INVENTION:
			apdat_.inventionList_[id].find_ = 0;
			break;
		case AD:
			apdat_.advertList_[id].find_ = 0;
			break;
		case LIFT:
			apdat_.liftModelList_[id].find_ = 0;
			break;
		case WALL_DOOR:
			apdat_.wallDoorList_[id].find_ = 0;
			break;
		case SPOT:
			apdat_.spotList_[id].find_ = 0;
			break;
		case POINT:
			apdat_.player_.AddResearchPoint(get[2]);
			break;
		}
	}

	static string Count(string name, int[] get) {
		// The name and get[2] go to the two-slot template as one tab-joined argument: name "A"
		// with count 3 gives "A\t3".
		return Language.LT("<0>×<1>", name + "\t" + get[2]);
	}

	/// <summary>icon なら (x, y) に絵を描き, 名前 (個数付き) を返す.</summary>
	public static string DrawIcon(Graphics g, float x, float y, int[] get, bool icon) {
		int id = get[1];
		switch (get[0]) {
		case MONEY:
			if (icon) apdat_.resCom_.DrawSeb(g, x, y, 40);
			return Language.LT("<0>Ｇ", Lib.CommaMoney(id));
		case HARVEST:
			if (icon) apdat_.harvestList_[id].DrawIcon(g, x, y);
			return Count(apdat_.harvestList_[id].name_, get);
		case RALLY_ITEM:
			if (icon) apdat_.rallyItemList_[id].DrawIcon(g, x, y);
			return Count(apdat_.rallyItemList_[id].name_, get);
		case MAP_CHIP:
			if (icon) apdat_.chipModelList_[id].DrawBuildTypeIcon(g, (int)x, (int)y);
			return Count(apdat_.chipModelList_[id].name_, get);
		case EQUIP:
			if (icon) apdat_.skiList_[id].DrawIcon(g, x, y);
			return apdat_.skiList_[id].name_;
		case INVENTION:
			if (icon) apdat_.inventionList_[id].DrawIcon(g, x, y);
			return apdat_.inventionList_[id].name_;
		case AD:
			// AD and WALL_DOOR draw nothing even when icon is true; WALL_DOOR ignores id.
			return apdat_.advertList_[id].name_;
		case LIFT:
			if (icon) apdat_.liftModelList_[id].Draw(g, (int)x, (int)y);
			return apdat_.liftModelList_[id].name_;
		case WALL_DOOR:
			return Language.LT("扉");
		case SPOT:
			return Lib.GetEraseTagStr(apdat_.spotList_[id].name_, string.Empty);
		case POINT:
			if (icon) apdat_.player_.DrawResearchIcon(g, x, y);
			return Count(Language.LT("研究ポイント"), get);
		}
		// An unknown kind draws nothing and returns an empty string.
		return string.Empty;
	}

	/// <summary>
	/// 絵 (お金は額) を (x, y) に描く. anchor は Graphics の左右. large: お金を大きく, num: 個数も描く.
	/// shadow は呼ぶ側がいつも false. scale は呼ぶ側が拡大して描いている倍率 (絵はそのまま描く).
	/// </summary>
	public static void Draw(Graphics g, float x, float y, int anchor, int[] get, bool large, bool shadow, bool num, float scale) {
		// Money is only text: with icon false, DrawIcon just supplies the label, drawn in font 16
		// when large, else 12.
		if (get[0] == MONEY) {
			string text = DrawIcon(g, x, y, get, false);
			g.PushFont(large ? 16 : 12);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(text, x, y, anchor);
			g.PopFont();
			return;
		}
		if ((anchor & Graphics.HCENTER) != 0) {
			// With a centered anchor the picture starts 8 left of x: x = 100 puts it at 92 and the
			// count at 108, 8 lower.
			x -= 8;
		}
		DrawIcon(g, x, y, get, true);
		// Two-element arrays such as Equip carry no count, so no number is drawn.
		if (num && 2 < get.Length) {
			apdat_.DrawNumImage(g, 17, get[2], x + 16, y + 8);
		}
	}
}
}
