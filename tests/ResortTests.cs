using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using data;
using form;
using game;
using game.map;
using main;
using Xunit;

namespace tests {
/// <summary>Jobs 2 (run the resort), 3 (build) and 5 (develop land), from a new game.</summary>
public class ResortTests {
	static AppData Apdat => GameRun.Apdat;
	static Player Player => Apdat.player_;
	static Map CurrentMap => (Map)Player.GetCurrentMap();

	/// <summary>Taps the map where the cell's middle is drawn.</summary>
	static void TapCell(GameForm game, MapChip chip) {
		int[] p = chip.GetCellCenter();
		GameRun.Driver.Tap((p[0] - game.camX_) * game.GetScale() / 100, (p[1] - game.camY_) * game.GetScale() / 100 + MapFormBase.VIEW_Y);
		GameRun.Driver.Frames(5);
	}

	static IEnumerable<HumanCustomer> Guests() =>
		Enumerable.Range(0, Apdat.humans_[0].Size()).Select(i => Apdat.humans_[0].ElementAt(i)).OfType<HumanCustomer>();

	static long YearMoney(int type, int inOut) => Player.moneyTable_[type][Player.MONEY_YEAR][inOut];

	/// <summary>A winter month goes by; the weather changes, guests arrive and pay, and the month ends with its running cost and report.</summary>
	[Fact]
	public void ResortRunsAMonthWithPayingGuests() {
		GameRun.NewGame();
		int month = Apdat.save_.ints[2];
		HashSet<int> weathers = new HashSet<int>();
		GameRun.RunUntil(() => {
			weathers.Add(Player.weather_);
			return Apdat.save_.ints[2] != month;
		});
		Assert.True(1 < weathers.Count);
		Assert.True(0 < Player.count_[Player.COUNT_TOTAL_GUEST]);
		Assert.True(0 < YearMoney(Player.MONEY_TYPE_GUEST, 0));
		Assert.True(0 < YearMoney(Player.MONEY_TYPE_RUNNING, 1));
		Assert.Equal(YearMoney(Player.MONEY_TYPE_RUNNING, 1), Player.monthlyReport_[5]);
		GameRun.Driver.Frames(30);
		Assert.Contains("月間報告", GameRun.Screen());
	}

	/// <summary>A lodger arriving in the evening checks in and pays, sleeps the night in its room, and leaves the next day.</summary>
	[Fact]
	public void ALodgerStaysTheNight() {
		GameRun.NewGame();
		Apdat.save_.ints[3] = 17 * 3600;
		MapChip arrival = CurrentMap.appearPos_[0][0];
		Customer model = Apdat.customerList_[1];
		Player.AddCustomerReserve(model.id_, arrival.ax_, arrival.ay_, -1, 0, true);
		HumanCustomer lodger = null;
		GameRun.RunUntil(() => (lodger = Guests()
			.FirstOrDefault(h => h.lodging_ && h.GetModel() == model)) != null);
		int money = lodger.money_;
		GameRun.RunUntil(() => lodger.IsSleep());
		Assert.True(Apdat.GetHour() < 7 || 19 <= Apdat.GetHour());
		Assert.True(lodger.money_ < money);
		Assert.Equal(ChipModel.HOTEL_ROOM, CurrentMap.mapchips_[lodger.roomAy_][lodger.roomAx_].building_.GetModel().buildHotelType_);
		GameRun.RunUntil(() => Apdat.humans_[0].IndexOf(lodger) < 0);
		Assert.InRange(Apdat.GetHour(), 7, 23);
	}

	/// <summary>The camera follows a drag and a pinch, the top bar opens the whole map, a tapped guest is followed, then detailed.</summary>
	[Fact]
	public void CameraWholeMapAndGuestTaps() {
		GameForm game = GameRun.NewGame();
		int camX = game.camX_, camY = game.camY_;
		GameRun.Driver.Drag(120, 200, 60, 150);
		GameRun.Driver.Frames(10);
		Assert.True(camX < game.camX_ && camY < game.camY_);
		int scale = game.GetScale();
		GameRun.Driver.Pinch(120, 200, 50);
		Assert.True(scale < game.GetScale());
		GameRun.Driver.Pinch(120, 200, -300);
		Assert.Equal(game.GetScaleMin(), game.GetScale());
		GameRun.TapTouch(2);
		Assert.Equal(9, game.state_);
		Assert.Contains("全体来客数", GameRun.Screen());
		GameRun.TapTouch(2);
		Assert.Equal(0, game.state_);
		game.SetScale(100);

		HumanCustomer guest = null;
		Func<HumanCustomer, int[]> screenOf = h => new[] {
			(h.drawX_ - game.camX_) * game.GetScale() / 100,
			(h.drawY_ - 15 - h.drawH_ / 4096 - game.camY_) * game.GetScale() / 100 + MapFormBase.VIEW_Y };
		GameRun.RunUntil(() => (guest = Guests()
			.FirstOrDefault(h => h.Visible() && screenOf(h)[0] is > 30 and < 210 && screenOf(h)[1] is > 60 and < 330)) != null);
		int[] s = screenOf(guest);
		GameRun.Driver.Tap(s[0], s[1]);
		GameRun.Driver.Frames(1);
		Assert.Same(guest, game.focus_);
		Assert.NotNull(game.buildCommand_);
		Assert.Contains("情報", GameRun.Screen());
		GameRun.Driver.Frames(20);
		s = screenOf(guest);
		GameRun.Driver.Tap(s[0], s[1]);
		GameRun.Driver.Frames(2);
		Assert.Equal(guest.GetModel().name_, Regex.Match(GameRun.Screen(), "\"お客情報\"[^\"]*\"([^\"]*)\"").Groups[1].Value);
		GameRun.Settle();
	}

	/// <summary>A guest at a built arcade plays the arcade's guest sprite (its row's visitSeb) through all its frames.</summary>
	[Fact]
	public void AnArcadeGuestPlaysTheArcadesSprite() {
		GameRun.NewGame();
		GameRun.Build(20, CurrentMap.mapchips_[23][9], 2);
		int seb = Apdat.chipModelList_[20].visitSeb_[0];
		int last = Apdat.resWear_.seb[seb].GetMaxFrame() - 1;
		Assert.True(0 < last);
		GameRun.RunUntil(() => Guests().Any(h => h.overwriteSeb_ == seb && h.frame_ == last));
	}

	/// <summary>Month 5 turns into summer (season end), and month 11 into winter (a new year and season record).</summary>
	[Fact]
	public void SeasonsTurnWithTheMonths() {
		GameForm game = GameRun.NewGame();
		Apdat.save_.ints[2] = 5;
		Apdat.save_.ints[3] = 86390;
		game.ProgressTime(19, 0);
		Assert.Equal(AppData.SEASON_SUMMER, Apdat.GetSeason());
		Assert.Equal(SubForm.FORM_SEASON, ((SubForm)GameRun.Top).type_);
		GameRun.Settle();
		int year = Apdat.save_.ints[1];
		int seasons = Player.seasonInfoList_.Count;
		Apdat.save_.ints[2] = 11;
		Apdat.save_.ints[3] = 86390;
		game.ProgressTime(19, 0);
		Assert.Equal(AppData.SEASON_WINTER, Apdat.GetSeason());
		Assert.Equal(year + 1, Apdat.save_.ints[1]);
		Assert.Equal(seasons + 1, Player.seasonInfoList_.Count);
		GameRun.Settle();
	}

	/// <summary>From the palette a locker room is turned, placed by touch, stands on the map and its cost is paid.</summary>
	[Fact]
	public void PaletteBuildsALockerRoom() {
		GameForm game = GameRun.NewGame();
		ChipModel locker = Apdat.chipModelList_[15];
		GameRun.OpenBuildPalette();
		int slot = 0;
		while (!GameRun.Screen().Contains("\"" + locker.name_ + "\"")) {
			GameRun.TapTouch(1966080 + ++slot);
		}
		GameRun.TapTouch(1966080 + slot);
		Assert.Equal(GameForm.STATE_BUILD, game.state_);
		Assert.Equal(locker.id_, game.buildNo_);
		GameRun.TapTouch(11);
		GameRun.TapTouch(11);
		Assert.Equal(2, game.buildRotate_);
		MapChip target = CurrentMap.mapchips_[22][10];
		int[] p = target.GetCellCenter();
		game.SetCursor(p[0], p[1], true);
		GameRun.Driver.Frames(2);
		TapCell(game, target);
		Assert.Same(locker, target.building_.GetModel());
		Assert.Same(target, CurrentMap.mapchips_[21][9].building_.parent_);
		Assert.Equal(locker.buildCost_, YearMoney(Player.MONEY_TYPE_BUILD, 1));
		game.ChangeState(0);
	}

	/// <summary>Demolishing refuses the last front desk, the last lift and the last piste-side entrance; a shop goes, and so does an entrance once another faces the piste.</summary>
	[Fact]
	public void DemolishRefusesTheLastEntranceRoomAndLift() {
		GameForm game = GameRun.NewGame();
		Map map = CurrentMap;
		game.DestructMode(0);
		foreach ((MapChip chip, string refusal) in new[] {
				(map.mapchips_[22][14], "最後の一つは撤去できません"),
				(map.mapchips_[16][12], "リフトの最後の一つは"),
				(map.mapchips_[20][10], "ゲレンデに出れなくなります") }) {
			BuildBase build = chip.building_;
			GameRun.ChooseCell(chip);
			Assert.Contains(refusal, GameRun.Screen());
			GameRun.Settle();
			Assert.Same(build, chip.building_);
		}
		GameRun.ChooseCell(map.mapchips_[26][14]);
		Assert.Null(map.mapchips_[26][14].building_);

		GameRun.Build(10, map.mapchips_[20][12]);
		GameRun.RunUntil(() => map.entrance_.Count(e => e.dir_ != Map.DIR_TO_HOTEL) == 2);
		game.DestructMode(0);
		GameRun.ChooseCell(map.mapchips_[20][10]);
		Assert.Null(map.mapchips_[20][10].building_);
		game.ChangeState(0);
	}

	/// <summary>A facility is moved for nothing, and a road costs its price for each floor cell it changes.</summary>
	[Fact]
	public void MoveAFacilityAndLayARoad() {
		GameForm game = GameRun.NewGame();
		Map map = CurrentMap;
		MapChip shop = map.mapchips_[26][14];
		ChipModel model = shop.building_.GetModel();
		GameRun.ChooseCell(shop);
		GameRun.Settle();
		GameRun.TapText("移動");
		GameRun.Driver.Frames(5);
		Assert.Equal(GameForm.STATE_REPLACE, game.state_);
		Assert.Same(model, game.replaceModel_);
		GameRun.TapTouch(11);
		GameRun.TapTouch(11);
		GameRun.ChooseCell(map.mapchips_[22][10]);
		Assert.Null(shop.building_);
		Assert.Same(model, map.mapchips_[21][9].building_.GetModel());
		Assert.Equal(0, YearMoney(Player.MONEY_TYPE_BUILD, 1));

		ChipModel road = Apdat.chipModelList_[7];
		game.BuildMode(road.id_, -1);
		Assert.Equal(GameForm.STATE_CANCEL, game.state_);
		GameRun.ChooseCell(map.mapchips_[25][9]);
		GameRun.ChooseCell(map.mapchips_[26][9]);
		Assert.Equal(road.id_, map.mapchips_[25][9].groundID_);
		Assert.Equal(road.id_, map.mapchips_[26][9].groundID_);
		Assert.Equal(2 * road.buildCost_, YearMoney(Player.MONEY_TYPE_BUILD, 1));
		game.ChangeState(0);
	}

	/// <summary>A night light from the palette's piste tab takes the lamp colour chosen before it is placed; an entrance's command turns the door and wall styles.</summary>
	[Fact]
	public void LampColourAndDoorAndWallStyles() {
		GameForm game = GameRun.NewGame();
		Map map = CurrentMap;
		GameRun.OpenBuildPalette();
		GameRun.TapTouch(1703937);
		Assert.Contains("\"" + Apdat.chipModelList_[30].name_ + "\"", GameRun.Screen());
		GameRun.TapTouch(1966080);
		Assert.Equal(30, game.buildNo_);
		GameRun.TapText("切替");
		Assert.Equal(1, game.buildLightColor_);
		MapChip slope = map.mapchips_[12][20];
		GameRun.ChooseCell(slope);
		Assert.Equal(1, ((Building)slope.building_).lampColor_);
		game.ChangeState(0);

		GameRun.ChooseCell(map.mapchips_[24][16]);
		GameRun.Settle();
		GameRun.TapText("切替");
		Assert.Equal(new[] { 1, 3, 5 }, new[] { (int)Player.state_[5], (int)Player.state_[2], (int)Player.state_[3] });
	}

	/// <summary>A restaurant built in the hotel serves guests: they come, eat (the food counts as bought) and pay.</summary>
	[Fact]
	public void ABuiltRestaurantServesGuests() {
		GameRun.NewGame();
		GameRun.Build(17, CurrentMap.mapchips_[23][9], 2);
		Building restaurant = (Building)CurrentMap.mapchips_[23][9].building_;
		GameRun.RunUntil(() => 0 < restaurant.monthlyProfit_);
		Assert.True(0 < restaurant.GetGuestNum());
		Assert.True(restaurant.foodStockAllNum_ < restaurant.foodStockAllMax_);
		Assert.True(0 < restaurant.GetModel().foodList_.Sum(id => Apdat.foodList_[id].buyCount_));
	}

	/// <summary>No cell of the 3x3 develop area (from its top-left cell) is closed any more.</summary>
	static bool Opened(MapChip area) =>
		Enumerable.Range(0, 9).All(i => area.map_.mapchips_[area.ay_ + i / 3][area.ax_ + i % 3].develop_ == null);

	/// <summary>Once land development opens, an area chosen from the palette is paid for, a worker goes, and the area opens with its resources.</summary>
	[Fact]
	public void DevelopAnAreaWithAWorker() {
		GameForm game = GameRun.NewGame();
		MapChip area = CurrentMap.mapchips_[3][6];
		GameRun.RunUntil(() => Player.CheckEventFlag(Player.FLAG_OPEN_DEVELOP));
		GameRun.OpenBuildPalette();
		GameRun.TapTouch(1966080);
		Assert.Equal(GameForm.STATE_DEVELOP, game.state_);
		GameRun.Settle();
		int free = Player.GetWorkerNum();
		int[] harvest = Apdat.harvestList_.Select(h => h.GetNum()).ToArray();
		GameRun.ChooseCell(area);
		GameRun.TapTouch(7);
		Assert.Equal(SubForm.TYPE_HARVEST_INFO, ((SubForm)GameRun.Top).type_);
		Assert.Contains(Apdat.harvestList_[area.GetDevelopArea().GetHarvestAllSeason()[0][0]].name_, GameRun.Screen());
		GameRun.TapText("Back");
		GameRun.ChooseCell(area);
		GameRun.TapTouch(11);
		Assert.Equal(area.GetDevelopArea().GetCost(), YearMoney(Player.MONEY_TYPE_DEVELOP, 1));
		Assert.Equal(free - 1, Player.GetWorkerNum());
		Assert.False(Opened(area));
		GameRun.RunUntil(() => Player.workers_.Count == 0);
		Assert.True(Opened(area));
		Assert.Equal(1, Player.count_[Player.COUNT_DEVELOP]);
		Assert.Equal(free, Player.GetWorkerNum());
		Assert.True(Apdat.harvestList_.Where((h, i) => harvest[i] < h.GetNum()).Any());
	}

	/// <summary>The next area is reserved beside the first; both are paid at once and the worker opens them in turn.</summary>
	[Fact]
	public void ReserveTheNextArea() {
		GameForm game = GameRun.NewGame();
		Map map = CurrentMap;
		MapChip first = map.mapchips_[3][6], next = map.mapchips_[6][6];
		GameRun.RunUntil(() => Player.CheckEventFlag(Player.FLAG_OPEN_DEVELOP));
		game.DevelopMode();
		GameRun.Settle();
		GameRun.ChooseCell(first);
		GameRun.TapTouch(6);
		Assert.Equal(GameForm.STATE_DEVELOP_RESERVE, game.state_);
		GameRun.ChooseCell(next);
		GameRun.TapTouch(11);
		Assert.Equal(first.GetDevelopArea().GetCost() + next.GetDevelopArea().GetCost(), YearMoney(Player.MONEY_TYPE_DEVELOP, 1));
		GameRun.RunUntil(() => Opened(first));
		Assert.False(Opened(next));
		GameRun.RunUntil(() => Opened(next));
		Assert.Empty(Player.workers_);
	}
}
}
