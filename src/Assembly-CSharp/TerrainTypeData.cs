using System.IO;

using UnityEngine;

public class TerrainTypeData {
  private const int dataWidth = 20;
  private const int dataHeight = 20;
  private const int texDataWidth = 30;
  private const int texDataHeight = 30;
  public const float zeroLevel = 0.2500153F;

  /// <summary>
  /// The number of spalt textures support by the terrain
  /// </summary>
  public static int terrainTexturesCount;

  /// <summary>
  /// Initializes the terrain data
  /// </summary>
  public static void Init() {
    // Get the number of terrain textures
    terrainTexturesCount = Terrain.activeTerrain.terrainData.splatPrototypes.Length;
  }

  ///<summary>
  /// Saves a file with a square piece of heightmap data of dimensions 20x20.
  /// It starts at the center of the hex map coordinates read from the scenario.
  /// The data will be ten pixels up and left and 9 pixels down and to the right from that center.
  /// It is centered about the BACK POINT of the hex coordinates.
  /// tileCount identifies how many pieces of data will be saved to file.
  /// The average size of a tile is 78 rows. Six rows form a hex, 12 rows of wasted space is then added.
  /// There are eight tiles per map row and 13 map rows.
  /// The value of the heightmap is read from the active terrain. 
  /// The value per pixel is a float with 0.24 for the default water, 0.25 for default land.
  /// Any value above 0.24 will cause the terrain vertex to rise in the scene.
  ///</summary>
  public static void WriteTerrainHeight(string TerrTypeName, int tileCount, float terrainWidth, float terrainHeight) {
    // Create the filename
    string filename = TerrTypeName + ".hgt";

    // Save to file
    FileStream fs = new FileStream(App.contentFolder + "Data/Terrain/" + filename, FileMode.Create);
    BinaryWriter br = new BinaryWriter(fs);

    // Write the tile count to the file
    br.Write(tileCount);

    // Loop over each tile of the terrain
    for(int count = 0; count < tileCount; count++) {
      // Calculate the x,z coordinate
      int hx = 2 + (count % 8) * 2;
      int hy = 1 + (count / 8) * 2;
      float[] pos = Map.GetMapCoords(hx, hy);
      // Adjust for 2D coordinate origin (top right)
      int terrheight = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * (float)pos[1] / terrainHeight);
      int terrwidth = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * (float)pos[0] / terrainWidth);
      if (spread) {
        // Apply the spread factor
        terrheight = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * (float)pos[1] / 24.68157f * 1.5f);
        terrwidth = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * (float)pos[0] / 21.25f * 1.5f);
      }
      // Get the heightmap
      float[,] heightmapData = Terrain.activeTerrain.terrainData.GetHeights(0, 0, 
        Terrain.activeTerrain.terrainData.heightmapWidth, Terrain.activeTerrain.terrainData.heightmapWidth);
      // Iterate over the terrain 20x20 pixel heightmap values about the hex coordinate
      for(int x = 0; x < dataWidth; x++) {
        for(int z = 0; z < dataHeight; z++) {
          if(x + terrheight - 10 < 0 || x + terrheight - 10 >= Terrain.activeTerrain.terrainData.heightmapWidth) {
            br.Write((float)0.25F);
          } else if(z + terrwidth - 10 < 0 || z + terrwidth - 10 >= Terrain.activeTerrain.terrainData.heightmapWidth) {
            br.Write((float)0.25F);
          } else {
            br.Write((float)heightmapData[x + terrheight - 10, z + terrwidth - 10]);
          }
        }
      }
    }
    // Close the file
    br.Close();
  }

  ///<summary>
  /// Reads a file with a square piece of heightmap data of dimensions 20x20.
  /// It starts at the center of the map coordinates read from the scenario.
  /// The data will be ten pixels up and left
  /// and 9 pixels down and to the right from that center.
  ///</summary>
  public static float[,,] ReadTerrainHeight(string TerrTypeName, int tileCount) {
    float[,,] terrData = new float[tileCount, dataWidth, dataHeight];

    // Create the filename
    string filename = TerrTypeName + ".hgt";

    if (File.Exists(App.contentFolder + "Data/Terrain/" + filename) == false) {
      return (terrData);
    }

    // Load from file
    FileStream fs = new FileStream(App.contentFolder + "Data/Terrain/" + filename, FileMode.Open);
    BinaryReader br = new BinaryReader(fs);

    tileCount = br.ReadInt32();

    // Read each new terrain data set
    for (int count = 0; count < tileCount; count++) {
      // Read the terrain data
      for(int x = 0; x < dataWidth; x++) {
        for(int z = 0; z < dataHeight; z++) {
          terrData[count, x, z] = br.ReadSingle();
        }
      }
    }
    br.Close();

    return (terrData);
  }

  ///<summary>
  /// Returns a heightmap data piece around a given hexColumn,hexRow coordinate.
  ///</summary>
  public static float[,] GethexHeightData(int hx, int hy) {
    float[,] retval = new float[dataWidth, dataHeight];

    // Get the heightmap
    float[,] heightmapData = Terrain.activeTerrain.terrainData.GetHeights(0, 0, 
      Terrain.activeTerrain.terrainData.heightmapWidth,
      Terrain.activeTerrain.terrainData.heightmapWidth);

    // Calculate the x,z coordinate
    float[] pos = Map.GetMapCoords(hx, hy);
    // Adjust for 2D coordinate origin (top right)
    int terrheight = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * (float)pos[1] / App.map.terrainHeight);
    int terrwidth = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * (float)pos[0] / App.map.terrainWidth);
    // Iterate over the terrain 20x20 pixel heightmap values about the hex coordinate
    for (int x = 0; x < dataWidth; x++) {
      for (int z = 0; z < dataHeight; z++) {
        if (x + terrheight - 10 >= 0 && x + terrheight - 10 < Terrain.activeTerrain.terrainData.heightmapWidth) {
          if (z + terrwidth - 10 >= 0 && z + terrwidth - 10 < Terrain.activeTerrain.terrainData.heightmapWidth) {
            retval[x, z] = heightmapData[x + terrheight - 10, z + terrwidth - 10];
          }
        }
      }
    }

    return (retval);
  }

  ///<summary>
  /// Adds a given hexHeight of heightmap data to the scene terrain at the hexColumn,hexRow coordinate.
  ///</summary>
  public static void PuthexHeightData(Hex hex, int tile, float[,] heightmapData, float[,,] terrData) {
    PuthexHeightData(hex.position.x, hex.position.z, tile, heightmapData, terrData);
  }

  ///<summary>
  /// Adds a given hexHeight of heightmap data to the scene terrain at the hexColumn,hexRow coordinate.
  ///</summary>
  public static void PuthexHeightData(int hx, int hy, int tile, float[,] heightmapData, float[,,] terrData) {
    float[] pos = Map.GetMapCoords(hx, hy);
    PuthexHeightData((float)pos[0], (float)pos[1], tile, heightmapData, terrData);
  }

  ///<summary>
  /// Adds a given hexHeight of heightmap data to the scene terrain at the hexColumn,hexRow coordinate.
  ///</summary>
  public static void PuthexHeightData(float hx, float hy, int tile, float[,] heightmapData, float[,,] terrData) {
    // Grab the dimensions
    float terrainWidth = 21.25f;
    float terrainHeight = 24.68157f;
    if (App.game != null) {
      // Grab the dimensions
      terrainWidth = App.map.terrainWidth;
      terrainHeight = App.map.terrainHeight;
    }

		// Calculate the x,z coordinate
		int terrheight = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * hy / terrainHeight);
		int terrwidth = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * hx / terrainWidth);
		if (spread) {
			// Apply the spread factor
			terrheight = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * hy / terrainHeight * 1.5);
			terrwidth = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * hx / terrainWidth * 1.5);
		}

    // Iterate over the terrain 20x20 pixel heightmap values about the hex coordinate
    for (int x = 0; x < dataWidth; x++) {
      for (int z = 0; z < dataHeight; z++) {
        // Calculate the current x,z coordinate
        int i = x + terrheight - 10;
        int j = z + terrwidth - 10;

        // Check the coordinate is within the terrain bounds
        if (i >= 0 && i < Terrain.activeTerrain.terrainData.heightmapWidth
          && j >= 0 && j < Terrain.activeTerrain.terrainData.heightmapWidth) {
            // Adjust the heightmap if the tile terrain is above the previous layer
            if ((int)(terrData[tile, x, z] * 1000) >= 250
              && (int)(heightmapData[i, j] * 1000) >= 250) {
                if ((int)(heightmapData[i, j] * 1000) < (int)(terrData[tile, x, z] * 1000)) {
                  heightmapData[i, j] = terrData[tile, x, z];
                }
          // If the new tile is positive, set it as the height
          } else if(heightmapData[i, j] > terrData[tile, x, z]) {
            heightmapData[i, j] = terrData[tile, x, z];
          }
        }
      }
    }
  }

  ///<summary>
  /// Saves a file with square pieces of splatmap textures data of dimensions 30x30x8.
  /// It starts at the center of the hex map coordinates read from the scenario.
  /// The data will be 15 pixels up and left and 14 pixels down and to the right from that center.
  /// It is centered about the BACK POINT of the hex coordinates.
  /// tileCount identifies how many pieces of data will be saved to file.
  /// The average size of a tile is 78 rows. Six rows form a hex, 12 rows of wasted space is then added.
  /// There are eight tiles per map row and 13 map rows.
  /// The value of the splatmap data is read from the active terrain. 
  /// The value per pixels is a float that denotes how much that terrain layer is applied to that pixel.
  /// The terrain layers make up the textures of the terrain.
  ///</summary>
  public static void WriteTerrainTextures(string TerrTypeName, int tileCount, float terrainWidth, float terrainHeight) {
    // Create the filename
    string filename = TerrTypeName + ".tex";

    // Save to file
    FileStream fs = new FileStream(App.contentFolder + "Data/Terrain/" + filename, FileMode.Create);
    BinaryWriter br = new BinaryWriter(fs);

    // Grab the terrain texture data
    float[,,] terrData = Terrain.activeTerrain.terrainData.GetAlphamaps(0, 0, 
      Terrain.activeTerrain.terrainData.alphamapWidth, Terrain.activeTerrain.terrainData.alphamapHeight);

    // Write the tile count and number of terrain textures support to the file
    br.Write(tileCount);
    br.Write(terrainTexturesCount);

    // Loop over each tile of the terrain
    for(int count = 0; count < tileCount; count++) {
      // Calculate the x,z coordinate
      int hx = 2 + (count % 8) * 2;
      int hy = 1 + (count / 8) * 2;
      float[] pos = Map.GetMapCoords(hx, hy);
      // Adjust for 2D coordinate origin (top right)
      int terrheight = (int)(Terrain.activeTerrain.terrainData.alphamapWidth * (float)pos[1] / terrainHeight);
      int terrwidth = (int)(Terrain.activeTerrain.terrainData.alphamapHeight * (float)pos[0] / terrainWidth);
      if (spread) {
        terrheight = (int)(Terrain.activeTerrain.terrainData.alphamapWidth * (float)pos[1] / terrainHeight * 1.5f);
        terrwidth = (int)(Terrain.activeTerrain.terrainData.alphamapHeight * (float)pos[0] / terrainWidth * 1.5f);
      }

      // Iterate over the terrain 30x30 pixel splatmap values about the hex coordinate
      for(int x = 0; x < texDataWidth; x++) {
        for(int z = 0; z < texDataHeight; z++) {
          // Iterate over all of the terrain layers for each pixel
          for(int i = 0; i < terrainTexturesCount; i++) {
            br.Write((float)terrData[x + terrheight - 15, z + terrwidth - 15, i]);
          }
        }
      }
    }
    // Close the file
    br.Close();
  }

  ///<summary>
  /// Reads a file with a square piece of splatmap textures data of dimensions 30x30x8.
  /// It starts at the center of the map coordinates read from the scenario.
  /// The data will be 15 pixels up and left
  /// and 14 pixels down and to the right from that center.
  ///</summary>
  public static float[,,,] ReadTerrainTextures(string TerrTypeName, int tileCount) {
    float[,,,] terrData = new float[tileCount, texDataWidth, texDataHeight, terrainTexturesCount];

    // Create the filename
    string filename = TerrTypeName + ".tex";

    if (File.Exists(App.contentFolder + "Data/Terrain/" + filename) == false) {
      return (terrData);
    }

    // Load from file
    FileStream fs = new FileStream(App.contentFolder + "Data/Terrain/" + filename, FileMode.Open);
    BinaryReader br = new BinaryReader(fs);

    // Read the tile count and terrain texture count
    tileCount = br.ReadInt32();
    int terrainTextureCount = br.ReadInt32();

    // Read each data piece
    for(int count = 0; count < tileCount; count++) {
      for(int x = 0; x < texDataWidth; x++) {
        for(int z = 0; z < texDataHeight; z++) {
          // Read all of the terrain layers for this pixel
          for(int i = 0; i < terrainTextureCount; i++) {
            terrData[count, x, z, i] = br.ReadSingle();
          }
        }
      }
    }
    br.Close();

    return(terrData);
  }

  ///<summary>
  /// Adds a given texture weight data set to the active terrain at the given hexColumn,hexRow coordinate.
  /// The force argument indicates that the hex should be drawn regardless of the terrain values at that coordinate.
  ///</summary>
  public static void PutHexTextureData(Hex hex, int tile, float[,,] splatmapData, float[,,,] terrData, bool forceDraw) {
    PutHexTextureData(hex.position.x, hex.position.z, tile, splatmapData, terrData, forceDraw);
  }

  ///<summary>
  /// Adds a given texture weight data set to the active terrain at the given hexColumn,hexRow coordinate.
  /// The force argument indicates that the hex should not be drawn if it's not the highest on the terrain.
  ///</summary>
  public static void PutHexTextureData(Hex hex, int tile, float[,,] splatmapData, float[,,,] terrData) {
    PutHexTextureData(hex.position.x, hex.position.z, tile, splatmapData, terrData, false);
  }

  ///<summary>
  /// Adds a given texture weight data set to the active terrain at the given hexColumn,hexRow coordinate.
  /// The force argument indicates that the hex should not be drawn if it's not the highest on the terrain.
  ///</summary>
  public static void PutHexTextureData(float hx, float hy, int tile, float[,,] splatmapData, float[,,,] terrData) {
    PutHexTextureData(hx, hy, tile, splatmapData, terrData, false);
  }

  ///<summary>
  /// Adds a given texture weight data set to the active terrain at the given hexColumn,hexRow coordinate.
  ///</summary>
  public static void PutHexTextureData(float hx, float hy, int tile, float[,,] splatmapData, float[,,,] terrData, bool forceDraw) {
    // Grab the dimensions
    float terrainWidth = 21.25f;
    float terrainHeight = 24.68157f;
    if (App.game != null) {
      // Grab the dimensions
      terrainWidth = App.map.terrainWidth;
      terrainHeight = App.map.terrainHeight;
    }

    // Calculate the x,z coordinate
    int terrheight = (int)(Terrain.activeTerrain.terrainData.alphamapWidth * hy / terrainHeight);
    int terrwidth = (int)(Terrain.activeTerrain.terrainData.alphamapHeight * hx / terrainWidth);
    if (spread) {
      // Apply the spread factor
      terrheight = (int)(Terrain.activeTerrain.terrainData.alphamapWidth * hy / terrainHeight * 1.5f);
      terrwidth = (int)(Terrain.activeTerrain.terrainData.alphamapHeight * hx / terrainWidth * 1.5f);
		}

    // Iterate over the terrain 30x30 pixel splatmap values about the hex coordinate
    for(int x = 0; x < texDataWidth; x++) {
      for(int z = 0; z < texDataHeight; z++) {
        // Calculate the current x,z coordinate
        int i = x + terrheight - 15;
        int j = z + terrwidth - 15;

        // Check the coordinate is within the terrain bounds
        if(i >= 0 && i < Terrain.activeTerrain.terrainData.alphamapWidth
          && j >= 0 && j < Terrain.activeTerrain.terrainData.alphamapHeight) {
          if (forceDraw) {
            // Overlay the texture alpha
            splatmapData[i, j, 0] = splatmapData[i, j, 0] * terrData[tile, x, z, 0];
            for (int k = 1; k < terrainTexturesCount; k++) {
              splatmapData[i, j, k] = terrData[tile, x, z, k] + splatmapData[i, j, k] * terrData[tile, x, z, 0];
            }
          } else if (splatmapData[i, j, 0] + terrData[tile, x, z, 0] < 1f) {
            for (int k = 1; k < terrainTexturesCount; k++) {
              splatmapData[i, j, k] = (splatmapData[i, j, k] + terrData[tile, x, z, k]) /
                (2f - (splatmapData[i, j, 0] + terrData[tile, x, z, 0]));
            }
            splatmapData[i, j, 0] = 0f;
          } else {
            // Overlay the texture alpha
            splatmapData[i, j, 0] = splatmapData[i, j, 0] + terrData[tile, x, z, 0] - 1f;
            for (int k = 1; k < terrainTexturesCount; k++) {
              splatmapData[i, j, k] = splatmapData[i, j, k] + terrData[tile, x, z, k];
            }
          }
        }
      }
    }
  }

  ///<summary>
  /// Adds a given escarpment data set to the active terrain at the given hexColumn,hexRow coordinate.
  ///</summary>
  public static void PutEscarpmentHeightData(int hx, int hy, int tile, float[,] heightmapData, float[,,] terrData) {
    // Grab the dimensions
    float terrainWidth = 21.25f;
    float terrainHeight = 24.68157f;
    if (App.game != null) {
      // Grab the dimensions
      terrainWidth = App.map.terrainWidth;
      terrainHeight = App.map.terrainHeight;
    }

    // Calculate the x,z coordinate
    float[] pos = Map.GetMapCoords(hx, hy);
    int terrheight = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * pos[1] / terrainHeight);
    int terrwidth = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * pos[0] / terrainWidth);

    // Iterate over the terrain 20x20 pixel heightmap values about the hex coordinate
    for(int x = 0; x < dataWidth; x++) {
      for(int z = 0; z < dataHeight; z++) {
        // Calculate the current x,z coordinate
        int i = x + terrheight - 10;
        int j = z + terrwidth - 10;

        // Check the coordinate is within the terrain bounds
        if(i >= 0 && i < Terrain.activeTerrain.terrainData.heightmapWidth
          && j >= 0 && j < Terrain.activeTerrain.terrainData.heightmapWidth) {
          // Adjust the heightmap if the escarpment terrain is above the previous layer
          if (heightmapData[i, j] < terrData[tile, x, z]) {
            // Set the height if no other hex water or land value is already there
            if (heightmapData[i, j] == 0.25F) {
              heightmapData[i, j] = terrData[tile, x, z];
            }
            // Otherwise underlay the new value
            else {
              // Double up to exceed the effect that lowers the height by the hillHeight value
              heightmapData[i, j] = (float)(heightmapData[i, j] + 
                terrData[tile, x, z] -
                0.25F);
            }
          }
        }
      }
    }
  }

  ///<summary>
  /// Adds a given escarpment data set to the active terrain at the given hexColumn,hexRow coordinate.
  ///</summary>
  public static void PutEscarpmentTextureData(int hx, int hy, int tile, float[,,] splatmapData, float[,,,] terrData) {
    // Grab the dimensions
    float terrainWidth = 21.25f;
    float terrainHeight = 24.68157f;
    if (App.game != null) {
      // Grab the dimensions
      terrainWidth = App.map.terrainWidth;
      terrainHeight = App.map.terrainHeight;
    }

    // Calculate the x,z coordinate
    float[] pos = Map.GetMapCoords(hx, hy);
    int terrheight = (int)(Terrain.activeTerrain.terrainData.alphamapWidth * pos[1] / terrainHeight);
    int terrwidth = (int)(Terrain.activeTerrain.terrainData.alphamapHeight * pos[0] / terrainWidth);

    // Iterate over the terrain 30x30 pixel splatmap values about the hex coordinate
    for(int x = 0; x < texDataWidth; x++) {
      for(int z = 0; z < texDataHeight; z++) {
        // Calculate the current x,z coordinate
        int i = x + terrheight - 15;
        int j = z + terrwidth - 15;

        // Check the coordinate is within the terrain bounds
        if(i >= 0 && i < Terrain.activeTerrain.terrainData.alphamapWidth
          && j >= 0 && j < Terrain.activeTerrain.terrainData.alphamapHeight) {
          if (splatmapData[i, j, 0] + terrData[tile, x, z, 0] < 1f) {
            for (int k = 1; k < terrainTexturesCount; k++) {
              splatmapData[i, j, k] = (splatmapData[i, j, k] + terrData[tile, x, z, k]) /
                (2f - (splatmapData[i, j, 0] + terrData[tile, x, z, 0]));
            }
            splatmapData[i, j, 0] = 0f;
          } else {
            // Overlay the texture alpha
            splatmapData[i, j, 0] = splatmapData[i, j, 0] + terrData[tile, x, z, 0] - 1f;
            for (int k = 1; k < terrainTexturesCount; k++) {
              splatmapData[i, j, k] = splatmapData[i, j, k] + terrData[tile, x, z, k];
            }
          }
        }
      }
    }
  }

  ///<summary>
  /// Adds a given river data set to the active terrain at the given hexColumn,hexRow coordinate.
  ///</summary>
  public static void PutRiverHeightData(int hx, int hy, int tile, float[,] heightmapData, float[,,] terrData, ref bool[,] riverPixels) {
    // Grab the dimensions
    float terrainWidth = 21.25f;
    float terrainHeight = 24.68157f;
    if (App.game != null) {
      // Grab the dimensions
      terrainWidth = App.map.terrainWidth;
      terrainHeight = App.map.terrainHeight;
    }

    // Calculate the x,z coordinate
    float[] pos = Map.GetMapCoords(hx, hy);
    int terrheight = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * pos[1] / terrainHeight);
    int terrwidth = (int)(Terrain.activeTerrain.terrainData.heightmapWidth * pos[0] / terrainWidth);

    // Iterate over the terrain 20x20 pixel heightmap values about the hex coordinate
    for(int x = 0; x < dataWidth; x++) {
      for(int z = 0; z < dataHeight; z++) {
        // Calculate the current x,z coordinate
        int i = x + terrheight - 10;
        int j = z + terrwidth - 10;

        // Check the coordinate is within the terrain bounds
        if(i >= 0 && i < Terrain.activeTerrain.terrainData.heightmapWidth
          && j >= 0 && j < Terrain.activeTerrain.terrainData.heightmapWidth) {
          // Adjust the heightmap if the river terrain is below the previous layer
          if (heightmapData[i, j] > terrData[tile, x, z]) {
            // Set the height if no other hex water or land value is already there
            if(heightmapData[i, j] == 0.25F || terrData[tile, x, z] < 0.24F) {
              heightmapData[i, j] = terrData[tile, x, z];
              if (heightmapData[i, j] < 0.24F) riverPixels[i, j] = true;
            }
            // Otherwise multiply the new value (being below 0.25)
            else {
              float terrZ = terrData[tile, x, z];
              if (terrZ > 0.25F) terrZ = 0.25F;
              heightmapData[i, j] = (float)(heightmapData[i, j] * (terrZ / 0.25F));
            }
          }
        }
      }
    }
  }

  ///<summary>
  /// Adds a given river data set to the active terrain at the given hexColumn,hexRow coordinate.
  ///</summary>
  public static void PutRiverTextureData(int hx, int hy, int tile, float[,,] splatmapData, float[,,,] terrData) {
    // Grab the dimensions
    float terrainWidth = 21.25f;
    float terrainHeight = 24.68157f;
    if (App.game != null) {
      // Grab the dimensions
      terrainWidth = App.map.terrainWidth;
      terrainHeight = App.map.terrainHeight;
    }

    // Calculate the x,z coordinate
    float[] pos = Map.GetMapCoords(hx, hy);
    int terrheight = (int)(Terrain.activeTerrain.terrainData.alphamapWidth * pos[1] / terrainHeight);
    int terrwidth = (int)(Terrain.activeTerrain.terrainData.alphamapHeight * pos[0] / terrainWidth);

    // Iterate over the terrain 30x30 pixel splatmap values about the hex coordinate
    for(int x = 0; x < texDataWidth; x++) {
      for(int z = 0; z < texDataHeight; z++) {
        // Calculate the current x,z coordinate
        int i = x + terrheight - 15;
        int j = z + terrwidth - 15;

        // Check the coordinate is within the terrain bounds
        if(i >= 0 && i < Terrain.activeTerrain.terrainData.alphamapWidth
          && j >= 0 && j < Terrain.activeTerrain.terrainData.alphamapHeight) {
          if(splatmapData[i, j, 0] + terrData[tile, x, z, 0] < 1f) {
            for (int k = 1; k < terrainTexturesCount; k++) {
              splatmapData[i, j, k] = (splatmapData[i, j, k] + terrData[tile, x, z, k]) /
                (2f - (splatmapData[i, j, 0] + terrData[tile, x, z, 0]));
            }
            splatmapData[i, j, 0] = 0f;
          } else {
            // Overlay the texture alpha
            splatmapData[i, j, 0] = splatmapData[i, j, 0] + terrData[tile, x, z, 0] - 1f;
            for (int k = 1; k < terrainTexturesCount; k++) {
              splatmapData[i, j, k] = splatmapData[i, j, k] + terrData[tile, x, z, k];
            }
          }
        }
      }
    }
  }

  ///<summary>
  /// Resets the terrain heightmap. This is done at scenario loading and when switching between mapmodes.
  ///</summary>
  public static void ResetTerrain() {
    float[,] heightmapData = Terrain.activeTerrain.terrainData.GetHeights(0, 0, 
      Terrain.activeTerrain.terrainData.heightmapWidth,
      Terrain.activeTerrain.terrainData.heightmapWidth);

    for(int x = 0; x < Terrain.activeTerrain.terrainData.heightmapWidth; x++) {
      for(int z = 0; z < Terrain.activeTerrain.terrainData.heightmapWidth; z++) {
        heightmapData[x, z] = zeroLevel;
      }
    }
    Terrain.activeTerrain.terrainData.SetHeights(0, 0, heightmapData);

    float[,,] terrTexData = new float[Terrain.activeTerrain.terrainData.alphamapWidth,
      Terrain.activeTerrain.terrainData.alphamapHeight,
      terrainTexturesCount];

    for(int x = 0; x < Terrain.activeTerrain.terrainData.alphamapWidth; x++) {
      for(int z = 0; z < Terrain.activeTerrain.terrainData.alphamapHeight; z++) {
        terrTexData[x, z, 0] = 1.0f;
        for (int i = 1; i < terrainTexturesCount; i++) {
          terrTexData[x, z, i] = 0.0f;
        }
      }
    }
    Terrain.activeTerrain.terrainData.SetAlphamaps(0, 0, terrTexData);
  }

  /// <summary>
  /// Whether the hex positions are spread over the terrain
  /// </summary>
  public static bool spread = true;
}
