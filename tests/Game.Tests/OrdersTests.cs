using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The orders as a user gives them from the HUD in the shipped scenario with added units: the unit selected on the map, its
// ability button pressed at its point, the marker hex clicked
public class OrdersTests
{
	static Unit New(string type, int x, int y)
	{
		return App.game.CreateUnit(-1, App.game.scenario.factions[1], App.GetUnitTypeByName(type), null, Map.GetHex(x, y), 0, 0, -1, App.game.actualGameState, false);
	}

	static Hex H(int x, int y)
	{
		return Map.GetHex(x, y);
	}

	// The hex brought to the middle of the screen and clicked
	static void Click(Hex hex, string keys = "")
	{
		App.map.cameraControl.JumpTo(hex);
		Start.Frames(2);
		PlayTests.ClickHex(hex.x, hex.y, keys);
		Start.Frames(30);
	}

	// Escape deselects the unit before, else a click on a hex it can reach orders it there
	static void Select(Unit unit)
	{
		Program.Run("key Escape");
		Click(unit.state.hex);
		Assert.True(unit == GeneralUI.gameUI.selectedUnit, unit.state.unitType.name + " not selected");
	}

	// The HUD's button of the selected unit's ability, the mouse moved over it and clicked at its point
	static void Ability(string name)
	{
		Start.Frames(2);
		int index = GeneralUI.gameUI.abilities.names.IndexOf(name);
		Assert.True(index >= 0, name + " not in " + string.Join(",", GeneralUI.gameUI.abilities.names) + " " + GeneralUI.gameUI.myTurn + " " + GeneralUI.gameUI.selectedUnit.state.steps + " " + GeneralUI.gameUI.selectedUnit.state.ap);
		Rect rect = GUIRecorder.last.First(c => c.kind == "Button" && c.tooltip == index.ToString()).rect;
		Program.Run("mouse " + rect.center.x + " " + (Screen.height - rect.center.y));
		Program.Run("click @" + rect.center.x + "," + rect.center.y);
		Start.Frames(30);
	}

	static void Marker(Hex hex, HexActionMarker.Types type)
	{
		Assert.True(GeneralUI.gameUI.actionMarkers.ContainsKey(hex) && GeneralUI.gameUI.actionMarkers[hex].type == type, type + " marker on " + hex.x + "," + hex.y + ": " + string.Join(" ", GeneralUI.gameUI.actionMarkers.Select(m => m.Key.x + "," + m.Key.y + " " + m.Value.type)));
		Click(hex);
	}

	// A click on the HUD acts on the HUD only: the selected unit stays in place, its ability button runs its ability; a queued unit shows its own
	[Fact]
	public void AClickOnTheHudDoesNotActOnTheMapUnderIt()
	{
		PlayTests.ToScenario();
		Unit unit = PlayTests.UnitAt(5, 5);
		Select(unit);
		// the camera moved so that the map lies under the HUD's left side, with hexes the unit can move to
		App.map.cameraControl.JumpTo(H(8, 7));
		Rect purchase = GUIRecorder.last.First(c => c.tooltip == "tooltip_production").rect;
		Program.Run("mouse " + purchase.center.x + " " + (Screen.height - purchase.center.y));
		Assert.NotNull(CursorActions.hoveredHex);
		Start.Click("tooltip_production");
		Start.Click("tooltip_production");
		Assert.Same(H(5, 5), unit.state.hex);
		Select(unit);
		App.map.cameraControl.JumpTo(H(8, 7));
		int resources = unit.faction.state.resources;
		Ability("disband");
		Assert.True(unit.IsDead(App.game.actualGameState));
		Assert.True(unit.faction.state.resources > resources);

		// a Willys bought from the HUD shows its upgrade and disband in the queue
		Start.Click("tooltip_production");
		Start.Click(Scenes.Text("unitclass_recon").ToUpper());
		PlayTests.PressLabel(Scenes.Text("unit_11"));
		Rect buy = GUIRecorder.last.Last(c => c.text == "Purchase").rect;
		Start.Click("@" + buy.center.x + "," + buy.center.y);
		Unit willys = App.game.scenario.factions[1].state.units.Last();
		Assert.Equal("willys_redcross", willys.state.unitType.name);
		Start.Click("Close");
		Start.Click("tooltip_queue");
		Start.Click("queue_undeployed");
		Rect row = GUIRecorder.last.First(c => c.kind == "Button" && c.tooltip == Scenes.Text("unit_11")).rect;
		Program.Run("click @" + row.center.x + "," + row.center.y);
		Start.Frames(2);
		Assert.Same(willys, GeneralUI.gameUI.selectedUnit);
		Assert.Equal(new[] { "upgrade", "disband" }, GeneralUI.gameUI.abilities.names);
	}

	// Land: a lorried move, up-armour, repair, undeploy to the queue, an advance after an attack empties a hex, a commander attached and detached
	[Fact]
	public void TheLandOrdersAreGivenFromTheHud()
	{
		PlayTests.ToScenario();
		GameState gs = App.game.actualGameState;
		Faction usa = App.game.scenario.factions[1];
		usa.AddResources(500, gs);
		Unit lorried = App.game.CreateUnit(-1, usa, App.GetUnitTypeByName("us_infantry_41"), App.GetUnitTypeByName("german_truck"), H(2, 9), 0, 0, -1, gs, false);
		Select(lorried);
		Hex far = GeneralUI.gameUI.actionMarkers.First(m => m.Value.type == HexActionMarker.Types.transport).Key;
		Marker(far, HexActionMarker.Types.transport);
		Assert.Same(far, lorried.state.hex);

		Unit halftrack = New("m3_halftrack", 1, 8);
		Select(halftrack);
		Ability("uparmour");
		Assert.Equal("m3_halftrack_armoured", halftrack.state.unitType.name);

		Unit hurt = New("us_infantry_41", 0, 9);
		hurt.Damage(40, gs);
		Select(hurt);
		Ability("repair");
		Assert.True(hurt.state.strength > 60);

		Unit fresh = PlayTests.UnitAt(4, 6) ?? New("us_infantry_41", 4, 6);
		fresh.predeployed = false;
		Select(fresh);
		Ability("undeploy");
		Assert.False(fresh.IsDeployed());

		Unit sherman = New("m4_sherman", 5, 2), truck = App.game.CreateUnit(-1, PlayTests.UnitAt(7, 5).faction, App.GetUnitTypeByName("german_truck"), null, H(6, 2), 0, 0, -1, gs, false);
		truck.Damage(90, gs);
		Select(sherman);
		Marker(H(6, 2), HexActionMarker.Types.attack);
		Assert.True(truck.IsDead(gs));
		Marker(H(6, 2), HexActionMarker.Types.advance);
		Assert.Same(H(6, 2), sherman.state.hex);

		// the commander's box on the HUD, then the unit
		Commander patton = GameCommanders.UnlockCommander(App.GetCommanderTypeById(1), usa, gs);
		GeneralUI.gameUI.commanderBoxes.Show();
		Start.Frames(2);
		Start.Click("tooltip_attach_commander");
		Marker(sherman.state.hex, HexActionMarker.Types.attach);
		Assert.Same(patton, sherman.state.commander);
		Select(sherman);
		Ability("detach");
		Assert.Null(sherman.state.commander);
	}

	// Engineers and air: a construction, a bridge built and blown, an airlift and an air drop, an Ohka attached and launched
	[Fact]
	public void TheEngineerAndAirOrdersAreGivenFromTheHud()
	{
		PlayTests.ToScenario();
		GameState gs = App.game.actualGameState;
		Faction usa = App.game.scenario.factions[1];
		usa.AddResources(500, gs);
		Unit pioneers = New("pioneers", 1, 8);
		Select(pioneers);
		Ability("construct");
		Hex escape = GeneralUI.gameUI.actionMarkers.First(m => m.Value.type == HexActionMarker.Types.construct).Key;
		Marker(escape, HexActionMarker.Types.construct);
		Assert.Same(escape, pioneers.state.hex);
		Assert.Equal("mines", H(1, 8).state.units[0].state.originalType.name);

		// a river through 1,1 and 1,2, as the editor's river tool lays it
		Hex a = H(1, 1), b = H(1, 2);
		int d = a.GetHexDirection(b);
		a.riverType = b.riverType = 0;
		a.rivers[d] = b.rivers[(d + 3) % 6] = true;
		Unit builder = New("german_bautruppe", 1, 1);
		Select(builder);
		Ability("bridge");
		Assert.True(GameConstructions.GetConstructionOnHex(a, "pontoonbridge", gs).state.strength > 0);
		builder.SetState(gs).steps = 1;
		Select(builder);
		Ability("explosives");
		Hex away = GeneralUI.gameUI.actionMarkers.First(m => m.Value.type == HexActionMarker.Types.explosives).Key;
		Marker(away, HexActionMarker.Types.explosives);
		Assert.Equal(0, GameConstructions.GetConstructionOnHex(a, "pontoonbridge", gs).state.strength);

		H(2, 2).SetTerrainType(App.GetTerrainTypeByName("airfield"));
		Unit para = New("us_paratroopers_42", 2, 2);
		Select(para);
		Ability("airlift");
		Assert.Equal("c47_paradrop", para.state.unitType.name);
		para.SetState(gs).steps = 1;
		para.SetState(gs).ap = 1;
		Select(para);
		Ability("airdrop");
		Marker(H(2, 3), HexActionMarker.Types.airdrop);
		Assert.Equal("us_paratroopers_42", para.state.unitType.name);

		Unit betty = New("g4m2e_betty", 6, 1);
		Select(betty);
		Ability("ohka_attach");
		Assert.Equal("g4m2e_betty_ohka", betty.state.unitType.name);
		betty.SetState(gs).steps = 1;
		Select(betty);
		Ability("ohka");
		Hex launch = GeneralUI.gameUI.actionMarkers.First(m => m.Value.type == HexActionMarker.Types.ohka).Key;
		Marker(launch, HexActionMarker.Types.ohka);
		Assert.Equal("g4m2e_betty", betty.state.unitType.name);
		Assert.Equal("ohka", launch.state.units[1].state.unitType.name);
	}

	// Ctrl-click: on an adjacent own unit the two swap, on a far hex the unit takes the long move towards it
	[Fact]
	public void ACtrlClickSwapsTwoUnitsAndGivesALongMove()
	{
		PlayTests.ToScenario();
		Unit infantry = PlayTests.UnitAt(5, 5), sherman = New("m4_sherman", 4, 5);
		Select(infantry);
		Click(H(4, 5), " LeftControl");
		Assert.Same(H(4, 5), infantry.state.hex);
		Assert.Same(H(5, 5), sherman.state.hex);
		Unit other = PlayTests.UnitAt(4, 7);
		Select(other);
		Click(H(0, 11), " LeftControl");
		Assert.Same(H(0, 11), other.destination);
		Assert.True(Map.GetHexDistance(other.state.hex, H(0, 11)) < Map.GetHexDistance(H(4, 7), H(0, 11)));
	}

	// Infantry beside a landing ship embarks; at sea it stays and is selected with its orders, sails the next turn and lands the turn after
	[Fact]
	public void AnEmbarkedUnitStaysAtSeaAndSailsAndLandsNextTurn()
	{
		PlayTests.ToScenario();
		int errors = ErrorLogger.log.Count;
		Unit infantry = New("us_infantry_41", 9, 10);
		New("lst_mk2", 10, 10);
		Select(infantry);
		Hex sea = GeneralUI.gameUI.actionMarkers.First(m => m.Value.type == HexActionMarker.Types.embark).Key;
		Marker(sea, HexActionMarker.Types.embark);
		Select(infantry);
		Assert.DoesNotContain(GeneralUI.gameUI.actionMarkers.Values, m => m.type == HexActionMarker.Types.move);
		Assert.Empty(ErrorLogger.log.Skip(errors));
		RulesTests.EndTurn();
		Start.Click("CONTINUE");
		Assert.Same(sea, infantry.state.hex);
		Select(infantry);
		Hex on = GeneralUI.gameUI.actionMarkers.First(m => m.Value.type == HexActionMarker.Types.move && m.Key.GetTerrainType().water && m.Key.GetNeighboursArray().Any(n => !n.GetTerrainType().water && n.state.units[0] == null)).Key;
		Marker(on, HexActionMarker.Types.move);
		Assert.Same(on, infantry.state.hex);
		RulesTests.EndTurn();
		Select(infantry);
		Hex land = GeneralUI.gameUI.actionMarkers.First(m => m.Value.type == HexActionMarker.Types.disembark).Key;
		Marker(land, HexActionMarker.Types.disembark);
		Assert.Equal("us_infantry_41", infantry.state.unitType.name);
	}

	// Tunnel: pioneers beside one tunnel entrance come out beside the other
	[Fact]
	public void PioneersGoThroughATunnel()
	{
		PlayTests.ToScenario();
		Unit pioneers = New("pioneers", 1, 8);
		New("tunnel_entrance", 2, 8);
		New("tunnel_entrance", 5, 2);
		Select(pioneers);
		Marker(H(5, 3), HexActionMarker.Types.tunnel);
		Assert.Same(H(5, 3), pioneers.state.hex);
	}

	// Naval: a submarine submerges and surfaces on a move, a destroyer's sonar finds a submarine and attacks it (ASW), a battleship bombards
	[Fact]
	public void TheNavalOrdersAreGivenFromTheHud()
	{
		PlayTests.ToScenario();
		GameState gs = App.game.actualGameState;
		Unit sub = New("sub_typevii", 12, 2);
		sub.SetState(gs).fuel = GameSupply.GetMaxFuel(sub, gs);
		Select(sub);
		Ability("submerge");
		Assert.Equal("sub_typevii_submerged", sub.state.unitType.name);
		sub.SetState(gs).steps = 1;
		sub.SetState(gs).mp = sub.state.unitType.stats.mp;
		Select(sub);
		Hex surface = GeneralUI.gameUI.actionMarkers.First(m => m.Value.type == HexActionMarker.Types.surface).Key;
		Marker(surface, HexActionMarker.Types.surface);
		Assert.Equal("sub_typevii", sub.state.unitType.name);
		Assert.Same(surface, sub.state.hex);

		Unit destroyer = PlayTests.UnitAt(10, 6), uboat = App.game.CreateUnit(-1, PlayTests.UnitAt(7, 5).faction, App.GetUnitTypeByName("sub_typeix"), null, H(11, 6), 0, 0, -1, gs, false);
		Select(destroyer);
		Ability("sonar");
		int strength = uboat.state.strength;
		Select(destroyer);
		Marker(H(11, 6), HexActionMarker.Types.ASW);
		Assert.True(uboat.state.strength < strength || uboat.IsDead(gs));

		// the battleship's bombard: the hover over an enemy infantry shows the losses that the bombard then deals; an empty hex
		// and one with only an allied aircraft show none, and the bombard on the empty hex is carried out
		Unit battleship = New("bb_kinggeorgev", 10, 7), infantry = App.game.CreateUnit(-1, uboat.faction, PlayTests.UnitAt(7, 5).state.unitType, null, H(9, 7), 0, 0, -1, gs, false);
		New("f6f_hellcat", 9, 8);
		int errors = ErrorLogger.log.Count, resources = battleship.faction.state.resources, before = infantry.state.strength;
		Select(battleship);
		Ability("bombard");
		Prognosis prognosis = GeneralUI.gameUI.prognosisManager.main;
		foreach (Hex hex in new[] { H(9, 6), H(9, 8), H(9, 7) })
		{
			Vector3 s = Camera.main.WorldToScreenPoint(hex.coordinates);
			Program.Run("mouse " + s.x + " " + s.y);
			Start.Frames(3);
			Assert.Equal(hex == H(9, 7), prognosis.results[0] > 0);
			Assert.Equal(0, prognosis.results[1]);
		}
		Marker(H(9, 7), HexActionMarker.Types.bombard);
		Assert.Equal(before - prognosis.results[0], infantry.state.strength);
		Select(New("bb_kinggeorgev", 10, 8));
		Ability("bombard");
		Marker(H(9, 9), HexActionMarker.Types.bombard);
		Assert.Equal(resources - 2 * AbilityBombard.bombardCost, battleship.faction.state.resources);
		Assert.Equal(0, GeneralUI.gameUI.selectedUnit.state.ap);
		Assert.Empty(ErrorLogger.log.Skip(errors));
	}
}
