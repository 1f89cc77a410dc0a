/*
 * Base for per-unit model animations: a component that calls Play from Init and from each Update
 * while TerminationCheck passes. A runner stops when told to, when the unit has no visuals or hex,
 * or when the unit's animation sequenceId no longer equals animSequenceId, so starting a new
 * sequence ends the old runner. Stopping calls HandleTermination, ends its effect players and
 * destroys the component at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelAnimRunner : MonoBehaviour
{
	public Unit unit;
	public UnitModels models;
	public int actionStep;
	public float tick;
	public int animSequenceId;
	public int animationId;
	public List<EffectSequencePlayer> effectPlayers = new List<EffectSequencePlayer>();

	public void Init(Unit unit)
	{
		this.unit = unit;
		this.models = unit.visuals.models;

		if(TerminationCheck() == false)
			Play();
	}
	void Update ()
	{
		if(TerminationCheck() == false)
			Play();
	}
	public virtual void Play()
	{

	}
	public bool TerminationCheck(){ return TerminationCheck(false);}
	public bool TerminationCheck(bool terminate)
	{
		if(terminate || this.unit.visuals == null || this.unit.visuals.animations.sequenceId != this.animSequenceId || this.unit.state.hex == null)
		{
			HandleTermination();
			this.Terminate();
			return true;
		}
		return false;
	}
	public virtual void HandleTermination()
	{
	}
	public void Terminate()
	{
		for(int i=0;i<effectPlayers.Count;i++)
			effectPlayers[i].Die();

		DestroyImmediate(this);
	}
	public virtual void TerminatePrevious(ModelAnimRunner previousAnimation)
	{
		previousAnimation.TerminationCheck(true);
	}
}
