/*
 * A reaction pairs a reaction type with a unit and the hexes involved, with hex as the first hex.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Reaction {
	
	public ReactionNamespace.type type;
	public Unit unit;
	public Hex hex;
	public List<Hex> hexes;
	public List<Unit> units;
	
	/// <summary>
	/// hexes must not be null. An empty list leaves hex null.
	/// </summary>
	public Reaction(ReactionNamespace.type type, Unit unit, List<Hex> hexes) {
		this.type = type;
		this.unit = unit;
		this.hexes = hexes;
		if (hexes.Count > 0) {
			hex = hexes[0];
		} else {
			hex = null;
		}
	}
	
	/// <summary>
	/// Copies the lists, but the hexes and units inside them are shared with the original. units
	/// stays null in the clone when it is null here.
	/// </summary>
	public Reaction Clone() {
		var clone = new Reaction(type, unit, new List<Hex>(hexes));
		clone.hex = hex;
		if (units != null) {
			clone.units = new List<Unit>(units);
		}
		return clone;
	}
}
