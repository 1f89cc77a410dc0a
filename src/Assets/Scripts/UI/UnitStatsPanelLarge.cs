/*
 * Builds and draws a stat panel for one subject or for two compared subjects, where a subject is a
 * unit, a unit type or a commander. Start fixes the stat ids of six non-weapon slots, and Init
 * sets position, GUI depth and layout. Each Display call recomputes the shared two-by-eighteen
 * tables of numbers, strings, fonts and ids, plus the simple-view slot list, the combat-type names
 * and the prognosis slots. OnGUI only reads those tables while visible, choosing between a simple
 * view, a hostile prognosis view and the full grid.
 */
using UnityEngine;

public class UnitStatsPanelLarge : MonoBehaviour {

	public bool visible;
	public Texture2D panelLand, panelNaval, combatTypeBox;
	private int posX;
	private int posY;

	/// <summary>
	/// Index 0 is the left side of a comparison and index 1 the right; Display moves a lone second
	/// subject into index 0.
	/// </summary>
	private Unit[] units = new Unit[2];
	private UnitType[] unitTypes = new UnitType[2];

	private Commander commander;
	
	public GUIStyle blackFont, redFont, greenFont, boldFont, largeStatsFont;

	private int depth;

	private string tooltip = string.Empty;

	/// <summary>
	/// Row is the side, column is one of 18 grid slots laid out six per row, so slot i sits at
	/// column i%6 and row i/6.
	/// </summary>
	private int[,] stats = new int[2, 18];
	private string[,] strings = new string[2, 18];
	private GUIStyle[,] fonts = new GUIStyle[2,18];
	/// <summary>
	/// Maps each slot to a stat id: weapon type ids first, defense ids offset by the weapon type
	/// count, then six extra ids after all weapons and defenses. These ids index
	/// GeneralUI.statTooltips and GeneralUI.instance.stats.
	/// </summary>
	private int[,] ids = new int[2, 18];
	
	private string[] combatTypes = new string[2];

	/// <summary>
	/// Slot numbers shown by the simple view, in order; -1 marks an empty place.
	/// </summary>
	private int[] displayedStats = new int[10];

	private bool fullStats;

	/// <summary>
	/// Per side: [i*2] is the weapon slot and [i*2+1] the defense slot used by the prognosis view.
	/// </summary>
	private int[] prognosisStats = new int[4];
	private bool prognosis;


	// Use this for initialization
	private void Awake () {
	
	}
	
	// Use this for initialization
	private void Start () {
		for(int i = 0; i < 2; i++) {
			// These six slots are never rewritten by Display, so their ids hold for the panel's
			// lifetime: shock 2, assault 3, entrenchment 15, efficiency 14, MP 8 and range 9 take
			// offsets +0 to +5.
			ids[i,8] = GameWeapons.weaponTypes.Count+GameWeapons.defenseTypes.Count+4;
			ids[i,9] = GameWeapons.weaponTypes.Count+GameWeapons.defenseTypes.Count+5;
			ids[i,2] = GameWeapons.weaponTypes.Count+GameWeapons.defenseTypes.Count+0;
			ids[i,3] = GameWeapons.weaponTypes.Count+GameWeapons.defenseTypes.Count+1;
			ids[i,15] = GameWeapons.weaponTypes.Count+GameWeapons.defenseTypes.Count+2;
			ids[i,14] = GameWeapons.weaponTypes.Count+GameWeapons.defenseTypes.Count+3;
		}

		combatTypeBox = Memory.LoadUITexture("Graphics/UI/Stats/combat_type_box.png");
	}
	
	public void Init(int x, int y, int depth) {
		Init(x, y, depth, false);
	}
	
	/// <summary>
	/// With fullStats true, OnGUI uses the full grid even when Settings.simpleStats is on.
	/// </summary>
	public void Init(int x, int y, int depth, bool fullStats) {
		posX = x;
		posY = y;
		this.depth = depth;
		this.fullStats = fullStats;
	}
	
	public void Display(Unit unit, UnitType unitType1, Unit unit2, UnitType unitType2, Hex hex) {
		// The cast picks the six-argument overload, since a bare null would be ambiguous.
		Display(unit, unitType1, unit2, unitType2, (Commander)null, hex);
	}
	
	public void Display(Commander commander, Unit unit2, UnitType unitType2, Hex hex) {
		Display(null, null, unit2, unitType2, commander, hex);
	}
	
	public void Display(Unit unit, UnitType unitType1, Unit unit2, UnitType unitType2, Commander commander, Hex hex) {
		// With nothing to show, the component is disabled, so Unity stops calling OnGUI for it.
		if(unit == null && unitType1 == null && unit2 == null && unitType2 == null && commander == null) {
			enabled = false;
			visible = false;
			return;
		}
		
		enabled = true;
		visible = true;
		
		units[0] = unit;
		units[1] = unit2;
		
		unitTypes[0] = unitType1;
		unitTypes[1] = unitType2;

		this.commander = commander;
		
		// A unit without an explicit type is shown with the type from its current state.
		if(unitType1 == null && units[0] != null) {
			unitTypes[0] = units[0].state.unitType;
		}
		if(unitType2 == null && units[1] != null) {
			unitTypes[1] = units[1].state.unitType;
		}
		
		// A lone second subject is shifted to side 0, so the single-subject paths below can read
		// index 0.
		if(units[0] == null && unitTypes[0] == null && commander == null) {
			units[0] = units[1];
			unitTypes[0] = unitTypes[1];
			
			units[1] = null;
			unitTypes[1] = null;
		}

		combatTypes[0] = string.Empty;
		combatTypes[1] = string.Empty;
		
		// Both names come from the first side that has a type: its attack type name and its
		// defense type name.
		for(int i = 0; i < 2; i++) {
			if(unitTypes[i] != null) {
				combatTypes[0] = Localisation.GetLocalText("combattype_"+unitTypes[i].stats.attackType.name).ToUpper();
				combatTypes[1] = Localisation.GetLocalText("combattype_"+unitTypes[i].stats.defenseType.name).ToUpper();
				break;
			}
		}

		prognosis = false;
		// Prognosis needs two actual units from mutually hostile alliances; unit types alone never
		// trigger it.
		if(units[0] != null && units[1] != null && units[0].faction.alliance.IsHostileToAlliance(units[1].faction.alliance)) {
			prognosis = true;
		}

		if(commander == null) {
			// Init all strings to empty, with black font
			for(int i = 0; i < 18; i++) {
				// "-" stays in any slot the subject lacks, and its stat stays 0 for the bold
				// comparison.
				strings[0,i] = "-";
				strings[1,i] = "-";
				fonts[0,i] = blackFont;
				fonts[1,i] = blackFont;
				stats[0,i] = 0;
				stats[1,i] = 0;
			}
		
			// Init all ids to the order their displayed
			for(int i = 0; i < 2; i++) {
				// Weapon slots default to the first six weapon type ids and defense slots to the
				// first six defense ids; the weapon and defense loops below overwrite these for
				// the types actually carried.
				ids[i,0] = 3;
				ids[i,1] = 2;
				ids[i,6] = 5;
				ids[i,7] = 4;
				ids[i,12] = 0;
				ids[i,13] = 1;
				ids[i,4] = GameWeapons.weaponTypes.Count+3;
				ids[i,5] = GameWeapons.weaponTypes.Count+5;
				ids[i,10] = GameWeapons.weaponTypes.Count+2;
				ids[i,11] = GameWeapons.weaponTypes.Count+4;
				ids[i,16] = GameWeapons.weaponTypes.Count+0;
				ids[i,17] = GameWeapons.weaponTypes.Count+1;
			}

			for(int i = 0; i < displayedStats.Length; i++) {
				// The earlier shift ensures unitTypes[0] is set here, because a null commander
				// with no subjects returns early.
				displayedStats[i] = unitTypes[0].uClass.stats[i];
			}
		
		
			// Go through units, unitTypes
			for(int i = 0; i < 2; i++) {
				int commanderStat = 0;
				if(unitTypes[i] != null) {
					// Assign all weapons
					for(int j = 0; j < unitTypes[i].stats.weapons.Count; j++) {
						Weapon weapon = unitTypes[i].stats.weapons[j];
						if(weapon.weaponType.ui != -1) {		
							// weaponType.ui is the slot index; -1 keeps the weapon off the panel.
							ids[i, weapon.weaponType.ui] = weapon.weaponType.id;
							if(units[i] != null && units[i].IsDeployed() && hex != null) {
								// Interpolates between minimum and maximum by terrain cover. For
								// example, damage 4-10 at cover 50 gives 4+(6*50)/100 = 7, and at
								// cover 25 the integer division gives 4+150/100 = 5; the commander
								// bonus for this hex is then added.
								int dmg = weapon.damage[0]+((weapon.damage[1]-weapon.damage[0])*hex.GetTerrainTypeStats(App.game.actualGameState).cover/100)+GameCommanders.GetCommanderBonus(units[i].state.commander, hex, weapon.weaponType, App.game.actualGameState);								
								stats[i, weapon.weaponType.ui] = dmg;
								strings[i, weapon.weaponType.ui] = dmg.ToString();
							} else if(unitTypes[(i+1)%2] == null) {
								if(units[i] != null && units[i].IsDeployed()) {
									commanderStat = GameCommanders.GetCommanderBonus(units[i].state.commander, units[i].state.hex, weapon.weaponType, App.game.actualGameState);								
								} else {
									commanderStat = 0;
								}
								stats[i, weapon.weaponType.ui] = weapon.damage[0]+commanderStat;
								if(weapon.damage[0] != weapon.damage[1]) {
									strings[i, weapon.weaponType.ui] = (weapon.damage[0]+commanderStat) + "-" + (weapon.damage[1]+commanderStat);
								} else {
									strings[i, weapon.weaponType.ui] = (weapon.damage[0]+commanderStat).ToString();
								}
							} else {
								// When comparing two types, the higher damage is shown, so the
								// bold comparison uses each side's best case.
								stats[i, weapon.weaponType.ui] = Mathf.Max(weapon.damage[0], weapon.damage[1]);
								strings[i, weapon.weaponType.ui] = stats[i, weapon.weaponType.ui].ToString();
							}
							
							if(prognosis && GameWeapons.IsWeaponTypeValidAgainstTarget(weapon.weaponType, unitTypes[(i+1)%2])) {
								// When several weapons are valid against the opposing type, the
								// last one in the list wins.
								prognosisStats[i*2] = weapon.weaponType.ui;
							}
						}
					}
					
					// Assign all defenses
					for(int j = 0; j < unitTypes[i].stats.defenses.Count; j++) {
						Defense defense = unitTypes[i].stats.defenses[j];
						if(defense.defenseType.ui != -1) {		
							ids[i, defense.defenseType.ui] = GameWeapons.weaponTypes.Count+defense.defenseType.id;
							int dmg = defense.val;
							if(units[i] != null) {
								// Unlike weapons, the defense bonus is added whether or not the
								// unit is deployed.
								dmg += GameCommanders.GetCommanderBonus(units[i].state.commander, defense.defenseType, App.game.actualGameState);
							}
							stats[i, defense.defenseType.ui] = dmg;
							strings[i, defense.defenseType.ui] = dmg.ToString();
							
							if(prognosis && GameWeapons.IsDefenseTypeValidAgainstAttacker(defense.defenseType, unitTypes[(i+1)%2])) {
								prognosisStats[i*2+1] = defense.defenseType.ui;
							}
						}
					}
					
				
					// Assign MP/Range
					if(unitTypes[i].stats.mp > 0) {
						if(units[i] != null) {
							// MP comes from the unit's current state type, which may differ from a
							// unitType passed in explicitly.
							stats[i, 8] = units[i].state.unitType.stats.mp;
							strings[i, 8] = stats[i, 8].ToString();
						} else {
							stats[i, 8] = unitTypes[i].stats.mp;
							strings[i, 8] = stats[i, 8].ToString();
						}
					}
					if(unitTypes[i].stats.range > 0) {
						stats[i, 9] = unitTypes[i].stats.range;
						strings[i, 9] = stats[i, 9].ToString();
					}
				
					// Assign Shock + Assault
					if(units[i] != null && units[i].IsDeployed()) {
						commanderStat = GameCommanders.GetCommanderShockBonus(units[i].state.commander, App.game.actualGameState);
					} else {
						commanderStat = 0;
					}
					// Shock is shown only when the total is positive; otherwise the slot keeps "-"
					// and 0.
					if(unitTypes[i].stats.shock+commanderStat > 0) {
						stats[i, 2] = unitTypes[i].stats.shock+commanderStat;
						strings[i, 2] = stats[i, 2].ToString();
					}
					if(units[i] != null && units[i].IsDeployed()) {
						commanderStat = GameCommanders.GetCommanderAssaultBonus(units[i].state.commander, App.game.actualGameState);
					} else {
						commanderStat = 0;
					}
					if(unitTypes[i].stats.assault+commanderStat > 0) {
						stats[i, 3] = unitTypes[i].stats.assault+commanderStat;
						strings[i, 3] = stats[i, 3].ToString();
					}
					
					// Assign Entrenchment/Efficiency for units only
					if(unitTypes[i].category.IsCategory(App.categories.land) && units[i] != null && units[i].IsDeployed()) {
						stats[i, 15] = units[i].state.hex.state.entrenchment;
						strings[i, 15] = stats[i, 15].ToString();
					}
					if(units[i] != null) {
						// Integer division: an efficiency of 87 shows as 8.
						stats[i, 14] = units[i].State(App.game.actualGameState).efficiency/10;
						strings[i, 14] = stats[i, 14].ToString();
					}
				}
			}
			
			// Once we've covered all unit stats, see who's got better ones and make that bold
			if(unitTypes[0] != null && unitTypes[1] != null) {
				// Higher value gets bold on its side; ties, including two empty "-" slots at 0,
				// stay black on both.
				for(int i = 0; i < 18; i++) {
					if(stats[0, i] > stats[1, i]) {
						fonts[0,i] = boldFont;
						fonts[1,i] = blackFont;
					} else if(stats[0, i] < stats[1, i]) {
						fonts[1,i] = boldFont;
						fonts[0,i] = blackFont;
					} else {
						fonts[0,i] = blackFont;
						fonts[1,i] = blackFont;
					}
				}
			}
		} else {
			// A commander shown alone, or beside a unit of another category, lists its own
			// bonuses; the second unit is dropped.
			if(unitTypes[1] == null || unitTypes[1].category.id != commander.type.category.id) {
				units[1] = null;
				unitTypes[1] = null;
			
				// Init all strings to empty, with black font
				for(int i = 0; i < 18; i++) {
					strings[0,i] = GeneralUI.emptyString;
					strings[1,i] = GeneralUI.emptyString;
					fonts[0,i] = blackFont;
					fonts[1,i] = blackFont;
				}
				
				// Fill position in displayedStats; each shown weapon, defense, shock, assault or
				// entrenchment bonus takes the next place in that order.
				int displayedStat = 0;
				for(int i = 0; i < displayedStats.Length; i++) {
					displayedStats[i] = -1;
				}
				
				for(int i = 0; i < commander.type.stats.weapons.Count; i++) {
					if(commander.type.stats.weapons[i].weaponType.ui != -1) {						
						ids[0, commander.type.stats.weapons[i].weaponType.ui] = commander.type.stats.weapons[i].weaponType.id;
						strings[0, commander.type.stats.weapons[i].weaponType.ui] = commander.type.stats.weapons[i].damage[0].ToString();
						fonts[0, commander.type.stats.weapons[i].weaponType.ui] = blackFont;
						displayedStats[displayedStat] = commander.type.stats.weapons[i].weaponType.ui;
						displayedStat++;
					}
				}
				
				for(int i = 0; i < commander.type.stats.defenses.Count; i++) {
					if(commander.type.stats.defenses[i].defenseType.ui != -1) {	
						ids[0, commander.type.stats.defenses[i].defenseType.ui] = GameWeapons.weaponTypes.Count+commander.type.stats.defenses[i].defenseType.id;
						strings[0, commander.type.stats.defenses[i].defenseType.ui] = commander.type.stats.defenses[i].val.ToString();
						fonts[0, commander.type.stats.defenses[i].defenseType.ui] = blackFont;
						displayedStats[displayedStat] = commander.type.stats.defenses[i].defenseType.ui;
						displayedStat++;
					}
				}
				
				if(commander.type.stats.shock > 0) {
					strings[0, 2] = commander.type.stats.shock.ToString();
					fonts[0, 2] = blackFont;
					displayedStats[displayedStat] = 2;
					displayedStat++;
				}
				if(commander.type.stats.assault > 0) {
					strings[0, 3] = commander.type.stats.assault.ToString();
					fonts[0, 3] = blackFont;
					displayedStats[displayedStat] = 3;
					displayedStat++;
				}
				
				if(commander.type.entrenchment != 0) {
					strings[0, 15] = commander.type.entrenchment.ToString();
					fonts[0, 15] = blackFont;
					displayedStats[displayedStat] = 15;
					displayedStat++;
				}
				
				// Marks the values as bonuses: "2" becomes "+2", while "-1" and empty slots are
				// left as they are.
				for(int i = 0; i < strings.GetLength(1); i++) {
					if(strings[0, i] != GeneralUI.emptyString && !strings[0, i].StartsWith("-")) {
						strings[0, i] = "+"+strings[0, i];
					}
				}
			} else {
				// Init all strings to empty, with black font
				for(int i = 0; i < 18; i++) {
					// The commander's effect on the second unit is shown in row 0, and row 1 keeps
					// "-".
					strings[0,i] = "-";
					strings[1,i] = "-";
					fonts[0,i] = blackFont;
					fonts[1,i] = blackFont;
				}
			
				for(int i = 0; i < displayedStats.Length; i++) {
					displayedStats[i] = unitTypes[1].uClass.stats[i];
				}
			
				// First assign our commander enchancements to the unit type
				int dmgBonus = 0;
				for(int i = 0; i < unitTypes[1].stats.weapons.Count; i++) {
					Weapon weapon = unitTypes[1].stats.weapons[i];
					if(weapon.weaponType.ui != -1) {
						if(units[1] != null && units[1].IsDeployed() && hex != null) {
							// Same cover interpolation as the unit path; the bonus is added
							// separately so a changed value can be shown in bold. Without a
							// deployed unit and a hex, the weapon slot keeps "-".
							int dmg = weapon.damage[0]+((weapon.damage[1]-weapon.damage[0])*hex.GetTerrainTypeStats(App.game.actualGameState).cover/100);
							dmgBonus = GameCommanders.GetCommanderBonus(commander, hex, weapon.weaponType, App.game.actualGameState);
							if(dmgBonus == 0) {
								strings[0, weapon.weaponType.ui] = dmg.ToString();
								fonts[0, weapon.weaponType.ui] = blackFont;
							} else {
								strings[0, weapon.weaponType.ui] = (dmg+dmgBonus).ToString();
								fonts[0, weapon.weaponType.ui] = boldFont;
							}
						}
					}
				}
				
				for(int i = 0; i < unitTypes[1].stats.defenses.Count; i++) {
					if(unitTypes[1].stats.defenses[i].defenseType.ui != -1) {
						// AddCommanderBonus returns the full value, so equality with the base
						// value means no bonus and a black font.
						int dmg = GameCommanders.AddCommanderBonus(commander, unitTypes[1].stats.defenses[i], App.game.actualGameState);
						strings[0, unitTypes[1].stats.defenses[i].defenseType.ui] = dmg.ToString();
						if(dmg == unitTypes[1].stats.defenses[i].val) {
							fonts[0, unitTypes[1].stats.defenses[i].defenseType.ui] = blackFont;
						} else {
							fonts[0, unitTypes[1].stats.defenses[i].defenseType.ui] = boldFont;
						}
					}
				}
				
				// Assign MP/Range
				if(unitTypes[1].stats.mp > 0) {
					if(units[1] != null) {
						strings[0, 8] = units[1].state.unitType.stats.mp.ToString();
						fonts[0, 8] = blackFont;
					} else {
						strings[0, 8] = unitTypes[1].stats.mp.ToString();
						fonts[0, 8] = blackFont;
					}
				}
				if(unitTypes[1].stats.range > 0) {
					strings[0, 9] = unitTypes[1].stats.range.ToString();
					fonts[0, 9] = blackFont;
				}
				
				//Assign Shock + Assault
				dmgBonus = GameCommanders.GetCommanderShockBonus(units[1], commander, App.game.actualGameState);
				if(unitTypes[1].stats.shock+dmgBonus > 0) {
					fonts[0, 2] = blackFont;
					if(dmgBonus == 0) {
						strings[0, 2] = unitTypes[1].stats.shock.ToString();
						fonts[0, 2] = blackFont;
					} else {
						strings[0, 2] = (unitTypes[1].stats.shock+dmgBonus).ToString();
						fonts[0, 2] = boldFont;
					}
				}
				
				dmgBonus = GameCommanders.GetCommanderAssaultBonus(units[1], commander, App.game.actualGameState);
				if(unitTypes[1].stats.assault+dmgBonus > 0) {
					fonts[0, 3] = blackFont;
					if(dmgBonus == 0) {
						strings[0, 3] = unitTypes[1].stats.assault.ToString();
						fonts[0, 3] = blackFont;
					} else {
						strings[0, 3] = (unitTypes[1].stats.assault+dmgBonus).ToString();
						fonts[0, 3] = boldFont;
					}
				}
				
				if(unitTypes[1].category.IsCategory(App.categories.land) && units[1] != null && units[1].IsDeployed()) {
					strings[0, 15] = units[1].state.hex.state.entrenchment.ToString();
					fonts[0, 15] = blackFont;
				}
				
				if(units[1] != null) {
					strings[0, 14] = (units[1].State(App.game.actualGameState).efficiency/10).ToString();
					fonts[0, 14] = blackFont;
				}
			}
		}
		
		if(prognosis) {
			// Against a torpedo unit, or while the torpedo combat type is the active ability, the
			// defender's prognosis slot becomes submarine defense.
			if(units[0].state.unitType.torpedo || GeneralUI.gameUI.abilityCombatType == GameWeapons.GetCombatTypeByName("torpedo")) {
				prognosisStats[3] = GameWeapons.GetDefenseTypeByName("submarine_defense").ui;
			}
		}
	}
	
	private void OnGUI() {
		if(visible) {
			// Set every pass so panels with a lower depth draw on top of other GUI elements.
			GUI.depth = depth;
			
			// Cleared each pass so hover text from a previous frame doesn't linger after the mouse
			// leaves.
			tooltip = GeneralUI.emptyString;
			
			// Display simple stats on one row for all units
			if(Settings.simpleStats && !fullStats) {
				// Single subject: combat-type boxes below a simple grid of icons.
				if(unitTypes[1] == null || commander != null) {
					GUI.DrawTexture(new Rect(posX, posY+133, 128, 26), combatTypeBox, ScaleMode.StretchToFill, true, 0);
					GUI.DrawTexture(new Rect(posX+126, posY+133, 128, 26), combatTypeBox, ScaleMode.StretchToFill, true, 0);
					DisplaySimpleStats();
					DisplayCombatTypes();
				} else {
					if(prognosis) {
						DisplayPrognosisStats();
					} else {
						// In case we're comparing land units, we still need to display the small panel
						if(unitTypes[0] != null && unitTypes[0].category.id == 1 || commander != null && commander.type.category.id == 1) {
							GUI.DrawTexture(new Rect(posX, posY, panelNaval.width, panelNaval.height), panelNaval, ScaleMode.StretchToFill, true, 0);
						} else {
							GUI.DrawTexture(new Rect(posX, posY, panelLand.width, panelLand.height), panelLand, ScaleMode.StretchToFill, true, 0);
						}
						// Display stats for both sides
						for(int i = 0; i < 18; i++) {
							// Each cell holds side 0 shifted 10 px left and side 1 shifted 10 px
							// right. For example, slot 14 is column 2 and row 2, so the labels sit
							// at x = posX+3+84∓10 and y = posY+117.
							GUI.Label(new Rect(posX+3+42*(i%6)-10, posY+29+44*(i/6), 38, 14), strings[0, i], fonts[0, i]);
							GUI.Label(new Rect(posX+3+42*(i%6)+10, posY+29+44*(i/6), 38, 14), strings[1, i], fonts[1, i]);
							// Hover box is 40 by 42 px per cell; the tooltip key always uses side
							// 0's id for the slot.
							if(GeneralUI.mouseX > posX+2+42*(i%6) && GeneralUI.mouseX < posX+2+40+42*(i%6) && GeneralUI.mouseY > posY+2+44*(i/6) && GeneralUI.mouseY < posY+2+42+44*(i/6)) {
								tooltip = "tooltip_stat_"+GeneralUI.statTooltips[ids[0, i]];
							}
						}
						
						DisplayCombatTypes();
					}
				}
			} else { // Display the stats on two rows for all units
				if(unitTypes[0] != null && unitTypes[0].category.id == 1 || commander != null && commander.type.category.id == 1) {
					GUI.DrawTexture(new Rect(posX, posY, panelNaval.width, panelNaval.height), panelNaval, ScaleMode.StretchToFill, true, 0);
				} else {
					GUI.DrawTexture(new Rect(posX, posY, panelLand.width, panelLand.height), panelLand, ScaleMode.StretchToFill, true, 0);
				}
				
				// Commander already has 2 rows, and the enemy... doesn't.
				if(unitTypes[1] == null || commander != null) {
					for(int i = 0; i < 18; i++) {
						GUI.Label(new Rect(posX+3+42*(i%6), posY+29+44*(i/6), 38, 14), strings[0, i], fonts[0, i]);
						if(GeneralUI.mouseX > posX+2+42*(i%6) && GeneralUI.mouseX < posX+2+40+42*(i%6) && GeneralUI.mouseY > posY+2+44*(i/6) && GeneralUI.mouseY < posY+2+42+44*(i/6)) {
							tooltip = "tooltip_stat_"+GeneralUI.statTooltips[ids[0, i]];
						}
					}
				} else {
					for(int i = 0; i < 18; i++) {
						GUI.Label(new Rect(posX+3+42*(i%6)-10, posY+29+44*(i/6), 38, 14), strings[0, i], fonts[0, i]);
						GUI.Label(new Rect(posX+3+42*(i%6)+10, posY+29+44*(i/6), 38, 14), strings[1, i], fonts[1, i]);
						if(GeneralUI.mouseX > posX+2+42*(i%6) && GeneralUI.mouseX < posX+2+40+42*(i%6) && GeneralUI.mouseY > posY+2+44*(i/6) && GeneralUI.mouseY < posY+2+42+44*(i/6)) {
							tooltip = "tooltip_stat_"+GeneralUI.statTooltips[ids[0, i]];
						}
					}
				}
				
				DisplayCombatTypes();
			}
			
			// A tooltip from a hovered cell or combat type wins over the GUIContent tooltip of the
			// simple-view buttons.
			if(!GeneralUI.renamePanel.visible) {
				if(tooltip != GeneralUI.emptyString) {
					Tooltip.Set(tooltip);
				} else {
					Tooltip.Set(GUI.tooltip);
				}
			}
		}
	}
	
	private void DisplaySimpleStats() {
		for(int i = 0; i < displayedStats.Length; i++) {
			if(displayedStats[i] != -1) {
				// Five places per row at a 50 px pitch and 66 px row pitch, for example place 7 at
				// x posX+101 and y posY+67. The button only shows the icon and carries its tooltip
				// through GUIContent; its click result is ignored.
				GUI.Button(new Rect(posX+1+50*(i%5), posY+1+(66*(i/5)), 51, 64), new GUIContent(GeneralUI.instance.stats[ids[0,displayedStats[i]]], "tooltip_stat_"+GeneralUI.statTooltips[ids[0,displayedStats[i]]]), GeneralUI.instance.emptyStyle);
				GUI.Label(new Rect(posX+1+50*(i%5), posY+41+(66*(i/5)), 51, 20), strings[0, displayedStats[i]], largeStatsFont);
			}
		}
	}
	
	private void DisplayPrognosisStats() {
		for(int i = 0; i < 2; i++) {
			// Each side takes a 150 px wide block: weapon and defense icons on top, chosen by
			// prognosisStats.
			GUI.Button(new Rect(posX+1+150*i, posY+1, 51, 64), new GUIContent(GeneralUI.instance.stats[ids[i, prognosisStats[i*2]]], "tooltip_stat_"+GeneralUI.statTooltips[ids[i, prognosisStats[i*2]]]), GeneralUI.instance.emptyStyle);
			GUI.Label(new Rect(posX+1+150*i, posY+41, 51, 20), strings[i, prognosisStats[i*2]], largeStatsFont);
			
			GUI.Button(new Rect(posX+1+50+150*i, posY+1, 51, 64), new GUIContent(GeneralUI.instance.stats[ids[i, prognosisStats[i*2+1]]], "tooltip_stat_"+GeneralUI.statTooltips[ids[i, prognosisStats[i*2+1]]]), GeneralUI.instance.emptyStyle);
			GUI.Label(new Rect(posX+1+50+150*i, posY+41, 51, 20), strings[i, prognosisStats[i*2+1]], largeStatsFont);
			
			
			GUI.Button(new Rect(posX+1+150*i, posY+67, 51, 64), new GUIContent(GeneralUI.instance.stats[ids[i, 3+11*i]], "tooltip_stat_"+GeneralUI.statTooltips[ids[i, 3+12*i]]), GeneralUI.instance.emptyStyle);
			// Lower-left label shows slot 3 for side 0 and slot 14 for side 1.
			GUI.Label(new Rect(posX+1+150*i, posY+107, 51, 20), strings[i, 3+11*i], largeStatsFont);
			
			GUI.Button(new Rect(posX+1+50+150*i, posY+67, 51, 64), new GUIContent(GeneralUI.instance.stats[ids[i, 2]], "tooltip_stat_"+GeneralUI.statTooltips[ids[i, 2]]), GeneralUI.instance.emptyStyle);
			GUI.Label(new Rect(posX+1+50+150*i, posY+107, 51, 20), strings[i, 2], largeStatsFont);
		}
	}
	
	private void DisplayCombatTypes() {
		GUI.Label(new Rect(posX+5, posY+139, 121, 16), combatTypes[0], redFont);
		GUI.Label(new Rect(posX+129, posY+139, 121, 16), combatTypes[1], greenFont);
		// Hover band is y posY+135 to posY+157; the left box spans x posX+2 to posX+126, and the
		// right box spans posX+128 to posX+252.
		if(GeneralUI.mouseY > posY+135 && GeneralUI.mouseY < posY+135+22) {
			if(GeneralUI.mouseX > posX+2 && GeneralUI.mouseX < posX+2+124) {
				tooltip = "tooltip_combattype_offensive";
			} else if(GeneralUI.mouseX > posX+2+126 && GeneralUI.mouseX < posX+2+126+124) {
				tooltip = "tooltip_combattype_defensive";
			}
		}
	}
	
	private int StatToInt(string stat) {
		int statInt = 0;
		// Text that is not a single integer, such as "-" or "3-5", gives 999.
		if(!int.TryParse(stat, out statInt)) {
			return 999;
		}
		return statInt;
	}
}
