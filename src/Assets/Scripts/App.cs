using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

// The application: global state, definitions and folders. Its Awake starts the game in the Init scene.
public class App : MonoBehaviour
{
	public enum modes {
		menu,
		editor,
		scenario,
		campaign,
		campaignEditor
	}

	public enum gameTypes {
		SP,
		MP,
		hotseat,
		PBEM,
		TCP,
		empty
	}

	public enum categories {
		land,
		naval,
		air
	}

	public enum bits {
		bit32,
		bit64
	}

	public static class constructionTypeIds {
		public const int bridge = 0;
		public const int bridge_rail = 1;
		public const int bridge_ruined = 2;
	}

	public static string appName = "Order of Battle";
	public static string appCode = "oob";
	public static string version = "6.2.0";
	public static string subVersion = "0";
	public static string skipVersion = "3.9.9";
	public static string comment = "Default";
	public static bits bitBuild = IntPtr.Size == 8 ? bits.bit64 : bits.bit32;
	public static bool beta = false;
	public static bool developer = false;
	public static DateTime expireDate = new DateTime(2026, 1, 1);
	public static bool IsSteamBuild = false;
	public static bool IsGogBuild = false;
	public static bool statsManager;
	public static bool illegalMods;
	public static bool docsFolderRenamed;
	public static int maxAlliances = 4;
	public static float[] unitStrengthMaxFactor = { 1.5f, 1.25f, 1f, 0.85f, 0.7f };

	public static string docsFolder;
	public static string contentFolder;
	public static string resourcesFolder;
	public static string extensionScenario = ".oob";
	public static string extensionSave = ".sav";
	public static string extensionRecording = ".rec";
	public static string extensionCampaign = ".oobcmp";
	public static string extensionCore = ".oobcore";
	public static string extensionRandomMap = ".oobrnd";

	public static modes mode = modes.menu;
	public static Game game;
	public static Map map {
		get { return game.scenario.map; }
	}
	public static Mod mod;
	public static Online online;
	public static TCPIP tcpip;
	public static Pbem pbem;
	public static Content PBEMContent = new Content();
	public static ScenarioController scenarioController;
	public static CampaignController campaignController;
	public static int tempStoreSeed;
	public static string tempStoreName;

	public static string language = "english";
	public static Dictionary<byte, string> languages = new Dictionary<byte, string>();

	public static List<UnitType> unitTypes = new List<UnitType>();
	public static List<UnitClass> unitClasses = new List<UnitClass>();
	public static List<UnitCategory> unitCategories = new List<UnitCategory>();
	public static List<CommanderType> commanderTypes = new List<CommanderType>();
	public static List<SpecialisationType> specialisationTypes = new List<SpecialisationType>();
	public static List<FactionType> factionTypes = new List<FactionType>();
	public static List<TerrainType> terrainTypes = new List<TerrainType>();
	public static List<Climate> climates = new List<Climate>();
	public static List<Skin> skins = new List<Skin>();
	public static List<WeatherType> weatherTypes = new List<WeatherType>();
	public static List<Chassis> chassises = new List<Chassis>();
	public static List<DecorationType> decorationTypes = new List<DecorationType>();
	public static List<Alliance> alliances = new List<Alliance>();
	public static List<Theme> themes = new List<Theme>();
	public static Climate defaultClimate;
	public static FactionType noMansLand;
	public static UnitType defaultTransportRail;
	public static UnitType defaultTransportNaval;
	public static UnitType constructionSite;

	static bool spinning;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		docsFolder = Functions.GetMyDocsFolder();
		resourcesFolder = Application.dataPath + "/Resources/";
		contentFolder = Directory.GetParent(Application.streamingAssetsPath).FullName + "/Content/";
		foreach (string folder in new string[] { "Settings", "Scenarios", "Campaigns", "Cores", "SaveGames/Hotseat", "Replays", "RandomMaps" }) {
			Directory.CreateDirectory(docsFolder + folder);
		}
		ContentManager.Load();
		SerialHandler.LoadSerials();
		Definitions.Load();
		TraitsUI.LoadTraits();
		Settings.Load();
		Localisation.LoadLanguage(language);
		online = new Online();
		if ((beta || developer) && DateTime.Now > expireDate)
		{
			Debug.Log("This version expired on " + expireDate.ToString("dd/MM/yyyy"));
			Application.Quit();
		}
	}

	void Update()
	{
		if (spinning && Camera.main != null)
		{
			Camera.main.transform.Rotate(0, 90 * Time.deltaTime, 0, Space.World);
		}
	}

	public static void SpinningAroundAndAround()
	{
		spinning = true;
	}

	public static void Restart()
	{
		mode = modes.menu;
		game = null;
		Application.LoadLevel("Launcher");
	}

	public static string TryModPath(string path)
	{
		if (mod != null && File.Exists(mod.folder + path))
		{
			return mod.folder + path;
		}
		return contentFolder + path;
	}

	public static UnitType GetUnitTypeById(int id)
	{
		return unitTypes.Find(t => t.id == id);
	}

	public static UnitType GetUnitTypeByName(string name)
	{
		return unitTypes.Find(t => t.name == name);
	}

	public static UnitClass GetClassById(int id)
	{
		return unitClasses.Find(c => c.id == id);
	}

	public static UnitClass GetClassByName(string name)
	{
		return unitClasses.Find(c => c.name == name);
	}

	public static UnitCategory GetUnitCategoryById(int id)
	{
		return unitCategories.Find(c => c.id == id);
	}

	public static UnitCategory GetUnitCategoryByName(string name)
	{
		return unitCategories.Find(c => c.name == name);
	}

	public static CommanderType GetCommanderTypeById(int id)
	{
		return commanderTypes.Find(c => c.id == id);
	}

	public static FactionType GetFactionTypeById(int id)
	{
		return factionTypes.Find(f => f.id == id);
	}

	public static FactionType GetFactionTypeByName(string name)
	{
		return factionTypes.Find(f => f.name == name);
	}

	public static TerrainType GetTerrainTypeById(int id)
	{
		return terrainTypes.Find(t => t.id == id);
	}

	public static TerrainType GetTerrainTypeByName(string name)
	{
		return terrainTypes.Find(t => t.name == name);
	}

	public static Climate GetClimateById(int id)
	{
		return climates.Find(c => c.id == id);
	}

	public static Climate GetClimateByName(string name)
	{
		return climates.Find(c => c.name == name);
	}

	public static Chassis GetChassisByName(string name)
	{
		return chassises.Find(c => c.name == name);
	}

	public static DecorationType GetDecorationTypeById(int id)
	{
		return decorationTypes.Find(d => d.id == id);
	}

	public static DecorationType GetDecorationTypeByName(string name)
	{
		return decorationTypes.Find(d => d.name == name);
	}
}
