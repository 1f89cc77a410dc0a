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
	static void Click(Hex hex)
	{
		App.map.cameraControl.JumpTo(hex);
		Start.Frames(2);
		PlayTests.ClickHex(hex.x, hex.y);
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
		Assert.True(GeneralUI.gameUI.actionMarkers.ContainsKey(hex) && GeneralUI.gameUI.actionMarkers[hex].type == type, type + " marker on " + hex.x + "," + hex.y);
		Click(hex);
	}

	// A click on the HUD acts on the HUD only: the selected unit stays selected and in place, its ability button runs its ability
	[Fact]
	public void AClickOnTheHudDoesNotActOnTheMapUnderIt()
	{
		PlayTests.ToScenario();
		Unit unit = PlayTests.UnitAt(5, 5);
		Select(unit);
		Rect purchase = GUIRecorder.last.First(c => c.tooltip == "tooltip_production").rect;
		Program.Run("mouse " + purchase.center.x + " " + (Screen.height - purchase.center.y));
		Start.Click("tooltip_production");
		Start.Click("tooltip_production");
		Assert.Same(H(5, 5), unit.state.hex);
		Select(unit);
		int resources = unit.faction.state.resources;
		Ability("disband");
		Assert.True(unit.IsDead(App.game.actualGameState));
		Assert.True(unit.faction.state.resources > resources);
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

		Commander patton = GameCommanders.UnlockCommander(App.GetCommanderTypeById(1), usa, gs);
		Actions.AttachCommander(patton, sherman);
		Start.Frames(30);
		Select(sherman);
		Ability("detach");
		Assert.Null(sherman.state.commander);
	}
}
