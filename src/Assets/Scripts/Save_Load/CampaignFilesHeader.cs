/*
 * Reads and writes the binary header section of a campaign file: the version string, the content
 * name or "Default", the start and end dates as day, month and year ints, three disabled-category
 * flags, and the disabled unit type ids, with -1 meaning no list. Read seeks to the given position
 * and sets definition.version, which CampaignFilesCores.Read compares against, so the header must
 * be read before that section. Write takes every value from App.game.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CampaignFilesHeader
{

    public CampaignFilesHeader() { }

    public static void Read(Campaign campaign, Stream stream, long position)
    {
        BinaryReader reader = new BinaryReader(stream);
        stream.Position = position;
        campaign.definition.version = reader.ReadString();
        string contentName = reader.ReadString();
        // "Default" leaves the content unchanged. Any other name is looked up.
        if (contentName != "Default")
        {
            campaign.definition.content = ContentManager.GetContentByName(contentName);
        }
        // Arguments are evaluated left to right, so each date is read as day, month and year, the
        // order Write uses.
        campaign.startDate = new Date(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
        campaign.endDate = new Date(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());

        for (int i = 0; i < 3; i++)
        {
            campaign.disabledCategories[i] = reader.ReadBoolean();
        }
        
        int disabledUnitCount = reader.ReadInt32();
        // -1 leaves disabledUnitTypes unchanged.
        if (disabledUnitCount != -1)
        {
            campaign.disabledUnitTypes = new List<UnitType>(disabledUnitCount);

            for (int i = 0; i < disabledUnitCount; i++)
            {
                campaign.disabledUnitTypes.Add(App.GetUnitTypeById(reader.ReadInt32()));
            }
        }
    }

    public static MemoryStream Write()
    {
        MemoryStream mem = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(mem);

        // Records the version of the app doing the writing, not the version the campaign was
        // loaded with.
        writer.Write(App.version);

        if (App.game.content != null)
        {
            writer.Write(App.game.content.name);
        }
        else
        {
            writer.Write("Default");
        }

        writer.Write(App.game.campaign.startDate.day);
        writer.Write(App.game.campaign.startDate.month);
        writer.Write(App.game.campaign.startDate.year);
        writer.Write(App.game.campaign.endDate.day);
        writer.Write(App.game.campaign.endDate.month);
        writer.Write(App.game.campaign.endDate.year);

        for (int i = 0; i < 3; i++)
        {
            writer.Write(App.game.campaign.disabledCategories[i]);
        }

        if (App.game.campaign.disabledUnitTypes != null)
        {
            writer.Write(App.game.campaign.disabledUnitTypes.Count);

            for (int i = 0; i < App.game.campaign.disabledUnitTypes.Count; i++)
            {
                writer.Write(App.game.campaign.disabledUnitTypes[i].id);
            }
        }
        else
        {
            writer.Write(-1);
        }

        return mem;
    }
}
