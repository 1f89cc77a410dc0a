using System.IO;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

public class HotseatTests
{
	// Past the loading screen, the briefing and the replay of the other player's turn until this player's turn starts, whichever frame their buttons come and go in
	internal static void ToMyTurn()
	{
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && !(Engine.sceneName == "Game" && GeneralUI.gameUI != null && GeneralUI.gameUI.myTurn && GUIRecorder.last.Any(c => c.tooltip == "tooltip_end_turn") && !Start.Texts().Contains("Continue")); )
		{
			if(Start.Texts().Contains("Continue"))
				Program.Run("click Continue");
			else if(GUIRecorder.last.Any(c => c.tooltip == "tooltip_replay_play"))
				Program.Run("click tooltip_replay_play");
			Start.Frames(1);
		}
		Assert.True(GeneralUI.gameUI.myTurn);
	}

	internal static void EndTurn()
	{
		Start.Click("tooltip_end_turn");
		Start.Click("Yes");
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && Engine.sceneName == "Game"; )
		{
			if(Start.Texts().Contains("Continue"))
				Program.Run("click Continue");
			Start.Frames(1);
		}
		Start.Frames(2);
	}

	[Fact]
	public void AHotseatGameOfTheShippedScenarioIsPlayedByTwoPlayersSavedAndContinued()
	{
		Start.ToMenu();
		Start.Click("Multiplayer");
		Program.Run("mouse 350 468");
		Program.Run("mouse 350 468 0");
		Start.Click("new_hotseat");
		Assert.Contains("Coastal Clash", Start.Texts());
		Assert.Contains("Player 2", Start.Texts());
		// the difficulty picked in the scenario's settings is the game's
		Start.Click("V");
		Start.Click("Launch");
		ToMyTurn();
		Assert.Equal(App.gameTypes.hotseat, App.game.gameType);
		Assert.Equal(4, App.game.difficulty);
		Assert.Equal("usa", App.game.scenario.playerAlliance.factions[0].factionType.name);
		EndTurn();

		Assert.True(File.Exists(Start.docs + "SaveGames/Hotseat/CoastalClash" + App.extensionSave));
		Assert.Contains("Player 2", Start.Texts());
		Start.Click("play");
		ToMyTurn();
		Assert.Equal("germany", App.game.scenario.playerAlliance.factions[0].factionType.name);
		Assert.Same(App.game.scenario.playerAlliance, App.game.scenario.state.currentAlliance);
		Assert.Equal(1, App.game.scenario.state.turn);
		// after the hand-over the German player sees the US units its own units see
		Assert.Contains(App.game.scenario.state.units, u => u.IsDeployed() && u.faction.alliance != App.game.scenario.playerAlliance && GameLOS.CanUnitBeSeen(u, App.game.scenario.playerAlliance, App.game.actualGameState));
		EndTurn();

		Start.Click("cancel");
		Assert.Contains("CoastalClash" + App.extensionSave, Start.Texts());
		Start.Click("continue_hotseat");
		Assert.Contains("Player 1", Start.Texts());
		Start.Click("play");
		ToMyTurn();
		Assert.Equal("usa", App.game.scenario.playerAlliance.factions[0].factionType.name);
		Assert.Same(App.game.scenario.playerAlliance, App.game.scenario.state.currentAlliance);
		Assert.Equal(2, App.game.scenario.state.turn);
	}
}
