/*
 * Scrolls the camera when the cursor sits near a screen edge and zooms with the scroll wheel; the
 * result is one of the contributions CameraControl sums each frame.
 */
using UnityEngine;

public class CameraMouseControl : CameraController {

	/// <summary>
	/// Width in pixels of the edge band that triggers scrolling.
	/// </summary>
	int scrollEdge = 10;

	// Use this for initialization
	void Start () {
	
	}

	public override bool GetCameraTranslation(out Vector3 translation, out float zoomChange) {
		translation = Vector3.zero;
		zoomChange = 0f;
		if (!App.map.cameraControl.controlsActive) {
			return false;
		}
		// Edge scrolling is skipped while a drag is under way, so dragging near the edge does not
		// also scroll.
		if (!Settings.disableMouseScroll && !App.map.cameraControl.dragging) {
			float step = Settings.scrollSpeed * Time.deltaTime;
			if (Input.mousePosition.x < scrollEdge) translation.x -= step;
			if (Input.mousePosition.x > Screen.width - scrollEdge) translation.x += step;
			if (Input.mousePosition.y < scrollEdge) translation.z -= step;
			if (Input.mousePosition.y > Screen.height - scrollEdge) translation.z += step;
		}
		if (App.map.cameraControl.zoomActive) {
			// For example, a wheel axis of 0.1 with zoomSpeed 2 gives a zoom change of 2.
			zoomChange = Input.GetAxis("Mouse ScrollWheel") * Settings.zoomSpeed * 10f;
		}
		return translation != Vector3.zero || zoomChange != 0f;
	}
}
