/*
 * Draws the scenario editor's AI team panel with Unity's immediate-mode GUI: a scrollable table of
 * AI teams, a task picker for the selected team, and that task's settings editor. Init must run
 * first to build the task labels and the EditorTasks helper. Show must run before DisplayContent
 * so the per-team content array exists. DisplayContent is called on every GUI pass; it reads and
 * changes the shared AI.teams list and the selected team's task in App.game.actualGameState.
 * CheckAITeamContent computes a ground/naval/air bitmask for each team, which the table draws as
 * an icon, a slash or an exclamation mark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds only editor view state (selection, scroll, cached labels); the team data itself lives in
/// AI.teams.
/// </summary>
public class EditorAIPanel {

	/// <summary>
	/// Number of team rows visible at once. It is also the threshold above which the scroll bar and
	/// the remove button appear.
	/// </summary>
	public const int maxAiTeamsList = 16;

	// Selected AI team
	public AITeam selectedTeam;
	// Contained unit trypes into teams: 0 nothing, 1 ground, 2 naval, 4 air
	int[] AIteamContent;

	// Scroll value
	public float scrollPos = 0;

	// Available AI tasks
	string[] AItasks;
	/// <summary>
	/// Parallel to AItasks, with one entry per label (14 each), giving a unit category for each
	/// task; null entries carry no category.
	/// </summary>
	UnitCategory[] AItaskCategories;

	/// <summary>
	/// Draws and edits the settings of the selected team's task; created in Init.
	/// </summary>
	public EditorTasks tasks;
	// Settings panel
	EditorSettingsPanel settingsPanel;
	
	// Init AI panel
	public void Init (EditorSettingsPanel settingsPanel) {
		// The settings panel supplies the text style, the add and remove button styles, the
		// category icons (supplyIcons 0, 1 and 2 as used below) and the selected effect passed to
		// the task settings editor.
		this.settingsPanel = settingsPanel;

		// Task settings editor
		tasks = new EditorTasks ();

		// List all tasks
		AItasks = new string[] {
			Localisation.GetLocalText ("ai_task_1"),
			Localisation.GetLocalText ("ai_task_2"),
			Localisation.GetLocalText ("ai_task_3"),
			Localisation.GetLocalText ("ai_task_4"),
			Localisation.GetLocalText ("ai_task_5"),
			Localisation.GetLocalText ("ai_task_6"),
			Localisation.GetLocalText ("ai_task_7"),
			Localisation.GetLocalText ("ai_task_8"),
			Localisation.GetLocalText ("ai_task_9"),
			Localisation.GetLocalText ("ai_task_10"),
			Localisation.GetLocalText ("ai_task_11"),
			Localisation.GetLocalText ("ai_task_14"),
			Localisation.GetLocalText ("ai_task_15"),
			Localisation.GetLocalText ("ai_task_16")
		};

		// AI task categories for team cell
		AItaskCategories = new UnitCategory[] {
			null,
			null,
			App.GetUnitCategoryById(0),
			App.GetUnitCategoryById(0),
			App.GetUnitCategoryById(0),
			App.GetUnitCategoryById(1),
			App.GetUnitCategoryById(1),
			App.GetUnitCategoryById(1),
			null,
			App.GetUnitCategoryById(2),
			App.GetUnitCategoryById(2),
			App.GetUnitCategoryById(2),
			App.GetUnitCategoryById(1),
			App.GetUnitCategoryById(0)
		};
	}


	// Display AI panel
	public void Show () {
		// Builds the content array so the category column matches the teams' current units;
		// DisplayContent indexes this array and would fail if it were still null.
		CheckAITeamContent ();
	}


	// Hide AI panel
	public void Hide () {
	}


	// Display AI panel content
	public void DisplayContent (int posX, int posY) {

		// Team id name
		GUI.Label (new Rect (posX + 50, posY + 100, 30, 30), Localisation.GetLocalText ("editor_team_id"), GeneralUI.editorUI.settingsPanel.textStyle);
		// Headers sit at y+100. Team rows start at y+130 and step 30 pixels, so row i occupies
		// y+130+30i.
		GUI.Label (new Rect (posX + 80, posY + 100, 30, 30), Localisation.GetLocalText ("editor_team_task"), GeneralUI.editorUI.settingsPanel.textStyle);
		// List AI teams
		this.scrollPos = Mathf.Clamp (scrollPos, 0, Mathf.Max (0, AI.teams.Count - maxAiTeamsList));
		// The scroll offset is clamped first so the window never runs past the end of the list.
		// With 20 teams the offset ranges 0..4; with 16 or fewer it is forced to 0. The loop draws
		// at most 16 rows.
		for (int i = 0; i < Mathf.Min(maxAiTeamsList,AI.teams.Count); i ++) {
			// Row i shows team scrollPos+i; with offset 4 and 20 teams, rows 0..15 show teams
			// 4..19, labelled 5..20.
			int index = (int)scrollPos + i;
			// Team index
			GUI.Label (new Rect (posX + 50, posY + 130 + i * 30, 30, 30), (index + 1).ToString (), GeneralUI.editorUI.settingsPanel.textStyle);
			// Team name
			// Name edit box
			EditBox.EditStringButton(new Rect (posX + 80, posY + 130 + i * 30, 145, 30), AI.teams [index].name, delegate(string s) {
				// The delegate captures this iteration's own index variable, so each edit box
				// writes back to its own team.
				AI.teams [index].name = s;
			});
			// Team task
			if (selectedTeam != null && selectedTeam.id == AI.teams[index].id) {
				// The selected team's row is drawn with the active style and its click is ignored.
				// The label key is built from the numeric value of the team's task type, so those
				// enum values must match the ai_task_N localisation keys.
				GUI.Button (new Rect (posX + 225, posY + 130 + i * 30, 145, 30), Localisation.GetLocalText ("ai_task_" + (int)AI.teams[index].GetTask (App.game.actualGameState).type), GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 225, posY + 130 + i * 30, 145, 30), Localisation.GetLocalText ("ai_task_" + (int)AI.teams[index].GetTask (App.game.actualGameState).type), GeneralUI.instance.panelButton)) {
					// Clicking another team's task button selects that team, which opens the task
					// list and settings to the right.
					selectedTeam = AI.teams[index];
				}
			}
			// Unit Categories
			if (AIteamContent [index] == 0) {
				// Content is a bitmask. Exact values 1, 2 and 4 mean a single category and get
				// that category's icon, and 0 means no units. Any combination (for example 5 =
				// ground plus air) falls through to the '!' cell.
				GUI.Button (new Rect (posX + 370, posY + 130 + i * 30, 30, 30), new GUIContent("/", "tooltip_editor_ai_category_none"), GeneralUI.instance.panelButton);
			} else if (AIteamContent [index] == 1) {
				GUI.Label (new Rect (posX + 370, posY + 130 + i * 30, 30, 30), new GUIContent((Texture)settingsPanel.supplyIcons [0], "tooltip_editor_ai_category_0"), GeneralUI.instance.panelButton);
			} else if (AIteamContent [index] == 2) {
				GUI.Label (new Rect (posX + 370, posY + 130 + i * 30, 30, 30), new GUIContent((Texture)settingsPanel.supplyIcons [1], "tooltip_editor_ai_category_1"), GeneralUI.instance.panelButton);
			} else if (AIteamContent [index] == 4) {
				GUI.Label (new Rect (posX + 370, posY + 130 + i * 30, 30, 30), new GUIContent((Texture)settingsPanel.supplyIcons [2], "tooltip_editor_ai_category_2"), GeneralUI.instance.panelButton);
			} else {
				GUI.Label (new Rect (posX + 370, posY + 130 + i * 30, 30, 30), new GUIContent("!", "tooltip_editor_ai_category_various"), GeneralUI.instance.panelButton);
			}
			// Units count
			GUI.Label (new Rect (posX + 400, posY + 130 + i * 30, 30, 30), new GUIContent(AI.teams[index].state.units.Count.ToString(), "tooltip_editor_ai_unit_count"), GeneralUI.instance.panelButton);
		}

		// Add team button
		if (GUI.Button (new Rect (posX + 50, posY + 620, 42, 46), new GUIContent(GeneralUI.emptyString, "tooltip_add"), settingsPanel.addButton)) {
			// AddTeam returns the new team, so Count already includes it: adding to a list of 3
			// names the new team with the localised prefix and 4.
			AI.AddTeam ().name = Localisation.GetLocalText ("editor_ai_team") + " " + AI.teams.Count; 
			// Resizes the content array to the new count; without this, the next pass's row for
			// the new team would index past its end.
			CheckAITeamContent ();
		}

		// Scroll bar and remove team button
		if (AI.teams.Count > maxAiTeamsList) {
			// The bar spans values 0..Count with a visible size of 16. Its float result is rounded
			// so the rows start on whole teams.
			this.scrollPos = Mathf.RoundToInt(GeneralUI.scrollBarDefault.Vertical (posX + 435, posY + 130, 380, 480, 0, AI.teams.Count, scrollPos, Mathf.Min (maxAiTeamsList, AI.teams.Count)));
			if (GUI.Button (new Rect (posX + 90, posY + 620, 42, 46), new GUIContent(GeneralUI.emptyString, "tooltip_remove"), settingsPanel.removeButton)) {
				// Only the last team in the list can be removed here, and the removal goes through
				// the editor's action handler rather than editing AI.teams directly.
				AITeam t = AI.teams [AI.teams.Count - 1];
				GeneralUI.editorUI.actions.AITeamRemove (t);
			}
		}

		// Team tasks list
		int currentTask = -1;
		// currentTask stays -1 unless a task button was clicked on this pass; the switch after the
		// buttons then replaces the task. The list and the settings are drawn only while a team is
		// selected.
		if (this.selectedTeam != null) {

			GUI.Label (new Rect (posX + 480, posY + 100, 30, 30), Localisation.GetLocalText ("editor_team_tasks_list"), GeneralUI.editorUI.settingsPanel.textStyle);

			// Idle task
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.Idle) {
				// AItasks indices are array positions, not key numbers: index 11 holds ai_task_14,
				// 12 holds ai_task_15 and 13 holds ai_task_16. currentTask reuses the same index
				// to choose the case in the switch below.
				GUI.Button (new Rect (posX + 480, posY + 130, 200, 30), AItasks[0], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130, 200, 30), AItasks[0], GeneralUI.instance.panelButton))
				currentTask = 0;
			}

			// Static defence task
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.StaticDefense) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 30, 200, 30), AItasks[7], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 30, 200, 30), AItasks[7], GeneralUI.instance.panelButton))
				currentTask = 7;
			}

			// Exit map task
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.ExitMapTask) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 60, 200, 30), AItasks[12], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 60, 200, 30), AItasks[12], GeneralUI.instance.panelButton))
				currentTask = 12;
			}


			// Ground task: Capture or move 
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.CaptureHex || this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.MoveToHex) {
				// Capture and move share one button, so either type highlights it, and clicking it
				// always creates a capture task. Rows step 30 pixels, leaving the +90 slot empty
				// between the general tasks and this group.
				GUI.Button (new Rect (posX + 480, posY + 130 + 120, 200, 30), AItasks[1], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 120, 200, 30), AItasks[1], GeneralUI.instance.panelButton))
				currentTask = 1;
			}
			// The icon marks the row's unit category. The 7-pixel inset centres a 16-pixel icon in
			// the 30-pixel row; ground rows use supplyIcons 0, naval rows 1 and air rows 2.
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 120 + 7, 16, 16), settingsPanel.supplyIcons [0]);

			// Ground task: Defend
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.DefendHex) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 150, 200, 30), AItasks[2], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 150, 200, 30), AItasks[2], GeneralUI.instance.panelButton))
				currentTask = 2;
			}
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 150 + 7, 16, 16), settingsPanel.supplyIcons [0]);

			// Ground task: Attack
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.AttackNearest) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 180, 200, 30), AItasks[3], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 180, 200, 30), AItasks[3], GeneralUI.instance.panelButton))
				currentTask = 3;
			}
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 180 + 7, 16, 16), settingsPanel.supplyIcons [0]);

			// Defend Starting Positions
			if (this.selectedTeam.State(App.game.actualGameState).task.type == AITasks.AITaskType.DefendStartingPositions)
			{
				// Defend starting positions uses index 13 (ai_task_16) and sits with the ground
				// rows under the ground icon.
				GUI.Button(new Rect(posX + 480, posY + 130 + 210, 200, 30), AItasks[13], GeneralUI.instance.panelButtonActive);
			}
			else
			{
				if (GUI.Button(new Rect(posX + 480, posY + 130 + 210, 200, 30), AItasks[13], GeneralUI.instance.panelButton))
					currentTask = 13;
			}
			GUI.DrawTexture(new Rect(posX + 480 + 7, posY + 130 + 210 + 7, 16, 16), settingsPanel.supplyIcons[0]);

			// Naval: Capture
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.CaptureHexNaval) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 240, 200, 30), AItasks[4], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 240, 200, 30), AItasks[4], GeneralUI.instance.panelButton))
				currentTask = 4;
			}
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 240 + 7, 16, 16), settingsPanel.supplyIcons [1]);
			
			// Naval: Defend
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.DefendHexNaval) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 270, 200, 30), AItasks[5], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 270, 200, 30), AItasks[5], GeneralUI.instance.panelButton))
				currentTask = 5;
			}
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 270 + 7, 16, 16), settingsPanel.supplyIcons [1]);

			
			// Naval: Attack
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.AttackNearestNaval) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 300, 200, 30), AItasks[6], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 300, 200, 30), AItasks[6], GeneralUI.instance.panelButton))
				currentTask = 6;
			}
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 300 + 7, 16, 16), settingsPanel.supplyIcons [1]);

			// Air task: Patrol
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.AirPatrol) {
				// Air rows start at +360, leaving the +330 slot empty as a gap after the naval
				// rows.
				GUI.Button (new Rect (posX + 480, posY + 130 + 360, 200, 30), AItasks[8], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 360, 200, 30), AItasks[8], GeneralUI.instance.panelButton))
				currentTask = 8;
			}
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 360 + 7, 16, 16), settingsPanel.supplyIcons [2]);

			// Air task: Defend
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.AirDefendHex) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 390, 200, 30), AItasks[9], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 390, 200, 30), AItasks[9], GeneralUI.instance.panelButton))
				currentTask = 9;
			}
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 390 + 7, 16, 16), settingsPanel.supplyIcons [2]);
			
			// Air task: Attack
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.AirAttackNearest) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 420, 200, 30), AItasks[10], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 420, 200, 30), AItasks[10], GeneralUI.instance.panelButton))
				currentTask = 10;
			}
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 420 + 7, 16, 16), settingsPanel.supplyIcons [2]);
			
			// Air task: Base
			if (this.selectedTeam.State (App.game.actualGameState).task.type == AITasks.AITaskType.AirReturnToBase) {
				GUI.Button (new Rect (posX + 480, posY + 130 + 450, 200, 30), AItasks[11], GeneralUI.instance.panelButtonActive);
			} else {
				if (GUI.Button (new Rect (posX + 480, posY + 130 + 450, 200, 30), AItasks[11], GeneralUI.instance.panelButton))
				currentTask = 11;
			}
			GUI.DrawTexture (new Rect (posX + 480 + 7, posY + 130 + 450 + 7, 16, 16), settingsPanel.supplyIcons [2]);



			// Change AI task
			switch (currentTask) {
			// Each case builds a fresh task with default arguments (hex 0, empty lists, nulls),
			// which the settings editor below can then change. The previous task object is
			// replaced, so none of its settings carry over.
			case 0:
				this.selectedTeam.SetTask (new IdleTask (this.selectedTeam), App.game.actualGameState);
				break;
			case 1:
				this.selectedTeam.SetTask (new CaptureHexTask (this.selectedTeam, null, true, null), App.game.actualGameState);
				break;
			case 2:
				// Defend tasks start on the hex with id 0.
				this.selectedTeam.SetTask (new DefendHexTask (this.selectedTeam, Map.GetHexById (0), null, 5, null), App.game.actualGameState);
				break;
			case 3:
				this.selectedTeam.SetTask (new AttackNearestTask (this.selectedTeam, true), App.game.actualGameState);
				break;
			case 4:
				this.selectedTeam.SetTask (new CaptureHexNavalTask (this.selectedTeam, null), App.game.actualGameState);
				break;
			case 5:
				this.selectedTeam.SetTask (new DefendHexNavalTask (this.selectedTeam, Map.GetHexById (0), null, 5, null), App.game.actualGameState);
				break;
			case 6:
				this.selectedTeam.SetTask (new AttackNearestNavalTask(this.selectedTeam, true, new List<int>()), App.game.actualGameState);
				break;
			case 7:
				this.selectedTeam.SetTask (new StaticDefenceTask (this.selectedTeam), App.game.actualGameState);
				break;
			case 8:
				this.selectedTeam.SetTask (new AirPatrolTask (this.selectedTeam, new List<Hex> (), 0, new List<int>(), null, null, false), App.game.actualGameState);
				break;
			case 9:
				this.selectedTeam.SetTask (new AirDefendHexTask (this.selectedTeam, Map.GetHexById (0), new List<Hex> (), 5, null, null), App.game.actualGameState);
				break;
			case 10:
				this.selectedTeam.SetTask (new AirAttackNearestTask (this.selectedTeam, true, null, null, new List<int>()), App.game.actualGameState);
				break;
			case 11:
				this.selectedTeam.SetTask(new AirReturnToBaseTask(this.selectedTeam, null, null), App.game.actualGameState);
				break;
			case 12:
				this.selectedTeam.SetTask(new ExitMapTask(this.selectedTeam), App.game.actualGameState);
				break;
			case 13:
				this.selectedTeam.SetTask(new DefendStartingPositions(this.selectedTeam, new Dictionary<int, Hex>(), 0), App.game.actualGameState);
				break;
			}

			// Task settings
			GUI.Label (new Rect (posX + 710, posY + 100, 30, 30), Localisation.GetLocalText ("editor_team_task_settings"), GeneralUI.editorUI.settingsPanel.textStyle);

			// Runs on every pass while a team is selected, after any task change above, so a newly
			// chosen task shows its settings in the same pass. AITaskSettings draws the editor for
			// the current task, and the task it returns is stored back into the team's state.
			this.selectedTeam.SetTask (this.tasks.AITaskSettings (this.selectedTeam.GetTask (App.game.actualGameState), posX + 710, posY + 130, 480, settingsPanel.selectedEffect), App.game.actualGameState);

		}
	}


	// Check AI team content
	void CheckAITeamContent () {
		// The array is sized to the team count but filled by team id, so every team id must lie in
		// 0..Count-1 or the write throws.
		AIteamContent = new int[AI.teams.Count];
		foreach (AITeam team in AI.teams) {
			int ground = 0;
			int naval = 0;
			int air = 0;
			// The category comes from each unit's originalType. Ids 0, 1 and 2 set the ground,
			// naval and air flags; any other id sets nothing.
			foreach (Unit unit in team.state.units) {
				if (unit.state.originalType.category.id == 0) {
					ground = 1;
		}
		if (unit.state.originalType.category.id == 1) {
			naval = 1;
		}
		if (unit.state.originalType.category.id == 2) {
			air = 1;
		}
	}
	// The flags combine into bits: ground only gives 1, naval plus air gives 6, and a team with no
	// units gives 0.
	AIteamContent [team.id] = ground + (naval * 2) + (air * 4);
}
}

}
