using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class EditorTests
{
	static void ClickAt(Rect r)
	{
		Program.Run("click @" + (int)r.center.x + "," + (int)r.center.y);
		Start.Frames(2);
	}

	static void Nth(string kind, string text, int nth = 0)
	{
		ClickAt(GUIRecorder.last.Where(c => c.kind == kind && c.text == text).ElementAt(nth).rect);
	}

	static void Tip(string tip, int nth = 0)
	{
		ClickAt(GUIRecorder.last.Where(c => c.tooltip == tip).ElementAt(nth).rect);
	}

	// An edit box: its button, then its field, a value and Return
	static void Edit(string value, string entered)
	{
		Nth("Button", value);
		Nth("TextField", value);
		Program.Run("type " + entered);
		Program.Run("key Return");
		Start.Frames(2);
	}

	static void Faction(string name)
	{
		Rect label = GUIRecorder.last.First(c => c.kind == "Label" && c.text == name).rect;
		ClickAt(new Rect(label.x - 40, label.y, 200, 23));
	}

	static void Terrain(string name)
	{
		ClickAt(new Rect(GUIRecorder.last.First(c => c.kind == "Label" && c.text == name).rect.x, 670, 100, 60));
	}

	static void ClickHex(int x, int y)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(Map.GetHex(x, y).coordinates);
		Program.Run("mouse " + s.x + " " + s.y);
		Program.Run("mouse " + s.x + " " + s.y + " 0");
		Start.Frames(2);
	}

	static void Console(string command)
	{
		Program.Run("key 35");
		Start.Frames(2);
		GUIRecorder.Control field = GUIRecorder.last.First(c => c.kind == "TextField" && c.rect.width == 444);
		ClickAt(field.rect);
		Program.Run("type " + command);
		Start.Click("confirm");
		Start.Frames(30);
	}

	// a new map from the main menu (its size set by the given edits), with the United States and Germany in their alliances
	static void NewMap(string name, System.Action size = null)
	{
		Start.ToMenu();
		Start.Click("Editor");
		Program.Run("mouse 350 400");
		Program.Run("mouse 350 400 0");
		Start.Frames(20);
		Start.Click("tooltip_editor_new");
		Nth("TextField", "New Scenario");
		Program.Run("type " + name);
		if(size != null)
			size();
		Start.Click("confirm");
		Start.Frames(30);
		Start.Click("tooltip_editor_options");
		Start.Click("editor_alliances");
		Start.Click("tooltip_add");
		Faction("United States");
		Start.Click("tooltip_add");
		Faction("Germany");
		Program.Run("click @451,375");
		Program.Run("click @581,405");
	}

	static void Save(string name)
	{
		Start.Click("tooltip_editor_files");
		Start.Frames(2);
		Nth("TextField", "");
		Program.Run("type " + name);
		Start.Click("save");
		Start.Click("Yes");
		Start.Frames(3);
	}

	static string Snapshot()
	{
		Scenario s = App.game.scenario;
		return string.Join(";", Enumerable.Range(0, s.hexes.Length).Select(i => s.hexes[i]).Select(h => h.GetTerrainType().name + h.roadType + h.decorations.Count)) + "|" + string.Join(",", s.capturePoints.Select(c => c.hex.id))
			+ "|" + string.Join(",", s.deployPoints.Select(d => d.hex.id)) + "|" + string.Join(",", s.exitPoints.Select(e => e.hex.id))
			+ "|" + string.Join(",", s.state.units.Select(u => u.state.unitType.name + "@" + u.state.hex.id)) + "|" + string.Join(",", s.factions.Select(f => f.factionType.name + f.alliance.id + f.specialisations.Count))
			+ "|" + AI.teams[0].GetTask(App.game.actualGameState).type + AI.teams[0].state.units.Count
			+ "|" + string.Join(",", s.triggers.Select(t => t.name + t.conditions[0].type + string.Join(".", t.conditions[0].ints) + t.effects[0].type + string.Join(".", t.effects[0].ints) + t.effects[0].strings[0]));
	}

	// From the main menu a new map is made and edited in the editor, saved with its preview and texts, listed, loaded back, cropped and test-played
	[Fact]
	public void ANewMapIsEditedSavedLoadedBackCroppedAndTestPlayed()
	{
		NewMap("Test Map", () => { Edit("20", "12"); Edit("20", "10"); });
		Assert.Equal(120, App.game.scenario.hexes.Length);
		Start.Click("settings");
		Start.Click("tooltip_add_specialisation");
		Program.Run("click @767,149");
		Start.Click("spec_field_medics_title");
		Start.Click("confirm");
		Start.Click("editor_ai_setup");
		Start.Click("ai_task_1");
		Start.Click("ai_task_4");
		Start.Click("triggers");
		Start.Click("tooltip_add_trigger");
		Tip("tooltip_add", 0);
		Start.Click("trigger_condition_0");
		Tip("tooltip_add", 1);
		Program.Run("mouse 800 300");
		for(int i = 0; i < 3; i++)
		{
			ScriptedInput.Axis("Mouse ScrollWheel", -0.1f);
			Start.Frames(1);
		}
		Start.Click("trigger_effect_15");
		Edit("name", "landed");
		// Passive ticked on an AI team's capture task in an effect makes it a move
		Tip("tooltip_add", 1);
		Start.Click("trigger_effect_6");
		ClickAt(GUIRecorder.last.Where(c => c.text == ">" && c.rect.x == 916).ElementAt(1).rect);
		Start.Click("editor_passive");
		Start.Frames(2);
		Assert.Equal((int)AITasks.AITaskType.MoveToHex, App.game.scenario.triggers[0].effects[1].ints[1]);
		// an attack on 18 target classes keeps its aggression after them
		for(int i = 0; i < 6; i++)
			ClickAt(GUIRecorder.last.Where(c => c.text == "<" && c.rect.x == 706).ElementAt(1).rect);
		foreach(Rect box in GUIRecorder.last.Where(c => c.kind == "Toggle" && c.rect.x == 706).Select(c => c.rect).Take(18).ToList())
			ClickAt(box);
		Assert.Equal(new[] { 7, 18, 50 }, new[] { 1, 3, 22 }.Select(i => App.game.scenario.triggers[0].effects[1].ints[i]));
		Tip("tooltip_remove", 3);
		Assert.Single(App.game.scenario.triggers[0].effects);
		Start.Click("Close");

		Start.Click("tooltip_editor_terrain");
		Terrain("Forest");
		ClickHex(3, 3);
		Start.Click("tooltip_editor_decor");
		Start.Click("trees");
		ClickHex(4, 4);
		Start.Click("tooltip_editor_special");
		int shown = 0;
		foreach(int[] special in new[] { new[] { 1, 5, 5 }, new[] { 5, 8, 5 }, new[] { 6, 2, 2 }, new[] { 9, 10, 5 } })
		{
			for(; special[0] - shown > 3; shown++)
				ClickAt(GUIRecorder.last.First(c => c.kind == "Button" && c.rect.width == 4 && c.rect.x > 600).rect);
			Program.Run("click @" + (254 + 148 * (special[0] - shown)) + ",718");
			Start.Frames(2);
			if(special[0] == 6)
				Program.Run("click @350,636");
			ClickHex(special[1], special[2]);
		}
		Start.Click("tooltip_editor_units");
		Tip("faction_neutral");
		Program.Run("click @250,560");
		Tip("unit_1");
		ClickHex(2, 5);
		Tip("faction_usa");
		Program.Run("click @250,530");
		Nth("Button", "-");
		Start.Click("[1] " + Scenes.Text("editor_ai_team") + " 1");
		Tip("unit_0");
		ClickHex(8, 4);
		string edited = Snapshot();
		Assert.Equal("forest", Map.GetHex(3, 3).GetTerrainType().name);
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { App.game.scenario.capturePoints.Count, App.game.scenario.deployPoints.Count, App.game.scenario.exitPoints.Count, AI.teams[0].state.units.Count });
		Assert.Contains("|neutral00,usa21,germany30|", edited);
		Assert.Contains("|AttackNearest1|", edited);

		Start.Click("tooltip_editor_files");
		Start.Frames(2);
		Nth("TextField", "");
		Program.Run("type TestMap");
		Start.Click("save");
		Start.Click("Yes");
		Start.Frames(3);
		string folder = Start.docs + "Scenarios/TestMap/";
		Assert.True(File.Exists(folder + "preview.png") && File.Exists(folder + "scenario.oob"));
		Assert.Contains("scenario_name = Test Map", File.ReadAllLines(folder + "text_english.txt"));

		Game made = App.game;
		Start.Click("tooltip_editor_files");
		Start.Frames(2);
		Assert.Contains("TestMap", Start.Texts());
		ClickAt(GUIRecorder.last.First(c => c.kind == "Button" && c.text == "" && c.rect.width == 940).rect);
		Start.Click("load");
		Start.Frames(30);
		Assert.NotSame(made, App.game);
		Assert.Equal(edited, Snapshot());
		// turning a unit with R is a change to save
		Assert.False(GeneralUI.editorUI.unsavedChanges);
		Vector3 infantry = Camera.main.WorldToScreenPoint(Map.GetHex(8, 4).coordinates);
		Program.Run("mouse " + infantry.x + " " + infantry.y);
		Start.Frames(2);
		Program.Run("key R");
		Assert.True(GeneralUI.editorUI.unsavedChanges);

		Start.Click("tooltip_editor_terrain");
		Terrain("Open");
		ClickHex(3, 3);
		Assert.Equal("open", Map.GetHex(3, 3).GetTerrainType().name);
		Console("#copyterrain TestMap false");
		Assert.Equal("forest", Map.GetHex(3, 3).GetTerrainType().name);

		Console("#crop 10 8 0 -1");
		Assert.True(File.Exists(Start.docs + "Scenarios/_crop/scenario.oob"));
		Assert.Equal(80, App.game.scenario.hexes.Length);
		Assert.Equal("forest", Map.GetHex(3, 2).GetTerrainType().name);
		Assert.Same(Map.GetHex(8, 4), App.game.scenario.capturePoints[0].hex);

		Start.Click("tooltip_editor_play");
		Start.Until(() => Start.Texts().Contains("Continue"));
		Start.Click("Continue");
		Start.Frames(5);
		Assert.Equal("Game", Engine.sceneName);
		Assert.Equal("us_infantry_41", Map.GetHex(2, 4).state.units[0].state.unitType.name);
	}

	// A new map's name, description, briefing and trigger popup stay its own through #crop, a save and test-play
	[Fact]
	public void ANewMapKeepsItsTextsThroughCropSaveAndTestPlay()
	{
		NewMap("Own Map");
		Start.Click("settings");
		Rect description = GUIRecorder.last.First(c => c.kind == "TextArea").rect;
		ClickAt(new Rect(description.xMax - 40, description.y, 40, 40));
		Program.Run("type Own words");
		Start.Click("editor_mission");
		Start.Click("alliance 2");
		Nth("Button", "+");
		ClickAt(GUIRecorder.last.First(c => c.kind == "TextArea").rect);
		Program.Run("type Own briefing");
		Start.Click("triggers");
		Start.Click("tooltip_add_trigger");
		Tip("tooltip_add", 0);
		Start.Click("trigger_condition_0");
		Tip("tooltip_add", 1);
		Start.Click("trigger_effect_0");
		Nth("TextField", "event_trigger_0_0_title");
		Program.Run("type Own popup");
		Start.Click("Close");
		Console("#crop 10 8 0 -1");
		Save("OwnMap");
		string[] texts = File.ReadAllLines(Start.docs + "Scenarios/OwnMap/text_english.txt");
		Assert.Contains("scenario_name = Own Map", texts);
		Assert.Contains("scenario_descr = Own words", texts);
		Assert.Contains("event_trigger_0_0_title = Own popup", texts);

		Start.Click("tooltip_editor_play");
		Start.Until(() => Start.Texts().Contains("Continue"));
		Start.Click("Continue");
		Start.Frames(10);
		Assert.Contains("Own Map", Start.Texts());
		Assert.Contains("Own briefing", Start.Texts());
		Assert.Contains("Own popup", Start.Texts());
	}

	// Two alliances' objectives, each linked from a trigger condition, keep their links through a save and a load, and each trigger sets its own in play
	[Fact]
	public void ObjectivesOfTwoAlliancesKeepTheirTriggerLinks()
	{
		NewMap("Linked Map");
		Start.Click("editor_mission");
		foreach(string alliance in new[] { "alliance 2", "alliance 3" })
		{
			Start.Click(alliance);
			Nth("Button", "+", 1);
			Nth("TextField", "");
			Program.Run("type Hold " + alliance);
		}
		Start.Click("triggers");
		for(int i = 1; i <= 2; i++)
		{
			Start.Click("tooltip_add_trigger");
			Tip("tooltip_add", 0);
			Start.Click("trigger_condition_4");
			Start.Click("=");
			Edit("0", i.ToString());
			for(int n = 0; n < i; n++)
				Nth("Button", ">");
		}
		Start.Click("Close");
		Save("LinkedMap");

		Game made = App.game;
		Start.Click("tooltip_editor_files");
		Start.Frames(2);
		ClickAt(GUIRecorder.last.First(c => c.kind == "Label" && c.text == "LinkedMap").rect);
		Start.Click("load");
		Start.Frames(30);
		Assert.NotSame(made, App.game);
		Assert.Equal(new[] { "Hold alliance 2", "Hold alliance 3" }, App.game.scenario.triggers.Select(t => t.conditions[0].objective.text));

		Start.Click("tooltip_editor_play");
		Start.Until(() => Start.Texts().Contains("Continue"));
		Start.Click("Continue");
		Start.Frames(5);
		Assert.Equal(new[] { "1", "2" }, new[] { 2, 3 }.Select(a => App.game.scenario.GetAllianceById(a).objectives[0].requirement));
	}
}
