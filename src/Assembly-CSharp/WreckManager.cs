/*
 * Keeps a list of wrecks and rescales their models on demand. AddWreck, RemoveWreck and
 * ClearWrecks edit the list, and ScaleWrecks walks it, sizing each model by unit category and by
 * whether the opposite unit on the wreck's hex is visible.
 */
using System.Collections.Generic;

using UnityEngine;

public class WreckManager {
  /// <summary>
  /// The collection of unit wrecks
  /// </summary>
  private List<Wreck> wrecks = new List<Wreck>();

  /// <summary>
  /// Constructor of the WreckManager
  /// </summary>
  public WreckManager() {
  }

  /// <summary>
  /// Adds a wreck to the WreckManager
  /// </summary>
  /// <param name="wreck">Wreck</param>
  public void AddWreck(Wreck wreck) {
    wrecks.Add(wreck);
  }

  /// <summary>
  /// Removes a wreck from the WreckManager
  /// </summary>
  /// <param name="wreck">Wreck</param>
  public void RemoveWreck(Wreck wreck) {
    // List.Remove drops only the first matching entry and does nothing if the wreck is absent.
    wrecks.Remove(wreck);
  }

  /// <summary>
  /// Clears all wrecks
  /// </summary>
  public void ClearWrecks() {
    wrecks.Clear();
  }

  /// <summary>
  /// Scales all wrecks according to settings
  /// </summary>
  public void ScaleWrecks() {
    // Example: with the max setting, a largeScaleFactor of 2 and zoomPercentage 0.5 give 1 + 1 ×
    // 0.5 = 1.5. The large setting uses largeScaleFactor as is; any other setting keeps 1.
    float factor = 1f;
    if (Settings.unitScaling == (int)Settings.unitsScales.max) {
      factor = 1f + (Map.largeScaleFactor - 1f) *
        App.map.cameraControl.zoomPercentage;
    } else if (Settings.unitScaling == (int)Settings.unitsScales.large) {
      factor = Map.largeScaleFactor;
    }
    foreach (Wreck w in wrecks) {
      // Reads the other slot of the hex (field 0 reads slot 1). The null check comes first, so
      // visibility is only asked for an occupied slot.
      if (w.hex.state.units[1 - w.unitType.field] != null &&
        GameLOS.IsUnitVisible(w.hex.state.units[1 - w.unitType.field],
        App.game.scenario.playerAlliance, App.game.actualGameState)) {
        // Air is tested before humanoid, so an air type with a humanoid chassis gets the air size.
        // These minimum sizes ignore the factor.
        if(w.unitType.category.IsCategory(App.categories.air)) {
          foreach (GameObject g in w.modelId) {
            g.transform.localScale = Vector3.one * Map.airMinSize;
          }
        } else if(w.unitType.chassis.humanoid) {
          foreach (GameObject g in w.modelId) {
            g.transform.localScale = Vector3.one * Map.infantryMinSize;
          }
        } else if(w.unitType.category.IsCategory(App.categories.naval)) {
          foreach (GameObject g in w.modelId) {
            g.transform.localScale = Vector3.one * Map.navalMinSize;
          }
        } else {
          foreach (GameObject g in w.modelId) {
            g.transform.localScale = Vector3.one * Map.landMinSize;
          }
        }
      } else {
        // When the opposite unit is absent or not visible, each category's maximum size is
        // multiplied by the factor.
        if (!w.unitType.category.IsCategory(App.categories.air)) {
          // Do scaling setting
          if (w.unitType.chassis.humanoid) { 
            foreach (GameObject g in w.modelId) {
              g.transform.localScale = Vector3.one * Map.infantryMaxSize * factor;
            }
          }
          else if (w.unitType.category.IsCategory(App.categories.naval)) {
            foreach (GameObject g in w.modelId) {
              g.transform.localScale = Vector3.one * Map.navalMaxSize * factor;
            }
          }
          else {
            foreach (GameObject g in w.modelId) {
              g.transform.localScale = Vector3.one * Map.landMaxSize * factor;
            }
          }
        }
        else {
          foreach (GameObject g in w.modelId) {
            g.transform.localScale = Vector3.one * Map.airMaxSize * factor;
          }
        }
      }
    }
  }
}
