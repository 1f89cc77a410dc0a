/*
 * An AI defence task with no settings: Clone builds a fresh one for the new team and the editor
 * draws nothing.
 */
using UnityEngine;
using System;
using LitJson;
using Action = ActionsNamespace.Action;
using ActionsNamespace;

public partial class StaticDefenceTask : AITask {

	public override AITask Clone(AITeam newTeam) {
		return new StaticDefenceTask(newTeam);
	}
	
	public override AITask EditorUI(int x, int y, int height, TriggerEffect selectedEffect, ref float scrollPos) {
		return this;
	}
}
