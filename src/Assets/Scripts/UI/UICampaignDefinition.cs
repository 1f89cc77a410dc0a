/*
 * Holds the display data for one campaign entry, including its content and preview image.
 */
using UnityEngine;

public class UICampaignDefinition
{
	public string name;
	public string descr;
	public string file;
	public string path;
	public bool official;
	public string mod;

	public Content content;
	public Texture2D image;

}
