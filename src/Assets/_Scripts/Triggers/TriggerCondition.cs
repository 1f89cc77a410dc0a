/*
 * Base class for trigger conditions, each holding a type tag, int and string parameters and an
 * optional objective. Trigger.ConditionsMet calls IsValid on each condition and rejects the
 * trigger at the first false, so this default of true never blocks one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TriggerCondition
{
	public int type;
	public List<int> ints = new List<int>();
	public Objective objective;
	public List<string> strings = new List<string>();

	public TriggerCondition()
	{
	}

	public virtual bool IsValid(Trigger parent, GameState gameState, bool preCheck)
	{
		return true;
	}

	public virtual void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{

	}

	public void OnAllianceRemoved(Alliance alliance)
	{
		// The objective is cleared before the subclass hook runs, so the hook never sees an
		// objective belonging to the removed alliance.
		if (this.objective != null && objective.alliance.id == alliance.id)
			this.objective = null;
		OnAllianceRemovedFixData(alliance);
	}

	public virtual void OnAllianceRemovedFixData(Alliance alliance)
	{

	}

	public virtual void OnFactionRemoved(Faction faction)
	{

	}

	public virtual void OnAITeamRemoved(AITeam team)
	{

	}

	public virtual void EditorUI(int posX, int posY, TriggersPanel panel)
	{
	}

	public virtual void Save(BinaryWriter writer)
	{
	}

	public virtual void Load(BinaryReader reader)
	{
	}

	public virtual TriggerCondition Clone()
	{
		return null;
	}
}
