/*
 * Runs an immediate-mode GUI panel for buying new units, or for upgrading one unit, for the player
 * alliance's factions. Init places the panel, builds per-faction lists of available unit classes
 * and types through GetAvailableUnits, and loads the class icons. GetValidFactions must fill the
 * faction tabs before Show, because Show picks the faction and class from them. GetVisibleUnits
 * turns the current selection into unit boxes and then calls GetVisibleTransports to build the
 * transport row. SelectUnitType and CheckPurchaseButtonState keep selectedCost, selectedSupply and
 * purchaseButtonState in step. OnGUI draws everything from that shared state on each pass and
 * routes clicks back into these methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProductionPanelSmall : MonoBehaviour
{
	/// <summary>
	/// Mirrors the GameObject's active state. Update and OnGUI do nothing while it is false, and
	/// Show and Hide set both together.
	/// </summary>
	public bool visible;
	public Texture2D background;
	public Texture2D button_class;
	public Texture2D faction_tab_first;
	public Texture2D faction_tab_selected;
	public Texture2D faction_tab_unselected;
	/// <summary>
	/// Init sets Repeat wrap mode on this texture so that OnGUI can tile it across the box grid
	/// using texture coordinates larger than 1.
	/// </summary>
	public Texture2D unitbox;
	public Texture2D unitboxHigh;
	public Texture2D noTransport;
	
	/// <summary>
	/// Indexed by unit class id, not by list position. Init resizes it to the largest id plus one,
	/// and any class without its own icon file gets the infantry icon.
	/// </summary>
	public Texture2D[] classIcons;

	/// <summary>
	/// Keys are the player alliance factions that can purchase. Each value holds every type the
	/// faction may buy in this scenario, including types of classes marked noPurchase.
	/// </summary>
	private Dictionary<Faction, List<UnitType>> availableUnitTypes;
	/// <summary>
	/// Holds only classes that are not noPurchase and have at least one available type, in
	/// App.unitClasses order. OnGUI draws one class button per entry.
	/// </summary>
	private Dictionary<Faction, List<UnitClass>> availableClasses;
	private byte[] availableFactionsLinks;
	
	public GUIStyle classTitle;
	public GUIStyle classSelected;
	public GUIStyle classButton;
	public GUIStyle subTitle;
	public GUIStyle unitButtonStyle;
	public GUIStyle unitNameStyle;
	/// <summary>
	/// Boxes fill rows from left to right. Box ii goes to column ii % 3 and row ii / 3, so box 4
	/// lands in row 1, column 1.
	/// </summary>
	private int unitButtonsPerRow = 3;

	/// <summary>
	/// Top-left corner of the background texture. Every control in OnGUI is placed at fixed pixel
	/// offsets from these two values.
	/// </summary>
	private int posX;
	private int posY;

	/// <summary>
	/// Holds one of the codes 0–8 listed in CheckPurchaseButtonState. OnGUI uses it to choose which
	/// bottom buttons to draw and whether they act.
	/// </summary>
	private int purchaseButtonState = 0;

	private Faction selectedFaction;
	private UnitClass selectedClass;
	private int selectedCore = 0;
	private UnitType selectedUnitType;
	private UnitType selectedTransportType;
	/// <summary>
	/// Cost and command of the selected non-transport type. While upgrading, both are the
	/// difference from the unit's current type. GetVisibleTransports adds them to each transport's
	/// own values to show totals.
	/// </summary>
	private int selectedCost;
	private int selectedSupply;

	/// <summary>
	/// A non-null value puts the panel in upgrade mode. Faction tabs and class buttons then ignore
	/// clicks, and the bottom button upgrades this unit instead of purchasing.
	/// </summary>
	private Unit upgradingUnit;
	/// <summary>
	/// The type the unit has before upgrading. In upgrade mode, costs and command are measured
	/// against it.
	/// </summary>
	private UnitType upgradingUnitType;

	/// <summary>
	/// Compared on each OnGUI pass with prevHoveredUnitType, so the game UI is told about hovering
	/// only when the hovered box changes.
	/// </summary>
	private UnitType hoveredUnitType;
	private UnitType prevHoveredUnitType;

	private float classButtonSpacing;
	/// <summary>
	/// Counts rows, not boxes. The first box drawn is at index (int)scrollPos * 3.
	/// </summary>
	private float scrollPos;
	private float scrollPosTransport;

	private List<PurchaseUnitBox> unitBoxes = new List<PurchaseUnitBox> ();
	private List<PurchaseUnitBox> transportBoxes = new List<PurchaseUnitBox> ();

	private GameUISmall uiTemplate;

	/// <summary>
	/// The purchasing factions shown as tabs, filled by GetValidFactions. Show and
	/// SelectNextFaction fall back to its first entry, so it must be filled before Show.
	/// </summary>
	private List<Faction> factions = new List<Faction> ();

	private void Awake ()
	{
		// Reads GeneralUI.gameUI in Awake, so that object must already exist when this component
		// wakes.
		uiTemplate = (GameUISmall)GeneralUI.gameUI.UItemplate;
	}

	public void Init ()
	{
		// Centres the panel horizontally but keeps at least 230 px free on the left. With a 1024
		// px screen and a 760 px background, the centred offset is 132, so posX becomes 132 + 98 =
		// 230.
		if ((Screen.width - background.width) / 2 < 230) {
			posX = (Screen.width - background.width) / 2 + (230 - (Screen.width - background.width) / 2);
		} else {
			posX = (Screen.width - background.width) / 2;
		}

		// Centres the panel vertically within the screen height minus GeneralUI.gameUI.mainHeight.
		posY = (Screen.height - background.height - GeneralUI.gameUI.mainHeight) / 2;

		GetAvailableUnits ();

		GeneralUI.gameUI.UItemplate.productionFaction = null;

		// Default class before the first Show. Show may replace it with the first class whose
		// category still has command.
		selectedClass = App.GetClassById (0);

		// Finds the largest class id so that classIcons can be indexed directly by id.
		int maxId = 0;
		foreach (UnitClass uclass in App.unitClasses) {
			if (uclass.id > maxId)
				maxId = uclass.id;
		}
			
		classIcons = new Texture2D[maxId + 1];
		foreach (UnitClass uclass in App.unitClasses) {
			classIcons [uclass.id] = LoadAsset.LoadContentTexture ("Graphics/UI/ClassIcons/Small/" + uclass.name + ".png", false, false);
			if (classIcons [uclass.id] == null)
				classIcons [uclass.id] = LoadAsset.LoadContentTexture ("Graphics/UI/ClassIcons/Small/infantry.png", false, false);
		}

		// Counts purchasable classes across all classes, not per faction, so the button spacing is
		// the same on every faction tab.
		int count = 0;
		foreach (UnitClass uclass in App.unitClasses) {
			if (!uclass.noPurchase)
				count++;
		}

		// Spreads the class buttons so that the first starts at 0 and the last ends at 458 px.
		// With 5 classes the spacing is 33 + (458 - 165) / 4 = 106.25, so the last button starts
		// at 425 and ends at 458.
		classButtonSpacing = 33f + (458f - 33f * count) / (count - 1);

		unitbox.wrapMode = TextureWrapMode.Repeat;

		// The panel starts hidden until Show activates it.
		gameObject.SetActive (false);
	}

	public void Show ()
	{
		// Opens in purchase mode, with no unit being upgraded.
		Show (null);
	}

	public void Show (Unit upgrading)
	{
		GeneralUI.gameUI.HideMainPanels ();

		visible = true;
		gameObject.SetActive (visible);

		// Assigning here also clears any upgrade mode left from a previous Show.
		upgradingUnit = upgrading;

		// Upgrade mode locks the faction and class to the unit's own. The class taken is the
		// unit's non-transport class.
		if (upgradingUnit != null) {
			selectedFaction = upgradingUnit.faction;
			selectedClass = upgradingUnit.GetNonTransportClass (App.game.actualGameState);

			upgradingUnitType = upgradingUnit.state.originalType;
		} else if (selectedFaction == null) {
			// On the first opening in purchase mode, the map selection is cleared and the first
			// tab is chosen. Later openings keep the last faction and class.
			CursorActions.DeselectUnit ();
			CursorActions.DeselectHex ();

			selectedFaction = factions [0];

			// If the current class's category has no command left, switches to the first
			// purchasable class of that faction whose category still has command. If no class
			// qualifies, the class stays as it is.
			if (selectedFaction.state.command [selectedClass.category.id] <= 0) {
				foreach (UnitClass uclass in availableClasses[factions[0]]) {
					if (uclass.category != null && !uclass.noPurchase && selectedFaction.state.command [uclass.category.id] > 0) {
						selectedClass = uclass;
						break;
					}
				}
			}
		}

		GeneralUI.gameUI.UItemplate.productionFaction = selectedFaction;

		// Remembers whether the queue was already open, so that closing the panel hides the queue
		// only when this panel opened it.
		if (uiTemplate.unitQueue.visible)
			GeneralUI.gameUI.UItemplate.wasQueueOpen = true;
		else
			GeneralUI.gameUI.UItemplate.wasQueueOpen = false;

		// Must run before CheckPurchaseButtonState. It builds the boxes and, in upgrade mode, sets
		// selectedUnitType to the unit's current type.
		GetVisibleUnits ();

		CheckPurchaseButtonState ();

		uiTemplate.unitQueue.Show (2, App.game.scenario.playerAlliance);

		if (Tutorial.AdviceValid ("production_panel", 0))
			GeneralUI.instance.tutorialPopup.Show ("production_panel", 0);
	}

	public void Hide ()
	{
		visible = false;
		gameObject.SetActive (visible);

		// With no unit selected on the map, OnUnitDeselect is called to reset the game UI's unit
		// selection.
		if (GeneralUI.gameUI.selectedUnit == null)
			GeneralUI.gameUI.OnUnitDeselect ();

		// Cleared so that the next Show starts with no type selected, unless it is an upgrade.
		selectedUnitType = null;
	}

	public void Toggle ()
	{
		if (visible) {
			// When closing by toggle, the queue is hidden only if Show found it closed.
			if (!GeneralUI.gameUI.UItemplate.wasQueueOpen)
				uiTemplate.unitQueue.Hide ();	
			Hide ();
		} else {
			Show ();
		}
	}

	private void Update()
	{
		if (visible) {
			// Set every frame while the panel is open, keeping map cursor and camera input off
			// behind it. This class only ever switches them off.
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
		}
	}
	
	void OnGUI ()
	{
		if (visible) {
			// A lower depth draws over GUI from scripts that have a higher depth.
			GUI.depth = -5;
			GUI.DrawTexture (new Rect (posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, true, 0);

			// In editor, switch faction by pressing Shift+Tab
			// In game, switch faction by pressing Ctrl+Tab
			if (Application.isEditor) {
				if (Event.current.type == EventType.KeyDown && Event.current.shift && Event.current.keyCode == (KeyCode.Tab)) {
					SelectNextFaction ();
				}
			} else {
				if (Event.current.type == EventType.KeyDown && Event.current.control && Event.current.keyCode == (KeyCode.Tab)) {
					SelectNextFaction ();
				}
			}

			int i = 0;

			// The faction tabs
			if (factions.Count > 1) {
				foreach (Faction faction in factions) {
					// When the first tab is selected, no tab texture is drawn over it. Each later
					// tab is placed 55 px further right.
					if (selectedFaction.id == faction.id) {
						if (i != 0)
							GUI.DrawTexture (new Rect (posX + 16 + i * 55, posY + 20, 52, 52), faction_tab_selected, ScaleMode.ScaleAndCrop, false);
					} else {
						if (i == 0) {
							GUI.DrawTexture (new Rect (posX + 16 + i * 55, posY + 20, 52, 52), faction_tab_first, ScaleMode.ScaleAndCrop, false);
						} else {
							GUI.DrawTexture (new Rect (posX + 16 + i * 55, posY + 20, 52, 52), faction_tab_unselected, ScaleMode.ScaleAndCrop, false);
						}
					}

					// Each flag button carries a tooltip key, which is passed on by Tooltip.Set at
					// the end of OnGUI. In upgrade mode clicks are ignored, so the faction stays
					// locked.
					if (GUI.Button (new Rect (posX + 26 + i * 55, posY + 30, 32, 23), new GUIContent (faction.factionType.flag32, "faction_" + faction.factionType.name), GeneralUI.instance.emptyStyle)) {
						if (upgradingUnit == null)
							SelectFaction (faction);
					}
					i++;
				}
			} else {
				// With a single faction, the flag is drawn as a button only for its tooltip, and
				// its click result is unused.
				GUI.Button (new Rect (posX + 26, posY + 30, 32, 23), new GUIContent (selectedFaction.factionType.flag32, "faction_" + selectedFaction.factionType.name), GeneralUI.instance.emptyStyle);
			}

			// Available unit classes for the selected faction
			i = 0;
			// Row i sits i * classButtonSpacing pixels below the first row.
			foreach (UnitClass uclass in availableClasses[selectedFaction]) {
				// Clicking a class drops the transport choice and rebuilds the boxes.
				// GetVisibleUnits also rebuilds the transport row.
				if (GUI.Button (new Rect (posX + 35, posY + 73 + i * classButtonSpacing, 29, 30), classIcons [uclass.id], classButton)) {
					if (upgradingUnit == null) {
						selectedClass = uclass;
						selectedTransportType = null;
						GetVisibleUnits ();
					}
				}
				// The selected class's name is drawn as a label, so clicking it again does
				// nothing.
				if (selectedClass.id == uclass.id) {
					GUI.Label (new Rect (posX + 35, posY + 73 + i * classButtonSpacing, 180, 30), Localisation.GetLocalText ("unitclass_" + uclass.name).ToUpper (), classSelected);
				} else {
					if (GUI.Button (new Rect (posX + 35, posY + 73 + i * classButtonSpacing, 180, 30), Localisation.GetLocalText ("unitclass_" + uclass.name).ToUpper (), classTitle)) {
						if (upgradingUnit == null) {
							selectedClass = uclass;
							selectedTransportType = null;
							GetVisibleUnits ();
						}
					}
				}
				i++;
			}

			int boxes = 0;
			// Draw the transport unit box bar if the class is transportable and pushes up the unit boxes
			if (selectedClass.transportable) {
				GUI.Label (new Rect (posX + 215, posY + 395, 534, 24), Localisation.GetLocalText ("transportation").ToUpper (), subTitle);
				// Each tile of unitbox covers 178 x 116 px (534 / 3 columns, 232 / 2 rows),
				// matching the box grid. Transportable classes get 2 rows (6 boxes) plus a
				// transport row, and other classes get 4 rows (12 boxes).
				GUI.DrawTextureWithTexCoords (new Rect (posX + 215, posY + 64, 534, 232), unitbox, new Rect (0, 0, 3, 2));
				GUI.DrawTextureWithTexCoords (new Rect (posX + 215, posY + 412, 534, 116), unitbox, new Rect (0, 0, 3, 1));
				boxes = 6;
			} else {
				GUI.DrawTextureWithTexCoords (new Rect (posX + 215, posY + 64, 534, 464), unitbox, new Rect (0, 0, 3, 4));
				boxes = 12;
			}

			// Keeps the previous pass's hover for comparison. Both loops below rebuild
			// hoveredUnitType from scratch.
			prevHoveredUnitType = hoveredUnitType;
			hoveredUnitType = null;

			// Draw unit type boxes
			for (int ii = 0; ii < Mathf.Min (boxes, unitBoxes.Count - (int)scrollPos *3); ii++) {
				// Draws only the visible window. With 14 boxes and scrollPos 1, drawing starts at
				// index 3 and covers min(12, 14 - 3) = 11 boxes.
				int index = ii + (int)scrollPos * 3;

				int x = posX + 220 + (ii % unitButtonsPerRow) * 178;
				int y = posY + 69 + (ii / unitButtonsPerRow) * 116;
				PurchaseUnitBox box = unitBoxes [index];
				UnitType unitType = box.unitType;

				if (selectedUnitType != null) {
					if (selectedUnitType.id == unitType.id) {
						GUI.DrawTexture (new Rect (x, y, 168, 106), unitboxHigh, ScaleMode.ScaleToFit, false);
					}
				}

				GUI.DrawTexture (new Rect (x, y, 168, 106), box.icon, ScaleMode.ScaleToFit, true);

				GUI.Label (new Rect (x, y + 80, 167, 31), box.name, unitNameStyle);

				GUI.DrawTexture (new Rect (x + 3, y + 3, 16, 16), GeneralUI.fundsIcon, ScaleMode.ScaleAndCrop, true);
				GUI.contentColor = box.rpColor;
				GUI.Label (new Rect (x + 23, y + 1, 30, 20), box.rp);
				GUI.contentColor = Color.white;

				GUI.DrawTexture (new Rect (x + 136, y + 3, 16, 16), GeneralUI.commandPointIcons [unitType.category.id], ScaleMode.ScaleAndCrop, true);
				GUI.contentColor = box.cpColor;
				GUI.Label (new Rect (x + 156, y + 1, 30, 20), box.cp);
				GUI.contentColor = Color.white;

				if (box.discount) {
					GUI.Button (new Rect (x + 30, y + 4, 50, 25), new GUIContent (GeneralUI.emptyString, "tooltip_upgrade_discount"), GeneralUI.instance.emptyStyle);
				}

				// The hit test compares GeneralUI.mouseX and mouseY with the 168 x 106 box using
				// strict bounds, so the edges do not count.
				if (GeneralUI.mouseX > x && GeneralUI.mouseX < x + 168
				    && GeneralUI.mouseY > y && GeneralUI.mouseY < y + 106) {

					hoveredUnitType = unitType;

					// Note: Hover is handled later in the code, since we need to know if there was a transport
					// unit hovered.
					if (Event.current.button == 0 && Event.current.type == EventType.MouseDown) {
						// A left-button press selects on MouseDown, not on release.
						SelectUnitType (unitType);
						SoundPlayer.Play (SoundPlayer.enums.uiSelect);
					}
				}
			}
						
			// Draw transports
			for (int ii = 0; ii < Mathf.Min (3, transportBoxes.Count - (int)scrollPosTransport * 3); ii++) {
				// Draws one transport row of up to 3 boxes, scrolled by scrollPosTransport.
				int index = ii + (int)scrollPosTransport * 3;

				int x = posX + 220 + (ii % unitButtonsPerRow) * 178;
				int y = posY + 417 + (ii / unitButtonsPerRow) * 116;
				PurchaseUnitBox box = transportBoxes [index];
				UnitType unitType = transportBoxes [index].unitType;

				// Compared by reference. The no-transport box has a null unitType, so it is
				// highlighted when no transport is chosen.
				if (selectedTransportType == unitType) {
					GUI.DrawTexture (new Rect (x, y, 169, 106), unitboxHigh, ScaleMode.ScaleToFit, false);
				}

				// Clicking the no-transport box sets the choice to null, meaning no transport. The
				// button state is rechecked because the transport changes both cost and command.
				if (GUI.Button (new Rect (x, y, 168, 106), box.icon, unitButtonStyle)) {
					selectedTransportType = unitType;
					CheckPurchaseButtonState ();
					SoundPlayer.Play (SoundPlayer.enums.uiSelect);
				}

				GUI.Label (new Rect (x, y + 80, 167, 31), box.name, unitNameStyle);

				GUI.DrawTexture (new Rect (x + 3, y + 3, 16, 16), GeneralUI.fundsIcon, ScaleMode.ScaleAndCrop, true);
				GUI.contentColor = box.rpColor;
				GUI.Label (new Rect (x + 23, y + 1, 30, 20), box.rp);
				GUI.contentColor = Color.white;

				// Transport boxes always use the command icon at index 0, whatever the transport's
				// category.
				GUI.DrawTexture (new Rect (x + 136, y + 3, 16, 16), GeneralUI.commandPointIcons [0], ScaleMode.ScaleAndCrop, true);
				GUI.contentColor = box.cpColor;
				GUI.Label (new Rect (x + 156, y + 1, 30, 20), box.cp);
				GUI.contentColor = Color.white;

				if (GeneralUI.mouseX > x && GeneralUI.mouseX < x + 168
				    && GeneralUI.mouseY > y && GeneralUI.mouseY < y + 106) {

					hoveredUnitType = unitType;

					// If a transport was selected earlier and hover state changes, show the previously selected transport
					if (selectedTransportType != null && prevHoveredUnitType != hoveredUnitType) {
						SelectUnitType (selectedTransportType);
					}
				}
			}

			// When the hover changes, the template is told the new hovered type. If the hover
			// moved to empty space or to a non-transport, and the game UI shows no type or a
			// transport, the selected unit type is shown again.
			if (prevHoveredUnitType != hoveredUnitType) {
				GeneralUI.gameUI.UItemplate.OnHoveringChange (hoveredUnitType);
				if (hoveredUnitType == null || !hoveredUnitType.uClass.transport) {
					if (GeneralUI.gameUI.selectedUnitType == null || GeneralUI.gameUI.selectedUnitType.uClass.transport) {
						GeneralUI.gameUI.OnUnitSelect (selectedUnitType);
					} 
				}
			}

			if (selectedClass.transportable) {		
				// Total rows are (Count - 1) / 3 + 1, which rounds up: 7 boxes give 3 rows, of
				// which min(2, 3) are visible at once. The transport bar uses Count / 3 + 1 rows.
				scrollPos = GeneralUI.scrollBarDefault.Vertical (posX + 747, posY + 64, 660, 233, 0, (unitBoxes.Count - 1) / 3 + 1, scrollPos, Mathf.Min (2, (unitBoxes.Count - 1) / 3 + 1));
				scrollPosTransport = GeneralUI.scrollBarDefault.Vertical (posX + 747, posY + 412, 660, 117, 0, (transportBoxes.Count) / 3 + 1, scrollPosTransport, Mathf.Min (1, (transportBoxes.Count) / 3 + 1));
			} else {
				scrollPos = GeneralUI.scrollBarDefault.Vertical (posX + 747, posY + 64, 660, 465, 0, (unitBoxes.Count - 1) / 3 + 1, scrollPos, Mathf.Min (4, (unitBoxes.Count - 1) / 3 + 1));
			}

			// Check button state
			if (selectedUnitType != null) {
				// In state 1, both purchase and purchase-and-deploy act.
				if (purchaseButtonState == 1) {
					// Purchase
					if (GUI.Button (new Rect (posX + 546, posY + 542, 228, 40), Localisation.GetLocalText ("purchase"), GeneralUI.instance.mainButton)) {
						
						// A dead core unit of the same type can be revived instead of buying a new
						// one. Outside skirmish, the popup's first action revives it and the
						// second buys a new unit.
						Unit deadUnit = CheckDeadUnitOfThisClass (selectedUnitType);
						if (deadUnit != null && App.game.scenario.skirmishMap == null) {
							GeneralUI.popupDialog.Show ("purchase_dead_unit_title", "purchase_dead_unit_text", GeneralUI.emptyString, () => {
								PurchaseDeadUnit (deadUnit);
							}, () => {
								PurchaseNewUnit ();
							});
						} else {
							PurchaseNewUnit ();
						}
					}

					// Purchase & deploy
					if (GUI.Button (new Rect (posX + 283, posY + 542, 228, 40), Localisation.GetLocalText ("purchase_deploy"), GeneralUI.instance.mainButton)) {

						Unit deadUnit = CheckDeadUnitOfThisClass (selectedUnitType);
						if (deadUnit != null && App.game.scenario.skirmishMap == null) {
							GeneralUI.popupDialog.Show ("purchase_dead_unit_title", "purchase_dead_unit_text", GeneralUI.emptyString, () => {
								PurchaseDeadUnit (deadUnit, true);
							}, () => {
								PurchaseNewUnit (true);
							});
						} else {
							PurchaseNewUnit (true);
						}
					}
				} else if (purchaseButtonState == 2) {
					// In state 2 the purchase still works, but command is short, so deploy is
					// drawn red and its click result is ignored.
					GUI.contentColor = GeneralUI.orange;

					// Purchase
					if (GUI.Button (new Rect (posX + 546, posY + 542, 228, 40), new GUIContent (Localisation.GetLocalText ("purchase"), "tooltip_purchase_insufficient_supply"), GeneralUI.instance.mainButton)) {

						Unit deadUnit = CheckDeadUnitOfThisClass (selectedUnitType);
						if (deadUnit != null) {
							GeneralUI.popupDialog.Show ("purchase_dead_unit_title", "purchase_dead_unit_text", GeneralUI.emptyString, () => {
								PurchaseDeadUnit (deadUnit);
							}, () => {
								PurchaseNewUnit ();
							});
						} else {
							PurchaseNewUnit ();
						}
					}

					// Purchase & deploy
					GUI.contentColor = GeneralUI.red;
					GUI.Button (new Rect (posX + 283, posY + 542, 228, 40), new GUIContent (Localisation.GetLocalText ("purchase_deploy"), "tooltip_purchase_insufficient_supply"), GeneralUI.instance.mainButton);
					GUI.contentColor = Color.white;
				} else if (purchaseButtonState == 3) {
					// In state 3 neither button acts. Both are drawn only for their colour and
					// tooltip.
					GUI.contentColor = GeneralUI.red;

					// Purchase
					GUI.Button (new Rect (posX + 546, posY + 542, 228, 40), new GUIContent (Localisation.GetLocalText ("purchase"), "tooltip_purchase_insufficient_resources"), GeneralUI.instance.mainButton);
	
					// Purchase & deploy
					GUI.Button (new Rect (posX + 283, posY + 542, 228, 40), new GUIContent (Localisation.GetLocalText ("purchase_deploy"), "tooltip_purchase_insufficient_resources"), GeneralUI.instance.mainButton);
					
					GUI.contentColor = Color.white;
				} else if (purchaseButtonState == 4) {
					// Upgrade
					if (GUI.Button (new Rect (posX + 546, posY + 542, 228, 40), Localisation.GetLocalText ("upgrade"), GeneralUI.instance.mainButton)) {
						// Applies the current type and transport choice to upgradingUnit.
						Actions.UpgradeUnit (upgradingUnit, selectedUnitType, selectedTransportType);

						uiTemplate.unitQueue.Refresh (App.game.scenario.playerAlliance);

						if (!GeneralUI.gameUI.UItemplate.wasQueueOpen)
							uiTemplate.unitQueue.Hide ();

						Hide ();

						// Runs after Hide, so the unit is selected on the map again after any
						// deselect that Hide triggers.
						CursorActions.SetSelectedUnit (upgradingUnit);

						SoundPlayer.Play (SoundPlayer.enums.upgrade);
					}
				} else if (purchaseButtonState == 5) {
					// States 5, 6 and 8 draw an inactive upgrade button only for its tooltip.
					GUI.contentColor = GeneralUI.red;

					// Upgrade
					GUI.Button (new Rect (posX + 546, posY + 542, 228, 40), new GUIContent (Localisation.GetLocalText ("upgrade"), "tooltip_upgrade_insufficient_supply"), GeneralUI.instance.mainButton);
					GUI.contentColor = Color.white;
				} else if (purchaseButtonState == 6) {
					GUI.contentColor = GeneralUI.red;

					// Upgrade
					GUI.Button (new Rect (posX + 546, posY + 542, 228, 40), new GUIContent (Localisation.GetLocalText ("upgrade"), "tooltip_purchase_insufficient_resources"), GeneralUI.instance.mainButton);
					GUI.contentColor = Color.white;
				} else if (purchaseButtonState == 7) {
					// State 7 warns in orange but still lets the upgrade through, following the
					// same steps as state 4.
					GUI.contentColor = GeneralUI.orange;

					// Upgrade
					if (GUI.Button (new Rect (posX + 546, posY + 542, 228, 40), new GUIContent (Localisation.GetLocalText ("upgrade"), "tooltip_upgrade_warning_supply"), GeneralUI.instance.mainButton)) {
						Actions.UpgradeUnit (upgradingUnit, selectedUnitType, selectedTransportType);

						uiTemplate.unitQueue.Refresh (App.game.scenario.playerAlliance);

						if (!GeneralUI.gameUI.UItemplate.wasQueueOpen)
							uiTemplate.unitQueue.Hide ();

						Hide ();

						CursorActions.SetSelectedUnit (upgradingUnit);
						SoundPlayer.Play (SoundPlayer.enums.upgrade);
					}
					GUI.contentColor = Color.white;
				} else if (purchaseButtonState == 8) {
					GUI.contentColor = GeneralUI.red;

					// Upgrade
					GUI.Button (new Rect (posX + 546, posY + 542, 228, 40), new GUIContent (Localisation.GetLocalText ("upgrade"), "tooltip_purchase_carrier_incompatible"), GeneralUI.instance.mainButton);
					GUI.contentColor = Color.white;
				}
			}

			// Close
			if (GUI.Button (new Rect (posX + 20, posY + 542, 228, 40), Localisation.GetLocalText ("close"), GeneralUI.instance.mainButton)) {
				if (!GeneralUI.gameUI.UItemplate.wasQueueOpen)
					uiTemplate.unitQueue.Hide ();
				Hide ();
				SoundPlayer.Play (SoundPlayer.enums.buttonMain);
			}

			// Passes on whichever tooltip key a hovered control set during this pass.
			Tooltip.Set (GUI.tooltip);
		}
	}

	/// <summary>
	/// Shows the type in the game UI first, then routes it. A transport type only sets
	/// selectedTransportType, without rebuilding boxes or rechecking buttons. Any other type
	/// becomes the main selection. A null type only updates the display.
	/// </summary>
	private void SelectUnitType (UnitType unitType)
	{
		GeneralUI.gameUI.OnUnitSelect (unitType);
		if (unitType != null) {
			if (!unitType.uClass.transport) {
				selectedUnitType = unitType;

				// Upgrading to the unit's own type costs nothing. Any other type costs the upgrade
				// price from GameProduction.
				if (upgradingUnit != null) {
					if (upgradingUnitType.id != unitType.id) {
						selectedCost = GameProduction.GetUpgradeCost (upgradingUnit, unitType, App.game.actualGameState);
					} else {
						selectedCost = 0;
					}
				} else {
					selectedCost = GameProduction.GetUnitTypeCost (unitType, selectedFaction);
				}

				// Command in the type's own category. While upgrading it becomes a difference: 3
				// for the new type minus 2 for the current one gives 1, and a negative result
				// means command is freed.
				selectedSupply = unitType.stats.supply [unitType.category.id];
				if (upgradingUnit != null)
					selectedSupply = selectedSupply - upgradingUnitType.stats.supply [upgradingUnitType.category.id];

				// selectedCost and selectedSupply must be set first, because the transport boxes
				// show totals built on them. GetVisibleTransports also resets and may preselect
				// the transport, so the button state is checked last.
				GetVisibleTransports ();
				CheckPurchaseButtonState ();

			} else {
				selectedTransportType = unitType;
			}
		}
	}

	public void GetAvailableUnits ()
	{
		// Both dictionaries are rebuilt from scratch on each call.
		availableClasses = new Dictionary<Faction, List<UnitClass>> ();
		availableUnitTypes = new Dictionary<Faction, List<UnitType>> ();

		foreach (Faction faction in App.game.scenario.factions) {
			// Only purchasing factions of the player alliance get entries. The loops below add to
			// these lists only for purchasing factions.
			if (faction.alliance == App.game.scenario.playerAlliance && faction.canPurchase) {
				availableUnitTypes.Add (faction, new List<UnitType> ());
				availableClasses.Add (faction, new List<UnitClass> ());
			}
		}

		int maxId = 0;
		foreach (UnitClass uc in App.unitClasses) {
			if (uc.id > maxId) {
				maxId = uc.id;
			}
		}

		// For each faction, one flag per class id, set when the class has a purchasable type.
		Dictionary<Faction, bool[]> classAvailable = new Dictionary<Faction, bool[]> ();
		foreach (Faction faction in App.game.scenario.playerAlliance.factions) {
			classAvailable.Add (faction, new bool[maxId + 1]);
		}

		// Per-category command budget used in skirmish, for the three category ids 0–2.
		int[] availableCommand = new int[3];

		// In skirmish the budget is the first faction's unused command plus the command held by
		// its core units. With 2 left in a category and one core unit using 3 there, types needing
		// up to 5 stay listed. This budget is applied to every faction.
		if (App.game.scenario.skirmishMap != null) {
			for (int ii = 0; ii < 3; ii++) {
				availableCommand [ii] = App.game.scenario.playerAlliance.factions [0].state.command [ii];
			}

			IList<Unit> units = App.game.scenario.playerAlliance.factions [0].state.units;
			for (int ii = 0; ii < units.Count; ii++) {
				Unit unit = App.game.scenario.playerAlliance.factions [0].state.units [ii];
				if (unit.core != -1) {
					availableCommand [unit.state.originalType.category.id] += unit.state.originalType.stats.supply [unit.state.originalType.category.id];
				}
			}
		}


		foreach (UnitType unitType in App.unitTypes) {						
			// Check if the unit category is not disabled
			if (App.game.campaign == null || App.game.campaign.disabledCategories == null || !App.game.campaign.disabledCategories [unitType.category.id]) {		
				foreach (Faction faction in App.game.scenario.playerAlliance.factions) {
					if (faction.canPurchase && GameProduction.IsUnitAvailable (faction, unitType, App.game.actualGameState)) {
						
						// In skirmish, only add unit types whose command cost fits the available command
						if (App.game.scenario.skirmishMap == null || availableCommand [unitType.category.id] >= unitType.stats.supply [unitType.category.id]) {
			
							// noPurchase types still go into the type list, but they do not make
							// their class appear as a button.
							if (!unitType.uClass.noPurchase) {
								classAvailable [faction] [unitType.uClass.id] = true;
							}

							availableUnitTypes [faction].Add (unitType);
						}
					}
				}
			}
		}			

		// Classes are added in App.unitClasses order, which sets the order of the class buttons.
		for (int f = 0; f < App.game.scenario.playerAlliance.factions.Count; f++) {
			for (int c = 0; c < App.unitClasses.Count; c++) {
				if (classAvailable [App.game.scenario.playerAlliance.factions [f]] [App.unitClasses [c].id]) {
					availableClasses [App.game.scenario.playerAlliance.factions [f]].Add (App.unitClasses [c]);
				}
			}
		}
	}

	public void GetVisibleUnits ()
	{
		// Rebuilds the boxes for the selected faction and class, then rebuilds the transport row.
		unitBoxes.Clear ();

		foreach (UnitType unitType in availableUnitTypes[selectedFaction]) {

			if (unitType.uClass == selectedClass) {

				// Add only purchasable units or if upgrading get the currently upgraded unit type
				if (unitType == upgradingUnitType || GameProduction.IsUnitTypePurchasable(unitType)) {

					// The upgrading unit's own type is selected and listed even if it is no longer
					// available. Other unavailable types are skipped.
					if (upgradingUnit != null && upgradingUnit.state.originalType.id == unitType.id) {
						selectedUnitType = unitType;
					} else if (!GameProduction.IsUnitAvailable (selectedFaction, unitType, App.game.actualGameState)) {
						continue;
					}

					PurchaseUnitBox tb = new PurchaseUnitBox ();
					tb.unitType = unitType;
					tb.icon = Memory.LoadUIUnit (unitType);
					tb.name = Localisation.GetLocalText ("unit_" + unitType.id);

					if (upgradingUnit != null) {
						// Upgrading a unit that is not a fresh purchase to another type in the
						// same series marks the box with the discount tooltip and a cyan cost. The
						// red colour below still wins when resources are short.
						if (upgradingUnitType != unitType && 
							GameProduction.IsUnitTypeSeries (upgradingUnitType, unitType.series) && !upgradingUnit.IsFreshPurchase ()) {
							tb.discount = true;
							tb.rpColor = Color.cyan;
						}
					}

					// Stays zero when upgrading to the unit's own type, which is shown as "-".
					int cost = 0;
					if (upgradingUnit != null) {
						if (upgradingUnitType != unitType) {	
							cost = GameProduction.GetUpgradeCost (upgradingUnit, unitType, App.game.actualGameState);
						}
					} else {
						cost = GameProduction.GetUnitTypeCost (unitType, selectedFaction);
					}
						
					if (cost != 0) {
						// A negative cost is a refund, so -40 is shown as "+40" in green.
						if (cost < 0) {
							tb.rp = "+" + Mathf.Abs (cost);
							tb.rpColor = GeneralUI.green;
						} else
							tb.rp = cost.ToString ();
						if (cost > selectedFaction.state.resources) {
							tb.rpColor = GeneralUI.red;
						}
					} else
						tb.rp = "-";

					// Command needed, relative to the current type while upgrading. It turns
					// orange when above the faction's remaining command in that category, and
					// shows as green "+N" when negative: a current type using 4 and a target using
					// 2 give "+2".
					int supply = unitType.stats.supply [unitType.category.id];
					if (upgradingUnit != null) {
						supply -= upgradingUnitType.stats.supply [upgradingUnitType.category.id];
					}

					if (supply > selectedFaction.state.command [unitType.category.id]) {
						tb.cpColor = GeneralUI.orange;
					}

					if (supply < 0) {
						tb.cpColor = GeneralUI.green;
						tb.cp = "+" + Mathf.Abs (supply);
					} else if (supply == 0)
						tb.cp = "-";
					else
						tb.cp = supply.ToString ();

					unitBoxes.Add (tb);

					// Select the default selected unit
					if (selectedUnitType == unitType) {
						// Keeps selectedCost and selectedSupply in step with the type the boxes
						// show as selected, such as the preselected current type when upgrading.
						selectedCost = cost;
						selectedSupply = supply;
					}
				}
			}
		}

		// The transport row depends on selectedUnitType, selectedCost and selectedSupply as set
		// above.
		GetVisibleTransports ();
	}

	public void GetVisibleTransports ()
	{
		// Clears the transport choice. Below, it is chosen again only for an upgrade or when a
		// transport is required.
		transportBoxes.Clear ();
		selectedTransportType = null;

		// If there are transport types, show boxes for them
		if (selectedUnitType != null && selectedUnitType.transportTypes.Count > 0 && selectedUnitType.uClass.id == selectedClass.id) {

			// Only transports that are both purchasable and available get boxes.
			foreach (UnitType transportType in selectedUnitType.transportTypes) {
				if (GameProduction.IsUnitTypePurchasable(transportType) && GameProduction.IsUnitAvailable (selectedFaction, transportType, App.game.actualGameState)) {
					// Add no transport option if not required
					if (transportBoxes.Count == 0 && !selectedUnitType.transportRequired) {
						// The no-transport box goes first, and is added only once a first eligible
						// transport is found, so it does not appear when no transport is eligible.
						CreateNoTransportBox ();
					}

					// Selected transport if unit is being upgraded
					if (upgradingUnit != null && upgradingUnit.state.transportOrganic != null && upgradingUnit.state.transportOrganic.id == transportType.id) {
						// When upgrading, the unit's current organic transport is preselected.
						// Otherwise, when a transport is required, the first eligible one is
						// preselected.
						selectedTransportType = transportType;
					} else if (selectedUnitType.transportRequired && selectedTransportType == null) {
						selectedTransportType = transportType;
					}

					PurchaseUnitBox tb = new PurchaseUnitBox ();
					tb.unitType = transportType;
					tb.icon = Memory.LoadUIUnit (transportType);
					tb.name = Localisation.GetLocalText ("unit_" + transportType.id);

					// Same transport as when upgrading -> Zero cost
					if (upgradingUnit != null && upgradingUnit.state.transportOrganic == transportType) {
						// Keeping the current transport shows no cost.
						tb.rp = "-";
					} else {
						int cost = 0;
						if (upgradingUnit != null) {
							bool isFreshPurchase = upgradingUnit.IsFreshPurchase ();
							cost = GameProduction.GetUnitTypeCost (transportType, selectedFaction, upgradingUnit.state.transportOrganic, isFreshPurchase);
						} else {
							cost = GameProduction.GetUnitTypeCost (transportType, selectedFaction);
						}

						// Shows the total, then the transport's own part in brackets. A unit at
						// 100 with a transport at 30 gives "130 (30)". A unit at -50 with a
						// transport at 20 gives a refund of 30, shown as "+30 (20)" in green.
						if (cost + selectedCost < 0) {
							tb.rpColor = GeneralUI.green;

							if (cost < 0) {
								tb.rp = "+" + Mathf.Abs (cost + selectedCost) + " (+" + Mathf.Abs (cost) + ")";
							} else {
								tb.rp = "+" + Mathf.Abs (cost + selectedCost) + " (" + (cost) + ")";
							}
						} else {
							if (cost < 0) {
								tb.rp = (cost + selectedCost) + " (+" + Mathf.Abs (cost) + ")";
							} else
							tb.rp = (cost + selectedCost) + " (" + (cost) + ")";
						}

						// The total turns red when it exceeds the faction's resources.
						if (cost + selectedCost > selectedFaction.state.resources) {
							tb.rpColor = GeneralUI.red;
						}
					}

					// Command of unit plus transport, minus the current organic transport when
					// upgrading, read in the unit type's category. For example, selectedSupply 1
					// with transport 2 and current transport 2 gives 1.
					int supply = transportType.stats.supply [transportType.category.id] + selectedSupply;
					if (upgradingUnit != null && upgradingUnit.state.transportOrganic != null) {
						supply -= upgradingUnit.state.transportOrganic.stats.supply [upgradingUnitType.category.id];
					}
					if (supply < 0) {
						tb.cpColor = GeneralUI.green;
						tb.cp = "+" + Mathf.Abs (supply);
					} else if (supply == 0) {
							tb.cp = "-";
						} else
							tb.cp = supply.ToString ();

					// Checked after the sign formatting, so orange replaces green here.
					if (supply > selectedFaction.state.command [transportType.category.id]) {
						tb.cpColor = GeneralUI.orange;
					}

					transportBoxes.Add (tb);
				}
			}
		}

	}

	// Create a box with cost 0 and supply 0 for the no transport option
	private void CreateNoTransportBox ()
	{		
		// This box has no unitType, so selecting it in OnGUI sets the transport choice to null.
		PurchaseUnitBox tb = new PurchaseUnitBox ();
		tb.name = Localisation.GetLocalText ("no_transport");
		tb.icon = noTransport;

		// Dropping an existing organic transport frees its command, shown as green "+N" when above
		// zero.
		if (upgradingUnit != null && upgradingUnit.state.transportOrganic != null) {
			if (upgradingUnit.state.transportOrganic.stats.supply [upgradingUnitType.category.id] > 0) {
				tb.cpColor = GeneralUI.green;
				tb.cp = "+" + Mathf.Abs (upgradingUnit.state.transportOrganic.stats.supply [upgradingUnitType.category.id]);
			}

			// For a fresh purchase, the transport's price is refunded. selectedCost 40 with a
			// transport at 60 gives -20, shown as "+20 (-)".
			if (upgradingUnit.IsFreshPurchase ()) {
				int cost = selectedCost - GameProduction.GetUnitTypeCost(upgradingUnit.state.transportOrganic);
				if (cost < 0) {
					tb.rpColor = GeneralUI.green;
					tb.rp = "+" + Mathf.Abs (cost) + " (-)";
				} else {
					tb.rp = cost + " (-)";
				}
			} else {
				tb.rp = selectedCost + " (-)";
			}
		} else {
			// In purchase mode there is no command change, and the total equals selectedCost.
			tb.cp = "-";
			tb.rp = selectedCost + " (-)";
		}

		transportBoxes.Add (tb);			
	}

	// Check the state of the purchase/upgrade/deploy buttons
	private void CheckPurchaseButtonState ()
	{
		// 0 == all buttons hidden
		// 1 == show visible buttons
		// 2 == command not enough -> orange buttons
		// 3 == not enough RP -> red buttons
		// 4 == show visible buttons (upgrading)
		// 5 == command not enough while deployed -> red warning
		// 6 == not enough points -> red disabled buttons
		// 7 == command not enough while undeployed -> orange warning
		// 8 == carrier incompatible -> red disabled button

		purchaseButtonState = 0;

		// With no type selected, state 0 means no bottom buttons are drawn.
		if (selectedUnitType == null)
			return;

		// In purchase mode, affordability is checked first (state 3 if it fails), then command
		// (state 2 if short), otherwise state 1.
		if (upgradingUnit == null) {
			if (GameProduction.CanAffordUnit (selectedFaction, selectedUnitType, selectedTransportType, App.game.actualGameState)) {

				if (GameDeployment.CanDeployUnitCP (selectedFaction, selectedUnitType, selectedTransportType, App.game.actualGameState)) {
					purchaseButtonState = 1;
				} else {
					purchaseButtonState = 2;
				}
			} else {
				purchaseButtonState = 3;
			}
		} else {
			// Nothing was changed during upgrade
			if (selectedUnitType.id == upgradingUnitType.id) {
				// The same type with the same transport, either both none or the same id, leaves
				// state 0, so no upgrade button appears.
				if (selectedTransportType == null && upgradingUnit.state.transportOrganic == null)
					return;
				if (selectedTransportType != null 
					&& upgradingUnit.state.transportOrganic != null 
					&& selectedTransportType.id == upgradingUnit.state.transportOrganic.id)
					return;
			}

			// Unit costs more than current resource balance -> disabled button
			if (selectedUnitType.id != upgradingUnitType.id && 
					GameProduction.GetUnitTypeCost(selectedUnitType, selectedFaction, upgradingUnitType, upgradingUnit.IsFreshPurchase()) > selectedFaction.state.resources) {
				// The cost of changing type is checked against resources with the old type as the
				// base, and a type that is too expensive gives state 6.
				purchaseButtonState = 6;
				return;
			}

			// Unit's transport unit type costs more than current resource balance -> disabled button
			if (selectedTransportType != null) {
				// The transport's cost is checked only when the transport changes.
				if (upgradingUnit.state.transportOrganic == null || selectedTransportType.id != upgradingUnit.state.transportOrganic.id) {
					if (GameProduction.GetUnitTypeCost(selectedTransportType, selectedFaction, upgradingUnit.state.transportOrganic, upgradingUnit.IsFreshPurchase()) > selectedFaction.state.resources) {
						purchaseButtonState = 6;
						return;
					}
				}
			}
			
			// Per-category command change, for the three categories.
			int[] transportSupply = new int[] { 0, 0, 0 };

			// For a deployed or carried unit, command is counted as a difference from what the
			// unit uses now.
			if (upgradingUnit.IsDeployed () || upgradingUnit.state.carriedBy != null) {
				// When carried by a non-hangar carrier, the new type must list the carrier's class
				// or exact type among its carriers, otherwise state 8.
				if (upgradingUnit.state.carriedBy != null && !upgradingUnit.state.carriedBy.state.unitType.hangar) {
					bool validCarrier = false;
					if (selectedUnitType.carrierClasses != null) {
						foreach (UnitClass uc in selectedUnitType.carrierClasses) {
							if (uc.id == upgradingUnit.state.carriedBy.state.unitType.uClass.id) {
								validCarrier = true;
								break;
							}
						}
					}
					if (selectedUnitType.carrierTypes != null) {
						foreach (UnitType ut in selectedUnitType.carrierTypes) {
							if (ut.id == upgradingUnit.state.carriedBy.state.unitType.id) {
								validCarrier = true;
								break;
							}
						}
					}

					if (!validCarrier) {
						purchaseButtonState = 8;
						return;
					}

				}

				// The unit is already deployed, diff to previous type
				for (int ii = 0; ii < 3; ii++) {
					// The unit's whole current command cost is subtracted in every category. A new
					// type using {0,4,0} with a current cost of 3 gives {-3,1,-3}, and a changed
					// transport adds its own supply.
					transportSupply [ii] = selectedUnitType.stats.supply [ii] - upgradingUnit.GetCommandCost (App.game.actualGameState);

					// Check transport cost diff
					if (selectedTransportType != null) {
						if (upgradingUnit.state.transportOrganic == null || selectedTransportType.id != upgradingUnit.state.transportOrganic.id) {
							transportSupply [ii] += selectedTransportType.stats.supply [ii];
						}
					}
				}
			} else {
				// The unit being upgraded is not currently deployed, take the transport options into account
				for (int ii = 0; ii < 3; ii++) {
					// For a unit that is neither deployed nor carried, the full command of the
					// type plus the transport is counted.
					transportSupply [ii] = selectedUnitType.stats.supply [ii];

					if (selectedTransportType != null) {
						transportSupply [ii] += selectedTransportType.stats.supply [ii];
					}
				}
			}

			// The first category whose positive need exceeds remaining command decides the state:
			// 5 if deployed, 7 otherwise, including carried but undeployed units. Only increases
			// are checked, so freed command does not block.
			for (int ii = 0; ii < 3; ii++) {
				if (transportSupply [ii] > 0) {
					if (transportSupply [ii] > selectedFaction.state.command [ii]) {
						if (upgradingUnit.IsDeployed ()) {
							purchaseButtonState = 5;
						} else {
							purchaseButtonState = 7;
						}
						return;
					}
				}
			}

			// All checks passed, so the upgrade button acts.
			purchaseButtonState = 4;
		}
	}

	// Check if there's dead unit that is eligible on revive before purchasing a new one
	private Unit CheckDeadUnitOfThisClass (UnitType unitType)
	{
		// Among dead core units of the selected faction with exactly this type and not noUpgrade,
		// returns the one with the most experience. Ties keep the first found, and the result is
		// null if none match.
		Unit deadUnit = null;

		foreach (Unit unit in App.game.scenario.state.units) {
			if (unit.IsDead () && 
			    unit.faction.id == selectedFaction.id && 
			    unit.state.unitType.uClass.id == unitType.uClass.id && 
			    unit.core != -1 && 
			    unit.state.unitType.category.id == unitType.category.id && 
			    !unit.state.unitType.noUpgrade &&
			    unit.state.unitType == unitType) {

				if (deadUnit == null || deadUnit.state.experience < unit.state.experience) {
					deadUnit = unit;
				}
			}
		}

		return deadUnit;
	}

	private void PurchaseNewUnit ()
	{
		PurchaseNewUnit (false);
	}

	private void PurchaseNewUnit (bool andDeploy)
	{
		if (andDeploy) {
			// The flag is raised before Actions.PurchaseUnit runs, and the panel closes
			// afterwards.
			GeneralUI.gameUI.selectPurchased = true;
		}
		Actions.PurchaseUnit (selectedFaction, selectedUnitType, selectedTransportType, selectedCore);
		// Resources and command change after each purchase, so the buttons are rechecked while the
		// panel stays open for further purchases.
		CheckPurchaseButtonState ();
		if (andDeploy)
			Hide ();
	}

	private void PurchaseDeadUnit (Unit unit)
	{
		PurchaseDeadUnit (unit, false);
	}

	private void PurchaseDeadUnit (Unit unit, bool andDeploy)
	{
		if (andDeploy) {
			GeneralUI.gameUI.selectPurchased = true;
		}
		// Revives with the currently selected type and transport choice.
		Actions.ReviveUnit (unit, selectedUnitType, selectedTransportType);
		CheckPurchaseButtonState ();
		if (andDeploy)
			Hide ();
	}
		
	private void SelectNextFaction ()
	{
		// Cycle between factions
		bool selected = false;
		// Picks the faction after the selected one. If the selected faction is last, not found, or
		// the only one, it wraps to factions[0]: with three tabs and the third selected, the first
		// is chosen.
		if (factions.Count > 1) {
			foreach (Faction faction in factions) {
				if (selectedFaction.id == faction.id) {
					selected = true;
				} else if (selected) {
					SelectFaction (faction);
					return;
				}
			}
		}

		SelectFaction (factions [0]);
	}

	private void SelectFaction (Faction faction)
	{
		selectedFaction = faction;
		GeneralUI.gameUI.UItemplate.productionFaction = faction;

		// Keeps the class if the new faction offers it, otherwise takes that faction's first
		// class. GetVisibleUnits must run before unitBoxes[0] is read, so the faction needs at
		// least one box.
		if (availableClasses [selectedFaction].Contains (selectedClass)) {
			selectedTransportType = null;
			GetVisibleUnits ();
		} else {
			selectedClass = availableClasses [selectedFaction] [0];
			selectedTransportType = null;
			GetVisibleUnits ();
		}
		selectedTransportType = null;
		// Selects the first visible box's type, which also rebuilds transports and rechecks the
		// buttons.
		SelectUnitType (unitBoxes [0].unitType);
	}

	public void GetValidFactions ()
	{
		// The list is cleared and rebuilt on each call.
		factions.Clear ();
		foreach (Faction faction in App.game.scenario.playerAlliance.factions) {
			// A faction is listed only if it can purchase and at least one type of its faction
			// type is purchasable and available now.
			if (faction.canPurchase && FactionHasUnits (faction)) {
				factions.Add (faction);
			}
		}
	}

	private bool FactionHasUnits (Faction faction)
	{
		// Stops at the first matching type.
		foreach (UnitType ut in App.unitTypes) {
			if (ut.factionTypes.Contains (faction.factionType) && 
			    GameProduction.IsUnitTypePurchasable (ut) && 
			    GameProduction.IsUnitAvailable (faction, ut, App.game.actualGameState)) {
				return true;
			}

		}
		return false;
	}
}
