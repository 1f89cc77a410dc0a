/*
 * Builds and draws a small IMGUI stats panel for one unit, two units side by side, or a commander
 * alone or paired with a unit. Init sets the screen position, GUI depth and whether the full grid
 * is forced; Display then fills per-column tables of values, text, fonts and stat ids, indexed by
 * 18 grid slots. OnGUI reads only those tables each frame, so the panel shows whatever the last
 * Display call computed. It draws either a 6-by-3 label grid on a land or naval background, a list
 * of icon cells, or a four-cell combat prognosis for two hostile units, and then publishes the
 * hovered stat's tooltip.
 */
using UnityEngine;

public class UnitStatsPanelSmall : MonoBehaviour
{
	/// <summary>
	/// Set together with enabled by Display; OnGUI draws nothing while it is false.
	/// </summary>
	public bool visible;
	
	public Texture2D panelLand;			// The texture for the land panel
	public Texture2D panelNaval;		// The texture for the naval panel
	public Texture2D combatTypeBox;		// The texture for the combatType frames
	
	private int posX;					// The X position for the panel
	private int posY;					// The Y position for the panel
	
	/// <summary>
	/// Index 0 is the first column (the first unit, or the commander's column), index 1 is the
	/// compared or commanded unit.
	/// </summary>
	private Unit[] units = new Unit[2];
	private UnitType[] unitTypes = new UnitType[2];
	private Commander commander;
	
	/// <summary>
	/// Rebuilt every OnGUI pass from mouse hit tests; empty means fall back to GUI.tooltip.
	/// </summary>
	private string tooltip = GeneralUI.emptyString;
	
	/// <summary>
	/// First index is the column, second is the grid slot (column f%6, row f/6); stats holds raw
	/// numbers used only to pick bold fonts when comparing two units.
	/// </summary>
	private int[,] stats = new int[2, 18];
	private string[,] strings = new string[2, 18];
	private GUIStyle[,] fonts = new GUIStyle[2, 18];
	/// <summary>
	/// Maps each slot to an index into GeneralUI.statTooltips and statsSmall: weapon type ids
	/// first, then defense type ids offset by the weapon type count, then six extra stats after
	/// both counts.
	/// </summary>
	private int[,] ids = new int[2, 18];
    /// <summary>
    /// Both entries come from the same unit type: [0] is its localised attack type, [1] its defense
    /// type.
    /// </summary>
    private string[] combatTypes = new string[2];
	
	public GUIStyle blackFont;
    public GUIStyle redFont;
    public GUIStyle greenFont;
    public GUIStyle boldFont;
	
	public GUIStyle largeStatsFont;
	
	/// <summary>
	/// Slot indices listed in the simple view, up to ten; -1 marks an unused entry.
	/// </summary>
	private int[] displayedStats = new int[10];
	/// <summary>
	/// Holds [weapon slot, defense slot] for side 0, then the same pair for side 1, read by
	/// DisplayPrognosisStats.
	/// </summary>
	private int[] prognosisStats = new int[4];

	/// <summary>
	/// Applied to GUI.depth at the start of each OnGUI pass.
	/// </summary>
	private int depth;
	
	/// <summary>
	/// When true, OnGUI uses the full grid even if Settings.simpleStats is on.
	/// </summary>
	private bool fullStats;
	/// <summary>
	/// True only when both units are set and their alliances are hostile; it selects the prognosis
	/// view.
	/// </summary>
	private bool prognosis;
	
	
	// Use this for initialization
	private void Awake () 
	{
	}
	
	// Use this for initialization
	private void Start () 
	{
        // Fixed ids for the six non-weapon slots: weapon plus defense count + 0 is shock (slot 2),
        // +1 assault (3), +2 entrenchment (15), +3 efficiency (14), +4 movement (8), +5 range (9);
        // Display never writes these slots' ids itself.
        for(int f=0; f<2; f++)
		{
			ids[f,8] = GameWeapons.weaponTypes.Count + GameWeapons.defenseTypes.Count + 4;
			ids[f,9] = GameWeapons.weaponTypes.Count + GameWeapons.defenseTypes.Count + 5;
			ids[f,2] = GameWeapons.weaponTypes.Count + GameWeapons.defenseTypes.Count;
			ids[f,3] = GameWeapons.weaponTypes.Count + GameWeapons.defenseTypes.Count + 1;
			ids[f,15] = GameWeapons.weaponTypes.Count + GameWeapons.defenseTypes.Count + 2;
			ids[f,14] = GameWeapons.weaponTypes.Count + GameWeapons.defenseTypes.Count + 3;
		}

        // Replaces whatever texture was assigned in the inspector with the one loaded from this
        // path.
        combatTypeBox = Memory.LoadUITexture("Graphics/UI/Stats/Small/combat_type_box.png");
	}
	
	/// <summary>
	/// Uses the compact layout, letting Settings.simpleStats choose the view.
	/// </summary>
	public void Init(int x, int y, int depth)
	{
		Init(x, y, depth, false);
	}
	
	public void Init(int x, int y, int depth, bool fullStats)
	{
		posX = x;
		posY = y;
		
		this.depth = depth;
		this.fullStats = fullStats;
	}
	
	/// <summary>
	/// Two-unit comparison with no commander.
	/// </summary>
	public void Display(Unit unit, UnitType unitType1, Unit unit2, UnitType unitType2, Hex hex)
	{
        Display(unit, unitType1, unit2, unitType2, null, hex);
    }

    /// <summary>
    /// Commander in the first column and an optional unit in the second.
    /// </summary>
    public void Display(Commander commander, Unit unit2, UnitType unitType2, Hex hex)
    {
        Display(null, null, unit2, unitType2, commander, hex);
    }

    public void Display(Unit unit, UnitType unitType1, Unit unit2, UnitType unitType2, Commander commander, Hex hex)
	{
		// With nothing to show, the component is disabled and hidden and every table keeps its old
		// contents.
		if(unit == null && unitType1 == null && unit2 == null && unitType2 == null && commander == null)
		{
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
		
        // A missing type is taken from the unit's current state, so callers may pass just a unit.
        if (unitType1 == null && units[0] != null)
            unitTypes[0] = units[0].state.unitType;
        if (unitType2 == null && units[1] != null)
            unitTypes[1] = units[1].state.unitType;
        // With no first unit, type or commander, the second unit moves into column 0 so a lone
        // unit always uses the single-column layout.
        if (units[0] == null && unitTypes[0] == null && commander == null)
            {units[0] = units[1]; unitTypes[0] = unitTypes[1]; units[1] = null; unitTypes[1] = null;}
		
        // Generate the combat types
        combatTypes[0] = string.Empty;
        combatTypes[1] = string.Empty;
        for(int f=0; f<2; f++)
        {
            if (unitTypes[f] != null)
            {
                // The break keeps the first non-null type, so column 0's type wins when both are
                // set.
                combatTypes[0] = Localisation.GetLocalText("combattype_" + unitTypes[f].stats.attackType.name).ToUpper();
                combatTypes[1] = Localisation.GetLocalText("combattype_" + unitTypes[f].stats.defenseType.name).ToUpper();
                break;
            }
        }
		
		// Handle enemy unit display only
		prognosis = false;
		// The torpedo check at the end of Display relies on this, as prognosis implies units[0] is
		// set.
		if(units[0] != null && units[1] != null && units[0].faction.alliance.IsHostileToAlliance(units[1].faction.alliance))
			prognosis = true;
		
		// Handle current unit display
		if(commander == null)
		{
			// Every slot starts as "-" with value 0, which stays for any stat the unit type lacks.
			for(int i=0; i<18; i++)
			{
				strings[0,i] = "-";
				strings[1,i] = "-";
				fonts[0,i] = blackFont;
				fonts[1,i] = blackFont;
				stats[0,i] = 0;
				stats[1,i] = 0;
			}
			
			for(int f=0; f<2; f++)
			{
				// Set IDs
				ids[f,0] = 3;
				ids[f,1] = 2;
				ids[f,6] = 5;
				ids[f,7] = 4;
				ids[f,12] = 0;
				ids[f,13] = 1;
				ids[f,4] = GameWeapons.weaponTypes.Count + 3;
				ids[f,5] = GameWeapons.weaponTypes.Count + 5;
				ids[f,10] = GameWeapons.weaponTypes.Count + 2;
				ids[f,11] = GameWeapons.weaponTypes.Count + 4;
				ids[f,16] = GameWeapons.weaponTypes.Count;
				ids[f,17] = GameWeapons.weaponTypes.Count + 1;
			}
			
			// Column 0's unit class decides which slots the simple view lists; unitTypes[0] is
			// read without a null check.
			for(int i=0; i<displayedStats.Length; i++)
				displayedStats[i] = unitTypes[0].uClass.stats[i];
			
			for(int f=0; f<2; f++)
			{
				int bonus = 0;
                if (unitTypes[f] != null)
                {
                    for (int i = 0; i < unitTypes[f].stats.weapons.Count; i++)
                    {
                        Weapon weapon = unitTypes[f].stats.weapons[i];
                        if (weapon.weaponType.ui == -1)
                            continue;
                        // The weapon's own type id replaces the default id of the slot its ui
                        // index points to.
                        ids[f, weapon.weaponType.ui] = weapon.weaponType.id;
                        if (units[f] != null && units[f].IsDeployed() && hex != null)
                        {
                            // Deployed damage interpolates by terrain cover, then adds the
                            // commander bonus; with damage 4 and 10 and cover 50 this gives 4 +
                            // 6*50/100 = 7 before the bonus, using integer division.
                            int damage = weapon.damage[0] + (weapon.damage[1] - weapon.damage[0]) * hex.GetTerrainTypeStats(App.game.actualGameState).cover / 100 + GameCommanders.GetCommanderBonus(units[f].state.commander, hex, weapon.weaponType, App.game.actualGameState);
                            stats[f, weapon.weaponType.ui] = damage;
                            strings[f, weapon.weaponType.ui] = damage.ToString();
                        }
                        else
                        {
                            // Single column: show the full damage range, adding the commander
                            // bonus only for a deployed unit.
                            if (unitTypes[1 - f] == null)
                            {
                                if (units[f] != null && units[f].IsDeployed())
                                    bonus = GameCommanders.GetCommanderBonus(units[f].state.commander, units[f].state.hex, weapon.weaponType, App.game.actualGameState);
                                else
                                    bonus = 0;

                                stats[f, weapon.weaponType.ui] = weapon.damage[0] + bonus;
                                if (weapon.damage[0] != weapon.damage[1])
                                    strings[f, weapon.weaponType.ui] = (weapon.damage[0] + bonus) + "-" + (weapon.damage[1] + bonus);
                                else
                                    strings[f, weapon.weaponType.ui] = (weapon.damage[0] + bonus).ToString();
                            }
                            else
                            {
                                // Comparing two undeployed types shows one number, the larger
                                // damage bound, with no bonus, so the bold comparison uses a
                                // single value.
                                stats[f, weapon.weaponType.ui] = Mathf.Max(weapon.damage[0], weapon.damage[1]);
                                strings[f, weapon.weaponType.ui] = stats[f, weapon.weaponType.ui].ToString();
                            }
                        }
                        // When several weapons are valid against the other side, the last one in
                        // the list is kept.
                        if (prognosis && GameWeapons.IsWeaponTypeValidAgainstTarget(weapon.weaponType, unitTypes[1 - f]))
                            prognosisStats[f * 2] = weapon.weaponType.ui; 
                    }

                    for (int i = 0; i < unitTypes[f].stats.defenses.Count; i++)
                    {
                        Defense defense = unitTypes[f].stats.defenses[i];
                        if (defense.defenseType.ui == -1)
                            continue;
                        // Defense ids sit after all weapon ids in the tooltip and icon tables.
                        ids[f, defense.defenseType.ui] = GameWeapons.weaponTypes.Count + defense.defenseType.id;

                        int defenseVal = defense.val;
                        // Unlike weapons, shock and assault, the defense bonus is added for any
                        // unit, deployed or not.
                        if (units[f] != null)
                            defenseVal += GameCommanders.GetCommanderBonus(units[f].state.commander, defense.defenseType, App.game.actualGameState);

                        stats[f, defense.defenseType.ui] = defenseVal;
                        strings[f, defense.defenseType.ui] = defenseVal.ToString();

                        if (prognosis && GameWeapons.IsDefenseTypeValidAgainstAttacker(defense.defenseType, unitTypes[1 - f]))
                            prognosisStats[f * 2 + 1] = defense.defenseType.ui;
                    }

                    if (unitTypes[f].stats.mp > 0)
                    {
                        if (units[f] != null)
                        {
                            // Movement is read from the unit's current state type, which can
                            // differ from a type passed in.
                            stats[f, 8] = units[f].state.unitType.stats.mp;
                            strings[f, 8] = stats[f, 8].ToString();
                        }
                        else
                        {
                            stats[f, 8] = unitTypes[f].stats.mp;
                            strings[f, 8] = stats[f, 8].ToString();
                        }
                    }
                    if (unitTypes[f].stats.range > 0)
                    {
                        stats[f, 9] = unitTypes[f].stats.range;
                        strings[f, 9] = stats[f, 9].ToString();
                    }
                    // Shock and assault get commander bonuses only when deployed, and show only
                    // when the total is above zero; otherwise "-" stays.
                    if (units[f] != null && units[f].IsDeployed())
                        bonus = GameCommanders.GetCommanderShockBonus(units[f].state.commander, App.game.actualGameState);
                    else
                        bonus = 0;
                    if (unitTypes[f].stats.shock + bonus > 0)
                    {
                        stats[f, 2] = unitTypes[f].stats.shock + bonus;
                        strings[f, 2] = stats[f, 2].ToString();
                    }
                    if (units[f] != null && units[f].IsDeployed())
                        bonus = GameCommanders.GetCommanderAssaultBonus(units[f].state.commander, App.game.actualGameState);
                    else
                        bonus = 0;
                    if (unitTypes[f].stats.assault + bonus > 0)
                    {
                        stats[f, 3] = unitTypes[f].stats.assault + bonus;
                        strings[f, 3] = stats[f, 3].ToString();
                    }
                    if (unitTypes[f].category.IsCategory(App.categories.land) && units[f] != null && units[f].IsDeployed())
                    {
                        // Entrenchment belongs to the hex, so it shows only for deployed land
                        // units.
                        stats[f, 15] = units[f].state.hex.state.entrenchment;
                        strings[f, 15] = stats[f, 15].ToString();
                    }
                    if (units[f] != null)
                    {
                        // Efficiency is shown in tenths with integer division, so 87 shows as 8.
                        stats[f, 14] = (units[f].State(App.game.actualGameState).efficiency / 10);
                        strings[f, 14] = stats[f, 14].ToString();
                    }
                }
			}
            // Bold marks the higher value per slot; equal values, including two "-" slots at 0,
            // stay black.
            if (unitTypes[0] != null && unitTypes[1] != null)
            { 
			    for(int i=0; i<18; i++)
            	{
				    if(stats[0,i] > stats[1,i])
				    {
					    fonts[0,i] = boldFont;
					    fonts[1,i] = blackFont;
				    }
				    else if(stats[0,i] < stats[1,i])
				    {
					    fonts[1,i] = boldFont;
					    fonts[0,i] = blackFont;
				    }
                    else
                    {
                        fonts[0, i] = blackFont;
                        fonts[1, i] = blackFont;
                    }
			    }
            }
		}
		
		// Handle Commander stat bonus display
		else
		{
			// The pairing view is used only when the unit shares the commander type's category;
			// otherwise the commander is shown alone.
			if(unitTypes[1] != null && unitTypes[1].category.id == commander.type.category.id)
			{
				// Commander and unit
				for(int i=0; i<18; i++)
				{
					// Only text and fonts are reset here; column 1 stays "-" and column 0 shows
					// the unit's stats with the commander's bonuses.
					strings[0,i] = "-";
					strings[1,i] = "-";
					fonts[0,i] = blackFont;
					fonts[1,i] = blackFont;
				}

				// The simple view lists slots from the unit's class, not the commander's.
				for(int i=0; i<displayedStats.Length; i++)
					displayedStats[i] = unitTypes[1].uClass.stats[i];

				int bonus = 0;
				for(int i=0; i<unitTypes[1].stats.weapons.Count; i++)
				{
					Weapon weapon = unitTypes[1].stats.weapons[i];
					if (weapon.weaponType.ui == -1)
						continue;
					// Weapon values are filled only for a deployed unit on a known hex; otherwise
					// they stay "-". The ids table is not written in this branch, so tooltips use
					// ids left by Start or an earlier Display call.
					if(units[1] != null && units[1].IsDeployed() && hex != null)
					{
						// Same cover interpolation as the unit view, but the bonus is kept apart
						// so a changed value can be shown in bold.
						int damage = weapon.damage[0] + (weapon.damage[1] - weapon.damage[0]) * hex.GetTerrainTypeStats(App.game.actualGameState).cover / 100;
						bonus = GameCommanders.GetCommanderBonus(commander, hex, weapon.weaponType, App.game.actualGameState);
						if(bonus == 0)
						{
							strings[0,weapon.weaponType.ui] = damage.ToString();
							fonts[0,weapon.weaponType.ui] = blackFont;
						}
						else
						{
							strings[0,weapon.weaponType.ui] = (damage + bonus).ToString();
							fonts[0,weapon.weaponType.ui] = boldFont;
						}
					}
				}
				for(int i=0; i<unitTypes[1].stats.defenses.Count; i++)
				{
					if (unitTypes[1].stats.defenses[i].defenseType.ui == -1)
						continue;
					// Returns the defense value with the bonus applied; bold marks a value that
					// differs from the base defense.
					int defenseVal = GameCommanders.AddCommanderBonus(commander, unitTypes[1].stats.defenses[i], App.game.actualGameState);
					strings[0, unitTypes[1].stats.defenses[i].defenseType.ui] = defenseVal.ToString();
					if (defenseVal == unitTypes[1].stats.defenses[i].val)
						fonts[0, unitTypes[1].stats.defenses[i].defenseType.ui] = blackFont;
					else
						fonts[0, unitTypes[1].stats.defenses[i].defenseType.ui] = boldFont;
				}
				if(unitTypes[1].stats.mp > 0)
				{
					if(units[1] != null)
					{
						strings[0,8] = units[1].state.unitType.stats.mp.ToString();
						fonts[0,8] = blackFont;
					}
					else
					{
						strings[0,8] = unitTypes[1].stats.mp.ToString();
						fonts[0,8] = blackFont;
					}
				}
				if(unitTypes[1].stats.range > 0)
				{
					strings[0,9] = unitTypes[1].stats.range.ToString();
					fonts[0,9] = blackFont;
				}
				// This overload takes the unit and the commander separately and is called even
				// when units[1] is null or undeployed.
				bonus = GameCommanders.GetCommanderShockBonus(units[1], commander, App.game.actualGameState);
				if(unitTypes[1].stats.shock + bonus > 0)
				{
					fonts[0,2] = blackFont;
					if(bonus == 0)
					{
						strings[0,2] = unitTypes[1].stats.shock.ToString();
						fonts[0,2] = blackFont;
					}
					else
					{
						strings[0,2] = (unitTypes[1].stats.shock + bonus).ToString();
						fonts[0,2] = boldFont;
					}
				}
				bonus = GameCommanders.GetCommanderAssaultBonus(units[1], commander, App.game.actualGameState);
				if(unitTypes[1].stats.assault + bonus > 0)
				{
					fonts[0,3] = blackFont;
					if(bonus == 0)
					{
						strings[0,3] = unitTypes[1].stats.assault.ToString();
						fonts[0,3] = blackFont;
					}
					else
					{
						strings[0,3] = (unitTypes[1].stats.assault + bonus).ToString();
						fonts[0,3] = boldFont;
					}
				}
				if(unitTypes[1].category.IsCategory(App.categories.land) && units[1] != null && units[1].IsDeployed())
				{
					strings[0,15] = units[1].state.hex.state.entrenchment.ToString();
					fonts[0,15] = blackFont;
				}
				if(units[1] != null)
				{
					strings[0,14] = (units[1].State(App.game.actualGameState).efficiency / 10).ToString();
					fonts[0,14] = blackFont;
				}
			}
			else
			{
				// Commander only
				units[1] = null;
				unitTypes[1] = null;
				
				// Unused slots are blank instead of "-", so the "+" prefix pass below skips them.
				for(int i=0; i<18; i++)
				{
					strings[0,i] = GeneralUI.emptyString;
					strings[1,i] = GeneralUI.emptyString;
					fonts[0,i] = blackFont;
					fonts[1,i] = blackFont;
				}
				
				// j is the next free entry in displayedStats, filled in the order weapons,
				// defenses, shock, assault, entrenchment.
				int j = 0;
                for (int i = 0; i < displayedStats.Length; i++)
                    displayedStats[i] = -1;
				for(int i=0; i<commander.type.stats.weapons.Count; i++)
				{
					Weapon weapon = commander.type.stats.weapons[i];
					if (weapon.weaponType.ui == -1)
						continue;
					// The commander's own weapons and defenses set the ids, so icons and tooltips
					// match its stat slots.
					ids[0,weapon.weaponType.ui] = weapon.weaponType.id;
					strings[0,weapon.weaponType.ui] = weapon.damage[0].ToString();
					fonts[0,weapon.weaponType.ui] = blackFont;
					displayedStats[j] = weapon.weaponType.ui;
					j++;
				}
				for(int i=0; i<commander.type.stats.defenses.Count; i++)
				{
					if (commander.type.stats.defenses[i].defenseType.ui == -1)
						continue;
					ids[0,commander.type.stats.defenses[i].defenseType.ui] = GameWeapons.weaponTypes.Count + commander.type.stats.defenses[i].defenseType.id;
					strings[0,commander.type.stats.defenses[i].defenseType.ui] = commander.type.stats.defenses[i].val.ToString();
					fonts[0,commander.type.stats.defenses[i].defenseType.ui] = blackFont;
					displayedStats[j] = commander.type.stats.defenses[i].defenseType.ui;
					j++;
				}
				if(commander.type.stats.shock > 0)
				{
					strings[0,2] = commander.type.stats.shock.ToString();
					fonts[0,2] = blackFont;
					displayedStats[j] = 2;
					j++;
				}
				if(commander.type.stats.assault > 0)
				{
					strings[0,3] = commander.type.stats.assault.ToString();
					fonts[0,3] = blackFont;
					displayedStats[j] = 3;
					j++;
				}
				// A negative entrenchment is shown too; it starts with "-" and so gets no "+"
				// prefix.
				if(commander.type.entrenchment != 0)
				{
					strings[0,15] = commander.type.entrenchment.ToString();
					fonts[0,15] = blackFont;
					displayedStats[j] = 15;
					j++;
				}

                //Added a + to positive values for legibility.
                for (int i = 0; i < strings.GetLength(1); i++ )
                    if ( strings[0,i] != GeneralUI.emptyString && !strings[0,i].StartsWith("-") )
                        strings[0, i] = "+" + strings[0, i];

			}
		}
		
		// A torpedo attacker, or a torpedo combat type on the current ability, makes the
		// defender's shown defense the submarine defense slot.
		if(prognosis)
		{
			if(units[0].state.unitType.torpedo || GeneralUI.gameUI.abilityCombatType == GameWeapons.GetCombatTypeByName("torpedo"))
				prognosisStats[3] = GameWeapons.GetDefenseTypeByName("submarine_defense").ui;
		}
	}
	
	/// <summary>
	/// Draws from the tables filled by Display and finds the hovered slot for the tooltip; the last
	/// matching hit test wins.
	/// </summary>
	private void OnGUI()
	{
		if(visible)
		{
			GUI.depth = depth;
				
			tooltip = string.Empty;
			
			// The compact view applies only when the simple stats setting is on and Init did not
			// force the full grid.
			if(Settings.simpleStats && !fullStats)
			{
                // Single column, or a commander: icon list with the offensive and defensive combat
                // type boxes underneath.
                if(unitTypes[1] == null || commander != null)
				{
					// The two boxes sit 106 pixels down, behind the labels DisplayCombatTypes
					// draws at +110.
					GUI.DrawTexture(new Rect(posX, posY + 106, 102, 21), combatTypeBox, ScaleMode.ScaleAndCrop, true);
					GUI.DrawTexture(new Rect(posX + 102, posY + 106, 102, 21), combatTypeBox, ScaleMode.ScaleAndCrop, true);
					DisplaySimpleStats();
					DisplayCombatTypes();
				}

				else
				{
					if(prognosis)
						DisplayPrognosisStats();
					else
					{
						// && binds tighter than ||, so the naval texture is used when either the
						// first unit type or the commander type has category id 1.
						if(unitTypes[0] != null && unitTypes[0].category.id == 1 || commander != null && commander.type.category.id == 1)
							GUI.DrawTexture(new Rect(posX, posY, panelNaval.width, panelNaval.height), panelNaval, ScaleMode.ScaleAndCrop, true);
						else
							GUI.DrawTexture(new Rect(posX, posY, panelLand.width, panelLand.height), panelLand, ScaleMode.ScaleAndCrop, true);
					
						for(int f=0; f<18; f++)
						{
							// Each slot's cell is 33.5 pixels wide and 35 high, with the two
							// columns offset 8 pixels either side; slot 8 is column 2, row 1, so
							// the left value sits at posX + 4 + 67 - 8, posY + 58.
							GUI.Label(new Rect(posX + 4 + (int)(33.5f * (f%6)) - 8, posY + 23 + 35 * (f/6), 30, 11), strings[0,f], fonts[0,f]);
							GUI.Label(new Rect(posX + 4 + (int)(33.5f * (f%6)) + 8, posY + 23 + 35 * (f/6), 30, 11), strings[1,f], fonts[1,f]);
							// The hit test covers the whole cell and always uses column 0's id, so
							// both columns share one tooltip per slot.
							if(GeneralUI.mouseX > posX + 4 + (int)(33.5f * (f%6)) && GeneralUI.mouseX < posX + 33 + 33.5f * (f%6) && GeneralUI.mouseY > posY + 2 + 35 * (f/6) && GeneralUI.mouseY < posY + 35 + 35 * (f/6))
								tooltip = "tooltip_stat_" + GeneralUI.statTooltips[ids[0,f]];
						}
						DisplayCombatTypes();
					}
				}
			}
			else
			{
				// In the full view the background is drawn first in every case, then one or two
				// columns of labels.
				if(unitTypes[0] != null && unitTypes[0].category.id == 1 || commander != null && commander.type.category.id == 1)
					GUI.DrawTexture(new Rect(posX, posY, panelNaval.width, panelNaval.height), panelNaval, ScaleMode.ScaleAndCrop, true);
				else
					GUI.DrawTexture(new Rect(posX, posY, panelLand.width, panelLand.height), panelLand, ScaleMode.ScaleAndCrop, true);
				if(unitTypes[1] == null || commander != null)
				{
					for(int f=0; f<18; f++)
					{
                       // Full-grid cells are 34 pixels wide; slot 13 is column 1, row 2, drawn at
                       // posX + 37, posY + 93.
                       GUI.Label(new Rect(posX + 3 + 34 * (f % 6), posY + 23 + 35 * (f / 6), 30, 11), strings[0, f], fonts[0, f]);
						if(GeneralUI.mouseX > posX + 2 + 34 * (f%6) && GeneralUI.mouseX < posX + 33 + 34 * (f%6) && GeneralUI.mouseY > posY + 2 + 35 * (f/6) && GeneralUI.mouseY < posY + 35 + 35 * (f/6))
							tooltip = "tooltip_stat_" + GeneralUI.statTooltips[ids[0,f]];
					}
				}
				else
				{
					for(int f=0; f<18; f++)
					{
						// Two columns share a cell, offset 10 pixels left and right of the
						// single-column position.
						GUI.Label(new Rect(posX + 3 + 34 * (f%6) - 10, posY + 23 + 35 * (f/6), 30, 11), strings[0,f], fonts[0,f]);
						GUI.Label(new Rect(posX + 3 + 34 * (f%6) + 10, posY + 23 + 35 * (f/6), 30, 11), strings[1,f], fonts[1,f]);
						if(GeneralUI.mouseX > posX + 2 + 34 * (f%6) && GeneralUI.mouseX < posX + 33 + 34 * (f%6) && GeneralUI.mouseY > posY + 2 + 35 * (f/6) && GeneralUI.mouseY < posY + 35 + 35 * (f/6))
							tooltip = "tooltip_stat_" + GeneralUI.statTooltips[ids[0,f]];
					}
				}
				DisplayCombatTypes();
			}

			// A hit test tooltip from this panel beats GUI.tooltip from the icon buttons; neither
			// is set while the rename panel is visible.
			if(!GeneralUI.renamePanel.visible)
			{
				if(tooltip != string.Empty)
					Tooltip.Set(tooltip);
				else
					Tooltip.Set(GUI.tooltip);
			}
		}
	}
	
	/// <summary>
	/// Lays out up to ten cells in five columns and two rows, 40 by 53 pixels, skipping -1 entries.
	/// </summary>
	private void DisplaySimpleStats()
	{
		for(int i=0; i<displayedStats.Length; i++)
		{
			if(displayedStats[i] != -1)
			{
				// The empty-style button carries the icon and tooltip through GUIContent, which
				// OnGUI reads via GUI.tooltip; entry 7 lands at column 2, row 1, posX + 81, posY +
				// 54.
				GUI.Button(new Rect(posX + 1 + 40 * (i%5), posY + 1 + 53 * (i/5), 41, 51), new GUIContent(GeneralUI.instance.statsSmall[ids[0,displayedStats[i]]], "tooltip_stat_" + GeneralUI.statTooltips[ids[0,displayedStats[i]]]), GeneralUI.instance.emptyStyle);
				GUI.Label(new Rect(posX + 1 + 40 * (i%5), posY + 33 + 53 * (i/5), 41, 16), strings[0,displayedStats[i]], largeStatsFont);
			}
		}
	}
	
	/// <summary>
	/// Draws a 2-by-2 block per side, 120 pixels apart: the chosen weapon and defense slots on top,
	/// two fixed slots below.
	/// </summary>
	private void DisplayPrognosisStats()
	{
		for(int f=0; f<2; f++)
		{
			GUI.Button(new Rect(posX + 1 + 120 * f, posY + 1, 41, 51), new GUIContent(GeneralUI.instance.statsSmall[ids[f,prognosisStats[f*2]]], "tooltip_stat_" + GeneralUI.statTooltips[ids[f,prognosisStats[f*2]]]), GeneralUI.instance.emptyStyle);
			GUI.Label(new Rect(posX + 1 + 120 * f, posY + 33, 41, 16), strings[f,prognosisStats[f*2]], largeStatsFont);
			GUI.Button(new Rect(posX + 41 + 120 * f, posY + 1, 41, 51), new GUIContent(GeneralUI.instance.statsSmall[ids[f,prognosisStats[f*2+1]]], "tooltip_stat_" + GeneralUI.statTooltips[ids[f,prognosisStats[f*2+1]]]), GeneralUI.instance.emptyStyle);
			GUI.Label(new Rect(posX + 41 + 120 * f, posY + 33, 41, 16), strings[f,prognosisStats[f*2+1]], largeStatsFont);
			// 3 + 11*f gives slot 3 (assault) for side 0 and slot 14 (efficiency) for side 1; slot
			// 2 beside it is shock for both sides.
			GUI.Button(new Rect(posX + 1 + 120 * f, posY + 53, 41, 51), new GUIContent(GeneralUI.instance.statsSmall[ids[f,3+11*f]], "tooltip_stat_" + GeneralUI.statTooltips[ids[f,3+11*f]]), GeneralUI.instance.emptyStyle);
			GUI.Label(new Rect(posX + 1 + 120 * f, posY + 85, 41, 16), strings[f,3+11*f], largeStatsFont);
			GUI.Button(new Rect(posX + 41 + 120 * f, posY + 53, 41, 51), new GUIContent(GeneralUI.instance.statsSmall[ids[f,2]], "tooltip_stat_" + GeneralUI.statTooltips[ids[f,2]]), GeneralUI.instance.emptyStyle);
			GUI.Label(new Rect(posX + 41 + 120 * f, posY + 85, 41, 16), strings[f,2], largeStatsFont);
		}
	}

	/// <summary>
	/// Offensive type in red on the left box, defensive type in green on the right, each with its
	/// own hover tooltip.
	/// </summary>
	private void DisplayCombatTypes()
	{
        GUI.Label(new Rect(posX + 4, posY + 110, 97, 13), combatTypes[0], redFont);
        GUI.Label(new Rect(posX + 103, posY + 110, 97, 13), combatTypes[1], greenFont);
		// The hover band, 108 to 125 pixels down, matches the boxes drawn at +106 with height 21.
		if(GeneralUI.mouseY > posY + 108 && GeneralUI.mouseY < posY + 125)
		{
			if(GeneralUI.mouseX > posX + 2 && GeneralUI.mouseX < posX + 101)
				tooltip = "tooltip_combattype_offensive";
			else if(GeneralUI.mouseX > posX + 102 && GeneralUI.mouseX < posX + 201)
				tooltip = "tooltip_combattype_defensive";
		}
	}
	
	// Converts stats that can be -, to a 999 int so that it will be converted to > the actual value
	private int StatToInt(string stat)
	{
		// Range text such as "4-10" also fails to parse, so it too maps to 999, while "7" returns
		// 7.
		int val = 0;
		if(!int.TryParse(stat, out val))
			return 999;
		else
			return val;
	}
}
