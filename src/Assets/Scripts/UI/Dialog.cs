/*
 * Holds one popup's title, text, icon name, yes and no callbacks and button count. The
 * two-argument constructor makes a one-button message with an empty icon and no callbacks, while
 * the parameterless one leaves the count at 2.
 */
using UnityEngine;

public class Dialog
{	
	public string text;	
	public string title;
	public string icon;
    public bool localised = false;
	public PopupDialog.YesFunc yesFunc;	
	public PopupDialog.NoFunc noFunc;	
	public int options = 2;	

    public Dialog() { }

	public Dialog(string title, string text)
    {
		this.title = title;
		this.text = text;
		this.icon = GeneralUI.emptyString;
		this.yesFunc = null;
		this.noFunc = null;
		options = 1;
	}
				
	public Dialog(string title, string text, string icon, PopupDialog.YesFunc yesFunc, PopupDialog.NoFunc noFunc, int options)
    {
		this.title = title;
		this.text = text;
		this.icon = icon;
		this.yesFunc = yesFunc;
		this.noFunc = noFunc;
		this.options = options;
	}
}
