/*
 * Looks up the moving unit from data[0] and resolves through EffectManager each effect named in
 * its unit type's move sequence, skipping "end" and "damage".
 */
using UnityEngine;

public class MoveSound : EffectVisuals {
	// Use this for initialization
	public override void Init () {
		Unit unit = App.game.scenario.GetUnitById(data[0], App.game.actualGameState);
			EffectSequence effects = unit.State(App.game.actualGameState).unitType.moveEffect;
			for(int i = 0; i < effects.type.Count; i++){
				if(effects.type[i] != "end" && effects.type[i] != "damage"){
					Effect effect = EffectManager.GetEffectByName(effects.type[i]);
				}
		}
	}
}
