/*
 * Base class for trigger effects, which Trigger.Execute runs in list order. GetNextId hands out
 * ids from the scenario's shared counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerEffect
{
	public int id;
	public int type;
	public bool ignoreAITurn;

	public List<int> ints = new List<int>();
	public List<string> strings = new List<string>();

	public TriggerEffect()
	{
	}

	public virtual void Execute(Trigger parent)
	{
	}

	public virtual void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{

	}

	public virtual void OnAllianceRemoved(Alliance alliance)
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

	public virtual TriggerEffect Clone()
	{
		return null;
	}

	public static int GetNextId()
	{
		// This is a post-increment: with the counter at 5, the call returns 5 and leaves 6, so
		// each call yields a new id.
		App.game.scenario.currentEffectId += 1;
		return App.game.scenario.currentEffectId - 1;
	}
}
