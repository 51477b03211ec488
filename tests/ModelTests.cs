using System.Collections.Generic;
using System.Linq;
using data;
using form;
using game;
using game.map;
using kairo.unity.io;
using kairo.unity.util;
using main;
using Xunit;

namespace tests {
/// <summary>The model the jobs rest on: the package and its links, a guest's script, routes, workers.</summary>
public class ModelTests {
	static AppData Apdat => GameRun.Apdat;
	static Map CurrentMap => (Map)Apdat.player_.GetCurrentMap();

	/// <summary>AppData.LoadData reads every row of the package's tables and links sponsors to their items, chips to the resources they yield, and groups to their guests.</summary>
	[Fact]
	public void PackageLoadsWithItsLinks() {
		GameRun.ToTitle();
		JarInflater jar = new JarInflater(RecordStore.ReadRecord(1, 0));
		Apdat.LoadData(jar);
		string[] files = StringUtil.LoadStringArray(jar, "scr.inf", true);
		Assert.Equal(40, files.Length);
		foreach (string file in files) {
			BaseData[] table = (BaseData[])typeof(AppData).GetFields()
				.Single(f => f.FieldType.GetElementType()?.Name + ".txt" == file).GetValue(Apdat);
			Assert.Equal(StringUtil.LoadStringArray(jar, file, true).Length, table.Count(d => d != null));
		}

		foreach (Sponsor s in Apdat.sponsorList_) {
			foreach (int[] item in s.rallyItems_) {
				if (item[0] == 0) Assert.Contains(Apdat.skiList_[item[1]], s.skiList_);
				else Assert.Contains(Apdat.rallyItemList_[item[1]], s.rallyItem_);
			}
			Assert.All(s.skiList_, ski => Assert.Equal(s.id_, ski.sponsorID_));
			Assert.All(s.rallyItem_, r => Assert.Equal(s.id_, r.sponsorID_));
		}
		Assert.NotEmpty(Apdat.sponsorList_[0].rallyItem_);

		foreach (ChipModel c in Apdat.chipModelList_.Where(c => c != null)) {
			Assert.Equal(Apdat.harvestList_.Where(h => h.harvestChipID_ == c.id_), c.productHarvest_);
		}
		Assert.NotEmpty(Apdat.chipModelList_[32].productHarvest_);

		int[][] groupSteps = Apdat.eventList_.Where(e => e != null).SelectMany(e => e.moveScript_).Where(op => op[0] == 8).ToArray();
		Assert.Equal(groupSteps.Length, Apdat.groupCustomer_.Count);
		Assert.NotEmpty(groupSteps);
		for (int i = 0; i < groupSteps.Length; i++) {
			Assert.Equal(groupSteps[i].Skip(2).Select(id => Apdat.customerList_[id]), Apdat.groupCustomer_[i].list_);
		}
	}

	/// <summary>A guest set at the road-side entrance walks in to the shop, queues, buys and pays: its money goes to the resort.</summary>
	[Fact]
	public void GuestWalksFromTheEntranceToTheShopAndPays() {
		GameRun.NewGame();
		Map map = CurrentMap;
		Building shop = (Building)map.mapchips_[26][14].building_;
		HumanCustomer guest = new HumanCustomer(Apdat.customerList_[0], HumanCustomer.TYPE_CUSTOMER);
		guest.SetMap(map);
		guest.SetPosition(map.GetNearEntrance(25, 24, true).GetCellCenter(), 3);
		guest.GoBuild(shop.parent_);
		Apdat.humans_[0].Add(guest);
		int money = guest.money_;
		long income = Apdat.player_.moneyTable_[Player.MONEY_TYPE_GUEST][Player.MONEY_YEAR][0];
		GameRun.RunUntil(() => guest.money_ < money);
		Assert.True(0 < shop.GetGuestNum());
		Assert.True(income + money - guest.money_ <= Apdat.player_.moneyTable_[Player.MONEY_TYPE_GUEST][Player.MONEY_YEAR][0]);
		Assert.True(money - guest.money_ <= shop.monthlyProfit_);
	}

	/// <summary>A facility across the hotel corridor makes the route go round it, at a higher cost than the straight way.</summary>
	[Fact]
	public void RouteGoesRoundABuilding() {
		GameRun.NewGame();
		Map map = CurrentMap;
		int straight = Cost(map.GetRouteMap(1, 8, 23, 13, 23, 0, false), 13, 23);
		map.mapchips_[23][11].Build(13, 1, 1, 0, -1);
		map.UpdataMapInfo();
		Assert.Same(map.mapchips_[23][10].building_.parent_, map.mapchips_[23][11]);
		RouteNode[][] route = map.GetRouteMap(1, 8, 23, 13, 23, 0, false);
		Assert.True(straight < Cost(route, 13, 23));
		List<int[]> way = new List<int[]>();
		for (RouteNode n = route[23][13]; n.fromX_ != -1; n = route[n.fromY_][n.fromX_]) {
			way.Add(new[] { n.fromX_, n.fromY_ });
		}
		Assert.Contains(way, p => p[1] == 24);
		Assert.DoesNotContain(way, p => p[1] == 23 && (p[0] == 10 || p[0] == 11));
	}

	static int Cost(RouteNode[][] route, int x, int y) {
		Assert.NotEqual(int.MaxValue, route[y][x].cost_);
		return route[y][x].cost_;
	}

	/// <summary>A worker clears a develop area and it opens; with the chainsaw (flag 0) the same area opens sooner.</summary>
	[Fact]
	public void WorkersWithAChainsawFinishSooner() {
		int[] frames = new int[2];
		for (int saw = 0; saw < 2; saw++) {
			GameRun.NewGame();
			if (saw == 1) Apdat.player_.EventFlagOn(Player.FLAG_CHAIN_SAW);
			MapChip area = CurrentMap.mapchips_[3][6];
			Apdat.player_.AddWorker(area);
			for (; Apdat.player_.workers_.Count > 0 && frames[saw] < 4000; frames[saw]++) {
				GameRun.Driver.Frames(1);
				if (!(GameRun.Top is GameForm)) GameRun.Settle();
			}
			Assert.Null(area.develop_);
			Assert.Equal(1, Apdat.player_.count_[Player.COUNT_DEVELOP]);
		}
		Assert.True(frames[1] < frames[0], string.Join(",", frames));
	}
}
}
