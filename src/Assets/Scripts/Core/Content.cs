using UnityEngine;

// A content pack of the game: the base game ("Default") or a DLC. It is available once owned.
public class Content {
	public enum types {
		special,
		campaign,
		medal
	}

	public string name;
	public types type;
	public string link;
	public int[] coordinates;
	public string password;
	public string shop;
	public string serial;
	public bool available;
	public Texture2D icon;
	public Texture2D iconUnavailable;

	public void GoToShop() {
		if (shop != null) {
			Application.OpenURL(shop);
		}
	}
}
