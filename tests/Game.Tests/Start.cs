using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game once per test run from the start's first scene, as the player does, with its docs folder in a temporary folder.
public static class Start
{
	public static readonly string docs = Path.Combine(Path.GetTempPath(), "wargame-tests-" + Guid.NewGuid().ToString("N")) + "/";
	public static string root;
	static bool started;

	public static void ToMenu()
	{
		if(!started)
		{
			started = true;
			root = AppDomain.CurrentDomain.BaseDirectory;
			while(!Directory.Exists(Path.Combine(root, "Content")))
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			root = root.TrimEnd('/') + "/";
			Engine.dataPath = root;
			Engine.docsPath = docs;
			Directory.CreateDirectory(docs);
			Scenes.Start();
			for(int i = 0; i < 50 && Engine.sceneName != "Menu"; i++)
				Frames(1);
		}
		else if(Engine.sceneName != "Menu")
		{
			for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && AI.running && Engine.sceneName == "Game"; )
				Frames(1);
			Engine.LoadScene("Menu");
		}
		Frames(5);
	}

	public static void Frames(int n)
	{
		Program.Run("frames " + n);
	}

	// frames until the state is reached: a load or the AI runs on its own thread, so the cap is a time, not a frame count
	public static void Until(Func<bool> done)
	{
		for (var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalSeconds < 60 && !done(); )
			Frames(1);
	}

	public static void Click(string target)
	{
		Program.Run("click " + target);
		Assert.True(ScriptedInput.lastClickMatched, "no control " + target);
	}

	public static List<string> Texts()
	{
		return GUIRecorder.last.Select(c => c.text).ToList();
	}
}
