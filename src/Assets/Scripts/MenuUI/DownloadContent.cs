/*
 * Describes one downloadable item from the content server list and handles its preview, download,
 * install, removal and install check. Load fetches a preview image and passes its bytes to the DLC
 * panel. Download starts a Downloader whose callback runs Install, which unpacks the zip into the
 * folder for its type under the documents folder and records the server crc. CheckInstall compares
 * that recorded crc with the server value to set installed and upToDate.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class DownloadContent
{
	public enum types { scenario, campaign, mod, random, skin };
	public types type;
	public bool multiplayer, singleplayer;
	public string name = string.Empty, version = string.Empty, title = string.Empty, descr = string.Empty, crc = string.Empty;
	public DateTime date;
	public int descrHeight;
	public string author;
	public Texture2D image;
	public bool installed, upToDate, beta;
	
	public void CalculateDescrHeight (int width)
	{
		// Height of the description wrapped at the given width; the panel uses it to size rows and
		// hit areas.
		descrHeight = (int)GeneralUI.instance.paperText.CalcHeight(new GUIContent(descr), width);
	}

    public void Load()
	{
		Stream img = HTTP.Get (Online.GetDLCPath () + "previews/" + name + ".jpg");
		// Clears any error left by the preview request, so a missing image does not show up as an
		// error message.
		if(App.online.errorMessage != GeneralUI.emptyString) { App.online.errorMessage = GeneralUI.emptyString; }
		if(img == null) { return; }
		if(App.mode == App.modes.menu) { GeneralUI.menuUI.dlcPanel.SetImage(img.StreamToBytes()); }
		img.Close ();
	}
	
	public void Download ()
	{
		GeneralUI.menuUI.pbemPanel.connectingPanel.Show();
		try
		{
			Downloader downloader = new Downloader();
			downloader.Start(Online.GetDLCPath () + "files/" + name + ".zip", delegate(Stream stream) { Install(stream); });
		}
		catch (Exception e) { Debug.Log("Failed to download: " + e); }
	}
	
	private void Install (Stream stream)
	{
		Dictionary<string, Stream> data = DotNetZip.UnzipFiles(stream);
		string folder = GetFolder();
		string root = Path.GetFullPath(folder);
		foreach(KeyValuePair<string, Stream> pair in data)
		{
			// Entries whose resolved path falls outside the target folder are closed and skipped;
			// names ending in / are created as directories.
			if(!Path.GetFullPath(folder + pair.Key).StartsWith(root, StringComparison.Ordinal)) { pair.Value.Close(); continue; }
			if(pair.Key.EndsWith("/"))
			{
				Directory.CreateDirectory(folder + pair.Key);
				continue;
			}
			FileStream fs = new FileStream(folder + pair.Key, FileMode.Create);
			pair.Value.CopyStream(fs);
			pair.Value.Close();
			fs.Close();
		}
		// Expects the archive to hold a top folder named like the entry; CheckInstall later
		// compares against the crc stored here.
		File.WriteAllText(folder + name + "/crc.txt", crc);			
		
		installed = true;
		upToDate = true;
		// Mods and skins set a flag that makes the panel show a restart notice.
		if(type == types.mod || type == types.skin) { GeneralUI.menuUI.dlcPanel.promptRestart = true; }
		GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
	}
	
	public void Uninstall ()
	{
		installed = false;
		Debug.Log("delete dir: " + GetFolder() + name);
		// The delete is refused when the resolved folder lies outside the type folder.
		if(!Path.GetFullPath(GetFolder() + name).StartsWith(Path.GetFullPath(GetFolder()), StringComparison.Ordinal)) { return; }
		Directory.Delete(GetFolder() + name, true);
	}
	
	public string GetFolder ()
	{
		if(type == types.scenario) { return App.docsFolder + "Scenarios/"; }
		else if(type == types.campaign) { return App.docsFolder + "Campaigns/"; }
		else if(type == types.mod) { return App.docsFolder + "Mods/"; }
		else if(type == types.random) { return App.docsFolder + "Random/"; }
		else if(type == types.skin) { return App.docsFolder + "Skins/"; }
		return string.Empty;
	}

    public void CheckInstall()
    {
        if(Directory.Exists(GetFolder() + name)) 
		{
			installed = true;
			if(crc != string.Empty)
			{
				if(File.Exists(GetFolder() + name + "/crc.txt")) 
				{ 
					string[] lines = File.ReadAllLines(GetFolder() + name + "/crc.txt");
					// Both crc values are parsed as integers. For example, a stored 12 against a
					// server 15 marks the item outdated, while 15 or more counts as current; with
					// no server crc the item is current.
					if(lines.Length > 0 && int.Parse(lines[0]) >= int.Parse(crc)) { upToDate = true; }
					else { upToDate = false; }
				}
				else { upToDate = false; }
			}
			else { upToDate = true; }
		}
		else { installed = false; }
    }
}
