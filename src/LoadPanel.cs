/*
 * Opening it puts the singleplayer panel into files mode and shows the files panel listing "SP"
 * save games. Closing it hides both.
 */
using UnityEngine;

public class LoadPanel : MonoBehaviour
{
	public bool visible;
	
	public FilesPanel filesPanel;

	private int posX = 100;
	private int posY = 100;
    
	public void Show()
	{
		GeneralUI.menuUI.singleplayerPanel.mode = SingleplayerPanel.modes.files;
		
		visible = true;
		filesPanel.Show(FilesPanel.modes.saveGames, "SP");
	}
	
	public void Hide()
	{
		visible = false;
		filesPanel.Hide();
	}
	
	public void SetPosition(int x, int y)
	{
		posX = x;
		posY = y;
	}
	
	public void Display()
	{
		if(!visible)
		{
			return;
		}
	}
}
