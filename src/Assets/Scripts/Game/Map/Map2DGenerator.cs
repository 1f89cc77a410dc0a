/*
 * Builds the flat tile map: each hex gets one small mesh per layer (0 terrain, 1 decoration, 2
 * river, 3 road, 4 rail, 5 escarpment), stored in map2D.terrainHexes[hex.id, layer]. Each mesh is
 * textured by picking one cell out of a sprite-sheet material. The constructor runs the steps in
 * order: choose the texture size from the screen fit, load terrain and overlay materials, then
 * generate every hex. The static size and resolution fields chosen by SetTextureSize are shared by
 * the static texture loader and by every UV calculation, so they must be set before anything
 * loads. The Put and Remove methods later replace single layers of one hex.
 */
using UnityEngine;

public class Map2DGenerator
{
	private Map2D map2D;
	
	public Map2DGenerator ( Map2D map2D ) 
	{
		this.map2D = map2D;
		if(App.mode == App.modes.editor)
			GeneralUI.editorUI.generator2D = this;
		// The folder is parented under the scene object at Scenario/Map, which must already exist,
		// since GameObject.Find returns null otherwise.
		map2D.folder = new GameObject("Map2D");
		map2D.folder.transform.parent = GameObject.Find("Scenario/Map").transform;

		map2D.transparentShader = Shader.Find ("SELLEREN/Tiles Overlay");
		map2D.diffuseShader = Shader.Find("SELLEREN/Tiles Base");
		// One slot per hex id and per layer 0 to 5, so every hex.id must be below
		// mapHexWidth*mapHexHeight.
		map2D.terrainHexes = new GameObject[App.map.mapHexWidth * App.map.mapHexHeight, 6];
		
		// Must run first: the size suffix and resolution chosen here feed the texture paths and
		// all UV math below.
		SetTextureSize();
    	// The static loader works through App.map.map2D and its diffuseShader, which is why the
    	// shaders are assigned just above.
    	LoadTerrainTextures();
		//load overlay materials

		CreateOverlayMaterials();

		//generate tiles
		GenerateTiles();

	}

	public void SetTextureSize()
	{
		// Only mapMode 0 outside the editor can drop to smaller textures; every other case uses
		// 256-pixel tiles with no suffix.
		if(Settings.mapMode == 0 && App.mode != App.modes.editor) {
			float horisontal_res = Map.GetMapWidth() + 0.2f;
			float vertical_res = Map.GetMapHeight() + 0.2f;
			float scale = 1f;
			// Scale is screen pixels per map unit along whichever axis limits the fit, with a 0.2
			// margin. Example: a 1920x1080 screen and a 30x20 map give 30.2/20.2 ≈ 1.50 < 1.78, so
			// scale = 1080/20.2 ≈ 53.5, which is at most 64 and picks "_25" with 64-pixel tiles.
			if(horisontal_res/vertical_res > (float)Screen.width/(float)Screen.height){
				scale = ( Screen.width/( Map.GetMapWidth() + 0.2f ) );
			}
			else{
				scale = ( Screen.height/( Map.GetMapHeight() + 0.2f ) );
			}
			// Above 128 neither field is written, so both keep their earlier static values
			// (initially empty and 256).
			if(1f*scale <= 128) {
				if(1f*scale <= 64) {
					size = "_25";
					resolution = 64f;
				}
				else {
					size = "_50";
					resolution = 128f;
				}
			}
		}
		else {
			size = string.Empty;
			resolution = 256f;
		}
	}
	
	//generate tiles
	void GenerateTiles(){
		// One folder per terrain type, named "TerrainType: <name>"; CreateTerrainHex finds its
		// parent by that exact name.
		GameObject[] terrainTypeFolders = new GameObject[App.terrainTypes.Count];
		//add folders for textures
		for(int i = 0; i < App.terrainTypes.Count; i++ ) {
			terrainTypeFolders[i] = new GameObject ( "TerrainType: "+App.terrainTypes[i].name );
			terrainTypeFolders[i].transform.parent = map2D.folder.transform;
		}

		for(int x = 0; x < App.map.mapHexWidth; x++ ) {
			for(int y = 0; y < App.map.mapHexHeight; y++ ) {
				// Outside the editor, top-row hexes at odd x and bottom-row hexes at even x are
				// not built at all.
				if(App.mode != App.modes.editor && ( ( y == 0 && x % 2 != 0 ) || ( y == App.map.mapHexHeight-1 && x % 2 == 0 ) ) )
					continue;
				//locate tile coordinates on the terrain map
				Hex hex = Map.GetHex(x, y);
				int tile = 0;
				// Types with fewer than 64 tiles, or with orientated set, use the hex's stored
				// variation; other types need 64 cells, one for each six-bit neighbour mask.
				if(hex.GetBaseTerrainType().tiles < 64 || hex.GetBaseTerrainType().orientated)
					tile = hex.variation;
				else {
					// Bit i is set when neighbour i is absent, has the same base terrain, or both
					// are water. Example: matches on sides 0, 1 and 3 give 1+2+8 = 11.
					for(int i = 0; i < 6; i++) {
						if(hex.links[i] == null || 
						   hex.links[i].GetBaseTerrainType().id == hex.GetBaseTerrainType().id ||
						   ( hex.GetBaseTerrainType().water && hex.links[i].GetBaseTerrainType().water ) )
							tile += (int)Mathf.Pow(2f, (float)i);
					}
				}
				
				
				//create hex
				CreateTerrainHex(hex, 0);
				// Terrain goes first on layer 0; overlays follow only where the hex has a river,
				// road or rail type other than -1, escarpment flags, or decorations.
				SetTerrainHexTexture(hex, 0, map2D.terrainMaterials[hex.GetBaseTerrainType().id], tile);
				if(hex.riverType != -1) PutRiver(hex, hex.riverType);
				if(hex.roadType != -1) PutRoad(hex, hex.roadType);
				if(hex.railType != -1) PutRail(hex);
				if(hex.escarpments != null) PutEscarpment(hex);
				foreach(Decoration decoration in hex.decorations) {
					CreateDecorationOverlay(hex, decoration);
				}
			}
		}

		//move tiles (terrain tiles only) objects to one folder if not in the editor
		if(App.mode != App.modes.editor) {
			// Outside the editor, each type's hexes are moved into unnamed batch objects that get
			// a CombineChildren component. k advances by six per hex moved, the vertex count of a
			// full hex, so a batch takes at most 10923 hexes.
			for(int i = 0; i < App.terrainTypes.Count; i++ ) {
				while(terrainTypeFolders[i].transform.childCount > 0) {
					GameObject terrainBatch = new GameObject();
					terrainBatch.transform.parent = map2D.folder.transform;
					for(int k = 0; k < 65534 && terrainTypeFolders[i].transform.childCount > 0; k+=6 ) {
						terrainTypeFolders[i].transform.GetChild(0).parent = terrainBatch.transform;
					}
					terrainBatch.AddComponent<CombineChildren>();
				}
				// The emptied folder is destroyed; Object.Destroy takes effect at the end of the
				// frame.
				Object.Destroy(terrainTypeFolders[i]);
			}
			// Every object under the map folder, inactive ones included because of the true
			// argument, is put on layer 31.
			Transform[] childList = map2D.folder.GetComponentsInChildren<Transform>(true);
			foreach(Transform child in childList) {
				child.gameObject.layer = 31;
			}
		}
	}
	
	/// <summary>
	/// Builds the mesh for one layer, stores it in terrainHexes and places it at the map
	/// coordinates. Its y is raised 0.001 per layer, so higher layers sit above lower ones. The
	/// full shape is a flat-topped hexagon spanning x -0.5 to 0.5 with half-height 0.43301, which
	/// is √3/4.
	/// </summary>
	public GameObject CreateTerrainHex(Hex hex, int layer){
		//create hex geometry
		int x = hex.x;
		int y = hex.y;

		float layerCorrection = 0.001f;
		GameObject terrainHex = new GameObject ( "StratHex" );
		map2D.terrainHexes[hex.id, layer] = terrainHex;
		// The parent is found by the GetTerrainType name, so a folder with that name must exist
		// when this runs.
		terrainHex.transform.parent = GameObject.Find("TerrainType: "+hex.GetTerrainType().name).transform;
		float[] mapCoords = Map.GetMapCoords ( x, y );
		terrainHex.transform.position = new Vector3 ( mapCoords[0], layer * layerCorrection, mapCoords[1] );
		
		terrainHex.AddComponent<MeshFilter>();
		terrainHex.AddComponent<MeshRenderer>();
		// Reading MeshFilter.mesh gives this object its own mesh instance to fill.
		Mesh mesh = terrainHex.GetComponent<MeshFilter>().mesh;
		
		Vector3[] vertices;
    	int[] faces;
		// Outside the editor, edge hexes keep only their in-map part. Column 0 keeps the triangle
		// right of x=0.25, and the last column keeps the mirrored triangle left of x=-0.25.
		// Otherwise the first row keeps the half with z≥0 and the last row the half with z≤0.
		if(x == 0 && App.mode != App.modes.editor) {
			if(y == 0) {
				vertices = new Vector3[3];
				vertices[0] = new Vector3(0.25f, 0, 0.43301f );
				vertices[1] = new Vector3(0.5f, 0, 0f );
				vertices[2] = new Vector3(0.25f, 0, 0f );
				faces = new int[3];
				faces[0] = 0; faces[1] = 1; faces[2] = 2;
			}
			else if ( y == App.map.mapHexHeight-1 ) {
				vertices = new Vector3[3];
				vertices[0] = new Vector3(0.25f, 0 , 0f);
				vertices[1] = new Vector3(0.5f, 0 , 0f );
				vertices[2] = new Vector3(0.25f, 0 , -0.43301f );
				faces = new int[3];
				faces[0] = 0; faces[1] = 1; faces[2] = 2;
			}
			else {
				vertices = new Vector3[3];
				vertices[0] = new Vector3(0.25f, 0 , 0.43301f);
				vertices[1] = new Vector3(0.5f, 0 , 0f );
				vertices[2] = new Vector3(0.25f, 0 , -0.43301f );
				faces = new int[3];
				faces[0] = 0; faces[1] = 1; faces[2] = 2;
			}
		}
		else if ( x == App.map.mapHexWidth-1 && App.mode != App.modes.editor) {
			if(y == 0) {
				vertices = new Vector3[3];
				vertices[0] = new Vector3(-0.25f, 0 , -0.43301f);
				vertices[1] = new Vector3(-0.5f, 0 , 0 );
				vertices[2] = new Vector3(-0.25f, 0 , 0f);
				faces = new int[3];
				faces[0] = 0; faces[1] = 1; faces[2] = 2;
			}
			else if ( y == App.map.mapHexHeight-1 ) {
				vertices = new Vector3[3];
				vertices[0] = new Vector3(-0.25f, 0 , -0.43301f);
				vertices[1] = new Vector3(-0.5f, 0 , 0 );
				vertices[2] = new Vector3(-0.25f, 0 , 0f);
				faces = new int[3];
				faces[0] = 0; faces[1] = 1; faces[2] = 2;
			}
			else {
				vertices = new Vector3[3];
				vertices[0] = new Vector3(-0.25f, 0 , -0.43301f);
				vertices[1] = new Vector3(-0.5f, 0 , 0 );
				vertices[2] = new Vector3(-0.25f, 0 , 0.43301f);
				faces = new int[3];
				faces[0] = 0; faces[1] = 1; faces[2] = 2;
			}
		}
		else if ( y == 0 && App.mode != App.modes.editor) {
			vertices = new Vector3[4];
			vertices[0] = new Vector3(0.25f, 0 , 0.43301f);
			vertices[1] = new Vector3(0.5f, 0 , 0f );
			vertices[2] = new Vector3(-0.5f, 0 , 0f);
			vertices[3] = new Vector3(-0.25f, 0 , 0.43301f );
			faces = new int[6];
			faces[0] = 0; faces[1] = 1; faces[2] = 2;
			faces[3] = 2; faces[4] = 3; faces[5] = 0;
		}
		else if ( y == App.map.mapHexHeight-1 && App.mode != App.modes.editor) {
			vertices = new Vector3[4];
			vertices[0] = new Vector3(0.5f, 0 , 0f);
			vertices[1] = new Vector3(0.25f, 0 , -0.43301f );
			vertices[2] = new Vector3(-0.25f, 0 , -0.43301f );
			vertices[3] = new Vector3(-0.5f, 0 , 0f );
			faces = new int[6];
			faces[0] = 0; faces[1] = 1; faces[2] = 2;
			faces[3] = 2; faces[4] = 3; faces[5] = 0;
		}
		else {
			// Full hex: three corner triangles 0-1-2, 2-3-4 and 4-5-0, plus the central triangle
			// 0-2-4.
			vertices = new Vector3[6];
			vertices[0] = new Vector3(0.25f, 0 , 0.43301f);
			vertices[1] = new Vector3(0.5f, 0 , 0f );
			vertices[2] = new Vector3(0.25f, 0 , -0.43301f );
			vertices[3] = new Vector3(-0.25f, 0 , -0.43301f );
			vertices[4] = new Vector3(-0.5f, 0 , 0f );
			vertices[5] = new Vector3(-0.25f, 0 , 0.43301f );
			faces = new int[12];
			faces[0] = 0; faces[1] = 1; faces[2] = 2;
			faces[3] = 2; faces[4] = 3; faces[5] = 4;
			faces[6] = 4; faces[7] = 5; faces[8] = 0;
			faces[9] = 0; faces[10] = 2; faces[11] = 4;
		}
		
		mesh.vertices = vertices;
		mesh.triangles = faces;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		terrainHex.GetComponent<Renderer>().castShadows = false;
		return terrainHex;
	}

	/// <summary>
	/// Recomputes the tile with the same rule as GenerateTiles and retextures the existing layer-0
	/// mesh; the hex must already have one.
	/// </summary>
	public void UpdateTerrainHexTexture (Hex hex){
		int tile = 0;
		if(hex.GetBaseTerrainType().tiles < 64 || hex.GetBaseTerrainType().orientated)
			tile = hex.variation;
		else {
			for(int i = 0; i < 6; i++) {
				if(hex.links[i] == null || 
				   hex.links[i].GetBaseTerrainType().id == hex.GetBaseTerrainType().id ||
				   ( hex.GetBaseTerrainType().water && hex.links[i].GetBaseTerrainType().water ) )
					tile += (int)Mathf.Pow(2f, (float)i);
			}
		}
		SetTerrainHexTexture(hex, 0, map2D.terrainMaterials[hex.GetBaseTerrainType().id], tile);
	}
	
	/// <summary>
	/// Assigns the material and writes UVs that map the hex onto one cell of the sheet. texturesRow
	/// is cells per row, and tileRatio is one cell's width as a fraction of the texture width, also
	/// used for v. Each vertex (vx, vz) maps to ((vx+0.5)·tileRatio, (vz+0.5)·tileRatio) plus the
	/// cell offset. Example: width 2048 and resolution 256 give 8 cells per row and tileRatio
	/// 0.125; tile 11 is column 3, row 1, giving offsets 0.375 and 0.125.
	/// </summary>
	public void SetTerrainHexTexture ( Hex hex, int layer, Material material, int tile){
		int x = hex.x;
		int y = hex.y;
		
		GameObject terrainHex = map2D.terrainHexes[hex.id, layer];
		terrainHex.GetComponent<Renderer>().sharedMaterial = material;

		Mesh mesh = terrainHex.GetComponent<MeshFilter>().mesh;
		Vector2[] uv;
		int texturesRow = terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width / (int)resolution;
		//initial texture mapping
		if(x == 0 && App.mode != App.modes.editor) {
			if ( y == 0 ) {
				uv = new Vector2[3];
				float tileRatio = resolution/terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
				float xOffset = tileRatio * (tile % texturesRow);
				float yOffset = tileRatio * (tile / texturesRow);
				
				uv[0] = new Vector2( 3f*tileRatio/4f + xOffset, 0.93301f * tileRatio + yOffset );
				uv[1] = new Vector2( 1f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
				uv[2] = new Vector2( 3f*tileRatio/4f + xOffset, 0.5f*tileRatio + yOffset );
				
				mesh.uv = uv;
			}
			else if ( y == App.map.mapHexHeight-1 ) {
				uv = new Vector2[3];
				float tileRatio = resolution/terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
				float xOffset = tileRatio * (tile % texturesRow);
				float yOffset = tileRatio * (tile / texturesRow);
				
				uv[0] = new Vector2( 3f*tileRatio/4f + xOffset, 0.5f * tileRatio + yOffset );
				uv[1] = new Vector2( 1f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
				uv[2] = new Vector2( 3f*tileRatio/4f + xOffset, 0.06699f*tileRatio + yOffset );
				
				mesh.uv = uv;
			}
			else {
				uv = new Vector2[3];
				float tileRatio = resolution/terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
				float xOffset = tileRatio * (tile % texturesRow);
				float yOffset = tileRatio * (tile / texturesRow);
				
				uv[0] = new Vector2( 3f*tileRatio/4f + xOffset, 0.93301f * tileRatio + yOffset );
				uv[1] = new Vector2( 1f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
				uv[2] = new Vector2( 3f*tileRatio/4f + xOffset, 0.06699f*tileRatio + yOffset );
				
				mesh.uv = uv;
			}
		}
		else if ( x == App.map.mapHexWidth-1 && App.mode != App.modes.editor) {
			if(y == 0) {
				uv = new Vector2[3];
				float tileRatio = resolution/terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
				float xOffset = tileRatio * (tile % texturesRow);
				float yOffset = tileRatio * (tile / texturesRow);
				
				uv[0] = new Vector2( 1f*tileRatio/4f + xOffset, 0.06699f * tileRatio + yOffset );
				uv[1] = new Vector2( 0f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
				uv[2] = new Vector2( 1f*tileRatio/4f + xOffset, 0.5f*tileRatio + yOffset );
				
				mesh.uv = uv;
			}
			else if ( y == App.map.mapHexHeight-1 ) {
				uv = new Vector2[3];
				float tileRatio = resolution/terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
				float xOffset = tileRatio * (tile % texturesRow);
				float yOffset = tileRatio * (tile / texturesRow);
				
				uv[0] = new Vector2( 1f*tileRatio/4f + xOffset, 0.06699f*tileRatio + yOffset );
				uv[1] = new Vector2( 0f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
				uv[2] = new Vector2( 1f*tileRatio/4f + xOffset, 0.5f*tileRatio + yOffset );
				
				mesh.uv = uv;
			}
			else {
				uv = new Vector2[3];
				float tileRatio = resolution/terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
				float xOffset = tileRatio * (tile % texturesRow);
				float yOffset = tileRatio * (tile / texturesRow);
				
				uv[0] = new Vector2( 1f*tileRatio/4f + xOffset, 0.06699f*tileRatio + yOffset );
				uv[1] = new Vector2( 0f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
				uv[2] = new Vector2( 1f*tileRatio/4f + xOffset, 0.93301f*tileRatio + yOffset );
				
				mesh.uv = uv;
			}
		}
		else if ( y == 0 && App.mode != App.modes.editor) {
			uv = new Vector2[4];
			float tileRatio = resolution/terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
			float xOffset = tileRatio * (tile % texturesRow);
			float yOffset = tileRatio * (tile / texturesRow);
			
			uv[0] = new Vector2( 3f*tileRatio/4f + xOffset, 0.93301f * tileRatio + yOffset );
			uv[1] = new Vector2( 1f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
			uv[2] = new Vector2( 0f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
			uv[3] = new Vector2( 1f*tileRatio/4f + xOffset, 0.93301f * tileRatio + yOffset );
			
			mesh.uv = uv;
		}
		else if ( y == App.map.mapHexHeight-1 && App.mode != App.modes.editor) {
			uv = new Vector2[4];
			float tileRatio = resolution/terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
			float xOffset = tileRatio * (tile % texturesRow);
			float yOffset = tileRatio * (tile / texturesRow);
			
			uv[0] = new Vector2( 1f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
			uv[1] = new Vector2( 3f*tileRatio/4f + xOffset, 0.06699f * tileRatio + yOffset );
			uv[2] = new Vector2( 1f*tileRatio/4f + xOffset, 0.06699f*tileRatio + yOffset );
			uv[3] = new Vector2( 0f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
			
			mesh.uv = uv;
		}
		else {
			uv = new Vector2[6];
			float tileRatio = resolution/terrainHex.GetComponent<Renderer>().sharedMaterial.mainTexture.width;
			float xOffset = tileRatio * (tile % texturesRow);
			float yOffset = tileRatio * (tile / texturesRow);
			
			uv[0] = new Vector2( 3f*tileRatio/4f + xOffset, 0.93301f * tileRatio + yOffset );
			uv[1] = new Vector2( 1f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
			uv[2] = new Vector2( 3f*tileRatio/4f + xOffset, 0.06699f * tileRatio + yOffset );
			uv[3] = new Vector2( 1f*tileRatio/4f + xOffset, 0.06699f*tileRatio + yOffset );
			uv[4] = new Vector2( 0f*tileRatio + xOffset, 0.5f*tileRatio + yOffset );
			uv[5] = new Vector2( 1f*tileRatio/4f + xOffset, 0.93301f * tileRatio + yOffset );
			
			mesh.uv = uv;
		}
	}
	
	/// <summary>
	/// Clears the slot and destroys its object; does nothing if the slot is already empty.
	/// </summary>
	public void RemoveTerrainHex ( Hex hex, int layer){
		GameObject terrainHex = map2D.terrainHexes[hex.id, layer];
		if (terrainHex != null){
			map2D.terrainHexes[hex.id, layer] = null;
			Object.Destroy(terrainHex);
		}
	}
	
	/// <summary>
	/// Each overlay Put method drops the old layer object and builds a six-bit mask from the hex's
	/// per-side flags (bit i for side i). It then creates and textures a fresh mesh. riverType
	/// indexes riverMaterials.
	/// </summary>
	public void PutRiver ( Hex hex, int riverType){
		RemoveTerrainHex(hex, 2);
		
		//create geometry
		int tile = 0;
		for(int i = 0; i < 6; i++) {
			if(hex.rivers[i])
				tile += (int)Mathf.Pow(2f, (float)i);
		}
		CreateTerrainHex(hex, 2);
		SetTerrainHexTexture(hex, 2, map2D.riverMaterials[riverType], tile);
	}
	
	public void RemoveRiver ( Hex hex){
		RemoveTerrainHex(hex, 2);
	}
	
	public void PutEscarpment ( Hex hex){
		RemoveTerrainHex(hex, 5);
		// The null check comes after the removal, so a hex whose escarpment array is null still
		// loses its old overlay.
		if(hex.escarpments == null) return;
		
		//create geometry
		int tile = 0;
		for(int i = 0; i < 6; i++) {
			if(hex.escarpments[i])
				tile += (int)Mathf.Pow(2f, (float)i);
		}
		CreateTerrainHex(hex, 5);
		SetTerrainHexTexture(hex, 5, map2D.escarpmentMaterials[0], tile);
	}
	
	public void RemoveEscarpment(Hex hex){
		RemoveTerrainHex(hex, 5);
	}
	
	/// <summary>
	/// roadType indexes roadMaterials: 0 is the dirt road sheet and 1 the road sheet, in the order
	/// CreateOverlayMaterials adds them.
	/// </summary>
	public void PutRoad ( Hex hex, int roadType ){
		RemoveTerrainHex(hex, 3);
		
		//create geometry
		int tile = 0;
		for(int i = 0; i < 6; i++) {
			if(hex.roads[i])
				tile += (int)Mathf.Pow(2f, (float)i);
		}
		CreateTerrainHex(hex, 3);
		SetTerrainHexTexture(hex, 3, map2D.roadMaterials[roadType], tile);
	}
	
	public void RemoveRoad ( Hex hex){
		RemoveTerrainHex(hex, 3);
	}
	
	public void PutRail ( Hex hex){
		RemoveTerrainHex(hex, 4);
		
		//create geometry
		int tile = 0;
		for(int i = 0; i < 6; i++) {
			if(hex.rails[i])
				tile += (int)Mathf.Pow(2f, (float)i);
		}
		CreateTerrainHex(hex, 4);
		SetTerrainHexTexture(hex, 4, map2D.railMaterials[0], tile);
	}
	
	public void RemoveRail ( Hex hex){
		RemoveTerrainHex( hex, 4);
	}

	//load overlay materials
	public void CreateOverlayMaterials (){
		// Sheets use the size suffix, e.g. "road_25.tga" when 64-pixel tiles were chosen. Each
		// call appends new entries to the lists.
		map2D.roadMaterials.Add(LoadAsset.LoadMaterial(App.map.tilesOverlay, Memory.LoadStratMapTexture("Graphics/StratMap/dirt_road"+size+".tga", true, true, 5), Color.white));
		map2D.roadMaterials.Add(LoadAsset.LoadMaterial(App.map.tilesOverlay, Memory.LoadStratMapTexture("Graphics/StratMap/road"+size+".tga", true, true, 5), Color.white));
		map2D.railMaterials.Add(LoadAsset.LoadMaterial(App.map.tilesOverlay, Memory.LoadStratMapTexture("Graphics/StratMap/rail"+size+".tga", true, true, 5), Color.white));
		map2D.riverMaterials.Add(LoadAsset.LoadMaterial(App.map.tilesOverlay, Memory.LoadStratMapTexture("Graphics/StratMap/river"+size+".tga", true, true, 5), Color.white));
		map2D.escarpmentMaterials.Add(LoadAsset.LoadMaterial(App.map.tilesOverlay, Memory.LoadStratMapTexture("Graphics/StratMap/escarpment"+size+".tga", true, true, 5), Color.white));
		// Outside the editor, overlays get the gameTileAmbient tint (190/255, about 0.75 grey),
		// like terrain and decorations.
		if(App.mode != App.modes.editor){
			map2D.roadMaterials[0].color = gameTileAmbient;
			map2D.roadMaterials[1].color = gameTileAmbient;
			map2D.railMaterials[0].color = gameTileAmbient;
			map2D.riverMaterials[0].color = gameTileAmbient;
			map2D.escarpmentMaterials[0].color = gameTileAmbient;
		}
	}

	//create terrain textures
	public static void LoadTerrainTextures (){
		// The grid variant is forced in the editor and in mapMode 0; otherwise it follows
		// Settings.enableGrid.
		if (App.mode == App.modes.editor || Settings.mapMode == 0 )
			LoadTerrainTextures(true);
		else
			LoadTerrainTextures(Settings.enableGrid);
	}

	public static void LoadTerrainTextures(bool gridOn){
		string grid = string.Empty;
		if(gridOn)
			grid = "_grid";

		string tilesFolder = GetTilesFolder();

		//load terrain tiles
		if(App.map.map2D.terrainMaterials.Count == 0) {
			foreach(TerrainType terrainType in App.terrainTypes) {
				Material material = new Material(App.map.map2D.diffuseShader);
				App.map.map2D.terrainMaterials.Add( material );
				if(App.mode != App.modes.editor ) {
					material.color = gameTileAmbient;
				}
			}
		}
		foreach ( TerrainType terrainType in App.terrainTypes ) {
			// Example: "Graphics/StratMap/<name>_grid_25.png". If the file is not found under
			// App.TryModPath, the material keeps whatever texture it already had.
			string path1 = "Graphics/" + tilesFolder + terrainType.name + grid + size + ".png";
			if(System.IO.File.Exists(App.TryModPath(path1)) ) {
				App.map.map2D.terrainMaterials[ terrainType.id ].mainTexture = Memory.LoadStratMapTexture(path1, true, true, 5);
			}
		}
	}

	public static string GetTilesFolder (){
		string tilesFolder = "StratMap/";
		// FlatMap tiles are used only in scenario mode with mapMode 1; every other case reads
		// StratMap.
		if(App.mode == App.modes.scenario && Settings.mapMode == 1) {
			tilesFolder = "FlatMap/";
		}
		return tilesFolder;
	}
	
	//create decorations
	public void CreateDecorationOverlay (Hex hex, Decoration decoration){
		//make new terrainTile
		CreateTerrainHex(hex, 1);

		//check if material already exists
		if(!map2D.overlayMaterials.ContainsKey(decoration.type.id)){
			//create material
			Material material = LoadAsset.LoadMaterial(map2D.transparentShader, Memory.LoadStratMapTexture("Graphics/StratMap/Decorations/"+decoration.type.name+size+".png", true, true, 5));
			// Cached by decoration type id, so later decorations of the same type reuse this
			// material and its texture.
			map2D.overlayMaterials.Add(decoration.type.id, material);
			if(App.mode != App.modes.editor) {
				material.color = gameTileAmbient;
			}
		}

		// decoration.variation picks the cell in the sheet, and every decoration is placed on
		// layer 1 of its hex.
		SetTerrainHexTexture(hex, 1, map2D.overlayMaterials[decoration.type.id], decoration.variation);
	}

	private static Color gameTileAmbient = new Color( 190f/255f, 190f/255f, 190f/255f );
	/// <summary>
	/// Static, so these are shared with the static loader and every instance; SetTextureSize writes
	/// both.
	/// </summary>
	private static float resolution = 256f;
	private static string size = string.Empty;
}
