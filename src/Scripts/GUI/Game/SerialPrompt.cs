using UnityEngine;

public class SerialPrompt : MonoBehaviour
{
	public bool visible;
	public Texture2D atlas;
	public Texture2D icon;
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle editStyle;

	private Content content;
	private string serial = GeneralUI.emptyString;
	private bool waitingForOverlay;
	private int posX;
	private int posY;

	public void Show(Content setContent)
	{
		content = setContent;
		serial = GeneralUI.emptyString;
		posX = (Screen.width - 715) / 2;
		posY = (Screen.height - 240 - GeneralUI.popupHeightOffset) / 2;
		visible = true;
		gameObject.SetActive(visible);
	}

	public void Hide()
	{
		visible = false;
		gameObject.SetActive(visible);
	}

	public void SteamOverlayCallback()
	{
		content = App.game.content;
		waitingForOverlay = true;
	}

	public void GogOverlayCallback()
	{
		content = App.game.content;
		waitingForOverlay = true;
	}

	void Update()
	{
		if (waitingForOverlay)
		{
			waitingForOverlay = false;
			GeneralUI.gameUI.myTurn = true;
			if (!ContentManager.IsContentAvailable(content))
			{
				GeneralUI.popupDialog.Show("locked_progress_saved_title", "locked_progress_saved_text", "icon_lock");
			}
		}
	}

	void OnGUI()
	{
		if (!visible)
		{
			return;
		}
		GUI.depth = -60;
		GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 715, 240), atlas, new Rect(0.19238281f, 0, 0.6982422f, 0.234375f));
		GUI.DrawTexture(new Rect(posX + 28, posY + 34, 170, 170), icon, ScaleMode.ScaleAndCrop, false, 0);
		GUI.DrawTextureWithTexCoords(new Rect(posX + 14, posY + 19, 197, 202), atlas, new Rect(0, 0, 0.19238281f, 0.19726562f));
		GUI.Label(new Rect(posX + 236, posY + 32, 444, 20), Localisation.GetLocalText("inquire_serial_title"), titleStyle);
		GUI.Label(new Rect(posX + 236, posY + 60, 444, 60), Localisation.GetLocalText("content_" + content.name.ToLower()), textStyle);
		serial = GUI.TextField(new Rect(posX + 236, posY + 127, 444, 24), serial, editStyle);
		if (GUI.Button(new Rect(posX + 465, posY + 174, 228, 40), Localisation.GetLocalText("confirm"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
			if (SerialHandler.CheckSerial(content.name, serial.Trim()))
			{
				content.serial = serial.Trim();
				content.available = true;
				GeneralUI.popupDialog.Show("serial_accepted_title", "serial_accepted_text", "icon_info");
			}
			else
			{
				GeneralUI.popupDialog.Show("serial_invalid_title", "serial_invalid_text", "icon_error");
			}
		}
		if (GUI.Button(new Rect(posX + 225, posY + 174, 228, 40), Localisation.GetLocalText("cancel"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			Hide();
		}
	}
}
