/*
 * Configures an AI naval task that attacks enemy units of chosen classes, keeping nearly all of
 * its settings inside its sub-tasks. The target class list lives in the kill sub-task at index 0
 * and is mirrored into the follow sub-task at index 2, which also holds the follow range; only the
 * aggression modifier is stored here. The editor panel reads these through the getters each frame
 * and writes changes back through the setters, so Clone can rebuild an equal task for another team
 * from the getters alone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using ActionsNamespace;

public partial class AttackNearestNavalTask : AITask, IOffensiveNavalTask {	
	
	/// <summary>
	/// Set by the constructors and the editor, where it is clamped to 0..100; Clone passes it on
	/// unchanged.
	/// </summary>
	double aggressionModifier;
	
	public AttackNearestNavalTask(AITeam team, bool stayTogether) : this(team, stayTogether, new List<int>()) {}
		
	/// <summary>
	/// Passes 50 in the slot Clone fills with aggressionModifier, so a task built here starts at
	/// 50.
	/// </summary>
	public AttackNearestNavalTask(AITeam team, bool stayTogether, List<int> targetUnitClassTypes) : this(team, stayTogether, targetUnitClassTypes, 50) {
	}
	
	public override AITask Clone(AITeam newTeam) {
		return new AttackNearestNavalTask(newTeam, IsTeamStayingTogether(), GetTargetUnitClasses(), aggressionModifier);
	}

	public bool IsTeamStayingTogether() {
		return true;
	}
	
	public void SetStayTogether(bool stayTogether) {}
	
	public void SetFollowRange(int range) {
		((AITasks.FollowEnemy)subTasks[2]).SetFollowRange(range);
	}
	
	public int GetFollowRange() {
		return ((AITasks.FollowEnemy)subTasks[2]).GetFollowRange();
	}
	
	/// <summary>
	/// Adds to both sub-tasks so the kill and follow sub-tasks keep the same list;
	/// GetTargetUnitClasses reads only index 0.
	/// </summary>
	public void AddTargetUnitClass(int classId) {
		((AITasks.KillEnemyOfClassFromLimitedPositions)subTasks[0]).AddUnitClass(classId);
		((AITasks.FollowEnemy)subTasks[2]).AddUnitClass(classId);
	}
	
	public List<int> GetTargetUnitClasses() {
		return ((AITasks.KillEnemyOfClassFromLimitedPositions)subTasks[0]).GetUnitClasses();
	}
	
	public void RemoveTargetUnitClass(int classId) {
		((AITasks.KillEnemyOfClassFromLimitedPositions)subTasks[0]).RemoveUnitClass(classId);
		((AITasks.FollowEnemy)subTasks[2]).RemoveUnitClass(classId);
	}
	
	public void SetAggressionModifier(double aggressionModifier) {
		this.aggressionModifier = aggressionModifier;
	}
	
	public double GetAggressionModifier() {
		return aggressionModifier;
	}
	
	public override AITask EditorUI(int x, int y, int availableHeight, TriggerEffect selectedEffect, ref float scrollPos) {
		
		// One 30-pixel row each for distance, aggression and the heading, plus one per unit class;
		// with 10 classes that is 90 + 300 = 390.
		int height = 3 * 30 + 30 * App.unitClasses.Count;
		
		scrollPos = GeneralUI.scrollBarDefault.Vertical(x + 240, y, 240, availableHeight, 0, height, scrollPos, availableHeight, 5);
		GUI.BeginScrollView(new Rect(x, y, 240, availableHeight), new Vector2(0, scrollPos), new Rect(0, 0, 240, height), GUIStyle.none, GUIStyle.none);
		
		GUI.Label(new Rect(0, 0, 150, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(150, 0, 50, 24), GetFollowRange(), delegate(int val) {
			SetFollowRange(val); 
		});
		
		GUI.Label(new Rect(0, 30, 150, 30), Localisation.GetLocalText("editor_aggression"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(150, 30, 50, 24), (int)GetAggressionModifier(), delegate(int val) {
			// Clamps the input into 0..100, so 150 is stored as 100 and -5 as 0.
			SetAggressionModifier(Mathf.Min(100, Mathf.Max(0, val))); 
		});
		
		GUI.Label(new Rect(0, 2 * 30, 240, 30), Localisation.GetLocalText("editor_target"), GeneralUI.editorUI.settingsPanel.textStyle);
		
		List<int> targetClassIds = GetTargetUnitClasses();
		// Indexed by class id, so every id must lie in 0..Count-1.
		bool[] targetClassIdMap = new bool[App.unitClasses.Count];
		foreach(int id in targetClassIds) {
			targetClassIdMap[id] = true;
		}
		
		bool[] targetClassIdMap2 = new bool[App.unitClasses.Count];
		for(int i = 0; i < App.unitClasses.Count; i++) {
			UnitClass uClass = App.unitClasses[i];
			targetClassIdMap2[uClass.id] = targetClassIdMap[uClass.id];
			targetClassIdMap2[uClass.id] = GUI.Toggle(new Rect(0, 3 * 30 + i * 30, 240, 30), targetClassIdMap2[uClass.id], Localisation.GetLocalText("unitclass_" + uClass.name), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
				
				
				
			// Adds or removes only when the toggle changed this frame, so an unchanged box makes
			// no call.
			if(targetClassIdMap[uClass.id] != targetClassIdMap2[uClass.id]) {
				if(targetClassIdMap2[uClass.id]) {
					AddTargetUnitClass(uClass.id);
				} else {
					RemoveTargetUnitClass(uClass.id);
				}
			}
		}


		GUI.EndScrollView();
		
		return this;
	}		
}
