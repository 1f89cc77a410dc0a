using UnityEngine;
using UnityEngine.StandIn;
using System.Linq;
using Xunit;

public class SkirmishTests
{
	[Fact]
	public void ASkirmishLaunchedFromTheShippedRandomMapPlaysATurnAgainstTheAI()
	{
		Start.ToMenu();
		Settings.tutorial = false;
		Start.Click("Singleplayer");
		for(int i = 0; i < 4 && Start.Texts().Contains("Continue"); i++)
			Start.Click("Continue");
		// no tab of this version's singleplayer menu leads to the skirmish panel
		GeneralUI.menuUI.singleplayerPanel.Show(SingleplayerPanel.modes.skirmish);
		// one map, with the player's base off the screen edge the deploy queue covers: the seed is set as the console's #seed sets it
		GeneralUI.menuUI.singleplayerPanel.skirmishPanel.SetSeed(-2040390426);
		Start.Frames(1);
		Assert.Contains("Plains", Start.Texts());
		Start.Click("Launch");
		Start.Until(() => Start.Texts().Contains("Continue"));
		Start.Click("Continue");
		for(int i = 0; i < 8; i++)
		{
			Start.Frames(5);
			if(Start.Texts().Contains("Continue"))
				Start.Click("Continue");
		}
		Scenario scenario = App.game.scenario;
		Alliance player = scenario.playerAlliance, ai = scenario.alliances[3];
		Assert.Equal("Game", Engine.sceneName);
		Assert.Equal(new Date(1, 1, 1940).ToString(), scenario.state.date.ToString());
		Assert.Equal(scenario.mapHexWidth * scenario.mapHexHeight, scenario.hexes.Length);
		Assert.Equal(player, scenario.skirmishMap.bases[2].state.faction.alliance);
		Assert.Equal(ai, scenario.skirmishMap.bases[3].state.faction.alliance);
		Assert.True(scenario.capturePoints.Count(c => c.victoryPoint == 1) >= 3);
		Assert.Contains(scenario.state.units, u => u.faction.alliance == ai);
		// forces are built only for the sides that play: none for the unowned land (alliance 0) or the neutral alliance (1)
		Assert.DoesNotContain(scenario.state.units, u => u.faction.alliance.id < 2);
		Assert.DoesNotContain(ErrorLogger.log, l => l.Contains("Could not get template") || l.Contains("None of the required unit classes were available! Type: land"));

		Start.Click("tooltip_production");
		if(Start.Texts().Contains(Scenes.Text("tutorial_setting")))
			Start.Click("Continue");
		Start.Frames(2);
		Rect box = GUIRecorder.last.First(c => c.image == "wehrmacht_infantry_39").rect;
		Program.Run("mouse " + box.center.x + " " + (Screen.height - box.center.y) + " 0");
		Start.Frames(2);
		Start.Click("purchase_deploy");
		Assert.Equal("wehrmacht_infantry_39", GeneralUI.gameUI.selectedUnit.state.unitType.name);
		Hex deploy = GameDeployment.GetValidDeployPoints(player, true, App.game.actualGameState).Select(d => d.hex).First(h => h.state.units[0] == null);
		// the deploy queue covers the screen's left side: the camera is moved over the hex, as the player scrolls
		Start.Until(() => !App.map.cameraControl.refocusing);
		App.map.cameraControl.JumpTo(deploy);
		Start.Frames(1);
		Vector3 s = Camera.main.WorldToScreenPoint(deploy.coordinates);
		Program.Run("mouse " + s.x + " " + s.y);
		Program.Run("mouse " + s.x + " " + s.y + " 0");
		Start.Frames(5);
		Assert.Equal(player, deploy.state.units[0].faction.alliance);

		Unit infantry = deploy.state.units[0];
		Start.Click("tooltip_end_deployment");
		WaitForTurn(1);
		Assert.False(scenario.state.deployPhase);
		// the bought infantry moves onto the unowned land beside it (alliance 0): move markers there, and the move
		Hex from = infantry.state.hex;
		Start.Until(() => !App.map.cameraControl.refocusing);
		App.map.cameraControl.JumpTo(from);
		Start.Frames(1);
		PlayTests.ClickHex(from.x, from.y);
		Assert.Same(infantry, CursorActions.selectedUnit);
		Hex open = from.GetNeighboursArray().First(h => h != null && h.state.faction.alliance.id == 0 && GeneralUI.gameUI.actionMarkers.ContainsKey(h) && GeneralUI.gameUI.actionMarkers[h].type == HexActionMarker.Types.move);
		PlayTests.ClickHex(open.x, open.y);
		Start.Frames(40);
		Assert.Same(open, infantry.state.hex);
		Start.Click("tooltip_end_turn");
		WaitForTurn(2);
		Assert.Same(player, scenario.state.currentAlliance);

		// the victory check ends the skirmish; past its report the post-game statistics show the turns' numbers
		scenario.giveWin = true;
		GameVictoryConditions.CheckConditions(false);
		Start.Frames(5);
		Assert.Equal(GameVictoryConditions.victoryMajor, scenario.outcome);
		Program.Run("click EXIT");
		for(int i = 0; i < 50 && !ScriptedInput.lastClickMatched; i++)
			Program.Run("click EXIT");
		Start.Click("No");
		Start.Click("stats_tab_resources");
		int top = Mathf.CeilToInt(scenario.alliances.Max(a => a.stats.resources.Max()) / 10f) * 10;
		Assert.Subset(new System.Collections.Generic.HashSet<string>(Start.Texts()), new System.Collections.Generic.HashSet<string> { Scenes.Text("stats_tab_kills"), "Player", Scenes.Text("enemy"), "1", (top - top / 10 + 1).ToString() });
		Assert.Equal(new[] { scenario.state.turn + 1, scenario.state.units.Count(u => u.faction.alliance == player && !u.IsDead()) }, new[] { player.stats.unitsOwned.Count, player.stats.unitsOwned.Last() });
		Start.Click("Close");
		Start.Until(() => Engine.sceneName == "Menu");
		Assert.Equal("Menu", Engine.sceneName);
	}

	static void WaitForTurn(int turn)
	{
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && (App.game.scenario.state.turn != turn || !GUIRecorder.last.Any(c => c.tooltip == "tooltip_end_turn")); )
		{
			if(Start.Texts().Contains("Continue"))
				Start.Click("Continue");
			Start.Frames(1);
		}
		Assert.Equal(turn, App.game.scenario.state.turn);
		Assert.True(GeneralUI.gameUI.myTurn);
	}
}
