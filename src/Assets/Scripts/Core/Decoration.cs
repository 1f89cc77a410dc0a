/*
 * Serializable placed decoration: its type and which variation is used.
 */
using UnityEngine;
using System;

[Serializable]
public class Decoration {
	
	public DecorationType type;
	public int variation;
	
}
