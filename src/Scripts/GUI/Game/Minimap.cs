using UnityEngine;

public class Minimap : MonoBehaviour
{
	public bool visible = true;
	public Texture2D rectacle;

	private int posX;
	private int posY;
	private int width;
	private int height;
	private Texture2D texture;
	private static Rect view;

	public void Init(int x, int y, int setWidth, int setHeight)
	{
		posX = x;
		posY = y;
		width = setWidth;
		height = setHeight;
		texture = new Texture2D(App.map.mapHexWidth, App.map.mapHexHeight);
		texture.filterMode = FilterMode.Point;
		foreach (Hex hex in App.game.scenario.hexes)
		{
			SetHexColour(hex);
		}
		texture.Apply();
		UpdateRectacle();
	}

	public void SetPosition(int x, int y)
	{
		posX = x;
		posY = y;
	}

	private void SetHexColour(Hex hex)
	{
		Color colour = hex.GetTerrainType().water ? new Color(0.25f, 0.4f, 0.55f) : new Color(0.6f, 0.6f, 0.45f);
		if (!hex.GetTerrainType().water && hex.state.faction != null)
		{
			colour = Color.Lerp(colour, hex.state.faction.alliance.color, 0.4f);
		}
		for (int i = 0; i < hex.state.units.Count; i++)
		{
			Unit unit = hex.state.units[i];
			if (unit != null && (App.mode == App.modes.editor || GameLOS.IsUnitVisible(unit, App.game.scenario.playerAlliance, App.game.actualGameState)))
			{
				colour = unit.faction.alliance.color;
			}
		}
		texture.SetPixel(hex.x, hex.y, colour);
	}

	public void UpdateHex(Hex hex)
	{
		if (texture != null)
		{
			SetHexColour(hex);
			texture.Apply();
		}
	}

	public void UpdateHexTerrain(Hex hex)
	{
		if (texture != null)
		{
			SetHexColour(hex);
		}
	}

	public void ApplyMapChanges()
	{
		texture.Apply();
	}

	public void RedoAllianceColours()
	{
		foreach (Hex hex in App.game.scenario.hexes)
		{
			SetHexColour(hex);
		}
		texture.Apply();
	}

	public static void UpdateRectacle()
	{
		CameraControl camera = App.map.cameraControl;
		Vector3 focus = camera.cameraFocusTransform.position;
		float mapWidth = Map.GetMapWidth();
		float mapHeight = Map.GetMapHeight();
		view = new Rect((focus.x - camera.visHorBot) / mapWidth, 1f - (focus.z + camera.visTop) / mapHeight, camera.visHorBot * 2f / mapWidth, (camera.visTop + camera.visBot) / mapHeight);
	}

	void OnGUI()
	{
		if (!visible || texture == null || (GeneralUI.gameUI != null && !GeneralUI.gameUI.UItemplate.visible))
		{
			return;
		}
		GUI.depth = 90;
		Rect area = new Rect(posX, posY, width, height);
		GUI.DrawTexture(area, texture, ScaleMode.StretchToFill);
		if (rectacle != null)
		{
			UpdateRectacle();
			GUI.DrawTexture(new Rect(posX + view.x * width, posY + view.y * height, view.width * width, view.height * height), rectacle, ScaleMode.StretchToFill);
		}
		if (Event.current.type == EventType.MouseDown && area.Contains(Event.current.mousePosition))
		{
			int x = (int)((Event.current.mousePosition.x - posX) * App.map.mapHexWidth / width);
			int y = (int)((posY + height - Event.current.mousePosition.y) * App.map.mapHexHeight / height);
			Hex hex = Map.GetHex(x, y);
			if (hex != null)
			{
				App.map.cameraControl.LookAt(hex);
				SoundPlayer.Play(SoundPlayer.enums.buttonMain);
			}
		}
	}
}
