/*
 * Animates a parachute through its scale. Open grows it from zero; once the unit's action is no
 * longer "airdrop", Close detaches it, and the chute then flattens, widens slightly and fades
 * until it is destroyed. Update runs one phase per frame: opening, then closing, otherwise it
 * polls the unit. unit must be assigned before an Update that reaches the poll.
 */
using UnityEngine;

public class Parachute : MonoBehaviour {
	
	public Unit unit;

	bool opening = false;
	bool closing = false;
	float x;
	float y;
	float parentScale;
	float alpha = 1;

	// Use this for initialization
	void Start () {
		// x and y start at 0, so the chute has no size until opened.
		transform.localScale = new Vector3(x, y, x);
	}
	
	// Update is called once per frame
	void Update () {
		if(opening){
			OpenChute();
		}
		else if(closing){
			CloseChute();
		}
        else if (unit.visuals.animations.action != "airdrop"){
            Close();
        }
    }
	
	public void Open(){
		opening = true;
		App.map.effectManager.PlayEffect("Parachute", transform, new System.Collections.Generic.List<int>());
	}
	
	public void OpenChute(){
        // Height grows at 3 per second and reaches 1 in about 0.33 s. Width grows at 1.5 per
        // second and takes about 0.67 s. While x is below 1, its branch sets opening back to true,
        // so opening ends only when both reach 1.
        if (y < 1)
        {
            y += Time.deltaTime * 3;
        }
        else
        {
            y = 1;
            opening = false;
        }
        if (x < 1)
        {
            opening = true;
            x += Time.deltaTime * 1.5f;
        }
        else
        {
            x = 1;
        }
		transform.localScale = new Vector3(x, y, x);
	}
	
	public void Close(){
        Transform t = transform.parent;
        if (t != null)
        {
            // After detaching, localScale is in world units, so the former parent's x scale is
            // kept and CloseChute multiplies by it to keep the same size.
            parentScale = transform.parent.localScale.x;
            transform.parent = null;
            t.GetComponent<HighlightedObject>().ReinitMaterials();
        }
		closing = true;
	}
	
	public void CloseChute(){
		if(y > 0){
			y -= Time.deltaTime * 0.7f;
		}else{
			y = 0;
		}
		if(x < 1.1f){
			x += Time.deltaTime * 0.4f;
		}else{
			x = 1.1f;
		}
		transform.localScale = new Vector3(x, y, x) * parentScale;
		// alpha falls by 1 per second, so closing lasts about one second.
		alpha -= Time.deltaTime;
		if(alpha <= 0){
			Destroy(gameObject);
		}else{
			GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
		}
	}
}
