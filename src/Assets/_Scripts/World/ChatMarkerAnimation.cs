/*
 * Drops the child "arrow" from three units above its rest point, then bobs it up and down forever.
 */
using UnityEngine;

public class ChatMarkerAnimation : MonoBehaviour {
	
	Transform arrow;
	float timer = 0;
	int step = 0;
	void Start () {
		arrow = this.gameObject.transform.Find("arrow");
		arrow.Translate(Vector3.up*3);
	}
	
	void Update () {
		timer += Time.deltaTime;
		
		switch (step) 
		{
		// Falls at 8 units per second for 0.345 s, about 2.76 units. Each phase change resets the
		// timer and drops any overshoot.
		case 0:
			arrow.Translate(Vector3.down*Time.deltaTime*8);
			if(timer >= 0.345f)
			{
				step = 1;
				timer = 0;
			}
			break;
			
		// Steps 1 and 2 alternate, moving 0.3 units up and then down, one second each.
		case 1:
			arrow.Translate(Vector3.up*Time.deltaTime*0.3f);
			if(timer >= 1f)
			{
				step = 2;
				timer = 0;
			}
			break;

		case 2:
			arrow.Translate(Vector3.down*Time.deltaTime*0.3f);
			if(timer >= 1f)
			{
				step = 1;
				timer = 0;
			}
			break;
			
		}
	}
}
