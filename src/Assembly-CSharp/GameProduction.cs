/// <summary>
/// Prices, unlocks and permits unit purchases, upgrades and disbanding for factions. All cost
/// queries funnel into the four-argument GetUnitTypeCost, which applies the block_construction cut
/// and then upgrade, series or price-difference pricing depending on the unit's previous type.
/// GetUpgradeCost adds transport changes and the repair bill from GameRepair. Availability combines
/// IsUnitTypePurchasable with specialisation, expiry, skirmish, faction-type and date checks, and
/// some specialisation effects move a named type's date. The paired Can.../Can...Potential methods
/// share their conditions: the bool form answers yes or no, and the Potential form returns a code
/// for the first failing check.
/// </summary>
public class GameProduction
{	
	/// <summary>
	/// Multiplier on the new type's cost when switching to a different type outside its series,
	/// indexed by category id, so only ids 0 to 2 have entries.
	/// </summary>
	public static float[] upgradeDiscount = new float[]{0.8f, 0.8f, 0.8f};
	/// <summary>
	/// Multiplier used instead of upgradeDiscount when the target type shares the source type's
	/// non-empty series, again indexed by category id.
	/// </summary>
	public static float[] seriesDiscount = new float[]{0.5f, 0.1f, 0.5f};
	/// <summary>
	/// Share of a worn unit's cost given back on disband, indexed by category id and scaled by
	/// strength in GetDisbandRefund.
	/// </summary>
	public static float[] disbandRefund = new float[]{0.2f,0.2f,0.2f};
	
	public static void Init()
	{
		LockedModels.LockSkirmishModels();
	}

	public static int GetUnitTypeCost(UnitType unitType)
	{
		return GetUnitTypeCost(unitType, null, null, false);
	}

	public static int GetUnitTypeCost(UnitType unitType, Faction faction)
	{
		return GetUnitTypeCost(unitType, faction, null, false);
	}

	public static int GetUnitTypeCost(UnitType unitType, Faction faction, UnitType fromType, bool fullRefund)
	{			
		// Only the first entry of costs is used as the price. For example, a base of 300 for a
		// category 1 type with block_construction becomes 300*90/100 = 270.
		int cost = unitType.stats.costs[0];

		if(faction != null && unitType.category.id == 1 && (GameSpecialisations.HasFactionSpecialisationEffect(faction, GameSpecialisations.effects.block_construction)))
			cost = cost*90 / 100;
		
		if(fromType != null)
		{
			// Price difference: subtracts the old type's raw listed cost, without the 90%
			// adjustment, so the result can be negative when the new type is cheaper.
			if(fullRefund)
			{
				return cost - fromType.stats.costs[0];
			}
			else if(fromType.id != unitType.id)
			{
				// With the 270 example, a same-series switch costs 270*0.1 = 27, and any other
				// switch costs 270*0.8 = 216; the float product is truncated.
				if(IsUnitTypeSeries(unitType, fromType.series))
					return (int)((float)cost * GameProduction.seriesDiscount[unitType.category.id]);
				else
					return (int)((float)cost * GameProduction.upgradeDiscount[unitType.category.id]);
			}
			else
				return 0;
			
		} else {
			return cost;
		}
	}

	public static int GetUpgradeCost(Unit unit, UnitType unitType, GameState gameState)
	{
		// Fresh purchases pay only the price difference; the repair term charges for restoring the
		// missing strength up to 100.
		int upgradeCost = GetUnitTypeCost(unitType, unit.faction, unit.State(gameState).unitType, unit.IsFreshPurchase(gameState));		
		return upgradeCost + GameRepair.GetRepairCost(unit, 100 - unit.State(gameState).strength, false, gameState);
	}

	public static int GetUpgradeCost(Unit unit, UnitType unitType, UnitType transportType, GameState gameState)
	{
		int upgradeCost = GameProduction.GetUnitTypeCost(unitType, unit.faction, unit.State(gameState).unitType, unit.IsFreshPurchase(gameState));
		
		int transportCost = 0;
		// Dropping organic transport refunds its raw cost only on a fresh purchase; otherwise
		// removing it adds nothing.
		if(transportType != null)
		{			
			transportCost = GameProduction.GetUnitTypeCost(transportType, unit.faction, unit.State(gameState).transportOrganic, unit.IsFreshPurchase(gameState));					
		}	else if(unit.State(gameState).transportOrganic != null && unit.IsFreshPurchase(gameState)) {
			transportCost = -unit.State(gameState).transportOrganic.stats.costs[0];
		}
		return upgradeCost + transportCost + GameRepair.GetRepairCost(unit, 100 - unit.State(gameState).strength, false, gameState); ;
	}
	
	public static bool IsUnitAvailable(Faction faction, UnitType unitType, GameState gameState)
	{	
		return IsUnitAvailable(faction, unitType, App.game.scenario.State(gameState).date, null);
	}
	
	public static bool IsUnitAvailable(Faction faction, UnitType unitType, Date currentDate)
	{
		return IsUnitAvailable(faction, unitType, currentDate, null);
	}
	
	public static bool IsUnitAvailable(Faction faction, UnitType unitType, Date fromDate, Date untilDate)
	{
		//doesn't check if scenario extended data is nessessary
		if(!IsUnitTypePurchasable(unitType))
			return false;
		
		if(unitType.specialisation != null && !GameSpecialisations.HasFactionSpecialisationType(faction, unitType.specialisation))
			return false;
		
		// A type is unavailable on or after its expire date.
		if(unitType.stats.expire != null && fromDate.ToInt() >= unitType.stats.expire.ToInt())
			return false;
		
		// On skirmish maps the player alliance and AI alliances are filtered by separate flags.
		if(App.game.scenario.skirmishMap != null)
		{		
			if(faction.alliance == App.game.scenario.playerAlliance)
			{
				if(!unitType.availableRmPlayer)
					return false;
			} else {
				if(!unitType.availableRmAI)
					return false;	
			}
		}
		
		bool available = false;
		for(int i = 0; i < unitType.factionTypes.Count; i++)
		{
			if(unitType.factionTypes[i].id == faction.factionType.id)
			{
				available = true;
				break;
			}
		}						
		
		if(!available)
			return false;

		// Types without a date are available once all earlier checks pass, and the specialisation
		// date shifts below are skipped.
		if(unitType.stats.date == null)		
			return true;

		Date unitDate = unitType.stats.date.Copy();

		// These cases either move the date earlier by a fixed offset or replace it outright; names
		// not listed keep their own date.
		if(GameSpecialisations.HasFactionSpecialisationEffect(faction, GameSpecialisations.effects.super_sensha))
		{
			switch(unitType.name)
			{
				case "type100_o-i":
					unitDate = unitDate - new Date(0, 6, 0);
					break;
				case "type1_chi-he":
					unitDate = unitDate - new Date(0, 4, 0);
					break;
				case "type3_chi-nu":
					unitDate = unitDate - new Date(0, 3, 0);
					break;
				case "type3_chi-nu_kai":
					unitDate = unitDate - new Date(0, 3, 0);
					break;
				case "type4_chi-to":
					unitDate = unitDate - new Date(0, 6, 0);
					break;
				case "type5_chi-ri":
					unitDate = unitDate - new Date(0, 6, 0);
					break;
				case "type2_ho-ri":
					unitDate = unitDate - new Date(0, 6, 0);
					break;
				case "m15_42":
					unitDate = new Date(14, 6, 1942);
					break;
				case "p26_40":
					unitDate = new Date(2, 11, 1942);
					break;
				case "m16_43":
					unitDate = new Date(12, 2, 1943);
					break;
				case "p43_bis":
					unitDate = new Date(2, 4, 1943);
					break;	
			}
		}

		if(GameSpecialisations.HasFactionSpecialisationEffect(faction, GameSpecialisations.effects.advanced_aeronautics))
		{
			switch(unitType.name)
			{
				case "kikka":
					unitDate = unitDate - new Date(0, 6, 0);
					break;
				case "Ki-201_Karyu":
					unitDate = unitDate - new Date(0, 6, 0);
					break;
				case "p80_shootingStar":
					unitDate = unitDate - new Date(0, 6, 0);
					break;
				case "f8f_bearcat":
					unitDate = unitDate - new Date(0, 6, 0);
					break;
			}
		}

		if(GameSpecialisations.HasFactionSpecialisationEffect(faction, GameSpecialisations.effects.flugzeugtrager))
		{
			switch(unitType.name)
			{
				case "cv_graf_zeppelin":
					unitDate = new Date(1, 1, 1940);
					break;
				case "ju87_c_t":
					unitDate = new Date(1, 1, 1940);
					break;
				case "ju87_c_b":
					unitDate = new Date(1, 1, 1940);
					break;
				case "bf109_t":
					unitDate = new Date(1, 1, 1940);
					break;
			}
		}


		// With an end date the check asks whether the type becomes available strictly after
		// fromDate and no later than untilDate, not whether it is available at all.
		if(untilDate != null)
		{			
			return unitDate > fromDate && unitDate <= untilDate;
		}	
				
		if(fromDate < unitDate)
			return false;
		
		return true;
	}
	
	public static bool CanAffordUnit(Faction faction, UnitType unitType, UnitType transportType, GameState gameState)
	{
		int totalCost = GameProduction.GetUnitTypeCost(unitType, faction);
		if(transportType != null)
			totalCost += GameProduction.GetUnitTypeCost(transportType, faction);
		
		// Uses the full purchase price with no upgrade pricing; a total equal to resources still
		// counts as affordable.
		if(totalCost > faction.State(gameState).resources)
			return false;
			
		return true;
	}
		
	public static int GetUnitCost(Unit unit, GameState gameState)
	{		
		// Current type plus organic transport at the faction's full price, with no strength or
		// discount scaling.
		int unitCost = GameProduction.GetUnitTypeCost(unit.State(gameState).unitType, unit.faction);
		if(unit.State(gameState).transportOrganic != null)
			unitCost += GameProduction.GetUnitTypeCost(unit.State(gameState).transportOrganic, unit.faction);
		
		return unitCost;
	}
	
	public static bool IsUnitTypeSeries(UnitType unitType, string series)
	{
		// An empty series never matches, so seriesless types never receive the series discount.
		if(series != GeneralUI.emptyString && unitType.series == series)
			return true;
		return false;
	}
	
	public static bool CanUnitUpgrade(Unit unit, GameState gameState)
	{		
		if(unit.State(gameState).steps == 0 || unit.State(gameState).ap == 0)
			return false;

		// A deployed category 0 unit cannot upgrade on a hex controlled by a non-allied alliance.
		if(unit.IsDeployed(gameState) && unit.State(gameState).unitType.category.id == 0 && !unit.State(gameState).hex.State(gameState).faction.alliance.IsAlliedToAlliance(unit.faction.alliance))
			return false;

		if(unit.State(gameState).supply == 0)
			return false;
		
		if(unit.State(gameState).unitType.noUpgrade || unit.core == -1)
			return false;

		// During deployment the port, category 2 and adjacency checks below are skipped.
		if(App.game.scenario.State(gameState).deployPhase)
			return true;

		
		if(unit.State(gameState).unitType.category.id == 1 && unit.IsDeployed(gameState) && !unit.State(gameState).hex.GetTerrainTypeStats(gameState).port)
			return false;
		
		if(unit.State(gameState).unitType.category.id == 2 && unit.IsDeployed(gameState))
			return false;


		if(unit.IsDeployed(gameState))
		{
			foreach(Hex neighbour in unit.State(gameState).hex.GetNeighboursArray())
			{
				// Only the neighbour's unit in the same field as this unit is checked; an adjacent
				// hostile unit that this alliance can see blocks the upgrade.
				Unit otherUnit = neighbour.State(gameState).units[unit.State(gameState).unitType.field];
				
				if(otherUnit != null && otherUnit.IsHostileToAlliance(unit.faction.alliance) && GameLOS.IsUnitVisible(otherUnit, unit.faction.alliance, gameState))
					return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Returns 0 in exactly the cases where CanUnitUpgrade returns true; otherwise -1 means never
	/// upgradable, 1 no steps or action points, 6 no supply, 4 on a non-allied hex, 2 category 1
	/// outside a port, 3 category 2 deployed, and 5 a visible hostile neighbour.
	/// </summary>
	public static sbyte CanUnitUpgradePotential(Unit unit, GameState gameState)
	{
		if(unit.State(gameState).unitType.noUpgrade || unit.core == -1)
			return -1;

		if(unit.State(gameState).steps == 0 || unit.State(gameState).ap == 0)
			return 1;

		if(unit.State(gameState).supply == 0)
			return 6;

		if(unit.IsDeployed(gameState) && unit.State(gameState).unitType.category.id == 0 && !unit.State(gameState).hex.State(gameState).faction.alliance.IsAlliedToAlliance(unit.faction.alliance))
			return 4;

		if(App.game.scenario.State(gameState).deployPhase)
			return 0;

		if(unit.State(gameState).unitType.category.id == 1 && unit.IsDeployed(gameState) && !unit.State(gameState).hex.GetTerrainTypeStats(gameState).port)
			return 2;
		
		if(unit.State(gameState).unitType.category.id == 2 && unit.IsDeployed(gameState))
			return 3;


		if(unit.IsDeployed(gameState))
		{
			foreach(Hex neighbour in unit.State(gameState).hex.GetNeighboursArray())
			{
				Unit otherUnit = neighbour.State(gameState).units[unit.State(gameState).unitType.field];
				
				if(otherUnit != null && otherUnit.IsHostileToAlliance(unit.faction.alliance) && GameLOS.IsUnitVisible(otherUnit, unit.faction.alliance, gameState))
					return 5;
			}
		}

		return 0;
	}

	public static bool CanUnitDisband(Unit unit, GameState gameState)
	{
		return CanUnitDisbandPotential(unit, gameState) == 0;
	}

	/// <summary>
	/// Undeployed units always return 0. Deployed units return 3 for no steps, or for no action
	/// points when the type has any; 1 for category 1 outside a port or on a hostile hex; 2 for
	/// category 2.
	/// </summary>
	public static int CanUnitDisbandPotential(Unit unit, GameState gameState)
	{
		if(unit.IsDeployed(gameState))
		{
			if(unit.State(gameState).steps == 0 || (unit.State(gameState).ap == 0 && unit.State(gameState).unitType.stats.ap != 0))
				return 3;

			else if(unit.State(gameState).unitType.category.id == 1 && (!unit.State(gameState).hex.GetTerrainType().GetCurrentStats(gameState).port || unit.State(gameState).hex.State(gameState).faction.alliance.IsHostileToAlliance(unit.faction.alliance)))			
				return 1;

			else if(unit.State(gameState).unitType.category.id == 2)
				return 2;
		}
		
		return 0;
	}

	public static int GetDisbandRefund(Unit unit, GameState gameState)
	{
		int unitValue = 0;
		// New purchases get their full price back, based on the original type rather than the
		// current one.
		if(unit.State(gameState).newPurchase)
		{
			unitValue = unit.State(gameState).originalType.stats.costs[0];
			if(unit.State(gameState).transportOrganic != null)
				unitValue += unit.State(gameState).transportOrganic.stats.costs[0];
		} else {
			// The integer part runs first: cost 300 at strength 70 gives 300*70/100 = 210, then
			// 210*0.2 = 42 after truncation.
			unitValue = (int)(unit.State(gameState).originalType.stats.costs[0] * unit.State(gameState).strength / 100 * GameProduction.disbandRefund[unit.State(gameState).originalType.category.id]);
			if(unit.State(gameState).transportOrganic != null)
				unitValue += (int)(unit.State(gameState).transportOrganic.stats.costs[0] * unit.State(gameState).strength / 100 * GameProduction.disbandRefund[unit.State(gameState).transportOrganic.category.id]);
		}
		return unitValue;
	}
	
	public static bool CanUnitUpgradeInSeries(Unit unit)
	{
		// Reads the live state and the scenario's current date rather than a supplied GameState.
		// It looks for a type of the same class and series with a later date, or any dated type if
		// the original has no date, that is available now.
		if(unit.state.originalType.series != GeneralUI.emptyString)
		{
			for(int i = 0; i < App.unitTypes.Count; i++)
			{
				if(App.unitTypes[i].uClass.id == unit.state.originalType.uClass.id && App.unitTypes[i].series == unit.state.originalType.series)
				{
					if(App.unitTypes[i].stats.date != null && (unit.state.originalType.stats.date == null || App.unitTypes[i].stats.date > unit.state.originalType.stats.date))
					{
						if(IsUnitAvailable(unit.faction, App.unitTypes[i], App.game.scenario.state.date))
							return true;
					}
				}
			}
		}
		return false;
	}
	
	public static bool IsUnitTypePurchasable(UnitType unitType)
	{
		if(unitType.noPurchase)
			return false;
		
		// Types marked for skirmish purchase can only be bought on skirmish maps, and those marked
		// for multiplayer purchase cannot be bought in single player.
		if(unitType.rmPurchase && App.game.scenario.skirmishMap == null)
			return false;
		
		if(unitType.mpPurchase && App.game.gameType == App.gameTypes.SP)
			return false;
		
		if(App.game.campaign != null && App.game.campaign.disabledUnitTypes != null)
		{
			for(int i = 0; i < App.game.campaign.disabledUnitTypes.Count; i++)
			{
				// Disabled campaign types are matched by reference.
				if(App.game.campaign.disabledUnitTypes[i] == unitType)
					return false;
			}
		}
		return true;
	}	
}
