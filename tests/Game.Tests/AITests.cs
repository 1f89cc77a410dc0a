using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ActionsNamespace;
using UnityEngine.StandIn;
using Xunit;

public class AITests
{
	static AITeam Team()
	{
		return AI.GetAiTeamById(0);
	}

	static List<string> Hexes(AITeam team)
	{
		return team.state.units.Select(u => u.id + "@" + u.state.hex.id).ToList();
	}

	static int Distance(AITeam team, Hex target)
	{
		return team.state.units.Where(u => u.state.unitType.category.id == 0).Sum(u => Map.GetHexDistance(u.state.hex, target));
	}

	// Ends the player's turn and runs frames until the AI's phase (on its thread) and the others are over and it is the player's turn again
	static void EndTurn(int seed = 0)
	{
		int turn = App.game.scenario.state.turn;
		if(seed == 0)
			Start.Click("tooltip_end_turn");
		else
		{
			ActionManager.AddAction(new RandomSeedAction(seed));
			ActionManager.AddAction(new EndPhaseAction());
		}
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && (App.game.scenario.state.turn == turn || App.game.scenario.state.currentAlliance != App.game.scenario.playerAlliance); )
		{
			if(Start.Texts().Contains("Continue"))
				Start.Click("Continue");
			Start.Frames(1);
		}
		Start.Frames(5);
		Assert.Equal(turn + 1, App.game.scenario.state.turn);
		Assert.Same(App.game.scenario.playerAlliance, App.game.scenario.state.currentAlliance);
		Assert.False(AI.running);
		Assert.True(GeneralUI.gameUI.myTurn);
	}

	// A naval team with a ship kept in reserve is weighed by its ships at sea, and sent to defend a hex at sea it gets positions on the water
	[Fact]
	public void ANavalTeamWithAShipInReserveIsReassignedAndDefendsAHexAtSeaFromTheWater()
	{
		PlayTests.ToScenario();
		GameState state = App.game.actualGameState;
		AITeam navy = new AITeam(9);
		navy.AddUnit(App.game.CreateUnit(App.game.scenario.factions[2], App.GetUnitTypeByName("dd_battle"), Map.GetHex(12, 2), 0, 0, state, false), state);
		navy.AddUnit(App.game.CreateUnit(App.game.scenario.factions[2], App.GetUnitTypeByName("dd_battle"), null, 1, 0, state, false), state);
		navy.SetTask(new CaptureHexNavalTask(navy, Map.GetHex(10, 8)), state);
		TaskReassignmentController controller = new TaskReassignmentController(navy.alliance);
		controller.InitialiseTurn(state, new List<AITeam> { navy });
		controller.ReassignTasks(state, new List<AITeam> { navy });
		List<Hex> positions = controller.GetDefensivePositions(navy, state, Map.GetHex(12, 5), 7, Map.GetHex(7, 5));
		Assert.NotEmpty(positions);
		Assert.All(positions, hex => Assert.True(hex.GetTerrainType().IsUnfrozenWater(state)));
	}

	[Fact]
	public void TheAIPhaseMovesAndAttacksByItsTeamsTaskAndHandsBack()
	{
		PlayTests.ToScenario();
		Assert.IsType<AttackNearestTask>(Team().GetTask(App.game.actualGameState));
		Assert.Equal(4, Team().state.units.Count);
		List<string> before = Hexes(Team());
		List<Unit> enemies = Team().GetEnemies(App.game.actualGameState);
		int strength = enemies.Sum(u => u.state.strength);
		EndTurn(1944);
		Assert.NotEqual(before, Hexes(Team()));
		Assert.True(enemies.Sum(u => u.state.strength) < strength, "no attack");
	}

	[Fact]
	public void ATaskSetByATriggerIsSavedLoadedAndFollowed()
	{
		PlayTests.ToScenario();
		Unit covered = Map.GetHex(5, 5).state.units[0];
		AirDefendHexTask cover = Assert.IsType<AirDefendHexTask>(new TE_AITeamSetup(2, new List<int> { 0, 10, -1, -1, -1, 2, covered.id }).GetAITaskFromData(Team()));
		Assert.Same(covered, cover.GetTargetUnit());
		new TE_AITeamSetup(1, new List<int> { 0, 2, Map.GetHex(9, 10).id, -1, 0 }).Execute(null);
		List<string> before = Hexes(Team());
		Start.Click("tooltip_options");
		Program.Run("type ai_save");
		Start.Click("save");
		Start.Click("Close");
		Start.Click("tooltip_options");
		PlayTests.PressLabel("ai_save");
		Start.Click("load");
		Start.Until(() => Start.Texts().Contains("Continue"));
		Start.Click("Continue");
		Start.Frames(5);
		CaptureHexTask task = Assert.IsType<CaptureHexTask>(Team().GetTask(App.game.actualGameState));
		Assert.Same(Map.GetHex(9, 10), task.GetTarget());
		Assert.Equal(0, task.GetAggressionModifier());
		Assert.Equal(before, Hexes(Team()));
		Assert.Equal(3, Team().alliance.id);
		Assert.Equal(16, AI.teams.Count);
		int distance = Distance(Team(), Map.GetHex(9, 10));
		EndTurn();
		Assert.True(Distance(Team(), Map.GetHex(9, 10)) < distance, "the team did not go towards its target");
	}

	[Fact]
	public void TheTaskSetInTheEditorsAIPanelIsTheOneTheTeamFollows()
	{
		Start.ToMenu();
		string folder = Start.docs + "Scenarios/CoastalClash/";
		Directory.CreateDirectory(folder);
		foreach(string file in Directory.GetFiles(Start.root + "Content/Campaigns/scenarios/CoastalClash"))
			File.Copy(file, folder + Path.GetFileName(file), true);
		Start.Click("Editor");
		Program.Run("mouse 300 400");
		Program.Run("mouse 300 400 0");
		Start.Frames(10);
		Start.Click("tooltip_editor_files");
		Program.Run("click @96,122");
		Start.Click("load");
		Start.Frames(20);
		Start.Click("tooltip_editor_options");
		Start.Click("editor_ai_setup");
		Program.Run("click @296,149");
		Start.Click(Scenes.Text("ai_task_8"));
		Start.Frames(2);
		Assert.IsType<StaticDefenceTask>(Team().GetTask(App.game.actualGameState));
		Start.Click("Close");
		Start.Click("tooltip_editor_play");
		Start.Until(() => Start.Texts().Contains("Continue"));
		Start.Click("Continue");
		Start.Frames(5);
		if(Start.Texts().Contains("Continue"))
			Start.Click("Continue");
		Start.Frames(2);
		Assert.Equal("Game", Engine.sceneName);
		Assert.IsType<StaticDefenceTask>(Team().GetTask(App.game.actualGameState));
		List<string> before = Hexes(Team());
		EndTurn();
		Assert.Equal(before, Hexes(Team()));
	}

	[Fact]
	public void GoingToAHexScoresTheMoveTowardsItAboveTheMoveAway()
	{
		PlayTests.ToScenario();
		Unit unit = Map.GetHex(8, 7).state.units[0];
		AI.AIAlliance = unit.alliance;
		CaptureHexTask task = new CaptureHexTask(Team(), Map.GetHex(5, 9), false, null, 0);
		SimulatedGameState start = new SimulatedGameState(App.game.actualGameState);
		task.InitialisePhase(start);
		System.Func<Hex, double> value = hex =>
		{
			SimulatedGameState state = new SimulatedGameState(start);
			new MoveUnitAction(unit, hex).Perform(state);
			return task.EvaluateStateValue(state, start);
		};
		Assert.True(value(Map.GetHex(7, 8)) > value(Map.GetHex(9, 7)));
		Assert.Same(Map.GetHex(8, 7), unit.state.hex);
	}

	[Fact]
	public void AnActionFailingInTheMainThreadReleasesTheAIThreadAndTheFrameLoopGoesOn()
	{
		PlayTests.ToScenario();
		bool after = false;
		Thread thread = new Thread(() =>
		{
			ActionManager.InvokeActionInMainThread(() => { throw new System.InvalidOperationException(); }, true);
			ActionManager.InvokeActionInMainThread(() => after = true, true);
		});
		thread.IsBackground = true;
		thread.Start();
		for(int i = 0; i < 100 && thread.IsAlive; i++)
		{
			Start.Frames(1);
			Thread.Sleep(5);
		}
		Assert.True(after);
	}
}
