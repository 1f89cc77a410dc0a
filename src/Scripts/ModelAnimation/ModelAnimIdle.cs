/*
 * Plays a unit's resting animation as a step machine driven by actionStep, one step of work per
 * call to Play. Step 0 picks the unit type (the live type, or the on-death type), starts that
 * type's idle effect and seeds three random sway phases. Step 1 turns the hull and turrets toward
 * the unit's facing a little each call, until both are done or rotation is skipped. Step 2 then
 * loops: in world mode naval units bob and sway and air units hover. Once the unit is no longer
 * deployed, the runner removes its own component.
 */
using System;
using UnityEngine;

/// <summary>
/// The AnimIdle class. For idle animations.
/// </summary>
public class ModelAnimIdle : ModelAnimRunner
{
    /// <summary>
    /// Sway phases, seeded in Setup between -0.9 and 0.9 so units are out of step. Idle advances
    /// them and wraps them back by 1 once they reach 1.
    /// </summary>
    float xRock;
    float yRock;
    float zRock;

    /// <summary>
    /// Type used for all later decisions. It is set only in Setup, so step 0 must run before the
    /// other steps.
    /// </summary>
    UnitType unitType;

    public ModelAnimIdle()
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
                Setup();
                break;
            case 1: /// Rotating unit
                RotateToFacing();
                break;
            case 2: /// Looping game content
                Idle();
                break;
        }
    }

    void Setup()
    {
        if (unit.IsAlive())
        {
            unitType = unit.state.unitType;
        }
        else
        {
            unitType = unit.unitTypeOnDeath;
        }

        if (unitType.idleEffect != null)
        {
            App.map.effectManager.StartEffectSequencePlayer(unitType.idleEffect, models.controlPoints, new System.Collections.Generic.List<int> { this.unit.id });
        }

        actionStep = 1;
        //This creates a random number to rotate the units so it doesn't look uniform
        xRock = UnityEngine.Random.Range(-0.9f, 0.9f);
        yRock = UnityEngine.Random.Range(-0.9f, 0.9f);
        zRock = UnityEngine.Random.Range(-0.9f, 0.9f);
    }

    void RotateToFacing()
    {
        // && binds tighter than ||, so rotation is skipped when classic facings are on, or when
        // the chassis is static and has no turrets.
        if (Settings.classicUnitFacings != 0 || unitType.chassis.statisch && this.models.turrets.Count == 0) //if chassis is static we skip rotation anim
        {
            actionStep = 2;
            return;
        }
        // Facing 0 gives a yaw of -90 degrees; facing 1 gives 90 degrees.
        Quaternion targetRotation = Quaternion.Euler(0, 90 * (-1 + unit.facing * 2), 0);
        // Rear turrets aim at the hull's current heading turned 180 degrees, so they point
        // backwards.
        Quaternion targetTurretRotation = models.modelId[0].transform.rotation * Quaternion.Euler(0, 180, 0);

        bool rotatedToFinish = false;
        // Turrets start as finished and any turret off target clears the flag. With no turrets,
        // only the hull decides.
        bool turretFinished = true;
        //we want AT LEAST the chassis and the turrets at the same exact time: the turrets are rotating even with the unit showing a certain rotation
        if (models.turrets.Count > 0)
        {
            foreach (Transform tur in models.turrets)
            {
                // Drops the last character of the name, so "turretRear1" and "turretRear2" both
                // match.
                if (tur.name.Substring(0, (tur.name.Length - 1)) == "turretRear")
                {
                    tur.rotation = Quaternion.RotateTowards(tur.rotation, targetTurretRotation, AnimationControl.GetAnimRotationSpeed() * models.speedBonus * Time.deltaTime);
                    if ((int)tur.transform.rotation.eulerAngles.y == (int)targetRotation.eulerAngles.y)
                    {
                        turretFinished = false;
                    }
                }
                else
                {
                    tur.rotation = Quaternion.RotateTowards(tur.rotation, targetRotation, AnimationControl.GetAnimRotationSpeed() * models.speedBonus * Time.deltaTime);
                    // Angles are cut to whole degrees before comparing. So 90.4 and 90.0 count as
                    // equal, but 89.6 and 90.0 do not.
                    if ((int)tur.transform.rotation.eulerAngles.y != (int)targetRotation.eulerAngles.y)
                    {
                        turretFinished = false;
                    }
                }
            }
        }

        if (unitType.chassis.id != 11) //if unit is not a static chassis
        {
            foreach (GameObject gO in models.modelId)
            {
                // Air models carry a 15-degree pitch. It is undone before steering toward the
                // level target and put back afterwards, so the tilt survives the turn.
                if (unitType.category.IsCategory(App.categories.air))
                {
                    gO.transform.Rotate(new Vector3(-15, 0, 0), Space.Self);
                }

                gO.transform.rotation = Quaternion.RotateTowards(gO.transform.rotation, targetRotation, AnimationControl.GetAnimRotationSpeed() * models.speedBonus * Time.deltaTime);

                if (unitType.category.IsCategory(App.categories.air))
                {
                    gO.transform.Rotate(new Vector3(15, 0, 0), Space.Self);
                    if (models.shadow != null)
                    {
                        models.shadow.UpdateOnce();
                    }
                }
            }

            if ((int)models.modelId[0].transform.rotation.eulerAngles.y == (int)targetRotation.eulerAngles.y)
            {
                rotatedToFinish = true;
            }
        }
        else
        {
            // For chassis id 11 the hull is left unturned and counted as done, so only the turrets
            // can hold this step.
            rotatedToFinish = true;
        }

        if (rotatedToFinish && turretFinished)
        {
            actionStep = 2;
        }
    }

    void Idle()
    {
        // Once the unit is not deployed, the runner destroys its own component and does nothing
        // more.
        if (unit.IsDeployed() == false)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }

        if (App.map.modes.IsWorldMode())
        {

            if (unitType.category.IsCategory(App.categories.naval))
            {
                // Naval sway: the x, y and z phases grow at 1/4, 1/5 and 1/6 per second. The three
                // motions therefore take 4, 5 and 6 seconds per cycle and rarely line up.
                xRock += Time.deltaTime / 4;
                if (xRock >= 1)
                {
                    xRock--;
                }

                yRock += Time.deltaTime / 5;
                if (yRock >= 1)
                {
                    yRock--;
                }

                zRock += Time.deltaTime / 6;
                if (zRock >= 1)
                {
                    zRock--;
                }


                for (int i = 0; i < models.modelId.Count; i++)
                {
                    // Sin(phase*4π) tilts pitch and roll by at most 1 degree, twice per cycle,
                    // while keeping the current yaw.
                    models.modelId[i].transform.rotation = Quaternion.Euler(new Vector3(Mathf.Sin(xRock * Mathf.PI * 4), models.modelId[i].transform.rotation.eulerAngles.y, Mathf.Sin(zRock * Mathf.PI * 4)));
                    // Height is set outright, not added. With yRock 0.5, sin(π/2)=1 gives
                    // -0.02+0.01 = -0.01. A phase still negative from Setup can dip to -0.03.
                    models.modelId[i].transform.position = new Vector3(models.modelId[i].transform.position.x, -0.02f + Mathf.Sin(yRock * Mathf.PI) / 100, models.modelId[i].transform.position.z);
                    if (unitType.submerged == true)
                    {
                        // Submerged units sit a further 0.02 lower.
                        models.modelId[i].transform.position = models.modelId[i].transform.position + new Vector3(0, -0.02f, 0f);
                    }
                }
            }
            else if (unitType.category.IsCategory(App.categories.air))
            {
                // Air hover runs on one 20-second phase. Sin(phase*8π) makes four bobs per cycle,
                // one every 5 seconds.
                yRock += Time.deltaTime / 20;
                if (yRock >= 1)
                {
                    yRock--;
                }


                // Only the first model is placed: 0.6 above the visuals root, 0.25 back in z,
                // bobbing by ±0.01.
                models.modelId[0].transform.position = new Vector3(unit.visuals.transform.position.x, unit.visuals.transform.position.y + 0.6f + Mathf.Sin(yRock * Mathf.PI * 8) / 100, unit.visuals.transform.position.z - 0.25f);
                // The up-to-1-degree pitch sway is written between removing and restoring the
                // 15-degree air tilt, so the tilt is kept.
                models.modelId[0].transform.Rotate(new Vector3(-15, 0, 0), Space.Self);
                models.modelId[0].transform.rotation = Quaternion.Euler(new Vector3(Mathf.Sin(yRock * Mathf.PI * 8), models.modelId[0].transform.rotation.eulerAngles.y, models.modelId[0].transform.rotation.eulerAngles.z));
                models.modelId[0].transform.Rotate(new Vector3(15, 0, 0), Space.Self);
            }
        }
    }
}
