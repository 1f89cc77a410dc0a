/*
 * Memoizes DistanceHelper queries about land units in three dictionaries, each keyed by the hash
 * of a CacheKey. Every entry keeps its full key, so when a hash matches but the key differs, the
 * value is recomputed and replaces the slot. gameState is not part of any key, so an entry is
 * reused for the life of the helper whatever state is passed later. The overloads without an out
 * parameter call the full versions and drop either the unit or the distance.
 */
using System.Collections.Generic;

public class CachedDistanceHelper {
	/// <summary>
	/// Each dictionary holds one entry per hash, so keys that collide keep evicting each other.
	/// </summary>
	readonly Dictionary<int, CacheValue<int>> nearestEnemyCache = new Dictionary<int, CacheValue<int>>();
	readonly Dictionary<int, CacheValue<int>> nearestUnitCache = new Dictionary<int, CacheValue<int>>();
	readonly Dictionary<int, CacheValue<Dictionary<Unit, int>>> allEnemiesCache = new Dictionary<int, CacheValue<Dictionary<Unit, int>>>();

	public int GetDistanceToEnemy(GameState gameState, Hex hex, int returnAtOrBelowThreshold, Alliance alliance)
	{
		int closestDist;
		GetNearestEnemy(gameState, hex, returnAtOrBelowThreshold, alliance, out closestDist);
		return closestDist;
	}


	public Unit GetNearestEnemy(GameState gameState, Hex hex, int returnAtOrBelowThreshold, Alliance alliance)
	{
		int closestDist;
		return GetNearestEnemy(gameState, hex, returnAtOrBelowThreshold, alliance, out closestDist);
	}


	public int GetDistanceToAlliance(GameState gameState, Hex hex, int returnAtOrBelowThreshold, Alliance visibilityAlliance, Alliance alliance)
	{
		int closestDist;
		GetNearestUnit(gameState, hex, returnAtOrBelowThreshold, visibilityAlliance, alliance, out closestDist);
		return closestDist;
	}


	public Unit GetNearestUnit(GameState gameState, Hex hex, int returnAtOrBelowThreshold, Alliance visibilityAlliance, Alliance alliance)
	{
		int closestDist;
		return GetNearestUnit(gameState, hex, returnAtOrBelowThreshold, visibilityAlliance, alliance, out closestDist);
	}


	public Unit GetNearestEnemy(GameState gameState, Hex hex, int returnAtOrBelowThreshold, Alliance alliance, out int bestDist) {

		var cacheKey = new CacheKey(hex, returnAtOrBelowThreshold, alliance);
		CacheValue<int> cachedValue;
		var cacheHash = cacheKey.GetHashCode();
		// A miss happens when the hash is absent or when the stored key differs. DistanceHelper is
		// always called here with the fixed arguments false, true and land.
		if (!nearestEnemyCache.TryGetValue(cacheHash, out cachedValue) || !cacheKey.Equals(cachedValue.Key)) {
			var nearestEnemy = DistanceHelper.GetNearestEnemy(gameState, hex, false, returnAtOrBelowThreshold, true, App.categories.land, alliance, out bestDist);
			// Key is assigned after construction so that later lookups can reject colliding
			// hashes.
			cachedValue = new CacheValue<int>(nearestEnemy, bestDist) { Key = cacheKey };
			nearestEnemyCache[cacheHash] = cachedValue;
		}
		bestDist = cachedValue.Item;
		return cachedValue.Unit;
	}


	public Unit GetNearestUnit(GameState gameState, Hex hex, int returnAtOrBelowThreshold, Alliance visibilityAlliance, Alliance alliance, out int bestDist)
	{
		// The replacement happens before the key is built, so a null visibility alliance and an
		// explicit copy of alliance share one cache entry.
		if (visibilityAlliance == null)
			visibilityAlliance = alliance; // Note: Makes sense for DeployManager only, other instances should pass

		var cacheKey = new CacheKey(hex, returnAtOrBelowThreshold, alliance, visibilityAlliance);
		CacheValue<int> cachedValue;
		var cacheHash = cacheKey.GetHashCode();
		if (!nearestUnitCache.TryGetValue(cacheHash, out cachedValue) || !cacheKey.Equals(cachedValue.Key))
		{
			var nearestUnit = DistanceHelper.GetNearestUnit(gameState, hex, false, returnAtOrBelowThreshold, true, App.categories.land, visibilityAlliance, alliance, out bestDist);
			cachedValue = new CacheValue<int>(nearestUnit, bestDist) { Key = cacheKey };
			nearestUnitCache[cacheHash] = cachedValue;
		}
		bestDist = cachedValue.Item;
		return cachedValue.Unit;
	}


	public Dictionary<Unit, int> GetDistanceToAllEnemies(GameState gameState, Hex hex, Alliance alliance, out Unit nearestUnit)
	{
		// The threshold is fixed at 0 and no visibility alliance is given, so the key depends only
		// on the hex and the alliance.
		var cacheKey = new CacheKey(hex, 0, alliance);
		CacheValue<Dictionary<Unit, int>> cachedValue;
		var cacheHash = cacheKey.GetHashCode();
		if (!allEnemiesCache.TryGetValue(cacheHash, out cachedValue) || !cacheKey.Equals(cachedValue.Key))
		{
			var distanceToAllEnemies = DistanceHelper.GetDistanceToAllEnemies(gameState, hex, false, true, App.categories.land, alliance, out nearestUnit);
			cachedValue = new CacheValue<Dictionary<Unit, int>>(nearestUnit, distanceToAllEnemies) { Key = cacheKey };
			allEnemiesCache[cacheHash] = cachedValue;
		}
		// On a miss, DistanceHelper has already set nearestUnit; it is overwritten here with the
		// same cached value so that hits set it too.
		nearestUnit = cachedValue.Unit;
		return cachedValue.Item;
	}


	class CacheKey {
		readonly int hash;
		readonly int hexId, threshold, allianceId;
		readonly int? visibilityAllianceId;
		public CacheKey(Hex hex, int returnAtOrBelowThreshold, Alliance alliance, Alliance visibilityAlliance = null) {
			hexId = hex.id;
			threshold = returnAtOrBelowThreshold;
			allianceId = alliance.id;
			visibilityAllianceId = visibilityAlliance != null ? visibilityAlliance.id : (int?)null;
			// Example: hex 5, threshold 2, alliance 3 gives 5+2000+300000 = 302005, and a
			// visibility alliance of 1 adds 1000000 for 1302005. A hex id of 1000 or more, or a
			// threshold of 100 or more, spills into the next field, so distinct keys can share a
			// hash.
			hash = hex.id + 1000 * returnAtOrBelowThreshold + 100000 * alliance.id;
			if (visibilityAlliance != null)
				hash += 1000000 * visibilityAlliance.id;
		}

		public override int GetHashCode() {
			return hash;
		}

		/// <summary>
		/// All four fields must match. The nullable comparison treats two absent visibility
		/// alliances as equal, but not an absent one and a present one.
		/// </summary>
		public override bool Equals(object obj) {
			var other = obj as CacheKey;
			return other != null && other.hexId == hexId && other.threshold == threshold && other.allianceId == allianceId && other.visibilityAllianceId == visibilityAllianceId;
		}
	}


	/// <summary>
	/// Pairs the unit found with the distance or distance map returned alongside it, plus the key
	/// it was computed for.
	/// </summary>
	class CacheValue<T> {
		public readonly Unit Unit;
		public readonly T Item;
		public CacheKey Key;
		public CacheValue(Unit unit, T item) {
			Unit = unit;
			Item = item;
		}
	}
}
