using UnityEngine;
using System.Collections.Generic;
using System.IO;

// The content packs from Data/contents.csv. Only the running base game and what no shop sells are owned here: a DLC becomes
// available when the platform or a validated serial says so.
public class ContentManager {
	public static Dictionary<string, Content> content = new Dictionary<string, Content>();

	public static void Load() {
		content.Clear();
		string[] lines = File.ReadAllLines(App.contentFolder + "Data/contents.csv");
		string[] headers = lines[0].Split(ReadDataCSV.separator[0]);
		for (int l = 1; l < lines.Length; l++) {
			if (lines[l].Trim() == string.Empty || lines[l].StartsWith("//")) {
				continue;
			}
			string[] data = lines[l].Split(ReadDataCSV.separator[0]);
			Content c = new Content();
			for (int i = 0; i < headers.Length && i < data.Length; i++) {
				string value = data[i].Trim();
				if (value == string.Empty) {
					continue;
				}
				switch (headers[i].Trim()) {
					case "name": c.name = value; break;
					case "type": c.type = (Content.types)System.Enum.Parse(typeof(Content.types), value); break;
					case "link": c.link = value; break;
					case "coordinates": c.coordinates = System.Array.ConvertAll(value.Split(ReadDataCSV.splitter[0]), int.Parse); break;
					case "password": c.password = value; break;
					case "shop": c.shop = value; break;
				}
			}
			if (c.type == Content.types.campaign) {
				c.icon = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/campaign_" + c.name.ToLower() + ".png", false, false);
				c.iconUnavailable = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/campaign_" + c.name.ToLower() + "_locked.png", false, false);
			}
			c.available = c.name == "Default" || c.shop == null;
			content[c.name] = c;
		}
	}

	public static Content GetContentByName(string name) {
		if (name != null && content.ContainsKey(name)) {
			return content[name];
		}
		return null;
	}

	public static bool IsContentAvailable(string name) {
		return IsContentAvailable(GetContentByName(name));
	}

	public static bool IsContentAvailable(Content c) {
		return c != null && c.available;
	}
}
