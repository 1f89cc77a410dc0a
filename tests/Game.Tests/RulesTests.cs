using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
	static GameState State
	{
		get { return App.game.actualGameState; }
	}

	static Unit U(int id)
	{
		return App.game.scenario.GetUnitById(id, State);
	}

	internal static void EndTurn()
	{
		int turn = App.game.scenario.state.turn;
		Start.Click("tooltip_end_turn");
		for (int i = 0; i < 1500 && (App.game.scenario.state.turn == turn || App.game.scenario.state.currentAlliance != App.game.scenario.playerAlliance) && !App.game.scenario.IsGameOver(); i++)
		{
			if (Start.Texts().Contains("Continue"))
				Start.Click("Continue");
			Start.Frames(1);
		}
		Start.Frames(5);
	}

	// Income, entrenchment, efficiency, ground and air supply, zones of control, line of sight and weather on the shipped scenario's units
	[Fact]
	public void TheTurnRulesRunOnTheGameState()
	{
		PlayTests.ToScenario();
		Faction usa = App.game.scenario.factions[1], germany = App.game.scenario.factions[2];
		usa.AddIncome(50, State);
		Assert.Equal(new[] { true, false }, new[] { GameLOS.IsUnitVisible(U(0), germany.alliance, State), GameLOS.IsUnitVisible(U(2), germany.alliance, State) });
		Assert.True(Map.GetHex(5, 5).state.visibility[germany.alliance.id] > 0);
		GameWeather.SetWeather(GameWeather.GetWeatherTypeByName("snow"), State, true);
		Assert.Equal(new[] { 1, 0 }, new[] { U(5).state.unitType.GetLOS(State), Map.GetHex(5, 5).state.visibility[germany.alliance.id] });
		PlayTests.ClickHex(5, 5);
		PlayTests.ClickHex(6, 5);
		Start.Frames(40);
		Assert.Same(Map.GetHex(6, 5), U(0).state.hex);
		Assert.True(GameLOS.IsUnitVisible(U(0), germany.alliance, State));
		Assert.Equal(new[] { 3.0, 1.0 }, new[] { Pathfinding.MoveCost(U(0), U(0).state.unitType, Map.GetHex(6, 5), Map.GetHex(5, 5), false, true, State),
			Pathfinding.MoveCost(U(0), U(0).state.unitType, Map.GetHex(4, 5), Map.GetHex(5, 5), false, true, State) });
		GameTerritory.CaptureHexes(germany, new List<Hex> { Map.GetHex(4, 7) }, State);
		int fuel = U(4).state.fuel;
		EndTurn();
		Assert.Equal(2, App.game.scenario.state.turn);
		Assert.Equal(600, usa.state.resources);
		Assert.Equal(new[] { 0, 3 }, new[] { Map.GetHex(6, 5).state.entrenchment, Map.GetHex(3, 5).state.entrenchment });
		Assert.Equal(new[] { 0, 85 }, new[] { U(1).state.supply, U(1).state.efficiency });
		Assert.Equal(new[] { 100, 100 }, new[] { U(2).state.supply, U(2).state.efficiency });
		Assert.Equal(fuel - 1, U(4).state.fuel);
	}

	// The harbour taken, the trigger completes the objectives at the next phase, the victory check ends the game and the turn report shows
	[Fact]
	public void TakingTheHarbourWinsTheScenario()
	{
		PlayTests.ToScenario();
		Actions.UndeployUnit(U(1));
		Actions.DeployUnit(U(1), Map.GetHex(8, 5));
		Assert.Same(App.game.scenario.factions[1], Map.GetHex(8, 5).state.faction);
		Start.Click("tooltip_end_turn");
		for (int i = 0; i < 400 && !App.game.scenario.IsGameOver(); i++)
		{
			if (Start.Texts().Contains("Continue"))
				Start.Click("Continue");
			Start.Frames(1);
		}
		// the game holds: no further phase or turn, the outcome stays
		Start.Frames(150);
		Assert.Equal(new[] { GameVictoryConditions.victoryMinor, 1 }, new[] { App.game.scenario.outcome, App.game.scenario.state.turn });
		Assert.True(App.game.scenario.alliances[2].objectives[0].completed);
		Assert.Subset(new HashSet<string>(Start.Texts()), new HashSet<string> { Scenes.Text("event_type_victory"), "Minor victory", "Turn report", "Take the harbour at Kessel", "EXIT" });
		while (Start.Texts().Contains(Scenes.Text("tutorial_setting")))
			Start.Click("Continue");
		Program.Run("click EXIT");
		for (int i = 0; i < 50 && !UnityEngine.StandIn.ScriptedInput.lastClickMatched; i++)
			Program.Run("click EXIT");
		Start.Click("No");
		Start.Until(() => UnityEngine.StandIn.Engine.sceneName == "Menu");
		Assert.Equal("Menu", UnityEngine.StandIn.Engine.sceneName);
	}

	// A destroyer off the coast feeds the land region beside it: a pocket on the shore keeps its supply and efficiency, and loses them without the ship
	[Fact]
	public void AShipOffTheCoastSuppliesTheLandBesideIt()
	{
		PlayTests.ToScenario();
		Alliance usa = App.game.scenario.factions[1].alliance;
		Actions.UndeployUnit(U(1));
		Actions.DeployUnit(U(1), Map.GetHex(9, 7));
		U(3).SetState(State).efficiency = 40;
		GameSupply.PhaseSupplyEffects(usa, State);
		GameEfficiency.UpdateEfficiency(usa, State);
		Assert.Equal(new[] { 5, 2, 100, 100, 100 }, new[] { Map.GetHex(9, 7).state.region.output, Map.GetHex(9, 7).state.region.consumption, U(1).state.supply, U(1).state.efficiency, U(3).state.efficiency });
		Assert.Same(Map.GetHex(9, 7), U(3).state.supplyDropoff);
		U(3).SetState(State).strength = 20;
		GameSupply.PhaseSupplyEffects(usa, State);
		Assert.Equal(new[] { 1, 50 }, new[] { Map.GetHex(9, 7).state.region.output, U(1).state.supply });
		Actions.UndeployUnit(U(3));
		GameSupply.PhaseSupplyEffects(usa, State);
		GameEfficiency.UpdateEfficiency(usa, State);
		Assert.Equal(new[] { 0, 0, 85 }, new[] { Map.GetHex(9, 7).state.region.output, U(1).state.supply, U(1).state.efficiency });
	}

	// An air strike beside the defender's flak draws its fire and leaves a fly-by over the free air hexes around the target; a ground attack
	// that empties the hex leaves the attacker's advance, which the next order clears
	[Fact]
	public void AnAttackTriggersTheReactions()
	{
		PlayTests.ToScenario();
		App.game.CreateUnit(App.game.scenario.factions[2], App.GetUnitTypeByName("20mm_flak_38"), Map.GetHex(7, 4), 0, 0, State, false);
		Actions.MoveUnit(U(4), Map.GetHex(7, 5));
		Start.Frames(40);
		Actions.AttackUnit(U(4), Map.GetHex(7, 5));
		Start.Frames(60);
		Assert.True(U(4).state.strength < 100 && U(5).state.strength < 125, U(4).state.strength + " " + U(5).state.strength);
		Assert.True(GameReactions.IsTypeFlyBy(State) && GameReactions.IsReactionUnit(U(4), State));
		Assert.Equal(new[] { Map.GetHex(7, 6), Map.GetHex(8, 4), Map.GetHex(7, 4), Map.GetHex(6, 4), Map.GetHex(6, 5) }, GameReactions.GetReactionHexes(State));
		U(5).SetState(State).strength = 1;
		Actions.MoveUnit(U(0), Map.GetHex(6, 5));
		Start.Frames(40);
		Actions.AttackUnit(U(0), Map.GetHex(7, 5));
		Start.Frames(60);
		Assert.True(U(5).IsDead(State) && GameReactions.IsTypeAdvance(State) && GameReactions.IsReactionUnit(U(0), State));
		Assert.Same(Map.GetHex(7, 5), GameReactions.GetReactionHex(State));
		Actions.MoveUnit(U(2), Map.GetHex(4, 5));
		Start.Frames(40);
		Assert.Null(GameReactions.GetReactionHex(State));
	}

	// The destroyer's radar picks up an enemy ship beyond its sight and within its range, which it may then target, but not one farther off;
	// steaming away it finds the far one on the way, and the near one is lost at the next phase
	[Fact]
	public void TheDestroyersRadarDetectsShipsInItsRange()
	{
		PlayTests.ToScenario();
		Alliance usa = App.game.scenario.factions[1].alliance;
		Unit near = App.game.CreateUnit(App.game.scenario.factions[2], App.GetUnitTypeByName("dd_battle"), Map.GetHex(12, 2), 0, 0, State, false);
		Unit far = App.game.CreateUnit(App.game.scenario.factions[2], App.GetUnitTypeByName("dd_battle"), Map.GetHex(12, 11), 0, 0, State, false);
		Assert.Equal(new[] { false, true, false }, new[] { GameLOS.IsUnitVisible(near, usa, State), GameRadarLOS.IsUnitVisible(near, usa, State), GameRadarLOS.IsUnitVisible(far, usa, State) });
		Assert.Equal(new[] { 1, 0 }, new[] { GameTargetting.GetUnitTargets(U(3), State, Map.GetHex(12, 3), false, false).Count, GameTargetting.GetUnitTargets(U(3), State, Map.GetHex(12, 10), false, false).Count });
		Actions.MoveUnit(U(3), Map.GetHex(10, 8));
		Start.Frames(40);
		Assert.Equal(new[] { true, true }, new[] { GameRadarLOS.IsUnitVisible(near, usa, State), GameRadarLOS.IsUnitVisible(far, usa, State) });
		GameRadarLOS.PhaseStart(usa, State);
		Assert.Equal(new[] { false, true }, new[] { GameRadarLOS.IsUnitVisible(near, usa, State), GameRadarLOS.IsUnitVisible(far, usa, State) });
	}

	// During a prognosis the stats panel shows each unit's own land defense (units.csv), in a slot no other stat writes over
	[Fact]
	public void ThePrognosisShowsEachUnitsOwnLandDefense()
	{
		PlayTests.ToScenario();
		Unit infantry = PlayTests.UnitAt(5, 5), enemy = PlayTests.UnitAt(7, 5);
		PlayTests.ClickHex(5, 5);
		PlayTests.ClickHex(6, 5);
		Start.Frames(40);
		Vector3 s = Camera.main.WorldToScreenPoint(Map.GetHex(7, 5).coordinates);
		Program.Run("mouse " + s.x + " " + s.y);
		Start.Frames(3);
		List<UnityEngine.StandIn.GUIRecorder.Control> drawn = UnityEngine.StandIn.GUIRecorder.last;
		List<string> shown = drawn.Where(c => c.tooltip == "tooltip_stat_land_defense").Select(c => drawn.First(l => l.kind == "Label" && l.rect.x == c.rect.x && l.rect.y == c.rect.y + 32).text).ToList();
		Assert.Equal(new[] { infantry, enemy }.Select(u => u.state.unitType.stats.defenses.Single(d => d.defenseType.name == "land_defense").val.ToString()), shown);
		Assert.Equal(new[] { "4", "4" }, shown);
	}
}
