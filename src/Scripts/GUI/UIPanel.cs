/*
 * Holds a visibility flag only; Show and Hide change nothing else.
 */
using UnityEngine;

public class UIPanel : MonoBehaviour {

	private bool visible;
	
	public bool IsVisible(){
		return visible;
	}

	public void Show () {
		visible = true;
	}
	
	public void Hide(){
		visible = false;
	}
}
