using UnityEngine;

/// <summary>
/// A scene singleton that switches between three light rigs and starts day or night fades. Awake
/// must run before any of the static methods are called, because they all use instance.
/// </summary>
public class Lights : MonoBehaviour {
	public GameObject advancedLights;
	public GameObject simpleLights;
	public GameObject strategicLights;
	public static Lights instance;
	public static bool dayLight = true;

	private void Awake() {
		instance = this;
	}

	public static void UpdateLightQuality() {
		// In world mode, light quality 0 selects the simple rig and any other value selects the
		// advanced rig. Other map modes use only the strategic rig.
		if (App.map.modes.IsWorldMode()) {
			if (Settings.lightQuality == 0) {
				instance.advancedLights.SetActive(false);
				instance.simpleLights.SetActive(true);
			} else {
				instance.advancedLights.SetActive(true);
				instance.simpleLights.SetActive(false);
			}
			instance.strategicLights.SetActive(false);
		} else {
			instance.strategicLights.SetActive(true);
			instance.advancedLights.SetActive(false);
			instance.simpleLights.SetActive(false);
		}
	}

	public static void SetStrategicLights() {
		instance.strategicLights.SetActive(true);
		instance.advancedLights.SetActive(false);
		instance.simpleLights.SetActive(false);
	}

	public static void FadeToNight() {
		// Each call adds a new ChangeLight component, with direction -1 for a fade to night and 1
		// for a fade to day.
		instance.gameObject.AddComponent<ChangeLight>().direction = -1;
	}

	public static void FadeToDay() {
		instance.gameObject.AddComponent<ChangeLight>().direction = 1;
	}

	public static void SetToNight() {
		
	}

	public static void SetToDay() {
		
	}
}
