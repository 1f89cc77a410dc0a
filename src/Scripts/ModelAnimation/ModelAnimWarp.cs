/*
 * Moves a unit to the last hex in its animation data in one jump instead of travelling the path:
 * it places the unit on the first hex, hides it, shows or hides the city plates of the old and new
 * hexes, then puts the unit on the final hex and starts a fade in.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelAnimWarp : ModelAnimRunner
{
	List<Hex> path = new List<Hex>();

	public override void Play()
	{
		switch(actionStep){
			case 0:
				PrepareWarp();
				break;
			case 1:
				Warp();
				break;
			case 2:
				Finish();
				break;
		}
	}

	public void PrepareWarp(){
		foreach(int id in unit.visuals.animations.data)
			path.Add(Map.GetHexById(id));

		unit.visuals.transform.position = path[0].position;

		// Facing comes from the unit state's previous and current hex, not from the path data.
		if(unit.state.prevHex.x < unit.state.hex.x)
			unit.facing = 1;
		else if(unit.state.prevHex.x > unit.state.hex.x)
			unit.facing = 0;

		unit.visuals.SetAlpha(0f);

		if(App.map.cityPlateManager.HasCityPlateAndEmpty(unit.state.prevHex))
			App.map.cityPlateManager.GetCityPlate(unit.state.prevHex).SetAlpha(1f);

		if(App.map.cityPlateManager.HasCityPlate(unit.state.hex))
			App.map.cityPlateManager.GetCityPlate(unit.state.hex).SetAlpha(0f);

		actionStep = 1;
	}
	void Warp(){
		unit.visuals.transform.position = path[path.Count-1].position;
		unit.visuals.SetToFacing();
		unit.visuals.Fade(1);
		unit.visuals.models.AdjustHeightToTerrain();

		// Glow is set only when the destination is visible to the player and unit glow is on,
		// turning it on if the terrain or first decoration glows and off otherwise.
		if(path[path.Count-1].state.IsVisible(App.game.scenario.playerAlliance) && Settings.unitGlow == 1){
			if(path[path.Count-1].GetTerrainTypeStats(App.game.actualGameState).glow || (path[path.Count-1].decorations.Count > 0 && path[path.Count-1].decorations[0].type.glow)){
				foreach(GameObject obj in unit.visuals.models.modelId)
					obj.GetComponent<HighlightedObject>().ConstantOn();
			}else{
				foreach(GameObject obj in unit.visuals.models.modelId)
					obj.GetComponent<HighlightedObject>().ConstantOff();
			}
		}

		actionStep = 2;
	}
	void Finish(){
		unit.visuals.animations.SetAnimation("idle");
	}
}
