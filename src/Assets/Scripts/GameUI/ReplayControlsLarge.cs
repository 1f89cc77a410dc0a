/*
 * Draws the replay control panel with Unity's immediate-mode GUI. The panel has a progress bar,
 * rewind, pause, play and next buttons, and a looping flag video for the alliance whose turn it
 * is. Recording files also get three toggle buttons and a take-control button. Init must run
 * before Show, because Show and OnGUI index the video array that Init builds by alliance id. Awake
 * disables the component so OnGUI stays silent until Show enables it and Hide disables it again.
 * Each frame OnGUI reads state from Replay, Recording and ActionManager and passes button clicks
 * on to them.
 */
using UnityEngine;


public class ReplayControlsLarge:MonoBehaviour
{
  public bool visible;
  public Texture2D replayBarBg;
  public Texture2D replayBarFill;
  public Texture2D atlas;
  public GUIStyle buttonPlay;
  public GUIStyle buttonPlayOn;
  public GUIStyle buttonPause;
  public GUIStyle buttonPauseOn;
  public GUIStyle buttonNext;
  public GUIStyle buttonRewind;
  public GUIStyle buttonSkip;
  public GUIStyle[] buttonFoW;
  public GUIStyle[] buttonTurns;
  public GUIStyle[] buttonFocus;
  public GUIStyle[] buttonEvents;
  public MovieTexture[] loadingVideo;

  /// <summary>
  /// Last play state applied to the flag video, compared each frame with ActionManager.play so Play
  /// or Pause is only called when that state changes.
  /// </summary>
  bool flagPlaying=true;
  /// <summary>
  /// Alliance whose video is currently shown; a mismatch with the scenario's current alliance
  /// triggers a video switch in OnGUI.
  /// </summary>
  Alliance flagAlliance;
  /// <summary>
  /// Player alliance captured in Init and handed back to the scenario controller when the user
  /// takes control of a recording.
  /// </summary>
  Alliance originalPlayer;

  /// <summary>
  /// Starts as replay, the enum's first member, unless Init sees a recording file.
  /// </summary>
  modes mode;
  /// <summary>
  /// Panel origin; posY is recomputed on every OnGUI pass, so the y passed to Init is only kept
  /// until the first frame.
  /// </summary>
  int posX;
  int posY;

  enum modes
  {
    replay,
    recording
  }

  void Awake()
  {
    replayBarFill.wrapMode=TextureWrapMode.Repeat;
    // Keeps OnGUI from being called before Show has set flagAlliance and the videos exist.
    enabled=false;
  }

  public void Init(int x,int y)
  {
    posX=x;
    posY=y;
    originalPlayer=App.game.scenario.playerAlliance;

    // Sized by alliance count but indexed by alliance id, so ids must run from 0 to Count-1 or the
    // assignment below throws.
    loadingVideo=new MovieTexture[App.game.scenario.alliances.Count];
    foreach(Alliance a in App.game.scenario.alliances)
    {
      loadingVideo[a.id]=Memory.LoadVideo("Video/AI/"+a.theme.video);
      // Slots stay null when no video loads, and each later use of a slot checks for null first.
      if(loadingVideo[a.id]!=null)
        loadingVideo[a.id].loop=true;
    }

    if(App.game.fileType==Game.types.recording)
      mode=modes.recording;

    // In recording mode the toggle styles are rebuilt from loaded textures. Index 0 is the enabled
    // look with a hover highlight, and index 1 is the disabled look, which uses one texture for
    // both normal and hover. RecordingControls chooses the index from the matching Recording flag.
    if(mode==modes.recording)
    {
      buttonFoW=new GUIStyle[2];
      buttonTurns=new GUIStyle[2];
      buttonFocus=new GUIStyle[2];
      buttonEvents=new GUIStyle[2];

      buttonFoW[0]=new GUIStyle();
      buttonFoW[0].normal.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_fow.png");
      buttonFoW[0].hover.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_fow_high.png");
      buttonFoW[1]=new GUIStyle();
      buttonFoW[1].normal.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_fow_disabled.png");
      buttonFoW[1].hover.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_fow_disabled.png");

      buttonTurns[0]=new GUIStyle();
      buttonTurns[0].normal.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_turns.png");
      buttonTurns[0].hover.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_turns_high.png");
      buttonTurns[1]=new GUIStyle();
      buttonTurns[1].normal.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_turns_disabled.png");
      buttonTurns[1].hover.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_turns_disabled.png");

      buttonFocus[0]=new GUIStyle();
      buttonFocus[0].normal.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_focus.png");
      buttonFocus[0].hover.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_focus_high.png");
      buttonFocus[1]=new GUIStyle();
      buttonFocus[1].normal.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_focus_disabled.png");
      buttonFocus[1].hover.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_focus_disabled.png");

			buttonEvents[0]=new GUIStyle();
      buttonEvents[0].normal.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_events.png");
      buttonEvents[0].hover.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_events_high.png");
      buttonEvents[1]=new GUIStyle();
      buttonEvents[1].normal.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_events_disabled.png");
      buttonEvents[1].hover.background=Memory.LoadUITexture("Graphics/UI/Replay/button_toggle_events_disabled.png");
    }
  }

  public void Show()
  {
    enabled=true;
    visible=true;
    GeneralUI.gameUI.mode=GameUI.modes.replay;
    
    // Seeds flagAlliance so the first OnGUI pass does not treat the current alliance as a change.
    flagAlliance=App.game.scenario.state.currentAlliance;
    if(loadingVideo[flagAlliance.id]!=null)
      loadingVideo[flagAlliance.id].Play();
  }

  public void Hide()
  {
    visible=false;
    enabled=false;
  }

  void OnGUI()
  {
    if(visible)
    {
      // Anchors the panel to the bottom of the template each frame so it follows layout changes.
      posY=GeneralUI.gameUI.UItemplate.posY+GeneralUI.gameUI.mainHeight-GeneralUI.gameUI.centerHeight;

      GUI.DrawTexture(new Rect(posX+GeneralUI.gameUI.centerWidth/2-103,posY+124,370,36),replayBarBg,ScaleMode.ScaleAndCrop,true);
      // The cast truncates the percentage before scaling, so 50.7 gives 50*354/100 = 177 pixels.
      // The texture coordinates use the unrounded 0.507, so the fill is sampled up to the exact
      // fraction.
      GUI.DrawTextureWithTexCoords(new Rect(posX+GeneralUI.gameUI.centerWidth/2-95,posY+134,(int)Replay.GetCompletedPercentage()*354/100,16),replayBarFill,new Rect(0.0f,0.0f,Replay.GetCompletedPercentage()/100f,1.0f));

      if(GUI.Button(new Rect(posX+GeneralUI.gameUI.centerWidth/2-105,posY+30,70,70),new GUIContent(GeneralUI.emptyString,"tooltip_replay_rewind"),buttonRewind) )
      {
        SoundPlayer.Play(SoundPlayer.enums.buttonMain );
        Replay.Restart();
      }
      // Pause is clickable only during playback; otherwise it is drawn in its pressed style and
      // clicks are ignored. Play below does the reverse, so exactly one of the two is active.
      if( Replay.mode==Replay.modes.playback )
      {
        if(GUI.Button(new Rect(posX+GeneralUI.gameUI.centerWidth/2-29,posY+30,70,70),new GUIContent(GeneralUI.emptyString,"tooltip_replay_pause"),buttonPause) )
        {
          SoundPlayer.Play(SoundPlayer.enums.buttonMain );
          Replay.Pause();
        }
      }
      else
        GUI.Button(new Rect(posX+GeneralUI.gameUI.centerWidth/2-29,posY+30,70,70),new GUIContent(GeneralUI.emptyString,"tooltip_replay_pause"),buttonPauseOn);

      if(Replay.mode!=Replay.modes.playback)
      {
        if(GUI.Button(new Rect(posX+GeneralUI.gameUI.centerWidth/2+47,posY+30,70,70),new GUIContent(GeneralUI.emptyString,"tooltip_replay_play"),buttonPlay) )
        {
          SoundPlayer.Play(SoundPlayer.enums.buttonMain );
          Replay.Play();
        }
      }
      else
        GUI.Button(new Rect(posX+GeneralUI.gameUI.centerWidth/2+47,posY+30,70,70),new GUIContent(GeneralUI.emptyString,"tooltip_replay_play"),buttonPlayOn);

      if(GUI.Button(new Rect(posX+GeneralUI.gameUI.centerWidth/2+123,posY+30,70,70),new GUIContent(GeneralUI.emptyString,"tooltip_replay_next"),buttonNext) )
      {
        SoundPlayer.Play(SoundPlayer.enums.buttonMain );
        Replay.PlaybackNext();
      }
      if(mode==modes.recording)
      {
        if(GUI.Button(new Rect(posX+GeneralUI.gameUI.centerWidth/2+199,posY+30,70,70),new GUIContent(GeneralUI.emptyString,"tooltip_replay_take_control"),buttonSkip) )
        {
          SoundPlayer.Play(SoundPlayer.enums.buttonMain );
          // Playback is paused before the confirmation dialog opens, so actions do not keep
          // running while it is shown.
          Replay.Pause();

          GeneralUI.popupDialog.Show("replay_take_control_title","replay_take_control_text",GeneralUI.emptyString,
                                     delegate {
                                      // The delegate gives the original player back control,
                                      // forces fog of war on, and sets the focus, events and turns
                                      // flags. It marks the file as a scenario, clears queued
                                      // future actions, concludes the current one, hides this
                                      // panel and shows the selection panel.
                                      App.scenarioController.ChangePlayerAlliance(originalPlayer,false);
                                      if(!Recording.fowActive)
                                        Recording.ToggleFoW();
                                      Recording.focusActions=true;
                                      Recording.showEvents=true;
                                      Recording.showTurns=true;
                                      App.game.fileType=Game.types.scenario;
                                      ActionManager.ClearFuture();
                                      ActionManager.Conclude();
                                      Hide();
                                      ((GameUILarge)GeneralUI.gameUI.UItemplate).selectionPanel.Show();
                                    });
        }
      }

      // Flag video to match current turn
      if(flagAlliance!=App.game.scenario.state.currentAlliance)
      {
        flagAlliance=App.game.scenario.state.currentAlliance;
        if(loadingVideo[flagAlliance.id]!=null)
        {
          // The newly selected video follows the last applied play state, so switching alliances
          // while paused leaves the new flag paused.
          if( flagPlaying )
            loadingVideo[flagAlliance.id].Play();
          else
            loadingVideo[flagAlliance.id].Pause();
        }
      }

      // Two atlas regions frame the video: this one is drawn beneath it and the one after the
      // video is drawn on top.
      GUI.DrawTextureWithTexCoords(new Rect(posX+12,posY+19,120+40,164),atlas,new Rect(0.0f,0.19726562f,0.19238281f,0.19726562f));

      if(loadingVideo[flagAlliance.id]!=null)
      {
        // Keeps the video in step with ActionManager.play, calling Play or Pause only on a
        // transition rather than every frame.
        if(flagPlaying!=ActionManager.play)
        {
          if(ActionManager.play)
            loadingVideo[flagAlliance.id].Play();
          else
            loadingVideo[flagAlliance.id].Pause();
          flagPlaying=ActionManager.play;
        }
        GUI.DrawTexture(new Rect(posX+22,posY+31,139,139),loadingVideo[flagAlliance.id],ScaleMode.ScaleAndCrop,false);
      }

      GUI.DrawTextureWithTexCoords(new Rect(posX+12,posY+19,120+40,164),atlas,new Rect(0.0f,0.0f,0.19238281f,0.19726562f));


      if(mode==modes.recording)
        RecordingControls();
      
      // GUI.tooltip holds the tooltip text of the control hovered during this pass.
      Tooltip.Set(GUI.tooltip);
    }
  }

  void RecordingControls()
  {
    // These buttons sit left of posX, and each picks style 0 when its Recording flag is on and
    // style 1 when it is off.
    if(GUI.Button(new Rect(posX-261+79,posY+34,64,64),new GUIContent(GeneralUI.emptyString,"tooltip_replay_toggle_camera"),buttonFocus[Recording.focusActions?0:1]) )
    {
      SoundPlayer.Play(SoundPlayer.enums.buttonMain );
      Recording.ToggleCameraFocus();
    }
    
    if(GUI.Button(new Rect(posX-261,posY+34+76,64,64),new GUIContent(GeneralUI.emptyString,"tooltip_replay_toggle_events"),buttonEvents[Recording.showEvents?0:1]) )
    {
      SoundPlayer.Play(SoundPlayer.enums.buttonMain );
      Recording.ToggleShowEvents();
    }
    
    if(GUI.Button(new Rect(posX-261+79,posY+34+76,64,64),new GUIContent(GeneralUI.emptyString,"tooltip_replay_toggle_turns"),buttonTurns[Recording.showTurns?0:1]) )
    {
      SoundPlayer.Play(SoundPlayer.enums.buttonMain );
      Recording.ToggleShowTurns();
    }
  }
}
