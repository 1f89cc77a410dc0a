using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class HudTests
{
	static bool Drawn(string tooltipOrImage)
	{
		return GUIRecorder.last.Any(c => c.tooltip == tooltipOrImage || c.image == tooltipOrImage);
	}

	static void Hover(int x, int y)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(Map.GetHex(x, y).coordinates);
		Program.Run("mouse " + s.x + " " + s.y);
		Start.Frames(3);
	}

	[Fact]
	public void TheSmallHudShowsSelectionPrognosisMapModesReportsAndChat()
	{
		PlayTests.ToScenario();
		Assert.IsType<GameUISmall>(GeneralUI.gameUI.UItemplate);
		Unit infantry = PlayTests.UnitAt(5, 5), enemy = PlayTests.UnitAt(7, 5);
		PlayTests.ClickHex(5, 5);
		Assert.True(Drawn("tooltip_strength") && Drawn("tooltip_stat_infantry_attack") && Drawn(infantry.state.unitType.name), "no stats panel");
		PlayTests.ClickHex(6, 5);
		Start.Frames(40);
		Hover(7, 5);
		Prognosis prognosis = GeneralUI.gameUI.prognosisManager.main;
		Assert.True(Drawn(enemy.state.unitType.name), "no target stats " + string.Join("|", Start.Texts()) + (CursorActions.hoveredHex == null));
		Assert.True(Drawn("prognosisIcon"), "no prognosis against the target");
		Assert.Contains(prognosis.textResults[0], Start.Texts());
		Assert.Equal(Mathf.Min(10, prognosis.results[0] / 10).ToString(), prognosis.textResults[0].TrimEnd('+'));

		Start.Click("tooltip_supply_points");
		Assert.True(App.map.displayMode.IsSupplyMode());
		Assert.Contains("Supply", Start.Texts());
		Start.Click("tooltip_supply_points");
		Assert.False(App.map.displayMode.IsSupplyMode());
		Assert.DoesNotContain("Supply", Start.Texts());
		Start.Click("tooltip_switch_air_field");
		Assert.Equal(1, App.map.fieldView);
		Start.Click("tooltip_switch_ground_field");
		Assert.Equal(0, App.map.fieldView);

		Start.Click("tooltip_objectives");
		Start.Frames(1);
		Assert.True(GeneralUI.gameUI.turnReport.visible);
		Assert.Contains("Turn report", Start.Texts());
		Assert.Contains(App.game.scenario.playerAlliance.objectives[0].text, Start.Texts());
		Start.Click("tooltip_objective_link");
		Start.Frames(2);
		Assert.Contains("Primary objectives", Start.Texts());
		Start.Click("Close");

		// a hotseat game of the shipped scenario, by the test's own call: the singleplayer game has neither chat nor players
		App.game.gameType = App.gameTypes.hotseat;
		App.game.scenario.playerAlliance.player = new Player { name = "Smith", alliance = App.game.scenario.playerAlliance };
		Program.Run("key C");
		Start.Frames(2);
		Program.Run("type Hold the bridge");
		Program.Run("key Return");
		Start.Frames(2);
		Assert.Equal("Hold the bridge", GeneralUI.gameUI.chat.messages.Last().text);
		Start.Click("Messages");
		Assert.Contains("1 Smith: Hold the bridge", Start.Texts());
	}

	[Fact]
	public void TheLargeHudShowsTheBriefingAndTheSelection()
	{
		Screen.SetResolution(1280, 960, false);
		try
		{
			PlayTests.ToScenario();
			Assert.IsType<GameUILarge>(GeneralUI.gameUI.UItemplate);
			for(int i = 0; i < 200 && GeneralUI.gameUI.UItemplate.enterScreen; i++)
				Start.Frames(1);
			Assert.Equal(960 - 200, GeneralUI.gameUI.UItemplate.posY);
			Assert.True(Drawn("tooltip_end_turn") && Drawn("tooltip_supply_points"));
			PlayTests.ClickHex(5, 5);
			Assert.True(Drawn("tooltip_strength") && Drawn("tooltip_stat_infantry_attack"), "no stats panel" + string.Join("|", GUIRecorder.last.Select(c => c.text + "/" + c.tooltip + "/" + c.image)));
		}
		finally
		{
			Screen.SetResolution(1024, 768, false);
		}
	}
}
