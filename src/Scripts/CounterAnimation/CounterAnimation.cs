/*
 * Chooses the counter runner component for a named animation. Any existing runner is removed at
 * once, and a new one is added for the name, stamped with the current sequence id and bound to the
 * unit.
 */
using UnityEngine;

public class CounterAnimation : UnitAnimation {

	public UnitCounter counter;
	public GameObject actionArrow;

	private void Start() {
		actionArrow = (GameObject)Resources.Load("Prefabs/Markers/ArrowMarker");
	}

	public override void SetStyleAnimation(string anim) {
		CounterAnimRunner animator = gameObject.GetComponent<CounterAnimRunner>();
		if(animator != null) {
			// DestroyImmediate removes the old runner before the new one is added, leaving a
			// single runner for GetComponent to find.
			DestroyImmediate(animator);
			animator = null;
		}

		switch (anim) {
			case "idle":
				animator = gameObject.AddComponent<CounterAnimIdle>();
				break;
			case "aim":
				action = "idle";
				animator = gameObject.AddComponent<CounterAnimIdle>();
				break;
			case "move":
				animator = gameObject.AddComponent<CounterAnimMove>();
				break;
			case "warp":
				animator = gameObject.AddComponent<CounterAnimWarp>();
				break;
			case "attack":
				animator = gameObject.AddComponent<CounterAnimAttack>();
				break;
			case "kamikaze":
				animator = gameObject.AddComponent<CounterAnimAttack>();
				break;
			case "die":
				animator = gameObject.AddComponent<CounterAnimDie>();
				break;
			case "none":
				// Both 'none' and unknown names leave the object with no runner.
				return;
			default:
				return;
		}
		// These are set before the runner's first Update, so Play already has the unit and the
		// sequence id.
		animator.animSequenceId = unit.visuals.animations.sequenceId;
		animator.Init(unit);
	}
}
