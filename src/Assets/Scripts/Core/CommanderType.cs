/*
 * Holds a commander's fixed data and flattens its unit stats into a two-column string table for
 * the UI, with an id string in column 0 and the value in column 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CommanderType {
	public int id;
	public string name;
	public UnitCategory category;
	public List<FactionType> factionTypes = new List<FactionType>();
	
	public UnitStats stats;
	public int statsCount;
	public int range;
	public int entrenchment;
	
	public bool noAvatar;
	public bool noEditor;
	public bool generic;
	public bool noRetreat;
	public bool administrator;
	public bool precisionStrike;
	public bool camouflaged;
	public bool undetachable;
	
	public CommanderType() {
		stats = new UnitStats();
	}
	
	/// <summary>
	/// Rows go weapons, then defenses, then shock, assault and entrenchment when set. statsCount
	/// must cover every row written, or indexing throws, and any spare rows stay null. The local
	/// array shadows the stats field, so unit stats are read through this.stats. Defense ids come
	/// after the weapon ids: with 10 weapon types, defense id 2 becomes "12".
	/// </summary>
	public string[,] GetUIStats() {
		var stats = new string[statsCount, 2];

		int pos = 0;
		for(int i=0;i < this.stats.weapons.Count;i++) {
			var weapon = this.stats.weapons[i];
			stats[pos, 0] = weapon.weaponType.id.ToString();
			stats[pos, 1] = weapon.damage[0].ToString();
			pos++;
		}
		for(int i=0; i < this.stats.defenses.Count;i++) {
			var defense = this.stats.defenses[i];
			stats[pos, 0] = (GameWeapons.weaponTypes.Count + defense.defenseType.id).ToString();
			stats[pos, 1] = defense.val.ToString();
			pos++;
		}
		if (this.stats.shock > 0) {
			stats[pos, 0] = "17";
			stats[pos, 1] = this.stats.shock.ToString();
			pos++;
		}
		if (this.stats.assault > 0) {
			stats[pos, 0] = "18";
			stats[pos, 1] = this.stats.assault.ToString();
			pos++;
		}
		if (this.entrenchment != 0) {
			stats[pos, 0] = "19";
			stats[pos, 1] = this.entrenchment.ToString();
			pos++;
		}
		return stats;
	}
}
