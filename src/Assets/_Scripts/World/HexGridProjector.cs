/*
 * The projector ignores layer 0 (mask 1). The grid texture is scaled by the terrain-to-map size
 * ratio times a term based on the hex counts.
 */
using UnityEngine;

public class HexGridProjector : MonoBehaviour {
  
  void Start () {
    Projector projector = gameObject.GetComponent<Projector>();

    projector.ignoreLayers = 1;
    
    float textureWidth =  (App.map.terrainWidth / App.map.mapWidth) * (4 + ((App.map.mapHexWidth - 3) * 3)) / 6f;
    float textureHeight = (App.map.terrainHeight / App.map.mapHeight) * (App.map.mapHexHeight - 1.5f) / 2;
    
    projector.material.SetTextureScale ("_Texture", new Vector2 (textureWidth, textureHeight));
  }
}
