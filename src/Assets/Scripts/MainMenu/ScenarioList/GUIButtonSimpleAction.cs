/*
 * Button action that runs the given delegate each time Press is called.
 */
using System;

public class GUIButtonSimpleAction : BaseGUIButtonAction {
	private Action callBack;
	
	public GUIButtonSimpleAction(Action callBack) {
		this.callBack = callBack;
	}
	
	public override void Press() {
		callBack();
	}
}
