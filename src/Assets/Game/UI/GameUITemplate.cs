using UnityEngine;

public class GameUITemplate : MonoBehaviour
{
	public int mainWidth;
	public int mainHeight;
	public int centerWidth;
	public int centerHeight;

	public int posX;
	public int posY;

	public bool enterScreen;
	public bool visible;

	public Faction productionFaction;
	public bool wasQueueOpen;

	public virtual void Show()
	{
		visible = true;
	}

	public virtual void Hide()
	{
		visible = false;
	}

	public virtual void ShowAITab()
	{
		GeneralUI.gameUI.mode = GameUI.modes.ai;
	}

	public virtual void ShowChatTab(int page)
	{
		GeneralUI.gameUI.mode = GameUI.modes.viewchat;
	}

	public virtual void HideMainPanels()
	{
		GeneralUI.gameUI.infoPanel.Hide();
	}

	public virtual void ShowProductionPanel(Unit unit)
	{
		productionFaction = unit.faction;
	}

	public virtual void HideProductionPanel()
	{
		productionFaction = null;
	}

	public virtual void ToggleProductionPanel()
	{
		productionFaction = productionFaction == null ? App.game.scenario.playerAlliance.factions[0] : null;
	}

	public virtual void OnSelectionChange(Unit unit)
	{
		GeneralUI.gameUI.selectedUnit = unit;
	}

	public virtual void OnSelectionChange(UnitType unitType)
	{
		GeneralUI.gameUI.selectedUnitType = unitType;
	}

	public virtual void OnSelectionChange(Commander commander)
	{
		GeneralUI.gameUI.selectedCommander = commander;
	}

	public virtual void OnSelectionChange(Hex hex)
	{
		GeneralUI.gameUI.selectedHex = hex;
	}

	public virtual void OnSelectionChange()
	{
		GeneralUI.gameUI.selectedHex = null;
	}

	public virtual void OnHoveringChange(Unit unit)
	{
		GeneralUI.gameUI.hoveredUnit = unit;
	}

	public virtual void OnHoveringChange(UnitType unitType)
	{
		GeneralUI.gameUI.hoveredUnitType = unitType;
	}

	public virtual void OnUnitAbilitiesUpdate()
	{
		GeneralUI.gameUI.abilities.subMode = false;
	}

	public virtual bool IsQueueVisible()
	{
		return wasQueueOpen;
	}

	public virtual void UnitQueueRefresh(int filter, Alliance alliance, bool callFromDeployUI)
	{
		wasQueueOpen = wasQueueOpen || callFromDeployUI;
	}

	public virtual void ToggleUnitInfo(Unit unit)
	{
		GeneralUI.gameUI.infoPanel.Toggle(unit);
	}

	public virtual void OnSupplyDisplay(bool enabled)
	{
		GeneralUI.gameUI.topUI.SetModeSupply(enabled);
	}

	public virtual void OnObjectiveDisplay(Objective objective)
	{
		GeneralUI.gameUI.turnReport.Show();
	}

	public virtual void CloseBriefing()
	{
		GeneralUI.gameUI.turnReport.Hide();
	}

	public virtual void OnPhaseStart(Alliance alliance)
	{
		if (alliance.control == AllianceControl.type.ai && !alliance.neutral && Replay.mode == Replay.modes.inactive)
		{
			GeneralUI.gameUI.mode = GameUI.modes.ai;
		}
		else
		{
			GeneralUI.gameUI.mode = GameUI.modes.selection;
		}
	}

	public virtual void OnReplayFinished()
	{
		GeneralUI.gameUI.mode = GameUI.modes.selection;
	}

	public virtual void OnUploading()
	{
		GeneralUI.gameUI.mode = GameUI.modes.upload;
	}

	public virtual void ShowQueue()
	{
		wasQueueOpen = true;
	}

	public virtual void ToggleQueue()
	{
		wasQueueOpen = !wasQueueOpen;
	}

	public virtual void OnDeploymentPhase()
	{
		GeneralUI.gameUI.topUI.SetModeDeployment(true);
	}

	public virtual void OnPreEndTurn()
	{
		CursorActions.DeselectUnit();
		CursorActions.DeselectHex();
		PreEndTurn.Run(GeneralUI.emptyString);
		SoundPlayer.Play(SoundPlayer.enums.endTurn);
	}

	public virtual void OnExit()
	{
		wasQueueOpen = false;
	}

	public virtual void OnChatMessageAdded(ChatMessage message)
	{
		SoundPlayer.Play(SoundPlayer.enums.morse);
	}
}
