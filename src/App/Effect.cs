/*
 * Data holder for an effect: id, name, and lists of byte types, effect strings and floats.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effect
{
	public int id;
	public string name;
	public List<byte> type = new List<byte>();
	public List<string> effect = new List<string>();
	public List<float> attribute = new List<float>();

	public Effect()
	{
	}
}
