/*
 * Warps one unit from the first to the last hex id of data[0], after removing the leading unit id,
 * and closes on the next Play.
 */
using System.Collections.Generic;

public class SequenceCountersEmbark : AnimationSequence
{
	private Unit unit;
	private int sequenceStep;

	public override void Play()
	{
		if (sequenceStep == 0)
		{
			unit = App.game.scenario.GetUnitById(data[0][0], App.game.actualGameState);
			data[0].RemoveAt(0);
			unit.visuals.animations.SetAnimation
			(
				"warp",
				new List<int>
				{
					data[0][0],
					data[0][data[0].Count - 1]
				}
			);
			sequenceStep = 1;
		}
		else if (sequenceStep == 1)
			Close();
	}

	private void TerminationCheck()
	{
		// Ends the sequence once another sequence has claimed the unit.
		if (unit != null && unit.visuals.animations.sequenceId != sequenceId)
		{
			if (unit.visuals.animations.sequenceId == sequenceId)
				unit.visuals.animations.SetAnimation("idle");
			Terminate();
		}
	}
}
