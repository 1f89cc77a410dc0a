/*
 * Loads the splash background and logo, sizes the background to fill the screen, and draws both
 * behind other GUI every frame until Close unloads the background and destroys the object.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
	private Texture2D logo;
	private Texture2D background;
	
	private const float LOGO_SCALE = 0.85f;
	
	private int bgWidth;
	private int bgHeight;
	private int bgPositionX;
	private int bgPositionY;


	void Start ()
	{
		logo = LoadAsset.LoadContentTexture("Graphics/UI/Background/logo.png", false, false);
		background = LoadAsset.LoadContentTexture("Graphics/UI/Background/splash.png", false, false);
		
		// If the screen is relatively taller than the image, it scales by height and centres
		// horizontally: a 1000×500 image on an 800×600 screen gives m=1.2, width 1200, x=-200.
		// Otherwise it fits the width and leaves X at 0.
		if((float)Screen.height/(float)background.height > (float)Screen.width/(float)background.width)
		{
			float m = (float)Screen.height/(float)background.height;			
			bgWidth = (int)(background.width*m);
			if(bgWidth < Screen.width)
			{
				bgWidth = Screen.width;
			}
			bgHeight = (int)(background.height*m);
			
			bgPositionX = (Screen.width-bgWidth)/2;
			bgPositionY = 0;
		}
		else
		{
			bgWidth = Screen.width;
			bgHeight = background.height*Screen.width/background.width;
			
			bgPositionY = 0;
		}
	}
	
	void OnGUI ()
	{
		// A higher depth draws behind lower-depth GUI, such as popups at -10.
		GUI.depth = 150;
		GUI.DrawTexture(new Rect(bgPositionX, bgPositionY, bgWidth, bgHeight), background, ScaleMode.ScaleAndCrop, true, 0);
		GUI.DrawTexture(new Rect((Screen.width-(logo.width * LOGO_SCALE)) / 2, 0, logo.width * LOGO_SCALE, logo.height * LOGO_SCALE), logo, ScaleMode.StretchToFill, true, 0);
	}

	public void Close()
	{
		Resources.UnloadAsset(background);
		Destroy(gameObject);
	}
}
