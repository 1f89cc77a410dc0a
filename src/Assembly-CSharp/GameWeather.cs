/*
 * Changes the scenario's weather and keeps sight and the on-screen weather effect in line with it.
 * SetWeather takes away every deployed unit's area visibility, stores the new weather id, then
 * adds that visibility back, so sight is rebuilt under the new conditions. The effect object is
 * swapped only for a non-simulated state once the scenario controller is ready. weatherInstance
 * holds the single live effect object, which is destroyed before any replacement is created.
 */
using System;
using UnityEngine;

public class GameWeather
{
    public static GameObject weatherEffect;

    public static GameObject weatherInstance;

    public static string[] effects = {"rain", "snow", "sandstorm"};

    public static void SetWeather(WeatherType weather, GameState gameState, bool resetLOS)
    {
        Unit unit = null;
        // The decrease pass runs under the old weather and the increase pass under the new one.
        // The reader lock spans both passes and is released in finally.
        App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
        try
        {
            System.Collections.Generic.IList<Unit> units = App.game.scenario.State(gameState).units;
            for (int i = 0; i < units.Count; i++)
            {
                unit = units[i];
                if (unit.IsDeployed(gameState))
                {
                    GameLOS.VisibilityDecreaseArea(unit.State(gameState).hex, unit, unit.faction.alliance, gameState);
                }
            }
            // Stored as a byte id in the state being changed.
            App.game.scenario.SetState(gameState).weather = (byte)weather.id;
            for (int j = 0; j < units.Count; j++)
            {
                unit = units[j];
                if (unit.IsDeployed(gameState))
                {
                    GameLOS.VisibilityIncreaseArea(unit.State(gameState).hex, unit, unit.faction.alliance, gameState);
                }
            }
        }
        finally
        {
            App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
        }
        if (resetLOS)
        {
            // Optionally resets unspotted hexes for the alliance whose turn it currently is.
            GameLOS.ResetUnspottedHexes(App.game.scenario.State(gameState).currentAlliance, gameState);
        }
        if (!gameState.IsSimulated() && App.scenarioController.ready)
        {
            SetWeatherEffect();
        }
    }

    public static void SetWeatherEffect()
    {
        SetWeatherEffect(true);
    }

    /// <summary>
    /// Always destroys the current instance first, so passing false simply clears the effect. A
    /// weather type whose effect is null leaves no instance behind.
    /// </summary>
    public static void SetWeatherEffect(bool on)
    {
        UnityEngine.Object.Destroy(weatherInstance);
        if (!on)
        {
            return;
        }
        // Reads weather from scenario.state rather than from a passed state, and indexes
        // weatherTypes by that id, so a type's list position must equal its id.
        string effect = App.weatherTypes[App.game.scenario.state.weather].effect;
        if (effect != null)
        {
            weatherEffect = (GameObject)Resources.Load("Prefabs/Weather/" + effect);
            weatherInstance = UnityEngine.Object.Instantiate(weatherEffect);
            // Parenting the effect to the camera and placing it at the camera's position makes it
            // follow the view.
            weatherInstance.transform.parent = App.map.cameraControl.transform;
            weatherInstance.transform.position = weatherInstance.transform.parent.position;
        }
        else
        {
            return;
        }
        // The effect's AudioSource ignores the global listener volume and uses the ambient volume
        // setting instead.
        weatherInstance.GetComponent<AudioSource>().ignoreListenerVolume = true;
        weatherInstance.GetComponent<AudioSource>().volume = Settings.volumeAmbient;
        SetWeatherSound();
    }

    public static void SetWeatherSound()
    {
        // Does nothing when the current weather has no effect; otherwise the audio is enabled only
        // while ambient sound is on, and weatherInstance must already exist.
        if (App.weatherTypes[App.game.scenario.state.weather].effect != null)
        {
            if (Settings.ambientSound)
            {
                weatherInstance.GetComponent<AudioSource>().enabled = true;
                return;
            }
            weatherInstance.GetComponent<AudioSource>().enabled = false;
        }
    }

    /// <summary>
    /// Returns the first type whose name matches exactly, or null.
    /// </summary>
    public static WeatherType GetWeatherTypeByName(string name)
    {
        for (int i = 0; i < App.weatherTypes.Count; i++)
        {
            if (App.weatherTypes[i].name == name)
            {
                return App.weatherTypes[i];
            }
        }
        return null;
    }

    public static WeatherType GetWeatherTypeById(int id)
    {
        for (int i = 0; i < App.weatherTypes.Count; i++)
        {
            if (App.weatherTypes[i].id == id)
            {
                return App.weatherTypes[i];
            }
        }
        return null;
    }
}
