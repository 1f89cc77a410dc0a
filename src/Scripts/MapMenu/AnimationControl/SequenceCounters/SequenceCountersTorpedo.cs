/*
 * Runs a torpedo attack as a step machine that moves one step per Play call: it starts the
 * attacker's "torpedo" animation, waits 1.5 s, waits 2 s more, may play the target's "die"
 * animation, then calls Close. TerminationCheck ends it early once the attacker's animator reports
 * another sequence id.
 */
using System.Collections.Generic;
using UnityEngine;

public class SequenceCountersTorpedo : AnimationSequence
{
	private int sequenceStep;
	private Unit unit;
	private Unit target;
	private float tick;
	private float killTime;

	public override void Play()
	{
		switch (sequenceStep)
		{
			case 0:
				// data[0] holds the attacker id followed by three torpedo arguments, and data[1]
				// holds the target id, whose ninth entry feeds the die animation.
				unit = App.game.scenario.GetUnitById(data[0][0], App.game.actualGameState);
				target = App.game.scenario.GetUnitById(data[1][0], App.game.actualGameState);
				unit.visuals.animations.SetAnimation
				(
					"torpedo",
					new List<int>
					{
						data[0][1],
						data[0][2],
						data[0][3]
					}
				);
				sequenceStep = 1;
				tick = 0f;
				break;

			case 1:
				tick += Time.deltaTime;
				if (tick >= 1.5f)
				{
					tick = 0f;
					sequenceStep = 2;
				}
				break;

			case 2:
				tick += Time.deltaTime;
				if (tick >= 2f)
				{
					// The target dies only when its strength is at or below zero and its sequence
					// matches.
					if (target != null && target.state.strength <= 0 && UnitSequenceMatch(target))
						target.visuals.animations.SetAnimation
						(
							"die",
							new List<int> { data[1][8] }
						);

					sequenceStep = 3;
				}
				break;

			case 3:
				Close();
				break;
		}
	}

	public override void CalculateFinalRotation()
	{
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
