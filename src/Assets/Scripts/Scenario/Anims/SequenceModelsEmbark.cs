/// <summary>
/// Embarks a unit through a chain of animations: a warp, then optionally a rotate and a move, then
/// closing. Play dispatches on sequenceStep. Load1 and Load2 leave the step unchanged until the
/// previous animation has finished, so the sequence only advances when Play is called again. Load0
/// takes the unit id from data[0], and later steps pass the shrinking list on as animation
/// arguments.
/// </summary>
public class SequenceModelsEmbark : AnimationSequence
{
    private Unit unit;
    private int sequenceStep;

    public SequenceModelsEmbark()
    {
    }

    public override void Play()
    {
        // A fresh sequence has sequenceStep 0, which falls to the default branch and starts Load0.
        switch (sequenceStep)
        {
            default:
                Load0();
                break;
            case 1:
                Load1();
                break;
            case 2:
                Load2();
                break;
            case 3:
                Load3();
                break;
        }
    }

    public override void CalculateFinalRotation()
    {
        unit = App.game.scenario.GetUnitById(data[0][0], App.game.actualGameState);

        if (UnitSequenceOlder(unit))
        {
            unit.visuals.models.SetToFinalRotation();

            // Facing follows horizontal movement. For example, prevHex.x 2 to hex.x 5 gives 90,
            // and 5 to 2 gives -90. Equal x keeps the value set by SetToFinalRotation.
            if (unit.State(App.game.actualGameState).prevHex.x < (float)unit.State(App.game.actualGameState).hex.x)
            {
                unit.visuals.models.finalRotation = 90f;
            }
            else if (unit.State(App.game.actualGameState).prevHex.x > (float)unit.State(App.game.actualGameState).hex.x)
            {
                unit.visuals.models.finalRotation = -90f;
            }
        }
    }

    public override bool TerminationCheck(bool terminate)
    {
        // The unit is reset to idle only if its current animation still belongs to this sequence,
        // so an animation started by another sequence is left running.
        if (unit != null && !UnitSequenceMatch(unit))
        {
            if (unit.visuals.animations.sequenceId == sequenceId)
            {
                unit.visuals.animations.SetAnimation("idle", null);
            }
            Terminate();
            return true;
        }

        return terminate;
    }

    // <--- CUSTOM METHODS --->
    private void Load0()
    {
        unit = App.game.scenario.GetUnitById(data[0][0], App.game.actualGameState);

        // Once the unit id is removed, the first two entries become the warp arguments, and
        // data[0][1] is read as the target hex id.
        data[0].RemoveAt(0);

        int hexX;
        // A target hex that is empty, or already holds this unit, gets a two-value warp followed
        // by the rotate and move steps. An occupied hex has one more entry dropped, warps with the
        // whole remaining list and skips straight to closing.
        if (Map.GetHexById(data[0][1]).state.units[0] == null || Map.GetHexById(data[0][1]).state.units[0].id == unit.id)
        {
            unit.visuals.animations.SetAnimation("warp", new System.Collections.Generic.List<int>
            {
                data[0][0],
                data[0][1]
            });

            sequenceStep = 1;

            hexX = Map.GetHexById(data[0][1]).x;
        }
        else
        {
            data[0].RemoveAt(0);
            unit.visuals.animations.SetAnimation("warp", data[0]);

            sequenceStep = 3;

            hexX = Map.GetHexById(data[0][1]).x;
        }

        // Equal x leaves the facing unchanged.
        if (hexX > unit.state.prevHex.x)
        {
            unit.visuals.SetToFacing(1);
        }
        else if (hexX < unit.state.prevHex.x)
        {
            unit.visuals.SetToFacing(0);
        }
    }

    private void Load1()
    {
        if (unit.visuals.animations.action != "warp" && unit.visuals.visualStyle.alpha == 1f)
        {
            // With more than two entries left, one is dropped and the rest drive rotate and then
            // move. Otherwise the sequence goes straight to closing.
            if (data[0].Count > 2)
            {
                data[0].RemoveAt(0);
                unit.visuals.animations.SetAnimation("rotate", data[0]);

                sequenceStep = 2;
            }
            else
            {
                sequenceStep = 3;
            }
        }
    }

    private void Load2()
    {
        if (unit.visuals.animations.action == "idle")
        {
            unit.visuals.animations.SetAnimation("move", data[0]);

            sequenceStep = 3;
        }
    }

    private void Load3()
    {
        Close();
    }
}
