/*
 * A persistent singleton plays sound effects by array index and runs a looping ambient track.
 * Ambient playback and volume are tied to the current scenario's ambient id and weather. Awake
 * must run before any static call, since every static member goes through the soundPlayer
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundPlayer : MonoBehaviour
{
	public AudioClip[] sfx;
	AudioSource uiSource;
	AudioSource ambientSource;
	public Dictionary<string, AudioClip> combatSFX = new Dictionary<string, AudioClip>();

	public static SoundPlayer soundPlayer;

	void Awake()
	{
		// Keeps the player alive across scene loads, so the static instance set next stays valid.
		DontDestroyOnLoad(this);
		soundPlayer = this;

		// Needs at least two AudioSource components on this object; the first goes to UI, the
		// second to ambient.
		AudioSource[] sources = gameObject.GetComponents<AudioSource>();

		uiSource = sources[0];

		ambientSource = sources[1];
		// Ambient volume is excluded from AudioListener.volume, so SetSFXVolume leaves it alone
		// and SetAmbientVolume controls it instead.
		ambientSource.ignoreListenerVolume = true;
		ambientSource.loop = true;
	}

	public static void Play(enums id)
	{
		Play((int)id, false);
	}

	public static void Play(enums id, bool randomPitch)
	{
		Play((int)id, randomPitch);
	}

	public static void Play(int id)
	{
		Play(id, false);
	}

	public static void Play(int id, bool randomPitch)
	{
		// The id indexes sfx directly, so the enums values below must match clip positions in that
		// array.
		soundPlayer.GetComponent<AudioSource>().PlayOneShot(soundPlayer.sfx[id]);

		if (randomPitch)
		{
			soundPlayer.GetComponent<AudioSource>().pitch = Random.Range(0.8f, 1.2f);
		}
		else
		{
			soundPlayer.GetComponent<AudioSource>().pitch = 1f;
		}

	}

	public static void PlayAmbient(int id)
	{
		// Skips loading when ambient volume is muted or id is 0; id 3 would load
		// "Sound/Ambient/ambient_3".
		if (Settings.volumeAmbient > 0f && id != 0)
		{
			soundPlayer.ambientSource.clip = Memory.LoadSFX("Sound/Ambient/ambient_" + id, false, true);
			soundPlayer.ambientSource.Play();
		}
	}

	public static void StopAmbient()
	{
		soundPlayer.ambientSource.Stop();
	}

	public static void SetAmbientVolume(float vol)
	{
		// Outside scenario mode this does nothing.
		if (App.mode == App.modes.scenario)
		{
			if (vol == 0f)
			{
				StopAmbient();
				if (App.game.scenario.state.weather != 0)
				{
					GameWeather.weatherInstance.GetComponent<AudioSource>().enabled = false;
				}
			}
			else
			{
				// Restarts the track if it was stopped by an earlier zero volume.
				if (!soundPlayer.ambientSource.isPlaying)
				{
					PlayAmbient(App.game.scenario.ambient);
				}
				soundPlayer.ambientSource.volume = vol;
				// Weather audio follows the ambient volume only when the scenario has nonzero
				// weather.
				if (App.game.scenario.state.weather != 0)
				{
					GameWeather.weatherInstance.GetComponent<AudioSource>().enabled = true;
					GameWeather.weatherInstance.GetComponent<AudioSource>().volume = vol;
				}
			}
		}
	}

	public static void SetSFXVolume(float vol)
	{
		// Sets the global listener volume, which scales every source except the ambient one.
		AudioListener.volume = vol;
	}

	/// <summary>
	/// Values are sfx indices and are not contiguous or in order.
	/// </summary>
	public enum enums
	{
		buttonMain = 0,
		unitSelect = 1,
		endTurn = 2,
		embark = 4,
		disembark = 5,
		morse = 9,
		uiSelect = 17,
		tab = 16,
		repair = 6,
		upgrade = 18,
		purchase = 7,
		tutorial = 19,
		elevator = 12,
		elevatorEnd = 13,
		eventPopup = 14,
		eventClose = 20,
		hoverMain = 21,
		hoverLight = 22,
		repairWounds = 23,
		checkBox = 24,
	}
}
