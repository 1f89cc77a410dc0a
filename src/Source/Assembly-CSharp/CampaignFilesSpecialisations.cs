/*
 * Writes a campaign definition's specialisation settings to a binary stream and reads them back.
 * Write takes the definition of the running game's campaign. It emits a flag, an optional date and
 * three faction-keyed sections, each prefixed by a count, or by -1 when that field is null. Read
 * expects the same layout at the given position and resolves faction ids through the campaign and
 * specialisation ids through GameSpecialisations. Nothing in the stream marks where a section
 * ends, so both methods must keep the same order of fields.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class CampaignFilesSpecialisations
{
	public static void Read(Campaign campaign, Stream stream, long position)
	{
		BinaryReader binaryReader = new BinaryReader(stream);
		// Reading starts at the caller's offset, so this block can sit inside a larger file. The
		// reader is never disposed, which leaves the stream open.
		stream.Position = position;
		CampaignDefinition definition = campaign.definition;
		definition.noSpecialisations = binaryReader.ReadBoolean();
		int num = binaryReader.ReadInt32();
		// -1 means no date was stored, and specStartDate then keeps whatever value it already had.
		// Any other value is the first of three ints.
		if (num != -1)
		{
			definition.specStartDate = new Date(num, binaryReader.ReadInt32(), binaryReader.ReadInt32());
		}
		int num2 = binaryReader.ReadInt32();
		// -1 leaves the field untouched, while 0 gives an empty dictionary. For example, the ints
		// 1, 3, 5 give faction 3 five points. An unknown faction or a count of zero or less is
		// dropped, but only after both of its ints are read.
		if (num2 != -1)
		{
			definition.startingSpecPoints = new Dictionary<Faction, int>();
			for (int i = 0; i < num2; i++)
			{
				Faction factionById = campaign.GetFactionById(binaryReader.ReadInt32());
				int num3 = binaryReader.ReadInt32();
				if (factionById != null && num3 > 0)
				{
					// If a faction id appears twice, Dictionary.Add throws.
					definition.startingSpecPoints.Add(factionById, num3);
				}
			}
		}
		num2 = binaryReader.ReadInt32();
		if (num2 != -1)
		{
			definition.hiddenSpecTypes = new Dictionary<Faction, List<SpecialisationType>>();
			for (int j = 0; j < num2; j++)
			{
				Faction factionById2 = campaign.GetFactionById(binaryReader.ReadInt32());
				if (factionById2 != null)
				{
					definition.hiddenSpecTypes.Add(factionById2, new List<SpecialisationType>());
					int num4 = binaryReader.ReadInt32();
					for (int k = 0; k < num4; k++)
					{
						// Specialisation ids that the registry cannot resolve are skipped.
						SpecialisationType specialisationTypeById = GameSpecialisations.GetSpecialisationTypeById(binaryReader.ReadInt32());
						if (specialisationTypeById != null)
						{
							definition.hiddenSpecTypes[factionById2].Add(specialisationTypeById);
						}
					}
				}
				else
				{
					// An unknown faction still has its count and ids read, so the next section
					// starts at the right offset.
					int num4 = binaryReader.ReadInt32();
					for (int k = 0; k < num4; k++)
					{
						binaryReader.ReadInt32();
					}
				}
			}
		}
		num2 = binaryReader.ReadInt32();
		if (num2 != -1)
		{
			definition.acquiredSpecTypes = new Dictionary<Faction, List<SpecialisationType>>();
			for (int l = 0; l < num2; l++)
			{
				Faction factionById3 = campaign.GetFactionById(binaryReader.ReadInt32());
				if (factionById3 != null)
				{
					definition.acquiredSpecTypes.Add(factionById3, new List<SpecialisationType>());
					int num5 = binaryReader.ReadInt32();
					for (int m = 0; m < num5; m++)
					{
						SpecialisationType specialisationTypeById2 = GameSpecialisations.GetSpecialisationTypeById(binaryReader.ReadInt32());
						if (specialisationTypeById2 != null)
						{
							definition.acquiredSpecTypes[factionById3].Add(specialisationTypeById2);
						}
					}
				}
				else
				{
					int num5 = binaryReader.ReadInt32();
					for (int m = 0; m < num5; m++)
					{
						binaryReader.ReadInt32();
					}
				}
			}
		}
	}

	/// <summary>
	/// The returned stream's position is at its end, so a caller must rewind it before reading.
	/// </summary>
	public static MemoryStream Write()
	{
		MemoryStream memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		CampaignDefinition definition = App.game.campaign.definition;
		binaryWriter.Write(definition.noSpecialisations);
		if (definition.specStartDate != null)
		{
			binaryWriter.Write(definition.specStartDate.day);
			binaryWriter.Write(definition.specStartDate.month);
			binaryWriter.Write(definition.specStartDate.year);
		}
		else
		{
			binaryWriter.Write(-1);
		}
		if (definition.startingSpecPoints != null)
		{
			binaryWriter.Write(definition.startingSpecPoints.Count);
			foreach (KeyValuePair<Faction, int> keyValuePair in definition.startingSpecPoints)
			{
				// Only ids are stored, so Read can restore them only against a campaign using the
				// same faction ids.
				binaryWriter.Write(keyValuePair.Key.id);
				binaryWriter.Write(keyValuePair.Value);
			}
		}
		else
		{
			binaryWriter.Write(-1);
		}
		if (definition.hiddenSpecTypes != null)
		{
			binaryWriter.Write(definition.hiddenSpecTypes.Count);
			foreach (KeyValuePair<Faction, List<SpecialisationType>> keyValuePair2 in definition.hiddenSpecTypes)
			{
				binaryWriter.Write(keyValuePair2.Key.id);
				binaryWriter.Write(keyValuePair2.Value.Count);
				foreach (SpecialisationType specialisationType in keyValuePair2.Value)
				{
					binaryWriter.Write(specialisationType.id);
				}
			}
		}
		else
		{
			binaryWriter.Write(-1);
		}
		if (definition.acquiredSpecTypes != null)
		{
			binaryWriter.Write(definition.acquiredSpecTypes.Count);
			foreach (KeyValuePair<Faction, List<SpecialisationType>> keyValuePair3 in definition.acquiredSpecTypes)
			{
				binaryWriter.Write(keyValuePair3.Key.id);
				binaryWriter.Write(keyValuePair3.Value.Count);
				for (int i = 0; i < keyValuePair3.Value.Count; i++)
				{
					binaryWriter.Write(keyValuePair3.Value[i].id);
				}
			}
		}
		else
		{
			binaryWriter.Write(-1);
		}
		return memoryStream;
	}
}
