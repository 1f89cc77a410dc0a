/*
 * Hands every hex within a distance of a centre hex to one faction. ints[0] is the centre hex id,
 * with -1 meaning none, ints[1] is the distance and ints[2] is the faction id. Execute captures
 * the area through GameTerritory and then resets the capture points in it. The map-crop and
 * faction-removal hooks keep the stored ids valid.
 */
using System.Collections.Generic;
using UnityEngine;

public class TE_HexOwnership : TriggerEffect
{
    public TE_HexOwnership(int id, List<int> ints)
    {
        this.id = id;
        this.type = (int)TriggerEffectType.HexOwnership;

        this.ignoreAITurn = true;

        this.ints = ints;
    }

	public override TriggerEffect Clone()
	{
        TriggerEffect effect = new TE_HexOwnership(TriggerEffect.GetNextId(), new List<int>(this.ints));
        return effect;
	}

	public override void Execute(Trigger parent)
    {
        GameState state = App.game.actualGameState;
        
        if (ints[0] != -1)
        {
            Faction newOwner = App.game.scenario.GetFactionById(ints[2]);

            List<Hex> hexes = Map.GetHexesInRange(Map.GetHexById(ints[0]), ints[1]);

            GameTerritory.CaptureHexes(newOwner, hexes, state, true, true);

            foreach (Hex hex in hexes)
            {
                // Hexes with a capture point restart their capture time at 0 and refresh their
                // flag after the ownership change.
                if (hex.capturePoint != null)
                {
                    hex.SetState(state).captureTime = 0;
                    hex.capturePoint.UpdateFlag();
                }
            }
        }
    }

    public override void OnMapCropped(int newWidth, int newHeight, int offsetX, int offsetY)
    {
        // Cropping shifts hex ids, so the centre is remapped to its id in the cropped map.
        ints[0] = CropMap.GetHexIdAfterCrops(ints[0], newWidth, newHeight, offsetX, offsetY);
    }

    /// <summary>
    /// This function is called when a faction is removed
    /// </summary>
    public override void OnFactionRemoved(Faction faction)
    {
        // A removed faction is replaced by the faction whose type is App.noMansLand, so Execute
        // does not look up a deleted id.
        if (ints[2] == faction.id)
        {
            ints[2] = App.game.scenario.GetFactionByType(App.noMansLand).id;
        }
    }


    public override void EditorUI(int posX, int posY, TriggersPanel panel)
    {
        panel.HexSelect(posX, posY, this, 0);

        GUI.Label(new Rect(posX, posY + 60, 120, 30), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
        EditBox.EditIntButton(new Rect(posX + 120, posY + 60, 120, 20), ints[1], delegate (int i)
        {
            ints[1] = i;
        });

        GUI.Label(new Rect(posX, posY + 120, 240, 30), Localisation.GetLocalText("editor_faction"), GeneralUI.editorUI.settingsPanel.textStyle);
        panel.FactionSelect(posX, posY + 150, this, 2);
    }
}
