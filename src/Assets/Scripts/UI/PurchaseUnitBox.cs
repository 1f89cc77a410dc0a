/*
 * Holds one unit type with its icon, name, rp and cp text and their colours.
 */
using UnityEngine;

public class PurchaseUnitBox
{
	public UnitType unitType;
	public Texture2D icon;
	public string rp;
	public Color rpColor = Color.white;
	public string cp;
	public Color cpColor = Color.white;
	public string name;
	public bool discount;
}
