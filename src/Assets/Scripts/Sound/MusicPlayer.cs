/*
 * Plays a playlist of songs through several AudioSources on one persistent object, one source per
 * intensity layer, with all state kept in static fields. Awake sets the static instance, so it
 * must run before any static method is called. Update moves to the next song when the current
 * layer stops or a playlist fade-out finishes. It applies a pending layer change only at multiples
 * of playInterval, and ramps every fading layer's volume. Layered songs load one clip per layer
 * and cross-fade between layers at the same playback position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays background music that fades between tracks and between intensity levels.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    /// <summary>
    /// Filled from every AudioSource on this object; index i plays intensity layer i, so there must
    /// be at least intensityLevelsCount sources.
    /// </summary>
    public AudioSource[] track;
    //Static since tracks are static

    //Volume goes from 1 ---> 0
    public static float[] volume;
    //-1 = fade out
    //0 = no fade
    //+1 = fade in
    public static sbyte[] fade;

    public static string nextSong;

    /// <summary>
    /// Whether playlist entries are layered songs with one file per layer, or single files.
    /// </summary>
    public static bool dynamic;
    /// <summary>
    /// Master level from settings, multiplied by each layer's own 0–1 volume.
    /// </summary>
    static float musicVolume;

    static string[] playList;
    static int currentSong;

    /// <summary>
    /// Set when a new playlist must wait for the playing layer to fade out; Update then switches
    /// level and starts the next song once fade[level] is back to 0.
    /// </summary>
    static bool fadeToNewPlaylist;

    public static MusicPlayer instance;

    /// <summary>
    /// level is the audible layer; nextLevel is the requested one, which Update applies at the next
    /// interval boundary.
    /// </summary>
    static int level;
    static int nextLevel;

    public static float currentTime;

    const bool manualControl = false;

    /// <summary>
    /// Keeps Update from starting another song while the current one fades to silence.
    /// </summary>
    public static bool fadeToStop;

    void Awake()
    {
        // Reset to two so the arrays hold two layers; StartThemePlayList later lowers the count to
        // fit these arrays.
        intensityLevelsCount = 2;
        DontDestroyOnLoad(this);
        track = gameObject.GetComponents<AudioSource>();
        volume = new float[intensityLevelsCount];
        fade = new sbyte[intensityLevelsCount];
        for (int i = 0; i < intensityLevelsCount; i++)
        {
            track[i].ignoreListenerVolume = true;
        }
        instance = this;
    }

    void Update()
    {
        if (!fadeToStop)
        {
            // A layer that fades to zero is stopped by the loop below, so a finished playlist
            // fade-out also counts as end of song here.
            if (EndOfSongReached() || (fade[level] == 0 && fadeToNewPlaylist))
            {
                if (fadeToNewPlaylist)
                {
                    level = nextLevel;
                    fadeToNewPlaylist = false;
                    // Restores the normal fade length after the 1-second playlist fade.
                    fadeTime = 3;
                }
                // Wraps around, e.g. with 3 songs index 2 becomes 3 and then 0.
                currentSong++;
                if (currentSong > playList.Length - 1)
                {
                    currentSong = 0;
                }
                PlaySong(playList[currentSong], dynamic);
            }
        }
        if (!fadeToNewPlaylist && nextLevel != level)//Not switching songs
        {
            // Switches only within 0.1 s after a multiple of the interval, e.g. with 4.5 a time of
            // 9.05 gives 0.05, keeping changes on a beat boundary.
            if (instance.track[level].time % playInterval <= 0.1f)
            {
                ChangeTrack(nextLevel);
            }
        }
        for (int i = 0; i < intensityLevelsCount; i++)
        {
            if (fade[i] != 0)
            {
                // The full 0–1 range takes fadeTime seconds: with 3 s at 60 fps each frame moves
                // about 1/180.
                volume[i] += fade[i] * Time.deltaTime * (1f / fadeTime);
                track[i].volume = volume[i] * musicVolume;
                if (volume[i] <= 0)
                {
                    //No longer audible
                    volume[i] = 0;
                    track[i].Stop();
                    fade[i] = 0;
                }
                if (volume[i] >= 1)
                {
                    volume[i] = 1;
                    fade[i] = 0;
                }
            }
        }
        ManualControls();
    }

    static float fadeTime = 3;

    static int intensityLevelsCount = 2;

    static void ManualControls()
    {

    }

    static void PlaySong(string fileName)
    {
        PlaySong(fileName, false);
    }

    public static float playInterval;

    /// <summary>
    /// Returns early when music is muted and leaves the sources untouched. A dynamic entry
    /// "name,4.5" gives the file name and interval, and layer i loads name_(i+1).ogg; only the
    /// current level starts, silent layers wait for ChangeTrack.
    /// </summary>
    static void PlaySong(string fileName, bool isDynamic)
    {
        fadeToStop = false;
        if (Settings.volumeMusic == 0)
        {
            return;
        }
        if (isDynamic)
        {
            if (fileName.Contains(","))
            {
                string[] spl = fileName.Split(',');
                fileName = spl[0].Trim();
                playInterval = float.Parse(spl[1]);
            }
            else
            {
                playInterval = 4.5f;
            }
            for (int i = 0; i < intensityLevelsCount; i++)
            {
                instance.track[i].Stop();
                instance.track[i].clip = Memory.LoadMusic(App.TryModPath("Music/" + fileName + "_" + (i + 1) + ".ogg"), false);
                fade[i] = 0;
                volume[i] = 0;
            }
            instance.track[level].Play();
            instance.track[level].time = 0;
            volume[level] = 1;
        }
        else
        {
            // Single-file songs use only source 0, so the level resets to 0.
            level = 0;
            for (int i = 0; i < intensityLevelsCount; i++)
            {
                instance.track[i].Stop();
                instance.track[i].clip = null;
                fade[i] = 0;
                volume[i] = 0;
            }
            instance.track[0].clip = Memory.LoadMusic(App.TryModPath("Music/" + fileName + ".ogg"), false);
            instance.track[0].Play();
            instance.track[0].time = 0;
            fade[0] = 0;
            volume[0] = 1;
        }
        SetVolume(Settings.volumeMusic);
    }

    /// <summary>
    /// Near the end of a clip (under 10 s left) only the level is recorded, so the next song starts
    /// on it without a cross-fade.
    /// </summary>
    public static void ChangeTrack(int newLevel)
    {
        newLevel = Mathf.Min(newLevel, intensityLevelsCount - 1);
        if (Settings.volumeMusic == 0)
        {
            return;
        }
        instance.gameObject.SetActive(true);
        currentTime = instance.track[level].time;
        if (instance.track[level].clip.length - currentTime < 10)
        {
            level = newLevel;
            nextLevel = newLevel;
            return;
        }
        fade[level] = -1;
        instance.track[newLevel].Play();
        // Starting at the old layer's time keeps both layers in sync during the fade.
        instance.track[newLevel].time = currentTime;
        fade[newLevel] = 1;
        level = newLevel;
        nextLevel = newLevel;
    }

    public static void StartPlayList(string[] list)
    {
        StartPlayList(list, false, 0);
    }

    /// <summary>
    /// If a layer is playing it fades out over 1 s and Update starts the new list; otherwise the
    /// list starts now. When muted the list is stored but nothing plays.
    /// </summary>
    public static void StartPlayList(string[] list, bool isDynamic, int newLevel)
    {
        newLevel = Mathf.Min(newLevel, intensityLevelsCount - 1);
        fadeToStop = false;
        dynamic = isDynamic;
        playList = list;
        currentSong = UnityEngine.Random.Range(0, list.Length);
        if (Settings.volumeMusic == 0)
        {
            return;
        }
        instance.gameObject.SetActive(true);
        if (instance.track[level].isPlaying)
        {
            fade[level] = -1;
            nextLevel = newLevel;
            fadeToNewPlaylist = true;
            fadeTime = 1;
        }
        else
        {
            level = newLevel;
            PlaySong(list[currentSong], isDynamic);
            fadeToNewPlaylist = false;
        }
    }

    public static void StartThemePlayList(Theme theme, int newLevel)
    {
        // Fallback list used when no theme files are found.
        string[] list = { "USA_1,4.5", "USA_2,4.5", "USA_3,4.5" };//Would be dangerous to have actually 0 songs.
        List<string> strings = new List<string>();
        int i = 0;

        // Songs are counted as theme_1_1.ogg, theme_2_1.ogg and so on up to the first missing
        // file. For the first song, its layers theme_1_1, theme_1_2 and so on set the layer count.
        while (File.Exists((App.contentFolder + "Music/" + theme.music + "_" + (i + 1) + "_1.ogg")))
        {
            strings.Add((theme.music + "_" + (i + 1)));
            i++;
            if (i == 1)
            {
                intensityLevelsCount = 0;
                while (File.Exists((App.contentFolder + "Music/" + theme.music + "_1_" + (intensityLevelsCount + 1) + ".ogg")))
                {
                    intensityLevelsCount++;
                }
                intensityLevelsCount = Mathf.Min(intensityLevelsCount, volume.Length, fade.Length, instance.track.Length);
            }
        }
        if (i > 0)
        {
            list = new string[i];
            for (int f = 0; f < i; f++)
            {
                list[f] = strings[f];
            }
        }
        StartPlayList(list, true, newLevel);
    }

    public static int GetLevel()
    {
        return level;
    }

    /// <summary>
    /// Clamped to the top layer; Update applies it at the next interval boundary.
    /// </summary>
    public static void SetNextLevel(int newLevel)
    {
        nextLevel = newLevel;
        if (nextLevel >= intensityLevelsCount)
        {
            nextLevel = intensityLevelsCount - 1;
        }
    }

    public static void StopMusic()
    {
        fadeToStop = true;
        fade[level] = -1;
    }

    /// <summary>
    /// Zero deactivates the object, which also stops Update from running; any other value
    /// reactivates it and rescales every layer.
    /// </summary>
    public static void SetVolume(float vol)
    {
        musicVolume = vol;
        if (musicVolume == 0)
        {
            instance.gameObject.SetActive(false);
        }
        else
        {
            instance.gameObject.SetActive(true);
            for (int i = 0; i < intensityLevelsCount; i++)
            {
                instance.track[i].volume = musicVolume * volume[i];
            }
        }
    }

    /// <summary>
    /// True when the current layer has no clip or is not playing.
    /// </summary>
    public bool EndOfSongReached()
    {
        if (track[level].clip == null || !track[level].isPlaying)
        {
            return true;
        }
        return false;
    }
}
