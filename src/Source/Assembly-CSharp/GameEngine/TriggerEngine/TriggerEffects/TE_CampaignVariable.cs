/*
 * Trigger effect that changes a named campaign variable when a trigger fires. strings[0] holds the
 * variable name, ints[0] the operand and ints[1] the operation code. Execute does nothing outside
 * a campaign: it reads the current value from the campaign and writes the result through the
 * scenario. EditorUI edits the same lists in place, and the first time it shows an effect it
 * appends an operation code to a one-element ints list, which makes older data plain assignment.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_CampaignVariable : TriggerEffect
{
	public TE_CampaignVariable(int id, List<int> ints, List<string> strings)
	{
		this.id = id;
		type = TriggerEffectType.CampaignVariable;
		this.ints = ints;
		this.strings = strings;
	}

	public override TriggerEffect Clone()
	{
		return new TE_CampaignVariable(GetNextId(), new List<int>(ints), new List<string>(strings));
	}

	public override void Execute(Trigger parent)
	{
		GameState state = App.game.actualGameState;
		if (App.game.campaign != null)
		{
			// A list holding only the value and no operation code means plain assignment of
			// ints[0].
			if (ints.Count == 1)
			{
				App.game.scenario.SetCampaignVariable(strings[0], ints[0]);
			}
			else
			{
				// Operation codes are 0 assign, 1 add, 2 subtract, 3 multiply and 4 integer
				// divide; any other code writes nothing. Example: with a stored 10 and ints[0] =
				// 3, code 2 writes 7 and code 4 writes 3, because C# integer division truncates.
				int var = App.game.campaign.GetVariable(strings[0]);
				if (ints[1] == 0)
				{
					App.game.scenario.SetCampaignVariable(strings[0], ints[0]);
				}
				else if (ints[1] == 1)
				{
					App.game.scenario.SetCampaignVariable(strings[0], var + ints[0]);
				}
				else if (ints[1] == 2)
				{
					App.game.scenario.SetCampaignVariable(strings[0], var - ints[0]);
				}
				else if (ints[1] == 3)
				{
					App.game.scenario.SetCampaignVariable(strings[0], var * ints[0]);
				}
				else if (ints[1] == 4)
				{
					App.game.scenario.SetCampaignVariable(strings[0], var / ints[0]);
				}
			}
		}
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		// Makes sure ints[1] exists before it is read below, with 0 (assignment) as the default.
		if (ints.Count == 1)
		{
			ints.Add(0);
		}
		GUI.Label(new Rect(posX, posY, 240f, 30f), Localisation.GetLocalText("editor_variable_name"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditStringButton(new Rect(posX, posY + 30, 240f, 24f), strings[0], delegate(string s)
		{
			strings[0] = s;
		});
		GUI.Label(new Rect(posX, posY + 60, 240f, 30f), Localisation.GetLocalText("editor_variable_value"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(posX + 30, posY + 90, 210f, 24f), ints[0], delegate(int i)
		{
			ints[0] = i;
		});
		// The button label shows the current operation. Each click moves the code one step,
		// cycling = + - x / and returning to = after code 4.
		if (ints[1] == 0)
		{
			if (GUI.Button(new Rect(posX, posY + 90, 24f, 24f), "=", GeneralUI.instance.panelButton))
			{
				ints[1] = 1;
			}
		}
		else if (ints[1] == 1)
		{
			if (GUI.Button(new Rect(posX, posY + 90, 24f, 24f), "+", GeneralUI.instance.panelButton))
			{
				ints[1] = 2;
			}
		}
		else if (ints[1] == 2)
		{
			if (GUI.Button(new Rect(posX, posY + 90, 24f, 24f), "-", GeneralUI.instance.panelButton))
			{
				ints[1] = 3;
			}
		}
		else if (ints[1] == 3)
		{
			if (GUI.Button(new Rect(posX, posY + 90, 24f, 24f), "x", GeneralUI.instance.panelButton))
			{
				ints[1] = 4;
			}
		}
		else if (ints[1] == 4 && GUI.Button(new Rect(posX, posY + 90, 24f, 24f), "/", GeneralUI.instance.panelButton))
		{
			ints[1] = 0;
		}
	}
}
