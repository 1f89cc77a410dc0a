/*
 * Runs the checks that can interrupt the end of the player's turn, as a chain of named steps
 * inside one recursive method. Each step either finds a unit or condition worth a warning, shows
 * the pre-turn popup for it and returns, or calls Run with the next step's name. With no popups
 * the order is sonar, automoves, fuel, transports, unmoved, chat, done. In the deployment phase
 * the chain jumps to done or chat after an air supply check. The popup's Continue button resumes
 * the chain at the step mapped to its mode, which is how the destination step is reached after
 * automoves.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreEndTurn
{
	/// <summary>
	/// check names the step to run; a name with no case falls to default, which starts the whole
	/// chain from the beginning.
	/// </summary>
	public static void Run (string check)
	{
		int i;
		switch (check) {
		// Every player unit that can sonar and has no destination pulses here, whether or not the
		// pulse reveals anything. Only a pulse that will reveal subs stops the loop, and it has
		// already happened by then. Continuing from that popup goes to automoves, so units later
		// in the list get no pulse.
		case "sonar":
			for (i = 0; i < App.game.scenario.state.units.Count; i++) {
				Unit unit = App.game.scenario.state.units [i];
				if (unit.faction.alliance.IsPlayerAlliance() && unit.destination == null && AbilitySonar.CanUnitSonar(unit, App.game.actualGameState)) {
					if (AbilitySonar.WillUnitRevealSubs(unit, App.game.actualGameState)) {
						Actions.SonarPulse (unit);
						App.map.effectManager.PlayEffect ("SonarPulseSilent", unit.visuals.transform.position, null);
						GeneralUI.gameUI.preTurnPopup.Show ("sonar", unit);
						return;
					} else {
						Actions.SonarPulse (unit);
						App.map.effectManager.PlayEffect ("SonarPulseSilent", unit.visuals.transform.position, null);
					}
				}
			}
			PreEndTurn.Run ("automoves");
			break;
		// Warns only about deployed player units that still have steps and a queued destination;
		// with no such unit the chain skips destination and goes straight to fuel.
		case "automoves":
			for (i = 0; i < App.game.scenario.state.units.Count; i++) {
				Unit unit = App.game.scenario.state.units [i];
				if (unit.faction.alliance.IsPlayerAlliance() && unit.IsDeployed() && unit.state.steps > 0 && unit.destination != null) {
					GeneralUI.gameUI.preTurnPopup.Show ("automoves", unit);
					return;
				}
			}
			PreEndTurn.Run ("fuel");
			break;
		// Reached only from the automoves popup's Continue. It moves each such unit toward its
		// destination. A unit already on its destination hex has the destination cleared and is
		// shown, which stops the loop. The step is skipped once the game is over.
		case "destination":
			if (!App.game.scenario.IsGameOver()) {
				for (i = 0; i < App.game.scenario.state.units.Count; i++) {
					Unit unit = App.game.scenario.state.units[i];
					if (unit.IsDeployed() && unit.faction.alliance.IsPlayerAlliance() && unit.state.steps > 0 && unit.destination != null) {
						if (unit.destination.id != unit.state.hex.id) {
							Actions.AutoMoveUnit(unit);
						} else {
							unit.destination = null;
							GeneralUI.gameUI.preTurnPopup.Show("destination", unit);
							return;
						}
					}
				}
			}
			PreEndTurn.Run ("fuel");
			break;
		// TCP games skip this step; in other game types, chat text that differs from
		// GeneralUI.emptyString raises the warning before done.
		case "chat":
			if (App.game.gameType != App.gameTypes.TCP && GeneralUI.gameUI.chatText != GeneralUI.emptyString) {
				GeneralUI.gameUI.preTurnPopup.Show ("chat");
				return;
			} else {
				PreEndTurn.Run ("done");
			}
			break;
		// Only units with a sleep value of 0 are reported; units with any other value pass even if
		// they can still act.
		case "unmoved":
			if (Settings.warning_unmoved && !App.game.scenario.state.deployPhase) {
				for (i = 0; i < App.game.scenario.playerAlliance.factions.Count; i++) {
					Faction faction = App.game.scenario.playerAlliance.factions [i];
					for (int j = 0; j < faction.state.units.Count; j++) {
						Unit unit = faction.state.units [j];
						if (unit.IsDeployed() && GeneralUI.gameUI.HasUnitActions (unit) && unit.sleep == 0) {
							GeneralUI.gameUI.preTurnPopup.Show ("unmoved", unit);
							return;
						}
					}
				}
			}
			PreEndTurn.Run ("chat");
			break;
		// Naval transports with steps left and no destination raise the warning; one that has been
		// given a destination passes.
		case "transports":
			if (Settings.warning_transport) {
				for (i = 0; i < App.game.scenario.playerAlliance.factions.Count; i++) {
					Faction faction = App.game.scenario.playerAlliance.factions [i];
					for (int j = 0; j < faction.state.units.Count; j++) {
						Unit unit = faction.state.units [j];
						if (unit.IsDeployed() && unit.state.steps > 0 && unit.state.unitType.transportNaval && unit.destination == null) {
							GeneralUI.gameUI.preTurnPopup.Show ("transports", unit);
							return;
						}
					}
				}
			}
			PreEndTurn.Run ("unmoved");
			break;
		// Collects every refuelling point for the player's alliance, then checks each deployed air
		// unit that uses fuel against the nearest point it may use.
		case "fuel":
			if (Settings.warning_fuel) {
				List<Hex> fuelClosestFriendlies = new List<Hex> ();
				for (i = 0; i < App.game.scenario.hexes.Length; i++) {
					Hex hex = App.game.scenario.hexes [i];
					// Allied hexes whose terrain type id is 8 count as bases that any air unit may
					// use.
					if (hex.GetTerrainType().id == 8 && hex.state.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance)) {
						fuelClosestFriendlies.Add (hex);
					}
				}
				List<Hex> fuelClosestCarriers = new List<Hex> ();
				List<Hex> fuelClosestAirLaunchers = new List<Hex> ();
				for (i = 0; i < App.game.scenario.playerAlliance.factions.Count; i++) {
					Faction faction = App.game.scenario.playerAlliance.factions [i];
					for (int j = 0; j < faction.state.units.Count; j++) {
						Unit unit = faction.state.units [j];
						if (unit.IsDeployed()) {
							// Hangar units also count as bases for all aircraft; because of the
							// else-if order, a hangar unit is never also listed as a launcher or
							// carrier.
							if (unit.state.unitType.hangar) {
								fuelClosestFriendlies.Add (unit.state.hex);
							} else if (unit.state.unitType.uClass.airLauncher) {
								fuelClosestAirLaunchers.Add (unit.state.hex);
							} else if (unit.state.unitType.uClass.airCarrier) {
								fuelClosestCarriers.Add (unit.state.hex);
							}
						}
					}
				}
				List<Hex> fuelClosestEvacuators = new List<Hex> ();
				List<Hex> fuelClosestRedeployers = new List<Hex> ();
				// Exit points valid for the alliance and for aircraft split two ways: redeploy
				// points are checked for every aircraft, and evacuation points are checked only
				// when noBases is set.
				foreach (ExitPoint exitPoint in App.game.scenario.exitPoints) {
					if (exitPoint.IsValidForAlliance(App.game.scenario.playerAlliance) && exitPoint.IsValidForAircraft()) {
						if (exitPoint.allowRedeploy) {
							fuelClosestRedeployers.Add (exitPoint.hex);
						} else {
							fuelClosestEvacuators.Add (exitPoint.hex);
						}
					}
				}
				// Evacuators are left out of this test, so they serve only when there is no base,
				// carrier, launcher or redeploy point.
				bool noBases = false;
				if (fuelClosestFriendlies.Count == 0 && fuelClosestCarriers.Count == 0 && fuelClosestAirLaunchers.Count == 0 && fuelClosestRedeployers.Count == 0) {
					noBases = true;
				}
				for (i = 0; i < App.game.scenario.playerAlliance.factions.Count; i++) {
					Faction faction = App.game.scenario.playerAlliance.factions [i];
					for (int j = 0; j < faction.state.units.Count; j++) {
						Unit unit = faction.state.units [j];
						if (unit.IsDeployed() && unit.state.unitType.category.IsCategory(App.categories.air) && unit.state.unitType.stats.fuel > 0) {
							// An aircraft already at zero fuel that still has action points is
							// reported at once, unless it stands on an exit point valid for both
							// its alliance and its type.
							if (unit.state.fuel == 0 && unit.state.ap > 0 && (unit.state.hex.exitPoint == null || !unit.state.hex.exitPoint.IsValidForAlliance(unit.faction.alliance) || !unit.state.hex.exitPoint.IsValidForUnitType(unit.state.unitType))) {
								GeneralUI.gameUI.preTurnPopup.Show ("fuel", unit);
								return;
							}
							// Starts far above any real distance, so with no usable point the unit
							// is reported unless fuel times mp reaches 99999.
							float dist = 99999;
							foreach (Hex hex in fuelClosestFriendlies) {
								// Bases, launchers and carriers are measured as the hex distance
								// minus one; exit points below use the full distance.
								float temp = Map.GetHexDistance (hex, unit.state.hex) - 1;
								if (temp < dist) {
									dist = temp;
								}
							}
							if (unit.state.unitType.seaPlane) {
								foreach (Hex hex in fuelClosestAirLaunchers) {
									float temp = Map.GetHexDistance (hex, unit.state.hex) - 1;
									if (temp < dist) {
										dist = temp;
									}
								}
							} else if (unit.state.unitType.carrierPlane) {
								foreach (Hex hex in fuelClosestCarriers) {
									float temp = Map.GetHexDistance (hex, unit.state.hex) - 1;
									if (temp < dist) {
										dist = temp;
									}
								}
							}
							foreach (Hex hex in fuelClosestRedeployers) {
								if (hex.exitPoint.IsValidForUnitType(unit.state.unitType)) {
									float temp = Map.GetHexDistance (hex, unit.state.hex);
									if (temp < dist) {
										dist = temp;
									}
								}
							}
							if (noBases) {
								foreach (Hex hex in fuelClosestEvacuators) {
									if (hex.exitPoint.IsValidForUnitType(unit.state.unitType)) {
										float temp = Map.GetHexDistance (hex, unit.state.hex);
										if (temp < dist) {
											dist = temp;
										}
									}
								}
							}
							// Reach is fuel times mp. With fuel 2 and mp 5 the reach is 10, so a
							// base 12 hexes away (11 after the minus one) triggers the warning,
							// while one 11 hexes away (10) does not.
							if (dist > unit.state.fuel * unit.state.unitType.stats.mp) {
								GeneralUI.gameUI.preTurnPopup.Show ("fuel", unit);
								return;
							}
						}
					}
				}
			}
			PreEndTurn.Run ("transports");
			break;
		// Takes input away from the player, then queues the actions that pass the turn on, unless
		// the game is over or required content is missing.
		case "done":
			GeneralUI.gameUI.myTurn = false;
			GeneralUI.optionsPanel.Hide ();
			// Victory conditions are checked here only when the player's alliance is the last
			// alliance.
			if (App.game.scenario.playerAlliance.IsLastAlliance()) {
				GameVictoryConditions.CheckConditions (false);
			}
			if (!App.game.scenario.IsGameOver ()) {
				if (App.game.gameType == App.gameTypes.SP) {
					string folder = App.docsFolder;
					if (App.mod != null) {
						folder = App.mod.folder;
					}
					// Single-player writes an autosave first, to the mod's folder when a mod is
					// loaded and to the documents folder otherwise.
					string saveName = FilesNew.GetAutoSaveName (true);
					Files.SaveToDisk(saveName, folder + "SaveGames/", Files.types.savegame);

					App.tempStoreName = saveName;
					// Without the required content the turn is not ended: the break skips the seed
					// and end phase actions. The No button and the Yes path outside the Steam and
					// GOG builds set myTurn back to true.
					if (App.game.content != null && !App.game.content.available) {
						GameObject serialPromptObj = (GameObject)Object.Instantiate (Resources.Load ("Prefabs/UI/SerialPrompt"));
						GeneralUI.gameUI.serialPrompt = serialPromptObj.GetComponent<SerialPrompt> ();
						GeneralUI.popupDialog.Show ("content_required_title", "content_required_text", "icon_lock", new PopupDialog.YesFunc (() => {
							App.game.content.GoToShop ();
							if (App.IsSteamBuild) {
								GeneralUI.gameUI.serialPrompt.SteamOverlayCallback ();
							} else if (App.IsGogBuild) {
								GeneralUI.gameUI.serialPrompt.GogOverlayCallback ();
							} else {
								GeneralUI.gameUI.myTurn = true;
								GeneralUI.popupDialog.Show ("locked_progress_saved_title", "locked_progress_saved_text", "icon_lock");
							}
						}), new PopupDialog.NoFunc (() => {
							GeneralUI.gameUI.myTurn = true;
							GeneralUI.popupDialog.Show ("locked_progress_saved_title", "locked_progress_saved_text", "icon_lock");
						}));
						break;
					}
				} else if (App.game.gameType == App.gameTypes.PBEM || App.game.gameType == App.gameTypes.hotseat) {
					// In PBEM and hotseat, every deployed unit with sleep value 2 or a
					// destination, on any side, gets a matching action queued before the end
					// phase.
					foreach (Unit unit in App.game.scenario.state.units) {
						if (unit.IsDeployed()) {
							if (unit.sleep == 2) {
								ActionManager.AddAction (new ActionsNamespace.MPSleepAction (unit));
							}
							if (unit.destination != null) {
								ActionManager.AddAction (new ActionsNamespace.MPAutoMoveAction (unit, unit.destination));
							}
						}
					}
				}
				GeneralUI.gameUI.turnTooltip = "tooltip_endturn";
				// The seed is the current tick count cast to int, and it is queued ahead of the
				// end phase action.
				ActionManager.AddAction (new ActionsNamespace.RandomSeedAction((int)System.DateTime.Now.Ticks));
				ActionManager.AddAction (new ActionsNamespace.EndPhaseAction ());
			}
			break;
		default:
			// In the deployment phase, if the alliance has no off-map air supply and its airfield
			// plus carrier spare capacity sums below zero, a warning is shown and the turn does
			// not end.
			if (App.game.scenario.state.deployPhase) {
				GameSupply.UpdateVisuals (App.game.scenario.playerAlliance, App.game.actualGameState);
				if (App.game.scenario.playerAlliance.offMapAirSupply == 0 && App.game.scenario.state.airfieldSupplyRegion [App.game.scenario.playerAlliance.id].SpareCapacity () + App.game.scenario.state.carrierSupplyRegion [App.game.scenario.playerAlliance.id].SpareCapacity () < 0) {
					GeneralUI.popupDialog.Show ("negative_air_supply_title", "negative_air_supply_text", "icon_deployment_phase");
				} else {
					// After deployment, single-player goes straight to done, while other game
					// types still get the chat check.
					if (App.game.gameType == App.gameTypes.SP) {
						PreEndTurn.Run ("done");
					} else {
						PreEndTurn.Run ("chat");
					}
				}
			} else {
				// Outside deployment the chain starts at sonar.
				PreEndTurn.Run ("sonar");
			}
			break;
		}
	}
}
