/*
 * Leaves two trail-rendered track marks behind a unit's first model. Init attaches this object to
 * that model. Play creates the marks when the unit becomes visible and detaches them when its
 * alpha reaches 0, so they stay on the ground. It destroys the marks and itself when a new
 * animation sequence starts, and destroys itself when the unit is not moving and no first mark
 * exists.
 */
using UnityEngine;

public class SkidMarks : EffectVisuals {
	//options
	public GameObject trackMark;
	public float vehicleWidth = 0.2f;
	
	//script
	private GameObject[] trackMarks = new GameObject[2];
	Unit unit;
	int animSequenceId;
	bool visible;
	
	// Use this for initialization
	public override void Init () {
		vehicleWidth = attribute;
		unit = App.game.scenario.GetUnitById(data[0], App.game.actualGameState);
		// The sequence id at creation identifies the animation this object belongs to; a change in
		// Play ends it.
		animSequenceId = unit.visuals.animations.sequenceId;
		transform.parent = unit.visuals.models.modelId[0].transform;
		transform.position = transform.parent.position;
		transform.rotation = transform.parent.rotation;
	}
	
	// Update is called once per frame
	public override void Play () {
		// visible starts false, so the first Play with a visible unit creates the marks. Detached
		// marks stay in the world, and a new pair is made when the unit reappears.
		if(visible){
			if(unit.visuals.visualStyle.alpha == 0){
				trackMarks[0].transform.parent = null;
				trackMarks[1].transform.parent = null;
				visible = false;
			}
		}else{
			if(unit.visuals.visualStyle.alpha > 0){
				CreateSkidmarks();
				visible = true;
			}
		}
		if(animSequenceId != unit.visuals.animations.sequenceId){
			Destroy(trackMarks[0]);
			Destroy(trackMarks[1]);
			Destroy(gameObject);
		}
		if(unit.visuals.animations.action != "move" && trackMarks[0] == null){
			Destroy(gameObject);
		}
	}
	
	void CreateSkidmarks(){
		// The rotation is reset so the offsets lie along world x, then restored so both marks
		// swing to either side of the vehicle. For example, width 0.2 at parent scale 1 gives +0.1
		// for i = 0 and -0.1 for i = 1.
		transform.rotation = Quaternion.identity;
		trackMarks = new GameObject[2];
		for(int i = 0; i < 2; i++){
			trackMarks[i] = (GameObject) Instantiate(trackMark, transform.position + new Vector3(vehicleWidth / 2 * (1 - 2 * i) * transform.parent.localScale.x, 0, 0), Quaternion.identity);
			trackMarks[i].transform.parent = transform;
		}
		transform.rotation = transform.parent.rotation;
		for(int i = 0; i < 2; i++){
			trackMarks[i].GetComponent<TrailRenderer>().enabled = true;
			trackMarks[i].SetActive(true);
		}
	}
}
