/*
 * Unity component that attaches campaign data, including a link back to its CampaignObject, to a
 * scene GameObject; its colour defaults to white.
 */
using UnityEngine;

public class CampaignGameObject : MonoBehaviour
{
	public string type;

	public string smName;

	public int id;

	public Vector3 position;

	public string reference;

	public Vector3 destination;

	public CampaignObject campaignObject;

	public Color color = Color.white;
}
