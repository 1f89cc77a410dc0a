/*
 * Static helpers that create, show, hide and destroy radar blips for units, with at most one blip
 * per unit. Init must run first: it loads the blip prefabs for category indices 0, 1 and 2 and
 * takes the shared pulse animation from the scenario UI.
 */
using UnityEngine;

public class RadarBlips {

	private static GameObject[] blipPrefabs;
	public static RadarBlipAnim blibAnim;

	public static void Init() {
		blipPrefabs = new GameObject[App.unitCategories.Count];
		blipPrefabs[0] = (GameObject)Resources.Load("Prefabs/RadarBlipLand");
		blipPrefabs[1] = (GameObject)Resources.Load("Prefabs/RadarBlipNaval");
		blipPrefabs[2] = (GameObject)Resources.Load("Prefabs/RadarBlipAir");
		blibAnim = App.scenarioController.UI.GetComponent<RadarBlipAnim>();
	}

	public static void HideBlip(Unit unit) {
		if (unit.visuals.blip != null) {
			unit.visuals.blip.FadeOut();
		}
	}

	public static void ShowBlip(Unit unit) {
		if (unit.visuals.blip != null) {
			unit.visuals.blip.FadeIn();
			unit.visuals.blip.transform.position = unit.visuals.transform.position;
		}
	}

	public static void AddBlip(Unit unit) {
		if (unit.visuals != null) {
			if (unit.visuals.blip == null) {
				if (unit.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance)) {
					return;
				}

				if (GameRadarLOS.CanBeDetectedByRadar(unit, App.game.actualGameState)) {
					// The unit's category id picks the prefab, and the blip starts at the unit's
					// hex, turned 180 degrees about y.
					GameObject blip = (GameObject)GameObject.Instantiate(blipPrefabs[unit.state.unitType.category.id], unit.state.hex.position, Quaternion.Euler(0, 180, 0));
					blip.GetComponent<RadarBlip>().Init(unit);
					// A unit already in direct sight, or one that radar cannot see, has its new
					// blip faded out at once; the blip stays attached and ShowBlip can bring it
					// back.
					if (GameLOS.IsUnitVisible(unit, App.game.scenario.playerAlliance, App.game.actualGameState) || !GameRadarLOS.CanUnitBeSeen(unit, App.game.scenario.playerAlliance, App.game.actualGameState)) {
						HideBlip(unit);
					}
				}
			}
		}
	}

	public static void RemoveBlip(Unit unit) {
		if (unit.visuals != null) {
			if (unit.visuals.blip != null) {
				GameObject.Destroy(unit.visuals.blip.gameObject);
			}
		}
	}

}
