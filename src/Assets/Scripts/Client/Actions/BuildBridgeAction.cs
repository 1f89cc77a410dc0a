/*
 * Builds a pontoon bridge on a hex using a given unit. Perform spends the unit's steps and ap,
 * removes any road bridge already on the hex, charges the bridge cost and asks GameConstructions
 * where and at what angle the bridge goes. It then adds the bridge, marks the unit's last-action
 * phase and clears pending reactions. Outside simulations it plays the building effect when
 * visible and notifies the UI; build triggers are checked in every state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class BuildBridgeAction : Action, IActionAffectsLastAction
	{
		//----------------------------------------------------------------------------

		readonly int hexId;
		readonly int unitId;

		//----------------------------------------------------------------------------

		BuildBridgeAction() : base(ActionIds.action_buildbridge)
		{
			delay = 2f;
		}

		//----------------------------------------------------------------------------

		public BuildBridgeAction(int unitId, int hexId) : this()
		{
			this.unitId = unitId;
			this.hexId = hexId;
		}

		//----------------------------------------------------------------------------

		public BuildBridgeAction(Unit unit, Hex hex) : this(unit.id, hex.id) {}

		//----------------------------------------------------------------------------

		public override List<int> ToIntList()
		{
			List<int> list = new List<int>(3);

			// The entries are the constant, the unit id and the hex id, matching the int
			// constructor's order.
			list.Add(26);
			list.Add(unitId);
			list.Add(hexId);

			return list;
		}

		//----------------------------------------------------------------------------

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			bool visible = false;
			Unit unit = App.game.scenario.GetUnitById(unitId, gameState);
			Hex hex = Map.GetHexById(hexId);
			ConstructionType constructionType = GameConstructions.GetConstructionTypeByName("pontoonbridge");

			unit.SetState(gameState).steps = 0;
			unit.SetState(gameState).ap = 0;

			// Remove pre-existing bridge if there is one
			GameConstructions.RemoveConstructionFromHex(hex, "roadbridge", gameState);

			// Pay for bridgeBuilding
			int cost = AbilityBuildBridge.GetBridgeBuildingCost();
			unit.faction.ConsumeResources(cost, gameState);

			Vector3 position;
			float angle;
			int rotation;
			// The returned position is an offset that is added to the hex's own position; angle
			// and rotation are passed through unchanged.
			GameConstructions.GetBridgePositioning(hex, out position, out angle, out rotation);

			// Perform the bridge placement
			GameConstructions.AddNewConstructionToHex(hex, constructionType, rotation, hex.position + position, angle, gameState);

			// Delay any 'last action' undo's
			unit.SetLastActionPhase(gameState);
			GameReactions.ClearReaction(gameState);

			if (checkVisibility)
			{
				// Both the unit and the hex must be visible, which is stricter than the actions
				// that accept either end.
				if (GameLOS.IsUnitVisible(unit, visibilityAlliance, gameState) && hex.State(gameState).IsVisible(visibilityAlliance))
				{
					visible = true;
				}
			}

			if (!gameState.IsSimulated())
			{
				// The effect plays only for visible builds, but the UI is notified either way.
				if (visible)
				{
					App.map.effectManager.PlayEffect("BridgeBuilding", hex.position, null);
				}

				GeneralUI.gameUI.OnBridgeBuilt(unit, hex);
			}

			GameTriggers.CheckTriggers(gameState, Trigger.events.build);

			return visible;
		}

		public override bool EquivalentTo(Action otherAction)
		{
			var otherBuildBridgeAction = otherAction as BuildBridgeAction;
			if (otherBuildBridgeAction == null)
			{
				return false;
			}
			// Equivalence compares the stored ids, not resolved objects.
			return base.EquivalentTo(otherBuildBridgeAction) &&
			       unitId == otherBuildBridgeAction.unitId &&
			       hexId == otherBuildBridgeAction.hexId;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = base.GetHashCode();
				hashCode = (hashCode * 397) ^ unitId;
				hashCode = (hashCode * 397) ^ hexId;
				return hashCode;
			}
		}
	}
}
