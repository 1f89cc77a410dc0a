using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

public static class AutoPatcher
{
	public static void CheckUpdate()
	{
		new Thread(() =>
		{
			Stream stream = HTTP.Get(Online.GetPatchPath() + "version.txt", false);
			if (stream == null)
			{
				return;
			}
			string version = new StreamReader(stream).ReadLine().Trim();
			stream.Close();

			if (Files.CompareVersions(version, App.version) == "newer")
			{
				GeneralUI.popupDialog.Show("patch_available_title", "patch_available_text", string.Empty, delegate
				{
					new Thread(() => { DownloadUpdate(version, App.version, GeneralUI.emptyString, false); }).Start();
				});
			}
		}).Start();
	}

	public static void DownloadUpdate(string version, string fromVersion, string folder, bool inGameInstall)
	{
		string fileName = fromVersion + "_" + version + ".zip";
		if (folder == GeneralUI.emptyString)
		{
			folder = App.docsFolder + "Patches/";
		}

		GeneralUI.menuUI.pbemPanel.connectingPanel.Show();
		try
		{
			new Downloader().Start(Online.GetPatchPath() + fileName, delegate(Stream stream)
			{
				Directory.CreateDirectory(folder);
				using (FileStream fs = new FileStream(folder + fileName, FileMode.Create))
				{
					stream.CopyStream(fs);
				}

				if (inGameInstall)
				{
					string gameFolder = Directory.GetParent(Application.dataPath).FullName + "/";
					foreach (KeyValuePair<string, Stream> pair in DotNetZip.UnzipFiles(stream))
					{
						if (pair.Key.EndsWith("/"))
						{
							Directory.CreateDirectory(gameFolder + pair.Key);
							continue;
						}
						using (FileStream fs = new FileStream(gameFolder + pair.Key, FileMode.Create))
						{
							pair.Value.CopyStream(fs);
						}
						pair.Value.Close();
					}
					GeneralUI.popupDialog.Show("restart_required_title", "restart_required_text", string.Empty, App.Restart);
				}
				else
				{
					GeneralUI.popupDialog.Show("patch_downloaded_title", "patch_downloaded_text");
				}
			});
		}
		catch (Exception e)
		{
			Debug.Log("Failed to download patch: " + e);
			Online.SetError("patch_download_failed");
		}
		GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
	}
}
