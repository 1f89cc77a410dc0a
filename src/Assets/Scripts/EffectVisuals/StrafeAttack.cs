/*
 * Plays rows of impact effects across the target hex along the attacker's facing: each row holds
 * one impact per gun, side by side. Init reads the attacker (data[0]), the target hex (data[3])
 * and the target unit (data[2]), and takes the gun count from attribute. Play waits out delay,
 * then fires a row every interval.
 */
using UnityEngine;

public class StrafeAttack : EffectVisuals {
	//options
	public int shots = 5;
	public int guns = 2;
	public float delay;
	public float interval = 0.3f;
	public float accuracy = 0.2f;
	public float gunsSpread = 0.15f;
	public float impactSpread = 0.1f;
	public string waterHit = "WaterSplashSmall";
	public string landHit = "ExplosionMedium";
	public string shipHit = "ShipHit";
	
	//script
	float timer;
	UnitType targetType; //type of target
	int damage;
	int shotsFired;
	Vector3 forward;
	Vector3 sideways;
	float angle;
	Vector3 impactPosition;

    // Use this for initialization
    public override void Init()
    {
        Unit unit = App.game.scenario.GetUnitById(data[0], App.game.actualGameState);
        Hex hex = Map.GetHexById(data[3]);
        transform.rotation = unit.visuals.models.modelId[0].transform.rotation;
        // Air attackers get an extra 15-degree pitch about world x before the direction vectors
        // are derived.
        if (unit.state.unitType.category.id == (int)App.categories.air)
        {
            transform.Rotate(new Vector3(-15, 0, 0), Space.World);
        }
        forward = Functions.GetAngleVector(transform.rotation.eulerAngles.y) * impactSpread;
        // The start point is set back by half of (shots - 1) steps. For example, 5 shots with
        // impactSpread 0.1 start 0.2 before the hex. shotsFired runs from 0 to shots, so six rows
        // land, ending 0.3 past it.
        transform.position = hex.position - (forward * (shots - 1) / 2);
        sideways = Functions.GetAngleVector(transform.rotation.eulerAngles.y + 90) * gunsSpread;
        targetType = App.game.scenario.GetUnitById(data[2], App.game.actualGameState).state.unitType;
        guns = (int)attribute;
        damage = data[4];
    }

	// Update is called once per frame
	public override void Play () {
		if(delay > 0){
			delay -= Time.deltaTime;
		}
		else if(timer > 0){
			timer -= Time.deltaTime;
		}
		else{
			if(targetType != null){
                for(int i = 0; i < guns; i++){
                    Vector3 p = transform.position + (forward * shotsFired);
                    // Guns are centred on the row. For example, 2 guns with gunsSpread 0.15 fire
                    // at -0.075 and +0.075.
                    p += (-sideways * (guns - 1) / 2) + (sideways * i);
				    if(targetType.category.IsCategory(App.categories.naval)){
					    // Against naval targets, each impact is a water splash or a ship hit with
					    // equal chance.
					    if(Random.Range(0, 2) == 0){
						    App.map.effectManager.PlayEffect(waterHit, p, data);
                        }else{
						    App.map.effectManager.PlayEffect(shipHit, p, data);
                        }
                    }else{
					    App.map.effectManager.PlayEffect(landHit, p, data);
			        }
                }
            }
            if(shotsFired < shots){
                timer = interval;
                shotsFired++;
            }else{
                Destroy(gameObject);
            }
        }
	}
}
