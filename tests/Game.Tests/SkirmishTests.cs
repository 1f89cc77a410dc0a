using UnityEngine.StandIn;
using System.Linq;
using Xunit;

public class SkirmishTests
{
	[Fact]
	public void TheShippedRandomMapIsListedAndGeneratesAMapForBothSides()
	{
		Start.ToMenu();
		Engine.LoadScene("Menu");
		Start.Frames(5);
		// no tab of this version's singleplayer menu leads to the skirmish panel
		GeneralUI.menuUI.singleplayerPanel.Show(SingleplayerPanel.modes.skirmish);
		Start.Frames(1);
		Assert.Contains("Plains", Start.Texts());

		SkirmishMap skirmish = new SkirmishMap(new RandomMap { fileName = "Plains", official = true });
		skirmish.game.scenario.teams.Add(new Team(0));
		skirmish.game.scenario.teams[0].AddAlliance(skirmish.game.scenario.alliances[2]);
		skirmish.game.scenario.teams.Add(new Team(1));
		skirmish.game.scenario.teams[1].AddAlliance(skirmish.game.scenario.alliances[3]);
		App.game = skirmish.game;
		skirmish.bases = new Hex[skirmish.game.scenario.alliances.Count];
		skirmish.game.scenario.map = new Map(skirmish.game.scenario.mapHexWidth, skirmish.game.scenario.mapHexHeight);
		Hexes.Init(skirmish.game.scenario.mapHexWidth, skirmish.game.scenario.mapHexHeight);
		skirmish.randomMap.Generate(skirmish);

		Scenario scenario = skirmish.game.scenario;
		Assert.Equal(scenario.mapHexWidth * scenario.mapHexHeight, scenario.hexes.Length);
		Assert.NotNull(skirmish.bases[2]);
		Assert.NotNull(skirmish.bases[3]);
		Assert.Equal(scenario.alliances[2], skirmish.bases[2].state.faction.alliance);
		Assert.Equal(scenario.alliances[3], skirmish.bases[3].state.faction.alliance);
		Assert.True(scenario.capturePoints.Count(c => c.victoryPoint == 1) >= 3);
		Assert.Contains(Enumerable.Range(0, scenario.hexes.Length), i => scenario.hexes[i].GetTerrainType().name == "forest" && scenario.hexes[i].decorations.Count > 0);
	}
}
