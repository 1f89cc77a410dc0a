/*
 * Serializable decoration type holding destroy, glow, editor, connection and variation settings
 * plus a terrain type.
 */
using UnityEngine;
using System;

[Serializable]
public class DecorationType {
	public string name;
	public int id;
	
	public bool removeOnDestroy;
	public bool replaceBase;
	public int variations = 1;
	public bool glow;
	public bool noEditor;
	public bool connected;
	
	public TerrainType terrainType;
}
