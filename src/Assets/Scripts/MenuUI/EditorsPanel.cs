/*
 * Shows a chooser with two cards, one for the scenario editor and one for the campaign editor,
 * centred on screen. OnGUI highlights the card under the mouse and plays a hover sound when the
 * hovered card changes. A left click starts the chosen editor through SelectOption and hides the
 * panel. Escape or the close button also hide it.
 */
using UnityEngine;

public class EditorsPanel : MonoBehaviour 
{
	[HideInInspector] public bool visible = false;
	
	public Texture2D background;
	public GUIStyle textStyle;
	
	private int posX, posY;
	private int hovered, prevHovered;
	private string[] titles = new string [] { "scenario_editor", "campaign_editor" };
	private string[] descrs = new string [] { "scenario_editor_descr", "campaign_editor_descr" };
	
	public void Show()
	{
		visible = true;
	}
	
	public void Hide()
	{
		visible = false;
	}
	
	public void Toggle()
	{
		if(visible) { Hide(); }
		else { Show(); }
	}
	
	private void Start ()
	{
		// Centres a 706x624 panel and shifts it up by 60 on screens at least 1024 high; 1024x768
		// gives posX 159 and posY 72.
		posX = (Screen.width - 706) / 2;
		if(Screen.height >= 1024) { posY = (Screen.height - 624 - 120) / 2; }
		else { posY = (Screen.height - 624) / 2; }
	}

	private void OnGUI()
	{		
		if(visible)
		{			
			GUI.depth = 1;
			
			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 706, 630), background, new Rect(0, 0.38476562f, 0.6894531f, 0.6152344f), true);
			
			// Keeping the previous index lets the hover sound play only when the mouse enters a
			// card, not every frame.
			prevHovered = hovered;
			hovered = -1;
			for(int i = 0; i < 2; i++)
			{
				// Cards are 300x370 and sit 320 apart, so card 1 spans x from posX+362 to
				// posX+662.
				if(GeneralUI.mouseX > posX + 42 + 320 * i && GeneralUI.mouseX < posX + 342 + 320 * i && GeneralUI.mouseY > posY + 82 && GeneralUI.mouseY < posY + 452)
				{
					hovered = i;
					if(hovered != prevHovered) { SoundPlayer.Play(SoundPlayer.enums.hoverMain); }
					if(Event.current.button == 0 && Event.current.type == EventType.MouseDown) 
					{ 
						SoundPlayer.Play(SoundPlayer.enums.buttonMain);
						SelectOption(i);
						Hide();
					}
					GUI.DrawTextureWithTexCoords(new Rect(posX + 42 + 320 * i, posY + 82, 300, 370), background, new Rect(0.041015625f + 0.3125f * i, 0.01171875f, 0.29296875f, 0.36132812f), true);
				}
				GUI.Label(new Rect(posX + 42 + 320 * i, posY + 29, 300, 40), Localisation.GetLocalText(titles[i]), GeneralUI.instance.tabStyle);
				GUI.Label(new Rect(posX + 42 + 320 * i, posY + 462, 300, 90), Localisation.GetLocalText(descrs[i]), textStyle);
			}
			
			if(Input.GetKeyDown(KeyCode.Escape)) { Hide(); }
			if(GUI.Button(new Rect(posX + 27, posY + 564, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton)) 
			{ 
				Hide();
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			}
			
			// An invisible button over the panel area, drawn after the real controls so they get
			// clicks first; it takes any remaining click inside the area.
			GUI.Button(new Rect(posX, posY, 1024, 630), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);
		}
	}
	
	private void SelectOption(int choice)
	{	
		// Both editors need the Default content; without it a locked popup appears and no game is
		// created.
		if(ContentManager.IsContentAvailable("Default"))
		{	
			switch (choice)
			{
				case 0: 
				{ 
					// Each choice replaces App.game with a fresh Game before starting the editor.
					App.game = new Game(); 
					App.game.StartNewScenario(Localisation.GetLocalText("new_scenario"), 20, 20);
					break; 
				}
				case 1: 
				{  
					App.game = new Game();
					App.game.StartNewCampaign();
					break; 
				}
			}
		}
		else { GeneralUI.popupDialog.Show("editor_locked_title", "editor_locked_text", "icon_lock"); }	
	}
}
