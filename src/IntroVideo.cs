/*
 * Plays the intro video with the cursor hidden and switches to the Menu scene when any key is
 * pressed or the video finishes. isPlaying latches once playback starts, so the video's end is
 * detected only after it has really begun.
 */
using UnityEngine;
using UnityEngine.Video;

public class IntroVideo : MonoBehaviour
{
    public VideoPlayer video;
    private bool isPlaying;

    void Start()
    {
        Cursor.visible = false;
    }

    void Update()
    {
        if (Input.anyKey)
        {
            Quit();
            return;
        }

        if (video.isPlaying)
        {
            isPlaying = true;
        }

        if (isPlaying && (!video.isPlaying))
        {
            Quit();
        }
    }

    void Quit()
    {
        // Disabling the component stops Update from calling Quit again while the scene loads.
        enabled = false;
        video.Stop();
        Cursor.visible = true;

        MusicPlayer.StartPlayList(new string[] { "menu" });
        Application.LoadLevel("Menu");
    }
}
