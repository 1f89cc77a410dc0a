/// <summary>
/// Weapon damage moves from the first value toward the second with hex cover: values 10 and 30 at
/// cover 50 give 10 + (20*50)/100 = 20.
/// </summary>
public class Weapon {

	public WeaponType weaponType;
	public byte[] damage = new byte[2];

	public int GetDamageOnHex (Hex hex, GameState gameState) {
		return this.damage [0] + ((this.damage [1] - this.damage [0]) * hex.GetTerrainTypeStats (gameState).cover) / 100;
	}
}
