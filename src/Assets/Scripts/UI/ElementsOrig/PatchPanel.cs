/*
 * Shows patch notes from a patch_notes folder beside the game data, then deletes that folder so
 * the notes appear only once. Start positions the panel and calls ReadPatchNotes. ReadPatchNotes
 * picks a language-specific file if one is present, reads the title and text lines, deletes the
 * folder and shows the panel. Hiding the panel, by its close button or when no notes exist, starts
 * AutoPatcher.CheckUpdate.
 */
using System.IO;
using UnityEngine;

public class PatchPanel : MonoBehaviour
{
	public bool				visible = false;

	public Texture2D		background = null;
	public GUIStyle			titleStyle = null;
	public GUIStyle			textStyle = null;

	// local values
	string					title;
	string					text;

	int                     posX = 0;
	int                     posY = 0;

	public void Show()
	{
		visible = true;
	}

	public void Hide()
	{
		visible = false;
		AutoPatcher.CheckUpdate();
	}

	void Start()
	{
		posX = (Screen.width - 793) / 2;
		if (Screen.height >= 1024)
			posY = (Screen.height - 760 - 120) / 2;
		else
			posY = (Screen.height - 760) / 2;

		ReadPatchNotes();
	}

	void OnGUI()
	{
		if (!visible)
			return;

		GUI.depth = 1;

		GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 796, 760), background, new Rect(0f/1024,0f/1024,796f/1024,760f/1024));
		GUI.Label(new Rect(posX + 62, posY + 38, 668, 35), title, titleStyle);
		GUI.Label(new Rect(posX + 62, posY + 83, 668, 590), text, textStyle);

		if (GUI.Button(new Rect(posX+282, posY+694, 228, 40), Localisation.GetLocalText("close"), GeneralUI.instance.mainButton))
		{
			SoundPlayer.Play(0);
			Hide();
		}

		// if clicked anywhere on the panel, then prevent the click going
		// through to the main menu buttons underneath this panel
		GUI.Button(new Rect(posX, posY, 796, 760), GeneralUI.emptyString, GeneralUI.instance.emptyStyle);

		Tooltip.Set(GUI.tooltip);
	}

	public void ReadPatchNotes()
	{
		string path = Application.dataPath + "/patch_notes/";

		string filename = path + "patch.txt";
		// Prefers patch_<language>.txt, then patch.txt; with neither file present it hides, which
		// also runs the update check.
		if (File.Exists(path + "patch_" + App.language + ".txt"))
			filename = path + "patch_" + App.language + ".txt";
		else if (!Directory.Exists(path) || !File.Exists(filename))
		{
			Hide();
			return;
		}

		StreamReader sr = new StreamReader(filename);

		while (!sr.EndOfStream)
		{
			string line = sr.ReadLine();
			// Expected lines are title=... or text=...; '|' in text becomes a line break, and any
			// other key is only logged.
			string[] tokens = line.Split('=');

			if (tokens[0].Trim() == "title")
				title = tokens[1].Trim();
			else if (tokens[0].Trim() == "text")
				text = tokens[1].Trim().Replace("|", "\n");
			else
			{
				Debug.LogError("ERROR: Token not recognised in patch notes (" + tokens[0].Trim() + ")");
				Debug.LogError("   Please ensure you are using the correct patch notes file for your file path.");
			}
		}
		sr.Dispose();

		// Removes the folder and every notes file in it, so the notes are not shown on the next
		// start.
		Directory.Delete(path, true);

		Show();
	}
}
