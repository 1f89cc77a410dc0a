/*
 * Describes one kind of unit: its factions, models, stats, chassis, carrier and transport rules,
 * effect sequences and a large set of boolean traits, plus three rule queries. CanEnterHex decides
 * whether the type may step into a hex. Rail chassis use rail links. Other chassis use the
 * chassis's terrain move cost and, when escarpments exist and a source hex is known, the climb
 * cost checked against stats.mp. CanStoreInType matches another type against this type's carrier
 * classes, then its carrier type ids. GetLOS scales the base sight range by the current weather's
 * factor for this unit's category.
 */
using System;
using System.Collections.Generic;

public class UnitType
{
	public List<FactionType> factionTypes = new List<FactionType>();
	public List<string> model = new List<string>();
	public List<UnityEngine.Vector2> positionOffset = new List<UnityEngine.Vector2>();
	public UnitStats stats = new UnitStats();
	public int id;
	public string name;
	public UnitCategory category;
	public UnitClass uClass;
	public int field;
	public string counter;
	public string series = GeneralUI.emptyString;
	public string turret;
	public string miniature;
	public Chassis chassis;
	public Dictionary<AbilitySwitch.types, SwitchType> switchTypes;
	public bool[,] canTargetCombatType;
	public UnitClass[] carrierClasses;
	public UnitType[] carrierTypes;
	public List<UnitType> transportTypes = new List<UnitType>();
	public UnitConstructScheme[] constructionSchemes;
	public bool noPurchase;
	public bool mpPurchase;
	public bool rmPurchase;
	public bool availableRmPlayer;
	public bool availableRmAI;
	public bool noEditor;
	public bool airborne;
	public bool submerged;
	public bool submergable;
	public bool camouflaged;
	public bool terrainDamage;
	public bool explosives;
	public bool bridgeBuilder;
	public bool weakFlanks;
	public bool tunneling;
	public bool concealable;
	public bool minelayer;
	public bool minesweeper;
	public bool kamikaze;
	public bool singleShot;
	public bool tunnel;
	public bool noSupply;
	public bool defensiveFire;
	public bool transportNaval;
	public bool transportAir;
	public bool torpedo;
	public bool fixedFire;
	public bool fixedBase;
	public bool fixedFacing;
	public bool entrenchSupport;
	public bool landingCraft;
	public bool highRiskReturn;
	public bool guerrilla;
	public bool quickRetreat;
	public bool defensive;
	public bool noCapture;
	public bool limitlessFuel;
	public bool carrierPlane;
	public bool seaPlane;
	public bool hangar;
	public bool marines;
	public bool firstStrike;
	public bool unreliable;
	public bool autoEntrench;
	public bool noRepair;
	public bool banzai;
	public bool staticFire;
	public bool specOps;
	public bool healer;
	public bool broadside;
	public bool noEntrench;
	public bool supplyResilient;
	public bool noWreck;
	public bool mines;
	public bool noUpgrade;
	public bool armourPiercing;
	public bool armoured;
	public bool sonar;
	public bool swimmer;
	public bool lightTreaded;
	public bool armouredCargo;
	public bool AAFire;
	public bool torpedoImmune;
	public bool hardToHit;
	public bool dogfighter;
	public bool interceptor;
	public bool groundAttack;
	public bool slowRepair;
	public bool rearAttack;
	public bool rotateFormation;
	public bool container;
	public bool hexRepairer;
	public bool heavyTreaded;
	public bool quickEntrench;
	public bool lightFreight;
	public bool transportRequired;
	public bool noRetreat;
	public bool mineImmunity;
	public bool precisionStrike;
	public bool nightFighter;
	public bool homebound;
	public bool noZOC;
	public bool motorised;
	public Byte torpedoRange;
	public Byte torpedoDamage;
	public int cargoLimit;
	public sbyte torpedos = -1;
	public UnitType spawn;
	public SpecialisationType specialisation;
	public EffectSequence weaponEffect;
	public EffectSequence moveEffect;
	public EffectSequence antiSubEffect;
	public EffectSequence antiAirEffect;
	public EffectSequence idleEffect;
	public EffectSequence rotationEffect;
	public EffectSequence deathEffect;
	public int weaponEffectOffset;
	public int antiSubEffectOffset;
	public int antiAirEffectOffset;
	public int idleEffectOffset;
	public UnityEngine.Texture2D counterIcon;
	public int sortingIndex;

	/// <summary>
	/// Without a source hex, the rail-link, same-hex and climb-cost checks are all skipped, so only
	/// the target hex itself is tested.
	/// </summary>
	public bool CanEnterHex(Hex hex, GameState gameState)
	{
		return CanEnterHex(hex, null, gameState);
	}

	public bool CanEnterHex(Hex hex, Hex fromHex, GameState gameState)
	{
		// Staying in the same hex is accepted before any rail or terrain test, even on terrain
		// this chassis could not otherwise enter.
		if (fromHex != null && fromHex.id == hex.id)
		{
			return true;
		}
		// Rail chassis ignore terrain cost entirely: the hex must have rail (railType not -1) and,
		// given a source hex, Pathfinding.HasRail must link the two; every other case is refused.
		if (chassis.rail)
		{
			if (hex.railType != -1)
			{
				if (fromHex == null || Pathfinding.HasRail(fromHex, hex))
				{
					return true;
				}
			}
			return false;
		}
		// A move cost of -1 marks terrain this chassis cannot enter under the given game state.
		int hexMoveCostCurrent = chassis.GetHexMoveCostCurrent(hex.GetTerrainType(), gameState);
		if (hexMoveCostCurrent != -1)
		{
			// With no source hex, or no escarpments on the map, passable terrain alone is enough.
			if (fromHex == null || !Pathfinding.hasEscarpments)
			{
				return true;
			}
			int hexClimbCostCurrent = chassis.GetHexClimbCostCurrent(fromHex, hex, gameState);
			// A climb cost of -1 blocks the step; otherwise climb plus move cost must fit in
			// stats.mp. Example: move cost 2, climb cost 3 and mp 4 give 5 > 4, so entry is
			// refused although the terrain alone is passable.
			if (hexClimbCostCurrent == -1 || hexClimbCostCurrent + hexMoveCostCurrent > stats.mp)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Matching is by id, not by reference; a null carrierClasses array matches nothing.
	/// </summary>
	private bool CanStoreInClass(UnitClass uClass)
	{
		if (carrierClasses != null)
		{
			for (int i = 0; i < carrierClasses.Length; i++)
			{
				if (carrierClasses[i].id == uClass.id)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The class match is tried first, so carrierTypes only adds single type ids on top of whole
	/// classes; null arrays count as empty.
	/// </summary>
	public bool CanStoreInType(UnitType unitType)
	{
		if (CanStoreInClass(unitType.uClass))
		{
			return true;
		}
		if (carrierTypes != null)
		{
			for (int i = 0; i < carrierTypes.Length; i++)
			{
				if (carrierTypes[i].id == unitType.id)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Weather index 0 returns stats.LOS unscaled. Any other index uses that WeatherType's LOS
	/// factor for this category id, rounds up and never goes below 1. Example: LOS 5 with factor
	/// 0.5 gives ceil(2.5) = 3, and LOS 1 with factor 0.1 still gives 1.
	/// </summary>
	public int GetLOS(GameState gameState)
	{
		if (App.game.scenario.State(gameState).weather == 0)
		{
			return stats.LOS;
		}
		return UnityEngine.Mathf.Max(1, UnityEngine.Mathf.CeilToInt((float)stats.LOS * App.weatherTypes[(int)App.game.scenario.State(gameState).weather].LOS[category.id]));
	}
}
