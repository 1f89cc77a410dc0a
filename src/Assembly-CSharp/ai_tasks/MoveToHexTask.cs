/*
 * Configures an AI task that moves to a target hex, optionally disembarking at a second hex, with
 * both hexes held by the go-to sub-task at index 0 and only the aggression modifier kept here. The
 * editor panel lets each hex be picked or cleared, and its toggle swaps this task for a
 * CaptureHexTask built from the same settings.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using ActionsNamespace;

public partial class MoveToHexTask : AITask, IMoveToTask {
    	
	double aggressionModifier;
	
	/// <summary>
	/// Default aggression of 1, in the slot Clone fills with aggressionModifier.
	/// </summary>
	public MoveToHexTask(AITeam team, Hex targetHex, Hex disembarkHex) : this(team, targetHex, disembarkHex, 1) {
		// Empty
	}
	
	public Hex GetTarget() {
		return ((AITasks.GoToHex)subTasks[0]).GetTarget();
	}
	
	public override AITask Clone(AITeam newTeam) {
		return new MoveToHexTask(newTeam, GetTarget(), GetDisembarkTarget(), aggressionModifier);
	}
	
	public void SetTarget(Hex hex) {
		((AITasks.GoToHex)subTasks[0]).SetTarget(hex);
	}
	
	public void SetDisembarkTarget(Hex hex) {
		((AITasks.GoToHex)subTasks[0]).SetDisembarkTarget(hex);
	}
	
	public Hex GetDisembarkTarget() {
		return ((AITasks.GoToHex)subTasks[0]).GetDisembarkTarget();
	}
	
	public void SetAggressionModifier(double aggressionModifier) {
		this.aggressionModifier = aggressionModifier;
	}
	
	public double GetAggressionModifier() {
		return aggressionModifier;
	}
	
	public override AITask EditorUI(int x, int y, int height, TriggerEffect selectedEffect, ref float scrollPos) {
		
		if(GUI.Button(new Rect(x, y, 100, 30), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton)) {
		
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
		
		if(GetTarget() != null && GUI.Button(new Rect(x + 100, y, 100, 30), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton)) {
			SetTarget(null);
		}
		
		
		if(GUI.Button(new Rect(x, y + 60, 100, 30), Localisation.GetLocalText("disembark_hex"), GeneralUI.instance.panelButton)) {
		
			List<Hex> selectedHexes = new List<Hex>();
			if(GetDisembarkTarget() != null) {
				selectedHexes.Add(this.GetDisembarkTarget());
			}
		
			GeneralUI.editorUI.tools.SetHexSelectFunc((Hex hex) => {
				SetDisembarkTarget(hex);
				GeneralUI.editorUI.settingsPanel.Show();
			}, selectedHexes);
			
			GeneralUI.editorUI.settingsPanel.Hide();
						
		}
		
		if(GetDisembarkTarget() != null && GUI.Button(new Rect(x + 100, y + 60, 100, 30), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton)) {
			SetDisembarkTarget(null);
		}

		
		// Starts true on every call, so the toggle never stays changed; a click flips it to false
		// for this frame only.
		bool active = true;
		active = GUI.Toggle(new Rect(x, y + 150, 240, 30), active, Localisation.GetLocalText("editor_passive"), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
		
		// The caller must use the returned task in place of this one; its team is the one selected
		// in the AI panel, and the third argument is false.
		if(!active) {
			AITask aiTask = new CaptureHexTask(GeneralUI.editorUI.settingsPanel.aiPanel.selectedTeam, GetTarget(), false, GetDisembarkTarget(), GetAggressionModifier());
			if(selectedEffect != null) {
				// Records the new task's type on the trigger effect so the effect matches the
				// swapped task.
				selectedEffect.ints[1] = (int)aiTask.type;
			}
			return aiTask;
		}
		
		return this;
	}

}
