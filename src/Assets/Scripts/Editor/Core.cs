/*
 * A named core holds factions, and its value is computed from their stored resources and units.
 * Lookups return the first faction that matches, or null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Core {
	public int id;
	public string name;
	public string mod = GeneralUI.emptyString;
	public string campaign;
	public bool official;
	public Texture2D icon;
	public int value;
	public List<Faction> factions = new List<Faction>();

	public Core() {
	}

	public Core(string name) {
		this.name = name;
	}

	public void Merge(Core other) {
	}

	/// <summary>
	/// Reads each faction's and unit's own state field instead of going through a GameState. Each
	/// unit adds its first cost plus 10*experience/10000 in integer maths, so experience 2500 adds
	/// 2.
	/// </summary>
	public int CalculateValue() {
		int total = 0;
		foreach (Faction faction in factions) {
			total += faction.state.resources;
			foreach (Unit unit in faction.state.units) {
				int cost = unit.state.unitType.stats.costs[0];
				total += cost + 10 * unit.state.experience / 10000;
			}
		}
		return total;
	}

	/// <summary>
	/// Compares by reference, so only the same FactionType instance matches.
	/// </summary>
	public Faction GetFactionByType(FactionType type) {
		for (int i = 0; i < factions.Count; i++) {
			if (factions[i].factionType == type) {
				return factions[i];
			}
		}
		return null;
	}

	public Faction GetFactionByName(string factionName) {
		for (int i = 0; i < factions.Count; i++) {
			if (factions[i].factionType.name == factionName) {
				return factions[i];
			}
		}
		return null;
	}
}
