/*
 * Reads and writes the binary cores section of a campaign file. Write emits currentCoreId,
 * importExperiencePercent, each core's name, id and faction ids, and then the importable cores
 * with their source campaigns, import core name and optional faction resource amounts, using -1
 * where a list is absent. Read seeks to the given position and consumes the same fields in the
 * same order. It merges cores into the campaign by name and resolves factions by id, so the
 * campaign's factions must be loaded first.
 */
using System.Collections.Generic;
using System.IO;

public class CampaignFilesCores
{
    public CampaignFilesCores() { }

    public static void Read(Campaign campaign, Stream stream, long position)
    {
        BinaryReader reader = new BinaryReader(stream);
        stream.Position = position;
        campaign.definition.currentCoreId = reader.ReadInt32();
		// importExperiencePercent is present only in files written by versions newer than 5.1.3.
		// definition.version must already be set, which CampaignFilesHeader.Read does.
		if (Files.CompareVersions(campaign.definition.version, "5.1.3")  == "newer")
        {
           campaign.definition.importExperiencePercent = reader.ReadInt32();
        }
		
        int coreCount = reader.ReadInt32();
        for (int i = 0; i < coreCount; i++)
        {
            string name = reader.ReadString();
            // A core already in the campaign is reused by name, and its id is overwritten from the
            // file.
            Core core = campaign.GetCoreByName(name);
            if (core == null)
            {
                core = new Core(name);
                campaign.cores.Add(core);
            }
            core.id = reader.ReadInt32();
            core.campaign = campaign.fileName;
            core.official = campaign.official;

            int factionCount = reader.ReadInt32();
            for (int f = 0; f < factionCount; f++)
            {
                // Faction ids that do not resolve are skipped, as are factions whose type the core
                // already holds.
                Faction faction = campaign.GetFactionById(reader.ReadInt32());
                if (faction != null)
                {
                    if (core.GetFactionByType(faction.factionType) == null)
                    {
                        core.factions.Add(faction);
                    }
                }
            }
        }

        // -1 means no importable cores and leaves importableCores untouched. Any other count
        // replaces the list.
        coreCount = reader.ReadInt32();

        if (coreCount != -1)
        {
            campaign.definition.importableCores = new List<CampaignCoreImport>();

            for (int i = 0; i < coreCount; i++)
            {
                string coreName = reader.ReadString();

                string[] campaigns = new string[reader.ReadInt32()];
                for (int j = 0; j < campaigns.Length; j++)
                {
                    campaigns[j] = reader.ReadString();
                }

                Core importCore = campaign.GetCoreByName(reader.ReadString());
                Dictionary<Faction, int> resourceData = null;

                int resourceCount = reader.ReadInt32();
                // -1 leaves the resources null. Otherwise pairs of faction id and amount follow.
                if (resourceCount != -1)
                {
                    resourceData = new Dictionary<Faction, int>(resourceCount);
                    for (int j = 0; j < resourceCount; j++)
                    {
                        resourceData.Add(campaign.GetFactionById(reader.ReadInt32()), reader.ReadInt32());
                    }
                }

                CampaignCoreImport campaignCoreImport = new CampaignCoreImport(coreName, campaigns, importCore, resourceData);
                campaign.definition.importableCores.Add(campaignCoreImport);
            }
        }
    }

    /// <summary>
    /// Reads App.game.campaign, so the campaign must be placed there first. The returned stream is
    /// left positioned at its end, so callers rewind it before reading.
    /// </summary>
    public static MemoryStream Write()
    {
        MemoryStream mem = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(mem);

        Campaign campaign = App.game.campaign;

        // The field order here must match Read exactly, including importExperiencePercent, which
        // Read skips for versions up to 5.1.3.
        writer.Write(campaign.definition.currentCoreId);
		writer.Write(campaign.definition.importExperiencePercent);
        writer.Write(campaign.cores.Count);
        foreach (Core core in campaign.cores)
        {
            writer.Write(core.name);
            writer.Write(core.id);
            writer.Write(core.factions.Count);
            for (int f = 0; f < core.factions.Count; f++)
            {
                writer.Write(core.factions[f].id);
            }
        }

        if (App.game.campaign.definition.importableCores != null)
        {
            writer.Write(App.game.campaign.definition.importableCores.Count);
            foreach (CampaignCoreImport cci in App.game.campaign.definition.importableCores)
            {
                writer.Write(cci.coreName);
                writer.Write(cci.campaigns.Length);
                foreach (string campaignString in cci.campaigns)
                {
                    writer.Write(campaignString);
                }
                writer.Write(cci.core.name);
                if (cci.resources != null)
                {
                    writer.Write(cci.resources.Count);
                    foreach (KeyValuePair<Faction, int> kvp in cci.resources)
                    {
                        writer.Write(kvp.Key.id);
                        writer.Write(kvp.Value);
                    }
                }
                else
                {
                    writer.Write(-1);
                }
            }
        }
        else
        {
            // Writes -1 when there is no import list, matching the check in Read.
            writer.Write(-1);
        }

        return mem;
    }
}
