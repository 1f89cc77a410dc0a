/*
 * Loads every game definition set at startup by calling the JSON readers (ReadData, EffectReader)
 * and the CSV readers (ReadDataCSV) one after another in a fixed order.
 */
using UnityEngine;
using LitJson;

// Contains all game definitions, loaded from json data

public class Definitions
{
	public Definitions()
	{
	}

	public static void Load()
	{
		ReadData.ReadVariables();
		ReadData.ReadLanguages();

		EffectReader.ReadEffects();
		EffectReader.ReadEffectSequences();

		ReadData.ReadThemes();
		ReadData.ReadAlliances();
		ReadData.ReadFactionTypes();

		// Specialisations
		ReadDataCSV.ReadSpecialisations();

		ReadData.ReadConstructions();

		ReadData.ReadDecorations();

		// Unit Stats
		ReadData.ReadCategories();
		// Chassis.Init sizes its cost tables from App.climates and App.terrainTypes, so those
		// lists must be filled before any chassis is initialised.
		ReadData.ReadClimates();
		ReadDataCSV.ReadTerrain();
		ReadDataCSV.ReadWeather();
		ReadDataCSV.ReadChassis();
		ReadData.ReadClasses();		
		ReadData.ReadCombatTypes();
		ReadData.ReadDefenseTypes();
		ReadData.ReadWeapons();
		ReadDataCSV.ReadUnits();
		ReadData.ReadCommanders();
		ReadData.ReadSkins();
	}
}
