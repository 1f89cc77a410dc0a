using UnityEngine;
using System.Collections.Generic;

public class UnitAbilities
{
	public delegate void AbilityFunc(Unit unit);

	public List<string> names = new List<string>();
	public List<Texture2D> icons = new List<Texture2D>();
	public List<AbilityFunc> functions = new List<AbilityFunc>();
	public string[] tooltip = new string[0];
	public int[] resources = new int[0];
	public float[] strength = new float[0];
	public float[] experience = new float[0];

	public bool subMode;
	public UnitType selectedConstructType;

	private Unit unit;

	public void Update(Unit setUnit)
	{
		unit = setUnit;
		subMode = false;
		names.Clear();
		icons.Clear();
		functions.Clear();
		List<int> costs = new List<int>();

		if (unit != null && GeneralUI.gameUI.myTurn && unit.faction.alliance.id == App.game.scenario.playerAlliance.id)
		{
			GameState gameState = App.game.actualGameState;
			if (unit.IsDeployed(gameState))
			{
				if (AbilityAAFire.CanUnitFireAA(unit, gameState)) Add("aa_fire", AbilityAAFire.DisplayTargets, 0, costs);
				if (AbilityTorpedo.CanUnitFireTorpedo(unit, gameState)) Add("torpedo", AbilityTorpedo.DisplayTargets, 0, costs);
				if (AbilityBombard.CanUnitBombard(unit, gameState)) Add("bombard", AbilityBombard.DisplayTargets, 0, costs);
				if (AbilityLanding.CanUnitLand(unit, gameState)) Add("landing", AbilityLanding.DisplayLandingHexes, 0, costs);
				if (AbilityMineClearing.CanUnitClearMines(unit, gameState)) Add("demine", AbilityMineClearing.DisplayMineClearingHexes, 0, costs);
				if (AbilityMineLaying.CanUnitLayMines(unit, gameState)) Add("mines", AbilityMineLaying.DisplayEscapeHexes, 0, costs);
				if (AbilityHeal.CanUnitHeal(unit, gameState)) Add("heal", AbilityHeal.DisplayRepairTargets, 0, costs);
				if (AbilityExplosives.CanUnitUseExplosives(unit, gameState)) Add("explosives", AbilityExplosives.DisplayEscapeHexes, 0, costs);
				if (AbilityAmphibious.CanUnitEnterWater(unit, gameState)) Add("enter_water", AbilityAmphibious.DisplayWaterHexes, 0, costs);
				if (AbilityAmphibious.CanUnitExitWater(unit, gameState)) Add("exit_water", AbilityAmphibious.DisplayExitWaterHexes, 0, costs);
				if (AbilityStorage.CanUnitStoreInCarrier(unit, gameState)) Add("store", AbilityStorage.DisplayStorageTargets, 0, costs);
				if (AbilityParatrooper.CanUnitAirdrop(unit, gameState)) Add("airdrop", AbilityParatrooper.DisplayDropHexes, 0, costs);
				if (AbilitySpecOps.CanUnitUseSpecOps(unit, gameState)) Add("spec_ops", AbilitySpecOps.DisplayTargetHexes, 0, costs);
				if (AbilitySonar.CanUnitSonar(unit, gameState)) Add("sonar", Actions.SonarPulse, 0, costs);
				if (GameRepairWounds.CanUnitRepair(unit, gameState)) Add("repair_wounds", Actions.RepairWounds, 0, costs);
				foreach (UnitConstructScheme scheme in unit.State(gameState).unitType.constructionSchemes ?? new UnitConstructScheme[0])
				{
					UnitType constructType = scheme.constructType;
					if (AbilityConstructUnit.CanUnitConstruct(unit, scheme, gameState)) Add("construct", u => AbilityConstructUnit.DisplayEscapeHexes(u, constructType), scheme.resources, costs);
				}
				if (AbilityBuildBridge.CanUnitBuildBridge(unit, gameState)) Add("bridge", u => Actions.BuildBridge(u, u.state.hex), AbilityBuildBridge.GetBridgeBuildingCost(), costs);
				if (AbilityOhka.CanUnitAttachOhka(unit, gameState)) Add("ohka_attach", Actions.AttachOhka, AbilityOhka.GetOhkaCost(), costs);
				if (AbilityOhka.CanUnitDetachOhka(unit, gameState)) Add("ohka", u => AbilityOhka.DisplayDetachHexes(u, App.game.actualGameState), 0, costs);
				if (AbilitySubmarine.CanUnitSubmerge(unit, gameState)) Add("submerge", u => Actions.SwitchUnitType(u, AbilitySwitch.GetSwitchUnitType(u, AbilitySwitch.types.submerge, App.game.actualGameState), AbilitySwitch.types.submerge), 0, costs);
				if (AbilitySubmarine.CanUnitSurface(unit, gameState) && AbilitySwitch.HasUnitTypeSwitchType(unit.state.unitType, AbilitySwitch.types.surface)) Add("surface", u => Actions.SwitchUnitType(u, AbilitySwitch.GetSwitchUnitType(u, AbilitySwitch.types.surface, App.game.actualGameState), AbilitySwitch.types.surface), 0, costs);
				if (AbilityParatrooper.CanUnitAirLift(unit, unit.state.hex, gameState)) Add("airlift", Actions.UnitAirLift, AbilityParatrooper.GetAirLiftCost(), costs);
				if (AbilitySwitch.HasUnitTypeSwitchType(unit.state.unitType, AbilitySwitch.types.uparmour) && unit.state.steps > 0) Add("uparmour", Actions.UnitUpArmour, 0, costs);
				if (GameRepair.CanUnitRepair(unit, false, gameState)) Add("repair", u => Actions.RepairUnit(u, false), GameRepair.GetRepairCostAndPoints(unit, false, gameState)[0], costs);
				if (unit.state.commander != null) Add("detach", u => Actions.DetachCommander(u.state.commander), 0, costs);
				if (!unit.predeployed && unit.state.steps > 0 && unit.state.hex.deployPoint != null) Add("undeploy", Actions.UndeployUnit, 0, costs);
			}
			if (AbilityKamikaze.CanUnitKamikaze(unit, gameState)) Add("kamikaze", u => AbilityKamikaze.SwitchToKamikaze(u, App.game.actualGameState), 0, costs);
			if (GameProduction.CanUnitUpgrade(unit, gameState)) Add("upgrade", GeneralUI.gameUI.UItemplate.ShowProductionPanel, 0, costs);
			if (GameProduction.CanUnitDisband(unit, gameState)) Add("disband", Actions.DisbandUnit, GameProduction.GetDisbandRefund(unit, gameState), costs);
		}

		tooltip = new string[names.Count];
		resources = costs.ToArray();
		strength = new float[names.Count];
		experience = new float[names.Count];
		for (int i = 0; i < names.Count; i++)
		{
			tooltip[i] = "tooltip_ability_" + names[i];
			if (unit != null)
			{
				strength[i] = unit.state.strength;
				experience[i] = unit.state.experience;
			}
		}
	}

	private void Add(string name, AbilityFunc function, int cost, List<int> costs)
	{
		names.Add(name);
		icons.Add(LoadAsset.ModLoadTexture("Graphics/UI/Abilities/" + name + ".png", false, false));
		functions.Add(function);
		costs.Add(cost);
	}

	public void Use(int index)
	{
		subMode = true;
		functions[index](unit);
	}
}
