/*
 * Saves and loads the decoration and map-text section of a campaign. Write serialises
 * App.game.campaign.definition into a new MemoryStream. Read restores the same field order from a
 * stream offset and appends to the definition's lists, so the two must change together.
 */
using System;
using System.IO;
using UnityEngine;

public class CampaignFilesScene
{
	public static void Read(Campaign campaign, Stream stream, long position)
	{
		BinaryReader binaryReader = new BinaryReader(stream);
		stream.Position = position;
		int num = binaryReader.ReadInt32();
		for (int i = 0; i < num; i++)
		{
			CampaignDecoration campaignDecoration = new CampaignDecoration();
			campaignDecoration.name = binaryReader.ReadString();
			// Decorations keep a full 3D position, all four quaternion components and a 3D scale.
			campaignDecoration.position = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
			campaignDecoration.rotation = new Quaternion(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
			campaignDecoration.scale = new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle());
			campaign.definition.decorations.Add(campaignDecoration);
		}
		// currentTextId sits between the two lists, matching Write.
		campaign.definition.currentTextId = binaryReader.ReadInt32();
		num = binaryReader.ReadInt32();
		for (int j = 0; j < num; j++)
		{
			CampaignMapText campaignMapText = new CampaignMapText();
			campaignMapText.id = binaryReader.ReadInt32();
			// Map text keeps only x and z, and y comes back as 0.
			campaignMapText.position = new Vector3(binaryReader.ReadSingle(), 0f, binaryReader.ReadSingle());
			// Only the yaw is stored, and the text is laid flat as Euler(90, yaw, 0). A saved 45
			// returns as (90, 45, 0) whatever the other angles were.
			campaignMapText.rotation = Quaternion.Euler(90f, binaryReader.ReadSingle(), 0f);
			campaignMapText.fontSize = binaryReader.ReadInt32();
			campaign.definition.campaignMapText.Add(campaignMapText);
		}
	}

	public static MemoryStream Write()
	{
		MemoryStream memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		CampaignDefinition definition = App.game.campaign.definition;
		binaryWriter.Write(definition.decorations.Count);
		foreach (CampaignDecoration campaignDecoration in definition.decorations)
		{
			binaryWriter.Write(campaignDecoration.name);
			binaryWriter.Write(campaignDecoration.position.x);
			binaryWriter.Write(campaignDecoration.position.y);
			binaryWriter.Write(campaignDecoration.position.z);
			binaryWriter.Write(campaignDecoration.rotation.x);
			binaryWriter.Write(campaignDecoration.rotation.y);
			binaryWriter.Write(campaignDecoration.rotation.z);
			binaryWriter.Write(campaignDecoration.rotation.w);
			binaryWriter.Write(campaignDecoration.scale.x);
			binaryWriter.Write(campaignDecoration.scale.y);
			binaryWriter.Write(campaignDecoration.scale.z);
		}
		binaryWriter.Write(definition.currentTextId);
		binaryWriter.Write(definition.campaignMapText.Count);
		// The text string itself is not written, only id, placement and font size.
		foreach (CampaignMapText campaignMapText in definition.campaignMapText)
		{
			binaryWriter.Write(campaignMapText.id);
			binaryWriter.Write(campaignMapText.position.x);
			binaryWriter.Write(campaignMapText.position.z);
			binaryWriter.Write(campaignMapText.rotation.eulerAngles.y);
			binaryWriter.Write(campaignMapText.fontSize);
		}
		return memoryStream;
	}
}
