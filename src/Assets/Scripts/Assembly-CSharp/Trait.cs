/// <summary>
/// Minimal trait record that keeps only its integer id.
/// </summary>
public class Trait
{
    public int id;

    public Trait(int id, string name)
    {
        this.id = id;
    }
}
