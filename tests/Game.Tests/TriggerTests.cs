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
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && (App.game.scenario.state.turn == turn || !GeneralUI.gameUI.myTurn); )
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

	// Conditions read the turn (=, <, >, ≠), the hex owner's alliance, a hex seen by no one or not chosen, the units near a hex of a removed owner (then any) and a commander
	// of the chosen alliance only; a trigger waits for its event and its frequency runs out; effects change the variables and place units
	[Fact]
	public void ConditionsAndEffectsFollowTheirRules()
	{
		PlayTests.ToScenario();
		GameState state = App.game.actualGameState;
		Trigger trigger = new Trigger(9) { triggerEvent = (int)Trigger.events.move };
		Assert.True(new TC_CheckTurn(new List<int> { 1, 0, 0 }).IsValid(trigger, state, false));
		Assert.False(new TC_CheckTurn(new List<int> { 2, 0, 0 }).IsValid(trigger, state, false));
		Assert.True(new TC_CheckTurn(new List<int> { 2, 1, 0 }).IsValid(trigger, state, false));
		Assert.False(new TC_CheckTurn(new List<int> { 1, 2, 0 }).IsValid(trigger, state, false));
		Assert.True(new TC_CheckTurn(new List<int> { 2, 3, 0 }).IsValid(trigger, state, false));
		int hex = Map.GetHex(5, 5).id;
		Assert.True(new TC_HexOwnership(new List<int> { hex, 2 }).IsValid(trigger, state, false));
		Assert.False(new TC_HexOwnership(new List<int> { hex, 3 }).IsValid(trigger, state, false));
		Assert.True(new TC_HexOwnership(new List<int> { hex, -1, 3, -1, 0 }).IsValid(trigger, state, false));
		Assert.False(new TC_HexVisibility(new List<int> { hex, -1, -1, -1, -1 }).IsValid(trigger, state, false) || new TC_HexVisibility(new List<int> { -1, -1, 2, -1, -1 }).IsValid(trigger, state, false));
		TC_UnitsNearHex germansNear = new TC_UnitsNearHex(new List<int> { -9999, -1, 3, -1, 0, 0, hex, 0, -1, -1, 0 });
		TC_UnitsNearHex germanFactionNear = new TC_UnitsNearHex(new List<int> { -9999, -1, -1, App.game.scenario.factions[2].id, 0, 0, hex, 0, -1, -1, 0 });
		Assert.True(germansNear.IsValid(trigger, state, false) && germanFactionNear.IsValid(trigger, state, false));
		germansNear.OnAllianceRemoved(App.game.scenario.GetAllianceById(3));
		germanFactionNear.OnFactionRemoved(App.game.scenario.factions[2]);
		Assert.False(germansNear.IsValid(trigger, state, false) || germanFactionNear.IsValid(trigger, state, false));
		CommanderType commander = App.commanderTypes.First(c => !c.noEditor);
		GameCommanders.UnlockCommander(commander, App.game.scenario.factions[2], state);
		Assert.False(new TC_Commander(new List<int> { -1, commander.id, 3, 6 }).IsValid(trigger, state, false));
		Assert.True(new TC_Commander(new List<int> { -1, commander.id, 2, 6 }).IsValid(trigger, state, false));
		trigger.AddCondition(new TC_HexOwnership(new List<int> { hex, 2 }));
		Assert.False(trigger.ConditionsMet(Trigger.events.turn, state, false));
		Assert.True(trigger.ConditionsMet(Trigger.events.move, state, false));
		foreach(int[] step in new[] { new[] { 5, 0, 5 }, new[] { 3, 1, 8 }, new[] { 2, 3, 16 }, new[] { 4, 4, 4 }, new[] { 1, 2, 3 } })
		{
			trigger.AddEffect(new TE_ScenarioVariable(0, new List<int> { step[0], step[1] }, new List<string> { "score" }));
			trigger.frequency = 1;
			trigger.active = true;
			trigger.Execute(Trigger.events.move);
			trigger.effects.Clear();
			Assert.Equal(step[2], App.game.scenario.GetVariableScenario("score"));
		}
		Assert.False(trigger.active);
		Assert.False(trigger.ConditionsMet(Trigger.events.move, state, false));
		Unit infantry = Map.GetHex(5, 5).state.units[0];
		new TE_SpawnUnit(0, new List<int> { infantry.faction.id, infantry.state.unitType.id, -1, hex, -1, -1, 0, 5, 0, -1, 100, 0 }).Execute(trigger);
		Unit spawned = App.game.scenario.state.units.Last();
		Assert.Same(infantry, Map.GetHex(5, 5).state.units[0]);
		Assert.Contains(spawned.state.hex, Map.GetHex(5, 5).GetNeighboursArray());
		Assert.Equal(50, spawned.state.strength);
	}
}
