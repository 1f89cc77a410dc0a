/*
 * Shows a centred editor panel that collects a scenario name, a map width and height each clamped
 * to 10–120, and a default terrain picked by cycling through the editor's terrain list. Show fills
 * the fields from the current map, Update turns off cursor and camera controls on every frame
 * while the panel is visible, and OnGUI draws the panel and handles its input. Confirming hides
 * the editor UI, creates a new Game and starts the scenario with the chosen values.
 */
using UnityEngine;

public class NewMapPanel : MonoBehaviour
{
	public bool visible;
	public Texture2D background;
	public GUIStyle titleStyle;
	public GUIStyle subTitleStyle;
	public GUIStyle editStyle;
	public GUIStyle prevStyle;
	public GUIStyle nextStyle;

	int posX = 10;
	int posY = 10;


	int defaultTerrainId;
	public TerrainType defaultTerrain;
	public string newName;
	public int mapHexWidth = 20;
	public int mapHexHeight = 20;


	void Start()
	{
		// Centres the panel with integer division; for example, a 1024-wide screen and a 300-wide
		// background give posX 362.
		posX = ( Screen.width - background.width ) / 2;
		// The popup offset is subtracted before halving, so the panel sits half the offset higher
		// than true centre.
		posY = ( Screen.height - background.height - GeneralUI.popupHeightOffset ) / 2;

		// defaultTerrainId starts at zero, so the first terrain type is selected at first.
		defaultTerrain = GeneralUI.editorUI.terrainTypes[ defaultTerrainId ];
	}


    public void Show()
	{
		visible = true;
		newName = Localisation.GetLocalText( "new_scenario" );
		mapHexWidth = App.map.mapHexWidth;
		mapHexHeight = App.map.mapHexHeight;
	}

	public void Hide()
	{
		visible = false;
	}


	public void Toggle()
	{
		if( visible )
		{
			Hide();
		}
		else
		{
			Show();
		}
	}
	
	
	void Update()
	{
		if( visible )
		{
			// Hide leaves these flags as they are.
			CursorActions.controlsActive = false;
			App.map.cameraControl.controlsActive = false;
		}
	}

	
	void OnGUI()
	{
		if( visible )
		{
			GUI.DrawTexture( new Rect( posX, posY, background.width, background.height ), background, ScaleMode.ScaleAndCrop, true );
			GUI.Label( new Rect( posX + 28, posY + 31, 228, 24 ), Localisation.GetLocalText( "new_scenario" ), titleStyle );


			GUI.Label( new Rect( posX + 28, posY + 83, 228, 24 ), Localisation.GetLocalText( "scenario_name" ), subTitleStyle );
            newName = GUI.TextField( new Rect( posX + 38, posY + 104, 208, 18 ), newName, editStyle );


			EditBox.EditIntButton
			(
				new Rect
				(
					posX + 38 + 48, posY + 58, 
					42, 18
				),
				mapHexWidth,
				( val ) => 
				{
					// Clamps the entered value, so 5 becomes 10 and 200 becomes 120.
					mapHexWidth = Mathf.Min( Mathf.Max( val, 10 ), 120 );
				}
			);

			EditBox.EditIntButton
			(
				new Rect
				(
					posX + 38 + 48 + 70, posY + 58, 
					42, 18
				),
				mapHexHeight,
				( val ) => 
				{
					mapHexHeight = Mathf.Min( Mathf.Max( val, 10 ), 120 );
				}
			);


			if( GUI.Button( new Rect( posX + 32, posY + 282, 42, 46 ), GeneralUI.emptyString, prevStyle ) )
			{
				defaultTerrainId--;
				// Stepping back from the first terrain wraps round to the last one.
				if( defaultTerrainId < 0 )
				{
					defaultTerrainId = GeneralUI.editorUI.terrainTypes.Count - 1;
				}
				defaultTerrain = GeneralUI.editorUI.terrainTypes[ defaultTerrainId ];
			}
			if( GUI.Button( new Rect( posX + 208, posY + 282, 42, 46 ), GeneralUI.emptyString, nextStyle ) )
			{
				defaultTerrainId++;
				if( defaultTerrainId >= GeneralUI.editorUI.terrainTypes.Count )
				{
					defaultTerrainId = 0;
				}
				defaultTerrain = GeneralUI.editorUI.terrainTypes[ defaultTerrainId ];
			}
			// terrainIcons is indexed by the same id as terrainTypes, so it needs at least as many
			// entries.
			GUI.DrawTexture( new Rect( posX + 38, posY + 130, 208, 150 ), GeneralUI.editorUI.terrainIcons[ defaultTerrainId ], ScaleMode.ScaleAndCrop, false );
			// The localisation key is built from the terrain name, so a terrain named "grass"
			// looks up "terrain_grass".
			GUI.Label( new Rect( posX + 28, posY + 293, 228, 24 ), Localisation.GetLocalText( "terrain_" + defaultTerrain.name ), subTitleStyle );



			if( GUI.Button( new Rect( posX + 28, posY + 341, 228, 40 ), Localisation.GetLocalText( "confirm" ), GeneralUI.instance.mainButton ) )
			{
                GeneralUI.editorUI.gameObject.SetActive( false );

				App.game = new Game();
                App.game.StartNewScenario( newName, mapHexWidth, mapHexHeight, defaultTerrain );

				Hide();

				SoundPlayer.Play( SoundPlayer.enums.buttonMain );
			}

			if( GUI.Button( new Rect( posX + 28, posY + 392, 228, 40 ), Localisation.GetLocalText( "cancel" ), GeneralUI.instance.mainButton ) )
			{
				Hide();

				SoundPlayer.Play( SoundPlayer.enums.buttonMain );
			}

		}
	}
}
