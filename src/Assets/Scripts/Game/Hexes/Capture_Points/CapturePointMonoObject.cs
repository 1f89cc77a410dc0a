/*
 * Drives the 3D flag of a capture point. Awake finds the child transforms by name. Start gives the
 * flag animation a random phase, records the resting heights of the two flag joints, then applies
 * the pole type and the flag. UpdateFlag picks a flag material from the owning faction, the player
 * alliance or the scenario settings, and lowers the flag in step with capture time. UpdateType
 * sets the pole material and scale from victoryPoint. capturePoint must be assigned before Start,
 * and UpdateFlag relies on the heights that Start stores.
 */
using UnityEngine;

// Attached
public class CapturePointMonoObject : MonoBehaviour
{
    public CapturePoint capturePoint;
    public Transform flag;
    public Transform pole;
    public Transform flagJointA;
    public Transform flagJointB;
    private float defaultHeightA;
    private float defaultHeightB;

    /// <summary>
    /// Height that joint B sinks to when the capture time reaches 3.
    /// </summary>
    private const float lowestHeight = 0.05f;

    public CapturePointMonoObject() { }

    void Awake()
    {
        flag = transform.Find("flag");
        pole = transform.Find("flagPole");
        flagJointA = transform.Find("joint1");
        flagJointB = transform.Find("joint10");
    }

    void Start()
    {
        // The int overload of Random.Range excludes its maximum, so the start time is one of 0.0
        // to 0.9 in steps of 0.1.
        GetComponent<Animation>()["Flag"].time = Random.Range(0, 10) / 10f;
        defaultHeightA = flagJointA.localPosition.y;
        defaultHeightB = flagJointB.localPosition.y;

        UpdateType();
        UpdateFlag();
    }

    public void UpdateFlag()
    {
        // In the editor, or when flags are not shared, each point shows its owning faction's flag.
        if (App.mode == App.modes.editor || !App.game.scenario.sharedFlags)
        {
            flag.GetComponent<Renderer>().sharedMaterial = capturePoint.hex.state.faction.factionType.capPointFlag;
        }
        else if (capturePoint.hex.state.faction.alliance.IsAlliedToAlliance(App.game.scenario.playerAlliance) && App.game.scenario.playerAlliance.factions.Count > 0)
        {
            // An allied owner shows the player alliance's own flag only when that flag exists and
            // the alliance belongs to a team with more than one alliance; otherwise it shows the
            // first faction's flag.
            if (App.game.scenario.playerAlliance.capPointFlag == null || App.game.scenario.playerAlliance.team == null || App.game.scenario.playerAlliance.team.alliances.Count == 1)
            {
                flag.GetComponent<Renderer>().sharedMaterial = App.game.scenario.playerAlliance.factions[0].factionType.capPointFlag;
            }
            else
            {
                flag.GetComponent<Renderer>().sharedMaterial = App.game.scenario.playerAlliance.capPointFlag;
            }
        }
        else
        {
            // Other owners show their faction's flag, or their alliance's flag on a skirmish map.
            if (App.game.scenario.skirmishMap == null)
            {
                flag.GetComponent<Renderer>().sharedMaterial = capturePoint.hex.state.faction.factionType.capPointFlag;
            }
            else
            {
                flag.GetComponent<Renderer>().sharedMaterial = capturePoint.hex.state.faction.alliance.capPointFlag;
            }
        }

        // Both joints slide down linearly with captureTime / 3. B moves to lowestHeight, and A
        // moves to lowestHeight minus (B − A), so the gap between them stays the same. Example: A
        // = 0.5 and B = 0.6 at captureTime 3 give B = 0.05 and A = -0.05.
        flagJointA.localPosition = new Vector3(flagJointA.localPosition.x, defaultHeightA - (defaultHeightA - (lowestHeight - (defaultHeightB - defaultHeightA) )) * capturePoint.hex.state.captureTime / 3f, flagJointA.localPosition.z);
        flagJointB.localPosition = new Vector3(flagJointB.localPosition.x, defaultHeightB - (defaultHeightB - lowestHeight) * capturePoint.hex.state.captureTime / 3f, flagJointB.localPosition.z);
    }

    /// <summary>
    /// victoryPoint 1 gives a gold pole at scale 0.5, 2 gives silver at 0.45, and any other value
    /// gives the default pole at 0.4.
    /// </summary>
    public void UpdateType()
    {
        if (capturePoint.victoryPoint == 1)
        {
            pole.GetComponent<Renderer>().sharedMaterial = GeneralUI.flagPoleGold;
            transform.localScale = 0.5f * Vector3.one;
        }
        else if (capturePoint.victoryPoint == 2)
        {
            pole.GetComponent<Renderer>().sharedMaterial = GeneralUI.flagPoleSilver;
            transform.localScale = 0.45f * Vector3.one;
        }
        else
        {
            pole.GetComponent<Renderer>().sharedMaterial = GeneralUI.flagPoleDefault;
            transform.localScale = 0.4f * Vector3.one;
        }
    }
}
