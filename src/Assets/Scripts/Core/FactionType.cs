/*
 * Describes a faction's emblem, flags and skirmish availability. Init loads the emblem, five flag
 * sizes and the capture point material from content paths built from name, so name must be set
 * before Init is called.
 */
using UnityEngine;
using System;

[Serializable]
public class FactionType {
	public int id;
	public string name;
	public Texture2D emblem;
	public Texture2D flag128;
	public Texture2D flag64;
	public Texture2D flag32;
	public Texture2D flag24;
	public Texture2D flag16;
	public Material capPointFlag;
	public Theme theme;
	public bool noEditor;
	public bool noNavy;
	public Content[] skirmishPlayer; //content needed for being able to select this faction for the player
	public Content[] skirmishAI; //content needed for being able to select this faction for the AI
	
	public void Init() {
		emblem = LoadAsset.LoadContentTexture("Graphics/Emblems/emblem_" + this.name + ".tga", true, false, true, 3);

		flag128 = LoadAsset.LoadContentTexture("Graphics/Flags/flag_" + this.name + "_128.png", false, false);
		flag64 = LoadAsset.LoadContentTexture("Graphics/Flags/flag_" + this.name + "_64.png", false, false);
		flag32 = LoadAsset.LoadContentTexture("Graphics/Flags/flag_" + this.name + "_32.png", false, false);
		flag24 = LoadAsset.LoadContentTexture("Graphics/Flags/flag_" + this.name + "_24.png", false, false);
		flag16 = LoadAsset.LoadContentTexture("Graphics/Flags/flag_" + this.name + "_16.png", false, false);
		// Each call creates a new material from a named shader and gives it the faction's capture
		// point flag texture.
		capPointFlag = new Material(Shader.Find("SELLEREN/VP Flag"));
		capPointFlag.mainTexture = LoadAsset.LoadContentTexture("Graphics/Flags/capPointFlag_" + this.name + ".png", true, false, true, 7);
	}
	
	/// <summary>
	/// Content in the player list counts in both modes, while the AI list is checked only when
	/// forPlayer is false. A null list is skipped, and if no listed content is available the result
	/// is false.
	/// </summary>
	public bool IsAvailableInSkirmish(bool forPlayer) {
		if (skirmishPlayer != null) {
			foreach (var content in skirmishPlayer) {
				if (ContentManager.IsContentAvailable(content)) {
					return true;
				}
			}
		}
		if (!forPlayer && skirmishAI != null) {
			foreach (var content in skirmishAI) {
				if (ContentManager.IsContentAvailable(content)) {
					return true;
				}
			}
		}
		return false;
	}
}
