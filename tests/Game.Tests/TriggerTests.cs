using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

public class TriggerTests
{
	static void EndTurn()
	{
		int turn = App.game.scenario.state.turn;
		Start.Click("tooltip_end_turn");
		for(int i = 0; i < 400 && (App.game.scenario.state.turn == turn || !GeneralUI.gameUI.myTurn); i++)
		{
			if(Start.Texts().Contains("Continue"))
				Start.Click("Continue");
			Start.Frames(1);
		}
		Start.Frames(5);
	}

	// The shipped scenario's "Reinforcements" trigger (made in the editor): at turn 2 a popup, a unit at the beach and a variable
	[Fact]
	public void TheShippedTriggerFiresItsEffectsOnTurnTwo()
	{
		PlayTests.ToScenario();
		Assert.Null(Map.GetHex(4, 6).state.units[0]);
		Assert.Equal(0, App.game.scenario.GetVariableScenario("reinforced"));
		EndTurn();
		Assert.Equal(2, App.game.scenario.state.turn);
		Assert.Contains("Reinforcements", Start.Texts());
		Unit spawned = Map.GetHex(4, 6).state.units[0];
		Assert.Equal("us_infantry_41", spawned.state.unitType.name);
		Assert.Equal("Second Wave", spawned.history.customName);
		Assert.Equal(1, App.game.scenario.GetVariableScenario("reinforced"));
		Assert.False(GameTriggers.GetTriggerById(1).active);
	}
}
