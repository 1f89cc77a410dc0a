/*
 * Switches the map between a normal view and a supply overlay, and tracks the marker objects the
 * overlay spawns. Entering supply mode places a supplyPoint prefab on every producing hex, on each
 * visible deployed unit that produces supply, and on one hex of each region that consumes supply
 * but produces none. It fills each marker's "output" and "balance" texts and colours and records
 * the marker in supplyPoints. Leaving supply mode destroys those markers, clears the arrow
 * pointers drawn for coastal dropoffs and restores unit glow. Both directions read shared state
 * from App.game, App.map and GeneralUI, so they expect a loaded scenario and the UI that matches
 * App.mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapDisplayMode
{
	public enum modes
	{
		normal = 0,
		supply = 1
	}

	/// <summary>
	/// Within this class it is written only by SetNormalMode and SetSupplyMode; ToggleSupplyMode
	/// goes through them.
	/// </summary>
	public MapDisplayMode.modes mode;
	
	/// <summary>
	/// Set from outside this class; SetNormalMode resets it to false, and
	/// IsSupplyModeOpenedByDeploy counts it only while the mode is supply.
	/// </summary>
	public bool supplyOpenedByDeploy;

	/// <summary>
	/// Every marker spawned by SetSupplyMode is kept here so that ClearSupplyMarkers can destroy
	/// them all on the next mode change.
	/// </summary>
	private List<GameObject> supplyPoints;
	
	public MapDisplayMode()
	{
		this.supplyPoints = new List<GameObject>();
	}

	/// <summary>
	/// True only when the flag and supply mode both hold, so a leftover flag in normal mode yields
	/// false.
	/// </summary>
	public bool IsSupplyModeOpenedByDeploy()
	{
		bool result;
		if (this.supplyOpenedByDeploy && this.IsSupplyMode())
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public bool IsSupplyMode()
	{
		bool result;
		if (this.mode == MapDisplayMode.modes.supply)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Goes through the non-forced setters, and since the mode always differs from the target, each
	/// call changes the mode and rebuilds or removes the markers.
	/// </summary>
	public void ToggleSupplyMode()
	{
		if (this.mode == MapDisplayMode.modes.supply)
		{
			this.SetNormalMode();
		}
		else
		{
			this.SetSupplyMode();
		}
	}

	public void SetNormalMode()
	{
		this.SetNormalMode(false);
	}

	/// <summary>
	/// With force false, a call made while already in normal mode returns before touching any UI;
	/// force true runs the teardown anyway.
	/// </summary>
	public void SetNormalMode(bool force)
	{
		if (!force && this.mode == MapDisplayMode.modes.normal)
		{
			return;
		}
		// Resetting the deploy flag here means a later supply mode starts without it unless a
		// caller sets it again.
		this.supplyOpenedByDeploy = false;
		this.mode = MapDisplayMode.modes.normal;
		// Each UI mode owns its own arrow pointer set, so only the set matching App.mode is
		// cleared; in any other mode neither set is touched.
		if (App.mode == App.modes.scenario)
		{
			GeneralUI.gameUI.OnSupplyDisplay(false);
			GeneralUI.gameUI.arrowPointers.Clear();
		}
		else if (App.mode == App.modes.editor)
		{
			GeneralUI.editorUI.arrowPointers.Clear();
		}
		this.ClearSupplyMarkers();
		// SetGlow with no argument on every deployed unit replaces the glow values SetSupplyMode
		// assigned, and the plates are refreshed to match.
		foreach (Unit current in App.game.scenario.State(App.game.actualGameState).units)
		{
			if (current.IsDeployed())
			{
				current.visuals.visualStyle.SetGlow();
				current.visuals.UpdatePlates();
			}
		}
	}

	public void SetSupplyMode()
	{
		this.SetSupplyMode(false);
	}

	/// <summary>
	/// With force false, a call made while already in supply mode returns early, so markers are not
	/// spawned twice; force true rebuilds them.
	/// </summary>
	public void SetSupplyMode(bool force)
	{
		if (!force && this.mode == MapDisplayMode.modes.supply)
		{
			return;
		}
		this.mode = MapDisplayMode.modes.supply;
		if (App.mode == App.modes.scenario)
		{
			GeneralUI.gameUI.OnSupplyDisplay(true);
		}
		GameSupply.UpdateVisuals(App.game.scenario.playerAlliance, App.game.actualGameState);
		// Markers from any earlier pass are destroyed first, so a forced rebuild leaves only the
		// new set.
		this.ClearSupplyMarkers();
		if (App.mode != App.modes.editor)
		{
			GeneralUI.instance.tutorialPopup.Show("supply_1", 0);
			GeneralUI.instance.tutorialPopup.Show("supply_2", 0);
			GeneralUI.instance.tutorialPopup.Show("supply_3", 0);
		}
		// First pass: one marker per hex with positive production.
		for (int i = 0; i < App.game.scenario.hexes.Length; i++)
		{
			Hex hex = App.game.scenario.hexes[i];
			if (hex.production > 0)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(App.map.supplyPoint, hex.position, Quaternion.identity);
				this.supplyPoints.Add(gameObject);
				GameObject gameObject2 = gameObject.transform.Find("output").gameObject;
				// The output colour compares actual output with nominal production. For production
				// 10, an output of 10 is white, 8 (above 7) is yellow, 5 (above 3) is orange, and
				// 3 or less is red.
				int productionOutput = hex.GetProductionOutput(App.game.actualGameState);
				gameObject2.GetComponent<TextMesh>().text = productionOutput.ToString();
				gameObject2.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
				if (productionOutput == hex.production)
				{
					gameObject2.GetComponent<MeshRenderer>().material.color = Color.white;
				}
				else if (productionOutput > hex.production * 0.7)
				{
					gameObject2.GetComponent<MeshRenderer>().material.color = new Color(0.95f, 0.81f, 0.3f);
				}
				else if (productionOutput > hex.production * 0.3)
				{
					gameObject2.GetComponent<MeshRenderer>().material.color = new Color(0.8f, 0.4f, 0.2f);
				}
				else
				{
					gameObject2.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
				}
				GameObject gameObject3 = gameObject.transform.Find("balance").gameObject;
				gameObject3.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
				// The balance is shown in the editor, or for hexes whose alliance is allied to the
				// player; any other hex gets a grey "?".
				if (App.mode == App.modes.editor || hex.state.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance))
				{
                    int num;
					// Airfield hexes show the player alliance's pooled balance across the
					// airfield, carrier and tender regions. Outputs of 10, 4 and 2 against
					// consumption of 6, 3 and 5 give +2.
					if (hex.GetTerrainTypeStats(App.game.actualGameState).airfield)
					{
						num = (App.game.scenario.state.airfieldSupplyRegion[App.game.scenario.playerAlliance.id].output + App.game.scenario.state.carrierSupplyRegion[App.game.scenario.playerAlliance.id].output 
						       + App.game.scenario.state.tenderSupplyRegion[App.game.scenario.playerAlliance.id].output
						       - App.game.scenario.state.airfieldSupplyRegion[App.game.scenario.playerAlliance.id].consumption 
						       - App.game.scenario.state.carrierSupplyRegion[App.game.scenario.playerAlliance.id].consumption
					           - App.game.scenario.state.tenderSupplyRegion[App.game.scenario.playerAlliance.id].consumption);
					}
					else
					{
						// Other hexes show their own region's output minus its consumption.
						num = hex.state.region.output - hex.state.region.consumption;
					}
					// Zero and positive balances get an explicit plus sign (+0, +5), while
					// negative ones keep the minus that ToString produces.
					if (num == 0)
					{
						gameObject3.GetComponent<MeshRenderer>().material.color = Color.white;
						gameObject3.GetComponent<TextMesh>().text = "+" + num.ToString();
					}
					else if (num > 0)
					{
						gameObject3.GetComponent<MeshRenderer>().material.color = new Color(0.41f, 0.64f, 0.11f);
						gameObject3.GetComponent<TextMesh>().text = "+" + num.ToString();
					}
					else
					{
						gameObject3.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
						gameObject3.GetComponent<TextMesh>().text = num.ToString();
					}
				}
				else
				{
					gameObject3.GetComponent<MeshRenderer>().material.color = new Color(0.862f, 0.862f, 0.862f);
					gameObject3.GetComponent<TextMesh>().text = "?";
				}
				// The two unit slots of the hex are checked separately because either one may be
				// empty.
				if (hex.state.units[0] != null)
				{
					hex.state.units[0].visuals.visualStyle.SetGlow(0);
				}
				if (hex.state.units[1] != null)
				{
					hex.state.units[1].visuals.visualStyle.SetGlow(0);
				}
			}
		}
		// Second pass: deployed units the player can see, either because they are allied or
		// because GameLOS reports them as visible.
		foreach (Unit current in App.game.scenario.State(App.game.actualGameState).units)
		{
			if (current.IsDeployed())
			{
				bool flag = current.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance);
				if (!flag)
				{
					flag = GameLOS.IsUnitVisible(current, App.game.scenario.playerAlliance, App.game.actualGameState);
				}
				if (flag)
				{
					current.visuals.visualStyle.plate.DisplaySupply();
					UnitType unitType = current.State(App.game.actualGameState).unitType;
					// Only unit types with a positive productionValue get a marker, placed on the
					// unit's current hex.
					if (unitType.stats.productionValue > 0)
					{
						GameObject gameObject4 = UnityEngine.Object.Instantiate<GameObject>(App.map.supplyPoint, current.State(App.game.actualGameState).hex.position, Quaternion.identity);
						this.supplyPoints.Add(gameObject4);
						int supplyProduction = current.GetSupplyProduction(App.game.actualGameState);
						// Coastal supply units double their output on a port whose dropoff hex is
						// embarkable, so 3 becomes 6. An arrow is drawn to the dropoff in the
						// active UI, and the balance comes from the dropoff's region, shown only
						// for allied units.
						if (current.state.unitType.uClass.coastalSupply)
						{
							if (current.state.supplyDropoff != null)
							{
								if (current.state.hex.GetTerrainTypeStats(App.game.actualGameState).port && current.state.supplyDropoff.GetTerrainTypeStats(App.game.actualGameState).embarkable)
								{
									supplyProduction *= 2;
								}
								if (App.mode == App.modes.editor)
								{
									GeneralUI.editorUI.arrowPointers.Draw(current.state.hex, current.state.supplyDropoff, new Color(0.1f, 0.1f, 0.1f));
								}
								else
								{
									GeneralUI.gameUI.arrowPointers.Draw(current.state.hex, current.state.supplyDropoff, new Color(0.1f, 0.1f, 0.1f));
								}
								GameObject gameObject5 = gameObject4.transform.Find("balance").gameObject;
								if (current.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance))
								{
									int num2 = current.state.supplyDropoff.state.region.output - current.state.supplyDropoff.state.region.consumption;
									gameObject5.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
									if (num2 == 0)
									{
										gameObject5.GetComponent<MeshRenderer>().material.color = Color.white;
										gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
									}
									else if (num2 > 0)
									{
										gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.41f, 0.64f, 0.11f);
										gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
									}
									else
									{
										gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
										gameObject5.GetComponent<TextMesh>().text = num2.ToString();
									}
								}
							}
							else
							{
								// A coastal unit without a dropoff shows "- " in white as its
								// balance.
								GameObject gameObject6 = gameObject4.transform.Find("balance").gameObject;
								gameObject6.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
								gameObject6.GetComponent<MeshRenderer>().material.color = Color.white;
								gameObject6.GetComponent<TextMesh>().text = "- ";
							}
						}
						else if(current.state.unitType.uClass.airCarrier)
						{
							// Air carriers show the airfield plus carrier balance of their own
							// alliance, leaving tender regions out.
							GameObject gameObject5 = gameObject4.transform.Find("balance").gameObject;
							int num2 = (App.game.scenario.state.airfieldSupplyRegion[current.faction.alliance.id].output + App.game.scenario.state.carrierSupplyRegion[current.faction.alliance.id].output
							            - App.game.scenario.state.airfieldSupplyRegion[current.faction.alliance.id].consumption - App.game.scenario.state.carrierSupplyRegion[current.faction.alliance.id].consumption);
							gameObject5.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
							if (num2 == 0)
							{
								gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
								gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
							}
							else if (num2 > 0)
							{
								gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.41f, 0.64f, 0.11f);
								gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
							}
							else
							{
								gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
								gameObject5.GetComponent<TextMesh>().text = num2.ToString();
							}
						}
						else if(current.state.unitType.hangar)
						{
							// Hangar units use the player alliance's balance over the airfield,
							// carrier and tender regions.
							GameObject gameObject5 = gameObject4.transform.Find("balance").gameObject;
							int num2 = (App.game.scenario.state.airfieldSupplyRegion[App.game.scenario.playerAlliance.id].output + App.game.scenario.state.carrierSupplyRegion[App.game.scenario.playerAlliance.id].output + App.game.scenario.state.tenderSupplyRegion[App.game.scenario.playerAlliance.id].output
							            - App.game.scenario.state.airfieldSupplyRegion[App.game.scenario.playerAlliance.id].consumption - App.game.scenario.state.carrierSupplyRegion[App.game.scenario.playerAlliance.id].consumption - App.game.scenario.state.tenderSupplyRegion[App.game.scenario.playerAlliance.id].consumption);
							gameObject5.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
							if (num2 == 0)
							{
								gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
								gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
							}
							else if (num2 > 0)
							{
								gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.41f, 0.64f, 0.11f);
								gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
							}
							else
							{
								gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
								gameObject5.GetComponent<TextMesh>().text = num2.ToString();
							}
						}
						else if(current.state.unitType.uClass.airLauncher)
						{
							// Air launchers use their own alliance's balance over all three air
							// regions.
							GameObject gameObject5 = gameObject4.transform.Find("balance").gameObject;
							int num2 = (App.game.scenario.state.airfieldSupplyRegion[current.faction.alliance.id].output + App.game.scenario.state.carrierSupplyRegion[current.faction.alliance.id].output + App.game.scenario.state.tenderSupplyRegion[current.faction.alliance.id].output
							            - App.game.scenario.state.airfieldSupplyRegion[current.faction.alliance.id].consumption - App.game.scenario.state.carrierSupplyRegion[current.faction.alliance.id].consumption - App.game.scenario.state.tenderSupplyRegion[current.faction.alliance.id].consumption);
							gameObject5.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
							if (num2 == 0)
							{
								gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
								gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
							}
							else if (num2 > 0)
							{
								gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.41f, 0.64f, 0.11f);
								gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
							}
							else
							{
								gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
								gameObject5.GetComponent<TextMesh>().text = num2.ToString();
							}
						}
						else
						{
							// Remaining producers show the balance of their hex's region, filled
							// in only for allied units; for other units the balance text is left
							// as the prefab has it.
							GameObject gameObject5 = gameObject4.transform.Find("balance").gameObject;
							if (current.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance))
							{
								int num2 = current.state.hex.state.region.output - current.state.hex.state.region.consumption;
								gameObject5.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
								if (num2 == 0)
								{
									gameObject5.GetComponent<MeshRenderer>().material.color = Color.white;
									gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
								}
								else if (num2 > 0)
								{
									gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.41f, 0.64f, 0.11f);
									gameObject5.GetComponent<TextMesh>().text = "+" + num2.ToString();
								}
								else
								{
									gameObject5.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
									gameObject5.GetComponent<TextMesh>().text = num2.ToString();
								}
							}
						}
						// The output colour uses the same bands as hex markers, but white needs
						// only >=, so an output above productionValue counts as full: a
						// productionValue of 4 doubled to 8 is white.
						GameObject gameObject7 = gameObject4.transform.Find("output").gameObject;
						gameObject7.GetComponent<TextMesh>().text = supplyProduction.ToString();
						gameObject7.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
						if (supplyProduction >= current.state.unitType.stats.productionValue)
						{
							gameObject7.GetComponent<MeshRenderer>().material.color = Color.white;
						}
						else if (supplyProduction > current.state.unitType.stats.productionValue * 0.7)
						{
							gameObject7.GetComponent<MeshRenderer>().material.color = new Color(0.95f, 0.81f, 0.3f);
						}
						else if (supplyProduction > current.state.unitType.stats.productionValue * 0.3)
						{
							gameObject7.GetComponent<MeshRenderer>().material.color = new Color(0.8f, 0.4f, 0.2f);
						}
						else
						{
							gameObject7.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
						}
						current.visuals.visualStyle.SetGlow(-1);
						// A field of 0 reads slot 1 and a field of 1 reads slot 0, so the other
						// unit sharing the hex gets the same glow.
						if (current.state.hex.state.units[1 - current.state.unitType.field] != null)
						{
							current.state.hex.state.units[1 - current.state.unitType.field].visuals.visualStyle.SetGlow(-1);
						}
					}
				}
			}
		}
		// Third pass: each region that consumes supply but produces none gets one marker, with "-"
		// as output and its negated consumption in red; a consumption of 4 shows -4.
		foreach (SupplyRegion currentRegion in App.game.scenario.regions)
		{
			if (currentRegion.output == 0)
			{
				if (currentRegion.consumption > 0)
				{
					// The scan stops at the first hex of the region, and the marker is placed only
					// if that hex is allied to the player, so a region whose first hex is not
					// allied gets no marker.
					for (int i = 0; i < App.game.scenario.hexes.Length; i++)
					{
						// Hexes outside any region have a null region and are skipped before the
						// id comparison.
						if (App.game.scenario.hexes[i].state.region != null)
						{
							if (App.game.scenario.hexes[i].state.region.id == currentRegion.id)
							{
								Hex hex2 = App.game.scenario.hexes[i];
								if (hex2.state.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance))
								{
									GameObject gameObject8 = UnityEngine.Object.Instantiate<GameObject>(App.map.supplyPoint, hex2.position, Quaternion.identity);
									this.supplyPoints.Add(gameObject8);
									GameObject gameObject9 = gameObject8.transform.Find("output").gameObject;
									gameObject9.GetComponent<TextMesh>().text = "-";
									gameObject9.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
									gameObject9.GetComponent<MeshRenderer>().material.color = Color.white;
									GameObject gameObject10 = gameObject8.transform.Find("balance").gameObject;
									int num3 = -hex2.State(App.game.actualGameState).region.consumption;
									gameObject10.GetComponent<MeshRenderer>().material.shader = App.map.popupTextShader;
									gameObject10.GetComponent<MeshRenderer>().material.color = new Color(0.83f, 0.24f, 0.2f);
									gameObject10.GetComponent<TextMesh>().text = num3.ToString();
									if (hex2.state.units[0] != null)
									{
										hex2.state.units[0].visuals.visualStyle.SetGlow(-1);
									}
									if (hex2.state.units[1] != null)
									{
										hex2.state.units[1].visuals.visualStyle.SetGlow(-1);
									}
									break;
								}
								break;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// DestroyImmediate removes markers at once rather than at the end of the frame, so a rebuild
	/// in the same frame does not show old and new markers together. Emptying the list afterwards
	/// keeps destroyed references out of it.
	/// </summary>
	private void ClearSupplyMarkers()
	{
		for (int i = 0; i < this.supplyPoints.Count; i++)
		{
			UnityEngine.Object.DestroyImmediate(this.supplyPoints[i]);
		}
		this.supplyPoints.Clear();
	}
}
