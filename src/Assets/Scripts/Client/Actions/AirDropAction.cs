/*
 * Lands a unit from slot 1 of its hex into slot 0 of a target hex. Outside the deploy phase a
 * random roll can make the drop drift to a random valid neighbour. If the chosen hex's slot 0 is
 * occupied, the occupant is revealed and the first free valid neighbour is used instead. If no
 * such neighbour exists, the drop fails and the unit's steps and ap are spent. A successful drop
 * switches the unit back to its original type and refuels it, then updates fog of war, capture,
 * animation and triggers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ActionsNamespace
{
	public class AirDropAction : Action, ISingleUnitAction
	{
		//----------------------------------------------------------------------------

		readonly Hex hex;
		/// <summary>
		/// Stored as object references rather than ids, so equivalence and hashing compare these
		/// exact Unit and Hex instances.
		/// </summary>
		readonly Unit unit;

		//----------------------------------------------------------------------------

		AirDropAction() : base(ActionIds.action_airdrop)
		{
			delay = 2f;
		}

		//----------------------------------------------------------------------------

		public AirDropAction(int unitId, int hexId) : this(App.game.scenario.GetUnitById(unitId, App.game.actualGameState),
		                                                   Map.GetHexById(hexId)) {}

		//----------------------------------------------------------------------------

		public AirDropAction(Unit unit, Hex hex) : this()
		{
			this.unit = unit;
			this.hex = hex;
		}

		public Unit GetUnit(GameState gameState)
		{
			return unit;
		}

		//----------------------------------------------------------------------------

		public override List<int> ToIntList()
		{
			// The entries are the leading constant, the unit id and the hex id; the int
			// constructor takes the unit id and hex id in that same order.
			List<int> list = new List<int>(2);

			list.Add(17);
			list.Add(unit.id);
			list.Add(hex.id);

			return list;
		}

		//----------------------------------------------------------------------------

		public override bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance)
		{
			bool visible        = false;
			Hex landingHex      = hex;
			var  unitType       = unit.State(gameState).unitType;

			if (!App.game.scenario.State(gameState).deployPhase)
			{
				// A roll above dropChance makes the drop drift, so raising dropChance makes drift
				// rarer.
				int dropChance = 50;

				if (gameState.GetNextRandomInteger(0, 100) > dropChance)
				{
					// A hex has at most six neighbours, so this buffer can hold every candidate;
					// only the first count entries are filled, and the random pick draws from
					// those alone.
					Hex[] neighbours = new Hex[6];
					int   count      = 0;

					Hex[] heArr = landingHex.GetNeighboursArray();
					foreach (Hex he in heArr)
					{
						if (AbilityParatrooper.IsValidAirdrop(unit, he, gameState))
						{
							neighbours[count] = he;
							count++;
						}
					}

					// If the paratroops can drift elsewhere, pick a random adjacent hex
					if (count > 0)
					{
						landingHex = neighbours[gameState.GetNextRandomInteger(0, count)];
					}
				}
			}

			// When slot 0 of the landing hex is taken, the occupant is revealed to the dropping
			// side. The replacement is then the first neighbour with an empty slot 0 that is also
			// a valid airdrop, not a random one.
			if (landingHex.State(gameState).units[0] != null)
			{
				GameLOS.RevealUnit(landingHex.State(gameState).units[0], unit.faction.alliance, gameState);
				var hexNeighbours = landingHex.GetNeighboursArray();
				landingHex = null;

				foreach (Hex neighbourHex in hexNeighbours)
				{
					if (neighbourHex.State(gameState).units[0] == null &&
					    AbilityParatrooper.IsValidAirdrop(unit, neighbourHex, gameState))
					{
						landingHex = neighbourHex;
						break;
					}
				}

				// With no free neighbour the unit stays where it was and loses its steps and ap.
				// The first occupied neighbour is revealed as well, and Perform returns false
				// whatever the visibility.
				if (landingHex == null)
				{
					unit.SetState(gameState).steps = 0;
					unit.SetState(gameState).ap    = 0;

					foreach (Hex neighbourHex in hexNeighbours)
					{
						if (neighbourHex.State(gameState).units[0] != null)
						{
							GameLOS.RevealUnit(neighbourHex.State(gameState).units[0], unit.faction.alliance, gameState);
							break;
						}
					}

					if (!gameState.IsSimulated())
					{
						GeneralUI.gameUI.OnActionFailed(unit, hex);
					}

					return false;
				}
			}

			// The occupant of slot 1 on the landing hex is saved because clearing slot 1 of the
			// previous hex would wipe it when the two are the same hex. It is put back afterwards
			// unless it is the dropping unit itself.
			var clearedTransportingUnit = landingHex.State(gameState).units[1];

			unit.SetState(gameState).SetPrevHex(unit.State(gameState).hex, gameState);
			unit.SetState(gameState).hex = landingHex;
			unit.State(gameState).prevHex.SetState(gameState).units[1] = null;
			unit.State(gameState).hex.SetState(gameState).units[0]     = unit;

			// Every alliance that can see the unit after it lands also has the landing hex
			// revealed to it.
			foreach (var alliance in App.game.scenario.alliances)
			{
				if (GameLOS.IsUnitVisible(unit, alliance, gameState))
				{
					GameLOS.RevealHex(landingHex, alliance, gameState);
				}
			}

			// The type captured before this switch is later passed to FoWChange as the old type,
			// with the original type as the new one.
			unit.SwitchTo(unit.State(gameState).originalType, gameState);

			if (clearedTransportingUnit != null && clearedTransportingUnit.id != unit.id)
			{
				landingHex.SetState(gameState).units[1] = clearedTransportingUnit;
			}

			// Fuel is refilled from the stats of the type just switched to.
			unit.SetState(gameState).fuel = unit.State(gameState).unitType.stats.fuel;

			// Outside deployment the drop costs all steps and 30 efficiency. During deployment the
			// airlift cost is credited back to the faction, offsetting what AirLiftAction charges.
			if (!App.game.scenario.State(gameState).deployPhase)
			{
				unit.SetState(gameState).steps = 0;
				unit.AddEfficiency(-30, gameState);
			}
			else
			{
				unit.faction.AddResources(AbilityParatrooper.GetAirLiftCost(), gameState);
			}

			GameLOS.FoWChange(unit.State(gameState).hex, unit.State(gameState).prevHex, unit, unit.State(gameState).originalType,
			                  unitType, unit.alliance, gameState);

			// Check for capture
			if (unit.CanCaptureHexes(gameState))
			{
				var faction = unit.faction;
				var hexes   = new List<Hex> { unit.State(gameState).hex };
				GameTerritory.CaptureHexes(faction, hexes, gameState);
			}

			// Here visibility follows the unit itself rather than either hex.
			if (checkVisibility)
			{
				if (GameLOS.IsUnitVisible(unit, visibilityAlliance, gameState))
				{
					visible = true;
				}
			}

			if (!gameState.IsSimulated())
			{
				// Unlike the move actions, this path holds only the two hex ids, with no leading
				// unit id.
				var paths = new List<List<int>>();
				paths.Add(new List<int>(2));

				paths[0].Add(unit.State(gameState).prevHex.id);
				paths[0].Add(unit.State(gameState).hex.id);

				Map.GetAnimationControl().SetAnimationSequence(AnimationControl.Types.airdrop, !visible, unit, paths);
				GeneralUI.gameUI.OnUnitSwitchType(unit, unit.State(gameState).originalType);
				GeneralUI.gameUI.OnUnitAirDrop(unit, landingHex);
			}

			GameTriggers.CheckTriggers(gameState, Trigger.events.move);

			return visible;
		}

		/// <summary>
		/// Two drops are equivalent when the base check passes and they use the same Unit and Hex
		/// objects.
		/// </summary>
		public override bool EquivalentTo(Action otherAction)
		{
			var otherAirDropAction = otherAction as AirDropAction;
			if (otherAirDropAction == null)
			{
				return false;
			}
			return base.EquivalentTo(otherAirDropAction) &&
			       Equals(unit, otherAirDropAction.unit) &&
			       Equals(hex, otherAirDropAction.hex);
		}

		/// <summary>
		/// The base hash is mixed with the unit and hex hashes by multiplying by 397 and XOR-ing.
		/// unchecked lets the multiplication wrap instead of throwing, and a null reference
		/// contributes 0.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = base.GetHashCode();
				hashCode = (hashCode * 397) ^ (unit != null ? unit.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (hex != null ? hex.GetHashCode() : 0);
				return hashCode;
			}
		}
	}
}
