/*
 * Plays a combat exchange from int rows, one per unit and parallel to units. Column 0 is the unit
 * id, 2 a target unit id or -1, 3 a target hex id, 4 a damage value or negative code, 6 a hex id
 * or -1, and 8 a per-unit value. Play advances a step counter once per frame: Setup sorts rows
 * into attacker, defender and supporters, timed arrows show attack, support and counter-attack,
 * dead units die, and Close runs once every owned unit is idle. TerminationCheck aborts and
 * settles units when ownership or the target hex changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SequenceCountersAttack : AnimationSequence
{
	private float tick;
	private bool done;
	private Hex defenderRetreatHex;
	private Hex attackerBlockedHex;
	private float killTime;
	private Unit attacker;
	private int attackerIndex;
	private Unit defender;
	/// <summary>
	/// Stays -1 when no row matches the defender, and Setup then drops the defender.
	/// </summary>
	private int defenderIndex = -1;
	private bool attackerFired;
	/// <summary>
	/// For each row, the index of the row whose unit id equals its target id, or 0 when none
	/// matches.
	/// </summary>
	private int[] linkToTargetIndex;
	private List<int> attackSupport = new List<int>();
	private List<int> defenseSupport = new List<int>();
	private Unit hexOccupant;
	private List<Unit> blastTargets = new List<Unit>();
	/// <summary>
	/// Per row, whether the target's plates were already refreshed after the unit left this
	/// sequence. Rows without a target start true.
	/// </summary>
	private bool[] unitDamageDone;
	private float delay;
	private int sequenceStep;
	private Hex location;

	/// <summary>
	/// The outer lists are copied, so dropping rows leaves the caller's lists intact. The inner row
	/// lists stay shared, so Setup's damage sums also change the caller's rows. A row coded -2 in
	/// column 4 is dropped when its unit is held by an existing sequence whose object name isn't
	/// "idle".
	/// </summary>
	public override void FilterUnits()
	{
		units = new List<Unit>(units);
		data = new List<List<int>>(data);

		for (int i = 0; i < units.Count; i++)
		{
			if (data[i][4] != -2)
				continue;

			AnimationSequence animationSequence = Map.GetAnimationControl().GetSequenceById(units[i].visuals.animations.sequenceId);
			if (animationSequence == null || animationSequence.name == "idle")
				continue;

			units.RemoveAt(i);
			data.RemoveAt(i);
			// Steps back so the row shifted into index i is not skipped.
			i--;
		}
	}

	/// <summary>
	/// Each wait adds Time.deltaTime to tick and resets tick to 0 when it moves on.
	/// </summary>
	public override void Play()
	{
		if (sequenceStep == 0)
		{
			Setup();
		}
		else if (sequenceStep == 1)
		{
			if (defender != null)
			{
				List<int> result;
				// The third value is 10 when the defender's own row has a target, the same test
				// that gates the counter-attack in step 5, and 0 otherwise.
				if (data[defenderIndex][2] != -1)
				{
					result = new List<int>
					{
						data[attackerIndex][3],
						Combat.GetVisualDamage(defender, data[attackerIndex][4]),
						10,
						defender.id
					};
				}
				else
					result = new List<int>
					{
						data[attackerIndex][3],
						Combat.GetVisualDamage(defender, data[attackerIndex][4]),
						0,
						defender.id
					};

				App.map.effectManager.PlayEffect
				(
					"AttackArrow",
					attacker.visuals.transform.position,
					result
				);
			}

			// Each attack supporter still held gets an outflank arrow toward the attacker's target
			// hex.
			foreach (int supportIndex in attackSupport)
			{
				Unit unit = units[supportIndex];
				if (unit.visuals == null)
					continue;
				if (!UnitSequenceMatch(unit))
					continue;
				App.map.effectManager.PlayEffect
				(
					"OutflankArrow",
					unit.visuals.transform.position,
					new List<int> {
					data[attackerIndex][3],
					-1,
					0,
					-1
				}
				);
			}

			sequenceStep = 2;
		}
		else if (sequenceStep == 2)
		{
			tick += Time.deltaTime;
			if (tick >= 1f)
			{
				tick = 0f;
				// After 1 s, defense support runs first if there is any. Next comes the
				// counter-attack if the defender has a target, otherwise deaths are resolved at
				// once.
				if (defenseSupport.Count > 0)
					sequenceStep = 3;
				else if (defender != null && data[defenderIndex][2] != -1)
					sequenceStep = 5;
				else
					sequenceStep = 7;
			}
		}
		else if (sequenceStep == 3)
		{
			// Defense supporters point at the attacker's hex.
			foreach (int supportIndex in defenseSupport)
			{
				Unit unit = units[supportIndex];
				if (unit.visuals == null)
					continue;
				if (!UnitSequenceMatch(unit))
					continue;
				App.map.effectManager.PlayEffect
				(
					"SupportArrow",
					unit.visuals.transform.position,
					new List<int> {
					attacker.state.hex.id,
					-1,
					0,
					-1
				});
			}
			sequenceStep = 4;
		}
		else if (sequenceStep == 4)
		{
			tick += Time.deltaTime;
			if (tick >= 0.5f)
			{
				tick = 0f;
				if (defender != null && data[defenderIndex][2] != -1)
					sequenceStep = 5;
				else
					sequenceStep = 7;
			}
		}
		else if (sequenceStep == 5)
		{
			// The counter-attack arrow goes from the defender back to the attacker and uses the
			// defender's own column-4 value.
			App.map.effectManager.PlayEffect
				(
					"AttackArrow",
					defender.visuals.transform.position,
					new List<int> {
					attacker.state.hex.id,
					Combat.GetVisualDamage(attacker, data[defenderIndex][4]),
					10,
					attacker.id
				}
				);
			sequenceStep = 6;
		}
		else if (sequenceStep == 6)
		{
			tick += Time.deltaTime;
			if (tick >= 1f)
			{
				tick = 0f;
				sequenceStep = 7;
			}
		}
		else if (sequenceStep == 7)
		{
			foreach (Unit unit in units)
			{
				if (unit == null)
					continue;
				if (unit.visuals == null)
					continue;
				if (!UnitSequenceMatch(unit))
					continue;
				if (unit.IsDead())
				{
					// Finds the unit's row by id and falls back to row 0 if none matches.
					int dataIndex = 0;
					for (int i = 0; i < data.Count; i++)
					{
						if (data[i][0] != unit.id)
							continue;
						dataIndex = i;
						break;
					}
					unit.visuals.animations.SetAnimation
					(
						"die",
						new List<int> { data[dataIndex][8] }
					);
				}
				else if (defender != null && unit.id == defender.id && defenderRetreatHex != null)
				{
					// Starts the chained next sequence now, while deaths play, and clears the link
					// so Close does not start it again.
					nextSequence.Init(false);
					nextSequence = null;
				}
			}

			sequenceStep = 8;
		}
		else if (sequenceStep == 8)
		{
			// This step repeats each frame until every owned unit is "idle" or "none".
			done = true;
			foreach (Unit unit in units)
				if (unit != null && unit.visuals != null && UnitSequenceMatch(unit) && unit.visuals.animations.action != "idle" && unit.visuals.animations.action != "none")
					done = false;
			if (done)
				Close();
		}
	}

	/// <summary>
	/// Row 0 is taken as the attacker, so attackerIndex keeps its default of 0. Rows whose unit
	/// isn't found are skipped before sequenceStep is set, so Play stays in step 0 until a row with
	/// a known unit is read.
	/// </summary>
	private void Setup()
	{
		for (int i = 0; i < data.Count; i++)
		{
			List<int> attackData = data[i];

			Unit unit = App.game.scenario.GetUnitById(attackData[0], App.game.actualGameState);
			if (unit == null)
				continue;

			if (i == 0)
			{
				location = Map.GetHexById(attackData[3]);

				attacker = unit;
				// With no target unit, the first unit in the target hex is remembered, so
				// TerminationCheck can notice if it changes.
				if (attackData[2] != -1)
					defender = App.game.scenario.GetUnitById(attackData[2], App.game.actualGameState);
				else
					hexOccupant = location.state.units[0];
				// Column 6 of the attacker row picks the hex passed to the defender's retreat
				// path; without it, the attacker's own hex is used.
				if (attackData[6] != -1)
					attackerBlockedHex = Map.GetHexById(attackData[6]);
				else
					attackerBlockedHex = attacker.state.hex;

				// Snaps the attacker's model onto its hex before any animation starts.
				unit.visuals.transform.position = unit.state.hex.position;
			}
			else if (defender != null && defender.id == unit.id)
			{
				defenderIndex = i;
				if (attackData[6] != -1)
				{
					// The retreat becomes a move request whose single row is the unit id followed
					// by the path's hex ids, passed along with this sequence. The defender's model
					// starts on its previous hex.
					defenderRetreatHex = Map.GetHexById(attackData[6]);
					List<List<int>> retreatData = new List<List<int>>();
					retreatData.Add(new List<int>());
					retreatData[0].Add(unit.id);
					List<Hex> hexList = RetreatHex.GetRetreatPath
					(
						unit,
						attackerBlockedHex,
						unit.state.prevHex,
						unit.state.hex,
						App.game.actualGameState
					);
					foreach (Hex hex in hexList)
						retreatData[0].Add(hex.id);
					Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.move, false, retreatData, this);
					unit.visuals.transform.position = unit.state.prevHex.position;
				}
				else
					unit.visuals.transform.position = unit.state.hex.position;
			}
			else if (unit.id != attacker.id)
			{
				// A column 4 of -3 keeps a row out of support. Other rows split by whether the
				// unit's alliance is allied to the attacker's.
				if (attackData[4] != -3)
				{
					if (unit.faction.alliance.IsAlliedToAlliance(attacker.faction.alliance))
						attackSupport.Add(i);
					else
						defenseSupport.Add(i);
				}
			}
			else if (attackData[2] != -1)
			{
				// A later row for the attacker itself names an extra target, which is claimed by
				// stamping it with this sequence id.
				Unit target = App.game.scenario.GetUnitById(attackData[2], App.game.actualGameState);
				blastTargets.Add(target);
				target.visuals.animations.sequenceId = sequenceId;
			}

			// A column 8 of 1 makes the unit visible and active. Its plates are hidden when the
			// hex slot at 1 - field is occupied and the map shows a different field.
			if (attackData[8] == 1)
			{
				unit.visuals.SetAlpha(1);
				unit.unitObject.gameObject.SetActive(true);
				if (unit.state.hex.state.units[1 - unit.state.unitType.field] != null && App.map.fieldView != unit.state.unitType.field)
					unit.visuals.HidePlates();
			}

			// A unit whose target's class has mines only rotates toward the target hex. Other
			// units with a target hex and a column 4 above -3 aim, and the rest go idle. Extra
			// attacker rows set no animation.
			if ((i == 0 || unit.id != attacker.id) && attackData[2] != -1 && App.game.scenario.GetUnitById(attackData[2], App.game.actualGameState).state.unitType.uClass.mines)
				unit.visuals.animations.SetAnimation
				(
					"rotate",
					new List<int>
					{
						unit.state.hex.id,
						attackData[3]
					}
				);
			else if ((i == 0 || unit.id != attacker.id) && attackData[3] != -1 && attackData[4] > -3)
			{
				// A non-attacker with column 6 set aims from its previous hex, matching the
				// retreating defender's placement above.
				if (unit.id == attacker.id || attackData[6] == -1)
					unit.visuals.animations.SetAnimation
					(
						"aim",
						new List<int>
						{
							unit.state.hex.id,
							attackData[2],
							attackData[3]
						}
					);
				else
					unit.visuals.animations.SetAnimation
					(
						"aim",
						new List<int>
						{
							unit.state.prevHex.id,
							attackData[2],
							attackData[3]
						}
					);
			}
			else if (i == 0 || unit.id != attacker.id)
				unit.visuals.animations.SetAnimation("idle", null);

			sequenceStep = 1;
		}

		// A defender whose row was never found is dropped, so later steps see no defender.
		if (defender != null && defenderIndex == -1)
			defender = null;

		// Only the first supporter is added: a defender value of 2 and a first defense supporter
		// value of 1 make the defender's column 4 equal 3, which step 5 turns into visual damage.
		if (defender != null && data[defenderIndex][4] >= 0 && defenseSupport.Count > 0)
			data[defenderIndex][4] += data[defenseSupport[0]][4];

		// The attacker's value only grows when the first attack supporter's value is positive.
		if (attackSupport.Count > 0 && data[attackSupport[0]][4] > 0)
			data[attackerIndex][4] += data[attackSupport[0]][4];

		unitDamageDone = new bool[units.Count];
		for (int i = 0; i < units.Count; i++)
		{
			if (data[i][2] > -1)
				continue;
			unitDamageDone[i] = true;
		}

		linkToTargetIndex = new int[units.Count];
		for (int i = 0; i < units.Count; i++)
			for (int j = 0; j < units.Count; j++)
			{
				if (data[i][2] != data[j][0])
					continue;
				linkToTargetIndex[i] = j;
				break;
			}
	}

	/// <summary>
	/// Each call consumes the head of the list. If that supporter is still held, it plays "attack"
	/// with its target hex and target id. Its column-4 value is passed only when it is the last
	/// supporter and there is no defender or the defender's value is negative, otherwise -1.
	/// killTime becomes the hit time of its combat effect against the target.
	/// </summary>
	private void SupportUnits(List<int> supportUnits)
	{
		if (supportUnits.Count > 0)
		{
			Unit unit = units[supportUnits[0]];
			if (UnitSequenceMatch(unit))
			{
				if (defender == null || data[defenderIndex][4] < 0)
				{
					if (supportUnits.Count == 1)
						unit.visuals.animations.SetAnimation
						(
							"attack",
							new List<int>
							{
								data[supportUnits[0]][3],
								data[supportUnits[0]][2],
								data[supportUnits[0]][4],
								data[supportUnits[0]][8]
							}
						);
					else
						unit.visuals.animations.SetAnimation
						(
							"attack",
							new List<int>
							{
								data[supportUnits[0]][3],
								data[supportUnits[0]][2],
								-1,
								data[supportUnits[0]][8]
							}
						);
				}
				else
					unit.visuals.animations.SetAnimation
						(
						"attack",
						new List<int>
						{
								data[supportUnits[0]][3],
								data[supportUnits[0]][2],
								-1,
								data[supportUnits[0]][8]
						}
						);
				killTime = App.map.effectManager.GetCombatEffect
				(
					unit,
					App.game.scenario.GetUnitById(data[supportUnits[0]][2], App.game.actualGameState),
					0
				).hit;
			}
			supportUnits.RemoveAt(0);
		}
	}

	/// <summary>
	/// Below half the maximum speed, the pause grows by 1 - speed whatever its size; above that, it
	/// shrinks in proportion. With a maximum of 2, speed 1.5 and a pause of 1, the result is 1 - 1
	/// * 0.5 * 0.7 = 0.65.
	/// </summary>
	public static float GetMainUnitPause(float pause)
	{
		if (Settings.GetUnitAnimSpeed() < Settings.maxAnimSpeed * 0.5f)
			pause += (1 - 1 * Settings.GetUnitAnimSpeed());
		else
			pause -= pause * (Settings.GetUnitAnimSpeed() - Settings.maxAnimSpeed * 0.5f) * 0.7f;
		return pause;
	}

	/// <summary>
	/// Falls linearly with speed: 0.5 at speed 0 and 0.2 at speed 2.
	/// </summary>
	public static float GetSupportUnitPause()
	{
		return 0.5f - 0.15f * Settings.GetUnitAnimSpeed();
	}

	public override bool TerminationCheck(bool terminate)
	{
		// Before Setup has set an attacker, returns false without terminating, even when forced.
		if (attacker == null)
			return false;

		// A multi-shot attacker taken by another sequence ends this one; a single-shot attacker
		// may leave without ending it.
		if (!attacker.state.unitType.singleShot && !UnitSequenceMatch(attacker))
			terminate = true;

		for (int unitIndex = 0; unitIndex < units.Count; unitIndex++)
		{
			Unit unit = units[unitIndex];
			if (unit == null)
				continue;

			if (UnitSequenceMatch(unit))
				continue;

			// Each unit that has left this sequence refreshes its target's plates once.
			if (unitDamageDone != null && unitDamageDone[unitIndex])
				continue;

			if (unitDamageDone != null)
				unitDamageDone[unitIndex] = true;
			if (App.game.scenario.GetUnitById(data[unitIndex][2], App.game.actualGameState).visuals != null)
				App.game.scenario.GetUnitById(data[unitIndex][2], App.game.actualGameState).visuals.UpdatePlates(true, false, false, false, false);
		}

		// Without a recorded occupant, the sequence ends when the defender's field slot holds
		// another unit, or when slot 0 holds any unit and there is no defender. With a recorded
		// occupant, any other unit in slot 0 ends it.
		if (location != null)
		{
			if (hexOccupant == null)
			{
				if (defender != null && location.state.units[defender.state.unitType.field] != null && location.state.units[defender.state.unitType.field].id != defender.id)
					terminate = true;
				else if (defender == null && location.state.units[0] != null)
					terminate = true;
			}
			else if (location.state.units[0] != hexOccupant)
				terminate = true;
		}

		if (terminate)
		{
			foreach (Unit unit in units)
			{
				if (unit == null)
					continue;
				if (!UnitSequenceMatch(unit))
					continue;

				// Deployed units snap to their hex and go idle. Dead units hide if off the map or
				// start dying if not already. The rest are released by setting their sequence id
				// to -1.
				if (unit.IsDeployed())
				{
					unit.visuals.transform.position = unit.state.hex.position;
					unit.visuals.animations.SetAnimation("idle");
					unit.visuals.UpdatePlates();
				}
				else if (unit.IsDead())
				{
					if (unit.state.hex == null)
						unit.Hide();
					else if (unit.visuals.animations.action != "die")
					{
						int dataIndex = 0;
						for (int i = 0; i < data.Count; i++)
						{
							if (data[i][0] != unit.id)
								continue;
							dataIndex = i;
							break;
						}
						unit.visuals.animations.SetAnimation
						(
							"die",
							new List<int> { data[dataIndex][8] }
						);
					}
				}
				else
					unit.visuals.animations.sequenceId = -1;
			}

			// Terminate starts any next sequence and destroys this component.
			Terminate();
			return true;
		}

		return terminate;
	}
}
