/// <summary>
/// Closes on its first Play, handing control to any next sequence.
/// </summary>
public class SequenceCountersRotate : AnimationSequence
{
	private int sequenceStep;

	public override void Play()
	{
		switch (sequenceStep)
		{
			case 0:

				Close();
				break;
		}
	}
}
