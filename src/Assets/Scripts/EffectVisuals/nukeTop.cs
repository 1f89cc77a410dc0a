using UnityEngine;

public class nukeTop : MonoBehaviour {

	private float alpha = 1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.Translate(Vector3.up * -0.1f * Time.deltaTime);
        alpha = 0;
        print(alpha);
	}
}
