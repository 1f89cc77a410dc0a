/*
 * An exit point marks a hex where units of certain alliances and categories may leave the map. The
 * constructor links the point to its hex. CreateObject then spawns a marker and colours it for the
 * player's alliance. The IsValidFor methods all end in a lookup in the categories flag array,
 * which is indexed by unit category id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ExitPoint {
	
	public Hex hex;
	public bool allowRedeploy;
	public bool[] categories;
	public List<Alliance> alliances = new List<Alliance>();
	
	public GameObject gameObject;
	
	/// <summary>
	/// Registers itself on the hex, so each hex refers back to the exit point placed on it.
	/// </summary>
	public ExitPoint(Hex hex, List<Alliance> alliances, bool allowRedeploy, bool[] categories) {
		
		this.hex = hex;
		hex.exitPoint = this;
		this.allowRedeploy = allowRedeploy;
		this.alliances = alliances;
		this.categories = categories;
	}
	
	/// <summary>
	/// Marker prefab 1 is used when redeploy is allowed and prefab 0 otherwise. It is turned 180
	/// degrees about Y, and SetMaterial must run after gameObject exists.
	/// </summary>
	public void CreateObject() {
		if (allowRedeploy) {
			this.gameObject = UnityEngine.Object.Instantiate(App.map.exitPointMarkers[1], this.hex.position, Quaternion.Euler(new Vector3(0, 180, 0))) as GameObject;	
		} else {
			this.gameObject = UnityEngine.Object.Instantiate(App.map.exitPointMarkers[0], this.hex.position, Quaternion.Euler(new Vector3(0, 180, 0))) as GameObject;	
		}
		this.gameObject.transform.parent = App.map.folder.transform;
		SetMaterial();
	}
	
	/// <summary>
	/// Picks a material index from alliance ids. An exact match with the player's alliance wins and
	/// stops the loop. Otherwise the first allied alliance is kept, but a later exact match still
	/// overrides it: with alliances [2,1], player 1 and 2 allied, 2 is taken first and 1 replaces
	/// it. With no match, the first alliance is used, so alliances must not be empty.
	/// </summary>
	public void SetMaterial() {
		int material = 0;
		bool found = false;
		for (int i = 0; i < this.alliances.Count; i++) {
			if (this.alliances[i].id == App.game.scenario.playerAlliance.id) {
				material = alliances[i].id;
				found = true;
				break;
			} else if (!found && this.alliances[i].IsAlliedToAlliance(App.game.scenario.playerAlliance)) {
				material = this.alliances[i].id;
				found = true;
			}
		}
		if (!found) {
			material = this.alliances[0].id;
		}
		// GetComponentsInChildren also returns the root transform, so the marker itself is
		// coloured along with its children, and each one needs a Renderer.
		var all = this.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform child in all) {
			child.gameObject.GetComponent<Renderer>().sharedMaterial = App.map.exitPointMaterials[material];
		}
	}
	
	//Check faction requirements
	public bool IsValidForAlliance(Alliance alliance) {
		for (int i = 0; i < this.alliances.Count; i++) {
			if (alliance.id == this.alliances[i].id) {
                return true;
			}
		}
		return false;
	}
	
	public bool IsValidForLandUnits() {
		return IsValidForCategory(App.categories.land);
	}
	
	public bool IsValidForNavalNonTransportShips() {
		return IsValidForCategory(App.categories.naval);
	}
	
	public bool IsValidForAircraft() {
		return IsValidForCategory(App.categories.air);
	}
	
	/// <summary>
	/// Naval transport types are checked against the land flag instead of their own category.
	/// </summary>
	public bool IsValidForUnitType(UnitType unitType) {
		//unprepared transports become land units
		//land units on transports have their own category
		var categoryId = unitType.category.id;
		if (unitType.transportNaval) {
			categoryId = (int)App.categories.land;
		}
		return IsValidForCategory(categoryId);
	}
	
	//Check is deploy point is valid for this particular unit
	private bool IsValidForCategory(App.categories category) {
		return IsValidForCategory((int)category);
	}
	
	private bool IsValidForCategory(int categoryId) {
		return IsValidForCategory(App.GetUnitCategoryById(categoryId));
	}
	
	/// <summary>
	/// Every overload ends here, so categories must have an entry for each category id used.
	/// </summary>
	private bool IsValidForCategory(UnitCategory category) {
		return this.categories[category.id];
	}
}
