/*
 * Builds, shows, hides and fades the name plates drawn over named map hexes that hold a capture
 * point. CreateCityPlates rebuilds the list from the scenario hexes, and CheckCityPlates decides
 * for each plate whether it should be visible. A plate should be hidden while a unit the player
 * alliance can see stands on its hex. CheckCityPlates only starts a fade with PrepareFade, and
 * UpdateCityPlates then advances any fade in progress by calling Fade. HasCityPlate and
 * HasCityPlateAndEmpty test a hex against the same rules without looking at the list.
 */
using System.Collections.Generic;
using UnityEngine;

// Handles creation and upkeep of city plates
public class CityPlateManager
{
    /// <summary>
    /// Plates created by CreateCityPlates; ClearCityPlates destroys their GameObjects and empties
    /// it.
    /// </summary>
    private List<CityPlate> cityPlates = new List<CityPlate>();

    // Create city plates (not similar to initialization, done after map creation / either on start or when switching between tiny and medium/large)
    public void CreateCityPlates()
    {
        if (Settings.mapLocationNames)
        {
            // Clearing first keeps a second call from leaving the old plates in the scene.
            ClearCityPlates();

            for (int i = 0; i < App.game.scenario.hexes.Length; i++)
            {
                Hex hex = App.game.scenario.hexes[i];
                // Only hexes with a non-empty custom name and a capture point get a plate, the
                // same test HasCityPlate uses.
                if (hex.customName != string.Empty && hex.capturePoint != null)
                {
                    // The plate is raised slightly above the hex position and moved back along z
                    // so it sits over the hex.
                    GameObject cityPlate = UnityEngine.Object.Instantiate(App.map.cityPlate, new Vector3(hex.position.x, hex.position.y + 0.07f, hex.position.z - 0.37f), Quaternion.identity);
                    CityPlate cityPlateCode = cityPlate.GetComponent<CityPlate>();
                    cityPlates.Add(cityPlateCode);
                    cityPlateCode.Init(hex);
                    
                }
            }
            // Instant mode sets each new plate straight to its final alpha so it doesn't fade in
            // on creation.
            CheckCityPlates(true);
        }
    }

    public void ClearCityPlates()
    {
        foreach (CityPlate cityPlate in cityPlates)
        {
            GameObject.Destroy(cityPlate.gameObject);
        }

        cityPlates.Clear();
    }

    public void UpdateCityPlates()
    {
        foreach (CityPlate cityPlate in cityPlates)
        {
            // Plates with fade 0 have no fade running and are skipped.
            if (cityPlate.fade != 0)
            {
                cityPlate.Fade();
            }
        }
    }

    // Hide, list contents to lessen confusion if some conditions stop showing
    public void HideCityPlates()
    {
        foreach (CityPlate cityPlate in cityPlates)
        {
            cityPlate.SetAlpha(0);
        }
    }

    // Show, list contents to lessen confusion if some conditions start showing
    public void ShowCityPlates()
    {
        foreach (CityPlate cityPlate in cityPlates)
        {
            cityPlate.SetAlpha(1);
        }
    }

    public void CheckCityPlates()
    {
        CheckCityPlates(false);
    }

    public void CheckCityPlates(bool instant)
    {
        foreach (CityPlate cityPlate in cityPlates)
        {
            bool fadeOut = false;

            // A hex holds up to two units, in slots 0 and 1.
            for (int i = 0; i < 2; i++)
            {
                if (cityPlate.hex.state.units[i] != null && GameLOS.IsUnitVisible(cityPlate.hex.state.units[i],
                    App.game.scenario.playerAlliance, App.game.actualGameState))
                {
                    fadeOut = true;
                    break;
                }
            }

            // A plate that is hidden or fading out (fade -1) starts to fade in when no visible
            // unit stands on it; continue skips the fade-out test below.
            if (cityPlate.alpha == 0 || cityPlate.fade == -1)
            {
                if (fadeOut == false)
                {
                    if (instant)
                    {
                        cityPlate.SetAlpha(1);
                    }
                    else
                    {
                        cityPlate.PrepareFade(1, 2.0f);
                    }
                    continue;
                }
            }
            // A plate that is shown or fading in (fade 1) starts to fade out once a visible unit
            // is on its hex; in other states no new fade starts.
            if (cityPlate.alpha == 1 || cityPlate.fade == 1)
            {
                if (fadeOut == true)
                {
                    if (instant)
                    {
                        cityPlate.SetAlpha(0);
                    }
                    else
                    {

                        cityPlate.PrepareFade(-1, 2.0f);
                    }
                }
            }
        }
    }

    public bool HasCityPlate(Hex hex)
    {
        // Checks the creation rules only, so this can return true even when no plate for the hex
        // is in the list.
        if (Settings.mapLocationNames && hex.customName != string.Empty && hex.capturePoint != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public CityPlate GetCityPlate(Hex hex)
    {
        // Linear search by hex id; returns null when no plate matches.
        foreach(CityPlate cityPlate in cityPlates)
        {
            if (cityPlate.hex.id == hex.id)
            {
                return cityPlate;
            }
        }
        return null;
    }

    public bool HasCityPlateAndEmpty(Hex hex)
    {
        for (int i = 0; i < 2; i++)
        {
            if (hex.state.units[i] != null && GameLOS.IsUnitVisible(hex.state.units[i],
                App.game.scenario.playerAlliance, App.game.actualGameState))
            {
                return false;
            }
        }
        return HasCityPlate(hex);
    }
}
