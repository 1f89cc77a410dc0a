/*
 * Configures an AI naval task that defends either a fixed hex or a chosen unit. The follow
 * sub-task at index 0, the kill sub-task at index 1 and the coastal supply sub-task at index 8
 * take the defended hex, while the last sub-task depends on the mode: a patrol over defensive
 * positions when defending a hex, a GoToUnit when defending a unit. SetTarget and SetTargetUnit
 * swap that last sub-task when the mode changes, and InitialisePhase moves the defended hex to the
 * unit's current position each phase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using LitJson;
using ActionsNamespace;

public partial class DefendHexNavalTask : AITask {
	
	/// <summary>
	/// Non-null means unit mode; the last sub-task is then a GoToUnit rather than the patrol.
	/// </summary>
	protected Unit targetUnit;
	
	public DefendHexNavalTask(AITeam team, Hex targetHex, Dictionary<int, Hex> defensivePositions, int defensiveRange, List<Hex> editorDefensivePositions) : this(team, targetHex, defensivePositions, defensiveRange, editorDefensivePositions, null) {
		// Empty
	}
	
	public DefendHexNavalTask(AITeam team, Unit targetUnit, int defensiveRange) : this(team, null, null, defensiveRange, null, targetUnit) {
		// Empty
	}
	
	public override AITask Clone(AITeam newTeam) {
		return new DefendHexNavalTask(newTeam, GetTarget(), GetDefensivePositions(), GetDefensiveRange(), GetEditorDefensivePositions(), targetUnit);
	}
	
	/// <summary>
	/// Refreshes the hex before the base phase setup runs, so that setup sees where the unit now
	/// stands; an undeployed unit leaves the last hex in place.
	/// </summary>
	public override void InitialisePhase(GameState gameState) {
		if(targetUnit != null && targetUnit.IsDeployed(gameState)) {
			SetTargetWithoutReset(targetUnit.State(gameState).hex);
		}
		base.InitialisePhase(gameState);
	}
	
	public Hex GetTarget() {
		// While following a deployed unit there is no fixed target, so null is returned and the
		// editor hides the defensive position list.
		if(targetUnit != null && targetUnit.IsDeployed(App.game.actualGameState)) {
			return null;
		} else {
			return ((AITasks.FollowEnemyNearHex)subTasks[0]).GetHex();
		}
	}
	
	public void SetTarget(Hex hex) {
		((AITasks.KillEnemyFromLimitedPositionsNearHex)subTasks[1]).SetTarget(hex);
		((AITasks.FollowEnemyNearHex)subTasks[0]).SetHex(hex);
		((AITasks.ProvideCoastalSupply)subTasks[8]).SetTarget(hex);
		
		// Leaving unit mode: the last sub-task is the GoToUnit, so it is replaced by a patrol
		// sub-task built around the new hex with the current range.
		if(targetUnit != null) {
			targetUnit = null;
			subTasks.RemoveAt(subTasks.Count - 1);
			
			AddSubTask(new AITasks.DefaultPositionsAndPatrolWhenFarFromEnemy(0.1, hex, null, null, GetDefensiveRange()));
		}
	}
	
	private void SetTargetWithoutReset(Hex hex) {
		((AITasks.KillEnemyFromLimitedPositionsNearHex)subTasks[1]).SetTarget(hex);
		((AITasks.FollowEnemyNearHex)subTasks[0]).SetHex(hex);
	}
	
	public Unit GetTargetUnit() {
		if(targetUnit != null) {
			return targetUnit;
		}
		return null;
	}
	
	/// <summary>
	/// The supply sub-task gets no target in unit mode, and the follow and kill sub-tasks are
	/// pointed at the unit's hex in the live game state.
	/// </summary>
	public void SetTargetUnit(Unit unit) {
		((AITasks.ProvideCoastalSupply)subTasks[8]).SetTarget(null);

		// Only when coming from hex mode is the last sub-task the patrol, so only then is it
		// swapped for a GoToUnit.
		if(targetUnit == null) {
			subTasks.RemoveAt(subTasks.Count - 1);
			
			AddSubTask(new AITasks.GoToUnit(0.1, unit));
		}
		
		targetUnit = unit;
		
		SetTargetWithoutReset(unit.State(App.game.actualGameState).hex);
	}
	
	public void AddDefensivePosition(Hex hex) {
		// In unit mode there is no patrol sub-task, so the position setters do nothing and the
		// getters return new empty collections.
		if(targetUnit == null) {
			((AITasks.DefaultPositionsAndPatrolWhenFarFromEnemy)subTasks[subTasks.Count - 1]).AddPosition(hex);
		}
	}
	
	public Dictionary<int, Hex> GetDefensivePositions() {
		if(targetUnit == null) {
			return ((AITasks.DefaultPositionsAndPatrolWhenFarFromEnemy)subTasks[subTasks.Count - 1]).GetPositions();
		} else {
			return new Dictionary<int, Hex>();
		}
	}
	
	public void RemoveDefensivePosition(Hex hex) {
		if(targetUnit == null) {
			((AITasks.DefaultPositionsAndPatrolWhenFarFromEnemy)subTasks[subTasks.Count - 1]).RemovePosition(hex);
		}
	}
	
	public List<Hex> GetEditorDefensivePositions() {
		if(targetUnit == null) {
			return ((AITasks.DefaultPositionsAndPatrolWhenFarFromEnemy)subTasks[subTasks.Count - 1]).GetEditorPositions();
		} else {
			return new List<Hex>();
		}
	}
	
	public void SetDefensiveRange(int range) {
		((AITasks.FollowEnemyNearHex)subTasks[0]).SetFollowRange(range);
		((AITasks.KillEnemyFromLimitedPositionsNearHex)subTasks[1]).SetRange(range);
		
		// In unit mode only the follow and kill sub-tasks receive the range.
		if(targetUnit == null) {
			((AITasks.DefaultPositionsAndPatrolWhenFarFromEnemy)subTasks[subTasks.Count - 1]).SetRange(range);
		}
	}
	
	public int GetDefensiveRange() {
		return ((AITasks.KillEnemyFromLimitedPositionsNearHex)subTasks[1]).GetRange();
	}
	
	public override AITask EditorUI(int x, int y, int availableHeight, TriggerEffect selectedEffect, ref float scrollPos) {
		
		List<Hex> editorPositions = GetEditorDefensivePositions();
		
		// Four 30-pixel rows, one per editor position, and 46 for the add button; with 3
		// positions, 120 + 90 + 46 = 256.
		int height = 4 * 30 + 30 * editorPositions.Count + 46;
		
		scrollPos = GeneralUI.scrollBarDefault.Vertical(x + 240, y, 240, availableHeight, 0, height, scrollPos, availableHeight, 5);
		GUI.BeginScrollView(new Rect(x, y, 240, availableHeight), new Vector2(0, scrollPos), new Rect(0, 0, 240, height), GUIStyle.none, GUIStyle.none);
		
		string targetString = Localisation.GetLocalText("target_hex");
		if(GetTarget() != null) {
			// Shows the picked hex's coordinates instead of the generic label.
			targetString = "Hex (" + GetTarget().x + "," + GetTarget().y + ")";
		}
		if(GUI.Button(new Rect(0, 0, 200, 30), targetString, GeneralUI.instance.panelButton)) {
		
			List<Hex> selectedHexes = new List<Hex>();
			if(GetTarget() != null) {
				selectedHexes.Add(this.GetTarget());
			}
		
			GeneralUI.editorUI.tools.SetHexSelectFunc((Hex hex) => {
				SetTarget(hex);
				GeneralUI.editorUI.settingsPanel.Show();
			}, selectedHexes);
			
			GeneralUI.editorUI.settingsPanel.Hide();
						
		}
		
		targetString = Localisation.GetLocalText("target_unit");
		if(GetTargetUnit() != null) {
			targetString = GetTargetUnit().history.GetName();
		}
		if(GUI.Button(new Rect(0, 30, 200, 30), targetString, GeneralUI.instance.panelButton)) {
		
			List<Unit> selectedUnits = new List<Unit>();
			if(GetTargetUnit() != null) {
				selectedUnits.Add(this.GetTargetUnit());
			}
		
			GeneralUI.editorUI.tools.SetUnitSelectFunc((Unit unit) => {
				SetTargetUnit(unit);
				GeneralUI.editorUI.settingsPanel.Show();
			}, selectedUnits);
			
			GeneralUI.editorUI.settingsPanel.Hide();
		}
	
		GUI.Label(new Rect(0, 60, 150, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(150, 60, 50, 24), GetDefensiveRange(), delegate(int val) {
			SetDefensiveRange(val);
		});
		
		// The position list is drawn only while a fixed target hex exists, so it is hidden in unit
		// mode.
		if(GetTarget() != null) {
			GUI.Label(new Rect(0, 90, 200, 30), Localisation.GetLocalText("editor_defensive_positions"), GeneralUI.editorUI.settingsPanel.textStyle);
			
			int j = 0;
			// j is declared outside the loop so that afterwards it equals the count and the add
			// button lands below the last row.
			for(j = 0; j < editorPositions.Count; j++) {
				
				if(GUI.Button(new Rect(0, 120 + j * 30, 200, 30), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton)) {
					RemoveDefensivePosition(editorPositions[j]);
				}
			}
			
			// At most 15 positions can be added; the picker is seeded with the existing positions.
			if(editorPositions.Count < 15 && GUI.Button(new Rect(0, 120 + j * 30, 42, 46), new GUIContent(GeneralUI.emptyString, "tooltip_add"), GeneralUI.editorUI.settingsPanel.addButton)) {
				GeneralUI.editorUI.tools.SetHexSelectFunc((Hex hex) => {
					AddDefensivePosition(hex);
					GeneralUI.editorUI.settingsPanel.Show();
				}, editorPositions);				
				GeneralUI.editorUI.settingsPanel.Hide();				
			}
		}
	
		GUI.EndScrollView();
		
		return this;
	}
}
