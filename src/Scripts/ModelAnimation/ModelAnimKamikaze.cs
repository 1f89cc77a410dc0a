/*
 * Plays a unit's suicide attack as a step machine driven by actionStep. Setup reads the target
 * hex, target unit and damage from the animation data and starts the on-death weapon effect. It
 * also hides the attacker's plates, shows the target's plates, fades an empty city plate on the
 * origin hex and turns on shadow updating. Next, units of category id 2 dive with easing, spin and
 * shrinking, while all others charge forward along their heading. An explosion effect follows,
 * chosen by category, and the unit is then hidden.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The AnimKamikaze class. For kamikaze animations.
/// </summary>
public class ModelAnimKamikaze : ModelAnimRunner
{
    Hex currentHex; // The origin hex
    Hex targetHex; // The target hex
    Unit targetUnit; // The target attacked unit

    /// <summary>
    /// Damage shown for the hit. It is passed through Combat.GetVisualDamage when the target unit
    /// is found; otherwise the raw value from the animation data is used.
    /// </summary>
    int damageDone; // The calculated damage

    /// <summary>
    /// Ramp factor shared by Dive and Charge. It starts at 0, so motion eases in.
    /// </summary>
    float acceleration;

    public ModelAnimKamikaze()
    {

    }

    void Update()
    {
        switch (actionStep)
        {
            case 0: /// Prepare for the animation
                Setup();
                break;
            case 1: /// Start going
                // Units whose category id is 2 dive; all others charge.
                if (unit.state.unitType.category.id == 2)
                {
                    Dive();
                }
                else
                {
                    Charge();
                }
                break;
            case 2: /// Exploding
                Explode();
                break;
            case 3: /// To close or not to close?
                Close();
                break;
        }
    }

    void Setup()
    {
        currentHex = unit.state.prevHex;
        // The animation data holds the target hex id at index 0, the target unit id at index 1 and
        // the damage at index 2.
        targetHex = Map.GetHexById(unit.visuals.animations.data[0]);
        targetUnit = App.game.scenario.GetUnitById(unit.visuals.animations.data[1], App.game.actualGameState);

        if (targetUnit != null)
            damageDone = Combat.GetVisualDamage(targetUnit, unit.visuals.animations.data[2]);
        else
            damageDone = unit.visuals.animations.data[2];

        // The on-death weapon effect receives, in order: the unit id, the unit's hex id, the
        // target unit id, the target hex id and the damage.
        App.map.effectManager.StartEffectSequencePlayer(unit.unitTypeOnDeath.weaponEffect, models.controlPoints, new System.Collections.Generic.List<int> { this.unit.id, unit.State(App.game.actualGameState).hex.id, unit.visuals.animations.data[1], targetHex.id, damageDone });

        unit.visuals.HidePlates();
        if (targetUnit != null)
            targetUnit.visuals.ShowPlates();

        //make city plate, if any, empty
        if (App.map.cityPlateManager.HasCityPlateAndEmpty(currentHex))
        {
            App.map.cityPlateManager.GetCityPlate(currentHex).PrepareFade(1);
        }

        Transform shadow = models.modelId[0].transform.Find("shadow");
        // Shadow updating is switched on so the shadow follows the falling model.
        if (shadow != null)
            shadow.GetComponent<AirShadow>().update = true;

        actionStep = 1;
    }

    void Dive()
    {
        // Acceleration grows by 0.5 per second and holds at 1, so full speed is reached after 2
        // seconds.
        if (acceleration < 1f)
            acceleration += Time.deltaTime * 0.5f;
        else
            acceleration = 1f;

        foreach (GameObject gameObj in models.modelId)
        {
            gameObj.transform.Rotate(new Vector3(-15, 0, 0), Space.Self);
            // At full acceleration, each model drops 1.8 and moves 0.5 in z per second, pitches
            // and rolls 80 degrees per second, and shrinks by 1 unit of scale per second.
            gameObj.transform.position = new Vector3(gameObj.transform.position.x, gameObj.transform.position.y - 1.8f * Time.deltaTime * acceleration, gameObj.transform.position.z + 0.5f * Time.deltaTime * acceleration);
            gameObj.transform.rotation = Quaternion.Euler(gameObj.transform.rotation.eulerAngles.x + 80 * Time.deltaTime * acceleration, gameObj.transform.rotation.eulerAngles.y, gameObj.transform.rotation.eulerAngles.z + 80 * Time.deltaTime * acceleration);
            gameObj.transform.localScale = gameObj.transform.localScale + Vector3.one * -1f * Time.deltaTime * acceleration;
            if (currentHex.id != targetHex.id)
            {
                // Forward travel of 4 per second is added only when the target is another hex; a
                // dive onto its own hex falls in place.
                gameObj.transform.Translate(Vector3.forward * Time.deltaTime * acceleration * 4);
            }
            gameObj.transform.Rotate(new Vector3(15, 0, 0), Space.Self);
        }

        // The dive ends when the first model reaches y -0.01 or lower, or comes within 0.2 above
        // the terrain.
        if (-0.01f >= models.modelId[0].transform.position.y)
        {
            actionStep = 2;
        }
        else if (Map.GetTerrainHeight(models.modelId[0].transform.position) + 0.2f >= models.modelId[0].transform.position.y)
        {
            actionStep = 2;
        }
    }

    void Charge()
    {
        // Acceleration climbs at (1 + move speed) per second up to the move speed. With a speed of
        // 2, it gets there in about 2/3 of a second.
        if (acceleration < AnimationControl.GetAnimMoveSpeed())
            acceleration += Time.deltaTime * (1f + AnimationControl.GetAnimMoveSpeed());
        else
            acceleration = AnimationControl.GetAnimMoveSpeed();

        // tick sums the distance moved, matching each Translate, so the charge ends after 0.8
        // units of travel.
        tick += Time.deltaTime * acceleration;

        foreach (GameObject gameObj in models.modelId)
        {
            gameObj.transform.Translate(Vector3.forward * Time.deltaTime * acceleration);
        }

        if (tick >= 0.8f)
        {
            actionStep = 2;
        }
    }

    void Explode()
    {
        foreach (GameObject gameObj in models.modelId)
        {
            // One effect plays per model. In the last branch, every one of them is placed on the
            // first model.
            if (unit.state.unitType.category.id == 0)
            {
                App.map.effectManager.PlayEffect("VehicleExplosion", gameObj.transform, new System.Collections.Generic.List<int> { });
            }
            else if (unit.state.unitType.category.id == 1)
            {
                App.map.effectManager.PlayEffect("NavalMineExplosion", gameObj.transform, new System.Collections.Generic.List<int> { });
            }
            else
            { // Visuals for the destroyed object and direct hit
                App.map.effectManager.PlayEffect("KamikazeExplosion", models.modelId[0].transform, new System.Collections.Generic.List<int> { });
            }
        }
        actionStep = 3;
    }

    void Close()
    {
        //We hide individual units at once so the unit animation can finish properly
        unit.Hide();
        actionStep = 0;
    }
}
