using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

// The scenes the game loads by name, composed from the game's own classes, and the prefab table for Resources.Load.
public static class Scenes
{
	public static string server = "http://127.0.0.1:8080/";

	static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();

	public static void Start()
	{
		Engine.composeScene = Compose;
		Engine.prefabTable = path => prefabs.ContainsKey(path) ? prefabs[path] : null;
		Engine.LoadScene("Launcher");
	}

	public static string Text(string target)
	{
		return target;
	}

	static void Compose(string name)
	{
		switch(name)
		{
		default:
			Debug.LogWarning("The start has no scene " + name);
			break;
		}
	}
}
