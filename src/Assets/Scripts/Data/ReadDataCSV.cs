/*
 * Loads the game's semicolon-separated data tables for units, specialisations, weather, chassis
 * and terrain into the global collections on App. Each reader follows the same pattern. The first
 * line holds the column headers, and every later line not starting with "//" becomes one record
 * whose cells are matched to headers by position. Cells that are empty or hold "/" leave that
 * field at its default. Names that point to other records are gathered during the pass and
 * resolved afterwards, so a row may name one defined further down. Chassis and terrain are read
 * for the default climate first, then once more per climate from a climate-specific file that
 * overrides copies of the default values. The lookups used here (factions, categories, classes,
 * effects, terrain, chassis, specialisations) only find entries already loaded, so those tables
 * are expected to be filled before the readers that name them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ReadDataCSV
{
	/// <summary>
	/// Column separator shared by every table; only its first character is passed to Split.
	/// </summary>
	public static string separator = ";";
	/// <summary>
	/// Separator for several values packed into one cell, such as a faction list, "name,offset"
	/// effect pairs or "count,range,damage" torpedo data.
	/// </summary>
	public static string splitter = ",";

	public ReadDataCSV(){}

	/// <summary>
	/// Builds one UnitType per data row and registers it in App.unitTypes. It then resolves the
	/// transport, switch, spawn, carrier and construction references by name, and finally fills
	/// each type's canTargetCombatType table from its weapons. It hands the whole job to
	/// ReadData.ReadUnits when no csv is available.
	/// </summary>
	public static void ReadUnits(){
		if(!File.Exists(App.TryModPath("Data/units.csv"))){
			ReadData.ReadUnits();
			return;
        }

		// With a mod active, a units.txt in the mod folder wins over a csv when the mod itself has
		// no units.csv, even though the check above found a csv through TryModPath.
		if(App.mod != null && !File.Exists(App.mod.folder + "Data/units.csv") && File.Exists(App.mod.folder + "Data/units.txt")){
			ReadData.ReadUnits();
			return;
        }

		StreamReader reader = new StreamReader(App.TryModPath("Data/units.csv"));

		// These maps hold the raw names keyed by the unit that named them. They are resolved only
		// after the loop, once every unit type exists and can be found by name.
		Dictionary<UnitType,string> spawns = new Dictionary<UnitType, string>();
		Dictionary<UnitType,List<string>> switchTypes = new Dictionary<UnitType,List<string>>();
		Dictionary<UnitType,List<string>> transport = new Dictionary<UnitType,List<string>>();
		Dictionary<UnitType,List<string>> carrier = new Dictionary<UnitType,List<string>>();
		Dictionary<UnitType,List<string>> carrierType = new Dictionary<UnitType,List<string>>();
		Dictionary<UnitType,List<string>> construction = new Dictionary<UnitType,List<string>>();

		List<int> unitOrder = new List<int>();

		string line = reader.ReadLine();

		// headers[i] decides how cell i of every row is parsed. A row with more cells than the
		// header line throws IndexOutOfRangeException, which the handler below catches, ending the
		// read.
		string[] headers = line.Split(ReadDataCSV.separator[0]);

		for(int i = 0; i < headers.Length; i++){
			headers[i] = headers[i].Trim();
        }

		// Declared outside the try so the catch handler can report which unit row was being parsed
		// when a cell failed.
		UnitType unitType = null;


		// The single try around the whole loop means the first bad cell logs an error and skips
		// every remaining row. The resolution passes after the handler still run on the types
		// loaded so far.
		try {
			while(!reader.EndOfStream){
				line = reader.ReadLine();

				// Only lines whose very first characters are "//" are comments; a leading space
				// makes the line a data row.
				if(line.StartsWith("//")){
					continue;
                }

				// Defaults for each fresh row: mp 0, ap 1, steps 0, strength 100, range 0, and
				// combat type id 0 for attack and defence. Any matching column later in the row
				// overwrites them.
				unitType = new UnitType();
				unitType.stats.mp = 0;
				unitType.stats.ap = 1;
				unitType.stats.steps = 0;
				unitType.stats.strength = 100;
				unitType.stats.range = 0;
				
				unitType.stats.attackType = GameWeapons.GetCombatTypeById(0);
				unitType.stats.defenseType = GameWeapons.GetCombatTypeById(0);

				// Taken before the type is added, so it equals the index the type will get in
				// App.unitTypes. With 12 types loaded, the next row gets sortingIndex 12 and lands
				// at index 12.
				unitType.sortingIndex = App.unitTypes.Count;

				string[] lineData = line.Split(ReadDataCSV.separator[0]);

				for(int i = 0; i < lineData.Length; i++){
					// A blank or "/" cell keeps the default. A cell holding only spaces is not
					// blank and is parsed.
					if(lineData[i] == string.Empty || lineData[i] == "/"){
						continue;
					}

					if(headers[i] == "name"){
						unitType.name = lineData[i].Trim().ToLower();
					}else if(headers[i] == "id"){
						// Registration happens at the id cell, not at the end of the row. Columns
						// after id keep filling the same object already stored in the list. A row
						// without an id is never registered, though its cross-references are still
						// gathered.
						unitType.id = int.Parse(lineData[i]);
						App.unitTypes.Add(unitType);
					}else if(headers[i] == "order"){
						unitOrder.Add(int.Parse(lineData[i]));
					}else if(headers[i] == "factions"){
						string[] factions = lineData[i].Split(ReadDataCSV.splitter[0]);

						foreach(string s in factions){
							// "all" replaces the list with a copy of every faction type, so names
							// listed before it are dropped and names after it are appended again.
							// Unknown names are skipped without a message.
							if(s.Trim() == "all"){
								unitType.factionTypes = new List<FactionType>( App.factionTypes );
							}else{
								FactionType ft = App.GetFactionTypeByName(s.Trim());
								if(ft != null){
									unitType.factionTypes.Add(ft);
								}
							}
						}
					}else if(headers[i] == "category"){
						// Setting the category also sets field. The supply and fuel columns read
						// category, so the category column must come before them or they throw.
						unitType.category = App.GetUnitCategoryByName(lineData[i].Trim());
						unitType.field = unitType.category.field;

						// Every unit whose category id is not 2 gets a default mines defence of 10
						// and a mines weapon dealing 10-10, before any explicit att or def columns
						// are added.
						if(unitType.category.id != 2){
							Defense d = new Defense();
							d.defenseType = GameWeapons.GetDefenseTypeByName("mines_defense");
							d.val = 10;
							unitType.stats.defenses.Add(d);

							Weapon w = new Weapon();
							w.weaponType = GameWeapons.GetWeaponTypeByName("mines_attack");
							w.damage[0] = 10;
							w.damage[1] = 10;
							unitType.stats.weapons.Add(w);
						}
					}else if(headers[i] == "class"){
						// Copies the class's default flags onto the unit. Several of them
						// (noSupply, fixedFacing, broadside, AAFire, lightFreight and others) can
						// also be set or cleared by traits, so whichever of the class and traits
						// columns comes later in the header wins.
						unitType.uClass = App.GetClassByName(lineData[i].Trim());
						unitType.noSupply = unitType.uClass.noSupply;
						unitType.noCapture = unitType.uClass.noCapture;
						unitType.noEntrench = unitType.uClass.noEntrench;
						unitType.noRepair = unitType.uClass.noRepair;
						unitType.staticFire = unitType.uClass.staticFire;
						unitType.defensiveFire = unitType.uClass.defensiveFire;
						unitType.armoured = unitType.uClass.armoured;
						unitType.armourPiercing = unitType.uClass.armourPiercing;
						unitType.noUpgrade = unitType.uClass.noUpgrade;
						unitType.sonar = unitType.uClass.sonar;
						unitType.fixedFacing = unitType.uClass.fixedFacing;
						unitType.broadside = unitType.uClass.broadside;
						unitType.AAFire = unitType.uClass.AAFire;
						unitType.hardToHit = unitType.uClass.hardToHit;
						unitType.mines = unitType.uClass.mines;
						unitType.quickRetreat = unitType.uClass.quickRetreat;
						unitType.lightFreight = unitType.uClass.lightFreight;
						unitType.slowRepair = unitType.uClass.slowRepair;
					}else if(headers[i] == "models"){
						// Each entry is "model" or "model x y". For example "tank_a 0.5 -0.2" adds
						// model tank_a with offset (0.5, -0.2), while "tank_b" or any entry not
						// split into exactly three parts gets offset zero. An empty or
						// one-character entry stops the loop, dropping any entries after it.
						string[] models = lineData[i].Split(ReadDataCSV.splitter[0]);

						foreach(string s in models){
							if(s == string.Empty || s.Length == 1){
								break;
							}
							string[] parts = s.Trim().Split(" "[0]);
							unitType.model.Add(parts[0].Trim());

							Vector2 pos = Vector2.zero;
							if(parts.Length == 3){
								pos = new Vector2( float.Parse( parts[1].Trim() ), float.Parse( parts[2].Trim() ) );
                            }

							unitType.positionOffset.Add( pos );
                        }
					}else if(headers[i] == "counter"){
						unitType.counter = lineData[i].Trim();
					}else if(headers[i] == "miniature"){
						unitType.miniature = lineData[i].Trim();
					}else if(headers[i] == "idleEffect"){
						// Effect cells are "name" or "name,offset"; the optional second value is
						// an integer offset for that effect.
						string[] data = lineData[i].Split(ReadDataCSV.splitter[0]);
						unitType.idleEffect = EffectManager.GetEffectSequenceByName(data[0].Trim().ToLower());
						if(data.Length > 1){
							unitType.idleEffectOffset = int.Parse(data[1]);
						}
					}else if(headers[i] == "moveEffect"){
						unitType.moveEffect = EffectManager.GetEffectSequenceByName(lineData[i].Trim().ToLower());
					}else if(headers[i] == "rotationEffect"){
						unitType.rotationEffect = EffectManager.GetEffectSequenceByName(lineData[i].Trim().ToLower());
					}else if(headers[i] == "weaponEffect"){
						string[] data = lineData[i].Split(ReadDataCSV.splitter[0]);
						unitType.weaponEffect = EffectManager.GetEffectSequenceByName(data[0].Trim().ToLower());
						if(data.Length > 1){
							unitType.weaponEffectOffset = int.Parse(data[1]);
						}
					}else if(headers[i] == "antiSubEffect"){
						string[] data = lineData[i].Split(ReadDataCSV.splitter[0]);
						unitType.antiSubEffect = EffectManager.GetEffectSequenceByName(data[0].Trim().ToLower());
						if(data.Length > 1){
							unitType.antiSubEffectOffset = int.Parse(data[1]);
						}
					}else if(headers[i] == "antiAirEffect"){
						string[] data = lineData[i].Split(ReadDataCSV.splitter[0]);
						unitType.antiAirEffect = EffectManager.GetEffectSequenceByName(data[0].Trim().ToLower());
						if(data.Length > 1){
							unitType.antiAirEffectOffset = int.Parse(data[1]);
						}
					}else if(headers[i] == "deathEffect"){
						unitType.deathEffect = EffectManager.GetEffectSequenceByName(lineData[i].Trim().ToLower());
					}else if(headers[i] == "chassis"){
						unitType.chassis = App.GetChassisByName( lineData[i].Trim() );
					}else if(headers[i] == "available"){
						// Three "/"-separated parts are passed in order to the Date constructor,
						// the first as a float. Fewer than three parts throws and ends the read.
						string[] parts = lineData[i].Split("/"[0]);
						unitType.stats.date = new Date( float.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
					}else if(headers[i] == "expire"){
						string[] parts = lineData[i].Split("/"[0]);
						unitType.stats.expire = new Date( float.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
					}else if(headers[i] == "series"){
						unitType.series = lineData[i].Trim();
					}else if(headers[i] == "cost"){
						unitType.stats.costs[0] = int.Parse(lineData[i]);
					}else if(headers[i] == "supply"){
						// The supply value is stored in the slot for the unit's own category id
						// only, so category must already be set on this row.
						unitType.stats.supply[ unitType.category.id ] = int.Parse(lineData[i]);
					}else if(headers[i] == "production"){
						if(lineData[i] != string.Empty){
							// Cell format is "value,category name": the number comes first, the
							// category name second.
							string[] parts = lineData[i].Split(ReadDataCSV.splitter[0]);
							unitType.stats.productionCategory = App.GetUnitCategoryByName(parts[1].Trim());
							unitType.stats.productionValue = int.Parse(parts[0]);
						}
					}else if(headers[i] == "mp"){
						unitType.stats.mp = int.Parse(lineData[i]);
					}else if(headers[i] == "ap"){
						unitType.stats.ap = int.Parse(lineData[i]);
					}else if(headers[i] == "steps"){
						unitType.stats.steps = int.Parse(lineData[i]);
					}else if(headers[i] == "fuel"){
						unitType.stats.fuel = int.Parse(lineData[i]);
						// An air-category unit with fuel 0 is treated as having unlimited fuel;
						// for other categories 0 stays a plain zero.
						if(unitType.stats.fuel == 0 && unitType.category.IsCategory(App.categories.air)){
							unitType.limitlessFuel = true;
						}
					}else if(headers[i] == "strength"){
						unitType.stats.strength = int.Parse(lineData[i]);
					}else if(headers[i] == "range"){
						unitType.stats.range = int.Parse(lineData[i]);
					}else if(headers[i] == "LOS"){
						unitType.stats.LOS = int.Parse(lineData[i]);
					}else if(headers[i] == "radar"){
						unitType.stats.radar = int.Parse(lineData[i]);
					}else if(headers[i] == "shock"){
						unitType.stats.shock = int.Parse(lineData[i]);
					}else if(headers[i] == "assault"){
						unitType.stats.assault = int.Parse(lineData[i]);
					}else if(headers[i] == "bombardment"){
						unitType.stats.bombardment = int.Parse(lineData[i]);
					}else if(headers[i] == "blast"){
						unitType.stats.blast = int.Parse(lineData[i]);
					}else if(headers[i] == "cargo"){
						if(lineData[i] != string.Empty){
							unitType.cargoLimit = int.Parse(lineData[i]);
						}
					}else if(headers[i] == "carrier"){
						// Entries naming a unit class go to carrierType, all others are taken as
						// unit type names and go to carrier. Entries of one character or fewer are
						// ignored. Because Add is used, this column may appear only once per row.
						carrierType.Add(unitType, new List<string>());
						carrier.Add(unitType,new List<string>());

						string[] carrierTypes = lineData[i].Split(ReadDataCSV.splitter[0]);

						foreach(string s in carrierTypes){
							if(s.Length > 1){

								UnitClass uc = App.GetClassByName(s.Trim().ToLower());

								if(uc != null){
									carrierType[unitType].Add(s.Trim().ToLower());
                                }else{
									carrier[unitType].Add(s.Trim().ToLower());
                                }
							}
						}
					}else if(headers[i] == "construction"){
						
						// Each entry is "unitName resources strength turns [specialisation]", kept
						// as text and parsed after all units exist.
						construction.Add(unitType,new List<string>());
						
						string[] split = lineData[i].Split(ReadDataCSV.splitter[0]);
						foreach(string s in split){
							if(s.Length > 1){
								construction[unitType].Add(s.Trim().ToLower());
							}
						}
					}else if(headers[i] == "transport"){
						string[] split = lineData[i].Split(ReadDataCSV.splitter[0]);
						foreach(string s in split){
							if(s.Length > 1){

								if(!transport.ContainsKey(unitType)){
									transport.Add(unitType, new List<string>());
								}

								transport[unitType].Add(s.Trim().ToLower());
							}
						}
					}else if(headers[i] == "spawn"){
						// Only one spawn name per unit, stored as lowercase text and resolved
						// after the loop.
						spawns.Add(unitType, lineData[i].Trim().ToLower());
					}else if(headers[i] == "switch"){
						// Entries are "type" or "type: unitName icon cooldown", with icon and
						// cooldown optional. They are kept as text until every unit type is
						// loaded.
						string[] split = lineData[i].Split(ReadDataCSV.splitter[0]);
						foreach(string s in split){
							if(s.Length > 1){

								if(!switchTypes.ContainsKey(unitType)){
									switchTypes.Add(unitType, new List<string>());
								}

								switchTypes[unitType].Add(s.Trim().ToLower());
							}
						}
					}else if(headers[i] == "torpedo"){
						// Cell "count,range,damage", e.g. "2,3,40". Count is a signed byte (up to
						// 127) and range and damage are bytes (up to 255); larger values throw
						// OverflowException.
						string[] parts = lineData[i].Split(ReadDataCSV.splitter[0]);
						unitType.torpedos = sbyte.Parse(parts[0]);
						unitType.torpedoRange = byte.Parse(parts[1]);
						unitType.torpedoDamage = byte.Parse(parts[2]);
					}else if(headers[i] == "attack type"){
						unitType.stats.attackType = GameWeapons.GetCombatTypeByName(lineData[i].Trim().ToLower());
					}else if(headers[i] == "defense type"){
						unitType.stats.defenseType = GameWeapons.GetCombatTypeByName(lineData[i].Trim().ToLower());

						if(unitType.stats.defenseType == null){
							Debug.Log(unitType.name);
						
						}
					}else if(headers[i].Substring(headers[i].Length-3) == "att"){
						// Damage is "min-max" or a single number. "4-8" gives damage 4 and 8,
						// while "6" gives 6 for both.
						string[] parts = lineData[i].Split("-"[0]);

						Weapon weapon = new Weapon();

						if(headers[i] == "inf att"){
							weapon.weaponType = GameWeapons.GetWeaponTypeByName("infantry_attack");
						}
						if(headers[i] == "veh att"){
							weapon.weaponType = GameWeapons.GetWeaponTypeByName("vehicle_attack");
						}
						if(headers[i] == "air sml att"){
							weapon.weaponType = GameWeapons.GetWeaponTypeByName("air_small_attack");
						}
						if(headers[i] == "air lrg att"){
							weapon.weaponType = GameWeapons.GetWeaponTypeByName("air_large_attack");
						}
						if(headers[i] == "nav sml att"){
							weapon.weaponType = GameWeapons.GetWeaponTypeByName("naval_small_attack");
						}
						if(headers[i] == "nav lrg att"){
							weapon.weaponType = GameWeapons.GetWeaponTypeByName("naval_large_attack");
						}
						if(headers[i] == "sub att"){
							weapon.weaponType = GameWeapons.GetWeaponTypeByName("submarine_attack");
						}
                            
						// An "att" header that matches none of the names above has no weapon type,
						// and the throw ends the whole read with the offending header in the log.
						if(weapon.weaponType == null){
							throw new Exception("No weapon type exists for *" + headers[i] + "*");
						}
                            
						weapon.damage[0] = byte.Parse( parts[0].Trim() );

						if(parts.Length == 2){
							weapon.damage[1] = byte.Parse( parts[1].Trim() );
						}else{
							weapon.damage[1] = weapon.damage[0];
						}
                            
						unitType.stats.weapons.Add(weapon);
					}else if(headers[i].Substring(headers[i].Length-3) == "def"){
						Defense defense = new Defense();

						if(headers[i] == "inf def"){
							defense.defenseType = GameWeapons.GetDefenseTypeByName("infantry_defense");
						}
						if(headers[i] == "veh def"){
							defense.defenseType = GameWeapons.GetDefenseTypeByName("vehicle_defense");
						}
						if(headers[i] == "land def"){
							defense.defenseType = GameWeapons.GetDefenseTypeByName("land_defense");
						}
						if(headers[i] == "bomb def"){
							defense.defenseType = GameWeapons.GetDefenseTypeByName("bombard_defense");
						}
						if(headers[i] == "air def"){
							defense.defenseType = GameWeapons.GetDefenseTypeByName("air_defense");
						}
						if(headers[i] == "nav def"){
							defense.defenseType = GameWeapons.GetDefenseTypeByName("naval_defense");
						}
						if(headers[i] == "torp def"){
							defense.defenseType = GameWeapons.GetDefenseTypeByName("submarine_defense");
						}
                                
						// Defence values are signed bytes, so the range is -128 to 127.
						defense.val = sbyte.Parse( lineData[i] );
                                
						unitType.stats.defenses.Add(defense);
					}else if(headers[i] == "traits"){
						// Each entry is compared to the known trait names and unknown entries are
						// ignored. Some traits imply others: rmPurchase also sets mpPurchase and
						// noPurchase, and mpPurchase also sets noPurchase.
						string[] traits = lineData[i].Split(ReadDataCSV.splitter[0]);
						foreach(string s in traits){
							if(s.Trim() == "noPurchase"){
								unitType.noPurchase = true;
								continue;
							}
							if(s.Trim() == "mpPurchase"){
								unitType.mpPurchase = true;
								unitType.noPurchase = true;
								continue;
							}
							if(s.Trim() == "rmPurchase"){
								unitType.rmPurchase = true;
								unitType.mpPurchase = true;
								unitType.noPurchase = true;
								continue;
							}
							if(s.Trim() == "noEditor"){
								unitType.noEditor = true;
								continue;
							}
							if(s.Trim() == "defaultTransportNaval"){
								// The App default is overwritten by every row carrying this trait,
								// so the last such row in the file is the one kept.
								App.defaultTransportNaval = unitType;
								unitType.transportNaval = true;
								continue;
							}
							if(s.Trim() == "transportNaval"){
								unitType.transportNaval = true;
								continue;
							}
							if(s.Trim() == "defaultTransportRail"){
								App.defaultTransportRail = unitType;
								continue;
							}
							if(s.Trim() == "transportAir"){
								unitType.transportAir = true;
								continue;
							}
							if(s.Trim() == "submerged"){
								unitType.submerged = true;
								continue;
							}
							if(s.Trim() == "submergable"){
								unitType.submergable = true;
								continue;
							}
							if(s.Trim() == "camouflaged"){
								unitType.camouflaged = true;
								continue;
							}
							if(s.Trim() == "airborne"){
								unitType.airborne = true;
								continue;
							}
							if(s.Trim() == "terrainDamage"){
								unitType.terrainDamage = true;
								continue;
							}
							if(s.Trim() == "explosives"){
								unitType.explosives = true;
								continue;
							}
							if(s.Trim() == "bridgeBuilder"){
								unitType.bridgeBuilder = true;
								continue;
							}
							if(s.Trim() == "weakFlanks"){
								unitType.weakFlanks = true;
								continue;
							}
							if(s.Trim() == "tunneling"){
								unitType.tunneling = true;
								continue;
							}
							if(s.Trim() == "concealable"){
								unitType.concealable = true;
								continue;
							}
							if(s.Trim() == "minelayer"){
								unitType.minelayer = true;
								continue;
							}
							if(s.Trim() == "minesweeper"){
								unitType.minesweeper = true;
								continue;
							}
							if(s.Trim() == "kamikaze"){
								unitType.kamikaze = true;
								continue;
							}
							if(s.Trim() == "singleShot"){
								unitType.singleShot = true;
								continue;
							}
							if(s.Trim() == "tunnel"){
								unitType.tunnel = true;
								continue;
							}
							if(s.Trim() == "noSupply"){
								unitType.noSupply = true;
								continue;
							}
							if(s.Trim() == "defensiveFire"){
								unitType.defensiveFire = true;
								continue;
							}
							if(s.Trim() == "torpedo"){
								unitType.torpedo = true;
								continue;
							}
							if(s.Trim() == "fixedFire"){
								unitType.fixedFire = true;
								continue;
							}
							if(s.Trim() == "fixedBase"){
								unitType.fixedBase = true;
								continue;
							}
							if(s.Trim() == "fixedFacing"){
								unitType.fixedFacing = true;
								continue;
							}
							if(s.Trim() == "entrenchSupport"){
								unitType.entrenchSupport = true;
								continue;
							}
							if(s.Trim() == "landingCraft"){
								unitType.landingCraft = true;
								continue;
							}
							if(s.Trim() == "highRiskReturn"){
								unitType.highRiskReturn = true;
								continue;
							}
							if(s.Trim() == "guerrilla"){
								unitType.guerrilla = true;
								continue;
							}
							if(s.Trim() == "quickRetreat"){
								unitType.quickRetreat = true;
								continue;
							}
							if(s.Trim() == "defensive"){
								unitType.defensive = true;
								continue;
							}
							if(s.Trim() == "noCapture"){
								unitType.noCapture = true;
								continue;
							}
							if(s.Trim() == "limitlessFuel"){
								unitType.limitlessFuel = true;
								continue;
							}
							// floatPlane and carrierPlane exclude each other whatever their order:
							// floatPlane clears carrierPlane, and carrierPlane is ignored once
							// seaPlane is set.
							if(s.Trim() == "floatPlane"){
								unitType.seaPlane = true;
								if(unitType.carrierPlane){
									unitType.carrierPlane = false;
								}
								continue;
							}
							if(s.Trim() == "carrierPlane"){
								if(!unitType.seaPlane){
									unitType.carrierPlane = true;
								}
								continue;
							}
							if(s.Trim() == "marines"){
								unitType.marines = true;
								continue;
							}
							if(s.Trim() == "firstStrike"){
								unitType.firstStrike = true;
								continue;
							}
							if(s.Trim() == "unreliable"){
								unitType.unreliable = true;
								continue;
							}
							if(s.Trim() == "autoEntrench"){
								unitType.autoEntrench = true;
								continue;
							}
							if(s.Trim() == "noRepair"){
								unitType.noRepair = true;
								continue;
							}
							if(s.Trim() == "banzai"){
								unitType.banzai = true;
								continue;
							}
							if(s.Trim() == "specOps"){
								unitType.specOps = true;
								continue;
							}
							if(s.Trim() == "healer"){
								unitType.healer = true;
								continue;
							}
							if(s.Trim() == "broadside"){
								unitType.broadside = true;
								continue;
							}
							// noBroadside, noAAFire and heavyFreight clear flags that the class
							// column may have turned on.
							if(s.Trim() == "noBroadside"){
								unitType.broadside = false;
								continue;
							}
							if(s.Trim() == "supplyResilient"){
								unitType.supplyResilient = true;
								continue;
							}
							if(s.Trim() == "noWreck"){
								unitType.noWreck = true;
								continue;
							}
							if(s.Trim() == "noUpgrade"){
								unitType.noUpgrade = true;
								continue;
							}
							if(s.Trim() == "sonar"){
								unitType.sonar = true;
								continue;
							}
							if(s.Trim() == "swimmer"){
								unitType.swimmer = true;
								continue;
							}
							if(s.Trim() == "noEntrench"){
								unitType.noEntrench = true;
								continue;
							}
							if(s.Trim() == "lightTreaded"){
								unitType.lightTreaded = true;
								continue;
							}
							if(s.Trim() == "armouredCargo"){
								unitType.armouredCargo = true;
								continue;
							}
							if(s.Trim() == "noAAFire"){
								unitType.AAFire = false;
								continue;
							}
							if(s.Trim() == "torpedoImmune"){
								unitType.torpedoImmune = true;
								continue;
							}
							if(s.Trim() == "hardToHit"){
								unitType.hardToHit = true;
								continue;
							}
							if(s.Trim() == "rearAttack"){
								unitType.rearAttack = true;
								continue;
							}
							if(s.Trim() == "dogfighter"){
								unitType.dogfighter = true;
								continue;
							}
							if(s.Trim() == "interceptor"){
								unitType.interceptor = true;
								continue;
							}
							if(s.Trim() == "groundAttack"){
								unitType.groundAttack = true;
								continue;
							}
							if(s.Trim() == "hangar"){
								unitType.hangar = true;
								continue;
							}
							if(s.Trim() == "staticFire"){
								unitType.staticFire = true;
								continue;
							}
							if(s.Trim() == "slowRepair"){
								unitType.slowRepair = true;
								continue;
							}
							if(s.Trim() == "rotateFormation"){
								unitType.rotateFormation = true;
								continue;
							}
							if(s.Trim() == "container"){
								unitType.container = true;
								continue;
							}
							if(s.Trim() == "constructionSite"){
								// Like the default transports, a single global slot; the last row
								// with this trait wins.
								App.constructionSite = unitType;
								continue;
							}
							if(s.Trim() == "hexRepairer"){
								unitType.hexRepairer = true;
								continue;
							}
							if(s.Trim() == "heavyTreaded"){
								unitType.heavyTreaded = true;
								continue;
							}
							if(s.Trim() == "quickEntrench"){
								unitType.quickEntrench = true;
								continue;
							}
							if(s.Trim() == "lightFreight"){
								unitType.lightFreight = true;
								continue;
							}
							if(s.Trim() == "heavyFreight"){
								unitType.lightFreight = false;
								continue;
							}
							if(s.Trim() == "transportRequired"){
								unitType.transportRequired = true;
								continue;
							}
							if(s.Trim() == "mineImmunity"){
								unitType.mineImmunity = true;
								continue;
							}
							if(s.Trim() == "precisionStrike"){
								unitType.precisionStrike = true;
								continue;
							}
							if(s.Trim() == "nightFighter"){
								unitType.nightFighter = true;
								continue;
							}
							if(s.Trim() == "homebound"){
								unitType.homebound = true;
								continue;
							}
							if(s.Trim() == "noZOC"){
								unitType.noZOC = true;
								continue;
							}
							if(s.Trim() == "motorised"){
								unitType.motorised = true;
								continue;
							}
						}
					}else if(headers[i] == "specialisation"){
						// Specialisations are looked up by name, so they must be read before units
						// for this to find them. A miss is only logged.
						unitType.specialisation = GameSpecialisations.GetSpecialisationTypeByName( lineData[i].Trim().ToLower());

						if(unitType.specialisation == null){
							Debug.Log("Specialisation '" + lineData[i].Trim() + "' not found");
						}
					}
				}
			}
		}catch(Exception e){
			// unitType is the last row started, so the log names the unit whose cell failed; the
			// name may be empty if the name column had not been reached yet.
			if(unitType != null){
				Debug.Log(unitType.name + " : " + e);
			}else{
				Debug.Log( e );
			}
		}

		Debug.Log("The game has " + App.unitTypes.Count + " unit types");

		// Transport names become unit type references in the order they were listed.
		foreach(KeyValuePair<UnitType,List<string>> kvp in transport){
			foreach(string s in kvp.Value){
				kvp.Key.transportTypes.Add( App.GetUnitTypeByName(s) );
			}
		}

		foreach(KeyValuePair<UnitType,List<string>> kvp in switchTypes){
			
			// The dictionary is created only once per unit and is keyed by switch type, so each
			// switch type can be added once. A repeat throws ArgumentException, which is outside
			// the try and reaches the caller.
			if(kvp.Key.switchTypes == null){
				kvp.Key.switchTypes = new Dictionary<AbilitySwitch.types, SwitchType>();
			}
			
			foreach(string s in kvp.Value){
				
				string[] ter = s.Split(":"[0]);
				
				// "type: unitName icon cooldown" links the switch to another unit type. The icon
				// loads Graphics/UI/Large/ability_weapon_<icon>.png, and the cooldown must fit in
				// a byte. An unknown unit name is logged and the switch is dropped.
				if(ter.Length == 2){
					string[] data = ter[1].Trim().Split(" "[0]);
					UnitType ut = App.GetUnitTypeByName( data[0].Trim() );

					if(ut != null){
						SwitchType switchType = new SwitchType();
						switchType.type = AbilitySwitch.GetSwitchTypeByName(ter[0]);
						switchType.unitType = ut;
						kvp.Key.switchTypes.Add(switchType.type, switchType);

						if(data.Length > 1){
							switchType.icon = Memory.LoadUITexture( "Graphics/UI/Large/ability_weapon_" + data[1].Trim() + ".png");
						}
						if(data.Length > 2){
							switchType.cooldown = byte.Parse(data[2]);
						}
					}else{
						Debug.Log("Error: switch type not found (" + ter[0] + ": " + ter[1].Trim() + " for " + kvp.Key.name + "/" );
					}
				}else{
					SwitchType switchType = new SwitchType();
					switchType.type = AbilitySwitch.GetSwitchTypeByName(ter[0]);
					kvp.Key.switchTypes.Add(switchType.type, switchType);

					// An instantrevert switch also registers a plain revert switch for the same
					// unit.
					if(ter[0] == "instantrevert"){
						switchType = new SwitchType();
						switchType.type = AbilitySwitch.GetSwitchTypeByName("revert");
						kvp.Key.switchTypes.Add(switchType.type, switchType);
					}
				}
				
			}
		}

		foreach(KeyValuePair<UnitType,string> kvp in spawns){
			kvp.Key.spawn = App.GetUnitTypeByName( kvp.Value );
		}

		// The array is sized to the full list, and only names that resolve to a class fill slots
		// from index 0. The list was already filtered to known classes when the row was read.
		foreach(KeyValuePair<UnitType,List<string>> kvp in carrierType){
			int index = 0;
			foreach(string s in kvp.Value){
				UnitClass uc = App.GetClassByName( s );

				if(uc != null){
					if(kvp.Key.carrierClasses == null){
						kvp.Key.carrierClasses = new UnitClass[ kvp.Value.Count ];
					}

					kvp.Key.carrierClasses[index] = uc;
					index ++;
				}
			}
		}

		// The array is sized to the number of names, but slots are filled only for names that
		// resolve, in order. With three names and one unknown, the array has length 3 and its last
		// slot stays null.
		foreach(KeyValuePair<UnitType,List<string>> kvp in carrier){
			int index = 0;
			foreach(string s in kvp.Value){
				UnitType ut = App.GetUnitTypeByName( s );

				if(ut != null){
					if(kvp.Key.carrierTypes == null){
						kvp.Key.carrierTypes = new UnitType[ kvp.Value.Count ];
					}

					kvp.Key.carrierTypes[index] = ut;
					index ++;
				}
			}
		}

		// Example entry "bunker 50 3 2" gives resources 50, strength 30 (the value times 10) and 2
		// turns. "bunker -1 3 2" takes resources from the target's costs[0] instead. Entries with
		// fewer than four parts throw outside the try.
		foreach(KeyValuePair<UnitType,List<string>> kvp in construction){
			
			kvp.Key.constructionSchemes = new UnitConstructScheme[ kvp.Value.Count ];
			
			int purchaseIndex = 0;
			
			foreach(string s in kvp.Value){
				
				kvp.Key.constructionSchemes[ purchaseIndex ] = new UnitConstructScheme();
				
				string[] split = s.Split(" "[0]);
				
				kvp.Key.constructionSchemes[ purchaseIndex ].constructType = App.GetUnitTypeByName( split[0].Trim() );
				
				if(int.Parse(split[1]) != -1){
					kvp.Key.constructionSchemes[ purchaseIndex ].resources = int.Parse(split[1]);
				}else{
					kvp.Key.constructionSchemes[ purchaseIndex ].resources = kvp.Key.constructionSchemes[ purchaseIndex ].constructType.stats.costs[0];
				}
				kvp.Key.constructionSchemes[ purchaseIndex ].strength = int.Parse(split[2]) * 10;
				kvp.Key.constructionSchemes[ purchaseIndex ].turns = int.Parse(split[3]);
				
				// The optional fifth part names a specialisation; an unknown name is logged and
				// the scheme stays without one.
				if(split.Length > 4){
					SpecialisationType specType = GameSpecialisations.GetSpecialisationTypeByName( split[4].Trim() );
					if(specType != null){
						kvp.Key.constructionSchemes[ purchaseIndex ].specialisation = GameSpecialisations.GetSpecialisationTypeByName( split[4].Trim() );
					}else{
						Debug.Log("WARNING: Specialisation '" + split[4].Trim() + "' does not exist for construction ability (" + kvp.Key.name + ")");
					}
				}
				
				purchaseIndex ++;
			}
		}

		// For each unit, canTargetCombatType[weapon category id, combat type id] is set for every
		// pair of a weapon's categories and targets. A target id of -1 marks all combat types for
		// that category and stops scanning the remaining targets. The first dimension is 3, so
		// category ids must be 0 to 2.
		foreach(UnitType ut in App.unitTypes){
			if(ut.stats.weapons == null){
				ut.stats.ap = 0;
			}

			ut.canTargetCombatType = new bool[3,GameWeapons.combatTypes.Count];
			
			for(int i = 0; i < ut.stats.weapons.Count; i++){
				
				Weapon wpn = ut.stats.weapons[i];
				
				// Weapons without a type contribute no targeting entries.
				if(wpn.weaponType == null){
					continue;
				}
				
				for(int j = 0; j < wpn.weaponType.categories.Count; j++){
					for(int k = 0; k < wpn.weaponType.targets.Count; k++){
						if(wpn.weaponType.targets[k].id != -1){
							ut.canTargetCombatType[ wpn.weaponType.categories[j].id, wpn.weaponType.targets[k].id ] = true;
						}else{
							for(int l = 0; l < GameWeapons.combatTypes.Count; l++){
								ut.canTargetCombatType[ wpn.weaponType.categories[j].id, l ] = true;
							}
							
							break;
						}
					}
				}
			}
		}
		reader.Close();
	}


	/// <summary>
	/// Reads specialisations.csv into App.specialisationTypes, then resolves the requires and
	/// unlocks names into references. A missing file is only logged and nothing is loaded.
	/// </summary>
	public static void ReadSpecialisations(){
		if(!File.Exists(App.TryModPath("Data/specialisations.csv"))){
			Debug.Log("Error: specialisations.txt file does not exist");
			return;
		}

		StreamReader reader = new StreamReader(App.TryModPath("Data/specialisations.csv"));

		string line = reader.ReadLine();

		string[] headers = line.Split(ReadDataCSV.separator[0]);

		for(int i = 0; i < headers.Length; i++){
			headers[i] = headers[i].Trim();
        }

		Dictionary<SpecialisationType, List<string>> requires = new Dictionary<SpecialisationType,List<string>>();
		Dictionary<SpecialisationType, List<string>> unlocks = new Dictionary<SpecialisationType,List<string>>();

		SpecialisationType spec = null;


		try {
			while(!reader.EndOfStream){
				line = reader.ReadLine();

				if(line.StartsWith("//")){
					continue;
                }

				spec = new SpecialisationType();

				string[] lineData = line.Split(ReadDataCSV.separator[0]);
				for(int i = 0; i < lineData.Length; i++){
					if(lineData[i] == string.Empty || lineData[i] == "/"){
						continue;
					}
					
					if(headers[i] == "name"){
						spec.name = lineData[i].Trim().ToLower();
					}else if(headers[i] == "id"){
						// Registration happens at the id cell. A duplicate id logs and returns at
						// once, keeping the rows already added but skipping the requires and
						// unlocks resolution below. The name shows in the message only if the name
						// column comes before id.
						spec.id = int.Parse(lineData[i]);
						
						foreach(SpecialisationType st in App.specialisationTypes){
							if(st.id == spec.id){
								Debug.Log("ERROR: Specialisation type " + spec.name + " using duplicate id (" + spec.id + ")" );
								return;
							}
						}
						
						App.specialisationTypes.Add(spec);
					}else if(headers[i] == "category"){
						// The categories flags are indexed 0 land, 1 naval, 2 air, and "all" sets
						// all three. The three names are compared case-insensitively, but "all"
						// must be written exactly.
						string[] cats = lineData[i].Split(ReadDataCSV.splitter[0]);
						foreach(string s in cats){
							if(s.Trim() == "all"){
								spec.categories[0] = true;
								spec.categories[1] = true;
								spec.categories[2] = true;
							}else if(s.Trim().ToLower() == "land"){
								spec.categories[0] = true;
							}else if(s.Trim().ToLower() == "naval"){
								spec.categories[1] = true;
							}else if(s.Trim().ToLower() == "air"){
								spec.categories[2] = true;
							}
						}
					}else if(headers[i] == "factions"){
						string[] factions = lineData[i].Split(ReadDataCSV.splitter[0]);
						
						foreach(string s in factions){
							// Same rule as for units: "all" replaces the list with every faction
							// type and names after it are appended. Here the names are lowercased
							// before lookup.
							if(s.Trim() == "all"){
								spec.factionTypes = new List<FactionType>( App.factionTypes );
							}else{
								FactionType ft = App.GetFactionTypeByName(s.Trim().ToLower());
								if(ft != null){
									spec.factionTypes.Add(ft);
								}
							}
						}
					}else if(headers[i] == "cost"){
						spec.cost = int.Parse(lineData[i]);
					}else if(headers[i] == "date"){
						// A short date fills the missing leading parts with 1. "1942" gives
						// Date(1, 1, 1942), "6/1942" gives Date(1, 6, 1942), and three parts are
						// passed as written.
						string[] parts = lineData[i].Split("/"[0]);

						if(parts.Length == 1){
							spec.date = new Date(1, 1, int.Parse(parts[0]));
						}else if(parts.Length == 2){
							spec.date = new Date(1, int.Parse(parts[0]), int.Parse(parts[1]));
						}else{
							spec.date = new Date(float.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
						}
					}else if(headers[i] == "requires"){
						
						// requires may list several names in one cell, while an unlocks cell is
						// taken whole as a single name.
						if(!requires.ContainsKey(spec)){
							requires.Add(spec, new List<string>());
						}
						
						string[] split = lineData[i].Split(ReadDataCSV.splitter[0]);
						foreach(string s in split){
							requires[spec].Add(s.Trim().ToLower());
						}
					}else if(headers[i] == "unlocks"){
						if(!unlocks.ContainsKey(spec)){
							unlocks.Add(spec, new List<string>());
						}
						
						unlocks[spec].Add(lineData[i].Trim().ToLower() );
					}else if(headers[i] == "effects"){
						// The cell is lowercased and matched against the known effect names. A
						// name matching none leaves effect at its default.
						string str = lineData[i].Trim().ToLower();

						if(str == "winter_gear"){
							spec.effect = GameSpecialisations.effects.winter_gear;
						}else if(str == "infantry_experience"){
							spec.effect = GameSpecialisations.effects.infantry_experience;
						}else if(str == "field_medics"){
							spec.effect = GameSpecialisations.effects.field_medics;
						}else if(str == "banzai_charge"){
							spec.effect = GameSpecialisations.effects.banzai_charge;
						}else if(str == "bushido_code"){
							spec.effect = GameSpecialisations.effects.bushido_code;
						}else if(str == "auftragstaktik"){
							spec.effect = GameSpecialisations.effects.auftragstaktik;
						}else if(str == "beutepanzer"){
							spec.effect = GameSpecialisations.effects.beutepanzer;
						}else if(str == "tank_experience"){
							spec.effect = GameSpecialisations.effects.tank_experience;
						}else if(str == "panzer_lehr"){
							spec.effect = GameSpecialisations.effects.panzer_lehr;
						}else if(str == "panzer_fibel"){
							spec.effect = GameSpecialisations.effects.panzer_fibel;
						}else if(str == "pak_front"){
							spec.effect = GameSpecialisations.effects.pak_front;
						}else if(str == "panzer_keil"){
							spec.effect = GameSpecialisations.effects.panzer_keil;
						}else if(str == "waffen_ss"){
							spec.effect = GameSpecialisations.effects.waffen_ss;
						}else if(str == "waffen_ss_ii"){
							spec.effect = GameSpecialisations.effects.waffen_ss_ii;
						}else if(str == "waffen_ss_iii"){
							spec.effect = GameSpecialisations.effects.waffen_ss_iii;
						}else if(str == "nuke"){
							spec.effect = GameSpecialisations.effects.nuke;
						}else if(str == "naval_experience"){
							spec.effect = GameSpecialisations.effects.naval_experience;
						}else if(str == "damage_control"){
							spec.effect = GameSpecialisations.effects.damage_control;
						}else if(str == "wolfpack"){
							spec.effect = GameSpecialisations.effects.wolfpack;
						}else if(str == "elektroboote"){
							spec.effect = GameSpecialisations.effects.winter_gear;
						}else if(str == "beaching"){
							spec.effect = GameSpecialisations.effects.beaching;
						}else if(str == "armed_merchants"){
							spec.effect = GameSpecialisations.effects.armed_merchants;
						}else if(str == "Homing_Torpedo"){
							spec.effect = GameSpecialisations.effects.winter_gear;
						}else if(str == "aircraft_experience"){
							spec.effect = GameSpecialisations.effects.aircraft_experience;
						}else if(str == "pilot_rotation"){
							spec.effect = GameSpecialisations.effects.pilot_rotation;
						}else if(str == "drop_tank"){
							spec.effect = GameSpecialisations.effects.drop_tank;
						}else if(str == "super_chargers"){
							spec.effect = GameSpecialisations.effects.winter_gear;
						}else if(str == "rocket_balistics"){
							spec.effect = GameSpecialisations.effects.winter_gear;
						}else if(str == "wire_guided_bomb"){
							spec.effect = GameSpecialisations.effects.winter_gear;
						}else if(str == "atlantic_bomber"){
							spec.effect = GameSpecialisations.effects.winter_gear;
						}else if(str == "radar_i"){
							spec.effect = GameSpecialisations.effects.radar_i;
						}else if(str == "radar_ii"){
							spec.effect = GameSpecialisations.effects.radar_ii;
						}else if(str == "ersatz"){
							spec.effect = GameSpecialisations.effects.winter_gear;
						}else if(str == "proximity_fuse"){
							spec.effect = GameSpecialisations.effects.proximity_fuse;
						}else if(str == "naval_experience"){
							spec.effect = GameSpecialisations.effects.naval_experience;
						}else if(str == "kamikaze"){
							spec.effect = GameSpecialisations.effects.kamikaze;
						}else if(str == "scrambling"){
							spec.effect = GameSpecialisations.effects.scrambling;
						}else if(str == "build_bunkers"){
							spec.effect = GameSpecialisations.effects.build_bunkers;
						}else if(str == "landing_craft_infantry"){
							spec.effect = GameSpecialisations.effects.landing_craft_infantry;
						}else if(str == "landing_craft_tank"){
							spec.effect = GameSpecialisations.effects.landing_craft_tank;
						}else if(str == "elite_air_groups"){
							spec.effect = GameSpecialisations.effects.elite_air_groups;
						}else if(str == "british_pacific_fleet"){
							spec.effect = GameSpecialisations.effects.british_pacific_fleet;
						}else if(str == "yanagi_missions"){
							spec.effect = GameSpecialisations.effects.yanagi_missions;
						}else if(str == "super_sensha"){
							spec.effect = GameSpecialisations.effects.super_sensha;
						}else if(str == "forced_labour"){
							spec.effect = GameSpecialisations.effects.forced_labour;
						}else if(str == "destroyer_supply_bonus"){
							spec.effect = GameSpecialisations.effects.destroyer_supply_bonus;
						}else if(str == "war_economy"){
							spec.effect = GameSpecialisations.effects.war_economy;
						}else if(str == "female_laborers"){
							spec.effect = GameSpecialisations.effects.female_laborers;
						}else if(str == "rationing"){
							spec.effect = GameSpecialisations.effects.rationing;
						}else if(str == "gruppe_monsun"){
							spec.effect = GameSpecialisations.effects.gruppe_monsun;
						}else if(str == "unrestricted_submarine_warface"){
							spec.effect = GameSpecialisations.effects.unrestricted_submarine_warface;
						}else if(str == "block_construction"){
							spec.effect = GameSpecialisations.effects.block_construction;
						}else if(str == "liberty_ships"){
							spec.effect = GameSpecialisations.effects.liberty_ships;
						}else if(str == "plan_z"){
							spec.effect = GameSpecialisations.effects.plan_z;
						}else if(str == "flugzeugtrager"){
							spec.effect = GameSpecialisations.effects.flugzeugtrager;
						}else if(str == "torpedo_improvements"){
							spec.effect = GameSpecialisations.effects.torpedo_improvements;
						}else if(str == "lend_lease"){
							spec.effect = GameSpecialisations.effects.lend_lease;
						}else if(str == "special_services"){
							spec.effect = GameSpecialisations.effects.special_services;
						}else if(str == "home_guard"){
							spec.effect = GameSpecialisations.effects.home_guard;
						}else if(str == "metal_detector"){
							spec.effect = GameSpecialisations.effects.metal_detector;
						}else if(str == "hobarts_funnies"){
							spec.effect = GameSpecialisations.effects.hobarts_funnies;
						}else if(str == "free_french"){
							spec.effect = GameSpecialisations.effects.free_french;
						}else if(str == "resistance_fighters"){
							spec.effect = GameSpecialisations.effects.resistance_fighters;
						}else if(str == "bomber_stream"){
							spec.effect = GameSpecialisations.effects.bomber_stream;
						}else if(str == "arbeitnehmer"){
							spec.effect = GameSpecialisations.effects.arbeitnehmer;
						}else if(str == "goliath"){
							spec.effect = GameSpecialisations.effects.goliath;
						}else if(str == "air_cp_bonus"){
							spec.effect = GameSpecialisations.effects.air_cp_bonus;
						}else if(str == "becker"){
							spec.effect = GameSpecialisations.effects.baukommando_becker;
						}
					}
				}
			}
		}catch(Exception e){
			if(spec != null){
				Debug.Log(spec.name + " : " + e);
			}else{
				Debug.Log( e );
			}
		}

		reader.Close();


		// Names that do not resolve, and names pointing back at the same specialisation, are
		// skipped. The requires list is created only when at least one entry survives.
		foreach(KeyValuePair<SpecialisationType, List<string>> kvp in requires){
			foreach(string v in kvp.Value){
				SpecialisationType testK = GameSpecialisations.GetSpecialisationTypeByName(v);
				if(testK != null && testK != kvp.Key){
					
					if(kvp.Key.requires == null){
						kvp.Key.requires = new List<SpecialisationType>();
					}
					
					kvp.Key.requires.Add(testK);
				}
			}
		}

		// Unlike requires, a specialisation may list itself here; only unknown names are skipped.
		foreach(KeyValuePair<SpecialisationType, List<string>> kvp in unlocks){
			foreach(string v in kvp.Value){
				SpecialisationType testK = GameSpecialisations.GetSpecialisationTypeByName(v);
				if(testK != null){
					
					if(kvp.Key.unlocks == null){
						kvp.Key.unlocks = new List<SpecialisationType>();
					}
					
					kvp.Key.unlocks.Add(testK);
				}
			}
		}
	}


	/// <summary>
	/// Reads weather.csv into App.weatherTypes without checking that the file exists. Every column
	/// other than name, id and effect is a per-category modifier.
	/// </summary>
	public static void ReadWeather(){

		string path = "Data/weather.csv";
		
		StreamReader reader = new StreamReader( App.TryModPath(path) );

		WeatherType weatherType = null;

		string line = reader.ReadLine();

		string[] headers = line.Split(ReadDataCSV.separator[0]);

		for(int i = 0; i < headers.Length; i++){
			headers[i] = headers[i].Trim();
        }

		try {
			while(!reader.EndOfStream){
				line = reader.ReadLine();
				
				if(line.StartsWith("//")){
					continue;
				}
				
				weatherType = new WeatherType();

				string[] lineData = line.Split(ReadDataCSV.separator[0]);

				for(int i = 0; i < lineData.Length; i++){
					if(lineData[i] == string.Empty || lineData[i] == "/"){
						continue;
					}
					
					if(headers[i] == "name"){
						weatherType.name = lineData[i].Trim().ToLower();
					}else if(headers[i] == "id"){
						weatherType.id = int.Parse(lineData[i]);
						App.weatherTypes.Add(weatherType);
					}else if(headers[i] == "effect"){
						// The effect text is lowercased but not trimmed, so surrounding spaces
						// stay part of it.
						weatherType.effect = lineData[i].ToLower();
					}else{
						// Modifier cells are "category,value". Header "attack" with cell "air,0.5"
						// sets attack[air category id] to 0.5. One category can be set per column
						// per row, and an unknown category name leaves the cell unused.
						string[] cData = lineData[i].Trim().Split(ReadDataCSV.splitter[0]);
						
						foreach(UnitCategory uCat in App.unitCategories){
							if(uCat.name == cData[0].Trim().ToLower()){
								if(headers[i].Trim() == "LOS"){
									weatherType.LOS[ uCat.id ] = float.Parse(cData[1]);
								}else if(headers[i].Trim() == "radar"){
									weatherType.radar[ uCat.id ] = float.Parse(cData[1]);
								}else if(headers[i].Trim() == "random"){
									weatherType.random[ uCat.id ] = float.Parse(cData[1]);
								}else if(headers[i].Trim() == "attack"){
									weatherType.attack[ uCat.id ] = float.Parse(cData[1]);
								}else if(headers[i].Trim() == "defense"){
									weatherType.defense[ uCat.id ] = float.Parse(cData[1]);
								}else if(headers[i].Trim() == "speed"){
									weatherType.speed[ uCat.id ] = float.Parse(cData[1]);
								}
								// Stops after the first category whose name matches, whether or
								// not the header was one of the six known modifiers.
								break;
							}
						}
					}
				}
			}
		}catch(Exception e){
			if(weatherType != null){
				Debug.Log(weatherType.name + " : " + e);
			}else{
				Debug.Log( e );
			}
		}

		reader.Close();
	}

	/// <summary>
	/// The parameterless form reads the default climate's chassis.csv, which in turn reads every
	/// other climate.
	/// </summary>
	public static void ReadChassis(){
		ReadChassis(null);
	}

	/// <summary>
	/// With a climate, reads chassis_&lt;climate name&gt;.csv and updates chassis already created
	/// from the default file, found by name. Without one, it reads chassis.csv, creates the chassis
	/// and then recurses for each other climate.
	/// </summary>
	public static void ReadChassis(Climate climate){

		string path = "Data/chassis.csv";
		
		if(climate != null){
			path = "Data/chassis_" + climate.name + ".csv";
		}else{
			climate = App.defaultClimate;
		}
		
		StreamReader reader = new StreamReader(App.TryModPath(path));

		Chassis chassis = null;

		string line = reader.ReadLine();

		string[] headers = line.Split(ReadDataCSV.separator[0]);

		for(int i = 0; i < headers.Length; i++){
			headers[i] = headers[i].Trim();
        }

		try {
			while(!reader.EndOfStream){
				line = reader.ReadLine();
				
				if(line.StartsWith("//")){
					continue;
                }

				// This object is only a placeholder until the name cell replaces it. Cells to the
				// left of the name column are written to the placeholder and lost, so name needs
				// to be the first column.
				chassis = new Chassis();

				string[] lineData = line.Split(ReadDataCSV.separator[0]);
				for(int i = 0; i < lineData.Length; i++){
					if(lineData[i] == string.Empty || lineData[i] == "/"){
						continue;
                    }
					
					if(headers[i] == "name"){
						if(climate.id == App.defaultClimate.id){
							chassis = new Chassis();
							chassis.name = lineData[i].Trim().ToLower();
							chassis.Init();
							App.chassises.Add(chassis);
						}else{
							chassis = App.GetChassisByName( lineData[i].Trim().ToLower() );
						}
					}else if(headers[i] == "id"){
						chassis.id = int.Parse(lineData[i]);
					}else if(headers[i].Trim() == "road_factor"){
						string[] cData = lineData[i].Trim().Split(ReadDataCSV.splitter[0]);

						// Cell "index,factor": "2,0.5" sets roadFactor[climate id, 2] to 0.5, one
						// pair per cell.
						int uird = int.Parse(cData[0]);
						float factor = float.Parse(cData[1]);

						chassis.roadFactor[climate.id, uird] = factor;
					}else if(headers[i].Trim() == "escarpment"){
						chassis.climbCost[climate.id] = int.Parse( lineData[i] );
					}else if(headers[i] == "traits"){
						string[] cData = lineData[i].Split(ReadDataCSV.splitter[0]);
						
						foreach(string s in cData){
							if(s.Trim() == "rail"){
								chassis.rail = true;
							}else if(s.Trim() == "static"){
								chassis.statisch = true;
							}else if(s.Trim() == "humanoid"){
								chassis.humanoid = true;
							}
						}
					}else{
						// Any other header is taken as a terrain name, and the cell becomes that
						// terrain's move cost for this climate as a signed byte. Terrain therefore
						// has to be read first, and headers naming no terrain are ignored.
						foreach(TerrainType tt in App.terrainTypes){
							if(tt.name == headers[i].Trim().ToLower()){
								chassis.moveCost[climate.id, tt.id] = sbyte.Parse( lineData[i] );
								break;
							}
						}
					}
				}
			}
		}catch(Exception e){
			if(chassis != null){
				UnityEngine.Debug.Log(chassis.name + " : " + e);
			}else{
				UnityEngine.Debug.Log( e );
			}
		}

		reader.Close();
		
		// Repeat for all other climates
		if(App.defaultClimate.id == climate.id){
			for(int i = 1; i < App.climates.Count; i++){

				foreach(Chassis c in App.chassises){
					for(int j = 0; j < c.moveCost.GetLength(1); j++){
						c.moveCost[i,j] = c.moveCost[0,j];
					}
					
					c.climbCost[i] = c.climbCost[0];
				}

				ReadChassis( App.climates[i] );
			}
		}
	}

	public static void ReadTerrain(){
		ReadTerrain(null);
	}

	/// <summary>
	/// Same climate scheme as ReadChassis: the default call reads terrain.csv and creates terrain
	/// types, while a climate call reads terrain_&lt;climate name&gt;.csv and overrides that
	/// climate's stats on existing types. Only the default call goes on to the other climates and
	/// the decoration links.
	/// </summary>
	public static void ReadTerrain(Climate climate){
		
		string path = "Data/terrain.csv";

	   	if(climate == null){
			climate = App.defaultClimate;
	   	}else{
			path = "Data/terrain_" + climate.name + ".csv";
		}

		StreamReader reader = new StreamReader( App.TryModPath(path) );

		// environment is the TerrainStats for the current climate that per-climate columns write
		// into. It is set only at the name cell, so name must precede color, attacker, defender,
		// cover, LOS and the stat traits.
		TerrainType terrainType = null;
		TerrainStats environment = null;

		string line = reader.ReadLine();
		string[] headers = line.Split(ReadDataCSV.separator[0]);

		for(int i = 0; i < headers.Length; i++){
			headers[i] = headers[i].Trim();
		}

		try {
			while(!reader.EndOfStream){
				line = reader.ReadLine();

				if(line.StartsWith("//")){
					continue;
                }
				
				terrainType = new TerrainType();

				string[] lineData = line.Split(ReadDataCSV.separator[0]);
				for(int i = 0; i < lineData.Length; i++){
					if(lineData[i] == string.Empty || lineData[i] == "/"){
						continue;
                    }
					
					if(headers[i] == "name"){
						if(climate.id == App.defaultClimate.id){
							App.terrainTypes.Add(terrainType);
							terrainType.name = lineData[i].Trim().ToLower();
							// One stats entry is allocated per climate. All of them start blank
							// and are filled by the climate passes that follow.
							terrainType.stats = new TerrainStats[ App.climates.Count ];
							for(int j = 0; j < App.climates.Count; j++){
								terrainType.stats[j] = new TerrainStats();
							}
							environment = terrainType.stats[0];
						}else{
							// An unknown terrain name gets a throwaway type and stats object, so
							// that row's values are parsed but stored nowhere.
							terrainType = App.GetTerrainTypeByName( lineData[i].Trim().ToLower() );

							if(terrainType != null){
								// Cloning gives the climate its own copy of the default stats, so
								// its overrides leave the default climate's values untouched.
								terrainType.stats[climate.id] = terrainType.stats[ App.defaultClimate.id].Clone();
								environment = terrainType.stats[climate.id];
							}else{
								terrainType = new TerrainType();
								environment = new TerrainStats();
							}
						
                        }

					}else if(headers[i] == "id"){
						terrainType.id = int.Parse(lineData[i]);
					}else if(headers[i] == "color"){
						string[] cData = lineData[i].Split(ReadDataCSV.splitter[0]);
						// Cell "r,g,b" in 0-255 is scaled to Unity's 0-1 range. "255,128,0"
						// becomes (1, about 0.502, 0, 1).
						environment.color = new Color( float.Parse( cData[0] )/255, float.Parse( cData[1] )/255, float.Parse( cData[2] )/255, 1);
					}else if(headers[i] == "height"){
						terrainType.height = float.Parse( lineData[i] );
					}else if(headers[i] == "variations"){
						terrainType.variations = int.Parse(lineData[i]);
						// tiles falls back to variations only if no tiles value was set yet, so a
						// tiles column before variations keeps its own value.
						if(terrainType.tiles == 0){
							terrainType.tiles = terrainType.variations;
						}
					}else if(headers[i] == "tiles"){
						terrainType.tiles = int.Parse(lineData[i]);
					}else if(headers[i] == "object"){
						terrainType.defaultDecoration = App.GetDecorationTypeByName( lineData[i].Trim() );
					}else if(headers[i] == "attacker"){
						environment.offensive_bonus = float.Parse( lineData[i] );
					}else if(headers[i] == "defender"){
						environment.defensive_bonus = float.Parse( lineData[i] );
					}else if(headers[i] == "cover"){
						environment.cover = byte.Parse( lineData[i] );
					}else if(headers[i] == "disembark"){
						environment.disembark = byte.Parse( lineData[i] );
					}else if(headers[i] == "disruption"){
						environment.disruption = int.Parse( lineData[i] );
					}else if(headers[i].StartsWith("LOS")){
						// The text after "LOS" in the header names the unit category, e.g. "LOS
						// air". Headers whose category is unknown are ignored, and values must fit
						// in a byte.
						UnitCategory uCat = App.GetUnitCategoryByName(headers[i].Substring(3).Trim().ToLower());

						if(uCat != null){
							environment.LOS[ uCat.id ] = byte.Parse( lineData[i] );
						}
					}else if(headers[i] == "traits"){
						string[] cData = lineData[i].Split(ReadDataCSV.splitter[0]);

						foreach(string s in cData){
							if(s.Trim() == "devOnly"){
								// Outside developer mode the type is removed from
								// App.terrainTypes, though the rest of the row is still parsed
								// into the detached object.
								if(!App.developer){
									App.terrainTypes.Remove(terrainType);
								}
							}else if(s.Trim() == "orientated"){
								terrainType.orientated = true;
							}else if(s.Trim() == "waterEdge"){
								terrainType.waterEdge = true;
							}else if(s.Trim() == "water"){
								terrainType.water = true;
							}else if(s.Trim() == "freezable"){
								terrainType.freezable = true;
							}else if(s.Trim() == "deployPoint"){
								environment.deployPoint = true;
							}else if(s.Trim() == "port"){
								environment.port = true;
							}else if(s.Trim() == "airfield"){
								environment.airfield = true;
							}else if(s.Trim() == "conceals"){
								environment.conceals = true;
							}else if(s.Trim() == "embarkable"){
								environment.embarkable = true;
							}else if(s.Trim() == "railStation"){
								environment.railStation = true;
							}else if(s.Trim() == "inhospitable"){
								environment.inhospitable = true;
							}else if(s.Trim() == "noEntrench"){
								environment.noEntrench = true;
							}else if(s.Trim() == "glow"){
								environment.glow = true;
							}else if(s.Trim() == "noEditor"){
								terrainType.noEditor = true;
							}
						}
					}
				}
			}
		}catch(Exception e){
			if(terrainType != null){
				UnityEngine.Debug.Log(terrainType.name + " : " + e);
			}else{
				UnityEngine.Debug.Log( e );
			}
		}

		reader.Close();


		if(App.defaultClimate.id == climate.id){
			// Repeat for all other climates
			for(int i = 1; i < App.climates.Count; i++){
				ReadTerrain( App.climates[i] );
			}

			// Read decoration data

			DecorationType decType = null;
			
			// decorations.txt is a section file. A "[name]" line selects the decoration type, and
			// a "terrain=name" line links it to a terrain. Other keys and empty lines are ignored.
			reader = new StreamReader( App.TryModPath("Data/decorations.txt") );
			line = null;

			while((line = reader.ReadLine()) != null){
				if(line == string.Empty){
					continue;
				}

				if(line[0].ToString() == "["){
					// Drops the first and last characters, so "[Tree]" becomes "tree" before the
					// lookup.
					decType = App.GetDecorationTypeByName( line.Substring(1,line.Length-2).ToLower());
					continue;
				}

				string[] tData = line.Split("="[0]);
				
				if(tData[0].Trim() == "terrain"){
					decType.terrainType = App.GetTerrainTypeByName( tData[1].Trim() );
					
					// A decoration with one variation placed on orientated terrain is given 64
					// variations.
					if(decType.variations == 1 && decType.terrainType.orientated){
						decType.variations = 64;
					}
					
					continue;
				}
			}
		}

		reader.Close();
	}
}
