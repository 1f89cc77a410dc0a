/*
 * Holds the current game's campaign and its definition, both taken from App.game when constructed.
 */
using UnityEngine;

public class CampaignSceneGenerator
{
    Campaign campaign;
    CampaignDefinition definition;

    public CampaignSceneGenerator()
    {
        campaign = App.game.campaign;
        definition = campaign.definition;
    }
}
