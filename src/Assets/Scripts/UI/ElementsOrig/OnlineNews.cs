/*
 * Downloads the latest news item over HTTP and shows it in a panel with an image, scrolling text
 * and a link button. GetNews fetches, in order, the news number, the item's text in the current
 * language (falling back to English) and its image, keeping the connecting panel up meanwhile.
 * When a fetch fails or the number won't parse, it hides that panel, runs the close callback and
 * stops. Only after every fetch succeeds does Show swap the connecting panel for this one.
 * closeFunc lets the caller continue once the news is closed or skipped.
 */
using System;
using System.IO;
using UnityEngine;

public class OnlineNews : MonoBehaviour
{
	public bool				visible = false;

	public Texture2D		background = null;
	public GUIStyle			titleStyle = null;
	public GUIStyle			textStyle = null;
	public GUIStyle			linkStyle = null;

	// local values
	byte[]					imageBytes = null;
	Texture2D				texture;
	/// <summary>
	/// True once imageBytes have been decoded into texture.
	/// </summary>
	bool					imageLoaded = false;

	int						posX = 0;
	int                     posY = 0;

	string                  date;
	string                  title;
	string					text;
	string                  link;
	string                  url;

	public delegate void		CloseFunc();
	public CloseFunc			closeFunc = null;

	Vector2						scrollPosition;

	/// <summary>
	/// True from the start of GetNews until RunCloseFunc, so callers can tell the news is still
	/// pending.
	/// </summary>
	public bool					connecting = false;

	void Start()
	{
		posX = (Screen.width - 793) / 2;
		if (Screen.height >= 1024)
			posY = (Screen.height - 760 - 120) / 2;
		else
			posY = (Screen.height - 760) / 2;

		// Small initial texture; LoadImage later resizes it to the downloaded image's own
		// dimensions.
		texture = new Texture2D(8, 8, TextureFormat.ARGB32, false);
	}

	public void Show()
	{
		GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
		visible = true;
	}

	public void Hide()
	{
		visible = false;
	}

	public void GetNews()
	{
		GetNews(false);
	}

	/// <summary>
	/// forceShow of -1 means read the newest number from the server; any other value fetches that
	/// item directly and skips the seen check and the save.
	/// </summary>
	public void GetNews(int forceShow)
	{
		GetNews(false, null, forceShow);
	}

	public void GetNews(bool showNew)
	{
		GetNews(showNew, null);
	}

	public void GetNews(bool showNew, CloseFunc setCloseFunc)
	{
		GetNews(showNew, setCloseFunc, -1);
	}

	public void GetNews(bool showNew, CloseFunc setCloseFunc, int forceShow)
	{
		closeFunc = setCloseFunc;
		connecting = true;
		GeneralUI.menuUI.pbemPanel.connectingPanel.Show();

		int recent = 0;

		if (forceShow == -1)
		{
			Stream stream = HTTP.Get(App.online.data_path + "news/recent.txt", 5000);

			if (stream != null)
			{
				StreamReader sr = new StreamReader(stream);

				if (Int32.TryParse(sr.ReadLine(), out recent))
				{
					// With showNew, an item whose number is not above the saved one counts as
					// already seen: a server value of 12 against a saved 12 ends here without
					// showing. LoadRecent gives -1 when nothing is saved, so then any number of 0
					// or more is new.
					if (showNew)
					{
						if (recent <= LoadRecent())
						{
							GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
							RunCloseFunc();
							return;
						}
					}

					// Saved before the item is fetched, so it counts as seen even if a later
					// download fails.
					SaveRecent(recent);
				}
				else
				{
					GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
					RunCloseFunc();
					return;
				}

				stream.Close();
			}
			else
			{
				GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
				RunCloseFunc();
				return;
			}
		}
		else
		{
			recent = forceShow;
		}

		// Tries the text for App.language first, then english.txt for the same item number.
		Stream txtStream = HTTP.Get(App.online.data_path + "news/" + recent + "/" + App.language + ".txt", false, true, 5000);

		if(txtStream == null)
			txtStream = HTTP.Get(App.online.data_path + "news/" + recent + "/english.txt");

		if (txtStream != null)
		{
			StreamReader sr = new StreamReader(txtStream);

			while (!sr.EndOfStream)
			{
				string line = sr.ReadLine();
				int idx = line.IndexOf("=");
				// Splits at the first '=' only, so a value may itself contain '='; each '|' in a
				// value becomes a line break.
				string[] tokens = new string[2] {line.Substring(0, idx), line.Substring(idx+1)};
				tokens[1] = tokens[1].Trim().Replace("|", "\n");

				if (tokens[0].Trim() == "date")
					date = tokens[1].Trim();

				if (tokens[0].Trim() == "title")
					title = tokens[1].Trim();

				if (tokens[0].Trim() == "descr")
					text = tokens[1].Trim();

				if (tokens[0].Trim() == "link")
					link = tokens[1].Trim();

				if (tokens[0].Trim() == "url")
					url = tokens[1].Trim();
			}

			txtStream.Close();
		}
		else
		{
			GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
			RunCloseFunc();
			return;
		}

		Stream imgStream = HTTP.Get(App.online.data_path + "news/" + recent + "/image.jpg");

		if (imgStream != null)
		{
			MemoryStream ms = new MemoryStream();
			Functions.CopyStream(imgStream, ms);
			ms.Position = 0;
			using (BinaryReader b = new BinaryReader(ms))
			{
				// The data is copied into a MemoryStream first so that its full length is known
				// for ReadBytes.
				imageBytes = b.ReadBytes((int)ms.Length);
			}
			ms.Close();
			imgStream.Close();
		}
		else
		{
			GeneralUI.menuUI.pbemPanel.connectingPanel.Hide();
			RunCloseFunc();
			return;
		}

		Show();
	}

	void OnGUI()
	{
		if (!visible)
			return;

		GUI.depth = 0;

		GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 793, 760), background, new Rect(0f, 0f, 793f/1024, 760f/1024));

		if (!imageLoaded)
		{
			imageLoaded = true;
			// Decoding happens on the first GUI pass rather than in GetNews, and the bytes are
			// dropped afterwards.
			texture.LoadImage(imageBytes);
			imageBytes = null; // free up memory
		}

		GUI.DrawTexture(new Rect(posX + 36, posY + 40, 360, 623), texture, ScaleMode.ScaleToFit, false);

		GUI.Label(new Rect(posX + 400, posY + 45, 350, 30), title, titleStyle);

		GUI.skin.verticalScrollbarThumb = GeneralUI.instance.paperScrollBarThumb;
		GUI.skin.verticalScrollbar = GeneralUI.instance.paperScrollBar;

		GUI.BeginGroup(new Rect(posX + 400, posY + 75, 347, 550));
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(347), GUILayout.Height(550));
		GUILayout.Label(text, textStyle);
		GUILayout.EndScrollView();
		GUI.EndGroup();

		if (GUI.Button(new Rect(posX + 400, posY + 629, 350, 30), link, linkStyle))
			Application.OpenURL(url);

		bool autoNews = Settings.autoNews;
		// The checkbox edits a local copy, and Settings is saved only when the value changes, not
		// on every GUI pass.
		GeneralUI.CheckBox(new Rect(posX+25, posY+698, 250, 30), ref autoNews, "Automatically open news");
		if (autoNews != Settings.autoNews)
		{
			Settings.autoNews = autoNews;
			Settings.Save();
		}

		if (GUI.Button(new Rect(posX + 282, posY + 694, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(0);
			Hide();
			RunCloseFunc();
		}

		// if clicked anywhere on the panel, then prevent the click going
		// through to the main menu buttons underneath this panel
		GUI.Button(new Rect(posX, posY, 793, 760), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);
	}

	public void SaveRecent(int recent)
	{
		// news.dat holds a single 4-byte int, the last news number shown; FileMode.Create
		// overwrites any earlier value.
		FileStream fs = new FileStream(App.docsFolder + "news.dat", FileMode.Create);
		BinaryWriter bw = new BinaryWriter(fs);
		bw.Write(recent);
		fs.Close();
	}

	public int LoadRecent()
	{
		if (!File.Exists(App.docsFolder + "news.dat"))
			return -1;

		FileStream fs = new FileStream(App.docsFolder + "news.dat", FileMode.Open);
		BinaryReader br = new BinaryReader(fs);
		int recent = br.ReadInt32();
		fs.Close();

		return recent;
	}

    /// <summary>
    /// connecting is cleared before the callback runs, so the callback sees the fetch as finished.
    /// </summary>
    void RunCloseFunc()
    {
	    connecting = false;

    	if (closeFunc != null)
	    	closeFunc();
    }
}
