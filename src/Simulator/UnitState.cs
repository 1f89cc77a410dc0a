using System;
using System.Collections.Generic;

/// <summary>
/// Holds the changeable state of one unit as a layer over an optional parent state. Value fields
/// are copied when the layer is built. Reference fields are read from the parent on first access
/// and then kept here, so a child state is cheap to create and takes only what is actually read.
/// </summary>
public class UnitState : ObjectState, IWritableUnitState, IReadOnlyUnitState {

    /// <summary>
    /// Set only by the layering constructor. While it is non-null, any reference field that is
    /// still null here is filled from it on first read.
    /// </summary>
    protected UnitState parent;
    protected Unit unit;

    protected UnitType _unitType;
    protected UnitType _originalType;
    protected Hex _hex;
    protected Hex _prevHex;
    protected IList<bool> _visible;
    protected IList<bool> _detected;

    /// <summary>
    /// Null in a backing field means "not yet taken from the parent", so an explicit null
    /// assignment is recorded in this flag instead. The getter then returns null without falling
    /// back to the parent's value.
    /// </summary>
    public bool _commanderNull;
    protected Commander _commander;

    public bool _transportOrganicNull;
    protected UnitType _transportOrganic;

    public bool _transportNavalNull;
    protected UnitType _transportNaval;

    protected AITeam _team;

    protected IList<Hex> _supplyPath;
    protected IList<Unit> _cargo;

    public bool _carriedByNull;
    protected Unit _carriedBy;

    /// <summary>
    /// Holds one entry per alliance index.
    /// </summary>
    protected IList<int> _lastSeenTurn;

    public bool _supplyDropoffNull;
    protected Hex _supplyDropoff;

    /// <summary>
    /// Builds a child layer that keeps a reference to the given state rather than copying its
    /// reference fields.
    /// </summary>
    public UnitState(UnitState state) : this(state, false) {}

    /// <summary>
    /// Builds a fresh root state with no parent. Strength, efficiency and supply start at 100, and
    /// the cargo and supply-path lists start empty.
    /// </summary>
    public UnitState(Unit unit) {
        this.unit = unit;
        strength = 100;
        prevStrength = 100;
        wounds = 0;
        efficiency = 100;
        supply = 100;
        experience = 0;
        status = 0;
        supplyPath = new List<Hex>();
        cargo = new List<Unit>();

        // This is a fixed-length array behind the IList interface, so its elements can be
        // overwritten but nothing can be added or removed. Every slot starts at -9999.
        _lastSeenTurn = new int[App.maxAlliances];
        for (int i = 0; i < _lastSeenTurn.Count; i++)
        {
            _lastSeenTurn[i] = -9999;
        }
        torpedos = -1;
        minesCooldown = 0;
        weaponCooldown = 0;
        alliancePhaseKilledIn = -1;
    }

    /// <summary>
    /// With cloneAll false, the result is a child layer that reads unread reference fields from the
    /// given state. With cloneAll true, there is no parent and everything is copied now, so later
    /// changes to the source do not reach the copy.
    /// </summary>
    public UnitState(UnitState state, bool cloneAll) {
        // The parent link exists only in layered mode; a full clone must stand alone.
        if (!cloneAll) {
            parent = state;
        }
        unit = state.GetUnit();
        strength = state.strength;
        prevStrength = state.prevStrength;
        wounds = state.wounds;
        efficiency = state.efficiency;
        supply = state.supply;
        experience = state.experience;
        mp = state.mp;
        ap = state.ap;
        status = state.status;
        lastAction = state.lastAction;
        // The explicit-null flags are copied so that a null set on the source stays null here.
        // Otherwise the lazy getters would fall through to the source.
        _commanderNull = state._commanderNull;
        _carriedByNull = state._carriedByNull;
        _transportNavalNull = state._transportNavalNull;
        _transportOrganicNull = state._transportOrganicNull;
        torpedos = state.torpedos;
        minesCooldown = state.minesCooldown;
        weaponCooldown = state.weaponCooldown;
        steps = state.steps;
        fuel = state.fuel;
        newPurchase = state.newPurchase;
        alliancePhaseKilledIn = state.alliancePhaseKilledIn;
        prevHexMovePhase = state.prevHexMovePhase;
        turnDied = state.turnDied;
        transportMode = state.transportMode;

        // Lists get new List copies so the clone can change them independently. Objects such as
        // hexes, types and units are shared by reference.
        if (cloneAll) {
            if (state.visible != null) {
                visible = new List<bool>(state.visible);
            } else {
                visible = null;
            }
            unitType = state.unitType;
            originalType = state.originalType;
            hex = state.hex;
            prevHex = state.prevHex;
            if (state.detected != null) {
                detected = new List<bool>(state.detected);
            } else {
                detected = null;
            }
            commander = state.commander;
            transportMode = state.transportMode;
            transportOrganic = state.transportOrganic;
            transportNaval = state.transportNaval;
            team = state.team;
            supplyPath = new List<Hex>(state.supplyPath);
            cargo = new List<Unit>(state.cargo);
            carriedBy = state.carriedBy;
            lastSeenTurn = new List<int>(state.lastSeenTurn);
            supplyDropoff = state.supplyDropoff;
        }
    }

    /// <summary>
    /// Every lazy reference getter in this class follows the same pattern. If the field is null and
    /// a parent exists, it takes the parent's value, stores it here and returns it; later reads no
    /// longer go to the parent.
    /// </summary>
    public UnitType unitType {
        get {
            if (_unitType == null && parent != null) {
                _unitType = parent.unitType;
                return _unitType;
            } else {
                return _unitType;
            }
        }
        set {
            _unitType = value;
        }
    }

    public UnitType originalType {
        get {
            if (_originalType == null && parent != null) {
                _originalType = parent.originalType;
                return _originalType;
            } else {
                return _originalType;
            }
        }
        set {
            _originalType = value;
        }
    }

    public Hex hex {
        get {
            if (_hex == null && parent != null) {
                _hex = parent.hex;
                return _hex;
            } else {
                return _hex;
            }
        }
        set {
            _hex = value;
        }
    }

    public Hex prevHex {
        get {
            if (_prevHex == null && parent != null) {
                _prevHex = parent.prevHex;
                return _prevHex;
            } else {
                return _prevHex;
            }
        }
        set {
            _prevHex = value;
        }
    }

    public int prevHexMovePhase { get; set; }

    /// <summary>
    /// Records the hex the unit came from, together with a phase stamp that orders such records by
    /// time.
    /// </summary>
    public void SetPrevHex(Hex hex, GameState gameState) {
        prevHex = hex;
        if (hex != null) {
            // The stamp is turn times 1000 plus the current alliance's position in the phase
            // order. For example, turn 7 at position 2 gives 7002, so stamps sort by turn first
            // and then by position while positions stay below 1000. A null hex gives -1.
            prevHexMovePhase = (App.game.scenario.State(gameState).turn * 1000) + App.game.scenario.State(gameState).currentAlliance.GetPositionInPhaseOrder(App.game.scenario);
        } else {
            prevHexMovePhase = -1;
        }
    }


    /// <summary>
    /// The writable view copies the parent's list into this state before returning it, so edits
    /// made through it stay in this layer and leave the parent untouched.
    /// </summary>
    IList<bool> IWritableUnitState.visible {
        get {
            if (_visible == null && parent != null) {
                IList<bool> val = parent.visible;
                if (val != null) {
                    _visible = new List<bool>(val);
                    return _visible;
                }
            }
            return _visible;
        }
        set {
            _visible = value;
        }
    }

    /// <summary>
    /// Unlike the writable view, this getter returns the parent's own list and does not cache it. A
    /// second read therefore goes back to the parent, and changing the returned list would change
    /// the parent.
    /// </summary>
    public IList<bool> visible {
        get {
            if (_visible == null && parent != null) {
                IList<bool> val = parent.visible;
                if (val != null) {
                    return val;
                }
            }
            return _visible;
        }
        set {
            _visible = value;
        }
    }

    IList<bool> IWritableUnitState.detected {
        get {
            if (_detected == null && parent != null) {
                IList<bool> val = parent.detected;
                if (val != null) {
                    _detected = new List<bool>(val);
                    return _detected;
                }
            }
            return _detected;
        }
        set {
            _detected = value;
        }
    }

    public IList<bool> detected {
        get {
            if (_detected == null && parent != null) {
                IList<bool> val = parent.detected;
                if (val != null) {
                    return val;
                }
            }
            return _detected;
        }
        set {
            _detected = value;
        }
    }

    public int mp { get; set; }
    public int ap { get; set; }

    public int strength { get; set; }
    public int prevStrength { get; set; }
    public int wounds { get; set; }
    public int efficiency { get; set; }
    public int experience { get; set; }
    public int supply { get; set; }

    /// <summary>
    /// The null flag is checked before the parent fallback, so an explicit null overrides whatever
    /// the parent holds.
    /// </summary>
    public Commander commander {
        get {
            if (_commanderNull) return null;
            if (_commander == null && parent != null) {
                _commander = parent.commander;
                return _commander;
            } else {
                return _commander;
            }
        }
        // Any assignment updates the flag. Setting a non-null value clears an earlier explicit
        // null, so the stored value is read again.
        set {
            if (value == null) {
                _commanderNull = true;
            } else {
                _commanderNull = false;
            }
            _commander = value;
        }
    }

    public bool transportMode { get; set; }

    public UnitType transportOrganic {
        get {
            if (_transportOrganicNull) return null;
            if (_transportOrganic == null && parent != null) {
                _transportOrganic = parent.transportOrganic;
                return _transportOrganic;
            } else {
                return _transportOrganic;
            }
        }
        set {
            if (value == null) {
                _transportOrganicNull = true;
            } else {
                _transportOrganicNull = false;
            }
            _transportOrganic = value;
        }
    }

    public UnitType transportNaval {
        get {
            if (_transportNavalNull) return null;
            if (_transportNaval == null && parent != null) {
                _transportNaval = parent.transportNaval;
                return _transportNaval;
            } else {
                return _transportNaval;
            }
        }
        set {
            if (value == null) {
                _transportNavalNull = true;
            } else {
                _transportNavalNull = false;
            }
            _transportNaval = value;
        }
    }

    public int status { get; set; }
    public int turnDied { get; set; }
    public int alliancePhaseKilledIn { get; set; }
    public int lastAction { get; set; }
    public AITeam team {
        get {
            if (_team == null && parent != null) {
                _team = parent.team;
                return _team;
            } else {
                return _team;
            }
        }
        set {
            _team = value;
        }
    }

    /// <summary>
    /// This is the same copy-on-first-access scheme as visible: writes through this view never
    /// alter the parent's path.
    /// </summary>
    IList<Hex> IWritableUnitState.supplyPath {
        get {
            if (_supplyPath == null && parent != null) {
                IList<Hex> val = parent.supplyPath;
                if (val != null) {
                    _supplyPath = new List<Hex>(val);
                    return _supplyPath;
                }
            }
            return _supplyPath;
        }
        set {
            _supplyPath = value;
        }
    }

    public IList<Hex> supplyPath {
        get {
            if (_supplyPath == null && parent != null) {
                IList<Hex> val = parent.supplyPath;
                if (val != null) {
                    return val;
                }
            }
            return _supplyPath;
        }
        set {
            _supplyPath = value;
        }
    }

    IList<Unit> IWritableUnitState.cargo {
        get {
            if (_cargo == null && parent != null) {
                IList<Unit> val = parent.cargo;
                if (val != null) {
                    _cargo = new List<Unit>(val);
                    return _cargo;
                }
            }
            return _cargo;
        }
        set {
            _cargo = value;
        }
    }

    public IList<Unit> cargo {
        get {
            if (_cargo == null && parent != null) {
                IList<Unit> val = parent.cargo;
                if (val != null) {
                    return val;
                }
            }
            return _cargo;
        }
        set {
            _cargo = value;
        }
    }

    public Unit carriedBy {
        get {
            if (_carriedByNull) return null;
            if (_carriedBy == null && parent != null) {
                _carriedBy = parent.carriedBy;
                return _carriedBy;
            } else {
                return _carriedBy;
            }
        }
        set {
            if (value == null) {
                _carriedByNull = true;
            } else {
                _carriedByNull = false;
            }
            _carriedBy = value;
        }
    }

    /// <summary>
    /// This view has no setter, so the list can only be replaced through the public property. It is
    /// copied from the parent before being handed out for edits.
    /// </summary>
    IList<int> IWritableUnitState.lastSeenTurn {
        get {
            if (_lastSeenTurn == null && parent != null) {
                IList<int> val = parent.lastSeenTurn;
                if (val != null) {
                    _lastSeenTurn = new List<int>(val);
                    return _lastSeenTurn;
                }
            }
            return _lastSeenTurn;
        }
    }

    public IList<int> lastSeenTurn {
        get {
            if (_lastSeenTurn == null && parent != null) {
                IList<int> val = parent.lastSeenTurn;
                if (val != null) {
                    return val;
                }
            }
            return _lastSeenTurn;
        }
        set {
            _lastSeenTurn = value;
        }
    }

    public int torpedos { get; set; }
    public byte minesCooldown { get; set; }
    public byte weaponCooldown { get; set; }

    public Hex supplyDropoff {
        get {
            if (_supplyDropoffNull) return null;
            if (_supplyDropoff == null && parent != null) {
                _supplyDropoff = parent.supplyDropoff;
                return _supplyDropoff;
            } else {
                return _supplyDropoff;
            }
        }
        set {
            if (value == null) {
                _supplyDropoffNull = true;
            } else {
                _supplyDropoffNull = false;
            }
            _supplyDropoff = value;
        }
    }

    public int steps { get; set; }
    public int fuel { get; set; }
    public bool newPurchase { get; set; }

    public Unit GetUnit() {
        return unit;
    }

    /// <summary>
    /// Clone returns a cheap child layer on top of this state, not an independent copy. The result
    /// therefore depends on this state's reference fields as they are when it first reads them.
    /// </summary>
    public override object Clone() {
        return new UnitState(this);
    }

    /// <summary>
    /// Returns a copy that has no parent link.
    /// </summary>
    public UnitState CloneAll() {
        return new UnitState(this, true);
    }

}

/// <summary>
/// Treats two game states as alike for one unit when the fields that matter for its situation
/// match. Its hash function combines the same fields that its equality test compares.
/// </summary>
public class UnitStateRoughComparer {

    public UnitStateRoughComparer() {

    }

    /// <summary>
    /// The result depends on the status the unit has in x.
    /// </summary>
    public bool Equals(Unit unit, GameState x, GameState y) {
        IReadOnlyUnitState stateX = unit.State(x);
        IReadOnlyUnitState stateY = unit.State(y);
        // A status mismatch rules out equality before anything else is read.
        if (stateX.status != stateY.status) {
            return false;
        }
        // Deployment is checked in x only. Hexes are then compared by id, so the deployed branch
        // reads hex from both states.
        if (unit.IsDeployed(x)) {
            return (
                stateX.unitType == stateY.unitType &&
                stateX.hex.id == stateY.hex.id &&
                stateX.mp == stateY.mp &&
                stateX.ap == stateY.ap &&
                stateX.strength == stateY.strength &&
                stateX.efficiency == stateY.efficiency &&
                stateX.experience == stateY.experience &&
                stateX.supply == stateY.supply &&
                stateX.status == stateY.status
            );
        } else if (stateX.status == 4) {
            // For status 4 the previous hex is compared by reference, not by id, and the current
            // hex is ignored.
            return (
                stateX.unitType == stateY.unitType &&
                stateX.prevHex == stateY.prevHex &&
                stateX.mp == stateY.mp &&
                stateX.ap == stateY.ap &&
                stateX.strength == stateY.strength &&
                stateX.efficiency == stateY.efficiency &&
                stateX.experience == stateY.experience &&
                stateX.supply == stateY.supply &&
                stateX.status == stateY.status
            );
        } else {
            // For any other status, matching status alone counts as equal.
            return true;
        }
    }

    /// <summary>
    /// Picks the same starting value as the branch that Equals would take, then folds in each
    /// compared field.
    /// </summary>
    public int GetHashCode(Unit unit, SimulatedGameState x) {
        IReadOnlyUnitState state = unit.State(x);
        int hashCode;
        if (unit.IsDeployed(x)) {
            hashCode = state.hex.id;
        } else if (state.status == 4) {
            // A status-4 unit with no previous hex is logged by type name and hashed with -1 in
            // place of an id.
            if (state.prevHex == null) {
                UnityEngine.Debug.Log(unit.State(x).unitType.name);
            }
            hashCode = state.prevHex != null ? state.prevHex.id : -1;
        } else {
            // Returns early, because Equals treats every state in this branch as equal apart from
            // status.
            return unit.id.GetHashCode();
        }
        // Each step multiplies the running hash by 397 and XORs in the next field. For example, a
        // starting value of 5 with type-id hash 12 gives (5*397)^12 = 1985^12 = 1997.
        hashCode = (hashCode * 397) ^ state.unitType.id.GetHashCode();
        hashCode = (hashCode * 397) ^ state.mp.GetHashCode();
        hashCode = (hashCode * 397) ^ state.ap.GetHashCode();
        hashCode = (hashCode * 397) ^ state.strength.GetHashCode();
        hashCode = (hashCode * 397) ^ state.efficiency.GetHashCode();
        hashCode = (hashCode * 397) ^ state.experience.GetHashCode();
        hashCode = (hashCode * 397) ^ state.supply.GetHashCode();
        hashCode = (hashCode * 397) ^ state.status.GetHashCode();
        return hashCode;
    }

}

/// <summary>
/// A looser test than the rough comparer. Strength and efficiency only need to be within 14 of each
/// other, and a unit at status 0 may be matched by a different unit that holds the same slot.
/// </summary>
public class UnitStateVeryRoughComparer {

    public UnitStateVeryRoughComparer() {

    }

    /// <summary>
    /// The two states are compared through the given unit, except that at status 0 the unit in y is
    /// chosen by position.
    /// </summary>
    public bool Equals(Unit unit, SimulatedGameState x, SimulatedGameState y) {
        IReadOnlyUnitState stateX = unit.State(x);
        IReadOnlyUnitState stateY = unit.State(y);
        if (stateX.status != stateY.status) {
            return false;
        }
        Unit unitY = unit;
        if (stateX.status == 0) {
            // At status 0, this finds the unit that state y has on x's hex in the slot for this
            // unit type's field. That unit may be a different unit than the one passed in.
            unitY = stateX.hex.State(y).units[stateX.unitType.field];
        }
        // An empty slot means no counterpart exists, so the states differ.
        if (unitY == null) {
            return false;
        }
        if (stateX.status == 0) {
            // The tolerance is strict: strengths of 80 and 94 match, but 80 and 95 do not. Supply
            // and status must be exactly equal.
            return (
                stateX.unitType.id == unitY.State(y).unitType.id &&
                Math.Abs(stateX.strength - unitY.State(y).strength) < 15 &&
                Math.Abs(stateX.efficiency - unitY.State(y).efficiency) < 15 &&
                stateX.supply == unitY.State(y).supply &&
                stateX.status == unitY.State(y).status
            );
        } else if (stateX.prevHex != null && stateY.prevHex != null) {
            // The previous hex is compared only when both states have one, matched by id.
            return (
                stateX.unitType.id == stateY.unitType.id &&
                stateX.prevHex.id == stateY.prevHex.id &&
                Math.Abs(stateX.strength - stateY.strength) < 15 &&
                Math.Abs(stateX.efficiency - stateY.efficiency) < 15 &&
                stateX.supply == stateY.supply &&
                stateX.status == stateY.status
            );
        } else {
            // If either previous hex is missing, the position is ignored entirely.
            return (
                stateX.unitType.id == stateY.unitType.id &&
                Math.Abs(stateX.strength - stateY.strength) < 15 &&
                Math.Abs(stateX.efficiency - stateY.efficiency) < 15 &&
                stateX.supply == stateY.supply &&
                stateX.status == stateY.status
            );
        }
    }

    /// <summary>
    /// Strength and efficiency are left out because they are compared with a tolerance. States that
    /// count as equal can differ in them, so including them would give equal states different
    /// hashes.
    /// </summary>
    public int GetHashCode(Unit unit, SimulatedGameState x) {
        IReadOnlyUnitState state = unit.State(x);
        int hashCode = state.unitType.id.GetHashCode();
        hashCode = (hashCode * 397) ^ state.supply.GetHashCode();
        hashCode = (hashCode * 397) ^ state.status.GetHashCode();
        return hashCode;
    }

}

/// <summary>
/// Orders simulated states by their relaxedHeuristic value, smallest first, for example when
/// sorting candidate states.
/// </summary>
public class RelaxedSimulatedGameStateComparer : IComparer<SimulatedGameState> {

    public RelaxedSimulatedGameStateComparer() {

    }

    /// <summary>
    /// Returns a negative number, zero or a positive number as x's value is below, equal to or
    /// above y's.
    /// </summary>
    public int Compare(SimulatedGameState x, SimulatedGameState y) {
        return x.relaxedHeuristic.CompareTo(y.relaxedHeuristic);
    }

}
