/*
 * Runs the campaign map screen for the campaign's current branch. Start caches the campaign and
 * branch, builds the map visuals, queues branch events and selects the first scenario. Each frame,
 * Update ray-casts the mouse onto the map to set the tooltip and pick scenarios, and OnGUI draws
 * the bottom panel with its briefing, tabs and launch and options buttons. The play flag stays
 * false until ActivateCampaignMap runs; until then the launch button is hidden, the territory
 * transition does not advance and the selected scenario's voice intro does not play. Launching
 * goes through OnLaunchButton, which either launches at once or first lets CheckCoreValue offer a
 * difficulty change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CampaignUI : MonoBehaviour
{
	public enum tabs
	{
		cores,
		specialisations,
		difficulty
	}

	public int edgeBoxWidth;

	private bool visible = true;

	public int mainWidth = 1024;

	public int mainHeight = 143;

	private float mouseX;

	private float mouseY;

	private string tooltip = GeneralUI.emptyString;

	public Texture2D background;

	public Texture2D backgroundRepeat;

	public Dictionary<string, Texture2D> coreIcons = new Dictionary<string, Texture2D>();

	public List<Texture2D> specIcons = new List<Texture2D>();

	public Texture2D[] specLock;

	public Texture2D tabImages;

	public Texture2D slotSelected;

	public GUIStyle optionsButton;

	public GUIStyle launchButton;

	public GUIStyle briefingText;

	public GUIStyle tabsSmall;

	public GUIStyle tabsSmallDisabled;

	public GameObject statsPanel;

	public GameObject selectionMarker;

	private CampaignBranch currentBranch;

	private List<Texture2D> difficultyIcons = new List<Texture2D>();

	public bool play;

	private Campaign campaign;

	private CampaignDefinition definition;

	private List<CampaignScenario> branchScenarios;

	public tabs tab;

	public int posX;

	public int posY;

	public Vector2 scrollPosition;

	private CampaignScenario selectedScenario;

	private string scenarioName;

	private string scenarioDescription;

	private float eventPopupDelay;

	private bool playVoice;

	private int previousDifficulty;

	private bool useAutoDifficulty;

	private bool steamAchievementSended;

	public SpecialisationPanel specialisationPanel;

	public InfoPanel infoPanel;

	public EventPanel eventPanel;

	public RenamePanel renamePanel;

	public UnitQueueLarge unitQueue;

	public CoresPanel coresPanel;

	private GUIButton optionsGuiButton;

	private GUIButton launchGuiButton;

	public void Prepare()
	{
	}

	public void Start()
	{
		visible = true;
		base.gameObject.SetActive(true);

		campaign = App.game.campaign;
		definition = campaign.definition;
		backgroundRepeat.wrapMode = TextureWrapMode.Repeat;
		// Centres the fixed-size background horizontally and pins it to the bottom edge. The
		// strips on either side are posX wide and are filled with the repeating texture in OnGUI.
		posX = (Screen.width - background.width) / 2;
		posY = Screen.height - background.height;
		campaign.mainFaction = campaign.playerAlliance.factions[0];

		// Five icons, indices 0 to 4, one per difficulty level, themed by the main faction;
		// ContentDifficulty indexes this list with the same range.
		for (int i = 0; i < 5; i++)
		{
			difficultyIcons.Add(LoadAsset.ModLoadTexture("Graphics/UI/Difficulty/difficulty_" + campaign.mainFaction.factionType.theme.difficulty + "_" + i + ".png", false, false));
		}
		play = false;

		currentBranch = campaign.branch;
		branchScenarios = currentBranch.scenarios;
		App.campaignController.BuildBranchVisuals(currentBranch);

		// Events are queued only when no imported core is in use. eventPanel.Show is deferred by
		// eventPopupDelay in Update.
		if ((currentBranch.events != null) && !campaign.UseImportedCore())
		{
			for (int i = 0; i < currentBranch.events.Count; i++)
			{
				CampaignEvent ce = currentBranch.events[i];

				eventPanel.Add("campaign", "event_" + currentBranch.id + "_" + i + "_title", "event_" + currentBranch.id + "_" + i + "_text", ce.image);
			}
		}
		if (currentBranch.scenarios != null)
		{
			// This assumes a non-null scenario list is non-empty. A null list means the branch has
			// no scenarios left, which OnGUI treats as the campaign being over.
			SelectScenario(currentBranch.scenarios[0]);
		}
		eventPopupDelay = 0.5f;
		// The second map tutorial is requested only when Show reports that the first one was
		// displayed.
		if (GeneralUI.instance.tutorialPopup.Show("campaign_map", 0))
		{
			GeneralUI.instance.tutorialPopup.Show("campaign_map_2", 0);
		}

		previousDifficulty = campaign.previousDifficulty;
		Debug.Log("Current Core value is " + campaign.cores[0].CalculateValue());

        coresPanel.Init();
		launchGuiButton = new GUIButton("launch", new GUIButtonSimpleAction(OnLaunchButton), launchButton, 1);
		optionsGuiButton = new GUIButton("options", new GUIButtonSimpleAction(OnOptionsButton), optionsButton, int.MaxValue);
		// The two buttons name each other as neighbours so directional navigation can move between
		// launch and options.
		launchGuiButton.SetNeighbors(null, null, optionsGuiButton, null);
		optionsGuiButton.SetNeighbors(null, null, null, launchGuiButton);
	}

	public void ActivateCampaignMap()
	{
        // Setting play enables the launch button, the territory overlay transition and the pending
        // voice intro in Update and OnGUI.
        play = true;
		App.campaignController.CheckSpecialUnlocks("init");
		if (!campaign.UseImportedCore() && coresPanel.coresImportable)
		{
			// Offered only when cores can be imported and none is in use yet; answering yes opens
			// the cores panel.
			GeneralUI.popupDialog.Show(new Dialog("campaign_importable_cores_title", "campaign_importable_cores_text", "icon_unmoved", new PopupDialog.YesFunc(() =>
			{
				coresPanel.Show();
			}), null, 2));
		}
		if (App.campaignController.variableMarkers.Count > 0)
		{
			GeneralUI.instance.tutorialPopup.Show("campaign_variables", 0);
		}
    }

	private void Update()
	{
		// Map picking is suspended while the specialisation panel is open, so the tooltip keeps
		// its last value.
		if (!specialisationPanel.visible)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				// The map tooltip is cleared only when the ray hits something, so the next checks
				// can override it in order: coordinates, then scenario titles, then variable
				// markers, with the last match winning.
				tooltip = GeneralUI.emptyString;
				mouseX = hit.point.x;
				mouseY = hit.point.z;
				if (Input.GetKey(KeyCode.LeftControl))
				{
					string s = Math.Round(mouseX, 3) + "," + Math.Round(mouseY, 3);
					tooltip = s;
				}
				if (branchScenarios != null)
				{
					for (int i = 0; i < branchScenarios.Count; i++)
					{
						// The hit point's x and z form the map plane. A scenario within 0.5 world
						// units of the cursor shows its title, and a left click on that frame
						// selects it.
						if (Vector2.Distance(branchScenarios[i].position, new Vector2(mouseX, mouseY)) < 0.5f)
						{
							tooltip = branchScenarios[i].title;
							if (Input.GetMouseButtonDown(0))
							{
								SelectScenario(branchScenarios[i]);
							}
						}
					}
				}

				foreach (CampaignVariableMarker variableMarker in App.campaignController.variableMarkers)
				{
					// Variable marker hotspots are compared in screen pixels, not world units,
					// with a 10-pixel radius.
					if (Vector2.Distance(variableMarker.hotspot, new Vector2(Input.mousePosition.x, Input.mousePosition.y)) < 10f)
					{
						tooltip = variableMarker.variable.tooltip;
					}
				}

			}
		}

		if (eventPopupDelay > 0f)
		{
			eventPopupDelay -= Time.deltaTime;
			// Counts down once from the 0.5 s set in Start and then shows the queued events.
			// Resetting the delay to zero stops it from firing again.
			if (eventPopupDelay <= 0f)
			{
				eventPopupDelay = 0f;
				eventPanel.Show();
			}
		}

		if (play)
		{
			if (App.campaignController.transition < 1f)
			{
				// At 0.3 per second the overlay goes from 0 to 1 in about 3.3 seconds, clamped at
				// 1. Each alliance's material, indexed by alliance position, gets the same value,
				// so the renderer needs at least as many materials as there are alliances.
				App.campaignController.transition += Time.deltaTime * 0.3f;
				if (App.campaignController.transition > 1f)
				{
					App.campaignController.transition = 1f;
				}
				Debug.Log(App.campaignController.territoryOverlay.GetComponent<Renderer>().materials.Length + " " + App.game.campaign.alliances.Count);
				for (int i = 0; i < App.game.campaign.alliances.Count; i++)
				{
					App.campaignController.territoryOverlay.GetComponent<Renderer>().materials[i].SetFloat("_Transition", App.campaignController.transition);
				}
			}
			// A voice intro loaded by SelectScenario before play was set waits here and starts
			// once play becomes true.
			if (playVoice)
			{
				playVoice = false;
				GetComponent<AudioSource>().Play();
			}
		}
	}

	private void SelectScenario(CampaignScenario campaignScenario)
	{
		// Choosing the already-selected scenario again, matched by id, shows a tutorial hint; the
		// selection is still rebuilt below.
		if (selectedScenario != null && selectedScenario.id == campaignScenario.id)
		{
			GeneralUI.instance.tutorialPopup.Show("campaign_scenario_selected", 0);
		}
		selectedScenario = campaignScenario;

		App.campaignController.BuildScenarioVisuals(campaignScenario, false);
		selectionMarker.SetActive(true);
		// The scenario's 2D map position becomes x and z. A height of 0.01 lifts the marker just
		// above the ground plane.
		selectionMarker.transform.position = new Vector3(campaignScenario.position.x, 0.01f, campaignScenario.position.y);

		scenarioName = selectedScenario.title;
		scenarioDescription = selectedScenario.descr;

		playVoice = false;
		// The previous clip is destroyed before being replaced, and playback is cancelled. A new
		// clip is loaded only if the scenario folder has a voice_intro.ogg, and it stops the
		// music.
		Destroy(GetComponent<AudioSource>().clip);
		GetComponent<AudioSource>().clip = null;
		string s = campaignScenario.rootPath + campaignScenario.filePath + campaignScenario.fileName + "/voice_intro.ogg";
		if (File.Exists(s))
		{
			GetComponent<AudioSource>().clip = LoadAsset.LoadAudio(s, false);
			playVoice = true;
			MusicPlayer.StopMusic();
		}
	}

	private void CheckCoreValue()
	{
		// Suggests a difficulty only when the scenario defines a reference core value and the
		// difficulty is unchanged since previousDifficulty was recorded.
		if (selectedScenario.coreValue != 0 && Settings.campaignDifficulty == previousDifficulty)
		{
			int coreValue = App.game.campaign.cores[0].CalculateValue();
			Debug.Log("Current Core value is " + coreValue + " " + selectedScenario.coreValue);
			int idealDifficulty = previousDifficulty;
			// Example: core value 1500 against a scenario value of 1000 gives divide 1.5. One
			// level up is suggested if 1.5 reaches the ratio of the next level's strength factor
			// to the current one. Levels stay within 0 to 4.
			float divide = (float)coreValue / (float)selectedScenario.coreValue;
			if (coreValue > selectedScenario.coreValue)
			{
				if (previousDifficulty < 4 && divide >= App.unitStrengthMaxFactor[previousDifficulty + 1] / App.unitStrengthMaxFactor[previousDifficulty])
				{
					idealDifficulty = previousDifficulty + 1;
				}
			}
			else if (coreValue < selectedScenario.coreValue)
			{
				if (previousDifficulty > 0 && divide <= App.unitStrengthMaxFactor[previousDifficulty - 1] / App.unitStrengthMaxFactor[previousDifficulty])
				{
					idealDifficulty = previousDifficulty - 1;
				}
			}
			// The suggestion is compared with the current game difficulty. Either answer in the
			// dialog launches; only the first one applies the new difficulty. The return keeps the
			// launch at the end from running while the dialog is open.
			if (idealDifficulty > App.game.difficulty)
			{
				GeneralUI.popupDialog.Show("core_overstrength_title", "core_overstrength_text", string.Empty, () =>
				{
					SetDifficulty(idealDifficulty);
					Launch();
				}, () =>
				{
					Launch();
				});
				return;
			}
			else if (idealDifficulty < App.game.difficulty)
			{
				GeneralUI.popupDialog.Show("core_understrength_title", "core_understrength_text", string.Empty, () =>
				{
					SetDifficulty(idealDifficulty);
					Launch();
				}, () =>
				{
					Launch();
				});
				return;
			}
		}
		Launch();
	}

	private void Launch()
	{
		// The imported core is cleared and the scenario id recorded on the campaign before the
		// scenario file is started from the campaign's Scenarios folder.
		campaign.importedCore = null;
		campaign.scenarioId = selectedScenario.id;
		App.game.StartExistingScenario(selectedScenario.fileName, "Campaigns/" + campaign.fileName + "/Scenarios/", Campaign.GetDefaultRoot(campaign.official), campaign.official, App.mod);
	}

	private void OnGUI()
	{
		if (!visible)
		{
			return;
		}
		GUI.depth = 100;
		//background
		GUI.DrawTexture(new Rect((float)posX, (float)posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, true);
		// The left strip's texture coordinates run from 0 to posX divided by the texture width, so
		// the texture tiles instead of stretching. For example, with posX 448 and a 64-pixel-wide
		// texture, it repeats 7 times.
		GUI.DrawTextureWithTexCoords(new Rect(0f, (float)posY, posX, backgroundRepeat.height), backgroundRepeat, new Rect(0f, 0f, (float)posX / backgroundRepeat.width, 1f));
		// The right strip starts its u coordinate at the fractional remainder of posX over the
		// width, so its tiling pattern lines up with the left strip.
		GUI.DrawTextureWithTexCoords(new Rect(posX + background.width, (float)posY, posX, backgroundRepeat.height), backgroundRepeat, new Rect((float)posX / backgroundRepeat.width % 1f, 0f, (float)posX / backgroundRepeat.width, 1f));

		// Three states: a selected scenario shows its scrolling briefing, scenarios with none
		// selected show a prompt, and a branch without scenarios shows the campaign-over text.
		if (selectedScenario != null)
		{
			GUI.skin.verticalScrollbarThumb = GeneralUI.instance.paperScrollBarThumb;
			GUI.skin.verticalScrollbar = GeneralUI.instance.paperScrollBar;
			GUI.BeginGroup(new Rect(posX + 455, posY + 32, 427, 97));
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, new GUILayoutOption[]
			{
			GUILayout.Width(427f),
			GUILayout.Height(97f)
			});
			GUILayout.Label(scenarioDescription, briefingText, new GUILayoutOption[0]);
			GUILayout.EndScrollView();
			GUI.EndGroup();
			if (play && GUI.Button(new Rect(posX + 944, posY + 71, 64, 64), new GUIContent(GeneralUI.emptyString, "tooltip_launch_scenario"), launchGuiButton.GetCurrentStyle))
			{
				OnLaunchButton();
			}
		}
		else if (currentBranch.scenarios != null)
		{
			GUI.Label(new Rect(posX + 455, posY + 32, 427, 97), Localisation.GetLocalText("select_scenario"), briefingText);
		}
		else
		{
			// OnGUI runs several times per frame, so the flag makes sure the completion
			// achievement check runs once.
			if (!steamAchievementSended)
			{
				steamAchievementSended = true;
				AchievementsSystem.CheckCampaignCompleted(campaign);
			}
			GUI.Label(new Rect(posX + 455, posY + 32, 427, 97), Localisation.GetLocalText("campaign_over"), briefingText);
		}

		// The active tab's highlight image is drawn at the same rectangle as its tab button,
		// before the buttons themselves.
		switch (tab)
		{
			case tabs.specialisations:
				ContentSpecialisations();
				break;
			case tabs.cores:
				ContentArmyCores();
				break;
			case tabs.difficulty:

				ContentDifficulty();
				break;
		}

		if (GUI.Button(new Rect(posX + 12, posY + 23, 128, 26), new GUIContent(Localisation.GetLocalText("campaign_army_cores"), "tooltip_campaign_army_cores"), tabsSmall))
		{
			tab = tabs.cores;
			SoundPlayer.Play(SoundPlayer.enums.tab);
			specialisationPanel.Hide();
		}

		// With specialisations turned off, a button with the disabled style and a different
		// tooltip is drawn in the same place. Its click result is ignored.
		if (!App.game.campaign.definition.noSpecialisations)
		{
			if (GUI.Button(new Rect(posX + 159, posY + 23, 128, 26), new GUIContent(Localisation.GetLocalText("specialisations"), "tooltip_campaign_specialisations"), tabsSmall))
			{
				tab = tabs.specialisations;
				SoundPlayer.Play(SoundPlayer.enums.tab);
				specialisationPanel.Show();
			}
		}
		else
		{
			GUI.Button(new Rect(posX + 159, posY + 23, 128, 26), new GUIContent(Localisation.GetLocalText("specialisations"), "tooltip_campaign_no_specialisations"), tabsSmallDisabled);
		}
		
		if (GUI.Button(new Rect(posX + 306, posY + 23, 128, 26), new GUIContent(Localisation.GetLocalText("campaign_difficulty"), "tooltip_campaign_difficulty"), tabsSmall))
		{
			tab = tabs.difficulty;
			SoundPlayer.Play(SoundPlayer.enums.tab);
			specialisationPanel.Hide();
		}
		if (GUI.Button(new Rect(posX + 903, posY + 24, 108, 28), new GUIContent(Localisation.GetLocalText("options"), "tooltip_options"), optionsGuiButton.GetCurrentStyle))
		{
			OnOptionsButton();
		}
		// A tooltip from the map takes precedence over the tooltip of the GUI control under the
		// mouse.
		if (tooltip != GeneralUI.emptyString)
		{
			Tooltip.Set(tooltip);
		}
		else
		{
			Tooltip.Set(GUI.tooltip);
		}
	}

	private void ContentArmyCores()
	{
		GUI.DrawTextureWithTexCoords(new Rect(posX + 12, posY + 23, 128, 32), tabImages, new Rect(0f, 0.75f, 1f, 0.25f));

		int i = 0;
		// Cores are laid out 85 pixels apart. Clicking any core toggles the same unit queue.
		foreach (Core coro in campaign.cores)
		{
			if (GUI.Button(new Rect(posX + 21 + 85 * i, posY + 60, 64, 64), new GUIContent(coro.icon, Localisation.GetLocalCampaignText("core_" + coro.name)), GeneralUI.instance.tabStyle))
			{
				//Toggle unit queue
                unitQueue.Toggle();
            }
			i++;
		}
	}

	private void ContentSpecialisations()
	{
		GUI.DrawTextureWithTexCoords(new Rect(posX + 159, posY + 23, 128, 32), tabImages, new Rect(0f, 0.5f, 1f, 0.25f));
	}

	private void ContentDifficulty()
	{
		GUI.DrawTextureWithTexCoords(new Rect(posX + 306, posY + 23, 128, 32), tabImages, new Rect(0f, 0.25f, 1f, 0.25f));
		// The selection frame is drawn behind the icon at the current difficulty's slot, using the
		// same 85-pixel spacing as the buttons.
		GUI.DrawTexture(new Rect(posX + 21 + 85 * App.game.difficulty, posY + 62, 64, 64), slotSelected, ScaleMode.ScaleAndCrop, false);
		for (int i = 0; i < 5; i++)
		{
			if (GUI.Button(new Rect(posX + 21 + 85 * i, posY + 61, 64, 64), new GUIContent(difficultyIcons[i], "difficulty_" + App.game.campaign.mainFaction.factionType.theme.difficulty + "_" + i), GeneralUI.instance.tabStyle))
			{
				SetDifficulty(i);
			}
		}
	}

	private void SetDifficulty(int difficulty)
    {
		// The campaign setting and the running game are kept in step, and the change is persisted
		// at once.
		Settings.campaignDifficulty = (byte)difficulty;
		App.game.difficulty = difficulty;
        Settings.Save();
    }

	private void OnLaunchButton()
	{
        unitQueue.Hide();
        eventPanel.Hide();
		specialisationPanel.Hide();
		SoundPlayer.Play(SoundPlayer.enums.buttonMain);
		// With automatic difficulty on, launching may first open a dialog in CheckCoreValue;
		// otherwise the scenario starts right away.
		if (useAutoDifficulty)
		{
			CheckCoreValue();
		}
		else
		{
			Launch();
		}
	}

	private void OnOptionsButton()
	{
		specialisationPanel.Hide();
		// Options opens on its files tab each time it is toggled from the campaign map.
		GeneralUI.optionsPanel.tab = OptionsPanel.tabs.files;
		GeneralUI.optionsPanel.Toggle();
		SoundPlayer.Play(SoundPlayer.enums.buttonMain);
	}
}
