using UnityEngine;

public class FaceCamera : MonoBehaviour {
	public bool loop = true;

	// Use this for initialization
	void Start () {
		transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.down);
		if(!loop){
			Destroy(this);
		}
	}
	
	// Update is called once per frame
	void Update () {
		transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.down);
	}
}
