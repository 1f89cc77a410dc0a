/*
 * Shows tutorial advice as a queued popup drawn with immediate-mode GUI. Show adds an advice to
 * parallel queues of ids, texts, titles and forced flags; the first entry is displayed at once and
 * later ones wait. The continue button calls Next, which drops the head and shows the next entry
 * still allowed, or hides the popup and saves tutorial progress once the queue is empty. CallGUI
 * draws the panel and must be called from a GUI pass each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TutorialPopup : MonoBehaviour {

	public bool visible;
	public Texture2D atlas;
	public Texture2D icon;
	public Texture2D defaultIcon;
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	public GUIStyle checkBoxStyle;
	private int posX;
	private int posY;

	private string title;
	private string text;
	private bool tutorial;
	private Vector2 scrollPosition;
	
	/// <summary>
	/// These four lists are parallel: index 0 of each is the entry on screen, and they are added to
	/// and removed from together.
	/// </summary>
	private List<string> advices = new List<string>();
	private List<string> titles = new List<string>();
	private List<string> texts = new List<string>();
	private List<bool> forced = new List<bool>();
	
	private GUIButton continueButton;

	void Start () {
		// Centres the 715-pixel-wide panel, so a width of 1920 gives a posX of 602; Start also
		// hides the object until Show activates it.
		posX = (Settings.resolutionWidth-715)/2;
		gameObject.SetActive( false );
		defaultIcon = icon;
		continueButton = new GUIButton( "continueTutorial", new GUIButtonSimpleAction( OnContinueButton ), GeneralUI.instance.mainButton, -50 );
	}
	
	public bool ShowAlways( string advice ){
		return Show( advice, 0, true );
	}
	
	public bool Show( string advice, int level ){
		return Show( advice, level, false );
	}
	
	public bool Show( string advice, int level, bool forceDisplay ){
		// In scenario mode nothing shows until the scenario controller is ready, and the false
		// result tells the caller the advice was not shown.
		if(App.mode == App.modes.scenario && !( App.scenarioController.ready))
			return false;
		
		// This passes only when tutorials are on or display is forced, and the advice is valid for
		// this level.
		if(!(Settings.tutorial || forceDisplay) || !Tutorial.AdviceValid( advice, level, forceDisplay ))
			return false;
			
		Tutorial.AdviceClose( advice );
		tutorial = Settings.tutorial;
			
		visible = true;
		
		gameObject.SetActive( visible );
		
		scrollPosition = new Vector2( 0, 0 );
		
		// An empty queue means this advice becomes the visible one, so its text, icon and sound
		// are set now; otherwise it only joins the queue.
		if(texts.Count == 0){
			text = Localisation.GetLocalText( "tutorial_"+advice );
			title = Localisation.GetLocalText( "tutorial_"+advice+"_title" );
			
			icon = Memory.LoadUITexture( "Graphics/UI/Tutorial/" + advice + ".png" );
			if(icon == null)
				icon = defaultIcon;
			
			SoundPlayer.Play( SoundPlayer.enums.tutorial );
		}
		
		advices.Add( advice );
		texts.Add( Localisation.GetLocalText( "tutorial_"+advice ) );
		titles.Add( Localisation.GetLocalText( "tutorial_"+advice+"_title" ) );
		forced.Add( forceDisplay );
		
		// Centres the 240-pixel-tall panel above the popup offset; a height of 1080 with offset 0
		// gives a posY of 420.
		posY = ( Screen.height-240-GeneralUI.popupHeightOffset ) /2;
		
		return true;
	}
	
	public void Hide(){
		visible = false;
		gameObject.SetActive( visible );
		Tutorial.Save();
	}
	
	public void Next(){
		// Entries that are not forced are skipped once tutorials are turned off through the
		// checkbox, so only forced entries still show.
		while(advices.Count > 0) {
			texts.RemoveAt( 0 );
			titles.RemoveAt( 0 );
			advices.RemoveAt( 0 );
			forced.RemoveAt( 0 );
			if(texts.Count == 0) {
				Hide();
				return;
			}
			if(Settings.tutorial || forced[0]){
				text = texts[0];
				title = titles[0];
				scrollPosition = new Vector2( 0, 0 );
				icon = Memory.LoadUITexture( "Graphics/UI/Tutorial/" + advices[0] + ".png" );
				if(icon == null)
					icon = defaultIcon;
				return;
			}		
		}
	}
	
	void Update(){
		if(visible && App.mode == App.modes.scenario) {
			// Keeps cursor and camera controls off every frame while the popup is visible in
			// scenario mode; nothing here turns them back on.
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
		}
	}
	
	public void CallGUI () {
		if (visible) {
			GUI.depth = -50;
			GUI.DrawTextureWithTexCoords( new Rect( posX, posY, 715, 240 ), atlas, new Rect( 0.19238281f, 0.0f, 0.6982422f, 0.234375f ) );
			GUI.DrawTexture( new Rect( posX+28, posY+34, 170, 170 ), icon, ScaleMode.ScaleAndCrop );
			GUI.DrawTextureWithTexCoords( new Rect( posX+14, posY+19, 197, 202 ), atlas, new Rect( 0, 0, 0.19238281f, 0.19726562f ) );
			
			GUI.Label( new Rect( posX+236, posY+32, 444, 20 ), Localisation.GetLocalText(title), titleStyle );
			GUI.skin.verticalScrollbarThumb = GeneralUI.instance.paperScrollBarThumb;
			GUI.skin.verticalScrollbar = GeneralUI.instance.paperScrollBar;
			GUI.BeginGroup( new Rect( posX+236, posY+60, 450, 90 ) );
			scrollPosition = GUILayout.BeginScrollView( scrollPosition, GUILayout.Width( 450 ), GUILayout.Height( 90 ) );
			GUILayout.Label( text, textStyle );
			GUILayout.EndScrollView();
			GUI.EndGroup();
			
			// The checkbox writes straight into Settings.tutorial, which Next reads to decide
			// which queued entries to skip.
			tutorial = GUI.Toggle( new Rect( posX+230, posY+178, 200, 30 ), tutorial, Localisation.GetLocalText("tutorial_setting"), checkBoxStyle );
			if(tutorial != Settings.tutorial)
				Settings.tutorial = tutorial;

			if (GUI.Button( new Rect( posX+465, posY+174, 228, 40 ), Localisation.GetLocalText("continue"), continueButton.GetCurrentStyle )) {
				OnContinueButton();
			}
		}
	}

	private void OnContinueButton(){
		Next();
		SoundPlayer.Play( Buttons.sndShort );
	}

}
