/*
 * Lists campaign folders for a campaign-selection screen and draws a background with one launch
 * button for each content entry that has coordinates. Show rebuilds the parallel lists (folder
 * name, base path, official flag, header, image) by calling GetCampaigns first for official
 * campaigns and then for user or mod campaigns. That order puts any official campaigns at the
 * start of the lists. A seen-flag array, saved to campaigns.dat in the settings folder, lines up
 * with those official entries and is used to preselect the first unseen one. SetPosition sets the
 * offset that Display draws at.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class CustomCampaignPanel : MonoBehaviour 
{
	[HideInInspector] public bool visible = false;
	
	public Texture2D background, campaignFrame, campaignUnavailable;
	public GUIStyle campaignTitle, briefingText, arrowPrev, arrowNext;
	
	private Vector2 scrollPosition;
	/// <summary>
	/// Indexed like the official entries at the start of the campaign lists; GetCampaigns(true)
	/// sizes it and ReadSeenCampaigns fills it from disk.
	/// </summary>
	private bool[] seenCampaigns;
	private List<string> campaignFiles = new List<string>();
	private List<string> campaignPaths = new List<string>();
	private List<Content> campaignContent = new List<Content>();
	private List<bool> campaignOfficial = new List<bool>();
	private List<Texture2D> campaignImages = new List<Texture2D>();
	private int posX = 100;
	private int posY = 100;
	private int selectedCampaign = -1;
	/// <summary>
	/// Keyed by content entry; only entries with coordinates get a button, and Display places it by
	/// those coordinates.
	/// </summary>
	private Dictionary<Content, GUIStyle> campaignButtons = new Dictionary<Content, GUIStyle>();
		
	private void Start () 
	{
		background = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/campaigns_overview.png", false, false);
		
		foreach (KeyValuePair<string, Content> pair in ContentManager.content)
		{
			if(pair.Value.coordinates != null)
			{
				GUIStyle guiStyle = new GUIStyle();
				guiStyle.active.background = LoadAsset.LoadContentTexture("Graphics/UI/Frontend/campaigns_overview.png", false, false);
				campaignButtons.Add(pair.Value, guiStyle);
			}
		}
	}
	
	public void Show ()
	{
		GeneralUI.menuUI.singleplayerPanel.mode = SingleplayerPanel.modes.campaign;
		visible = true;
		campaignFiles.Clear();
		campaignPaths.Clear();
		campaignOfficial.Clear();
		campaignImages.Clear();
		// Official campaigns are skipped only when a mod supplies its own campaigns, so these two
		// calls decide which folders fill the lists.
		if(App.mod == null || !App.mod.uniqueScenarios) { GetCampaigns(true); }
		GetCampaigns(false);	
		if(App.mod == null) { ReadSeenCampaigns(); }
		// Preselection happens once, so an index chosen earlier survives later Show calls.
		// Example: with seen flags true, false, true, index 1 is chosen, flagged and saved; with
		// every flag true the default 0 stays.
		if(selectedCampaign == -1 && campaignFiles.Count > 0)
		{
			selectedCampaign = 0;
			if(App.mod == null)
			{
				for(int i = 0; i < seenCampaigns.Length; i++)
				{
					if(!seenCampaigns[i]) 
					{ 
						selectedCampaign = i;
						seenCampaigns[i] = true;
						break;
					}
				}
				WriteSeenCampaigns();
			}
			
			// Loads the campaign's localisation from its own folder (base path + folder name +
			// "/"), using the text file name for the current language.
			Localisation.LoadCampaign("text_"+App.language, campaignPaths[selectedCampaign] + campaignFiles[selectedCampaign] + "/");
		}
	}

	public void Hide ()
	{
		visible = false;
	}
	
	public void SetPosition (int x, int y)
	{
		posX = x;
		posY = y;
	}
	
	public void Display ()
	{		
		if(visible)
		{			
			GUI.DrawTexture(new Rect(posX + 75, posY + 70, 960, 607), background, ScaleMode.ScaleAndCrop, false, 0f);	
			
			foreach(KeyValuePair<Content, GUIStyle> pair in campaignButtons) 
			{
				// Each button is 228x40, placed at the content's coordinates relative to the same
				// 75,70 offset as the background.
				if(GUI.Button(new Rect(posX + 75 + pair.Key.coordinates[0], posY + 70 + pair.Key.coordinates[1], 228, 40), Localisation.GetLocalText("launch"), pair.Value)) 
				{
				 
				}
			}			
		}
	}
	
	private void GetCampaigns (bool official)
	{
		string path = App.contentFolder + "Campaigns/";
		if(!official)
		{
			if(App.mod != null && App.mod.uniqueScenarios) { path = App.mod.folder + "Campaigns/"; }
			else { path = App.docsFolder + "Campaigns/"; }
		}
		if(!Directory.Exists(path)) { return; }
		DirectoryInfo info = new DirectoryInfo(path);
		DirectoryInfo[] directories = info.GetDirectories();
				
		int count = 0;
		foreach (DirectoryInfo f in directories)
		{
			campaignFiles.Add(f.Name);
			campaignPaths.Add(path);
			campaignOfficial.Add(official);
			Campaign campaign = new Campaign(true);
			campaignContent.Add(CampaignFiles.LoadHeader(campaign, f.Name, path));
			campaignImages.Add(LoadAsset.LoadTexture(path + f.Name + "/image.png"));
			count++;
		}
		// Only the official pass resizes the seen array, which drops earlier flags until
		// ReadSeenCampaigns refills them.
		if(official) { seenCampaigns = new bool[count]; }
	}
	
	private void ReadSeenCampaigns ()
	{
		// With no saved file, every official campaign counts as unseen.
		if(!File.Exists(App.docsFolder + "Settings/campaigns.dat")) { return; }
		
		FileStream fs = new FileStream(App.docsFolder + "Settings/campaigns.dat", FileMode.Open);
		BinaryReader br = new BinaryReader(fs);
		
		// Layout matches WriteSeenCampaigns: a version string, a count, then one boolean per
		// campaign.
		string version = br.ReadString();
		int campaignCount = br.ReadInt32();
		for(int i = 0; i < campaignCount; i++)
		{
			seenCampaigns[i] = br.ReadBoolean();
		}
		
		br.Close();
	}
	
	private void WriteSeenCampaigns ()
	{		
		// Create truncates any previous file, so the whole array is rewritten each time.
		FileStream fs = new FileStream(App.docsFolder + "Settings/campaigns.dat", FileMode.Create);
		BinaryWriter bw = new BinaryWriter(fs);
		bw.Write(App.version);	
		bw.Write(seenCampaigns.Length);
		for(int i = 0; i < seenCampaigns.Length; i++)
		{
			bw.Write(seenCampaigns[i]);
		}

		bw.Close();
	}
}
