using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ProductionTests
{
	// The US with the shipped scenario's funds and land command points (its deploy points are beside its capture point)
	static Faction Funded()
	{
		PlayTests.ToScenario();
		Faction usa = App.game.scenario.factions[1];
		Assert.Equal(new[] { 500, 10 }, new[] { usa.state.resources, usa.state.command[0] });
		return usa;
	}

	static void Press(System.Func<GUIRecorder.Control, bool> control)
	{
		Rect rect = GUIRecorder.last.Last(c => control(c)).rect;
		Start.Click("@" + rect.center.x + "," + rect.center.y);
		Start.Frames(2);
	}

	[Fact]
	public void AUnitIsBoughtUpgradedDeployedAndRevivedFromTheHud()
	{
		Faction usa = Funded();
		Start.Click("tooltip_production");
		if (Start.Texts().Contains("Continue"))
			Start.Click("Continue");
		PlayTests.PressLabel(Scenes.Text("unit_1"));
		Press(c => c.text == "Purchase");
		Assert.Equal(460, usa.state.resources);
		Unit bought = usa.state.units.Last();
		Assert.Equal("us_infantry_41", bought.state.unitType.name);
		Start.Click("Close");
		Start.Click("tooltip_queue");
		Start.Click("queue_undeployed");
		Press(c => c.kind == "Button" && c.tooltip == Scenes.Text("unit_1"));
		Assert.Same(bought, CursorActions.selectedUnit);
		Assert.Equal("upgrade", GeneralUI.gameUI.abilities.names[0]);
		Press(c => c.kind == "Button" && c.tooltip == "0");
		PlayTests.PressLabel(Scenes.Text("unit_36"));
		Press(c => c.text == Scenes.Text("upgrade"));
		Assert.Equal("us_rangers_41", bought.state.unitType.name);
		Assert.Equal(440, usa.state.resources);
		PlayTests.ClickHex(4, 6);
		Start.Frames(20);
		Assert.Same(Map.GetHex(4, 6), bought.state.hex);
		bought.Damage(bought.state.strength, App.game.actualGameState);
		Assert.True(bought.IsDead());
		Start.Click("tooltip_production");
		PlayTests.PressLabel(Scenes.Text("unit_36"));
		Press(c => c.text == "Purchase");
		Start.Click("Yes");
		Assert.False(bought.IsDead());
		Assert.Equal(100, bought.state.strength);
		Assert.Equal(380, usa.state.resources);
		Assert.Same(bought, usa.state.units.Last());
	}

	// What production rests on: the cost of a purchase and an upgrade, availability by date, faction and specialisation, the purchase itself
	[Fact]
	public void CostsAndAvailabilityFollowTheRules()
	{
		Faction usa = Funded(), germany = App.game.scenario.factions[2];
		UnitType infantry = App.GetUnitTypeById(1), rangers = App.GetUnitTypeById(36), marines = App.GetUnitTypeById(37), tiger = App.GetUnitTypeById(7);
		Assert.Equal(new[] { 60, 20, 48, 0 }, new[] { GameProduction.GetUnitTypeCost(rangers, usa), GameProduction.GetUnitTypeCost(rangers, usa, infantry, true),
			GameProduction.GetUnitTypeCost(rangers, usa, infantry, false), GameProduction.GetUnitTypeCost(rangers, usa, rangers, false) });
		Assert.True(GameProduction.IsUnitAvailable(usa, rangers, new Date(1, 1, 1941)));
		Assert.False(GameProduction.IsUnitAvailable(usa, rangers, new Date(1, 12, 1940)));
		Assert.False(GameProduction.IsUnitAvailable(germany, rangers, new Date(1, 1, 1941)));
		Assert.False(GameProduction.IsUnitAvailable(germany, tiger, new Date(1, 1, 1945)));
		Assert.False(GameProduction.IsUnitAvailable(usa, marines, new Date(1, 6, 1942)));
		new Specialisation(usa, GameSpecialisations.GetSpecialisationTypeByName("landing_craft_infantry"));
		Assert.True(GameProduction.IsUnitAvailable(usa, marines, new Date(1, 6, 1942)));
		Assert.False(GameProduction.IsUnitAvailable(usa, marines, App.game.scenario.state.date));
		Assert.False(GameProduction.CanAffordUnit(germany, infantry, null, App.game.actualGameState));
		Actions.PurchaseUnit(usa, rangers, null, 0);
		Unit bought = usa.state.units.Last();
		Assert.Equal(new[] { 440, 60 }, new[] { usa.state.resources, GameProduction.GetDisbandRefund(bought, App.game.actualGameState) });
		Assert.True(bought.IsFreshPurchase() && !bought.IsDeployed() && bought.core == 0);
		Actions.UpgradeUnit(bought, rangers, null);
		Assert.Equal(440, usa.state.resources);
	}

	// In a hotseat game of the shipped scenario the German player, given the kamikaze specialisation, funds, an air command point and an airfield at its flag,
	// buys a Stuka, turns it kamikaze in the queue, deploys it and next turn dives on the US destroyer
	[Fact]
	public void AQueuedStukaTurnsKamikazeAndDiesAfterItsAttack()
	{
		Start.ToMenu();
		Start.Click("Multiplayer");
		Program.Run("mouse 350 468");
		Program.Run("mouse 350 468 0");
		Start.Click("new_hotseat");
		Start.Click("Launch");
		HotseatTests.ToMyTurn();
		HotseatTests.EndTurn();
		Start.Click("play");
		HotseatTests.ToMyTurn();
		GameState gs = App.game.actualGameState;
		Faction germany = App.game.scenario.playerAlliance.factions[0];
		Assert.Equal("germany", germany.factionType.name);
		new Specialisation(germany, GameSpecialisations.GetSpecialisationTypeByName("kamikaze"));
		germany.AddResources(140, gs);
		germany.SetState(gs).command[2]++;
		Map.GetHex(8, 5).SetTerrainType(App.GetTerrainTypeByName("airfield"));
		Start.Click("tooltip_production");
		if (Start.Texts().Contains("Continue"))
			Start.Click("Continue");
		Start.Click(Scenes.Text("unitclass_tactical_bomber").ToUpper());
		PlayTests.PressLabel(Scenes.Text("unit_34"));
		Press(c => c.text == "Purchase");
		Unit stuka = germany.state.units.Last();
		Assert.Equal(0, germany.state.resources);
		Start.Click("Close");
		Start.Click("tooltip_queue");
		Start.Click("queue_undeployed");
		Press(c => c.kind == "Button" && c.tooltip == Scenes.Text("unit_34"));
		Assert.Equal("kamikaze", GeneralUI.gameUI.abilities.names[0]);
		Press(c => c.kind == "Button" && c.tooltip == "0");
		Assert.Equal("ju87b_stuka_kamikaze", stuka.state.unitType.name);
		PlayTests.ClickHex(9, 6);
		Start.Frames(20);
		Assert.Same(Map.GetHex(9, 6), stuka.state.hex);

		// the German turn 2 after the hand-overs: the Stuka flies over the destroyer and attacks it in its hex
		HotseatTests.EndTurn();
		Start.Click("play");
		HotseatTests.ToMyTurn();
		HotseatTests.EndTurn();
		Start.Click("play");
		HotseatTests.ToMyTurn();
		Unit destroyer = Map.GetHex(10, 6).state.units[0];
		stuka = App.game.scenario.GetUnitById(stuka.id, App.game.actualGameState);
		PlayTests.ClickHex(9, 6);
		PlayTests.ClickHex(10, 6);
		Start.Frames(30);
		PlayTests.ClickHex(10, 6);
		Start.Frames(60);
		Assert.True(destroyer.state.strength < 100);
		Assert.True(stuka.IsDead() && stuka.state.strength > 0);
	}
}
