using System;
using System.Collections.Generic;


namespace AITasks {

	/// <summary>
	/// Scores moves and states by how many key hexes the AI's side holds securely.
	/// </summary>
	public class ProtectCapturePoints : SubTask {
		private List<Hex> keyHexes;
		private readonly object keyHexesLock = new object();
		/// <summary>
		/// Turn the key hex list was last built for; -1 makes the first call build it whenever the
		/// turn is zero or more.
		/// </summary>
		private int keyHexesUpdated = -1;

		public ProtectCapturePoints(double weight) : base(weight) {

		}

		/// <summary>
		/// EvaluateStateValue reads keyHexes, so the list is built before base initialisation.
		/// </summary>
		public override void Initialise(GameState gameState) {
			PrepareKeyHexList(gameState);
			base.Initialise(gameState);
		}

		protected virtual double GetHeuristic(Hex hex, GameState gameState) {
			return GetHexScore(hex, gameState);
		}

		public override bool IsPossibleAction(ActionsNamespace.Action action, GameState gameState, out double heuristic) {
			heuristic = 0.0;
			bool possible = false;

			if (action.isAbstractSingleUnitMove()) {
				ActionsNamespace.AbstractSingleUnitMove move = (ActionsNamespace.AbstractSingleUnitMove)action;
				Hex destinationHex = move.GetHex(gameState);
				Unit unit = move.GetUnit(gameState);

				// Only moves by units able to capture, onto hexes that pass the key hex qualifying
				// condition, are candidates.
				if (unit.CanCaptureHexes(gameState) && KeyHexQualifyingCondition(destinationHex, gameState)) {
					possible = true;
					heuristic = GetHeuristic(destinationHex, gameState);
				}
			}

			return possible;
		}

		/// <summary>
		/// A secure key hex adds its score, an abandoned one subtracts 100, and any other adds
		/// nothing. With three key hexes, two secure and one abandoned, the value is 100 + 100 -
		/// 100 = 100.
		/// </summary>
		public override double EvaluateStateValue(GameState state, GameState startingState) {
			double val = 0.0;

			for ( int i = 0; i < keyHexes.Count; i++ ) {
				if (KeyHexAchievedCondition(keyHexes[i], state)) {
					val += GetHexScore(keyHexes[i], state);
				} else if (keyHexes[i].State(state).wasAbandoned) {
					val -= 100.0; //penalty for a key hex lost
				}
			}

			return val;
		}

		/// <summary>
		/// Get the score for a particular key hex on secure it
		/// </summary>
		/// <param name="hex">Key hex</param>
		/// <param name="gameState">Game state</param>
		/// <returns></returns>
		protected virtual double GetHexScore(Hex hex, GameState gameState) {
			return 100.0;
		}

		public virtual bool KeyHexQualifyingCondition(Hex hex, GameState gameState) {
			return hex.State(gameState).faction.alliance.IsAlliedToAlliance(AI.AIAlliance) && hex.IsKeyHex(gameState, AI.AIAlliance);
		}

		public virtual bool KeyHexAchievedCondition(Hex hex, GameState gameState) {
			return IsHexSecure(hex, gameState, team.alliance);
		}

		/// <summary>
		/// Whether a hex is currently held by an alliance without its VP due to revert
		/// </summary>
		/// <param name="hex">hex to check</param>
		/// <param name="gameState">current game state</param>
		/// <param name="alliance">Alliance that might capture it</param>
		/// <returns></returns>
		public bool IsHexSecure(Hex hex, GameState gameState, Alliance alliance) {
			if (!hex.State(gameState).faction.alliance.IsAlliedToAlliance(alliance)) {
				//not held by this alliance
				return false;
			}

			// A hex that is held but will revert next turn is not counted as secure.
			if (GameCapturePoints.WillVPAutoRevert(hex.capturePoint, gameState)) {
				//ownership of this hex was due to automatically revert next turn
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determine the list of key hexes to capture, based on the key hex qualifying condition.
		/// Only runs it once per turn.
		/// </summary>
		public void PrepareKeyHexList(GameState startingState) {
			// Concurrent callers share one rebuild per turn; the list is replaced rather than
			// cleared.
			lock (keyHexesLock) {
				if (keyHexesUpdated < App.game.scenario.State(startingState).turn) {
					keyHexesUpdated = App.game.scenario.State(startingState).turn;
					keyHexes = new List<Hex>(10);

					for (int i = 0; i < App.game.scenario.hexes.Length; i++) {
						if (KeyHexQualifyingCondition(App.game.scenario.hexes[i], startingState)) {
							keyHexes.Add(App.game.scenario.hexes[i]);
						}
					}
				}
			}
		}

	}

}
