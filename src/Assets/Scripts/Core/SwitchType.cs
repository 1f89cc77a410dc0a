/*
 * Serializable switch setting: ability type, target unit type, icon and a byte cooldown.
 */
using UnityEngine;
using System;

[Serializable]
public class SwitchType {
	
	public AbilitySwitch.types type;
	public UnitType unitType;
	public Texture2D icon;
	public byte cooldown;
}
