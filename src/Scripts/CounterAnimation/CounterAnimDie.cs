/*
 * Plays a unit counter's death: the counter is placed on the unit's previous hex, starts fading
 * out, and floats upward with growing speed until it is fully transparent or its visuals are gone.
 */
using UnityEngine;

public class CounterAnimDie : CounterAnimRunner {
	float ascencionSpeed = 0.1f;
	float ascencionAcceleration = 0.01f;

	public override void Play() {
		switch (actionStep) {
			case 0:
				Prepare();
				break;
			case 1:
				Ascend();
				break;
			case 2:
				Finish();
				break;
			default:
				break;
		}
	}

	private void Prepare() {
		unit.visuals.transform.position = unit.state.prevHex.position;
		// Index 1 minus field picks the other slot of that hex, so field must be 0 or 1; if that
		// slot is occupied, this counter is lifted 0.1 above it.
		if(unit.state.prevHex.state.units[1-unit.unitTypeOnDeath.field] != null)//To block air units
			unit.visuals.transform.Translate(Vector3.up * 0.1f);
		unit.visuals.Fade(-1, 1.0f);
		actionStep = 1;
	}

	private void Ascend() {
		if(unit.visuals == null || unit.visuals.counter.alpha == 0f) {
			actionStep = 2;
		}
		else {
			unit.visuals.transform.Translate(Vector3.up * Time.deltaTime * ascencionSpeed);
			// Speed grows by 0.01 per second, so it goes from 0.1 to 0.11 after one second of
			// ascent.
			ascencionSpeed += ascencionAcceleration * Time.deltaTime;
		}
	}

	private void Finish() {

	}
}
