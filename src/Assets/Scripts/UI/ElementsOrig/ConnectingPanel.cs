/*
 * Modal connecting box shown during online requests, with a looping video, an optional progress
 * bar and an error popup. Show and Hide are counted through calls, so nested callers can each Show
 * and Hide, and the box stays up until the last Hide. SetProgress switches the box from a wait
 * message to a percentage bar. OnGUI also watches App.online.errorMessage; when it is set, OnGUI
 * shows a popup, clears the message and drops one Show.
 */
using UnityEngine;

public class ConnectingPanel : MonoBehaviour
{
	public bool				visible = false;

	public Texture2D		background = null;
	public Texture2D		atlas = null;
	public MovieTexture		loadingVideo = null;
	public GUIStyle			titleStyle = null;
	public GUIStyle			textStyle = null;

	int                     posX = 0;
	int                     posY = 0;

	/// <summary>
	/// Number of outstanding Show calls; Hide clamps it at zero, so extra Hide calls can't leave it
	/// negative.
	/// </summary>
	int 					calls = 0;

	int 					percentage = -1;
	string					percentageString;

	void Start()
	{
		posX = (Screen.width - 285) / 2;
		if (Screen.height >= 1024)
			posY = (Screen.height - 356 - 120) / 2;
		else
			posY = (Screen.height - 356) / 2;

		// if no video functionality, then don't do the video
		// run in try{} in case Unity ever changes the video capability away
		try
		{
		loadingVideo.loop = true;
		loadingVideo.Play();
		}
		catch{}
	}

	public void Show()
	{
		visible = true;
		calls++;
	}

	public void Hide()
	{
		calls--;
		if (calls <= 0)
		{
			calls = 0;
			visible = false;
			// Resets to -1 so the next showing starts with the wait text instead of an old bar.
			percentage = -1;
		}
	}

	public void SetProgress(int percentage)
	{
		if (percentage != this.percentage)
		{
			this.percentage = percentage;
			// The string is rebuilt only when the value changes, not on every GUI pass.
			percentageString = percentage + "%";
		}
	}

	void OnGUI()
	{
		if (!visible)
			return;

		// Lower depth draws in front, so this box sits above panels that use depth 0 or 1.
		GUI.depth = -2;

		GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 285, 356), background, new Rect(0/1024f, 0/512f, 570/1024f, 356/512f));
		GUI.Label(new Rect(posX + 28, posY + 31, 228, 24), Localisation.GetLocalText("pbem_connecting"), titleStyle);
		GUI.DrawTexture(new Rect(posX + 56, posY + 67, 170, 170), loadingVideo, ScaleMode.ScaleAndCrop, false);
		// animated logo frame
		GUI.DrawTextureWithTexCoords(new Rect(posX + 42, posY + 51, 197, 202), atlas, new Rect(0f, 0f, 197f/1024, 202f/1024));

		if (percentage != -1)
		{
			// red bar
			GUI.DrawTextureWithTexCoords(new Rect(posX+42, posY+275, 100, 14), background, new Rect(10f/1024, 376f/512, 200f/1024, 14f/512));
			GUI.DrawTextureWithTexCoords(new Rect(posX+142, posY+275, 100, 14), background, new Rect(378f/1024, 376f/512, 200f/1024, 14f/512));
			// green bar
			GUI.DrawTextureWithTexCoords(new Rect(posX+43, posY+275, 200*percentage/100, 13), atlas, new Rect(0f, 404f/1024, 200f/1024*percentage/100, 13f/1024));
			// percentage text
			GUI.Label(new Rect(posX + 28, posY + 290, 228, 24), percentageString, textStyle);
		}
		else
		{
			GUI.Label(new Rect(posX + 28, posY + 275, 228, 24), Localisation.GetLocalText("pbem_wait"), textStyle);
		}

		if (App.online.errorMessage != GeneralUI.emptyString)
		{
			if (App.online.errorRetry) App.online.errorMessage = Localisation.GetLocalText(App.online.errorMessage) + "\n\n" + Localisation.GetLocalText("pbem_error_retry");

			if (App.online.retryFunc == null || !App.online.errorRetry)
				GeneralUI.popupDialog.Show("pbem_error_title", App.online.errorMessage, "icon_error");
			else
				GeneralUI.popupDialog.Show("pbem_error_title", App.online.errorMessage, "icon_error", App.online.retryFunc);

			App.online.errorMessage = GeneralUI.emptyString;

			Hide();
		}
	}
}
