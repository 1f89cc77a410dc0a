/*
 * Queues announcements and shows them one at a time in a centred GUI panel, always displaying the
 * head of the queue. AddAnnouncement appends an item and opens the panel only when that item is
 * the sole one queued and the game is ready for it; Check opens it later if items remain. The
 * continue button or Enter calls Next, which drops the head and calls Show again. When the queue
 * is empty, Show hides the panel, may raise the reviving-units tutorial, and opens the general
 * popup dialog. While visible, Update disables cursor and camera controls every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Announcement
{
	public string title;
	public string subtitle;
	public string text;
	public string image;
}

public class AnnouncementPopup: MonoBehaviour
{	
	public bool visible = false;
	public Texture2D atlas;
	private int posX;
	private int posY;
	private string title;
	private string subtitle;
	private string text;
	private Texture2D image;
	private List<Announcement> announcements = new List<Announcement>();
	public GUIStyle titleStyle;
	public GUIStyle textStyle;

	private void Start()
	{
		// Centres a 715x240 panel, leaving the main bar's height out of the vertical centring;
		// e.g. a screen width of 1915 gives posX = (1915 - 715) / 2 = 600.
		posX = (Screen.width - 715) / 2;
		posY = (Screen.height - 240 - GeneralUI.gameUI.mainHeight) / 2;
		// Starts inactive so nothing draws until Show re-activates the object.
		gameObject.SetActive(false);
	}	


	public void Show()
	{
		visible = true;
		gameObject.SetActive(visible);

		if (announcements.Count != 0)
		{
			title = announcements[0].title;
			subtitle = announcements[0].subtitle;
			text = announcements[0].text;
			// Tries the image under "Graphics/" first, then falls back to the bare name plus
			// ".png" with the other flag if that returns null.
			image = Memory.LoadUIPortraitIcon("Graphics/"+announcements[0].image, true);

			if (image == null)
			{
				string fName = announcements[0].image + ".png";
				image = Memory.LoadUIPortraitIcon(fName, false);
			}
		}
		else
		{
			//revive tutorial
			foreach (Unit u in App.game.scenario.state.units)
			{
				if (u.IsDead() && u.core != -1)
				{
					GeneralUI.instance.tutorialPopup.Show("reviving_units", 2);
					break;
				}
			}

			// With nothing left to show, the panel closes and hands over to the general popup
			// dialog.
			Hide();
			GeneralUI.popupDialog.Show();
		}
	}

	public void Hide()
	{
		visible = false;
		gameObject.SetActive(visible);

	}

	public void Next()
	{
		// Needs at least one queued item; RemoveAt(0) on an empty list throws
		// ArgumentOutOfRangeException.
		announcements.RemoveAt(0);
		Show();
	}

	public void Clear()
	{
		announcements.Clear();
		Hide();
	}

	public void AddAnnouncement(string title, string subtitle, string text, string image)
	{
		Announcement newAnnouncement = new Announcement();
		announcements.Add(newAnnouncement);
		newAnnouncement.title = title;
		newAnnouncement.subtitle = subtitle;
		newAnnouncement.text = text;
		newAnnouncement.image = image;

		// Count == 1 means only the first queued item opens the panel; later items wait until Next
		// reaches them.
		if (!App.scenarioController.phaseProcessing && announcements.Count == 1 && App.game.scenario.playerAlliance.IsCurrentAlliance() && !GeneralUI.gameUI.eventPanel.visible)
			Show();
	}

	public void Check()
	{
		if (announcements.Count > 0)
		{
			Show();
		}
		else
		{
			// In scenario mode, if the exit-points advice applies after turn 1 and exit points
			// exist, the camera moves to the first one and two tutorial pages are shown. Otherwise
			// the revive tutorial is checked.
			if (App.mode == App.modes.scenario)
			{				
				//exit tutorial
				if (Tutorial.AdviceValid("exit_points_1", 2) && App.game.scenario.state.turn > 1 && App.game.scenario.exitPoints.Count > 0)
				{
					App.map.cameraControl.LookAt(App.game.scenario.exitPoints[0].hex);
					GeneralUI.instance.tutorialPopup.Show("exit_points_1", 2);
					GeneralUI.instance.tutorialPopup.Show("exit_points_2", 2);
				}
				else
				//revive tutorial
				foreach (Unit u in App.game.scenario.state.units)
				{
					if (u.IsDead() && u.core != -1)
					{
						GeneralUI.instance.tutorialPopup.Show("reviving_units", 2);
						break;
					}
				}
			}

			GeneralUI.popupDialog.Show();
		}
	}

	
	void Update()
	{
		if (visible)
		{
			// Controls are switched off again every frame while visible; this method never turns
			// them back on.
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
		}
	}

	void OnGUI()
	{
		if (visible)
		{
			//centered
			GUI.depth = -25;

			//background	
			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 715, 240), atlas, new Rect(0.19238281f, 0f, .6982422f, .234375f));

			//title
			GUI.Label(new Rect(posX + 235, posY + 32, 445, 28), Localisation.GetLocalText(title) + ": " + Localisation.GetLocalText(subtitle), titleStyle);

			//icon			
			GUI.DrawTexture(new Rect(posX + 28, posY + 34, 170, 170), image, ScaleMode.ScaleAndCrop, true, 0);

			//frame
			GUI.DrawTextureWithTexCoords(new Rect(posX + 14, posY + 19, 197, 202), atlas, new Rect(0, 0, .19238281f, .19726562f));
		
			//text
			GUI.Label(new Rect(posX + 235, posY + 62, 445, 97), Localisation.GetLocalText(text), textStyle);

			//continue
			if (GUI.Button(new Rect(posX + 465, posY + 174, 228, 40), Localisation.GetLocalText("continue"), GeneralUI.instance.mainButton))
			{
				Next();
			}
			// OnGUI runs several times per frame, but GetKeyDown stays true for the whole frame.
			// Testing only on Repaint makes Enter advance once per press.
			if (Event.current.type == EventType.Repaint && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
			{
				Next();
			}
		}
	}
}
