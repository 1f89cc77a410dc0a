using UnityEngine;

// A modification from the docs folder's Mods/, chosen in the launcher.
public class Mod {
	public string folder;
	public string name;
	public string description = GeneralUI.emptyString;
	public Texture2D picture;
	public bool uniqueScenarios;
	public bool disableSkirmish;
	public bool disableMultiplayer;

	// Mods that copy protected content are not allowed
	public bool IsIllegal() {
		return description.ToLower().Contains("forbidden person") || name.ToLower().Contains("real sandstorm") || name.ToLower().Contains("oob realism");
	}
}
