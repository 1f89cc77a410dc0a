/*
 * Plays the crash of an aircraft as a step machine driven by actionStep. Setup hides the plates
 * and stops propellers. It removes pulse-jet objects, or plays the out-of-fuel effect when there
 * are none, then enables shadow updates, clears glow, fades an empty city plate and picks a random
 * spin. The dive speeds up, drops, yaws and shrinks the models. In world mode over unfrozen water,
 * it splashes, swaps shaders, sinks during a 5-second pause, then sets the animation to "none" and
 * fades out. On reaching the terrain instead, it swaps in destroyed textures, plays burning and
 * explosion effects, and hides the unit.
 */
using System;
using UnityEngine;

/// <summary>
/// The AnimOutOfFuel class. For when a fixed-wing aircraft runs out of fuel.
/// </summary>
public class ModelAnimOutOfFuel : ModelAnimRunner
{
    /// <summary>
    /// Terrain height at the splash point, which is the level a sinking model stops at during
    /// Pause.
    /// </summary>
    float terrainHeight;
    float speed;
    /// <summary>
    /// Yaw factor picked once in Setup.
    /// </summary>
    float spin;
    Hex hex;

    public ModelAnimOutOfFuel()
    {
        
    }

    void Update()
    {
        switch (actionStep)
        {
            case 0: /// Prepare for the animation
                Setup();
                break;
            case 1: /// Dive
                Dive();
                break;
            case 2: /// Wait
                Pause(5);
                break;
            case 3: /// Fade
                Fade();
                break;
            case 4: /// close
                Close();
                break;
        }
    }

    void Setup()
    {
        // The crash is tied to the previous hex, which is used for the city plate and the water
        // tests.
        hex = unit.state.prevHex;

        unit.visuals.HidePlates();

        bool hasPulseJet = false;
        Transform[] transforms = (models.gameObject).GetComponentsInChildren<Transform>();
        // Propellers are stopped. Pulse-jet objects are destroyed after their parent's materials
        // are re-initialised.
        foreach (Transform childObj in transforms)
        {
            if (childObj.GetComponent<Propellor>() != null)
                childObj.GetComponent<Propellor>().Stop();
            if (childObj.GetComponent<PulseJet>() != null)
            {
                hasPulseJet = true;
                childObj.parent.GetComponent<HighlightedObject>().ReinitMaterials(); //disables the glow effect
                UnityEngine.Object.Destroy(childObj.gameObject);
            }
        }

        // The generic out-of-fuel effect plays only for aircraft without a pulse jet.
        if (hasPulseJet == false)
        {
            App.map.effectManager.PlayEffect("OutOfFuel", models.modelId[0].transform, new System.Collections.Generic.List<int> { });
        }

        Transform shadow = models.modelId[0].transform.Find("shadow");
        if (shadow != null)
            shadow.GetComponent<AirShadow>().update = true;

        if (Settings.unitGlow == 1)
        {
            foreach (GameObject gameObj in unit.visuals.models.modelId)
            {
                gameObj.GetComponent<HighlightedObject>().ConstantOff();
            }
        }

        if (App.map.cityPlateManager.HasCityPlateAndEmpty(hex))
        {
            App.map.cityPlateManager.GetCityPlate(hex).PrepareFade(1);
        }

        // The integer Random.Range excludes its maximum, so spin is one of -3 to 2; a spin of 0
        // gives no yaw.
        spin = UnityEngine.Random.Range(-3, 3);

        actionStep = 1;
    }

    void Dive()
    {
        // Speed rises by 0.2 per second. Each second, a model drops by speed, moves speed/6 in z,
        // pitches 10 degrees and shrinks 0.05 in scale, while its yaw changes by spin * speed per
        // call.
        speed += 0.2f * Time.deltaTime;
        foreach (GameObject gameObj in models.modelId)
        {
            gameObj.transform.Translate(Vector3.forward * 0.1f * Time.deltaTime);
            gameObj.transform.position = new Vector3(gameObj.transform.position.x, gameObj.transform.position.y - speed * Time.deltaTime, gameObj.transform.position.z + speed / 6 * Time.deltaTime);
            gameObj.transform.rotation = Quaternion.Euler(gameObj.transform.rotation.eulerAngles.x + 10 * Time.deltaTime, gameObj.transform.rotation.eulerAngles.y + spin * speed, gameObj.transform.rotation.eulerAngles.z);
            gameObj.transform.localScale = gameObj.transform.localScale - Vector3.one * 0.05f * Time.deltaTime;
        }

        if (App.map.modes.IsWorldMode())
        {
            if (Map.GetTerrainHeight(models.modelId[0].transform.position) < -0.01f)
            {
                // A splash needs world mode, terrain below -0.01, the model at or below -0.01 and
                // unfrozen water on the hex. It swaps every material to the air-over-water shader
                // and moves to the pause.
                if (models.modelId[0].transform.position.y <= -0.01f && hex.GetTerrainType().IsUnfrozenWater(App.game.actualGameState))
                {
                    App.map.effectManager.PlayEffect("WaterSplash", models.modelId[0].transform.position, new System.Collections.Generic.List<int> { });
                    terrainHeight = Map.GetTerrainHeight(models.modelId[0].transform.position); //prevents a bug (if the unit was a flying boat)
                    foreach (Material mat in models.materials)
                    {
                        mat.shader = App.map.shaderUnitAirWater;
                    }
                    actionStep = 2;
                    return;
                }
            }
        }

        // Otherwise, touching the terrain swaps each texture for one loaded from
        // "Units/Textures/Destroyed/" plus the same name plus ".tga". It plays burning and
        // explosion effects and jumps to step 4, skipping the pause and fade.
        if (models.modelId[0].transform.position.y <= Map.GetTerrainHeight(models.modelId[0].transform.position))
        {
            //Change of material to use destroyed vehicle textures
            foreach (Material mat in models.materials)
            {
                mat.mainTexture = LoadAsset.ModLoadTexture("Units/Textures/Destroyed/" + mat.mainTexture.name + ".tga", true, false);
            }

            App.map.effectManager.PlayEffect("VehicleBurning", models.modelId[0].transform, new System.Collections.Generic.List<int> { });
            App.map.effectManager.PlayEffect("VehicleExplosion", models.modelId[0].transform, new System.Collections.Generic.List<int> { });

            actionStep = 4;
        }
    }

    void Pause(float delay)
    {
        tick += Time.deltaTime;

        if (tick >= delay)
        {
            actionStep = 3;
            // tick is reset so it starts from zero for any later use.
            tick = 0;
        }

        // During the pause, a model over unfrozen water sinks 0.01 per second until it reaches the
        // stored terrain height.
        if (hex.GetTerrainType().IsUnfrozenWater(App.game.actualGameState))
        {
            if (models.modelId[0].transform.position.y > terrainHeight)
            {
                foreach (GameObject gameObj in models.modelId)
                {
                    gameObj.transform.Translate(Vector3.down * 0.01f * Time.deltaTime);
                }
            }
        }
    }

    void Fade()
    {
        // Sets the animation to "none" and fades the visuals out. actionStep is not changed here.
        unit.visuals.animations.SetAnimation("none");
        unit.visuals.Fade(-1);
    }

    void Close()
    {
        //We hide individual units at once so the unit animation (explosion) can finish properly
        unit.Hide();
    }
}
