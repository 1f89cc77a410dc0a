using System.IO;
using Xunit;

public class OptionsTests
{
	[Fact]
	public void AChangedSettingIsSavedUnderSettingsAndReadBackAtTheNextStart()
	{
		Start.ToMenu();
		bool before = Settings.autoNews;
		Start.Click("Options");
		Start.Click("options_auto_news");
		Start.Click("Close");
		Assert.True(File.Exists(Start.docs + "Settings/options.dat"));
		Settings.autoNews = before;
		Settings.Load();
		Assert.Equal(!before, Settings.autoNews);
		Settings.autoNews = before;
		Settings.Save();
	}
}
