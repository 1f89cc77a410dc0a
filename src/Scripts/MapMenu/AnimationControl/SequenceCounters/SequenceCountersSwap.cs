/*
 * Moves units at once, one row each of unit id, source hex id and target hex id. Step 0 adds each
 * unit to units, hides it if the player's alliance can't see it on the source hex, and starts its
 * move. Step 1 waits until no unit is moving, and step 2 closes.
 */
using System.Collections.Generic;

public class SequenceCountersSwap : AnimationSequence
{
	private bool done;
	private int sequenceStep;

	public override void Play()
	{
		if (sequenceStep == 0)
		{
			for (int i = 0; i < data.Count; i++)
			{
				List<int> swap = data[i];
				Unit unit = App.game.scenario.GetUnitById(swap[0], App.game.actualGameState);
				units.Add(unit);
				if (!GameLOS.CanUnitBeSeenOnHex(unit, Map.GetHexById(swap[1]), App.game.scenario.playerAlliance, App.game.actualGameState))
					unit.visuals.SetAlpha(0);
				unit.visuals.animations.SetAnimation
				(
					"move",
					new List<int>
					{
						data[i][1],
						data[i][2]
					}
				);
			}
			sequenceStep = 1;
		}
		else if (sequenceStep == 1)
		{
			done = true;
			foreach (Unit unit in units)
				if (unit.visuals.animations.action == "move")
				{
					done = false;
					break;
				}
			if (done)
				sequenceStep = 2;
		}
		else if (sequenceStep == 2)
			Close();
	}

	/// <summary>
	/// Runs from Init before Play and skips units claimed by a newer sequence. It settles each
	/// unit's current turn, then aims it from the source to the target coordinates.
	/// </summary>
	public override void CalculateFinalRotation()
	{
		for (int i = 0; i < data.Count; i++)
		{
			Unit unit = App.game.scenario.GetUnitById(data[i][0], App.game.actualGameState);
			if (!UnitSequenceOlder(unit))
				continue;
			unit.visuals.models.SetToFinalRotation();
			unit.visuals.models.finalRotation = Functions.GetUnitVectorsAngle
			(
				Map.GetHexById(data[i][1]).coordinates,
				Map.GetHexById(data[i][2]).coordinates
			);
		}
	}

	/// <summary>
	/// If any unit has been taken by another sequence, every unit still held snaps to its hex,
	/// idles and faces forward before the swap terminates.
	/// </summary>
	public override bool TerminationCheck(bool terminate)
	{
		foreach (Unit unit in units)
		{
			if (UnitSequenceMatch(unit))
				continue;
			foreach (Unit unit2 in units)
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
