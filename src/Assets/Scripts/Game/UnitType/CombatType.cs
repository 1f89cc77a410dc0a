/// <summary>
/// Holds a combat type's id, its name and an artillery flag.
/// </summary>
public class CombatType {
	public int id;
	public string name;

	public bool artillery = false;
}
