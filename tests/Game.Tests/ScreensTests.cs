using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ScreensTests
{
	// The last control drawn of its kind, on the screen, clicked at its point
	static void Press(System.Func<GUIRecorder.Control, bool> control)
	{
		Rect rect = GUIRecorder.last.Last(c => control(c)).rect;
		Assert.True(rect.xMin >= 0 && rect.yMin >= 0 && rect.xMax <= Screen.width && rect.yMax <= Screen.height, rect + " is off the screen");
		Start.Click("@" + rect.center.x + "," + rect.center.y);
		Start.Frames(2);
	}

	// What the game prints (its log, its errors) while it runs these steps; it is printed on as well
	static string Output(Action run)
	{
		TextWriter before = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(before);
			before.Write(output.ToString());
		}
		return output.ToString();
	}

	static void ClickHex(int x, int y)
	{
		PlayTests.ClickHex(x, y);
	}

	// A map made in the editor (its settings panel's int field at its point; roads, a railway and a river; deploy hexes; decorations)
	// saves, test-plays and loads from the scenario list to the player's turn
	[Fact]
	public void AnEditorMapWithRoadsARailwayARiverDeployHexesAndDecorationsSavesTestPlaysAndLoadsFromTheList()
	{
		Start.ToMenu();
		string editing = Output(() =>
		{
			Start.Click("Editor");
			Program.Run("mouse 350 400");
			Program.Run("mouse 350 400 0");
			Start.Frames(20);
			Start.Click("tooltip_editor_new");
			Press(c => c.kind == "TextField" && c.text == "New Scenario");
			Program.Run("type Road Map");
			foreach(string size in new[] { "12", "10" })
			{
				Press(c => c.kind == "Button" && c.text == "20");
				Press(c => c.kind == "TextField" && c.text == "20");
				Program.Run("type " + size);
				Program.Run("key Return");
				Start.Frames(2);
			}
			Start.Click("confirm");
			Start.Frames(30);
			Start.Click("tooltip_editor_options");
			Start.Click("editor_alliances");
			foreach(string faction in new[] { "United States", "Germany" })
			{
				Start.Click("tooltip_add");
				Rect label = GUIRecorder.last.First(c => c.kind == "Label" && c.text == faction).rect;
				Start.Click("@" + (label.x + 60) + "," + (label.y + 11));
			}
			Start.Click("@451,375");
			Start.Click("@581,405");
			Start.Click("settings");
			Press(c => c.kind == "Button" && c.text == "10");
			Press(c => c.kind == "TextField" && c.text == "10");
			Program.Run("type 15");
			Program.Run("key Return");
			Start.Frames(2);
			Assert.Equal(15, App.game.scenario.turnLimit);
			Start.Click("Close");
			Start.Click("tooltip_editor_special");
			foreach(int[] special in new[] { new[] { 1, 5, 5 }, new[] { 1, 6, 5 }, new[] { 2, 5, 6 }, new[] { 2, 6, 6 }, new[] { 3, 5, 7 }, new[] { 3, 6, 7 } })
			{
				Start.Click("@" + (254 + 148 * special[0]) + ",718");
				ClickHex(special[1], special[2]);
			}
			for(int i = 0; i < 3; i++)
			{
				Rect next = GUIRecorder.last.First(c => c.kind == "Button" && c.rect.width == 4 && c.rect.x > 600).rect;
				Start.Click("@" + next.center.x + "," + next.center.y);
				Start.Frames(2);
			}
			Start.Click("@698,718");
			Start.Frames(2);
			Start.Click("@350,636");
			ClickHex(2, 2);
			ClickHex(3, 2);
			Start.Click("tooltip_editor_decor");
			Start.Click("trees");
			ClickHex(4, 4);
			ClickHex(4, 3);
			Assert.Equal(2, App.game.scenario.deployPoints.Count);
			Start.Click("tooltip_editor_files");
			Start.Frames(2);
			Press(c => c.kind == "TextField" && c.text == "");
			Program.Run("type RoadMap");
			Start.Click("save");
			Start.Click("Yes");
			Start.Frames(3);
		});
		Assert.DoesNotContain("[Exception]", editing);
		Assert.True(File.Exists(Start.docs + "Scenarios/RoadMap/scenario" + App.extensionScenario));
		string playing = Output(() =>
		{
			Start.Click("tooltip_editor_play");
			HotseatTests.ToMyTurn();
			Assert.True(Map.GetHex(5, 5).roadType != -1 && Map.GetHex(5, 6).railType != -1 && Map.GetHex(5, 7).riverType != -1);
			PlayTests.ToScenario("Road Map");
			Assert.Equal(15, App.game.scenario.turnLimit);
		});
		Assert.DoesNotContain("Failed to find decoration", playing);
	}

	// Panels laid out on their placeholder art fit 1024x768: the credits and hotseat panels (the launcher's mod boxes: MenuTests)
	[Fact]
	public void MenuPanelsFitTheScreenAndTheirButtonsActAtTheirPoints()
	{
		Start.ToMenu();
		Start.Click("View credits");
		Press(c => c.text == "Close");
		Assert.False(GeneralUI.menuUI.creditsPanel.visible);
		GeneralUI.menuUI.hotseatPanel.Show();
		Start.Frames(2);
		Press(c => c.text == "Close");
		Assert.False(GeneralUI.menuUI.hotseatPanel.visible);
	}

	// The turn report's and the production panel's buttons at their points; an order that shrinks the selection panel's
	// ability list (the tooltip the panel reads is this frame's, not the last's)
	[Fact]
	public void InPlayThePanelsActAtTheirPointsAndDisbandAndUpgradeThrowNothing()
	{
		PlayTests.ToScenario();
		int errors = ErrorLogger.log.Count;
		Faction usa = App.game.scenario.factions[1];
		Start.Click("tooltip_objectives");
		Start.Frames(2);
		Press(c => c.text == "Close");
		Assert.False(GeneralUI.gameUI.turnReport.visible);
		Start.Click("tooltip_production");
		PlayTests.PressLabel(Scenes.Text("unit_1"));
		Press(c => c.text == "Purchase");
		Unit bought = usa.state.units.Last();
		Start.Click("Close");
		Start.Click("tooltip_queue");
		Start.Click("queue_undeployed");
		Press(c => c.kind == "Button" && c.tooltip == Scenes.Text("unit_1"));
		Press(c => c.kind == "Button" && c.image == "upgrade");
		PlayTests.PressLabel(Scenes.Text("unit_36"));
		Press(c => c.text == Scenes.Text("upgrade"));
		Assert.Equal("us_rangers_41", bought.state.unitType.name);
		Unit infantry = PlayTests.UnitAt(5, 5);
		PlayTests.ClickHex(5, 5);
		Press(c => c.kind == "Button" && c.image == "disband");
		if(Start.Texts().Contains("Yes"))
			Start.Click("Yes");
		Start.Frames(5);
		Assert.True(infantry.IsDead(App.game.actualGameState));
		Assert.Empty(ErrorLogger.log.Skip(errors));
	}
}
