/*
 * Exports every unit type in App.unitTypes to Data/units.csv as a header plus one row per type, in
 * list order. Cells are separated by semicolons, and every cell, including the last, is closed by
 * one. Multi-valued cells join their items with "," or ", ", and each item keeps its trailing
 * separator. Missing, null or non-positive optional values leave the cell empty, so the row keeps
 * the header's 58-column layout.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

public class WriteDataCSV
{
	public static void WriteUnits()
	{
		// The mod's folder replaces the resources folder whenever App.mod is set. The file name is
		// appended with no separator, so the folder string must already end in one.
		string path = App.resourcesFolder;

		if (App.mod != null) {
			path = App.mod.folder;
		}

		// Passing false for append truncates any existing units.csv instead of adding to it.
		StreamWriter streamWriter = new StreamWriter(path + "Data/units.csv", false, Encoding.UTF8);
		// Header of 58 columns. Every row below appends its cells in exactly this order, so adding
		// or moving a column means changing both places.
		string value = "name;id;order;factions;category;class;models;counter;miniature;idleEffect;moveEffect;rotationEffect;weaponEffect;antiSubEffect;antiAirEffect;chassis;available;expire;series;cost;supply;production;mp;ap;steps;fuel;strength;range;LOS;radar;shock;assault;bombardment;blast;cargo;carrier;transport;switch;spawn;torpedo;attack type;defense type;inf att;veh att;air sml att; air lrg att; nav sml att; nav lrg att; sub att;inf def;veh def;land def;bomb def;air def;nav def;torp def;traits;specialisation";
		streamWriter.WriteLine(value);
		for (int i = 0; i < App.unitTypes.Count; i++) {
			UnitType unitType = App.unitTypes[i];
			// Each row is rebuilt from an empty string and written once it is complete.
			value = string.Empty;
			value = value + unitType.name + ";";
			value = value + unitType.id + ";";
			// The order column is the type's position in App.unitTypes, which can differ from its
			// id.
			value = value + i + ";";
			// Only counts are compared. A type listing fewer faction types than exist gets its
			// names joined by ", ". With 5 factions in total and 2 listed, the cell is "A, B, ".
			// Otherwise the cell reads "all".
			if (unitType.factionTypes.Count < App.factionTypes.Count) {
				foreach (FactionType factionType in unitType.factionTypes) {
					value = value + factionType.name + ", ";
				}
				value += ";";
			} else {
				value += "all;";
			}
			value = value + unitType.category.name + ";";
			value = value + unitType.uClass.name + ";";
			// Each model is written as "model x y, " from positionOffset at the same index, so
			// positionOffset needs at least as many entries as model.
			for (int j = 0; j < unitType.model.Count; j++) {
				string text = value;
				value = string.Concat(new object[] {
					text,
					unitType.model[j],
					" ",
					unitType.positionOffset[j].x,
					" ",
					unitType.positionOffset[j].y,
					", "
				});
			}
			value += ";";
			value = value + unitType.counter + ";";
			value = value + unitType.miniature + ";";
			if (unitType.idleEffect != null) {
				string text = value;
				// Concatenating the char ',' with a string inserts a literal comma, giving
				// "name,offset". Move and rotation effects below write only the name, with no
				// offset.
				value = text + unitType.idleEffect.name + ',' + unitType.idleEffectOffset + ";";
			} else {
				value += ";";
			}
			if (unitType.moveEffect != null) {
				value = value + unitType.moveEffect.name + ";";
			} else {
				value += ";";
			}
			if (unitType.rotationEffect != null) {
				value = value + unitType.rotationEffect.name + ";";
			} else {
				value += ";";
			}
			if (unitType.weaponEffect != null) {
				string text = value;
				value = text + unitType.weaponEffect.name + ',' + unitType.weaponEffectOffset + ";";
			} else {
				value += ";";
			}
			if (unitType.antiSubEffect != null) {
				string text = value;
				value = text + unitType.antiSubEffect.name + ',' + unitType.antiSubEffectOffset + ";";
			} else {
				value += ";";
			}
			if (unitType.antiAirEffect != null) {
				string text = value;
				value = text + unitType.antiAirEffect.name + ',' + unitType.antiAirEffectOffset + ";";
			} else {
				value += ";";
			}
			// The available column takes stats.date, and cost takes only the first entry of
			// stats.costs.
			value = value + unitType.chassis.name + ";";
			value = value + unitType.stats.date + ";";
			value = value + unitType.stats.expire + ";";
			value = value + unitType.series + ";";
			value = value + unitType.stats.costs[0] + ";";
			// Supply is picked by category index: air uses supply[2], naval uses supply[1] and the
			// rest use supply[0]. Air is tested first, so it wins if both checks pass.
			if (unitType.category.IsCategory(App.categories.air)) {
				value = value + unitType.stats.supply[2] + ";";
			}
			else if (unitType.category.IsCategory(App.categories.naval)) {
				value = value + unitType.stats.supply[1] + ";";
			}
			else {
				value = value + unitType.stats.supply[0] + ";";
			}
			// Production is written as "value, category name" only when productionValue is above
			// zero; otherwise the cell is empty.
			if (unitType.stats.productionValue > 0) {
				string text = value;
				value = string.Concat(new object[] {
					text,
					unitType.stats.productionValue,
					", ",
					unitType.stats.productionCategory.name,
					";"
				});
			} else {
				value += ";";
			}
			// mp, ap and steps are always written, even when zero. fuel, range, radar, shock,
			// assault, bombardment, blast and cargo are left blank at zero or below.
			value = value + unitType.stats.mp + ";";
			value = value + unitType.stats.ap + ";";
			value = value + unitType.stats.steps + ";";
			if (unitType.stats.fuel > 0) {
				value = value + unitType.stats.fuel + ";";
			} else {
				value += ";";
			}
			value = value + unitType.stats.strength + ";";
			if (unitType.stats.range > 0) {
				value = value + unitType.stats.range + ";";
			} else {
				value += ";";
			}
			value = value + unitType.stats.LOS + ";";
			if (unitType.stats.radar > 0) {
				value = value + unitType.stats.radar + ";";
			} else {
				value += ";";
			}
			if (unitType.stats.shock > 0) {
				value = value + unitType.stats.shock + ";";
			} else {
				value += ";";
			}
			if (unitType.stats.assault > 0) {
				value = value + unitType.stats.assault + ";";
			} else {
				value += ";";
			}
			if (unitType.stats.bombardment > 0) {
				value = value + unitType.stats.bombardment + ";";
			} else {
				value += ";";
			}
			if (unitType.stats.blast > 0) {
				value = value + unitType.stats.blast + ";";
			} else {
				value += ";";
			}
			if (unitType.cargoLimit > 0) {
				value = value + unitType.cargoLimit + ";";
			} else {
				value += ";";
			}
			// The carrier cell holds the class names followed by the type names, each ending in
			// ",". Either list may be null and is then skipped.
			if (unitType.carrierClasses != null) {
				foreach (UnitClass unitClass in unitType.carrierClasses) {
					value = value + unitClass.name + ",";
				}
			}
			if (unitType.carrierTypes != null) {
				foreach (UnitType unitType2 in unitType.carrierTypes) {
					value = value + unitType2.name + ",";
				}
			}
			value += ";";
			// transportTypes is enumerated without a null check, so it must be non-null for every
			// type.
			foreach (UnitType unitType2 in unitType.transportTypes) {
				value = value + unitType2.name + ", ";
			}
			value += ";";
			// Each switch entry writes the key's enum name, then ":targetName" when its SwitchType
			// is non-null. Entries end in ", ", as in "a:X, b, ".
			foreach (KeyValuePair<AbilitySwitch.types, SwitchType> keyValuePair in unitType.switchTypes)
			{
				value += keyValuePair.Key.ToString();
				if (keyValuePair.Value != null)
				{
					value = value + ":" + keyValuePair.Value.unitType.name + ", ";
				}
				else
				{
					value += ", ";
				}
			}
			value += ";";
			if (unitType.spawn != null) {
				value = value + unitType.spawn.name + ";";
			} else {
				value += ";";
			}
			// A torpedo count of -1 means none and leaves the cell blank. Any other count, 0
			// included, writes "count, range, damage".
			if (unitType.torpedos != -1) {
				string text = value;
				value = string.Concat(new object[] {
					text,
					unitType.torpedos,
					", ",
					unitType.torpedoRange,
					", ",
					unitType.torpedoDamage,
					";"
				});
			} else {
				value += ";";
			}
			value = value + unitType.stats.attackType.name + ";";
			value = value + unitType.stats.defenseType.name + ";";
			// There is one slot per attack column, filled by exact weaponType name. Unknown names
			// are skipped, and a later weapon with the same name overwrites an earlier one.
			string[] array = new string[7];
			foreach (Weapon weapon in unitType.stats.weapons) {
				int num = -1;
				if (weapon.weaponType.name == "infantry_attack") {
					num = 0;
				}
				if (weapon.weaponType.name == "vehicle_attack") {
					num = 1;
				}
				if (weapon.weaponType.name == "air_small_attack") {
					num = 2;
				}
				if (weapon.weaponType.name == "air_large_attack") {
					num = 3;
				}
				if (weapon.weaponType.name == "naval_small_attack") {
					num = 4;
				}
				if (weapon.weaponType.name == "naval_large_attack") {
					num = 5;
				}
				if (weapon.weaponType.name == "submarine_attack") {
					num = 6;
				}
				if (num != -1) {
					// A damage pair such as {2, 4} is written as "2-4". Equal values such as {3,
					// 3} collapse to "3".
					if (weapon.damage[0] != weapon.damage[1]) {
						array[num] = weapon.damage[0] + "-" + weapon.damage[1];
					} else {
						array[num] = weapon.damage[0].ToString();
					}
				}
			}
			// Unfilled slots are null, and concatenating null yields an empty string, so they
			// become empty cells. The seven cells follow the header's attack column order.
			for (int k = 0; k < 7; k++) {
				value = value + array[k] + ";";
			}
			// Defense slots are matched by defenseType name and hold only the defense's val. Index
			// 6 ("submarine_defense") falls under the header's "torp def" column.
			string[] array2 = new string[7];
			foreach (Defense defense in unitType.stats.defenses) {
				int num2 = -1;
				if (defense.defenseType.name == "infantry_defense") {
					num2 = 0;
				}
				if (defense.defenseType.name == "vehicle_defense") {
					num2 = 1;
				}
				if (defense.defenseType.name == "land_defense") {
					num2 = 2;
				}
				if (defense.defenseType.name == "bombard_defense") {
					num2 = 3;
				}
				if (defense.defenseType.name == "air_defense") {
					num2 = 4;
				}
				if (defense.defenseType.name == "naval_defense") {
					num2 = 5;
				}
				if (defense.defenseType.name == "submarine_defense") {
					num2 = 6;
				}
				if (num2 != -1) {
					array2[num2] = defense.val.ToString();
				}
			}
			for (int l = 0; l < 7; l++) {
				value = value + array2[l] + ";";
			}
			// The traits cell lists each set flag as "token," in this fixed order, so the cell can
			// end with a trailing comma.
			if (unitType.noPurchase) {
				value += "noPurchase,";
			}
			if (unitType.noEditor) {
				value += "noEditor,";
			}
			// The defaultTransportNaval and defaultTransportRail tags are found by comparing ids
			// with App's default types, so both defaults must be non-null.
			if (App.defaultTransportNaval.id == unitType.id) {
				value += "defaultTransportNaval,";
			}
			if (unitType.transportNaval) {
				value += "transportNaval,";
			}
			if (App.defaultTransportRail.id == unitType.id) {
				value += "defaultTransportRail,";
			}
			if (unitType.transportAir) {
				value += "transportAir,";
			}
			if (unitType.submerged) {
				value += "submerged,";
			}
			if (unitType.submergable) {
				value += "submergable,";
			}
			if (unitType.camouflaged) {
				value += "camouflaged,";
			}
			if (unitType.airborne) {
				value += "airborne,";
			}
			if (unitType.explosives) {
				value += "explosives,";
			}
			if (unitType.bridgeBuilder) {
				value += "bridgeBuilder,";
			}
			if (unitType.weakFlanks) {
				value += "weakFlanks,";
			}
			if (unitType.tunneling) {
				value += "tunneling,";
			}
			if (unitType.concealable) {
				value += "concealable,";
			}
			if (unitType.minelayer) {
				value += "minelayer,";
			}
			if (unitType.minesweeper) {
				value += "minesweeper,";
			}
			if (unitType.minelayer) {
				value += "minelayer,";
			}
			if (unitType.kamikaze) {
				value += "kamikaze,";
			}
			if (unitType.singleShot) {
				value += "singleShot,";
			}
			if (unitType.tunnel) {
				value += "tunnel,";
			}
			if (unitType.noSupply) {
				value += "noSupply,";
			}
			if (unitType.defensiveFire) {
				value += "defensiveFire,";
			}
			if (unitType.torpedo) {
				value += "torpedo,";
			}
			if (unitType.fixedFire) {
				value += "fixedFire,";
			}
			if (unitType.fixedBase) {
				value += "fixedBase,";
			}
			if (unitType.fixedFacing) {
				value += "fixedFacing,";
			}
			if (unitType.entrenchSupport) {
				value += "entrenchSupport,";
			}
			if (unitType.landingCraft) {
				value += "landingCraft,";
			}
			if (unitType.highRiskReturn) {
				value += "highRiskReturn,";
			}
			if (unitType.guerrilla) {
				value += "guerrilla,";
			}
			if (unitType.quickRetreat) {
				value += "quickRetreat,";
			}
			if (unitType.defensive) {
				value += "defensive,";
			}
			if (unitType.noCapture) {
				value += "noCapture,";
			}
			// The limitlessFuel flag is written under the token "floatPlane".
			if (unitType.limitlessFuel) {
				value += "floatPlane,";
			}
			if (unitType.marines) {
				value += "marines,";
			}
			if (unitType.firstStrike) {
				value += "firstStrike,";
			}
			if (unitType.unreliable) {
				value += "unreliable,";
			}
			if (unitType.autoEntrench) {
				value += "autoEntrench,";
			}
			if (unitType.noRepair) {
				value += "noRepair,";
			}
			if (unitType.banzai) {
				value += "banzai,";
			}
			if (unitType.specOps) {
				value += "specOps,";
			}
			if (unitType.healer) {
				value += "healer,";
			}
			if (unitType.broadside) {
				value += "broadside,";
			}
			if (unitType.supplyResilient) {
				value += "supplyResilient,";
			}
			if (unitType.noWreck) {
				value += "noWreck,";
			}
			if (unitType.noUpgrade) {
				value += "noUpgrade,";
			}
			if (unitType.sonar) {
				value += "sonar,";
			}
			if (unitType.swimmer) {
				value += "swimmer,";
			}
			if (unitType.noEntrench) {
				value += "noEntrench,";
			}
			if (unitType.lightTreaded) {
				value += "lightTreaded,";
			}
			if (unitType.armouredCargo) {
				value += "armouredCargo,";
			}
			// noAAFire is written only when the unit's class has AAFire set and the type itself
			// does not.
			if (unitType.uClass.AAFire && !unitType.AAFire) {
				value += "noAAFire,";
			}
			if (unitType.torpedoImmune) {
				value += "torpedoImmune,";
			}
			if (unitType.hardToHit) {
				value += "hardToHit,";
			}
			if (unitType.rearAttack) {
				value += "rearAttack,";
			}
			if (unitType.slowRepair) {
				value += "slowRepair,";
			}
			if (unitType.staticFire) {
				value += "staticFire,";
			}
			if (unitType.hangar) {
				value += "hangar,";
			}
			if (unitType.dogfighter) {
				value += "dogfighter,";
			}
			if (unitType.interceptor) {
				value += "interceptor,";
			}
			if (unitType.groundAttack) {
				value += "groundAttack,";
			}
			value += ";";
			// Specialisation is the last cell, holding a name or left empty.
			if (unitType.specialisation != null) {
				value = value + unitType.specialisation.name + ";";
			} else {
				value += ";";
			}
			streamWriter.WriteLine(value);
		}
		// Closing the writer flushes the buffered rows to the file and releases it.
		streamWriter.Close();
	}
}
