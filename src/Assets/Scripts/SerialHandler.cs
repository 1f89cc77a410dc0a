using System.Collections.Generic;
using System.IO;

public static class SerialHandler
{
	public static bool windowsTest = false;
	public static bool macTest = false;

	public static Dictionary<string, string> serials = new Dictionary<string, string>();

	const string pbemName = "PBEM";

	static string GetFileName()
	{
		return App.docsFolder + "Settings/serials.dat";
	}

	public static void LoadSerials()
	{
		serials.Clear();
		if (!File.Exists(GetFileName()))
		{
			return;
		}
		foreach (string line in File.ReadAllLines(GetFileName()))
		{
			int idx = line.IndexOf("=");
			if (idx > 0)
			{
				serials[line.Substring(0, idx)] = line.Substring(idx + 1).Trim();
			}
		}
		if (serials.ContainsKey(pbemName))
		{
			App.PBEMContent.serial = serials[pbemName];
		}
	}

	public static void SaveSerials()
	{
		serials[pbemName] = App.PBEMContent.serial;
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> pair in serials)
		{
			lines.Add(pair.Key + "=" + pair.Value);
		}
		File.WriteAllLines(GetFileName(), lines.ToArray());
	}

	public static bool CheckSerial(string name, string serial)
	{
		Stream stream = HTTP.Get(App.online.server_path + "serial_information.php?serial_num=" + serial + "&password=SERVER_PASSWORD_PLACEHOLDER", false);
		if (stream == null)
		{
			return false;
		}
		string line = new StreamReader(stream).ReadLine();
		stream.Close();
		if (line == null || line.Split(' ')[0] != "0")
		{
			return false;
		}
		if (name == pbemName)
		{
			App.PBEMContent.serial = serial;
		}
		serials[name] = serial;
		SaveSerials();
		return true;
	}
}
