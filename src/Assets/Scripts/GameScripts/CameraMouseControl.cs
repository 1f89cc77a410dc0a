using UnityEngine;

public class CameraMouseControl : CameraController {

	int scrollEdge = 10;

	// Use this for initialization
	void Start () {
	
	}
}
