/*
 * Trigger effect that shows a localised popup whose title and text are stored as scenario texts
 * under keys built from the parent trigger id and this effect's id. ints[5] and ints[6] hold the
 * ids of triggers that Actions.DialogTrigger runs when the player chooses yes or no. ints[2] holds
 * a hex id kept valid across map crops, and ints[1] holds an alliance id that is cleared when that
 * alliance is removed. EditorUI writes the texts under the same keys using the selected trigger's
 * id, so Execute finds them when that trigger is this effect's parent.
 */
using System.Collections.Generic;
using ActionsNamespace;
using UnityEngine;

public class TE_DialogPopup : TriggerEffect
{
	public TE_DialogPopup(int id, List<int> ints)
	{
		this.id = id;
		type = TriggerEffectType.DialogPopup;
		this.ints = ints;
		ignoreAITurn = true;
	}

	public override TriggerEffect Clone()
	{
		return new TE_DialogPopup(GetNextId(), new List<int>(ints));
	}

	public override void Execute(Trigger parent)
	{
		// Outside a replay the popup appears only when the current alliance is a player's
		// alliance. While a replay runs it is shown for any alliance.
		if (!App.game.scenario.state.currentAlliance.IsPlayerAlliance() && Replay.mode == Replay.modes.inactive)
		{
			Debug.Log("Ignoring Dialog Popup because it is another player's turn");
			return;
		}
		GameState state = App.game.actualGameState;
		Dialog dialog = new Dialog();
		// Example: trigger 4 and effect 7 give the keys "dialog_trigger_4_7_title" and
		// "dialog_trigger_4_7_text".
		dialog.title = Localisation.GetLocalScenarioText(string.Concat(new object[]
		{
			"dialog_trigger_",
			parent.id,
			"_",
			id,
			"_title"
		}));
		dialog.text = Localisation.GetLocalScenarioText(string.Concat(new object[]
		{
			"dialog_trigger_",
			parent.id,
			"_",
			id,
			"_text"
		}));
		dialog.localised = true;
		// The dialog starts with one option, and the count becomes 2 as soon as either follow-up
		// trigger exists, so a setup with only yes or only no still gets two options.
		dialog.options = 1;
		// Both triggers are looked up now, when the dialog opens, and the delegates capture the
		// triggers found at that point.
		Trigger yesEffect = GameTriggers.GetTriggerById(ints[5]);
		Trigger noEffect = GameTriggers.GetTriggerById(ints[6]);
		if (yesEffect != null)
		{
			dialog.yesFunc = delegate()
			{
				Actions.DialogTrigger(yesEffect);
			};
			dialog.options = 2;
		}
		if (noEffect != null)
		{
			dialog.noFunc = delegate()
			{
				Actions.DialogTrigger(noEffect);
			};
			dialog.options = 2;
		}
		dialog.icon = "icon_briefing";
		GeneralUI.popupDialog.Show(dialog);
	}

	public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
	{
		ints[2] = CropMap.GetHexIdAfterCrops(ints[2], newWidth, newHeight, offsetX, offsetY);
	}

	public override void OnAllianceRemoved(Alliance alliance)
	{
		if (ints[1] == alliance.id)
		{
			// -1 marks the alliance setting as unset.
			ints[1] = -1;
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		panel.scrollPosES = GeneralUI.scrollBarDefault.Vertical(posX + 240, posY, 240, 330, 0f, (float)panel.effectContentHeight, panel.scrollPosES, 330f, 5f);
		GUI.BeginScrollView(new Rect((float)posX, (float)posY, 240f, 330f), new Vector2(0f, panel.scrollPosES), new Rect(0f, 0f, 240f, (float)panel.effectContentHeight), GUIStyle.none, GUIStyle.none);
		// The height is reset every frame and grows as controls are laid out; the final total
		// sizes the scroll content on the next frame.
		panel.effectContentHeight = 0;
		GUI.Label(new Rect(0f, (float)panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_event_title"), GeneralUI.editorUI.settingsPanel.textStyle);
		// Every frame the stored text is shown and the field's result is written back with
		// SetScenarioText, so edits are saved immediately under this effect's key.
		string text = GUI.TextField(new Rect(0f, (float)(panel.effectContentHeight + 30), 240f, 20f), Localisation.GetLocalScenarioText(string.Concat(new object[]
		{
			"dialog_trigger_",
			GeneralUI.editorUI.settingsPanel.selectedTrigger.id,
			"_",
			id,
			"_title"
		})), GeneralUI.instance.editStyle);
		Localisation.SetScenarioText(string.Concat(new object[]
		{
			"dialog_trigger_",
			GeneralUI.editorUI.settingsPanel.selectedTrigger.id,
			"_",
			id,
			"_title"
		}), text);
		GUI.Label(new Rect(0f, (float)(panel.effectContentHeight + 60), 240f, 30f), Localisation.GetLocalText("editor_event_text"), GeneralUI.editorUI.settingsPanel.textStyle);
		string text2 = GUI.TextArea(new Rect(0f, (float)(panel.effectContentHeight + 90), 240f, 150f), Localisation.GetLocalScenarioText(string.Concat(new object[]
		{
			"dialog_trigger_",
			GeneralUI.editorUI.settingsPanel.selectedTrigger.id,
			"_",
			id,
			"_text"
		})), GeneralUI.editorUI.settingsPanel.editLargeStyle);
		Localisation.SetScenarioText(string.Concat(new object[]
		{
			"dialog_trigger_",
			GeneralUI.editorUI.settingsPanel.selectedTrigger.id,
			"_",
			id,
			"_text"
		}), text2);
		panel.effectContentHeight += 240;
		GUI.Label(new Rect(0f, (float)panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("dialog_yes"), GeneralUI.editorUI.settingsPanel.textStyle);
		// The last argument chooses the slot that is edited: 5 for yes and 6 for no, the same
		// indices Execute reads.
		panel.TriggerSelect(40, panel.effectContentHeight, this, 5);
		panel.effectContentHeight += 30;
		GUI.Label(new Rect(0f, (float)panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("dialog_no"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.TriggerSelect(40, panel.effectContentHeight, this, 6);
		panel.effectContentHeight += 30;
		GUI.Label(new Rect(0f, (float)panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("editor_focus_camera"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.effectContentHeight += 30;
		// The camera focus target can be a hex, kept in slot 2, or a unit, kept in slot 3.
		panel.HexSelect(0, panel.effectContentHeight, this, 2);
		panel.effectContentHeight += 30;
		panel.UnitSelect(0, panel.effectContentHeight, this, 3);
		panel.effectContentHeight += 60;
		GUI.Label(new Rect(0f, (float)panel.effectContentHeight, 240f, 30f), Localisation.GetLocalText("send_to"), GeneralUI.editorUI.settingsPanel.textStyle);
		panel.OwnerSelect(0, panel.effectContentHeight + 30, this, 2, true, 0);
		panel.effectContentHeight += 90;
		GUI.EndScrollView();
	}
}
