using UnityEngine;

public class CameraController : MonoBehaviour { 
	public int priority;
}
