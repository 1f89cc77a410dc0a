using UnityEngine;
using System.Collections.Generic;

//for playing effect sequences
public class EffectSequencePlayer : MonoBehaviour
{	public EffectSequence effectSequence;
	private int effectStep;

    public Transform[][] controlPoints;
	public int controlPointOffset;
	public List<int> data;//stuff like unit id, hex id

	public bool done;
    private float timer;
    private bool die;
	
	// Update is called once per frame
	void Update () 
    {   if (!App.map.modes.IsOverviewMode())//we play it when no overview mode, so we know the controlPoints are at the right position, a quick fix for not at right time fx
            Play();
    }

    public void Play()
	{   if (die)
        { Destroy(gameObject); return; }

        timer += Time.deltaTime; //time based instead of frame based
        for (int i = effectStep; i < effectSequence.time.Count; i++)
        {
            if (timer >= effectSequence.time[i])
            {
                effectStep++;

                if (effectSequence.type[i] != "end")
                {
                    if (effectSequence.type[i] != "damage")
                    {
                        if (effectSequence.controlPoint[i] > -1)
                        { App.map.effectManager.PlayEffect(EffectManager.GetEffectByName(effectSequence.type[i]), controlPoints[effectSequence.model[i]][effectSequence.controlPoint[i] + controlPointOffset], data); }
                    }
                    //damage text
                    else
                    {   
                        if (data[4] != -1)
                        {   //if there is no unit (y its a leader or supplies) then check visibility on the hex instead, so we dont see through fog
                            Unit u = App.game.scenario.GetUnitById(data[2], App.game.actualGameState);
                            if (u == null && !Map.GetHexById(data[3]).state.IsVisible(App.game.scenario.playerAlliance)) continue;

                            Color armyColor = Color.white; //initialise it white so we can tell if it doesn't get set
                            if (u != null) armyColor = u.faction.alliance.color * new Color(1, 1, 1, 0);
                            else armyColor = Map.GetHexById(data[3]).state.faction.alliance.color * new Color(1, 1, 1, 0);

                            App.map.effectManager.PlayDamageText(2, Map.GetHexById(data[3]).position + new Vector3(0, 0.4f, 0), Quaternion.identity, "-" + data[4], armyColor);

                            if (u != null)
                            {   if(u.visuals != null)
                                {   u.visuals.UpdatePlates();
                                    u.visuals.UpdatePlateExperience(); }
                            }
                        }
                    }
                }
            }
            else
            { break; }
        }

        if (effectStep == effectSequence.time.Count)
        {   done = true;
            Destroy(gameObject); 
        }
    }

    public void Die()
    { die = true; }
}
