using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using data;
using form;
using game.race;
using Xunit;

namespace tests {
/// <summary>Tournaments and the race rules they rest on.</summary>
public class RaceTests {
	static RallyData Rally => GameRun.Apdat.rallyDataList_[0];

	/// <summary>The first entrant in rental skis (what the style screen fills in), as the player's racer.</summary>
	static Customer Entrant() {
		Customer c = (Customer)Rally.GetEntrant(true)[0];
		c.SetEquip(GameRun.Apdat.skiList_[0]);
		return c;
	}

	/// <summary>Starts the race as the style screen's start button does.</summary>
	static RaceForm StartRace(Customer c) {
		RaceForm race = new RaceForm(Rally.id_, c);
		FormManager.GetInstance().ChangeCurrentForm(race, false);
		GameRun.Driver.Frames(1);
		return race;
	}

	static List<Racer> Racers(RaceForm race) =>
		(List<Racer>)typeof(RaceForm).GetField("racer_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(race);

	/// <summary>Runs the race until the player's racer is at the goal, pressing keys every other frame.</summary>
	static void RunToGoal(RaceForm race, int keys = 0) {
		for (int i = 0; i < 3000 && !race.GetPlayer().goal_; i++) {
			GameRun.Driver.Frames(1, i % 2 == 0 ? keys : 0);
		}
		Assert.True(race.GetPlayer().goal_, "the player's racer never reached the goal");
	}

	/// <summary>Menu, tournament list, style select, another athlete from the entrants, start; the race runs to the result table, experience, and back to the resort with a record.</summary>
	[Fact]
	public void RaceFromTournamentListBackToResort() {
		GameRun.NewGame();
		GameRun.TapText("Menu");
		GameRun.Driver.Frames(40);
		GameRun.TapTouch(1);	// the menu's tournament shortcut (its "大会" label is drawn below the button)
		GameRun.TapText("参加する");
		GameRun.Driver.Frames(2);
		Assert.Contains("防寒対策", GameRun.Screen());
		GameRun.TapTouch(0xE0000);	// "選手変更", the button selected first: one tap presses it
		Customer c = (Customer)Rally.GetEntrant(false)[1];
		for (int i = 0; i < 2; i++) {	// the list: select, then open the athlete's page
			GameRun.TapText(c.name_);
			GameRun.Driver.Frames(2);
		}
		GameRun.TapText("OK");
		GameRun.Driver.Frames(2);
		GameRun.TapText("出発");
		GameRun.TapText("出発");
		GameRun.Driver.Frames(2);
		Assert.True(GameRun.Top is RaceForm, GameRun.Screen());
		RaceForm race = (RaceForm)GameRun.Top;
		Assert.Same(c, race.GetPlayer().customer_);
		int[] nextExp = c.lvo_.Select(l => l.GetNextExp()).ToArray();
		RunToGoal(race);
		GameRun.Driver.Frames(90);
		string result = GameRun.Screen();
		Assert.Contains("Result Final", result);
		Assert.All(Racers(race), r => Assert.Contains(r.GetName(), result));
		Racer player = race.GetPlayer();
		Assert.True(3 <= player.rank_, "a new guest should not beat the entrants");
		GameRun.Settle(600);
		Assert.IsType<GameForm>(GameRun.Top);
		Assert.Equal(player.time_, Rally.clearTime_);
		Assert.Equal(player.rank_, Rally.bestRank_);
		Assert.Equal(c.id_, Rally.clearCustomer_);
		Assert.Equal(0, Rally.entrantWait_);
		Assert.True(0 < GameRun.Apdat.eventList_[27].exeNum_, "the result event for a place below third");
		int exp = (int)(player.trickPoint_ * 0.5f);	// fourth and fifth place earn half the trick points
		Assert.True(0 < exp);
		Assert.Equal(nextExp, c.lvo_.Select(l => l.GetNextExp() + exp).ToArray());
	}

	/// <summary>
	/// Each frame of the race the places follow the last positions: finished racers first by time,
	/// then the rest by distance left to the goal; the player sees the gap to the neighbour ahead
	/// (negative) or, when leading, behind.
	/// </summary>
	[Fact]
	public void PlacesFollowGoalTimeThenDistanceLeft() {
		GameRun.NewGame();
		RaceForm race = StartRace(Entrant());
		List<Racer> racers = Racers(race);
		int checkedFrames = 0;
		for (int i = 0; i < 3000 && !racers.All(r => r.goal_); i++) {
			bool play = race.IsPlayState();
			var before = racers.ToDictionary(r => r, r => (r.goal_, r.time_, r.GetGoalLength()));
			GameRun.Driver.Frames(1);
			if (!play) {
				continue;
			}
			checkedFrames++;
			var order = racers.OrderBy(r => r.rank_).Select(r => before[r]).ToList();
			Assert.Equal(Enumerable.Range(0, racers.Count), racers.Select(r => r.rank_).OrderBy(n => n));
			for (int k = 1; k < order.Count; k++) {
				var a = order[k - 1];
				var b = order[k];
				Assert.True(a.goal_ || !b.goal_, "a finished racer is placed behind one still running");
				Assert.True(a.goal_ != b.goal_ || (a.goal_ ? a.time_ <= b.time_ : a.Item3 <= b.Item3), "places out of order at frame " + i);
			}
			Racer player = race.GetPlayer();
			if (!player.goal_ && player.targetMeter_ != 0) {
				Assert.Equal(player.rank_ == 0, 0 < player.targetMeter_);
			}
		}
		Assert.True(racers.All(r => r.goal_) && 200 < checkedFrames, "the race did not run to the end");
		GameRun.Settle(600);
	}

	/// <summary>
	/// A contracted sponsor gains friendship of (trick points + viewing rate + 200 for each of its
	/// items used + 100 for each of its gear worn) times the place's multiplier.
	/// </summary>
	[Fact]
	public void ContractedSponsorGainsPointsByPlace() {
		GameRun.NewGame();
		Sponsor sponsor = GameRun.Apdat.sponsorList_[0];
		sponsor.Contract();
		RallyItem drink = GameRun.Apdat.rallyItemList_[0];
		Assert.Same(sponsor, drink.GetContractSponsor());
		GameRun.Apdat.player_.rallyItem_[0] = drink.id_;
		int drinks = drink.GetNum();
		int friendship = sponsor.friendship_;
		RaceForm race = StartRace(Entrant());
		for (int i = 0; i < 600 && !race.IsPlayState(); i++) {
			GameRun.Driver.Frames(1);
		}
		GameRun.Driver.Frames(1, 8);	// the first item slot
		Assert.Equal(drinks - 1, drink.GetNum());
		RunToGoal(race);
		Racer player = race.GetPlayer();
		GameRun.Settle(600);
		Assert.IsType<GameForm>(GameRun.Top);
		float[] rankMul = { 5f, 1f, 0.5f, 0.25f, 0.1f };
		int viewingRate = 75;	// difficulty 2 of 75, between 50 and 1000
		int points = (int)((player.trickPoint_ + viewingRate + 200) * rankMul[player.rank_] + 0.5f);
		Assert.Equal(friendship + points, sponsor.friendship_);
	}

	/// <summary>
	/// A withdrawal returns to the resort with no record and no experience; a finish slower than
	/// the record leaves the record as it was.
	/// </summary>
	[Fact]
	public void RecordKeptOnlyForABetterFinish() {
		GameRun.NewGame();
		Customer c = Entrant();
		int[] nextExp = c.lvo_.Select(l => l.GetNextExp()).ToArray();
		StartRace(c);
		GameRun.Driver.Frames(150);
		GameRun.TapText("Retire");
		GameRun.Driver.Frames(1);
		GameRun.TapText("はい");
		GameRun.Driver.Frames(20);
		Assert.IsType<GameForm>(GameRun.Top);
		Assert.Equal(-1, Rally.clearTime_);
		Assert.Equal(-1, Rally.bestRank_);
		Assert.Equal(nextExp, c.lvo_.Select(l => l.GetNextExp()).ToArray());
		Assert.Equal(0, GameRun.Apdat.eventList_[27].exeNum_);

		Rally.clearTime_ = 1;
		Rally.bestRank_ = 0;
		Rally.clearCustomer_ = -2;
		RaceForm race = StartRace(c);
		RunToGoal(race);
		GameRun.Settle(600);
		Assert.True(1 < race.GetPlayer().time_);
		Assert.Equal((1, 0, -2), (Rally.clearTime_, Rally.bestRank_, Rally.clearCustomer_));
	}

	/// <summary>A winner goes through the award ceremony, which counts the win and starts the victory event.</summary>
	[Fact]
	public void WinnerGoesThroughCeremony() {
		GameRun.NewGame();
		Customer c = Entrant();
		foreach (var lvo in c.lvo_) {
			lvo.AddExp(int.MaxValue);
		}
		c.interest_ = c.maxInterest_;
		RaceForm race = StartRace(c);
		RunToGoal(race, 4);	// dashing whenever one is left
		Assert.Equal(0, race.GetPlayer().rank_);
		bool ceremony = false;
		for (int i = 0; i < 400 && !(GameRun.Top is GameForm); i++) {
			ceremony |= GameRun.Top is SubForm f && f.type_ == SubForm.TYPE_RALLY_CEREMONY;
			GameRun.Driver.Frames(1, i % 2 == 0 ? GameRun.KEY_OK : 0);
		}
		Assert.True(ceremony, "no award ceremony");
		Assert.Equal(1, Rally.clearNum_);
		Assert.Equal(0, Rally.bestRank_);
		Assert.True(0 < GameRun.Apdat.eventList_[25].exeNum_, "no victory event");
		GameRun.Settle();
	}
}
}
