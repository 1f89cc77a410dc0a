/*
 * Holds the 3D map's root folder, overlay materials and containers. Create adds a Map3DGenerator
 * component to App.map.folder and sets up the fog-of-war plane on folder, so folder must be
 * assigned first. Hide and Show toggle the folder and the water together.
 */
using UnityEngine;

public class Map3D 
{
	public GameObject folder;
	public Material overlayRoads;
	Material overlayRoads_destroyed;
	public Material overlayDirtRoads;
	Material overlayDirtRoads_destroyed;
	public Material overlayRails;
	Material overlayRails_destroyed;
	GameObject bridgeObj;
	public GameObject overlaysContainer;
	public GameObject objectsContainer;
	public GameObject constructionContainer;
	public Material decor;
	public Material decorTransparent;
	public Material decorVegetation;
	public GameObject grid;
	IcePlane ice;
	public FoWDisplay FoW;
	
	public Map3D ()
	{

	}
	
	public void Create (){
		Map3DGenerator generator = App.map.folder.AddComponent<Map3DGenerator>();
		FoW = new FoWPlane();
		FoW.Init(folder);

		// The ice plane is built only for a frozen climate; otherwise ice stays null.
		if(App.game.scenario.state.climate.frozen){
			ice = new IcePlane();
			ice.Init(folder);
			ice.Update();
		}
	}

	public void Hide() {
		folder.SetActive(false);
		CreateWater.Hide();
	}

	public void Show() {
		folder.SetActive(true);
		CreateWater.Show();
	}
}
