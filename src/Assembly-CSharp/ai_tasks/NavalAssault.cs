/*
 * Sets up an AI naval assault that carries units to a target by boat and airdrops near it. The
 * boat sub-task must already be at index 0 when Init runs, since SetTarget casts index 1 to the
 * airdrop sub-task Init adds first; the remaining sub-tasks weigh fighting, survival, supply and
 * capture points, and the anti-sub-tasks score the enemy's side.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using ActionsNamespace;

public partial class NavalAssault : AITask {
	
	public override AITask Clone(AITeam newTeam) {
		return new NavalAssault(newTeam, GetTarget(), GetPort(), ((AITasks.GoToHexViaBoat)subTasks[0]).GetEmbarked());
	}
	
	protected void Init(AITeam team, Hex targetHex, Hex port) {
		// Drops count within 2 hexes of the target.
		AddSubTask(new AITasks.AirDropNearTarget(1, targetHex, 2));
		AddSubTask(new AITasks.KillVisibleEnemy(2));
		AddSubTask(new AITasks.StayAlive(1.99, 1.0));
		AddSubTask(new AITasks.StayInSupply(1.0));
		AddSubTask(new AITasks.CutEnemySupply(0.5));
		// Weight 5.0, the largest here, so taking capture points dominates the score.
		AddSubTask(new AITasks.CaptureCapturePoints(5.0));
		AddSubTask(new AITasks.ProtectCapturePoints(1.0));	
		AddSubTask(new AITasks.RetreatOption(1.0));
		AddSubTask(new AITasks.StayEfficient(0.25));
		
		AddAntiSubTask(new EnemyTasks.StayAlive(2.000));
		AddAntiSubTask(new EnemyTasks.KillEnemy(1.99, 1.0));
		AddAntiSubTask(new EnemyTasks.CutEnemySupply(1.0));
		AddAntiSubTask(new EnemyTasks.StayInSupply(0.5));
		AddAntiSubTask(new EnemyTasks.CaptureCapturePoints(1.0));
	}
	
	public Hex GetTarget() {
		return ((AITasks.GoToHexViaBoat)subTasks[0]).GetTarget();
	}
	
	public void SetTarget(Hex hex) {
		((AITasks.GoToHexViaBoat)subTasks[0]).SetTarget(hex);
		((AITasks.AirDropNearTarget)subTasks[1]).SetTarget(hex);
	}
	
	public Hex GetPort() {
		return ((AITasks.GoToHexViaBoat)subTasks[0]).GetPort();
	}
	
	public void SetPort(Hex hex) {
		((AITasks.GoToHexViaBoat)subTasks[0]).SetPort(hex);
	}
	
	/// <summary>
	/// The embarked unit ids are the keys of the boat sub-task's map.
	/// </summary>
	public List<int> GetEmbarked() {
		List<int> ret = new List<int>();
		Dictionary<int, bool> embarked = ((AITasks.GoToHexViaBoat)subTasks[0]).GetEmbarked();
		foreach(KeyValuePair<int, bool> entry in embarked) {
			ret.Add(entry.Key);
		}
		return ret;
	}
	
	/// <summary>
	/// Duplicates collapse: [3, 3, 7] becomes {3: true, 7: true}.
	/// </summary>
	public void SetEmbarked(List<int> embarked) {
		Dictionary<int, bool> e = new Dictionary<int, bool>();
		
		for(int i = 0; i < embarked.Count; i++) {
			e[embarked[i]] = true;
		}
		((AITasks.GoToHexViaBoat)subTasks[0]).SetEmbarked(e);
	}

	public override AITask EditorUI(int x, int y, int height, TriggerEffect selectedEffect, ref float scrollPos) {
		return this;
	}
}
