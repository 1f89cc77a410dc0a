using UnityEngine;
using System.Collections.Generic;

public class Trigger
{
	public enum events
	{
		any,
		turn,
		combat,
		capture,
		move,
		init,
		build,
		dialog
	}

	public int id;
	public TriggerFolder folder;
	public string name;
	public bool executed = false;
	public bool active = true;
	public int frequency = 1;

	public List<TriggerCondition> conditions = new List<TriggerCondition>();
	public List<TriggerEffect> effects = new List<TriggerEffect>();
	public int triggerEvent = 0; // based on events, can be any or specific

	public bool checkd = false; // utility boolean to prevent endless loops

	public Trigger()
	{
	}

	public Trigger(int id)
	{
		this.id = id;
	}

	public Trigger(int id, TriggerFolder folder)
	{
		this.id = id;
		this.folder = folder;
	}

	public void RemoveCondition(TriggerCondition condition)
	{
		this.conditions.Remove(condition);
	}

	public TriggerCondition AddCondition(TriggerCondition condition)
	{
		this.conditions.Add(condition);
		return condition;
	}

	public TriggerCondition AddCondition(int type)
	{
		TriggerCondition condition = null;
		switch (type)
		{
			case 0: // TC_CheckTurn
				List<int> ints = new List<int>();
				ints.Add(1); // default turn
				ints.Add(0); // 0 = turns, 1 = turnends, 2 = scenarioturn
				ints.Add(0); // 0 = >=
				condition = new TC_CheckTurn(ints);
				break;
			case 1: // TC_KillsCasualties
				ints = new List<int>();
				ints.Add(-9999);
				ints.Add(-1); // factiontype
				ints.Add(2); // default type = 2
				ints.Add(-1); // unit
				ints.Add(-1); // includecount
				ints.Add(3); // limit
				ints.Add(-1); // team
				ints.Add(0); // alliance
				ints.Add(0); // faction
				ints.Add(0); // auto destroyed
				ints.Add(0); // include aicontrol
				condition = new TC_KillsCasualties(ints);
				break;
			case 2: // TC_HexOwnership
				ints = new List<int>();
				ints.Add(-1); // hex
				ints.Add(-1); // alliance
				ints.Add(2); // >=
				ints.Add(-1); // team
				ints.Add(1); // count
				condition = new TC_HexOwnership(ints);
				break;
			case 3: // TC_HexVisibility
				ints = new List<int>();
				ints.Add(-1); // hex
				ints.Add(-1); // alliance
				ints.Add(2); // >=
				ints.Add(-1); // team
				ints.Add(-1); // count
				condition = new TC_HexVisibility(ints);
				break;
			case 4: // TC_CampaignVariable
				ints = new List<int>();
				ints.Add(0); // type
				ints.Add(0); // operand
				List<int> intsVar = ints;
				List<string> strings = new List<string>();
				strings.Add("name");
				condition = new TC_CampaignVariable(intsVar, strings);
				break;
			case 5: // TC_UnitCount
				ints = new List<int>();
				ints.Add(-9999); // unit
				ints.Add(-1); // faction type
				ints.Add(2); // >=
				ints.Add(-1); // team
				ints.Add(0); // alliance
				ints.Add(0); // faction
				ints.Add(-1); // unitclass
				ints.Add(0); // unitCategory
				ints.Add(0); // hasCargo
				ints.Add(0); // validTransport
				condition = new TC_UnitCount(ints);
				break;
			case 6: // TC_VPCount
				ints = new List<int>();
				ints.Add(-1); // team
				ints.Add(2); // >=
				ints.Add(-1); // alliance
				ints.Add(0); // count
				ints.Add(0); // total owned
				condition = new TC_VPCount(ints);
				break;
			case 7: // TC_UnitsNearHex
				ints = new List<int>();
				ints.Add(-9999); // unit
				ints.Add(-1); // faction type
				ints.Add(2); // >=
				ints.Add(-1); // team
				ints.Add(0); // alliance
				ints.Add(0); // faction
				ints.Add(-1); // hex
				ints.Add(0); // range
				ints.Add(-1); // unitclass
				ints.Add(-1); // ALLY
				ints.Add(0); // hasCargo count
				condition = new TC_UnitsNearHex(ints);
				break;
			case 8: // TC_Difficulty
				ints = new List<int>();
				ints.Add(0);
				ints.Add(2);
				condition = new TC_Difficulty(ints);
				break;
			case 9: // TC_UnitVisibility
				ints = new List<int>();
				ints.Add(-9999); // unit
				ints.Add(-1); // faction type
				ints.Add(-1); // ALLY ENEMY
				ints.Add(3); // IS FIRST TURN
				ints.Add(-1); // team
				ints.Add(-1); // alliance
				ints.Add(0); // faction
				ints.Add(-1); // hex owner
				ints.Add(-1); // alliance
				ints.Add(2); // >=
				ints.Add(-1); // team
				ints.Add(-1); // count
				ints.Add(0); // hex owner faction
				condition = new TC_UnitVisibility(ints);
				break;
			case 10: // TC_Date
				ints = new List<int>();
				ints.Add(19410101); // default date
				ints.Add(0); // 0 = >=
				condition = new TC_Date(ints);
				break;
			case 11: // TC_TriggerCounter
				ints = new List<int>();
				ints.Add(0); // count
				ints.Add(1); // 1 = >=
				condition = new TC_TriggerCounter(ints);
				break;
			case 12: // TC_Commander
				ints = new List<int>();
				ints.Add(-1);
				ints.Add(0);
				ints.Add(0);
				ints.Add(0);
				condition = new TC_Commander(ints);
				break;
			case 13: // TC_ScenarioVariable
				ints = new List<int>();
				ints.Add(0); // type
				ints.Add(0); // operand
				List<int> intsSc = ints;
				strings = new List<string>();
				strings.Add("name");
				condition = new TC_ScenarioVariable(intsSc, strings);
				break;
			case 14: // TC_UnitRemoved
				ints = new List<int>();
				ints.Add(-1); // unit
				ints.Add(0); // 0 = In Play, 1 = In Reserve 
				condition = new TC_UnitRemoved(ints);
				break;
			case 15: // TC_DamageDone
				ints = new List<int>();
				ints.Add(-1); // unit
				ints.Add(-1); // faction type
				ints.Add(2); // >=
				ints.Add(-1); // team
				ints.Add(0); // attacker side (0 = dont care, 1 = attacker, 2 = defender)
				ints.Add(0); // alliance
				ints.Add(0); // faction
				ints.Add(0); // damage dealt / received
				condition = new TC_DamageDone(ints);
				break;
			case 16: // TC_UnitSupply
				ints = new List<int>();
				ints.Add(-1); // unit
				ints.Add(0); // supply type
				ints.Add(0); // operand
				ints.Add(0); // value
				condition = new TC_UnitSupply(ints);
				break;
			case 17: // TC_LastKill
				ints = new List<int>();
				ints.Add(-1); // unit
				ints.Add(-1); // faction type
				ints.Add(-1); // team
				ints.Add(-1); // alliance
				ints.Add(0); // faction
				ints.Add(-1); // streak count
				ints.Add(-1); // t/f for Streak
				ints.Add(-1); // t/f for destroyed
				condition = new TC_LastKill(ints);
				break;
			case 18: // TC_BridgeStatus
				ints = new List<int>();
				ints.Add(-1); // hex
				ints.Add(2); // >=
				ints.Add(0); // customhex
				condition = new TC_BridgeStatus(ints);
				break;
			case 19: // TC_UnitStrength
				ints = new List<int>();
				ints.Add(-1); // unit
				ints.Add(-1); // faction type
				ints.Add(2); // >=
				ints.Add(-1); // team
				ints.Add(-1); // alliance
				ints.Add(0); // faction
				ints.Add(0); // hp value
				ints.Add(0); // 0 = dont include "dead" units (0 attack)
				ints.Add(0); // strength value
				condition = new TC_UnitStrength(ints);
				break;
			case 20: // TC_TriggerStatus
				ints = new List<int>();
				ints.Add(-1); // trigger
				ints.Add(1); // true / false
				ints.Add(1); // including ai turn
				ints.Add(-1); // customtriggerspec
				condition = new TC_TriggerStatus(ints);
				break;
			case 21: // TC_SupplyConnection
				ints = new List<int>();
				ints.Add(-1); // unit
				ints.Add(-1); // hex
				ints.Add(1); // true / false
				condition = new TC_SupplyConnection(ints);
				break;
			case 22: // TC_ObjectiveStatus
				ints = new List<int>();
				ints.Add(2);
				ints.Add(0);
				ints.Add(0);
				ints.Add(1); // including ai turn
				condition = new TC_ObjectiveStatus(ints);
				break;
			case 23: // TC_HexSupply
				ints = new List<int>();
				ints.Add(-1); // hex
				ints.Add(0); // supply type
				ints.Add(0); // operand
				ints.Add(0); // value
				ints.Add(1); // count different supply
				condition = new TC_HexSupply(ints);
				break;
			case 24: // TC_SpecialisationCheck
				ints = new List<int>();
				ints.Add(App.specialisationTypes[0].id); // spec category
				ints.Add(-1); // spec type
				ints.Add(2); // >=
				ints.Add(-1); // team
				ints.Add(1); // count
				condition = new TC_SpecialisationCheck(ints);
				break;
		}
		this.conditions.Add(condition);
		return condition;
	}


	public void RemoveEffect(TriggerEffect effect)
	{
		this.effects.Remove(effect);
	}

	public TriggerEffect AddEffect(TriggerEffect effect)
	{
		this.effects.Add(effect);
		return effect;
	}

	public TriggerEffect AddEffect(int type)
	{
		return AddEffect(TriggerEffect.GetNextId(), type);
	}

	public TriggerEffect AddEffect(int effectId, int type)
	{
		TriggerEffect effect = null;
		switch (type)
		{
			case 0: // TE_EventPopup
				List<int> ints = new List<int>();
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				List<string> strings = new List<string>();
				strings.Add("special");
				strings.Add(string.Empty);
				strings.Add("event_trigger_" + id.ToString() + "_" + effectId.ToString());
				effect = new TE_EventPopup(effectId, ints, strings);
				break;
			case 1: // TE_SpawnUnit
				// Find "No Mans Land" type
				FactionType nomlType = App.noMansLand;
				int nomlId = -1;
				foreach (UnitType unitType in App.unitTypes)
				{
					foreach (FactionType factionType in unitType.factionTypes)
					{
						if (factionType.id == nomlType.id)
						{
							nomlId = unitType.id;
							break;
						}
					}
					if (nomlId != -1)
						break;
				}
				ints = new List<int>();
				ints.Add(App.game.scenario.GetFactionByType(App.noMansLand).id);
				ints.Add(nomlId);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(0);
				ints.Add(10);
				ints.Add(0);
				ints.Add(-1);
				ints.Add(100);
				ints.Add(0);
				effect = new TE_SpawnUnit(effectId, ints);
				break;
			case 2: // TE_FocusCamera
				ints = new List<int>();
				ints.Add(-1);
				ints.Add(0);
				effect = new TE_FocusCamera(effectId, ints);
				break;
			case 3: // TE_RevealArea
				ints = new List<int>();
				ints.Add(-1);
				ints.Add(0);
				ints.Add(2);
				ints.Add(0);
				ints.Add(-1);
				effect = new TE_RevealArea(effectId, ints);
				break;
			case 4: // TE_DeployUnit
				ints = new List<int>();
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(0);
				effect = new TE_DeployUnit(effectId, ints);
				break;
			case 5: // TE_TriggerState
				ints = new List<int>();
				ints.Add(0);
				ints.Add(0);
				effect = new TE_TriggerState(effectId, ints);
				break;
			case 6: // TE_AITeamSetup
				ints = new List<int>();
				ints.Add(0); // team
				ints.Add(1); // action
				ints.Add(-1); // customhex
				ints.Add(-1); // customhex2
				ints.Add(-1); // customunit
				ints.Add(-1); // customunit2
				ints.Add(-1); // attitude
				ints.Add(-1); // role
				ints.Add(-1); // target
				ints.Add(-1); // attitude multiplier
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				effect = new TE_AITeamSetup(effectId, ints);
				break;
			case 7: // TE_AddResources
				ints = new List<int>();
				ints.Add(-9999);
				ints.Add(0);
				ints.Add(0);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(0);
				effect = new TE_AddResources(effectId, ints);
				break;
			case 8: // TE_CampaignVariable
				ints = new List<int>();
				ints.Add(0); // type
				ints.Add(0); // operand
				List<int> intsVar = ints;
				strings = new List<string>();
				strings.Add("name");
				effect = new TE_CampaignVariable(effectId, intsVar, strings);
				break;
			case 9: // TE_ObjectiveStatus
				ints = new List<int>();
				ints.Add(2);
				ints.Add(0);
				ints.Add(0);
				ints.Add(1);
				effect = new TE_ObjectiveStatus(effectId, ints);
				break;
			case 10: // TE_Commander
				ints = new List<int>();
				ints.Add(0); // factionID
				ints.Add(-1); // commanderID
				ints.Add(App.game.scenario.factions[0].id); // customFaction
				effect = new TE_Commander(effectId, ints);
				break;
			case 11: // TE_RemoveUnits
				ints = new List<int>();
				ints.Add(-9999); // unit
				ints.Add(-1); // faction type
				ints.Add(0); // to reserve
				ints.Add(-1); // hex owner
				ints.Add(0); // alliance
				ints.Add(-1); // hex owner faction
				ints.Add(2); // >=
				ints.Add(-1); // team
				ints.Add(0); // count
				ints.Add(0); // hex owner faction
				effect = new TE_RemoveUnits(effectId, ints);
				break;
			case 12: // TE_CommandPoints
				ints = new List<int>();
				ints.Add(0); // team
				ints.Add(0); // +/-
				ints.Add(0); // points
				effect = new TE_CommandPoints(effectId, ints);
				break;
			case 13: // TE_Weather
				ints = new List<int>();
				ints.Add(1); // default weatherIcon = 1
				effect = new TE_Weather(effectId, ints);
				break;
			case 14: // TE_AITeamCombine
				ints = new List<int>();
				ints.Add(0); // receiving team
				ints.Add(1); // giving team
				effect = new TE_AITeamsCombine(effectId, ints);
				break;
			case 15: // TE_ScenarioVariable
				ints = new List<int>();
				ints.Add(0); // type
				ints.Add(0); // operand
				List<int> intsSc = ints;
				strings = new List<string>();
				strings.Add("name");
				effect = new TE_ScenarioVariable(effectId, intsSc, strings);
				break;
			case 16: // TE_UnitStatus
				ints = new List<int>();
				ints.Add(-1); // unit
				ints.Add(-1); // ready
				ints.Add(-1); // usedaction
				ints.Add(-1); // out of supply
				ints.Add(-1); // entrenched
				ints.Add(-1); // has actions
				ints.Add(-1); // has attacked
				ints.Add(0); // supply level
				ints.Add(-1); // isAlive
				ints.Add(-1); // strength condition
				ints.Add(-1); // strength uses hitpoints
				ints.Add(0); // multiply strength
				ints.Add(0); // strength value
				effect = new TE_UnitStatus(effectId, ints);
				break;
			case 17: // TE_RandomTrigger
				ints = new List<int>();
				ints.Add(-1); // chained trigger id
				ints.Add(0); // percentage trigger chance
				ints.Add(1); // amount of random triggers
				ints.Add(0);
				effect = new TE_RandomTrigger(effectId, ints);
				break;
			case 18: // TE_UnitsReposition
				ints = new List<int>();
				ints.Add(-1); // hex
				ints.Add(-1); // distance
				ints.Add(-1); // target
				ints.Add(0); // unitSortType
				effect = new TE_UnitsReposition(effectId, ints);
				break;
			case 19: // TE_HexOwnership
				ints = new List<int>();
				ints.Add(-1); // hex
				ints.Add(0); // alliance
				ints.Add(0); // faction
				effect = new TE_HexOwnership(effectId, ints);
				break;
			case 20: // TE_DestroyBridge
				ints = new List<int>();
				ints.Add(-1); // hex
				ints.Add(0); // alliance
				ints.Add(0); // faction
				effect = new TE_DestroyBridge(effectId, ints);
				break;
			case 21: // TE_Income
				ints = new List<int>();
				ints.Add(0); // team
				ints.Add(0); // +/-
				ints.Add(0); // points
				effect = new TE_Income(effectId, ints);
				break;
			case 22: // TE_UnitAITeam
				ints = new List<int>();
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(0);
				ints.Add(0);
				effect = new TE_UnitAITeam(effectId, ints);
				break;
			case 23: // TE_FolderStatus
				ints = new List<int>();
				ints.Add(0); // folderdId
				ints.Add(1); // setting 0 = inactive, 1 = active
				effect = new TE_FolderStatus(effectId, ints);
				break;
			case 24: // TE_HexSupply
				ints = new List<int>();
				ints.Add(-1); // hex
				ints.Add(0); // use supply type
				ints.Add(0); // operand
				effect = new TE_HexSupply(effectId, ints);
				break;
			case 25: // TE_UnitTypeChange
				ints = new List<int>();
				ints.Add(-1); // unit
				ints.Add(0); // factiontype
				ints.Add(1);
				ints.Add(-1);
				ints.Add(0);
				ints.Add(0);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(0);
				effect = new TE_UnitTypeChange(effectId, ints);
				break;
			case 26: // TE_SpecialisationPoints
				ints = new List<int>();
				ints.Add(0); // team
				ints.Add(1); // +/-
				effect = new TE_SpecialisationPoints(effectId, ints);
				break;
			case 27: // TE_ObjectiveEnabling
				ints = new List<int>();
				ints.Add(2);
				ints.Add(0);
				ints.Add(0);
				ints.Add(1);
				effect = new TE_ObjectiveEnabling(effectId, ints);
				break;
			case 28: // TE_AITeamSplit
				ints = new List<int>();
				ints.Add(0); // team selector
				ints.Add(1); // split mode selector
				ints.Add(4); // amount split
				ints.Add(1); // specification selector
				effect = new TE_AITeamSplit(effectId, ints);
				break;
			case 29: // TE_DialogPopup
				ints = new List<int>();
				ints.Add(-1); // specification selector
				ints.Add(2); // >=
				ints.Add(-1); // faction selector
				ints.Add(-1);
				ints.Add(2); // unit count
				ints.Add(-1); // team selector
				ints.Add(-1); // alliance selector
				effect = new TE_DialogPopup(effectId, ints);
				break;
			case 30: // TE_UnitSkin
				ints = new List<int>();
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(0);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(-1);
				ints.Add(0);
				ints.Add(-1);
				ints.Add(1);
				ints.Add(0);
				List<int> intsUS = ints;
				strings = new List<string>();
				strings.Add(GeneralUI.emptyString);
				effect = new TE_UnitSkin(effectId, intsUS, strings);
				break;
			case 31: // TE_BranchSet
				strings = new List<string>();
				strings.Add(GeneralUI.emptyString);
				effect = new TE_BranchSet(effectId, strings);
				break;
		}
		this.effects.Add(effect);
		return effect;
	}

	public bool IsActiveHierarchy()
	{
		if (this.active)
		{
			TriggerFolder currentFolder = this.folder;
			while (currentFolder != null)
			{
				if (!currentFolder.active)
					return false;
				currentFolder = currentFolder.parent;
			}
			return true;
		}
		return false;
	}

	public bool ConditionsMet(events eventType, GameState gameState, bool preCheck)
	{
		if (!this.IsActiveHierarchy() || this.frequency == 0)
			return false;

		if (triggerEvent != (int)events.any && (int)eventType != triggerEvent)
			return false;

		foreach (TriggerCondition condition in this.conditions)
		{
			if (!condition.IsValid(this, gameState, preCheck))
				return false;
		}

		return true;
	}

	public void Execute(events eventType)
	{
		// Debug
		if (folder == null || folder.id == 0)
			Debug.Log("Executing trigger: " + this.name);
		else
			Debug.Log("Executing trigger: " + this.folder.name + "/" + this.name);

		// Alter frequency
		if (frequency != -1)
		{
			frequency--;
			if (frequency == 0)
				active = false;
		}

		foreach (TriggerEffect effect in this.effects)
		{
			if (effect.ignoreAITurn && App.game.scenario.state.currentAlliance.control == AllianceControl.type.ai && eventType != events.init && eventType != events.turn)
			{
				Debug.Log("WARNING: Trigger effect cannot execute during AI turn (" + effect.GetType().Name + ")");
				continue;
			}
			effect.Execute(this);
		}
	}

	public Trigger Clone()
	{
		// -- CREATE TRIGGER --
		Trigger newTrigger = TriggerSetup.CreateTrigger();

		if (!newTrigger.name.EndsWith("(" + Localisation.GetLocalText("clone") + ")"))
		newTrigger.name = this.name + " (" + Localisation.GetLocalText("clone") + ")";
		newTrigger.executed = this.executed;
		newTrigger.active = this.active;
		newTrigger.frequency = this.frequency;
		newTrigger.triggerEvent = this.triggerEvent;

		// Add the conditions
		for (int i = 0; i < this.conditions.Count; i++)
		{
			newTrigger.conditions.Add(this.conditions[i].Clone());
		}

		// Add the effects
		for (int i = 0; i < this.effects.Count; i++)
		{
			TriggerEffect newEffect = this.effects[i].Clone();
			newTrigger.effects.Add(newEffect);

			if (this.effects[i].type == 0) // TE_EventPopup
			{
				string title = Localisation.GetLocalScenarioText("event_trigger_" + this.id.ToString() + "_" + this.effects[i].id.ToString() + "_title");
				Localisation.SetScenarioText("event_trigger_" + newTrigger.id.ToString() + "_" + newEffect.id.ToString() + "_title", title);
				string text = Localisation.GetLocalScenarioText("event_trigger_" + this.id.ToString() + "_" + this.effects[i].id.ToString() + "_text");
				Localisation.SetScenarioText("event_trigger_" + newTrigger.id.ToString() + "_" + newEffect.id.ToString() + "_text", text);
			}
		}

		newTrigger.folder = this.folder;

		GameTriggers.AddToFolder(newTrigger, folder);

		return newTrigger;
	}

}
