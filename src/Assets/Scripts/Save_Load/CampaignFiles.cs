/*
 * Saves and loads a campaign as one zipped stream of consecutive sections. SaveCampaign asks each
 * section writer for its bytes and puts a table in front of them: one byte giving the section
 * count, then one Int64 length per section in enum order. The section bytes follow in allSections
 * order. Loading reads the table back and walks allSections, adding up lengths to find where each
 * section starts. The table's own length is stored as entry 0, so a running sum that starts at 0
 * skips past the table.
 */
using UnityEngine;
using System;
using System.IO;

public class CampaignFiles
{
    #region sections

    /// <summary>
    /// Each member's numeric value is its slot in the length table and in SaveCampaign's arrays, so
    /// reordering members changes where each length is stored and read; LoadCampaign skips members
    /// whose value lies past the stored table length.
    /// </summary>
    public enum sections
    {
        section,
        header,
        alliances,
        cores,
        specialisations,
        variables,
        scene,
        scenarios,
    }

    /// <summary>
    /// A smaller set for SaveCampaign: only header, alliances and cores are written, and every
    /// other section gets length 0 in the table.
    /// </summary>
    public static sections[] allianceSections = new sections[] {
        sections.header,
        sections.alliances,
        sections.cores,
    };

    /// <summary>
    /// Used by SaveToDisk; it leaves out sections.section because SaveCampaign always builds that
    /// table itself.
    /// </summary>
    public static sections[] definitionSections = new sections[] {
        sections.header,
        sections.alliances,
        sections.cores,
        sections.specialisations,
        sections.scene,
        sections.scenarios,
        sections.variables,
    };

    /// <summary>
    /// Sets the order in which section bytes are written and read back, and SaveCampaign and
    /// LoadCampaign both walk it; note that it puts variables last, unlike the enum order used for
    /// the length table.
    /// </summary>
    public static sections[] allSections = new sections[] {
        sections.section,
        sections.header,
        sections.alliances,
        sections.cores,
        sections.specialisations,
        sections.scene,
        sections.scenarios,
        sections.variables,
    };



    #endregion // sections

    public CampaignFiles() { }

    /// <summary>
    /// pathName is joined to campaignName with no separator, so it must end in one; the result is
    /// written to pathName + campaignName + "/campaign" + App.extensionCampaign.
    /// </summary>
    public static void SaveToDisk(string campaignName, string pathName)
    {
        if (!Directory.Exists(pathName + campaignName))
        {
            Directory.CreateDirectory(pathName + campaignName);
        }
        
        Stream output = SaveCampaign(definitionSections);
        DotNetZip.Save(pathName + campaignName + "/campaign" + App.extensionCampaign, output);
        output.Close();
    }

    public static Stream SaveCampaign(sections[] includedSections)
    {
        // The count comes from the enum and is written as one byte, so it is 8 here.
        byte sectionCount = (byte)Enum.GetValues(typeof(sections)).Length;

        long[] sectionLengths = new long[sectionCount]; // length of each section's data
        MemoryStream[] sectionData = new MemoryStream[sectionCount]; // the data in each section

        // Sections not in includedSections keep null data and length 0, and are left out of the
        // output.
        foreach (sections section in includedSections)
        {
            sectionData[(int)section] = GetSectionData(section);
            sectionLengths[(int)section] = sectionData[(int)section].Length;
        }

        // With 8 sections the table is 1 + 8 × 8 = 65 bytes: the count byte plus one long per
        // section.
        sectionLengths[(int)sections.section] = 1 + (8 * sectionCount); // a special case - the size of the sections data block itself
        sectionData[(int)sections.section] = CreateSectionsData(sectionCount, sectionLengths);

        // Write all the section data into a single stream
        MemoryStream output = new MemoryStream();

        // MemoryStream.WriteTo copies the whole buffer whatever its Position is, so the section
        // streams need no rewind; each is closed once it has been copied.
        foreach (sections s in allSections)
        {
            if (sectionData[(int)s] != null)
            {
                sectionData[(int)s].WriteTo(output);
                sectionData[(int)s].Close();
            }
        }

        return output;
    }

    public static void LoadIntoScene(Game game)
    {
        LoadCampaign(game.campaign);
    }

    /// <summary>
    /// Swaps in a fresh CampaignDefinition before anything is read, so the section readers fill an
    /// empty object. The folder is chosen by priority: mod folder first, then official content,
    /// then the documents folder.
    /// </summary>
    public static void LoadCampaign(Campaign campaign)
    {
        campaign.definition = new CampaignDefinition();
        
        string campaignFolder = App.docsFolder;

        if (campaign.mod != null)
        {
            campaignFolder = App.mod.folder;
        }
        else if (campaign.official)
        {
            campaignFolder = App.contentFolder;
        }
        
        string path = campaignFolder + "Campaigns/" + campaign.fileName + "/campaign" + App.extensionCampaign;
        Stream input = DotNetZip.Load(path);

        // The table comes first in the stream, and entry 0 is its own length, so starting the
        // running position at 0 puts the header straight after the table.
        long[] sectionPositions = LoadSectionsData(input);

        long position = 0; // position of current section

        foreach (sections section in allSections)
        {
            // Files with a shorter table than the current enum simply skip the later sections.
            if (sectionPositions.Length <= (int)section) { continue; }

            // Sections of length 0 are neither read nor counted. Example: table 65 bytes and
            // header 120 bytes puts the header at 65 and alliances at 185. The table entry itself
            // goes through LoadSectionData with no matching case, but its length still moves the
            // position forward.
            if (sectionPositions[(int)section] > 0)
            {
                LoadSectionData(campaign, input, section, position, sectionPositions[(int)section]);
                position += sectionPositions[(int)section];
            }
        }

        input.Close();
    }

    /// <summary>
    /// Reads only the header section into the existing campaign.definition, without replacing it as
    /// LoadCampaign does, then returns that definition's content. Unlike LoadCampaign, no
    /// "Campaigns/" folder is added to the path.
    /// </summary>
    public static Content LoadHeader(Campaign campaign, string fileName, string pathName)
    {
        string filePath = pathName + fileName + "/campaign" + App.extensionCampaign;
        Stream input = DotNetZip.Load(filePath);
        long[] sectionPositions = LoadSectionsData(input);
        // For the header this sum covers only entry 0, so the offset equals the table's own
        // length.
        long position = GetSectionPosition(sectionPositions, sections.header);
        CampaignFilesHeader.Read(campaign, input, position);
        input.Close();

        return campaign.definition.content;
    }


    #region Campaign functions

    /// <summary>
    /// Layout: one byte with the count, then count Int64 values, which BinaryWriter writes
    /// little-endian. The stream is returned with its Position at the end, which WriteTo ignores.
    /// </summary>
    private static MemoryStream CreateSectionsData(byte sectionCount, long[] sectionLengths)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);

        writer.Write(sectionCount);

        for (int i = 0; i < sectionCount; i++)
        {
            writer.Write(sectionLengths[i]);
        }

        return stream;
    }

    /// <summary>
    /// Overwrites one stored length in place; for example cores (value 3) is written at byte 1 + 24
    /// = 25. The stream must be seekable and writable.
    /// </summary>
    public static void ChangeSectionsData(Stream stream, sections section, long newLength)
    {
        BinaryWriter writer = new BinaryWriter(stream);

        // Figure out where in the file the length is stored
        // 1     + i * 8
        // first + i * long
        stream.Position = 1 + (int)section * 8;
        writer.Write(newLength);
    }

    /// <summary>
    /// Rewinds to the start, and leaves the stream just after the table. The count is one byte, so
    /// it is at most 255.
    /// </summary>
    public static long[] LoadSectionsData(Stream stream)
    {
        BinaryReader reader = new BinaryReader(stream);

        stream.Position = 0;
        int sectionCount = reader.ReadByte();
        long[] sectionLengths = new long[sectionCount];

        for (int i = 0; i < sectionCount; i++)
        {
            sectionLengths[i] = reader.ReadInt64();
        }

        return sectionLengths;
    }

    /// <summary>
    /// Adds up the lengths of every table entry with a lower enum value. That matches the byte
    /// layout only for sections whose allSections position follows the same order as the enum. If
    /// the section's value is past the table, the result is the sum of all entries.
    /// </summary>
    public static long GetSectionPosition(long[] sectionPositions, CampaignFiles.sections section)
    {
        long position = 0;

        for (int i = 0; i < sectionPositions.Length; i++)
        {
            if (i == (int)section)
            {
                break;
            }
            position += sectionPositions[i];
        }

        return position;
    }

    /// <summary>
    /// The sections.section member falls through to an empty stream, but SaveCampaign replaces that
    /// slot with the real table anyway.
    /// </summary>
    private static MemoryStream GetSectionData(sections section)
    {
        switch (section)
        {
            case sections.header: return CampaignFilesHeader.Write();
            case sections.alliances: return CampaignFilesAlliances.Write();
            case sections.cores: return CampaignFilesCores.Write();
            case sections.specialisations: return CampaignFilesSpecialisations.Write();
            case sections.scene: return CampaignFilesScene.Write();
            case sections.scenarios: return CampaignFilesScenarios.Write();
            case sections.variables: return CampaignFilesVariables.Write();
        }

        return new MemoryStream();
    }

    /// <summary>
    /// Each reader receives only the start offset and seeks there itself.
    /// </summary>
    private static void LoadSectionData(Campaign campaign, Stream stream, sections section, long position, long length)
    {
        switch (section)
        {
            case sections.header: CampaignFilesHeader.Read(campaign, stream, position); break;
            case sections.alliances: CampaignFilesAlliances.Read(campaign, stream, position); break;
            case sections.cores: CampaignFilesCores.Read(campaign, stream, position); break;
            case sections.specialisations: CampaignFilesSpecialisations.Read(campaign, stream, position); break;
            case sections.scene: CampaignFilesScene.Read(campaign, stream, position); break;
            case sections.scenarios: CampaignFilesScenarios.Read(campaign, stream, position); break;
            case sections.variables: CampaignFilesVariables.Read(campaign, stream, position); break;
        }
    }

    #endregion // Campaign functions

}
