/*
 * Loads key = value text files into a dictionary and serves lookups, falling back to the key
 * itself when no text exists. Later loads and Add calls overwrite existing keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TextObject
{
	public Dictionary<string, string> textDict = new Dictionary<string, string>();
	
	public TextObject()
	{
	
	}

	public TextObject(string fileName, string pathName)
	{
		LoadText(fileName, pathName);
	}

	public TextObject(string fullPath)
	{
		LoadText(fullPath);
	}

	public void LoadText(string fileName, string pathName)
	{
		// Plain concatenation, so pathName needs its own trailing separator.
		LoadText(pathName+fileName);
	}

	public void LoadText(string fullPath)
	{
		if (!File.Exists(fullPath))
		{
			// A missing file is only logged, and the dictionary stays as it was.
			Debug.Log("Error: Text file not found: "+fullPath);
			return;
		}

		string key;
		string line;
		string text;
		int n;
		StreamReader reader = new StreamReader(fullPath);
		line = reader.ReadLine();
		while (line!=null)
		{
			if (line!=string.Empty)
			{
				// Lines starting with // are comments; the value splits at the first =, so values
				// may contain = and a bar turns into a line break.
				if (line.Length==1 || line.Substring(0, 2)!="//")//Single-character lines can't be comments
				{
					if (line.Contains("="))
					{
						n = line.IndexOf("=");
						key = line.Substring(0, n).Trim();
						text = line.Substring(n+1).Trim();
						text = text.Replace("|", "\n");
						if (textDict.ContainsKey(key))
						{
							textDict[key] = text;
						}
						else
						{
							textDict.Add(key, text);
						}
					}
				}
			}
			line = reader.ReadLine();
		}
		reader.Close();
	}

	public string Get(string key)
	{
		if (textDict.ContainsKey(key))
		{
			return textDict[key];
		}
		return key;
	}

	public bool ContainsKey(string key)
	{
		return textDict.ContainsKey(key);
	}

	public void Add(string key, string text)
	{
		if (textDict.ContainsKey(key))
		{
			textDict[key] = text;
		}
		else
		{
			textDict.Add(key, text);
		}
	}
}
