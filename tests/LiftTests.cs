using System;
using System.Linq;
using form;
using game;
using game.map;
using Xunit;

namespace tests {
/// <summary>Lifts and the rules they rest on, driven with the keys as a player would.</summary>
public class LiftTests {
	/// <summary>The keys of a BuildCommand's first, second and third button (BuildCommand.Command).</summary>
	const int COMMAND_1 = 2048, COMMAND_2 = 64, COMMAND_3 = 128;

	static GameForm Game => GameRun.Apdat.frmGame_;
	static Map CurrentMap => (Map)Game.GetCurrentMap();

	/// <summary>A key on the main screen (after closing what opened on it).</summary>
	static void Press(int key) {
		GameRun.Settle();
		GameRun.Key(key, 20);
	}

	/// <summary>A new game, run until its first extra lift slot comes (EventData row 68, day 1 at noon).</summary>
	static void NewGameWithLiftSlot() {
		GameRun.NewGame();
		Assert.Equal(0, GameRun.Apdat.player_.GetBuildLiftNum());
		GameRun.RunUntil(() => 0 < GameRun.Apdat.player_.GetBuildLiftNum());
	}

	/// <summary>The build palette's lift tab, and its first lift (the pair lift).</summary>
	static void ChoosePairLift() {
		GameRun.OpenBuildPalette();
		GameRun.TapTouch(1703938);
		GameRun.TapTouch(1966080);
	}

	static void OkAt(int ax, int ay) {
		GameRun.Settle();
		GameRun.ChooseCell(CurrentMap.mapchips_[ay][ax]);
	}

	/// <summary>OK on a lift's station: its command (情報, 編集, 撤去).</summary>
	static void OpenCommand(int ax, int ay) {
		OkAt(ax, ay);
		Assert.True(Game.buildCommand_.CheckObject(CurrentMap.mapchips_[ay][ax]));
	}

	/// <summary>Places the nodes one after another; the last as the exit station.</summary>
	static void PlaceLift(params int[][] cells) {
		for (int i = 0; i < cells.Length; i++) {
			if (i == cells.Length - 1) Press(COMMAND_2);	// 切替: the next node is the exit
			OkAt(cells[i][0], cells[i][1]);
		}
	}

	static LiftSet LiftAt(int ax, int ay) {
		return CurrentMap.liftSet_.FirstOrDefault(l => l.node_[0].ax_ == ax && l.node_[0].ay_ == ay);
	}

	/// <summary>A guest of the first kind in rented skis at cell (ax, ay), as the arrivals are made.</summary>
	static HumanCustomer Guest(int ax, int ay) {
		HumanCustomer guest = new HumanCustomer(GameRun.Apdat.customerList_[0], HumanCustomer.TYPE_CUSTOMER);
		guest.wearEquip_ = 0;
		guest.equip_[0] = 0;
		guest.SetMap(CurrentMap);
		guest.SetPosition(CurrentMap.GetCellCenter(ax, ay), 2);
		GameRun.Apdat.humans_[0].Add(guest);
		return guest;
	}

	static long BuildSpending() {
		return GameRun.Apdat.player_.moneyTable_[Player.MONEY_TYPE_BUILD][Player.MONEY_MONTH][Player.MONEY_MONTH];
	}

	/// <summary>Build a lift from the palette, speed it up in lift info, move its exit, remove it.</summary>
	[Fact]
	public void BuildEditSpeedUpAndRemoveALift() {
		NewGameWithLiftSlot();
		GameRun.Quiet();
		long spent = BuildSpending();
		ChoosePairLift();
		Assert.Equal(GameForm.STATE_SET_LIFT, Game.state_);
		PlaceLift(new[] { 19, 16 }, new[] { 19, 12 }, new[] { 19, 8 });
		LiftSet lift = LiftAt(19, 16);
		Assert.NotNull(lift);
		Assert.Equal(new[] { LiftSet.Node.TYPE_START, LiftSet.Node.TYPE_SHAFT, LiftSet.Node.TYPE_END }, lift.node_.Select(n => n.type_));
		Assert.Equal(spent + GameRun.Apdat.liftModelList_[0].buildCost_, BuildSpending());
		Assert.Same(lift.node_[2], CurrentMap.mapchips_[7][18].building_);

		OpenCommand(19, 16);
		Press(COMMAND_1);	// 情報
		Assert.Contains("ゆっくり", GameRun.Screen());
		GameRun.Key(GameRun.KEY_RIGHT, 20);
		Assert.Contains("普通", GameRun.Screen());
		GameRun.TapText("Back");
		GameRun.Settle();
		Assert.Equal(1, lift.speedLevel_);

		OpenCommand(19, 16);
		Press(COMMAND_2);	// 編集: the exit is taken off to be placed again
		PlaceLift(new[] { 19, 6 });
		LiftSet edited = LiftAt(19, 16);
		Assert.Equal(lift.id_, edited.id_);
		Assert.Equal(1, edited.speedLevel_);
		Assert.Equal(6, edited.node_.Last().ay_);
		Assert.Null(CurrentMap.mapchips_[8][19].building_);

		OpenCommand(19, 16);
		Press(COMMAND_3);	// 撤去
		Assert.Null(LiftAt(19, 16));
		Assert.Null(CurrentMap.mapchips_[16][19].building_);
		Assert.Single(CurrentMap.liftSet_);
	}

	/// <summary>A guest sent to the lift queues at its boarding station, is seated in a cabin, carried up, and gets off at the exit station.</summary>
	[Fact]
	public void ALiftCarriesAGuestUp() {
		GameRun.NewGame();
		LiftSet lift = CurrentMap.liftSet_[0];
		HumanCustomer guest = Guest(11, 17);
		guest.GoLifts();
		GameRun.RunUntil(() => guest.liftState_ == 3);
		LiftSet.Lift cabin = lift.lift_.Single(c => c.humans_.Contains(guest));
		int boarded = CurrentMap.GetElevation(guest.y_);
		GameRun.RunUntil(() => guest.liftState_ == 0);
		Assert.DoesNotContain(guest, cabin.humans_);
		Assert.Same(lift.GetGetOffNode(), guest.GetUnderChip().building_);
		Assert.True(boarded < CurrentMap.GetElevation(guest.y_));
		Assert.NotEqual(-1, guest.GetFirstScriptID());
	}

	/// <summary>
	/// A guest getting ready to ski buys a lift ticket (charged on the ticket frame) before queuing:
	/// what a running command adds runs right after it.
	/// </summary>
	[Fact]
	public void AGuestBuysATicketBeforeQueuing() {
		GameRun.NewGame();
		HumanCustomer guest = Guest(8, 23);
		guest.lodging_ = true;
		guest.AddCommandPlaySkiPreparation();
		GameRun.RunUntil(() => guest.GetFirstScriptID() == HumanCustomer.SCR_LIFTS_QUEUE);
		Assert.True(guest.ticket_);
		Assert.Equal(1, guest.script_.Size());
	}

	/// <summary>
	/// Each tower or exit goes straight on from the last node, 3 to 6 cells up-right (up-left once
	/// turned); other cells are refused. Back takes the last node off again.
	/// </summary>
	[Fact]
	public void NodesGoStraightOnThreeToSixCells() {
		NewGameWithLiftSlot();
		GameRun.Quiet();
		ChoosePairLift();
		LiftSet edit = Game.editLift_;
		OkAt(19, 16);
		Assert.Single(edit.node_);
		foreach (int[] refused in new[] { new[] { 19, 14 }, new[] { 19, 9 }, new[] { 18, 13 } }) {
			OkAt(refused[0], refused[1]);
			Assert.Single(edit.node_);
		}
		OkAt(19, 10);
		Assert.Equal(2, edit.node_.Count);
		Press(COMMAND_3);	// 戻る
		Assert.Single(edit.node_);
		Press(COMMAND_1);	// 回転
		OkAt(19, 12);
		Assert.Single(edit.node_);
		OkAt(15, 16);
		Assert.Equal(new[] { 15, 16 }, new[] { edit.node_[1].ax_, edit.node_[1].ay_ });
		Assert.Equal(LiftSet.Node.TYPE_SHAFT, edit.node_[1].type_);
	}

	/// <summary>The palette builds no lift without a free lift slot, and the last lift can't be removed.</summary>
	[Fact]
	public void NoLiftWithoutASlotAndTheLastOneStays() {
		GameRun.NewGame();
		GameRun.Quiet();
		ChoosePairLift();
		Assert.Equal(0, GameRun.Apdat.player_.GetBuildLiftNum());
		Assert.Contains("二人乗りのリフトです", GameRun.Screen());	// still the palette
		Assert.NotEqual(GameForm.STATE_SET_LIFT, Game.state_);
		GameRun.TapText("Back");
		GameRun.Settle();
		OpenCommand(12, 16);
		Press(COMMAND_3);	// 撤去
		Assert.Contains("リフトの最後の一つは", GameRun.Screen());
		GameRun.Settle();
		Assert.Single(CurrentMap.liftSet_);
		Assert.Same(CurrentMap.liftSet_[0].node_[0], CurrentMap.mapchips_[16][12].building_);
	}

	/// <summary>
	/// Three lifts, each leading up to the next: a rank counts when the next lift up ends at it,
	/// and each call of GetLink gives the whole chain from the lowest, a second call too.
	/// </summary>
	[Fact]
	public void LinkedLiftsCountTheNextOneUpAndLeadFromTheLowest() {
		GameRun.NewGame();
		LiftSet low = LiftSet.UnPack(CurrentMap, "20,24,1;20,20,1");
		LiftSet middle = LiftSet.UnPack(CurrentMap, "20,16,1;20,12,1");
		LiftSet high = LiftSet.UnPack(CurrentMap, "20,8,1;20,4,1");
		foreach (LiftSet set in new[] { low, middle, high }) CurrentMap.liftSet_.Add(set);
		CurrentMap.UpdataMapInfo();
		Assert.Equal(new[] { middle }, low.riseLink_);
		Assert.Equal(new[] { high }, middle.riseLink_);
		int rank = high.GetGetOffNode().parent_.GetElevationRank() + 1;
		Assert.True(middle.GetGetOffNode().parent_.GetElevationRank() + 1 < rank);
		Assert.True(middle.CheckRank(rank));
		Assert.Equal(new[] { low, middle, high }, high.GetLink());
		Assert.Equal(new[] { low, middle, high }, high.GetLink());
	}

	/// <summary>
	/// Taking a lift down (as removing, editing and changing the model do) sends every guest seated
	/// on it home at once, two in one chair as well.
	/// </summary>
	[Fact]
	public void ALiftTakenDownSendsAllItsRidersHome() {
		GameRun.NewGame();
		LiftSet lift = CurrentMap.liftSet_[0];
		HumanCustomer[] guests = null;
		for (int i = 0; i < 6 && (guests == null || !lift.lift_.Any(c => guests.All(c.humans_.Contains))); i++) {
			guests = new[] { Guest(11, 17), Guest(11, 17) };	// until two get one chair
			foreach (HumanCustomer guest in guests) guest.GoLifts();
			GameRun.RunUntil(() => guests.All(h => h.liftState_ == 3));
		}
		Assert.Contains(lift.lift_, c => guests.All(c.humans_.Contains));
		Assert.True(Game.DestructChip(lift.node_[0].parent_));
		Assert.All(guests, h => Assert.Equal(HumanCustomer.LIFT_STATE_NONE, h.liftState_));
		Assert.All(lift.lift_, c => Assert.Empty(c.humans_));
	}

	/// <summary>
	/// Lift info changes the model (the gondola comes with the first lift slot) for the new model's
	/// price per node: the lift is rebuilt on the same nodes.
	/// </summary>
	[Fact]
	public void ChangingTheModelCostsItsPricePerNode() {
		NewGameWithLiftSlot();
		GameRun.Quiet();
		long spent = BuildSpending();
		OpenCommand(12, 16);
		Press(COMMAND_1);	// 情報
		GameRun.Key(GameRun.KEY_OK, 20);	// 変更する
		Assert.Contains("ゴンドラ", GameRun.Screen());
		GameRun.Key(GameRun.KEY_OK, 20);	// the price
		Assert.Contains("変更しますか", GameRun.Screen());
		GameRun.Key(GameRun.KEY_OK, 20);	// はい
		GameRun.Settle();
		LiftSet lift = LiftAt(12, 16);
		Assert.Equal(1, lift.modelID_);
		Assert.Equal(4, lift.node_.Count);
		Assert.Equal(spent + 4 * GameRun.Apdat.liftModelList_[1].buildCost_, BuildSpending());
	}

	/// <summary>
	/// Lift info cycles the speed both ways (slow wraps to the fastest); the fastest level costs
	/// (n*b + n*b*5*4)/4 a month, a 24th of it each hour, and its chairs run at twice the slowest speed.
	/// </summary>
	[Fact]
	public void TheFastestLiftCostsMoreAndRunsTwiceAsFast() {
		GameRun.NewGame();
		GameRun.Quiet();
		LiftSet lift = CurrentMap.liftSet_[0];
		int slowCost = lift.GetRunningCost();
		OpenCommand(12, 16);
		Press(COMMAND_1);	// 情報
		GameRun.Key(GameRun.KEY_LEFT, 20);
		Assert.Contains("とても速い", GameRun.Screen());
		GameRun.TapText("Back");
		GameRun.Settle();
		Assert.Equal(4, lift.speedLevel_);
		int n = lift.node_.Count, b = lift.GetModel().buildRunningCost_;
		Assert.Equal((n * b + n * b * 5 * 4) / 4 / 5 * 5, lift.GetRunningCost());
		Assert.True(slowCost < lift.GetRunningCost());

		int hour = GameRun.Apdat.save_.ints[3] / 3600;
		GameRun.RunUntil(() => GameRun.Apdat.save_.ints[3] / 3600 != hour);
		int accrued = CurrentMap.liftRunningCost_;
		hour = GameRun.Apdat.save_.ints[3] / 3600;
		GameRun.RunUntil(() => GameRun.Apdat.save_.ints[3] / 3600 != hour);
		Assert.Equal((int)(lift.GetRunningCost() / 24f + 0.5f), CurrentMap.liftRunningCost_ - accrued);

		float step = 0;
		for (int i = 0; i < 3000 && step == 0; i++) {	// not while the chairs wait for riders to sit
			GameRun.Settle();
			float[][] at = lift.lift_.Select(c => new[] { c.x_, c.y_ }).ToArray();
			GameRun.Driver.Frames(1);
			step = lift.lift_.Select((c, k) => (float)Math.Sqrt((c.x_ - at[k][0]) * (c.x_ - at[k][0]) + (c.y_ - at[k][1]) * (c.y_ - at[k][1]))).Max();
		}
		Assert.Equal(2.7875f * 2, step, 3);
	}
}
}
