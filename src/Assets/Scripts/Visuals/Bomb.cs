/*
 * Drops a bomb from a unit's model toward that unit's hex: Init aims it and samples the landing
 * height, and Play moves it each frame until it falls below that height. On landing it either
 * plays an explosion and destroys itself, using the naval variant over unfrozen water, or hands
 * its data and attribute to nextComponent and disables itself so that component carries the effect
 * on.
 */
using UnityEngine;

public class Bomb : EffectVisuals
{
    public float forwardSpeed;
    private float deveation;
    public float speed = 0.5f;

    public string explosionEffect;
    public string explosionNavalEffect = string.Empty;
    public string splashEffect = string.Empty;

    private Vector3 direction;

    private float terrainHeight;

    private Unit unit;

    public Behaviour nextComponent;

    public override void Init()
    {
        deveation = Random.Range(0.0f, 0.3f);
        gameObject.transform.localScale = Vector3.one * attribute;
        unit = App.game.scenario.GetUnitById(data[0], App.game.actualGameState);

        transform.rotation = unit.visuals.models.modelId[0].transform.rotation;
        // Aims at the hex of unit data[0], shifted 0.2 toward -z, plus a small random jitter on x
        // and z.
        direction = (unit.state.hex.position - transform.position) + new Vector3(0, 0, -0.2f);
        direction += new Vector3(Random.Range(-0.03f, 0.03f), 0, Random.Range(-0.02f, 0.02f));

        // Height is sampled once at the expected landing point. Clamping it to -0.01 means that
        // over deeper terrain the fall still ends at -0.01.
        terrainHeight = Map.GetTerrainHeight(transform.position + direction);
        if (terrainHeight < -0.01f)
            terrainHeight = -0.01f;
    }

    public override void Play()
    {
        transform.Translate(direction * speed * Time.deltaTime, Space.World);
        transform.Rotate(new Vector3(3f * Time.deltaTime, 0, 0));
        transform.Translate(transform.forward * forwardSpeed * Time.deltaTime, Space.World);

        // Shrinks by 0.05 per second, so a bomb with attribute 1 is scaled to 0.95 after one
        // second.
        transform.localScale -= Vector3.one * (0.05f * Time.deltaTime);
        if (transform.position.y < terrainHeight)
        {
            if(nextComponent == null)
            {
                if (terrainHeight < 0.0f)
                {
                    if (Map.GetHexOnCoords(transform.position.x, transform.position.z).GetTerrainType().IsUnfrozenWater(App.game.actualGameState) && explosionNavalEffect != string.Empty)
                    {
                        App.map.effectManager.PlayEffect(explosionNavalEffect, transform.position,data);
                    }
                    else
                    {
                        App.map.effectManager.PlayEffect(explosionEffect, transform.position, data);
                    }
                }
                else
                {
                    App.map.effectManager.PlayEffect(explosionEffect, transform.position, data);
                }
                Destroy(gameObject);
            }
            else
            {
                // The handed-over data and attribute are set in this same frame, before the
                // enabled component's next Update reads them.
                nextComponent.enabled = true;
                (nextComponent as EffectVisuals).data = data;
                (nextComponent as EffectVisuals).attribute = attribute;
                enabled = false;
            }
        }
    }
}
