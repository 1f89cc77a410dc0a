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
		Start.ToMenu();
		Start.Click("Editor");
		Program.Run("mouse 350 400");
		Program.Run("mouse 350 400 0");
		Start.Frames(20);
		Start.Click("tooltip_editor_new");
		Nth("TextField", "New Scenario");
		Program.Run("type Test Map");
		Edit("20", "12");
		Edit("20", "10");
		Start.Click("confirm");
		Start.Frames(30);
		Assert.Equal(120, App.game.scenario.hexes.Length);

		Start.Click("tooltip_editor_options");
		Start.Click("editor_alliances");
		Start.Click("tooltip_add");
		Faction("United States");
		Start.Click("tooltip_add");
		Faction("Germany");
		Program.Run("click @451,375");
		Program.Run("click @581,405");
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
		Start.Click("[1] editor_ai_team 1");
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
}
