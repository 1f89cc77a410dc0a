/// <summary>
/// Tracks the strength of one construction, starting at 100 for a fresh state; Clone builds a copy
/// with the same construction and strength, so either can change alone.
/// </summary>
public class ConstructionState : ObjectState, IWritableConstructionState, IReadOnlyConstructionState
{
	private Construction construction;

	public ConstructionState(Construction construction) {
		this.construction = construction;
		strength = 100;
	}

	public ConstructionState(ConstructionState state) {
		construction = state.GetConstruction();
		strength = state.strength;
	}

	public int strength { get; set; }

	public Construction GetConstruction() {
		return construction;
	}

	public override object Clone() {
		return new ConstructionState(this);
	}
}
