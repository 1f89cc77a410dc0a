/*
 * A Unity component whose Start and Update methods are empty.
 */
using UnityEngine;

public class TriggerState : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}

}
