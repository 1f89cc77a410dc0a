/*
 * Scores each alliance's outcome on the scale set by the constants below, from defeatMajor 0 to
 * victoryMajor 4. It ends the game when any alliance reaches a victory or the turn limit is
 * passed. CheckConditions stores every alliance's outcome and, at game over, the player alliance's
 * result as the scenario outcome, then notifies the UI. HandleVictory decides how to leave the
 * finished game. In single-player it restarts, reloads the temporary scenario, shows post-game
 * stats or exits. Otherwise it marks the local player as having viewed the result, then finalises
 * the replay, ends the phase for players who have not yet viewed it, or exits.
 */
using System;
using UnityEngine;

public class GameVictoryConditions
{
    public const int defeatMajor = 0;

    public const int defeatMinor = 1;

    public const int draw = 2;

    public const int victoryMinor = 3;

    public const int victoryMajor = 4;

    /// <summary>
    /// Alliances are scored in list order, and scoring reads each enemy's stored outcome, so an
    /// enemy later in the list is judged by its value from the previous call.
    /// </summary>
    public static void CheckConditions(bool checkAhead)
    {
        bool flag = false;
        foreach (Alliance alliance in App.game.scenario.alliances)
        {
            alliance.outcome = GetAllianceVictoryDegree(alliance);
            if (alliance.outcome > 2)
            {
                flag = true;
            }
        }
        int num = App.game.scenario.State(App.game.actualGameState).turn;
        // checkAhead treats the next turn as current. With turnLimit 20 at turn 20, the game ends
        // only when checkAhead is true, since 21 > 20 but 20 > 20 fails.
        if (checkAhead)
        {
            num++;
        }
        if (flag || num > App.game.scenario.turnLimit)
        {
            // The player alliance is rescored after every outcome above has been set, so it sees
            // this call's enemy results.
            App.game.scenario.outcome = GetAllianceVictoryDegree(App.game.scenario.playerAlliance);
            GeneralUI.gameUI.OnGameOver();
        }
    }

    /// <summary>
    /// Starts at draw, 2. giveWin hands the player's alliance major victory outright.
    /// </summary>
    public static int GetAllianceVictoryDegree(Alliance alliance)
    {
        if (App.game.scenario.giveWin && alliance.IsPlayerAlliance())
        {
            return 4;
        }

        int num = 2;
        // Outside single-player, an active player's alliance with control 0 also scores 4 when at
        // least one hostile control-0 player exists and none of them is active; with no hostile
        // player at all, this rule does not apply.
        if (App.game.gameType != App.gameTypes.SP && alliance.control == 0 && alliance.player != null && alliance.player.active)
        {
            bool flag = true;
            bool flag2 = true;
            for (int j = 0; j < App.game.scenario.players.Count; j++)
            {
                Player player2 = App.game.scenario.players[j];
                if (player2.alliance.control == 0 && player2.alliance.IsHostileToAlliance(alliance))
                {
                    flag2 = false;
                    if (player2.active)
                    {
                        flag = false;
                        break;
                    }
                }
            }

            if (!flag2 && flag)
            {
                return 4;
            }
        }

        // An enemy already above draw drops this alliance to defeatMajor 0, but completing its own
        // primary objectives below still overrides that with 3.
        foreach (Alliance alliance2 in alliance.enemies)
        {
            if (alliance2.outcome > 2)
            {
                num = 0;
                break;
            }
        }
        int num2 = 0;
        bool flag3 = true;
        // Only active objectives count. The loop stops at the first active one that is incomplete,
        // and a list with no active objectives gives no victory.
        foreach (Objective objective in alliance.objectives)
        {
            if (objective.active)
            {
                num2++;
                if (!objective.completed)
                {
                    flag3 = false;
                    break;
                }
            }
        }

        if (flag3 && num2 > 0)
        {
            num = 3;
        }
        // Secondary objectives matter only once the result has left draw: they soften defeat from
        // 0 to 1, or raise a minor victory from 3 to 4.
        if (num != 2)
        {
            num2 = 0;
            flag3 = true;
            foreach (Objective objective2 in alliance.objectives2)
            {
                if (objective2.active)
                {
                    num2++;
                    if (!objective2.completed)
                    {
                        flag3 = false;
                        break;
                    }
                }
            }
            if (flag3 && num2 > 0)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// True unless two active players whose alliances both have control 0 are hostile to each
    /// other; an empty player list gives true.
    /// </summary>
    public static bool NoMoreOpposingPlayers()
    { 
        foreach (Player player1 in App.game.scenario.players)
        {
            if (player1.active && player1.alliance.control == 0)
            {
                foreach (Player player2 in App.game.scenario.players)
                {
                    if (player2.active && player2.alliance.control == 0 && player2.alliance.IsHostileToAlliance(player1.alliance))
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    public static void HandleVictory(bool restart)
    {
        if (App.game.gameType == App.gameTypes.SP)
        {
            if (restart)
            {
                App.game.RestartScenario();
            }
            else if (App.game.fileName == "_temp")
            {
                // The temporary scenario is loaded again from the docs folder's Scenarios
                // directory.
                Game game = new Game("_temp", App.docsFolder + "Scenarios/");
                game.LoadAndPlay(true, true);
            }
            else
            {
                if (App.game.scenario.skirmishMap != null)
                {
                    GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/PostGameStatsPanel"));
                    gameObject.GetComponent<PostGameStatsPanel>().Show();
                }
                else
                {
                    GeneralUI.InitLoading(false);
                    App.game.scenario.Exit();
                }
            }
        }
        else
        {
            Debug.Log("set player to viewed: " + App.game.scenario.playerAlliance.player.name);
            App.game.scenario.playerAlliance.player.viewed = true;
            // When the victory check found game over, the replay in memory is finalised with the
            // extra true argument. An inactive local player instead marks the match viewed and
            // then finalises.
            if (App.scenarioController.victoryCheck)
            {
                Debug.Log("victory check has detected game over");
                Replay.DoFinalStuffWithStuffInMemoryStreamToFinishCurrentPlayerTurnBeforeExiting(App.game.fileName, true);
            }
            else if (!App.game.scenario.playerAlliance.player.active)
            {
                PBEMFunctions.MarkMatchViewed(App.game.pbemGame.instanceId);
                Replay.DoFinalStuffWithStuffInMemoryStreamToFinishCurrentPlayerTurnBeforeExiting(App.game.fileName);
            }
            else
            {
                // While any active human player has not yet viewed the result, the phase is ended
                // with a time-based random seed and the method returns without exiting; per the
                // log message, this uploads the final turn.
                foreach (Player player in App.game.scenario.players)
                {
                    if (player.alliance.control == AllianceControl.type.human && player.active && !player.viewed)
				    {
                        Debug.Log("has not yet viewed game: " + player.name);
                        Debug.Log("ENDING PHASE TO UPLOAD FINAL TURN");
                        Actions.RandomSeed((int)DateTime.Now.Ticks);
                        Actions.EndPhase();
                        return;
				    }
                }
                Debug.Log("all players have viewed the game");
                if (App.game.gameType == App.gameTypes.PBEM)
                {
                    // Only PBEM games mark the match viewed before exiting.
                    PBEMFunctions.MarkMatchViewed(App.game.pbemGame.instanceId);
                }
                App.game.scenario.Exit();
            }
        }
    }
}
