using System;
using System.Collections.Generic;
using ActionsNamespace;
using Action = ActionsNamespace.Action;

public class Actions
{
    public static void RandomSeed(int seed)
    {
        var id = new List<int> {(int)ActionIds.action_seed, seed};
        AddActionAndExecuteInstantly(id);
    }

    public static void EndPhase()
    {
        var id = new List<int> {(int)ActionIds.action_turn};
        AddActionAndExecuteInstantly(id);
    }

    public static void MoveUnit(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_move, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void AutoMoveUnit(Unit unit)
    {
        var action = Pathfinding.GetMoveTowardsTarget(unit, unit.destination, App.game.actualGameState);
        if (action != null)
            AddActionAndExecuteInstantly(action.ToIntList());
    }

    public static void TransportUnit(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_transport, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void SurfaceMoveUnit(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_surfaceMove, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void RailMoveUnit(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_railmove, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void SwapUnit(Unit unit1, Unit unit2)
    {
        var id = new List<int> {(int)ActionIds.action_swap, unit1.id, unit2.id};
        AddActionAndExecuteInstantly(id, new List<Unit>{unit1, unit2});
    }

    public static void AdvanceUnit(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_advance, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void AttackUnit(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_attack, unit.id, hex.id, 0};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void EmbarkUnit(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_embark, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void DisembarkUnit(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_disembark, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void PurchaseUnit(Faction faction, UnitType unitType, UnitType transportType, int core)
    {
        int tranId = transportType == null ? -1 : transportType.id;
        var id = new List<int> { (int) ActionIds.action_purchase, faction.id, unitType.id, tranId, core };
        AddActionAndExecuteInstantly(id);
    }

    public static void DeployUnit(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_deploy, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void UndeployUnit(Unit unit)
    {
        var id = new List<int> { (int)ActionIds.action_undeploy, unit.id };
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void StoreUnit(Unit unit, Unit carrier)
    {
        var id = new List<int> { (int)ActionIds.action_storeInside, unit.id, carrier.id };
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void AttachCommander(Commander commander, Unit unit)
    {
        var id = new List<int> { (int)ActionIds.action_attach, commander.id, unit.id };
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void DetachCommander(Commander commander)
    {
        var id = new List<int> { (int)ActionIds.action_detach, commander.id };
        AddActionAndExecuteInstantly(id);
    }

    public static void LayMines(Unit unit, Hex hex)
    {
        var id = new List<int> { (int)ActionIds.action_minelaying, unit.id, hex.id };
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void TunnelMove(Unit unit, Hex hex)
    {
        var id = new List<int> { (int)ActionIds.action_tunnel, unit.id, hex.id };
        AddActionAndExecuteInstantly(id, unit);
    }


    public static void SwitchUnitType(Unit unit, UnitType unitType, AbilitySwitch.types switchType)
    {
        var id = new List<int> { (int)ActionIds.action_switch, unit.id, unitType.id, (int)switchType };
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void RepairUnit(Unit unit, bool elite)
    {
        var id = new List<int> {(int)ActionIds.action_repair, unit.id, Convert.ToInt32(elite), 0};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void UpgradeUnit(Unit unit, UnitType unitType, UnitType transportType)
    {
        int tranId = transportType == null ? -1 : transportType.id;
        var id = new List<int> {(int)ActionIds.action_upgrade, unit.id, unitType.id, tranId};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void EnterWaterHex(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_enterwater, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void ExitWaterHex(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_exitwater, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void UnitAirLift(Unit unit)
    {
        var id = new List<int> {(int)ActionIds.action_airlift, unit.id};
        AddActionAndExecuteInstantly(id, unit);
    }


    public static void UnitAirDrop(Unit unit, Hex hex)
    {
        var id = new List<int> { (int)ActionIds.action_airdrop, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void UnitUpArmour(Unit unit)
    {
        var id = new List<int> { (int)ActionIds.action_uparmour, unit.id };
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void UnitClearMines(Unit unit, Hex hex)
    {
        var id = new List<int> {(int) ActionIds.action_mineclearing, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void DisbandUnit(Unit unit)
    {
        var id = new List<int> {(int) ActionIds.action_disband, unit.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void ReviveUnit(Unit unit)
    {
        ReviveUnit(unit, unit.state.unitType, null);
    }


    public static void ReviveUnit(Unit unit, UnitType unitType, UnitType transportType)
    {
        int tranId = transportType == null ? -1 : transportType.id;
        var id = new List<int> {(int)ActionIds.action_revive, unit.id, unitType.id, tranId};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void AttachOhka(Unit unit)
    {
        var id = new List<int> {(int)ActionIds.action_attachOhka, unit.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void DetachOhka(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_detachOhka, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void CarrierLanding(Unit unit, Hex landingPlace)
    {
        var id = new List<int> {(int)ActionIds.action_carrierLand, unit.id, landingPlace.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void DestroyBridge(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_destroybridge, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void BuildBridge(Unit unit, Hex hex)
    {
        var id = new List<int> {(int)ActionIds.action_buildbridge, unit.id, hex.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void TorpedoLaunch(Unit unit, Unit target)
    {
        var id = new List<int> {(int)ActionIds.action_torpedo, unit.id, target.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void BombardHex(Unit unit, Hex target)
    {
        var id = new List<int> { (int)ActionIds.action_attack, unit.id, target.id, 2 };
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void SpecialOperations(Unit unit, Hex target)
    {
        var id = new List<int> { (int)ActionIds.action_attack, unit.id, target.id, 3 };
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void HealUnit(Unit unit, Unit target)
    {
        var id = new List<int> {(int)ActionIds.action_heal, unit.id, target.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void FireAA(Unit unit, Hex target)
    {
        var id = new List<int> { (int)ActionIds.action_attack, unit.id, target.id, 4 };
        AddActionAndExecuteInstantly(id, unit);
    }


    public static void SonarPulse(Unit unit)
    {
        var id = new List<int> {(int)ActionIds.action_sonarPulse, unit.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void ASW(Unit unit, Hex target)
    {
        var id = new List<int> {(int)ActionIds.action_asw, unit.id, target.id};
        AddActionAndExecuteInstantly(id, unit);
    }


    public static void ConstructUnit(Unit unit, Hex escape, UnitType constructUnit)
    {
        var id = new List<int> { (int)ActionIds.action_constructUnit, unit.id, escape.id, constructUnit.id };
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void RepairWounds(Unit unit)
    {
        var id = new List<int> {(int) ActionIds.action_repairWounds, unit.id};
        AddActionAndExecuteInstantly(id, unit);
    }

    public static void DialogTrigger(Trigger trigger)
    {
        var id = new List<int> {(int)ActionIds.action_dialog_trigger, trigger.id};
        AddActionAndExecuteInstantly(id);
    }

    public static void AddActionAndExecuteInstantly(List<int> data){
        AddActionAndExecuteInstantly(data, new List<Unit>());
    }
    
    public static void AddActionAndExecuteInstantly(List<int> data, Unit unit){
        AddActionAndExecuteInstantly(data, new List<Unit>{unit});
    }

    public static void AddActionAndExecuteInstantly(List<int> data, List<Unit> units)
    {
        if (units != null && units.Count > 0)
        {
            foreach (var unit in units)
            {
                unit.destination = null;
            }
        }

        ActionManager.AddAction(data);
        ActionManager.PlaybackNext();
    }
}

namespace ActionsNamespace
{
    public abstract class Action
    {
        protected readonly ActionIds id;
        protected float delay;
        protected DateTime startTime;

        public abstract bool Perform(GameState gameState, bool checkVisibility, Alliance visibilityAlliance);
        public abstract List<int> ToIntList(); //to be used for serialisation

        protected Action(ActionIds id)
        {
            this.id = id;
        }

        public ActionIds Type()
        {
            return id;
        }

        public virtual bool isAbstractSingleUnitMove()
        {
            return false;
        }


        public float GetDelay()
        {
            return delay;
        }

        public void Perform()
        {
            Perform(App.game.actualGameState);
        }

        public void Perform(GameState gameState)
        {
            Perform(gameState, false, null);
        }

        public bool PerformWithVisibilityCheck(Alliance alliance)
        {
            return Perform(App.game.actualGameState, true, alliance);
        }

        public void StartProfiling(GameState gameState)
        {
            if (gameState.IsSimulated())
                startTime = DateTime.Now;
        }

        public void EndProfiling(GameState gameState)
        {
           if(gameState.IsSimulated())
            AIProfiler.LogExecution(id, startTime);
        }


        public virtual bool IsAIPriority(GameState gameState)
        {
            return false;
        }

        public virtual bool AIIgnore(GameState gameState)
        {
            return false;
        }

        public virtual bool EquivalentTo(Action other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return id == other.id;            
        }



    }

    public static class ActionFactory
    {
        public static Action CreateActionFromBuffer(List<int> actionBuffer, ref int bufferPosition)
        {
            if (actionBuffer.Count == 0)
            {
                throw new Exception("Could not create action, Action Buffer is empty");
            }
            switch (actionBuffer[bufferPosition])
            {
                case (int) ActionIds.action_move:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexId = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new MoveUnitAction(unitId, hexId);
                }

                case (int) ActionIds.action_transport:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexId = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new TransportUnitAction(unitId, hexId);
                }

                case (int) ActionIds.action_railmove:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexId = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new RailMoveAction(unitId, hexId);
                }

                case (int) ActionIds.action_surfaceMove:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexId = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new SurfaceMoveAction(unitId, hexId);
                }
                case (int) ActionIds.action_attack:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexId = actionBuffer[bufferPosition + 2];
                    int bombard = actionBuffer[bufferPosition + 3];
                    bufferPosition += 4;
                    return new AttackUnitAction(unitId, hexId, bombard);
                }
                case (int) ActionIds.action_switch:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int unitTypeId = actionBuffer[bufferPosition + 2];
                    int switchType = actionBuffer[bufferPosition + 3];
                    bufferPosition += 4;
                    return new SwitchUnitTypeAction(unitId, unitTypeId, switchType);
                }
                case (int) ActionIds.action_repair:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexId = actionBuffer[bufferPosition + 2];
                    var elite = Convert.ToBoolean(actionBuffer[bufferPosition + 3]);
                    bufferPosition += 4;
                    return new RepairUnitAction(unitId, hexId, elite);
                }
                case (int) ActionIds.action_upgrade:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int unitTypeId = actionBuffer[bufferPosition + 2];
                    int transportId = actionBuffer[bufferPosition + 3];
                    bufferPosition += 4;
                    return new UpgradeUnitAction(unitId, unitTypeId, transportId);
                }
                case (int) ActionIds.action_embark:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int transportId = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new EmbarkUnitAction(unitId, transportId);
                }

                case (int) ActionIds.action_disembark:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexId = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new DisembarkUnitAction(unitId, hexId);
                }

                case (int) ActionIds.action_purchase:
                {
                    int factionId = actionBuffer[bufferPosition + 1];
                    int unitType = actionBuffer[bufferPosition + 2];
                    int transportId = actionBuffer[bufferPosition + 3];
                    int core = actionBuffer[bufferPosition + 4];
                    bufferPosition += 5;
                    return new PurchaseUnitAction(factionId, unitType, transportId, core);
                }

                case (int) ActionIds.action_deploy:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexid = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new DeployUnitAction(unitId, hexid);
                }
                case (int) ActionIds.action_swap:
                {
                    int unitId1 = actionBuffer[bufferPosition + 1];
                    int unitId2 = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new SwapUnitAction(unitId1, unitId2);
                }
                case (int) ActionIds.action_advance:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexId = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new AdvanceUnitAction(unitId, hexId);
                }
                case (int) ActionIds.action_attach:
                {
                    var id = bufferPosition;
                    bufferPosition += 3;
                    return new AttachCommanderAction(actionBuffer[id + 2], actionBuffer[id + 1]);
                }

                case (int) ActionIds.action_detach:
                {
                    var id = bufferPosition;
                    bufferPosition += 2;
                    return new DetachCommanderAction(actionBuffer[id + 1]);
                }

                case (int) ActionIds.action_minelaying:
                {
                    var id = bufferPosition;
                    bufferPosition += 3;
                    return new MineLayingAction(actionBuffer[id + 1], actionBuffer[id + 2]);
                }

                case (int) ActionIds.action_turn:
                {
                    bufferPosition += 1;
                    return new EndPhaseAction();
                }

                case (int) ActionIds.action_seed:
                {
                    var id = bufferPosition;
                    bufferPosition += 2;
                    return new RandomSeedAction(actionBuffer[id + 1]);
                }
                
                case (int)ActionIds.action_tunnel:
                {
                    int id = bufferPosition;
                    bufferPosition += 3;
                    return new TunnelMoveAction(actionBuffer[id + 1], actionBuffer[id + 2]);
                }
                case (int)ActionIds.action_enterwater:
                {
                    int id = bufferPosition;
                    bufferPosition += 3;
                    return new EnterWaterAction(actionBuffer[id + 1], actionBuffer[id + 2]);
                }
                case (int)ActionIds.action_exitwater:
                {
                    int id = bufferPosition;
                    bufferPosition += 3;
                    return new ExitWaterAction(actionBuffer[id + 1], actionBuffer[id + 2]);
                }
                case (int)ActionIds.action_airlift:
                {
                    bufferPosition += 2;
                    return new AirLiftAction(actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_airdrop:
                {
                    bufferPosition += 3;
                    return new AirDropAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_uparmour:
                {
                    bufferPosition += 2;
                    return new UpArmourAction(actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_mineclearing:
                {
                    bufferPosition += 3;
                    return new MineClearingAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_disband:
                {
                    bufferPosition += 2;
                    return new DisbandAction(actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_detachOhka:
                {
                    bufferPosition += 3;
                    return new DetachOhkaAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_attachOhka:
                {
                    bufferPosition += 2;
                    return new AttachOhkaAction(actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_carrierLand:
                {
                    bufferPosition += 3;
                    return new AircraftLandingAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_destroybridge:
                {
                    bufferPosition += 3;
                    return new DestroyBridgeAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_buildbridge:
                {
                    bufferPosition += 3;
                    return new BuildBridgeAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_torpedo:
                {
                    bufferPosition += 3;
                    return new TorpedoLaunchAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case (int)ActionIds.action_revive:
                {
                    bufferPosition += 4;
                    return new ReviveAction(actionBuffer[bufferPosition - 3],
                        actionBuffer[bufferPosition - 2],
                        actionBuffer[bufferPosition - 1]);
                }
                case (int) ActionIds.action_undeploy:
                {
                    int id = actionBuffer[bufferPosition + 1];
                    bufferPosition += 2;
                    return new UndeployAction(id);
                }
                case (int)ActionIds.action_heal:
                {
                    bufferPosition += 3;
                    return new HealAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case (int) ActionIds.action_storeInside:
                    bufferPosition += 3;
                    return new StoreUnitAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                case (int) ActionIds.action_sonarPulse:
                    bufferPosition += 2;
                    return new SonarPulseAction(actionBuffer[bufferPosition - 1]);
                case (int) ActionIds.action_asw:
                    bufferPosition += 3;
                    return new ASWAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                #region Server only actions
                case 400:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    int hexId = actionBuffer[bufferPosition + 2];
                    bufferPosition += 3;
                    return new UpdateSimulatedGameState(unitId, hexId);
                }
                case (int) ActionIds.action_constructUnit: {
                    bufferPosition += 4;
                    return new ConstructUnitAction(actionBuffer[bufferPosition - 3],
                        actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case 301: {
                    bufferPosition += 3;
                    return new MPAutoMoveAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                }
                case 300: {
                    bufferPosition += 2;
                    return new MPSleepAction(actionBuffer[bufferPosition - 1]);
                }
                case (int) ActionIds.action_repairWounds:
                {
                    int unitId = actionBuffer[bufferPosition + 1];
                    bufferPosition += 2;
                    return new RepairWoundsAction(unitId);
                }
                case (int) ActionIds.action_removeUnit:
                    bufferPosition += 3;
                    return new RemoveUnitAction(actionBuffer[bufferPosition - 2], actionBuffer[bufferPosition - 1]);
                #endregion
                case (int)ActionIds.action_dialog_trigger:
                {
                    bufferPosition += 2;
                    return new DialogTriggerAction(actionBuffer[bufferPosition - 1]);
                }

                #region AI Only Action
                case (int) ActionIds.ai_debug_highlight_team:
                {
                    var id = bufferPosition;
                    bufferPosition += 2;
                    var team = AI.GetAiTeamById(actionBuffer[id + 1]);
                    return new HighlightTeamUnits(team);
                }
                case (int) ActionIds.ai_debug_show_team_target:
                {
                    var id = bufferPosition;
                    bufferPosition += 2;
                    var team = AI.GetAiTeamById(actionBuffer[id + 1]);
                    return new ShowTeamTarget(team);
                }
                #endregion

                default:
                    throw new Exception("Could not create action, Action Id not recognised: " + actionBuffer[bufferPosition]);
            }
        }
    }

    public abstract class AbstractSingleUnitMove : Action, ISingleUnitAction, IActionAffectsLastAction
    {
        protected Unit unit;
        protected Hex hex;

        public AbstractSingleUnitMove(Unit unit, Hex hex, ActionIds actionType) : base(actionType)
        {
            this.unit = unit;
            this.hex = hex;
        }

        public override bool EquivalentTo(Action otherAction)
        {
            if (!(otherAction is AbstractSingleUnitMove m))
                return false;
            return base.EquivalentTo(m) &&
                   Equals(unit, m.unit) && Equals(hex, m.hex);
        }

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


        public override bool isAbstractSingleUnitMove()
        {
            return true;
        }

        public virtual bool canCaptureTerritory()
        {
            return true;
        }

        public virtual List<Hex> GetPath(GameState gameState)
        {
            var path = new List<Hex>();
            path.Add(GetHex(gameState));
            return path;
        }

        public Unit GetUnit(GameState gameState)
        {
            return unit;
        }

        public Hex GetHex(GameState gameState)
        {
            return hex;
        }

        protected void CheckForCutSupplyPaths(SimulatedGameState gameState, Hex hex)
        {
            CheckForCutSupplyPaths(gameState, new List<Hex> { hex });
        }

        protected void CheckForCutSupplyPaths(SimulatedGameState gameState, List<Hex> path)
        {
            var unit = GetUnit(gameState);
            if (unit.alliance.id != AI.AIAlliance.id
                && AITasks.CutEnemySupply.DoesMoveCutSupplyPath(gameState, unit, path, out var pathsCut))
            {
                gameState.endTurnActionRequired = true;
                gameState.pathsCut += pathsCut;
            }
        }

        public override bool IsAIPriority(GameState gameState)
        {
            // Ignore this due to its lack of depth & breadth being explored via AI. Rather than re-invent the wheel here, we should ideally be allowing AI to use move action normal and not stopping at a specific hex each time when explored
            return false;
        }
    }

    public abstract class AbstractSingleUnitPathMove : AbstractSingleUnitMove
    {
        public AbstractSingleUnitPathMove(Unit unit, Hex hex, ActionIds actionType) : base(unit, hex, actionType)
        {
        }


        public override List<Hex> GetPath(GameState gameState)
        {
            return GeneratePath(gameState, out var a, out var b, out var c, out var d);
        }

        protected List<Hex> GeneratePath(GameState gameState, out int mpOut, out List<Unit> blockingUnits, out Hex blockedHex, out int efficiency)
        {
            var path = Pathfinding.TraveledPath(unit, unit.State(gameState).hex, hex, out mpOut, gameState, out blockingUnits, out blockedHex,out efficiency);
            return path;
        }
    }
} // Namespace end
