/*
 * Keeps a static registry of construction types and manages the constructions stored on each hex,
 * reading hex data through State and writing through SetState, both keyed by the GameState
 * argument. Types are found by name, ignoring case, or by id. Adding a construction appends it to
 * the hex's list and, for non-simulated states with a 3D map present, builds its scene object
 * through CreateConstructionObject; removal destroys that object for non-simulated states, then
 * drops the list entry. CreateBridges scans every scenario hex where a road or rail meets a river
 * and turns the connected directions into a bitmask. That mask picks the bridge variant, rotation
 * and offset, and GetBridgePositioning derives the same kind of values from parallel tables.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

// Container class for all constructions in the game
public partial class GameConstructions
{

	/// <summary>
	/// Every lookup below is a linear scan of this list, so if two types share an id, or a name
	/// ignoring case, the earlier entry wins.
	/// </summary>
	public static List<ConstructionType> constructionTypes = new List<ConstructionType>();

	public GameConstructions()
	{
	}

	/// <summary>
	/// Both sides are lowercased before comparing, so "RoadBridge" finds a type named "roadbridge";
	/// returns null when no type matches.
	/// </summary>
	public static ConstructionType GetConstructionTypeByName(string name)
	{
		for (int i = 0; i < constructionTypes.Count; i++)
		{
			if (name.ToLower() == constructionTypes[i].name.ToLower())
				return constructionTypes[i];
		}
		return null;
	}

	public static ConstructionType GetConstructionTypeById(int id)
	{
		for (int i = 0; i < constructionTypes.Count; i++)
		{
			if (id == constructionTypes[i].id)
				return constructionTypes[i];
		}
		return null;
	}

	/// <summary>
	/// Reads the strength of the first construction of this type in the given state, or -1 when the
	/// hex has none, so a missing construction is told apart from one with strength 0.
	/// </summary>
	public static int GetConstructionTypeStrengthOnHex(ConstructionType type, Hex hex, GameState gameState)
	{
		var constField = hex.State(gameState).constructions;
		for (int i = 0; i < constField.Count; i++)
		{
			if (constField[i].type.id == type.id)
				return constField[i].State(gameState).strength;
		}
		return -1;
	}

	/// <summary>
	/// The construction is added to the list for the given state in every case. Its GameObject is
	/// created only for a non-simulated state once App.map.map3D exists, so simulated states hold
	/// constructions with no scene object.
	/// </summary>
	public static Construction AddNewConstructionToHex(Hex hex, ConstructionType type, int variation, Vector3 position, float angle, GameState gameState)
	{
		Construction newConstruction = new Construction();
		newConstruction.hex = hex;
		newConstruction.type = type;
		newConstruction.variation = variation;
		newConstruction.position = position;
		newConstruction.angle = angle;
		hex.SetState(gameState).constructions.Add(newConstruction);

		if (!gameState.IsSimulated() && App.map.map3D != null)
		{
			newConstruction.gameObject = CreateConstructionObject(newConstruction);
		}
		return newConstruction;
	}

	public static void RemoveConstructionFromHex(Hex hex, string name, GameState gameState)
	{
		RemoveConstructionFromHex(hex, GetConstructionTypeByName(name), gameState);
	}

	/// <summary>
	/// The index is found first and removal happens after the loop, so the list is not changed
	/// while it is being scanned; only the first construction of the type is removed, and nothing
	/// happens when none matches.
	/// </summary>
	public static void RemoveConstructionFromHex(Hex hex, ConstructionType type, GameState gameState)
	{
		int id = -1;
		for (int i = 0; i < hex.State(gameState).constructions.Count; i++)
		{
			if (hex.SetState(gameState).constructions[i].type.id == type.id)
			{
				id = i;
				break;
			}
		}
		if (id != -1)
		{
			// In simulated states the GameObject is left alone, but the list entry is removed
			// either way.
			if (!gameState.IsSimulated())
			{
				UnityEngine.Object.Destroy(hex.SetState(gameState).constructions[id].gameObject);
			}
			hex.SetState(gameState).constructions.RemoveAt(id);
		}
	}

	public static Construction GetConstructionOnHex(Hex hex, string name, GameState gameState)
	{
		return GetConstructionOnHex(hex, GetConstructionTypeByName(name), gameState);
	}

	/// <summary>
	/// Returns the first construction whose type id matches, or null.
	/// </summary>
	public static Construction GetConstructionOnHex(Hex hex, ConstructionType type, GameState gameState)
	{
		for (int i = 0; i < hex.State(gameState).constructions.Count; i++)
		{
			if (hex.SetState(gameState).constructions[i].type.id == type.id)
			{
				return hex.SetState(gameState).constructions[i];
			}
		}
		return null;
	}

	/// <summary>
	/// All bridges are added to App.game.actualGameState. Direction i adds 2^i to the mask; for
	/// example, roads toward directions 0 and 3 give 1 + 8 = 9, which selects angle 0, variant 0
	/// and an x offset of -0.065.
	/// </summary>
	public static void CreateBridges()
	{
		ConstructionType roadBridgeType = GetConstructionTypeByName("roadbridge");
		ConstructionType railBridgeType = GetConstructionTypeByName("railbridge");

		// Add bridge on crossing part of roads and rivers
		for (int ix = 0; ix < App.game.scenario.hexes.Length; ix++)
		{
			Hex hex = App.game.scenario.hexes[ix];
			if (hex.roadType != -1 && hex.riverType != -1)
			{
				int sum = 0;
				int connections = 0;
				for (int i = 0; i < 6; i++)
				{
					if (hex.roads[i])
					{
						sum += (int)Mathf.Pow(2, i);
						connections++;
					}
				}
				// Hexes with three or more connected directions get no bridge. A two-way mask that
				// no branch lists, such as 3 (directions 0 and 1), still gets a bridge with
				// variant 0, angle 0 and no offset.
				if (connections <= 2)
				{
					float newAngle = 0;
					int variant = 0;
					Vector3 shift = Vector3.zero;
					// Masks 1, 8 and 9 mean direction 0, direction 3 or both, so a straight
					// crossing and either single arm share one rotation; the next two groups
					// follow the same pattern.
					if (sum == 1 || sum == 8 || sum == 9)
					{
						newAngle = 0;
						shift = new Vector3(-0.065f, 0f, 0f);
					}
					else if (sum == 2 || sum == 16 || sum == 18)
					{
						newAngle = 60;
						shift = new Vector3(-0.04f, 0f, 0.045f);
					}
					else if (sum == 4 || sum == 32 || sum == 36)
					{
						newAngle = 120;
						shift = new Vector3(0.04f, 0f, 0.045f);
					}
					else if (sum == 5)
					{
						variant = 2;
						newAngle = 120;
						shift = new Vector3(-0.055f, 0f, 0.07f);
					}
					else if (sum == 10)
					{
						variant = 3;
						newAngle = 60;
						shift = new Vector3(-0.06f, 0f, 0.02f);
					}
					else if (sum == 20)
					{
						variant = 3;
						newAngle = 120;
						shift = new Vector3(0, 0f, 0.07f);
					}
					else if (sum == 40)
					{
						variant = 1;
						newAngle = 180;
						shift = new Vector3(-0.06f, 0f, 0.08f);
					}
					else if (sum == 17)
					{
						variant = 3;
						newAngle = 240;
						shift = new Vector3(-0.055f, 0f, 0.03f);
					}
					else if (sum == 34)
					{
						variant = 3;
						newAngle = 300;
						shift = new Vector3(0, 0f, 0.07f);
					}
					// The bridge is placed at the hex coordinates plus the chosen offset and
					// turned by newAngle about the vertical axis.
					Construction cons = AddNewConstructionToHex(hex, roadBridgeType, variant, hex.coordinates + shift, newAngle, App.game.actualGameState);
				}
			}
			// Rails are checked separately from roads, with their own offsets and variants, so a
			// river hex with both a road and a rail can get two bridges.
			if (hex.railType != -1 && hex.riverType != -1)
			{
				int sum = 0;
				int connections = 0;
				for (int i = 0; i < 6; i++)
				{
					if (hex.rails[i])
					{
						sum += (int)Mathf.Pow(2, i);
						connections++;
					}
				}
				if (connections <= 2)
				{
					float newAngle = 0;
					int variant = 0;
					Vector3 shift = Vector3.zero;
					if (sum == 1 || sum == 8 || sum == 9)
					{
						newAngle = 0;
						shift = new Vector3(0.065f, 0f, 0f);
					}
					else if (sum == 2 || sum == 16 || sum == 18)
					{
						newAngle = 60;
						shift = new Vector3(0.04f, 0f, -0.045f);
					}
					else if (sum == 4 || sum == 32 || sum == 36)
					{
						newAngle = 120;
						shift = new Vector3(-0.04f, 0f, -0.045f);
					}
					else if (sum == 5)
					{
						variant = 1;
						newAngle = 0;
						shift = new Vector3(0.055f, 0f, -0.11f);
					}
					else if (sum == 10)
					{
						variant = 1;
						newAngle = 60;
						shift = new Vector3(0.06f, 0f, -0.02f);
					}
					else if (sum == 20)
					{
						variant = 1;
						newAngle = 120;
						shift = new Vector3(0f, 0f, -0.07f);
					}
					else if (sum == 40)
					{
						variant = 1;
						newAngle = 180;
						shift = new Vector3(0.06f, 0f, -0.11f);
					}
					else if (sum == 17)
					{
						variant = 1;
						newAngle = 240;
						shift = new Vector3(0.055f, 0f, -0.03f);
					}
					else if (sum == 34)
					{
						variant = 1;
						newAngle = 300;
						shift = new Vector3(0, 0f, -0.07f);
					}
					Construction cons = AddNewConstructionToHex(hex, railBridgeType, variant, hex.coordinates + shift, newAngle, App.game.actualGameState);
				}
			}
		}
	}

	public static void GetBridgePositioning(Hex hex, out Vector3 shift, out float angle, out int variant)
	{
		GetBridgePositioning(hex, out shift, out angle, out variant, false);
	}

	/// <summary>
	/// Entry k of sums lists the masks that take angles[k], variants[k] and shifts[k]. For example,
	/// a rail mask of 10 matches k = 4 and gives angle 60, variant 1 and shift (0.06, 0, -0.02).
	/// Unlike CreateBridges, connections are not counted, so any mask with no entry keeps the zero
	/// defaults.
	/// </summary>
	public static void GetBridgePositioning(Hex hex, out Vector3 shift, out float angle, out int variant, bool rail)
	{
		int[][] sums = { new[] { 1, 8, 9 }, new[] { 2, 16, 18 }, new[] { 4, 32, 36 }, new[] { 5 }, new[] { 10 }, new[] { 20 }, new[] { 40 }, new[] { 17 }, new[] { 34 } };
		float[] angles = { 0, 60, 120, 120, 60, 120, 180, 240, 300 };
		int[] variants = rail ? new[] { 0, 0, 0, 1, 1, 1, 1, 1, 1 } : new[] { 0, 0, 0, 2, 3, 3, 1, 3, 3 };
		Vector3[] shifts = rail
			? new[] { new Vector3(0.065f, 0f, 0f), new Vector3(0.04f, 0f, -0.045f), new Vector3(-0.04f, 0f, -0.045f), new Vector3(0.055f, 0f, -0.11f), new Vector3(0.06f, 0f, -0.02f), new Vector3(0f, 0f, -0.07f), new Vector3(0.06f, 0f, -0.11f), new Vector3(0.055f, 0f, -0.03f), new Vector3(0f, 0f, -0.07f) }
			: new[] { new Vector3(-0.065f, 0f, 0f), new Vector3(-0.04f, 0f, 0.045f), new Vector3(0.04f, 0f, 0.045f), new Vector3(-0.055f, 0f, 0.07f), new Vector3(-0.06f, 0f, 0.02f), new Vector3(0f, 0f, 0.07f), new Vector3(-0.06f, 0f, 0.08f), new Vector3(-0.055f, 0f, 0.03f), new Vector3(0f, 0f, 0.07f) };
		int sum = 0;
		for (int i = 0; i < 6; i++)
		{
			if (rail ? hex.rails[i] : hex.roads[i])
			{
				sum += (int)Mathf.Pow(2, i);
			}
		}
		shift = Vector3.zero;
		angle = 0;
		variant = 0;
		// The loop does not stop at a match, but each mask appears in only one entry, so at most
		// one entry sets the outputs.
		for (int k = 0; k < sums.Length; k++)
		{
			if (System.Array.IndexOf(sums[k], sum) >= 0)
			{
				shift = shifts[k];
				angle = angles[k];
				variant = variants[k];
			}
		}
	}

	/// <summary>
	/// The prefab name is the type name, an underscore and the variation, with "_Destroyed"
	/// appended when the construction's own state has strength 0; it loads from "Objects/" under
	/// Resources.
	/// </summary>
	public static GameObject CreateConstructionObject(Construction construction)
	{
		string type = construction.type.name + "_" + construction.variation;
		if (construction.state.strength == 0)
		{
			type = construction.type.name + "_" + construction.variation + "_Destroyed";
		}

		GameObject prefab = null;

		if (Settings.effectQuality == 1)
		{
			prefab = (GameObject)Resources.Load("Objects/" + type);
		}

		if (prefab == null)
		{
			prefab = (GameObject)Resources.Load("Objects/" + type);
		}

		GameObject cons = UnityEngine.Object.Instantiate(prefab, construction.hex.position, Quaternion.identity) as GameObject;
		// Needs App.map.map3D to be set; AddNewConstructionToHex checks this before calling.
		// Position and rotation are set after parenting, from the stored world position and the Y
		// angle.
		cons.transform.parent = App.map.map3D.constructionContainer.transform;
		cons.transform.position = construction.position;
		cons.transform.rotation = Quaternion.Euler(new Vector3(0, construction.angle, 0));

		// The "decor_vegetation" and "decor_transparent" checks come before the plain "decor"
		// check because both names also contain "decor"; reversing the order would give them the
		// generic map material.
		Transform[] subTransforms = cons.GetComponentsInChildren<Transform>();
		foreach (Transform sub in subTransforms)
		{
			if (sub.GetComponent<Renderer>() != null)
			{
				if (sub.GetComponent<Renderer>().sharedMaterial.name.Contains("decor_vegetation"))
				{
					sub.GetComponent<Renderer>().sharedMaterial = App.map.map3D.decorVegetation;
				}
				else if (sub.GetComponent<Renderer>().sharedMaterial.name.Contains("decor_transparent"))
				{
					sub.GetComponent<Renderer>().sharedMaterial = App.map.map3D.decorTransparent;
				}
				else if (sub.GetComponent<Renderer>().sharedMaterial.name.Contains("decor"))
				{
					sub.GetComponent<Renderer>().sharedMaterial = App.map.map3D.decor;
				}
			}
		}
		// SetupTerrainObject is optional on the prefab; when present it runs against the
		// construction's hex.
		SetupTerrainObject ts = cons.GetComponent<SetupTerrainObject>();
		if (ts != null)
		{
			ts.Run(construction.hex, null);
		}
		return cons;
	}
}
