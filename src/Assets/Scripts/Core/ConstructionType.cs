/*
 * Serializable construction type with a destroyed texture, destroy rules and a variation count.
 */
using UnityEngine;
using System;

[Serializable]
public class ConstructionType {
	public string name;
	public int id;
	public string type;
	
	public Texture2D destroyedTexture;
	public bool removeOnDestroy;
	public bool replaceBase;
	public int variations = 1;
}
