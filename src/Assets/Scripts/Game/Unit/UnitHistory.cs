/*
 * Keeps a unit's service record: a custom or localised name, history entries, medals, per-class
 * damage and kill tallies, and the unit that destroyed it. RegisterDamageBy is the combat entry
 * point; it updates both this unit and the shooter, feeds alliance statistics and achievements,
 * and on death records the killer and adds history entries. Clone copies the record onto another
 * unit, optionally leaving out the combat stats.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitHistory
{
	Unit unit;
	public string customName = GeneralUI.emptyString;
	public List<List<string>> history = new List<List<string>>();
	public List<int> medals = new List<int>();

	/// <summary>
	/// Indexed by unit class id and sized to App.unitClasses.Count in the constructor.
	/// </summary>
	public int[] damage;
	public int[] kills;
	public int casualties;
	public int battles;
	public Unit murderer;
	public UnitType murdererType;

	public int latestKills;
	public int latestCasualties;

	public int deathCount;
	public UnitHistory(Unit unit)
	{
		this.unit = unit;
		kills = new int[App.unitClasses.Count];
		damage = new int[App.unitClasses.Count];
		for(int i=0;i<App.unitClasses.Count;i++)
		{
			kills[i] = 0;
			damage[i] = 0;
		}
	}
	public string GetName(){return GetName(false);}
	public string GetName(bool original)
	{
		// A custom name wins; with original set, a transport whose current type differs from its
		// original type reports the original type's localised name.
		if(customName != GeneralUI.emptyString)
			return (customName);
		else{
			if(original && unit.state.unitType.uClass.transport && unit.state.unitType.id != unit.state.originalType.id)
				return Localisation.GetLocalText("unit_" + unit.state.originalType.id);
			else
				return Localisation.GetLocalText("unit_" + unit.state.unitType.id);
		}
	}
	public string GetOriginalName(){return GetName(true);}	
	/// <summary>
	/// Entries hold a scenario text key at index 2, which is replaced in place by localised text;
	/// an empty key becomes the campaign planning label. The caller's list itself is stored.
	/// </summary>
	public void AddHistory(List<string> thing)
	{
		if(thing[2] == GeneralUI.emptyString)
			thing[2] = Localisation.GetLocalText("campaign_planning");
		else
			thing[2] = Localisation.GetLocalScenarioText(thing[2]);

		history.Add(thing);

	}
	public void RegisterDamageBy(Unit shooter, int damage)
	{
		// Non-positive damage and damage to a unit that already has a killer are ignored, so each
		// death is counted once.
		if(damage <= 0 || unit.history.murderer != null)
			return;

		unit.history.casualties += damage;
		// The shooter's tally is indexed by the victim's class id.
		shooter.history.damage[unit.state.unitType.uClass.id] += damage;
		unit.faction.alliance.stats.AddDamageTaken(damage);
		shooter.faction.alliance.stats.AddDamageDone(damage);
		AchievementsSystem.CheckPurpleHearth(unit);

		if(unit.IsDead())
		{
			unit.history.deathCount++;
			unit.history.murderer = shooter;
			unit.history.murdererType = shooter.state.unitType;
			unit.faction.alliance.stats.AddCasualties(1);
			shooter.faction.alliance.stats.AddKills(1);
			shooter.history.kills[unit.state.unitType.uClass.id]++;
			unit.history.AddHistory(new List<string>{"destroyed", shooter.history.GetName(), Localisation.GetLocalScenarioText("scenario_name"), App.game.scenario.state.date.ToString()});
			AchievementsSystem.CheckKillCount(shooter);
			AchievementsSystem.CheckCoreCount(shooter.faction.alliance);
			// Only victims of class id 10 also add a kill entry to the shooter's history.
			if(unit.state.unitType.uClass.id == 10)
				shooter.history.AddHistory(new List<string>{"kill", unit.history.GetName(), Localisation.GetLocalScenarioText("scenario_name"), App.game.scenario.state.date.ToString()});
		}
	}
	/// <summary>
	/// History entries are copied list by list, so editing one unit's entries leaves the other's
	/// alone. With igoreStats true the new record keeps the zeroed damage and kill arrays and the
	/// zero casualties and battles from its constructor, while killer, latest counts and death
	/// count are copied either way.
	/// </summary>
	public UnitHistory Clone(Unit newUnit, bool igoreStats)
	{
		UnitHistory newUnitHist = new UnitHistory(newUnit);
		newUnitHist.customName = this.customName;

		for(int i=0;i<history.Count;i++){
			List<string> hist = new List<string>();
			for(int j=0;j<history[i].Count;j++)hist.Add(history[i][j]);
			newUnitHist.history.Add(hist);
		}
		for(int i=0;i<medals.Count;i++)
			newUnitHist.medals.Add(medals[i]);

		if(igoreStats == false){
			newUnitHist.damage = new int[this.damage.Length];
			for(int i=0;i<this.damage.Length;i++)
				newUnitHist.damage[i] = this.damage[i];
			newUnitHist.kills = new int[this.kills.Length];
			for(int i=0;i<this.kills.Length;i++)
				newUnitHist.kills[i] = this.kills[i];
			newUnitHist.casualties = this.casualties;
			newUnitHist.battles = this.battles;
		}

		newUnitHist.murderer = this.murderer;
		newUnitHist.murdererType = this.murdererType;

		newUnitHist.latestKills = this.latestKills;
		newUnitHist.latestCasualties = this.latestCasualties;

		newUnitHist.deathCount = this.deathCount;

		return newUnitHist;
	}

	public int GetTotalKills()
	{
		int total = 0;
		for(int i=0;i<kills.Length;i++)
			total += kills[i];
		return total;
	}
	public int GetTotalDamage()
	{
		int total = 0;
		for(int i=0;i<damage.Length;i++)
			total += damage[i];
		return total;
	}
}
