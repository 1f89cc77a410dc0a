/*
 * Teleports a counter between the first two hexes of its animation data. It fades out at the first
 * hex, jumps to the second once alpha reaches zero, fades in, then hands over to idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class CounterAnimWarp : CounterAnimRunner {

	private List<Hex> path = new List<Hex>();

	public override void Play() {
		switch (actionStep) {
			case 0:
				PrepareWarp();
				break;
			case 1:
				Fade();
				break;
			case 2:
				Warp();
				break;
			case 3:
				Finish();
				break;
			default:
				break;
		}
	}

	private void PrepareWarp() {
		foreach(int id in unit.visuals.animations.data) {
			path.Add(Map.GetHexById(id));
		}
		unit.visuals.transform.position = path[0].position;

		// Facing follows the change in x from the previous hex to the current one; equal x leaves
		// facing as it was.
		if(unit.State(App.game.actualGameState).prevHex.x < unit.State(App.game.actualGameState).hex.x) {
			unit.facing = 1;
		}
		else if(unit.State(App.game.actualGameState).prevHex.x > unit.State(App.game.actualGameState).hex.x) {
			unit.facing = 0;
		}

		unit.visuals.Fade(-1);
		actionStep = 1;
	}

	private void Fade() {
		// This waits for alpha to be exactly zero, so the jump happens only after the fade-out has
		// fully completed.
		if(unit.visuals.counter.alpha == 0f) {
			actionStep = 2;
		}
	}

	private void Warp() {
		unit.visuals.transform.position = path[1].position;
		unit.visuals.Fade(1);
		actionStep = 3;
	}

	private void Finish() {
		unit.visuals.animations.SetAnimation("idle");
	}
}
