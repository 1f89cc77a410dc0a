using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ActionsNamespace;

/// @ingroup GameLogic
/// Torpedo attacks for naval units.
///
/// This ability is used by units to launch a torpedo attack at hostile surface naval units.  The damage is
/// mostly affected by the attacker's own efficiency and strength.

public class AbilityTorpedo
{
	private const float experienceAttackFactor = 0.2f;
	private const float experienceDefenseFactor = 0.4f;
	//The attack type for calculating the damage from this ability.
	public static CombatType torpedoAttack;
	
	/// The maximum range in hexes that a Torpedo can travel.
	private const int maxRange = 4;
	
	/// The penalty for attacks at maxRange.
	private const float maxRangePenalty = 0.5f;

	/// The LOS maps used for torpedo attacks.
	private static List<CoordPair>[,] odd;
	private static List<CoordPair>[,] even;
	private const int offset = maxRange;

    /// <summary>
    /// The static constructor fills the LOS tables once, before TorpLOS or any other member is
    /// first used.
    /// </summary>
    static AbilityTorpedo()
    {
        InitialiseTorpLOS();
    }

	/// Determines whether a unit can fire a torpedo relative to
	/// its location in the gameState specified.
	///
	/// @param unit The unit in question
	/// @param gameState The gameState in question
	/// @return True if the unit can currently fire a torpedo
    public static bool CanUnitFireTorpedo(Unit unit, GameState gameState)
    {
        if (CanUnitFireTorpedoPotential(unit, gameState) == (sbyte)CanFirePotentials.CanFire)
            return true;
        else
            return false;
    }

    /// <summary>
    /// The checks run in a fixed order and the first failure decides the code returned, so
    /// reordering them changes what the UI reports. Only a state passing every check yields
    /// CanFire.
    /// </summary>
    public static sbyte CanUnitFireTorpedoPotential(Unit unit, GameState gameState)
    {
        // A value of -1 on the unit type means the type carries no torpedoes at all.
        if (unit.State(gameState).unitType.torpedos == -1 || unit.IsDead(gameState))
            return (sbyte)CanFirePotentials.NoTorps;
        if (App.game.scenario.State(gameState).deployPhase)
            return (sbyte)CanFirePotentials.DeployPhase;
        if (!unit.IsDeployed(gameState))
            return (sbyte)CanFirePotentials.NotDeployed;
        if (unit.State(gameState).ap == 0)
            return (sbyte)CanFirePotentials.NoActionsLeft;
        // Any positive torpedos value on the unit's state blocks firing. Only zero gets past this
        // check.
        if (unit.State(gameState).torpedos > 0)
            return (sbyte)CanFirePotentials.NoTorps2;
        if (!unit.State(gameState).hex.GetTerrainType().IsUnfrozenWater(gameState))
            return (sbyte)CanFirePotentials.NotInWater;
        
        return (sbyte)CanFirePotentials.CanFire;
    }
    //GetTargets with checks CanUnitFireTorpedo, returns empty list if false
    public static List<Hex> GetTargetsWithChecks(Unit unit, GameState gameState, Hex unitHex, bool ignoreVisiblity)
    {
        // Unlike GetTargetUnitsWithChecks, this returns an empty list rather than null when the
        // unit cannot fire.
        if (CanUnitFireTorpedo(unit, gameState))
            return GetTargets(unit, gameState, unitHex, ignoreVisiblity);
        else
            return new List<Hex>();
    }


	/// Returns a list of hexes that a Torpedo can be attacked at.
	///
	/// @param unit The unit in question
	/// @param gameState The gameState from which to view valid targets
	/// @return A list containing hexes that the unit can target
	public static List<Hex> GetTargets(Unit unit, GameState gameState)
	{
		// This defaults to the unit's current hex in this state and requires targets to be
		// visible.
		return GetTargets(unit, gameState, unit.State(gameState).hex, false);
	}
	public static List<Hex> GetTargets(Unit unit, GameState gameState, Hex unitHex, bool ignoreVisibility)
	{
        List<Hex> results = new List<Hex>();
        // This uses the unit type's torpedoRange. TorpLOS then rejects anything farther, and each
        // hex is tested from unitHex rather than the state's hex.
        List<Hex> hexesWithin = Map.GetHexesInRange(unitHex, unit.State(gameState).unitType.torpedoRange);
        for (int i = 0; i < hexesWithin.Count; i++)
        {
            Unit target = GetValidTargetOnHex(unit, hexesWithin[i], gameState, ignoreVisibility, unitHex);
            if (target != null)
                results.Add(hexesWithin[i]);
        }
        return results;
	}

    public static void GetPossibleActions(Unit unit, GameState gameState, Hex unitHex, bool ignoreVisibility, List<ActionsNamespace.Action> possibleActions)
    {
        int tempX = unitHex.x;
        int tempY = unitHex.y;
        int tempRange = unit.State(gameState).unitType.torpedoRange;
        // This scans the square of offset coordinates around the unit and keeps only hexes within
        // hex distance. Map.GetHex returns null off the map, which skips edge cells.
        for (int i = tempX - tempRange; i <= tempX + tempRange; i++)
        {
            for (int j = tempY - tempRange; j <= tempY + tempRange; j++)
            {
                Hex targetHex = Map.GetHex(i, j);
                if (targetHex != null && Map.GetHexDistance(unitHex, targetHex) <= tempRange)
                {
                    Unit target = GetValidTargetOnHex(unit, targetHex, gameState, ignoreVisibility, unitHex);
                    if (target != null)
                        possibleActions.Add(new TorpedoLaunchAction(unit, target));
                }
            }
        }
    }
    //same as get targets but returns true opposing units instead of hex tiles
    public static List<Unit> GetTargetUnitsWithChecks(Unit unit, GameState gameState, Hex unitHex, bool ignoreVisibility)
    {
        if (!CanUnitFireTorpedo(unit, gameState))
            return null;

        // The list is allocated only when a target is found. Callers get null both when the unit
        // cannot fire and when nothing is in range, never an empty list.
        List<Unit> results = null;
        int tempX = unitHex.x;
        int tempY = unitHex.y;
        int tempRange = unit.State(gameState).unitType.torpedoRange;
        for (int i = tempX - tempRange; i <= tempX + tempRange; i++)
        {
            for (int j = tempY - tempRange; j <= tempY + tempRange; j++)
            {
                Hex targetHex = Map.GetHex(i, j);
                if (targetHex != null && Map.GetHexDistance(unitHex, targetHex) <= tempRange)
                {
                    Unit target = GetValidTargetOnHex(unit, targetHex, gameState, ignoreVisibility, unitHex);
                    if (target != null)
                    {
                        if (results == null)
                        {
                            results = new List<Unit>();
                        }
                        results.Add(target);
                    }
                }
            }
        }
        return results;
    }

	/// Checks to see if a given hex contains a target for Torpedo.
	///
	/// @param attacker The unit performing the attack.
	/// @param hex The hex in question.
	/// @param gameState The gameState in question.
	/// @return  The unit on the hex if it is a target, otherwise null.
	public static Unit GetValidTargetOnHex(Unit attacker, Hex hex, GameState gameState, bool ignoreVisibility)
	{
        // This overload resolves the attacker's hex from gameState. Use the other overload when
        // testing many hexes from a fixed or hypothetical position.
        return GetValidTargetOnHex(attacker, hex, gameState, ignoreVisibility, attacker.State(gameState).hex);
	}
    //attack hex overload for optimizing when only checking if a hex contains a valid target and might check many times on the same attacker hex
    public static Unit GetValidTargetOnHex(Unit attacker, Hex hex, GameState gameState, bool ignoreVisibility, Hex attackerHex)
    {
        // Only the first unit slot of the hex is considered as a target.
        if (hex.State(gameState).units[0] != null && IsValidTarget(attacker, hex.State(gameState).units[0], gameState, ignoreVisibility, attackerHex))
        {
            return hex.State(gameState).units[0];
        }
        return null;
    }

	/// Checks to see if a given unit is a valid target for Torpedo and has LOS to location if so.
	///
	/// @param attacker The unit performing the attack.
	/// @param target The unit in question
	/// @param gameState The gameState in question.
	/// @return  True if the unit is a target, otherwise false.
    public static bool IsValidTarget(Unit attacker, Unit target, GameState gameState, bool ignoreVisibility)
    {
        // The attacker's hex in this state is used as the torpedo origin.
        return IsValidTarget(attacker, target, gameState, ignoreVisibility, attacker.State(gameState).hex);
    }
    //select attacker hex overload for checking valid targets for an attacker not on the attacker's gamestate hex
    public static bool IsValidTarget(Unit attacker, Unit target, GameState gameState, bool ignoreVisibility, Hex attackerHex)
    {
        // The conditions short-circuit, so the costlier visibility and TorpLOS checks run only for
        // hostile surface units of category id 1.
        return target.State(gameState).unitType.category.id == 1 &&
            !target.State(gameState).unitType.submerged &&
            !target.State(gameState).unitType.torpedoImmune &&
            !target.State(gameState).unitType.uClass.mines &&
            target.faction.alliance.IsHostileToAlliance(attacker.faction.alliance) &&
            (ignoreVisibility || GameLOS.IsUnitVisible(target, attacker.alliance, gameState)) &&
            AbilityTorpedo.TorpLOS(attackerHex, target.State(gameState).hex, attacker.State(gameState).unitType.torpedoRange, gameState);
    }
    //same but does not check for LOS or a specific game state's state
    public static bool IsPotentialTarget(Unit attacker, Unit target, GameState gameState)
    {
        // This check ignores torpedoImmune, visibility and range. A unit that passes here can
        // still fail IsValidTarget.
        if (attacker.State(gameState).unitType.torpedos == -1)
            return false;
        return target.State(gameState).unitType.category.id == 1 &&
            !target.State(gameState).unitType.submerged && 
            !target.State(gameState).unitType.uClass.mines &&
            target.faction.alliance.IsHostileToAlliance(attacker.faction.alliance);
    }


	/// Display a marker on each hex that can be targeted by Torpedo.
	///
	/// @param unit The unit which is being checked
	public static void DisplayTargets(Unit unit)
	{
        // Existing markers are cleared first so targets from a previously selected unit do not
        // remain shown.
        GeneralUI.gameUI.ClearMarkers();
        GeneralUI.gameUI.DisplayAttackRange(unit, unit.state.unitType.torpedoRange);
		// Targets are taken from the actual game state, using the unit's current hex and requiring
		// the target to be visible.
		List<Hex> hexes = GetTargets(unit, App.game.actualGameState);
        
        foreach(Hex hex in hexes)
		{
            GeneralUI.gameUI.AddMarker(GeneralUI.gameUI.torpedoMarker, HexActionMarker.Types.torpedo, hex);
		}
	}

	/// Execute a Torpedo attack.
	///
	/// @param attacker The unit executing the attack.
	/// @param fromHex The middle of the defenders hex
	/// @param location The hex the attack occurs on.
	/// @param simulate True if this execution is a simulation, otherwise false.
	/// @return array of [attacker, defender] results arrays.
	public static List<List<int>> Execute(Unit attacker, Hex fromHex, Hex location, bool simulate, GameState gameState)
	{
		List<List<int>> results = new List<List<int>>();
		Unit target = GameTargetting.GetValidTargetOnHex(attacker, location, gameState);
		// Both slots are filled with null first so the AA and interceptor helpers, which receive
		// this list, can address index 0 and 1.
		results.Add(null);
		results.Add(null);
		if(attacker.State(gameState).unitType.category.id == 2) {
			// Check for AA
			AirGroundAttack.GetAASupport(attacker, target, fromHex, location, gameState, results);

			// Check for Interceptors
			AirGroundAttack.GetInterceptor(attacker, target, fromHex, location, gameState, results);
		}
        
        // The target hex passed here drives the distance falloff inside CalculateTorpedoDamage.
        int postDamage = CalculateTorpedoDamage(gameState, attacker, target, location);
        // -2 marks that no return damage applies. Only category id 2 attackers get a defender
        // result carrying damage against them.
        int missileDamage = -2;
        if(attacker.State(gameState).unitType.category.id == 2) {
            missileDamage = AirGroundAttack.CalculateDamage(gameState, target, attacker, location);
        }
		int attacker_efficiency = 0;
		int defender_efficiency = 0;
		// results[0] holds the attacker's result, carrying the torpedo damage dealt to the target.
		results[0] = Combat.UnitResult(attacker, attacker_efficiency, target, location, postDamage, 0, Combat.type.torpedo);
        if (missileDamage != -2)
        {
            results[1] = Combat.UnitResult(target, defender_efficiency, attacker, fromHex, missileDamage);
        }
        else
        {
            results[1] = Combat.UnitResult(target, defender_efficiency);
        }
        return results;
	}


	/// Calculate the number of health points lost by a torpedo attack.
	///
	/// @param gameState The gameState in question
	/// @param shooter The unit that fired the torpedo
	/// @param target The unit that was torpedoed
	/// @param hex The hex in which the attack took place (used for ability modifiers and direction)
	/// @return int
	private static int CalculateTorpedoDamage(GameState gameState, Unit shooter, Unit target, Hex hex)
	{
        float targDefense = 0f;
        List<Defense> defTypes = target.State(gameState).unitType.stats.defenses;
        for (int i = 0; i < defTypes.Count; i++)
        {
            // A defense applies when it lists no categories, or when its first category matches
            // the shooter's.
            if (defTypes[i].defenseType.categories.Count == 0 || defTypes[i].defenseType.categories[0].id == (int)shooter.State(gameState).unitType.category.id)
            {
                List<CombatType> types = defTypes[i].defenseType.counters;
                for(int j = 0; j < types.Count; j++)
                {
                    // A counter id of -1 matches any attack type. Otherwise the counter must match
                    // torpedoAttack.
                    if (types[j].id == -1 || types[j].id == (int)torpedoAttack.id)
                    {
                        targDefense = GameCommanders.AddCommanderBonus(target, defTypes[i], gameState);
                        break;
                    }
                }
                // The outer search stops only once a positive defense is found. A matching defense
                // worth 0 lets later entries be tried.
                if (targDefense > 0f)
                    break;
            }
        }
		float attDefense = shooter.State(gameState).unitType.torpedoDamage;

        if (GameSpecialisations.hasTorpImprovements[shooter.faction.index])
            attDefense += 2f;

        // The +2 torpedo improvement is scaled by efficiency. The +4 and +2 specialisation bonuses
        // below are added afterwards and are not scaled.
        attDefense *= shooter.GetEfficiencyMod(gameState);
        
        if (GameSpecialisations.hasUnrestrictedSubWar[shooter.faction.index] && 
            AbilitySubmarine.IsUnitDeployedSubmarine(shooter, gameState) && 
            target.State(gameState).unitType.uClass.transport)
            attDefense += 4f;

        if (GameSpecialisations.hasWolfPack[shooter.faction.index] &&
            AbilitySubmarine.IsUnitDeployedSubmarine(shooter, gameState))
            attDefense += 2f;

        // Experience raises defense by up to 40% per 10000 points. For example, experience 5000
        // gives a factor of 1 + 0.4 * 0.5 = 1.2.
        targDefense *= 1 + experienceDefenseFactor * target.State(gameState).experience / 10000f;
        targDefense *= target.GetEfficiencyMod(gameState);

        float results = Combat.DamageFormula(attDefense, targDefense);
        // Damage falls by one sixth for each hex beyond the first between shooter and target hex.
        // For example, at distance 3 it is multiplied by 1 - 2/6 = 2/3, and at distance 1 it is
        // unchanged.
        if (shooter.State(gameState).hex.id != hex.id)
        {
            results -= results * (1f/6f) * (Map.GetHexDistance(shooter.State(gameState).hex, hex) - 1);
        }
        // A target whose remaining mp is below its type's full mp takes 30% less damage.
        if(target.State(gameState).mp < target.State(gameState).unitType.stats.mp)
        {
            results *= 0.7f;
        }
        //*0.7 if unit is damaged
		results -= results * (1-shooter.GetStrengthMod(gameState)) * 0.7f;
        // The cast truncates toward zero, so any fractional damage is dropped.
        return (int)results;
	}
	
	/// Calculate the efficiency changes to the unit as a result of the Torpedo attack.
	///
	/// @param unit1 The primary unit in question.
	/// @param unit2 The secondary unit in question.
	/// @param attacker True if unit1 is an attacker, otherwise false.
	/// @param gameState The gameState in question.
	/// @return array containing efficiencies lost by attacker and defender.
	private static int CalculateEfficiencyChanges(Unit unit1, Unit unit2, bool attacker, GameState gameState)
	{
		float efficiencyLoss = 0.0f;
		
		if( attacker )
		{
			// The loss is stored as a negative number, and a non-attacker always gets 0. For
			// example, shock 10 and mod 0.75 give -7.5, which truncates to -7.
			efficiencyLoss -= unit1.State(gameState).unitType.stats.shock * unit1.GetStrengthEfficiencyMod(gameState);
		}
		
		
		
		return (int)efficiencyLoss;
	}
	
	/// Build an array containing the results of a Torpedo attack for each unit.
	///
	/// @param attacker The attacking unit.
	/// @param defender The defending unit.
	/// @param attLosses Number of hit points lost by the attacker.
	/// @param defLosses Number of hit points lost by the defender.
	/// @param attEfficiency Number of efficiency points lost by the attacker.
	/// @param defEfficiency Number of efficiency points lost by the defender.
	/// @param gameState The gameState in question.
	/// @return array containing both sets of results.
	private static List<List<int>> BuildResults(Unit attacker, Unit defender, int attLosses, int defLosses, int attEfficiency, int defEfficiency, GameState gameState)
	{
		List<List<int>> results = new List<List<int>>();
		
		results.Add(Combat.UnitResult(attacker, attEfficiency, defender, defender.State(gameState).hex, defLosses, Combat.type.torpedo));
		// Here -1 marks that the attacker takes no losses, so the defender's result omits the
		// attacker and hex.
		if (attLosses != -1) {
			results.Add(Combat.UnitResult(defender, defEfficiency, attacker, attacker.State(gameState).hex, attLosses));
		} else {
			results.Add(Combat.UnitResult(defender, defEfficiency));
		}
		return results;
	}
	
	
	/// Determines if there is a clear LOS path for a torpedo from origin to targetHex in gameState
	///
	/// @param origin The hex the torpedo is traveling from.
	/// @param targetHex The attacked hex.
	/// @param range The range being treated as the max range for the torpedo.
	/// @param gameState The gameState in question.
	/// @return true = clear LOS  |  false = blocked LOS
	public static bool TorpLOS(Hex origin, Hex targetHex, int range, GameState gameState)
	{
		// A unit cannot torpedo its own hex, even when that hex holds a valid target.
		if(origin.id == targetHex.id) {
			return false;
		}
		// Checking the distance first keeps the table lookup below from reading offsets the tables
		// do not cover.
		if (Map.GetHexDistance(origin, targetHex) > range) {
			//certain distance lookup tables are not built for all possible distances and thus this will protect against index out of bounds exceptions
			return false;
		}
		// Both endpoints must be unfrozen water before any path hex is examined.
		if (!targetHex.GetTerrainType().IsUnfrozenWater(gameState) || !origin.GetTerrainType().IsUnfrozenWater(gameState)) {
			return false;
		}
		List<CoordPair> targetingHexes = null;
        
		// Rows are staggered by column parity, so the same dx,dy crosses different hexes from an
		// even or an odd column. The table is therefore chosen by the origin's x.
		if (origin.x % 2 == 0) {
			// The tables are indexed by the target's offset from the origin plus offset (4), so
			// each axis covers -4..4. The distance check above keeps most lookups in range, but a
			// range above maxRange would index past the 9x9 arrays.
			targetingHexes = even[offset + targetHex.x - origin.x, offset + targetHex.y - origin.y];
		}
        else {
			targetingHexes = odd[offset + targetHex.x - origin.x, offset + targetHex.y - origin.y];
		}
		// A null cell means no intermediate hexes are listed, so only the two endpoint checks
		// apply. For example, a target at dx=0, dy=-1 reads even[4,3], which is null, so the shot
		// is clear.
		if(targetingHexes == null)
		{
			return true;
		}
		
        for(int i = 0; i < targetingHexes.Count; i++)
		{
			Hex pathHex = Map.GetHex(origin.x + targetingHexes[i].x, origin.y + targetingHexes[i].y);
			// Every hex the torpedo crosses must be on the map and unfrozen water. An off-map or
			// land hex blocks the shot.
			if(pathHex == null || !pathHex.GetTerrainType().IsUnfrozenWater(gameState)) {
				return false;
			}
			Unit temp = pathHex.State(gameState).units[0];
			// Only a surface unit that is not torpedo-immune blocks the path. Submerged and immune
			// units let the torpedo pass, and only slot 0 of each hex is checked.
			if (temp != null && !temp.State(gameState).unitType.submerged && !temp.State(gameState).unitType.torpedoImmune) {
				return false;
			}
		}
        return true;
	}
	
	/// <summary>
	/// Each cell [4+dx, 4+dy] lists the hexes between origin and target, as offsets from the
	/// origin, excluding both endpoints. For example, even[4,0] (dy=-4) lists (0,-1), (0,-2) and
	/// (0,-3). TorpLOS treats any cell left null as unobstructed. Calling this again replaces both
	/// arrays.
	/// </summary>
	public static void InitialiseTorpLOS()
	{

		even = new List<CoordPair>[9,9];
		
		even[ 0,4] = new List<CoordPair>(5);	even[0,4].Add(new CoordPair(-1,0)); even[ 0,4].Add(new CoordPair( -1,1)); even[ 0,4].Add(new CoordPair( -2,0)); even[0,4].Add(new CoordPair( -3,0)); even[0,4].Add(new CoordPair( -3,1));
		even[ 0,3] = new List<CoordPair>(4);	even[0,3].Add(new CoordPair( -1,0)); even[ 0,3].Add(new CoordPair( -2,0)); even[ 0,3].Add(new CoordPair( -2,-1)); even[0,3].Add(new CoordPair( -3,0));
		even[ 0,2] = new List<CoordPair>(3);	even[0,2].Add(new CoordPair( -1,0)); even[ 0,2].Add(new CoordPair( -2,-1)); even[ 0,2].Add(new CoordPair( -3,-1));
		even[ 1,2] = new List<CoordPair>(4);	even[1,2].Add(new CoordPair( -1,0)); even[ 1,2].Add(new CoordPair( -2,-1)); even[ 1,2].Add(new CoordPair( -1,-1)); even[1,2].Add(new CoordPair( -2,-2));
		even[ 2,1] = new List<CoordPair>(5);	even[2,1].Add(new CoordPair( -1,0)); even[ 2,1].Add(new CoordPair(  0,-1)); even[ 2,1].Add(new CoordPair( -1,-1)); even[2,1].Add(new CoordPair( -1,-2)); even[2,1].Add(new CoordPair( -2,-2));
		even[ 3,1] = new List<CoordPair>(4);	even[3,1].Add(new CoordPair(  0,-1)); even[ 3,1].Add(new CoordPair( -1,-1)); even[ 3,1].Add(new CoordPair(  0,-2)); even[3,1].Add(new CoordPair( -1,-2));
		even[ 1,4] = new List<CoordPair>(2);	even[1,4].Add(new CoordPair( -1,0)); even[ 1,4].Add(new CoordPair( -2,0));
		even[ 2,4] = new List<CoordPair>(2);	even[2,4].Add(new CoordPair( -1,0)); even[ 2,4].Add(new CoordPair( -1,1));
		even[ 3,2] = new List<CoordPair>(2);	even[3,2].Add(new CoordPair(  0,-1)); even[ 3,2].Add(new CoordPair( -1,-1));
		even[ 3,3] = new List<CoordPair>(2);	even[3,3].Add(new CoordPair( -1,0)); even[ 3,3].Add(new CoordPair(  0,-1));
		even[ 2,3] = new List<CoordPair>(1);	even[2,3].Add(new CoordPair( -1,0));
		even[ 2,2] = new List<CoordPair>(2);	even[2,2].Add(new CoordPair( -1,0)); even[ 2,2].Add(new CoordPair( -1,-1));
		even[ 1,3] = new List<CoordPair>(2);	even[1,3].Add(new CoordPair( -1,0)); even[ 1,3].Add(new CoordPair( -2,-1));
		even[ 4,0] = new List<CoordPair>(3);	even[4,0].Add(new CoordPair(  0,-1)); even[ 4,0].Add(new CoordPair(  0,-2)); even[ 4,0].Add(new CoordPair(  0,-3));
		even[ 4,1] = new List<CoordPair>(2);	even[4,1].Add(new CoordPair(  0,-1)); even[ 4,1].Add(new CoordPair(  0,-2));
		even[ 4,2] = new List<CoordPair>(1);	even[4,2].Add(new CoordPair(  0,-1));
		
		even[ 8,4] = new List<CoordPair>(5);	even[8,4].Add(new CoordPair(  1,0)); even[ 8,4].Add(new CoordPair(  1,1)); even[ 8,4].Add(new CoordPair(  2,0)); even[8,4].Add(new CoordPair(  3,0)); even[8,4].Add(new CoordPair(  3,1));
		even[ 8,3] = new List<CoordPair>(4);	even[8,3].Add(new CoordPair(  1,0)); even[ 8,3].Add(new CoordPair(  2,0)); even[ 8,3].Add(new CoordPair(  2,-1)); even[8,3].Add(new CoordPair(  3,0));
		even[ 8,2] = new List<CoordPair>(3);	even[8,2].Add(new CoordPair(  1,0)); even[ 8,2].Add(new CoordPair(  2,-1)); even[ 8,2].Add(new CoordPair(  3,-1));
		even[ 7,2] = new List<CoordPair>(4);	even[7,2].Add(new CoordPair(  1,0)); even[ 7,2].Add(new CoordPair(  2,-1)); even[ 7,2].Add(new CoordPair(  1,-1)); even[7,2].Add(new CoordPair(  2,-2));
		even[ 6,1] = new List<CoordPair>(5);	even[6,1].Add(new CoordPair(  1,0)); even[ 6,1].Add(new CoordPair(  0,-1)); even[ 6,1].Add(new CoordPair(  1,-1)); even[6,1].Add(new CoordPair(  1,-2)); even[6,1].Add(new CoordPair(  2,-2));
		even[ 5,1] = new List<CoordPair>(4);	even[5,1].Add(new CoordPair(  0,-1)); even[ 5,1].Add(new CoordPair(  1,-1)); even[ 5,1].Add(new CoordPair(  0,-2)); even[5,1].Add(new CoordPair(  1,-2));
		even[ 7,4] = new List<CoordPair>(2);	even[7,4].Add(new CoordPair(  1,0)); even[ 7,4].Add(new CoordPair(  2,0));
		even[ 6,4] = new List<CoordPair>(2);	even[6,4].Add(new CoordPair(  1,0)); even[ 6,4].Add(new CoordPair(  1,1));
		even[ 5,2] = new List<CoordPair>(2);	even[5,2].Add(new CoordPair(  0,-1)); even[ 5,2].Add(new CoordPair(  1,-1));
		even[ 5,3] = new List<CoordPair>(2);	even[5,3].Add(new CoordPair(  1,0)); even[ 5,3].Add(new CoordPair(  0,-1));
		even[ 6,3] = new List<CoordPair>(1);	even[6,3].Add(new CoordPair(  1,0));
		even[ 6,2] = new List<CoordPair>(2);	even[6,2].Add(new CoordPair(  1,0)); even[ 6,2].Add(new CoordPair(  1,-1));
		even[ 7,3] = new List<CoordPair>(2);	even[7,3].Add(new CoordPair(  1,0)); even[ 7,3].Add(new CoordPair(  2,-1));
		
		
		even[ 0,5] = new List<CoordPair>(4);	even[0,5].Add(new CoordPair( -1,1)); even[ 0,5].Add(new CoordPair( -2,0)); even[0,5].Add(new CoordPair( -2,1)); even[0,5].Add(new CoordPair( -3,1));
		even[ 0,6] = new List<CoordPair>(3);	even[0,6].Add(new CoordPair( -1,1)); even[ 0,6].Add(new CoordPair( -2,1)); even[0,6].Add(new CoordPair( -3,2));
		even[ 1,7] = new List<CoordPair>(4);	even[1,7].Add(new CoordPair( -1,1)); even[ 1,7].Add(new CoordPair( -1,2)); even[1,7].Add(new CoordPair( -2,1)); even[1,7].Add(new CoordPair( -2,2));
		even[ 2,7] = new List<CoordPair>(5);	even[2,7].Add(new CoordPair( -1,1)); even[ 2,7].Add(new CoordPair(  0,1)); even[2,7].Add(new CoordPair( -1,2)); even[2,7].Add(new CoordPair( -1,3)); even[2,7].Add(new CoordPair( -2,2));
		even[ 3,8] = new List<CoordPair>(4);	even[3,8].Add(new CoordPair(  0,1)); even[ 3,8].Add(new CoordPair( -1,2)); even[ 3,8].Add(new CoordPair(  0,2)); even[3,8].Add(new CoordPair( -1,3));
		even[ 1,5] = new List<CoordPair>(2);	even[1,5].Add(new CoordPair( -1,1)); even[ 1,5].Add(new CoordPair( -2,0));
		even[ 1,6] = new List<CoordPair>(2);	even[1,6].Add(new CoordPair( -1,1)); even[ 1,6].Add(new CoordPair( -2,1));
		even[ 2,5] = new List<CoordPair>(1);	even[2,5].Add(new CoordPair( -1,1));
		even[ 2,6] = new List<CoordPair>(2);	even[2,6].Add(new CoordPair( -1,1)); even[ 2,6].Add(new CoordPair( -1,2));
		even[ 3,6] = new List<CoordPair>(2);	even[3,6].Add(new CoordPair( -1,1)); even[ 3,6].Add(new CoordPair(  0,1));
		even[ 3,7] = new List<CoordPair>(2);	even[3,7].Add(new CoordPair(  0,1)); even[ 3,7].Add(new CoordPair( -1,2));
		even[ 4,8] = new List<CoordPair>(3);	even[4,8].Add(new CoordPair(  0,1)); even[ 4,8].Add(new CoordPair(  0,2)); even[ 4,8].Add(new CoordPair(  0,3));
		even[ 4,7] = new List<CoordPair>(2);	even[4,7].Add(new CoordPair(  0,1)); even[ 4,7].Add(new CoordPair(  0,2));
		even[ 4,6] = new List<CoordPair>(1);	even[4,6].Add(new CoordPair(  0,1));
		
		even[ 8,5] = new List<CoordPair>(4);	even[8,5].Add(new CoordPair(  1,1)); even[ 8,5].Add(new CoordPair(  2,0)); even[8,5].Add(new CoordPair(  2,1)); even[8,5].Add(new CoordPair(  3,1));
		even[ 8,6] = new List<CoordPair>(3);	even[8,6].Add(new CoordPair(  1,1)); even[ 8,6].Add(new CoordPair(  2,1)); even[8,6].Add(new CoordPair(  3,2));
		even[ 7,7] = new List<CoordPair>(4);	even[7,7].Add(new CoordPair(  1,1)); even[ 7,7].Add(new CoordPair(  1,2)); even[7,7].Add(new CoordPair(  2,1)); even[7,7].Add(new CoordPair(  2,2));
		even[ 6,7] = new List<CoordPair>(5);	even[6,7].Add(new CoordPair(  1,1)); even[ 6,7].Add(new CoordPair(  0,1)); even[6,7].Add(new CoordPair(  1,2)); even[6,7].Add(new CoordPair(  1,3)); even[6,7].Add(new CoordPair(  2,2));
		even[ 5,8] = new List<CoordPair>(4);	even[5,8].Add(new CoordPair(  0,1)); even[ 5,8].Add(new CoordPair(  1,2)); even[ 5,8].Add(new CoordPair(  0,2)); even[5,8].Add(new CoordPair(  1,3));
		even[ 7,5] = new List<CoordPair>(2);	even[7,5].Add(new CoordPair(  1,1)); even[ 7,5].Add(new CoordPair(  2,0));
		even[ 7,6] = new List<CoordPair>(2);	even[7,6].Add(new CoordPair(  1,1)); even[ 7,6].Add(new CoordPair(  2,1));
		even[ 6,5] = new List<CoordPair>(1);	even[6,5].Add(new CoordPair(  1,1));
		even[ 6,6] = new List<CoordPair>(2);	even[6,6].Add(new CoordPair(  1,1)); even[ 6,6].Add(new CoordPair(  1,2));
		even[ 5,6] = new List<CoordPair>(2);	even[5,6].Add(new CoordPair(  1,1)); even[ 5,6].Add(new CoordPair(  0,1));
		even[ 5,7] = new List<CoordPair>(2);	even[5,7].Add(new CoordPair(  0,1)); even[ 5,7].Add(new CoordPair(  1,2));

		odd = new List<CoordPair>[9,9];
		
		odd[ 0,4] = new List<CoordPair>(5);		odd[ 0,4].Add(new CoordPair(-1,0)); odd[ 0,4].Add(new CoordPair( -1,-1)); odd[ 0,4].Add(new CoordPair( -2,0)); odd[0,4].Add(new CoordPair( -3,0)); odd[0,4].Add(new CoordPair( -3,-1));
		odd[ 0,3] = new List<CoordPair>(4);		odd[ 0,3].Add(new CoordPair( -1,-1)); odd[ 0,3].Add(new CoordPair( -2,0)); odd[ 0,3].Add(new CoordPair( -2,-1)); odd[0,3].Add(new CoordPair( -3,-1));
		odd[ 0,2] = new List<CoordPair>(3);		odd[ 0,2].Add(new CoordPair( -1,-1)); odd[ 0,2].Add(new CoordPair( -2,-1)); odd[ 0,2].Add(new CoordPair( -3,-2));
		odd[ 1,1] = new List<CoordPair>(4);		odd[ 1,1].Add(new CoordPair( -1,-1)); odd[ 1,1].Add(new CoordPair( -2,-1)); odd[ 1,1].Add(new CoordPair( -1,-2)); odd[1,1].Add(new CoordPair( -2,-2));
		odd[ 2,1] = new List<CoordPair>(5);		odd[ 2,1].Add(new CoordPair( -1,-1)); odd[ 2,1].Add(new CoordPair(  0,-1)); odd[ 2,1].Add(new CoordPair( -1,-2)); odd[2,1].Add(new CoordPair( -2,-2)); odd[2,1].Add(new CoordPair( -1,-3));
		odd[ 3,0] = new List<CoordPair>(4);		odd[ 3,0].Add(new CoordPair(  0,-1)); odd[ 3,0].Add(new CoordPair( -1,-2)); odd[ 3,0].Add(new CoordPair(  0,-2)); odd[3,0].Add(new CoordPair( -1,-3));
		odd[ 1,3] = new List<CoordPair>(2);		odd[ 1,3].Add(new CoordPair( -1,-1)); odd[ 1,3].Add(new CoordPair( -2,0));
		odd[ 1,2] = new List<CoordPair>(2);		odd[ 1,2].Add(new CoordPair( -1,-1)); odd[ 1,2].Add(new CoordPair( -2,-1));
		odd[ 2,3] = new List<CoordPair>(1);		odd[ 2,3].Add(new CoordPair( -1,-1));
		odd[ 2,2] = new List<CoordPair>(2);		odd[ 2,2].Add(new CoordPair( -1,-1)); odd[ 2,2].Add(new CoordPair( -1,-2));
		odd[ 3,2] = new List<CoordPair>(2);		odd[ 3,2].Add(new CoordPair( -1,-1)); odd[ 3,2].Add(new CoordPair(  0,-1));
		odd[ 3,1] = new List<CoordPair>(2);		odd[ 3,1].Add(new CoordPair(  0,-1)); odd[ 3,1].Add(new CoordPair( -1,-2));
		odd[ 2,4] = new List<CoordPair>(2);		odd[ 2,4].Add(new CoordPair( -1,0)); odd[ 2,4].Add(new CoordPair( -1,-1));
		
		odd[ 4,0] = new List<CoordPair>(3);		odd[ 4,0].Add(new CoordPair(  0,-1)); odd[ 4,0].Add(new CoordPair(  0,-2)); odd[ 4,0].Add(new CoordPair(  0,-3));
		odd[ 4,1] = new List<CoordPair>(2);		odd[ 4,1].Add(new CoordPair(  0,-1)); odd[ 4,1].Add(new CoordPair(  0,-2));
		odd[ 4,2] = new List<CoordPair>(1);		odd[ 4,2].Add(new CoordPair(  0,-1));
		
		odd[ 8,4] = new List<CoordPair>(5);		odd[ 8,4].Add(new CoordPair(  1,0)); odd[ 8,4].Add(new CoordPair(  1,-1)); odd[ 8,4].Add(new CoordPair(  2,0)); odd[8,4].Add(new CoordPair(  3,0)); odd[8,4].Add(new CoordPair(  3,-1));
		odd[ 8,3] = new List<CoordPair>(4);		odd[ 8,3].Add(new CoordPair(  1,-1)); odd[ 8,3].Add(new CoordPair(  2,0)); odd[ 8,3].Add(new CoordPair(  2,-1)); odd[8,3].Add(new CoordPair(  3,-1));
		odd[ 8,2] = new List<CoordPair>(3);		odd[ 8,2].Add(new CoordPair(  1,-1)); odd[ 8,2].Add(new CoordPair(  2,-1)); odd[ 8,2].Add(new CoordPair(  3,-2));
		odd[ 7,1] = new List<CoordPair>(4);		odd[ 7,1].Add(new CoordPair(  1,-1)); odd[ 7,1].Add(new CoordPair(  2,-1)); odd[ 7,1].Add(new CoordPair(  1,-2)); odd[7,1].Add(new CoordPair(  2,-2));
		odd[ 6,1] = new List<CoordPair>(5);		odd[ 6,1].Add(new CoordPair(  1,-1)); odd[ 6,1].Add(new CoordPair(  0,-1)); odd[ 6,1].Add(new CoordPair(  1,-2)); odd[6,1].Add(new CoordPair(  2,-2)); odd[6,1].Add(new CoordPair(  1,-3));
		odd[ 5,0] = new List<CoordPair>(4);		odd[ 5,0].Add(new CoordPair(  0,-1)); odd[ 5,0].Add(new CoordPair(  1,-2)); odd[ 5,0].Add(new CoordPair(  0,-2)); odd[5,0].Add(new CoordPair(  1,-3));
		odd[ 7,3] = new List<CoordPair>(2);		odd[ 7,3].Add(new CoordPair(  1,-1)); odd[ 7,3].Add(new CoordPair(  2,0));
		odd[ 7,2] = new List<CoordPair>(2);		odd[ 7,2].Add(new CoordPair(  1,-1)); odd[ 7,2].Add(new CoordPair(  2,-1));
		odd[ 6,3] = new List<CoordPair>(1);		odd[ 6,3].Add(new CoordPair(  1,-1));
		odd[ 6,2] = new List<CoordPair>(2);		odd[ 6,2].Add(new CoordPair(  1,-1)); odd[ 6,2].Add(new CoordPair(  1,-2));
		odd[ 5,2] = new List<CoordPair>(2);		odd[ 5,2].Add(new CoordPair(  1,-1)); odd[ 5,2].Add(new CoordPair(  0,-1));
		odd[ 5,1] = new List<CoordPair>(2);		odd[ 5,1].Add(new CoordPair(  0,-1)); odd[ 5,1].Add(new CoordPair(  1,-2));
		odd[ 6,4] = new List<CoordPair>(2);		odd[ 6,4].Add(new CoordPair(  1,0)); odd[ 6,4].Add(new CoordPair(  1,-1));
		
		
		odd[ 0,5] = new List<CoordPair>(4);		odd[ 0,5].Add(new CoordPair( -1,0)); odd[ 0,5].Add(new CoordPair( -2,0)); odd[ 0,5].Add(new CoordPair( -2,1)); odd[0,5].Add(new CoordPair( -3,0));
		odd[ 0,6] = new List<CoordPair>(3);		odd[ 0,6].Add(new CoordPair( -1,0)); odd[ 0,6].Add(new CoordPair( -2,1)); odd[ 0,6].Add(new CoordPair( -3,1));
		odd[ 1,6] = new List<CoordPair>(4);		odd[ 1,6].Add(new CoordPair( -1,0)); odd[ 1,6].Add(new CoordPair( -1,1)); odd[ 1,6].Add(new CoordPair( -2,1)); odd[1,6].Add(new CoordPair( -2,2));
		odd[ 2,7] = new List<CoordPair>(5);		odd[ 2,7].Add(new CoordPair( -1,0)); odd[ 2,7].Add(new CoordPair(  0,1)); odd[ 2,7].Add(new CoordPair( -1,1)); odd[2,7].Add(new CoordPair( -2,2)); odd[2,7].Add(new CoordPair( -1,2));
		odd[ 3,7] = new List<CoordPair>(4);		odd[ 3,7].Add(new CoordPair(  0,1)); odd[ 3,7].Add(new CoordPair( -1,1)); odd[ 3,7].Add(new CoordPair(  0,2)); odd[3,7].Add(new CoordPair( -1,2));
		odd[ 1,4] = new List<CoordPair>(2);		odd[ 1,4].Add(new CoordPair( -1,0)); odd[ 1,4].Add(new CoordPair( -2,0));
		odd[ 1,5] = new List<CoordPair>(2);		odd[ 1,5].Add(new CoordPair( -1,0)); odd[ 1,5].Add(new CoordPair( -2,1));
		odd[ 2,5] = new List<CoordPair>(1);		odd[ 2,5].Add(new CoordPair( -1,0));
		odd[ 2,6] = new List<CoordPair>(2);		odd[ 2,6].Add(new CoordPair( -1,0)); odd[ 2,6].Add(new CoordPair( -1,1));
		odd[ 3,5] = new List<CoordPair>(2);		odd[ 3,5].Add(new CoordPair( -1,0)); odd[ 3,5].Add(new CoordPair(  0,1));
		odd[ 3,6] = new List<CoordPair>(2);		odd[ 3,6].Add(new CoordPair(  0,1)); odd[ 3,6].Add(new CoordPair( -1,1));
		odd[ 4,8] = new List<CoordPair>(3);		odd[ 4,8].Add(new CoordPair(  0,1)); odd[ 4,8].Add(new CoordPair(  0,2)); odd[ 4,8].Add(new CoordPair(  0,3));
		odd[ 4,7] = new List<CoordPair>(2);		odd[ 4,7].Add(new CoordPair(  0,1)); odd[ 4,7].Add(new CoordPair(  0,2));
		odd[ 4,6] = new List<CoordPair>(1);		odd[ 4,6].Add(new CoordPair(  0,1));
		
		odd[ 8,5] = new List<CoordPair>(4);		odd[ 8,5].Add(new CoordPair(  1,0)); odd[ 8,5].Add(new CoordPair(  2,0)); odd[ 8,5].Add(new CoordPair(  2,1)); odd[8,5].Add(new CoordPair(  3,0));
		odd[ 8,6] = new List<CoordPair>(3);		odd[ 8,6].Add(new CoordPair(  1,0)); odd[ 8,6].Add(new CoordPair(  2,1)); odd[ 8,6].Add(new CoordPair(  3,1));
		odd[ 7,6] = new List<CoordPair>(4);		odd[ 7,6].Add(new CoordPair(  1,0)); odd[ 7,6].Add(new CoordPair(  1,1)); odd[ 7,6].Add(new CoordPair(  2,1)); odd[7,6].Add(new CoordPair(  2,2));
		odd[ 6,7] = new List<CoordPair>(5);		odd[ 6,7].Add(new CoordPair(  1,0)); odd[ 6,7].Add(new CoordPair(  0,1)); odd[ 6,7].Add(new CoordPair(  1,1)); odd[6,7].Add(new CoordPair(  2,2)); odd[6,7].Add(new CoordPair(  1,2));
		odd[ 5,7] = new List<CoordPair>(4);		odd[ 5,7].Add(new CoordPair(  0,1)); odd[ 5,7].Add(new CoordPair(  1,1)); odd[ 5,7].Add(new CoordPair(  0,2)); odd[5,7].Add(new CoordPair(  1,2));
		odd[ 7,4] = new List<CoordPair>(2);		odd[ 7,4].Add(new CoordPair(  1,0)); odd[ 7,4].Add(new CoordPair(  2,0));
		odd[ 7,5] = new List<CoordPair>(2);		odd[ 7,5].Add(new CoordPair(  1,0)); odd[ 7,5].Add(new CoordPair(  2,1));
		odd[ 6,5] = new List<CoordPair>(1);		odd[ 6,5].Add(new CoordPair(  1,0));
		odd[ 6,6] = new List<CoordPair>(2);		odd[ 6,6].Add(new CoordPair(  1,0)); odd[ 6,6].Add(new CoordPair(  1,1));
		odd[ 5,5] = new List<CoordPair>(2);		odd[ 5,5].Add(new CoordPair(  1,0)); odd[ 5,5].Add(new CoordPair(  0,1));
		odd[ 5,6] = new List<CoordPair>(2);		odd[ 5,6].Add(new CoordPair(  0,1)); odd[ 5,6].Add(new CoordPair(  1,1));
		
		
	}

}
