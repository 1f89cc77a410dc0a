using UnityEngine;

public class IcePlane
{
	private GameObject iceObject;

	public void Init(GameObject parentFolder)
	{
		iceObject = Object.Instantiate((GameObject)Resources.Load("Prefabs/Scenario/IcePlane"));
		iceObject.name = "IcePlane";
		iceObject.transform.parent = parentFolder.transform;
		iceObject.transform.position = new Vector3(Map.GetMapWidth() / 2f, Map.terrainIceHeight, Map.GetMapHeight() / 2f);
		iceObject.transform.localScale = new Vector3(Map.GetMapWidth(), 1f, Map.GetMapHeight());
	}

	public void Update()
	{
		iceObject.SetActive(App.game.scenario.state.climate.frozen);
	}
}
