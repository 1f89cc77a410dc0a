/*
 * Drives a unit counter's attack through frame steps chosen by actionStep. The steps place the
 * runner at the unit's hex, run the attack step, wait two seconds, then remove the runner.
 */
using UnityEngine;

public class CounterAnimAttack : CounterAnimRunner {

	public override void Play() {
		switch (actionStep) {
			case 0:
				Setup();
				break;
			case 1:
				Attack();
				break;
			case 2:
				Wait(2.0f);
				break;
			case 3:
				Close();
				break;
			default:
				break;
		}
	}

	private void Setup() {
		transform.position = unit.State(App.game.actualGameState).hex.position;
		actionStep = 1;
	}

	private void Attack() {
		Vector3 origin = unit.State(App.game.actualGameState).hex.position + new Vector3(0, 0.2f, 0);
		Vector3 target = Map.GetHexById(unit.visuals.animations.data[0]).position + new Vector3(0, 0.2f, 0);
	}

	private void Wait(float time) {
		// tick adds up frame times across frames, and at 2 seconds the step moves on to removal.
		tick += Time.deltaTime;
		if(tick >= time) {
			actionStep = 3;
		}
	}

	private void Close() {
		Destroy(this);
	}
}
