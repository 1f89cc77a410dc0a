/*
 * Base script that calls Init once at start and Play every frame.
 */
using UnityEngine;

public class AnimScript : MonoBehaviour {
	void Start () {
		Init();
	}
	
	void Update () {
		Play();
	}

	public virtual void Init () {
		
	}

	public virtual void Play () {
		
	}
}
