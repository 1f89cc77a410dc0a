/// <summary>
/// Starts a unit's "move" along data[0] and closes on the next Play. It ends early if another
/// sequence claims the unit.
/// </summary>
public class SequenceCountersMove : AnimationSequence
{
	private Unit unit;
	private int sequenceStep;

	public override void Play()
	{
		if (sequenceStep == 0)
		{
			unit = App.game.scenario.GetUnitById(data[0][0], App.game.actualGameState);
			// Removing the unit id leaves the rest of data[0] as the move's parameters.
			data[0].RemoveAt(0);
			unit.visuals.animations.SetAnimation("move", data[0]);
			sequenceStep = 1;
		}
		else if (sequenceStep == 1)
			Close();
	}

	public override bool TerminationCheck(bool terminate)
	{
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
