/*
 * Shows a popup of unit types that became purchasable for the player alliance this turn, and lets
 * the player page through them. Check rebuilds the parallel newEquipmentList and unitIcons lists,
 * then either shows the panel or moves on to the announcement check. Show and the arrow buttons
 * both go through SelectUnitType, which refreshes the stats panel, the series flag and the traits
 * for the current slot. While visible, Update switches off cursor and camera input, and OnGUI
 * draws the panel; closing it hides the panel and runs the announcement check.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewEquipmentPanel : MonoBehaviour {
	public bool visible;
	public Texture2D background;
	public Texture2D discountIcon;
	/// <summary>
	/// Top-left corner of the background, computed once in Start.
	/// </summary>
	int posX, posY;

	int selectedSlot;
	/// <summary>
	/// Parallel to unitIcons: index i in both lists refers to the same unit type, and selectedSlot
	/// indexes both.
	/// </summary>
	List<UnitType> newEquipmentList = new List<UnitType>();
	List<Texture2D> unitIcons = new List<Texture2D>();
	public List<Trait> traits = new List<Trait>();
	
	public GUIStyle tabTitle;
	public GUIStyle textStyle;
	public GUIStyle arrowPrev;
	public GUIStyle arrowNext;

	public UnitStatsPanelLarge statspanel;

	bool haveUnitInSeries;

	void Start () {
		posX = (Screen.width - background.width)/2;
		// Centred on the screen minus the main UI bar height; e.g. a 1920-wide screen and 580-wide
		// background give posX 670.
		posY = (Screen.height - background.height - GeneralUI.gameUI.mainHeight) / 2 ;
		// Starts inactive, so Update and OnGUI stay idle until Show reactivates the object.
		gameObject.SetActive(false);
		// Placed relative to posX/posY, so it must run after they are set.
		statspanel.Init(posX + 280, posY + 77, -26, true);

	}

	/// <summary>
	/// Requires at least one entry in newEquipmentList, since slot 0 is selected straight away;
	/// Check only calls it when the list is non-empty.
	/// </summary>
	public void Show () {
		visible = true;
		gameObject.SetActive(visible);
    
		selectedSlot = 0;
		SelectUnitType(newEquipmentList[selectedSlot]);
	}

	public void Hide () {
		visible = false;
		gameObject.SetActive(visible);
	}

	public void Toggle() {
		if (visible) {
			Hide();
		} else {
			Show();
		}
	}

	void Update () {
		if (visible) {
            CursorActions.controlsActive = false;
            App.map.cameraControl.controlsActive = false;
        }
	}

	void OnGUI () {
		if (visible) {
			// A lower depth draws this GUI above GUI drawn with higher depth values.
			GUI.depth = -25;
			GUI.DrawTexture(new Rect(posX, posY, background.width, background.height), background, ScaleMode.ScaleAndCrop, true);

			GUI.Label(new Rect(posX + 139, posY + 23, 301, 40), Localisation.GetLocalText("new_equipment_available"), tabTitle);

			//slot navigation buttons
			if (newEquipmentList.Count > 1) {
				if (selectedSlot > 0) {
					if (GUI.Button(new Rect(posX + 41, posY + 236, 42, 46), GeneralUI.emptyString, arrowPrev)) {
						selectedSlot --;
						SelectUnitType(newEquipmentList[selectedSlot]);
					}
				} else {
				}
				
				if (selectedSlot < newEquipmentList.Count - 1) {
					if (GUI.Button(new Rect(posX + 494, posY + 236, 42, 46), GeneralUI.emptyString, arrowNext)) {
						selectedSlot ++;
						SelectUnitType(newEquipmentList[selectedSlot]);
					}
				} else {
				}
			}
			
			if (haveUnitInSeries) {
				GUI.Button(new Rect(posX + 222, posY + 209, 25, 18), new GUIContent(discountIcon, "tooltip_have_unit_in_series"), GeneralUI.instance.emptyStyle);
			}

			GUI.Label(new Rect(posX + 19, posY + 244, 539, 31), Localisation.GetLocalText("unit_"+newEquipmentList[selectedSlot].id), tabTitle);
			
			GUI.DrawTexture(new Rect(posX + 46, posY + 101, 211, 133), unitIcons[selectedSlot], ScaleMode.ScaleAndCrop, true);
			//traits

			if (traits.Count == 0) {
				GUI.Label(new Rect(posX + 50, posY + 290, 474, 64), Localisation.GetLocalText("unit_no_traits"), GeneralUI.instance.paperTextMiddle);
			} else {
				// Traits fill a grid of 3 columns and 2 rows, and unused cells show "-". For
				// example, i=4 gives column 1 and row 1, an offset of 160 and 25 pixels.
				for (var i = 0; i < 6; i++) {
					if (i < traits.Count) {
						GUI.Button(new Rect(posX + 47 + 160 * (i % 3), posY + 297 + 25 * (i / 3) , 160, 20), new GUIContent(Localisation.GetLocalText("trait_"+traits[i].id+"_title"),"trait_"+traits[i].id+"_descr"), GeneralUI.instance.paperTextMiddle);
					} else {
						GUI.Label(new Rect(posX + 47 + 160 * (i % 3), posY + 297 + 25 * (i / 3) , 160, 20), "-", GeneralUI.instance.paperTextMiddle);
					}
				}
			}



			//purchasing factions
			int c = 0;
			for (var i = 0; i < newEquipmentList[selectedSlot].factionTypes.Count; i++) {
				Faction faction = App.game.scenario.GetFactionByType (newEquipmentList[selectedSlot].factionTypes[i]);
				if ((faction.canPurchase) && (faction.alliance.IsPlayerAlliance ())) {
					GUI.Button(new Rect(posX + 56+ 30*c, posY + 209, 24, 16), new GUIContent(newEquipmentList[selectedSlot].factionTypes[i].flag32,"faction_"+newEquipmentList[selectedSlot].factionTypes[i].name), GeneralUI.instance.emptyStyle);
					c++;
				}

			}


			//stats


			GUI.DrawTexture(new Rect(posX + 56, posY + 86, 16, 16), GeneralUI.fundsIcon, ScaleMode.ScaleAndCrop, true);
			GUI.Label(new Rect(posX + 76, posY + 83, 60, 25),GameProduction.GetUnitTypeCost(newEquipmentList[selectedSlot]).ToString());

            GUI.DrawTexture(new Rect(posX + 216, posY + 86, 16, 16), GeneralUI.commandPointIcons[newEquipmentList[selectedSlot].category.id], ScaleMode.ScaleAndCrop, true);
            // The supply value and the icon above both use the unit category id as their index.
            GUI.Label(new Rect(posX + 238, posY + 83, 60, 25), newEquipmentList[selectedSlot].stats.supply[newEquipmentList[selectedSlot].category.id].ToString());

          
			if (GUI.Button(new Rect(posX + 174,posY + 392,228,40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton)) {
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				Hide();
				GeneralUI.gameUI.announcement.Check();
			}

			// Set after all controls are drawn, so GUI.tooltip holds the key of the control under
			// the mouse.
			Tooltip.Set(GUI.tooltip);
		}
	}

	/// <summary>
	/// Each unit type is added at most once, because the loop breaks after the first faction that
	/// qualifies. Outside a campaign, that faction also needs command points in the unit's
	/// category.
	/// </summary>
	public void Check ()	{
		newEquipmentList.Clear();
		unitIcons.Clear();

		//don't add new weapons if this isn't the first day of the turn.
		if (!GeneralUI.gameUI.deployPhaseJustEnded) {
			foreach (UnitType unitType in App.unitTypes) {
				foreach (Faction faction in App.game.scenario.playerAlliance.factions) {
					if ((faction.canPurchase) && (!unitType.noPurchase) && (unitType.factionTypes.Contains (faction.factionType))) {
						if ((App.game.campaign != null) || (faction.state.command [unitType.category.id] > 0)) {
							if (IsUnitUnlockedThisTurn (unitType, faction)) {
								newEquipmentList.Add (unitType);
								unitIcons.Add (Memory.LoadUIUnit (unitType));
								break;
							}
						}
					}
				}
			}
		}
		if (newEquipmentList.Count > 0) {
			Show();
		} else {
			GeneralUI.gameUI.announcement.Check();
		}

	}

	/// <summary>
	/// Returns true as soon as any unit of any player-alliance faction belongs to the given series;
	/// this drives the discount icon.
	/// </summary>
	public bool CheckUnitsInSeries (UnitType unitType) {

		foreach (Faction faction in App.game.scenario.playerAlliance.factions)
			foreach (Unit unit in faction.state.units)
				if (GameProduction.IsUnitTypeSeries(unit.state.unitType, unitType.series))
					return true;
		
		return false;
	}

	void SelectUnitType (UnitType unitType) {
		// Reads the current slot rather than the parameter; callers always pass that same element,
		// so the two agree.
		statspanel.Display(null, newEquipmentList[selectedSlot], null, null, null);
		haveUnitInSeries = CheckUnitsInSeries(newEquipmentList[selectedSlot]);
		traits = TraitsUI.GetVisibleTraits(unitType);
		
	}

    /// <summary>
    /// Checks availability over the span from the previous date to the current one. On a campaign's
    /// first turn, that span starts at the campaign date. With no previous date, it returns false.
    /// </summary>
    private bool IsUnitUnlockedThisTurn(UnitType unitType, Faction faction)
    {
        if (unitType.stats.date == null) return false;
        if (!GameProduction.IsUnitTypePurchasable(unitType)) return false;

        Date prevDate = null;
        // on the first turn of a campaign compare against the campaign date
        if (App.game.campaign != null && App.game.scenario.state.turn <= 1) {
            prevDate = App.game.campaign.currentDate;
        }
        else if (App.game.scenario.state.prevDate != null)
        {
            prevDate = App.game.scenario.state.prevDate;
        }
        else
        {
            return false;
        }

        Date currDate = App.game.scenario.state.date;

        return GameProduction.IsUnitAvailable(faction, unitType, prevDate, currDate);
    }
}
