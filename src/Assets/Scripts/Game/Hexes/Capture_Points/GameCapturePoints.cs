using System.Collections.Generic;
using UnityEngine;

public static class GameCapturePoints
{
	public const int captureTime = 3;

	public static void Add(Hex hex, int victoryPoint)
	{
		if (hex.capturePoint != null)
		{
			hex.capturePoint.victoryPoint = victoryPoint;
			if (hex.capturePoint.capturePointObject != null)
			{
				hex.capturePoint.UpdateType();
			}
			return;
		}

		CapturePoint capturePoint = new CapturePoint();
		capturePoint.hex = hex;
		capturePoint.victoryPoint = victoryPoint;
		hex.capturePoint = capturePoint;
		App.game.scenario.capturePoints.Add(capturePoint);

		if (App.map != null && App.map.capturePointObjects != null)
		{
			GameObject capturePointObject = (GameObject)Object.Instantiate(App.map.capturePointObjects[victoryPoint], hex.position, Quaternion.identity);
			capturePoint.capturePointObject = capturePointObject.GetComponent<CapturePointMonoObject>();
			capturePoint.capturePointObject.capturePoint = capturePoint;
		}
	}

	public static void Remove(Hex hex)
	{
		CapturePoint capturePoint = hex.capturePoint;
		if (capturePoint == null)
		{
			return;
		}
		if (capturePoint.capturePointObject != null)
		{
			Object.Destroy(capturePoint.capturePointObject.gameObject);
		}
		App.game.scenario.capturePoints.Remove(capturePoint);
		hex.capturePoint = null;
	}

	public static void ResetCapturePoint(CapturePoint capturePoint, GameState gameState)
	{
		IReadOnlyHexState hexState = capturePoint.hex.State(gameState);
		if (App.mode == App.modes.editor || hexState.previousFaction == null || hexState.previousFaction.alliance.id == hexState.faction.alliance.id)
		{
			capturePoint.hex.SetState(gameState).captureTime = 0;
		}
		else
		{
			capturePoint.hex.SetState(gameState).captureTime = captureTime;
		}
		if (!gameState.IsSimulated() && capturePoint.capturePointObject != null)
		{
			capturePoint.UpdateFlag();
		}
	}

	public static bool WillVPAutoRevert(CapturePoint capturePoint, GameState gameState)
	{
		if (capturePoint == null)
		{
			return false;
		}
		IReadOnlyHexState hexState = capturePoint.hex.State(gameState);
		if (hexState.captureTime == 0 || hexState.previousFaction == null || !hexState.previousFaction.alliance.IsHostileToAlliance(hexState.faction.alliance))
		{
			return false;
		}
		Unit unit = hexState.units[0];
		return unit == null || !unit.faction.alliance.IsAlliedToAlliance(hexState.faction.alliance);
	}

	public static void OnPhaseStart(Alliance alliance, GameState gameState)
	{
		List<CapturePoint> capturePoints = App.game.scenario.capturePoints;
		for (int i = 0; i < capturePoints.Count; i++)
		{
			CapturePoint capturePoint = capturePoints[i];
			IReadOnlyHexState hexState = capturePoint.hex.State(gameState);
			if (hexState.captureTime == 0 || hexState.faction.alliance.id != alliance.id)
			{
				continue;
			}
			if (WillVPAutoRevert(capturePoint, gameState))
			{
				GameTerritory.CaptureHexes(hexState.previousFaction, new List<Hex> { capturePoint.hex }, gameState, false, true);
				capturePoint.hex.SetState(gameState).captureTime = 0;
			}
			else
			{
				capturePoint.hex.SetState(gameState).captureTime = hexState.captureTime - 1;
			}
			if (!gameState.IsSimulated() && capturePoint.capturePointObject != null)
			{
				capturePoint.UpdateFlag();
			}
		}
	}
}
