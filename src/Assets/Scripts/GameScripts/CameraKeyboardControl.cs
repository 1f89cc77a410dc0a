/*
 * Turns held arrow keys and Page Up/Page Down into one frame's camera movement and zoom for
 * CameraControl, which adds up the results of every controller.
 */
using UnityEngine;

public class CameraKeyboardControl : CameraController {


	// Use this for initialization
	void Start () {
	
	}

	public override bool GetCameraTranslation(out Vector3 translation, out float zoomChange) {
		translation = Vector3.zero;
		zoomChange = 0f;
		if (!App.map.cameraControl.controlsActive) {
			return false;
		}
		// Scroll is scaled by frame time so its speed per second does not depend on frame rate,
		// while zoom below adds a fixed amount each frame.
		float step = Settings.scrollSpeed * Time.deltaTime;
		if (Input.GetKey(KeyCode.UpArrow)) translation.z += step;
		if (Input.GetKey(KeyCode.DownArrow)) translation.z -= step;
		if (Input.GetKey(KeyCode.RightArrow)) translation.x += step;
		if (Input.GetKey(KeyCode.LeftArrow)) translation.x -= step;
		if (App.map.cameraControl.zoomActive) {
			if (Input.GetKey(KeyCode.PageUp)) zoomChange += Settings.zoomSpeed;
			if (Input.GetKey(KeyCode.PageDown)) zoomChange -= Settings.zoomSpeed;
		}
		// Opposite keys cancel out, e.g. Up plus Down gives zero movement and reports no activity.
		return translation != Vector3.zero || zoomChange != 0f;
	}
}
