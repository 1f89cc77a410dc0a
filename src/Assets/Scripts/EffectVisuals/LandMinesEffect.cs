/*
 * Plays a list of explosion effects one after another with a slightly randomized delay, then
 * removes this component. Init finds the unit and places the object on the target hex; Play runs
 * every frame, alternating impacts between random points near this object and random points near
 * the unit's hex.
 */
using UnityEngine;

public class LandMinesEffect : EffectVisuals {
	//options
	public string[] explosions;
	public float delay = 0.5f;

	//script
	private Unit unit;
	private Hex hex;
	private bool ownHex;
	private float tick;
	private int explosionCount;
	
	// Use this for initialization
	public override void Init () {
		if(data != null){
			// data[0] is the unit id and data[3] the target hex id. A dead unit has left its hex,
			// so its previous hex is used instead.
			unit = App.game.scenario.GetUnitById(data[0], App.game.actualGameState);
			hex = unit.state.hex;
			if(unit.IsDead()){
				hex = unit.state.prevHex;
			}
			transform.position = Map.GetHexById(data[3]).position;
		}
	}

	// Update is called once per frame
	public override void Play () {
		tick -= Time.deltaTime;
		if(tick <= 0){
			// Random.Range with int arguments returns -10 to 9, so a delay of 0.5 gives 0.40 to
			// 0.59 seconds. tick starts at 0, so the first explosion fires on the first Play.
			tick = delay + UnityEngine.Random.Range(-10,10) / 100.0f;
			// ownHex starts false, so the first explosion lands on the unit's hex. When hex is
			// null, every explosion goes to this object's position.
			if(ownHex || hex == null){
				ownHex = false;
				Vector3 pos = transform.position + new Vector3(UnityEngine.Random.Range(-0.4f, 0.4f), 0, UnityEngine.Random.Range(-0.4f, 0.4f));
				App.map.effectManager.PlayEffect(explosions[explosionCount], pos, data);
			}else{
				ownHex = true;
				Vector3 pos = hex.position + new Vector3(UnityEngine.Random.Range(-0.4f, 0.4f), 0, UnityEngine.Random.Range(-0.4f, 0.4f));
				App.map.effectManager.PlayEffect(explosions[explosionCount], pos, data);
			}
			explosionCount++;
			if(explosionCount == explosions.Length){
				// Destroy(this) removes only this component; the GameObject remains.
				Destroy(this);
			}
		}
	}
}
