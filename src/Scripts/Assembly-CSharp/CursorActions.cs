/*
 * Turns the mouse into map hover, selection and order commands each frame, and holds the shared
 * static selection and hover state that other UI code reads and sets. Update saves the previous
 * hover, then raycasts from the camera to find the hex and unit under the cursor. It dispatches
 * clicks through the game UI's action markers to Actions methods and then notifies the UI of hover
 * changes. The static setters route selection to the game UI or, in editor mode, to the editor
 * tools. controlsActive and the camera control flags are set to true at the end of every Update,
 * so code that wants to block map input must clear them again each frame.
 */
using UnityEngine;

public class CursorActions : MonoBehaviour
{
	public enum modes : byte
	{
		normal,
		deploy,
		attach,
		disabled
	}

	public static Unit selectedUnit;

	public static Unit hoveredUnit;

	public static Unit prevHoveredUnit;

	public static Hex selectedHex;

	public static Hex prevHoveredHex;

	public static Hex hoveredHex;

	/// <summary>
	/// World x and z of the last raycast hit, not screen coordinates.
	/// </summary>
	public static float MouseX;

	public static float MouseY;

	/// <summary>
	/// Cleared by overlays such as the commander boxes; read only in Update.
	/// </summary>
	public static bool controlsActive;

	/// <summary>
	/// Set to attach when a commander is picked in the commander boxes.
	/// </summary>
	public static CursorActions.modes mode = CursorActions.modes.normal;

	private Unit[] units;

	private Unit targetUnit;

	private void Start()
	{
		CursorActions.selectedUnit = null;
		CursorActions.hoveredUnit = null;
	}

	private void Update()
	{
		// The previous values must be saved before clearing, because the change checks at the end
		// of Update and in SetHoveredUnit compare against them; while the gate below is closed the
		// hover stays null, so the UI sees the hover disappear.
		CursorActions.prevHoveredHex = CursorActions.hoveredHex;
		CursorActions.hoveredHex = null;
		CursorActions.prevHoveredUnit = CursorActions.hoveredUnit;
		CursorActions.hoveredUnit = null;
		// Map interaction needs five things: controls not blocked this frame, a game UI mode, the
		// player's turn, no replay running and the map not in overview mode.
		if (CursorActions.controlsActive && GeneralUI.gameUI.mode != GameUI.modes.none && GeneralUI.gameUI.myTurn && Replay.mode == Replay.modes.inactive && !App.map.modes.IsOverviewMode())
		{
			Ray ray = App.map.currentCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit;
			bool flag = Physics.Raycast(ray, out raycastHit);
			if (flag)
			{
				CursorActions.MouseX = raycastHit.point.x;
				CursorActions.MouseY = raycastHit.point.z;
				// A null hex from these coordinates skips all hover and click handling for this
				// frame.
				int[] hexCoords = Map.GetHexCoords(raycastHit.point.x, raycastHit.point.z);
				Hex hex = Map.GetHex(hexCoords[0], hexCoords[1]);
				if (hex != null)
				{
					CursorActions.hoveredHex = hex;
					// A deployed selected unit gets priority hover: first a visible valid target
					// on a hex with an attack marker, otherwise a visible unit in the other slot
					// of its own hex, found at index 1 minus its field.
					if (CursorActions.selectedUnit != null && CursorActions.selectedUnit.IsDeployed())
					{
						this.targetUnit = GameTargetting.GetValidTargetOnHex(CursorActions.selectedUnit, hex, App.game.actualGameState);
						if (this.targetUnit != null && GameLOS.IsUnitVisible(this.targetUnit, App.game.scenario.playerAlliance, App.game.actualGameState) && GeneralUI.gameUI.actionMarkers.ContainsKey(hex) && GeneralUI.gameUI.actionMarkers[hex].type == HexActionMarker.Types.attack)
						{
							CursorActions.hoveredUnit = this.targetUnit;
						}
						else if (hex.id == CursorActions.selectedUnit.state.hex.id && hex.state.units[1 - CursorActions.selectedUnit.state.unitType.field] != null)
						{
							CursorActions.hoveredUnit = hex.state.units[1 - CursorActions.selectedUnit.state.unitType.field];
							if (!GameLOS.IsUnitVisible(CursorActions.hoveredUnit, App.game.scenario.playerAlliance, App.game.actualGameState))
							{
								CursorActions.hoveredUnit = null;
							}
						}
					}
					// Without such a target, the hovered unit is the visible one in the field the
					// map shows, else the visible one in the other slot, whatever its alliance.
					if (CursorActions.hoveredUnit == null)
					{
						if (hex.state.units[App.map.fieldView] != null && GameLOS.IsUnitVisible(hex.state.units[App.map.fieldView], App.game.scenario.playerAlliance, App.game.actualGameState))
						{
							CursorActions.hoveredUnit = hex.state.units[App.map.fieldView];
						}
						else if (hex.state.units[1 - App.map.fieldView] != null && GameLOS.IsUnitVisible(hex.state.units[1 - App.map.fieldView], App.game.scenario.playerAlliance, App.game.actualGameState))
						{
							if (hex.state.units[1 - App.map.fieldView].faction.alliance.id == App.game.scenario.playerAlliance.id)
							{
								CursorActions.hoveredUnit = hex.state.units[1 - App.map.fieldView];
							}
							else if (CursorActions.hoveredUnit == null)
							{
								CursorActions.hoveredUnit = hex.state.units[1 - App.map.fieldView];
							}
						}
					}
					// Set once a click has become an order, so the select-button handling below
					// does not also treat it as a selection.
					bool flag2 = false;
					if (Input.GetMouseButtonUp(GeneralUI.gameUI.actionButton) && !App.map.cameraControl.dragging)
					{
						// Holding Ctrl skips the marker orders so the click falls through to the
						// long-distance move logic.
						if (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl) && GeneralUI.gameUI.actionMarkers.ContainsKey(CursorActions.hoveredHex))
						{
							flag2 = true;
							switch (GeneralUI.gameUI.actionMarkers[CursorActions.hoveredHex].type)
							{
							case HexActionMarker.Types.tunnel:
								Actions.TunnelMove(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.move:
								Actions.MoveUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.surface:
								Actions.SurfaceMoveUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.attack:
								Actions.AttackUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.torpedo:
								Actions.TorpedoLaunch(CursorActions.selectedUnit, CursorActions.hoveredHex.state.units[0]);
								break;
							case HexActionMarker.Types.deploy:
								// Imported units are first revived to their original type, and
								// their cost is shown as floating text above the hex.
								if (CursorActions.selectedUnit.IsImported())
								{
									Actions.ReviveUnit(CursorActions.selectedUnit, CursorActions.selectedUnit.state.originalType, CursorActions.selectedUnit.state.transportOrganic);
									App.map.effectManager.PlayValueText(2, CursorActions.hoveredHex.position + new Vector3(0f, 0.7f, 0f), Quaternion.identity, "-" + GameProduction.GetUnitCost(CursorActions.selectedUnit, App.game.actualGameState) + "a");
								}
								Actions.DeployUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								// Re-selecting the same unit runs OnUnitSelect and
								// OnSelectionChange again with its changed state.
								CursorActions.SetSelectedUnit(CursorActions.selectedUnit);
								break;
							case HexActionMarker.Types.landing:
								Actions.CarrierLanding(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.explosives:
								Actions.DestroyBridge(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.mines:
								Actions.LayMines(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.demine:
								Actions.UnitClearMines(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.embark:
								Actions.EmbarkUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.disembark:
								Actions.DisembarkUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.transport:
								Actions.TransportUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								CursorActions.SetSelectedUnit(CursorActions.selectedUnit);
								break;
							case HexActionMarker.Types.rail:
								Actions.RailMoveUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								CursorActions.SetSelectedUnit(CursorActions.selectedUnit);
								break;
							case HexActionMarker.Types.advance:
								Actions.AdvanceUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								CursorActions.SetSelectedUnit(CursorActions.selectedUnit);
								break;
							case HexActionMarker.Types.attach:
								// Attaching uses the commander selected in the game UI and the
								// hovered unit, not the selected unit.
								Actions.AttachCommander(GeneralUI.gameUI.selectedCommander, CursorActions.hoveredUnit);
								SoundPlayer.Play(8);
								break;
							case HexActionMarker.Types.enterWater:
								Actions.EnterWaterHex(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.exitWater:
								Actions.ExitWaterHex(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.ohka:
								Actions.DetachOhka(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.airdrop:
								Actions.UnitAirDrop(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.bombard:
								Actions.BombardHex(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.specOps:
								Actions.SpecialOperations(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.heal:
								Actions.HealUnit(CursorActions.selectedUnit, CursorActions.hoveredUnit);
								break;
							case HexActionMarker.Types.store:
								Actions.StoreUnit(CursorActions.selectedUnit, CursorActions.hoveredUnit);
								break;
							case HexActionMarker.Types.AAFire:
								Actions.FireAA(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.ASW:
								Actions.AttackUnit(CursorActions.selectedUnit, CursorActions.hoveredHex);
								break;
							case HexActionMarker.Types.construct:
								Actions.ConstructUnit(CursorActions.selectedUnit, CursorActions.hoveredHex, GeneralUI.gameUI.abilities.selectedConstructType);
								break;
							case HexActionMarker.Types.potential:
								// A potential marker issues no order, so the click stays free for
								// the fallbacks below.
								flag2 = false;
								break;
							}
						}
						// An unconsumed click with a selected unit outside the deploy phase falls
						// back to a swap or, with Ctrl, a long-distance move; this path runs only
						// when right-click actions are enabled or Ctrl is held.
						if (!flag2 && CursorActions.selectedUnit != null && !App.game.scenario.state.deployPhase && (Settings.rightClickActions || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
						{
							flag2 = true;
							int field = CursorActions.selectedUnit.state.unitType.field;
							// A valid swap with the unit in the same field of the clicked hex
							// takes precedence over a long-distance move.
							if (!App.game.scenario.state.deployPhase && hex.state.units[field] != null && GameSwap.IsValidSwap(CursorActions.selectedUnit, hex.state.units[field], App.game.actualGameState))
							{
								Actions.SwapUnit(CursorActions.selectedUnit, hex.state.units[field]);
							}
							else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
							{
								// Ctrl-clicking the current destination again cancels it, as does
								// Ctrl-clicking the unit's own hex; any other hex becomes the new
								// destination.
								if (CursorActions.selectedUnit.destination != null && CursorActions.hoveredHex.id == CursorActions.selectedUnit.destination.id)
								{
									CursorActions.selectedUnit.destination = null;
									GeneralUI.gameUI.movePathArrow.Clear(GameMovement.MovementTypes.land);
								}
								else if (CursorActions.hoveredHex.id != CursorActions.selectedUnit.state.hex.id)
								{
									CursorActions.selectedUnit.destination = CursorActions.hoveredHex;
									// AutoMoveUnit may move the unit; the path arrow is drawn only
									// if the unit is still not on the clicked hex afterwards.
									Actions.AutoMoveUnit(CursorActions.selectedUnit);
									if (CursorActions.hoveredHex.id != CursorActions.selectedUnit.state.hex.id)
									{
										GeneralUI.gameUI.movePathArrow.DrawLongDistance(CursorActions.selectedUnit, CursorActions.selectedUnit.destination, GameMovement.MovementTypes.land);
									}
									// The cancel tip is shown only when this call showed the move
									// tip.
									if (GeneralUI.instance.tutorialPopup.Show("long_distance_move", 0))
									{
										GeneralUI.instance.tutorialPopup.Show("long_distance_cancel", 0);
									}
								}
								else
								{
									CursorActions.selectedUnit.destination = null;
									GeneralUI.gameUI.movePathArrow.Clear(GameMovement.MovementTypes.land);
								}
							}
						}
					}
					// Selection happens on release of the select button, unless the click already
					// became an order or Ctrl is held.
					if (Input.GetMouseButtonUp(GeneralUI.gameUI.selectButton) && !flag2 && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
					{
						CursorActions.SetSelectedHex(CursorActions.hoveredHex);
						// With a unit selected, a different friendly unit in its field is
						// preferred, then a friendly one in the other slot; clicking the selected
						// unit again with nothing friendly in the other slot deselects it.
						if (CursorActions.selectedUnit != null)
						{
							int field = CursorActions.selectedUnit.state.unitType.field;
							if (hex.state.units[field] != null && hex.state.units[field].id != CursorActions.selectedUnit.id && hex.state.units[field].alliance.id == App.game.scenario.playerAlliance.id)
							{
								CursorActions.SetSelectedUnit(hex.state.units[field]);
								SoundPlayer.Play(1);
							}
							else if (hex.state.units[1 - field] != null && hex.state.units[1 - field].alliance.id == App.game.scenario.playerAlliance.id)
							{
								CursorActions.SetSelectedUnit(hex.state.units[1 - field]);
								SoundPlayer.Play(1);
							}
							else
							{
								CursorActions.DeselectUnit();
							}
						}
						else if (hex.state.units[App.map.fieldView] != null && hex.state.units[App.map.fieldView].alliance.id == App.game.scenario.playerAlliance.id)
						{
							CursorActions.SetSelectedUnit(hex.state.units[App.map.fieldView]);
							SoundPlayer.Play(1);
						}
						else if (hex.state.units[1 - App.map.fieldView] != null && hex.state.units[1 - App.map.fieldView].alliance.id == App.game.scenario.playerAlliance.id)
						{
							CursorActions.SetSelectedUnit(hex.state.units[1 - App.map.fieldView]);
							SoundPlayer.Play(1);
						}
						else
						{
							CursorActions.DeselectUnit();
						}
					}
				}
			}
			// A right-click release on the player's turn, without a camera drag, first cancels a
			// commander pick; only when right-click actions are off does it clear unit and hex
			// selection.
			if (Input.GetMouseButtonUp(1) && App.game.scenario.state.currentAlliance == App.game.scenario.playerAlliance && !App.map.cameraControl.dragging)
			{
				if (GeneralUI.gameUI.selectedCommander != null)
				{
					GeneralUI.gameUI.OnCommanderDeselect();
				}
				else if (!Settings.rightClickActions)
				{
					if (CursorActions.selectedUnit != null)
					{
						CursorActions.DeselectUnit();
					}
					if (CursorActions.selectedHex != null)
					{
						CursorActions.DeselectHex();
					}
				}
			}
		}
		// Runs even when input is gated off, so the UI learns when the hover disappears.
		CursorActions.SetHoveredUnit(CursorActions.hoveredUnit);
		// A Ctrl press or release also refreshes the hex hover, because Ctrl changes what a click
		// on that hex does.
		if (CursorActions.hoveredHex != CursorActions.prevHoveredHex || Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl) || Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.RightControl))
		{
			GeneralUI.gameUI.OnHoverHex(CursorActions.hoveredHex);
		}
		// Re-enables all input each frame; any blocker must clear these flags again before the
		// next Update.
		App.map.cameraControl.controlsActive = true;
		App.map.cameraControl.zoomActive = true;
		CursorActions.controlsActive = true;
	}

	public static void SetSelectedUnit(Unit unit)
	{
		CursorActions.selectedUnit = unit;
		// In the map editor the selection goes to the editor tools, and the game UI is not
		// notified.
		if (App.mode != App.modes.editor)
		{
			GeneralUI.gameUI.OnUnitSelect(unit);
			GeneralUI.gameUI.UItemplate.OnSelectionChange(unit);
		}
		else
		{
			GeneralUI.editorUI.tools.selectedUnit = unit;
		}
	}

	public static Unit GetSelectedUnit()
	{
		return CursorActions.selectedUnit;
	}

	public static void DeselectUnit()
	{
		// The UI is notified while selectedUnit still holds the old unit.
		GeneralUI.gameUI.OnUnitDeselect();
		CursorActions.selectedUnit = null;
	}

	public static void SetHoveredUnit(Unit unit)
	{
		// Compares with the unit saved at the start of Update, so the UI is updated only when the
		// hover changes between frames.
		if (unit != CursorActions.prevHoveredUnit)
		{
			GeneralUI.gameUI.hoveredUnit = unit;
			if (GeneralUI.gameUI.hoveredUnit != null)
			{
				GeneralUI.gameUI.hoveredUnitType = GeneralUI.gameUI.hoveredUnit.state.unitType;
			}
			else
			{
				GeneralUI.gameUI.hoveredUnitType = null;
			}
			GeneralUI.gameUI.UItemplate.OnHoveringChange(unit);
		}
	}

	public static void SetSelectedHex(Hex hex)
	{
		CursorActions.selectedHex = hex;
		// Editor mode hands the hex to the editor tools, as SetSelectedUnit does for units.
		if (App.mode != App.modes.editor)
		{
			GeneralUI.gameUI.OnHexSelect(hex);
			GeneralUI.gameUI.UItemplate.OnSelectionChange(hex);
		}
		else
		{
			GeneralUI.editorUI.tools.selectedHex = hex;
		}
	}

	public static void DeselectHex()
	{
		GeneralUI.gameUI.OnHexDeselect();
		CursorActions.selectedHex = null;
		// Unlike DeselectUnit, this also tells the UI template that the selection is now empty.
		GeneralUI.gameUI.UItemplate.OnSelectionChange();
	}

	public static Unit GetHoveredUnit()
	{
		return CursorActions.hoveredUnit;
	}
}
