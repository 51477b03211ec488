using form;
using Xunit;

namespace tests {
public class StartTests {
	/// <summary>Boot loads the package, the title offers a new game, which opens the main screen; then continuing is offered.</summary>
	[Fact]
	public void BootTitleNewGameThenContinue() {
		GameForm game = GameRun.NewGame();
		Assert.Same(game, GameRun.Top);
		Assert.NotNull(GameRun.Apdat.player_.GetCurrentMap());
		Assert.True(GameRun.Apdat.chipModelList_.Length > 0);
		GameRun.ToTitle();
		Assert.Contains("Continue", GameRun.Screen());
	}
}
}
