/// <summary>
/// Plays the "die" animation on the first unit with argument 1, then closes at once.
/// </summary>
public class SequenceModelsDie : AnimationSequence
{
    public SequenceModelsDie()
    {
    }

    public override void Play()
    {
        units[0].visuals.animations.SetAnimation("die", new System.Collections.Generic.List<int>
        {
            1
        });

        Close();
    }
}
