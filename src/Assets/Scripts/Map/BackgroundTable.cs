using UnityEngine;

public class BackgroundTable
{
	public BackgroundTable()
	{
		GameObject prefab = (GameObject)Resources.Load("Prefabs/Scenario/Table");
		App.map.tableObject = (GameObject)Object.Instantiate(prefab, new Vector3(Map.GetMapWidth() / 2f, -0.05f, Map.GetMapHeight() / 2f), Quaternion.identity);
		App.map.tableObject.name = "Table";
		App.map.tableObject.transform.parent = App.map.folder.transform;
		App.map.tableObject.transform.localScale = new Vector3(Map.GetMapWidth() * 3f, 1f, Map.GetMapHeight() * 3f);
	}

	public static void SetTextureEnabled(bool enabled)
	{
		if (App.map.tableObject != null)
			App.map.tableObject.GetComponent<Renderer>().enabled = enabled;
	}
}
