/// <summary>
/// Plays an "airdrop" on the first unit with data[0] as parameters. It ends early if the unit
/// leaves this sequence.
/// </summary>
public class SequenceModelsAirdrop : AnimationSequence
{
	private Unit unit;
	private int sequenceStep;

	public override void Play()
	{
		if (sequenceStep == 0)
		{
			unit = units[0];
			unit.visuals.animations.SetAnimation("airdrop", data[0]);
			sequenceStep = 1;
		}
		else if (sequenceStep == 1)
		{
			// Waits each frame until the action is no longer "airdrop", then closes on the
			// following frame.
			if (unit.visuals.animations.action != "airdrop")
				sequenceStep = 2;
		}
		else if (sequenceStep == 2)
			Close();
	}

	public override void CalculateFinalRotation()
	{
	}

	public override bool TerminationCheck(bool terminate)
	{
		if (unit != null && !UnitSequenceMatch(unit))
		{
			if (unit.visuals.animations.sequenceId == sequenceId)
				unit.visuals.animations.SetAnimation("idle");
			Terminate();
			return true;
		}
		return terminate;
	}
}
