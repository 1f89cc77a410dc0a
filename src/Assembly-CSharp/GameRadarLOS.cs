using System.Collections.Generic;

public class GameRadarLOS
{
	public GameRadarLOS()
	{
	}
	
	/// <summary>
	/// Radar values per alliance: -1 not seen this phase, 0 seen only temporarily, above 0 the
	/// number of current viewers. Init resets every hex to -1 before counting every deployed unit's
	/// area.
	/// </summary>
	public static void Init()
	{
		GameState gameState = App.game.actualGameState;
		foreach(Hex hex in App.game.scenario.hexes)
			for(int i = 0; i < App.game.scenario.alliances.Count; i++)
				hex.SetState(gameState).radar[i] = -1;

		foreach(Unit unit in App.game.scenario.State(gameState).units)
		{
			if(unit.IsDeployed(gameState))			
				VisibilityIncreaseArea(unit.State(gameState).hex, unit, unit.faction.alliance, gameState, false);			
		}
	
		foreach(Alliance alliance in App.game.scenario.alliances)
		{
			foreach(Unit unit in App.game.scenario.State(gameState).units)
			{
				if(unit.faction.alliance.id != alliance.id)
				{
					if(unit.IsDeployed(gameState))
					{
						// This uses the alliance's own radar value only, not its allies'. Units of
						// other allied alliances are still evaluated because the test compares
						// ids.
						if(unit.state.hex.state.radar[alliance.id] != -1)
							RevealUnit(unit, alliance, gameState);
						else
							HideUnit(unit, alliance, gameState);
					}
				}
			}
		}
	}
	
	// Clears visibility on all hexes visible to the allies of the supplied alliance
	// Clears unit detection status if the unit is not visible to the allies of the supplied alliance
	public static void PhaseStart(Alliance alliance, GameState gameState)
	{	
		// Only the first alliance of a team, or a teamless one, does this reset, so a team is
		// reset once per phase.
		if(alliance.team == null || alliance.team.alliances[0].id == alliance.id)
		{
			//clear visibility on all hexes visible to the allies of this alliance
			for(int i = 0; i < alliance.allies.Length; i++)
			{
				Alliance ally = alliance.allies[i];
				
				foreach(Hex hex in App.game.scenario.hexes)
				{
					// Hexes still seen by a unit keep their count. Temporary or abandoned hexes at
					// 0 return to unseen.
					if(hex.State(gameState).radar[ally.id] == 0)
						hex.SetState(gameState).radar[ally.id] = -1;
				}
			}

			//clear unit detection status if the unit is not visible to the allies of this alliance
			for(int i = 0; i < alliance.allies.Length; i++)
			{
				Alliance ally = alliance.allies[i];
				Unit unit = null;
				// A timeout of -1 waits indefinitely. The finally block releases the lock even if
				// detection throws.
				App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
				try {								
					foreach(Unit unit2 in App.game.scenario.State(gameState).units)
					{
						unit = unit2;

						if(unit.faction.alliance.IsAlliedToAlliance(alliance))
							continue;

						if(unit.IsDeployed(gameState))
						{							
							if(!CanUnitBeSeen(unit, ally, gameState))
								HideUnit(unit, ally, gameState);
							else
								RevealUnit(unit, ally, gameState);
						}
					}

				} finally {
					App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
				}
			}
		}
	}
	
	//updates the detection status of a unit (is it detected by allies?)
	public static void SetUnitVisibility(Unit unit, GameState gameState)
	{	
		for(int i = 0; i < App.game.scenario.alliances.Count; i++)
		{
			if(CanUnitBeSeenOnHex(unit, unit.State(gameState).hex, App.game.scenario.alliances[i], gameState))
				RevealUnit(unit, App.game.scenario.alliances[i], gameState);
			else if(unit.IsDeployed(gameState))
				HideUnit(unit, App.game.scenario.alliances[i], gameState);
		}
	}
	
	//(temporarily) updates the detection status of a unit
	public static void UpdateUnitVisibility(Unit unit, GameState gameState)
	{	
		for(int i = 0; i < App.game.scenario.alliances.Count; i++)
		{
			if(CanUnitBeSeen(unit, App.game.scenario.alliances[i], gameState))
			{
				// Unlike SetUnitVisibility, an already detected unit is not revealed again, so no
				// repeated detection event is raised.
				if(!unit.State(gameState).detected[App.game.scenario.alliances[i].id])
					RevealUnit(unit, App.game.scenario.alliances[i], gameState);
			}
			else if(unit.IsDeployed(gameState)) {
				HideUnit(unit, App.game.scenario.alliances[i], gameState);
			}
		}
	}
	
	public static void FoWChange(Hex increaseHex, Hex decreaseHex, Unit unit, UnitType increaseUnitType, UnitType decreaseUnitType, Alliance alliance, GameState gameState)
	{
		// In simulated states the current alliance's own units keep their old area visible. Only
		// the increase is applied.
		if(!gameState.IsSimulated() || unit.alliance.id != App.game.scenario.State(gameState).currentAlliance.id)
			VisibilityDecreaseArea(decreaseHex, unit, unit.faction.alliance, gameState);

		VisibilityIncreaseArea(increaseHex, unit, unit.faction.alliance, gameState, false);
	}
	
	public static void LoSAlongPath(List<Hex> path, Unit unit, UnitType increaseUnitType, UnitType decreaseUnitType, GameState gameState)
	{		
		if(!gameState.IsSimulated() || unit.alliance.id != App.game.scenario.State(gameState).currentAlliance.id)
			VisibilityDecreaseArea(path[0], unit, unit.faction.alliance, gameState);

		// Range is computed once from increaseUnitType for the whole path and halved for air units
		// by integer division: radar 5 becomes 2.
		int radar = GetUnitRadarRange(unit, increaseUnitType);	// an optimization hack; normally radar is recalculated for every hex change

		if(unit.State(gameState).unitType.category.IsCategory(App.categories.air))
			radar /= 2;

		int pathLength = path.Count - 1;
		for(int i = 1; i < pathLength; i++)	// ignore first and last hex so they can be handled slightly differently
		{			
			VisibilityIncreaseArea(path[i], unit, unit.faction.alliance, gameState, true, radar);	// generate area of influence by expanding from each hex along path
		}
		// The last hex gets a permanent, full-range increase based on the unit's current type. A
		// one-hex path only does this on path[0]. An empty path fails at path[0].
		VisibilityIncreaseArea(path[pathLength], unit, unit.faction.alliance, gameState, false);
	}
	
	public static void VisibilityDecrease(Hex hex, Alliance alliance, GameState gameState)
	{ 
		// Never drops below 0, so a hex becomes unseen again only at the next PhaseStart.
		if(hex.State(gameState).radar[alliance.id] > 0)
			hex.SetState(gameState).radar[alliance.id] = (sbyte)(hex.State(gameState).radar[alliance.id] - 1);
	}
	
	public static void VisibilityDecreaseArea(Hex hex, Unit unit, Alliance alliance, GameState gameState)
	{ 
		VisibilityDecreaseArea(hex, unit, GetUnitRadarRange(unit, unit.State(gameState).unitType), alliance, gameState);
	}
	
	public static void VisibilityDecreaseArea(Hex hex, Unit unit, int range, Alliance alliance, GameState gameState)
	{
		int startX = hex.x;
		int startY = hex.y;
		// Scans the square around the hex and keeps hexes within hex distance. Off-map positions
		// come back null and are skipped. Range 0 touches only the hex itself.
		for(int curX = startX-range; curX <= startX+range; curX++)
		{
			for(int curY = startY-range; curY <= startY+range; curY++)
			{
				Hex tempHex = Map.GetHex(curX, curY);
				if(tempHex != null && Map.GetHexDistance(hex, tempHex) <= range)
				{
					VisibilityDecrease(tempHex, alliance, gameState);
				}
			}		
		}
	}
	
	public static void VisibilityIncrease(Hex hex, Alliance alliance, GameState gameState, bool temporarily)
	{
		if(hex.State(gameState).radar[alliance.id] < 0)	// first time hex has been seen since start of phase
		{
			if(!temporarily)
				hex.SetState(gameState).radar[alliance.id] = 1;
			else	// a hex achieves a 0 value when visibility is temporarily (LOSAlongPath) incremented on it, thus is viewed for this turn only and is not displayed on the map as fully visible
				hex.SetState(gameState).radar[alliance.id] = 0;	// this is mainly used for MG-range area along path

			// Only unit slots 0 and 1 are checked. Enemy units there are detected the first time
			// the hex is seen this phase.
			for(int i = 0; i <= 1; i++)
			{
				Unit detectedUnit = hex.State(gameState).units[i];
				if(detectedUnit != null && !detectedUnit.faction.alliance.IsAlliedToAlliance(alliance) && !detectedUnit.State(gameState).detected[alliance.id] && CanUnitBeSeenOnHex(detectedUnit, hex, alliance, gameState))
				{
					detectedUnit.State(gameState).detected[alliance.id] = true;
					if(!gameState.IsSimulated())
						GeneralUI.gameUI.OnUnitDetected(detectedUnit, alliance);
				}
			}
		}	
		else if(!temporarily)
		{
			// The count is stored as sbyte, so it cannot exceed 127.
			hex.SetState(gameState).radar[alliance.id] = (sbyte)(hex.State(gameState).radar[alliance.id] + 1);	// only incremented more than once if already visible (otherwise MG-range overlapping causes -1 becoming 1)
		}
	}

	//checks whether the unit's type can be detected at all
	public static bool CanBeDetectedByRadar(Unit unit, GameState gameState)
	{
		return unit.State(gameState).unitType.category.detectable && !unit.State(gameState).unitType.uClass.undetectable; 
	}
	
	public static void TrueLoSVisibilityIncreaseArea(Hex hex, Unit unit, Alliance alliance, GameState gameState)
	{
		if(!gameState.IsSimulated() || alliance.id != App.game.scenario.State(gameState).currentAlliance.id)
			GameTrueLOS.TrueLOS(hex, GetUnitRadarRange(unit, unit.State(gameState).unitType), unit.State(gameState).unitType.category.id, alliance, gameState, false, false);
	}
		
	public static void VisibilityIncreaseArea(Hex hex, Unit unit, Alliance alliance, GameState gameState, bool temporarily)
	{
		VisibilityIncreaseArea(hex, unit, alliance, gameState, temporarily, GetUnitRadarRange(unit, unit.State(gameState).unitType));
	}
	
	public static void VisibilityIncreaseArea(Hex hex, Unit unit, Alliance alliance, GameState gameState, bool temporarily, int radarRange)
	{		
		VisibilityIncreaseArea(hex, unit, radarRange, alliance, gameState, temporarily);
	}
	
	public static void VisibilityIncreaseArea(Hex hex, Unit unit, int range, Alliance alliance, GameState gameState, bool temporarily)
	{
		int startX = hex.x;
		int startY = hex.y;
		for(int curX = startX-range; curX <= startX+range; curX++)
		{
			for(int curY = startY-range; curY <= startY+range; curY++)
			{
				Hex tempHex = Map.GetHex(curX, curY);
				if(tempHex != null && Map.GetHexDistance(hex, tempHex) <= range)
				{
					VisibilityIncrease(tempHex, alliance, gameState, temporarily);
				}
			}		
		}
	}
	
	//checks visibility status of hex versus a given alliance
	public static bool IsHexVisible(Hex hex, Alliance alliance, GameState gameState)
	{
		if(App.game.scenario.noFoW)
			return true;
		
		for(int al = 0; al < alliance.allies.Length; al++)
		{
			// A temporary value of 0 from any ally already counts as visible.
			if(hex.State(gameState).radar[alliance.allies[al].id] >= 0)				
				return true;
		}
		
		return false;
	}
	
	//checks detection status of a unit versus a given alliance
	public static bool CanUnitBeSeen(Unit unit, Alliance alliance, GameState gameState)
	{
		return CanUnitBeSeenOnHex(unit, unit.State(gameState).hex, alliance, gameState);
	}
	
	// Determines whether a unit on the given hex can be seen by the given alliance
	public static bool CanUnitBeSeenOnHex(Unit unit, Hex hex, Alliance alliance, GameState gameState)
	{	
		if(CanBeDetectedByRadar(unit, gameState) && IsHexVisible(hex, alliance, gameState) && !(hex.GetTerrainTypeStats(gameState).conceals && unit.State(gameState).unitType.concealable) && !GameLOS.IsUnitCamouflaged(unit, gameState))
			return true;

		return false;
	}
		
	//checks if a unit is visible to an alliance
	public static bool IsUnitVisible(Unit unit, Alliance alliance, GameState gameState)
	{
		if(!unit.IsDeployed(gameState) || !CanBeDetectedByRadar(unit, gameState) || (unit.State(gameState).unitType.concealable && unit.State(gameState).hex.GetTerrainTypeStats(gameState).conceals))
			return false;
		
		// Editor mode shows every deployed, detectable, unconcealed unit. Otherwise a unit needs a
		// detection flag from an allied alliance.
		if(App.mode == App.modes.editor)
			return true;
		
		for(int i = 0; i < App.game.scenario.alliances.Count; i++)
		{
			if(App.game.scenario.alliances[i].IsAlliedToAlliance(alliance) && unit.State(gameState).detected[App.game.scenario.alliances[i].id])
				return true;
		}
				
		return false;
	}
	
	public static void RevealUnit(Unit unit, Alliance alliance, GameState gameState)
	{
		unit.SetState(gameState).detected[alliance.id] = true;

		if(!gameState.IsSimulated())
			GeneralUI.gameUI.OnUnitDetected(unit, alliance);
	}
	
	public static void HideUnit(Unit unit, Alliance alliance, GameState gameState)
	{
		unit.SetState(gameState).detected[alliance.id] = false;

		if(!gameState.IsSimulated())
			GeneralUI.gameUI.OnUnitUndetected(unit, alliance);
	}
	
	public static int GetUnitRadarRange(Unit unit, UnitType unitType)
	{
		if(GameSpecialisations.hasRadarI[unit.faction.index] && unitType.category.id == 1 && unitType.uClass.radar)		
			return unitType.stats.radar + 8 + (GameSpecialisations.hasRadarII[unit.faction.index] ? 4 : 0);
		if(GameSpecialisations.hasRadarII[unit.faction.index] && unitType.category.id == 2 && unitType.uClass.radar)
			return unitType.stats.radar + 2;

		return unitType.stats.radar;
		
	}
}
