/*
 * Spins the object about its local up axis at a speed randomized per instance.
 */
using UnityEngine;
using System;

public class Radar : MonoBehaviour {

	public float speed = 2.0f;

	void Start() {
		// The start heading is one of 0, 30, ..., 330 degrees.
		transform.rotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0, 12) * 30, 0));
		speed += UnityEngine.Random.Range(1, 10) / 20.0f;
	}

	void Update () {
		transform.RotateAroundLocal(Vector3.up, speed * Time.deltaTime);
	}

}
