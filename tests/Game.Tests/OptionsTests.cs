using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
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

	// A press inside a slider sets the value at that point: the scroll speed (0 to 30) at four fifths of its slider
	[Fact]
	public void ASliderClickedAtAPointSetsItsSettingWhichIsReadBackAtTheNextStart()
	{
		Start.ToMenu();
		float before = Settings.scrollSpeed;
		Start.Click("Options");
		Start.Click("options_game");
		Rect slider = GUIRecorder.last.Where(c => c.kind == "HorizontalSlider").ElementAt(2).rect;
		Start.Click("@" + (slider.x + slider.width * 0.8f) + "," + slider.center.y);
		Start.Click("Close");
		Settings.scrollSpeed = before;
		Settings.Load();
		Assert.Equal(24f, Settings.scrollSpeed, 1);
		Settings.scrollSpeed = before;
		Settings.Save();
	}
}
