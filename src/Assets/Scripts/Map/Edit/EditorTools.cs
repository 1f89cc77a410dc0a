/*
 * Runs the scenario map editor's mouse and keyboard handling. Each frame it raycasts the cursor
 * onto the map to find the hovered hex and edge, shows hover and edge markers, and turns clicks,
 * drags and right-clicks into edits chosen by the editor UI's current mode: terrain painting, unit
 * placement and cargo, roads, rails, rivers, escarpments, capture, deploy and exit points, supply,
 * and decorations. Edits write straight into hex fields and the actual game state and redraw
 * through the 2D generator. Touched hexes are queued in terrainChanges so the minimap is refreshed
 * in one batch on a later frame. Other editor panels call the Set...Func methods to enter a pick
 * mode and receive the clicked hex, unit, unit type or trigger through a stored delegate. Start
 * must run before anything that uses instance or the deploy marker shader.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorTools : MonoBehaviour
{
    /// <summary>
    /// Shown over the selected unit's hex. It is moved when a unit is selected, moved or loaded
    /// into a carrier, and hidden when nothing is selected.
    /// </summary>
    public GameObject selectMarker;
    /// <summary>
    /// Positioned and toggled only by UpdateSelectedHex, for the hex picked with special tool 10.
    /// </summary>
    public GameObject selectHexMarker;
    /// <summary>
    /// Rotated to hoveredEdge * 60 degrees about the vertical axis. Its activeSelf also works as a
    /// flag: Update's highlight and click code reads it to choose between editing one edge and
    /// editing whole hexes.
    /// </summary>
    public GameObject hexEdgeMarker;
    public GameObject hexMarker;
    /// <summary>
    /// Instantiated into markers once for each hex or unit offered in a pick mode. ClearMarkers
    /// removes them.
    /// </summary>
    public GameObject hexPointerPrefab;
    /// <summary>
    /// Generic deploy marker. It is used when a deploy point has zero or several categories; the
    /// land, naval and air prefabs below are used when it has exactly one category.
    /// </summary>
    public GameObject deployMarker;
    public GameObject deployLandMarker;
    public GameObject deployNavalMarker;
    public GameObject deployAirMarker;

    /// <summary>
    /// Holds pick pointers and deploy-point markers together. ClearMarkers destroys every entry, so
    /// clearing one kind also clears the other.
    /// </summary>
    public List<GameObject> markers = new List<GameObject>();
    /// <summary>
    /// Hover markers for the hexes under the cursor or brush. UpdateHexHighlighting rebuilds the
    /// list and ClearHexHighlighting destroys it.
    /// </summary>
    public List<GameObject> highlights = new List<GameObject>();
    /// <summary>
    /// Hexes whose minimap pixels need refreshing. Entries can repeat, and each entry is passed to
    /// UpdateHexTerrain before the list is cleared.
    /// </summary>
    List<Hex> terrainChanges = new List<Hex>();

    const bool allFacings = false;

    /// <summary>
    /// World x and z of the last raycast hit. They keep their old values on frames where the ray
    /// hits nothing.
    /// </summary>
    public float MouseX;
    public float MouseY;

    /// <summary>
    /// True while a left-button terrain stroke is in progress. Only the first hex of a stroke takes
    /// the undo snapshot.
    /// </summary>
    public bool mouseDown;

    public Hex hoveredHex;
    /// <summary>
    /// Edge index 0 to 5 from GetSelectedEdge. It is recomputed only in modes that show the edge
    /// marker, so in other modes it keeps the last computed value. Right-click removal of roads,
    /// rails, rivers and escarpments reads it.
    /// </summary>
    public int hoveredEdge;
    /// <summary>
    /// The hex hovered on the previous frame. A held button paints again only when the hovered hex
    /// differs from this one.
    /// </summary>
    public Hex prevHoveredHex;

    public Unit selectedUnit;
    public Hex selectedHex;

    /// <summary>
    /// Cache used by UpdateHexHighlighting. Highlights are rebuilt only when the hovered hex or
    /// brush size differs from these values.
    /// </summary>
    Hex lastHighlighted;
    int lastbrushSize;

    /// <summary>
    /// Set to this component in Start. DeselectUnit, SetHexSelectFunc, SetUnitSelectFunc and
    /// DisplayDeployMarkers reach the marker prefabs through it.
    /// </summary>
    public EditorTools instance;

    /// <summary>
    /// Callbacks stored by the Set...Func methods and invoked by the matching Execute...Func
    /// methods. Each stays null until its setter has run.
    /// </summary>
    public HexSelectFunc hexSelectFunc;
    public UnitSelectFunc unitSelectFunc;
    public UnitTypeSelectFunc unitTypeSelectFunc;
    public TriggerSelectFunc triggerSelectFunc;

    // Use this for initialization
    void Start()
    {
        // deployMarkerShader is looked up by name here. Every deploy marker created later is given
        // this shader.
        instance = this;
        deployMarkerShader = Shader.Find("GGG/Hex Marker Transparent");
    }

    // Update is called once per frame
    void Update()
    {
        // While controls are inactive, only the else branch runs; it hides the edge marker and
        // clears hover highlights.
        if (CursorActions.controlsActive)
        {
            // Edits made later in this same Update are queued after this check, so they are sent
            // to the minimap on a following frame. No flush happens on the frame the left button
            // goes down; the whole batch is followed by one ApplyMapChanges call.
            if (terrainChanges.Count > 0 && !Input.GetMouseButtonDown(0)) {
                foreach (Hex hex in terrainChanges) {
                    GeneralUI.editorUI.minimap.UpdateHexTerrain(hex);
                }
                terrainChanges.Clear();
                GeneralUI.editorUI.minimap.ApplyMapChanges();
            }
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            bool isHit = Physics.Raycast(ray, out hit);

            // The previous value is kept before overwriting so the drag test below can tell
            // whether the cursor has moved to another hex.
            prevHoveredHex = hoveredHex;

            if (isHit)
            {
                MouseX = hit.point.x;
                MouseY = hit.point.z;

                // The hit point's x and z are converted to column and row. The result indexes
                // Map.GetHex as [0] = x and [1] = y.
                int[] hexCoords = Map.GetHexCoords(hit.point.x, hit.point.z);
                hoveredHex = Map.GetHex(hexCoords[0], hexCoords[1]);
            }
            else
            {
                hoveredHex = null;
            }

            if (Input.GetKeyDown("r") && hoveredHex != null)
            {
                // The R key rotates every unit in both slots of the hovered hex, skipping units
                // whose type has fixed facing.
                for (int i = 0; i < 2; i++)
                {
                    Unit unit = hoveredHex.State(App.game.actualGameState).units[i];
                    if (unit != null && !(unit.state.unitType.fixedFacing))
                    {
                        GeneralUI.editorUI.unsavedChanges = true;
                        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                        {
                            // rotate by small amount
                            float rotation = 0;

                            // Formation-rotating types read the rotation of the whole models
                            // transform. Other types read the first model's transform.
                            if (unit.state.unitType.rotateFormation)
                            {
                                rotation = unit.visuals.models.transform.rotation.eulerAngles.y;
                            }
                            else
                            {
                                rotation = unit.visuals.models.modelId[0].transform.rotation.eulerAngles.y;
                            }

                            // Readings within 5 degrees of 90 or 270 are first pulled back by 30
                            // degrees, so the next step lands on a 60-degree grid. For example, 90
                            // becomes 60 and is then set to 120, while 0 simply becomes 60.
                            if (Mathf.Abs(((rotation + 360) % 360) - 90) < 5 || Mathf.Abs(((rotation + 360) % 360) - 270) < 5)
                            {
                                rotation -= 30;
                            }

                            // Each Shift+R press advances the model by 60 degrees, wrapping at
                            // 360. For example, 300 becomes 0.
                            unit.visuals.models.SetToRotation((rotation + 60) % 360);

                            // The facing byte comes from the rotation before the 60-degree step
                            // was added. For example, a reading of 120 sets the model to 180 and
                            // the facing to 0, while a reading of 30 gives facing 1.
                            if (rotation > 90 && rotation < 270)
                            {
                                unit.facing = 0;
                            }
                            else
                            {
                                unit.facing = 1;
                            }
                        }
                        else
                        {
                            // rotate
                            unit.facing = (byte)((unit.facing + 1) % 2);
                            // Plain R flips the facing byte between 0 and 1, then asks the visuals
                            // to snap to that facing.
                            unit.visuals.SetToFacing();
                        }

                        // For category 2 units, a child transform named "shadow" under the first
                        // model, if present, is refreshed once so it follows the new rotation.
                        if (unit.state.unitType.category.id == 2)
                        {
                            Transform shadow = unit.visuals.models.modelId[0].transform.Find("shadow");
                            if (shadow != null)
                            {
                                shadow.GetComponent<AirShadow>().UpdateOnce();
                            }
                        }
                    }
                }
            }

            if (hoveredHex != null)
            {
                if (GeneralUI.editorUI.mode == EditorUI.editModes.special)
                {
                    // Special tools 0 to 4 (two road types, rail, river, escarpment) work on hex
                    // edges, so the edge marker replaces the hex highlight while one of them is
                    // chosen.
                    if (GeneralUI.editorUI.selectedSpecial >= 0 && GeneralUI.editorUI.selectedSpecial <= 4)
                    {
                        hoveredEdge = GetSelectedEdge();

                        hexEdgeMarker.SetActive(true);
                        hexEdgeMarker.transform.position = hoveredHex.coordinates;
                        hexEdgeMarker.transform.rotation = Quaternion.Euler(new Vector3(0, hoveredEdge * 60, 0));

                        // Hover highlights are removed while the edge marker is shown. When the
                        // marker is later hidden, the forced UpdateHexHighlighting call rebuilds
                        // them even if the hex has not changed.
                        ClearHexHighlighting();
                    }
                    else if (hexEdgeMarker.activeSelf)
                    {
                        hexEdgeMarker.SetActive(false);
                        UpdateHexHighlighting(hoveredHex, true);
                    }
                }

                if (GeneralUI.editorUI.mode == EditorUI.editModes.terrain)
                {
                    // For oriented terrain, the edge marker is used only when the cursor is more
                    // than 0.3 world units from the hex centre. Nearer the centre the normal
                    // whole-hex brush applies.
                    if (GeneralUI.editorUI.selectedTerrainType.orientated && (Vector3.Distance(hoveredHex.coordinates, new Vector3(MouseX, 0, MouseY)) > 0.3f))
                    {
                        hoveredEdge = GetSelectedEdge();

                        hexEdgeMarker.SetActive(true);
                        hexEdgeMarker.transform.position = hoveredHex.coordinates;
                        hexEdgeMarker.transform.rotation = Quaternion.Euler(new Vector3(0, hoveredEdge * 60, 0));

                        ClearHexHighlighting();
                    }
                    else if (hexEdgeMarker.activeSelf)
                    {
                        hexEdgeMarker.SetActive(false);
                        UpdateHexHighlighting(hoveredHex, true);
                    }
                }

                if (GeneralUI.editorUI.mode == EditorUI.editModes.objects)
                {
                    // Decorations whose terrain type is oriented are placed per edge. Both null
                    // checks are needed because either link can be missing.
                    if (GeneralUI.editorUI.selectedDecorationType != null && GeneralUI.editorUI.selectedDecorationType.terrainType != null && GeneralUI.editorUI.selectedDecorationType.terrainType.orientated)
                    {
                        hoveredEdge = GetSelectedEdge();

                        hexEdgeMarker.SetActive(true);
                        hexEdgeMarker.transform.position = hoveredHex.coordinates;
                        hexEdgeMarker.transform.rotation = Quaternion.Euler(new Vector3(0, hoveredEdge * 60, 0));

                        ClearHexHighlighting();
                    }
                    else if (hexEdgeMarker.activeSelf)
                    {
                        hexEdgeMarker.SetActive(false);
                        UpdateHexHighlighting(hoveredHex, true);
                    }
                }

                // Whole-hex hover highlighting runs only when no edge marker is showing.
                if (!hexEdgeMarker.activeSelf)
                {
                    UpdateHexHighlighting(hoveredHex);
                }

                // Releasing the button anywhere over the map ends the terrain stroke, so the next
                // press takes a fresh undo snapshot.
                if (!Input.GetMouseButton(0))
                {
                    mouseDown = false;
                }

                // An edit fires on the frame the button goes down, and again while it is held each
                // time the cursor enters a different hex. Holding still over one hex therefore
                // does not repeat the edit every frame.
                if (Input.GetMouseButtonDown(0) || (Input.GetMouseButton(0) && (prevHoveredHex == null || prevHoveredHex.id != hoveredHex.id)))
                {
                    if (GeneralUI.editorUI.mode == EditorUI.editModes.terrain)
                    {
                        GeneralUI.editorUI.unsavedChanges = true;
                        if (!mouseDown) {
                            // Before the first hex of a stroke is painted, the base terrain of
                            // every hex is copied into undoTerrain in hex-array order.
                            GeneralUI.editorUI.undoTerrain = new List<TerrainType>(App.game.scenario.hexes.Length);
                            for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
                                GeneralUI.editorUI.undoTerrain.Add(App.game.scenario.hexes[i].GetBaseTerrainType());
                            }
                        }
                        mouseDown = true;
                        // Edge painting writes the edge on both hexes that share it. Edge e on the
                        // hovered hex is edge (e + 3) % 6 on the neighbour, so edge 1 pairs with
                        // edge 4.
                        if (hexEdgeMarker.activeSelf && hoveredHex.links[hoveredEdge] != null)
                        {
                            PutTerrain(hoveredHex, GeneralUI.editorUI.selectedTerrainType, hoveredEdge);
                            PutTerrain(hoveredHex.links[hoveredEdge], GeneralUI.editorUI.selectedTerrainType, (hoveredEdge + 3) % 6);
                        }
                        else
                        {
                            // Brush size 1 paints just the hovered hex (range 0). Size 3 paints
                            // every hex within range 2.
                            List<Hex> neighbours = Map.GetHexesInRange(hoveredHex, GeneralUI.editorUI.brushSize - 1);
                            foreach (Hex hex in neighbours)
                            {
                                PutTerrain(hex, GeneralUI.editorUI.selectedTerrainType);
                            }
                        }

                    }
                    else if (GeneralUI.editorUI.mode == EditorUI.editModes.units)
                    {
                        if (selectedUnit != null && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
                        {
                            // The unit can only move into the slot of its own category field on
                            // the target hex. Nothing happens if that slot is occupied or the hex
                            // is outside the map boundaries.
                            if (hoveredHex.SetState(App.game.actualGameState).units[selectedUnit.state.unitType.category.field] == null)
                            {
                                if (Map.IsHexInBoundaries(hoveredHex))
                                {
                                    GeneralUI.editorUI.unsavedChanges = true;
                                    // move
                                    if (selectedUnit.IsDeployed())
                                    {
                                        // For a deployed unit, it is cleared from its old hex,
                                        // pointed at the new hex, stored in the new hex's slot and
                                        // its model is moved. The minimap is refreshed for both
                                        // hexes.
                                        Hex hex = selectedUnit.State(App.game.actualGameState).hex;
                                        // For category 0 units, the old hex's entrenchment is
                                        // saved and reset to 0 before leaving, then reapplied to
                                        // the destination hex, so entrenchment travels with the
                                        // unit.
                                        int entrenchment = hex.state.entrenchment;

                                        if (selectedUnit.state.unitType.category.id == 0) {
                                            GameEntrenchment.SetEntrenchment(hex, 0, App.game.actualGameState);
                                        }

                                        hex.SetState(App.game.actualGameState).units[selectedUnit.state.unitType.category.field] = null;
                                        GeneralUI.editorUI.minimap.UpdateHex(hex);

                                        selectedUnit.SetState(App.game.actualGameState).hex = hoveredHex;
                                        hoveredHex.SetState(App.game.actualGameState).units[selectedUnit.state.unitType.category.field] = selectedUnit;
                                        GeneralUI.editorUI.minimap.UpdateHex(hoveredHex);
                                        selectedUnit.visuals.gameObject.transform.position = hoveredHex.coordinates;
                                        selectMarker.transform.position = selectedUnit.State(App.game.actualGameState).hex.coordinates;

                                        if (selectedUnit.state.unitType.category.id == 0) {
                                            GameEntrenchment.SetEntrenchment(hoveredHex, entrenchment, App.game.actualGameState);
                                        }

                                        // Units that are not air and whose type is not marked
                                        // noCapture take the destination hex for their faction.
                                        // Any capture point on that hex is reset.
                                        if (!selectedUnit.state.unitType.category.IsCategory(App.categories.air) && !selectedUnit.state.unitType.noCapture)
                                        {
                                            // capture the hex
                                            Faction unitFaction = selectedUnit.faction;
                                            GameTerritory.CaptureHexes(unitFaction, new List<Hex> { hoveredHex }, App.game.actualGameState);
                                            if (hoveredHex.capturePoint != null)
                                            {
                                                GameCapturePoints.ResetCapturePoint(hoveredHex.capturePoint, App.game.actualGameState);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The carrier is read before Deploy so that, if the unit
                                        // came out of cargo, that carrier can redraw its cargo
                                        // afterwards.
                                        Unit carrier = selectedUnit.state.carriedBy;
                                        // deploy
                                        selectedUnit.Deploy(hoveredHex, App.game.actualGameState);
                                        selectedUnit.visuals.UpdateViewMode();
                                        GeneralUI.editorUI.unitQueue.Refresh();
                                        if (carrier != null) {
                                            carrier.visuals.UpdateCargo();
                                        }
                                    }
                                }
                            }
                        }
                        else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                        {
                            // add to cargoes
                            Unit carrier = hoveredHex.State(App.game.actualGameState).units[App.map.fieldView];
                            // The slot shown by App.map.fieldView is tried first and the other
                            // slot second. This lookup order is repeated for Ctrl, Alt, plain and
                            // right clicks.
                            if (carrier == null)
                            {
                                carrier = hoveredHex.State(App.game.actualGameState).units[1 - App.map.fieldView];
                            }

                            if (carrier != null)
                            {
                                if (selectedUnit != null)
                                {
                                    // transport
                                    UnitType transportedUnity = selectedUnit.state.unitType;
                                    // Loading an existing unit only proceeds for category 2 units,
                                    // and only into a carrier with a hangar or a type the unit can
                                    // be stored in.
                                    if (transportedUnity.category.id == 2) // only planes can be transported
                                    {
                                        if (carrier.state.unitType.hangar || transportedUnity.CanStoreInType(carrier.state.unitType))
                                        {
                                            GeneralUI.editorUI.unsavedChanges = true;
                                            selectedUnit.Undeploy(App.game.actualGameState);
                                            selectedUnit.SetState(App.game.actualGameState).carriedBy = carrier;
                                            carrier.SetState(App.game.actualGameState).cargo.Add(selectedUnit);
                                            carrier.visuals.UpdateCargo();

                                            // After loading, the selection moves to the carrier,
                                            // since the loaded unit no longer has its own marker
                                            // position.
                                            selectedUnit = carrier;

                                            selectMarker.transform.position = selectedUnit.State(App.game.actualGameState).hex.coordinates;

                                            if (GeneralUI.editorUI.unitQueue.visible) {
                                                GeneralUI.editorUI.unitQueue.Refresh();
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    UnitType unitType = GeneralUI.editorUI.selectedUnitType;
                                    if (unitType != null) {
                                        if (unitType.uClass.id == 18) { // trailer
                                            // assign as transportable class
                                            foreach (UnitType transportType in carrier.state.originalType.transportTypes) {
                                                if (transportType.id == unitType.id) {
                                                    GeneralUI.editorUI.unsavedChanges = true;
                                                    carrier.AssignTransport(unitType, App.game.actualGameState);
                                                    carrier.SwitchTo(unitType, App.game.actualGameState);
                                                    carrier.visuals.UpdateViewMode(true);
                                                    break;
                                                }
                                            }
                                        }
                                        else if (unitType.category.id == 2)
                                        {
                                            // put in cargo space
                                            if (carrier.state.unitType.hangar || unitType.CanStoreInType(carrier.state.unitType))
                                            {
                                                GeneralUI.editorUI.unsavedChanges = true;
                                                // With no unit selected, Ctrl-click creates a new
                                                // unit of the chosen category 2 type inside the
                                                // carrier. PutUnit still checks the cargo limit.
                                                PutUnit(GeneralUI.editorUI.selectedFaction, unitType, carrier);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                        {
                            // Alt-click copies the hovered unit's type and faction into the editor
                            // UI and refreshes the unit list for that category, without changing
                            // the map.
                            Unit unit = hoveredHex.State(App.game.actualGameState).units[App.map.fieldView];
                            if (unit == null)
                            {
                                unit = hoveredHex.State(App.game.actualGameState).units[1 - App.map.fieldView];
                            }

                            if (unit != null)
                            {
                                GeneralUI.editorUI.selectedUnitType = unit.state.unitType;
                                GeneralUI.editorUI.selectedFaction = unit.faction;
                                GeneralUI.editorUI.UpdateUnitsList(unit.state.unitType.category);
                            }
                        }
                        else
                        {
                            // A plain click selects the unit under the cursor. If both slots are
                            // empty, it hides the selection marker and places a unit of the chosen
                            // type and faction.
                            selectedUnit = hoveredHex.State(App.game.actualGameState).units[App.map.fieldView];
                            if (selectedUnit == null)
                            {
                                selectedUnit = hoveredHex.State(App.game.actualGameState).units[1 - App.map.fieldView];
                            }

                            if (selectedUnit == null)
                            {
                                GeneralUI.editorUI.unsavedChanges = true;
                                selectMarker.SetActive(false);
                                PutUnit(GeneralUI.editorUI.selectedFaction, GeneralUI.editorUI.selectedUnitType);
                            }
                            else
                            {
                                selectMarker.SetActive(true);
                                selectMarker.transform.position = selectedUnit.State(App.game.actualGameState).hex.coordinates;
                            }
                        }
                    }
                    else if (GeneralUI.editorUI.mode == EditorUI.editModes.special)
                    {
                        // Left-click tools by selectedSpecial: 0 and 1 road types, 2 rail, 3
                        // river, 4 escarpment, 5 capture point, 6 deploy point, 7 capture hex, 8
                        // supply, 9 exit point, 10 select hex.
                        if (GeneralUI.editorUI.selectedSpecial == 0)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            AddRoad(0);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 1)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            AddRoad(1);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 2)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            AddRail();
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 3)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            AddRiver(0);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 4)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            AddEscarpment();
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 5)
                        {
                            if (Map.IsHexInBoundaries(hoveredHex))
                            {
                                GeneralUI.editorUI.unsavedChanges = true;
                                GameCapturePoints.Add(hoveredHex, GeneralUI.editorUI.victoryPointType);
                            }
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 6)
                        {
                            // A deploy point needs at least one alliance, a hex inside the
                            // boundaries and at least one of the first three category flags.
                            // Otherwise the click does nothing.
                            if (GeneralUI.editorUI.exitPointAlliances.Count > 0) {
                                if (Map.IsHexInBoundaries(hoveredHex)) {
                                    if (GeneralUI.editorUI.exitPointCategories[0] || GeneralUI.editorUI.exitPointCategories[1] || GeneralUI.editorUI.exitPointCategories[2]) {
                                        GeneralUI.editorUI.unsavedChanges = true;
                                        List<UnitCategory> categories = new List<UnitCategory>();
                                        // The marker follows the last ticked category. It falls
                                        // back to the generic one when more than one is ticked, so
                                        // land plus air gives deployMarker while air alone gives
                                        // deployAirMarker.
                                        GameObject marker = deployMarker;
                                        if (GeneralUI.editorUI.exitPointCategories[0]) {
                                            categories.Add(App.GetUnitCategoryById(0));
                                            marker = deployLandMarker;
                                        }
                                        if (GeneralUI.editorUI.exitPointCategories[1]) {
                                            categories.Add(App.GetUnitCategoryById(1));
                                            marker = deployNavalMarker;
                                        }
                                        if (GeneralUI.editorUI.exitPointCategories[2]) {
                                            categories.Add(App.GetUnitCategoryById(2));
                                            marker = deployAirMarker;
                                        }
                                        if (categories.Count > 1) {
                                            marker = deployMarker;
                                        }
                                        GameDeployment.AddDeployPoint(hoveredHex, new List<Alliance>(GeneralUI.editorUI.exitPointAlliances), null, new List<int>() { -1 }, categories,
                                                                      GeneralUI.editorUI.deployPointAvailableUntil, GeneralUI.editorUI.deployPointAvailableFrom);

                                        GameObject go = (GameObject)Instantiate(marker, hoveredHex.coordinates, Quaternion.identity);
                                        go.GetComponent<Renderer>().material.shader = deployMarkerShader;

                                        // The marker colour is the component-wise product of all
                                        // chosen alliance colours, starting from white. One
                                        // alliance keeps its own colour, while red (1,0,0) with
                                        // blue (0,0,1) gives black.
                                        Color color = Color.white;
                                        foreach (Alliance alliance in GeneralUI.editorUI.exitPointAlliances) {
                                            color *= alliance.color;
                                        }
                                        go.GetComponent<Renderer>().material.color = color;

                                        markers.Add(go);
                                    }
                                }
                            }
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 7)
                        {
                            if (Map.IsHexInBoundaries(hoveredHex))
                            {
                                GeneralUI.editorUI.unsavedChanges = true;
                                // capture the hex
                                Faction unitFaction = GeneralUI.editorUI.selectedFaction;
                                // Tool 7 captures the hovered hex for the faction chosen in the UI
                                // rather than for a unit's faction, then resets any capture point
                                // on it.
                                GameTerritory.CaptureHexes(unitFaction, new List<Hex> { hoveredHex }, App.game.actualGameState, true, true);
                                if (hoveredHex.capturePoint != null)
                                {
                                    GameCapturePoints.ResetCapturePoint(hoveredHex.capturePoint, App.game.actualGameState);
                                }
                            }
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 8)
                        {
                            if (Map.IsHexInBoundaries(hoveredHex))
                            {
                                GeneralUI.editorUI.unsavedChanges = true;
                                // supply
                                hoveredHex.production = (byte)GeneralUI.editorUI.hexProduction;
                                // Strength is set to ten times the production value, so production
                                // 5 gives strength 50. Supply display mode is then switched on so
                                // the change is visible.
                                hoveredHex.SetState(App.game.actualGameState).strength = hoveredHex.production * 10;

                                App.map.displayMode.SetSupplyMode(true);
                            }
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 9)
                        {
                            if (Map.IsHexInBoundaries(hoveredHex))
                            {
                                if (GeneralUI.editorUI.exitPointAlliances.Count > 0) {
                                    GeneralUI.editorUI.unsavedChanges = true;
                                    // The category flags are copied into a new array, so later
                                    // changes to the UI's array do not alter the exit point being
                                    // added.
                                    bool[] selectedCategories = new bool[GeneralUI.editorUI.exitPointCategories.Length];
                                    for (int i = 0; i < selectedCategories.Length; i++) {
                                        selectedCategories[i] = GeneralUI.editorUI.exitPointCategories[i];
                                    }
                                    GameExitPoints.Add(hoveredHex, new List<Alliance>(GeneralUI.editorUI.exitPointAlliances), GeneralUI.editorUI.exitPointRedeploy, selectedCategories)
                                                            .CreateObject();
                                }
                            }
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 10)
                        {
                            // Tool 10 only selects. It loads the hex's custom name into the UI and
                            // shows the selected-hex marker.
                            selectedHex = hoveredHex;
                            GeneralUI.editorUI.hexLocationName = selectedHex.customName;
                            UpdateSelectedHex(true);
                        }
                    }
                    else if (GeneralUI.editorUI.mode == EditorUI.editModes.objects && GeneralUI.editorUI.selectedDecorationType != null)
                    {
                        GeneralUI.editorUI.unsavedChanges = true;
                        if (GeneralUI.editorUI.selectedDecorationType.terrainType != null && GeneralUI.editorUI.selectedDecorationType.terrainType.orientated)
                        {
                            // Oriented decorations use the hovered edge. Others replace the hex's
                            // decoration with the chosen variation.
                            PutOrientedObjectOnHex(GeneralUI.editorUI.selectedDecorationType, hoveredHex, hoveredEdge);
                        } else {
                            PutObjectOnHex(GeneralUI.editorUI.selectedDecorationType, hoveredHex, GeneralUI.editorUI.selectedDecorationVariation);
                        }
                    }
                    else if (GeneralUI.editorUI.mode == EditorUI.editModes.chooseHex)
                    {
                        GeneralUI.editorUI.unsavedChanges = true;
                        // In pick-hex mode the click is handed to the stored callback, which also
                        // clears the pointers, and the editor returns to units mode.
                        ExecuteHexSelectFunc(hoveredHex);
                        GeneralUI.editorUI.SetMode(EditorUI.editModes.units);
                    }
                    else if (GeneralUI.editorUI.mode == EditorUI.editModes.chooseUnit)
                    {
                        // The pick-unit mode leaves only when a unit is found in either slot.
                        // Clicking an empty hex keeps waiting.
                        Unit unit = hoveredHex.State(App.game.actualGameState).units[App.map.fieldView];

                        if (unit != null)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            ExecuteUnitSelectFunc(unit);
                            GeneralUI.editorUI.SetMode(EditorUI.editModes.units);
                        }
                        else
                        {
                            unit = hoveredHex.State(App.game.actualGameState).units[1 - App.map.fieldView];
                            if (unit != null)
                            {
                                GeneralUI.editorUI.unsavedChanges = true;
                                ExecuteUnitSelectFunc(unit);
                                GeneralUI.editorUI.SetMode(EditorUI.editModes.units);
                            }
                        }
                    }
                }
            }

            // A right-button release ends a camera drag without editing. Otherwise it cancels any
            // pick mode, or removes what the current tool places on the hovered hex.
            if (Input.GetMouseButtonUp(1) && !App.map.cameraControl.dragging)
            {
                if (GeneralUI.editorUI.mode == EditorUI.editModes.chooseHex)
                {
                    GeneralUI.editorUI.SetMode(EditorUI.editModes.units);
                    GeneralUI.editorUI.settingsPanel.Show();
                    ClearMarkers();
                }
                else if (GeneralUI.editorUI.mode == EditorUI.editModes.chooseUnit)
                {
                    GeneralUI.editorUI.SetMode(EditorUI.editModes.units);
                    GeneralUI.editorUI.settingsPanel.Show();
                    ClearMarkers();
                }
                else if (GeneralUI.editorUI.mode == EditorUI.editModes.chooseUnitType)
                {
                    GeneralUI.editorUI.SetMode(EditorUI.editModes.units);
                    GeneralUI.editorUI.settingsPanel.Show();
                    ClearMarkers();
                }
                else if (hoveredHex != null)
                {
                    if (GeneralUI.editorUI.mode == EditorUI.editModes.terrain)
                    {
                        // not supported
                    }
                    else if (GeneralUI.editorUI.mode == EditorUI.editModes.units)
                    {
                        // Right-click in units mode always clears the selection, then removes the
                        // unit from the fieldView slot, or else from the other slot.
                        selectedUnit = null;
                        selectMarker.SetActive(false);

                        Unit unit = null;
                        if (hoveredHex.State(App.game.actualGameState).units[App.map.fieldView] != null)
                        {
                            unit = hoveredHex.State(App.game.actualGameState).units[App.map.fieldView];
                        }
                        else if (hoveredHex.State(App.game.actualGameState).units[1 - App.map.fieldView] != null)
                        {
                            unit = hoveredHex.State(App.game.actualGameState).units[1 - App.map.fieldView];
                        }

                        if (unit != null)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            RemoveUnit(unit);
                        }
                    }
                    else if (GeneralUI.editorUI.mode == EditorUI.editModes.special)
                    {
                        if (GeneralUI.editorUI.selectedSpecial == 0)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            // Both road types share RemoveRoad, which clears the road on the
                            // hovered edge regardless of its type.
                            RemoveRoad(hoveredHex, hoveredEdge);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 1)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            RemoveRoad(hoveredHex, hoveredEdge);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 2)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            RemoveRail(hoveredHex, hoveredEdge);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 3)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            RemoveRiver(hoveredHex, hoveredEdge);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 4)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            RemoveEscarpment(hoveredHex, hoveredEdge);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 5)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            GameCapturePoints.Remove(hoveredHex);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 6)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            // After removing the point, all markers are destroyed and every deploy
                            // marker is recreated from the scenario, because markers do not record
                            // which point they belong to.
                            GameDeployment.RemoveDeployPoint(hoveredHex);
                            ClearMarkers();
                            DisplayDeployMarkers();
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 7)
                        {
                            // no need to do anything
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 8)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            // no supply
                            hoveredHex.production = 0;
                            // Removing supply sets production to 0 and strength to 100.
                            hoveredHex.SetState(App.game.actualGameState).strength = 100;
                            App.map.displayMode.SetSupplyMode(true);
                        }
                        else if (GeneralUI.editorUI.selectedSpecial == 9)
                        {
                            GeneralUI.editorUI.unsavedChanges = true;
                            GameExitPoints.Remove(hoveredHex);
                        }
                    }
                    else if (GeneralUI.editorUI.mode == EditorUI.editModes.objects)
                    {
                        GeneralUI.editorUI.unsavedChanges = true;
                        RemoveObject(hoveredHex);
                    }
                }
            }
        }
        else
        {
            // While controls are paused, hover feedback is hidden. It is redrawn once controls
            // come back, because hexEdgeMarker is then inactive and highlighting is forced again.
            hexEdgeMarker.SetActive(false);
            ClearHexHighlighting();
        }


        // Editor-only shortcuts: O runs SpreadEvenly3 with count 4, spacing 2 and padding 1; P
        // runs MakePatch with the "loop" shape centred on the map.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.O)) {
            SpreadEvenly3(4, 2, 1);
        }
        if (Application.isEditor && Input.GetKeyDown(KeyCode.P)) {
            MakePatch(App.game.scenario.mapHexWidth / 2, App.game.scenario.mapHexHeight / 2, "loop");
        }

        // Both flags are set back to true at the end of every Update, so a false value holds only
        // until this point and must be set again each frame to keep controls paused.
        CursorActions.controlsActive = true;
        App.map.cameraControl.controlsActive = true;
    }

    /// <summary>
    /// Places a unit directly on the hovered hex rather than into cargo.
    /// </summary>
    void PutUnit(Faction faction, UnitType unitType)
    {
        PutUnit(faction, unitType, null);
    }

    /// <summary>
    /// Creates a unit of the given type and faction, either on hoveredHex (carrier null) or inside
    /// the carrier. It hands AI units to a team, sets the facing or cargo link, and refreshes the
    /// unit queue.
    /// </summary>
    void PutUnit(Faction faction, UnitType unitType, Unit carrier)
    {
        Hex hex = null;
        Unit unit = null;
        if (carrier == null) {
            hex = hoveredHex;
            // Border hexes are refused. For example, on a 20-wide map, columns 0 and 19 cannot
            // take a new unit, nor can the first and last rows.
            if (hex.x == 0 || hex.y == 0 || hex.x == (App.map.mapHexWidth - 1) || hex.y == (App.map.mapHexHeight - 1)) {
                return;
            }
            if (hex.State(App.game.actualGameState).units[unitType.field] != null) {
                return;
            }
            unit = App.game.CreateUnit(faction, unitType, hex, 0, GeneralUI.editorUI.selectedCore, App.game.actualGameState, false);
            unit.visuals.UpdateViewMode(true);
        }
        else
        {
            // A carried unit is created only while the carrier's cargo is below its limit and the
            // type may be stored in the carrier's type.
            if (carrier.state.cargo.Count < carrier.state.unitType.cargoLimit && AbilityStorage.CanUnitTypeStoreInCarrierType(unitType, carrier.state.unitType))
            {
                unit = App.game.CreateUnit(faction, unitType, null, 1, GeneralUI.editorUI.selectedCore, App.game.actualGameState, false);
            }
            else
            {
                return;
            }
        }
        // Units of AI-controlled alliances join the team chosen in the editor when it has no
        // alliance or the same alliance. Otherwise they join AI team 0 under the same rule, and if
        // neither matches they join no team.
        if (unit.faction.alliance.control == AllianceControl.type.ai) {
            if (GeneralUI.editorUI.team != null && (GeneralUI.editorUI.team.alliance == null || unit.faction.alliance.id == GeneralUI.editorUI.team.alliance.id)) {
                GeneralUI.editorUI.team.AddUnit(unit);
            } else if (AI.teams[0].alliance == null || unit.faction.alliance.id == AI.teams[0].alliance.id) {
                AI.teams[0].AddUnit(unit);
            }
        }
        if (carrier == null) {
            // Placed units face direction 1 when their type has fixed facing, and their alliance's
            // facing otherwise.
            if (unit.state.unitType.fixedFacing)
            {
                unit.visuals.SetToFacing(1);
            }
            else
            {
                unit.visuals.SetToFacing((byte)unit.faction.alliance.facing);
            }
            GeneralUI.editorUI.minimap.UpdateHex(hex);
        }
        else
        {
            // Cargo units get their carrier link, are appended to its cargo list, and the carrier
            // redraws its cargo.
            unit.SetState(App.game.actualGameState).carriedBy = carrier;
            carrier.SetState(App.game.actualGameState).cargo.Add(unit);
            carrier.visuals.UpdateCargo();
        }

        if (GeneralUI.editorUI.unitQueue.visible) {
            GeneralUI.editorUI.unitQueue.Refresh();
        }
    }

    /// <summary>
    /// Paints a whole hex. Edge index -1 selects the non-edge variation rules below.
    /// </summary>
    public void PutTerrain(Hex hex, TerrainType terrainType)
    {
        PutTerrain(hex, terrainType, -1);
    }

    /// <summary>
    /// Sets a hex's terrain and variation, redraws it and its neighbours in the 2D generator, and
    /// queues the hex for the minimap. For oriented terrain the variation is a six-bit edge mask,
    /// bit e standing for edge e.
    /// </summary>
    public void PutTerrain(Hex hex, TerrainType terrainType, int edgeToUpdate)
    {
        int newVariation = hex.variation;

        // Edge mode: a hex of another terrain starts with only this edge's bit (edge 2 gives 4). A
        // hex already of this terrain toggles the bit, so variation 5 with edge 2 becomes 1, and
        // with edge 1 becomes 7.
        if (edgeToUpdate != -1)
        {
            if (hex.GetTerrainType().id != terrainType.id) {
                newVariation = (int)Mathf.Pow(2, edgeToUpdate);
            }
            else if ((hex.variation & (1 << edgeToUpdate)) != 0) {
                newVariation -= (int)Mathf.Pow(2, edgeToUpdate);
            }
            else {
                newVariation += (int)Mathf.Pow(2, edgeToUpdate);
            }
        }
        else if (terrainType.variations != 64 && !terrainType.orientated) {
            if (hex.GetTerrainType().id == terrainType.id) {
                newVariation = (newVariation + 1) % terrainType.variations;
            }
            else {
                newVariation = UnityEngine.Random.Range(0, terrainType.variations);
            }
        }
        else if (hex.GetTerrainType().id != terrainType.id) {
            newVariation = 0;
        }

        // The base terrain is read before SetTerrainType overwrites it. The neighbour loop needs
        // the old type.
        TerrainType baseTerrain = hex.GetBaseTerrainType();

        hex.SetTerrainType(terrainType, newVariation);

        GeneralUI.editorUI.generator2D.UpdateTerrainHexTexture(hex);
        foreach (Hex neighbour in hex.allNeighbours) {
            // When an oriented terrain is painted over, each neighbour of that same terrain loses
            // the bit for its edge facing this hex, so no edge is left pointing at a hex that no
            // longer has it.
            if (baseTerrain.id != terrainType.id && neighbour.GetTerrainType().id == baseTerrain.id && baseTerrain.orientated) {
                // clear the escarpment if it exists
                int hexDirection = neighbour.GetHexDirection(hex);
                if ((neighbour.variation & (1 << hexDirection)) != 0) {
                    neighbour.variation -= (int)Mathf.Pow(2, hexDirection);
                }
            }
            GeneralUI.editorUI.generator2D.UpdateTerrainHexTexture(neighbour);
        }
        // Only the painted hex is queued for the minimap. Neighbours are redrawn in the 2D view
        // but not queued.
        terrainChanges.Add(hex);
    }

    /// <summary>
    /// Keeps at most one decoration at index 0. An existing one is removed and its layer-1 overlay
    /// cleared before the new decoration is added and drawn.
    /// </summary>
    void PutObjectOnHex(DecorationType type, Hex hex, int variation)
    {
        if (hex.decorations.Count > 0) {
            hex.decorations.RemoveAt(0);
            GeneralUI.editorUI.generator2D.RemoveTerrainHex(hex, 1);
        }
        Decoration dec = new Decoration();
        dec.type = type;
        dec.variation = variation;
        hex.decorations.Add(dec);
        GeneralUI.editorUI.generator2D.CreateDecorationOverlay(hex, dec);
    }

    /// <summary>
    /// Toggles an oriented decoration across the edge between the hex and its linked neighbour.
    /// Both hexes store an edge mask, and both are rebuilt with the new masks.
    /// </summary>
    void PutOrientedObjectOnHex(DecorationType type, Hex hex, int edge)
    {
        Hex otherHex = hex.links[edge];
        if (otherHex == null) {
            return;
        }
        bool remove = false;
        // Removal mode is chosen only when the hex already has this decoration type with the
        // edge's bit set. Otherwise the edge is added.
        if (hex.decorations.Count > 0 && hex.decorations[0].type == type && (hex.decorations[0].variation & (1 << edge)) != 0) {
            remove = true;
        }

        int hexVariation = 0;
        // A decoration of another type is discarded and the mask starts at 0. A matching type
        // keeps its mask so other edges survive the toggle.
        if (hex.decorations.Count > 0) {
            if (hex.decorations[0].type == type) {
                hexVariation = hex.decorations[0].variation;
            }
            hex.decorations.RemoveAt(0);
            GeneralUI.editorUI.generator2D.RemoveTerrainHex(hex, 1);
        }
        int otherHexVariation = 0;
        if (otherHex.decorations.Count > 0) {
            if (otherHex.decorations[0].type == type) {
                otherHexVariation = otherHex.decorations[0].variation;
            }
            otherHex.decorations.RemoveAt(0);
            GeneralUI.editorUI.generator2D.RemoveTerrainHex(otherHex, 1);
        }

        // The neighbour uses the opposite edge. With edge 1, the hex's mask changes by 2 and the
        // neighbour's by 16 (edge 4).
        if (remove) {
            hexVariation -= (int)Mathf.Pow(2, edge);
            otherHexVariation -= (int)Mathf.Pow(2, (3 + edge) % 6);
        }
        else
        {
            hexVariation += (int)Mathf.Pow(2, edge);
            otherHexVariation += (int)Mathf.Pow(2, (3 + edge) % 6);
        }

        // Both hexes always get a new decoration of this type, even when their masks drop to 0.
        Decoration dec = new Decoration();
        dec.type = type;
        dec.variation = hexVariation;
        hex.decorations.Add(dec);
        GeneralUI.editorUI.generator2D.CreateDecorationOverlay(hex, dec);

        Decoration otherDec = new Decoration();
        otherDec.type = type;
        otherDec.variation = otherHexVariation;
        otherHex.decorations.Add(otherDec);
        GeneralUI.editorUI.generator2D.CreateDecorationOverlay(otherHex, otherDec);
    }

    /// <summary>
    /// Removes a unit from the game state. For deployed category 0 units, their hex's entrenchment
    /// is cleared first; the minimap is refreshed if the unit was on the map.
    /// </summary>
    public void RemoveUnit(Unit unit)
    {
        Hex hex = null;
        if (unit.IsDeployed())
        {
            hex = unit.state.hex;
            if (unit.state.unitType.category.id == 0) {
                GameEntrenchment.SetEntrenchment(unit.state.hex, 0, App.game.actualGameState);
            }
        }
        unit.Remove(App.game.actualGameState);
        if (hex != null) {
            GeneralUI.editorUI.minimap.UpdateHex(unit.state.hex);
        }
    }

    /// <summary>
    /// Deletes the hex's first decoration. For an oriented type, each linked neighbour with the
    /// same type first loses its bit for the edge facing this hex and is redrawn.
    /// </summary>
    void RemoveObject(Hex hex)
    {
        if (hex.decorations.Count > 0) {
            if (hex.decorations[0].type.terrainType != null && hex.decorations[0].type.terrainType.orientated) {
                for (int i = 0; i < 6; i++) {
                    Hex otherHex = hex.links[i];
                    if (otherHex != null && otherHex.decorations.Count > 0 && otherHex.decorations[0].type == hex.decorations[0].type) {
                        // Neighbour i sees this hex across edge (3 + i) % 6, so neighbour 0 is
                        // cleared on edge 3.
                        int edge = (3 + i) % 6;
                        if ((otherHex.decorations[0].variation & (1 << edge)) != 0) {
                            otherHex.decorations[0].variation -= (int)Mathf.Pow(2, edge);
                            PutObjectOnHex(otherHex.decorations[0].type, otherHex, otherHex.decorations[0].variation);
                        }
                    }
                }
            }
            hex.decorations.RemoveAt(0);
            GeneralUI.editorUI.generator2D.RemoveTerrainHex(hex, 1);
        }
    }

    /// <summary>
    /// Clears the selection and hides the marker through instance, so Start must have run.
    /// </summary>
    public void DeselectUnit()
    {
        selectedUnit = null;
        instance.selectMarker.SetActive(false);
    }

    /// <summary>
    /// Adds a road on hoveredEdge to both hexes sharing it, sets their road types, redraws both and
    /// queues them for the minimap. Nothing happens on an edge with no linked hex.
    /// </summary>
    void AddRoad(int type)
    {
        if (hoveredHex.links[hoveredEdge] == null)
        {
            return;
        }

        // The hovered hex always takes the new road type. The neighbour takes it only if it has no
        // road yet (-1), so an existing neighbour road keeps its type.
        hoveredHex.roadType = type;

        hoveredHex.roads[hoveredEdge] = true;
        if (hoveredHex.links[hoveredEdge].roadType == -1)
        {
            hoveredHex.links[hoveredEdge].roadType = type;
        }
        hoveredHex.links[hoveredEdge].roads[(hoveredEdge + 3) % 6] = true;

        GeneralUI.editorUI.generator2D.PutRoad(hoveredHex, type);
        GeneralUI.editorUI.generator2D.PutRoad(hoveredHex.links[hoveredEdge], hoveredHex.links[hoveredEdge].roadType);

        terrainChanges.Add(hoveredHex);
        terrainChanges.Add(hoveredHex.links[hoveredEdge]);
    }

    /// <summary>
    /// Clears the road on one edge from both sides. A hex left with no road edges gets road type -1
    /// and its road drawing removed; otherwise it is redrawn with its current type.
    /// </summary>
    void RemoveRoad(Hex hex, int direction)
    {
        if (hex.links[direction] == null)
        {
            return;
        }

        hex.roads[direction] = false;
        Hex otherHex = hex.links[direction];
        otherHex.roads[(direction + 3) % 6] = false;

        bool otherRoad = false;
        for (int i = 0; i < 6; i++)
        {
            if (hex.roads[i])
            {
                otherRoad = true;
                break;
            }
        }
        if (!otherRoad)
        {
            hex.roadType = -1;
        }

        otherRoad = false;
        for (int i = 0; i < 6; i++)
        {
            if (otherHex.roads[i])
            {
                otherRoad = true;
                break;
            }
        }
        if (!otherRoad)
        {
            otherHex.roadType = -1;
        }

        // Type -1 means the hex has no road edges left, so the drawing is removed rather than
        // redrawn.
        if (hex.roadType == -1)
        {
            GeneralUI.editorUI.generator2D.RemoveRoad(hex);
        }
        else
        {
            GeneralUI.editorUI.generator2D.PutRoad(hex, hex.roadType);
        }

        if (otherHex.roadType == -1)
        {
            GeneralUI.editorUI.generator2D.RemoveRoad(otherHex);
        }
        else
        {
            GeneralUI.editorUI.generator2D.PutRoad(otherHex, otherHex.roadType);
        }

        terrainChanges.Add(hoveredHex);
        terrainChanges.Add(otherHex);
    }

    /// <summary>
    /// Adds a rail on hoveredEdge to both hexes sharing it. Rails have a single type, so both hexes
    /// are set to rail type 0 whatever they held.
    /// </summary>
    void AddRail()
    {
        if (hoveredHex.links[hoveredEdge] == null)
        {
            return;
        }

        hoveredHex.railType = 0;

        hoveredHex.rails[hoveredEdge] = true;
        hoveredHex.links[hoveredEdge].railType = 0;
        hoveredHex.links[hoveredEdge].rails[(hoveredEdge + 3) % 6] = true;

        GeneralUI.editorUI.generator2D.PutRail(hoveredHex);
        GeneralUI.editorUI.generator2D.PutRail(hoveredHex.links[hoveredEdge]);

        terrainChanges.Add(hoveredHex);
        terrainChanges.Add(hoveredHex.links[hoveredEdge]);
    }

    /// <summary>
    /// Mirrors RemoveRoad for rails: both sides are cleared, and a hex with no rail edges left gets
    /// type -1 and loses its rail drawing.
    /// </summary>
    void RemoveRail(Hex hex, int direction)
    {
        if (hex.links[direction] == null)
        {
            return;
        }

        hex.rails[direction] = false;
        Hex otherHex = hex.links[direction];
        otherHex.rails[(direction + 3) % 6] = false;

        bool otherRail = false;
        for (int i = 0; i < 6; i++)
        {
            if (hex.rails[i])
            {
                otherRail = true;
                break;
            }
        }
        if (!otherRail)
        {
            hex.railType = -1;
        }

        otherRail = false;
        for (int i = 0; i < 6; i++)
        {
            if (otherHex.rails[i])
            {
                otherRail = true;
                break;
            }
        }
        if (!otherRail)
        {
            otherHex.railType = -1;
        }

        if (hex.railType == -1)
        {
            GeneralUI.editorUI.generator2D.RemoveRail(hex);
        }
        else
        {
            GeneralUI.editorUI.generator2D.PutRail(hex);
        }

        if (otherHex.railType == -1)
        {
            GeneralUI.editorUI.generator2D.RemoveRail(otherHex);
        }
        else
        {
            GeneralUI.editorUI.generator2D.PutRail(otherHex);
        }

        terrainChanges.Add(hoveredHex);
        terrainChanges.Add(otherHex);
    }

    /// <summary>
    /// Marks an escarpment on the hovered hex's edge, allocating its six-flag array on first use,
    /// and redraws both hexes.
    /// </summary>
    void AddEscarpment()
    {
        if (hoveredHex.links[hoveredEdge] == null)
        {
            return;
        }

        if (hoveredHex.escarpments == null)
        {
            hoveredHex.escarpments = new bool[6];
        }

        hoveredHex.escarpments[hoveredEdge] = true;
        // Any escarpment stored on the neighbour's side of the same edge is cleared, so an edge
        // holds it on one side only: the side last clicked.
        RemoveEscarpment(hoveredHex.links[hoveredEdge], (hoveredEdge + 3) % 6);

        GeneralUI.editorUI.generator2D.PutEscarpment(hoveredHex);
        GeneralUI.editorUI.generator2D.PutEscarpment(hoveredHex.links[hoveredEdge]);
    }

    /// <summary>
    /// Clears one escarpment flag. It does nothing when the edge has no link, no array or no flag;
    /// when no flags remain, the array is set back to null before redrawing.
    /// </summary>
    void RemoveEscarpment(Hex hex, int direction)
    {
        if (hex.links[direction] == null || hex.escarpments == null || !hex.escarpments[direction])
        {
            return;
        }

        hex.escarpments[direction] = false;

        bool otherEscarpment = false;
        for (int i = 0; i < 6; i++)
        {
            if (hex.escarpments[i])
            {
                otherEscarpment = true;
                break;
            }
        }
        if (!otherEscarpment)
        {
            hex.escarpments = null;
        }

        GeneralUI.editorUI.generator2D.PutEscarpment(hex);
    }

    /// <summary>
    /// Adds a river on hoveredEdge to both hexes. Like roads, the neighbour keeps an existing river
    /// type and takes the new one only when it has none.
    /// </summary>
    void AddRiver(int type)
    {
        if (hoveredHex.links[hoveredEdge] == null)
        {
            return;
        }

        hoveredHex.riverType = type;

        hoveredHex.rivers[hoveredEdge] = true;
        if (hoveredHex.links[hoveredEdge].riverType == -1)
        {
            hoveredHex.links[hoveredEdge].riverType = type;
        }
        hoveredHex.links[hoveredEdge].rivers[(hoveredEdge + 3) % 6] = true;

        GeneralUI.editorUI.generator2D.PutRiver(hoveredHex, type);
        GeneralUI.editorUI.generator2D.PutRiver(hoveredHex.links[hoveredEdge], hoveredHex.links[hoveredEdge].riverType);

        terrainChanges.Add(hoveredHex);
        terrainChanges.Add(hoveredHex.links[hoveredEdge]);
    }

    /// <summary>
    /// Mirrors RemoveRoad for rivers, resetting the type to -1 and removing the drawing of any hex
    /// left without river edges.
    /// </summary>
    void RemoveRiver(Hex hex, int direction)
    {
        if (hex.links[direction] == null)
        {
            return;
        }

        hex.rivers[direction] = false;
        Hex otherHex = hex.links[direction];
        otherHex.rivers[(direction + 3) % 6] = false;

        bool otherRiver = false;
        for (int i = 0; i < 6; i++)
        {
            if (hex.rivers[i])
            {
                otherRiver = true;
                break;
            }
        }
        if (!otherRiver)
        {
            hex.riverType = -1;
        }

        otherRiver = false;
        for (int i = 0; i < 6; i++)
        {
            if (otherHex.rivers[i])
            {
                otherRiver = true;
                break;
            }
        }
        if (!otherRiver)
        {
            otherHex.riverType = -1;
        }

        if (hex.riverType == -1)
        {
            GeneralUI.editorUI.generator2D.RemoveRiver(hex);
        }
        else
        {
            GeneralUI.editorUI.generator2D.PutRiver(hex, hex.riverType);
        }

        if (otherHex.riverType == -1)
        {
            GeneralUI.editorUI.generator2D.RemoveRiver(otherHex);
        }
        else
        {
            GeneralUI.editorUI.generator2D.PutRiver(otherHex, otherHex.riverType);
        }

        terrainChanges.Add(hoveredHex);
        terrainChanges.Add(otherHex);
    }

    /// <summary>
    /// Returns which of the six edges of hoveredHex the cursor is nearest, by measuring the angle
    /// of the cursor's offset from the hex centre against a fixed reference direction.
    /// </summary>
    int GetSelectedEdge()
    {
        Hex hex = hoveredHex;

        Vector2 centerDiff = new Vector2(MouseX, MouseY) - new Vector2(hex.position.x, hex.position.z);
        // The reference vector points 120 degrees from the +x axis in the x/z plane and marks the
        // start of edge 0.
        Vector2 baseVector = new Vector2(-0.25f, 0.43301f);

        // Vector2.Angle is unsigned (0 to 180), so the sign of the cross product's z picks the
        // side. Offsets on the negative side keep their angle and positive ones become 360 minus
        // it, so 70 degrees is edge 1 on one side and 290 degrees is edge 4 on the other.
        float angle = Vector2.Angle(baseVector, centerDiff);
        angle = (angle * -Mathf.Sign(Vector3.Cross(baseVector, centerDiff).z) + 360) % 360;

        // Each edge covers 60 degrees. For example, 130 / 60 truncates to edge 2.
        return (int)(angle / 60);
    }

    public void SetHexSelectFunc(HexSelectFunc func)
    {
        SetHexSelectFunc(func, new List<Hex>());
    }

    /// <summary>
    /// Enters pick-hex mode and stores the callback. If hexes are given, the camera looks at the
    /// first one and a pointer is placed on each; hexes with id 0 get no pointer or camera move.
    /// </summary>
    public void SetHexSelectFunc(HexSelectFunc func, List<Hex> hexes)
    {
        GeneralUI.editorUI.SetMode(EditorUI.editModes.chooseHex);
        hexSelectFunc = func;

        if (hexes.Count > 0)
        {
            if (hexes[0].id != 0)
            {
                App.map.cameraControl.LookAt(hexes[0]);
            }
            foreach (Hex hex in hexes)
            {
                if (hex.id != 0)
                {
                    markers.Add((GameObject)Instantiate(instance.hexPointerPrefab, hex.coordinates, Quaternion.identity));
                }
            }
        }
    }

    /// <summary>
    /// Runs the stored callback for the clicked hex, then removes all pick pointers.
    /// </summary>
    public void ExecuteHexSelectFunc(Hex hex)
    {
        hexSelectFunc(hex);
        ClearMarkers();
    }

    public void SetUnitSelectFunc(UnitSelectFunc func)
    {
        SetUnitSelectFunc(func, new List<Unit>());
    }

    /// <summary>
    /// Enters pick-unit mode. The camera and pointers are set up only when the first unit is
    /// non-null and deployed, and then every listed unit gets a pointer at its state.hex.
    /// </summary>
    public void SetUnitSelectFunc(UnitSelectFunc func, List<Unit> units)
    {
        GeneralUI.editorUI.SetMode(EditorUI.editModes.chooseUnit);
        unitSelectFunc = func;

        if (units.Count > 0 && units[0] != null && units[0].IsDeployed())
        {
            App.map.cameraControl.LookAt(units[0].state.hex);
            foreach (Unit unit in units)
            {
                markers.Add((GameObject)Instantiate(instance.hexPointerPrefab, unit.state.hex.coordinates, Quaternion.identity));
            }
        }
    }

    public void ExecuteUnitSelectFunc(Unit unit)
    {
        unitSelectFunc(unit);
        ClearMarkers();
    }

    public void SetUnitTypeFunc(UnitTypeSelectFunc func)
    {
        SetUnitTypeFunc(func, null);
    }

    /// <summary>
    /// An optional faction is pushed into the editor UI before entering pick-unit-type mode, so the
    /// unit list opens on that faction.
    /// </summary>
    public void SetUnitTypeFunc(UnitTypeSelectFunc func, Faction faction)
    {
        if (faction != null)
        {
            GeneralUI.editorUI.selectedFaction = faction;
        }

        GeneralUI.editorUI.SetMode(EditorUI.editModes.chooseUnitType);
        unitTypeSelectFunc = func;
    }

    /// <summary>
    /// Unlike the hex and unit versions, this does not clear markers or change mode; leaving the
    /// mode is left to the caller or a right-click.
    /// </summary>
    public void ExecuteUnitTypeSelectFunc(UnitType unitType)
    {
        unitTypeSelectFunc(unitType);
    }

    /// <summary>
    /// Trigger picking runs in the settings panel, not on the map. The panel's mode is switched,
    /// and ExecuteTriggerSelectFunc switches it back to normal.
    /// </summary>
    public void SetTriggerFunc(TriggerSelectFunc func)
    {
        GeneralUI.editorUI.settingsPanel.mode = EditorSettingsPanel.modes.selectTrigger;
        triggerSelectFunc = func;
    }

    public void ExecuteTriggerSelectFunc(Trigger trigger)
    {
        triggerSelectFunc(trigger);
        GeneralUI.editorUI.settingsPanel.mode = EditorSettingsPanel.modes.normal;
    }

    /// <summary>
    /// Destroys every marker GameObject and empties the list. Both pick pointers and deploy markers
    /// are removed.
    /// </summary>
    public void ClearMarkers()
    {
        for (int i = 0; i < markers.Count; i++)
        {
            Destroy(markers[i]);
        }
        markers.Clear();
    }

    /// <summary>
    /// Creates one marker per deploy point in the scenario, choosing the prefab and colour the same
    /// way as placing a new point. It does not clear first, so callers run ClearMarkers before it.
    /// </summary>
    public void DisplayDeployMarkers()
    {
        foreach (DeployPoint deployPoint in App.game.scenario.deployPoints)
        {
            GameObject marker = instance.deployMarker;
            if (deployPoint.categories.Count == 1)
            {
                if (deployPoint.categories[0].id == 0)
                {
                    marker = instance.deployLandMarker;
                }
                else if (deployPoint.categories[0].id == 1)
                {
                    marker = instance.deployNavalMarker;
                }
                else if (deployPoint.categories[0].id == 2)
                {
                    marker = instance.deployAirMarker;
                }
            }
            GameObject go = (GameObject)Instantiate(marker, deployPoint.hex.coordinates, Quaternion.identity);
            go.GetComponent<Renderer>().material.shader = deployMarkerShader;

            Color color = Color.white;
            foreach (Alliance alliance in deployPoint.alliances)
            {
                color *= alliance.color;
            }
            go.GetComponent<Renderer>().material.color = color;

            markers.Add(go);
        }
    }
    
    /// <summary>
    /// Found by name in Start. It is assigned to every deploy marker's material before the colour
    /// is set.
    /// </summary>
    Shader deployMarkerShader;

    public delegate void HexSelectFunc(Hex hex);
    public delegate void TriggerSelectFunc(Trigger trigger);
    public delegate void UnitSelectFunc(Unit unit);
    public delegate void UnitTypeSelectFunc(UnitType unitType);

    void UpdateHexHighlighting(Hex hex)
    {
        UpdateHexHighlighting(hex, false);
    }

    /// <summary>
    /// Rebuilds the hover markers when forced, or when the hex or brush size has changed since the
    /// last build.
    /// </summary>
    void UpdateHexHighlighting(Hex hex, bool forceUpdate)
    {
        if (forceUpdate || lastHighlighted == null || lastHighlighted.id != hex.id || lastbrushSize != GeneralUI.editorUI.brushSize)
        {
            lastHighlighted = hex;
            lastbrushSize = GeneralUI.editorUI.brushSize;

            ClearHexHighlighting();

            // Only terrain mode uses the brush radius. Every other mode highlights just the
            // hovered hex (range 0).
            int radius = 0;
            if (GeneralUI.editorUI.mode == EditorUI.editModes.terrain) {
                radius = GeneralUI.editorUI.brushSize - 1;
            }
            List<Hex> neighbours = Map.GetHexesInRange(hex, radius);
            foreach (Hex neighbour in neighbours)
            {
                highlights.Add((GameObject)Instantiate(hexMarker, neighbour.coordinates, Quaternion.identity));
            }
        }
    }

    /// <summary>
    /// Destroys all hover markers. The empty check skips the loop and Clear when there is nothing
    /// to remove.
    /// </summary>
    void ClearHexHighlighting()
    {
        if (highlights.Count > 0)
        {
            foreach (GameObject highlight in highlights)
            {
                Destroy(highlight);
            }
            highlights.Clear();
        }
    }

    /// <summary>
    /// Shows the selected-hex marker on selectedHex when asked and a hex is set. Otherwise it hides
    /// it.
    /// </summary>
    public void UpdateSelectedHex(bool active)
    {
        if (active && selectedHex != null) {
            selectHexMarker.SetActive(true);
            selectHexMarker.transform.position = selectedHex.coordinates;
        } else {
            selectHexMarker.SetActive(false);
        }
    }



    /// <summary>
    /// Spacing -1 lets the exclusion radius shrink down to 1 when hexes run out.
    /// </summary>
    public void SpreadEvenly(int count)
    {
        SpreadEvenly(count, -1);
    }

    /// <summary>
    /// The last character (expected to be "%") is dropped before parsing. For example, "25%" on a
    /// 1000-hex map gives spacing 1000 * 100 / 25 = 4000.
    /// </summary>
    public void SpreadEvenly(int count, string percentageSpacing)
    {
        int percentage = int.Parse(percentageSpacing.Substring(0, percentageSpacing.Length - 1));

        SpreadEvenly(count, (App.game.scenario.hexes.Length * 100) / percentage);
    }

    /// <summary>
    /// Resets every non-water hex to open, then picks up to count random non-water hexes kept apart
    /// by an exclusion radius and paints them forest.
    /// </summary>
    public void SpreadEvenly(int count, int spacing)
    {
        // The starting radius is the truncated square root of count minus 1, raised to spacing if
        // larger. For example, count 16 with spacing 2 gives 3.
        int exclusionRadius = (int)Mathf.Sqrt(count) - 1;
        exclusionRadius = Mathf.Max(exclusionRadius, spacing);

        TerrainType open = App.GetTerrainTypeByName("open");

        List<Hex> noWaterHexes = new List<Hex>(App.game.scenario.hexes.Length);
        for (int i = 0; i < App.game.scenario.hexes.Length; i++)
        {
            if (!App.game.scenario.hexes[i].GetTerrainType().water) {
                noWaterHexes.Add(App.game.scenario.hexes[i]);
                if (App.game.scenario.hexes[i].GetTerrainType() != open) {
                    PutTerrain(App.game.scenario.hexes[i], open);
                }
            }
        }

        List<Hex> check = new List<Hex>(noWaterHexes);
        List<Hex> selected = new List<Hex>(count);
        // Each pick removes every hex within the current radius of it from the candidate list, so
        // later picks stay at least radius + 1 hexes away.
        for (int i = 0; i < count; i++)
        {
            int newIndex = UnityEngine.Random.Range(0, check.Count);
            selected.Add(check[newIndex]);
            List<Hex> area = Map.GetHexesInRange(check[newIndex], exclusionRadius);
            for (int j = 0; j < area.Count; j++)
            {
                int index = check.IndexOf(area[j]);
                if (index != -1)
                {
                    check.RemoveAt(index);
                }
            }
            // When candidates run out, the radius is lowered by one and candidates are rebuilt
            // from all non-water hexes minus the areas around every pick so far. This repeats
            // while none remain and the radius is above both 1 and spacing; the lowered radius
            // carries over to later picks.
            while (check.Count == 0 && exclusionRadius > 1 && exclusionRadius > spacing)
            {
                exclusionRadius--;
                check = new List<Hex>(noWaterHexes);
                foreach (Hex selectedHex in selected)
                {
                    area = Map.GetHexesInRange(selectedHex, exclusionRadius);
                    for (int j = 0; j < area.Count; j++)
                    {
                        int index = check.IndexOf(area[j]);
                        if (index != -1)
                        {
                            check.RemoveAt(index);
                        }
                    }
                }
            }
            // If no candidates remain even after shrinking, fewer than count hexes are painted.
            if (check.Count == 0)
            {
                break;
            }
        }

        foreach (Hex hex in selected)
        {
            PutTerrain(hex, App.GetTerrainTypeByName("forest"));
        }
    }

    /// <summary>
    /// Resets non-water hexes inside the padded area to open, using the same filter as
    /// SpreadEvenly3.
    /// </summary>
    public void SpreadEvenly2(int count, int spacing, int edgePadding)
    {
        int exclusionRadius = (int)Mathf.Sqrt(count) - 1;
        exclusionRadius = Mathf.Max(exclusionRadius, spacing);

        TerrainType open = App.GetTerrainTypeByName("open");

        List<Hex> noWaterHexes = new List<Hex>(App.game.scenario.hexes.Length);
        for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
            Hex hex = App.game.scenario.hexes[i];
            // Only hexes strictly inside the padding are kept. With padding 1 and width 20,
            // columns 2 to 18 qualify.
            if (!hex.GetTerrainType().water && hex.x > edgePadding && hex.x < (App.game.scenario.map.mapWidth - edgePadding) && hex.y > edgePadding && hex.y < (App.game.scenario.map.mapHeight - edgePadding)) {
                noWaterHexes.Add(hex);
                if (hex.GetTerrainType() != open) {
                    PutTerrain(hex, open);
                }
            }
        }

        List<Hex> check = new List<Hex>(noWaterHexes);
        List<Hex> selected = new List<Hex>(count);

        foreach (Hex hex in selected)
        {
            PutTerrain(hex, App.GetTerrainTypeByName("forest"));
        }
    }

    /// <summary>
    /// Resets the padded non-water area to open, drops every hex within edgePadding of water, then
    /// uses FindBlobs from the first remaining hex to pick spaced hexes and paints them forest.
    /// </summary>
    public void SpreadEvenly3(int count, int spacing, int edgePadding) {
        TerrainType open = App.GetTerrainTypeByName("open");
        List<Hex> noWaterHexes = new List<Hex>(App.game.scenario.hexes.Length);
        for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
            Hex hex = App.game.scenario.hexes[i];
            if (!hex.GetTerrainType().water && hex.x > edgePadding && hex.x < (App.game.scenario.map.mapWidth - edgePadding) && hex.y > edgePadding && hex.y < (App.game.scenario.map.mapHeight - edgePadding)) {
                noWaterHexes.Add(hex);
                if (hex.GetTerrainType() != open) {
                    PutTerrain(hex, open);
                }
            }
        }

        List<Hex> check = new List<Hex>(noWaterHexes);
        List<Hex> selected = new List<Hex>(count);

        // A hex is removed as soon as any hex in range is water. The index is stepped back so the
        // hex that moves into slot i is checked next.
        for (int i = 0; i < check.Count; i++) {
            List<Hex> area = Map.GetHexesInRange(check[i], edgePadding);
            for (int j = 0; j < area.Count; j++) {
                if (area[j].GetTerrainType().water) {
                    check.RemoveAt(i);
                    i--;
                    break;
                }
            }
        }
        if (check.Count == 0) {
            return;
        }

        // The search starts from the first candidate with copies of both lists, so FindBlobs'
        // removals do not touch check.
        selected = FindBlobs(check[0], new List<Hex>(selected), new List<Hex>(check), spacing, count);
        foreach (Hex hex in selected) {
            PutTerrain(hex, App.GetTerrainTypeByName("forest"));
        }
    }

    /// <summary>
    /// Depth-first search for the largest set of hexes, up to count, where each chosen hex is more
    /// than spacing away from earlier ones. Each call adds current, removes its neighbourhood from
    /// its own copy of available, and recurses on remaining candidates.
    /// </summary>
    public List<Hex> FindBlobs(Hex current, List<Hex> selected, List<Hex> available, int spacing, int count)
    {
        selected.Add(current);
        List<Hex> biggestBlob = new List<Hex>(selected);

        // Removing every hex within spacing of current means later picks in this branch are at
        // least spacing + 1 away from it.
        List<Hex> neighbours = Map.GetHexesInRange(current, spacing);
        for (int i = 0; i < neighbours.Count; i++) {
            if (available.Contains(neighbours[i])) {
                available.Remove(neighbours[i]);
            }
        }

        if (available.Count > 0)
        {
            int i = 0;
            // Candidates with a lower id than current are skipped. When available is in ascending
            // id order, each set is then tried in one order only.
            while (i < available.Count && available[i].id < current.id) {
                i++;
            }
            // Branches are tried until one reaches count. A call that starts with count - 1 chosen
            // returns exactly count, so the result never exceeds count when the search starts from
            // an empty selection.
            for (; i < available.Count && biggestBlob.Count < count; i++)
            {
                List<Hex> blob = FindBlobs(available[i], new List<Hex>(selected), new List<Hex>(available), spacing, count);
                if (blob.Count > biggestBlob.Count) {
                    biggestBlob = blob;
                }
            }
        }

        return biggestBlob;
    }



    /// <summary>
    /// Grows a mountain patch from the map centre. It walks in one random direction and joins each
    /// hex to its non-mountain links by painting the shared edge on both sides.
    /// </summary>
    public void MakePatchOld(int hexCount, float clumpingFactor)
    {
        int blobRange = Functions.GetBlobRange(hexCount);
        int dist = hexCount / 2;
        int range = (int)(dist - (dist - blobRange) * clumpingFactor);


        TerrainType target = App.GetTerrainTypeByName("mountains");

        Hex hex = Map.GetHex(App.game.scenario.map.mapHexWidth / 2, App.game.scenario.map.mapHexHeight / 2);

        int direction = Random.Range(0, 6);
        int count = 1;

        List<Hex> selected = new List<Hex>();

        List<Hex> hexes;
        hexes = new List<Hex>() { hex };

        PutTerrain(hex, target);

        // Each new link painted adds to count. After each pass, the walk moves one hex along the
        // fixed direction.
        while (count < hexCount) {
            Hex[] links = hex.links;
            for (int i = 0; i < hex.links.Length; i++) {
                Hex link = hex.links[i];
                if (link != null && link.GetTerrainType() != target) {
                    hexes.Add(link);
                    PutTerrain(link, target, (i + 3) % 6);
                    PutTerrain(hex, target, i);
                    count++;
                    foreach (Hex selectedHex in hexes) {
                        Hex[] neighbours = selectedHex.GetNeighboursArray();
                        foreach (Hex neighbour in neighbours) {
                        }
                    }
                }
            }
            hex = hex.links[direction];
        }
    }

    /// <summary>
    /// Paints a mountain shape from the map centre. "line" grows a straight edge-linked line and
    /// "loop" paints the outer frontier of a grown area; the randomness value is not read.
    /// </summary>
    public void MakePatch(int hexCount, float randomness, string shape)
    {
        TerrainType target = App.GetTerrainTypeByName("mountains");

        Hex hex = Map.GetHex(App.game.scenario.map.mapHexWidth / 2, App.game.scenario.map.mapHexHeight / 2);
        Hex current = hex;

        // Flags indexed by hex id, with matching lists. The "loop" branch tests membership through
        // the lists.
        bool[] added = new bool[App.game.scenario.hexes.Length];
        List<Hex> added2 = new List<Hex>();

        bool[] available = new bool[App.game.scenario.hexes.Length];
        List<Hex> available2 = new List<Hex>();

        int count = 0;
        // The line axis is one of directions 0 to 2 and its opposite 3 to 5. For example,
        // direction 1 pairs with 4.
        if (shape == "line") {
            int direction = Random.Range(0, 3);
            int otherDirection = 3 + direction;

            int dir = direction;

            Hex end1 = hex;
            Hex end2 = hex;

            bool switched = false;

            current = end1;

            while (count < hexCount) {
                Hex newHex = current.allNeighbours[dir];
                count++;
                added[newHex.id] = true;
                added2.Add(newHex);
                PutTerrain(newHex, target, (dir + 3) % 6);
                PutTerrain(current, target, dir);

                // Growth alternates between the two ends: the first step extends end1 along
                // direction from the centre, the next extends end2 along the opposite direction,
                // so the line grows evenly both ways.
                switched = !switched;
                if (switched) {
                    end1 = newHex;
                    dir = otherDirection;
                    current = end2;
                } else {
                    end2 = newHex;
                    dir = direction;
                    current = end1;
                }
            }
        }
        // Grows an area hex by hex around the centre, tracking its frontier in available2. The
        // loop stops once the frontier holds hexCount hexes, and only the frontier is painted.
        if (shape == "loop") {
            while (available2.Count < hexCount) {
                count++;
                added[current.id] = true;
                added2.Add(current);

                bool done = false;
                // A frontier hex next to current is dropped when all its own neighbours are
                // already added, since it is then enclosed. Current joins the frontier if any
                // neighbour is neither added nor on the frontier.
                foreach (Hex neighbour in current.allNeighbours) {
                    if (available2.Contains(neighbour)) {
                        bool otherDone = false;
                        foreach (Hex otherNeighbour in neighbour.allNeighbours) {
                            if (!added2.Contains(otherNeighbour)) {
                                otherDone = true;
                                break;
                            }
                        }
                        if (!otherDone) {
                            available2.Remove(neighbour);
                        }
                    }
                    else if (!added2.Contains(neighbour)) {
                        done= true;
                    }
                }
                if (done) {
                    available2.Add(current);
                }
                // The next step starts from the frontier hex closest to the centre hex, which
                // keeps the growing area roughly round.
                int minDist = 1000000;
                Hex nextOne = null;
                for (int i = 0; i < available2.Count; i++) {
                    int tempDist = Map.GetHexDistance(hex, available2[i]);
                    if (tempDist < minDist) {
                        nextOne = available2[i];
                        minDist = tempDist;
                    }
                }
                List<Hex> newAvailable = new List<Hex>();
                foreach (Hex neighbour in nextOne.allNeighbours) {
                    if (!added2.Contains(neighbour)) {
                        newAvailable.Add(neighbour);
                    }
                }
                // Growth continues into a random not-yet-added neighbour of that frontier hex.
                current = newAvailable[Random.Range(0, newAvailable.Count)];
            }

            added2 = available2;
            hex = added2[Random.Range(0, added2.Count)];
            // Only frontier hexes are painted, with whole-hex terrain, giving a ring of mountains
            // around an untouched interior.
            foreach (Hex addedHex in available2) {
                PutTerrain(addedHex, target);
            }
        }
    }
}
