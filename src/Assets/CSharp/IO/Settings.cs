/*
 * Holds the game's user options as static fields, stores them in a binary file and pushes some of
 * them into Unity and game systems. Load picks a file by build kind (editor or developer, beta,
 * mod or normal) and reads the fields in a fixed order. Later fields are read only if the version
 * string at the head of the file allows them. Load then applies volumes, quality level and
 * background running. Save writes the same fields in the same order, prefixed with App.version.
 * Apply and the Set methods copy current values into the running scene, and most of them act only
 * in scenario mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Settings
{
	/// <summary>
	/// Version string read from the head of the loaded file, or App.version when no usable file
	/// existed. Load's version gates compare against this, while Save always writes App.version
	/// instead.
	/// </summary>
	public static string version;
	//options:
	public static bool enableGrid = true;
	public static bool enableCounters = false;
	public static bool projection2D = false;
	public static int mapMode = 0; // Settings.worldModes 
	public static float scrollSpeed = 15;
	public static float zoomSpeed = 0.5f;
	public static float volumeMusic = 1;
	public static float volumeSFX = 1;
	public static float volumeAmbient = 1;
	public static float playerAnimSpeed = 0.5f;
	public static float AIAnimSpeed = 0.5f;

	public static float replayAnimSpeed = 0.5f;
	public static float maxAnimSpeed = 2;

	public static int classicUnitFacings = 2;
	public static bool intro = true;
	public static bool fullScreen = true;
	/// <summary>
	/// Read from the current display when the class is first initialised; a loaded file overwrites
	/// both.
	/// </summary>
	public static int resolutionWidth = Screen.currentResolution.width;
	public static int resolutionHeight = Screen.currentResolution.height;
	public static bool tutorial = true;
	public static int avatar = -1;
	public static bool rememberPW = true;
	public static string password = string.Empty;
	public static bool bloom = true;
	public static byte lightQuality = 1;
	public static bool wrecks = true;
	public static int renderQuality = 3;
	public static int textureFiltering = 1;
	public static bool warning_unmoved = true;
	public static bool warning_transport = true;
	public static bool warning_fuel = true;
	public static bool warning_automoves = true;
	public static bool ambientSound = true;
	public static int unitScaling = 0;
	public static bool uniqueAutoSaves = true;
	public static bool autoSaveTurn = false;
	public static bool refreshPbem = true;
	public static bool openQueue = false;
	public static byte unitGlow = 1;
	public static bool simpleStats = true;
	public static bool splitFields = false;
	public static bool instantResults = false;
	public static bool quickExperience = false;
	public static bool combatRandomising = true;
	public static byte scenarioDifficulty = 1;
	public static byte campaignDifficulty = 1;
	public static bool hardwareCursor = true;
	public static bool weather = true;
	public static bool hoverNames = false;
	public static bool useFreeDeployment = false;
	public static bool rightClickActions = false;
	public static bool editorHideUnits = false;
	public static bool runInBackground = false;
	public static bool NATOcounters = true;
	public static byte effectQuality = 10; //1.2.8
	public static bool disableLoadingVideos = false;
	public static bool disableMouseScroll = false;
	public static bool mapLocationNames = true;
	public static bool lowSpecMode = false;//1.6.3
	public static bool autoNews = true; //1.6.7
	public static bool animationsPauseAI = false;//1.7.0
	public static bool performancePauseAI = false;//1.7.5
	public static int skirmishPlayers = 0;//2.0.9
	/// <summary>
	/// Only r, g and b of each Color are written, and Load rebuilds each with the three-argument
	/// constructor, so alpha comes back as 1. Load reads exactly skirmishPlayers entries, so this
	/// array's length must match that count for the file to read back in line.
	/// </summary>
	public static Color[] skirmishColours; //contains 3 floats per player, for r g and b values for their colour
	/// <summary>
	/// Saved as each faction's id, one per skirmish player, after the colours.
	/// </summary>
	public static FactionType[] skirmishFactions;

	/// <summary>
	/// Always three entries: Save writes every element and Load reads exactly three booleans,
	/// whatever skirmishPlayers is.
	/// </summary>
	public static bool[] skirmishTeams = new bool[3];

	public enum unitsScales
	{
		normal,
		large,
		max
	}

	public enum recordModes
	{
		off,
		ask,
		always
	}
	/// <summary>
	/// Stored as a single byte holding a recordModes value, e.g. (byte)recordModes.ask is 1.
	/// </summary>
	public static byte recordMode = (byte)recordModes.off;//3.0.9

	/// <summary>
	/// Writes the file from scratch, since FileMode.Create truncates any existing one. Editor or
	/// developer builds take precedence over beta, and beta over mod, so a developer build with a
	/// mod loaded still writes options_dev.dat. Only the mod branch creates its Settings folder.
	/// </summary>
	public static void Save ()
	{
		string fullPath = App.docsFolder + "Settings" + Path.DirectorySeparatorChar + "options.dat";

		if (Application.isEditor || App.developer)
		{
			fullPath = App.docsFolder + "Settings" + Path.DirectorySeparatorChar + "options_dev.dat";
		}
		else if (App.beta)
		{
			fullPath = App.docsFolder + "Settings" + Path.DirectorySeparatorChar + "options_beta.dat";
		}
		else if (App.mod != null)
		{
			fullPath = App.mod.folder + "Settings" + Path.DirectorySeparatorChar + "options.dat";

			if (!Directory.Exists(App.mod.folder + "Settings"))
			{
				Directory.CreateDirectory(App.mod.folder + "Settings");
			}
		}

		FileStream fs = new FileStream(fullPath, FileMode.Create);
		BinaryWriter w = new BinaryWriter(fs);

		// The header is App.version, not the version field, so a file saved after loading an older
		// one is stamped with the current version and is read with every gate open next time.
		w.Write(App.version);

		//wr.Save bools, ints and floats using BinaryWriter
		w.Write(enableGrid);
		// The order of these writes is the file format. Each write must sit at the same position
		// as its read in Load. A new option has to be appended at the end of both, with a version
		// gate in Load so that older files stop before it.
		w.Write(enableCounters);
		w.Write(projection2D);
		w.Write(mapMode);				
		w.Write(scrollSpeed);		
		w.Write(volumeMusic);
		w.Write(volumeSFX);
		w.Write(playerAnimSpeed);
		w.Write(AIAnimSpeed);
		w.Write(replayAnimSpeed);

		w.Write(classicUnitFacings);

		w.Write(intro);
		w.Write(fullScreen);
		w.Write(resolutionWidth);
		w.Write(resolutionHeight);
		w.Write(tutorial);
		w.Write(avatar);
		w.Write(rememberPW);
		w.Write(password);
		w.Write(bloom);
		w.Write(lightQuality);
		w.Write(wrecks);
		w.Write(renderQuality);
		w.Write(textureFiltering);
		w.Write(warning_unmoved);
		w.Write(warning_transport);
		w.Write(ambientSound);
		w.Write(unitScaling);
		w.Write(uniqueAutoSaves);
		w.Write(refreshPbem);
		w.Write(openQueue);
		w.Write(unitGlow);
		w.Write(warning_fuel);
		w.Write(simpleStats);
		w.Write(splitFields);
		w.Write(volumeAmbient);
		w.Write(instantResults);
		w.Write(quickExperience);
		w.Write(combatRandomising);
		w.Write(scenarioDifficulty);
		w.Write(campaignDifficulty);
		w.Write(hardwareCursor);
		w.Write(weather);
		w.Write(hoverNames);
		w.Write(zoomSpeed);		
		w.Write(warning_automoves);
		w.Write(useFreeDeployment);
		w.Write(rightClickActions);
		w.Write(editorHideUnits);
		w.Write(runInBackground);
		w.Write(effectQuality);
		// The language is stored as its byte key in App.languages, found by matching the current
		// language name; the first matching key is written.
		foreach (KeyValuePair<byte,string> kvp in App.languages)
		{
			if (kvp.Value == App.language)
			{
				w.Write(kvp.Key);
				break;
			}
		}
		w.Write(disableLoadingVideos);
		w.Write(disableMouseScroll);
		w.Write(mapLocationNames);
		w.Write(lowSpecMode);
		w.Write(autoNews);
		w.Write(animationsPauseAI);
		w.Write(performancePauseAI);

		// The count comes first so Load knows how many colour triples and faction ids follow; with
		// 0, nothing per player is written. Example: 2 players gives 6 floats, then 2 ints, then
		// the three team booleans.
		w.Write(skirmishPlayers);
		if (skirmishPlayers > 0)
		{
			foreach (Color c in skirmishColours)
			{
				w.Write(c.r);
				w.Write(c.g);
				w.Write(c.b);
			}
			foreach (FactionType f in skirmishFactions)
			{
				w.Write(f.id);
			}
		}
		foreach (bool b in skirmishTeams)
		{
			w.Write(b);
		}
		w.Write(recordMode);
		w.Write(autoSaveTurn);

		//End wr.Saving with .Close() calls.
		w.Close();
		fs.Close();
	}

	/// <summary>
	/// A mod's own options.dat is used only if it already exists. Otherwise a modded normal build
	/// reads the shared docs folder file, though Save then writes to the mod folder.
	/// </summary>
	public static void Load ()
	{
		string fullPath = App.docsFolder + "Settings" + Path.DirectorySeparatorChar + "options.dat";

		if (Application.isEditor || App.developer)
		{
			fullPath = App.docsFolder + "Settings" + Path.DirectorySeparatorChar + "options_dev.dat";
		}
		else if (App.beta)
		{
			fullPath = App.docsFolder + "Settings" + Path.DirectorySeparatorChar + "options_beta.dat";
		}
		else if (App.mod != null)
		{
			string modOptionsPath = App.mod.folder + "Settings" + Path.DirectorySeparatorChar + "options.dat";

			if (File.Exists(modOptionsPath))
			{
				fullPath = modOptionsPath;
			}
		}

		// With no file yet, this stamps the current version and writes the defaults so that later
		// loads find a file. The volume, quality and background steps at the end of Load are not
		// applied on this path.
		if (!File.Exists(fullPath))
		{
			version = App.version;
			Save();
			return;
		}

		try
		{
			using (FileStream fs = new FileStream(fullPath, FileMode.Open))
			{
				using (BinaryReader r = new BinaryReader(fs))
				{
					string r_version = r.ReadString ();

					// When the comparison reports the stored version as newer than the running
					// build, nothing more is read. The reader is closed first because Save reopens
					// the same path with FileMode.Create, and the current in-memory values replace
					// the file.
					if (Files.CompareVersions(r_version, App.version) == "newer")
					{
						r.Close();
						fs.Close();

						version = App.version;
						Save();

						return;
					}
					else
					{
						version = r_version;
					}

					//grab bools, ints and floats using BinaryReader.
					enableGrid = r.ReadBoolean();
					enableCounters = r.ReadBoolean();
					projection2D = r.ReadBoolean();
					mapMode = r.ReadInt32();
					scrollSpeed = r.ReadSingle();
					volumeMusic = r.ReadSingle();
					volumeSFX = r.ReadSingle();
					playerAnimSpeed = r.ReadSingle();
					AIAnimSpeed = r.ReadSingle();
					replayAnimSpeed = r.ReadSingle();

					classicUnitFacings = r.ReadInt32();

					intro = r.ReadBoolean();
					fullScreen = r.ReadBoolean();
					resolutionWidth = r.ReadInt32();
					resolutionHeight = r.ReadInt32();
					tutorial = r.ReadBoolean();
					avatar = r.ReadInt32();
					rememberPW = r.ReadBoolean();
					password = r.ReadString();
					bloom = r.ReadBoolean();
					lightQuality = r.ReadByte();
					wrecks = r.ReadBoolean();
					renderQuality = r.ReadInt32();


					textureFiltering = r.ReadInt32();

					warning_unmoved = r.ReadBoolean();
					warning_transport = r.ReadBoolean();
					// From here each option is read only when the stored version compares newer
					// than the version that introduced it, so older files stop early and leave the
					// remaining fields at their defaults. Example: a file newer than 0.3.4 but not
					// 0.3.9 reads ambientSound, then skips unitScaling and the later gates.
					if (Files.CompareVersions(version, "0.3.4") == "newer")
					{
						ambientSound = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "0.3.9") == "newer")
					{
						unitScaling = r.ReadInt32();
					}
					if (Files.CompareVersions(version, "0.4.2") == "newer")
					{
						uniqueAutoSaves = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "0.4.3") == "newer")
					{
						refreshPbem = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "0.4.9") == "newer")
					{
						openQueue = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "0.5.8") == "newer")
					{
						unitGlow = r.ReadByte();
					}
					if (Files.CompareVersions(version, "0.6.3") == "newer")
					{
						warning_fuel = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "0.6.5") == "newer")
					{
						simpleStats = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "0.6.9") == "newer")
					{
						splitFields = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "0.7.1") == "newer")
					{
						volumeAmbient = r.ReadSingle();
					}
					if (Files.CompareVersions(version, "0.8.4") == "newer")
					{
						instantResults = r.ReadBoolean();
					}
					// Four fields share one gate, so they must stay together and in this order in
					// Save as well.
					if (Files.CompareVersions(version, "0.9.4") == "newer")
					{
						quickExperience = r.ReadBoolean();
                        combatRandomising = r.ReadBoolean();
						scenarioDifficulty = r.ReadByte ();
						campaignDifficulty = r.ReadByte ();
					}
					if (Files.CompareVersions(version, "0.9.5") == "newer")
					{
						hardwareCursor = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.0.5") == "newer")
					{
						weather = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.0.7") == "newer")
					{
						hoverNames = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.1.2") == "newer")
					{
						zoomSpeed = r.ReadSingle();
					}
					if (Files.CompareVersions(version, "1.1.5") == "newer")
					{
						warning_automoves = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.1.7") == "newer")
					{
						useFreeDeployment = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.1.8") == "newer")
					{
						rightClickActions = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.1.9") == "newer")
					{
						editorHideUnits = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.2.0") == "newer")
					{
						runInBackground = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.2.7") == "newer")
					{
						effectQuality = r.ReadByte();
					}
					if (Files.CompareVersions(version, "1.2.8") == "newer")
					{
						// Unlike the other options, this value is not kept in a Settings field; it
						// sets App.language directly.
						byte languageByte = r.ReadByte();

						if (App.languages.ContainsKey(languageByte))
						{
							App.language = App.languages[languageByte];
						}
						else
						{
							// A key missing from App.languages falls back to the entry at key 0.
							App.language = App.languages[0];
						}
					}
					// Save never writes this string, so only files from that version range carry
					// it; reading and discarding it keeps the later fields aligned.
					if (Files.CompareVersions(version, "1.5.3") == "newer"
					    && Files.CompareVersions(version, "1.7.1") == "older")//the string value was added to this section but removed in 1.7.1
					{
						r.ReadString();
					}
					if (Files.CompareVersions(version, "1.5.9") == "newer")
					{
						disableLoadingVideos = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.6.0") == "newer")
					{
						disableMouseScroll = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.6.2") == "newer")
					{
						mapLocationNames = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.6.3") == "newer")
					{
						lowSpecMode = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.6.7") == "newer")
					{
						autoNews = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.7.0") == "newer")
					{
						animationsPauseAI = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "1.7.5") == "newer")
					{
						performancePauseAI = r.ReadBoolean();
					}
					if (Files.CompareVersions(version, "2.0.9") == "newer")
					{
						// These are the same counts Save wrote: skirmishPlayers colour triples,
						// then that many faction ids. A count of 0 leaves both arrays empty rather
						// than null.
						skirmishPlayers = r.ReadInt32();
						skirmishColours = new Color[skirmishPlayers];
						for (int i = 0; i < skirmishPlayers; i++)
						{
							skirmishColours[i] = new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
						}

						skirmishFactions = new FactionType[skirmishPlayers];
						for (int i = 0; i < skirmishPlayers; i++)
						{
							skirmishFactions[i] = App.GetFactionTypeById(r.ReadInt32());
							// An id with no matching faction type is replaced by the first entry
							// of App.factionTypes that is not App.noMansLand. If every entry is
							// noMansLand, the slot stays null.
							if (skirmishFactions[i] == null)
							{
								for (int ii = 0; ii < App.factionTypes.Count; ii++)
								{
									if (App.factionTypes[ii] != App.noMansLand)
									{
										skirmishFactions[i] = App.factionTypes[ii];
										break;
									}
								}
							}
						}

						for (int i = 0; i < 3; i++)
						{
							skirmishTeams[i] = r.ReadBoolean();
						}

					}
					if (Files.CompareVersions(version, "3.0.9") == "newer")
					{
						recordMode = r.ReadByte();
					}
					if (Files.CompareVersions(version, "6.1.1") == "newer")
					{
						autoSaveTurn = r.ReadBoolean();
					}

					//End wr.Saving with .Close() calls.
					r.Close();
					fs.Close();

				}
			}
		}
		catch (System.Exception e)
		{
			// Any read failure, such as a truncated or misaligned file, moves that file aside
			// under a timestamped backup name and saves the current values in its place. Fields
			// read before the failure keep their loaded values, so the new file mixes those with
			// defaults.
			string path;
			// Repeats until the name is unused. The names have one-second resolution, so a clash
			// only clears once the clock moves on.
			do
			{
				path = App.docsFolder+ "Settings" + Path.DirectorySeparatorChar + "options_backup_" +  System.DateTime.Now.ToString("yyyy-M-d HH-mm-ss") + ".dat";
			}
			while (File.Exists(path));

			Debug.LogError("An exception occurred loading settings. The settings file has been backed up to a new file ("+path+"), and a new settings file created.");
			Debug.LogException(e);

			File.Move(fullPath, path);

			// version keeps the value read from the header if that read succeeded; it is only
			// filled in here when it was never set.
			if (string.IsNullOrEmpty(version))
			{
				version = App.version;
			}
			Save();
			return;
		}
		// Reached only after a full read; every early return above skips these steps.
		SetAllVolumes();
		// renderQuality is used as Unity's quality level index, and the true argument applies
		// expensive changes such as anti-aliasing immediately.
		QualitySettings.SetQualityLevel(renderQuality, true);

		SetRunInBackground(runInBackground);
	}
	
	public static void SetAllVolumes ()
	{
		MusicPlayer.SetVolume(volumeMusic);
		SoundPlayer.SetAmbientVolume(volumeAmbient);
		SoundPlayer.SetSFXVolume(volumeSFX);
	}

	/// <summary>
	/// Keeps the option and Unity's Application.runInBackground in step; Load calls this so the
	/// stored value takes effect at startup.
	/// </summary>
	public static void SetRunInBackground (bool setting)
	{
		runInBackground = setting;
		Application.runInBackground = runInBackground;
	}

	/// <summary>
	/// Grid, water reflections and bloom are touched only in scenario mode on a world-mode map.
	/// Glow and right-click bindings are always called, but each acts only in scenario mode itself.
	/// </summary>
	public static void Apply ()
	{
		SetQuality ();
		if (App.mode == App.modes.scenario)
		{
			if (App.map.modes.IsWorldMode())
			{
				if (enableGrid)
				{
					App.map.map3D.grid.SetActive (true);
				}

				if (!enableGrid)
				{
					App.map.map3D.grid.SetActive (false);
				}

				// Planar water reflection runs only at quality 4 and above, so 3 disables it. The
				// Water4 object is looked up by name on each call.
				if (renderQuality < 4)
				{
					GameObject.Find("Water4").GetComponent<PlanarReflection>().enabled = false;
				}
				else
				{
					GameObject.Find("Water4").GetComponent<PlanarReflection>().enabled = true;
				}

				if (bloom)
				{
					Camera.main.GetComponent<Bloom>().enabled = true;
				}
				else
				{
					Camera.main.GetComponent<Bloom>().enabled = false;
				}
			}

			SetAIAnimationPause(animationsPauseAI);
		}
		// Passing init as true configures only the camera effect and skips repainting each
		// deployed unit.
		SetUnitGlow(unitGlow, true);
		SetRightClickActions(rightClickActions);

	}

	/// <summary>
	/// The field is stored in any mode, but the button mapping only changes in scenario mode.
	/// Select stays on button 0 either way; right-click mode moves the action to button 1,
	/// otherwise both share button 0.
	/// </summary>
	public static void SetRightClickActions (bool setRightClickActions)
	{
		rightClickActions = setRightClickActions;
		if (App.mode == App.modes.scenario)
		{
			if (rightClickActions)
			{
				GeneralUI.gameUI.actionButton = 1;
				GeneralUI.gameUI.selectButton = 0;
			}
			else
			{
				GeneralUI.gameUI.actionButton = 0;
				GeneralUI.gameUI.selectButton = 0;
			}
		}
	}

	/// <summary>
	/// Maps quality levels to a frame-rate cap: 0 to 2 give 30, 3 gives 40, 4 gives 50 and 5 gives
	/// 60. Any other value leaves Application.targetFrameRate unchanged.
	/// </summary>
	public static void SetQuality ()
	{
		if (renderQuality == 0)
		{
			Application.targetFrameRate = 30;
		}
		else if (renderQuality == 1)
		{
			Application.targetFrameRate = 30;
		}
		else if (renderQuality == 2)
		{
			Application.targetFrameRate = 30;
		}
		else if (renderQuality == 3)
		{
			Application.targetFrameRate = 40;
		}
		else if (renderQuality == 4)
		{
			Application.targetFrameRate = 50;
		}
		else if (renderQuality == 5)
		{
			Application.targetFrameRate = 60;
		}
	}

	/// <summary>
	/// Re-applies the stored value without touching units, as Apply does.
	/// </summary>
	public static void SetUnitGlow ()
	{
		SetUnitGlow(unitGlow, true);
	}

	/// <summary>
	/// For a changed setting: it also updates every deployed unit in scenario mode.
	/// </summary>
	public static void SetUnitGlow (byte setting)
	{
		SetUnitGlow(setting, false);
	}

	/// <summary>
	/// A value of 0 disables the camera's HighlightingEffect. Any other value enables it with a
	/// cheap, single-iteration, downsampled blur below quality 4, and a four-iteration,
	/// full-resolution blur at 4 and above. Unless init is set, each deployed unit's visual style
	/// is then given the new value.
	/// </summary>
	public static void SetUnitGlow (byte setting, bool init)
	{
		unitGlow = setting;
		if (unitGlow > 0)
		{
			if (App.mode == App.modes.scenario)
			{
				HighlightingEffect effect = Camera.main.GetComponent<HighlightingEffect>();
				effect.enabled = true;
				if (renderQuality < 4)
				{
					effect.downsampleFactor = 2;
					effect.iterations = 1;
					effect.blurMinSpread = 1.662f;
					effect.blurSpread = 0.000f;
					effect.blurIntensity = 0.35f;
				}
				else
				{
					effect.downsampleFactor = 0;
					effect.iterations = 4;
					effect.blurMinSpread = 0.000f;
					effect.blurSpread = 1.980f;
					effect.blurIntensity = 0.317f;
				}
			}
		}
		else
		{
			if (App.mode == App.modes.scenario)
			{
				Camera.main.GetComponent<HighlightingEffect>().enabled = false;
			}
		}

		if (!init)
		{
			if (App.mode == App.modes.scenario)
			{
				foreach (Unit u in App.game.scenario.state.units)
				{
					if (u.IsDeployed())
					{
						u.visuals.visualStyle.SetGlow(unitGlow);
					}
				}
			}
		}
	}

	/// <summary>
	/// Chooses by whose turn it is: the player speed while a player alliance is current, otherwise
	/// the AI speed. It needs a running game with a scenario state.
	/// </summary>
	public static float GetUnitAnimSpeed ()
	{
		if (App.game.scenario.state.currentAlliance.IsPlayerAlliance())
		{
			return Settings.playerAnimSpeed;
		}
		else
		{
			return Settings.AIAnimSpeed;
		}
	}

	/// <summary>
	/// Stores the option and mirrors it into AI.interruptDuringAnimations.
	/// </summary>
	public static void SetAIAnimationPause (bool on)
	{
		animationsPauseAI = on;
		if (animationsPauseAI)
		{
			AI.interruptDuringAnimations = true;
		}
		else
		{
			AI.interruptDuringAnimations = false;
		}
	}

}
