/*
 * Adapts an Action<int> into a button action by calling it with the int fixed at construction.
 */
using System;

public class GUIButtonIntAction : BaseGUIButtonAction {
	private Action<int> callBack;
	private int param;
	
	public GUIButtonIntAction(Action<int> callBack, int param) {
		this.callBack = callBack;
		this.param = param;
	}
	
	public override void Press() {
		callBack(param);
	}
}
