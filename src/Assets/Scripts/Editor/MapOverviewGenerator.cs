/*
 * Renders the whole map through an orthographic camera into a texture, optionally stamps unit
 * markers onto it, and either writes it out as a PNG or returns it with its pixels uploaded.
 * Create first hides scene objects, depending on the app mode: the unit container, editor markers,
 * template and select marker, capture and exit points, fog of war and supply display. It then
 * renders, reads the pixels back and restores what it hid. AddUnitIcons draws on the read-back
 * image before it is encoded or applied.
 */
using UnityEngine;
using System.IO;

public class MapOverviewGenerator
{
    public static Texture2D Create( Camera cam, int width, int height, bool hideUnits, bool grid, bool crop, bool edge )
    {
        // An empty file name makes the full overload skip the PNG write and call Apply instead.
        return Create( cam, width, height, hideUnits, grid, crop, edge, string.Empty );
    }

    public static Texture2D Create( Camera cam, int width, int height, bool hideUnits, bool grid, bool crop, bool edge, string fileName )
    {
        // prepare map
        Map2DGenerator.LoadTerrainTextures( grid );

        // Remembers whether the unit container was active, so it is re-enabled afterwards only if
        // it was visible before.
        bool visibleUnits = false;
        if( App.scenarioController.unitsContainer.gameObject.activeSelf )
            visibleUnits = true;
        App.scenarioController.unitsContainer.gameObject.SetActive( false );

        // jump through the animation hoops
        bool changeCityPlateVisibility = true;
        bool showTemplate = false;
        bool showSelectMarker = false;
        // Records the table renderer state so scenario mode can restore it exactly after the
        // capture.
        bool tableEnabled = App.map.tableObject != null && App.map.tableObject.GetComponent<Renderer>().enabled;

        if( App.mode == App.modes.editor )
        {
            foreach( GameObject gameObject in GeneralUI.editorUI.tools.markers )
                gameObject.SetActive( false );
            // In this special editing state the city plates are hidden now and refreshed at the
            // end; in any other editor state they are left untouched.
            if( GeneralUI.editorUI.mode == EditorUI.editModes.special && GeneralUI.editorUI.selectedSpecial == 10 )
            {
                App.map.cityPlateManager.HideCityPlates();
            }
            else
            {
                changeCityPlateVisibility = false;
            }

            if( GeneralUI.editorUI.template != null && GeneralUI.editorUI.template.activeSelf )
            {
                GeneralUI.editorUI.template.SetActive( false );
                showTemplate = true;
            }

            if( GeneralUI.editorUI.tools.instance.selectMarker.gameObject.activeSelf )
            {
                GeneralUI.editorUI.tools.instance.selectMarker.SetActive( false );
                showSelectMarker = true;
            }

        }
        else if( App.mode == App.modes.scenario )
        {
            BackgroundTable.SetTextureEnabled( false );
            Lights.SetStrategicLights();
            App.map.map2D.FoW.Hide();
        }

        foreach( CapturePoint capturePoint in App.game.scenario.capturePoints )
            capturePoint.capturePointObject.gameObject.SetActive( false );

        foreach( ExitPoint exitPoint in App.game.scenario.exitPoints )
            exitPoint.gameObject.SetActive( false );


        // Supply display is switched to normal for the capture and switched back near the end.
        bool supplyMode = App.map.displayMode.IsSupplyMode();
        if( supplyMode )
            App.map.displayMode.SetNormalMode();


        // makes aspect ratio correct
        cam.orthographicSize = ( Map.GetMapHeight() + 0.1f * ( edge ? 1 : 0 ) * 2f ) / 2f;
        cam.gameObject.transform.position = new Vector3( Map.GetMapWidth() / 2f, 1, Map.GetMapHeight() / 2f );

        RenderTexture oldTexture = RenderTexture.active;

        // Cropping shrinks the shorter side to the map's proportions; 1024x1024 for a 40x20 map
        // becomes 1024x512.
        if( crop )
        {
            // makes aspect ratio correct
            if( Map.GetMapWidth() > Map.GetMapHeight() )
                height = (int)( height * Map.GetMapHeight() / Map.GetMapWidth() );
            else
                width = (int)( width * Map.GetMapWidth() / Map.GetMapHeight() );
        }


        // The new render texture has a 24-bit depth buffer and becomes the active target, so
        // ReadPixels below copies from it.
        cam.targetTexture = new RenderTexture( width, height, 24 );
        RenderTexture.active = cam.targetTexture;
        cam.Render();

        Texture2D image = new Texture2D( width, height );
        image.ReadPixels( new Rect( 0, 0, width, height ), 0, 0 );

        if( !hideUnits )
        {
            AddUnitIcons( image );
        }

        // When saving, the PNG is encoded from the CPU-side pixels and Apply is skipped; otherwise
        // Apply uploads the pixels so the returned texture can be drawn.
        if( fileName != string.Empty )
        {
            byte[] bytes = image.EncodeToPNG();
            File.WriteAllBytes( fileName, bytes );
        }
        else
            image.Apply();

        // Detaching the target lets the camera render normally again.
        cam.targetTexture = null;


        if( visibleUnits )
            App.scenarioController.unitsContainer.gameObject.SetActive( true );

        // finish animation
        if( App.mode == App.modes.editor )
        {
            // Editor mode reloads terrain textures with the grid on, whatever grid value was used
            // for the capture.
            Map2DGenerator.LoadTerrainTextures( true );
            foreach( GameObject gameObject in GeneralUI.editorUI.tools.markers )
                gameObject.SetActive( true );
            if( showTemplate )
                GeneralUI.editorUI.template.SetActive( true );
            if( showSelectMarker )
                GeneralUI.editorUI.tools.instance.selectMarker.SetActive( showSelectMarker );
        }
        else if( App.mode == App.modes.scenario )
        {
            BackgroundTable.SetTextureEnabled( tableEnabled );
            Lights.UpdateLightQuality();
            App.map.map2D.FoW.Show();
        }

        foreach( CapturePoint capturePoint in App.game.scenario.capturePoints )
            capturePoint.capturePointObject.gameObject.SetActive( true );

        foreach( ExitPoint exitPoint in App.game.scenario.exitPoints )
            exitPoint.gameObject.SetActive( true );

        if( changeCityPlateVisibility )
            App.map.cityPlateManager.UpdateCityPlates();


        if( supplyMode )
            App.map.displayMode.SetSupplyMode();


        return image;
    }

    static void AddUnitIcons( Texture2D image )
    {
        // Pixels per map unit, used to place each unit's hex coordinates on the image.
        float ratio = image.width / Map.GetMapWidth();

        // The 1f forces float division; an 800-pixel image of a 40-wide map gives 800 / 40 * 0.8 =
        // 16.
        int size = (int)( image.width * 1f / Map.GetMapWidth() * 0.8f );

        // icon art
        if( size > 10 )
        {
            foreach( Unit unit in App.game.scenario.state.units )
            {
                if( unit.IsDeployed() == false )
                    continue;

                Color32[] pixels32 = unit.state.unitType.uClass.icon.GetPixels32();

                Texture2D icon = new Texture2D( unit.state.unitType.uClass.icon.width, unit.state.unitType.uClass.icon.height );
                icon.SetPixels32( pixels32 );
                TextureScale.Bilinear( icon, size, size );

                Color[] pixels = icon.GetPixels();

                // A screen blend with the alliance colour: white stays white and black becomes the
                // alliance colour; a channel of 0.5 with colour 0.5 becomes 1 - 0.5 * 0.5 = 0.75.
                for( int i = 0; i < pixels.Length; i++ )
                    pixels[i] = new Color( 1f - ( 1f - pixels[i].r ) * ( 1f - unit.faction.alliance.color.r ),
                                           1f - ( 1f - pixels[i].g ) * ( 1f - unit.faction.alliance.color.g ),
                                           1f - ( 1f - pixels[i].b ) * ( 1f - unit.faction.alliance.color.b ),
                                           pixels[i].a );

                // Subtracting half the icon size centres it; x = 10 at ratio 20 with a 16-pixel
                // icon gives 200 - 8 = 192.
                int xPos = Mathf.RoundToInt( unit.state.hex.coordinates.x * ratio ) - icon.width / 2;
                int zPos = Mathf.RoundToInt( unit.state.hex.coordinates.z * ratio ) - icon.height / 2;

                image.SetPixels( xPos, zPos, icon.width, icon.height, pixels );
                // The temporary icon texture is destroyed each iteration so one texture is not
                // left behind per unit.
                Object.Destroy( icon );
            }
        }
            // color dots
        else
        {
            foreach( Unit unit in App.game.scenario.state.units )
            {
                if( unit.IsDeployed() == false )
                    continue;

                // Only this texture's width and height are used below, to centre the square.
                Texture2D icon = new Texture2D( size, size );
                TextureScale.Bilinear( icon, size, size );

                Color[] pixels = new Color[size * size];
                for( int i = 0; i < pixels.Length; i++ )
                    pixels[i] = unit.faction.alliance.color;

                int xPos = Mathf.RoundToInt( unit.state.hex.coordinates.x * ratio ) - icon.width / 2;
                int zPos = Mathf.RoundToInt( unit.state.hex.coordinates.z * ratio ) - icon.height / 2;

                image.SetPixels( xPos, zPos, icon.width, icon.height, pixels );
                Object.Destroy( icon );
            }
        }
    }
}
