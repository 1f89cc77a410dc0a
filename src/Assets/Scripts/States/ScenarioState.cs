/*
 * Holds scenario-wide state: turn, current and previous dates, weather, night, deploy phase,
 * current alliance, units, commanders, supply regions and border hexes. The copy constructor gives
 * the copy its own lists and copies of the dates and reaction, so list membership in a clone can
 * change without touching the source. AddUnit and the non-simulated path of RemoveUnit change the
 * unit list under a writer lock, and each state, copies included, gets its own lock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class ScenarioState : ObjectState, IReadOnlyScenarioState, IWritableScenarioState
{
	protected List<Unit> _units;
	protected List<Commander> _commanders;
	protected IList<SupplyRegion> _airfieldSupplyRegion;
	protected IList<SupplyRegion> _carrierSupplyRegion;
	protected IList<SupplyRegion> _tenderSupplyRegion;
	/// <summary>
	/// Initialized here rather than in the default constructor, which is what gives a fresh state
	/// an empty border-hex list.
	/// </summary>
	protected IList<Hex> _borderHexes = new List<Hex>();

	public ScenarioState() {
		turn = 0;
		night = false;
		currentUnitId = 0;
		deployPhase = false;
		weather = 0;
		_units = new List<Unit>();
		_commanders = new List<Commander>();
		_airfieldSupplyRegion = new List<SupplyRegion>();
		_carrierSupplyRegion = new List<SupplyRegion>();
		_tenderSupplyRegion = new List<SupplyRegion>();
		rwl = new ReaderWriterLock();
	}

	public ScenarioState(ScenarioState state) {
		currentAlliance = state.currentAlliance;
		turn = state.turn;
		// The date is copied without a null check, so a source state needs its date set before
		// cloning, unlike prevDate and reaction.
		date = state.date.Copy();
		currentUnitId = state.currentUnitId;
		weather = state.weather;
		night = state.night;
		deployPhase = state.deployPhase;
		units = new List<Unit>(state.units);
		commanders = new List<Commander>(state.commanders);
		airfieldSupplyRegion = new List<SupplyRegion>(state.airfieldSupplyRegion);
		carrierSupplyRegion = new List<SupplyRegion>(state.carrierSupplyRegion);
		tenderSupplyRegion = new List<SupplyRegion>(state.tenderSupplyRegion);
		borderHexes = new List<Hex>(state.borderHexes);
		if (state.prevDate == null)
			prevDate = null;
		else
			prevDate = state.prevDate.Copy();
		if (state.reaction == null)
			reaction = null;
		else
			reaction = state.reaction.Clone ();
		climate = state.climate;
		// A new lock per copy keeps writers on the source and on the copy from blocking each
		// other.
		rwl = new ReaderWriterLock();
	}

	public Alliance currentAlliance { get; set; }
	public int turn { get; set; }
	public Date date { get; set; }
	public Date prevDate { get; set; }
	public int currentUnitId { get; set; }
	public byte weather { get; set; }
	public bool night { get; set; }
	public bool deployPhase { get; set; }
	public Reaction reaction { get; set; }
	public Climate climate { get; set; }

	public void AddUnit(Unit unit, GameState gameState) {
		// A timeout of -1 waits for the lock indefinitely.
		this.rwl.AcquireWriterLock(-1);
		try {
			this.units.Add(unit);
		}
		finally {
			this.rwl.ReleaseWriterLock();
		}
	}

	/// <summary>
	/// Outside simulation the unit is taken out of the list under the writer lock. In a simulated
	/// state it stays listed and Die is called on it instead, only while IsAlive reports it alive,
	/// so removing it again does nothing.
	/// </summary>
	public void RemoveUnit(Unit unit, GameState gameState) {
		if (!gameState.IsSimulated()) {
			this.rwl.AcquireWriterLock(-1);
			try {
				this.units.Remove(unit);
			}
			finally {
				this.rwl.ReleaseWriterLock();
			}
		}
		else if (unit.IsAlive(gameState)) {
			unit.Die(gameState);
		}
	}

	/// <summary>
	/// Guards the list changes made by AddUnit and RemoveUnit; the property accessors themselves
	/// take no lock.
	/// </summary>
	public ReaderWriterLock rwl { get; set; }
	public List<Unit> units {
		get {
			return _units;
		}
		set {
			_units = value;
		}
	}
	IList<Unit> IReadOnlyScenarioState.units {
		get {
			return _units;
		}
	}
	public List<Commander> commanders {
		get {
			return _commanders;
		}
		set {
			_commanders = value;
		}
	}
	IList<Commander> IReadOnlyScenarioState.commanders {
		get {
			return _commanders;
		}
	}
	public IList<SupplyRegion> airfieldSupplyRegion {
		get {
			return _airfieldSupplyRegion;
		}
		set {
			_airfieldSupplyRegion = value;
		}
	}
	IList<SupplyRegion> IReadOnlyScenarioState.airfieldSupplyRegion {
		get {
			return _airfieldSupplyRegion;
		}
	}
	public IList<SupplyRegion> carrierSupplyRegion {
		get {
			return _carrierSupplyRegion;
		}
		set {
			_carrierSupplyRegion = value;
		}
	}
	IList<SupplyRegion> IReadOnlyScenarioState.carrierSupplyRegion {
		get {
			return _carrierSupplyRegion;
		}
	}
	public IList<SupplyRegion> tenderSupplyRegion {
		get {
			return _tenderSupplyRegion;
		}
		set {
			_tenderSupplyRegion = value;
		}
	}
	IList<SupplyRegion> IReadOnlyScenarioState.tenderSupplyRegion {
		get {
			return _tenderSupplyRegion;
		}
	}
	public IList<Hex> borderHexes {
		get {
			return _borderHexes;
		}
		set {
			_borderHexes = value;
		}
	}
	IList<Hex> IReadOnlyScenarioState.borderHexes {
		get {
			return _borderHexes;
		}
	}
	public override object Clone() {
		return new ScenarioState(this);
	}
}
