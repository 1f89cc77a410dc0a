/*
 * Runs the campaign editor's bottom control panel and its mouse and keyboard editing of the 3D
 * campaign map. Each frame, Update casts a ray from the pointer and then places, selects, deletes
 * or drags map objects, using App.campaignController.actions according to the current mode and
 * tool. It also moves or rotates the selected object from the keys held down, while OnGUI draws
 * the panel whose mode-specific controls pick those tools. SetMode decides which folder of objects
 * can be hit by the ray and clears the selection. Start must run first to fill the tool labels,
 * the folder table and the default scenario, faction and alliance.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignEditorUI : MonoBehaviour
{
	/// <summary>
	/// An arrow is created only once a left-drag has moved more than this distance in world units,
	/// so a plain click with the arrow tool adds nothing.
	/// </summary>
	private const float MIN_ARROW_LENGTH = 0.1f;
	public GUIStyle textStyle;
	public Texture2D background;
	public Texture2D colourBox;
	public Texture2D check;
	public Texture2D uncheck;
	public Color unselected;
	public int posX;
	public int posY;

	/// <summary>
	/// Font size for new map text, kept between 10 and 100 by the editor in DisplayMap.
	/// </summary>
	private int fontSize = 20;
	/// <summary>
	/// Localised control hints, drawn at the top of the screen by the layout, map and scenery
	/// panels.
	/// </summary>
	private string[] textControlsInfo = new string[3];
	private float mouseX;
	private float mouseY;
	private Vector3 mouseV;
	/// <summary>
	/// The horizontal scroll bars return fractional positions, and the display code floors them to
	/// get the first visible index.
	/// </summary>
	private float scrollPosScenarios;
	private float scrollPosScenery;
	private int buttonCountScenery;
	private int buttonCountScenarios;
	/// <summary>
	/// Must be changed through SetMode so that folder layers and the selection follow the new mode.
	/// </summary>
	private modes mode = modes.scenarios;

	public Campaign campaign;
	public CampaignDefinition definition;
	public CampaignScenario selectedScenario;
	public GameObject selectedMapObject;
	public GameObject selectedDecorationType;
	public GameObject previousDecoration;
	public int selectedLayoutTool;
	public int selectedMapTool;
	public GameObject hoveredObject;
	public Material objectHighlight;
	/// <summary>
	/// Sets the direction of the highlight alpha pulse: true while fading in, false while fading
	/// out.
	/// </summary>
	private bool highlightPulse;
	public Faction selectedFaction;
	public Alliance selectedAlliance;
	public Core selectedCore;
	/// <summary>
	/// World units per frame while an arrow key is held. The value is not scaled by frame time.
	/// </summary>
	private float objectMoveSpeed = 0.05f;
	/// <summary>
	/// Degrees per frame while a rotate key is held together with R.
	/// </summary>
	private float objectRotateSpeed = 0.5f;
	private string [] layoutTools;
	private string[] mapTools;
	/// <summary>
	/// Indexed by (int)modes, so the order must match the modes enum.
	/// </summary>
	private Transform[] folders;

	public string title;
	public string descr;
	/// <summary>
	/// When non-empty, this takes precedence over GUI.tooltip in OnGUI. Each raycast hit resets it
	/// to empty.
	/// </summary>
	private string tooltip = GeneralUI.emptyString;
	private string mapText;
	private float textRotation;

	private string textName;
	private string textScenario;
	private string textCoreValue;
	private GUIContent tooltipSpecIncome;
	private string tooltipCoreValue;
	public GUIStyle infoTextStyle;
	private int maxButtons;

	public bool unsavedChanges;
	public bool controlsActive = true;
	private Ray mouseRay;
	private RaycastHit mouseHit;
	/// <summary>
	/// Set by a left-click with the arrow tool on empty map, and cleared when the left button is
	/// released.
	/// </summary>
	private bool dragging;
	/// <summary>
	/// The arrow built by the current drag, or null until the drag has passed MIN_ARROW_LENGTH.
	/// </summary>
	private CampaignScenarioArrow draggingArrow;
	/// <summary>
	/// Remembered at selection time so MoveObject knows it must rebuild the arrow's geometry.
	/// </summary>
	private bool selectedIsArrow;
	private List<GameObject> decorations = new List<GameObject>();
	private Vector3 draggingStart = Vector3.zero;

	public CampaignEditorSettingsPanel settingsPanel;
	public EditorFiles filesPanel;

	/// <summary>
	/// The enum's integer values index folders, so map=0, scenarios=1, scenery=2, layout=3 must
	/// stay aligned with that array.
	/// </summary>
	enum modes { map, scenarios, scenery, layout }

	public void Prepare()
    {
    }

	void Awake()
	{
		// Switches the application into editor mode and registers this component as the active UI
		// before any Start runs.
		App.mode = App.modes.campaignEditor;
		Resources.UnloadUnusedAssets();
		GeneralUI.SetCurrentUI(this);
	}

	void Start()
	{
		campaign = App.game.campaign;
		definition = App.game.campaign.definition;

		background.wrapMode = TextureWrapMode.Repeat;
		posX = 0;
		posY = Screen.height - background.height;
		// Integer division decides how many 100-pixel buttons fit. With a 1280-pixel screen:
		// maxButtons=(1280-100)/100=11, scenery (1280-300)/100=9, scenarios (1280-420)/100=8.
		maxButtons = (Screen.width - 100) / 100;
		buttonCountScenery = ((Screen.width - 150 - 150) / 100);
		buttonCountScenarios = ((Screen.width - 150 - 120 - 150) / 100);
		unselected = new Color(0.7F, 0.7F, 0.7F, 0.5F);
		// Index 0 is read directly, so the campaign must already hold at least one scenario,
		// faction and alliance.
		SetSelectedScenario(definition.scenarios[0]);
		selectedFaction = campaign.factions[0];
		selectedAlliance = campaign.alliances[0];

		textName = Localisation.GetLocalText("name") + ":";
		textScenario = Localisation.GetLocalText("scenario") + ":";
		textCoreValue = Localisation.GetLocalText("editor_core_value") + ":";
		tooltipSpecIncome = new GUIContent(GeneralUI.specsIcon, Localisation.GetLocalText("tooltip_spec_point_income") + ":");
		tooltipCoreValue = Localisation.GetLocalText("tooltip_core_value");
		textControlsInfo[0] = Localisation.GetLocalText("editor_info_0");
		textControlsInfo[1] = Localisation.GetLocalText("editor_info_1");
		textControlsInfo[2] = Localisation.GetLocalText("editor_info_2");

		mapText = Localisation.GetLocalText("map_text_default");
		title = Localisation.GetLocalCampaignText("name");
		descr = Localisation.GetLocalCampaignText("description");

		layoutTools = new string[] { Localisation.GetLocalText("ceditor_layout_location"),
									 Localisation.GetLocalText("ceditor_layout_core"),
									 Localisation.GetLocalText("ceditor_layout_flag"),
									 Localisation.GetLocalText("ceditor_layout_arrow") };

		mapTools = new string[] { Localisation.GetLocalText("ceditor_map_info"),
								  Localisation.GetLocalText("ceditor_map_dimensions"),
								  Localisation.GetLocalText("ceditor_map_rotation"),
								  Localisation.GetLocalText("ceditor_map_text")};

		foreach (var pair in App.campaignController.decorations)
        {
			decorations.Add(pair.Value);
        }

		// The scenarios and layout modes share the scenario objects folder, so both make the same
		// objects selectable.
		folders = new Transform[] { App.campaignController.mapTextFolder,
									App.campaignController.scenarioObjectsFolder,
									App.campaignController.decorationsFolder,
									App.campaignController.scenarioObjectsFolder };
	}

	void Update()
	{
		// The highlight material's alpha ramps between 0 and 0.8 at one unit per second. For
		// example, it rises from 0 to 0.8 in 0.8 s, then falls back, for a 1.6 s cycle.
		if (selectedMapObject != null)
		{
			if (highlightPulse)
			{
				float newA = objectHighlight.color.a + 1F * Time.deltaTime;
				if (newA > 0.8F)
				{
					newA = 0.8F;
					highlightPulse = false;
				}
				objectHighlight.color = new Color(1F, 1F, 1F, newA);
			}
			else
			{
				float newA = objectHighlight.color.a - 1F * Time.deltaTime;
				if (newA < 0F)
				{
					newA = 0F;
					highlightPulse = true;
				}
				objectHighlight.color = new Color(1F, 1F, 1F, newA);
			}
		}

		// Mouse editing happens only when controls are active and the pointer lies above the
		// panel's top edge (posY) as GeneralUI reports it, so clicks on the panel don't reach the
		// map.
		if (controlsActive && GeneralUI.mouseY < Screen.height - background.height)
		{
			mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			// Only layers 12 and 13 are hit. SetMode moves the current mode's objects onto 13, and
			// a hit on layer 12 counts as empty map where new things are placed.
			int layerMask = (1 << 12) | (1 << 13);
			if (Physics.Raycast(mouseRay, out mouseHit, 100F, layerMask))
			{
				tooltip = GeneralUI.emptyString;
				hoveredObject = mouseHit.collider.gameObject;
				// True when the hit is an editable object rather than the layer-12 surface.
				bool gameObject = hoveredObject.layer != 12;
				mouseX = mouseHit.point.x;
				// The map lies on the x–z plane, so mouseY holds the world z of the hit.
				mouseY = mouseHit.point.z;
				mouseV = new Vector3(mouseX, 0F, mouseY);

				if (Input.GetMouseButtonDown(0))
				{
					// Any previous selection is dropped first by cutting its material array back
					// to the base material, which removes the highlight pass.
					if (selectedMapObject != null)
					{
						selectedMapObject.GetComponent<MeshRenderer>().sharedMaterials = new Material[] { selectedMapObject.GetComponent<MeshRenderer>().sharedMaterials[0] };
						selectedMapObject = null;
					}

					// setVariablePosition is a one-shot mode started from the settings panel. One
					// click stores the position and returns the panel to normal.
					if (settingsPanel.mode == CampaignEditorSettingsPanel.modes.normal)
					{
						if (mode == modes.scenery)
						{
							if (gameObject)
							{
								selectedDecorationType = null;
								selectedMapObject = hoveredObject;
								// Selection appends objectHighlight as a second material. The
								// pulse in Update animates its alpha.
								selectedMapObject.GetComponent<MeshRenderer>().sharedMaterials = new Material[] { selectedMapObject.GetComponent<MeshRenderer>().sharedMaterial, objectHighlight };
							}
							else if (selectedDecorationType != null)
							{
								// A click on empty map places the chosen decoration type at the
								// hit point, with unit scale and no rotation.
								App.campaignController.actions.AddDecoration(selectedDecorationType, new Vector3(mouseX, 0F, mouseY), Vector3.one, Quaternion.identity);
							}
						}
						else if (mode == modes.layout)
						{
							if (gameObject)
							{
								selectedMapObject = hoveredObject;
								selectedMapObject.GetComponent<MeshRenderer>().sharedMaterials = new Material[] { selectedMapObject.GetComponent<MeshRenderer>().sharedMaterial, objectHighlight };
								// The object name is compared to tell arrows apart, so moving them
								// also rebuilds their arrow shape.
								selectedIsArrow = selectedMapObject.name == "ArrowMarker";
							}
							else if (selectedLayoutTool == 0)
							{
								App.campaignController.actions.SetScenarioLocation(selectedScenario, mouseX, mouseY);
							}
							else if (selectedLayoutTool == 1 && selectedCore != null)
							{
								App.campaignController.actions.AddScenarioCore(selectedScenario, selectedCore, mouseX, mouseY);
							}
							else if (selectedLayoutTool == 2)
							{
								App.campaignController.actions.AddScenarioFlag(selectedScenario, selectedFaction, mouseX, mouseY);
							}
							else if (selectedLayoutTool == 3)
							{
								// The arrow tool only records the start point here. The arrow is
								// created later, in the held-button branch.
								dragging = true;
								draggingStart = new Vector3(mouseX, 0F, mouseY);
							}

						}
						else if (mode == modes.map)
						{
							if (gameObject)
							{
								selectedMapObject = hoveredObject;
								selectedMapObject.GetComponent<MeshRenderer>().sharedMaterials = new Material[] { selectedMapObject.GetComponent<MeshRenderer>().sharedMaterial, objectHighlight };
							}
							else if (selectedMapTool == 3)
							{
								// New map text takes the text, font size and rotation currently
								// set in DisplayMap.
								CampaignMapText campaignMapText = App.campaignController.actions.AddMapText(mapText, mouseX, mouseY, fontSize, textRotation);
								App.campaignController.actions.PlaceMapText(campaignMapText);
                            }
						}
					}
					else if (settingsPanel.mode == CampaignEditorSettingsPanel.modes.setVariablePosition)
					{
						App.campaignController.actions.SetVariableLocation(settingsPanel.variablesPanel.selectedVariable, mouseX, mouseY);
						settingsPanel.mode = CampaignEditorSettingsPanel.modes.normal;
						settingsPanel.Show();
					}
				}

				// A right-click deletes the hovered object in the current mode by removing its
				// data entry and destroying its GameObject.
				if (Input.GetMouseButtonDown(1))
				{
					if (settingsPanel.mode == CampaignEditorSettingsPanel.modes.normal)
					{
						// In normal mode, a right-click deletes the hovered object of the current
						// mode, as below.
						if (mode == modes.scenery)
						{
							if (gameObject)
							{
								// Decorations are removed from the campaign definition itself, not
								// from the selected scenario.
								CampaignObject decoration = hoveredObject.GetComponent<CampaignGameObject>().campaignObject;
								definition.decorations.Remove(decoration);
								Destroy(hoveredObject);
								hoveredObject = null;
							}
						}
						else if (mode == modes.layout)
						{
							if (gameObject)
							{
								CampaignGameObject cgo = hoveredObject.GetComponent<CampaignGameObject>();
								// In layout mode, only objects carrying a CampaignGameObject are
								// deleted. The runtime type decides which list of the selected
								// scenario loses the entry.
								if (cgo != null)
								{
									if (cgo.campaignObject is CampaignScenarioFlag)
									{
										selectedScenario.flags.Remove((CampaignScenarioFlag)cgo.campaignObject);
									}
									else if (cgo.campaignObject is CampaignScenarioCore)
									{
										selectedScenario.cores.Remove((CampaignScenarioCore)cgo.campaignObject);
									}
									else if (cgo.campaignObject is CampaignScenarioArrow)
									{
										selectedScenario.arrows.Remove((CampaignScenarioArrow)cgo.campaignObject);
									}
									Destroy(hoveredObject);
									hoveredObject = null;
								}
							}
						}

						if (mode == modes.map)
						{
							if (gameObject)
							{
								// The cast assumes every selectable object in map mode wraps a
								// CampaignMapText.
								CampaignMapText campaignMapText = (CampaignMapText)hoveredObject.GetComponent<CampaignGameObject>().campaignObject;
								definition.campaignMapText.Remove(campaignMapText);
								Destroy(hoveredObject);
								hoveredObject = null;
							}
						}
					}
					else if (settingsPanel.mode == CampaignEditorSettingsPanel.modes.setVariablePosition)
					{
						settingsPanel.mode = CampaignEditorSettingsPanel.modes.normal;
						settingsPanel.Show();
					}
				}

				// Each frame the button is held, an existing drag arrow is reshaped to the
				// pointer. Before the arrow exists, it is created once the pointer is more than
				// MIN_ARROW_LENGTH from the start.
				if (Input.GetMouseButton(0))
				{
					if (settingsPanel.mode == CampaignEditorSettingsPanel.modes.normal && mode == modes.layout && selectedLayoutTool == 3 && dragging)
					{
						if (draggingArrow != null)
						{
							App.campaignController.actions.UpdateScenarioArrow(draggingArrow, draggingStart, mouseV);
						}
						else if (Vector3.Distance(draggingStart, mouseV) > MIN_ARROW_LENGTH)
						{
							draggingArrow = App.campaignController.actions.AddScenarioArrow(selectedScenario, selectedAlliance, draggingStart, mouseV);
                        }
					}
				}
				else
				{
					// Releasing the button ends the drag, so the next drag starts a new arrow.
					dragging = false;
					draggingArrow = null;
				}
			}
			else
            {
				hoveredObject = null;
            }
		}

		if (selectedMapObject != null)
		{
			// X resets only the rotation of the selected object, not its position.
			if (Input.GetKeyDown(KeyCode.X))
			{
				ResetObject(selectedMapObject);
			}

			// Holding R turns the arrow keys into rotation. In scenarios mode nothing rotates, in
			// map mode only PageUp/PageDown yaw is allowed, and other modes also tilt about x and
			// z.
			if (Input.GetKey(KeyCode.R)) // rotate with R pressed
			{
				if (mode != modes.scenarios)
				{
					if (mode != modes.map)
					{
						if (Input.GetKey(KeyCode.UpArrow))
						{
							RotateObject(selectedMapObject, Vector3.right * objectRotateSpeed);
						}
						if (Input.GetKey(KeyCode.DownArrow))
						{
							RotateObject(selectedMapObject, Vector3.left * objectRotateSpeed);
						}
						if (Input.GetKey(KeyCode.LeftArrow))
						{
							RotateObject(selectedMapObject, Vector3.forward * objectRotateSpeed);
						}
						if (Input.GetKey(KeyCode.RightArrow))
						{
							RotateObject(selectedMapObject, Vector3.back * objectRotateSpeed);
						}
					}

					if (Input.GetKey(KeyCode.PageUp))
					{
						RotateObject(selectedMapObject, Vector3.up * objectRotateSpeed);
					}
					if (Input.GetKey(KeyCode.PageDown))
					{
						RotateObject(selectedMapObject, Vector3.down * objectRotateSpeed);
					}
				}

			}
			else // just move arround
			{
				// Without R, the arrow keys slide the object across the map plane. Vertical
				// movement with PageUp/PageDown is allowed only for scenery.
				if (Input.GetKey(KeyCode.UpArrow))
				{
					MoveObject(selectedMapObject, Vector3.forward * objectMoveSpeed);
				}
				if (Input.GetKey(KeyCode.DownArrow))
				{
					MoveObject(selectedMapObject, Vector3.back * objectMoveSpeed);
				}
				if (Input.GetKey(KeyCode.LeftArrow))
				{
					MoveObject(selectedMapObject, Vector3.left * objectMoveSpeed);
				}
				if (Input.GetKey(KeyCode.RightArrow))
				{
					MoveObject(selectedMapObject, Vector3.right * objectMoveSpeed);
				}

				if (mode == modes.scenery)
				{
					if (Input.GetKey(KeyCode.PageUp))
					{
						MoveObject(selectedMapObject, Vector3.up * objectMoveSpeed);
					}
					if (Input.GetKey(KeyCode.PageDown))
					{
						MoveObject(selectedMapObject, Vector3.down * objectMoveSpeed);
					}
				}
			}
		}

		// Re-armed every frame, so anything that clears controlsActive blocks map input only for
		// the next Update.
		controlsActive = true;
	}

	void MoveObject(GameObject gameObject, Vector3 vector)
	{
		// Translating in world space keeps arrow-key directions fixed to the map even when the
		// object is rotated. The new position is then written back to its campaign object so the
		// data follows the visual.
		selectedMapObject.transform.Translate(vector, Space.World);
		selectedMapObject.GetComponent<CampaignGameObject>().campaignObject.position = selectedMapObject.transform.position;

		if (selectedIsArrow)
		{
			CampaignScenarioArrow arrow = (CampaignScenarioArrow)selectedMapObject.GetComponent<CampaignGameObject>().campaignObject;
			// The arrow is rebuilt from its stored position, which was just updated, and its
			// unchanged destination, so moving an arrow shifts its start while its tip stays put.
			App.campaignController.actions.UpdateScenarioArrow(arrow, arrow.position, arrow.destination);
		}
	}

	void RotateObject(GameObject gameObject, Vector3 vector)
	{
		selectedMapObject.transform.Rotate(vector, Space.World);
		// The rotation is copied back to the campaign object so it matches what the scene shows.
		selectedMapObject.GetComponent<CampaignGameObject>().campaignObject.rotation = selectedMapObject.transform.rotation;
	}

	void ResetObject(GameObject gameObject)
	{
		selectedMapObject.transform.rotation = Quaternion.identity;
		selectedMapObject.GetComponent<CampaignGameObject>().campaignObject.rotation = selectedMapObject.transform.rotation;
	}

	void OnGUI()
	{
		// The background is tiled across the screen width: the u range is Screen.width /
		// background.width, for example 1280/64 = 20 repeats. This needs the Repeat wrap mode set
		// in Start.
		GUI.depth = 100;
		GUI.DrawTextureWithTexCoords(new Rect(posX, posY, Screen.width, background.height), background, new Rect(0F, 0F, ((float)Screen.width) / background.width, 1F));

		// First the controls of the current mode are drawn, then the fixed mode, file and exit
		// buttons.
		if (mode == modes.scenarios)
		{
			DisplayScenarios();
		}
		else if (mode == modes.layout)
		{
			DisplayLayout();
		}
		else if (mode == modes.map)
		{
			DisplayMap();
		}
		else if (mode == modes.scenery)
		{
			DisplayScenery();
		}

		if (GUI.Button(new Rect(posX + 10, posY + 10, 64, 64), "scenarios", GeneralUI.instance.panelButton))
		{
			SetMode(modes.scenarios);
		}
		if (GUI.Button(new Rect(posX + 74, posY + 10, 64, 64), "layout", GeneralUI.instance.panelButton))
		{
			SetMode(modes.layout);
		}
		if (GUI.Button(new Rect(posX + 10, posY + 74, 64, 64), "map", GeneralUI.instance.panelButton))
		{
			SetMode(modes.map);
		}
		if (GUI.Button(new Rect(posX + 74, posY + 74, 64, 64), "scenery", GeneralUI.instance.panelButton))
		{
			SetMode(modes.scenery);
		}
		if (GUI.Button(new Rect(posX + Screen.width - 138, posY + 10, 64, 64), "new", GeneralUI.instance.panelButton))
		{
			// Confirming replaces App.game with a fresh Game and starts a new campaign, discarding
			// the current one.
			GeneralUI.popupDialog.Show("new_campaign", "new_campaign_confirm", "icon_confirm_overwrite", delegate()
			{
				App.game = new Game();
				App.game.StartNewCampaign();
			});
		}
		if (GUI.Button(new Rect(posX + Screen.width - 74, posY + 10, 64, 64), "files", GeneralUI.instance.panelButton))
		{
			// The files and settings panels are kept exclusive: opening one hides the other.
			settingsPanel.Hide();
			filesPanel.Toggle();
		}
		if (GUI.Button(new Rect(posX + Screen.width - 138, posY + 74, 64, 64), "settings", GeneralUI.instance.panelButton))
		{
			filesPanel.Hide();
			settingsPanel.Toggle();
		}
		if (GUI.Button(new Rect(posX + Screen.width - 74, posY + 74, 64, 64), new GUIContent("exit", "tooltip_editor_exit"), GeneralUI.instance.panelButton))
		{
			// With unsaved changes, the confirm path hides both side panels and exits through
			// App.game. Otherwise confirming loads the Menu scene directly.
			if (unsavedChanges)
			{
				GeneralUI.popupDialog.Show("quit_unsaved", "quit_unsaved_confirm", "icon_confirm_overwrite", () => { SoundPlayer.Play(0); GeneralUI.editorUI.settingsPanel.Hide(); GeneralUI.editorUI.filesPanel.Hide(); App.game.Exit(); });
			}
			else
			{
				GeneralUI.popupDialog.Show("quit_menu", "quit_menu_confirm", "icon_quit", delegate()
				{
					SoundPlayer.Play(0);
					Application.LoadLevel("Menu");
				});
			}
			// The button sound plays on the press itself, before the user answers the dialog.
			SoundPlayer.Play(SoundPlayer.enums.buttonMain);
		}
		
		if (tooltip != GeneralUI.emptyString)
		{
			Tooltip.Set(tooltip);
		}
		else
		{
			Tooltip.Set(GUI.tooltip);
		}
	}

	void SetMode(modes mode)
	{
		// foreach over a Transform visits only direct children. The old folder's children go back
		// to layer 0 before the new folder's go to 13, so when scenarios and layout share a folder
		// its objects end up on 13.
		foreach (Transform folder in folders[(int)this.mode])
		{
			folder.gameObject.layer = 0;
		}
		this.mode = mode;
		foreach (Transform folder in folders[(int)this.mode])
		{
			folder.gameObject.layer = 13;
		}
		// Leaving a mode drops the selection and strips its highlight material.
		if (selectedMapObject != null)
		{
			selectedMapObject.GetComponent<MeshRenderer>().sharedMaterials = new Material[] { selectedMapObject.GetComponent<MeshRenderer>().sharedMaterials[0] };
			selectedMapObject = null;
		}
	}

	void DisplayScenarios()
	{
		if (GUI.Button(new Rect(posX + 150, posY + (74), 100, 64), Localisation.GetLocalText("new"), GeneralUI.instance.panelButton))
		{
			App.campaignController.actions.AddScenario();
		}
		// The scroll value is fractional and is floored to the first visible scenario. For
		// example, 12 scenarios, 8 buttons and scroll 3.6 show scenarios 3 to 10.
		scrollPosScenarios = GeneralUI.scrollBarDefault.Horizontal(posX + 270, posY + 38, buttonCountScenarios * 100, -64, 0F, definition.scenarios.Count, scrollPosScenarios, Mathf.Min(definition.scenarios.Count, buttonCountScenarios));
		int pos = (int)Mathf.Floor(scrollPosScenarios);
		for (int i = 0; i < Mathf.Min(buttonCountScenarios, definition.scenarios.Count); i++)
		{
			CampaignScenario scenario = definition.scenarios[pos + i];
			if (GUI.Button(new Rect(posX + 340 + (i * 100), posY + 84, 19, 19), new GUIContent(uncheck, Localisation.GetLocalText("remove_scenario")), GeneralUI.instance.emptyStyle))
			{
				// The delete runs later, in the dialog callback, on the captured scenario. The
				// scenario is also removed from every branch that lists it, and if it was selected
				// the first remaining scenario is selected instead.
				GeneralUI.popupDialog.Show("remove_scenario", "remove_scenario_text", string.Empty, () => 
				{
					definition.scenarios.Remove(scenario);
					foreach (CampaignBranch branch in definition.branches)
					{
						if (branch.scenarios != null && branch.scenarios.Contains(scenario))
						{
							branch.scenarios.Remove(scenario);
						}
					}
					if (selectedScenario == scenario && definition.scenarios.Count > 0)
					{
						SetSelectedScenario(definition.scenarios[0]);
					}
				});
			}
			// Unselected scenarios select on click. The selected one switches to layout on a
			// double-click.
			if (selectedScenario != scenario)
			{
				if (GUI.Button(new Rect(posX + 270 + (i * 100), posY + 74, 100, 64), new GUIContent(scenario.name, Localisation.GetLocalText("tooltip_doubleclick_for_layout")), GeneralUI.instance.panelButton))
				{
					SetSelectedScenario(scenario);
				}
			}
			else
			{
				if (GUI.Button(new Rect(posX + 270 + (i * 100), posY + 74, 100, 64), new GUIContent(scenario.name, Localisation.GetLocalText("tooltip_doubleclick_for_layout")), GeneralUI.instance.panelButtonActive))
				{
					if (GeneralUI.doubleClick)
					{
						// Assigned directly rather than through SetMode. Scenarios and layout
						// share a folder, so the layers are already right.
						mode = modes.layout;
					}
				}
			}
		}

		GUI.Label(new Rect(posX + 270, posY + 20, 200, 20), textName, textStyle);
		selectedScenario.name = GUI.TextField(new Rect(posX + 370, posY + 20, 150, 20), selectedScenario.name, GeneralUI.instance.editStyle);
		GUI.Label(new Rect(posX + 520, posY + 20, 200, 20), textScenario, textStyle);
		selectedScenario.fileName = GUI.TextField(new Rect(posX + 620, posY + 20, 150, 20), selectedScenario.fileName, GeneralUI.instance.editStyle);
		GUI.Label(new Rect(posX + 770, posY + 20, 200, 20), textCoreValue, textStyle);
		// The core value is written back through the callback when the edit box changes it.
		EditBox.EditIntButton(new Rect(posX + 870, posY + 20, 50, 20), selectedScenario.coreValue, delegate (int i) { selectedScenario.coreValue = i; }, tooltipCoreValue);

		if (campaign.GetPlayerCore() != null)
		{
			GUI.Button(new Rect(posX + 930, posY + 22, 16, 16), tooltipSpecIncome, GeneralUI.instance.emptyStyle);
			for (int index = 0; index < campaign.GetPlayerCore().factions.Count; index++)
			{
				Faction faction = campaign.GetPlayerCore().factions[index];
                int awardValue = 0;
                // The award map is created lazily and may be null. A faction with no entry shows
                // 0.
                if (selectedScenario.specPointsAward != null && selectedScenario.specPointsAward.ContainsKey(faction))
                {
                    awardValue = selectedScenario.specPointsAward[faction];
                }
				EditBox.EditIntButton(new Rect(posX + 950 + (index * 55), posY + 20, 20, 20), awardValue, delegate(int i) 
                { 
                    // Entering 0 deletes the faction's entry and sets the map back to null once it
                    // is empty. Any other value creates the map if needed and then adds or
                    // overwrites the entry. For example, setting 5 and then 0 on the only faction
                    // leaves specPointsAward null again.
                    if (i == 0)
                    {
                        if (selectedScenario.specPointsAward != null)
                        {
                            if (selectedScenario.specPointsAward.ContainsKey(faction))
                            {
                                selectedScenario.specPointsAward.Remove(faction);
                            }
                            if (selectedScenario.specPointsAward.Count == 0)
                            {
                                selectedScenario.specPointsAward = null;
                            }
                        }
                    }
                    else
                    {
                        if (selectedScenario.specPointsAward == null)
                        {
                            selectedScenario.specPointsAward = new Dictionary<Faction, int>();
                        }
                        if (!selectedScenario.specPointsAward.ContainsKey(faction))
                        {
                            selectedScenario.specPointsAward.Add(faction, i);
                        }
                        else
                        {
                            selectedScenario.specPointsAward[faction] = i;
                        }
                    }
                });
				GUI.DrawTexture(new Rect(posX + 972 + (index * 55), posY + 22, 23, 16), faction.factionType.flag24);
			}
        }
	}

	void DisplayLayout()
	{
		GUI.Label(new Rect(0, 10, Screen.width, 20), textControlsInfo[0], infoTextStyle);
		GUI.Label(new Rect(0, 30, Screen.width, 20), textControlsInfo[1], infoTextStyle);
		if (selectedScenario != null && GUI.Button(new Rect(posX + 150, posY + (74), 100, 64), selectedScenario.name, GeneralUI.instance.panelButton))
		{
			mode = modes.scenarios;
		}
		// Tool buttons are capped at maxButtons so they fit the screen width.
		for (int i = 0; i < Mathf.Min(layoutTools.Length, maxButtons); i++)
		{
			if (selectedLayoutTool != i)
			{
				if (GUI.Button(new Rect(posX + 270 + (i * 100), posY + 74, 100, 64), layoutTools[i], GeneralUI.instance.panelButton))
				{
					selectedLayoutTool = i;
					// Choosing the core tool selects the first core if none is chosen yet, so a
					// placement click has a core to use.
					if (selectedLayoutTool == 1 && selectedCore == null && campaign.cores.Count > 0)
					{
						selectedCore = campaign.cores[0];
					}
				}
			}
			else
			{
				GUI.Button(new Rect(posX + 270 + (i * 100), posY + 74, 100, 64), layoutTools[i], GeneralUI.instance.panelButtonActive);
			}
		}

		if (selectedLayoutTool == 0)
		{

		}
		else if (selectedLayoutTool == 1)
		{
			for (int i = 0; i < campaign.cores.Count; i++)
			{
				// Unselected choices are drawn dimmed with the semi-transparent grey, and
				// GUI.color is reset after each one.
				if (selectedCore != campaign.cores[i])
				{
					GUI.color = unselected;
				}
				if (GUI.Button(new Rect(posX + 270 + (i * 40), posY + 20, 32, 32), campaign.cores[i].icon, GeneralUI.instance.emptyStyle))
				{
					selectedCore = campaign.cores[i];
				}
				GUI.color = Color.white;
			}
		}
		else if (selectedLayoutTool == 2)
		{
			for (int i = 0; i < campaign.factions.Count; i++)
			{
				if (selectedFaction != campaign.factions[i])
				{
					GUI.color = unselected;
				}
				if (GUI.Button(new Rect(posX + 270 + (i * 40), posY + 20, 32, 24), campaign.factions[i].factionType.flag32, GeneralUI.instance.emptyStyle))
				{
					selectedFaction = campaign.factions[i];
				}
				GUI.color = Color.white;
			}
		}
		else if (selectedLayoutTool == 3)
		{
			for (int i = 0; i < campaign.alliances.Count; i++)
			{
				// contentColor tints the shared colour box texture with each alliance's colour.
				GUI.contentColor = campaign.alliances[i].color;
				if (selectedAlliance == campaign.alliances[i])
				{
					GUI.Button(new Rect(posX + 270 + (i * 40), posY + 20, 40, 30), colourBox, GeneralUI.instance.panelButtonActive);
				}
				else if (GUI.Button(new Rect(posX + 270 + (i * 40), posY + 20, 40, 30), colourBox, GeneralUI.instance.panelButton))
				{
					selectedAlliance = campaign.alliances[i];
				}
				GUI.color = Color.white;
			}
		}
	}

	void DisplayMap()
	{
		// Only the info and text tools have buttons, but pos still reserves room for every entry
		// in mapTools: 150 + 4*64 = 406 pixels from posX.
		if (GUI.Button(new Rect(posX + 150, posY + (74), 64, 64), mapTools[0], GeneralUI.instance.panelButton))
		{
			selectedMapTool = 0;
		}
		if (GUI.Button(new Rect(posX + 150 + 64, posY + (74), 64, 64), mapTools[3], GeneralUI.instance.panelButton))
		{
			selectedMapTool = 3;
		}
		int pos = posX + 150 + (mapTools.Length * 64);

		if (selectedMapTool == 0)
		{
			title = GUI.TextField(new Rect(pos, posY + 20, 200, 30), title, GeneralUI.instance.editStyle);
			// The description box is at most 700 pixels wide and leaves 128 pixels at the right
			// edge for the fixed buttons.
			descr = GUI.TextArea(new Rect(pos, posY + 74, Mathf.Min(Screen.width - pos - 128, 700), 64), descr, GeneralUI.instance.editLargeStyle);
		}
		else if (selectedMapTool == 3)
		{
			GUI.Label(new Rect(0, 10, Screen.width, 20), textControlsInfo[0], infoTextStyle);
			GUI.Label(new Rect(0, 30, Screen.width, 20), textControlsInfo[1], infoTextStyle);
			GUI.Label(new Rect(0, 50, Screen.width, 20), textControlsInfo[2], infoTextStyle);
			GUI.Label(new Rect(pos, posY + 20, 200, 20), Localisation.GetLocalText("font_size"), textStyle);
			// Font size is clamped to 10..100. For example, entering 4 gives 10 and entering 250
			// gives 100.
			EditBox.EditIntButton(new Rect(pos + 100, posY + 20, 50, 20), fontSize, delegate (int i) { fontSize = Mathf.Min(Mathf.Max(10, i), 100); });
			GUI.Label(new Rect(pos, posY + 74, 200, 20), Localisation.GetLocalText("text"), textStyle);
			mapText = GUI.TextArea(new Rect(pos + 100, posY + 75, 150, 64), mapText, GeneralUI.instance.editLargeStyle);
		}
	}

	void DisplayScenery()
    {
		GUI.Label(new Rect(0, 10, Screen.width, 20), textControlsInfo[0], infoTextStyle);
		GUI.Label(new Rect(0, 30, Screen.width, 20), textControlsInfo[1], infoTextStyle);
		GUI.Label(new Rect(0, 50, Screen.width, 20), textControlsInfo[2], infoTextStyle);

		// Decorations are listed in dictionary enumeration order, starting from the floored scroll
		// position.
		scrollPosScenery = GeneralUI.scrollBarDefault.Horizontal(posX + 150, posY + 38, buttonCountScenery * 100, -64, 0F, App.campaignController.decorations.Count, scrollPosScenery, Mathf.Min(App.campaignController.decorations.Count, buttonCountScenery));
		int pos = 0;
		foreach (var pair in App.campaignController.decorations)
		{
			// Entries before the scroll start are skipped. Each visible one is placed by its
			// offset from the start. For example, scroll 2.4 with 9 slots shows entries 2 to 10 in
			// slots 0 to 8, and the loop breaks once pos reaches 11.
			if (pos >= (int)scrollPosScenery)
			{
				if (selectedDecorationType != pair.Value)
				{
					if (GUI.Button(new Rect(posX + 150 + ((pos - (int)scrollPosScenery) * 100), posY + 74, 100, 64), pair.Key, GeneralUI.instance.panelButton))
					{
						selectedDecorationType = pair.Value;
					}
				}
				else
				{
					GUI.Button(new Rect(posX + 150 + ((pos - (int)scrollPosScenery) * 100), posY + 74, 100, 64), pair.Key, GeneralUI.instance.panelButtonActive);
				}
			}
			pos++;
			if (pos - (int)scrollPosScenery >= buttonCountScenery)
			{
				break;
			}
		}
	}

	void SetSelectedScenario(CampaignScenario scenario)
	{
		selectedScenario = scenario;
		// Rebuilds the map visuals for the newly chosen scenario and drops any selected map
		// object.
		App.campaignController.BuildScenarioVisuals(scenario, true);
		selectedMapObject = null;
	}

	public void OnFactionRemoved(Faction faction)
	{
		// A removed faction is forwarded to the alliances and units settings panels so they can
		// update their data.
		settingsPanel.alliancesPanel.OnFactionRemoved(faction);
		settingsPanel.unitsPanel.OnFactionRemoved(faction);
	}
}
