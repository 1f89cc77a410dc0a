/*
 * Builds and draws the campaign selection screen of the singleplayer menu, with two views: an
 * official map of content icons and a browser for custom campaigns found on disk. Show must run
 * first, because it fills the content and campaign lists, picks the initial selections and creates
 * the launch button that the drawing code reads. Update animates two alpha pulses, and Display
 * draws the active view. Display uses immediate-mode GUI calls, so it has to run during an OnGUI
 * pass. Both views end by building a new Game with a Campaign and calling LoadAndPlay. A mod with
 * unique scenarios restricts the panel to that mod's custom campaigns.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime;
using UnityEngine;

public class CampaignPanel : MonoBehaviour
{
	public bool visible;

	private enum modes
	{
		official,
		custom
	}

	private int posX = 100;

	private int posY = 100;

	/// <summary>
	/// Chooses the view Display draws. It starts as official and switches through the two toggle
	/// buttons. Show forces it to custom when a mod has unique scenarios.
	/// </summary>
	private CampaignPanel.modes mode;

	private Texture2D background;

	public Texture2D campaignFrame;

	public Texture2D closedIcon;

	public Texture2D openedIcon;

	private Texture2D whiteLine;

	private Texture2D glow;

	private Texture2D purchaseMarker;

	public GUIStyle campaignTitle;

	public GUIStyle briefingText;

	public GUIStyle arrowPrev;

	public GUIStyle arrowNext;

	/// <summary>
	/// Indexed by the integer value of Content.type, so that value must be 0, 1 or 2. Index 2 sets
	/// only a hover background.
	/// </summary>
	private GUIStyle[] buttonStyles = new GUIStyle[3];

	private bool glowIncrease = true;

	private bool purchaseIncrease = true;

	/// <summary>
	/// Pulses between 0 and 1 at 2 units per second, giving a one-second cycle for the selection
	/// glow.
	/// </summary>
	private float glowAlpha;

	/// <summary>
	/// Pulses between 0 and 1 at 1 unit per second. Nothing in this class reads it.
	/// </summary>
	private float purchaseAlpha;

	private string title = GeneralUI.emptyString;

	private string descr = GeneralUI.emptyString;

	private string string_skirmish_unlocks = GeneralUI.emptyString;

	private Content selectedContent;

	/// <summary>
	/// Index into campaigns, or -1 when no custom campaign exists. The custom-view toggle and the
	/// whole custom view depend on it not being -1.
	/// </summary>
	private int selectedCustomCampaign = -1;

	private List<UICampaignDefinition> campaigns = new List<UICampaignDefinition>();

	/// <summary>
	/// Shared by the official briefing and the custom description scroll views, so switching views
	/// keeps the offset.
	/// </summary>
	private Vector2 scrollPosition;

	/// <summary>
	/// Index into contents, which must stay aligned entry for entry with titles and descriptions.
	/// </summary>
	private int selectedSlot = -1;

	private List<Content> contents = new List<Content>();

	private List<string> titles = new List<string>();

	private List<string> descriptions = new List<string>();

	public SerialPrompt serialPrompt;

	private GUIButton launchButton;

	public CampaignPanel()
	{
	}

	private void Start()
	{
		this.background = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/campaigns_overview.png", false, false);
		this.glow = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/selected_campaign_glow.png", false, false);
		this.purchaseMarker = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/content_purchase_marker.png", false, false);
		this.closedIcon = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/campaign_icon_closed.png", false, false);
		this.openedIcon = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/campaign_icon_open.png", false, false);
		this.whiteLine = LoadAsset.LoadContentTexture("Graphics/UI/white.png", false, false);
		this.buttonStyles[0] = new GUIStyle();
		this.buttonStyles[0].normal.background = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/special_icon.png", false, false);
		this.buttonStyles[0].hover.background = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/special_icon_high.png", false, false);
		this.buttonStyles[0].contentOffset = new Vector2(8f, 8f);
		this.buttonStyles[1] = new GUIStyle();
		this.buttonStyles[1].normal.background = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/campaign_icon.png", false, false);
		this.buttonStyles[1].hover.background = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/campaign_icon_high.png", false, false);
		this.buttonStyles[1].contentOffset = new Vector2(2f, 2f);
		this.buttonStyles[2] = new GUIStyle();
		this.buttonStyles[2].hover.background = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/medal_high.png", false, false);
		this.buttonStyles[2].contentOffset = new Vector2(0f, 2f);
	}

	/// <summary>
	/// Rebuilds both lists on every call, so it also serves as the refresh after a custom campaign
	/// is deleted.
	/// </summary>
	public void Show()
	{
		GeneralUI.menuUI.singleplayerPanel.mode = SingleplayerPanel.modes.campaign;
		this.visible = true;
		this.campaigns.Clear();
		if (this.mode == CampaignPanel.modes.official)
		{
			if (ContentManager.IsContentAvailable("Default"))
			{
				GeneralUI.instance.tutorialPopup.ShowAlways("free_bootcamp");
			}
			// If ShowAlways returns false for the overview popup, the connected-campaigns popup is
			// offered instead.
			if (!GeneralUI.instance.tutorialPopup.ShowAlways("campaign_overview"))
			{
				GeneralUI.instance.tutorialPopup.ShowAlways("connected_campaigns");
			}
		}
		// With a unique-scenario mod, official content is not loaded and the panel opens straight
		// into the custom view.
		if (App.mod == null || !App.mod.uniqueScenarios)
		{
			this.GetOfficialContent();
		}
		else
		{
			this.mode = CampaignPanel.modes.custom;
		}
		this.GetCustomCampaigns();
		if (this.contents.Count > 0)
		{
			this.SelectContent(0);
		}
		// Keeps an existing selectedCustomCampaign, and otherwise takes the first entry that is
		// not official. The delete handler resets it to -1 so the first entry is picked again
		// after a rescan.
		if (this.campaigns.Count > 0)
		{
			for (int i = 0; i < this.campaigns.Count; i++)
			{
				if (!this.campaigns[i].official && this.selectedCustomCampaign == -1)
				{
					this.selectedCustomCampaign = i;
				}
			}
		}
		this.string_skirmish_unlocks = Localisation.GetLocalText("skirmish_unlocks");
		// OfficialContent reads this button's current style, so drawing before Show has run would
		// dereference null.
		this.launchButton = new GUIButton("launch", new GUIButtonSimpleAction(this.OnLaunchCampaign), GeneralUI.instance.mainButton, 0);
	}

	public void Hide()
	{
		this.visible = false;
	}

	public void SetPosition(int x, int y)
	{
		this.posX = x;
		this.posY = y;
	}

	/// <summary>
	/// Each pulse ramps toward its bound, clamps there and reverses. At 60 fps the glow moves about
	/// 0.033 per frame (0.0167 × 2).
	/// </summary>
	private void Update()
	{
		if (this.visible)
		{
			if (this.glowIncrease)
			{
				this.glowAlpha += Time.deltaTime * 2f;
				if (this.glowAlpha >= 1f)
				{
					this.glowIncrease = false;
					this.glowAlpha = 1f;
				}
			}
			else
			{
				this.glowAlpha -= Time.deltaTime * 2f;
				if (this.glowAlpha <= 0f)
				{
					this.glowIncrease = true;
					this.glowAlpha = 0f;
				}
			}
			if (this.purchaseIncrease)
			{
				this.purchaseAlpha += Time.deltaTime;
				if (this.purchaseAlpha >= 1f)
				{
					this.purchaseIncrease = false;
					this.purchaseAlpha = 1f;
				}
			}
			else
			{
				this.purchaseAlpha -= Time.deltaTime;
				if (this.purchaseAlpha <= 0f)
				{
					this.purchaseIncrease = true;
					this.purchaseAlpha = 0f;
				}
			}
		}
	}

	public void Display()
	{
		if (this.visible)
		{
			if (this.mode == CampaignPanel.modes.official)
			{
				this.OfficialContent();
			}
			else
			{
				this.CustomContent();
			}
			// Runs after all controls are drawn, because GUI.tooltip holds the tooltip of the
			// control hovered during this GUI pass.
			Tooltip.Set(GUI.tooltip);
		}
	}

	private void OfficialContent()
	{
		// Icon coordinates in Content are offsets from this background's corner at (posX+25,
		// posY+70).
		GUI.DrawTexture(new Rect((float)(this.posX + 25), (float)(this.posY + 70), 960f, 607f), this.background, ScaleMode.StretchToFill, false, 0f);
		for (int i = 0; i < this.contents.Count; i++)
		{
			int num = this.posX + 25 + this.contents[i].coordinates[0];
			int num2 = this.posY + 70 + this.contents[i].coordinates[1];
			if (this.selectedSlot == i)
			{
				GUI.color = new Color(1f, 1f, 1f, this.glowAlpha);
				// The 134×133 glow is shifted by 33 pixels so it centres on the 68-pixel icon:
				// (134 − 68) / 2 = 33.
				GUI.DrawTexture(new Rect((float)(num - 33), (float)(num2 - 33), 134f, 133f), this.glow, ScaleMode.StretchToFill, true, 0f);
				GUI.color = Color.white;
			}
			Texture2D icon = this.contents[i].icon;
			if (!this.contents[i].available)
			{
				icon = this.contents[i].iconUnavailable;
			}
			if (GeneralUI.Button(new Rect((float)num, (float)num2, 68f, 68f), icon, this.titles[i], this.buttonStyles[(int)this.contents[i].type], SoundPlayer.enums.buttonMain, SoundPlayer.enums.hoverMain))
			{
				this.SelectContent(i);
			}
			// For unavailable campaigns the opened icon is drawn over the button. The hover and
			// selection test only decides whether the loop continues early, and both paths draw
			// the same texture.
			if (!this.contents[i].available && this.contents[i].type == Content.types.campaign)
			{
				if (this.selectedSlot != i)
				{
					if (GeneralUI.mouseX < num || GeneralUI.mouseX > num + 68 || GeneralUI.mouseY < num2 || GeneralUI.mouseY > num2 + 68)
					{
						GUI.DrawTexture(new Rect((float)num, (float)num2, 68f, 68f), this.openedIcon);
						continue;
					}
				}
				GUI.DrawTexture(new Rect((float)num, (float)num2, 68f, 68f), this.openedIcon);
			}
		}
		GUI.DrawTexture(new Rect((float)(this.posX + 513), (float)(this.posY + 692), 232f, 44f), GeneralUI.instance.mainButtonBackground, ScaleMode.StretchToFill, true, 0f);
		if (this.selectedContent != null)
		{
			if (this.selectedContent.type == Content.types.campaign)
			{
				if (this.selectedContent.available)
				{
					if (GUI.Button(new Rect((float)(this.posX + 762), (float)(this.posY + 694), 228f, 40f), Localisation.GetLocalText("launch"), this.launchButton.GetCurrentStyle))
					{
						this.OnLaunchCampaign();
						return;
					}
				}
				else
				{
					GUI.contentColor = GeneralUI.orange;
					// Unavailable campaigns can still be tried. This starts the official campaign
					// the same way as OnLaunchCampaign, but directly.
					if (GUI.Button(new Rect((float)(this.posX + 515), (float)(this.posY + 694), 228f, 40f), new GUIContent(Localisation.GetLocalText("try_campaign"), "tooltip_try_campaign"), GeneralUI.instance.mainButton))
					{
						SoundPlayer.Play(SoundPlayer.enums.buttonMain);
						GeneralUI.menuUI.singleplayerPanel.Hide();
						App.mode = App.modes.campaign;
						App.game = new Game();
						App.game.campaign = new Campaign(this.selectedContent.link, true);
						App.game.difficulty = Settings.campaignDifficulty;
						App.game.fileType = Game.types.campaign;
						App.game.LoadAndPlay(false);
						return;
					}
					GUI.contentColor = GeneralUI.green;
					// Non-Steam, non-GOG builds that are beta, run on macOS or have
					// SerialHandler.macTest set get a serial activation button. All other builds
					// get a purchase button.
					if (!App.IsSteamBuild && !App.IsGogBuild && (App.beta || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor || SerialHandler.macTest))
					{
						if (GUI.Button(new Rect((float)(this.posX + 762), (float)(this.posY + 694), 228f, 40f), new GUIContent(Localisation.GetLocalText("activate_content"), Localisation.GetLocalText("tooltip_activate_content")), GeneralUI.instance.mainButton))
						{
							SoundPlayer.Play(SoundPlayer.enums.buttonMain);
							// The popup takes two callbacks: one opens the serial prompt for the
							// selected content, the other sends the player to its shop page.
							GeneralUI.popupDialog.Show("inquire_serial_title", "inquire_serial_descr", string.Empty, delegate
							{
								this.serialPrompt.Show(this.selectedContent);
							}, delegate
							{
								this.selectedContent.GoToShop();
							});
						}
					}
					else if (GUI.Button(new Rect((float)(this.posX + 762), (float)(this.posY + 694), 228f, 40f), new GUIContent(Localisation.GetLocalText("purchase_content"), Localisation.GetLocalText("tooltip_purchase_content")), GeneralUI.instance.mainButton))
					{
						SoundPlayer.Play(SoundPlayer.enums.buttonMain);
						this.selectedContent.GoToShop();
					}
					GUI.contentColor = Color.white;
				}
			}
			else if (this.selectedContent.link != null && !this.selectedContent.available)
			{
				GUI.contentColor = GeneralUI.green;
				if (GUI.Button(new Rect((float)(this.posX + 762), (float)(this.posY + 694), 228f, 40f), new GUIContent(Localisation.GetLocalText("purchase_content"), Localisation.GetLocalText("tooltip_purchase_content")), GeneralUI.instance.mainButton))
				{
					SoundPlayer.Play(SoundPlayer.enums.buttonMain);
					this.selectedContent.GoToShop();
				}
				GUI.contentColor = Color.white;
			}
			// The previous and next arrows wrap around. Stepping back from slot 0 goes to
			// contents.Count − 1, and stepping past the last slot returns to 0.
			if (GUI.Button(new Rect((float)(this.posX + 43), (float)(this.posY + 463 + 90), 14f, 14f), GeneralUI.emptyString, GeneralUI.instance.paperButtonPrev))
			{
				this.selectedSlot--;
				if (this.selectedSlot < 0)
				{
					this.selectedSlot = this.contents.Count - 1;
				}
				this.SelectContent(this.selectedSlot);
			}
			if (GUI.Button(new Rect((float)(this.posX + 543), (float)(this.posY + 463 + 90), 14f, 14f), GeneralUI.emptyString, GeneralUI.instance.paperButtonNext))
			{
				this.selectedSlot++;
				if (this.selectedSlot >= this.contents.Count)
				{
					this.selectedSlot = 0;
				}
				this.SelectContent(this.selectedSlot);
			}
			GUI.Label(new Rect((float)(this.posX + 43), (float)(this.posY + 456 + 90), 516f, 30f), this.title, this.campaignTitle);
			GUI.BeginGroup(new Rect((float)(this.posX + 43), (float)(this.posY + 483 + 90), 516f, 100f));
			this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, new GUILayoutOption[]
			{
				GUILayout.Width(516f),
				GUILayout.Height(100f)
			});
			GUILayout.Label(this.descr, this.briefingText, new GUILayoutOption[0]);
			GUILayout.EndScrollView();
			GUI.EndGroup();
		}
		// The switch to the custom view appears only when at least one custom campaign exists, and
		// it opens only if the "Default" content is available.
		if (this.selectedCustomCampaign != -1)
		{
			GUI.DrawTexture(new Rect((float)(this.posX + 265), (float)(this.posY + 692), 232f, 44f), GeneralUI.instance.mainButtonBackground, ScaleMode.StretchToFill, true, 0f);
			if (GUI.Button(new Rect((float)(this.posX + 267), (float)(this.posY + 694), 228f, 40f), Localisation.GetLocalText("content_custom"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				if (ContentManager.IsContentAvailable("Default"))
				{
					this.mode = CampaignPanel.modes.custom;
				}
				else
				{
					GeneralUI.popupDialog.Show("custom_locked_title", "custom_locked_text", "icon_lock");
				}
			}
		}
	}

	/// <summary>
	/// Draws the selected custom campaign's image, name and scrollable description. It also
	/// provides the launch, delete, browsing and return-to-official controls.
	/// </summary>
	private void CustomContent()
	{
		GUI.DrawTexture(new Rect((float)(this.posX + 75), (float)(this.posY + 70), 860f, 529f), this.campaignFrame, ScaleMode.StretchToFill, false, 0f);
		if (this.selectedCustomCampaign != -1)
		{
			UICampaignDefinition customCampaign = this.campaigns[this.selectedCustomCampaign];
			if (customCampaign.image != null)
			{
				GUI.DrawTexture(new Rect((float)(this.posX + 97), (float)(this.posY + 90), 817f, 485f), customCampaign.image, ScaleMode.StretchToFill, false, 0f);
			}
			if (GUI.Button(new Rect((float)(this.posX + 762), (float)(this.posY + 694), 228f, 40f), Localisation.GetLocalText("launch"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				GeneralUI.menuUI.singleplayerPanel.Hide();
				App.mode = App.modes.campaign;
				App.game = new Game();
				// Custom campaigns are loaded by folder name with false as the second argument,
				// unlike official content, which passes its link and true. The mod name is carried
				// over so the game loads under that mod.
				App.game.campaign = new Campaign(customCampaign.file, false);
				App.game.campaign.mod = customCampaign.mod;
				App.game.difficulty = Settings.campaignDifficulty;
				App.game.fileType = Game.types.campaign;
				App.game.LoadAndPlay(false);
			}
			GUI.Label(new Rect((float)(this.posX + 19), (float)(this.posY + 595), 972f, 40f), customCampaign.name, this.campaignTitle);
			GUI.BeginGroup(new Rect((float)(this.posX + 170), (float)(this.posY + 631), 684f, 75f));
			this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, new GUILayoutOption[]
			{
				GUILayout.Width(684f),
				GUILayout.Height(75f)
			});
			GUILayout.Label(customCampaign.descr, this.briefingText, new GUILayoutOption[0]);
			GUILayout.EndScrollView();
			GUI.EndGroup();
			if (GUI.Button(new Rect((float)(this.posX + 93), (float)(this.posY + 598), 64f, 74f), string.Empty, this.arrowPrev))
			{
				// Steps backward with wrap-around, skipping entries marked official. The loop ends
				// only when it reaches an entry that is not official.
				do
				{
					this.selectedCustomCampaign--;
					if (this.selectedCustomCampaign < 0)
					{
						this.selectedCustomCampaign = this.campaigns.Count - 1;
					}
				}
				while (this.campaigns[this.selectedCustomCampaign].official);
			}
			if (GUI.Button(new Rect((float)(this.posX + 855), (float)(this.posY + 598), 64f, 74f), string.Empty, this.arrowNext))
			{
				do
				{
					this.selectedCustomCampaign++;
					if (this.selectedCustomCampaign >= this.campaigns.Count)
					{
						this.selectedCustomCampaign = 0;
					}
				}
				while (this.campaigns[this.selectedCustomCampaign].official);
			}
			// With a unique-scenario mod, neither the delete button nor the return to the official
			// view is offered, which locks the panel to the mod's campaigns.
			if (App.mod == null || !App.mod.uniqueScenarios)
			{
				GUI.DrawTexture(new Rect((float)(this.posX + 513), (float)(this.posY + 692), 232f, 44f), GeneralUI.instance.mainButtonBackground, ScaleMode.StretchToFill, true, 0f);
				if (!this.campaigns[this.selectedCustomCampaign].official && GUI.Button(new Rect((float)(this.posX + 515), (float)(this.posY + 694), 228f, 40f), new GUIContent(Localisation.GetLocalText("delete"), "tooltip_delete_custom_campaign"), GeneralUI.instance.mainButton))
				{
					// On confirmation the campaign folder and its contents are removed from disk.
					// The entry is then dropped and Show rescans, so the list matches the files
					// again.
					GeneralUI.popupDialog.Show("delete_custom_campaign_title", "delete_custom_campaign_descr", string.Empty, delegate
					{
						Directory.Delete(this.campaigns[this.selectedCustomCampaign].path + this.campaigns[this.selectedCustomCampaign].file, true);
						this.campaigns.Remove(customCampaign);
						this.selectedCustomCampaign = -1;
						this.Show();
					});
				}
			}
		}
		if (App.mod == null || !App.mod.uniqueScenarios)
		{
			GUI.DrawTexture(new Rect((float)(this.posX + 265), (float)(this.posY + 692), 232f, 44f), GeneralUI.instance.mainButtonBackground, ScaleMode.StretchToFill, true, 0f);
			if (GUI.Button(new Rect((float)(this.posX + 267), (float)(this.posY + 694), 228f, 40f), Localisation.GetLocalText("content_official"), GeneralUI.instance.mainButton))
			{
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				this.mode = CampaignPanel.modes.official;
			}
		}
	}

	/// <summary>
	/// Rebuilds contents, titles and descriptions as three parallel lists. Only content that has
	/// map coordinates is included.
	/// </summary>
	private void GetOfficialContent()
	{
		this.contents.Clear();
		this.titles.Clear();
		this.descriptions.Clear();
		foreach (KeyValuePair<string, Content> keyValuePair in ContentManager.content)
		{
			if (keyValuePair.Value.coordinates != null)
			{
				this.contents.Add(keyValuePair.Value);
				if (keyValuePair.Value.type == Content.types.campaign)
				{
					// Campaign text comes from text_<language>.txt inside the campaign's folder
					// under the content directory. Other content types use localisation keys built
					// from their lowercased name.
					TextObject textObject = new TextObject(App.contentFolder + "Campaigns/" + keyValuePair.Value.link + "/text_" + App.language + ".txt");
					this.titles.Add(textObject.Get("name"));
					this.descriptions.Add(textObject.Get("description"));
					if (!keyValuePair.Value.available)
					{
						// Titles and descriptions for this entry are added before this call,
						// because SelectContent reads titles and descriptions at the new last
						// index. Show afterwards selects slot 0 whenever the list is not empty.
						if (this.selectedSlot == -1 && Tutorial.AdviceValid("content_" + keyValuePair.Value.name.ToLower(), 0, true) && !Tutorial.AdviceValid("tutorial_campaign", 0))
						{
							this.SelectContent(this.contents.Count - 1);
						}
						GeneralUI.instance.tutorialPopup.ShowAlways("content_" + keyValuePair.Value.name.ToLower());
					}
				}
				else
				{
					this.titles.Add(Localisation.GetLocalText("content_" + keyValuePair.Value.name.ToLower()));
					this.descriptions.Add(Localisation.GetLocalText("content_" + keyValuePair.Value.name.ToLower() + "_descr"));
				}
			}
		}
	}

	/// <summary>
	/// Copies the title and description for the slot into the fields the official view draws. It
	/// restarts the glow at half alpha and rising, so a new selection pulses from the middle.
	/// </summary>
	private void SelectContent(int slot)
	{
		this.selectedSlot = slot;
		this.selectedContent = this.contents[slot];
		// Selecting any campaign except the one linked as "0Tutorial" offers the campaign tutorial
		// popup.
		if (this.contents[slot].type == Content.types.campaign && this.contents[slot].link != "0Tutorial")
		{
			GeneralUI.instance.tutorialPopup.Show("tutorial_campaign", 0);
		}
		this.title = this.titles[slot];
		this.descr = this.descriptions[slot];
		this.glowIncrease = true;
		this.glowAlpha = 0.5f;
	}

	/// <summary>
	/// Scans the documents folder, or the active mod's folder for unique-scenario mods, and adds
	/// one non-official entry per subfolder that holds a campaign file. A missing root folder
	/// leaves the list unchanged.
	/// </summary>
	private void GetCustomCampaigns()
	{
		bool flag = false;
		string text = App.docsFolder + "Campaigns/";
		if (App.mod != null && App.mod.uniqueScenarios)
		{
			flag = true;
			text = App.mod.folder + "Campaigns/";
		}
		if (!Directory.Exists(text))
		{
			return;
		}
		DirectoryInfo directoryInfo = new DirectoryInfo(text);
		DirectoryInfo[] directories = directoryInfo.GetDirectories();
		for (int i = 0; i < directories.Length; i++)
		{
			DirectoryInfo directoryInfo2 = directories[i];
			// A subfolder without the campaign file is skipped unless it has data.cmp. In that
			// case CampaignFilesCMP is run, and on success i is decremented so the same folder is
			// checked again for the campaign file.
			if (!File.Exists(text + directoryInfo2.Name + "/campaign" + App.extensionCampaign))
			{
				if (!File.Exists(text + directoryInfo2.Name + "/data.cmp"))
				{
					continue;
				}
				CampaignFilesCMP campaignFilesCMP = new CampaignFilesCMP(directoryInfo2.Name, text);
				if (!campaignFilesCMP.succes)
				{
					continue;
				}
				i--;
				continue;
			}
			// This Campaign object is only filled by LoadHeader while the header is read. The
			// entry keeps the value LoadHeader returns.
			Campaign campaign = new Campaign(true);
			UICampaignDefinition uicampaignDefinition = new UICampaignDefinition();
			this.campaigns.Add(uicampaignDefinition);
			uicampaignDefinition.file = directoryInfo2.Name;
			uicampaignDefinition.path = text;
			uicampaignDefinition.official = false;
			if (flag)
			{
				uicampaignDefinition.mod = App.mod.name;
			}
			if (File.Exists(text + directoryInfo2.Name + "/image.png"))
			{
				uicampaignDefinition.image = LoadAsset.LoadTexture(text + directoryInfo2.Name + "/image.png");
			}
			uicampaignDefinition.content = CampaignFiles.LoadHeader(campaign, directoryInfo2.Name, text);
			TextObject textObject = new TextObject(text + directoryInfo2.Name + "/text_" + App.language + ".txt");
			uicampaignDefinition.name = textObject.Get("name");
			uicampaignDefinition.descr = textObject.Get("description");
		}
	}

	/// <summary>
	/// Sets the custom selection by index and mirrors its name and description into the title
	/// fields, restarting the glow at half alpha like SelectContent.
	/// </summary>
	private void SelectCustomCampaign(int slot)
	{
		this.selectedCustomCampaign = slot;
		this.title = this.campaigns[slot].name;
		this.descr = this.campaigns[slot].descr;
		this.glowIncrease = true;
		this.glowAlpha = 0.5f;
	}

	/// <summary>
	/// Starts the currently selected official content, using its link. It is also the action given
	/// to launchButton in Show.
	/// </summary>
	private void OnLaunchCampaign()
	{
		SoundPlayer.Play(SoundPlayer.enums.buttonMain);
		GeneralUI.menuUI.singleplayerPanel.Hide();
		App.mode = App.modes.campaign;
		App.game = new Game();
		App.game.campaign = new Campaign(this.selectedContent.link, true);
		App.game.difficulty = Settings.campaignDifficulty;
		App.game.fileType = Game.types.campaign;
		App.game.LoadAndPlay(false);
	}
}
