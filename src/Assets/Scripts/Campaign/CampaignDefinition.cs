/*
 * Holds one campaign's data: scenarios, branches, decorations, map text, variables, per-faction
 * specialisation settings and id counters. The lookup methods scan their list in order and return
 * the first match, or null when none matches. Specialisation availability depends only on the
 * hidden set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class CampaignDefinition
{
    public List<CampaignScenario> scenarios = new List<CampaignScenario>();
    public List<CampaignBranch> branches = new List<CampaignBranch>();
    public List<CampaignObject> decorations = new List<CampaignObject>();

    public List<CampaignMapText> campaignMapText = new List<CampaignMapText>();
    public List<CampaignVariable> variables = new List<CampaignVariable>();

    public Content content;
    public bool official;

    public CampaignBranch startingBranch;

    /// <summary>
    /// Takes App.version when the object is built.
    /// </summary>
    public string version = App.version;

    public bool noSpecialisations = true;
    public int importExperiencePercent = 100;

    public Date specStartDate;
    public Dictionary<Faction, List<SpecialisationType>> hiddenSpecTypes;
    public Dictionary<Faction, List<SpecialisationType>> acquiredSpecTypes;
    public Dictionary<Faction, int> startingSpecPoints;

    public List<CampaignCoreImport> importableCores;
    public int currentCoreId;
    public int currentScenarioId;
    public int currentBranchId;
    public int currentTextId;

    /// <summary>
    /// If two scenarios share an id, the one earlier in the list is returned.
    /// </summary>
    public CampaignScenario GetScenarioById(int id)
    {
        foreach (CampaignScenario campaignScenario in scenarios)
        {
            if (campaignScenario.id == id)
            {
                return campaignScenario;
            }
        }

        return null;
    }
    
    public CampaignBranch GetBranchById(int id)
    {
        foreach (CampaignBranch branch in branches)
        {
            if (branch.id == id)
            {
                return branch;
            }
        }

        return null;
    }

    /// <summary>
    /// Uses ordinal string equality, so case must match exactly. A null name matches only a branch
    /// whose name is null.
    /// </summary>
    public CampaignBranch GetBranchByName(string name)
    {
        foreach (CampaignBranch branch in branches)
        {
            if (branch.name == name)
            {
                return branch;
            }
        }

        return null;
    }

    public bool IsSpecialisationTypeAvailable(SpecialisationType specType, Faction faction)
    {
        // A null dictionary or a faction without an entry counts as available. acquiredSpecTypes
        // is not checked here.
        if (hiddenSpecTypes != null && hiddenSpecTypes.ContainsKey(faction) && hiddenSpecTypes[faction].Contains(specType))
        {
            return false;
        }

        return true;
    }
}
