/*
 * Shows a centred menu panel with three columns, one per multiplayer mode, and opens the chosen
 * mode's panel on click. Start computes the centred position once. OnGUI, while visible, hit-tests
 * the mouse against each column and plays a hover sound when the hovered column changes. On a left
 * mouse-down it calls SelectOption and hides itself. The titles and descrs arrays are parallel,
 * and their index is the choice SelectOption switches on.
 */
using UnityEngine;

public class MultiplayerPanel : MonoBehaviour
{
	public bool                 visible = false;

	public Texture2D            background = null;
	public GUIStyle             textStyle = null;

	int							posX = 0;
	int                         posY = 0;

	/// <summary>
	/// hovered is the column under the mouse in this GUI pass, or -1; prevHovered keeps the last
	/// pass's value so the hover sound plays only when it changes.
	/// </summary>
	int                         hovered = -1;
	int                         prevHovered = -1;

	string[]					titles = new string[] {"option_hotseat", "option_online", "option_tcp"};
	string[]					descrs = new string[] {"option_hotseat_descr", "option_online_descr", "option_tcp_descr"};

	public void Show()
	{
		visible = true;
	}

	public void Hide()
	{
		visible = false;
	}

	void Start()
	{
		// Centres the 706-wide panel; on screens 1024 or taller, 120 more pixels are subtracted,
		// so the panel sits 60 pixels above centre.
		posX = (Screen.width - 706) / 2;
		if (Screen.height >= 1024)
			posY = (Screen.height - 624 - 120) / 2;
		else
			posY = (Screen.height - 624) / 2;
	}

	void OnGUI()
	{
		if (!visible)
			return;

		GUI.depth = 1;

		GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 706, 630), background, new Rect(0f, 394f/1024f, 706f/1024f, 630f/1024f), true);

		prevHovered = hovered;
		hovered = -1;

		for (int a = 0; a < titles.Length; a++)
		{
			// Columns are 300 wide at 320-pixel spacing, so column 1 spans posX+362 to posX+662.
			if (GeneralUI.mouseX > posX + 42 + 320*a && GeneralUI.mouseX < posX + 342 + 320*a &&
				 GeneralUI.mouseY > posY + 82 && GeneralUI.mouseY < posY + 452)
			{
				hovered = a;
				if (hovered != prevHovered) SoundPlayer.Play(SoundPlayer.enums.hoverMain);

				if (Event.current.button == 0 && Event.current.type == EventType.MouseDown)
				{
					SoundPlayer.Play(SoundPlayer.enums.buttonMain);
					SelectOption(a);
					Hide();
				}
				GUI.DrawTextureWithTexCoords(new Rect(posX + 42 + 320*a, posY + 82, 300, 370), background, new Rect(42f/1024+a*320f/1024, 3f/256, 300f/1024, 370f/1024), true);
			}

			GUI.Label(new Rect(posX + 42 + 320*a, posY + 29, 300, 40), Localisation.GetLocalText(titles[a]), GeneralUI.instance.tabStyle);
			GUI.Label(new Rect(posX + 42 + 320*a, posY + 462, 300, 90), Localisation.GetLocalText(descrs[a]), textStyle);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
			Hide();

		if (GUI.Button(new Rect(posX+27, posY+564, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			Hide();
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
		}

		// if clicked anywhere on the panel, then prevent the click going
		// through to the main menu buttons underneath this panel
		GUI.Button(new Rect(posX, posY, 1024, 630), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);
	}

	void SelectOption(int choice)
	{
		// Without the "Default" content no mode opens, and a locked popup shows instead.
		if (ContentManager.IsContentAvailable("Default"))
		{
			switch (choice)
			{
				case 0:	GeneralUI.menuUI.hotseatPanel.Show();   	break;
				case 1:	GeneralUI.menuUI.pbemPanel.initHandler.Show();	break;
				case 2:	GeneralUI.menuUI.tcpPanel.initHandler.Show();	break;
			}
		}
		else
		{
			GeneralUI.popupDialog.Show("multiplayer_locked_title", "multiplayer_locked_text", "icon_lock");
		}
	}
}
