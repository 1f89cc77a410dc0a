using UnityEngine;

public class HexActionMarker : MonoBehaviour
{
	public enum Types {tunnel, move, surface, attack, torpedo, deploy, landing, explosives, mines, demine, embark, disembark, transport, rail, advance, attach, enterWater, exitWater, ohka, airdrop, bombard, specOps, heal, store, AAFire, ASW, construct, potential, objective}

	public Types type;
}
