using UnityEngine;

public class MapModes {
  public enum modes { world, flat, board, grognard, overview }

  private modes current;

  public MapModes() {}

  public bool IsWorldMode() {
    return (current == modes.world);
  }

  public bool IsBoardMode() {
    return (current == modes.board);
  }

  public bool IsFlatMode() {
    return (current == modes.flat);
  }

  public bool IsGrognardMode() {
    return (current == modes.grognard);
  }

  public bool IsOverviewMode() {
    return (current == modes.overview);
  }

  /// <summary>
  /// Initializes the Map Mode
  /// </summary>
  public void InitMapMode() {
    // Force board mode in editor mode
    if(App.mode == App.modes.editor) {
      App.map.modes.SwitchMapMode(modes.board);
    } else if(Settings.mapMode == 0) {
      App.map.modes.SwitchMapMode(modes.world);
    } else if(Settings.mapMode == 1) {
      App.map.modes.SwitchMapMode(modes.flat);
    } else if(Settings.mapMode == 2) {
      App.map.modes.SwitchMapMode(modes.board);
    } else if(Settings.mapMode == 3) {
      App.map.modes.SwitchMapMode(modes.grognard);
    }
  }

  /// <summary>
  /// Switch the map mode between 3D and flat
  /// </summary>
  /// <param name="mode">Mode</param>
  public void SwitchMapMode(modes mode) {
    // Flag determining whether to update the terrain
    bool updateTerrain = false;

    // Switch the map mode to Overview
    if(mode == modes.overview) {
      // If the current mode is World, update the terrain
      if(IsWorldMode()) updateTerrain = true;

      current = mode;

      // Disable the outline effect
      App.map.tacticalCamera.GetComponent<HighlightingEffect>().enabled = false;

      // Disable the tacticalCamera to get rid of the terrain and fill the screen
      App.map.tacticalCamera.gameObject.SetActive(false);
      App.map.strategicCamera.gameObject.SetActive(true);
      App.map.currentCamera = App.map.strategicCamera;

    // Switch the map mode to World
    } else if(mode == modes.world) {
      // If the current mode isn't World, update the terrain
      if(!IsWorldMode()) updateTerrain = true;

      current = mode;

      // Show the 3D map
      App.map.map3D.Show();

      // Enable the tacticalCamera
      App.map.tacticalCamera.gameObject.SetActive(true);
      App.map.tacticalCamera.clearFlags = CameraClearFlags.Skybox;
      App.map.tacticalCamera.GetComponent<HighlightingEffect>().enabled = true;

      // Disable the strategicCamera
      App.map.strategicCamera.gameObject.SetActive(false);

      App.map.currentCamera = App.map.tacticalCamera;

      // Reset zoom in/out
      App.map.cameraControl.SetCameraMode2D(false);

      // Uprise the terrain
      foreach(Hex hex in App.game.scenario.hexes) {
        hex.SetHeight(hex.GetTerrainType().GetHeight());
      }
      foreach(CapturePoint cp in App.game.scenario.capturePoints) {
        cp.capturePointObject.gameObject.SetActive(true);
      }

      // Create the city plates
      App.map.cityPlateManager.CreateCityPlates();

      // Enable the bloom effect
      if (Settings.bloom) Camera.main.GetComponent<Bloom>().enabled = true;

      // Disable the table background texture
      BackgroundTable.SetTextureEnabled(false);

      App.map.FoW = App.map.map3D.FoW;

      SetCountersSquare();


    // Switch the map mode to Board
    } else if(mode == modes.board) {
      // If the current mode is World, update the terrain
      if(App.map.modes.IsWorldMode()) updateTerrain = true;

      current = mode;

      // Hide the 3D map
      if(App.map.map3D != null) {
        App.map.map3D.Hide();
      }

      // Show the 2D map
      App.map.map2D.Show();

      // Enable the tacticalCamera
      App.map.tacticalCamera.gameObject.SetActive(true);
      App.map.tacticalCamera.clearFlags = CameraClearFlags.SolidColor;
      App.map.tacticalCamera.GetComponent<HighlightingEffect>().enabled = false;
      if(App.map.strategicCamera != null) {
        App.map.strategicCamera.gameObject.SetActive(false);
      }
      App.map.currentCamera = App.map.tacticalCamera;

      // Reset zoom in/out
      App.map.cameraControl.SetCameraMode2D(false);

      // Flatten the terrain
      foreach(Hex hex in App.game.scenario.hexes) {
        hex.SetHeight(0);
      }
      foreach(CapturePoint cp in App.game.scenario.capturePoints) {
        cp.capturePointObject.gameObject.SetActive(true);
      }

      // Create the city plates
      App.map.cityPlateManager.CreateCityPlates();

      // Disable the bloom effect
      Camera.main.GetComponent<Bloom>().enabled = false;

      if (App.map.tableObject != null) {
        BackgroundTable.SetTextureEnabled(true);
      }

      App.map.FoW = App.map.map2D.FoW;

      SetCountersSquare();

    // Switch the map mode to Grognard view
    } else if(mode == modes.grognard) {
      // If the current mode is World, update the terrain
      if(App.map.modes.IsWorldMode()) updateTerrain = true;

      current = mode;

      // Hide the 3D map
      if(App.map.map3D != null) {
        App.map.map3D.Hide();
      }

      // Show the 2D map
      App.map.map2D.Show();

      // Enable the tacticalCamera
      App.map.tacticalCamera.gameObject.SetActive(true);
      App.map.tacticalCamera.clearFlags = CameraClearFlags.SolidColor;
      App.map.tacticalCamera.GetComponent<HighlightingEffect>().enabled = false;
      App.map.strategicCamera.gameObject.SetActive(false);
      App.map.currentCamera = App.map.tacticalCamera;

      // Reset zoom in/out
      App.map.cameraControl.SetCameraMode2D(true);

      foreach(CapturePoint cp in App.game.scenario.capturePoints) {
        cp.capturePointObject.gameObject.SetActive(true);
      }

      // Create the city plates
      App.map.cityPlateManager.CreateCityPlates();

      // Disable the bloom effect
      Camera.main.GetComponent<Bloom>().enabled = false;

      BackgroundTable.SetTextureEnabled(true);

      App.map.FoW = App.map.map2D.FoW;

      SetCountersStreched();

    // Switch map mode to Flat
    } else if(mode == modes.flat) {
      // If the current mode is World, update the terrain
      if(App.map.modes.IsWorldMode()) updateTerrain = true;

      current = mode;

      // Hide the 3D map
      if(App.map.map3D != null) {
        App.map.map3D.Hide();
      }

      // Show the 2D map
      App.map.map2D.Show();

      // Enable the tacticalCamera
      App.map.tacticalCamera.gameObject.SetActive(true);
      App.map.tacticalCamera.clearFlags = CameraClearFlags.SolidColor;
      App.map.tacticalCamera.GetComponent<HighlightingEffect>().enabled = false;
      App.map.strategicCamera.gameObject.SetActive(false);
      App.map.currentCamera = App.map.tacticalCamera;

      // Reset zoom in/out
      App.map.cameraControl.SetCameraMode2D(true);

      // Flatten the terrain
      foreach(Hex hex in App.game.scenario.hexes) {
        hex.SetHeight(0);
      }
      foreach(CapturePoint cp in App.game.scenario.capturePoints) {
        cp.capturePointObject.gameObject.SetActive(true);
      }

      // Create the city plates
      App.map.cityPlateManager.CreateCityPlates();

      // Disable the bloom effect
      if (Settings.bloom) Camera.main.GetComponent<Bloom>().enabled = false;

      BackgroundTable.SetTextureEnabled(false);

      App.map.FoW = App.map.map2D.FoW;

      SetCountersStreched();
    }

    // Adjust the assets to the terrain height
    foreach(Unit unit in App.game.scenario.state.units) {
      if(unit.IsDeployed()) {
        unit.visuals.visualStyle.AdjustHeightToTerrain();
      }
    }

    // Check if the terrain needs updating
    if(updateTerrain) {
      GameTerritory.Setup();
    }

    if (App.mode != App.modes.editor) {
      // Update the lights
      Lights.UpdateLightQuality();

      // Update the FoW
      App.map.FoW.Update();
    }
  }

  /// <summary>
  /// Sets the deployed units' visuals to square scale
  /// </summary>
  private void SetCountersSquare() {
    foreach (Unit u in App.game.scenario.State(App.game.actualGameState).units) {
      if (u.IsDeployed()) {
        u.visuals.visualStyle.transform.localScale = new Vector3(1f, 1f, 1f);
      }
    }
  }

  private void SetCountersStreched() {
    if (Settings.enableCounters) {
      foreach (Unit u in App.game.scenario.State(App.game.actualGameState).units) {
        if (u.IsDeployed()) {
          u.visuals.counter.transform.localScale = new Vector3(1f, 1f, 1.2f);
        }
      }
    }
  }
}
