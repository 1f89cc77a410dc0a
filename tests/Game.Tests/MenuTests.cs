using System.IO;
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
}
