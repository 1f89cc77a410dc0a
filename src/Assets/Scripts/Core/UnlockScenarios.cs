using UnityEngine;
using System.Collections.Generic;
using System.IO;

// Campaign scenarios unlocked for single play, kept as "campaign/scenario" lines in the docs folder's Settings/unlocked.dat.
public class UnlockScenarios {
	public static List<string> list = new List<string>();

	static string GetFile() {
		return App.docsFolder + "Settings/unlocked.dat";
	}

	public static void Load() {
		list.Clear();
		if (File.Exists(GetFile())) {
			list.AddRange(File.ReadAllLines(GetFile()));
		}
	}

	public static void Unlock(string campaign, string scenario) {
		Load();
		if (!list.Contains(campaign + "/" + scenario)) {
			list.Add(campaign + "/" + scenario);
			File.WriteAllLines(GetFile(), list.ToArray());
		}
	}

	public static void UnlockAll() {
		if (!Directory.Exists(App.contentFolder + "Campaigns/")) {
			return;
		}
		foreach (DirectoryInfo campaign in new DirectoryInfo(App.contentFolder + "Campaigns/").GetDirectories()) {
			foreach (DirectoryInfo scenario in campaign.GetDirectories()) {
				if (File.Exists(scenario.FullName + "/scenario" + App.extensionScenario)) {
					Unlock(campaign.Name, scenario.Name);
				}
			}
		}
	}
}
