using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.StandIn;
using Xunit;

public class MenuTests
{
	[Fact]
	public void TheStartReachesTheMainMenuWithItsButtonsAndVersion()
	{
		Start.ToMenu();
		Assert.Equal("Menu", Engine.sceneName);
		Assert.Contains("Singleplayer", Start.Texts());
		Assert.Contains("Editor", Start.Texts());
		Assert.Contains(Start.Texts(), t => t.StartsWith(App.appName + " (Version " + App.version));
	}

	[Fact]
	public void AModFolderShowsInTheLauncher()
	{
		Start.ToMenu();
		Directory.CreateDirectory(Start.docs + "Mods/Panzer");
		File.WriteAllText(Start.docs + "Mods/Panzer/mod.txt", "name = Panzer Mod\ndescription = More tanks\n");
		Engine.LoadScene("Launcher");
		Start.Frames(2);
		Assert.Contains("Panzer Mod", Start.Texts());
		Assert.Contains("Original Game", Start.Texts());
		// each box's CONTINUE on the screen (a click there starts the Init scene again, which one test run can't: the player's script clicks it)
		Assert.Equal(2, GUIRecorder.last.Count(c => c.text == "CONTINUE" && c.rect.xMax <= UnityEngine.Screen.width && c.rect.yMax <= UnityEngine.Screen.height && c.rect.yMin >= 0));
		Directory.Delete(Start.docs + "Mods", true);
	}

	[Fact]
	public void ALanguageFlagSwitchesTheTextsAndTheChoiceIsSaved()
	{
		Start.ToMenu();
		Start.Click("language_tooltip_german");
		Start.Frames(1);
		Assert.Contains("Einzelspieler", Start.Texts());
		App.language = "english";
		Settings.Load();
		Assert.Equal("german", App.language);
		Start.Click("language_tooltip_english");
		Start.Frames(1);
		Assert.Contains("Singleplayer", Start.Texts());
	}

	// The main menu and the options' tabs show texts, not keys (a tooltip is a key that has a text; of the files' tabs, whose lists show the saved files' own names, their buttons); the German flag switches them
	[Fact]
	public void TheMenuAndTheOptionsShowTextsNotKeysInEnglishAndInGerman()
	{
		Start.ToMenu();
		try
		{
			foreach(string[] language in new[] { new[] { "language_tooltip_english", "Options", "Game", "Video", "Audio", "Files", "Replays", "Close" }, new[] { "language_tooltip_german", "Optionen", "Spiel", "Grafik", "Audio", "Dateien", "Aufzeichnungen", "Schließen" } })
			{
				Program.Run("click " + language[0]);
				Start.Frames(1);
				NoKeys(false);
				Start.Click(language[1]);
				for(int tab = 2; tab < 7; tab++)
				{
					Start.Click(language[tab]);
					Start.Frames(1);
					NoKeys(tab > 4);
				}
				Start.Click(language[7]);
			}
		}
		finally
		{
			Program.Run("click language_tooltip_english");
			Start.Frames(1);
		}
		Assert.Contains("Singleplayer", Start.Texts());
	}

	static void NoKeys(bool buttonsOnly)
	{
		Regex key = new Regex("^[a-z0-9]+(_[a-z0-9]+)+$");
		Assert.DoesNotContain(GUIRecorder.last, c => key.IsMatch(c.text ?? "") && (!buttonsOnly || c.kind == "Button" || c.kind == "Toolbar"));
		Assert.DoesNotContain(GUIRecorder.last, c => key.IsMatch(c.tooltip ?? "") && !Localisation.mainDict.ContainsKey(c.tooltip));
	}
}
