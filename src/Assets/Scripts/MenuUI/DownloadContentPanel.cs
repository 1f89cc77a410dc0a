/*
 * Shows the downloadable content fetched from the server, with a preview image, details for the
 * selected entry, and install, update or delete buttons. CheckContent downloads and parses
 * list.zip through ReadList and checks each entry's install state. It also compares dates with the
 * last list saved in DLC.dat to raise newContent, then selects the first entry. CheckContent only
 * sets setToVisible, and Update then calls Show, which measures descriptions before OnGUI draws
 * the rows. Preview bytes arrive through SetImage and are decoded in OnGUI; downloads and
 * click-triggered preview loads run on new threads.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;

public class DownloadContentPanel : MonoBehaviour 
{
	[HideInInspector] public bool visible = false;
	/// <summary>
	/// Keeps CheckContent runs from overlapping; every exit path clears it, including the exception
	/// path.
	/// </summary>
	[HideInInspector] public bool connecting = false;
	/// <summary>
	/// Set when the server lists an entry that is missing from DLC.dat or dated later than its
	/// saved entry; closing the panel clears it.
	/// </summary>
	[HideInInspector] public bool newContent = false;
	public bool setToVisible = false;
	
	public Texture2D background, highlighted, check, outdated, detailsBg;
	/// <summary>
	/// Handed over by SetImage, possibly from a worker thread running Load, and decoded into
	/// preview on the next OnGUI.
	/// </summary>
	private byte[] imageBytes = null;
	private Texture2D preview;
	private int posX, posY;
	private float scrollPosition = 0;
	private bool calledByPlayer;
	public bool promptRestart = false;
	
	private List<DownloadContent> dlcs = null;
	private DownloadContent selected = null;
	private string selectedMode;
	private string selectedAuthor;
		
	private void Start () 
	{
		// Centres the 793x760 panel and shifts it up by 60 on tall screens. Example: 1920x1080
		// gives posX 563 and posY 100, while 1024x768 gives posX 115 and posY 4.
		posX = (Screen.width - 793) / 2;
		if(Screen.height >= 1024) { posY = (Screen.height - 760 - 120) / 2; }
		else { posY = (Screen.height - 760) / 2; }
		
		preview = new Texture2D(8, 8, TextureFormat.ARGB32, false);
	}
	
	public void Show ()
	{
		// Requires a list already loaded by CheckContent; row layout and hit tests depend on these
		// heights.
		foreach(DownloadContent dlc in dlcs) { dlc.CalculateDescrHeight(280); }
		visible = true;
	}

	public void Hide ()
	{
		visible = false;
	}
	
	public void CheckContent (bool calledByPlayer)
	{
		try
		{
			if(connecting)
			{
				// A player request that arrives during a background check takes it over: it shows
				// the connecting panel and makes the running check open the panel when it
				// finishes.
				if(!this.calledByPlayer && calledByPlayer)
				{
					this.calledByPlayer = calledByPlayer;
					GeneralUI.menuUI.pbemPanel.connectingPanel.Show();
				}
				return;
			}
			else
			{
				this.calledByPlayer = calledByPlayer;
				connecting = true;
				
				if(this.calledByPlayer) { GeneralUI.menuUI.pbemPanel.connectingPanel.Show(); }
				
				// If the request yields no stream, nothing is parsed and the panel is not opened.
				Stream stream = HTTP.Get(Online.GetDLCPath() + "list.zip");
				if(stream != null)
				{
					Stream list = DotNetZip.Load(stream);
					dlcs = ReadList(list);
					
					//check if any of the server's entries are new
					if(File.Exists(App.docsFolder + "DLC.dat"))
					{
						Stream memStream = DotNetZip.Load(App.docsFolder + "DLC.dat");
						List<DownloadContent> dates = ReadList(memStream);
						// Every server entry gets its install state checked. An entry counts as
						// new when DLC.dat has no entry with its name or the server date is later.
						foreach(DownloadContent dlc in dlcs)
						{
							dlc.CheckInstall();
							
							bool foundSavedEntry = false;
							foreach(DownloadContent nc in dates) 
							{
								if(nc.name == dlc.name)
								{
									foundSavedEntry = true;
									if(dlc.date > nc.date)
									{
										newContent = true;
										break;
									}
								}
							}
							
							if(!foundSavedEntry) { newContent = true; }
						}
						memStream.Close();				
					}
					else { newContent = true; foreach(DownloadContent dlc in dlcs) { dlc.CheckInstall(); } }			

					if(dlcs.Count > 0) { SetSelected(dlcs[0], false); }
					
					// Only a check started by the player saves the list, so background checks keep
					// reporting entries as new until the player opens the panel.
					if(this.calledByPlayer) { DotNetZip.Save("DLC.dat", App.docsFolder, list); }
					stream.Close();
					list.Close();
					
					// Only sets a flag; Update calls Show on its next run.
					if(this.calledByPlayer) { setToVisible = true; }
				}
				connecting = false;
				if(this.calledByPlayer) { GeneralUI.menuUI.pbemPanel.connectingPanel.Hide(); }
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			connecting = false;
			if(this.calledByPlayer) { GeneralUI.menuUI.pbemPanel.connectingPanel.Hide(); }
		}
	}
	
	private void Update ()
	{
		if(setToVisible) { setToVisible = false; Show(); }
		
		// The restart notice set by installing a mod or skin waits until the panel is visible.
		if(visible && promptRestart)
		{
			promptRestart = false;
			GeneralUI.popupDialog.Show("dlc_restart_title", "dlc_restart_text", string.Empty);
		}
	}

	private void OnGUI()
	{		
		if(visible)
		{			
			GUI.depth = 0;

			// Takes a 793x760 region from the texture's top-left corner, written as a fraction of
			// 1024 pixels in each direction.
			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 793, 760), background, new Rect(0, 0, 793f/1024f, 760f/1024f));
			
			// Decodes once per handover; clearing the bytes keeps the texture from being reloaded
			// every frame.
			if(imageBytes != null) 
			{ 
				preview.LoadImage(imageBytes); 
				imageBytes = null;
			}
			GUI.DrawTexture(new Rect(posX + 36, posY + 40, 360, 623), preview, ScaleMode.ScaleToFit, false);	
			
			GUI.Label(new Rect(posX + 400, posY + 45, 350, 30), Localisation.GetLocalText("download_content"), GeneralUI.instance.tabStyle);
			
			scrollPosition = GeneralUI.scrollBarDefault.Vertical(posX + 720, posY + 75, 347, 580, 0, dlcs.Count, scrollPosition, 580, 5);	

			// The scroll offset from the custom scrollbar drives the view; the content height
			// allows 90 pixels per entry.
			GUI.BeginScrollView(new Rect(posX + 400, posY + 75, 347, 580), new Vector2(0, scrollPosition), new Rect(0, 0, 347, dlcs.Count * 90), GUIStyle.none, GUIStyle.none);
			
			int add = 0;
			for(int i = 0; i < dlcs.Count; i++)
			{
				DownloadContent dlc = dlcs[i];
				if(selected == dlc) { GUI.DrawTexture(new Rect(5, add + 5, 310, dlc.descrHeight + 26), highlighted); }
				
				if(dlc.installed)
				{
					if(dlc.upToDate) { GUI.Button(new Rect(7, add + 7, 19, 18), new GUIContent(check, "tooltip_dlc_installed"), GeneralUI.instance.emptyStyle); }
					else { GUI.Button(new Rect(7, add + 7, 19, 18), new GUIContent(outdated, "tooltip_dlc_outdated"), GeneralUI.instance.emptyStyle); }
				}
				GUI.Label(new Rect(30, add + 8, 280, 20), dlc.title, GeneralUI.instance.paperTextBold);
				GUI.Label(new Rect(30, add + 28, 280, 20), dlc.descr, GeneralUI.instance.paperText);

				// Hit test in screen coordinates. A row spans 310 pixels from the list's left
				// edge, and vertically from 11 to 31 + description height below the row top,
				// shifted by the scroll offset.
				if(GeneralUI.mouseX > posX + 400 && GeneralUI.mouseX < posX + 400 + 310 && GeneralUI.mouseY > posY + 86 + add - scrollPosition && GeneralUI.mouseY < posY + 106 + add + dlc.descrHeight - scrollPosition)
				{
					if(Event.current.type == EventType.MouseDown)
					{
						SetSelected(dlc, true);
					}
				}
				
				// Rows stack by 40 plus their description height; descriptions 30 and 45 pixels
				// high put the second row at 70 and the third at 155.
				add += 40 + dlc.descrHeight;
			}
			
			GUI.EndScrollView();
			
			GUI.DrawTexture(new Rect(posX + 541, posY + 692, 232, 44), GeneralUI.instance.mainButtonBackground, ScaleMode.ScaleAndCrop);
			
			if(selected != null)
			{
				GUI.DrawTextureWithTexCoords(new Rect(posX + 46, posY + 538, 330, 113), detailsBg, new Rect(0, 0, 0.68f, 1f));		
				GUI.DrawTextureWithTexCoords(new Rect(posX + 376, posY + 538, 5, 113), detailsBg, new Rect(0.99f, 0, 0.01f, 1f));
				GUI.Label(new Rect(posX + 52, posY + 540, 325, 30), selected.title, GeneralUI.instance.tabStyle);
				GUI.Label(new Rect(posX + 62, posY + 570, 325, 20), Localisation.GetLocalText("players") + ": " + selectedMode, GeneralUI.instance.paperText);
				GUI.Label(new Rect(posX + 62, posY + 590, 325, 20), Localisation.GetLocalText("author") + ": " + selectedAuthor, GeneralUI.instance.paperText);
	
				// The action buttons are hidden while the connecting panel shows, which is also
				// the case during a download.
				if(!GeneralUI.menuUI.pbemPanel.connectingPanel.visible)
				{
					if(selected.installed)
					{
						if(GUI.Button(new Rect(posX + 282, posY + 694, 228, 40), Localisation.GetLocalText("delete"), GeneralUI.instance.mainButton))
						{
							selected.Uninstall();
						}
						
						if(!selected.upToDate)
						{
							if(GUI.Button(new Rect(posX + 543, posY + 694, 228, 40), Localisation.GetLocalText("update"), GeneralUI.instance.mainButton))
							{
								// Downloads run on a new thread so the GUI keeps drawing; Install
								// later hides the connecting panel.
								new Thread(selected.Download).Start();
							}
						}
					}
					else
					{
						if(GUI.Button(new Rect(posX + 543, posY + 694, 228, 40), Localisation.GetLocalText("install"), GeneralUI.instance.mainButton))
						{
							// Installing requires the Default content; without it a locked popup
							// is shown.
							if(ContentManager.IsContentAvailable("Default")) { new Thread(selected.Download).Start(); }
							else { GeneralUI.popupDialog.Show("community_locked_title", "community_locked_text", "icon_lock"); }
						}
					}
				}
			}
			
			GUI.DrawTexture(new Rect(posX + 18, posY + 692, 232, 44), GeneralUI.instance.mainButtonBackground, ScaleMode.ScaleAndCrop);	
			if(GUI.Button(new Rect(posX + 20, posY + 694, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton)) 
			{ 
				SoundPlayer.Play(0); 
				newContent = false;
				Hide();
			}			
			
			Tooltip.Set(GUI.tooltip);
		}
	}
	
	public void SetImage (byte[] bytes)
	{
		imageBytes = bytes;
	}
	
	/// <summary>
	/// Parses an INI-like list. Blank lines and lines starting with // are skipped, a [name] line
	/// starts a new entry with the name lowercased, and key = value lines fill the current entry.
	/// </summary>
	private List<DownloadContent> ReadList (Stream stream)
	{
		StreamReader sr = new StreamReader(stream);
		List<DownloadContent> dlcs = new List<DownloadContent>();
		DownloadContent dlc = null;
		string line;
		while((line = sr.ReadLine()) != null)
		{
			if(line == string.Empty) { continue; }
			if(line.Length >= 2 && line.Substring(0, 2) == "//") { continue; }
			
			if(line[0].ToString() == "[") //start reading from this position
            {
				dlc = new DownloadContent();
				dlc.name = line.Substring(1, line.Length - 2).ToLower();
				dlcs.Add(dlc);
			}
			else
			{
				string [] split = line.Split('=');
				if (split[0].Trim() == "version")
				{
					dlc.version = split[1].Trim();
					// Entries that need a newer game version leave the list, though the object
					// still receives the keys that follow.
					if(Files.CompareVersions(dlc.version, App.version) == "newer") { dlcs.Remove(dlc); }
				}
                if(split[0].Trim() == "crc")
				{
					dlc.crc = split[1].Trim();
				}
				else if (split[0].Trim() == "type")
				{
					if (split[1].Trim() == "campaign") { dlc.type = DownloadContent.types.campaign; }
					else if (split[1].Trim() == "scenario") { dlc.type = DownloadContent.types.scenario; }
					else if (split[1].Trim() == "mod") { dlc.type = DownloadContent.types.mod; }
					else if (split[1].Trim() == "random") { dlc.type = DownloadContent.types.random; }
					else if (split[1].Trim() == "skin") { dlc.type = DownloadContent.types.skin; }
				}
				else if (split[0].Trim() == "mode")
				{
					if (split[1].Trim() == "multiplayer") { dlc.singleplayer = false; dlc.multiplayer = true; }
					else if (split[1].Trim() == "singleplayer") { dlc.singleplayer = true; dlc.multiplayer = false; }
					if (split[1].Trim() == "all") { dlc.singleplayer = true; dlc.multiplayer = true; }
				}
				else if (split[0].Trim() == "author")
				{
					dlc.author = split[1].Trim();
				}
				else if (split[0].Trim() == "date")
				{
					// Dates are written day/month/year.
					string[] d = split[1].Split('/');
					dlc.date = new DateTime(int.Parse(d[2]), int.Parse(d[1]), int.Parse(d[0]));
				}
				else if (split[0].Trim() == "title")
				{
					// Values look like "language; text". A line for the current language wins, and
					// otherwise english or the first line seen fills in. An english line read
					// after the matching language line replaces it, so line order matters.
					int i = split[1].IndexOf(";");
					if (split[1].Substring(0, i).Trim() == App.language) { dlc.title = split[1].Substring(i + 1).Trim(); }
					else if (dlc.title == string.Empty || split[1].Substring(0, i).Trim() == "english") { dlc.title = split[1].Substring(i + 1).Trim(); }
				}
				else if (split[0].Trim() == "descr")
				{
					int i = split[1].IndexOf(";");
					if (split[1].Substring(0, i).Trim() == App.language) { dlc.descr = split[1].Substring(i + 1).Trim(); }
					else if (dlc.descr == string.Empty || split[1].Substring(0, i).Trim() == "english") { dlc.descr = split[1].Substring(i + 1).Trim(); }
				}
				else if (split[0].Trim() == "beta")
				{
					dlc.beta = true;
					// In non-beta builds the entry is dropped by removing the last item in the
					// list.
					if(dlc.beta && !App.beta) { dlcs.RemoveAt(dlcs.Count - 1); }
				}
			}
		}
		return dlcs;
	}

	private void SetSelected (DownloadContent dlc, bool loadThreaded)
	{
		selected = dlc;
		// Picks the players label from the mode flags, testing multiplayer first; the author
		// "official" gets a localised label.
		if(selected.multiplayer) { selectedMode = Localisation.GetLocalText("editor_multiplayer"); }
		else if(selected.singleplayer) { selectedMode = Localisation.GetLocalText("editor_singleplayer"); }
		else { selectedMode = Localisation.GetLocalText("editor_singleplayer") + ", " + Localisation.GetLocalText("editor_multiplayer"); }
		
		if(selected.author == "official") { selectedAuthor = Localisation.GetLocalText("content_official"); }
		else { selectedAuthor = selected.author; }
		
		// Clicks load the preview on a new thread, while the first selection in CheckContent loads
		// it inline.
		if(loadThreaded) { new Thread(selected.Load).Start(); }
		else { selected.Load(); }
	}
}
