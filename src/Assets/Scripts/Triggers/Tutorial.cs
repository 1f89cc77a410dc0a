/*
 * Keeps static tutorial state: a level and a dictionary of advice keys that have been closed.
 * AdviceValid shows an advice only when tutorials are on or display is forced, its level is at
 * most the current level, and it has not been closed yet. Save and Load store a binary file of the
 * app version, the level, and then key/flag pairs until the end of the file. Load adds entries to
 * the current dictionary, so it expects that dictionary to be empty.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Tutorial
{
	private static int level = 0;

	private static Dictionary<string, bool> tutorial = new Dictionary<string, bool>();

	public static string version;

	public static bool AdviceValid(string advice, int lvl)
	{
		return AdviceValid(advice, lvl, false);
	}

	public static bool AdviceValid(string advice, int lvl, bool forceDisplay)
	{
		if (Settings.tutorial || forceDisplay)
		{
			if (lvl <= level)
			{
				if (!tutorial.ContainsKey(advice))
				{
					return true;
				}
			}
		}
		return false;
	}

	public static void AdviceClose(string advice)
	{
		// Dictionary.Add throws on a duplicate key, so each advice can be closed only once. The
		// change is kept in memory until Save runs.
		tutorial.Add(advice, true);
	}

	public static void Save()
	{
		FileStream fileStream = new FileStream(App.docsFolder + "Settings/tutorial.dat", FileMode.Create);
		BinaryWriter binaryWriter = new BinaryWriter(fileStream);
		binaryWriter.Write(App.version);
		binaryWriter.Write(level);
		foreach (KeyValuePair<string, bool> keyValuePair in tutorial)
		{
			binaryWriter.Write(keyValuePair.Key);
			binaryWriter.Write(keyValuePair.Value);
		}
		binaryWriter.Close();
		fileStream.Close();
	}

	public static void Load()
	{
		if (!File.Exists(App.docsFolder + "Settings/tutorial.dat"))
		{
			return;
		}
		FileStream fileStream = new FileStream(App.docsFolder + "Settings/tutorial.dat", FileMode.Open);
		BinaryReader binaryReader = new BinaryReader(fileStream);
		version = binaryReader.ReadString();
		level = binaryReader.ReadInt32();
		// Reads key/flag pairs until the stream position reaches the file length. The write order
		// in Save has to match.
		while (fileStream.Length > fileStream.Position)
		{
			tutorial.Add(binaryReader.ReadString(), binaryReader.ReadBoolean());
		}
		binaryReader.Close();
		fileStream.Close();
	}

	public static void SetLevel(int lvl)
	{
		Debug.Log("TUTORIAL LEVEL SET TO " + lvl);
		level = lvl;
		// A level change is written to disk at once, together with the closed advice collected so
		// far.
		Save();
	}

	public static int GetLevel()
	{
		return level;
	}

	public static void Reset()
	{
		// Reset clears only memory; the file keeps its old contents until the next Save.
		tutorial.Clear();
		level = 0;
	}
}
