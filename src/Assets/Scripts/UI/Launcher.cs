/*
 * Shows a start screen that lets the player pick a mod before the main "Init" scene loads. Start
 * reads the command line and scans the documents folder's "Mods/" subfolders for mod.txt files,
 * building the mods list. It goes straight to "Init" when a stats argument is given or when no mod
 * entry was built. Otherwise OnGUI draws one row of mod panels that can be scrolled left and
 * right. A click in modPanel sets App.mod and the launch flag, and the next OnGUI pass loads
 * "Init" and destroys this component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class Launcher : MonoBehaviour
{
	//The image to display
	public Texture2D background;
	public Texture2D titleBar;
	public Texture2D modBox;

	public GUIStyle launcherFont;
	public GUIStyle fontLGS;
	public GUIStyle fontLGSI;
	public GUIStyle fontText;
	public GUIStyle fontClose;

	public GUIStyle emptyStyle;

	public AudioClip clickSound;

    /// <summary>
    /// Index 0 is the unmodded entry whenever the list is not empty, because AddVanilla runs before
    /// any ReadModData call. modPanel relies on this when it checks for id 0.
    /// </summary>
    public List<Mod> mods = new List<Mod>();

	private string dataFolder;
	private string resourcesFolder;
	private string contentFolder;

	private int scrollpos;
	private int centerX;
	private int centerY;

	/// <summary>
	/// Gap in pixels between neighbouring mod boxes and between the scroll arrows' layout slots.
	/// </summary>
	private int spacing = 30;
	private int aantalMods;
	private int aantalModsDieOpHetSchermPassenInEenRij;
	private int aantalModsDieOpHetSchermPassenBovenElkaar;
	private int aantalModsOpEenRijAchterElkaarInTotaal;
	private int aantalRijenModsBovenElkaarInTotaal;
	/// <summary>
	/// Set by either button in modPanel and read on the next OnGUI pass, so loading starts one GUI
	/// pass after the click.
	/// </summary>
	private bool launch;
	public bool statsManager;
	private bool visible;

	void Start()
	{
		Debug.Log ("Launcher Init");
		
		// Needed because OnGUI draws the background with texture coordinates above 1, which tile
		// the texture across the screen.
		background.wrapMode = TextureWrapMode.Repeat;

		dataFolder = Functions.GetMyDocsFolder();

		resourcesFolder = Application.dataPath + System.IO.Path.DirectorySeparatorChar + "Resources" + System.IO.Path.DirectorySeparatorChar;

	    // The content folder sits next to StreamingAssets, as "<parent of
	    // StreamingAssets>/Content/".
	    var oscFolder = System.IO.Directory.GetParent(Application.streamingAssetsPath).FullName;
		contentFolder = oscFolder + System.IO.Path.DirectorySeparatorChar+ "Content" + System.IO.Path.DirectorySeparatorChar;
		
		string[] arguments = Environment.GetCommandLineArgs();
		
		//Check for Stats Manager
		foreach(string arg in arguments)
		{
			// Accepts three spellings of the stats switch. The first match is enough.
			if(arg == "-stats" ||  arg == "stats" || arg == "- stats")
			{
				statsManager = true;
				break;
			}
		}
		
		//Skip Launcher if Stats Manager is detected
		if(statsManager)
		{
			// The global flag is set before loading "Init" so that code run from that scene can
			// read it.
			App.statsManager = true;

			Application.LoadLevel("Init");
		}
		
		//Mod Support
		if(Directory.Exists(dataFolder + "Mods/"))
		{
			//Check for directories
			DirectoryInfo modsDirectory = new DirectoryInfo(dataFolder + "Mods/");
			
			DirectoryInfo[] directories = modsDirectory.GetDirectories();
			
			// Vanilla is added as soon as any subdirectory exists, even if none of them holds a
			// mod.txt. In that case the launcher still shows, with the vanilla panel alone.
			if(directories.Length > 0)
			{
				//Add VANILLA
				AddVanilla();
			}
			
			foreach(DirectoryInfo dir in directories)
			{
				//If this directory has a mod.txt
				if(File.Exists(dataFolder + "Mods/" + dir.Name + "/mod.txt"))
				{
					ReadModData(dir.Name);
				}
			}
		}
		
		// Without a Mods folder or any subdirectory, the list stays empty and the menu is skipped
		// entirely.
		if(mods.Count == 0)
		{
			Debug.Log("No Mods installed");
			
			Application.LoadLevel("Init");
		}
		else
		{
			visible = true;
			
			aantalMods = mods.Count;
			// Integer division gives the number of whole boxes that fit side by side. For example,
			// a width of 1920 with 430-pixel boxes gives 1920 / (430 + 30) = 4. A screen narrower
			// than one box gives 0, and no panels are drawn.
			aantalModsDieOpHetSchermPassenInEenRij = Screen.width / (modBox.width + spacing);
			aantalModsDieOpHetSchermPassenBovenElkaar = 1;
			aantalRijenModsBovenElkaarInTotaal = 1;
			// Only one row is ever used, so the per-row total equals the number of mods.
			aantalModsOpEenRijAchterElkaarInTotaal = aantalMods / aantalRijenModsBovenElkaarInTotaal;

			var modsOnScreenHorizontal = Mathf.Min(aantalModsDieOpHetSchermPassenInEenRij, aantalModsOpEenRijAchterElkaarInTotaal);
			// Centres the visible boxes. For example, 3 mods on the 1920-wide screen above give
			// (1920 - (3 * 430 + 30 * 2)) / 2 = 285 as the left edge of the first box.
			centerX = (Screen.width - (modsOnScreenHorizontal * modBox.width + spacing * (modsOnScreenHorizontal - 1))) / 2;

			var modsOnScreenVertical = Mathf.Min(aantalModsDieOpHetSchermPassenBovenElkaar, aantalRijenModsBovenElkaarInTotaal);
			centerY = (Screen.height - (modsOnScreenVertical * modBox.height + spacing * (modsOnScreenVertical - 1))) / 2;
		}
	}
	
	void OnGUI ()
	{
		if(visible)
		{
			//Draw Background
			GUI.DrawTextureWithTexCoords(new Rect(0, 0, Screen.width, Screen.height), background, new Rect(0, 0, Screen.width /446f, Screen.height /512f));
			
			GUI.DrawTextureWithTexCoords(new Rect(0, 40, Screen.width, titleBar.height), titleBar, new Rect(0, 0, Screen.width /50.0f, titleBar.height));
		
			GUI.Label(new Rect(0, 40, Screen.width, titleBar.height),"Mod Launcher", launcherFont);
			
			if(launch)
			{
				GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 15, 200, 30), "Loading...");
			
				// The "Loading..." label is drawn in the same pass that asks for the scene load.
				Application.LoadLevel("Init");

                launch = false;
				// Removing the component stops later OnGUI passes from requesting the load again.
				Destroy(this);
			}
			else
			{
				//Last
				if(scrollpos > 0 && GUI.Button(new Rect(10, centerY, 30, modBox.height), "<"))
				{
					// The "<" button is drawn only while scrolled, so scrollpos cannot fall below
					// 0 here.
					scrollpos = Mathf.Max(0, scrollpos - 1);
				}
				//Next
				if(aantalModsOpEenRijAchterElkaarInTotaal > aantalModsDieOpHetSchermPassenInEenRij + scrollpos && GUI.Button(new Rect(Screen.width - 40, centerY, 30, modBox.height), ">"))
				{
					// The ">" button shows while mods remain past the visible window. For example,
					// 6 mods with 4 visible allow scrollpos 0 to 2, and at 2 the test 6 > 4 + 2
					// fails.
					scrollpos += 1;
				}

				//Loop through horizontal list of mods on i and display them
				var modId = 0;
				// Draws the visible window of mods starting at scrollpos. The loop stops early
				// when fewer mods remain than slots.
				for (int i = 0; i < aantalModsDieOpHetSchermPassenInEenRij; ++i)
				{
					modId =  i + scrollpos;
					if (modId >= aantalMods)
					{
						break;
					}

					modPanel(centerX + i * (modBox.width + spacing), centerY, modId);
				}
            }
		}
	}
	
	/// <summary>
	/// Draws one mod box at (x, y), with offsets fixed in pixels from its top-left corner. Both the
	/// picture button and the CONTINUE button choose mod id.
	/// </summary>
	void modPanel(int x, int y, int id)
	{
		//Box
		GUI.DrawTexture(new Rect(x, y, modBox.width, modBox.height), modBox, ScaleMode.ScaleAndCrop, true, 0);
		
		//Button
		if(GUI.Button(new Rect(x + 31, y + 90, 370, 300), mods[id].picture, emptyStyle))
		{
			GetComponent<AudioSource>().PlayOneShot(clickSound);
			
			// Choosing entry 0 leaves App.mod as it is, so that entry starts the game without
			// assigning a mod.
			if(id != 0)
			{
				App.mod = mods[id];
			}
			
			launch = true;
		}
		
		//Type
		if(id == 0)
		{
			GUI.Label(new Rect(x + 18, y + 20, 393, 16), "Original Game", fontLGSI);
		}
        else
		{
			GUI.Label(new Rect(x + 18, y + 20, 393, 16), "Modification", fontLGSI);
		}
		
		//Title
		GUI.Label(new Rect(x + 18, y + 40, 393, 42), mods[id].name, fontLGS);
		
		//Description
		GUI.Label(new Rect(x + 31, y + 395, 369, 73), mods[id].description, fontText);
		
		//Button
		if(GUI.Button(new Rect(x + 28, y + 468, 373, 20), "CONTINUE", fontClose))
		{
			GetComponent<AudioSource>().PlayOneShot(clickSound);
			
			if(id != 0)
			{
				App.mod = mods[id];
			}
			
			launch = true;
		}
	}
	
	/// <summary>
	/// Builds the entry shown first, with its picture taken from the content folder computed in
	/// Start.
	/// </summary>
	void AddVanilla()
	{
		Mod vanillaMod = new Mod();
		
		//Content
		vanillaMod.picture = LoadAsset.LoadTexture(contentFolder + "Graphics/UI/vanilla.png");
		vanillaMod.name = "OoB - WORLD WAR II";
		vanillaMod.description = "The original, unmodded game.";
		
		//Add to List
		mods.Add(vanillaMod);
	}
	
	/// <summary>
	/// Builds a Mod from "Mods/&lt;folder&gt;/" and appends it to the list. mod.txt holds key=value
	/// lines: name, description, unique_scenarios, skirmish_disabled and multiplayer_disabled. The
	/// name defaults to "New Mod".
	/// </summary>
	void ReadModData(string folder)
	{
		Debug.Log ("Found: " + folder);
		
		Mod newMod = new Mod();
		
		//Folders
		newMod.folder = dataFolder + "Mods/" + folder + "/";
		
		//Content
        Debug.Log("Image File:" + dataFolder + "Mods/" + folder + "/image.png");
		newMod.picture = LoadAsset.LoadTexture(dataFolder + "Mods/" + folder + "/image.png");
		
		//Default
		newMod.name = "New Mod";
	
		string line;
		StreamReader theReader = new StreamReader(dataFolder + "Mods/" + folder + "/mod.txt");
		
		while((line = theReader.ReadLine()) != null)
		{
			if(line != System.String.Empty)
			{
				// Splits on '=' and trims both sides, so "name = Desert War" gives key "name" and
				// value "Desert War". Anything after a second '=' is dropped.
				string[] entry = line.Split("="[0]);
			
				if(entry[0].Trim() == "name")
				{
					newMod.name = entry[1].Trim();
				}
				else if(entry[0].Trim() == "description")
				{
					newMod.description = entry[1].Trim();
				}
				else if(entry[0].Trim() == "unique_scenarios")
				{
					// The flags are set only when the value is "true" in any letter case. Any
					// other value leaves the default.
					if(entry[1].Trim().ToLower() == "true")
					{
						newMod.uniqueScenarios = true;
					}
				}
				else if(entry[0].Trim() == "skirmish_disabled")
				{
					if(entry[1].Trim().ToLower() == "true")
					{
						newMod.disableSkirmish = true;
					}
				}
				else if(entry[0].Trim() == "multiplayer_disabled")
				{
					if(entry[1].Trim().ToLower() == "true")
					{
						newMod.disableMultiplayer = true;
					}
				}
			}
		}
		
		//Add to List
		mods.Add(newMod);
		
		// A mod that fails IsIllegal is still kept in the list. Only the global App.illegalMods
		// flag is raised.
		if(newMod.IsIllegal())
		{
			Debug.Log(newMod.name);
			
			App.illegalMods = true;
		}
		
		theReader.Close();
		
		Debug.Log ("Scanned: " + newMod.folder);
	}
}
