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

	// Panels laid out on their placeholder art fit 1024x768: a mod's box in the launcher, the credits, hotseat and PBEM panels
	[Fact]
	public void MenuPanelsFitTheScreenAndTheirButtonsActAtTheirPoints()
	{
		Start.ToMenu();
		Directory.CreateDirectory(Start.docs + "Mods/Panzer");
		File.WriteAllText(Start.docs + "Mods/Panzer/mod.txt", "name = Panzer Mod\ndescription = More tanks\n");
		Engine.LoadScene("Launcher");
		Start.Frames(2);
		Press(c => c.text == "CONTINUE");
		Assert.Equal("Panzer Mod", App.mod.name);
		App.mod = null;
		Directory.Delete(Start.docs + "Mods", true);
		Engine.LoadScene("Menu");
		Start.Frames(5);
		Start.Click("View credits");
		Press(c => c.text == "Close");
		Assert.False(GeneralUI.menuUI.creditsPanel.visible);
		GeneralUI.menuUI.hotseatPanel.Show();
		Start.Frames(2);
		Press(c => c.text == "Close");
		Assert.False(GeneralUI.menuUI.hotseatPanel.visible);
		OnlineTests.ToMenu(true);
		OnlineTests.BehindSerialCheck("Ada Screen", "pw");
		Start.Click("Multiplayer");
		Program.Run("mouse 650 468");
		Program.Run("mouse 650 468 0");
		Program.Run("type pw");
		Press(c => c.text == Scenes.Text("pbem_login"));
		OnlineTests.WaitFor(() => GeneralUI.menuUI.pbemPanel.visible && !GeneralUI.menuUI.pbemPanel.refreshing);
		Start.Frames(2);
		Press(c => c.text == Scenes.Text("pbem_log_out"));
		Assert.False(GeneralUI.menuUI.pbemPanel.visible);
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
		PlayTests.PressLabel("unit_1");
		Press(c => c.text == "Purchase");
		Unit bought = usa.state.units.Last();
		Start.Click("Close");
		Start.Click("tooltip_queue");
		Start.Click("queue_undeployed");
		Press(c => c.kind == "Button" && c.tooltip == "unit_1");
		Press(c => c.kind == "Button" && c.image == "upgrade");
		PlayTests.PressLabel("unit_36");
		Press(c => c.text == "upgrade");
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
