/*
 * A faction belongs to at most one alliance and has a type, funds, specialisations and a state
 * object built in the constructor. Resources and income are changed through the GameState passed
 * in: each change is written with SetState and read back with State. Resource changes clamp at
 * zero and notify the game UI only when the state is not simulated.
 */
using UnityEngine;
using System.Collections.Generic;

public class Faction {
	public int id;
	public FactionType factionType;
	public List<Specialisation> specialisations = new List<Specialisation>();
	public bool canSpecialise = true;
	public Alliance alliance;
	public int coreFunds;
	public int auxInvestements;
	public bool canPurchase = true;
	public Skin skin;
	public FactionStats stats;
	public Material plateMaterial;
	public int index = -1;
	public int specialisationPoints;
	public int specialisationPointsIncrement;
	public FactionState state;

	public Faction(int id, FactionType factionType) {
		this.id = id;
		this.factionType = factionType;
		if(this.factionType == null)
			Debug.Log("WARNING: FACTIONTYPE IS NULL");
		this.state = new FactionState(this);
	}

	/// <summary>
	/// Takes the faction out of its old alliance's list before adding it to the new one, so it is
	/// listed in just one alliance.
	/// </summary>
	public void SetAlliance(Alliance newAlliance) {
		if(this.alliance != null) {
			this.alliance.factions.Remove(this);
		}
		this.alliance = newAlliance;
		this.alliance.factions.Add(this);
	}

	/// <summary>
	/// Unlike ConsumeResources, the UI is told only in scenario mode. The reported amount is the
	/// requested change, not the clamped one.
	/// </summary>
	public void AddResources(int amount, GameState gameState) {
		SetState(gameState).resources = State(gameState).resources + amount;
		if (State(gameState).resources < 0) {
			SetState(gameState).resources = 0;
		}
		if (App.mode == App.modes.scenario && !gameState.IsSimulated()) {
			GeneralUI.gameUI.OnResourcesChange(this, amount);
		}
	}

	public void ConsumeResources(int amount, GameState gameState) {
		SetState(gameState).resources = State(gameState).resources - amount;
		if (State(gameState).resources < 0) {
			SetState(gameState).resources = 0;
		}
		if (!gameState.IsSimulated()) {
			GeneralUI.gameUI.OnResourcesChange(this, -amount);
		}
	}

	public void AddIncome(int amount, GameState gameState) {
		SetState(gameState).income = State(gameState).income + amount;
	}
	
	/// <summary>
	/// With upkeep on, income is scaled by the share of command points among command points plus
	/// the command cost of core units (core not -1), using integer maths. For example, income 100,
	/// command sum 30 and core costs 20 give 100*30/50 = 60.
	/// </summary>
	public int CalculateIncome(GameState gameState) {
		if (App.game.scenario.useUpkeep) {
			int allCommandCost = State(gameState).command[0] + State(gameState).command[1] + State(gameState).command[2];
			for (int i = 0; i < State(gameState).units.Count; i++) {
				if (State(gameState).units[i].core != -1) {
						allCommandCost += State(gameState).units[i].GetCommandCost(gameState);
				}
			}
			return State(gameState).income * (State(gameState).command[0] + State(gameState).command[1] + State(gameState).command[2]) / allCommandCost;
		} else {
			return State(gameState).income;
		}
	}
	
	public bool CanAfford(int amount, GameState gameState) {
		return State(gameState).resources >= amount;
	}

	public IReadOnlyFactionState State(GameState gameState) {
		return gameState.GetFactionState(this);
	}

	public IWritableFactionState SetState(GameState gameState) {
		return gameState.SetFactionState(this);
	}

	public FactionState AccessState(GameState gameState) {
		return (FactionState)gameState.GetFactionState(this);
	}
}
