using System;
using System.Linq;
using System.Text.RegularExpressions;
using data;
using form;
using game;
using game.map;
using kairo.unity.form;
using main;
using Xunit;

namespace tests {
/// <summary>
/// The main menu and the screens it and the resort open: jobs 6 (facility screens), 7 (research),
/// 8 (adverts and fans), 10 (sponsors), 11 (guests), 12 (information), and the rules they rest on.
/// </summary>
public class MenuTests {
	static AppData Apdat => GameRun.Apdat;
	static Player Player => GameRun.Apdat.player_;
	static Map CurrentMap => (Map)Player.GetCurrentMap();

	/// <summary>The touch area (its screen line) level with the drawn string text (the last drawn, so the top form's), nearest to it.</summary>
	static Match RowArea(string text) {
		string screen = GameRun.Screen();
		Match s = Regex.Matches(screen, @"^string (-?\d+),(-?\d+) \d+ ""(.*)""$", RegexOptions.Multiline).LastOrDefault(m => m.Groups[3].Value == text);
		Assert.True(s != null, "no string \"" + text + "\" on screen:\n" + screen);
		int x = int.Parse(s.Groups[1].Value), y = int.Parse(s.Groups[2].Value) + 4;
		Match area = Regex.Matches(screen, @"^touch \S+ \S+ (-?\d+),(-?\d+),(\d+),(\d+)$", RegexOptions.Multiline)
			.Select(m => (m, r: GameRun.Rect(m)))
			.Where(a => a.r[1] <= y && y < a.r[1] + a.r[3] && a.r[2] < 240)
			.OrderBy(a => Math.Abs(a.r[0] + a.r[2] / 2 - x)).FirstOrDefault().m;
		Assert.True(area != null, "no touch area by \"" + text + "\":\n" + screen);
		return area;
	}

	/// <summary>Drags the list up a few rows at a time until the string text is shown.</summary>
	static void ScrollTo(string text) {
		for (int i = 0; i < 5 && !GameRun.Screen().Contains("\"" + text + "\""); i++) GameRun.Driver.Drag(120, 150, 120, 70);
	}

	/// <summary>
	/// Taps a row to select it, and again to decide if the first tap only selected it (the same
	/// form still shows the same touch area).
	/// </summary>
	static void Choose(string text) {
		Match area = RowArea(text);
		FormBase top = GameRun.Top;
		GameRun.TapArea(area);
		if (GameRun.Top == top && GameRun.Screen().Split('\n').Contains(area.Value)) GameRun.TapArea(area);
	}

	/// <summary>The main menu from the main screen, then a category and an item of it.</summary>
	static void Menu(string category, string item) {
		GameRun.Settle();
		GameRun.TapText("Menu");
		GameRun.Driver.Frames(15);
		Choose(category);
		Choose(item);
	}

	/// <summary>Back (right soft key) until the main screen is on top.</summary>
	static void Close() {
		for (int i = 0; i < 10 && !(GameRun.Top is GameForm); i++) GameRun.Key(GameRun.KEY_SOFT2);
	}

	/// <summary>Cursor onto the building and OK twice: its commands, then its info.</summary>
	static void OpenInfo(Building build) {
		GameRun.Settle();
		GameRun.ChooseCell(build.parent_);
		GameRun.Key(GameRun.KEY_OK);
	}

	/// <summary>
	/// A research started from the menu is paid, runs with the clock (which adds to every
	/// running research), ends on the frame its time is reached, not the one before, and gives its result.
	/// </summary>
	[Fact]
	public void AResearchStartsRunsAndEndsWithItsResult() {
		GameRun.NewGame();
		Invention wood = Apdat.inventionList_[0];
		Harvest reward = Apdat.harvestList_[wood.get_[0][1]];
		int points = Player.GetResearchPoint(), had = reward.GetNum();
		Menu("開発", "研究");
		Choose(wood.name_);
		Assert.Equal(points - wood.cost_, Player.GetResearchPoint());
		Assert.True(wood.IsExe());
		Close();
		int before = Apdat.save_.ints[3];
		GameRun.Driver.Frames(1);
		int add = Apdat.save_.ints[3] - before;
		wood.exeTime_ = wood.time_ - add - 1;
		GameRun.Driver.Frames(1);
		Assert.IsType<GameForm>(GameRun.Top);
		Assert.Equal(wood.time_ - 1, wood.exeTime_);
		GameRun.Driver.Frames(1);
		Assert.Equal(SubForm.TYPE_INVENTION_END, Assert.IsType<SubForm>(GameRun.Top).type_);
		Assert.Contains("完了しました", GameRun.Screen());
		Assert.False(wood.IsExe());
		GameRun.Settle();
		Assert.Equal(had + wood.get_[0][2], reward.GetNum());
		Assert.Equal(1, wood.exeNum_);
	}

	/// <summary>A facility's info pages, and an upgrade with a resource: paid, used up, animated, and its level raised.</summary>
	[Fact]
	public void FacilityInfoPagesAndAnUpgradeWithAResource() {
		GameRun.NewGame();
		Building shop = CurrentMap.buildAll_.First(b => b.GetModel().IsInterestChip(false));
		ChipModel model = shop.GetModel();
		OpenInfo(shop);
		Assert.Equal(SubForm.TYPE_CHIP_INFO, Assert.IsType<SubForm>(GameRun.Top).type_);
		Assert.Contains("\"1/3\"", GameRun.Screen());
		GameRun.Key(GameRun.KEY_RIGHT);
		Assert.Contains("\"2/3\"", GameRun.Screen());
		GameRun.Key(GameRun.KEY_LEFT);
		Harvest wood = Apdat.harvestList_[0];
		int had = wood.GetNum(), next = model.bonusFeeLv_.GetNextExp();
		long money = Player.GetMoney();
		GameRun.Key(GameRun.KEY_OK);
		Assert.Equal(SubForm.TYPE_CHIP_ADD_RESOURCE, Assert.IsType<SubForm>(GameRun.Top).type_);
		GameRun.Key(1 << 3);	// 投入個数 +1
		GameRun.Key(GameRun.KEY_OK);
		Assert.Equal(SubForm.TYPE_CHIP_UPDATE_EVENT_2, Assert.IsType<SubForm>(GameRun.Top).type_);
		Assert.Equal(had - 1, wood.GetNum());
		Assert.Equal(money - wood.GetCost(shop.parent_), Player.GetMoney());
		GameRun.Driver.Frames(120);
		Assert.Equal(next - wood.buildFee_, model.bonusFeeLv_.GetNextExp());
		Close();
	}

	/// <summary>An advert run from the menu is paid and counted, its effect adds fans, and the fan chart shows them.</summary>
	[Fact]
	public void AnAdvertAddsFansShownInTheFanChart() {
		GameRun.NewGame();
		Advert advert = Apdat.advertList_[0];
		long money = Player.GetMoney();
		int fans = Player.GetFanNum();
		Menu("運営", "広告");
		Choose(advert.name_);
		Assert.Equal(money - advert.cost_, Player.GetMoney());
		Assert.Equal(1, advert.exeNum_);
		Assert.Equal(31, Assert.IsType<SubForm>(GameRun.Top).type_);
		GameRun.Key(GameRun.KEY_OK);
		GameRun.Key(GameRun.KEY_OK);
		Assert.True(fans < Player.GetFanNum());
		GameRun.Settle();
		Close();
		Menu("情報", "ファン層");
		Assert.Contains("合計 " + Player.GetFanNum(), GameRun.Screen());
		Close();
	}

	/// <summary>
	/// A sponsor contracted from its list, its contract event, which opens a second slot for
	/// another; two contracts ending in the same hour end in turn, with the rewards and the list again.
	/// </summary>
	[Fact]
	public void SponsorContractsRunToTheirEndWithRewards() {
		GameRun.NewGame();
		Sponsor sponsor = Apdat.sponsorList_[0], second = Apdat.sponsorList_[1];
		Menu("運営", "ｽﾎﾟﾝｻｰ");
		Choose(sponsor.name_);
		GameRun.TapArea(RowArea("契約を結ぶ"));
		Assert.True(sponsor.IsContract());
		Assert.Contains(sponsor, Player.contractSponsor_);
		Assert.Contains(SubForm.TYPE_CONTRACT_EVENT, Enumerable.Range(0, FormManager.GetInstance().GetFormsNum()).Select(i => (FormManager.GetInstance().GetForm(i) as SubForm)?.type_));
		GameRun.Settle();
		Close();
		GameRun.RunUntil(() => Player.GetPossibleContractNum() == 1);
		Menu("運営", "ｽﾎﾟﾝｻｰ");
		Choose(second.name_);
		GameRun.TapArea(RowArea("契約を結ぶ"));
		GameRun.Settle();
		Close();
		second.startMonth_ = sponsor.startMonth_;
		int[] reward = sponsor.harvest_[0];
		Harvest harvest = Apdat.harvestList_[reward[1]];
		int had = harvest.GetNum();
		GameRun.RunUntil(SubForm.TYPE_CONTRACT_END);
		Assert.Equal(new[] { -1, 0 }, new[] { sponsor.startMonth_, second.startMonth_ });
		GameRun.RunUntil(SubForm.TYPE_SPONSOR);
		GameRun.Key(GameRun.KEY_SOFT2);
		GameRun.RunUntil(SubForm.TYPE_CONTRACT_END);
		Assert.Equal(-1, second.startMonth_);
		GameRun.RunUntil(SubForm.TYPE_SPONSOR);
		Assert.Empty(Player.contractSponsor_);
		Assert.True(had < harvest.GetNum());
		Close();
	}

	/// <summary>
	/// A kind of guest found is named, then listed (the list dragged down to it) with its
	/// detail, paged through the other kinds.
	/// </summary>
	[Fact]
	public void AGuestFoundIsListedWithItsDetail() {
		GameRun.NewGame();
		Customer[] unseen = Apdat.customerList_.Where(c => c.noUse_ != 0 && c.find_ == 1).ToArray();
		GameRun.RunUntil(() => unseen.Any(c => c.find_ == 0));
		Customer found = Assert.Single(unseen, c => c.find_ == 0);
		Assert.Equal(SubForm.TYPE_FIND_CUSTOMER, Assert.IsType<SubForm>(GameRun.Top).type_);
		Assert.Contains(found.name_, GameRun.Screen());
		Menu("情報", "お客一覧");
		ScrollTo(found.name_);
		Choose(found.name_);
		Assert.Contains("お客情報", GameRun.Screen());
		Assert.Contains("\"" + found.name_ + "\"", GameRun.Screen());
		GameRun.Key(GameRun.KEY_RIGHT);
		Assert.DoesNotContain("\"" + found.name_ + "\"", GameRun.Screen());
		GameRun.Key(GameRun.KEY_LEFT);
		Assert.Contains("\"" + found.name_ + "\"", GameRun.Screen());
		Close();
	}

	/// <summary>All info pages through, the ranking from it, and the achievements with the one cleared at the start.</summary>
	[Fact]
	public void AllInfoPagesRankingAndAchievements() {
		GameRun.NewGame();
		Menu("情報", "情報");
		foreach (string title in new[] { "実績一覧", "ファン層", "収支表", "レースレコード", Player.saveName_ + "の情報" }) {
			GameRun.Key(GameRun.KEY_RIGHT);
			Assert.Contains("\"" + title + "\"", GameRun.Screen());
		}
		GameRun.TapArea(RowArea("Ranking"));
		Assert.Equal(SubForm.TYPE_RANKING, Assert.IsType<SubForm>(GameRun.Top).type_);
		Assert.Contains(Player.rankName_, GameRun.Screen());
		Assert.DoesNotContain("\"--\"", GameRun.Screen());
		Close();
		Menu("情報", "実績一覧");
		Assert.Matches("\"" + Apdat.achieveList_.Count(a => a.clear_ == 0) + "/\\d+達成\"", GameRun.Screen());
		Assert.Contains("\"達成済\"", GameRun.Screen());
		Close();
	}

	/// <summary>
	/// Product development: a restaurant built opens 商品開発; the resources a new dish
	/// needs, put into the restaurant, bring it out as a new menu item, then listed with its goods.
	/// </summary>
	[Fact]
	public void AResourcePutIntoARestaurantBringsOutANewDish() {
		GameRun.NewGame();
		GameRun.Build(17, CurrentMap.mapchips_[23][9], 2);
		Building restaurant = (Building)CurrentMap.mapchips_[23][9].building_;
		ChipModel model = restaurant.GetModel();
		GameRun.RunUntil(() => Player.CheckEventFlag(Player.FLAG_OPEN_SHOP_UPDATE));
		Food dish = Apdat.foodList_.First(f => !model.foodList_.Contains(f.id_));
		Assert.Equal(new[] { 0, 2 }, dish.script_.Select(s => s[0]));
		Harvest crystal = Apdat.harvestList_[2];
		crystal.find_ = 0;
		crystal.Add(dish.script_[1][1]);
		OpenInfo(restaurant);
		GameRun.Key(GameRun.KEY_OK);
		Assert.Equal(SubForm.TYPE_CHIP_ADD_RESOURCE, Assert.IsType<SubForm>(GameRun.Top).type_);
		for (int i = 0; i < dish.script_[0][1]; i++) GameRun.Key(1 << 3);
		GameRun.Key(1 << 19);
		for (int i = 0; i < dish.script_[1][1]; i++) GameRun.Key(1 << 3);
		GameRun.Key(GameRun.KEY_OK);
		GameRun.RunUntil(SubForm.TYPE_NEW_MENU);
		Assert.Contains(dish.name_ + " 発売開始!!", GameRun.Screen());
		Assert.Contains(dish.id_, model.foodList_);
		GameRun.Settle();
		Close();
		Menu("開発", "商品開発");
		Choose(model.name_);
		Assert.Equal(SubForm.TYPE_GOODS_LIST, Assert.IsType<SubForm>(GameRun.Top).type_);
		Assert.Contains("\"" + dish.name_ + "\"", GameRun.Screen());
		Close();
	}

	/// <summary>
	/// At the day's end each facility model that sold items gets the food-exp screen: its
	/// foods gain the items sold as exp (the shop sells the restaurant's foods too), and rise in level.
	/// </summary>
	[Fact]
	public void SalesRaiseTheFoodsAtTheDaysEnd() {
		GameRun.NewGame();
		GameRun.Build(17, CurrentMap.mapchips_[23][9], 2);
		ChipModel model = ((Building)CurrentMap.mapchips_[23][9].building_).GetModel();
		Food[] foods = model.foodList_.Select(id => Apdat.foodList_[id]).ToArray();
		int gained = 0;
		while (!foods.All(f => 1 < f.lv_)) {
			GameRun.RunUntil(SubForm.TYPE_FOOD_ADD_EXP);
			GameRun.Driver.Frames(2);
			int shown = Regex.Matches(GameRun.Screen(), "経験値(\\d+)ゲット!").Sum(m => int.Parse(m.Groups[1].Value));
			if (gained == 0) Assert.Equal(foods.Sum(f => f.buyCount_), shown);
			gained += shown;
			GameRun.Settle();
		}
		Assert.All(foods, f => Assert.Equal(gained, f.lv_ * (f.lv_ + 1) * 5 - f.lvo_.GetNextExp()));
	}

	/// <summary>
	/// A tune shop built opens 装備強化; gear chosen there is tuned with tune points (the
	/// research points), which its tune event turns into experience.
	/// </summary>
	[Fact]
	public void GearTunedWithTunePoints() {
		GameRun.NewGame();
		GameRun.Build(14, CurrentMap.mapchips_[22][10]);
		GameRun.RunUntil(() => Player.CheckEventFlag(Player.FLAG_CHECK_OPEN_TUNE));
		Menu("開発", "装備強化");
		Assert.Equal(SubForm.TYPE_TUNE_LIST, Assert.IsType<SubForm>(GameRun.Top).type_);
		Ski ski = Apdat.skiList_.First(k => GameRun.Screen().Contains("\"" + k.name_ + "\""));
		int points = Player.GetResearchPoint(), next = ski.lvo_.GetNextExp();
		GameRun.TapArea(RowArea("資源で強化"));
		Assert.Equal(SubForm.TYPE_CHIP_ADD_RESOURCE, Assert.IsType<SubForm>(GameRun.Top).type_);
		GameRun.Key(1 << 3);	// ﾁｭｰﾝﾎﾟｲﾝﾄ +1
		GameRun.Key(GameRun.KEY_OK);
		Assert.Equal(SubForm.TYPE_TUNE_EVENT, Assert.IsType<SubForm>(GameRun.Top).type_);
		Assert.Equal(points - 1, Player.GetResearchPoint());
		GameRun.Driver.Frames(60);
		Assert.True(ski.lvo_.GetNextExp() < next);
		GameRun.Settle();
		Close();
	}

	/// <summary>
	/// A research done finds a processing skill; processing then turns the resources it
	/// takes into the new one, with its result screen.
	/// </summary>
	[Fact]
	public void AProcessingSkillFoundTurnsResourcesIntoANewOne() {
		GameRun.NewGame();
		Harvest logs = Apdat.harvestList_.First(h => 0 < h.create_.Length);
		Invention wood = Apdat.inventionList_[0];
		wood.exeTime_ = wood.time_;
		GameRun.RunUntil(SubForm.TYPE_FIND_PROCESS_SKILL);
		Assert.Contains(logs.name_, GameRun.Screen());
		Assert.True(logs.IsCreateOk());
		GameRun.Settle();
		foreach (int[] need in logs.create_) {
			Apdat.harvestList_[need[0]].find_ = 0;
			Apdat.harvestList_[need[0]].Add(need[1]);
		}
		int[] had = Apdat.harvestList_.Select(h => h.GetNum()).ToArray();
		Menu("開発", "資源加工");
		Choose(logs.name_);
		GameRun.Key(GameRun.KEY_OK);
		Assert.Equal(SubForm.TYPE_HARVEST_PROCESS_EVENT, Assert.IsType<SubForm>(GameRun.Top).type_);
		Assert.Equal(had[logs.id_] + 1, logs.GetNum());
		Assert.All(logs.create_, need => Assert.Equal(had[need[0]] - need[1], Apdat.harvestList_[need[0]].GetNum()));
		GameRun.Settle();
		Close();
	}

	/// <summary>The facility lists (by kind, then its page of buildings; and the one by building) take the camera to the one chosen.</summary>
	[Theory]
	[InlineData("施設一覧", 2)]
	[InlineData("施設の人気", 1)]
	public void AFacilityListTakesTheCameraToTheChosenFacility(string list, int taps) {
		GameRun.NewGame();
		Building shop = CurrentMap.buildAll_.First(b => b.GetModel().IsInterestChip(false));
		Menu("情報", list);
		for (int i = 0; i < taps; i++) {
			ScrollTo(shop.GetModel().name_);
			Choose(shop.GetModel().name_);
		}
		GameRun.Driver.Frames(30);
		Assert.IsType<GameForm>(GameRun.Top);
		Assert.Equal(CurrentMap.GetCellCenter(shop.ax_, shop.ay_), Apdat.frmGame_.GetCursor());
	}

	//== The rules the jobs rest on

	/// <summary>With no resource in stock the add-resource list is empty, and a count key there changes nothing.</summary>
	[Fact]
	public void AnEmptyAddResourceListTakesTheCountKeys() {
		GameRun.NewGame();
		Building shop = CurrentMap.buildAll_.First(b => b.GetModel().IsInterestChip(false));
		foreach (Harvest harvest in Apdat.harvestList_) harvest.num_ = 0;
		OpenInfo(shop);
		GameRun.Key(GameRun.KEY_OK);
		GameRun.Key(1 << 2);	// 投入個数 -1
		GameRun.Key(1 << 3);	// 投入個数 +1
		Assert.Equal(SubForm.TYPE_CHIP_ADD_RESOURCE, Assert.IsType<SubForm>(GameRun.Top).type_);
		Close();
	}

	/// <summary>A research is refused, with nothing paid, without enough points or with every research slot busy.</summary>
	[Fact]
	public void AResearchIsRefusedWithoutPointsOrAFreeSlot() {
		GameRun.NewGame();
		Invention[] inv = Apdat.inventionList_;
		foreach (Invention i in inv) i.find_ = 0;
		Player.AddResearchPoint(inv[0].cost_ - Player.GetResearchPoint() + inv[1].cost_ - 1);
		Menu("開発", "研究");
		Choose(inv[0].name_);
		Choose(inv[1].name_);
		Assert.Contains("研究ポイントが足りません", GameRun.Screen());
		GameRun.Key(GameRun.KEY_OK);
		Assert.False(inv[1].IsExe());
		Player.AddResearchPoint(100);
		Choose(inv[1].name_);
		int points = Player.GetResearchPoint();
		Choose(inv[2].name_);
		Assert.Contains("これ以上研究できません", GameRun.Screen());
		GameRun.Key(GameRun.KEY_OK);
		Assert.False(inv[2].IsExe());
		Assert.Equal(points, Player.GetResearchPoint());
		Close();
	}

	/// <summary>
	/// Inventions are found by events once the one before is researched, one alone or two at once;
	/// a hotel-extension reward opens the closed hidden area, whose chips the extension screen uncovers.
	/// </summary>
	[Fact]
	public void InventionsFoundAndAHotelExtensionOpensTheHiddenArea() {
		GameRun.NewGame();
		Invention[] inv = Apdat.inventionList_;
		Assert.Equal(new[] { 0, 1, 1, 1 }, inv.Select(v => (int)v.find_));
		inv[0].exeNum_ = 1;
		GameRun.RunUntil(() => inv[1].find_ == 0);
		Assert.Equal(1, inv[2].find_);
		inv[1].exeNum_ = 1;
		GameRun.RunUntil(() => inv[2].find_ == 0);
		Assert.Equal(0, inv[3].find_);
		GameRun.Settle();
		Invention hotel = inv.First(v => v.get_[0][0] == 7);
		HideArea area = Apdat.hideArea_[0];
		Func<int> hidden = () => CurrentMap.mapchips_.Sum(row => row.Count(c => c.hideID_ == area.id_));
		Assert.True(0 < hidden());
		hotel.exeTime_ = hotel.time_;
		GameRun.RunUntil(SubForm.TYPE_HOTEL_EXTENSION);
		Assert.Equal(1, area.open_);
		GameRun.RunUntil(() => area.open_ == 0);
		Assert.Equal(0, hidden());
		GameRun.Settle();
	}

	/// <summary>
	/// An advert is refused, unpaid and uncounted, without the money for it; one run where every fan
	/// group is past 120% of its effect limit adds no fans and says so.
	/// </summary>
	[Fact]
	public void AnAdvertIsRefusedWithoutMoneyAndAddsNoFansPastItsLimit() {
		GameRun.NewGame();
		Advert advert = Apdat.advertList_[0];
		long money = Player.GetMoney();
		Player.AddMoney(Player.MONEY_TYPE_OTHER, advert.cost_ - 1 - money);
		Menu("運営", "広告");
		Choose(advert.name_);
		Assert.Contains("足りません", GameRun.Screen());
		Assert.Equal(advert.cost_ - 1, Player.GetMoney());
		Assert.Equal(0, advert.exeNum_);
		GameRun.Key(GameRun.KEY_OK);
		Player.AddMoney(Player.MONEY_TYPE_OTHER, money);
		foreach (int[] group in Player.fan_) Array.Fill(group, advert.effectMax_ * 120 / 100);
		int fans = Player.GetFanNum();
		Choose(advert.name_);
		GameRun.Key(GameRun.KEY_OK);
		GameRun.Key(GameRun.KEY_OK);
		Assert.Contains("この広告では効果が無いようです", GameRun.Screen());
		Assert.Equal(fans, Player.GetFanNum());
		Assert.Equal(1, advert.exeNum_);
		GameRun.Settle();
		Close();
	}

	/// <summary>Rank up is refused while a term is unmet, or without the request cost; once both hold it is paid and the rank rises.</summary>
	[Fact]
	public void RankUpNeedsItsTermsAndItsCost() {
		GameRun.NewGame();
		Player.EventFlagOn(Player.FLAG_OPEN_RANK);
		Rank rank = Player.rank_;
		int num = Player.rankNum_;
		Menu("運営", "ﾗﾝｸｱｯﾌﾟ");
		Assert.False(Enumerable.Range(0, rank.GetTermNum()).All(rank.CheckTerm));
		GameRun.Key(GameRun.KEY_OK);
		Assert.Contains("条件を満たしていません", GameRun.Screen());
		GameRun.Key(GameRun.KEY_OK);
		foreach (int[] group in Player.fan_) Array.Fill(group, 1000);
		Player.AddMoney(Player.MONEY_TYPE_OTHER, rank.requestCost_ - 1 - Player.GetMoney());
		GameRun.Key(GameRun.KEY_OK);
		Assert.Contains("足りません", GameRun.Screen());
		GameRun.Key(GameRun.KEY_OK);
		Player.AddMoney(Player.MONEY_TYPE_OTHER, 1);
		GameRun.Key(GameRun.KEY_OK);
		GameRun.Driver.Frames(2);
		Assert.Equal(0, Player.GetMoney());
		Assert.Equal(num + 1, Player.rankNum_);
		Assert.All(rank.openAchieve_, a => Assert.Equal(0, Apdat.achieveList_[a].find_));
		GameRun.Settle();
	}

	/// <summary>
	/// A building that yields a resource gathers it hour by hour; OK on it collects what is ready,
	/// OK again shows its harvest balloon, and its info has the harvest page.
	/// </summary>
	[Fact]
	public void AHarvestBuildingGathersItsResourceAndShowsItsHarvest() {
		GameRun.NewGame();
		Harvest crystal = Apdat.harvestList_.First(h => 0 <= h.harvestChipID_);
		MapChip chip = CurrentMap.mapchips_[12][20];
		chip.Build(crystal.harvestChipID_, 1, 0, 0, -1);
		CurrentMap.UpdataMapInfo();
		Building build = (Building)chip.building_;
		GameRun.RunUntil(() => 0 < build.harvestTime_[0][2]);
		int ready = build.harvestTime_[0][2], had = crystal.GetNum();
		GameRun.Settle();
		GameRun.ChooseCell(chip);
		Assert.Equal(had + ready, crystal.GetNum());
		Assert.Equal(0, build.harvestTime_[0][2]);
		GameRun.Key(GameRun.KEY_OK);
		Assert.Contains("獲得数", GameRun.Screen());
		Assert.Contains("\"" + crystal.name_ + "\"", GameRun.Screen());
		GameRun.Settle();
		GameRun.Key(1 << 11);	// 情報, the command's first button
		GameRun.Key(GameRun.KEY_RIGHT);
		Assert.Contains("獲得できる資源", GameRun.Screen());
		Assert.Contains("\"" + crystal.name_ + "\"", GameRun.Screen());
		Close();
	}

	/// <summary>The pumpkin shop, come at 15:00, sells its goods for money.</summary>
	[Fact]
	public void ThePumpkinShopSellsItsGoods() {
		GameRun.NewGame();
		GameRun.RunUntil(SubForm.TYPE_PUMPKIN);
		GameRun.Driver.Frames(30);
		int[] item = Apdat.pumpkinList_[0].items_[0];
		Harvest goods = Apdat.harvestList_[item[2]];
		long money = Player.GetMoney();
		int had = goods.GetNum();
		GameRun.TapArea(RowArea("購入する"));
		Assert.Equal(money - item[1], Player.GetMoney());
		Assert.Equal(had + item[3], goods.GetNum());
		Close();
	}

	/// <summary>The ending's clear points count up, their total becomes the high score, which the system menu shows.</summary>
	[Fact]
	public void ClearPointsMakeTheHighScore() {
		GameRun.NewGame();
		Apdat.StartEvent(11);	// EventData row 11: the ending, due in the third year
		GameRun.RunUntil(SubForm.TYPE_CLEAR_POINT);
		GameRun.Driver.Frames(200);
		GameRun.TapArea(RowArea("次へ"));
		long score = Apdat.sysSave_.lngs[0];
		Assert.True(0 < score);
		GameRun.Settle();
		Menu("ｼｽﾃﾑ", "ハイスコア");
		Assert.Contains("\"" + AppData.CommaSeparate(score) + "P\"", GameRun.Screen());
		Close();
	}

	/// <summary>Summer's first day ends the season with the season's ranking and its hint on screen, each of whose kinds opens its full list.</summary>
	[Fact]
	public void TheSeasonEndsWithItsRanking() {
		GameRun.NewGame();
		GameRun.Driver.Frames(1);
		int summer = Enumerable.Range(1, 12).First(m => Apdat.GetSeason(m) == AppData.SEASON_SUMMER);
		Apdat.save_.ints[2] = summer - 1;
		Apdat.save_.ints[3] = 86399;
		GameRun.RunUntil(SubForm.FORM_SEASON);
		GameRun.Driver.Frames(150);
		Assert.Contains("シーズンリザルトランキング", GameRun.Screen());
		Assert.Matches("string \\d+,([1-3]?\\d?\\d) \\d \"順位タップでランキング確認\"", GameRun.Screen());
		GameRun.Key(1 << 6);
		Assert.Equal(SubForm.TYPE_RANKING, Assert.IsType<SubForm>(GameRun.Top).type_);
		Close();
	}
}
}
