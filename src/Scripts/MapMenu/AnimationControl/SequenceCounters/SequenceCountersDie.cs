/*
 * Starts the first unit's "die" animation and closes at once.
 */
using System.Collections.Generic;

public class SequenceCountersDie : AnimationSequence
{
	public override void Play()
	{
		units[0].visuals.animations.SetAnimation("die", new List<int> { 1 });
		Close();
	}
}
