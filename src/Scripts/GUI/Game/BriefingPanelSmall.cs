using UnityEngine;

public class BriefingPanelSmall : BriefingPanel
{
	protected override void OnHide()
	{
		((GameUISmall)GeneralUI.gameUI.UItemplate).selectionPanel.Show();
	}

	void OnGUI()
	{
		if (visible)
		{
			GUI.depth = 90;
			Draw(GeneralUI.gameUI.centerWidth, GeneralUI.gameUI.centerHeight, 110);
			Tooltip.Set(GUI.tooltip);
		}
	}
}
