using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ReadData
{
	static List<string[]> ReadRows(string path, out string[] headers){
		StreamReader reader = new StreamReader(App.TryModPath(path));

		headers = reader.ReadLine().Split(ReadDataCSV.separator[0]);

		for(int i = 0; i < headers.Length; i++){
			headers[i] = headers[i].Trim();
		}

		List<string[]> rows = new List<string[]>();

		while(!reader.EndOfStream){
			string line = reader.ReadLine();

			if(line.Trim() == string.Empty || line.StartsWith("//")){
				continue;
			}

			string[] lineData = line.Split(ReadDataCSV.separator[0]);

			for(int i = 0; i < lineData.Length; i++){
				lineData[i] = lineData[i].Trim();
			}

			rows.Add(lineData);
		}

		reader.Close();

		return rows;
	}

	static string[] Split(string value){
		string[] parts = value.Split(ReadDataCSV.splitter[0]);

		for(int i = 0; i < parts.Length; i++){
			parts[i] = parts[i].Trim();
		}

		return parts;
	}

	static List<FactionType> ReadFactions(string value){
		List<FactionType> factionTypes = new List<FactionType>();

		foreach(string s in Split(value)){
			if(s == "all"){
				factionTypes.AddRange(App.factionTypes);
			}else{
				FactionType ft = App.GetFactionTypeByName(s.ToLower());
				if(ft != null){
					factionTypes.Add(ft);
				}
			}
		}

		return factionTypes;
	}

	static List<UnitCategory> ReadCategoryList(string value){
		List<UnitCategory> categories = new List<UnitCategory>();

		foreach(string s in Split(value)){
			if(s == "all"){
				categories.AddRange(App.unitCategories);
			}else{
				categories.Add(App.GetUnitCategoryByName(s.ToLower()));
			}
		}

		return categories;
	}

	static List<CombatType> ReadCombatTypeList(string value){
		List<CombatType> combatTypes = new List<CombatType>();

		foreach(string s in Split(value)){
			if(s == "all"){
				CombatType all = new CombatType();
				all.id = -1;
				all.name = s;
				combatTypes.Add(all);
			}else{
				combatTypes.Add(GameWeapons.GetCombatTypeByName(s.ToLower()));
			}
		}

		return combatTypes;
	}

	static Content[] ReadContents(string value){
		List<Content> contents = new List<Content>();

		foreach(string s in Split(value)){
			Content c = ContentManager.GetContentByName(s);
			if(c != null){
				contents.Add(c);
			}
		}

		return contents.ToArray();
	}

	public static void ReadVariables(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/variables.csv", out headers)){
			string name = null;

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					name = lineData[i];
				}else if(headers[i] == "value"){
					float[] values = Array.ConvertAll(Split(lineData[i]), s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));

					if(name == "upgradeDiscount"){
						GameProduction.upgradeDiscount = values;
					}else if(name == "seriesDiscount"){
						GameProduction.seriesDiscount = values;
					}else if(name == "disbandRefund"){
						GameProduction.disbandRefund = values;
					}else if(name == "unitStrengthMaxFactor"){
						App.unitStrengthMaxFactor = values;
					}else if(name == "maxAlliances"){
						App.maxAlliances = (int)values[0];
					}else{
						Debug.Log("Unknown variable '" + name + "'");
					}
				}
			}
		}
	}

	public static void ReadLanguages(){
		string[] headers;

		App.languages.Clear();

		foreach(string[] lineData in ReadRows("Data/languages.csv", out headers)){
			byte id = 0;

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "id"){
					id = byte.Parse(lineData[i]);
				}else if(headers[i] == "name"){
					App.languages[id] = lineData[i].ToLower();
				}
			}
		}
	}

	public static void ReadThemes(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/themes.csv", out headers)){
			Theme theme = new Theme();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					theme.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					theme.id = int.Parse(lineData[i]);
				}else if(headers[i] == "ui"){
					theme.ui = lineData[i];
				}else if(headers[i] == "video"){
					theme.video = lineData[i];
				}else if(headers[i] == "music"){
					theme.music = lineData[i];
				}else if(headers[i] == "turn"){
					theme.turn = lineData[i];
				}else if(headers[i] == "difficulty"){
					theme.difficulty = lineData[i];
				}
			}

			App.themes.Add(theme);
		}
	}

	public static void ReadAlliances(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/alliances.csv", out headers)){
			Alliance alliance = new Alliance();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					alliance.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					alliance.id = int.Parse(lineData[i]);
				}else if(headers[i] == "color"){
					string[] cData = Split(lineData[i]);
					alliance.color = new Color(float.Parse(cData[0])/255, float.Parse(cData[1])/255, float.Parse(cData[2])/255, 1);
				}else if(headers[i] == "theme"){
					alliance.theme = App.themes.Find(t => t.name == lineData[i].ToLower());
				}else if(headers[i] == "traits"){
					foreach(string s in Split(lineData[i])){
						if(s == "neutral"){
							alliance.neutral = true;
						}
					}
				}
			}

			App.alliances.Add(alliance);
		}
	}

	public static void ReadFactionTypes(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/factions.csv", out headers)){
			FactionType factionType = new FactionType();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					factionType.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					factionType.id = int.Parse(lineData[i]);
				}else if(headers[i] == "theme"){
					factionType.theme = App.themes.Find(t => t.name == lineData[i].ToLower());
				}else if(headers[i] == "skirmishPlayer"){
					factionType.skirmishPlayer = ReadContents(lineData[i]);
				}else if(headers[i] == "skirmishAI"){
					factionType.skirmishAI = ReadContents(lineData[i]);
				}else if(headers[i] == "traits"){
					foreach(string s in Split(lineData[i])){
						if(s == "noEditor"){
							factionType.noEditor = true;
						}else if(s == "noNavy"){
							factionType.noNavy = true;
						}else if(s == "noMansLand"){
							App.noMansLand = factionType;
						}
					}
				}
			}

			factionType.Init();
			App.factionTypes.Add(factionType);
		}
	}

	public static void ReadConstructions(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/constructions.csv", out headers)){
			ConstructionType constructionType = new ConstructionType();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					constructionType.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					constructionType.id = int.Parse(lineData[i]);
				}else if(headers[i] == "type"){
					constructionType.type = lineData[i];
				}else if(headers[i] == "variations"){
					constructionType.variations = int.Parse(lineData[i]);
				}else if(headers[i] == "traits"){
					foreach(string s in Split(lineData[i])){
						if(s == "removeOnDestroy"){
							constructionType.removeOnDestroy = true;
						}else if(s == "replaceBase"){
							constructionType.replaceBase = true;
						}
					}
				}
			}

			GameConstructions.constructionTypes.Add(constructionType);
		}
	}

	public static void ReadDecorations(){
		StreamReader reader = new StreamReader(App.TryModPath("Data/decorations.txt"));

		DecorationType decType = null;
		string line;

		while((line = reader.ReadLine()) != null){
			if(line.Trim() == string.Empty || line.StartsWith("//")){
				continue;
			}

			if(line[0].ToString() == "["){
				decType = new DecorationType();
				decType.name = line.Substring(1, line.Length - 2).ToLower();
				App.decorationTypes.Add(decType);
				continue;
			}

			string[] tData = line.Split("="[0]);
			string value = tData[1].Trim();

			if(tData[0].Trim() == "id"){
				decType.id = int.Parse(value);
			}else if(tData[0].Trim() == "variations"){
				decType.variations = int.Parse(value);
			}else if(tData[0].Trim() == "traits"){
				foreach(string s in Split(value)){
					if(s == "removeOnDestroy"){
						decType.removeOnDestroy = true;
					}else if(s == "replaceBase"){
						decType.replaceBase = true;
					}else if(s == "glow"){
						decType.glow = true;
					}else if(s == "noEditor"){
						decType.noEditor = true;
					}else if(s == "connected"){
						decType.connected = true;
					}
				}
			}
		}

		reader.Close();
	}

	public static void ReadCategories(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/categories.csv", out headers)){
			UnitCategory category = new UnitCategory();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					category.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					category.id = int.Parse(lineData[i]);
				}else if(headers[i] == "field"){
					category.field = int.Parse(lineData[i]);
				}else if(headers[i] == "traits"){
					foreach(string s in Split(lineData[i])){
						if(s == "randomLOS"){
							category.randomLOS = true;
						}else if(s == "detectable"){
							category.detectable = true;
						}else if(s == "noTrueLOS"){
							category.trueLOS = false;
						}
					}
				}
			}

			App.unitCategories.Add(category);
		}
	}

	public static void ReadClimates(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/climates.csv", out headers)){
			Climate climate = new Climate();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					climate.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					climate.id = int.Parse(lineData[i]);
				}else if(headers[i] == "bloom"){
					climate.bloom = Array.ConvertAll(Split(lineData[i]), s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
				}else if(headers[i] == "river_factor"){
					climate.river_factor = Array.ConvertAll(Split(lineData[i]), s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
				}else if(headers[i] == "road_factor"){
					climate.roadFactor = Array.ConvertAll(Split(lineData[i]), s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
				}else if(headers[i] == "traits"){
					foreach(string s in Split(lineData[i])){
						if(s == "standard"){
							climate.standard = true;
							App.defaultClimate = climate;
						}else if(s == "frozen"){
							climate.frozen = true;
						}
					}
				}
			}

			App.climates.Add(climate);
		}
	}

	public static void ReadClasses(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/classes.csv", out headers)){
			UnitClass uClass = new UnitClass();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					uClass.name = lineData[i].ToLower();
					uClass.icon = LoadAsset.LoadContentTexture("Graphics/UI/ClassIcons/" + uClass.name + ".png", false, false);
				}else if(headers[i] == "id"){
					uClass.id = int.Parse(lineData[i]);
				}else if(headers[i] == "category"){
					uClass.category = App.GetUnitCategoryByName(lineData[i].ToLower());
				}else if(headers[i] == "group"){
					uClass.group = lineData[i];
				}else if(headers[i] == "stats"){
					uClass.stats = Array.ConvertAll(Split(lineData[i]), byte.Parse);
				}else if(headers[i] == "traits"){
					foreach(string s in Split(lineData[i])){
						switch(s){
							case "noPurchase": uClass.noPurchase = true; break;
							case "targetAir": uClass.targetAir = true; break;
							case "staticFire": uClass.staticFire = true; break;
							case "fixedFacing": uClass.fixedFacing = true; break;
							case "defensiveFire": uClass.defensiveFire = true; break;
							case "supportAA": uClass.supportAA = true; break;
							case "supportAT": uClass.supportAT = true; break;
							case "supportART": uClass.supportART = true; break;
							case "transport": uClass.transport = true; break;
							case "transportable": uClass.transportable = true; break;
							case "strategicAttack": uClass.strategicAttack = true; break;
							case "defensive": uClass.defensive = true; break;
							case "noCapture": uClass.noCapture = true; break;
							case "missile": uClass.missile = true; break;
							case "noEntrench": uClass.noEntrench = true; break;
							case "navalEvacuation": uClass.navalEvacuation = true; break;
							case "coastalSupply": uClass.coastalSupply = true; break;
							case "airCarrier": uClass.airCarrier = true; break;
							case "airLauncher": uClass.airLauncher = true; break;
							case "escort": uClass.escort = true; break;
							case "spotter": uClass.spotter = true; break;
							case "bombingRun": uClass.bombingRun = true; break;
							case "bombard": uClass.bombard = true; break;
							case "AAFire": uClass.AAFire = true; break;
							case "noSupply": uClass.noSupply = true; break;
							case "quickRetreat": uClass.quickRetreat = true; break;
							case "noRepair": uClass.noRepair = true; break;
							case "noUpgrade": uClass.noUpgrade = true; break;
							case "armourPiercing": uClass.armourPiercing = true; break;
							case "armoured": uClass.armoured = true; break;
							case "sonar": uClass.sonar = true; break;
							case "mines": uClass.mines = true; break;
							case "broadside": uClass.broadside = true; break;
							case "undetectable": uClass.undetectable = true; break;
							case "hardToHit": uClass.hardToHit = true; break;
							case "lightFreight": uClass.lightFreight = true; break;
							case "riverImmune": uClass.riverImmune = true; break;
							case "radar": uClass.radar = true; break;
							case "navalFoundation": uClass.navalFoundation = true; break;
							case "slowRepair": uClass.slowRepair = true; break;
						}
					}
				}
			}

			App.unitClasses.Add(uClass);
		}
	}

	public static void ReadCombatTypes(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/combattypes.csv", out headers)){
			CombatType combatType = new CombatType();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					combatType.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					combatType.id = int.Parse(lineData[i]);
				}else if(headers[i] == "traits"){
					foreach(string s in Split(lineData[i])){
						if(s == "artillery"){
							combatType.artillery = true;
						}
					}
				}
			}

			GameWeapons.combatTypes.Add(combatType);
		}
	}

	public static void ReadDefenseTypes(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/defensetypes.csv", out headers)){
			DefenseType defenseType = new DefenseType();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					defenseType.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					defenseType.id = int.Parse(lineData[i]);
				}else if(headers[i] == "ui"){
					defenseType.ui = int.Parse(lineData[i]);
				}else if(headers[i] == "categories"){
					defenseType.categories = ReadCategoryList(lineData[i]);
				}else if(headers[i] == "counters"){
					defenseType.counters = ReadCombatTypeList(lineData[i]);
				}
			}

			GameWeapons.defenseTypes.Add(defenseType);
		}
	}

	public static void ReadWeapons(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/weapons.csv", out headers)){
			WeaponType weaponType = new WeaponType();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					weaponType.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					weaponType.id = int.Parse(lineData[i]);
				}else if(headers[i] == "ui"){
					weaponType.ui = int.Parse(lineData[i]);
				}else if(headers[i] == "categories"){
					weaponType.categories = ReadCategoryList(lineData[i]);
				}else if(headers[i] == "targets"){
					weaponType.targets = ReadCombatTypeList(lineData[i]);
				}else if(headers[i] == "range"){
					weaponType.range = Array.ConvertAll(Split(lineData[i]), int.Parse);
				}
			}

			GameWeapons.weaponTypes.Add(weaponType);
		}
	}

	public static void ReadCommanders(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/commanders.csv", out headers)){
			CommanderType commanderType = new CommanderType();

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					commanderType.name = lineData[i].ToLower();
				}else if(headers[i] == "id"){
					commanderType.id = int.Parse(lineData[i]);
				}else if(headers[i] == "category"){
					commanderType.category = App.GetUnitCategoryByName(lineData[i].ToLower());
				}else if(headers[i] == "factions"){
					commanderType.factionTypes = ReadFactions(lineData[i]);
				}else if(headers[i] == "range"){
					commanderType.range = int.Parse(lineData[i]);
				}else if(headers[i] == "entrenchment"){
					commanderType.entrenchment = int.Parse(lineData[i]);
				}else if(headers[i] == "mp"){
					commanderType.stats.mp = int.Parse(lineData[i]);
				}else if(headers[i] == "steps"){
					commanderType.stats.steps = int.Parse(lineData[i]);
				}else if(headers[i] == "shock"){
					commanderType.stats.shock = int.Parse(lineData[i]);
				}else if(headers[i] == "assault"){
					commanderType.stats.assault = int.Parse(lineData[i]);
				}else if(headers[i] == "weapons"){
					foreach(string s in Split(lineData[i])){
						string[] parts = s.Split(" "[0]);
						Weapon weapon = new Weapon();
						weapon.weaponType = GameWeapons.GetWeaponTypeByName(parts[0].Trim().ToLower());
						weapon.damage[0] = byte.Parse(parts[1]);
						weapon.damage[1] = weapon.damage[0];
						commanderType.stats.weapons.Add(weapon);
					}
				}else if(headers[i] == "defenses"){
					foreach(string s in Split(lineData[i])){
						string[] parts = s.Split(" "[0]);
						Defense defense = new Defense();
						defense.defenseType = GameWeapons.GetDefenseTypeByName(parts[0].Trim().ToLower());
						defense.val = sbyte.Parse(parts[1]);
						commanderType.stats.defenses.Add(defense);
					}
				}else if(headers[i] == "traits"){
					foreach(string s in Split(lineData[i])){
						switch(s){
							case "noAvatar": commanderType.noAvatar = true; break;
							case "noEditor": commanderType.noEditor = true; break;
							case "generic": commanderType.generic = true; break;
							case "noRetreat": commanderType.noRetreat = true; break;
							case "administrator": commanderType.administrator = true; break;
							case "precisionStrike": commanderType.precisionStrike = true; break;
							case "camouflaged": commanderType.camouflaged = true; break;
							case "undetachable": commanderType.undetachable = true; break;
						}
					}
				}
			}

			commanderType.statsCount = commanderType.stats.weapons.Count + commanderType.stats.defenses.Count;
			if(commanderType.stats.shock > 0){
				commanderType.statsCount ++;
			}
			if(commanderType.stats.assault > 0){
				commanderType.statsCount ++;
			}
			if(commanderType.entrenchment != 0){
				commanderType.statsCount ++;
			}

			App.commanderTypes.Add(commanderType);
		}
	}

	public static void ReadSkins(){
		string[] headers;

		foreach(string[] lineData in ReadRows("Data/skins.csv", out headers)){
			Skin skin = new Skin();
			skin.official = true;

			for(int i = 0; i < lineData.Length; i++){
				if(lineData[i] == string.Empty || lineData[i] == "/"){
					continue;
				}

				if(headers[i] == "name"){
					skin.name = lineData[i].ToLower();
					skin.texture = LoadAsset.LoadContentTexture("Graphics/Skins/" + skin.name + ".png", true, true);
				}else if(headers[i] == "id"){
					skin.id = int.Parse(lineData[i]);
				}else if(headers[i] == "category"){
					skin.category = App.GetUnitCategoryByName(lineData[i].ToLower());
				}else if(headers[i] == "factions" && lineData[i] != "all"){
					skin.factionTypes = ReadFactions(lineData[i]).ToArray();
				}
			}

			App.skins.Add(skin);
		}
	}

	// The units of Data/units.txt: a [name] line, then "key = value" lines with the keys of units.csv
	public static void ReadUnits(){
		StreamReader reader = new StreamReader(App.TryModPath("Data/units.txt"));

		Dictionary<UnitType,List<string>> transport = new Dictionary<UnitType,List<string>>();

		UnitType unitType = null;
		string line;

		try {
			while((line = reader.ReadLine()) != null){
				if(line.Trim() == string.Empty || line.StartsWith("//")){
					continue;
				}

				if(line[0].ToString() == "["){
					unitType = new UnitType();
					unitType.stats.ap = 1;
					unitType.stats.strength = 100;
					unitType.stats.attackType = GameWeapons.GetCombatTypeById(0);
					unitType.stats.defenseType = GameWeapons.GetCombatTypeById(0);
					unitType.sortingIndex = App.unitTypes.Count;
					unitType.name = line.Substring(1, line.Length - 2).Trim().ToLower();
					App.unitTypes.Add(unitType);
					continue;
				}

				int n = line.IndexOf("=");
				string key = line.Substring(0, n).Trim();
				string value = line.Substring(n + 1).Trim();

				if(key == "id"){
					unitType.id = int.Parse(value);
				}else if(key == "factions"){
					unitType.factionTypes = ReadFactions(value);
				}else if(key == "category"){
					unitType.category = App.GetUnitCategoryByName(value.ToLower());
					unitType.field = unitType.category.field;
				}else if(key == "class"){
					unitType.uClass = App.GetClassByName(value.ToLower());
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
				}else if(key == "models"){
					foreach(string s in Split(value)){
						unitType.model.Add(s);
						unitType.positionOffset.Add(Vector2.zero);
					}
				}else if(key == "counter"){
					unitType.counter = value;
				}else if(key == "chassis"){
					unitType.chassis = App.GetChassisByName(value.ToLower());
				}else if(key == "available"){
					string[] parts = value.Split("/"[0]);
					unitType.stats.date = new Date(float.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
				}else if(key == "expire"){
					string[] parts = value.Split("/"[0]);
					unitType.stats.expire = new Date(float.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
				}else if(key == "cost"){
					unitType.stats.costs[0] = int.Parse(value);
				}else if(key == "mp"){
					unitType.stats.mp = int.Parse(value);
				}else if(key == "ap"){
					unitType.stats.ap = int.Parse(value);
				}else if(key == "steps"){
					unitType.stats.steps = int.Parse(value);
				}else if(key == "fuel"){
					unitType.stats.fuel = int.Parse(value);
				}else if(key == "strength"){
					unitType.stats.strength = int.Parse(value);
				}else if(key == "range"){
					unitType.stats.range = int.Parse(value);
				}else if(key == "LOS"){
					unitType.stats.LOS = int.Parse(value);
				}else if(key == "radar"){
					unitType.stats.radar = int.Parse(value);
				}else if(key == "shock"){
					unitType.stats.shock = int.Parse(value);
				}else if(key == "assault"){
					unitType.stats.assault = int.Parse(value);
				}else if(key == "cargo"){
					unitType.cargoLimit = int.Parse(value);
				}else if(key == "transport"){
					transport[unitType] = new List<string>(Split(value.ToLower()));
				}else if(key == "attack type"){
					unitType.stats.attackType = GameWeapons.GetCombatTypeByName(value.ToLower());
				}else if(key == "defense type"){
					unitType.stats.defenseType = GameWeapons.GetCombatTypeByName(value.ToLower());
				}else if(key == "weapon"){
					string[] parts = value.Split(" "[0]);
					Weapon weapon = new Weapon();
					weapon.weaponType = GameWeapons.GetWeaponTypeByName(parts[0].ToLower());
					weapon.damage[0] = byte.Parse(parts[1]);
					weapon.damage[1] = parts.Length > 2 ? byte.Parse(parts[2]) : weapon.damage[0];
					unitType.stats.weapons.Add(weapon);
				}else if(key == "defense"){
					string[] parts = value.Split(" "[0]);
					Defense defense = new Defense();
					defense.defenseType = GameWeapons.GetDefenseTypeByName(parts[0].ToLower());
					defense.val = sbyte.Parse(parts[1]);
					unitType.stats.defenses.Add(defense);
				}else if(key == "traits"){
					foreach(string s in Split(value)){
						if(s == "noPurchase"){
							unitType.noPurchase = true;
						}else if(s == "noEditor"){
							unitType.noEditor = true;
						}else if(s == "transportNaval"){
							unitType.transportNaval = true;
						}else if(s == "defaultTransportNaval"){
							unitType.transportNaval = true;
							App.defaultTransportNaval = unitType;
						}else if(s == "defaultTransportRail"){
							App.defaultTransportRail = unitType;
						}else if(s == "transportAir"){
							unitType.transportAir = true;
						}else if(s == "constructionSite"){
							App.constructionSite = unitType;
						}else if(s == "noSupply"){
							unitType.noSupply = true;
						}else if(s == "noCapture"){
							unitType.noCapture = true;
						}else if(s == "limitlessFuel"){
							unitType.limitlessFuel = true;
						}else if(s == "minelayer"){
							unitType.minelayer = true;
						}else if(s == "minesweeper"){
							unitType.minesweeper = true;
						}else if(s == "submerged"){
							unitType.submerged = true;
						}else if(s == "torpedo"){
							unitType.torpedo = true;
						}
					}
				}
			}
		}catch(Exception e){
			if(unitType != null){
				Debug.Log(unitType.name + " : " + e);
			}else{
				Debug.Log( e );
			}
		}

		reader.Close();

		foreach(KeyValuePair<UnitType,List<string>> kvp in transport){
			foreach(string s in kvp.Value){
				kvp.Key.transportTypes.Add( App.GetUnitTypeByName(s) );
			}
		}

		foreach(UnitType ut in App.unitTypes){
			ut.canTargetCombatType = new bool[3,GameWeapons.combatTypes.Count];

			foreach(Weapon wpn in ut.stats.weapons){
				if(wpn.weaponType == null){
					continue;
				}

				foreach(UnitCategory category in wpn.weaponType.categories){
					foreach(CombatType target in wpn.weaponType.targets){
						if(target.id != -1){
							ut.canTargetCombatType[ category.id, target.id ] = true;
						}else{
							for(int l = 0; l < GameWeapons.combatTypes.Count; l++){
								ut.canTargetCombatType[ category.id, l ] = true;
							}
						}
					}
				}
			}
		}
	}
}
