/// <summary>
/// Declares a public class that has no fields, methods or state.
/// </summary>
public class GameShroud {
}
