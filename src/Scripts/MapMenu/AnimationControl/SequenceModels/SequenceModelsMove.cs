using System.Collections.Generic;

public class SequenceModelsMove : AnimationSequence
{
	private List<Unit> movingUnits = new List<Unit>();
	private int sequenceStep;
	protected string animation = "move";

	public override void Play()
	{
		if (sequenceStep == 0)
		{
			foreach (List<int> path in data)
			{
				Unit unit = App.game.scenario.GetUnitById(path[0], App.game.actualGameState);
				if (!UnitSequenceMatch(unit))
					continue;
				movingUnits.Add(unit);
				unit.visuals.animations.SetAnimation(animation, path.GetRange(1, path.Count - 1));
			}
			sequenceStep = 1;
		}
		else if (sequenceStep == 1)
		{
			foreach (Unit unit in movingUnits)
				if (UnitSequenceMatch(unit) && unit.visuals.animations.action == animation)
					return;
			sequenceStep = 2;
		}
		else if (sequenceStep == 2)
			Close();
	}

	public override void CalculateFinalRotation()
	{
		foreach (List<int> path in data)
		{
			Unit unit = App.game.scenario.GetUnitById(path[0], App.game.actualGameState);
			if (path.Count < 3 || !UnitSequenceOlder(unit))
				continue;
			unit.visuals.visualStyle.finalRotation = Functions.GetUnitVectorsAngle
			(
				Map.GetHexById(path[path.Count - 2]).coordinates,
				Map.GetHexById(path[path.Count - 1]).coordinates
			);
		}
	}

	public override bool TerminationCheck(bool terminate)
	{
		foreach (Unit unit in movingUnits)
		{
			if (UnitSequenceMatch(unit))
				continue;
			foreach (Unit unit2 in movingUnits)
			{
				if (!UnitSequenceMatch(unit2))
					continue;
				unit2.visuals.transform.position = unit2.state.hex.position;
				unit2.visuals.animations.SetAnimation("idle");
				unit2.visuals.SetToFacing();
			}
			Terminate();
			return true;
		}
		return terminate;
	}
}
