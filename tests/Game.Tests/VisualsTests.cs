using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class VisualsTests
{
	// No sequence left on the animation control and the units at their idle animation
	static bool Idle(params Unit[] units)
	{
		return Map.GetAnimationControl().GetComponents<AnimationSequence>().Length == 0 && units.All(u => u.visuals.animations.action == "idle");
	}

	static void Until(Func<bool> done)
	{
		for(var t = System.Diagnostics.Stopwatch.StartNew(); t.Elapsed.TotalMinutes < 2 && !done(); )
		{
			if(Start.Texts().Contains("Continue"))
				Start.Click("Continue");
			Start.Frames(1);
		}
	}

	static float Angle(int x0, int y0, int x1, int y1)
	{
		return Functions.GetUnitVectorsAngle(Map.GetHex(x0, y0).coordinates, Map.GetHex(x1, y1).coordinates);
	}

	// The US infantry moves east from 5,5 to 6,5 and attacks the weakened German infantry on 7,5, which dies; then the turn ends and the other alliances' phases run
	static void MoveAttackAndTurn(bool counters)
	{
		bool saved = Settings.enableCounters;
		Settings.enableCounters = counters;
		try
		{
			PlayTests.ToScenario();
			Unit infantry = PlayTests.UnitAt(5, 5), enemy = PlayTests.UnitAt(7, 5);
			Assert.Equal(counters, infantry.visuals.counter != null);
			PlayTests.ClickHex(5, 5);
			PlayTests.ClickHex(6, 5);
			Until(() => Idle(infantry, enemy));
			Assert.True(Idle(infantry, enemy), "the move did not end");
			Assert.Equal(Map.GetHex(6, 5).position, infantry.visuals.transform.position);
			Assert.Equal(1, infantry.facing);
			if(!counters)
			{
				Assert.Equal(Angle(5, 5, 6, 5), infantry.visuals.visualStyle.finalRotation, 2);
				Assert.Equal(0f, Mathf.DeltaAngle(Angle(5, 5, 6, 5), infantry.visuals.models.modelId[0].transform.eulerAngles.y), 1);
			}
			enemy.Damage(enemy.state.strength - 1, App.game.actualGameState);
			PlayTests.ClickHex(7, 5);
			Until(() => Idle(infantry) && !enemy.unitObject.activeSelf);
			Assert.True(enemy.IsDead());
			Assert.True(Idle(infantry) && !enemy.unitObject.activeSelf, "the attack or the death did not end");
			Assert.Equal("none", enemy.visuals.animations.action);
			if(!counters)
				Assert.Equal(0f, Mathf.DeltaAngle(Angle(6, 5, 7, 5), infantry.visuals.models.modelId[0].transform.eulerAngles.y), 1);
			Start.Click("tooltip_end_turn");
			Until(() => App.game.scenario.state.turn == 2 && GeneralUI.gameUI.myTurn);
			Assert.Equal(2, App.game.scenario.state.turn);
			Assert.True(GeneralUI.gameUI.myTurn);
			Until(() => Idle());
			Assert.True(Idle(), "a sequence of the other phases did not end");
		}
		finally
		{
			Settings.enableCounters = saved;
		}
	}

	[Fact]
	public void AMoveAnAttackAndADeathRunToTheEndInModelModeAndTheGameGoesOn()
	{
		MoveAttackAndTurn(false);
	}

	[Fact]
	public void AMoveAnAttackAndADeathRunToTheEndInCounterModeAndTheGameGoesOn()
	{
		MoveAttackAndTurn(true);
	}

	// Snow by a trigger's weather effect: the snow follows the camera and halves the infantry's line of sight; clear weather removes it
	[Fact]
	public void AWeatherEffectPlaysAndShortensTheLineOfSight()
	{
		PlayTests.ToScenario();
		UnitType infantry = PlayTests.UnitAt(5, 5).state.unitType;
		int los = infantry.GetLOS(App.game.actualGameState);
		new TE_Weather(0, new List<int> { GameWeather.GetWeatherTypeByName("snow").id }).Execute(new Trigger());
		Start.Frames(2);
		Assert.Equal("snow", GameWeather.weatherInstance.name.Replace("(Clone)", ""));
		Assert.Same(App.map.cameraControl.transform, GameWeather.weatherInstance.transform.parent);
		Assert.Equal(Mathf.Max(1, Mathf.CeilToInt(los * 0.5f)), infantry.GetLOS(App.game.actualGameState));
		new TE_Weather(0, new List<int> { 0 }).Execute(new Trigger());
		Start.Frames(2);
		Assert.True(GameWeather.weatherInstance == null);
		Assert.Equal(los, infantry.GetLOS(App.game.actualGameState));
	}
}
