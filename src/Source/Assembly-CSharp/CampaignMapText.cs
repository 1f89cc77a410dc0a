/*
 * Campaign map label with an inherited placement; font size defaults to 10.
 */
using UnityEngine;

public class CampaignMapText : CampaignObject
{
	public CampaignMapText()
	{
	}

	public int id;

	public string text = GeneralUI.emptyString;

	public int fontSize = 10;
}
