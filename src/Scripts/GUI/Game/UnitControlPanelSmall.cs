using UnityEngine;

public class UnitControlPanelSmall : MonoBehaviour
{
	public GUIStyle abilityButton;

	protected int offsetX = 8;
	protected int offsetY = 40;
	protected int buttonSize = 44;
	protected int columns = 4;

	public void CallGUI()
	{
		GameUITemplate template = GeneralUI.gameUI.UItemplate;
		UnitAbilities abilities = GeneralUI.gameUI.abilities;
		if (!GeneralUI.gameUI.myTurn)
		{
			return;
		}
		for (int i = 0; i < abilities.names.Count; i++)
		{
			Rect rect = new Rect(template.posX + offsetX + (i % columns) * (buttonSize + 2), template.posY + offsetY + (i / columns) * (buttonSize + 2), buttonSize, buttonSize);
			if (GUI.Button(rect, new GUIContent(abilities.icons[i], i.ToString()), abilityButton))
			{
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				abilities.Use(i);
			}
		}
	}
}
