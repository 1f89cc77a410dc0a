/*
 * Saves and loads the scenario and branch section of a campaign as one binary block. Write
 * serialises App.game.campaign.definition into a new MemoryStream, and Read parses the same field
 * order from a stream offset into the given campaign, so a change to one must be mirrored in the
 * other. Cross references are stored as ids and resolved on load. That is why scenarios come
 * first, then branches listing scenario ids, and last each scenario's five result branch ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CampaignFilesScenarios
{
	public static void Read(Campaign campaign, Stream stream, long position)
	{
		// The reader is not disposed, so the caller's stream stays open. Reading starts at
		// position and appends to the definition's lists.
		BinaryReader binaryReader = new BinaryReader(stream);
		stream.Position = position;
		campaign.definition.currentScenarioId = binaryReader.ReadInt32();
		int num = binaryReader.ReadInt32();
		for (int i = 0; i < num; i++)
		{
			int id = binaryReader.ReadInt32();
			CampaignScenario campaignScenario = new CampaignScenario(id, binaryReader.ReadString());
			campaignScenario.fileName = binaryReader.ReadString();
			campaignScenario.position = new Vector2(binaryReader.ReadSingle(), binaryReader.ReadSingle());
			campaignScenario.coreValue = binaryReader.ReadInt32();
			int num2 = binaryReader.ReadInt32();
			// -1 marks a null award dictionary and 0 an empty one, so the two round-trip
			// distinctly.
			if (num2 != -1)
			{
				campaignScenario.specPointsAward = new Dictionary<Faction, int>();
				for (int j = 0; j < num2; j++)
				{
					campaignScenario.specPointsAward.Add(campaign.GetFactionById(binaryReader.ReadInt32()), binaryReader.ReadInt32());
				}
			}
			int num3 = binaryReader.ReadInt32();
			for (int k = 0; k < num3; k++)
			{
				// Cores, flags and arrows store only x and z, and y comes back as 0. Cores are
				// looked up by name, flags by faction id.
				CampaignScenarioCore item = new CampaignScenarioCore
				{
					core = campaign.GetCoreByName(binaryReader.ReadString()),
					position = new Vector3(binaryReader.ReadSingle(), 0f, binaryReader.ReadSingle())
				};
				campaignScenario.cores.Add(item);
			}
			num3 = binaryReader.ReadInt32();
			for (int l = 0; l < num3; l++)
			{
				CampaignScenarioFlag item2 = new CampaignScenarioFlag
				{
					faction = campaign.GetFactionById(binaryReader.ReadInt32()),
					position = new Vector3(binaryReader.ReadSingle(), 0f, binaryReader.ReadSingle())
				};
				campaignScenario.flags.Add(item2);
			}
			num3 = binaryReader.ReadInt32();
			for (int m = 0; m < num3; m++)
			{
				// Only r, g and b are stored; the three-argument Color constructor sets alpha to
				// 1.
				CampaignScenarioArrow item3 = new CampaignScenarioArrow
				{
					position = new Vector3(binaryReader.ReadSingle(), 0f, binaryReader.ReadSingle()),
					destination = new Vector3(binaryReader.ReadSingle(), 0f, binaryReader.ReadSingle()),
					color = new Color(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle())
				};
				campaignScenario.arrows.Add(item3);
			}
			campaign.definition.scenarios.Add(campaignScenario);
		}
		campaign.definition.currentBranchId = binaryReader.ReadInt32();
		int branchCount = binaryReader.ReadInt32();
		for (int n = 0; n < branchCount; n++)
		{
			CampaignBranch campaignBranch = new CampaignBranch(binaryReader.ReadInt32());
			campaignBranch.name = binaryReader.ReadString();
			int num4 = binaryReader.ReadInt32();
			if (num4 != -1)
			{
				// -1 in the first date slot means no date was saved, and the constructor's default
				// date stays. Otherwise the three ints are passed in the order written: day,
				// month, year.
				campaignBranch.date = new Date(num4, binaryReader.ReadInt32(), binaryReader.ReadInt32());
			}
			int num5 = binaryReader.ReadInt32();
			if (num5 != -1)
			{
				for (int num6 = 0; num6 < num5; num6++)
				{
					// Scenario ids resolve against the scenarios read above.
					CampaignScenario scenarioById = campaign.definition.GetScenarioById(binaryReader.ReadInt32());
					campaignBranch.AddScenario(scenarioById);
				}
			}
			int num7 = binaryReader.ReadInt32();
			if (num7 != -1)
			{
				for (int num8 = 0; num8 < num7; num8++)
				{
					// Only the image is stored, so events come back with default text and title.
					campaignBranch.AddEvent(binaryReader.ReadString());
				}
			}
			campaign.definition.branches.Add(campaignBranch);
		}
		campaign.definition.startingBranch = campaign.definition.GetBranchById(binaryReader.ReadInt32());
		// Results are read last because they point at branches. Scenarios are indexed from 0, so
		// this expects definition.scenarios to have been empty before Read.
		for (int num9 = 0; num9 < num; num9++)
		{
			for (int num10 = 0; num10 < 5; num10++)
			{
				campaign.definition.scenarios[num9].result[num10] = campaign.definition.GetBranchById(binaryReader.ReadInt32());
			}
		}
	}

	public static MemoryStream Write()
	{
		// After writing, the returned stream's Position is at its end.
		MemoryStream memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		CampaignDefinition definition = App.game.campaign.definition;
		binaryWriter.Write(definition.currentScenarioId);
		binaryWriter.Write(definition.scenarios.Count);
		foreach (CampaignScenario campaignScenario in definition.scenarios)
		{
			binaryWriter.Write(campaignScenario.id);
			binaryWriter.Write(campaignScenario.name);
			binaryWriter.Write(campaignScenario.fileName);
			binaryWriter.Write(campaignScenario.position.x);
			binaryWriter.Write(campaignScenario.position.y);
			binaryWriter.Write(campaignScenario.coreValue);
			// null writes -1, so Read leaves specPointsAward null.
			if (campaignScenario.specPointsAward != null)
			{
				binaryWriter.Write(campaignScenario.specPointsAward.Count);
				foreach (KeyValuePair<Faction, int> keyValuePair in campaignScenario.specPointsAward)
				{
					binaryWriter.Write(keyValuePair.Key.id);
					binaryWriter.Write(keyValuePair.Value);
				}
			}
			else
			{
				binaryWriter.Write(-1);
			}
			binaryWriter.Write(campaignScenario.cores.Count);
			for (int i = 0; i < campaignScenario.cores.Count; i++)
			{
				binaryWriter.Write(campaignScenario.cores[i].core.name);
				binaryWriter.Write(campaignScenario.cores[i].position.x);
				binaryWriter.Write(campaignScenario.cores[i].position.z);
			}
			binaryWriter.Write(campaignScenario.flags.Count);
			for (int j = 0; j < campaignScenario.flags.Count; j++)
			{
				binaryWriter.Write(campaignScenario.flags[j].faction.id);
				binaryWriter.Write(campaignScenario.flags[j].position.x);
				binaryWriter.Write(campaignScenario.flags[j].position.z);
			}
			binaryWriter.Write(campaignScenario.arrows.Count);
			for (int k = 0; k < campaignScenario.arrows.Count; k++)
			{
				binaryWriter.Write(campaignScenario.arrows[k].position.x);
				binaryWriter.Write(campaignScenario.arrows[k].position.z);
				binaryWriter.Write(campaignScenario.arrows[k].destination.x);
				binaryWriter.Write(campaignScenario.arrows[k].destination.z);
				binaryWriter.Write(campaignScenario.arrows[k].color.r);
				binaryWriter.Write(campaignScenario.arrows[k].color.g);
				binaryWriter.Write(campaignScenario.arrows[k].color.b);
			}
		}
		binaryWriter.Write(definition.currentBranchId);
		binaryWriter.Write(definition.branches.Count);
		foreach (CampaignBranch campaignBranch in definition.branches)
		{
			binaryWriter.Write(campaignBranch.id);
			binaryWriter.Write(campaignBranch.name);
			// Day, month and year match the three ints Read takes; null writes a lone -1.
			if (campaignBranch.date != null)
			{
				binaryWriter.Write(campaignBranch.date.day);
				binaryWriter.Write(campaignBranch.date.month);
				binaryWriter.Write(campaignBranch.date.year);
			}
			else
			{
				binaryWriter.Write(-1);
			}
			// Null lists, as CampaignBranch keeps them when empty, are written as -1.
			if (campaignBranch.scenarios != null)
			{
				binaryWriter.Write(campaignBranch.scenarios.Count);
				for (int l = 0; l < campaignBranch.scenarios.Count; l++)
				{
					binaryWriter.Write(campaignBranch.scenarios[l].id);
				}
			}
			else
			{
				binaryWriter.Write(-1);
			}
			if (campaignBranch.events != null)
			{
				binaryWriter.Write(campaignBranch.events.Count);
				for (int m = 0; m < campaignBranch.events.Count; m++)
				{
					// Only the image is written; event text and title are not saved.
					binaryWriter.Write(campaignBranch.events[m].image);
				}
			}
			else
			{
				binaryWriter.Write(-1);
			}
		}
		// startingBranch and all five result slots of every scenario must be set, since their ids
		// are read here.
		binaryWriter.Write(definition.startingBranch.id);
		foreach (CampaignScenario campaignScenario2 in definition.scenarios)
		{
			for (int n = 0; n < 5; n++)
			{
				binaryWriter.Write(campaignScenario2.result[n].id);
			}
		}
		return memoryStream;
	}
}
