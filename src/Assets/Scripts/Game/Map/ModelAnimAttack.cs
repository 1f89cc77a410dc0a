/*
 * Plays a unit's attack animation as a small state machine that advances through actionStep on
 * each Play call. PrepareAttack reads the target and the damage from the animation data and turns
 * the unit to face the target. Attack then starts a weapon effect sequence, Wait holds until that
 * effect's duration has passed, and Conclude returns the unit to idle. The fields carry results
 * from one step to the next, so the steps must run in this order. tick serves as the Wait timer
 * and also as a started flag on the infantry path.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelAnimAttack : ModelAnimRunner
{
	private Hex targetHex;
	private Unit targetUnit;
	private UnitType unitType;
	/// <summary>
	/// Damage value passed to the effect sequence; it is -1 when the target is hidden and the
	/// attack is not flagged as visible.
	/// </summary>
	private int damageDone;
	/// <summary>
	/// Seconds that Wait holds after the effect starts, copied from the chosen effect sequence's
	/// duration.
	/// </summary>
	private float effectDuration;
	/// <summary>
	/// The infantry effect is kept so that AttackInfantry can poll its done flag on later frames.
	/// </summary>
	private EffectSequencePlayer effect;
	
	public override void Play()
	{
		switch (actionStep)
		{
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
	
	public void PrepareAttack()
	{
		unitType = unit.state.unitType;
		// A unit that is dead takes its effects and class from unitTypeOnDeath instead of its
		// current state.
		if (unit.IsDead()) unitType = unit.unitTypeOnDeath;
		targetHex = Map.GetHexById(unit.visuals.animations.data[0]);
		targetUnit = App.game.scenario.GetUnitById(unit.visuals.animations.data[1], App.game.actualGameState);
		// The animation data holds the target hex id, target unit id, raw damage and a visibility
		// flag in slots 0 to 3. Damage is converted only when there is a target unit and the
		// damage is not -1; otherwise the raw slot is passed through as it is.
		if (targetUnit != null && unit.visuals.animations.data[2] != -1)
		{
			// Damage is shown if slot 3 is 1 or the player's alliance can see the target;
			// otherwise -1 is sent.
			if (unit.visuals.animations.data[3] == 1 || GameLOS.IsUnitVisible(targetUnit, App.game.scenario.playerAlliance, App.game.actualGameState))
			{
				damageDone = Combat.GetVisualDamage(targetUnit, (int)unit.visuals.animations.data[2]);
			}
			else
			{
				damageDone = -1;
			}
		}
		else damageDone = unit.visuals.animations.data[2];
		// Facing changes only when the target lies in another column. A unit at x 3 firing at x 5
		// gets facing 1, x 5 firing at x 3 gets 0, and an equal x keeps the current facing.
		if (unit.IsDeployed())
		{
			if (unit.State(App.game.actualGameState).hex.x < targetHex.x)
			{
				unit.facing = 1;
			}
			else if (unit.State(App.game.actualGameState).hex.x > targetHex.x)
			{
				unit.facing = 0;
			}
		}
		actionStep = 1;
	}
	
	private void Attack()
	{
		// Class id 0 takes the infantry path, which waits for its effect to finish before moving
		// to Wait. Every other class starts its effect and moves to Wait at once.
		if (unitType.uClass.id == 0) AttackInfantry();
		else AttackVehicle();
	}
	
	private void AttackVehicle()
	{
		// The sequence is picked from the target's type, or its on-death type if it is dead:
		// anti-air for air targets, anti-sub for submerged ones, otherwise the normal weapon. The
		// normal weapon is also used when the special effect is null. The int list passes attacker
		// id, attacker hex id, target id, target hex id and damage.
		if (targetUnit != null)
		{
			UnitType type = targetUnit.state.unitType;
			if (targetUnit.IsDead()) type = targetUnit.unitTypeOnDeath;
			if (type.category.IsCategory(App.categories.air) && unitType.antiAirEffect != null)
			{
				effectPlayers.Add(
					App.map.effectManager.StartEffectSequencePlayer(
						unitType.antiAirEffect, models.controlPoints, unit.state.unitType.antiAirEffectOffset,
						new List<int>()
						{
							unit.id, unit.State(App.game.actualGameState).hex.id,
							targetUnit.id, targetHex.id, damageDone
						}
					)
				);
				effectDuration = unitType.antiAirEffect.duration;
			}
			else if (type.submerged && unitType.antiSubEffect != null)
			{
				effectPlayers.Add(
					App.map.effectManager.StartEffectSequencePlayer(
						unitType.antiSubEffect, models.controlPoints, unit.state.unitType.antiSubEffectOffset,
						new List<int>()
						{
							unit.id, unit.State(App.game.actualGameState).hex.id,
							targetUnit.id, targetHex.id, damageDone
						}
					)
				);
				effectDuration = unitType.antiSubEffect.duration;
			}
			else
			{
				effectPlayers.Add(
					App.map.effectManager.StartEffectSequencePlayer(
						unitType.weaponEffect, models.controlPoints, unit.state.unitType.weaponEffectOffset,
						new List<int>()
						{
							unit.id, unit.State(App.game.actualGameState).hex.id,
							targetUnit.id, targetHex.id, damageDone
						}
					)
				);
				effectDuration = unitType.weaponEffect.duration;
			}
		}
		else
		{
			// With no target unit, the target id slot is -1 and the normal weapon effect is used.
			effectPlayers.Add(
				App.map.effectManager.StartEffectSequencePlayer(
					unitType.weaponEffect, models.controlPoints, unit.state.unitType.weaponEffectOffset,
					new List<int>()
					{
						unit.id, unit.State(App.game.actualGameState).hex.id,
						-1, targetHex.id, damageDone
					}));
			effectDuration = unitType.weaponEffect.duration;
		}
		// tick is reset so that Wait counts from zero.
		tick = 0;
		actionStep = 2;
	}
	
	private void AttackInfantry()
	{
		// A tick of 0 marks the first frame in this step. Setting it to 1 keeps the effect from
		// being started again on later frames while the step waits on effect.done.
		if (tick == 0)
		{
			tick = 1f;
			if (targetUnit != null)
			{
				UnitType type = targetUnit.state.unitType;
				if (targetUnit.IsDead()) type = targetUnit.unitTypeOnDeath;
				if (type.category.IsCategory(App.categories.air) && unitType.antiAirEffect != null)
				{
					effect = App.map.effectManager.StartEffectSequencePlayer(
						unitType.antiAirEffect, models.controlPoints, unit.state.unitType.antiAirEffectOffset,
						new List<int>()
						{
							unit.id, unit.State(App.game.actualGameState).hex.id,
							targetUnit.id, targetHex.id, damageDone
						}
					);
					effectDuration = unitType.antiAirEffect.duration;
				}
				else if (type.submerged && unitType.antiSubEffect != null)
				{
					effect = App.map.effectManager.StartEffectSequencePlayer(
						unitType.antiSubEffect, models.controlPoints, unit.state.unitType.antiSubEffectOffset,
						new List<int>()
						{
							unit.id, unit.State(App.game.actualGameState).hex.id,
							targetUnit.id, targetHex.id, damageDone
						}
					);
					effectDuration = unitType.antiSubEffect.duration;
				}
				else
				{
					effect = App.map.effectManager.StartEffectSequencePlayer(
						unitType.weaponEffect, models.controlPoints, unit.state.unitType.weaponEffectOffset,
						new List<int>()
						{
							unit.id, unit.State(App.game.actualGameState).hex.id,
							targetUnit.id, targetHex.id, damageDone
						}
					);
					effectDuration = unitType.weaponEffect.duration;
				}
			}
			else
			{
				effect = App.map.effectManager.StartEffectSequencePlayer(
					unitType.weaponEffect, models.controlPoints,
					new List<int>()
					{
						unit.id, unit.State(App.game.actualGameState).hex.id,
						-1, targetHex.id, damageDone
					}
				);
			}
			effectPlayers.Add(effect);
		}
		// This step repeats every frame until the effect reports done, then moves to Wait with
		// tick reset.
		if (effect.done)
		{
			tick = 0;
			actionStep = 2;
		}
	}
	
	private void Wait()
	{
		// Accumulates frame time. For example, with effectDuration 1.5 at 60 frames per second,
		// about 90 frames pass before step 3.
		tick += Time.deltaTime;
		if (tick >= effectDuration)
		{
			actionStep = 3;
			tick = 0;
		}
	}
	
	private void Conclude()
	{
		// Switching to idle ends the attack; actionStep is left at 3.
		unit.visuals.animations.SetAnimation("idle");
	}
}
