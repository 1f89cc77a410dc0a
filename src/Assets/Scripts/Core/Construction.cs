/*
 * A placed construction whose changing strength lives in a per-GameState state object, read
 * through State, written through SetState and reached as the concrete type through AccessState.
 */
using UnityEngine;
using System;

[Serializable]
public class Construction {

	public int id;
	public ConstructionType type;
	public int variation;
	public float angle;
	public Vector3 position = new Vector3();
	public Hex hex;
	public GameObject gameObject;
	public ConstructionState state;
	
	public Construction() {
		state = new ConstructionState(this);
	}
	
	/// <summary>
	/// Strength drops in the given state. Only outside simulation is a value at or below zero
	/// clamped to 0; then, with a 3D map, the object is destroyed and rebuilt unless the type is
	/// removed on destroy.
	/// </summary>
	public void Damage(int damage, GameState gameState) {	
		SetState(gameState).strength = State(gameState).strength - damage;
		if(!gameState.IsSimulated() && State(gameState).strength <= 0) {
			SetState(gameState).strength = 0;
			if(App.map.map3D != null) {
				UnityEngine.Object.Destroy(gameObject);
				if (!type.removeOnDestroy) {
					gameObject = GameConstructions.CreateConstructionObject(this);
				}	
			}
		}
	}

	public IReadOnlyConstructionState State(GameState gameState) {
		return gameState.GetConstructionState(this);
	}

	public IWritableConstructionState SetState(GameState gameState) {
		return gameState.SetConstructionState(this);
	}

	public ConstructionState AccessState(GameState gameState) {
		return (ConstructionState)gameState.GetConstructionState(this);
	}
}
