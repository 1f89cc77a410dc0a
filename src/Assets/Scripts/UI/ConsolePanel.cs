/*
 * Shows a modal text prompt in the immediate-mode GUI, reads a typed command and runs it against
 * game, editor, campaign or menu state. Start stores the one scene instance in a static field and
 * deactivates its GameObject, so the static Show and Hide can toggle it from anywhere; Start must
 * therefore run before either is called. While the panel is visible, Update turns off map and
 * cursor controls in scenario and editor modes. OnGUI draws the panel, edits the shared input
 * string and, on confirm or Return, passes the text to HandleCheat, plays a sound chosen by its
 * result and hides the panel. HandleCheat splits the text on spaces and matches the first word
 * against the commands of the current App.mode, then against a few commands accepted in any mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConsolePanel:MonoBehaviour
{
	/// <summary>
	/// Static, so the typed text is still in the field the next time the panel is shown; neither
	/// Show nor Hide clears it.
	/// </summary>
	static string input = string.Empty;
	/// <summary>
	/// Read by Update and OnGUI each frame; Show and Hide keep it equal to the active state of the
	/// instance's GameObject.
	/// </summary>
	static public bool visible;
	public Texture2D atlas;
	public Texture2D icon;
	public Texture2D buttonBg;

	/// <summary>
	/// Top-left corner of the 715x240 panel. posX is computed once in Start from the configured
	/// resolution, while posY is recomputed on every Show from the current screen height.
	/// </summary>
	static int posX, posY;

	public GUIStyle titleStyle, textStyle, editStyle;

	/// <summary>
	/// Set in Start and used by the static Show and Hide; it stays null until Start has run, so
	/// calling either before that throws.
	/// </summary>
	static ConsolePanel instance;

	public ConsolePanel() { }

	void Start()
	{
		// Integer centring, e.g. a width of 1920 gives (1920 - 715) / 2 = 1205 / 2 = 602.
		posX = (Settings.resolutionWidth - 715)/2;
		instance = this;
		// An inactive GameObject receives no Update or OnGUI calls, so the panel costs nothing
		// until Show reactivates it.
		instance.gameObject.SetActive(false);	
	}

	static public void Show()
	{
		visible = true;
		instance.gameObject.SetActive(visible);
		// Centres vertically, less the shared popup offset, e.g. height 1080 and offset 0 give
		// (1080 - 240) / 2 = 420.
		posY = (Screen.height - 240 - GeneralUI.popupHeightOffset)/2;
	}

	static public void Hide()
	{
		visible = false;				
		instance.gameObject.SetActive(visible);
	}

	void Update()
	{
		if (visible)
		{
			// Runs every frame while visible, so other code cannot switch the controls back on
			// while the prompt is open; Hide does not restore them.
			if (App.mode == App.modes.scenario || App.mode == App.modes.editor)
			{
				CursorActions.controlsActive = false;
				App.map.cameraControl.controlsActive = false;
			}
		}
	}

	void OnGUI()
	{
		if (visible)
		{
			// A lower GUI.depth draws on top of other OnGUI scripts, so the prompt covers the rest
			// of the interface.
			GUI.depth = -100;
						
			// The last Rect is a normalised sub-rectangle of the atlas, not pixels; the panel
			// background is drawn first so that everything after it lands on top.
			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 715, 240), atlas, new Rect(0.19238281f, 0, 0.6982422f, 0.234375f));

			GUI.Label(new Rect(posX + 236, posY + 32, 444, 20), Localisation.GetLocalText("console_title"), titleStyle);
			GUI.Label(new Rect(posX + 236, posY + 60, 444, 100), Localisation.GetLocalText("console_text"), textStyle);
			GUI.DrawTexture(new Rect(posX + 28, posY + 34, 170, 170), icon, ScaleMode.ScaleAndCrop, false, 0);
			// Drawn after the icon so that this second atlas region frames it.
			GUI.DrawTextureWithTexCoords(new Rect(posX + 14, posY + 19, 197, 202), atlas, new Rect(0, 0, 0.19238281f, 0.19726562f));
						
			// Immediate-mode GUI returns the edited text on each call, and storing it back is what
			// keeps keystrokes between frames.
			input = GUI.TextField(new Rect(posX + 236, posY + 127, 444, 24), input, editStyle);										
						
			GUI.DrawTexture(new Rect(posX + 223, posY + 172, 232, 44), buttonBg, ScaleMode.ScaleAndCrop, true, 0);
			// Fires on a click of the confirm button or on any key event for Return, so pressing
			// Enter in the text field also submits.
			if (GUI.Button(new Rect(posX + 465, posY + 174, 228, 40), Localisation.GetLocalText("confirm"), GeneralUI.instance.mainButton) || (Event.current.isKey && Event.current.keyCode == KeyCode.Return))
			{
				// A recognised command (true) plays the morse sound and anything else plays the
				// normal button sound; the panel closes in both cases.
				if (HandleCheat(input))
				{
					SoundPlayer.Play(SoundPlayer.enums.morse);
				}
				else
				{
					SoundPlayer.Play(SoundPlayer.enums.buttonMain);
				}
				Hide();
			}
			if (GUI.Button(new Rect(posX + 225, posY + 174, 228, 40), Localisation.GetLocalText("cancel"), GeneralUI.instance.mainButton))
			{
				Hide();
			}
		}
	}

	//Debug commands
	public bool HandleCheat(string cheat)
	{		
		// Splitting on single spaces means doubled spaces give empty entries, e.g. "#warbonds
		// 200" yields ["#warbonds", "", "200"] with length 3. Matching is case-sensitive except
		// for #news. The method returns true when a command ran and false when nothing matched or
		// a command rejected its arguments.
		string[] parameters = cheat.Split(' ');		

        // The mode branches exclude one another, and the common commands at the end are reached
        // only when the mode branch has not already returned.
        if (App.mode == App.modes.scenario)
        {
            // With no argument, or any argument count other than one, this acts as "on". A single
            // argument other than "on" or "off" changes nothing, yet the command still returns
            // true.
            if (parameters[0] == "#videomode")
            {
                if (parameters.Length == 2)
                {
                    if (parameters[1].Trim() == "on")
                    {
                        App.map.cameraControl.videoMode = true;
                        App.map.cameraControl.freeCamera = true;
                        App.map.effectManager.damageEffectDisabled = true;
                        GeneralUI.gameUI.UItemplate.Hide();
                        GeneralUI.gameUI.minimap.visible = false;
                    }
                    else if (parameters[1].Trim() == "off")
                    {
                        App.map.cameraControl.videoMode = false;
                        App.map.cameraControl.freeCamera = false;
                        App.map.effectManager.damageEffectDisabled = false;
                        GeneralUI.gameUI.UItemplate.Show();
                        GeneralUI.gameUI.minimap.visible = true;
                    }
                }
                else
                {
                    App.map.cameraControl.videoMode = true;
                    App.map.cameraControl.freeCamera = true;
                    App.map.effectManager.damageEffectDisabled = true;
                    GeneralUI.gameUI.UItemplate.Hide();
                    GeneralUI.gameUI.minimap.visible = false;
                }
                return true;

            }
            // Without a selected unit, a numeric argument chooses the unit to follow by id, and no
            // argument clears following with -1. A non-numeric argument makes TryParse write 0, so
            // id 0 is looked up.
            if (parameters[0] == "#followcam")
            {
                Unit unit = GeneralUI.gameUI.selectedUnit;
                if (unit == null)
                {
                    int unitId = -1;
                    if (parameters.Length == 2)
                    {
                        int.TryParse(parameters[1], out unitId);
                    }
                    if (unitId != -1)
                    {
                        unit = App.game.scenario.GetUnitById(unitId, App.game.actualGameState);
                        App.map.cameraControl.followUnit = unit.id;
                        return true;
                    }
                    else
                    {
                        App.map.cameraControl.followUnit = -1;
                        return true;
                    }
                }
                
                // With a unit selected, "on" or no argument follows it and "off" stops following;
                // any other single word leaves the camera unchanged.
                if (parameters.Length == 2)
                {
                    if (parameters[1].Trim() == "on")
                    {
                        App.map.cameraControl.followUnit = unit.id;
                    }
                    else if (parameters[1].Trim() == "off")
                    {
                        App.map.cameraControl.followUnit = -1;
                    }
                }
                else
                {
                    App.map.cameraControl.followUnit = unit.id;
                }
                return true;

            }
            // Same on/off/default-on pattern as #videomode, but only the free camera flag changes.
            if (parameters[0] == "#freecam")
            {
                if (parameters.Length == 2)
                {
                    if (parameters[1].Trim() == "on")
                    {
                        App.map.cameraControl.freeCamera = true;
                    }
                    else if (parameters[1].Trim() == "off")
                    {
                        App.map.cameraControl.freeCamera = false;
                    }
                }
                else
                {
                    App.map.cameraControl.freeCamera = true;
                }
                return true;

            }
            // Same pattern again, and it toggles only the damage-effect flag.
            if (parameters[0] == "#hidedamage")
            {
                if (parameters.Length == 2)
                {
                    if (parameters[1].Trim() == "on")
                    {
                        App.map.effectManager.damageEffectDisabled = true;
                    }
                    else if (parameters[1].Trim() == "off")
                    {
                        App.map.effectManager.damageEffectDisabled = false;
                    }
                }
                else
                {
                    App.map.effectManager.damageEffectDisabled = true;
                }
                return true;
            }
            //Dev requested debug commands
            if (App.game.gameType == App.gameTypes.hotseat || Application.isEditor)
            {
                // Runs for every input that reaches this block, before the command is identified,
                // so even an unmatched entry clears the selection.
                CursorActions.SetSelectedUnit(null);

                if (parameters[0] == "#igotnukes")//instant scenario victory
                {
                    // Sets the flag first and then queues a seed action before the end-phase
                    // action; the seed is the clock tick count cast down to int.
                    App.game.scenario.giveWin = true;
                    ActionManager.AddAction(new ActionsNamespace.RandomSeedAction((int)System.DateTime.Now.Ticks));
                    ActionManager.AddAction(new ActionsNamespace.EndPhaseAction());
                    return true;
                }
                if (parameters[0] == "#whiteflag")//instant scenario defeat
                {
                    // Sets the outcome before the game-over handler runs, which lets that handler
                    // see it.
                    App.game.scenario.outcome = 0;
                    GeneralUI.gameUI.OnGameOver();
                    return true;
                }
                if (parameters[0] == "#orbitalcommand")//reveal de map (no fog of war)
                {
                    // Sets the persistent flag, reveals all hexes to the player alliance in the
                    // current state, then updates the fog-of-war display.
                    App.game.scenario.noFoW = true;
                    GameLOS.RevealAll(App.game.scenario.playerAlliance, App.game.actualGameState);
                    App.map.FoW.Update();
                    return true;
                }
                if (parameters[0] == "#johnconnor")//disable AI
                {
                    AI.disabled = true;
                    return true;
                }
                if (parameters[0] == "#iamback")//enable AI
                {
                    AI.disabled = false;
                    return true;
                }
                if (parameters[0] == "#warbonds")//receive IU
                {
                    // The default is used only when no argument is given. A non-numeric argument
                    // makes TryParse write 0, so "#warbonds x" adds nothing.
                    int amount = 500;
                    if (parameters.Length > 1)
                    {
                        int.TryParse(parameters[1], out amount);
                    }

                    Faction faction = null;
                    // A faction name is read only when there are exactly three parts, e.g.
                    // "#warbonds 200 Name". With no name or an unknown one, every faction of the
                    // player alliance receives the amount.
                    if (parameters.Length == 3)
                    {
                        faction = App.game.scenario.GetFactionByName(parameters[2]);
                    }

                    if (faction != null)
                    {
                        faction.AddResources(amount, App.game.actualGameState);
                    }
                    else
                    {
                        foreach (Faction f in App.game.scenario.playerAlliance.factions)
                        {
                            f.AddResources(amount, App.game.actualGameState);
                        }
                    }
                    return true;
                }
                if (parameters[0] == "#income")//receive IU income
                {
                    // With one numeric argument, each player-alliance faction gets that much added
                    // income; otherwise the income added is 10, or 0 when the argument is
                    // non-numeric.
                    int amount = 10;
                    if (parameters.Length == 2)
                    {
                        int.TryParse(parameters[1], out amount);
                    }                    
                 
                    foreach (Faction f in App.game.scenario.playerAlliance.factions)
                    {
                        f.AddIncome(amount, App.game.actualGameState);
                    }
                    return true;
                }
                if (parameters[0] == "#shockandawe")
                {
                    // Unlocks a fixed commander type id for the first faction of the player
                    // alliance.
                    GameCommanders.UnlockCommander(App.GetCommanderTypeById(61), App.game.scenario.playerAlliance.factions[0], App.game.actualGameState);
                    return true;
                }
                if (parameters[0] == "#officerondeck")//unlock commander
                {
                    int commanderId = -1;
                    // Exactly one argument is required and any other count returns false; the
                    // commander is unlocked for the first faction of the player alliance.
                    if (parameters.Length == 2)
                    {
                        int.TryParse(parameters[1], out commanderId);

                        Faction faction = App.game.scenario.playerAlliance.factions[0];
                        if (parameters.Length == 3)
                        {
                            faction = App.game.scenario.GetFactionByName(parameters[2]);
                            if (faction == null)
                            {
                                return false;
                            }
                        }

                        GameCommanders.UnlockCommander(App.GetCommanderTypeById(commanderId), App.game.scenario.playerAlliance.factions[0], App.game.actualGameState);
                    }
                    else
                    {
                        return false;
                    }
                    return true;
                }                
                if (parameters[0] == "#overtime")//add turns
                {
                    // Adds to the turn limit rather than setting it, e.g. the default adds 10 and
                    // "#overtime 5" adds 5.
                    int turns = 10;
                    if (parameters.Length == 2)
                    {
                        int.TryParse(parameters[1], out turns);
                    }                                        
                    
                    App.game.scenario.turnLimit+= turns;
                    return true;
                }
                if (parameters[0] == "#variable")
                {
                    // Expects a variable name and an integer value; int.Parse throws when the
                    // value is missing or not an integer.
                    App.game.scenario.SetCampaignVariable(parameters[1], int.Parse(parameters[2]));
                    return true;
                }
                if (parameters[0] == "#landcp")//+land CP
                {
                    // Adds to command slot 0 for each player-alliance faction and reports the
                    // added amount, not the new total, to the UI. #navalcp and #aircp below do the
                    // same for slots 1 and 2.
                    int number = 10;
                    if (parameters.Length == 2)
                    {
                        int.TryParse(parameters[1], out number);
                    }

                    foreach (Faction f in App.game.scenario.playerAlliance.factions)
                    {
                        f.SetState(App.game.actualGameState).command[0] = f.state.command[0] + number;
                        GeneralUI.gameUI.OnCommandPointsChange(f, number);
                    }
                    return true;
                }
                if (parameters[0] == "#navalcp")//+naval CP
                {
                    int number = 10;
                    if (parameters.Length == 2)
                    {
                        int.TryParse(parameters[1], out number);
                    }

                    foreach (Faction f in App.game.scenario.playerAlliance.factions)
                    {
                        f.SetState(App.game.actualGameState).command[1] = f.state.command[1] + number;
                        GeneralUI.gameUI.OnCommandPointsChange(f, number);
                    }
                    return true;
                }
                if (parameters[0] == "#aircp")//+air CP
                {
                    int number = 10;
                    if (parameters.Length == 2)
                    {
                        int.TryParse(parameters[1], out number);
                    }

                    foreach (Faction f in App.game.scenario.playerAlliance.factions)
                    {
                        f.SetState(App.game.actualGameState).command[2] = f.state.command[2] + number;
                        GeneralUI.gameUI.OnCommandPointsChange(f, number);
                    }
                    return true;
                }
                if (parameters[0] == "#puppetmaster")//control faction AIs
                {
                    App.scenarioController.controlAllAlliances = true;
                    return true;
                }
                if (parameters[0] == "#stimpack")//heal unit
                {
                    // Strength is set, not added to. No argument gives 10; a numeric argument is
                    // multiplied by 10, so "#stimpack 5" gives 50; a non-numeric argument makes
                    // TryParse write 0, so strength becomes 0.
                    int amount = 10;
                    if (parameters.Length == 2 && int.TryParse(parameters[1], out amount))
                    {
                   		amount *= 10;
                    }

                    Unit unit = null;
                    // The target is the selected unit, else the unit of the selected hex in the
                    // slot given by fieldView, else the unit in the other slot of the two. The
                    // unit commands below repeat this lookup.
                    if (GeneralUI.gameUI.selectedUnit != null)
                    {
                        unit = GeneralUI.gameUI.selectedUnit;
                    }
                    else if (GeneralUI.gameUI.selectedHex != null)
                    {
                        unit = GeneralUI.gameUI.selectedHex.state.units[App.map.fieldView];
                        if (unit == null)
                        {
                            unit = GeneralUI.gameUI.selectedHex.state.units[1 - App.map.fieldView];
                        }
                    }
                    if (unit != null)
                    {
                        unit.SetState(App.game.actualGameState).strength = amount;
                        // Caps the result, e.g. "#stimpack 25" first sets 250 and then clamps it
                        // to 200.
                        if (unit.state.strength > 200)
                        {
                            unit.SetState(App.game.actualGameState).strength = 200;
                        }                        
                    }
                    return true;
                }
                if (parameters[0] == "#setaiteam")//set AI team
                {
                    Unit unit = null;
                    if (GeneralUI.gameUI.selectedUnit != null)
                    {
                        unit = GeneralUI.gameUI.selectedUnit;
                    }
                    else if (GeneralUI.gameUI.selectedHex != null)
                    {
                        unit = GeneralUI.gameUI.selectedHex.state.units[App.map.fieldView];
                        if (unit == null)
                        {
                            unit = GeneralUI.gameUI.selectedHex.state.units[1 - App.map.fieldView];
                        }
                    }
                    // Needs both a unit and an integer team id, and returns false when either is
                    // missing; int.Parse throws on a non-integer id.
                    if (unit != null && parameters.Length > 1)
                    {                        
                        unit.state.team = AI.GetAiTeamById(int.Parse(parameters[1]));
                        Debug.Log("Unit "+unit.state.unitType.name +" set to " + unit.state.team.name);
                        return true;
                    }
                    return false;
                }
                if (parameters[0] == "#beammeup")//recall unit
                {
                    Unit unit = null;
                    if (GeneralUI.gameUI.selectedUnit != null)
                    {
                        unit = GeneralUI.gameUI.selectedUnit;
                    }
                    else if (GeneralUI.gameUI.selectedHex != null)
                    {
                        unit = GeneralUI.gameUI.selectedHex.state.units[App.map.fieldView];
                        if (unit == null)
                        {
                            unit = GeneralUI.gameUI.selectedHex.state.units[1 - App.map.fieldView];
                        }
                    }
                    if (unit != null)
                    {                        
                        // With no unit found nothing happens, but the command still returns true.
                        unit.Undeploy(App.game.actualGameState);                        
                    }
                    return true;
                }
                if (parameters[0] == "#ragequit")//kill unit
                {
                    Unit unit = null;
                    if (GeneralUI.gameUI.selectedUnit != null)
                    {
                        unit = GeneralUI.gameUI.selectedUnit;
                    }
                    else if (GeneralUI.gameUI.selectedHex != null)
                    {
                        unit = GeneralUI.gameUI.selectedHex.state.units[App.map.fieldView];
                        if (unit == null)
                        {
                            unit = GeneralUI.gameUI.selectedHex.state.units[1 - App.map.fieldView];
                        }
                    }
                    if (unit != null)
                    {                        
                        // Read before Die is called, so the animation and death notification
                        // depend on whether the unit was on the map when it was killed.
                        bool deployed = unit.IsDeployed();
                        unit.Die(App.game.actualGameState);                        
                        if (deployed)
                        {
                            List<List<int>> deaths = new List<List<int>>();
                            deaths.Add(new List<int>(new int[] { unit.id }));
                            // The second argument is true when the unit's hex is not visible to
                            // the player alliance, and the death sequence is chained after the
                            // current animation sequence.
                            Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.die, !unit.state.hex.state.IsVisible(App.game.scenario.playerAlliance), unit, null, Map.GetAnimationControl().currentSequence);
                            GeneralUI.gameUI.OnUnitDeath(unit, unit.state.carriedBy, unit.state.hex);
                        }
                    }
                    return true;
                }
                if (parameters[0] == "#trigger")
                {
                    if (parameters.Length>1)
                    {
                        // "list" logs each trigger as "[id] name", with " [active]" added when it
                        // is active.
                        if (parameters[1]=="list")
                        {
                            foreach (Trigger t in App.game.scenario.triggers)
                            {
                                string s = "[" + t.id + "] " + t.name;
                                if (t.active)
                                {
                                    s += " [active]";
                                }
                                Debug.Log(s);
                            }
                        }
                        else
                        {
                            // Matches by numeric id or by lower-cased name and executes the first
                            // match in list order. For a non-numeric name TryParse writes 0, so a
                            // trigger with id 0 also matches. The list branch and an unmatched
                            // name fall through to the final false.
                            int id = -1;
                            int.TryParse(parameters[1], out id);
                            string name = parameters[1].Trim().ToLower();
                            Trigger trigger = null;
                            foreach (Trigger t in App.game.scenario.triggers)
                            {                                
                                if (t.id == id || t.name.ToLower() == name)
                                {
                                    trigger = t;
                                    break;
                                }
                            }
                            if (trigger!=null)
                            {
                                Debug.Log("Executing trigger: " + trigger.name);
                                trigger.Execute(Trigger.events.any);
                                return true;
                            }
                        }                        
                    }
                }
                else if (parameters[0] == "#quackquack")
                {
                    // Returns false when the validity check fails. Otherwise it purchases the unit
                    // and deploys it only when a hex is selected, slot 0 of that hex is empty and
                    // its terrain is unfrozen water.
                    if (LockedModels.IsValid_RubberDuck())
                    {
                        Faction faction = App.game.scenario.playerAlliance.factions[0];
                        Actions.PurchaseUnit(faction, App.GetUnitTypeByName("floating_device"), null, -1);

                        Hex targetHex = GeneralUI.gameUI.selectedHex;
                        if (targetHex != null && targetHex.state.units[0] == null && targetHex.GetTerrainType().IsUnfrozenWater(App.game.actualGameState))
                        {
                            // Takes the last entry of the faction's unit list as the unit just
                            // purchased.
                            Unit unit = faction.state.units[faction.state.units.Count - 1];
                            Actions.DeployUnit(unit, targetHex);
                        }
                    }
                    else
                    {
                        return false;
                    }
                    return true;
                }                
            }
        }
        else if (App.mode == App.modes.campaign)
        {
            if (parameters[0]=="#variable")
            {
                // Same argument rules as the scenario #variable, but it writes a campaign variable
                // instead.
                App.game.campaign.SetVariable(parameters[1], int.Parse(parameters[2]));
                return true;
            }
            if (parameters[0] == "#epiphany")
            {
                // Sets, not adds, specialisation points for every faction of the first core, then
                // selects that core's first faction in the specialisation panel; a non-numeric
                // argument gives 0.
                int amount = 100;
                if (parameters.Length > 1)
                {
                    int.TryParse(parameters[1], out amount);
                }                

                foreach (Faction f in App.game.campaign.cores[0].factions)
                {
                    f.specialisationPoints = amount;
                }

                GeneralUI.campaignUI.specialisationPanel.SelectFaction(App.game.campaign.cores[0].factions[0]);                
               
                return true;
            }
            if (parameters[0] == "#timetravel")
            {
                if (parameters.Length > 1)
                {                                        
                    // Converts years at 356 days each, e.g. "#timetravel 2" advances 712 days.
                    // Without an argument nothing runs and the method ends in false.
                    int years = 1;
                    int.TryParse(parameters[1], out years);
                    App.game.campaign.currentDate.AdvanceDays(years * 356);
                    return true;
                }
            }
        }
        else if (App.mode == App.modes.editor)
        {
            if (parameters[0] == "#crop")
            {                
                // Needs four integer arguments, which are passed in order to the crop routine
                // together with the new-map panel's default terrain; int.Parse throws on a missing
                // or non-integer argument.
                CropMap.Crop(int.Parse(parameters[1]), int.Parse(parameters[2]), int.Parse(parameters[3]), int.Parse(parameters[4]), GeneralUI.editorUI.newMapPanel.defaultTerrain);                
                return true;
            }            

            if (parameters[0] == "#copyterrain")
            {                
                // The third argument counts as true only when it is exactly "true".
                CopyTerrain.Copy(parameters[1], App.docsFolder + "Scenarios/", (parameters[2] == "true")?true:false);                
                return true;
            }
            if (App.developer || Application.isEditor)
            {
                // Available only to developers or in the editor; the name is trimmed before the
                // content lookup.
                if (parameters[0] == "#dlc")
                {
                    App.game.content = ContentManager.GetContentByName(parameters[1].Trim());
                    return true;
                }
            }
            if (parameters[0] == "#stats")
            {
                // For every scenario faction, units whose core is not -1 add to the "core" totals
                // and all others to the "aux" totals, both for production cost and for command
                // cost. Two log lines are written per faction.
                Dictionary<Faction, int> unitValuesFF = new Dictionary<Faction, int>();
                Dictionary<Faction, int> unitValuesCP = new Dictionary<Faction, int>();
                Dictionary<Faction, int> commandValuesFF = new Dictionary<Faction, int>();
                Dictionary<Faction, int> commandValuesCP = new Dictionary<Faction, int>();

                foreach (Faction faction in App.game.scenario.factions)
                {
                    commandValuesFF.Add(faction, 0);
                    unitValuesFF.Add(faction, 0);
                    commandValuesCP.Add(faction, 0);
                    unitValuesCP.Add(faction, 0);
                    foreach (Unit unit in faction.state.units)
                    {
                        if (unit.core != -1)
                        {
                            commandValuesFF[faction] += GameProduction.GetUnitCost(unit, App.game.actualGameState);
                            commandValuesCP[faction] += unit.GetCommandCost(App.game.actualGameState);                                
                                
                        }
                        else
                        {
                            unitValuesFF[faction] += GameProduction.GetUnitCost(unit, App.game.actualGameState);
                            unitValuesCP[faction] += unit.GetCommandCost(App.game.actualGameState);
                        }
                    }
                    Debug.Log(faction.factionType.name +" RP: core = " + commandValuesFF[faction] +", aux = " +unitValuesFF[faction]);
                    Debug.Log(faction.factionType.name + " CP: core = " + commandValuesCP[faction] + ", aux = " + unitValuesCP[faction]);
                }
                 
                return true;
            }           
        }
        else if (App.mode == App.modes.menu)
        {
            if (parameters[0] == "#gimmeall")//unlock all content
            {
                // Unlocks the scenarios and then refreshes the scenario list so the change shows
                // at once.
                UnlockScenarios.UnlockAll();
                GeneralUI.menuUI.singleplayerPanel.scenarioPanel.UpdateScenarios();                                
                return true;
            }
            if (parameters[0] == "#patch" && parameters.Length>1)
            {
                bool inGameInstall = false;
                // A third argument "instant" turns on in-game installation, and the trimmed second
                // argument names the update to download.
                if (parameters.Length > 2 && parameters[2].Trim() == "instant")
                {
                    inGameInstall = true;
                }
                // The download runs on a separate thread so that OnGUI does not block; the
                // delegate captures the parameters array and the flag.
                new System.Threading.Thread(delegate () { AutoPatcher.DownloadUpdate(parameters[1].Trim(), App.version, GeneralUI.emptyString, inGameInstall); }).Start();
                return true;
            }
			if (parameters[0] == "#seed")//random seed setting
			{
                // Only the first visible panel among skirmish, PBEM and hotseat setup gets the
                // seed, and the command returns true even when none is visible. With no argument a
                // random seed is drawn.
                if (GeneralUI.menuUI.singleplayerPanel.skirmishPanel.visible)
                {
                    if (parameters.Length == 1)
                    {
                        GeneralUI.menuUI.singleplayerPanel.skirmishPanel.SetSeed(Random.Range(int.MinValue, int.MaxValue));
                    }
                    else
                    {
                        GeneralUI.menuUI.singleplayerPanel.skirmishPanel.SetSeed(int.Parse(parameters[1]));
                    }
                }
                else if (GeneralUI.menuUI.pbemPanel.gameSetupPanel.visible)
                {
                    if (parameters.Length == 1)
                    {
                        GeneralUI.menuUI.pbemPanel.gameSetupPanel.SetSeed(Random.Range(int.MinValue, int.MaxValue));
                    }
                    else
                    {
                        GeneralUI.menuUI.pbemPanel.gameSetupPanel.SetSeed(int.Parse(parameters[1]));
                    }
                }
                else if (GeneralUI.menuUI.hotseatPanel.gameSetupPanel.visible)
                {
                    if (parameters.Length == 1)
                    {
                        GeneralUI.menuUI.hotseatPanel.gameSetupPanel.SetSeed(Random.Range(int.MinValue, int.MaxValue));
                    }
                    else
                    {
                        GeneralUI.menuUI.hotseatPanel.gameSetupPanel.SetSeed(int.Parse(parameters[1]));
                    }
                }
				return true;
			}
            // The only command matched after trimming and lower-casing, so "#NEWS 3" also works;
            // an argument is required, and a non-numeric one falls through to false.
            if (parameters[0].Trim().ToLower() == "#news")//debug news
            {
                int id = -1;
                if (int.TryParse(parameters[1].Trim(), out id))
                {
                    GeneralUI.menuUI.onlineNews.GetNews(id);                    
                    return true;
                }
            }            
        }

        //common commands
        if (parameters[0] == "#counters")
        {
            // "on" or no argument turns counters on and "off" turns them off; any other single
            // word changes nothing but still returns true.
            if (parameters.Length == 2)
            {
                if (parameters[1].Trim() == "on")
                {                    
                    Settings.enableCounters = true;
                }
                else if (parameters[1].Trim() == "off")
                {                    
                    Settings.enableCounters = false;
                }
            }
            else
            {
                Settings.enableCounters = true;
            }
            return true;
        }        
        if (parameters[0] == "#host")//hostTCPIP
        {
            // Replaces any existing router and creates a chat and a TCP player for the local side.
            App.tcpip = new TCPRouter();
            App.tcpip.chatGame = new Chat(true);
            App.online.player = Player.NewTCPPlayer();
            return true;
        }
        if (parameters[0] == "#join")//joinTCPIP
        {
            // The setup runs only with exactly one argument, yet the command returns true in
            // either case.
            if (parameters.Length==2)
            {                
                App.tcpip = new TCPRouter();
                App.tcpip.chatGame = new Chat(true);
                App.online.player = Player.NewTCPPlayer();                                
            }
            return true;
        }

        // Reached when neither the branch for the current mode nor any common command returned.
        return false;
	}
}
