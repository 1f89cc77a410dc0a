using System.Collections.Generic;
using UnityEngine;

public class SequenceModelsAttack : AnimationSequence
{
	private float tick;
	private float pause;
	private Unit attacker;
	private Unit defender;
	private int defenderIndex = -1;
	private Hex defenderRetreatHex;
	private Hex attackerBlockedHex;
	private Hex location;
	private List<int> attackSupport = new List<int>();
	private List<int> defenseSupport = new List<int>();
	private int sequenceStep;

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
			i--;
		}
	}

	public override void Play()
	{
		if (sequenceStep == 0)
		{
			Setup();
		}
		else if (sequenceStep == 1)
		{
			foreach (Unit unit in units)
				if (UnitSequenceMatch(unit) && (unit.visuals.animations.action == "aim" || unit.visuals.animations.action == "rotate"))
					return;
			sequenceStep = 2;
		}
		else if (sequenceStep == 2)
		{
			if (Wait())
				return;
			if (attackSupport.Count > 0)
			{
				Fire(attackSupport[0]);
				attackSupport.RemoveAt(0);
				pause = GetSupportUnitPause();
				return;
			}
			Fire(0);
			pause = GetMainUnitPause(GetHitTime(0));
			sequenceStep = 3;
		}
		else if (sequenceStep == 3)
		{
			if (Wait())
				return;
			if (defenseSupport.Count > 0)
			{
				Fire(defenseSupport[0]);
				defenseSupport.RemoveAt(0);
				pause = GetSupportUnitPause();
				return;
			}
			if (defender != null && data[defenderIndex][2] != -1)
			{
				Fire(defenderIndex);
				pause = GetMainUnitPause(GetHitTime(defenderIndex));
			}
			sequenceStep = 4;
		}
		else if (sequenceStep == 4)
		{
			if (Wait())
				return;
			foreach (Unit unit in units)
			{
				if (!UnitSequenceMatch(unit))
					continue;
				if (unit.IsDead())
					unit.visuals.animations.SetAnimation("die", new List<int> { data[units.IndexOf(unit)][8] });
				else if (defender != null && unit.id == defender.id && defenderRetreatHex != null && nextSequence != null)
				{
					nextSequence.Init(false);
					nextSequence = null;
				}
			}
			sequenceStep = 5;
		}
		else if (sequenceStep == 5)
		{
			foreach (Unit unit in units)
				if (unit.visuals != null && UnitSequenceMatch(unit) && unit.visuals.animations.action != "idle" && unit.visuals.animations.action != "none")
					return;
			foreach (Unit unit in units)
				if (UnitSequenceMatch(unit) && unit.IsDeployed())
					unit.visuals.UpdatePlates();
			Close();
		}
	}

	private void Setup()
	{
		for (int i = 0; i < data.Count; i++)
		{
			List<int> attackData = data[i];
			Unit unit = units[i];

			if (i == 0)
			{
				attacker = unit;
				location = Map.GetHexById(attackData[3]);
				if (attackData[2] != -1)
					defender = App.game.scenario.GetUnitById(attackData[2], App.game.actualGameState);
				if (attackData[6] != -1)
					attackerBlockedHex = Map.GetHexById(attackData[6]);
				else
					attackerBlockedHex = attacker.state.hex;
				unit.visuals.transform.position = unit.state.hex.position;
			}
			else if (defender != null && defender.id == unit.id && defenderIndex == -1)
			{
				defenderIndex = i;
				if (attackData[6] != -1 && unit.IsDeployed())
				{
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
				else if (unit.state.hex != null)
					unit.visuals.transform.position = unit.state.hex.position;
			}
			else if (unit.id != attacker.id && attackData[4] != -3 && attackData[2] != -1)
			{
				if (unit.faction.alliance.IsAlliedToAlliance(attacker.faction.alliance))
					attackSupport.Add(i);
				else
					defenseSupport.Add(i);
			}

			if (attackData[8] == 1)
			{
				unit.visuals.SetAlpha(1);
				unit.unitObject.gameObject.SetActive(true);
				if (unit.state.hex.state.units[1 - unit.state.unitType.field] != null && App.map.fieldView != unit.state.unitType.field)
					unit.visuals.HidePlates();
			}

			if (i > 0 && unit.id == attacker.id)
				continue;
			if (attackData[2] != -1 && App.game.scenario.GetUnitById(attackData[2], App.game.actualGameState).state.unitType.uClass.mines)
				unit.visuals.animations.SetAnimation("rotate", new List<int> { unit.state.hex.id, attackData[3] });
			else if (attackData[3] != -1 && attackData[4] > -3)
			{
				if (unit.id == attacker.id || attackData[6] == -1)
					unit.visuals.animations.SetAnimation("aim", new List<int> { unit.state.hex.id, attackData[2], attackData[3] });
				else
					unit.visuals.animations.SetAnimation("aim", new List<int> { unit.state.prevHex.id, attackData[2], attackData[3] });
			}
			else
				unit.visuals.animations.SetAnimation("idle", null);
		}

		if (defender != null && defenderIndex == -1)
			defender = null;

		sequenceStep = 1;
	}

	private void Fire(int index)
	{
		Unit unit = units[index];
		if (!UnitSequenceMatch(unit) || data[index][3] == -1 || data[index][4] < -1)
			return;
		if (data[index][7] == (int)Combat.type.torpedo)
			unit.visuals.animations.SetAnimation("torpedo", new List<int> { data[index][3], data[index][2], data[index][4] });
		else
			unit.visuals.animations.SetAnimation("attack", new List<int> { data[index][3], data[index][2], data[index][4], data[index][8] });
	}

	private float GetHitTime(int index)
	{
		EffectSequence effect = App.map.effectManager.GetCombatEffect
		(
			units[index],
			App.game.scenario.GetUnitById(data[index][2], App.game.actualGameState),
			data[index][7]
		);
		if (effect == null)
			return 0f;
		return effect.hit;
	}

	private bool Wait()
	{
		tick += Time.deltaTime;
		if (tick < pause)
			return true;
		tick = 0f;
		pause = 0f;
		return false;
	}

	public static float GetMainUnitPause(float pause)
	{
		return SequenceCountersAttack.GetMainUnitPause(pause);
	}

	public static float GetSupportUnitPause()
	{
		return SequenceCountersAttack.GetSupportUnitPause();
	}

	public override bool TerminationCheck(bool terminate)
	{
		if (attacker == null)
			return terminate;

		if (!attacker.state.unitType.singleShot && !UnitSequenceMatch(attacker))
			terminate = true;

		if (!terminate)
			return false;

		foreach (Unit unit in units)
		{
			if (!UnitSequenceMatch(unit))
				continue;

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
					unit.visuals.animations.SetAnimation("die", new List<int> { data[units.IndexOf(unit)][8] });
			}
			else
				unit.visuals.animations.sequenceId = -1;
		}

		Terminate();
		return true;
	}
}
