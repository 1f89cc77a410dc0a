using System;
using System.Collections.Generic;
using System.Linq;
using ActionsNamespace;
using Xunit;

public class ActionTests
{
	static int H(int x, int y)
	{
		return Map.GetHex(x, y).id;
	}

	// Each action class from its int list through ActionFactory and back to the same ints
	[Fact]
	public void EachActionRoundTripsThroughTheActionFactory()
	{
		PlayTests.ToScenario();
		var lists = new List<int[]> {
			new[] {0, 0, H(6, 5)}, new[] {1, 0, H(7, 5), 0}, new[] {1, 3, H(9, 6), 2}, new[] {2, 7, 6, 0}, new[] {3, 0, 1, 0},
			new[] {4, 2, 9, -1}, new[] {5, 1, H(10, 7)}, new[] {6, 1, H(5, 7)}, new[] {7, 1, 1, -1, 0}, new[] {8, 0, H(4, 5)},
			new[] {9, 0, 2}, new[] {10, 0, H(6, 5)}, new[] {11, 1, 0}, new[] {12, 0, H(6, 5)}, new[] {13, 0, H(6, 5)},
			new[] {14, 1, H(10, 7)}, new[] {15, 1, H(5, 7)}, new[] {16, 0}, new[] {17, 0, H(6, 5)}, new[] {18, 0, H(6, 5)},
			new[] {19, 2}, new[] {20, 0, H(6, 5)}, new[] {21, 0}, new[] {22, 0, H(6, 5)}, new[] {23, 3, H(11, 6)},
			new[] {24, 8, H(7, 5)}, new[] {25, 8}, new[] {26, 0, H(6, 5)}, new[] {27, 4, H(10, 6)}, new[] {28, 0, H(6, 5)},
			new[] {29, 0}, new[] {30, 3, 7}, new[] {31, 0, 1, -1}, new[] {32, 0}, new[] {34, 4, 3}, new[] {35, 0},
			new[] {36, 0, 1}, new[] {40, 3}, new[] {41, 3, H(11, 6)}, new[] {42, 0, H(4, 5), 17}, new[] {100}, new[] {255, 7}
		};
		var slips = new List<string>();
		foreach (int[] ints in lists)
		{
			int position = 0;
			try
			{
				ActionsNamespace.Action action = ActionFactory.CreateActionFromBuffer(ints.ToList(), ref position);
				if (position != ints.Length || !action.ToIntList().SequenceEqual(ints) || (int)action.Type() != ints[0])
					slips.Add(string.Join(",", ints) + " -> " + action.GetType().Name + " " + string.Join(",", action.ToIntList()) + " read " + position);
			}
			catch (Exception e)
			{
				slips.Add(string.Join(",", ints) + " -> " + e.GetType().Name + " " + e.Message);
			}
		}
		Assert.Empty(slips);
	}

	static Unit U(int id)
	{
		return App.game.scenario.GetUnitById(id, App.game.actualGameState);
	}

	// The orders the shipped scenario's units can take, as the HUD gives them (Actions), each changing the game state
	[Fact]
	public void TheShippedUnitsOrdersPerformOnTheGameState()
	{
		PlayTests.ToScenario();
		Faction usa = U(0).faction;
		usa.AddResources(500, App.game.actualGameState);
		int hurt = 0;
		var orders = new List<KeyValuePair<System.Action, Func<bool>>> {
			Order(() => Actions.MoveUnit(U(2), Map.GetHex(4, 6)), () => U(2).state.hex == Map.GetHex(4, 6) && U(2).state.mp < 5),
			Order(() => Actions.SwapUnit(U(2), U(1)), () => U(2).state.hex == Map.GetHex(4, 7) && U(1).state.hex == Map.GetHex(4, 6)),
			Order(() => Actions.MoveUnit(U(0), Map.GetHex(6, 5)), () => U(0).state.hex == Map.GetHex(6, 5)),
			Order(() => Actions.AttackUnit(U(0), Map.GetHex(7, 5)), () => U(5).state.strength < 125 && U(0).state.ap == 0),
			Order(() => { hurt = U(0).state.strength; Actions.RepairUnit(U(0), false); }, () => U(0).state.strength > hurt && usa.state.resources < 1000),
			Order(() => Actions.SonarPulse(U(3)), () => U(3).state.ap == 0),
			Order(() => Actions.UndeployUnit(U(1)), () => !U(1).IsDeployed() && Map.GetHex(4, 6).state.units[0] == null),
			Order(() => Actions.DeployUnit(U(1), Map.GetHex(3, 5)), () => U(1).state.hex == Map.GetHex(3, 5) && Map.GetHex(3, 5).state.units[0] == U(1)),
			Order(() => Actions.DisbandUnit(U(4)), () => U(4).IsDead(App.game.actualGameState) && !Map.GetHex(3, 6).state.units.Contains(U(4)) && usa.state.resources > 1000)
		};
		Perform(orders);
	}

	static Unit New(string type, Faction faction, int x, int y)
	{
		return App.game.CreateUnit(-1, faction, App.GetUnitTypeByName(type), null, Map.GetHex(x, y), 0, 0, -1, App.game.actualGameState, false);
	}

	// The orders only the added unit types (and a commander) can take: embark and disembark, airlift and air drop, bridges, mines, tunnel, torpedo, Ohka
	[Fact]
	public void TheSpecialOrdersPerformOnTheGameState()
	{
		PlayTests.ToScenario();
		GameState gs = App.game.actualGameState;
		Faction usa = U(0).faction, germany = U(5).faction;
		usa.AddResources(500, gs);
		germany.AddResources(500, gs);
		Commander patton = GameCommanders.UnlockCommander(App.GetCommanderTypeById(1), usa, gs);
		Unit infantry = New("us_infantry_41", usa, 9, 10), lst = New("lst_mk2", usa, 10, 9), para = New("us_paratroopers_42", usa, 2, 2);
		Unit builder = New("german_bautruppe", germany, 1, 1), layer = New("pioneers", germany, 5, 1), sweeper = New("pioneers", usa, 4, 1);
		Unit sub = New("sub_typeix", germany, 11, 6), betty = New("g4m2e_betty", germany, 6, 1);
		int hurt = U(3).state.strength;
		var orders = new List<KeyValuePair<System.Action, Func<bool>>> {
			Order(() => Actions.AttachCommander(patton, U(1)), () => U(1).state.commander == patton && patton.state.unit == U(1)),
			Order(() => Actions.DetachCommander(patton), () => U(1).state.commander == null && patton.state.unit == null && patton.state.time > 0),
			Order(() => Actions.EmbarkUnit(infantry, Map.GetHex(10, 10)), () => infantry.state.hex == Map.GetHex(10, 10) && infantry.state.unitType == App.defaultTransportNaval && Map.GetHex(9, 10).state.units[0] == null),
			Order(() => Actions.DisembarkUnit(infantry, Map.GetHex(9, 10)), () => infantry.state.hex == Map.GetHex(9, 10) && infantry.state.unitType.name == "us_infantry_41" && Map.GetHex(10, 10).state.units[0] == null),
			Order(() => Actions.UnitAirLift(para), () => para.state.unitType.name == "c47_paradrop" && para.state.hex.state.units[1] == para),
			Order(() => Actions.UnitAirDrop(para, Map.GetHex(2, 4)), () => para.state.unitType.name == "us_paratroopers_42" && para.state.hex.state.units[0] == para && Map.GetHexDistance(para.state.hex, Map.GetHex(2, 4)) <= 1),
			Order(() => Actions.BuildBridge(builder, Map.GetHex(1, 1)), () => GameConstructions.GetConstructionOnHex(Map.GetHex(1, 1), "pontoonbridge", gs).state.strength > 0),
			Order(() => Actions.DestroyBridge(builder, Map.GetHex(1, 2)), () => GameConstructions.GetConstructionOnHex(Map.GetHex(1, 1), "pontoonbridge", gs).state.strength == 0 && builder.state.hex == Map.GetHex(1, 2)),
			Order(() => Actions.LayMines(layer, Map.GetHex(5, 2)), () => layer.state.hex == Map.GetHex(5, 2) && Map.GetHex(5, 1).state.units[0].state.unitType.name == "mines"),
			Order(() => Actions.UnitClearMines(sweeper, Map.GetHex(5, 1)), () => sweeper.state.hex == Map.GetHex(5, 1) && Map.GetHex(5, 1).state.units[0] == sweeper),
			Order(() => Actions.TunnelMove(sweeper, Map.GetHex(3, 0)), () => sweeper.state.hex == Map.GetHex(3, 0) && Map.GetHex(3, 0).state.faction == usa),
			Order(() => Actions.TorpedoLaunch(sub, U(3)), () => sub.state.ap == 0 && U(3).state.strength < hurt),
			Order(() => Actions.AttachOhka(betty), () => betty.state.unitType.name == "g4m2e_betty_ohka" && betty.state.cargo.Count == 1),
			Order(() => Actions.DetachOhka(betty, Map.GetHex(6, 2)), () => betty.state.unitType.name == "g4m2e_betty" && Map.GetHex(6, 2).state.units[1].state.unitType.name == "ohka")
		};
		Perform(orders);
	}

	// The land orders: truck and rail moves, derailing, up-armouring, an advance after an attack, spec ops, bombardment, healing, repairing wounds, a construction
	[Fact]
	public void TheLandOrdersPerformOnTheGameState()
	{
		PlayTests.ToScenario();
		GameState gs = App.game.actualGameState;
		Faction usa = U(0).faction, germany = U(5).faction;
		usa.AddResources(500, gs);
		// a railway through three towns, as the editor's terrain and rail tools lay it
		for (int x = 1; x < 4; x++)
		{
			Hex a = Map.GetHex(x, 10), b = Map.GetHex(x + 1, 10);
			int d = a.GetHexDirection(b);
			a.railType = b.railType = 0;
			a.rails[d] = b.rails[(d + 3) % 6] = true;
			a.SetTerrainType(App.GetTerrainTypeByName("city"));
			b.SetTerrainType(App.GetTerrainTypeByName("city"));
		}
		Unit lorried = App.game.CreateUnit(-1, germany, App.GetUnitTypeByName("wehrmacht_infantry_39"), App.GetUnitTypeByName("german_truck"), Map.GetHex(7, 10), 0, 0, -1, gs, false);
		Unit railed = New("us_infantry_41", usa, 1, 10), halftrack = New("m3_halftrack", usa, 2, 8), sherman = New("m4_sherman", usa, 5, 2), truck = New("german_truck", germany, 6, 2);
		Unit ops = New("oss_team", usa, 5, 9), guards = New("wehrmacht_infantry_39", germany, 6, 9), battleship = New("bb_kinggeorgev", usa, 10, 7);
		Unit medic = New("willys_redcross", usa, 2, 9), hurt = New("us_infantry_41", usa, 3, 9), wounded = New("us_infantry_41", usa, 0, 9), pioneers = New("pioneers", usa, 1, 8);
		truck.Damage(90, gs);
		hurt.Damage(40, gs);
		wounded.Damage(40, 20, gs);
		int resources = 0, strength = 0;
		var orders = new List<KeyValuePair<System.Action, Func<bool>>> {
			Order(() => Actions.TransportUnit(lorried, Map.GetHex(7, 7)), () => lorried.state.hex == Map.GetHex(7, 7) && lorried.state.unitType.name == "german_truck" && Map.GetHex(7, 10).state.units[0] == null),
			Order(() => Actions.RailMoveUnit(railed, Map.GetHex(4, 10)), () => railed.state.hex == Map.GetHex(4, 10) && railed.state.unitType == App.defaultTransportRail && railed.state.steps == 0),
			Order(() => Actions.SwitchUnitType(railed, railed.state.originalType, AbilitySwitch.types.revert), () => railed.state.unitType.name == "us_infantry_41" && Map.GetHex(4, 10).state.units[0] == railed),
			Order(() => Actions.UnitUpArmour(halftrack), () => halftrack.state.unitType.name == "m3_halftrack_armoured" && halftrack.state.ap == 0),
			Order(() => Actions.AttackUnit(sherman, Map.GetHex(6, 2)), () => truck.IsDead(gs) && GameReactions.IsTypeAdvance(gs)),
			Order(() => Actions.AdvanceUnit(sherman, Map.GetHex(6, 2)), () => sherman.state.hex == Map.GetHex(6, 2) && Map.GetHex(6, 2).state.faction == usa && !GameReactions.IsTypeAdvance(gs)),
			Order(() => { resources = usa.state.resources; Actions.SpecialOperations(ops, Map.GetHex(6, 9)); }, () => guards.state.strength < 125 && ops.state.strength == 100 && usa.state.resources == resources - AbilitySpecOps.GetSpecOpsCost()),
			Order(() => { strength = U(6).state.strength; Actions.BombardHex(battleship, Map.GetHex(8, 7)); }, () => U(6).state.strength < strength && usa.state.resources == resources - AbilitySpecOps.GetSpecOpsCost() - AbilityBombard.bombardCost),
			Order(() => Actions.HealUnit(medic, hurt), () => hurt.state.strength == 90 && medic.state.ap == 0 && hurt.state.ap == 0),
			Order(() => Actions.RepairWounds(wounded), () => wounded.state.strength == 80 && wounded.state.wounds == 0 && wounded.state.ap == 0),
			Order(() => { resources = usa.state.resources; Actions.ConstructUnit(pioneers, Map.GetHex(0, 8), App.GetUnitTypeByName("mines")); }, () => pioneers.state.hex == Map.GetHex(0, 8) && usa.state.resources == resources - 20
				&& Map.GetHex(1, 8).state.units[0].state.unitType == App.constructionSite && Map.GetHex(1, 8).state.units[0].state.originalType.name == "mines")
		};
		Perform(orders);
	}

	static void Perform(List<KeyValuePair<System.Action, Func<bool>>> orders)
	{
		for (int i = 0; i < orders.Count; i++)
		{
			orders[i].Key();
			Start.Frames(30);
			Assert.True(orders[i].Value(), "order " + i + " " + string.Join(" ", App.game.scenario.state.units.Select(u => u.id + ":" + u.state.unitType.name + "@" + (u.state.hex == null ? "-" : u.state.hex.x + "," + u.state.hex.y)
				+ "/" + u.state.strength + "/" + u.state.ap + "/" + u.state.mp + "/" + u.state.wounds)) + " res " + App.game.scenario.factions[1].state.resources);
		}
	}

	static KeyValuePair<System.Action, Func<bool>> Order(System.Action perform, Func<bool> done)
	{
		return new KeyValuePair<System.Action, Func<bool>>(perform, done);
	}

	// The naval and air orders: surfacing, entering and leaving the water, landing on a carrier, storing inside, AA fire, ASW, a long move, and the AI's combined orders
	[Fact]
	public void TheNavalAndAirOrdersPerformOnTheGameState()
	{
		PlayTests.ToScenario();
		Faction usa = U(0).faction, germany = U(5).faction;
		Unit sub = New("sub_typevii_submerged", germany, 12, 2), lvt = New("lvt_4", usa, 9, 9), essex = New("cv_essex", usa, 12, 8), hellcat = New("f6f_hellcat", usa, 11, 8);
		Unit lsd = New("lsd_ashland", usa, 12, 10), lcm = New("lcm_3", usa, 11, 10), wingman = New("f6f_hellcat", usa, 8, 9);
		int hit = U(8).state.strength, hurt = 0;
		var orders = new List<KeyValuePair<System.Action, Func<bool>>> {
			Order(() => Actions.SurfaceMoveUnit(sub, Map.GetHex(12, 4)), () => sub.state.unitType.name == "sub_typevii" && sub.state.hex == Map.GetHex(12, 4) && Map.GetHex(12, 2).state.units[0] == null),
			Order(() => Actions.EnterWaterHex(lvt, Map.GetHex(10, 9)), () => lvt.state.unitType.name == "lvt_4_afloat" && lvt.state.hex == Map.GetHex(10, 9) && Map.GetHex(9, 9).state.units[0] == null),
			Order(() => Actions.ExitWaterHex(lvt, Map.GetHex(9, 9)), () => lvt.state.unitType.name == "lvt_4" && Map.GetHex(9, 9).state.units[0] == lvt),
			Order(() => Actions.CarrierLanding(hellcat, Map.GetHex(12, 8)), () => hellcat.state.carriedBy == essex && essex.state.cargo.Contains(hellcat) && Map.GetHex(11, 8).state.units[1] == null),
			Order(() => Actions.StoreUnit(lcm, lsd), () => lcm.state.carriedBy == lsd && lsd.state.cargo.Contains(lcm) && Map.GetHex(11, 10).state.units[0] == null),
			Order(() => Actions.FireAA(U(3), Map.GetHex(8, 5)), () => U(8).state.strength < hit && U(3).state.ap == 0),
			Order(() => Actions.ASW(U(3), Map.GetHex(11, 6)), () => U(3).state.hex == Map.GetHex(11, 6) && Map.GetHex(10, 6).state.units[0] == null),
			Order(() => { U(2).destination = Map.GetHex(3, 11); Actions.AutoMoveUnit(U(2)); }, () => Map.GetHexDistance(U(2).state.hex, Map.GetHex(3, 11)) < 6),
			Order(() => { hurt = U(5).state.strength; AIOrder(new MoveAndAttack(U(0), Map.GetHex(6, 5), Map.GetHex(7, 5), 0)); }, () => U(0).state.hex == Map.GetHex(6, 5) && U(5).state.strength < hurt),
			Order(() => { hurt = U(3).state.strength; AIOrder(new MoveAndTorpedo(sub, Map.GetHex(11, 5), U(3))); }, () => sub.state.hex == Map.GetHex(11, 5) && U(3).state.strength < hurt),
			Order(() => AIOrder(new MoveAndLand(wingman, Map.GetHex(11, 9), Map.GetHex(12, 8))), () => wingman.state.carriedBy == essex && essex.state.cargo.Count == 2 && Map.GetHex(8, 9).state.units[1] == null)
		};
		Perform(orders);
	}

	static void AIOrder(ActionsNamespace.Action action)
	{
		AI.AIAlliance = ((ISingleUnitAction)action).GetUnit(App.game.actualGameState).alliance;
		action.Perform(new SimulatedGameState(App.game.actualGameState));
		ActionManager.PerformOrCommitActionInMainThread(action, App.game.actualGameState);
	}
}
