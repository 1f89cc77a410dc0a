/*
 * Moves the map camera to a hex when the trigger fires: ints[0] holds the hex id and ints[1]
 * selects the move, 0 calling LookAt and any other value JumpTo. The editor fills both slots
 * through the panel's hex picker and the instant checkbox.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_FocusCamera : TriggerEffect
{
    public TE_FocusCamera(int id, List<int> ints)
    {
        this.id = id;
        this.type = (int)TriggerEffectType.FocusCamera;

        this.ints = ints;
    }

	public override TriggerEffect Clone()
	{
        // The clone gets a fresh id and its own copy of the list, so editing the clone's values
        // leaves this effect unchanged.
        TriggerEffect effect = new TE_FocusCamera(TriggerEffect.GetNextId(), new List<int>(this.ints));
        return effect;
	}

	public override void Execute(Trigger parent)
    {
        GameState state = App.game.actualGameState;

        if (ints[0] > -1 && ints[0] < App.game.scenario.hexes.Length)
        {
            Hex hex = Map.GetHexById(ints[0]);


            if (ints[1] == 0)
                App.map.cameraControl.LookAt(hex);
            else
                App.map.cameraControl.JumpTo(hex);
        }
    }
    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        panel.HexSelect(posX, posY, this, 0);

        panel.CheckBox(posX, posY + 30, this, 1, Localisation.GetLocalText("editor_instant"));
    }
}
