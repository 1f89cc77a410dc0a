/// <summary>
/// Command run by a button when pressed; subclasses supply Press.
/// </summary>
public abstract class BaseGUIButtonAction {
	public abstract void Press();
}
