using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PlayTests
{
	// From the main menu through the singleplayer menu into the shipped scenario, past the loading screen and the briefing
	public static void ToScenario()
	{
		ToScenario("Standalone Scenarios", "Coastal Clash");
	}

	// ... or into the scenario the given entries of the scenarios tab lead to
	public static void ToScenario(params string[] entries)
	{
		Start.ToMenu();
		Settings.tutorial = false;
		Start.Click("Singleplayer");
		for(int i = 0; i < 4 && Start.Texts().Contains("Continue"); i++)
			Start.Click("Continue");
		Start.Click("Scenarios");
		foreach(string entry in entries)
			Start.Click(entry);
		Start.Click("Launch");
		HotseatTests.ToMyTurn();
		Start.Frames(2);
		Assert.Equal("Game", Engine.sceneName);
	}

	// The mouse over a hex, through the main camera's projection, and a press
	public static void ClickHex(int x, int y, string keys = "")
	{
		Vector3 s = Camera.main.WorldToScreenPoint(Map.GetHex(x, y).coordinates);
		Program.Run("mouse " + s.x + " " + s.y);
		Program.Run("mouse " + s.x + " " + s.y + " 0" + keys);
		Start.Frames(2);
	}

	public static void PressLabel(string prefix)
	{
		Start.Frames(2);
		Rect row = GUIRecorder.last.First(c => c.kind == "Label" && c.text.StartsWith(prefix)).rect;
		Program.Run("mouse " + row.center.x + " " + (Screen.height - row.center.y) + " 0");
		Start.Frames(2);
	}

	public static Unit UnitAt(int x, int y)
	{
		return Map.GetHex(x, y).state.units[0];
	}

	[Fact]
	public void TheShippedScenarioPlaysAMoveAnAttackAndATurn()
	{
		ToScenario();
		Unit infantry = UnitAt(5, 5), enemy = UnitAt(7, 5);
		Assert.Equal(1, App.game.scenario.state.turn);
		ClickHex(5, 5);
		Assert.Same(infantry, CursorActions.selectedUnit);
		ClickHex(6, 5);
		Start.Frames(40);
		Assert.Same(Map.GetHex(6, 5), infantry.state.hex);
		Assert.Equal(infantry.faction, Map.GetHex(6, 5).state.faction);
		// one move a turn: the moved unit gets no move markers, nor moves in the AI's list, and still attacks
		Assert.Same(infantry, CursorActions.selectedUnit);
		Assert.DoesNotContain(GeneralUI.gameUI.actionMarkers.Values, m => m.type == HexActionMarker.Types.move);
		Assert.DoesNotContain(ActionManager.GetAllPossibleActions(infantry, App.game.actualGameState), a => a is ActionsNamespace.MoveUnitAction);
		int before = enemy.state.strength;
		ClickHex(7, 5);
		Start.Frames(60);
		Assert.True(enemy.state.strength < before, "no damage dealt");
		Assert.Equal(0, infantry.state.ap);
		Start.Click("tooltip_end_turn");
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && App.game.scenario.state.turn == 1; )
		{
			if(Start.Texts().Contains("Continue"))
				Start.Click("Continue");
			Start.Frames(1);
		}
		Start.Frames(5);
		Assert.Equal(2, App.game.scenario.state.turn);
		Assert.Same(App.game.scenario.playerAlliance, App.game.scenario.state.currentAlliance);
		Assert.True(GeneralUI.gameUI.myTurn);
		Assert.Equal(1, infantry.state.ap);
		Assert.True(System.IO.File.Exists(Start.docs + "SaveGames/Autosave (End Turn).sav"), "no end-of-turn autosave");

		// the autosave loads from the main menu's load tab, a broken save beside it
		System.IO.File.WriteAllText(Start.docs + "SaveGames/broken.sav", "not a zip");
		Start.ToMenu();
		Start.Click("Singleplayer");
		Start.Click("loadgame");
		PressLabel("Autosave (End Turn)");
		Start.Click("load");
		System.IO.File.Delete(Start.docs + "SaveGames/broken.sav");
		Start.Until(() => Start.Texts().Contains("Continue"));
		Start.Click("Continue");
		Start.Frames(5);
		Assert.Equal("Game", Engine.sceneName);
		Assert.Equal(1, App.game.scenario.state.turn);
		Assert.Equal("usa", UnitAt(6, 5).faction.factionType.name);
	}

	[Fact]
	public void AnInGameSaveLoadsBackWithTheSameUnitsHexesAndTurn()
	{
		ToScenario();
		ClickHex(5, 5);
		ClickHex(6, 5);
		Start.Frames(40);
		List<string> units = App.game.scenario.state.units.Select(u => u.id + " " + u.state.unitType.name + " " + u.state.hex.id + " " + u.state.strength + " " + u.state.mp).ToList();
		List<int> owners = Enumerable.Range(0, App.game.scenario.hexes.Length).Select(i => App.game.scenario.hexes[i].state.faction.id).ToList();
		int turn = App.game.scenario.state.turn;
		List<int> seen = App.game.scenario.state.units.Where(u => u.IsDeployed() && GameLOS.CanUnitBeSeen(u, App.game.scenario.playerAlliance, App.game.actualGameState)).Select(u => u.id).ToList();
		Game saved = App.game;
		List<int> visibility = Enumerable.Range(0, App.game.scenario.hexes.Length).SelectMany(i => App.game.scenario.hexes[i].state.visibility).ToList();
		Start.Click("tooltip_options");
		Program.Run("type test_save");
		Start.Click("save");
		Start.Click("Close");
		Start.Click("tooltip_options");
		PressLabel("test_save");
		Start.Click("load");
		Start.Until(() => Start.Texts().Contains("Continue"));
		Start.Click("Continue");
		Start.Frames(5);
		Assert.NotSame(saved, App.game);
		Assert.Equal(units, App.game.scenario.state.units.Select(u => u.id + " " + u.state.unitType.name + " " + u.state.hex.id + " " + u.state.strength + " " + u.state.mp).ToList());
		Assert.Equal(owners, Enumerable.Range(0, App.game.scenario.hexes.Length).Select(i => App.game.scenario.hexes[i].state.faction.id).ToList());
		Assert.Equal(turn, App.game.scenario.state.turn);
		Assert.Equal("usa", UnitAt(6, 5).faction.factionType.name);
		// the fog of war: each side sees what it saw before the save
		Assert.Equal(visibility, Enumerable.Range(0, App.game.scenario.hexes.Length).SelectMany(i => App.game.scenario.hexes[i].state.visibility).ToList());
		Assert.Equal(seen, App.game.scenario.state.units.Where(u => u.IsDeployed() && GameLOS.CanUnitBeSeen(u, App.game.scenario.playerAlliance, App.game.actualGameState)).Select(u => u.id).ToList());
		Assert.Contains(seen, id => App.game.scenario.GetUnitById(id, App.game.actualGameState).faction.alliance != App.game.scenario.playerAlliance);
	}
}
