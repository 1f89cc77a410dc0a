/*
 * A trigger effect that sets the game weather to the type stored in ints[0] and then refreshes the
 * game UI. The editor changes that same slot through a two-column selection grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class TE_Weather : TriggerEffect
{
	// ints[0] = weather

	public TE_Weather(int id, List<int> ints)
	{
		this.id = id;
		this.type = 13;
		this.ints = ints;
		// With this set, Trigger.Execute skips the effect during an AI alliance's turn unless the
		// event is init or turn.
		this.ignoreAITurn = true;
	}

	public override TriggerEffect Clone()
	{
		TriggerEffect effect = new TE_Weather(TriggerEffect.GetNextId(), new List<int>(this.ints));
		return effect;
	}

	public override void Execute(Trigger parent)
	{
		GameState gs = App.game.actualGameState;

		// Show notification in certain cases
		bool showNote = false;
		// The values 1 and 5 are events.turn and events.init, so only triggers bound to those
		// events show a notification.
		if (parent.triggerEvent == 1 || parent.triggerEvent == 5)
		{
			showNote = true;
		}

		GameWeather.SetWeather(GameWeather.GetWeatherTypeById(ints[0]), gs, showNote);
		GeneralUI.gameUI.OnWeatherChange();
	}

	public override void EditorUI(int posX, int posY, TriggersPanel panel)
	{
		GUI.Label(new Rect(posX, posY, 240, 30), Localisation.GetLocalText("editor_weather"), GeneralUI.editorUI.settingsPanel.textStyle);
		this.ints[0] = GUI.SelectionGrid(new Rect(posX, posY + 30, 240, 60), this.ints[0], GeneralUI.editorUI.settingsPanel.weatherTypes, 2, GeneralUI.instance.panelButton);
	}
}
