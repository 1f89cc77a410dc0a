/*
 * Runs the editor's save/load window. Show and Hide flip a visibility flag and open or close the
 * embedded files panel in the current mode. While the window is visible, Update turns off map or
 * campaign editor controls every frame. OnGUI draws the frame, the title tab and a close button,
 * and hides the window once the panel closes itself.
 */
using UnityEngine;

public class EditorFiles : MonoBehaviour
{
	public bool visible;

	public Texture2D background;
	public GUIStyle tabTitle;

	public FilesPanel filesPanel;

	public FilesPanel.modes mode = FilesPanel.modes.scenarios;

	private int posX = 100;
	private int posY = 100;
	
	public void Show()
	{
		visible = true;
		
		filesPanel.Show(mode, "none");
	}

	public void Hide()
	{
		visible = false;
		
		filesPanel.Hide();
	}

	public void Toggle()
	{
		if (visible==true)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	void Start()
	{
		// Centres the window, but on screens at least 1024 high it sits 60 pixels above centre.
		// For example, a height of 1200 with a 700-high background gives posY 190 instead of 250.
		posX = (Screen.width-background.width)/2;
		if (Screen.height>=1024)
		{
			posY = (Screen.height-background.height-120)/2;
		}
		else
		{
			posY = (Screen.height-background.height)/2;
		}

		filesPanel.SetPosition(posX+8, posY+81);
	}

	void Update()
	{
		if (visible == true)
		{
			if (mode == FilesPanel.modes.scenarios)
			{
				CursorActions.controlsActive = false;
				App.map.cameraControl.controlsActive = false;
			}
			else if (mode == FilesPanel.modes.campaigns)
			{
				GeneralUI.campaignEditorUI.controlsActive = false;
			}
		}	
	}

// ON GUI
	#region
	void OnGUI()
	{
		if (visible == true)
		{
			GUI.depth = 1;

			GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, true, 0);
			
			GUI.DrawTextureWithTexCoords(new Rect(posX+18, posY+20, 202, 64), GeneralUI.instance.tabs[1], new Rect(0, 0.75f, 1, 0.25f), false);
	
			GUI.Label(new Rect(posX+19, posY+23, 200, 40), Localisation.GetLocalText("options_saveload"), tabTitle);
		
			if (filesPanel.visible == false)
			{
				Hide();
			}

			if (GUI.Button(new Rect(posX+20, posY+694, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
			{
				Hide();
			}
		}
	}
	#endregion

}
