/*
 * Configures four AI air tasks, mostly by casting entries of their subTasks lists to concrete task
 * types and forwarding calls, so each class depends on a fixed index layout. For example,
 * RefuelAndRepair sits at index 3 in the attack and defend tasks and at index 1 in the patrol
 * task. At each phase start, the attack and patrol tasks drop every target class when no deployed
 * hostile unit of those classes exists. The defend task re-aims at a followed unit's current hex,
 * and the return-to-base task picks a new base when the current one is unusable. Each EditorUI
 * draws immediate-mode controls; picking a hex or unit hands a callback to the editor tools and
 * hides the settings panel until that callback shows it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using AITasks;

public partial class AirAttackNearestTask : AITask, IAirTask
{
	/// <summary>
	/// Chains to the fuller constructor with an aggression modifier of 50.0, the value used when
	/// none is given.
	/// </summary>
	public AirAttackNearestTask(AITeam team, bool stayTogether, Unit preferredRefuelCarrier, Hex preferredRefuelHex, List<int> targetUnitClassTypes) : this(team, stayTogether, preferredRefuelCarrier, preferredRefuelHex, targetUnitClassTypes, 50.0)
	{
	}

	/// <summary>
	/// In this task subTasks[0] is FollowEnemy, [1] is KillEnemyOfClassFromLimitedPositions and [3]
	/// is RefuelAndRepair; the casts throw InvalidCastException if that layout changes.
	/// </summary>
	public Hex GetPreferredRefuelHex()
	{
		return ((RefuelAndRepair)this.subTasks[3]).GetPreferredRefuelHex();
	}

	public override void InitialisePhase(GameState gameState)
	{
		// Runs before the base class each phase: if no deployed unit of a hostile alliance has one
		// of the target classes, every target class is removed from both the kill and follow
		// subtasks.
		List<int> targetUnitClasses = this.GetTargetUnitClasses();
		if (targetUnitClasses != null && targetUnitClasses.Count > 0)
		{
			bool flag = false;
			// A timeout of -1 waits without limit for the reader lock on the scenario state; the
			// finally block releases it even when a unit check throws, and the early break also
			// passes through it.
			App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
			try
			{
				foreach (Unit unit in App.game.scenario.State(gameState).units)
				{
					if (unit.faction.alliance.IsHostileToAlliance(this.team.alliance) && unit.IsDeployed(gameState) && targetUnitClasses.Contains(unit.State(gameState).unitType.uClass.id))
					{
						flag = true;
						break;
					}
				}
			}
			finally
			{
				App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
			}
			if (!flag)
			{
				// Iterates a copy because RemoveTargetUnitClass changes the kill subtask's class
				// list, which may be the very list GetUnitClasses returned.
				List<int> list = new List<int>(targetUnitClasses);
				for (int i = 0; i < list.Count; i++)
				{
					this.RemoveTargetUnitClass(list[i]);
				}
			}
		}
		base.InitialisePhase(gameState);
	}

	public override AITask Clone(AITeam newTeam)
	{
		// Rebuilds the task for another team from values read back out of the subtasks, plus the
		// stored aggression modifier.
		return new AirAttackNearestTask(newTeam, this.IsTeamStayingTogether(), this.GetPreferredRefuelCarrier(), this.GetPreferredRefuelHex(), this.GetTargetUnitClasses(), this.GetAggressionModifier());
	}

	public bool IsTeamStayingTogether()
	{
		return true;
	}

	public void SetStayTogether(bool stayTogether)
	{
	}

	public void SetFollowRange(int range)
	{
		((FollowEnemy)this.subTasks[0]).SetFollowRange(range);
	}

	public int GetFollowRange()
	{
		return ((FollowEnemy)this.subTasks[0]).GetFollowRange();
	}

	public void SetPreferredRefuelHex(Hex hex)
	{
		((RefuelAndRepair)this.subTasks[3]).SetPreferredRefuelHex(hex);
	}

	public Unit GetPreferredRefuelCarrier()
	{
		return ((RefuelAndRepair)this.subTasks[3]).GetPreferredRefuelCarrier();
	}

	public void SetPreferredRefuelCarrier(Unit unit)
	{
		((RefuelAndRepair)this.subTasks[3]).SetPreferredRefuelCarrier(unit);
	}

	/// <summary>
	/// Adds the class to the kill and follow subtasks together so they stay in step, and sets the
	/// refuel subtask's repair weight to 5 on every add; removing a class leaves that weight as it
	/// is.
	/// </summary>
	public void AddTargetUnitClass(int classId)
	{
		((KillEnemyOfClassFromLimitedPositions)this.subTasks[1]).AddUnitClass(classId);
		((FollowEnemy)this.subTasks[0]).AddUnitClass(classId);
		((RefuelAndRepair)this.subTasks[3]).SetRepairWeight(5);
	}

	public List<int> GetTargetUnitClasses()
	{
		return ((KillEnemyOfClassFromLimitedPositions)this.subTasks[1]).GetUnitClasses();
	}

	public void RemoveTargetUnitClass(int classId)
	{
		((KillEnemyOfClassFromLimitedPositions)this.subTasks[1]).RemoveUnitClass(classId);
		((FollowEnemy)this.subTasks[0]).RemoveUnitClass(classId);
	}

	/// <summary>
	/// Stores the value unclamped; only the editor callback limits it to 0..100.
	/// </summary>
	public void SetAggressionModifier(double aggressionModifier)
	{
		this.aggressionModifier = aggressionModifier;
	}

	public double GetAggressionModifier()
	{
		return this.aggressionModifier;
	}

	public override AITask EditorUI(int x, int y, int availableHeight, TriggerEffect selectedEffect, ref float scrollPos)
	{
		// Scroll content height is 120 pixels of fixed controls plus 30 per unit class toggle,
		// e.g. 8 classes give 360; the bar is drawn just right of the 240-wide view.
		int num = 120 + 30 * App.unitClasses.Count;
		scrollPos = GeneralUI.scrollBarDefault.Vertical(x + 240, y, 240, availableHeight, 0f, (float)num, scrollPos, (float)availableHeight, 5f);
		GUI.BeginScrollView(new Rect((float)x, (float)y, 240f, (float)availableHeight), new Vector2(0f, scrollPos), new Rect(0f, 0f, 240f, (float)num), GUIStyle.none, GUIStyle.none);
		// The current carrier's hex, or failing that the current refuel hex, is passed to the hex
		// selector with the callback; the settings panel stays hidden until a hex is chosen.
		if (GUI.Button(new Rect(0f, 0f, 120f, 30f), Localisation.GetLocalText("editor_set_base"), GeneralUI.instance.panelButton))
		{
			List<Hex> list = new List<Hex>();
			if (this.GetPreferredRefuelCarrier() != null)
			{
				list.Add(this.GetPreferredRefuelCarrier().state.hex);
			}
			else if (this.GetPreferredRefuelHex() != null)
			{
				list.Add(this.GetPreferredRefuelHex());
			}
			GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
			{
				// A hex whose first unit has unit class id 13 becomes the refuel carrier; any
				// other hex becomes the refuel hex.
				if (hex.state.units[0] != null && hex.state.units[0].state.unitType.uClass.id == 13)
				{
					this.SetPreferredRefuelCarrier(hex.state.units[0]);
				}
				else
				{
					this.SetPreferredRefuelHex(hex);
				}
				GeneralUI.editorUI.settingsPanel.Show();
			}, list);
			GeneralUI.editorUI.settingsPanel.Hide();
		}
		// The remove button appears only while a carrier or hex is set, and one click clears both.
		if ((this.GetPreferredRefuelCarrier() != null || this.GetPreferredRefuelHex() != null) && GUI.Button(new Rect(120f, 0f, 120f, 30f), Localisation.GetLocalText("remove"), GeneralUI.instance.panelButton))
		{
			this.SetPreferredRefuelCarrier(null);
			this.SetPreferredRefuelHex(null);
		}
		GUI.Label(new Rect(0f, 30f, 150f, 30f), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(150f, 30f, 50f, 24f), this.GetFollowRange(), delegate(int val)
		{
			this.SetFollowRange(val);
		});
		GUI.Label(new Rect(0f, 60f, 150f, 30f), Localisation.GetLocalText("editor_aggression"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect(150f, 60f, 50f, 24f), (int)this.GetAggressionModifier(), delegate(int val)
		{
			// Clamps the typed value to 0..100 before storing it as a double, e.g. 140 becomes 100
			// and -3 becomes 0.
			this.SetAggressionModifier((double)Mathf.Min(100, Mathf.Max(0, val)));
		});
		GUI.Label(new Rect(0f, 90f, 240f, 30f), Localisation.GetLocalText("editor_target"), GeneralUI.editorUI.settingsPanel.textStyle);
		List<int> targetUnitClasses = this.GetTargetUnitClasses();
		// array holds the current selection and array2 the toggle results, both indexed by unit
		// class id, so every id must be below App.unitClasses.Count or the indexing throws.
		bool[] array = new bool[App.unitClasses.Count];
		foreach (int num2 in targetUnitClasses)
		{
			array[num2] = true;
		}
		bool[] array2 = new bool[App.unitClasses.Count];
		for (int i = 0; i < App.unitClasses.Count; i++)
		{
			UnitClass unitClass = App.unitClasses[i];
			array2[unitClass.id] = array[unitClass.id];
			array2[unitClass.id] = GUI.Toggle(new Rect(0f, (float)(120 + i * 30), 240f, 30f), array2[unitClass.id], Localisation.GetLocalText("unitclass_" + unitClass.name), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
			// Add or Remove is called only for a toggle that changed, so redrawing the GUI every
			// frame does not re-add classes or keep resetting the repair weight.
			if (array[unitClass.id] != array2[unitClass.id])
			{
				if (array2[unitClass.id])
				{
					this.AddTargetUnitClass(unitClass.id);
				}
				else
				{
					this.RemoveTargetUnitClass(unitClass.id);
				}
			}
		}
		GUI.EndScrollView();
		return this;
	}

	/// <summary>
	/// Passed through Clone and shown in the editor truncated to an integer; 50.0 unless set.
	/// </summary>
	private double aggressionModifier;
}

public partial class AirDefendHexTask : AITask, IAirTask
{
	/// <summary>
	/// Defends a unit: passes a null hex together with the unit, and InitialisePhase or
	/// SetTargetUnit later derive the hex from the unit's position.
	/// </summary>
	public AirDefendHexTask(AITeam team, Unit targetUnit, int defensiveRange, Unit preferredRefuelCarrier, Hex preferredRefuelHex) : this(team, null, defensiveRange, preferredRefuelCarrier, preferredRefuelHex, targetUnit)
	{
	}

	public AirDefendHexTask(AITeam team, Hex targetHex, List<Hex> defensivePositions, int defensiveRange, Unit preferredRefuelCarrier, Hex preferredRefuelHex) : this(team, targetHex, defensiveRange, preferredRefuelCarrier, preferredRefuelHex, null)
	{
	}

	/// <summary>
	/// True if the unit is on the map, or if it is alive and carried by a unit that is on the map.
	/// </summary>
	public bool IsDeployedOrCarried(Unit unit, GameState gameState)
	{
		return unit.IsDeployed(gameState) || (unit.IsAlive(gameState) && unit.State(gameState).carriedBy != null && unit.State(gameState).carriedBy.IsDeployed(gameState));
	}

	/// <summary>
	/// Returns the unit's own hex when deployed, otherwise its carrier's hex when that carrier is
	/// deployed, otherwise null.
	/// </summary>
	public Hex GetTargetUnitHex(Unit unit, GameState gameState)
	{
		if (unit.IsDeployed(gameState))
		{
			return unit.State(gameState).hex;
		}
		Unit unit2 = unit.State(gameState).carriedBy;
		if (unit2 != null && unit2.IsDeployed(gameState))
		{
			return unit2.State(gameState).hex;
		}
		return null;
	}

	/// <summary>
	/// Here subTasks[0] is KillEnemyFromLimitedPositionsNearHex, [1] is FollowEnemyNearHex and [3]
	/// is RefuelAndRepair; [4] is a GoToHex that exists only while a target unit is being followed.
	/// </summary>
	public Hex GetPreferredRefuelHex()
	{
		return ((RefuelAndRepair)this.subTasks[3]).GetPreferredRefuelHex();
	}

	public override AITask Clone(AITeam newTeam)
	{
		// GetTarget returns null while the target unit is deployed or carried, so such a clone
		// starts with a null hex and gets its hex from the unit.
		return new AirDefendHexTask(newTeam, this.GetTarget(), this.GetDefensiveRange(), this.GetPreferredRefuelCarrier(), this.GetPreferredRefuelHex(), this.targetUnit);
	}

	public override void InitialisePhase(GameState gameState)
	{
		// Each phase re-centres the hex-based subtasks on the target unit's current hex. When the
		// unit is neither deployed nor carried, the scramble centre is cleared and the GoToHex at
		// index 4 is dropped, while the kill and follow subtasks keep their last hex.
		if (this.targetUnit != null)
		{
			if (this.IsDeployedOrCarried(this.targetUnit, gameState))
			{
				this.SetTarget(this.GetTargetUnitHex(this.targetUnit, gameState));
			}
			else if (this.subTasks.Count == 5)
			{
				((RefuelAndRepair)this.subTasks[3]).SetScrambleCentre(null);
				this.subTasks.RemoveAt(4);
			}
		}
		base.InitialisePhase(gameState);
	}

	public Unit GetTargetUnit()
	{
		return this.targetUnit;
	}

	public void SetTargetUnit(Unit unit)
	{
		this.targetUnit = unit;
		// Uses the actual game state rather than a phase state, so the hex comes from where the
		// unit is now.
		if (this.targetUnit != null && this.IsDeployedOrCarried(this.targetUnit, App.game.actualGameState))
		{
			this.SetTarget(this.GetTargetUnitHex(this.targetUnit, App.game.actualGameState));
		}
	}

	public Hex GetTarget()
	{
		// While a target unit is on the map the hex is reported as null, because the target
		// follows the unit.
		if (this.targetUnit != null && this.IsDeployedOrCarried(this.targetUnit, App.game.actualGameState))
		{
			return null;
		}
		return ((KillEnemyFromLimitedPositionsNearHex)this.subTasks[0]).GetTarget();
	}

	/// <summary>
	/// Pushes the hex to the kill subtask, the follow subtask and the refuel scramble centre. With
	/// a target unit it also makes sure a GoToHex of weight 0.004 exists at index 4, which assumes
	/// the list holds exactly four subtasks before AddSubTask appends one.
	/// </summary>
	public void SetTarget(Hex hex)
	{
		((KillEnemyFromLimitedPositionsNearHex)this.subTasks[0]).SetTarget(hex);
		((FollowEnemyNearHex)this.subTasks[1]).SetHex(hex);
		((RefuelAndRepair)this.subTasks[3]).SetScrambleCentre(hex);
		if (this.targetUnit != null)
		{
			if (this.subTasks.Count < 5)
			{
				this.AddSubTask(new GoToHex(0.004, hex));
			}
			((GoToHex)this.subTasks[4]).SetTarget(hex);
		}
	}

	public int GetDefensiveRange()
	{
		return ((KillEnemyFromLimitedPositionsNearHex)this.subTasks[0]).GetRange();
	}

	/// <summary>
	/// Keeps the kill range and the follow range equal.
	/// </summary>
	public void SetDefensiveRange(int range)
	{
		((KillEnemyFromLimitedPositionsNearHex)this.subTasks[0]).SetRange(range);
		((FollowEnemyNearHex)this.subTasks[1]).SetFollowRange(range);
	}

	public void SetPreferredRefuelHex(Hex hex)
	{
		((RefuelAndRepair)this.subTasks[3]).SetPreferredRefuelHex(hex);
	}

	public Unit GetPreferredRefuelCarrier()
	{
		return ((RefuelAndRepair)this.subTasks[3]).GetPreferredRefuelCarrier();
	}

	public void SetPreferredRefuelCarrier(Unit unit)
	{
		((RefuelAndRepair)this.subTasks[3]).SetPreferredRefuelCarrier(unit);
	}

	public override AITask EditorUI(int x, int y, int height, TriggerEffect selectedEffect, ref float scrollPos)
	{
		if (GUI.Button(new Rect((float)x, (float)y, 120f, 30f), Localisation.GetLocalText("editor_set_base"), GeneralUI.instance.panelButton))
		{
			List<Hex> list = new List<Hex>();
			if (this.GetPreferredRefuelCarrier() != null)
			{
				list.Add(this.GetPreferredRefuelCarrier().state.hex);
			}
			else if (this.GetPreferredRefuelHex() != null)
			{
				list.Add(this.GetPreferredRefuelHex());
			}
			GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
			{
				if (hex.state.units[0] != null && hex.state.units[0].state.unitType.uClass.id == 13)
				{
					this.SetPreferredRefuelCarrier(hex.state.units[0]);
				}
				else
				{
					this.SetPreferredRefuelHex(hex);
				}
				GeneralUI.editorUI.settingsPanel.Show();
			}, list);
			GeneralUI.editorUI.settingsPanel.Hide();
		}
		if (this.GetPreferredRefuelCarrier() != null || this.GetPreferredRefuelHex() != null)
		{
			if (GUI.Button(new Rect((float)(x + 120), (float)y, 120f, 30f), Localisation.GetLocalText("remove"), GeneralUI.instance.panelButton))
			{
				this.SetPreferredRefuelCarrier(null);
				this.SetPreferredRefuelHex(null);
			}
		}
		// Target hex and target unit use different selectors; picking a unit calls SetTargetUnit,
		// which re-targets the hex at once if the unit is on the map.
		if (GUI.Button(new Rect((float)x, (float)(y + 60), 100f, 30f), Localisation.GetLocalText("target_hex"), GeneralUI.instance.panelButton))
		{
			List<Hex> list2 = new List<Hex>();
			if (this.GetTarget() != null)
			{
				list2.Add(this.GetTarget());
			}
			GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
			{
				this.SetTarget(hex);
				GeneralUI.editorUI.settingsPanel.Show();
			}, list2);
			GeneralUI.editorUI.settingsPanel.Hide();
		}
		if (GUI.Button(new Rect((float)(x + 100), (float)(y + 60), 100f, 30f), Localisation.GetLocalText("target_unit"), GeneralUI.instance.panelButton))
		{
			List<Unit> list3 = new List<Unit>();
			if (this.GetTargetUnit() != null)
			{
				list3.Add(this.GetTargetUnit());
			}
			GeneralUI.editorUI.tools.SetUnitSelectFunc(delegate(Unit unit)
			{
				this.SetTargetUnit(unit);
				GeneralUI.editorUI.settingsPanel.Show();
			}, list3);
			GeneralUI.editorUI.settingsPanel.Hide();
		}
		GUI.Label(new Rect((float)x, (float)(y + 90), 200f, 30f), Localisation.GetLocalText("editor_distance"), GeneralUI.editorUI.settingsPanel.textStyle);
		EditBox.EditIntButton(new Rect((float)x, (float)(y + 120), 200f, 24f), this.GetDefensiveRange(), delegate(int val)
		{
			this.SetDefensiveRange(val);
		});
		return this;
	}

	/// <summary>
	/// Unit whose position sets the defended hex; null when a fixed hex is defended.
	/// </summary>
	protected Unit targetUnit;
}

public partial class AirPatrolTask : AITask, IAirTask
{
	/// <summary>
	/// Chains to the fuller constructor with an aggression modifier of 50.0.
	/// </summary>
	public AirPatrolTask(AITeam team, List<Hex> patrolPoints, int currentPatrolPointIndex, List<int> targetUnitClassTypes, Unit preferredRefuelCarrier, Hex preferredRefuelHex, bool passive) : this(team, patrolPoints, currentPatrolPointIndex, targetUnitClassTypes, preferredRefuelCarrier, preferredRefuelHex, passive, 50.0)
	{
	}

	/// <summary>
	/// Here subTasks[0] is Patrol, [1] is RefuelAndRepair and [4] is the kill subtask, which exists
	/// only while the task is not passive; antiSubTasks[1] is its paired StayAlive.
	/// </summary>
	public Hex GetPreferredRefuelHex()
	{
		return ((RefuelAndRepair)this.subTasks[1]).GetPreferredRefuelHex();
	}

	public override void InitialisePhase(GameState gameState)
	{
		// A passive task returns an empty list here, so the pruning below is skipped.
		List<int> targetUnitClasses = this.GetTargetUnitClasses();
		if (targetUnitClasses != null && targetUnitClasses.Count > 0)
		{
			bool flag = false;
			App.game.scenario.State(gameState).rwl.AcquireReaderLock(-1);
			try
			{
				foreach (Unit unit in App.game.scenario.State(gameState).units)
				{
					if (unit.faction.alliance.IsHostileToAlliance(this.team.alliance) && unit.IsDeployed(gameState) && targetUnitClasses.Contains(unit.State(gameState).unitType.uClass.id))
					{
						flag = true;
						break;
					}
				}
			}
			finally
			{
				App.game.scenario.State(gameState).rwl.ReleaseReaderLock();
			}
			if (!flag)
			{
				List<int> list = new List<int>(targetUnitClasses);
				for (int i = 0; i < list.Count; i++)
				{
					this.RemoveTargetUnitClass(list[i]);
				}
			}
		}
		base.InitialisePhase(gameState);
	}

	public override AITask Clone(AITeam newTeam)
	{
		return new AirPatrolTask(newTeam, this.GetPatrolPoints(), this.GetCurrentPatrolPointIndex(), this.GetTargetUnitClasses(), this.GetPreferredRefuelCarrier(), this.GetPreferredRefuelHex(), this.GetPassive(), this.aggressionModifier);
	}

	public void AddPatrolPoint(Hex hex)
	{
		((Patrol)this.subTasks[0]).AddPatrolPoint(hex);
	}

	public List<Hex> GetPatrolPoints()
	{
		return ((Patrol)this.subTasks[0]).GetPatrolPoints();
	}

	public int GetCurrentPatrolPointIndex()
	{
		return ((Patrol)this.subTasks[0]).GetCurrentPatrolPointIndex();
	}

	public void RemovePatrolPoint(Hex hex)
	{
		((Patrol)this.subTasks[0]).RemovePatrolPoint(hex);
	}

	public void ClearPatrolPoints()
	{
		((Patrol)this.subTasks[0]).ClearPatrolPoints();
	}

	public void AddTargetUnitClass(int classId)
	{
		((KillEnemyOfClassFromLimitedPositions)this.subTasks[4]).AddUnitClass(classId);
	}

	/// <summary>
	/// Passive tasks report no targets, which avoids reading index 4 after SetPassive has removed
	/// it.
	/// </summary>
	public List<int> GetTargetUnitClasses()
	{
		if (this.passive)
		{
			return new List<int>();
		}
		return ((KillEnemyOfClassFromLimitedPositions)this.subTasks[4]).GetUnitClasses();
	}

	public void RemoveTargetUnitClass(int classId)
	{
		((KillEnemyOfClassFromLimitedPositions)this.subTasks[4]).RemoveUnitClass(classId);
	}

	public void SetPreferredRefuelHex(Hex hex)
	{
		((RefuelAndRepair)this.subTasks[1]).SetPreferredRefuelHex(hex);
	}

	public Unit GetPreferredRefuelCarrier()
	{
		return ((RefuelAndRepair)this.subTasks[1]).GetPreferredRefuelCarrier();
	}

	public void SetPreferredRefuelCarrier(Unit unit)
	{
		((RefuelAndRepair)this.subTasks[1]).SetPreferredRefuelCarrier(unit);
	}

	public void SetPassive(bool passive)
	{
		// The change check matters because EditorUI calls this every frame with the toggle value.
		// Going passive removes the kill subtask and its StayAlive anti-subtask. Going active
		// appends new ones with weight 4.0 and an empty class list, so earlier target classes are
		// not restored.
		if (this.passive != passive)
		{
			this.passive = passive;
			if (passive)
			{
				this.subTasks.RemoveAt(4);
				this.antiSubTasks.RemoveAt(1);
				return;
			}
			this.AddSubTask(new KillEnemyOfClassFromLimitedPositions(4.0, new List<int>()));
			this.AddAntiSubTask(new EnemyTasks.StayAlive(4.0));
		}
	}

	public bool GetPassive()
	{
		return this.passive;
	}

	public void SetAggressionModifier(double aggressionModifier)
	{
		this.aggressionModifier = aggressionModifier;
	}

	public double GetAggressionModifier()
	{
		return this.aggressionModifier;
	}

	public override AITask EditorUI(int x, int y, int availableHeight, TriggerEffect selectedEffect, ref float scrollPos)
	{
		// 150 pixels of fixed controls plus 30 per class toggle; the passive toggle adds one
		// 30-pixel row compared with the attack task's layout.
		int num = 150 + 30 * App.unitClasses.Count;
		scrollPos = GeneralUI.scrollBarDefault.Vertical(x + 240, y, 240, availableHeight, 0f, (float)num, scrollPos, (float)availableHeight, 5f);
		GUI.BeginScrollView(new Rect((float)x, (float)y, 240f, (float)availableHeight), new Vector2(0f, scrollPos), new Rect(0f, 0f, 240f, (float)num), GUIStyle.none, GUIStyle.none);
		if (GUI.Button(new Rect(0f, 0f, 120f, 30f), Localisation.GetLocalText("editor_set_base"), GeneralUI.instance.panelButton))
		{
			List<Hex> list = new List<Hex>();
			if (this.GetPreferredRefuelCarrier() != null)
			{
				list.Add(this.GetPreferredRefuelCarrier().state.hex);
			}
			else if (this.GetPreferredRefuelHex() != null)
			{
				list.Add(this.GetPreferredRefuelHex());
			}
			GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
			{
				if (hex.state.units[0] != null && hex.state.units[0].state.unitType.uClass.id == 13)
				{
					this.SetPreferredRefuelCarrier(hex.state.units[0]);
				}
				else
				{
					this.SetPreferredRefuelHex(hex);
				}
				GeneralUI.editorUI.settingsPanel.Show();
			}, list);
			GeneralUI.editorUI.settingsPanel.Hide();
		}
		if ((this.GetPreferredRefuelCarrier() != null || this.GetPreferredRefuelHex() != null) && GUI.Button(new Rect(120f, 0f, 120f, 30f), Localisation.GetLocalText("remove"), GeneralUI.instance.panelButton))
		{
			this.SetPreferredRefuelCarrier(null);
			this.SetPreferredRefuelHex(null);
		}
		GUI.Label(new Rect(0f, 30f, 240f, 30f), Localisation.GetLocalText("editor_patrol_points"), GeneralUI.editorUI.settingsPanel.textStyle);
		List<Hex> patrolPoints = this.GetPatrolPoints();
		// The add and remove buttons both hand the current patrol points to the selector; the
		// chosen hex is then added or removed.
		if (GUI.Button(new Rect(0f, 60f, 80f, 30f), Localisation.GetLocalText("add"), GeneralUI.instance.panelButton))
		{
			GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
			{
				this.AddPatrolPoint(hex);
				GeneralUI.editorUI.settingsPanel.Show();
			}, patrolPoints);
			GeneralUI.editorUI.settingsPanel.Hide();
		}
		if (patrolPoints.Count > 0)
		{
			if (GUI.Button(new Rect(80f, 60f, 80f, 30f), Localisation.GetLocalText("remove"), GeneralUI.instance.panelButton))
			{
				GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
				{
					this.RemovePatrolPoint(hex);
					GeneralUI.editorUI.settingsPanel.Show();
				}, patrolPoints);
				GeneralUI.editorUI.settingsPanel.Hide();
			}
			if (GUI.Button(new Rect(160f, 60f, 80f, 30f), Localisation.GetLocalText("remove_all"), GeneralUI.instance.panelButton))
			{
				this.ClearPatrolPoints();
			}
		}
		this.SetPassive(GUI.Toggle(new Rect(0f, 90f, 240f, 30f), this.GetPassive(), Localisation.GetLocalText("editor_passive"), GeneralUI.editorUI.settingsPanel.checkBoxStyle));
		// Target class toggles are drawn only for an active patrol, using the same
		// class-id-indexed arrays and change-only calls as the attack task.
		if (!this.GetPassive())
		{
			GUI.Label(new Rect(0f, 120f, 240f, 30f), Localisation.GetLocalText("editor_target"), GeneralUI.editorUI.settingsPanel.textStyle);
			bool[] array = new bool[App.unitClasses.Count];
			List<int> targetUnitClasses = this.GetTargetUnitClasses();
			foreach (int num2 in targetUnitClasses)
			{
				array[num2] = true;
			}
			bool[] array2 = new bool[App.unitClasses.Count];
			for (int i = 0; i < App.unitClasses.Count; i++)
			{
				UnitClass unitClass = App.unitClasses[i];
				array2[unitClass.id] = array[unitClass.id];
				array2[unitClass.id] = GUI.Toggle(new Rect(0f, (float)(150 + i * 30), 240f, 30f), array2[unitClass.id], Localisation.GetLocalText("unitclass_" + unitClass.name), GeneralUI.editorUI.settingsPanel.checkBoxStyle);
				if (array[unitClass.id] != array2[unitClass.id])
				{
					if (array2[unitClass.id])
					{
						this.AddTargetUnitClass(unitClass.id);
					}
					else
					{
						this.RemoveTargetUnitClass(unitClass.id);
					}
				}
			}
		}
		GUI.EndScrollView();
		return this;
	}

	private double aggressionModifier;

	/// <summary>
	/// Mirrors whether the kill subtask and StayAlive anti-subtask are present; SetPassive changes
	/// it together with those lists.
	/// </summary>
	protected bool passive;
}

public partial class AirReturnToBaseTask : AITask, IAirTask
{
	/// <summary>
	/// subTasks[1] is either a GoToHex or a GoToUnit, matched by exact runtime type; the getter for
	/// the other kind returns null.
	/// </summary>
	public Hex GetPreferredRefuelHex()
	{
		if (this.subTasks[1].GetType() == typeof(GoToHex))
		{
			return ((GoToHex)this.subTasks[1]).GetTarget();
		}
		return null;
	}

	public override void InitialisePhase(GameState gameState)
	{
		// Picks a new base when the carrier is not deployed, when no base is set, or when the
		// refuel hex belongs to another alliance and has no exit point valid both for this
		// alliance and for aircraft.
		if ((this.preferredRefuelCarrier != null && !this.preferredRefuelCarrier.IsDeployed(gameState)) || ((this.preferredRefuelCarrier == null && this.preferredRefuelHex == null) || (this.preferredRefuelHex != null && this.preferredRefuelHex.State(gameState).faction.alliance.id != this.team.alliance.id && (this.preferredRefuelHex.exitPoint == null || !this.preferredRefuelHex.exitPoint.IsValidForAlliance(this.team.alliance) || !this.preferredRefuelHex.exitPoint.IsValidForAircraft()))))
		{
			this.UpdateTargetHex(gameState);
		}
		base.InitialisePhase(gameState);
	}

	protected void UpdateTargetHex(GameState gameState)
	{
		// Builds a throwaway RefuelAndRepair for this team and lets its UpdateTargetHex choose; a
		// chosen carrier wins, otherwise whatever hex it reports is stored.
		RefuelAndRepair refuelAndRepair = new RefuelAndRepair(1.0, 1.0, this.preferredRefuelCarrier, this.preferredRefuelHex, 5, Map.GetHex(1, 1));
		refuelAndRepair.SetTeam(this.team);
		refuelAndRepair.UpdateTargetHex(gameState);
		Unit preferredRefuelCarrier = refuelAndRepair.GetPreferredRefuelCarrier();
		if (preferredRefuelCarrier != null)
		{
			this.SetPreferredRefuelCarrier(preferredRefuelCarrier);
			return;
		}
		this.SetPreferredRefuelHex(refuelAndRepair.GetPreferredRefuelHex());
	}

	public override AITask Clone(AITeam newTeam)
	{
		return new AirReturnToBaseTask(newTeam, this.GetPreferredRefuelCarrier(), this.GetPreferredRefuelHex());
	}

	/// <summary>
	/// Choosing a hex clears the carrier. If subTasks[1] is a GoToUnit, it is replaced by a GoToHex
	/// of weight 10, which needs the team set explicitly because it was not added through
	/// AddSubTask.
	/// </summary>
	public void SetPreferredRefuelHex(Hex hex)
	{
		this.preferredRefuelHex = hex;
		this.preferredRefuelCarrier = null;
		if (this.subTasks[1].GetType() == typeof(GoToHex))
		{
			((GoToHex)this.subTasks[1]).SetTarget(hex);
			return;
		}
		this.subTasks[1] = new GoToHex(10.0, hex);
		this.subTasks[1].SetTeam(this.team);
	}

	public Unit GetPreferredRefuelCarrier()
	{
		if (this.subTasks[1].GetType() == typeof(GoToUnit))
		{
			return ((GoToUnit)this.subTasks[1]).GetTargetUnit();
		}
		return null;
	}

	public void SetPreferredRefuelCarrier(Unit unit)
	{
		// A null carrier is only logged and changes nothing; the editor's remove button relies on
		// the following SetPreferredRefuelHex(null) to clear both fields.
		if (unit == null)
		{
			Debug.Log("Null unit passed to SetPreferredRefuelCarrier, will default to null preferred refuel hex.");
			return;
		}
		this.preferredRefuelCarrier = unit;
		this.preferredRefuelHex = null;
		if (this.subTasks[1].GetType() == typeof(GoToUnit))
		{
			((GoToUnit)this.subTasks[1]).SetTargetUnit(unit);
			return;
		}
		this.subTasks[1] = new GoToUnit(10.0, unit);
		this.subTasks[1].SetTeam(this.team);
	}

	public override AITask EditorUI(int x, int y, int height, TriggerEffect selectedEffect, ref float scrollPos)
	{
		if (GUI.Button(new Rect((float)x, (float)y, 120f, 30f), Localisation.GetLocalText("editor_set_base"), GeneralUI.instance.panelButton))
		{
			List<Hex> list = new List<Hex>();
			if (this.GetPreferredRefuelCarrier() != null)
			{
				list.Add(this.GetPreferredRefuelCarrier().state.hex);
			}
			else if (this.GetPreferredRefuelHex() != null)
			{
				list.Add(this.GetPreferredRefuelHex());
			}
			GeneralUI.editorUI.tools.SetHexSelectFunc(delegate(Hex hex)
			{
				if (hex.state.units[0] != null && hex.state.units[0].state.unitType.uClass.id == 13)
				{
					this.SetPreferredRefuelCarrier(hex.state.units[0]);
				}
				else
				{
					this.SetPreferredRefuelHex(hex);
				}
				GeneralUI.editorUI.settingsPanel.Show();
			}, list);
			GeneralUI.editorUI.settingsPanel.Hide();
		}
		if (this.GetPreferredRefuelCarrier() != null || this.GetPreferredRefuelHex() != null)
		{
			if (GUI.Button(new Rect((float)(x + 120), (float)y, 120f, 30f), Localisation.GetLocalText("remove"), GeneralUI.instance.panelButton))
			{
				this.SetPreferredRefuelCarrier(null);
				this.SetPreferredRefuelHex(null);
			}
		}
		return this;
	}

	/// <summary>
	/// Base choice checked by InitialisePhase; each setter clears the other field when it sets its
	/// own.
	/// </summary>
	private Unit preferredRefuelCarrier;

	private Hex preferredRefuelHex;
}
