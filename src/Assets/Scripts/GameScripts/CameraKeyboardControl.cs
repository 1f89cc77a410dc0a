using UnityEngine;

public class CameraKeyboardControl : CameraController {


	// Use this for initialization
	void Start () {
	
	}
}
