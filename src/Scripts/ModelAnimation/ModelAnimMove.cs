/*
 * Animates a unit along a hex path given as hex ids in its animation data, as a step machine
 * driven by actionStep. PrepareMove builds the path, places the unit on the start hex and sets its
 * visibility. It also fades the plates of the unit sharing that hex and of an empty city plate,
 * then sets up the first curve segment, facing, air direction, destination unit, move effect and
 * wheel list. Each Move call advances moveTime; every time it passes 1, the next hex is consumed
 * and the curve shifts to the following segment. Each such step also updates the fades, blip and
 * glow for the hex just reached, and banks air units on turns. When the path runs out, the unit
 * stops at the last hex centre once its front turrets are aligned, and Finish switches the unit to
 * the idle animation.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The ModelAnimMove class. For unit movement animations.
/// </summary>
public class ModelAnimMove : ModelAnimRunner
{
    /// <summary>
    /// moveStart and moveEnd are the ends of the current curve segment, and currentHexPos is the
    /// hex centre the segment passes through. nextHexPos is the centre after that one.
    /// </summary>
    Vector3 moveStart;
    Vector3 moveEnd;
    Vector3 nextHexPos;
    Vector3 currentHexPos;
    /// <summary>
    /// Progress through the current segment. Each whole unit used up moves the animation one hex
    /// further.
    /// </summary>
    float moveTime;
    float acceleration;
    Hex currentHex;
    Unit destinationUnit;
    int destinationUnitSequenceId;
    Unit originUnit;
    /// <summary>
    /// Bank direction for air units: 1, -1, or 0 for no turn. It is set when a new segment starts.
    /// </summary>
    sbyte turnDir;
    /// <summary>
    /// Hex direction of the previous segment. It is only kept for air units.
    /// </summary>
    int prevDirection;

    /// <summary>
    /// Remaining hexes. The first entry is the hex being entered next, and it is removed once
    /// reached.
    /// </summary>
    List<Hex> path = new List<Hex>();
    /// <summary>
    /// Stays null when no transform under the first model has a name starting with "wheel".
    /// </summary>
    List<GameObject> wheels;

    public ModelAnimMove()
    {
    }

    /// <summary>
    /// The main pipe, everything starts here!
    /// </summary>
    public override void Play()
    {
        switch (actionStep)
        {
            case 0: /// Prepare for the animation
                PrepareMove();
                break;
            case 1: /// Start going
                Move();
                break;
            case 2: /// Complete the animation
                Finish();
                break;
        }
    }

    public void PrepareMove()
    {
        // Each id becomes one path hex, starting with the start hex. The code below indexes
        // path[0] after removing it, so the data must hold at least two ids.
        foreach (int i in unit.visuals.animations.data)
        {
            path.Add(Map.GetHexById(i));
        }

        // The unit is placed on the start hex before the visibility checks, which ask about that
        // same hex.
        unit.visuals.transform.position = path[0].position;

        // Full sight shows the model; failing that, radar sight shows only the blip.
        if (GameLOS.CanUnitBeSeenOnHex(unit, path[0], App.game.scenario.playerAlliance, App.game.actualGameState))
        {
            unit.visuals.SetAlpha(1);
        }
        else if (GameRadarLOS.CanUnitBeSeenOnHex(unit, path[0], App.game.scenario.playerAlliance, App.game.actualGameState))
        {
            if (unit.visuals.blip != null)
            {
                unit.visuals.blip.SetAlpha(1);
            }
        }

        // When field is 0 or 1, index 1 - field picks the hex's other unit slot, that is, the unit
        // sharing the start hex.
        originUnit = path[0].state.units[(1 - unit.state.unitType.field)];
        // A sharing unit the player can't see is dropped, so its plate is left alone.
        if ((originUnit != null) && GameLOS.IsUnitVisible(originUnit, App.game.scenario.playerAlliance, App.game.actualGameState))
        {
            originUnit.visuals.FadePlate(1, 1f);
        }
        else
        {
            originUnit = null;
        }

        if (App.map.cityPlateManager.HasCityPlateAndEmpty(path[0]))
        {
            App.map.cityPlateManager.GetCityPlate(path[0]).PrepareFade(1);
        }

        path.RemoveAt(0);

        // Example: a start at (0,0,0) with the next hex at (1,0,0) gives moveStart (-0.5,0,0) and
        // moveEnd (0.5,0,0), the midpoint toward the next hex.
        currentHexPos = transform.position;
        nextHexPos = path[0].position;
        moveStart = transform.position + (transform.position - nextHexPos) / 2;
        moveEnd = transform.position - (transform.position - nextHexPos) / 2;
        // moveTime starts at 0.5, so only half of the first segment is run before the first hex is
        // consumed.
        moveTime = 0.5f;

        if (unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air))
        {
            // The direction from the previous hex to the first path hex seeds the turn test in
            // Move.
            prevDirection = unit.State(App.game.actualGameState).prevHex.GetHexDirection(path[0]);
        }

        // Facing follows the change in x between the previous and current hex. Equal x keeps the
        // old facing.
        if (unit.state.prevHex.x < unit.state.hex.x)
        {
            unit.facing = 1;
        }
        else if (unit.state.prevHex.x > unit.state.hex.x)
        {
            unit.facing = 0;
        }

        // The unit in the other slot of the final hex, whose plate is faded as the mover arrives.
        destinationUnit = path[path.Count - 1].state.units[(1 - unit.state.unitType.field)];

        if ((destinationUnit != null) && !GameLOS.IsUnitVisible(destinationUnit, App.game.scenario.playerAlliance, App.game.actualGameState))
        {
            destinationUnit = null;
        }
        else if (destinationUnit != null)
        {
            // Its sequence id is stored so the plate is only faded later if that unit has not
            // started another animation.
            destinationUnitSequenceId = destinationUnit.visuals.animations.sequenceId;
        }

        // The move effect starts at most once, from the first visible hex, and its player is kept
        // in effectPlayers.
        for (int i = 0; i < path.Count; i++)
        { // see if any part of the move is seen by player, and, if so, start moveEffect
            if (GameLOS.CanUnitBeSeenOnHex(unit, path[i], App.game.scenario.playerAlliance, App.game.actualGameState))
            {
                if (unit.State(App.game.actualGameState).unitType.moveEffect != null)
                {
                    effectPlayers.Add(App.map.effectManager.StartEffectSequencePlayer(unit.State(App.game.actualGameState).unitType.moveEffect, models.controlPoints, new System.Collections.Generic.List<int> { this.unit.id }));
                }
                break;
            }
        }

        // GetComponentsInChildren also returns the first model's own transform, so it is checked
        // for the prefix too.
        Transform[] wheelsArray = unit.visuals.models.modelId[0].GetComponentsInChildren<Transform>();
        foreach (Transform obj in wheelsArray)
        {
            if (obj.name.StartsWith("wheel"))
            {
                if (wheels == null)
                {
                    wheels = new List<GameObject>();
                }
                wheels.Add((obj.gameObject));
            }
        }

        actionStep = 1;
    }

    void Move()
    {
        // Acceleration
        if (acceleration < AnimationControl.GetAnimMoveSpeed())
        {
            // Acceleration climbs at (1 + move speed) * 10 per second and is then clamped to the
            // move speed.
            acceleration += Time.deltaTime * (1 + AnimationControl.GetAnimMoveSpeed()) * 10;
        }
        else
        {
            acceleration = AnimationControl.GetAnimMoveSpeed();
        }

        // At full acceleration, with move speed s and bonus b, each hex takes 1/(s*b) seconds.
        moveTime += Time.deltaTime * acceleration * models.speedBonus;
        bool pathFinished = false;

        if (path.Count > 0)
        {
            // A long frame can cross several segments at once; each whole unit of moveTime
            // consumes one hex.
            while (moveTime >= 1)
            {
                if (path.Count == 0)
                {
                    pathFinished = true;
                    break;
                }

                moveTime -= 1;
                // currentHex becomes the hex just reached.
                currentHex = path[0];

                if (path.Count > 1)
                {
                    currentHexPos = nextHexPos;
                    nextHexPos = path[1].position;

                    moveStart = moveEnd;
                    // The new segment starts where the old one ended and ends midway to the
                    // following hex, so consecutive segments join up.
                    moveEnd = currentHexPos - (currentHexPos - nextHexPos) / 2;

                    if (unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air))
                    {
                        int direction = currentHex.GetHexDirection(path[1]);
                        if (direction == prevDirection)
                        {
                            turnDir = 0;
                        }
                        else if (3 > ((direction + 3 - prevDirection) % 6))
                        {
                            turnDir = 1;
                        }
                        else
                        {
                            turnDir = -1;
                        }
                        prevDirection = direction;
                    }
                }
                else
                {
                    currentHexPos = nextHexPos;
                    // On the final hex, the next centre is extrapolated straight on. With a centre
                    // of (1,0,0) and moveEnd (0.5,0,0), nextHexPos becomes (2,0,0) and moveEnd
                    // becomes (1.5,0,0), so the last segment has no turn.
                    nextHexPos = currentHexPos + (currentHexPos - moveEnd) * 2;

                    moveStart = moveEnd;
                    moveEnd = currentHexPos - (currentHexPos - nextHexPos) / 2;
                    turnDir = 0;
                }

                if (path.Count <= 2)
                {
                    if ((GameLOS.IsUnitVisible(unit, App.game.scenario.playerAlliance, App.game.actualGameState)) && (destinationUnit != null) && (destinationUnit.visuals.animations.sequenceId == destinationUnitSequenceId))
                    {
                        // Fade time is 3 * (3 - count): 3 with two hexes left, 6 with one. The
                        // sequence id check skips a unit that has since started a new animation.
                        destinationUnit.visuals.FadePlate(-1, 3 * (3 - path.Count));
                    }

                    if (App.map.cityPlateManager.HasCityPlate(path[path.Count - 1]))
                    {
                        if (path[path.Count - 1].state.IsVisible(App.game.scenario.playerAlliance))
                        {
                            App.map.cityPlateManager.GetCityPlate(path[path.Count - 1]).PrepareFade(-1);
                        }
                    }
                }

                path.RemoveAt(0);

                if (GameLOS.CanUnitBeSeenOnHex(unit, currentHex, App.game.scenario.playerAlliance, App.game.actualGameState, true))
                {
                    // Fade-in time is 3 + 3*(anim speed - 0.5): 3 at speed 0.5, 4.5 at speed 1.
                    unit.visuals.Fade(1, (3f + 3f * (Settings.GetUnitAnimSpeed() - 0.5f)));
                    if (Settings.unitGlow == 1)
                    {
                        // With unit glow on, the glow follows the terrain or the first decoration
                        // of the hex just entered.
                        if (currentHex.GetTerrainTypeStats(App.game.actualGameState).glow || ((currentHex.decorations.Count > 0) && currentHex.decorations[0].type.glow))
                        {
                            for (int i = 0; i < models.modelId.Count; i++)
                            {
                                models.modelId[i].GetComponent<HighlightedObject>().ConstantOn();
                            }
                        }
                        else
                        {
                            for (int i = 0; i < models.modelId.Count; i++)
                            {
                                models.modelId[i].GetComponent<HighlightedObject>().ConstantOff();
                            }
                        }
                    }
                    if (unit.visuals.blip)
                    {
                        unit.visuals.blip.FadeOut();
                    }
                }
                else
                {
                    // Unseen units show the blip only where the hex is under radar sight.
                    if (unit.visuals.blip)
                    {
                        if (GameRadarLOS.IsHexVisible(currentHex, App.game.scenario.playerAlliance, App.game.actualGameState))
                        {
                            unit.visuals.blip.FadeIn();
                        }
                        else
                        {
                            unit.visuals.blip.FadeOut();
                        }
                    }
                    // A model that is still visible fades out over a time set by move speed and
                    // bonus, and its glow is cleared.
                    if (unit.visuals.visualStyle.alpha > 0)
                    {
                        unit.visuals.Fade(-1, AnimationControl.GetAnimMoveSpeed() * models.speedBonus);
                        if (Settings.unitGlow == 1)
                        {
                            for (int i = 0; i < models.modelId.Count; i++)
                            {
                                models.modelId[i].GetComponent<HighlightedObject>().ConstantOff();
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // An empty path means the last hex was consumed on an earlier call.
            pathFinished = true;
        }

        if (!pathFinished)
        {
            // Position comes from Functions.quadraticBezierPoint over moveTime with moveStart,
            // moveEnd and currentHexPos. The heading comes from the matching angle call.
            unit.visuals.transform.position = Functions.quadraticBezierPoint(moveTime, moveStart, moveEnd, currentHexPos);

            float angle = Functions.quadraticBezierAngle(moveTime, moveStart, moveEnd, currentHexPos);

            if (unit.state.unitType.rotateFormation == true) ///In case of boats or other special movement with "swimming" friendly movement
            {
                // Formation units turn the shared models transform as a whole rather than each
                // model, then call ResetPlateTransform.
                Quaternion rotation = Quaternion.Euler(0, 90 - angle, 0);
                models.transform.rotation = rotation;
                models.ResetPlateTransform();
            }
            else
            {
                float turn = 0;
                if (unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air) && (turnDir != 0))
                {
                    // The bank peaks at 20 degrees mid-segment and is 0 at both ends. For example,
                    // moveTime 0.25 gives 20*(1-0.5) = 10.
                    turn = turnDir * 20 * (1 - Mathf.Abs(moveTime * 2 - 1));
                }

                Quaternion rotation = Quaternion.Euler(0, 90 - angle, turn);
                for (int i = 0; i < models.modelId.Count; i++)
                {
                    if (unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air))
                    {
                        // The 15-degree air pitch is removed and re-applied around the new
                        // rotation, so it is kept.
                        models.modelId[i].transform.Rotate(new Vector3(-15, 0, 0), Space.Self);
                    }

                    models.modelId[i].transform.rotation = rotation;

                    if (unit.State(App.game.actualGameState).unitType.category.IsCategory(App.categories.air))
                    {
                        models.modelId[i].transform.Rotate(new Vector3(15, 0, 0), Space.Self);
                    }
                }

            }

            if (models.shadow != null)
            {
                models.shadow.UpdateOnce();
            }
        }
        else
        {
            // The final stretch snaps to the hex centre once the next frame's step would bring
            // moveTime to 0.5; until then the curve is followed.
            if (moveTime + AnimationControl.GetAnimMoveSpeed() * models.speedBonus * Time.deltaTime >= 0.5)
            {
                unit.visuals.transform.position = currentHexPos;
                actionStep = 2;
            }
            else
            {
                unit.visuals.transform.position = Functions.quadraticBezierPoint(moveTime, moveStart, moveEnd, currentHexPos);
            }
        }

        // Units with more than one model snap each model to the terrain height in world mode.
        if (unit.visuals.models.modelId.Count > 1)
        {
            if (App.map.modes.IsWorldMode())
            {
                for (int i = 0; i < models.modelId.Count; i++)
                {
                    models.modelId[i].transform.position = new Vector3(models.modelId[i].transform.position.x, Map.GetTerrainHeight(models.modelId[i].transform.position), models.modelId[i].transform.position.z);
                }
            }
        }

        if (models.turrets.Count > 0)
        {
            // Front turrets aim along the line from the current hex to the next hex, on the ground
            // plane.
            Quaternion quater = Quaternion.LookRotation((new Vector3(nextHexPos.x, 0f, nextHexPos.z) - new Vector3(currentHexPos.x, 0, currentHexPos.z)));

            for (int i = 0; i < models.turrets.Count; i++)
            {
                if (models.turrets[i].name.Substring(0, (models.turrets[i].name.Length - 1)) != "turretRear")
                {
                    models.turrets[i].rotation = Quaternion.RotateTowards(models.turrets[i].rotation, quater, AnimationControl.GetAnimRotationSpeed() * models.speedBonus * Time.deltaTime);
                    if ((int)models.turrets[i].rotation.eulerAngles.y != (int)quater.eulerAngles.y)
                    {
                        // Setting step 1 here overrides a step 2 set above, so Finish waits until
                        // every front turret is aligned to the whole degree.
                        actionStep = 1;
                    }
                }
                else
                {
                    // Rear turrets are locked to the hull heading turned 180 degrees.
                    models.turrets[i].rotation = models.modelId[0].transform.rotation * Quaternion.Euler(0, 180, 0);
                }
            }
        }

        if (wheels != null)
        {
            for (int i = 0; i < wheels.Count; i++)
            {
                // Wheels spin at 150 degrees per second, scaled by 1 + unit anim speed + the max
                // anim speed setting.
                wheels[i].transform.Rotate(150 * Time.deltaTime * (1 + Settings.GetUnitAnimSpeed() + Settings.maxAnimSpeed), 0, 0);
            }
        }

        //moves the blip with the units
        if (unit.visuals.blip)
        {
            unit.visuals.blip.transform.position = unit.visuals.transform.position;
        }
    }

    void Finish()
    {
        // Hands the unit over to the idle animation.
        unit.visuals.animations.SetAnimation("idle");
    }
}
