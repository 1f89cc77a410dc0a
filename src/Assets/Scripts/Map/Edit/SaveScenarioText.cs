/*
 * Exports the scenario's translatable strings for the current language to a key = value text file.
 * The file has sections for name, description, briefings, objectives, unit and hex names, spawned
 * unit names, trigger popups and outcome events. Each value is flattened onto one line, with line
 * breaks turned into bars or spaces, matching the format TextObject reads back, where bars become
 * line breaks again.
 */
using UnityEngine;
using System.IO;

public class SaveScenarioText
{
	public static void Save(string path)
	{
		// The file is named text_ plus the language and sits in the given folder; false overwrites
		// any existing file, and the file is written as UTF-8.
		StreamWriter writer = new StreamWriter(path+"/text_"+App.language+".txt", false, System.Text.Encoding.UTF8);
		writer.WriteLine("// NAME");
		writer.WriteLine("scenario_name = "+Localisation.GetLocalScenarioText("scenario_name"));
		writer.WriteLine(string.Empty);

		writer.WriteLine("// DESCRIPTION");
		string descr = Localisation.GetLocalScenarioText("scenario_descr");
		writer.WriteLine("scenario_descr = "+LineBreakReplace(descr));
		writer.WriteLine(string.Empty);

		writer.WriteLine("// BRIEFINGS");
		foreach (Alliance alliance in App.game.scenario.alliances)
		{
			int p=0;
			foreach (BriefingPage page in alliance.briefing)
			{
				// The page index restarts at 0 for each alliance, so alliance 2's third page is
				// briefing_2_2.
				string id = "briefing_"+alliance.id+"_"+p;
				writer.WriteLine(id+" = "+LineBreakReplace(page.text));
				p++;
			}
		}
		writer.WriteLine(string.Empty);

		writer.WriteLine("// OBJECTIVES");
		foreach (Alliance alliance in App.game.scenario.alliances)
		{
			int o=0;
			foreach (Objective o1 in alliance.objectives)
			{
				string id = "objective_"+alliance.id+"_"+o;
				// Objective text turns its line breaks into spaces, while awards keep them as
				// bars.
				writer.WriteLine(id+" = "+LineBreakRemove(o1.text));
				if (!string.IsNullOrEmpty(o1.award))
				{
					id = "objective_"+alliance.id+"_"+o+"_award";
					writer.WriteLine(id+" = "+LineBreakReplace(o1.award));
				}
				o++;
			}
			// Reset so secondary objectives are numbered from 0 as objective2_<alliance>_<index>.
			o=0;
			foreach (Objective o2 in alliance.objectives2)
			{
				string id = "objective2_"+alliance.id+"_"+o;
				writer.WriteLine(id+" = "+LineBreakRemove(o2.text));
				if (!string.IsNullOrEmpty(o2.award))
				{
					id = "objective2_"+alliance.id+"_"+o+"_award";
					writer.WriteLine(id+" = "+LineBreakReplace(o2.award));
				}
				o++;
			}
		}
		writer.WriteLine(string.Empty);

		writer.WriteLine("// UNIT NAMES");
		foreach (Unit unit in App.game.scenario.state.units)
		{
			if (unit.history.customName!=string.Empty)
			{
				writer.WriteLine("unit_"+unit.id+" = "+unit.history.customName);
			}
		}
		writer.WriteLine(string.Empty);

		writer.WriteLine("// HEX NAMES");
		for (int h=0; h<App.game.scenario.hexes.Length; h++)
		{
			Hex hex = App.game.scenario.hexes[h];
			if (hex.customName!=string.Empty)
			{
				writer.WriteLine("hex_"+hex.id+" = "+hex.customName);
			}
		}
		writer.WriteLine(string.Empty);

		writer.WriteLine("// SPAWNED UNIT NAMES");
		foreach (Trigger trigger in App.game.scenario.triggers)
		{
			foreach (TriggerEffect effect in trigger.effects)
			{
				if (effect.type==TriggerEffectType.SpawnUnit)
				{
					string id = "spawn_name_"+effect.id;
					// Spawned names are written only when a localised entry already exists for
					// that effect.
					if (Localisation.scenarioDict.ContainsKey(id))
					{
						id = id+" = "+Localisation.GetLocalScenarioText(id);
						writer.WriteLine(id);
					}
				}
			}
		}
		writer.WriteLine(string.Empty);

		writer.WriteLine("// TRIGGER TEXTS");
		foreach (Trigger trigger in App.game.scenario.triggers)
		{
			foreach (TriggerEffect effect in trigger.effects)
			{
				if (effect.type==TriggerEffectType.EventPopup)
				{
					// Event and dialog popups always write both title and text keys, built from
					// the trigger and effect ids, e.g. event_trigger_4_7_title.
					string id = "event_trigger_"+trigger.id+"_"+effect.id+"_title";
					id = id+" = "+LineBreakReplace(Localisation.GetLocalScenarioText(id));
					writer.WriteLine(id);
					id = "event_trigger_"+trigger.id+"_"+effect.id+"_text";
					id = id+" = "+LineBreakReplace(Localisation.GetLocalScenarioText(id));
					writer.WriteLine(id);
				}
				else if (effect.type==TriggerEffectType.DialogPopup)
				{
					string id = "dialog_trigger_"+trigger.id+"_"+effect.id+"_title";
					id = id+" = "+LineBreakReplace(Localisation.GetLocalScenarioText(id));
					writer.WriteLine(id);
					id = "dialog_trigger_"+trigger.id+"_"+effect.id+"_text";
					id = id+" = "+LineBreakReplace(Localisation.GetLocalScenarioText(id));
					writer.WriteLine(id);
				}
			}
		}
		writer.WriteLine(string.Empty);

		writer.WriteLine("// OUTCOME EVENTS");
		foreach (Alliance alliance in App.game.scenario.alliances)
		{
			// Up to five outcome events per alliance are checked; a title or text is written only
			// if its key exists and is not empty.
			for (int o=0; o<5; o++)
			{
				string id = "outcome_"+alliance.id+"_"+o+"_title";
				if (Localisation.scenarioDict.ContainsKey(id) && Localisation.GetLocalScenarioText(id)!=string.Empty)
				{
					writer.WriteLine(id+" = "+LineBreakReplace(Localisation.GetLocalScenarioText(id)));
				}
				id = "outcome_"+alliance.id+"_"+o+"_text";
				if (Localisation.scenarioDict.ContainsKey(id) && Localisation.GetLocalScenarioText(id)!=string.Empty)
				{
					writer.WriteLine(id+" = "+LineBreakReplace(Localisation.GetLocalScenarioText(id)));
				}
			}
		}

		writer.Close();
	}

	//Replaces linebreaks with lines
	private static string LineBreakReplace(string text)
	{
		text = text.Replace("\n", "|");
		text = text.Replace("\r", "|");
		return text;
	}

	//Replaces linebreaks with spaces
	private static string LineBreakRemove(string text)
	{
		text = text.Replace("\n", " ");
		text = text.Replace("\r", " ");
		return text;
	}
}
