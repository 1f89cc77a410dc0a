/*
 * Models one unit. Fields on the object itself (id, faction, core, visuals, history) are shared by
 * every GameState, while per-state data is read through State and written through SetState on a
 * given GameState, so the same unit can be worked on in the actual state and in simulated ones.
 * Deploy, Undeploy, Exit, Remove and Die move it between statuses and keep four things in step:
 * the hex's unit slot for its field, cargo and carrier links, faction command points, and
 * line-of-sight areas. Visual and UI work is skipped when the GameState is simulated. The
 * remaining methods derive supply, command cost, strength modifiers and idle checks from that
 * state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Unit
{
	public enum type { ground, air }

	public int id;

	public Faction faction;

	/// <summary>
	/// Compared with -1 throughout: only when it differs from -1 does the unit pay or refund
	/// faction command points, and only then does Deploy write enlistment or commissioning history.
	/// </summary>
	public int core;

	public bool predeployed;

	public bool freshImport;

	public byte sleep;

	/// <summary>
	/// Deploy overwrites this only in non-simulated states, and CreateVisualObject forces it back
	/// to 1 for fixed-facing types.
	/// </summary>
	public byte facing = 1;

	public Hex destination;

	public UnitVisuals visuals;

	public UnitHistory history;

	public UnitStats stats;

	public UnitState state;

	/// <summary>
	/// unitTypeOnDeath, cargoTypeOnDeath and teamOnDeath are captured by Die in non-simulated
	/// states, before the unit type is reset to its original type. This lets GetAliveUnitType
	/// report what the unit was when it died. A teamOnDeath of -1 means no team.
	/// </summary>
	public UnitType unitTypeOnDeath;

	public UnitType cargoTypeOnDeath;

	public int teamOnDeath = -1;

	public Skin skin;

	public GameObject unitObject;

	public Alliance alliance => faction.alliance;

	/// <summary>
	/// Binds history and the state object to this unit. CreateVisualObject, Die, Switch and
	/// GetAliveUnitType use the state field directly rather than going through a GameState.
	/// </summary>
	public Unit()
	{
		history = new UnitHistory(this);
		state = new UnitState(this);
	}

	public void Deploy(Hex location, GameState gameState)
	{
		Deploy(location, 0, gameState);
	}

	public void Deploy(Hex location, byte facing, GameState gameState)
	{
		// The hex is set before the previous hex, so SetPrevHex records the new location itself.
		SetState(gameState).hex = location;
		SetState(gameState).SetPrevHex(location, gameState);
		// An occupied slot is only logged: the next line still overwrites the occupant, so callers
		// must check first.
		Unit unit = location.State(gameState).units[State(gameState).unitType.field];
		if (unit != null)
		{
			Debug.LogException(new InvalidOperationException($"Attempting to deploy unit ({id}, {State(gameState).unitType.name}) on hex ({location.x},{location.y}) where unit is already deployed ({unit.id}, {unit.State(gameState).unitType.name})"));
		}
		location.SetState(gameState).units[State(gameState).unitType.field] = this;
		if (App.mode != App.modes.editor)
		{
			// Order matters here. Land units without a naval foundation that are placed on
			// unfrozen water become their embark transport type. A naval transport on dry land
			// reverts to its original type. Otherwise, a submerged type that can't enter the hex
			// surfaces, if it has a surface switch.
			if (State(gameState).unitType.category.IsCategory(App.categories.land) && !State(gameState).unitType.uClass.navalFoundation && location.GetTerrainType().IsUnfrozenWater(gameState))
			{
				SetState(gameState).unitType = GameEmbark.GetUnitTransportType(this, gameState);
			}
			if (State(gameState).unitType.transportNaval && !location.GetTerrainType().IsUnfrozenWater(gameState))
			{
				SetState(gameState).unitType = State(gameState).originalType;
			}
			else if (State(gameState).unitType.submerged && !State(gameState).unitType.CanEnterHex(location, gameState) && AbilitySwitch.HasUnitSwitchType(this, AbilitySwitch.types.surface, gameState))
			{
				UnitType unitType = State(gameState).unitType.switchTypes[AbilitySwitch.types.surface].unitType;
				SetState(gameState).unitType = unitType;
			}
			// mp, ap and steps are refreshed only after the type swaps above, so they match the
			// final type.
			SetState(gameState).mp = State(gameState).unitType.stats.mp;
			SetState(gameState).ap = State(gameState).unitType.stats.ap;
			SetState(gameState).steps = State(gameState).unitType.stats.GetSteps(this, gameState);
			// A naval organic transport that has an amphibious switch is replaced by its
			// amphibious variant.
			if (State(gameState).transportOrganic != null && State(gameState).transportOrganic.category.IsCategory(App.categories.naval) && AbilitySwitch.HasUnitTypeSwitchType(State(gameState).transportOrganic, AbilitySwitch.types.amphibious))
			{
				SetState(gameState).transportOrganic = State(gameState).transportOrganic.switchTypes[AbilitySwitch.types.amphibious].unitType;
			}
			if (State(gameState).unitType.minelayer)
			{
				SetState(gameState).minesCooldown = 0;
			}
		}
		SetState(gameState).status = Status.Deployed;
		if (!gameState.IsSimulated() && App.mode == App.modes.scenario)
		{
			if (core != -1)
			{
				// Reads the scenario's own state turn rather than gameState's. Turn 0 records
				// "enlisted"; later deploys of new purchases record "commissioned".
				if (App.game.scenario.state.turn == 0)
				{
					history.AddHistory(new List<string>
					{
						"enlisted",
						string.Empty,
						Localisation.GetLocalScenarioText("scenario_name"),
						App.game.scenario.State(gameState).date.ToString()
					});
				}
				else if (State(gameState).newPurchase)
				{
					history.AddHistory(new List<string>
					{
						"commissioned",
						string.Empty,
						Localisation.GetLocalScenarioText("scenario_name"),
						App.game.scenario.State(gameState).date.ToString()
					});
				}
			}
			// During the deploy phase freshImport stays set, so Undeploy can still refund the
			// import cost.
			if (freshImport && !App.game.scenario.state.deployPhase)
			{
				freshImport = false;
			}
		}
		// The editor check comes first, so the scenario state is not consulted in the editor.
		if (App.mode != App.modes.editor && !App.game.scenario.State(gameState).deployPhase)
		{
			SetState(gameState).newPurchase = false;
		}
		// A hex is captured in two cases: a field-0 unit enters a neutral-owned hex, or a
		// capture-capable unit enters a hex whose owner is not allied. Capturing a capture point
		// restarts its capture timer at 0.
		if ((location.State(gameState).faction.alliance.neutral && State(gameState).unitType.field == 0) || (CanCaptureHexes(gameState) && !location.State(gameState).faction.alliance.IsAlliedToAlliance(faction.alliance)))
		{
			GameTerritory.CaptureHexes(faction, new List<Hex> { location }, gameState);
			if (location.capturePoint != null)
			{
				location.SetState(gameState).captureTime = 0;
			}
		}
		// Both arrays are rebuilt to the current alliance count. Only the owner's alliance starts
		// visible, and every detected flag starts false.
		SetState(gameState).visible = new bool[App.game.scenario.alliances.Count];
		SetState(gameState).detected = new bool[App.game.scenario.alliances.Count];
		SetState(gameState).visible[alliance.id] = true;
		// Vision is added only once the scenario controller is ready and outside the deploy phase.
		if (App.mode != App.modes.editor && App.scenarioController.ready && !App.game.scenario.State(gameState).deployPhase)
		{
			GameLOS.VisibilityIncreaseArea(location, this, alliance, gameState);
			GameRadarLOS.VisibilityIncreaseArea(location, this, alliance, gameState, false);
		}
		if (App.mode != App.modes.editor && State(gameState).unitType.autoEntrench)
		{
			location.SetState(gameState).entrenchment = 10;
		}
		if (!gameState.IsSimulated())
		{
			this.facing = facing;
			CreateVisualObject();
		}
		if (App.mode != App.modes.editor && App.scenarioController.ready)
		{
			GameLOS.SetUnitVisibility(this, gameState);
			GameRadarLOS.SetUnitVisibility(this, gameState);
			GameSupply.ResetUnitSupply(this, gameState);
		}
		// Deploying onto the pending reaction hex clears that reaction.
		if (GameReactions.GetReactionHex(gameState) != null && location.id == GameReactions.GetReactionHex(gameState).id)
		{
			GameReactions.ClearReaction(gameState);
		}
		// This is the case of a unit unloading from a carrier. Outside the deploy phase the
		// carrier loses 1 AP, and a unit with fuel above 0 is refuelled to GetMaxFuel + 1. Either
		// way the link is cut on both sides and the carrier's storage is updated.
		Unit unit2 = State(gameState).carriedBy;
		if (unit2 != null)
		{
			if (!App.game.scenario.State(gameState).deployPhase)
			{
				unit2.SetState(gameState).ap = unit2.State(gameState).ap - 1;
				if (State(gameState).fuel > 0)
				{
					SetState(gameState).fuel = GameSupply.GetMaxFuel(this, gameState) + 1;
				}
			}
			unit2.SetState(gameState).cargo.Remove(this);
			SetState(gameState).carriedBy = null;
			if (App.mode != App.modes.editor)
			{
				AbilityStorage.UpdateContainer(unit2, gameState);
			}
		}
	}

	/// <summary>
	/// Takes the unit off the map without destroying it. A deployed core unit refunds its command
	/// cost, its cargo exits recursively, and its hex slot, entrenchment and vision are cleared. A
	/// carried unit is detached and its carrier pays 1 AP, as in Deploy.
	/// </summary>
	public void Exit(GameState gameState)
	{
		if (IsDeployed(gameState))
		{
			if (core != -1)
			{
				faction.SetState(gameState).command[State(gameState).unitType.category.id] += GetCommandCost(gameState);
				if (!gameState.IsSimulated())
				{
					GeneralUI.gameUI.OnCommandPointsChange(faction, GetCommandCost(gameState));
				}
			}
			// carriedBy is cleared before each cargo unit's Exit. That makes the child skip its
			// own carrier block, so it doesn't remove itself from the list being iterated.
			for (int i = 0; i < State(gameState).cargo.Count; i++)
			{
				State(gameState).cargo[i].SetState(gameState).carriedBy = null;
				State(gameState).cargo[i].Exit(gameState);
			}
			// Status is still Deployed at this point, so UnloadCargo only clears the list and does
			// not exit the cargo a second time.
			UnloadCargo(gameState);
			State(gameState).hex.SetState(gameState).entrenchment = 0;
			State(gameState).hex.SetState(gameState).units[State(gameState).unitType.field] = null;
			if (App.scenarioController.ready && !App.game.scenario.State(gameState).deployPhase)
			{
				GameLOS.VisibilityDecreaseArea(State(gameState).hex, this, alliance, gameState);
				GameRadarLOS.VisibilityDecreaseArea(State(gameState).hex, this, alliance, gameState);
			}
		}
		Unit unit = State(gameState).carriedBy;
		if (unit != null)
		{
			if (!App.game.scenario.State(gameState).deployPhase)
			{
				unit.SetState(gameState).ap = unit.State(gameState).ap - 1;
				if (State(gameState).fuel > 0)
				{
					SetState(gameState).fuel = GameSupply.GetMaxFuel(this, gameState) + 1;
				}
			}
			unit.SetState(gameState).cargo.Remove(this);
			SetState(gameState).carriedBy = null;
			if (App.mode != App.modes.editor)
			{
				AbilityStorage.UpdateContainer(unit, gameState);
			}
		}
		if (!gameState.IsSimulated())
		{
			destination = null;
			// Status is set to Exited only further down, so IsDeployed still reflects the status
			// the unit had on entry.
			if (IsDeployed(gameState))
			{
				UnityEngine.Object.Destroy(unitObject.gameObject);
			}
			if (App.scenarioController.ready)
			{
				GeneralUI.gameUI.OnUnitRemoved(this, State(gameState).hex);
			}
		}
		SetState(gameState).status = Status.Exited;
		if (State(gameState).team != null)
		{
			State(gameState).team.RemoveUnit(this, gameState);
		}
		if (App.mode != App.modes.editor)
		{
			GeneralUI.gameUI.OnUnitUndeploy(this, State(gameState).prevHex);
		}
	}

	/// <summary>
	/// Deletes the unit from the scenario, its faction's unit list and its team. Unlike Exit and
	/// Undeploy, it refunds no command points and leaves status unchanged, so the IsDeployed checks
	/// below still see the original status.
	/// </summary>
	public void Remove(GameState gameState)
	{
		if (IsDeployed(gameState))
		{
			State(gameState).hex.SetState(gameState).entrenchment = 0;
			State(gameState).hex.SetState(gameState).units[State(gameState).unitType.field] = null;
			if (App.mode == App.modes.scenario)
			{
				GameLOS.VisibilityDecreaseArea(State(gameState).hex, this, alliance, gameState);
			}
		}
		else if (State(gameState).carriedBy != null)
		{
			State(gameState).carriedBy.SetState(gameState).cargo.Remove(this);
			SetState(gameState).carriedBy = null;
		}
		// Cargo is only detached here, unless this unit has already exited, in which case the
		// cargo exits too.
		UnloadCargo(gameState);
		if (!gameState.IsSimulated())
		{
			if (IsDeployed(gameState))
			{
				UnityEngine.Object.Destroy(unitObject.gameObject);
			}
			if (App.scenarioController.ready && App.mode == App.modes.scenario)
			{
				GeneralUI.gameUI.OnUnitRemoved(this, State(gameState).hex);
			}
		}
		App.game.scenario.SetState(gameState).RemoveUnit(this, gameState);
		faction.SetState(gameState).units.Remove(this);
		if (State(gameState).team != null)
		{
			State(gameState).team.RemoveUnit(this, gameState);
		}
		// Simulated states stop here, before the force-manager UI is touched.
		if (gameState.IsSimulated())
		{
			return;
		}
		if (App.mode == App.modes.scenario)
		{
			GeneralUI.gameUI.forceManager.RemoveUnit(this);
		}
		else if (App.mode == App.modes.editor)
		{
			GeneralUI.editorUI.forceManager.RemoveUnit(this);
			GeneralUI.editorUI.unitQueue.Refresh();
		}
	}

	/// <summary>
	/// Any previous object is destroyed immediately, so the units container never holds two copies.
	/// The new prefab instance must have a child named "Visuals" carrying a UnitVisuals component.
	/// </summary>
	public void CreateVisualObject()
	{
		if (unitObject != null)
		{
			UnityEngine.Object.DestroyImmediate(unitObject);
		}
		unitObject = UnityEngine.Object.Instantiate(App.map.unitObject, new Vector3(0f, 0f, 0f), Quaternion.identity);
		unitObject.transform.parent = App.scenarioController.unitsContainer;
		visuals = unitObject.transform.Find("Visuals").transform.GetComponent<UnitVisuals>();
		visuals.Init(this);
		// Facing is forced before Create and SetToFacing, so fixed-facing types are always drawn
		// at facing 1.
		if (state.unitType.fixedFacing)
		{
			facing = 1;
		}
		visuals.Create();
		visuals.SetToFacing();
	}

	public void Hide()
	{
		visuals.Hide();
	}

	/// <summary>
	/// Returns the unit to reserve. It does nothing unless the unit is deployed or carried.
	/// </summary>
	public void Undeploy(GameState gameState)
	{
		if (!(IsDeployed(gameState) || State(gameState).carriedBy != null))
		{
			return;
		}
		UnloadCargo(gameState);
		if (IsDeployed(gameState))
		{
			// Only category-0 units reset the hex's entrenchment when they leave it.
			if (State(gameState).unitType.category.id == 0)
			{
				State(gameState).hex.SetState(gameState).entrenchment = 0;
			}
			if (App.mode != App.modes.editor && !App.game.scenario.State(gameState).deployPhase)
			{
				GameLOS.VisibilityDecreaseArea(State(gameState).hex, this, alliance, gameState);
				GameRadarLOS.VisibilityDecreaseArea(State(gameState).hex, this, alliance, gameState);
			}
			State(gameState).hex.SetState(gameState).units[State(gameState).unitType.field] = null;
			// prevHex is recorded before hex is nulled.
			SetState(gameState).SetPrevHex(State(gameState).hex, gameState);
			SetState(gameState).hex = null;
		}
		// During the deploy phase, an airborne unit undeploying as an air transport refunds the
		// air-lift cost.
		if (State(gameState).unitType.transportAir && State(gameState).originalType.airborne && App.game.scenario.State(gameState).deployPhase)
		{
			faction.AddResources(AbilityParatrooper.GetAirLiftCost(), gameState);
		}
		// The non-transport type is used here, so a unit currently riding a transport is also
		// checked for the amphibious switch. Transport classes otherwise revert to the original
		// type.
		if (AbilitySwitch.HasUnitTypeSwitchType(GetNonTransportType(gameState), AbilitySwitch.types.amphibious) && GetNonTransportType(gameState).category.id == 1)
		{
			SetState(gameState).unitType = GetNonTransportType(gameState).switchTypes[AbilitySwitch.types.amphibious].unitType;
		}
		else if (State(gameState).unitType.uClass.transport)
		{
			SetState(gameState).unitType = State(gameState).originalType;
		}
		// Command points are refunded only for core units not sitting in a carrier. Note that
		// carriedBy is not cleared by this method.
		if (App.mode != App.modes.editor && State(gameState).carriedBy == null && core != -1)
		{
			faction.SetState(gameState).command[State(gameState).unitType.category.id] += GetCommandCost(gameState);
		}
		SetState(gameState).status = Status.Reserve;
		if (gameState.IsSimulated())
		{
			return;
		}
		predeployed = false;
		destination = null;
		// An import that is undeployed gets its cost back and is marked Imported, which overrides
		// the Reserve status set above.
		if (freshImport)
		{
			faction.AddResources(GameProduction.GetUnitCost(this, gameState), gameState);
			SetState(gameState).status = Status.Imported;
		}
		if (visuals != null)
		{
			Hide();
		}
		if (App.mode != App.modes.editor)
		{
			GeneralUI.gameUI.OnUnitUndeploy(this, State(gameState).prevHex);
			if (State(gameState).carriedBy == null && core != -1)
			{
				GeneralUI.gameUI.OnCommandPointsChange(faction, GetCommandCost(gameState));
			}
		}
	}

	public void Damage(int damage, GameState gameState)
	{
		Damage(damage, 0, gameState);
	}

	/// <summary>
	/// Nothing happens unless damage is positive and the unit still has strength, so lightDamage is
	/// added to wounds only alongside real damage. For example, strength 30 and damage 45 gives
	/// -15, which is clamped to 0. The unit then refunds command points for its original type's
	/// category and dies.
	/// </summary>
	public void Damage(int damage, int lightDamage, GameState gameState)
	{
		if (damage <= 0 || State(gameState).strength <= 0)
		{
			return;
		}
		SetState(gameState).wounds = State(gameState).wounds + lightDamage;
		SetState(gameState).strength = State(gameState).strength - damage;
		if (State(gameState).strength <= 0)
		{
			SetState(gameState).strength = 0;
			if (core != -1)
			{
				faction.SetState(gameState).command[State(gameState).originalType.category.id] += GetCommandCost(gameState);
			}
			if (!IsDead(gameState))
			{
				// The hex and carrier are saved before Die, because Die clears the carrier link
				// and status; the UI callback needs both.
				Hex hex = State(gameState).hex;
				Unit carrier = State(gameState).carriedBy;
				Die(gameState);
				if (!gameState.IsSimulated())
				{
					GeneralUI.gameUI.OnUnitDeath(this, carrier, hex);
					if (core != -1)
					{
						GeneralUI.gameUI.OnCommandPointsChange(faction, GetCommandCost(gameState));
					}
				}
			}
		}
	}

	public void AddEfficiency(int addedValue, GameState gameState)
	{
		SetEfficiency(State(gameState).efficiency + addedValue, gameState);
	}

	/// <summary>
	/// Clamps to the range 0–100. For example, AddEfficiency(25) on 90 stores 100, and a result of
	/// -5 stores 0.
	/// </summary>
	public void SetEfficiency(int newValue, GameState gameState)
	{
		if (newValue < 0)
		{
			newValue = 0;
		}
		else if (newValue > 100)
		{
			newValue = 100;
		}
		SetState(gameState).efficiency = newValue;
	}

	public void Die(GameState gameState)
	{
		// wounds is zeroed even when the unit is already dead, before the early return.
		SetState(gameState).wounds = 0;
		if (IsDead(gameState))
		{
			Debug.Log("Trying to kill a dead unit: " + unitTypeOnDeath.name);
			return;
		}
		if (!gameState.IsSimulated())
		{
			unitTypeOnDeath = State(gameState).unitType;
			if (state.cargo.Count > 0)
			{
				cargoTypeOnDeath = state.cargo[0].state.unitType;
			}
			if (state.team != null)
			{
				teamOnDeath = state.team.id;
			}
			else
			{
				teamOnDeath = -1;
			}
			destination = null;
		}
		if (State(gameState).cargo.Count > 0)
		{
			// The cargo is copied first because each child's Die removes that child from this list
			// through its carriedBy link, which would otherwise shift the indices mid-loop.
			Unit[] array = new Unit[State(gameState).cargo.Count];
			for (int i = 0; i < State(gameState).cargo.Count; i++)
			{
				array[i] = State(gameState).cargo[i];
			}
			for (int j = 0; j < array.Length; j++)
			{
				array[j].Die(gameState);
				if (!gameState.IsSimulated())
				{
					array[j].history.AddHistory(new List<string>
					{
						"cargo",
						history.GetName(),
						Localisation.GetLocalScenarioText("scenario_name"),
						App.game.scenario.State(gameState).date.ToString()
					});
				}
			}
		}
		State(gameState).cargo.Clear();
		if (State(gameState).carriedBy != null)
		{
			State(gameState).carriedBy.SetState(gameState).cargo.Remove(this);
			SetState(gameState).carriedBy = null;
		}
		if (State(gameState).commander != null)
		{
			GameCommanders.WoundCommander(State(gameState).commander, 10, gameState);
		}
		// The hex slot is cleared using the current type's field, before unitType is reset below,
		// so the correct slot is emptied. steps, mp and ap are reset from the original type.
		if (IsDeployed(gameState))
		{
			State(gameState).hex.SetState(gameState).entrenchment = 0;
			State(gameState).hex.SetState(gameState).units[State(gameState).unitType.field] = null;
			GameLOS.VisibilityDecreaseArea(State(gameState).hex, this, alliance, gameState);
			GameRadarLOS.VisibilityDecreaseArea(State(gameState).hex, this, alliance, gameState);
			SetState(gameState).steps = State(gameState).originalType.stats.GetSteps(this, gameState);
			SetState(gameState).mp = State(gameState).originalType.stats.mp;
			SetState(gameState).ap = State(gameState).originalType.stats.ap;
		}
		if (State(gameState).team != null)
		{
			State(gameState).team.RemoveUnit(this, gameState);
		}
		SetState(gameState).unitType = State(gameState).originalType;
		// Status becomes Dead only after this check, so IsDeployed here still means the unit was
		// on the map.
		if (IsDeployed(gameState))
		{
			SetState(gameState).SetPrevHex(State(gameState).hex, gameState);
		}
		SetState(gameState).status = Status.Dead;
		SetState(gameState).turnDied = App.game.scenario.State(gameState).turn;
		SetState(gameState).alliancePhaseKilledIn = App.game.scenario.State(gameState).currentAlliance.id;
	}

	/// <summary>
	/// Switches to the entry stored under the none switch type, read through the state field rather
	/// than gameState.
	/// </summary>
	public void Switch(GameState gameState)
	{
		SwitchTo(state.unitType.switchTypes[AbilitySwitch.types.none].unitType, gameState);
	}

	public void SwitchTo(UnitType newType, GameState gameState)
	{
		SwitchTo(newType, gameState, dontUpdateVisuals: false);
	}

	public void SwitchTo(UnitType newType, GameState gameState, bool dontUpdateVisuals)
	{
		// If the new type uses the other field, the unit moves between the hex's two slots.
		// Otherwise the slot stays the same.
		if (IsDeployed(gameState) && newType.field != State(gameState).unitType.field)
		{
			State(gameState).hex.SetState(gameState).units[State(gameState).unitType.field] = null;
			State(gameState).hex.SetState(gameState).units[newType.field] = this;
		}
		SetState(gameState).unitType = newType;
		if (!gameState.IsSimulated() && !dontUpdateVisuals && IsDeployed(gameState))
		{
			visuals.UpdateUnitType();
		}
	}

	/// <summary>
	/// Detaches every cargo unit and empties the list. The cargo units also exit, but only when
	/// this unit's status is already Exited.
	/// </summary>
	public void UnloadCargo(GameState gameState)
	{
		for (int i = 0; i < State(gameState).cargo.Count; i++)
		{
			State(gameState).cargo[i].SetState(gameState).carriedBy = null;
			if (IsExited(gameState))
			{
				State(gameState).cargo[i].Exit(gameState);
			}
		}
		State(gameState).cargo.Clear();
	}

	public bool HasTransport(GameState gameState)
	{
		if (State(gameState).transportOrganic != null)
		{
			return true;
		}
		return false;
	}

	public void AssignTransport(UnitType transport, GameState gameState)
	{
		SetState(gameState).transportOrganic = transport;
	}

	/// <summary>
	/// Does nothing without an organic transport. Otherwise it switches to the transport or the
	/// original type and records the mode.
	/// </summary>
	public void ApplyTransport(bool apply, GameState gameState)
	{
		if (State(gameState).transportOrganic != null)
		{
			if (apply)
			{
				SwitchTo(State(gameState).transportOrganic, gameState);
			}
			else
			{
				SwitchTo(State(gameState).originalType, gameState);
			}
			SetState(gameState).transportMode = apply;
		}
	}

	public void ApplyStrengthDifficultyMod(GameState gameState)
	{
		// Applies only to AI-controlled alliances, and only when the scenario flag is set or they
		// face a human. The result is truncated by the int cast: for example, a factor of 0.85
		// turns 99 into 84.
		if (faction.alliance.control == AllianceControl.type.ai && (App.game.scenario.allAIGetStrengthDifficultyMod || faction.alliance.HasHumanOpponent()))
		{
			SetState(gameState).strength = (int)((float)State(gameState).strength * App.unitStrengthMaxFactor[App.game.difficulty]);
		}
	}

	public int GetVisualStrength(GameState gameState)
	{
		// A ceiling divide by 10: strength 1–10 shows 1, 11 shows 2, 95 shows 10, and 0 shows 0.
		return (State(gameState).strength + 9) / 10;
	}

	public void SetLastActionPhase(GameState gameState)
	{
		// The phase is encoded as turn * 1000 + phase position. For example, turn 5 at position 2
		// stores 5002.
		SetState(gameState).lastAction = App.game.scenario.State(gameState).turn * 1000 + App.game.scenario.State(gameState).currentAlliance.GetPositionInPhaseOrder(App.game.scenario);
	}

	public bool WasIdle(GameState gameState)
	{
		// True when the last action came before this alliance's phase one turn ago. For example,
		// in turn 5 at position 2 the threshold is 4002, so a lastAction of 4001 counts as idle.
		if (State(gameState).lastAction < (App.game.scenario.State(gameState).turn - 1) * 1000 + faction.alliance.GetPositionInPhaseOrder(App.game.scenario))
		{
			return true;
		}
		return false;
	}

	public bool WillBeIdle(GameState gameState)
	{
		// Outside the unit's own phase, it uses the previous turn at the current alliance's
		// position. During its own phase, it uses the current turn, so any action earlier in this
		// phase counts as idle.
		if (App.game.scenario.State(gameState).currentAlliance.id != faction.alliance.id)
		{
			if (State(gameState).lastAction < (App.game.scenario.State(gameState).turn - 1) * 1000 + App.game.scenario.State(gameState).currentAlliance.GetPositionInPhaseOrder(App.game.scenario))
			{
				return true;
			}
		}
		else if (State(gameState).lastAction < App.game.scenario.State(gameState).turn * 1000 + App.game.scenario.State(gameState).currentAlliance.GetPositionInPhaseOrder(App.game.scenario))
		{
			return true;
		}
		return false;
	}

	public int GetCommandCost(GameState gameState)
	{
		UnitType unitType = State(gameState).unitType;
		// While the unit rides a non-original transport class, the original type's cost is used.
		// The cost is supply indexed by the type's own category id, plus the organic transport's
		// supply in its own category.
		if (unitType.uClass.transport && unitType.id != State(gameState).originalType.id)
		{
			unitType = State(gameState).originalType;
		}
		int num = unitType.stats.supply[unitType.category.id];
		if (State(gameState).transportOrganic != null)
		{
			num += State(gameState).transportOrganic.stats.supply[State(gameState).transportOrganic.category.id];
		}
		return num;
	}

	public int GetNavalSupply(GameState gameState)
	{
		return State(gameState).unitType.stats.supply[1];
	}

	public int GetAirSupply(GameState gameState)
	{
		return State(gameState).unitType.stats.supply[2];
	}

	public int GetSupplyProduction(GameState gameState)
	{
		// The production category comes from the actual game state's unit type, while the value is
		// computed for the given gameState.
		return GetSupplyProduction(State(App.game.actualGameState).unitType.stats.productionCategory, gameState);
	}

	public int GetSupplyProduction(App.categories categoryEnum, GameState gameState)
	{
		return GetSupplyProduction(App.GetUnitCategoryById((int)categoryEnum), gameState);
	}

	public int GetSupplyProduction(UnitCategory category, GameState gameState)
	{
		// Returns 0 unless productionValue is positive and its category matches. The
		// specialisation bonuses use integer maths: 10 * 3 / 2 gives 15, and the other adds 8. The
		// result is then scaled by capped strength against the alliance maximum, or against 100,
		// and rounded up. For example, 15 at strength 50 out of 100 gives ceil(7.5) = 8.
		if (State(gameState).unitType.stats.productionValue > 0 && State(gameState).unitType.stats.productionCategory.id == category.id)
		{
			int num = State(gameState).unitType.stats.productionValue;
			if (App.mode != App.modes.editor && (State(gameState).unitType.uClass.id == 12 || State(gameState).unitType.uClass.id == 14) && GameSpecialisations.hasTokyoExpress[faction.index])
			{
				num = num * 3 / 2;
			}
			if (App.mode != App.modes.editor && State(gameState).unitType.id == 229 && GameSpecialisations.hasLibertyShips[faction.index])
			{
				num += 8;
			}
			if (faction.alliance.GetMaxUnitStrength() < 100)
			{
				num = Mathf.CeilToInt((float)(num * GetStrengthCapped(gameState)) / (float)faction.alliance.GetMaxUnitStrength());
			}
			else
			{
				num = Mathf.CeilToInt((float)num * (float)GetStrengthCapped(gameState) / 100f);
			}
			return num;
		}
		return 0;
	}

	public bool IsHostileToAlliance(Alliance alliance)
	{
		return faction.alliance.IsHostileToAlliance(alliance);
	}

	public bool IsAlliedToAlliance(Alliance alliance)
	{
		return faction.alliance.IsAlliedToAlliance(alliance);
	}

	public float GetStrengthMod(GameState gameState)
	{
		// Strength is capped at 100, so over-strength never pushes a modifier above 1.
		return (float)Mathf.Min(100, State(gameState).strength) / 100f;
	}

	public float GetEfficiencyMod(GameState gameState)
	{
		return (float)State(gameState).efficiency / 100f;
	}

	public float GetStrengthEfficiencyMod(GameState gameState)
	{
		// For example, strength 120 and efficiency 50 gives 100 * 50 / 10000 = 0.5.
		return (float)(Mathf.Min(100, State(gameState).strength) * State(gameState).efficiency) / 10000f;
	}

	public int GetStrengthCapped(GameState gameState)
	{
		return Mathf.Min(100, State(gameState).strength);
	}

	/// <summary>
	/// Only field-0 types without noCapture can capture hexes.
	/// </summary>
	public bool CanCaptureHexes(GameState gameState)
	{
		if (State(gameState).unitType.noCapture)
		{
			return false;
		}
		if (State(gameState).unitType.field != 0)
		{
			return false;
		}
		return true;
	}

	public IReadOnlyUnitState State(GameState gameState)
	{
		return gameState.GetUnitState(this);
	}

	public IWritableUnitState SetState(GameState gameState)
	{
		return gameState.SetUnitState(this);
	}

	/// <summary>
	/// Casts to the concrete UnitState. This throws InvalidCastException if the GameState returns a
	/// different implementation.
	/// </summary>
	public UnitState AccessState(GameState gameState)
	{
		return (UnitState)gameState.GetUnitState(this);
	}

	public int GetDistanceToEnemy(GameState gameState)
	{
		return GetDistanceToEnemy(gameState, State(gameState).hex);
	}

	public int GetDistanceToEnemy(GameState gameState, App.categories category)
	{
		return GetDistanceToEnemy(gameState, ignoreFoW: true, category);
	}

	public int GetDistanceToEnemy(GameState gameState, bool ignoreFoW, App.categories category)
	{
		return GetDistanceToEnemy(gameState, State(gameState).hex, ignoreFoW, 1, filterOnCategory: true, category);
	}

	/// <summary>
	/// The short overloads default to ignoring fog of war with a threshold of 1. Category filtering
	/// is on only in the category overloads, and land is passed unused when filtering is off.
	/// </summary>
	public int GetDistanceToEnemy(GameState gameState, Hex hex)
	{
		return GetDistanceToEnemy(gameState, hex, ignoreFow: true, 1);
	}

	public int GetDistanceToEnemy(GameState gameState, bool ignoreFow, int returnAtOrBelowThreshold)
	{
		return GetDistanceToEnemy(gameState, State(gameState).hex, ignoreFow, returnAtOrBelowThreshold);
	}

	public int GetDistanceToEnemy(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold)
	{
		return GetDistanceToEnemy(gameState, hex, ignoreFow, returnAtOrBelowThreshold, filterOnCategory: false, App.categories.land);
	}

	public int GetDistanceToEnemy(GameState gameState, Hex hex, bool ignoreFow, int returnAtOrBelowThreshold, bool filterOnCategory, App.categories category)
	{
		return DistanceHelper.GetDistanceToEnemy(gameState, hex, ignoreFow, returnAtOrBelowThreshold, filterOnCategory, category, alliance);
	}

	public UnitClass GetNonTransportClass(GameState gameState)
	{
		UnitType unitType = State(gameState).unitType;
		if (unitType.transportNaval || unitType.uClass.transport)
		{
			return State(gameState).originalType.uClass;
		}
		return unitType.uClass;
	}

	public UnitType GetNonTransportType(GameState gameState)
	{
		UnitType unitType = State(gameState).unitType;
		if (unitType.transportNaval || unitType.uClass.transport)
		{
			return State(gameState).originalType;
		}
		return unitType;
	}

	/// <summary>
	/// The roommate sits in the other of the two field slots (1 - field). This requires a deployed
	/// unit, since hex is null otherwise.
	/// </summary>
	public Unit GetRoommate(GameState gameState)
	{
		return State(gameState).hex.State(gameState).units[1 - State(gameState).unitType.field];
	}

	/// <summary>
	/// Reads the unit type from the state field; once dead, it uses the type captured by Die.
	/// </summary>
	public UnitType GetAliveUnitType()
	{
		if (IsAlive())
		{
			return state.unitType;
		}
		return unitTypeOnDeath;
	}

	public bool IsAlive()
	{
		return IsAlive(App.game.actualGameState);
	}

	public bool IsAlive(GameState gameState)
	{
		// Relies on the Status enum order: every status before Dead counts as alive.
		if (State(gameState).status < Status.Dead)
		{
			return true;
		}
		return false;
	}

	public bool IsDead()
	{
		return IsDead(App.game.actualGameState);
	}

	public bool IsDead(GameState gameState)
	{
		if (State(gameState).status == Status.Dead || State(gameState).status == Status.History)
		{
			return true;
		}
		return false;
	}

	public bool IsDeployed()
	{
		return IsDeployed(App.game.actualGameState);
	}

	public bool IsDeployed(GameState gameState)
	{
		if (State(gameState).status == Status.Deployed)
		{
			return true;
		}
		return false;
	}

	public bool IsReserve()
	{
		return IsReserve(App.game.actualGameState);
	}

	public bool IsReserve(GameState gameState)
	{
		// Purchased units count as reserve as well.
		if (State(gameState).status == Status.Reserve || State(gameState).status == Status.Purchased)
		{
			return true;
		}
		return false;
	}

	public bool IsExited()
	{
		return IsExited(App.game.actualGameState);
	}

	public bool IsExited(GameState gameState)
	{
		if (State(gameState).status == Status.Exited)
		{
			return true;
		}
		return false;
	}

	public bool IsPurchased()
	{
		return IsPurchased(App.game.actualGameState);
	}

	public bool IsPurchased(GameState gameState)
	{
		if (State(gameState).status == Status.Purchased)
		{
			return true;
		}
		return false;
	}

	public bool IsHistory()
	{
		return IsHistory(App.game.actualGameState);
	}

	public bool IsHistory(GameState gameState)
	{
		if (State(gameState).status == Status.History)
		{
			return true;
		}
		return false;
	}

	public bool IsImported()
	{
		return IsImported(App.game.actualGameState);
	}

	public bool IsImported(GameState gameState)
	{
		if (State(gameState).status == Status.Imported)
		{
			return true;
		}
		return false;
	}

	public bool IsFreshPurchase()
	{
		return IsFreshPurchase(App.game.actualGameState);
	}

	public bool IsFreshPurchase(GameState gameState)
	{
		// Combines the per-state newPurchase flag with the freshImport flag, which is shared by
		// every GameState.
		if (State(gameState).newPurchase || freshImport)
		{
			return true;
		}
		return false;
	}
}
