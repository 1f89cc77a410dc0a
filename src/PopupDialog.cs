/*
 * Shows a modal popup with an icon, a title, scrollable text and either one OK button or Yes and
 * No buttons, drawn each frame in OnGUI. Dialogs can be shown directly through the Show overloads
 * or queued as Dialog objects, in which case the head of the queue is shown and ShowNext removes
 * it and moves to the next one. The button handlers run the stored callbacks, then advance the
 * queue unless a callback has already displayed another dialog, which they detect through
 * showCount. While the popup is visible in scenario or editor mode, Update keeps cursor and camera
 * controls switched off.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupDialog : MonoBehaviour
{

	public bool visible = false;

	public Texture2D atlas;
	public Texture2D icon;
	
	public GUIStyle titleStyle;
	public GUIStyle textStyle;
	
	private int posX;
	private int posY;
	
	private string text;
	private string title;

	private Vector2 scrollPosition;
	
	public delegate void YesFunc ();
	public YesFunc yesFunc;
	public delegate void NoFunc ();
	public NoFunc noFunc;
	/// <summary>
	/// 1 draws only the OK button; any other value draws Yes and No.
	/// </summary>
	private int options = 2;
	
	private GUIButton yesButton;
	private GUIButton noButton;
	private GUIButton okButton;

	public List<Dialog> dialogs = new List<Dialog>();
	/// <summary>
	/// Set to 0 when the queue head is displayed and back to -1 once ShowNext has removed it;
	/// ShowNext only removes an entry while this is not -1.
	/// </summary>
	private int currentBufferIndex = -1;
	
	/// <summary>
	/// True from a left press inside the drag strip beside the text until the next left release;
	/// while true, mouse drags scroll the text.
	/// </summary>
	private bool scrollingStarted = false;
	/// <summary>
	/// Incremented on every display so the button handlers can tell whether their callback opened
	/// another dialog.
	/// </summary>
	private int showCount = 0;
	
	void Start ()
	{
		// Centres the 715-pixel-wide panel, e.g. width 1915 gives 600; it is computed once here.
		posX = (Settings.resolutionWidth-715)/2;
		
		// The object starts inactive; Show activates it and Hide deactivates it, which also stops
		// Update and OnGUI.
		gameObject.SetActive(false);

		okButton = new GUIButton("popupOk", new GUIButtonSimpleAction(OnOkButton), GeneralUI.instance.mainButton, -50);
		yesButton = new GUIButton("popupYes", new GUIButtonSimpleAction(OnYesButton), GeneralUI.instance.mainButton, -50);
		noButton = new GUIButton("popupNo", new GUIButtonSimpleAction(OnNoButton), GeneralUI.instance.mainButton, -50);
	
		yesButton.SetNeighbors(null, noButton, null, null);
		noButton.SetNeighbors(yesButton, null, null, null);
	}
	
	public void Show (string setTitle, string setText)
	{	
		Show(setTitle, setText, null, null, null, 1);
	}
	
	public void Show (string setTitle, string setText, string setIcon)
	{	
		Show(setTitle, setText, setIcon, null, null, 1);
	}
	
	public void Show (string setTitle, string setText, string setIcon, YesFunc setYesFunc, int setOptions)
	{	
		Show(setTitle, setText, setIcon, setYesFunc, null, setOptions);
	}
	
	/// <summary>
	/// A yes callback gives a Yes/No dialog; without one, a single OK button.
	/// </summary>
	public void Show (string setTitle, string setText, string setIcon, YesFunc setYesFunc)
	{
		if(setYesFunc != null)
		{
			Show(setTitle, setText, setIcon, setYesFunc, null, 2);
		}
		else
		{
			Show(setTitle, setText, setIcon, setYesFunc, null, 1);
		}
	}
	
	public void Show (string setTitle, string setText, string setIcon, YesFunc setYesFunc, NoFunc setNoFunc)
	{
		Show(setTitle, setText, setIcon, setYesFunc, setNoFunc, 2);
	}

	/// <summary>
	/// Queues the dialog and only displays it now if nothing is visible; otherwise it waits until
	/// ShowNext reaches it.
	/// </summary>
	public void Show (Dialog dialog)
	{
		dialogs.Add(dialog);
		if(!visible)
		{
			Show();
		}
	}

	public void Show (string setTitle, string setText, string setIcon, YesFunc setYesFunc, NoFunc setNoFunc, int setOptions)
	{
		Show(setTitle, setText, setIcon, setYesFunc, setNoFunc, setOptions, false);
	}

	/// <summary>
	/// With isLocalised the strings are shown as given; otherwise they are treated as keys for
	/// Localisation. This replaces what is on screen without touching the queue.
	/// </summary>
	public void Show (string setTitle, string setText, string setIcon, YesFunc setYesFunc, NoFunc setNoFunc, int setOptions, bool isLocalised)
	{
		visible = true;
		showCount++;
		gameObject.SetActive(visible);
		if(isLocalised)
		{
			title = setTitle;
			text = setText;
		}
		else
		{
			title = Localisation.GetLocalText(setTitle);
			text = Localisation.GetLocalText(setText);
		}
		yesFunc = setYesFunc;
		noFunc = setNoFunc;
		options = setOptions;
	
		// Releases the previous icon texture before loading this dialog's icon from the
		// DialogIcons resource folder.
		Resources.UnloadAsset(icon);
		if(setIcon == null || setIcon != GeneralUI.emptyString)
		{
			icon = (Texture2D)Resources.Load("Graphics/UI/DialogIcons/"+setIcon);
		}
		else
		{
			icon = (Texture2D)Resources.Load("Graphics/UI/DialogIcons/icon_info");
		}
		
		// Centres the 240-pixel panel vertically after the offset, e.g. height 1080 and offset 0
		// give 420.
		posY = (Screen.height-240-GeneralUI.popupHeightOffset)/2;
	}

	/// <summary>
	/// Displays the queue head at index 0, or hides when the queue is empty.
	/// </summary>
	public void Show()
	{
		if(dialogs.Count == 0)
		{
			Hide();
		}
		else
		{
			Show(dialogs[0].title, dialogs[0].text, dialogs[0].icon, dialogs[0].yesFunc, dialogs[0].noFunc, dialogs[0].options, dialogs[0].localised);
			currentBufferIndex = 0;
		}
	}

	/// <summary>
	/// Drops the queued dialog that was on screen, if any, then shows the next one or hides.
	/// </summary>
	public void ShowNext()
	{
		if(currentBufferIndex != -1)
		{
			dialogs.RemoveAt(currentBufferIndex);
			currentBufferIndex = -1;
		}

		if(dialogs.Count == 0)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}
	
	public void Hide ()
	{
		visible = false;
		gameObject.SetActive(visible);
	}

	public void CloseAll()
	{
		dialogs.Clear();
		Hide();
	}

	void Update ()
	{
		if(visible)
		{
			// Repeated every frame while visible, so the controls stay off for as long as the
			// popup is up.
			if(App.mode == App.modes.scenario || App.mode == App.modes.editor)
			{
				CursorActions.controlsActive = false;
				App.map.cameraControl.controlsActive = false;
			}
		}
	}
	
	void OnGUI ()
	{
		if(visible)
		{
			// Negative depth draws this GUI above GUI with a higher depth.
			GUI.depth = -50;
			GUI.DrawTextureWithTexCoords(new Rect(posX, posY, 715, 240),atlas,new Rect(0.19238281f, 0f, 0.6982422f, 0.234375f));
			if(icon != null)
			{
				GUI.DrawTexture(new Rect(posX+28, posY+34, 170, 170), icon, ScaleMode.ScaleAndCrop, false, 0);
			}
			// The frame from the atlas is drawn after the icon so it overlaps the icon's edges.
			GUI.DrawTextureWithTexCoords(new Rect(posX+14, posY+19, 197, 202),atlas,new Rect(0f, 0f, 0.19238281f, 0.19726562f));
			GUI.Label(new Rect(posX+236, posY+32, 444, 20), title, titleStyle);
	
			
			GUI.BeginGroup(new Rect(posX+236, posY+60, 444, 100));
			scrollPosition = GUILayout.BeginScrollView (scrollPosition, GUILayout.Width (444), GUILayout.Height (100));
			
			GUILayout.Label(text, textStyle);
			
			GUILayout.EndScrollView ();
			
			GUI.EndGroup();
			
			// Drag strip at panel-relative x 660 to 690 and y 25 to 155.
			if(new Rect(posX+660, posY+25, 30, 130).Contains(Event.current.mousePosition) && Event.current.button == 0 &&  Event.current.type == EventType.MouseDown)
			{
				scrollingStarted = true;
			}
			if(Event.current.button == 0 &&  Event.current.type == EventType.MouseUp)
			{
				scrollingStarted = false;
			}
			if(scrollingStarted && Event.current.button == 0 && Event.current.type == EventType.MouseDrag)
			{
				Vector2 scrollVec = new Vector2(0,0);
				// Drag distance is tripled, so dragging 10 pixels scrolls 30.
				scrollVec.y += Event.current.delta.y * 3.0f;
				scrollPosition += scrollVec;
			}
	
			if(options == 1)
			{
				if(GUI.Button(new Rect(posX+465, posY+174, 228, 40), Localisation.GetLocalText("dialog_ok"), okButton.GetCurrentStyle))
				{
					OnOkButton();
				}								
			}
			else
			{
				GUI.DrawTexture(new Rect(posX+223, posY+172, 232, 44), GeneralUI.instance.mainButtonBackground, ScaleMode.ScaleAndCrop, true, 0);
				
				if(GUI.Button(new Rect(posX+465, posY+174, 228, 40), Localisation.GetLocalText("dialog_no"), noButton.GetCurrentStyle))
				{
					OnNoButton();
				}				
				if(GUI.Button(new Rect(posX+225, posY+174, 228, 40), Localisation.GetLocalText("dialog_yes"), yesButton.GetCurrentStyle))
				{
					OnYesButton();
				}

			}
		}
	}
	
	void OnOkButton()
	{
		SoundPlayer.Play(0);
		// If yesFunc showed another dialog, showCount changes and ShowNext is skipped so that
		// dialog stays on screen.
		int shownBefore = showCount;

		if(yesFunc != null)
		{
			yesFunc();
		}
		
		if(shownBefore == showCount)
			ShowNext();
		RemoveButtonsFromController();
	}
	
	void OnYesButton()
	{
		SoundPlayer.Play(0);
		int shownBefore = showCount;

		if(yesFunc != null)
		{
			yesFunc();
		}
		
		if(shownBefore == showCount)
			ShowNext();
		RemoveButtonsFromController();
	}
	
	void OnNoButton()
	{
		SoundPlayer.Play(0);
		
		if(noFunc != null)
		{
			noFunc();
		}
		
		// Unlike the OK and Yes paths, ShowNext runs whether or not noFunc displayed another
		// dialog.
		ShowNext();
		RemoveButtonsFromController();
	}

	private void RemoveButtonsFromController()
	{
	}
}
