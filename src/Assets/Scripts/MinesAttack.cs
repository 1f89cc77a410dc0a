/*
 * Resolves a fight in which one side lays mines. The defender counts as the minefield when its
 * unit class has mines; otherwise the attacker does. Damage is fixed when the mines unit attacks
 * and scales with the minefield's strength when it defends. Random extra damage is added only
 * outside simulation and only when randomising is on, and a mine-immune target deals no mines
 * damage. The result always holds two unit entries.
 */
using System.Collections.Generic;
using UnityEngine;
using static Combat;

public static class MinesAttack
{
	public static List<List<int>> Execute(Unit attacker, Hex fromHex, Hex hex, Unit defender, bool ambush, bool simulate, GameState gameState)
	{
		Unit minesUnit = attacker;
		Unit target = defender;
		if (defender.State(gameState).unitType.uClass.mines)
		{
			minesUnit = defender;
			target = attacker;
		}
		Commander com = GameCommanders.GetCommanderInRange(target, gameState);
		int minesDamage = 0;
		int defenseDamage = 0;
		if (attacker.id == minesUnit.id)
		{
			minesDamage = 10;
			defenseDamage = 30;
		}
		else
		{
			// Example: strength 60 gives 60 and 20; strength 150 is capped to 100 and gives 33.
			defenseDamage = Mathf.Min(100, minesUnit.State(gameState).strength);
			minesDamage = defenseDamage / 3;
		}
		if (!simulate && App.game.combatRandomising)
		{
			if (attacker.id == minesUnit.id)
			{
				int roll = App.game.SetState(gameState).GetNextRandomInteger(0, 5);
				minesDamage += roll;
				defenseDamage += roll * 3;
			}
			else
			{
				int roll = minesUnit.State(gameState).strength * App.game.SetState(gameState).GetNextRandomInteger(0, 11) / 100;
				minesDamage += roll;
			}
		}
		if (target.State(gameState).unitType.mineImmunity)
		{
			minesDamage = 0;
		}
		List<List<int>> results = new List<List<int>>(2);
		if (attacker.id == minesUnit.id)
		{
			results.Add(Combat.UnitResult(defender, 0, attacker, fromHex, defenseDamage));
			results.Add(Combat.UnitResult(attacker, 0, defender, defender.State(gameState).hex, minesDamage));
		}
		else
		{
			results.Add(Combat.UnitResult(attacker, 0, defender, defender.State(gameState).hex, defenseDamage));
			results.Add(Combat.UnitResult(defender, 0, attacker, fromHex, minesDamage));
		}
		return results;
	}
}
