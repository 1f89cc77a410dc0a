/*
 * Base for camera input sources; each reports a per-frame movement and zoom.
 */
using UnityEngine;

public abstract class CameraController : MonoBehaviour { 
	public int priority;

	public abstract bool GetCameraTranslation(out Vector3 translation, out float zoomChange);
}
