/*
 * Draws a loading screen that survives scene loads: an optional tip box with a rotating tip, a
 * picture and a progress bar, plus a "loading" or "ready" label. SetTip must be called before
 * Start for the first tip to be chosen. SetPercentage feeds the bar. While the screen is not
 * ready, Update swaps the tip every delay seconds. SetReady continues the scenario controller and
 * shows a continue button, which re-enables the scenario UI and destroys the screen.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{	
	public Texture2D atlas;
	
	public Texture2D picture;
	public Texture2D bar;
	public Texture2D barBg;
	
	private int barlength = 230;
	private int barFilLength;
	private float barTextWidth;	
	
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle mainStyle;
	
	private int posX;
	private int posY;
	
	private int tipId;
	private int tipsCount = 19;
		
	private float tick = -1;	
	private float delay = 10;
	
	private bool tip;
	private bool ready;
	private float percentage;
	
	private int mainButtonHeight;
	private string text;
	private int textY;
	
	private GUIButton continueButton;
	
	void Start()
	{
		if(tip)
		{		
			NewTip();
		}
		
		bar = LoadAsset.ModLoadTexture("Graphics/UI/loading_bar.png", false, false);
		barBg = LoadAsset.ModLoadTexture("Graphics/UI/loading_bar_bg.png", false, false);
		
		posX = (Screen.width - 715) / 2;
		// Screens 1024 pixels or taller reserve an extra 120 pixels. At 1080 high, posY is
		// (1080-360)/2=360; at 768 it is (768-240)/2=264.
		if (Screen.height >= 1024)
		{
			posY = (Screen.height - 240 - 120) / 2;
		}
		else
		{
			posY = (Screen.height - 240) / 2;
		}
		
		// The fill is 16 pixels shorter than the frame (230 to 214) and is drawn 8 pixels further
		// in, leaving an 8-pixel rim on each side.
		barFilLength = barlength - 16;
		
		// Sets the UV width used for each half of the bar background. With a 256-pixel texture it
		// is 230/256/2≈0.449. The left half samples the texture's left part and the right half its
		// right part, so both end caps stay unstretched.
		barTextWidth = ((float)barlength / (float)barBg.width) / 2f;		
		
		text = Localisation.GetLocalText("loading");
		
		// Sizes are scaled from a 768-pixel-high layout using integer division. At 1080 high,
		// 30*1080/768 gives 42.
		mainButtonHeight = 30 * Screen.height / 768;
		
		mainStyle.fontSize = 30 * Screen.height / 768;
		
		mainStyle.contentOffset = new Vector2(0, 5 * Screen.height / 768);
		
		// Centres the label vertically on the scaled row 682. At 1080 high this gives 959-21=938.
		textY = (682 * Screen.height / 768) - (mainButtonHeight / 2);
		
		DontDestroyOnLoad(this);

		// Only the button's current style is used; GUI.Button below handles the click.
		continueButton = new GUIButton("continueLoading", new GUIButtonSimpleAction(OnContinueButton), GeneralUI.instance.mainButton, 2);
	}
	
	void OnGUI()
	{	
		GUI.depth = 2;
		
		if(tip)
		{
			DisplayLoadingTip();

			// draw bg of bar
			Rect pos = new Rect(posX + 222, posY + 176, barlength / 2, 36);
			GUI.DrawTextureWithTexCoords(pos, barBg, new Rect(0f, 0f, barTextWidth, 1f));
			
			pos = new Rect(posX + 222 + barlength / 2, posY + 176, barlength / 2, 36);
			GUI.DrawTextureWithTexCoords(pos, barBg, new Rect(1f - barTextWidth, 0f, barTextWidth, 1f));
			
			// The fill width and its UV width scale together, so the bar texture is revealed
			// rather than stretched. For example, 50 percent draws 107 pixels.
			pos = new Rect(posX + 230, posY + 186, barFilLength * percentage / 100f, 16);
			GUI.DrawTextureWithTexCoords(pos, bar, new Rect(0f, 0f, ((float)barFilLength / (float)bar.width) * percentage/100f, 1f));
		}	
		
		if(ready)
		{
			percentage = 100f;
			
			if(GUI.Button(new Rect(posX + 465, posY + 174, 228, 40), Localisation.GetLocalText("continue"), continueButton.GetCurrentStyle))
			{
				OnContinueButton();

			}

            if (tip)
            {
                GUI.Label(new Rect(Screen.width / 2 - 150, textY, 300, mainButtonHeight), Localisation.GetLocalText("ready"), mainStyle);
            }
		}
		else
		{
			GUI.Label(new Rect(Screen.width / 2 - 150, textY, 300, mainButtonHeight), Localisation.GetLocalText("loading"), mainStyle);
		}
	}
	
	void Update()
	{	
		if(!ready && percentage < 100f && (Time.realtimeSinceStartup - tick) > delay)
		{		
			NextTip();
		}
	}
	
	private void DisplayLoadingTip()
	{
		// Background		
		Rect pos = new Rect(posX, posY, 715, 240);		
		GUI.DrawTextureWithTexCoords(pos, atlas, new Rect(0.19238281F, 0f, 0.6982422F, 0.234375F));		

		// Title
		pos = new Rect(posX + 235, posY + 32, 445, 28);		
		GUI.Label(pos, Localisation.GetLocalText("loading_tip"), titleStyle);	
		
		// Picture
		if(picture != null)
		{
			pos = new Rect(posX + 28, posY + 34, 170, 170);
			GUI.DrawTexture(pos, picture, ScaleMode.ScaleToFit, false, 0);
		}
		
		// Frame
		pos = new Rect(posX + 14, posY + 19, 197, 202);
		GUI.DrawTextureWithTexCoords(pos, atlas, new Rect(0, 0, 0.19238281F, 0.19726562F));
		
		// Text
		pos = new Rect(posX + 235, posY + 62, 445, 97);
		GUI.Label(pos, Localisation.GetLocalText("loading_tip_" + tipId), textStyle);
	}
	
	public void NewTip()
	{
		tick = Time.realtimeSinceStartup;
	
		// The integer Range excludes the upper bound, giving ids 0 to 18.
		tipId = Random.Range(0, tipsCount);

		UpdatePicture();		
	}

	public void NextTip()
	{
		tick = Time.realtimeSinceStartup;
		
		int newTip = Random.Range(0, tipsCount);
		// Avoids showing the same tip twice in a row by stepping to the next id with wrap-around;
		// for example, id 18 becomes 0.
		if (newTip == tipId)
		{
			tipId = (tipId + 1) % tipsCount;
		}
		else
		{
			tipId = newTip;
		}
		
		UpdatePicture();
	}
	
	public void UpdatePicture()
	{
		Resources.UnloadAsset(picture);

		// If no tip image exists, Load returns null and DisplayLoadingTip skips the picture.
		picture = (Texture2D)Resources.Load("Graphics/UI/Tips/tip_" + tipId);
	}
	
	public void SetReady()
	{
		ready = true;
        App.scenarioController.Continue();
	}
	
	public void SetPercentage(float percentage)
	{
		this.percentage = percentage;
	}			
	
	public void SetTip(bool tip)
	{
		this.tip = tip;
	}
	
	public void Close()
	{
		Resources.UnloadAsset(picture);
		Resources.UnloadAsset(bar);
		Resources.UnloadAsset(barBg);
		
		enabled = false;
		KillMe();
	}
	
	void KillMe()
	{
		// Clears GeneralUI's reference before the object is destroyed.
		GeneralUI.loadingScreen = null;
		Resources.UnloadUnusedAssets();	
		Destroy(this.gameObject);
	}

    void OnContinueButton()
    {
        tick = -1;
        percentage = 0;
        App.scenarioController.UI.SetActive(true);
        SoundPlayer.Play(SoundPlayer.enums.buttonMain);
        KillMe();
    }
}
