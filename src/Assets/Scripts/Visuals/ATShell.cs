/*
 * Plays an anti-tank shell's impact half a second after it starts, at the hex whose id is data[3],
 * then destroys the shell object. The effect depends on the target unit in data[2] (-1 means none)
 * and on data[4].
 */
using UnityEngine;

public class ATShell : EffectVisuals
{
    public string vehicleHitHeavy = "VehicleHit";
    public string vehicleHitLight = "ATRicochet";
    public string groundHit = "ExplosionLight";

    float timer = 0f;

    Vector3 targetPosition;
    UnitType targetType;

    public override void Init()
    {
        Hex hex = Map.GetHexById(data[3]);
        targetPosition = hex.position;
        if(data[2] != -1)
        {
            targetType = App.game.scenario.GetUnitById(data[2], App.game.actualGameState).state.unitType;
        }
    }

    public override void Play()
    {
        timer += Time.deltaTime;
        if (timer >= 0.5f)
        {
            // Rotating (0.1, 0.1, 0.1) by a random whole-degree yaw gives an offset 0.1 up and
            // about 0.14 sideways, so repeated hits do not land on one point.
            Vector3 newPosition = targetPosition + (Quaternion.AngleAxis((float)Random.Range(0, 360), Vector3.up)  * Vector3.one * 0.1f);
            if (targetType != null)
            {
                // Defense type id 1 picks the heavy effect when data[4] exceeds 1 and the light
                // one otherwise; other types and no target use groundHit.
                if (targetType.stats.defenseType.id == 1)
                {
                    if (data[4] > 1)
                    {
                        App.map.effectManager.PlayEffect(vehicleHitHeavy, newPosition, data);
                    }
                    else
                    {
                        App.map.effectManager.PlayEffect(vehicleHitLight, newPosition, data);
                    }
                }
                else
                {
                    App.map.effectManager.PlayEffect(groundHit, newPosition, data);
                }
            }
            else
            {
                App.map.effectManager.PlayEffect(groundHit, newPosition, data);
            }


            Destroy(gameObject);
        }
    }
}
