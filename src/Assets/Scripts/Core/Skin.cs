/*
 * Serializable skin with textures, allowed faction types and a unit category.
 */
using System;
using UnityEngine;

[Serializable]
public class Skin {
	public int id;
	public string name;
	public bool official;
	public Texture2D texture;
	public Texture2D thumb;
	public FactionType[] factionTypes;
	public UnitCategory category;
}
