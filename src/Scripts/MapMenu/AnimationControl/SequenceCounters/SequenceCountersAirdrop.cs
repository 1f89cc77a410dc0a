/// <summary>
/// Starts a "warp" on the first unit with data[0] as parameters, then closes on the next Play
/// without waiting for it to end.
/// </summary>
public class SequenceCountersAirdrop : AnimationSequence
{
	private Unit unit;
	private int sequenceStep;

	public override void Play()
	{
		switch (sequenceStep)
		{
			case 0:
				unit = units[0];
				unit.visuals.animations.SetAnimation("warp", data[0]);
				sequenceStep = 1;
				break;

			case 1:
				Close();
				break;
		}
	}

	public override bool TerminationCheck(bool terminate)
	{
		// Ends the sequence once another sequence has claimed the unit.
		if (unit != null && unit.visuals.animations.sequenceId != sequenceId)
		{
			if (unit.visuals.animations.sequenceId == sequenceId)
				unit.visuals.animations.SetAnimation("idle");
			Terminate();
			return true;
		}
		return terminate;
	}
}
