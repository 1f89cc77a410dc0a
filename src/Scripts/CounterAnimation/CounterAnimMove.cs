/*
 * Slides a unit counter along the hex path in its animation data as a chain of curves, one per
 * hex. Each curve runs from the midpoint of the edge it enters to the midpoint of the edge it
 * leaves, bent toward the hex centre. Setup runs once, then each frame advances the curve
 * parameter, and the walk ends on the last hex's centre before handing over to idle.
 */
using UnityEngine;
using System.Collections.Generic;


public class CounterAnimMove : CounterAnimRunner {

	private Vector3 moveStart;
	private Vector3 moveEnd;
	private float moveTime;
	private List<Hex> path = new List<Hex>();
	private Vector3 nextHexPos = new Vector3();
	private Vector3 currentHexPos = new Vector3();

	public override void Play() {
		switch (actionStep) {
			case 0:
				PrepareMove();
				break;
			case 1:
				Move();
				break;
			case 2:
				Finish();
				break;
			default:
				break;
		}
	}

	public void PrepareMove() {
		foreach(int id in unit.visuals.animations.data) {
			path.Add(Map.GetHexById(id));
		}

		// The first id is the start hex; data needs at least two ids, because path[0] is read
		// again after the removal.
		unit.visuals.transform.position = path[0].position;
		path.RemoveAt(0);
		currentHexPos = unit.visuals.transform.position;
		nextHexPos = new Vector3(path[0].position.x, path[0].GetTerrainType().GetHeight() , path[0].position.z);
		// moveStart lies half a hex behind the start and moveEnd halfway to the next hex; with
		// moveTime at 0.5, the first curve starts at its middle.
		moveStart = transform.position + (transform.position - nextHexPos) / 2;
		moveEnd = transform.position - (transform.position - nextHexPos) / 2;
		moveTime = 0.5f;

		App.map.effectManager.PlayEffect("CounterSlide", unit.visuals.transform, new List<int> { unit.id });

		actionStep = 1;
	}

	private void Move() {
		moveTime += Time.deltaTime * AnimationControl.GetAnimMoveSpeed();
	
		if(path.Count > 0) {
			// Checking the next frame's value makes the counter snap to moveEnd instead of
			// overshooting; subtracting 1 carries the leftover progress into the next curve.
			if(moveTime + AnimationControl.GetAnimMoveSpeed() * Time.deltaTime >= 1.0f) {
				unit.visuals.transform.position = moveEnd;
				moveTime -= 1;
				if(path.Count > 1) {
					currentHexPos = nextHexPos;
					nextHexPos = new Vector3(path[1].position.x, path[1].GetTerrainType().GetHeight() , path[1].position.z);
					moveStart = moveEnd;
					moveEnd = currentHexPos - (currentHexPos - nextHexPos) / 2;
				}
				else {
					currentHexPos = nextHexPos;
					// On the last hex the next centre is extrapolated, which places moveEnd at the
					// reflection of the entry midpoint through the hex centre.
					nextHexPos = currentHexPos + (currentHexPos - moveEnd) * 2;
					moveStart = moveEnd;
					moveEnd = currentHexPos - (currentHexPos - nextHexPos) / 2;
				}
				path.RemoveAt(0);
			}
			unit.visuals.transform.position = Functions.quadraticBezierPoint(moveTime, moveStart, moveEnd, currentHexPos);
		}
		else if(moveTime + AnimationControl.GetAnimMoveSpeed() * Time.deltaTime >= 0.5) {
			unit.visuals.transform.position = currentHexPos;
			actionStep = 2;
		}
		else {
			unit.visuals.transform.position = Functions.quadraticBezierPoint(moveTime, moveStart, moveEnd, currentHexPos);
		}
	}

	private void Finish() {
		unit.visuals.animations.SetAnimation("idle");
	}
}
