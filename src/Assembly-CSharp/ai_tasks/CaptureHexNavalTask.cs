/*
 * Configures an AI naval task that captures one hex, with the hex held by the go-to sub-task at
 * index 2 and only the aggression modifier kept here. The editor panel lets a hex be picked on the
 * map or cleared, and the aggression set between 0 and 100.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using ActionsNamespace;

public partial class CaptureHexNavalTask : AITask, IMoveToTask, IOffensiveNavalTask {
    	
	double aggressionModifier;
	
	/// <summary>
	/// Default aggression of 50, in the slot Clone fills with aggressionModifier.
	/// </summary>
	public CaptureHexNavalTask(AITeam team, Hex targetHex) : this(team, targetHex, 50) {
		// Empty
	}
	
	public Hex GetTarget() {
		return ((AITasks.GoToHexWhenFarFromEnemy)subTasks[2]).GetTarget();
	}
	
	public override AITask Clone(AITeam newTeam) {
		return new CaptureHexNavalTask(newTeam, GetTarget(), aggressionModifier);
	}
		
	public void SetTarget(Hex hex) {
		((AITasks.GoToHexWhenFarFromEnemy)subTasks[2]).SetTarget(hex);
	}
	
	public void SetAggressionModifier(double aggressionModifier) {
		this.aggressionModifier = aggressionModifier;
	}
	
	public double GetAggressionModifier() {
		return aggressionModifier;
	}
	
	public override AITask EditorUI(int x, int y, int height, TriggerEffect selectedEffect, ref float scrollPos) {
		
		// Preselects the current target and hides the settings panel while picking; the callback
		// stores the hex and shows the panel again.
		if(GUI.Button(new Rect(x, y, 120, 30), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton)) {
		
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
		
		// Drawn only when a target exists, and clears it by passing null.
		if(GetTarget() != null && GUI.Button(new Rect(x + 120, y, 120, 30), Localisation.GetLocalText("remove_hex"), GeneralUI.instance.panelButton)) {
			SetTarget(null);
		}
		
		GUI.Label(new Rect(x, y + 60, 150, 30), Localisation.GetLocalText("editor_aggression"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(150 + x, y + 60, 50, 24), (int)GetAggressionModifier(), delegate(int val) {
			SetAggressionModifier(Mathf.Min(100, Mathf.Max(0, val))); 
		});

		
		return this;
	}

}
