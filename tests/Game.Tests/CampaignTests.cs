using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class CampaignTests
{
	[Fact]
	public void ACampaignIsMadeEditedSavedLoadedPlayedAndItsCoreExportedAndImported()
	{
		Start.ToMenu();
		Engine.LoadScene("Menu");
		Start.Frames(5);
		Start.Click("Editor");
		Program.Run("mouse 600 400");
		Program.Run("mouse 600 400 0");
		Start.Frames(3);
		Assert.Equal("CampaignEditor", Engine.sceneName);
		Start.Click("@700,650");
		Program.Run("type Bastogne");
		Start.Click("layout");
		Start.Click("settings");
		Start.Click("tooltip_add");
		Start.Click("@96,375");
		Start.Click("@496,375");
		Start.Click("editor_variables");
		Start.Click("tooltip_add_variable");
		Program.Run("type points");
		Start.Click("0");
		Start.Click("0");
		Program.Run("type 3");
		Program.Run("key Return");
		Start.Click("editor_branches");
		Start.Click("tooltip_add_campaign_branch");
		Start.Click(Scenes.Text("campaign_branch") + " 4");
		Program.Run("type breakthrough");
		Start.Click("editor_cores_and_units");
		Start.Click("tooltip_add_core");
		Program.Run("type Panzergruppe");
		Start.Click("add_core_faction");
		Start.Click("@396,152");
		Start.Click("Close");
		// the editor never draws its importables screen: the test sets them by its own call
		App.game.campaign.definition.importableCores = new List<CampaignCoreImport> { new CampaignCoreImport("Panzergruppe", new[] { "Ardennes" }, App.game.campaign.GetCoreByName("Panzergruppe"), null) };
		Start.Click("files");
		Program.Run("type Ardennes");
		Start.Click("Save");
		Assert.True(File.Exists(Start.docs + "Campaigns/Ardennes/campaign" + App.extensionCampaign));

		Start.Click("files");
		Start.Click("Load");
		Start.Frames(3);
		Campaign campaign = App.game.campaign;
		Assert.Equal("Ardennes", campaign.fileName);
		Assert.Equal(3, campaign.definition.variables.Single(v => v.name == "points").value);
		Assert.Contains(campaign.definition.branches, b => b.name == "breakthrough");
		Assert.Equal("Bastogne", campaign.definition.startingBranch.scenarios[0].fileName);
		Assert.Equal("germany", campaign.GetCoreByName("Panzergruppe").factions.Single().factionType.name);
		Assert.Equal(campaign.playerAlliance, campaign.GetCoreByName("Panzergruppe").factions[0].alliance);
		Assert.Equal(campaign.GetCoreByName("Panzergruppe"), campaign.definition.importableCores.Single(i => i.campaigns.Single() == "Ardennes").core);

		Directory.CreateDirectory(Start.docs + "Campaigns/Ardennes/Scenarios/Bastogne");
		File.WriteAllText(Start.docs + "Campaigns/Ardennes/Scenarios/Bastogne/text_english.txt", "scenario_name = Bastogne\nscenario_descr = Hold the crossroads.\n");
		LaunchCustom();
		Start.Frames(3);
		Assert.Equal("Campaign", Engine.sceneName);
		Assert.Contains("Hold the crossroads.", Start.Texts());

		// a core's units come from its scenarios, none of which this campaign has: the test gives it one by its own call
		App.game.CreateUnit(App.game.campaign.GetCoreByName("Panzergruppe").factions[0], App.GetUnitTypeByName("pzkw_iv_d"), null, 1, App.game.campaign.GetCoreByName("Panzergruppe").id, App.game.actualGameState, true);
		// nothing in this version opens the cores panel for an export
		GeneralUI.campaignUI.coresPanel.Show();
		Start.Frames(1);
		Program.Run("type Panzergruppe 1944");
		Start.Click("Save");
		Assert.True(File.Exists(Start.docs + "Cores/Panzergruppe 1944" + App.extensionCore));
		Assert.Contains("Panzergruppe 1944", Start.Texts());
		Core exported = CoreFiles.Load(Start.docs + "Cores/Panzergruppe 1944" + App.extensionCore, App.game, true);
		Assert.Equal("Panzergruppe", exported.name);
		Assert.Equal("Ardennes", exported.campaign);
		Assert.Equal("germany", exported.factions.Single().factionType.name);

		LaunchCustom();
		Start.Frames(60);
		Assert.Empty(App.game.campaign.units);
		Start.Click("Yes");
		Start.Click("load");
		Start.Frames(3);
		Assert.Equal("Campaign", Engine.sceneName);
		Assert.Equal(new[] { "pzkw_iv_d" }, App.game.campaign.units.Where(u => u.core == App.game.campaign.GetCoreByName("Panzergruppe").id).Select(u => u.state.unitType.name));
	}

	// the menu's singleplayer campaigns, the custom tab, the campaign launched
	static void LaunchCustom()
	{
		Engine.LoadScene("Menu");
		Start.Frames(3);
		Start.Click("Singleplayer");
		Start.Frames(1);
		Start.Click("Custom");
		Start.Click("Launch");
	}
}

public class ShippedCampaignTests
{
	static void Through(params string[] buttons)
	{
		for(int i = 0; i < 400 && (buttons.Any(b => Start.Texts().Contains(b)) || Start.Texts().Contains("Loading")); i++)
		{
			string button = buttons.FirstOrDefault(b => Start.Texts().Contains(b));
			if(button != null)
				Start.Click(button);
			Start.Frames(2);
		}
	}

	static List<string> Core(IEnumerable<Unit> units)
	{
		return units.Where(u => u.core != -1 && u.faction.factionType.name == "usa").Select(u => u.state.unitType.name).ToList();
	}

	static void LaunchScenario(string fileName)
	{
		Start.Frames(60);
		Through("Continue");
		Start.Click("tooltip_launch_scenario");
		Start.Frames(5);
		Through("Continue", "Close");
		Assert.Equal("Game", Engine.sceneName);
		Assert.Equal(fileName, App.game.scenario.fileName);
	}

	[Fact]
	public void TheShippedCampaignsScenariosAreWonByTheirObjectivesASpecialisationBoughtAndTheCoreLedIntoTheSecond()
	{
		Start.ToMenu();
		Start.Click("Singleplayer");
		Through("Continue");
		Start.Click("Campaigns");
		Through("Continue");
		Assert.Contains("Breakout", Start.Texts());
		Start.Click("Launch");
		LaunchScenario("BreakoutCrossing");
		List<string> core = Core(App.game.scenario.state.units);
		Assert.Equal(new[] { "us_infantry_41", "m4_sherman" }, core);

		// the infantry and the Sherman cross the unowned land (alliance 0), the Sherman to the bridge town on 14,4: the trigger completes the US objective,
		// the victory check wins the scenario
		Unit sherman = PlayTests.UnitAt(11, 5);
		// the hexes lie under the HUD: the camera is scrolled down with the arrow key, as the player scrolls
		for(int i = 0; i < 8; i++)
			Program.Run("key DownArrow");
		Unit infantry = PlayTests.UnitAt(10, 4);
		PlayTests.ClickHex(10, 4);
		Assert.Same(infantry, CursorActions.selectedUnit);
		Assert.Equal(HexActionMarker.Types.move, GeneralUI.gameUI.actionMarkers[Map.GetHex(12, 4)].type);
		PlayTests.ClickHex(12, 4);
		Start.Frames(40);
		Assert.Same(Map.GetHex(12, 4), infantry.state.hex);
		PlayTests.ClickHex(11, 5);
		PlayTests.ClickHex(14, 4);
		Start.Frames(40);
		Assert.Same(Map.GetHex(14, 4), sherman.state.hex);
		Assert.Equal("usa", Map.GetHex(14, 4).state.faction.factionType.name);
		Start.Click("tooltip_end_turn");
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && !App.game.scenario.IsGameOver(); Start.Frames(1))
			Through("Continue");
		Assert.True(App.game.scenario.alliances[2].objectives[0].completed);
		Assert.Equal(GameVictoryConditions.victoryMinor, App.game.scenario.outcome);
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && Engine.sceneName == "Game"; Start.Frames(1))
			Through("Continue", "Exit", "No");
		Start.Frames(60);
		Campaign campaign = App.game.campaign;
		Assert.Equal("Campaign", Engine.sceneName);
		Assert.Contains(GUIRecorder.last, c => c.tooltip == "Task Force");
		Assert.Equal("BreakoutTown", campaign.branch.scenarios.Single().fileName);
		Assert.Equal(new[] { "defeat", "defeat", "defeat", "won", "won" }, campaign.branch.scenarios.Single().result.Select(b => b.name));
		Assert.Equal(core, Core(campaign.units));
		Faction usa = campaign.GetFactionByType(App.GetFactionTypeByName("usa"));
		Assert.Equal(2, usa.specialisationPoints);

		Start.Click(Localisation.GetLocalText("continue").ToUpper());
		Start.Click("Yes");
		Rect box = GUIRecorder.last.First(c => c.text == Localisation.GetLocalText("spec_field_medics_title")).rect;
		Start.Click("@" + box.center.x + "," + box.center.y);
		Start.Click("tooltip_specialisation_acquire");
		Assert.Equal(0, usa.specialisationPoints);
		Assert.Equal("field_medics", usa.specialisations.Single().type.name);
		Start.Click("Close");

		LaunchScenario("BreakoutTown");
		Assert.Equal(core, Core(App.game.scenario.state.units).Take(2));
		Assert.Contains(App.game.scenario.GetFactionByType(usa.factionType).specialisations, s => s.type.name == "field_medics");

		// the core deploys from the queue on Market Town's deploy hexes; a turn later the infantry moves up (it spots the German infantry, which would halt
		// the Sherman's move) and the Sherman takes the market town on 14,4: the trigger completes the US objective, the victory leads to the branch "won",
		// which holds no scenario: the campaign is over and won
		for(int i = 0; i < 8; i++)
			Program.Run("key DownArrow");
		Unit[] units = App.game.scenario.state.units.Where(u => u.core != -1).ToArray();
		Start.Click("tooltip_queue");
		Start.Click("queue_undeployed");
		for(int i = 0; i < 2; i++)
		{
			Rect row = GUIRecorder.last.First(c => c.kind == "Button" && c.tooltip == Scenes.Text("unit_" + units[i].state.unitType.id)).rect;
			Program.Run("click @" + row.center.x + "," + row.center.y);
			PlayTests.ClickHex(10 + i, 4 + i);
			Start.Frames(20);
			Assert.Same(Map.GetHex(10 + i, 4 + i), units[i].state.hex);
		}
		Start.Click("tooltip_end_turn");
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && (App.game.scenario.state.turn == 1 || App.game.scenario.state.currentAlliance != App.game.scenario.playerAlliance); Start.Frames(1))
			Through("Continue");
		PlayTests.ClickHex(10, 4);
		PlayTests.ClickHex(12, 4);
		Start.Frames(40);
		PlayTests.ClickHex(11, 5);
		PlayTests.ClickHex(14, 4);
		Start.Frames(40);
		Assert.Same(Map.GetHex(14, 4), units[1].state.hex);
		Start.Click("tooltip_end_turn");
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && !App.game.scenario.IsGameOver(); Start.Frames(1))
			Through("Continue");
		Assert.Equal(GameVictoryConditions.victoryMinor, App.game.scenario.outcome);
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && Engine.sceneName == "Game"; Start.Frames(1))
			Through("Continue", "Exit", "No");
		Start.Frames(60);
		Assert.Equal("won", App.game.campaign.branch.name);
		Assert.Null(App.game.campaign.branch.scenarios);
		Assert.Contains("You have won the campaign.", Start.Texts());
		Assert.Contains(Localisation.GetLocalText("campaign_over"), Start.Texts());
	}
}

public class CampaignContentTests
{
	[Fact]
	public void ALockedCampaignOffersOnlyTheTrialTheSerialWhichTheServerRefusesAndTheShop()
	{
		Start.ToMenu();
		Engine.LoadScene("Menu");
		Start.Frames(5);
		Content locked = new Content { name = "Blitzkrieg", type = Content.types.campaign, link = "7Blitzkrieg", coordinates = new[] { 100, 100 } };
		ContentManager.content[locked.name] = locked;
		SerialHandler.macTest = true;
		try
		{
			Start.Click("Singleplayer");
			Start.Frames(1);
			Start.Click("@165,208");
			Assert.Contains(Localisation.GetLocalText("try_campaign"), Start.Texts());
			Assert.DoesNotContain(Localisation.GetLocalText("launch"), Start.Texts());
			Start.Click("activate_content");
			Start.Click("dialog_yes");
			Program.Run("type 1234-5678");
			Start.Click("confirm");
			Assert.False(locked.available);
			Assert.False(ContentManager.IsContentAvailable("Blitzkrieg"));
			Start.Frames(1);
			Assert.Contains(Localisation.GetLocalText("serial_invalid_title"), Start.Texts());
		}
		finally
		{
			ContentManager.content.Remove(locked.name);
			SerialHandler.macTest = false;
		}
	}
}
