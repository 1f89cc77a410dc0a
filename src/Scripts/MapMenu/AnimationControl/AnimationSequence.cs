/*
 * Base component for one link of a map animation chain. Init claims units by stamping them with
 * sequenceId, then Update calls the subclass Play each frame until Close or Terminate destroys the
 * component and starts any nextSequence. With skip set, every Init closes at once, so a whole
 * chain finishes inside one call.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationSequence : MonoBehaviour
{
	public List<Unit> units;
	public List<List<int>> data;
	public int sequenceId;
	public AnimationSequence nextSequence;
	public bool consecutive;

	private bool firstCycle = true;
	private bool skip;

	public void Init(bool skip)
	{
		Init(skip, false);
	}

	public void Init(bool skip, bool noPreviousCheck)
	{
		this.skip = skip;
		enabled = true;
		FilterUnits();
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i].state.hex == null)
				continue;
			// A unit already held by this sequence or a newer one is left alone.
			if (units[i].visuals.animations.sequenceId >= sequenceId)
				continue;

			int prevSequenceId = units[i].visuals.animations.sequenceId;
			units[i].visuals.animations.sequenceId = sequenceId;

			// When not consecutive, the unit's turn is snapped and its previous sequence re-checks
			// whether to stop. Terminate passes noPreviousCheck, so the sequence it starts skips
			// that re-check.
			if (!consecutive)
			{
				units[i].visuals.visualStyle.SetToFinalRotation();
				AnimationSequence animationSequence = Map.GetAnimationControl().GetSequenceById(prevSequenceId);
				if (animationSequence != null && !noPreviousCheck)
					animationSequence.TerminationCheck(false);
			}
		}

		CalculateFinalRotation();

		if (skip)
			Close();
		else if (!TerminationCheck(false))
			Play();
	}

	public virtual void FilterUnits()
	{
	}

	private void Update()
	{
		// Play pauses in overview mode and, on the first frame only, while the camera refocuses.
		if (App.map.modes.IsOverviewMode())
			return;
		if (firstCycle && App.map.cameraControl.refocusing)
			return;
		firstCycle = false;
		if (TerminationCheck(false))
			return;
		Play();
	}

	public virtual void Play()
	{
	}

	public virtual void CalculateFinalRotation()
	{
	}

	public virtual bool TerminationCheck(bool force)
	{
		if (force)
		{
			Terminate();
			return true;
		}
		return false;
	}

	public void Close()
	{
		if (nextSequence != null)
		{
			Map.GetAnimationControl().currentSequence = nextSequence;
			nextSequence.Init(skip);
		}
		else if (skip)
		{
			// With skip and no next sequence, owned units jump to their final rotation and hex
			// before the component is destroyed.
			for (int i = 0; i < units.Count; i++)
			{
				if (!UnitSequenceMatch(units[i]))
					continue;
				units[i].visuals.visualStyle.SetToFinalRotation();
				units[i].visuals.transform.position = units[i].state.hex.position;
			}
		}
		DestroyImmediate(this);
	}

	public void Terminate()
	{
		if (nextSequence != null)
			nextSequence.Init(false, true);
		DestroyImmediate(this);
	}

	public bool UnitSequenceMatch(Unit unit)
	{
		return unit.visuals != null && unit.visuals.animations.sequenceId == sequenceId;
	}

	public bool UnitSequenceOlder(Unit unit)
	{
		return unit.visuals != null && unit.visuals.animations.sequenceId <= sequenceId;
	}
}
