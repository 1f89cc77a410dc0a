/// <summary>
/// Turns the first unit from one hex toward another. Load0 starts the rotate animation with
/// data[0], and Load1 closes the sequence once the unit is idle again, which needs Play to run
/// repeatedly.
/// </summary>
public class SequenceModelsRotate : AnimationSequence
{
    private int sequenceStep;

    public SequenceModelsRotate()
    {
    }

    public override void Play()
    {
        switch (sequenceStep)
        {
            default:
                Load0();
                break;
            case 1:
                Load1();
                break;
        }
    }

    // <--- CUSTOM METHODS --->
    private void Load0()
    {
        units[0].visuals.animations.SetAnimation("rotate", data[0]);
        sequenceStep = 1;
    }

    private void Load1()
    {
        if (units[0].visuals.animations.action == "idle")
        {
            Close();
        }
    }

    // <--- OVERRIDES --->
    public override void CalculateFinalRotation()
    {
        Unit unit = units[0];

        if (UnitSequenceOlder(unit))
        {
            // The final rotation is the angle between the coordinates of hex data[0][0] and hex
            // data[0][1].
            unit.visuals.models.finalRotation = Functions.GetUnitVectorsAngle(Map.GetHexById(data[0][0]).coordinates, Map.GetHexById(data[0][1]).coordinates);
        }
    }

    public override bool TerminationCheck(bool terminate)
    {
        // On a mismatch, the unit is reset to idle only if its animation belongs to this sequence.
        // The sequence then terminates and returns true whatever flag was passed in.
        if (units[0] != null && !UnitSequenceMatch(units[0]))
        {
            if (units[0].visuals.animations.sequenceId == sequenceId)
            {
                units[0].visuals.animations.SetAnimation("idle", null);
            }
            Terminate();
            return true;
        }

        return terminate;
    }
}
