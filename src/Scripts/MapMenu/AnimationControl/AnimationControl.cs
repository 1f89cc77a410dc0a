using System.Collections.Generic;
using UnityEngine;

public class AnimationControl : MonoBehaviour
{
	public enum Types {move, warp, rotate, attack, die, embark, swap, airdrop}

	public AnimationSequence currentSequence;

	private int sequenceCount;

	public static float GetAnimMoveSpeed()
	{
		return 1.5f + 3f * Settings.GetUnitAnimSpeed();
	}

	public static float GetAnimRotationSpeed()
	{
		return 90f + 180f * Settings.GetUnitAnimSpeed();
	}

	public AnimationSequence SetAnimationSequence(Types type, bool skip, List<List<int>> data)
	{
		return SetAnimationSequence(type, skip, data, null);
	}

	public AnimationSequence SetAnimationSequence(Types type, bool skip, List<List<int>> data, AnimationSequence previous)
	{
		List<Unit> units = new List<Unit>();
		foreach (List<int> unitData in data)
		{
			Unit unit = App.game.scenario.GetUnitById(unitData[0], App.game.actualGameState);
			if (unit != null && type != Types.swap)
				units.Add(unit);
		}
		return SetAnimationSequence(type, skip, units, data, previous);
	}

	public AnimationSequence SetAnimationSequence(Types type, bool skip, Unit unit, List<List<int>> data)
	{
		return SetAnimationSequence(type, skip, unit, data, null);
	}

	public AnimationSequence SetAnimationSequence(Types type, bool skip, Unit unit, List<List<int>> data, AnimationSequence previous)
	{
		return SetAnimationSequence(type, skip, new List<Unit> { unit }, data, previous);
	}

	public AnimationSequence SetAnimationSequence(Types type, bool skip, List<Unit> units, List<List<int>> data)
	{
		return SetAnimationSequence(type, skip, units, data, null);
	}

	public AnimationSequence SetAnimationSequence(Types type, bool skip, List<Unit> units, List<List<int>> data, AnimationSequence previous)
	{
		AnimationSequence sequence = AddSequence(type);
		sequence.enabled = false;
		sequence.units = units;
		sequence.data = data;
		sequence.sequenceId = ++sequenceCount;

		if (previous != null)
		{
			sequence.consecutive = true;
			sequence.nextSequence = previous.nextSequence;
			previous.nextSequence = sequence;
		}
		else
		{
			currentSequence = sequence;
			sequence.Init(skip);
		}
		return sequence;
	}

	private AnimationSequence AddSequence(Types type)
	{
		if (Settings.enableCounters)
		{
			switch (type)
			{
				case Types.move:
					return gameObject.AddComponent<SequenceCountersMove>();
				case Types.warp:
					return gameObject.AddComponent<SequenceCountersWarp>();
				case Types.rotate:
					return gameObject.AddComponent<SequenceCountersRotate>();
				case Types.attack:
					return gameObject.AddComponent<SequenceCountersAttack>();
				case Types.die:
					return gameObject.AddComponent<SequenceCountersDie>();
				case Types.embark:
					return gameObject.AddComponent<SequenceCountersEmbark>();
				case Types.airdrop:
					return gameObject.AddComponent<SequenceCountersAirdrop>();
				default:
					return gameObject.AddComponent<SequenceCountersSwap>();
			}
		}
		switch (type)
		{
			case Types.move:
				return gameObject.AddComponent<SequenceModelsMove>();
			case Types.warp:
				return gameObject.AddComponent<SequenceModelsWarp>();
			case Types.rotate:
				return gameObject.AddComponent<SequenceModelsRotate>();
			case Types.attack:
				return gameObject.AddComponent<SequenceModelsAttack>();
			case Types.die:
				return gameObject.AddComponent<SequenceModelsDie>();
			case Types.embark:
				return gameObject.AddComponent<SequenceModelsEmbark>();
			case Types.airdrop:
				return gameObject.AddComponent<SequenceModelsAirdrop>();
			default:
				return gameObject.AddComponent<SequenceCountersSwap>();
		}
	}

	public AnimationSequence GetSequenceById(int id)
	{
		foreach (AnimationSequence sequence in GetComponents<AnimationSequence>())
			if (sequence.sequenceId == id)
				return sequence;
		return null;
	}

	public void TerminateAllAnimations()
	{
		foreach (AnimationSequence sequence in GetComponents<AnimationSequence>())
		{
			sequence.nextSequence = null;
			DestroyImmediate(sequence);
		}
		currentSequence = null;

		foreach (Unit unit in App.game.scenario.state.units)
		{
			if (unit.visuals == null)
				continue;
			if (unit.IsDeployed())
			{
				unit.visuals.animations.sequenceId = ++sequenceCount;
				unit.visuals.animations.SetAnimation("idle");
				unit.visuals.animations.UpdateState();
			}
			else if (unit.IsDead())
				unit.Hide();
		}
	}
}
