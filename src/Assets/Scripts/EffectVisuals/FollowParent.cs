using UnityEngine;

public class FollowParent : MonoBehaviour {
	//script
	private Transform parentTransform;
	
	// Use this for initialization
	void Start () {
		parentTransform = transform.parent;
		transform.parent = null;
	}
	
	// Update is called once per frame
	void Update () {
		if(parentTransform != null){
			transform.position = parentTransform.position;
			transform.rotation = parentTransform.rotation;
		}
	}
}
