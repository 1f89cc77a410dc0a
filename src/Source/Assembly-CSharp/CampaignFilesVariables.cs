/*
 * Saves and loads a campaign's variables as a binary section: name, the ids of the branches it
 * applies to, value, map x and z, and alliance id. Read mirrors Write's field order from a stream
 * offset and appends to definition.variables.
 */
using System;
using System.IO;
using UnityEngine;

public class CampaignFilesVariables
{
	public static void Read(Campaign campaign, Stream stream, long position)
	{
		BinaryReader binaryReader = new BinaryReader(stream);
		stream.Position = position;
		int num = binaryReader.ReadInt32();
		for (int i = 0; i < num; i++)
		{
			CampaignVariable campaignVariable = new CampaignVariable();
			campaignVariable.name = binaryReader.ReadString();
			int num2 = binaryReader.ReadInt32();
			for (int j = 0; j < num2; j++)
			{
				// Branch ids resolve through definition.GetBranchById, as in the scenario section,
				// where branches are added before any lookup.
				campaignVariable.branches.Add(campaign.definition.GetBranchById(binaryReader.ReadInt32()));
			}
			campaignVariable.value = binaryReader.ReadInt32();
			campaignVariable.position = new Vector3(binaryReader.ReadSingle(), 0f, binaryReader.ReadSingle());
			campaignVariable.alliance = campaign.GetAllianceById(binaryReader.ReadInt32());
			campaign.definition.variables.Add(campaignVariable);
		}
	}

	public static MemoryStream Write()
	{
		MemoryStream memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		CampaignDefinition definition = App.game.campaign.definition;
		binaryWriter.Write(definition.variables.Count);
		for (int i = 0; i < definition.variables.Count; i++)
		{
			binaryWriter.Write(definition.variables[i].name);
			binaryWriter.Write(definition.variables[i].branches.Count);
			foreach (CampaignBranch campaignBranch in definition.variables[i].branches)
			{
				binaryWriter.Write(campaignBranch.id);
			}
			binaryWriter.Write(definition.variables[i].value);
			binaryWriter.Write(definition.variables[i].position.x);
			binaryWriter.Write(definition.variables[i].position.z);
			// Every variable needs an alliance here; tooltip is not saved.
			binaryWriter.Write(definition.variables[i].alliance.id);
		}
		return memoryStream;
	}
}
