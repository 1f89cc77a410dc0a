using UnityEngine;

public class KillAfterTime : MonoBehaviour {
	//options
	public float time = 1.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		time -= Time.deltaTime;
		if(time <= 0){
			Destroy(gameObject);
		}
	}
}
