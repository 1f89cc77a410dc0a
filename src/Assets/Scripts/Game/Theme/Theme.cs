/*
 * Holds a theme's asset names and loads its turn sound through the mod-aware path.
 */
using System.IO;
using UnityEngine;

public class Theme
{
	public int id;

	public string name;

	public string ui;

	public string video;

	public string music;

	public string turn;

	public string difficulty;

	public AudioClip LoadTurnSound()
	{
		if (File.Exists(App.TryModPath("Sound/UI/Turn/" + turn + ".wav")))
		{
			return LoadAsset.LoadAudio(App.TryModPath("Sound/UI/Turn/" + turn + ".wav"), false);
		}
		// When the named turn sound file is missing, this falls back to the japan clip.
		return LoadAsset.LoadAudio(App.TryModPath("Sound/UI/Turn/japan.wav"), false);
	}
}
