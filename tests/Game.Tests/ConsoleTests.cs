using System.Linq;
using Xunit;

public class ConsoleTests
{
	// The console opens on the '#' character (Shift+3) and runs the typed command on Return
	static void Command(string command)
	{
		Program.Run("key LeftShift Alpha3");
		Start.Frames(1);
		Assert.True(ConsolePanel.visible);
		Assert.Contains("Console", Start.Texts());
		Program.Run("type " + command);
		Program.Run("key Return");
		Start.Frames(2);
		Assert.False(ConsolePanel.visible);
	}

	[Fact]
	public void ConsoleCommandsChangeTheGame()
	{
		PlayTests.ToScenario();
		Command("#videomode on");
		Assert.False(GeneralUI.gameUI.UItemplate.visible);
		Assert.True(App.map.cameraControl.freeCamera);
		Command("#videomode off");
		Assert.True(GeneralUI.gameUI.UItemplate.visible);

		Faction faction = App.game.scenario.playerAlliance.factions[0];
		int income = faction.state.income, limit = App.game.scenario.turnLimit;
		Command("#income 25");
		Assert.Equal(income, faction.state.income);
		App.game.gameType = App.gameTypes.hotseat;
		Command("#income 25");
		Assert.Equal(income + 25, faction.state.income);
		Command("#overtime 5");
		Assert.Equal(limit + 5, App.game.scenario.turnLimit);
		Assert.Contains("1 / " + (limit + 5), Start.Texts());
	}

	[Fact]
	public void TheSeedCommandSetsTheSkirmishSeed()
	{
		Start.ToMenu();
		GeneralUI.menuUI.singleplayerPanel.Show(SingleplayerPanel.modes.skirmish);
		Start.Frames(2);
		Command("#seed 1234");
		Assert.Equal(1234, GeneralUI.menuUI.singleplayerPanel.skirmishPanel.game.scenario.skirmishMap.seed);
	}
}
