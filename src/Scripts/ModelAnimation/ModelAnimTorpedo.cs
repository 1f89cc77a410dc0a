/*
 * Plays a torpedo attack in four steps chosen by actionStep: read the target hex id, target unit
 * id and damage from the unit's animation data, start the torpedo effect, wait for its duration,
 * then return the unit to idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelAnimTorpedo : ModelAnimRunner
{
	Hex targetHex;
	Unit targetUnit;
	int damageDone;
	float effectDuration;
	EffectSequencePlayer effect;

	public override void Play()
	{
		switch(actionStep){
			case 0:
				PrepareAttack();
				break;
			case 1:
				Attack();
				break;
			case 2:
				Wait();
				break;
			case 3:
				Conclude();
				break;
		}
	}

	public void PrepareAttack(){
		targetHex = Map.GetHexById(unit.visuals.animations.data[0]);
		targetUnit = App.game.scenario.GetUnitById(unit.visuals.animations.data[1], App.game.actualGameState);

		// With a live target the shown damage comes from Combat.GetVisualDamage; without one the
		// raw data value is used, and the id from data[1] is still passed on to the effect.
		if(targetUnit != null)
			damageDone = Combat.GetVisualDamage(targetUnit, unit.visuals.animations.data[2]);
		else
			damageDone = unit.visuals.animations.data[2];

		if(unit.State(App.game.actualGameState).hex.x < targetHex.x)
			unit.facing = 1;
		else if(unit.State(App.game.actualGameState).hex.x > targetHex.x)
			unit.facing = 0;

		actionStep = 1;
	}
	void Attack(){
		EffectSequence torpedoEffect = null;
		// The effect is chosen by category id: 1 gives the surface torpedo and 2 the air torpedo.
		if(unit.state.unitType.category.id == 1)
			torpedoEffect = EffectManager.GetEffectSequenceByName("surfacetorpedo");
		if(unit.state.unitType.category.id == 2)
			torpedoEffect = EffectManager.GetEffectSequenceByName("airtorpedo");

		effectDuration = torpedoEffect.duration;
		this.effectPlayers.Add(App.map.effectManager.StartEffectSequencePlayer(torpedoEffect, models.controlPoints, 0, new List<int>{unit.id, unit.State(App.game.actualGameState).hex.id, targetUnit != null ? targetUnit.id : unit.visuals.animations.data[1], targetHex.id, damageDone}));
		tick = 0f;

		actionStep = 2;
	}
	void Wait(){
		tick += Time.deltaTime;
		// Example: a 2 second effect at 60 fps waits about 120 frames.
		if(tick >= effectDuration)
		{
			actionStep = 3;
			tick = 0f;
		}
	}
	void Conclude () {
		unit.visuals.animations.SetAnimation("idle");
	}
}
