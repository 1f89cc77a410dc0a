/*
 * Plays a burst of impact effects scattered around the target hex, one per interval after an
 * initial delay, with the shot count taken from attribute. Naval targets get a random water splash
 * or ship hit, and ship hits land at half the radius; other targets get a land hit.
 */
using UnityEngine;

public class VolleyFire : EffectVisuals {
	//options
	public int shots;
	public float delay = 1;
	public float interval = 0.3f;
	public float accuracy = 0.2f;
	public string waterHit = "WaterSplashSmall";
	public string landHit = "ExplosionMedium";
	public string shipHit = "ShipHit";
	
	//script
	float timer;
	Vector3 targetPosition;
	UnitType targetType; //type of target
	int damage;
	private bool[,] hitSequences = {{true,true},{true,true}};

	// Use this for initialization
	public override void Init () {
		Hex hex = Map.GetHexById(data[3]);
		targetPosition = hex.position;
		targetType = App.game.scenario.GetUnitById(data[2], App.game.actualGameState).state.unitType;
		shots = (int)attribute;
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
				if(targetType.category.IsCategory(App.categories.naval)){
					if(Random.Range(0, 2) == 0){
						// Vector3.one turned about the vertical by 0 to 359 whole degrees keeps
						// its height, so the offset is raised by accuracy and lies on a horizontal
						// circle of radius accuracy × √2.
						Vector3 p = targetPosition + Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * Vector3.one * accuracy;
						App.map.effectManager.PlayEffect(waterHit, p, data);
                    }else{
						Vector3 p = targetPosition + Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * Vector3.one * accuracy / 2;
						App.map.effectManager.PlayEffect(shipHit, p, data);
                    }
                }else{
					Vector3 p = targetPosition + Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * Vector3.one * accuracy;
					App.map.effectManager.PlayEffect(landHit, p, data);
			    }
            }
            // Counting down, shots 3 fires at 0, interval and 2 × interval, then the object is
            // destroyed after the third. An attribute of 1 or less gives a single impact.
            if(shots > 1){
                timer = interval;
                shots--;
            }else{
                Destroy(gameObject);
            }
        }
	}
}
