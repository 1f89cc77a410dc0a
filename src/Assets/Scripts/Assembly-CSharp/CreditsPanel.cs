/*
 * Draws a credits window with developer, publisher and, when a cheats settings file exists, cheats
 * tabs using Unity's immediate-mode GUI. Start centres the window once and checks for that file.
 * Show and Hide switch drawing on and off and load or unload the cheats artwork. OnGUI draws the
 * background, then the current tab's content, then the tab and close buttons.
 */
using System.IO;
using UnityEngine;

public class CreditsPanel : MonoBehaviour
{
	private enum tabs
	{
		developer,
		publisher,
		cheats
	}

	/// <summary>
	/// Defaults to developer, the enum's zero value, and changes only through the tab buttons in
	/// OnGUI.
	/// </summary>
	private CreditsPanel.tabs tab;

	public bool visible;

	/// <summary>
	/// Top-left corner of the window, set once in Start; every rect in OnGUI is offset from posX
	/// and posY.
	/// </summary>
	private int posX;

	private int posY;

	public Texture2D background;

	public Texture2D logoDev;

	public Texture2D logoTorletro;

	public Texture2D logoMatrix;

	public Texture2D cheatArt;

	public GUIStyle textStyle;

	public GUIStyle telvelinStyle;

	public bool cheatsAvailable;

	public CreditsPanel()
	{
	}

	public void Show()
	{
		this.visible = true;
		// The cheats tab draws this texture, so it is loaded on every open and released in Hide.
		this.cheatArt = (Texture2D)Resources.Load("Graphics/UI/LenaMarine");
	}

	public void Hide()
	{
		this.visible = false;
		Resources.UnloadAsset(this.cheatArt);
	}

	private void Start()
	{
		// A 1920-pixel screen and a 1000-pixel background give (1920 - 1000) / 2 = 460.
		this.posX = (Screen.width - this.background.width) / 2;
		// On screens at least 1024 tall, the extra 120 puts the window 60 pixels above centre.
		if (Screen.height >= 1024)
		{
			this.posY = (Screen.height - this.background.height - 120) / 2;
		}
		else
		{
			this.posY = (Screen.height - this.background.height) / 2;
		}
		// Only the file's existence matters; its contents are not read.
		if (File.Exists(App.docsFolder + "Settings/cheats.dat"))
		{
			this.cheatsAvailable = true;
		}
	}

	private void OnGUI()
	{
		if (this.visible)
		{
			GUI.depth = 1;
			GUI.DrawTexture(new Rect((float)this.posX, (float)this.posY, (float)this.background.width, (float)this.background.height), this.background, ScaleMode.StretchToFill, true, 0f);
			GeneralUI.DisplayTabs(this.posX, this.posY, 3, (int)this.tab);
			if (this.tab == CreditsPanel.tabs.developer)
			{
				GUI.Label(new Rect((float)(this.posX + 100), (float)(this.posY + 120), 500f, 500f), Localisation.GetLocalText("credits_developer_1"), this.textStyle);
				GUI.Label(new Rect((float)(this.posX + 750), (float)(this.posY + 120), 500f, 500f), Localisation.GetLocalText("credits_developer_2"), this.textStyle);
				// The button has an empty label, and its tooltip feeds GUI.tooltip, which
				// Tooltip.Set receives at the end.
				if (GUI.Button(new Rect((float)(this.posX + 270), (float)(this.posY + 120), (float)this.logoDev.width, (float)this.logoDev.height), new GUIContent(GeneralUI.emptyString, "www.studio.example"), this.telvelinStyle))
				{
					Application.OpenURL("www.studio.example");
				}
			}
			else if (this.tab == CreditsPanel.tabs.publisher)
			{
				GUI.Label(new Rect((float)(this.posX + 100), (float)(this.posY + 120), 500f, 500f), Localisation.GetLocalText("credits_publisher_1"), this.textStyle);
				GUI.Label(new Rect((float)(this.posX + 750), (float)(this.posY + 120), 500f, 500f), Localisation.GetLocalText("credits_publisher_2"), this.textStyle);
				GUI.DrawTexture(new Rect((float)(this.posX + 428), (float)(this.posY + 136), 166f, 191f), this.logoTorletro, ScaleMode.StretchToFill, true, 0f);
				GUI.DrawTexture(new Rect((float)(this.posX + 428), (float)(this.posY + 390), 166f, 212f), this.logoMatrix, ScaleMode.StretchToFill, true, 0f);
			}
			else if (this.tab == CreditsPanel.tabs.cheats)
			{
				GUI.Label(new Rect((float)(this.posX + 50), (float)(this.posY + 120), 500f, 500f), Localisation.GetLocalText("credits_cheats_1"), this.textStyle);
				GUI.Label(new Rect((float)(this.posX + 750), (float)(this.posY + 120), 500f, 500f), Localisation.GetLocalText("credits_cheats_2"), this.textStyle);
				GUI.DrawTexture(new Rect((float)(this.posX + 300), (float)(this.posY + 120), 380f, 512f), this.cheatArt);
			}
			// Tab clicks are handled after the content is drawn, so the new tab shows from the
			// next GUI pass.
			if (GUI.Button(new Rect((float)(this.posX + 19), (float)(this.posY + 23), 200f, 40f), Localisation.GetLocalText("developer"), GeneralUI.instance.tabStyle))
			{
				this.tab = CreditsPanel.tabs.developer;
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect((float)(this.posX + 405), (float)(this.posY + 23), 200f, 40f), Localisation.GetLocalText("publisher"), GeneralUI.instance.tabStyle))
			{
				this.tab = CreditsPanel.tabs.publisher;
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			// Because of the short-circuit, the cheats button is neither drawn nor clickable
			// without the settings file.
			if (this.cheatsAvailable && GUI.Button(new Rect((float)(this.posX + 791), (float)(this.posY + 23), 200f, 40f), Localisation.GetLocalText("cheats"), GeneralUI.instance.tabStyle))
			{
				this.tab = CreditsPanel.tabs.cheats;
				SoundPlayer.Play(SoundPlayer.enums.tab);
			}
			if (GUI.Button(new Rect((float)(this.posX + 20), (float)(this.posY + 694), 228f, 40f), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				// Hide also unloads the cheats texture, so Show must run again before that tab can
				// draw it.
				this.Hide();
			}
			Tooltip.Set(GUI.tooltip);
		}
	}
}
