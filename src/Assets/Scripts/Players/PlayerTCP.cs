/*
 * Holds a player's TCP ready flag, an expected data id, and received transmissions keyed by int.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerTCP
{
	public bool ready;

	public int expectedDataID;

	public Dictionary<int, TCPTransmission> dataPacksReceived = new Dictionary<int, TCPTransmission>();
}
