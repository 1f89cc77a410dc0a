/*
 * Writes and reads the alliances section. The layout is: an alliance count; then, for each
 * alliance, its id, a human-control flag, three colour floats (RGB), a faction count, and for each
 * faction its id, type id and canSpecialise; then the player alliance id. Read walks the same
 * order, reusing alliances and factions that already exist with the same id and creating the
 * missing ones.
 */
using UnityEngine;
using System.IO;

public class CampaignFilesAlliances
{
    public CampaignFilesAlliances() { }

    /// <summary>
    /// canSpecialise is read only when campaign.definition.version compares as newer than the
    /// version in the check. The header must therefore have set that version first, which
    /// LoadCampaign's allSections order ensures because header comes before alliances.
    /// </summary>
    public static void Read(Campaign campaign, Stream stream, long position)
    {
        BinaryReader reader = new BinaryReader(stream);
        stream.Position = position;
        
        int numAlliances = reader.ReadInt32();
        for (int i = 0; i < numAlliances; i++)
        {
            int allianceID = reader.ReadInt32();
            Alliance alliance = campaign.GetAllianceById(allianceID);

            // An alliance that already exists is reused, but its control and colour are still
            // overwritten from the file below.
            if (alliance == null)
            {
                alliance = new Alliance(allianceID);
                campaign.alliances.Add(alliance);
            }

            bool allianceIsHuman = reader.ReadBoolean();

            if (allianceIsHuman)
            {
                alliance.control = AllianceControl.type.human;
            }
            else
            {
                alliance.control = AllianceControl.type.ai;
            }

            // The three-argument Color constructor sets alpha to 1, so no alpha is stored.
            alliance.color = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

            int numFactions = reader.ReadInt32();
            for (int j = 0; j < numFactions; j++)
            {
                int factionID = reader.ReadInt32();
                FactionType type = App.GetFactionTypeById(reader.ReadInt32());

                Faction faction = campaign.GetFactionById(factionID);

                // Only newly created factions are given an alliance; an existing faction keeps
                // whatever alliance it already had.
                if (faction == null)
                {
                    faction = new Faction(factionID, type);
                    faction.SetAlliance(alliance);
                    campaign.factions.Add(faction);
                }

                if (Files.CompareVersions(campaign.definition.version, "5.0.7") == "newer")
                {
                    faction.canSpecialise = reader.ReadBoolean();
                }

                // The index is recomputed from the faction's list position, which is what
                // flagTextures lookups rely on.
                faction.index = campaign.factions.IndexOf(faction);
            }
        }

        // This is read only after every alliance has been read; if no alliance has the id,
        // playerAlliance becomes null.
        campaign.playerAlliance = campaign.GetAllianceById(reader.ReadInt32());
    }

    /// <summary>
    /// Writes from App.game.campaign rather than from a parameter. The writer is not closed, so the
    /// returned stream stays open and positioned at its end for SaveCampaign's WriteTo.
    /// </summary>
    public static MemoryStream Write()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);

        Campaign campaign = App.game.campaign;

        writer.Write(campaign.alliances.Count);
        foreach (Alliance all in campaign.alliances)
        {
            writer.Write(all.id);

            if (all.control == AllianceControl.type.human)
            {
                writer.Write(true);
            }
            else writer.Write(false);

            writer.Write(all.color.r);
            writer.Write(all.color.g);
            writer.Write(all.color.b);

            writer.Write(all.factions.Count);

            // Factions are written inside their alliance's block, so each one is read back under
            // the alliance whose factions list held it.
            foreach (Faction f in all.factions)
            {
                writer.Write(f.id);
                writer.Write(f.factionType.id);
                // Always written, even though Read skips it for older file versions.
                writer.Write(f.canSpecialise);
                
            }
        }

        // playerAlliance must be set, or reading its id throws.
        writer.Write(App.game.campaign.playerAlliance.id);

        return stream;
    }
}
