/*
 * Keeps one hex's per-turn game state as a copy-on-write layer over an optional parent state, so a
 * child can be branched cheaply and only diverge where it is changed. A child built with a parent
 * copies the scalar values and leaves its list fields null, so the public getters read through to
 * the parent. The explicit IWritableHexState getters instead copy the parent's list into the
 * child's own field before returning it, which keeps edits away from the parent. CloneAll builds a
 * detached copy with its own lists and no parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class HexState : ObjectState, IWritableHexState, IReadOnlyHexState, ICloneable
{
	/// <summary>
	/// When set, null list fields and the faction and region fields fall back to this state's
	/// values.
	/// </summary>
	protected HexState parent;
	protected Hex hex;

	protected IList<Unit> _units;
	protected bool _supplyPathUnitsIsNull;
	protected IList<Unit> _supplyPathUnits;
	protected IList<int> _visibility;
	protected IList<int> _radar;
	protected IList<int> _ZoC;
	protected Faction _faction;
	protected Faction _previousFaction;
	protected SupplyRegion _region;
	/// <summary>
	/// Marks that region was set to null on purpose, so the getter does not fall back to the
	/// parent's region.
	/// </summary>
	protected bool _regionIsNull;
	
	protected IList<Construction> _constructions;

	public HexState(HexState state) : this(state, false) {
	}

	public HexState(Hex hex) {
		this.hex = hex;
		strength = 100;
		entrenchment = 0;
		captureTime = 0;
		// A fixed two-slot array, unlike the lists built by the copy constructors.
		_units = new Unit[2];
		// Visibility, radar and ZoC hold one entry per alliance in the current scenario.
		_visibility = new int[App.game.scenario.alliances.Count];
		_radar = new int[App.game.scenario.alliances.Count];
		_ZoC = new int[App.game.scenario.alliances.Count];
		faction = App.game.scenario.factions[0];
		previousFaction = faction;
		isOnSupplyPath = false;
		supplyPathCount = 0;
		_constructions = new List<Construction>();
		wasAbandoned = false;
	}

	/// <summary>
	/// With cloneAll false, lists stay null and are read from the parent; with true, every list is
	/// copied and no parent is kept.
	/// </summary>
	public HexState(HexState state, bool cloneAll) {
		if (!cloneAll) {
			this.parent = state;
		}
		hex = state.hex;
		strength = state.strength;
		entrenchment = state.entrenchment;
		isOnSupplyPath = state.isOnSupplyPath;
		supplyPathCount = state.supplyPathCount;
		captureTime = state.captureTime;
		wasAbandoned = state.wasAbandoned;
		if (cloneAll) {
			if(state.constructions != null)
				_constructions = new List<Construction>(state.constructions);
			else
				_constructions = null;
			if(state.ZoC != null)
				_ZoC = new List<int>(state.ZoC);
			else
				_ZoC = null;
			// Goes through the setter, which also sets _regionIsNull when the source region is
			// null.
			region = state.region;
			faction = state.faction;
			previousFaction = state.previousFaction;
			if(state.visibility != null)
				_visibility = new List<int>(state.visibility);
			else
				_visibility = null;
			if(state.radar != null)
				_radar = new List<int>(state.radar);
			else
				_radar = null;
			if(state.units != null)
				_units = new List<Unit>(state.units);
			else
				_units = null;
			if(state.supplyPathUnits != null)
				_supplyPathUnits = new List<Unit>(state.supplyPathUnits);
		}
	}

	IList<Unit> IWritableHexState.units {
		// Copies the parent's list on first writable access so later edits change only this state;
		// if both are null it returns null.
		get {
			if (_units == null && parent != null) {
				var _parent_units = parent.units;
				if (_parent_units != null) {
					_units = new List<Unit>(_parent_units);
					return _units;
				}
			}
			return _units;
		}
	}
	public IList<Unit> units {
		// Read-only path: hands back the parent's own list without copying, so callers must not
		// change it.
		get {
			if (_units == null && parent != null) {
				var _parent_units = parent.units;
				if (_parent_units != null) {
					return _parent_units;
				}
			}
			return _units;
		}
		set {
			_units = value;
		}
	}
	IList<Unit> IWritableHexState.supplyPathUnits {
		get {
			if (_supplyPathUnits == null && parent != null) {
				var _parent_supplyPathUnits = parent.supplyPathUnits;
				if (_parent_supplyPathUnits != null) {
					_supplyPathUnits = new List<Unit>(_parent_supplyPathUnits);
					return _supplyPathUnits;
				}
			}
			return _supplyPathUnits;
		}
		set {
			_supplyPathUnits = value;
		}
	}
	public IList<Unit> supplyPathUnits {
		get {
			if (_supplyPathUnits == null && parent != null) {
				var _parent_supplyPathUnits = parent.supplyPathUnits;
				if (_parent_supplyPathUnits != null) {
					return _parent_supplyPathUnits;
				}
			}
			return _supplyPathUnits;
		}
		set {
			_supplyPathUnits = value;
		}
	}
	IList<int> IWritableHexState.visibility {
		get {
			if (_visibility == null && parent != null) {
				var _parent_visibility = parent.visibility;
				if (_parent_visibility != null) {
					_visibility = new List<int>(_parent_visibility);
					return _visibility;
				}
			}
			return _visibility;
		}
	}
	public IList<int> visibility {
		get {
			if (_visibility == null && parent != null) {
				var _parent_visibility = parent.visibility;
				if (_parent_visibility != null) {
					return _parent_visibility;
				}
			}
			return _visibility;
		}
		set {
			_visibility = value;
		}
	}
	IList<int> IWritableHexState.radar {
		get {
			if (_radar == null && parent != null) {
				var _parent_radar = parent.radar;
				if (_parent_radar != null) {
					_radar = new List<int>(_parent_radar);
					return _radar;
				}
			}
			return _radar;
		}
	}
	public IList<int> radar {
		get {
			if (_radar == null && parent != null) {
				var _parent_radar = parent.radar;
				if (_parent_radar != null) {
					return _parent_radar;
				}
			}
			return _radar;
		}
		set {
			_radar = value;
		}
	}
	IList<int> IWritableHexState.ZoC {
		get {
			if (_ZoC == null && parent != null) {
				var _parent_ZoC = parent.ZoC;
				if (_parent_ZoC != null) {
					_ZoC = new List<int>(_parent_ZoC);
					return _ZoC;
				}
			}
			return _ZoC;
		}
	}
	public IList<int> ZoC {
		get {
			if (_ZoC == null && parent != null) {
				var _parent_ZoC = parent.ZoC;
				if (_parent_ZoC != null) {
					return _parent_ZoC;
				}
			}
			return _ZoC;
		}
		set {
			_ZoC = value;
		}
	}
	public Faction faction {
		get {
			// The first read caches the parent's faction locally, so later changes to the parent
			// are not seen here.
			if (_faction == null && parent != null) {
				_faction = parent.faction;
				return _faction;
			}
			return _faction;
		}
		set {
			// A value equal to the parent's is skipped while nothing is stored locally. For
			// example, with parent faction A and _faction null, setting A leaves the field null
			// and the getter then inherits A; setting B stores B. Once a value is stored, every
			// set is kept.
			if (_faction != null || !(parent != null && value == parent.faction)) {
				_faction = value;
			}
		}
	}
	public Faction previousFaction {
		get {
			if (_previousFaction == null && parent != null) {
				_previousFaction = parent.previousFaction;
				return _previousFaction;
			}
			return _previousFaction;
		}
		set {
			if (_previousFaction != null || !(parent != null && value == parent.previousFaction)) {
				_previousFaction = value;
			}
		}
	}
	public int strength { get; set; }
	public int entrenchment { get; set; }
	public SupplyRegion region {
		get {
			// An explicit null set through the setter blocks inheritance, so the state can report
			// no region while the parent has one.
			if (_region == null && parent != null && !_regionIsNull) {
				_region = parent.region;
				return _region;
			}
			return _region;
		}
		set {
			_regionIsNull = (value == null);
			if (_region != null || !(parent != null && value == parent.region)) {
				_region = value;
			}
		}
	}
	public bool isOnSupplyPath { get; set; }
	public int supplyPathCount { get; set; }
	public int captureTime { get; set; }
	IList<Construction> IWritableHexState.constructions {
		get {
			if (_constructions == null && parent != null) {
				var _parent_constructions = parent.constructions;
				if (_parent_constructions != null) {
					_constructions = new List<Construction>(_parent_constructions);
					return _constructions;
				}
			}
			return _constructions;
		}
	}
	public IList<Construction> constructions {
		get {
			if (_constructions == null && parent != null) {
				var _parent_constructions = parent.constructions;
				if (_parent_constructions != null) {
					return _parent_constructions;
				}
			}
			return _constructions;
		}
		set {
			_constructions = value;
		}
	}
	public bool wasAbandoned { get; set; }

	public Hex GetHex() {
		return this.hex;
	}

	public bool IsVisible(Alliance alliance) {
		// True if any ally of the alliance has a visibility entry of zero or more at its id. For
		// example, with ally ids 0 and 2 and visibility [-1, 5, 3], index 0 gives -1 and index 2
		// gives 3, so the result is true.
		for (int i = 0; i < alliance.allies.Length; i++) {
			if (this.visibility[alliance.allies[i].id] >= 0) {
				return true;
			}
		}
		return false;
	}

	public void ClearTurnData(GameState gameState) {
		// Setting null also sets _regionIsNull, so the parent's region is not picked up again
		// after the clear.
		this.region = null;
		this.isOnSupplyPath = false;
		this.supplyPathCount = 0;
	}

	public override object Clone() {
		// Makes a layered child that uses this state as its parent, so this state should not be
		// changed while the child reads through to it.
		return new HexState(this);
	}

	public HexState CloneAll() {
		// Makes an independent copy whose lists are separate objects, although the units and
		// constructions inside them are still shared.
		return new HexState(this, true);
	}
}
