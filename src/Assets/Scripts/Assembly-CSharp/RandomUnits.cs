/*
 * Places a set number of units of one type inside a terrain zone, then optionally adds garrison
 * triggers for each faction. All fields are set before Generate runs, and -1 in entrenchment or
 * rotation leaves that setting alone. Each unit's faction comes from the hex it lands on, and
 * trigger and effect ids come from the SkirmishMap's running counters.
 */
using System.Collections.Generic;

public class RandomUnits
{
	public UnitType unitType;
	public UnitType transportType;
	public int core = -1;
	public int count = 1;
	public int experience;
	public bool perPatch;
	public int entrenchment = -1;
	public int rotation = -1;
	public RandomTerrainZone zone;
	public bool visible;
	public bool positionCenter;
	public bool garrison;

	RandomMap rm;
	Scenario scenario;
	SkirmishMap skirmishMap;
	
	public RandomUnits(SkirmishMap skirmishMap)
	{
		this.skirmishMap = skirmishMap;
	}

	public void Generate()
	{
		scenario = skirmishMap.game.scenario;

		if(unitType != null && zone != null)
		{
			// With perPatch, each patch gets count units: count 2 over 3 patches gives 6 units
			// placed in patches 0,1,2,0,1,2. Otherwise all units share one randomly chosen patch.
			int unitCount = count * (perPatch ? zone.patches.Count : 1);
			RandomTerrainPatch zonePatch = zone.patches[UnityEngine.Random.Range(0, zone.patches.Count)];
			for(int i=0;i<unitCount;i++)
			{
				if(perPatch)
					zonePatch = zone.patches[i % zone.patches.Count];

				Hex hex = zonePatch.center;
				if(!positionCenter)
				{
					List<Hex> validHexes = new List<Hex>();
					foreach(Hex h in zonePatch.hexes)
					{
						if(h.state.units[unitType.field] == null)
							validHexes.Add(h);
					}
					
					// If no hex is free for this unit's field, the whole run stops and later units
					// are not placed.
					if(validHexes.Count == 0)
					{
						UnityEngine.Debug.Log("ERROR: Failed to find room for unit in patch (" + zonePatch.hexes.Count + " potential hexes)");
						return;
					}


					hex = validHexes[UnityEngine.Random.Range(0, validHexes.Count)];
				}

				Faction faction = hex.state.faction;

				Unit unit = skirmishMap.game.CreateUnit(-1, faction, unitType, transportType, hex, 0, 0, core, skirmishMap.game.actualGameState, false);
				if(unit != null)
				{
					if(entrenchment != -1)
						hex.state.entrenchment = entrenchment;

					unit.state.experience = experience;

					if(visible)
					{
						for(var j=2;j<skirmishMap.game.scenario.alliances.Count;j++)
							unit.state.visible[j] = true;
					}

					if(rotation != -1)
					{
						// A value of -2 picks a random facing; Random.Range(0, 5) yields 0 to 4,
						// which gives 0 to 240 degrees.
						if(rotation == -2)
							unit.visuals.models.SetToRotation(UnityEngine.Random.Range(0, 5) * 60);
						else
							unit.visuals.models.SetToRotation(rotation * 60);
					}

					CreateGarrisonTriggers(unit);
				}
			}
		}
	}

	void CreateGarrisonTriggers(Unit unit)
	{
		if(garrison)
		{
			TriggerFolder folder = new TriggerFolder(scenario.folders.Count, "Garrison: " + unitType.name);
			scenario.folders.Add(folder);
			if(zone != null)
				folder.name += " [" + zone.id + "]";

			foreach(Faction f in scenario.factions)
			{
				if(f.alliance.neutral)
					continue;
				
				if(f.factionType == App.noMansLand)
					continue;

				// Each eligible faction gets a trigger with a last-kill condition and a spawn
				// effect for this unit type at the unit's prevHex, both keyed to that faction's
				// id. Every id is taken from a counter that is then incremented, so the ids stay
				// distinct.
				Trigger t = new Trigger(skirmishMap.triggerId, scenario.folders[0]);
				skirmishMap.triggerId++;
				GameTriggers.AddToFolder(t, folder);
				t.name = "Kill by " + f.factionType.name + " (" + f.alliance.id + ")";
				t.triggerEvent = 2;
				t.frequency = -1;
				t.AddCondition (new TC_LastKill(new List<int> { -1, -1, f.id, -1, 0, -1, -1, f.id}));

				int effectId = skirmishMap.effectId;
				t.AddEffect (new TE_SpawnUnit(effectId,  new List<int>{f.id, unitType.id, -1, unit.state.prevHex.id, -1, -1, f.alliance.facing, 10, 0, -1, 100, experience}));
				skirmishMap.effectId++;
				t.AddEffect (new TE_TriggerState(skirmishMap.effectId, new List<int>{t.id, 0}));
				skirmishMap.effectId++;
			}
		}
	}
}
