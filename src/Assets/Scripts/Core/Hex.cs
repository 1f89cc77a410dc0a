/*
 * One cell of an offset hex map. Init links it to up to six adjacent cells, laid out by column
 * parity, and caches neighbour lists and arrays for lookups. Directions 0 to 5 mean the same sides
 * in links, GetHexDirection and HasEscarpments, and opposite sides are three apart. Changing
 * values such as strength, constructions and faction sit in a per-GameState state reached through
 * State, SetState and AccessState.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Hex {
	public int x;
	public int y;
	public int id;
	public string customName = string.Empty;
	public Hex[] links = new Hex[6];

	private List<Hex> neighbours = new List<Hex>();
	private Hex[] neighboursArray;
	/// <summary>
	/// Holds the same hexes as neighboursArray, with this hex first at index 0.
	/// </summary>
	private Hex[] neighboursPlusArray;
	public List<Hex> allNeighbours = new List<Hex>();

	public Vector3 coordinates = new Vector3();
	public Vector3 position = new Vector3();

	public int roadType = -1;
	public bool[] roads = new bool[6];
	public int riverType = -1;
	public bool[] rivers = new bool[6];
	public int railType = -1;
	public bool[] rails = new bool[6];
	public int wallType = -1;
	public bool[] walls = new bool[6];
	
	public bool[] escarpments;
	public List<GameObject> overlay = new List<GameObject>();

	public List<Decoration> decorations = new List<Decoration>();
	public List<GameObject> decorationObjects = new List<GameObject>();
	private TerrainType terrainType;
	public int variation;
	
	public Faction originalFaction;
	
	public CapturePoint capturePoint;
	public DeployPoint deployPoint;
	public ExitPoint exitPoint;
	public byte production = 0;
	public HexState state;
	
	public Hex() {
		state = new HexState(this);
	}
	
	public override string ToString() {
		return string.Format("{0},{1} - {2} {3}", x, y, terrainType.name, customName);
	}
	
	/// <summary>
	/// Direction 0 is y+1 and direction 3 is y-1. Side columns reach y and y-1 from an odd column,
	/// or y+1 and y from an even one, so from (4,5) direction 1 is (5,6). Missing hexes stay null,
	/// and this method adds to the neighbour lists without clearing them.
	/// </summary>
	public void Init() {
		originalFaction = App.game.scenario.factions[0];
		links = new Hex[6];
		links[0] = Map.GetHex(x, y+1);
		links[3] = Map.GetHex(x, y-1);

		if(x % 2 != 0) {
			links[1] = Map.GetHex(x+1,y);
			links[2] = Map.GetHex(x+1,y-1);
			links[4] = Map.GetHex(x-1,y-1);
			links[5] = Map.GetHex(x-1,y);
		} else {
			links[1] = Map.GetHex(x+1,y+1);
			links[2] = Map.GetHex(x+1,y);
			links[4] = Map.GetHex(x-1,y);
			links[5] = Map.GetHex(x-1,y+1);
		}

		for(int ii=0;ii<6;ii++) {
			if(links[ii] != null) {
				this.allNeighbours.Add(links[ii]);
				// Hexes in the first or last row or column go into allNeighbours but not into
				// neighbours.
				if(links[ii].x != 0 && links[ii].x != App.map.mapHexWidth - 1 && links[ii].y != 0 && links[ii].y != App.map.mapHexHeight - 1) {
					this.neighbours.Add(links[ii]);
				}
			}
		}
		this.neighboursArray = this.neighbours.ToArray();
		neighboursPlusArray = new Hex[neighboursArray.Length + 1];
		neighboursPlusArray[0] = this;
		for (int i = 1; i < neighboursPlusArray.Length; i++) {
			neighboursPlusArray[i] = neighboursArray[i - 1];
		}
	}
	
	public List<Hex> GetNeighboursCopy() {
		return new List<Hex>(this.neighbours);
	}
	
    public List<Hex> GetNeighbours() {
		return new List<Hex>(this.neighbours);
	}

	/// <summary>
	/// Returns the cached array itself, so a caller that edits it changes the hex's cache; the List
	/// getters return copies instead.
	/// </summary>
	public Hex[] GetNeighboursArray() {
		return this.neighboursArray;
	}

	public Hex[] GetNeighboursPlusSelfArray() {
		return this.neighboursPlusArray;
	}
	
	public bool IsAdjacentTo(Hex hex) {
		if(this.x == hex.x) {
			if(this.y == hex.y) {
				return false;
			} else if(Mathf.Abs(this.y - hex.y) == 1) {
				return true;
			}
		} else {
			if (Mathf.Abs(this.x - hex.x) > 1) {
				return false;
			}
			// Uses the same offsets as Init: an even column touches y and y+1 in the next columns,
			// and an odd column touches y and y-1. A hex is not adjacent to itself.
			if (this.x % 2 == 0) {
				if ((this.y == hex.y) || (this.y == (hex.y - 1))) {
					return true;
				}
			} else if ((this.y == hex.y) || (this.y == (hex.y + 1))) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns -1 when the hex is not adjacent.
	/// </summary>
	public int GetHexDirection(Hex hex) {
		int direction = -1;
		if(hex.x == this.x && hex.y == this.y + 1) {
			direction = 0;
		}
		if(hex.x == this.x && hex.y == this.y - 1) {
			direction = 3;
		}
		if(this.x % 2 != 0) {
			if(hex.x == this.x + 1 && hex.y == this.y) {
				direction = 1;
			}
			if(hex.x == this.x + 1 && hex.y == this.y - 1) {
				direction = 2;
			}
			if(hex.x == this.x - 1 && hex.y == this.y - 1) {
				direction = 4;
			}
			if(hex.x == this.x - 1 && hex.y == this.y) {
				direction = 5;
			}
		} else {
			if(hex.x == this.x + 1 && hex.y == this.y + 1) {
				direction = 1;
			}
			if(hex.x == this.x + 1 && hex.y == this.y) {
				direction = 2;
			}
			if(hex.x == this.x - 1 && hex.y == this.y) {
				direction = 4;
			}
			if(hex.x == this.x - 1 && hex.y == this.y + 1) {
				direction = 5;
			}
		}
		return direction;
	}
	
	//Useful for getting directions on hexes that are not exactly neighbours but are on the same line
	public int GetHexDirectionDistant(Hex otherHex) {
		// The angle is taken as degrees, turned by 90 and moved into 0 to 360, then split into
		// 60-degree sectors. Rounding can give 6, which the last modulo turns into 0: 250 becomes
		// 340, and 340/60 ≈ 5.67 rounds to 6, then 0.
		float angle = Functions.GetVectorsAngle(coordinates, otherHex.coordinates);

		// the angled hex direction system is offset by 90 degrees from the vector angle direction system. Adding 360 to avoid problems.
		return (Mathf.RoundToInt((angle + 90 + 360) % 360 / (360f / 6f))) % 6;
	}
	
	public void SetHeight(float height) {
		this.position.y = height;
	}
	
	public void Damage(int damage, GameState gameState) {
		// Zero or negative damage is ignored, and strength never goes below 0.
		if (damage <= 0) {
			return;
		}
		SetState(gameState).strength = Mathf.Max(0, State(gameState).strength - damage);
	}
	
	public void DamageConstruction(ConstructionType constructionType, int damage, GameState gameState) {
        var hexConstructions = State(gameState).constructions;
        for(var i=0;i<hexConstructions.Count;i++) {
			if(hexConstructions[i].type.id == constructionType.id) {
				hexConstructions[i].Damage(damage, gameState);
			}
		}
	}
	
	/// <summary>
	/// Strength is capped at 100, or at production * 10 for a producing hex. With production 5,
	/// strength 45 and repair 10, the result is 50.
	/// </summary>
	public void Repair(int repair, GameState gameState) {
		int minimumStrength = 100;
		if (production > 0) {
			minimumStrength = production * 10;	
		}
		SetState(gameState).strength = Mathf.Min(minimumStrength, State(gameState).strength + repair);
	}
	
	/// <summary>
	/// Output is strength / 10, rounded down, while captureTime is 0, so a fully repaired hex
	/// yields exactly its production value.
	/// </summary>
	public int GetProductionOutput(GameState gameState) {
		if (production > 0 && State(gameState).captureTime == 0) {
			return State(gameState).strength / 10;
		}
		
		return 0;
	}
	
	public bool HasRiver(GameState gameState) {
		// A river counts as absent while the climate is frozen.
		if (this.riverType != -1 && !App.game.scenario.State(gameState).climate.frozen) {
			return true;
		}
		return false;
	}

	public void SetTerrainType(TerrainType terrainType) {
		SetTerrainType(terrainType, 0);
	}

	public void SetTerrainType(TerrainType terrainType, int variation) {
		this.terrainType = terrainType;
		this.variation = variation;
	}

	/// <summary>
	/// The first decoration that has a terrain type overrides the base terrain; ToString and
	/// GetBaseTerrainType use the base one.
	/// </summary>
	public TerrainType GetTerrainType() {
		for (int i = 0; i < this.decorations.Count; i++) {
			if (this.decorations[i].type.terrainType != null) {
				return this.decorations[i].type.terrainType;
			}
		}
		return this.terrainType;
	}

	public TerrainType GetBaseTerrainType() {
		return terrainType;
	}

	public TerrainStats GetTerrainTypeStats(GameState gameState) {
		return GetTerrainType().GetCurrentStats(gameState);
	}
	
	/// <summary>
	/// A side counts as escarped if this hex flags it or the neighbour on that side flags the
	/// opposite side.
	/// </summary>
	public bool HasEscarpments(int direction) {
		if (this.escarpments != null && this.escarpments[direction]) {
			return true;
		}
		var link = links[direction];
		if (link != null && link.escarpments != null && link.escarpments[(direction + 3) % 6]) { //1 => 4 etc.
			return true;
		}
		return false;
	}
	
	public bool IsKeyHex(GameState gameState) {
		return IsKeyHex(gameState, null, false);
	}
	
	public bool IsKeyHex(GameState gameState, Alliance alliance) {
		return IsKeyHex(gameState, alliance, true);
	}
	
	/// <summary>
	/// A hex is key if it produces or has a capture point. When the check is on, an airfield held
	/// by a faction allied to the given alliance is not key; the one-argument overload turns the
	/// check off.
	/// </summary>
	public bool IsKeyHex(GameState gameState, Alliance alliance, bool includeAirfieldCheck) {
		if (includeAirfieldCheck && GetTerrainTypeStats(gameState).airfield && State(gameState).faction.alliance.IsAlliedToAlliance(alliance)) {
			return false;
		}
		return production > 0 || capturePoint != null;
	}

	public IReadOnlyHexState State(GameState gameState) {
		return gameState.GetHexState(this);
	}

	public IWritableHexState SetState(GameState gameState) {
		return gameState.SetHexState(this);
	}

	public HexState AccessState(GameState gameState) {
		return (HexState)gameState.GetHexState(this);
	}
}
