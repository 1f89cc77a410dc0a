using UnityEngine;

public class Hotkeys : MonoBehaviour
{
	public static Hotkey selectNext = new Hotkey(KeyCode.Tab);
	public static Hotkey selectPrevious = new Hotkey(KeyCode.LeftShift, KeyCode.Tab);

	public static void Load()
	{
		selectNext.LinkTooltip("tooltip_select_next");
		selectPrevious.LinkTooltip("tooltip_select_previous");
	}

	public void CheckGUI()
	{
		if (Event.current.type == EventType.KeyDown && Event.current.character == '#' && !ConsolePanel.visible)
		{
			ConsolePanel.Show();
			return;
		}
		if (App.mode != App.modes.scenario || GeneralUI.gameUI == null || !GeneralUI.gameUI.myTurn || ConsolePanel.visible || GeneralUI.gameUI.mode == GameUI.modes.addchat)
		{
			return;
		}
		if (selectPrevious.GUICheck())
		{
			GeneralUI.gameUI.SelectActiveUnit("previous");
		}
		else if (selectNext.GUICheck() && !Event.current.shift)
		{
			GeneralUI.gameUI.SelectActiveUnit("next");
		}
	}
}
