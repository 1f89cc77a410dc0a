using UnityEngine;

public class BriefingPanelLarge : BriefingPanel
{
	protected override void OnShow()
	{
		GeneralUI.gameUI.mode = GameUI.modes.turnreport;
	}

	protected override void OnHide()
	{
		((GameUILarge)GeneralUI.gameUI.UItemplate).selectionPanel.Show();
	}

	void OnGUI()
	{
		if (visible)
		{
			GUI.depth = 90;
			Draw(GeneralUI.gameUI.centerWidth, GeneralUI.gameUI.centerHeight, 138);
			Tooltip.Set(GUI.tooltip);
		}
	}
}
