/*
 * Lets the player drag the map with the left mouse button, keeping the grabbed ground point under
 * the cursor. On the first held frame the press position is stored; once the cursor has moved more
 * than 2 pixels, the shared dragging flag is set and the ground hit relative to the camera is
 * recorded. On each later frame the change in that offset becomes the translation, and the start
 * point is reset so the movement stays incremental. Releasing the button ends the drag.
 */
using UnityEngine;

public class CameraMouseDragControl : CameraController {

	bool mouseDown;
	Vector3 mouseDownPosition;
	Vector3 startDragHitPosition;		//ground hit relative to camera when drag started
	Vector3 cameraStartPosition;
	Plane groundPlane;

	static CameraMouseDragControl instance = null;

	enum mouseButton {
		left = 0,
		right = 1,
		middle = 2
	}

	// Use this for initialization
	void Start () {
		// Kept in a static field so StaticUpdateStartPoint can reach this component.
		instance = this;
		// Starts as a horizontal plane at the origin, then is moved to the height of the grabbed
		// terrain point in UpdateStartPoint.
		groundPlane = new Plane(Vector3.up, new Vector3(0, 0, 0));
	}

	Vector3 MouseDownForDrag() {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit terrainHit;
		bool hit = Physics.Raycast(ray, out terrainHit);

		if (hit) {
			return MouseDownForDrag(Input.mousePosition, ray, terrainHit);
		}

		// With no terrain under the cursor there is no movement, and the press is not recorded.
		return new Vector3(0, 0, 0);
	}

	Vector3 MouseDownForDrag(Vector3 mousePosition, Ray ray, RaycastHit terrainHit) {
		Vector3 translation = new Vector3(0, 0, 0);

		if (!mouseDown) {								//remember where mouse button was pressed
			mouseDownPosition = mousePosition;
			mouseDown = true;
		}
		else {
			Vector3 mouseMove = mouseDownPosition - mousePosition;

			if (!App.map.cameraControl.dragging) {		//start dragging only after mouse moved a bit
				// For example, a move of (3,0) pixels starts the drag, but that frame gives no
				// translation.
				if (mouseMove.magnitude > 2) {
					App.map.cameraControl.dragging = true;
					UpdateStartPoint(ray, terrainHit);
				}
			}
			else {
				Vector3 hitOffset = GetRayGroundHit(ray) - Camera.main.transform.position;
				// For example, a start offset of (5,0,10) and a current offset of (4,0,10) give a
				// translation of (1,0,0).
				translation = startDragHitPosition - hitOffset;
				UpdateStartPoint();
				MousePointer.Set(1);
			}
		}

		return translation;
	}

	public override bool GetCameraTranslation(out Vector3 translation, out float zoomChange) {
		zoomChange = 0f;
		translation = Vector3.zero;
		if (App.map.cameraControl.controlsActive && Input.GetMouseButton((int)mouseButton.left)) {
			translation = MouseDownForDrag();
		}
		else {
			EndDrag();
		}
		// Active only when this frame produced movement; zoom is always zero here.
		return translation != Vector3.zero;
	}

	/// <summary>
	/// CameraControl calls this while dragging after a zoom, because the camera moved and the
	/// stored offset has to be measured again.
	/// </summary>
	public static void StaticUpdateStartPoint() {
		if (instance != null) {
			instance.UpdateStartPoint();
		}
		else {
			Debug.LogError("Null instance in StaticUpdateStartPoint in CameraMouseDragControl");
		}
	}

	void UpdateStartPoint() {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit terrainHit;
		Physics.Raycast(ray, out terrainHit);
		UpdateStartPoint(ray, terrainHit);
	}

	void UpdateStartPoint(Ray ray, RaycastHit terrainHit) {
		groundPlane.SetNormalAndPosition(Vector3.up, terrainHit.point);
		startDragHitPosition = GetRayGroundHit(ray) - Camera.main.transform.position;
		cameraStartPosition = Camera.main.transform.position;
	}

	Vector3 GetRayGroundHit(Ray ray) {
		float rayDistance;
		groundPlane.Raycast(ray, out rayDistance);
		return ray.GetPoint(rayDistance);
	}

	void EndDrag() {
		// Clears the shared dragging flag only if this controller had registered a press.
		if (mouseDown) {
			App.map.cameraControl.dragging = false;
			mouseDown = false;
		}
	}
}
