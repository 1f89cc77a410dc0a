using System;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

// The start: does the Unity player's part. It composes the scenes by name, runs the frame loop and
// answers an input script (one command a line: click, type, key, mouse, drag, frames, print, quit).
public static class Program
{
	public static int Main(string[] args)
	{
		string script = null;
		Engine.dataPath = Directory.GetCurrentDirectory();
		Engine.docsPath = Path.Combine(Directory.GetCurrentDirectory(), "Docs");
		for(int i = 0; i + 1 < args.Length; i++)
		{
			if(args[i] == "--data")
				Engine.dataPath = Path.GetFullPath(args[++i]);
			else if(args[i] == "--docs")
				Engine.docsPath = Path.GetFullPath(args[++i]);
			else if(args[i] == "--server")
				Scenes.server = args[++i];
			else if(args[i] == "--script")
				script = args[++i];
			else if(args[i] == "-screen-width")
				Screen.SetResolution(int.Parse(args[++i]), Screen.height, true);
			else if(args[i] == "-screen-height")
				Screen.SetResolution(Screen.width, int.Parse(args[++i]), true);
		}
		Engine.docsPath = Engine.docsPath.TrimEnd('/') + "/";
		Directory.CreateDirectory(Engine.docsPath);
		Scenes.Start();
		if(script == null)
		{
			while(!Engine.quitRequested)
				Engine.RunFrame();
			return 0;
		}
		TextReader reader = script == "-" ? Console.In : new StringReader(File.ReadAllText(script));
		string line;
		while((line = reader.ReadLine()) != null && !Engine.quitRequested)
		{
			line = line.Trim();
			if(line.Length == 0 || line.StartsWith("//"))
				continue;
			if(!Run(line))
				break;
		}
		return 0;
	}

	public static bool Run(string line)
	{
		Console.WriteLine("> " + line);
		string[] words = line.Split(new[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch(words[0])
		{
		case "click":
			ScriptedInput.Hover(rest);
			Engine.RunFrame();
			ScriptedInput.Click(rest);
			Engine.RunFrame();
			if(!ScriptedInput.lastClickMatched && Scenes.Text(rest) != rest)
			{
				ScriptedInput.Hover(Scenes.Text(rest));
				Engine.RunFrame();
				ScriptedInput.Click(Scenes.Text(rest));
				Engine.RunFrame();
			}
			if(!ScriptedInput.lastClickMatched)
				Console.WriteLine("no control '" + rest + "'");
			break;
		case "type":
			ScriptedInput.Type(rest);
			Engine.RunFrame();
			break;
		case "key":
			foreach(string k in rest.Split(' '))
				ScriptedInput.Key((KeyCode)Enum.Parse(typeof(KeyCode), k, true));
			Engine.RunFrame();
			break;
		case "mouse":
			string[] p = rest.Split(' ');
			ScriptedInput.Mouse(float.Parse(p[0]), float.Parse(p[1]), p.Length > 2 ? int.Parse(p[2]) : -1);
			foreach(string k in p.Skip(3))
				ScriptedInput.HoldKey((KeyCode)Enum.Parse(typeof(KeyCode), k, true));
			Engine.RunFrame();
			break;
		case "drag":
			string[] d = rest.Split(' ');
			Vector2 from = new Vector2(float.Parse(d[0]), float.Parse(d[1])), to = new Vector2(float.Parse(d[2]), float.Parse(d[3]));
			ScriptedInput.Mouse(from.x, from.y);
			Engine.RunFrame();
			ScriptedInput.Hold(0);
			Engine.RunFrame();
			for(int n = 1; n <= 5; n++)
			{
				Vector2 m = Vector2.Lerp(from, to, n / 5f);
				ScriptedInput.Mouse(m.x, m.y);
				Engine.RunFrame();
			}
			ScriptedInput.Release();
			Engine.RunFrame();
			break;
		case "frames":
			for(int n = int.Parse(rest); n > 0 && !Engine.quitRequested; n--)
				Engine.RunFrame();
			break;
		case "print":
			foreach(GUIRecorder.Control c in GUIRecorder.last)
				Console.WriteLine(string.Format("  {0} [{1},{2},{3},{4}] \"{5}\"{6}{7}", c.kind, c.rect.x, c.rect.y, c.rect.width, c.rect.height, c.text,
					string.IsNullOrEmpty(c.tooltip) ? "" : " tooltip \"" + c.tooltip + "\"", string.IsNullOrEmpty(c.image) ? "" : " image " + c.image));
			break;
		case "quit":
			return false;
		default:
			Console.WriteLine("unknown command '" + words[0] + "'");
			break;
		}
		return true;
	}
}
