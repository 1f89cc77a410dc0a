/*
 * Fades a full-screen black overlay from opaque to clear through OnGUI, then removes itself;
 * scenario mode turns fading off.
 */
using UnityEngine;

public class ScreenFade : MonoBehaviour
{
	public static ScreenFade instance;
	private Texture2D fadeTexture;
	private Color fadeColor = Color.black;
	/// <summary>
	/// Falls by fadeSpeed on each OnGUI call, so 1 / 0.02 takes 50 calls to clear.
	/// </summary>
	private float alpha = 1f;
	private float fadeSpeed = 0.02f;
	public int depth;
	public bool fade = true;
	
	void Awake(){
		instance = this;
		fadeTexture = new Texture2D(Screen.width, Screen.height);
		Color[] pix = fadeTexture.GetPixels();
		for (int i=0; i < pix.Length; i++){ pix[i] = fadeColor; }
		fadeTexture.SetPixels(pix);
		fadeTexture.Apply();
		if (App.mode == App.modes.scenario){
			fade = false;
			depth = 500;
		}
	}
	
	private void OnGUI(){
		GUI.depth = depth;
		if (fade == true){
			if (alpha > 0){
				alpha -= fadeSpeed;
				if (alpha < 0){ alpha = 0; }
			}else{
				// Reached only once alpha is already 0, so this call still draws fully
				// transparent.
				instance = null;
				Destroy(this);
			}
		}
		GUI.color = new Color(0, 0, 0, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
	}
}
