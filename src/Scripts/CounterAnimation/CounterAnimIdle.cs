/*
 * Idle counter runner: the first frame sets step 1, which then does nothing each frame.
 */
using UnityEngine;

public class CounterAnimIdle : CounterAnimRunner {

	public override void Play() {
		switch (actionStep) {
			case 0:
				Setup();
				break;
			case 1:
				Idle();
				break;
		}
	}

	private void Setup() {
		actionStep = 1;
	}

	private void Idle() {
		
	}
}
