using System.IO;
using Xunit;

public class ReplayTests
{
	[Fact]
	public void ARecordingSavesPlaysBackItsActionsAndHandsControlBack()
	{
		PlayTests.ToScenario();
		PlayTests.ClickHex(5, 5);
		PlayTests.ClickHex(6, 5);
		Start.Frames(40);
		PlayTests.ClickHex(7, 5);
		Start.Frames(60);
		Unit enemy = PlayTests.UnitAt(7, 5);
		int strength = enemy.state.strength, actions = ActionManager.actionsInReplay;
		Start.Click("tooltip_options");
		Start.Click("replays");
		Program.Run("type test_replay");
		Start.Click("save");
		Assert.True(File.Exists(Start.docs + "Replays/test_replay" + App.extensionRecording));
		Start.Click("Close");

		Start.Click("tooltip_options");
		Start.Click("replays");
		PlayTests.PressLabel("test_replay");
		Start.Click("load");
		Start.Until(() => Start.Texts().Contains("Continue"));
		Start.Click("Continue");
		Start.Frames(5);
		Assert.Equal(Game.types.recording, App.game.fileType);
		Assert.Equal(actions, ActionManager.actionsInReplay);
		Assert.Equal("usa", PlayTests.UnitAt(5, 5).faction.factionType.name);
		Assert.False(GeneralUI.gameUI.myTurn);

		Start.Click("tooltip_replay_play");
		for(int i = 0; i < 400 && Replay.mode != Replay.modes.completed; i++)
			Start.Frames(1);
		Assert.Equal(100, Replay.GetCompletedPercentage());
		Assert.Null(Map.GetHex(5, 5).state.units[0]);
		Assert.Equal("usa", PlayTests.UnitAt(6, 5).faction.factionType.name);
		Assert.Equal(strength, PlayTests.UnitAt(7, 5).state.strength);

		Start.Click("tooltip_replay_take_control");
		Start.Click("Yes");
		Start.Frames(2);
		Assert.Equal(Game.types.scenario, App.game.fileType);
		Assert.Equal(Replay.modes.inactive, Replay.mode);
		Assert.True(GeneralUI.gameUI.myTurn);
		Start.Click("tooltip_end_turn");
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && App.game.scenario.state.turn == 1; )
		{
			if(Start.Texts().Contains("Continue"))
				Start.Click("Continue");
			Start.Frames(1);
		}
		Assert.Equal(2, App.game.scenario.state.turn);
	}
}
