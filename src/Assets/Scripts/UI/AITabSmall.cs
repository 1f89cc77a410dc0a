/*
 * Shows a bottom-anchored panel while the AI takes its turn or while a play-by-email turn uploads.
 * Show picks the mode, resets the countdown and loads the looping video for the relevant alliance.
 * Update counts the timer down. OnGUI draws the panel each frame. In AI mode it fills the bar from
 * the AI's progress percentage. In upload mode it fills the bar from the remaining timer, stops
 * drawing once the replay completes, and on an online error halts the countdown and raises an
 * error popup.
 */
using UnityEngine;

public class AITabSmall : MonoBehaviour {

	private int posX;
	private int posY;
	
	public Texture2D background;
	public Texture2D atlas;
	public Texture2D replayBarBg;
	public Texture2D replayBarFill;
	
	public Texture2D videoReplacement;
	
	public MovieTexture loadingVideo;

	public GUIStyle textStyle;
	
	public bool visible;
	private bool pbemMode;
	
	/// <summary>
	/// Length of the upload countdown in seconds; it is the divisor for the upload bar, so it must
	/// stay above zero.
	/// </summary>
	private float timeout = 30f;
	private float timer;

	/// <summary>
	/// Set when an online error is reported, freezing the countdown until the next Show.
	/// </summary>
	private bool halt;

    private GameUISmall uiTemplate;
    
	void Awake()
	{
        // Direct cast, so this throws if the active UI template is not a GameUISmall.
        uiTemplate = (GameUISmall)GeneralUI.gameUI.UItemplate;
	}

	void Start()
	{
		// Centres horizontally within the game UI's centre area and anchors to the screen bottom,
		// e.g. a 1920 screen with centerWidth 800 gives posX 560.
		posX = (Screen.width - GeneralUI.gameUI.centerWidth) / 2;
		posY = Screen.height - GeneralUI.gameUI.centerHeight;

		Hide();
	}

	public void Show() {
		Show(false);
	}
	
	public void Show(bool setPbemMode) {
		uiTemplate.selectionPanel.Hide();
		visible = true;
		gameObject.SetActive(visible);
		
		pbemMode = setPbemMode;
		timer = timeout;
		halt = false;
		
		// Upload mode shows the player's own alliance video; AI mode switches to the alliance
		// whose turn it is.
		Alliance currentAlliance = App.game.scenario.playerAlliance;
		if (setPbemMode)
			GeneralUI.gameUI.mode = GameUI.modes.upload;
		else {
			GeneralUI.gameUI.mode = GameUI.modes.ai;
			currentAlliance = App.game.scenario.state.currentAlliance;
		}
		
		loadingVideo = Memory.LoadVideo ("Video/AI/" + currentAlliance.theme.video);
		if (loadingVideo != null) {
			loadingVideo.loop = true;
			loadingVideo.Play();
		}

		// A still image named after the video is always loaded, falling back to default.png, for
		// use when loading videos are disabled.
		videoReplacement = Memory.LoadUITexture("Video/AI/" + currentAlliance.theme.video + ".png");

		if (videoReplacement == null)
			videoReplacement = Memory.LoadUITexture("Video/AI/default.png");
	}
	
	public void Hide() {		
		visible = false;
		gameObject.SetActive(visible);

		if (loadingVideo != null)
			loadingVideo.Stop();
	}

	void Update () {
		
		// Counts down only while shown and not halted, clamping at zero so the upload bar never
		// draws a negative width.
		if (visible && timer > 0f && !halt) {
			timer -= Time.deltaTime;
			
			if (timer < 0f)
				timer = 0f;
		}
	}
	
	#region events
	
	void OnGUI() {
		if (visible) {
			
			GUI.DrawTexture(new Rect(posX + 140, posY + 20, background.width, background.height), background);
			
			GUI.DrawTextureWithTexCoords(new Rect(posX + 7, posY + 16, 128, 131), atlas, 
		                              new Rect(0, 0.19726562f, 0.19238281f, 0.19726562f));
		
			if (loadingVideo != null) {
				
				// Draw video and grid overlay
				GUI.DrawTexture(new Rect(posX + 15, posY + 26, 111, 111), loadingVideo, ScaleMode.ScaleAndCrop, false, 0f);

				if (Settings.disableLoadingVideos)
					GUI.DrawTexture(new Rect(posX + 15, posY + 26, 111, 111), videoReplacement, ScaleMode.ScaleAndCrop, false, 0f);

			}
			// A second atlas region is drawn after the video so it layers over it.
			GUI.DrawTextureWithTexCoords(new Rect(posX + 7, posY + 16, 128, 131), atlas, 
		                              new Rect(0, 0, 0.19238281f, 0.19726562f));

			// Title
			if (!pbemMode) {

				GUI.Label (new Rect (posX + 147, posY + 25, 418, 24), Localisation.GetLocalText ("ai_progress_title"), textStyle);
				
				// An empty progress key falls back to the generic default message.
				if (AI.aiProgressString != GeneralUI.emptyString)
					GUI.Label (new Rect (posX + 147, posY + 43, 418, 56), Localisation.GetLocalText ("ai_progress_" + AI.aiProgressString), textStyle);
				else
					GUI.Label (new Rect (posX + 147, posY + 43, 418, 56), Localisation.GetLocalText ("ai_progress_default"), textStyle);
				
				GUI.DrawTexture(new Rect(posX + 209, posY + 112, 296, 29), replayBarBg);
				// Bar width scales the 282-pixel track by percent, e.g. 50 gives 141 pixels.
				GUI.DrawTexture(new Rect(posX + 216, posY + 120, 282 * AI.GetAIProgressPercent() / 100, 13), replayBarFill);
			
			} else {
				GUI.Label (new Rect (posX + 147, posY + 25, 418, 24), Localisation.GetLocalText ("pbem_uploading"), textStyle);
				GUI.Label (new Rect (posX + 147, posY + 43, 418, 56), Localisation.GetLocalText ("pbem_wait"), textStyle);

				// Clearing only the visible flag stops drawing from the next OnGUI call.
				if (Replay.mode == Replay.modes.completed) {
					Replay.ClosePBEM();
					visible = false;
				}
				
				GUI.DrawTexture(new Rect(posX + 209, posY + 112, 296, 29), replayBarBg);
				// Drains from full to empty as the timer runs out, e.g. 15 of 30 seconds gives 141
				// pixels.
				GUI.DrawTexture(new Rect(posX + 216, posY + 120, 282 * timer / timeout, 13), replayBarFill);

				// Check there were not any errors freeing player from this useless exercise :)
				if (App.online.errorMessage != GeneralUI.emptyString) {
					
					// The retry hint is appended to the localised message before the popup is
					// built.
					halt = true;
					if (App.online.errorRetry)
						App.online.errorMessage = Localisation.GetLocalText (App.online.errorMessage) + "\n\n" + Localisation.GetLocalText ("pbem_error_retry");
					
					// A retry callback is offered only when one exists and the error allows
					// retrying.
					if (App.online.retryFunc != null && App.online.errorRetry)
						GeneralUI.popupDialog.Show ("pbem_error_title", App.online.errorMessage, "icon_error", App.online.retryFunc);
					else
						GeneralUI.popupDialog.Show ("pbem_error_title", App.online.errorMessage, "icon_error");
					
					// Clearing the message ensures the popup is raised once per error rather than
					// every frame.
					App.online.errorMessage = GeneralUI.emptyString;
				}
			}
		
			Tooltip.Set(GUI.tooltip);
			
		}
	}
	
	#endregion
}
