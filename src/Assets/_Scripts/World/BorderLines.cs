/*
 * Builds one mesh object per border hex, made of strips along the sides it shares with non-allied
 * land. GenerateBorderLines wipes everything and rebuilds from the scenario's border-hex list. It
 * must run first, because it allocates hexBorder and finds the parent folder.
 * CalculateBorderChanges rebuilds only captured hexes and their neighbours. hexBorder and
 * borderLineObjects must stay in step: the array maps a hex id to its object's index in the list,
 * and -1 means no object.
 */
using UnityEngine;
using System.Collections.Generic;

public class BorderLines
{
  int[] hexBorder;
  /// <summary>
  /// Floor for terrain-sampled heights in world mode. It is never assigned here, so it stays 0.
  /// </summary>
  float minimalHeight;
  
  GameObject bordersFolder;
  List<GameObject> borderLineObjects = new List<GameObject>();

  public void GenerateBorderLines() {
    // Clear must run before hexBorder is reallocated, because it destroys the objects the old
    // mapping pointed to.
    Clear();
    bordersFolder = GameObject.Find("Scenario/Map/Borders");

    borderLineObjects = new List<GameObject>();

    hexBorder = new int[App.game.scenario.hexes.Length];
    for (int i = 0; i < hexBorder.Length; i++) {
      hexBorder[i] = -1;
    }
    foreach (Hex hex in App.game.scenario.state.borderHexes) {
      Create(hex);
    }
  }

  public void CalculateBorderChanges(List<Hex> captured, bool teams) {
    List<Hex> borders = new List<Hex>();
    // Indexed by hex id, so each hex is rebuilt at most once even when several captured hexes
    // share it as a neighbour.
    bool[] alreadyChecked = new bool[App.game.scenario.hexes.Length];
    for (int i = 0; i < captured.Count; i++) {
      List<Hex> neighbours = captured[i].GetNeighbours();
      // The captured hex itself also needs rebuilding, not only the hexes around it.
      neighbours.Add(captured[i]);
      for (int j = 0; j < neighbours.Count; j++) {
        if (!alreadyChecked[neighbours[j].id]) {
          alreadyChecked[neighbours[j].id] = true;
          borders.Add(neighbours[j]);
        }
      }
    }
    foreach (Hex hex in borders) {
      UpdateBorder(hex, teams);
    }
  }
  
  private void UpdateBorder(Hex hex, bool teams) {
    // The old strip is always removed. A new one is created only if the hex still qualifies as a
    // border under the current state.
    ClearBorder(hex);
    if (GameTerritory.IsBorderHex(hex, teams, App.game.actualGameState)) {
      Create(hex);
    }
  }
  
  public void Clear() {
    foreach (GameObject borderLine in borderLineObjects) {
      Object.Destroy(borderLine);
    }
    borderLineObjects.Clear();
  }
  
  private void ClearBorder(Hex hex) {
    int id = hexBorder[hex.id];
    // RemoveAt shifts every later list entry down by one, so every mapping above the removed index
    // is decremented. For example, removing index 2 turns a stored 5 into 4.
    if (id != -1) {	
      GameObject.Destroy(borderLineObjects[id]);
      borderLineObjects.RemoveAt(id);
      hexBorder[hex.id] = -1;
      for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
        if (hexBorder[i] > id) {
          hexBorder[i]--;
        }
      }
    }
  }
  
  public void Create(Hex hex) {
    // Unfrozen water hexes never get a border object, so their hexBorder entry stays -1.
    if (hex.GetTerrainType().IsUnfrozenWater(App.game.actualGameState)) {
      return;
    }
    
    Alliance alliance = hex.State(App.game.actualGameState).faction.alliance;
    
    int vertexCountPerSide = 3;
    float borderWideness = 0.1f;
    
    GameObject borderLine = new GameObject("borderLine");
    borderLine.transform.parent = bordersFolder.transform;
    borderLine.transform.position = new Vector3(hex.position.x, 0, hex.position.z);
    borderLine.AddComponent<MeshFilter>();
    borderLine.AddComponent<MeshRenderer>();
    
    MeshFilter mesh_filter = borderLine.GetComponent<MeshFilter>();
    Mesh mesh = mesh_filter.mesh;
    
    List<Vector3> vertices = new List<Vector3>();
    List<int> triangles = new List<int>();
    List<Vector2> uvs = new List<Vector2>();

    // Each of the six sides looks at links i and i+1. If link i+1 is non-allied land and link i is
    // water or non-allied, the arc is centred on this hex and sweeps 0–60°. If only link i is
    // non-allied land, it is centred on link i and sweeps 30°. If only link i+1 is non-allied
    // land, it is centred on link i+1 and sweeps 30–60°. In every other case nothing is drawn for
    // that side.
    for (int i = 0; i < 6; i++) {
      bool firstPointInSide = true;
      float angle = i * 60;
      // Integer division gives a step of 20, so the arcs sample 0,20,40,60, or 0,20,30, or
      // 30,50,60.
      float step = 60 / vertexCountPerSide;
      float end = 60;
      int clockwise = 1;
      float range = 0;
      float R = 0.45301002f;
      float r = 0.43301f - borderWideness;
      Vector3 shiftPosition;
      if (hex.links[i] != null && (hex.links[i].GetTerrainType().IsUnfrozenWater(App.game.actualGameState) || hex.links[i].State(App.game.actualGameState).faction.alliance.IsAlliedToAlliance(alliance) == false)) {
        if (hex.links[(i + 1) % 6] != null && !hex.links[(i + 1) % 6].GetTerrainType().IsUnfrozenWater(App.game.actualGameState) && hex.links[(i + 1) % 6].State(App.game.actualGameState).faction.alliance.IsAlliedToAlliance(alliance) == false) {
          shiftPosition = hex.coordinates;
          clockwise = 1;
        } else if (!hex.links[i].GetTerrainType().IsUnfrozenWater(App.game.actualGameState)) {
          shiftPosition = hex.links[i].coordinates;
          clockwise = -1;
          angle = (i + 3) % 6 * 60;
          R = 0.43301f;
          r = 0.43301f + borderWideness;
          end = 30;
        } else {
          continue;
        }
      } else if (hex.links[(i + 1) % 6] != null && !hex.links[(i + 1) % 6].GetTerrainType().IsUnfrozenWater(App.game.actualGameState) && hex.links[(i + 1) % 6].State(App.game.actualGameState).faction.alliance.IsAlliedToAlliance(alliance) == false) {
        shiftPosition = hex.links[(i + 1) % 6].coordinates;
        clockwise = -1;
        angle = (i + 5) % 6 * 60;
        R = 0.43301f;
        r = 0.43301f + borderWideness;
        range = 30;
      } else {
        continue;
      }

      // Each sample adds an outer vertex at radius R and an inner one at radius r. From the second
      // sample on, two triangles join the previous pair (count-4, count-3) to the new pair
      // (count-2, count-1).
      while (true) {		
        Vector3 vectAngle = new Vector3(Mathf.Sin(Mathf.Deg2Rad * (range * clockwise + angle)), 0, Mathf.Cos(Mathf.Deg2Rad * (range * clockwise + angle)));
        
        // The borderLine object sits at hex.position, so subtracting hex.coordinates places
        // neighbour-centred arcs relative to this hex.
        Vector3 position = vectAngle * R + shiftPosition - hex.coordinates;

				// In world mode, vertices are draped onto the terrain with a floor at
				// minimalHeight. Otherwise they are lifted 0.01 above the arc's y.
				if (App.map.modes.IsWorldMode())
				{
	        position.y = Map.GetTerrainHeight(borderLine.transform.position + position);
	        if (position.y < minimalHeight) {
	          position.y = minimalHeight;
	        }
				}
				else
				{
					position.y +=0.01f;
				}
        vertices.Add(position);
        
        Vector3 nextPosition = vectAngle * r + shiftPosition - hex.coordinates;
				if (App.map.modes.IsWorldMode())
				{
	        nextPosition.y = Map.GetTerrainHeight(borderLine.transform.position + nextPosition);
	        if (nextPosition.y < minimalHeight) {
	          nextPosition.y = minimalHeight;
	        }
				}
				else
				{
					nextPosition.y +=0.01f;
				}

        vertices.Add(nextPosition);	
        if (!firstPointInSide) {
          triangles.Add(vertices.Count - 4);
          triangles.Add(vertices.Count - 2);
          triangles.Add(vertices.Count - 1);
          triangles.Add(vertices.Count - 4);
          triangles.Add(vertices.Count - 1);
          triangles.Add(vertices.Count - 3);
        } else {
          firstPointInSide = false;
        }
        // A radius of 0.43301 maps to UV length 0.5, and clockwise flips the UV direction for
        // neighbour-centred arcs.
        Vector2 uvNormal = new Vector2(Mathf.Sin(Mathf.Deg2Rad * range), Mathf.Cos(Mathf.Deg2Rad * range)) * clockwise;
        float radius = 0.43301f;
        uvs.Add(uvNormal * R / radius * 0.5f);
        uvs.Add(uvNormal * r / radius * 0.5f);
        // Overshoot is clamped so the last sample lands exactly on end, e.g. 20+20 becomes 30 when
        // end is 30.
        if (range < end) {
          range += step;
          if (range > end) {
            range = end;
          }
        } else {
          break;
        }
      }
    }

    int[] final_triangles = new int[triangles.Count];
    for (int i = 0; i < triangles.Count; i++) {
      final_triangles[i] = triangles[i];
    }

    // Two UVs are added for every two vertices, so both arrays have the same length.
    Vector2[] final_uv = new Vector2[vertices.Count];
    for (int i = 0; i < uvs.Count; i++) {
      final_uv[i] = uvs[i];
    }
    
    Vector3[] final_vertices = new Vector3[vertices.Count];
    int nextIndex = 0;
    foreach (Vector3 v in vertices) {
      final_vertices[nextIndex] = v;
      nextIndex++;
    }
    
    mesh.vertices = final_vertices;
    mesh.triangles = final_triangles;
    mesh.uv = final_uv;
    
    // Outside the editor, hexes whose alliance belongs to a team use the material of the team's
    // first alliance. Otherwise the alliance's own material is used.
    if (App.mode != App.modes.editor && alliance.team != null) {
      borderLine.GetComponent<Renderer>().sharedMaterial = App.map.borderLineMaterials[alliance.team.alliances[0].id];
    } else {
      borderLine.GetComponent<Renderer>().sharedMaterial = App.map.borderLineMaterials[alliance.id];
    }
    mesh.RecalculateNormals();
    mesh.RecalculateBounds();
    borderLineObjects.Add(borderLine);
    // Records the index so ClearBorder can find and remove this object later.
    hexBorder[hex.id] = borderLineObjects.Count - 1;
  }
}
