/*
 * Base for counter animation runners: Unity calls Update each frame, which runs the subclass Play
 * step selected by actionStep.
 */
using UnityEngine;

public class CounterAnimRunner : MonoBehaviour {
	public Unit unit;
	public UnitCounter counter;
	public int actionStep;
	public float tick = 0.0f;

	public int animSequenceId;

	public void Init(Unit unit) {
		this.unit = unit;
		counter = unit.visuals.counter;
	}

	void Update() {
		Play();
	}

	public virtual void Play() {
		
	}

	/// <summary>
	/// Removes the runner once the unit's sequence id differs from the one stamped at creation, or
	/// the unit has no hex.
	/// </summary>
	public void TerminationCheck() {
		if(unit.visuals.animations.sequenceId != animSequenceId || unit.state.hex == null) {
			Destroy(this);
		}
	}
}
