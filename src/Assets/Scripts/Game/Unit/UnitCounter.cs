/*
 * Draws a unit as a flat board-game counter. Create builds a counter body tinted by alliance, an
 * icon child, a hidden class icon and a name plate, using either a region of a NATO symbol atlas
 * or a per-type texture depending on Settings.NATOcounters. Show switches between counter,
 * class-only and empty presentations. ChangeViewMode offsets the counter when the hex also holds a
 * unit of the other field, and Fade moves alpha a step per call until it reaches 0 or 1. Init must
 * run before Create, and Create before the other members, since they use the child objects it
 * makes.
 */
using UnityEngine;

public class UnitCounter : UnitVisualStyle
{
	/// <summary>
	/// Used both as the height of the NATO name text and as the lift and shift applied to the
	/// counter when two units share a hex.
	/// </summary>
	public const float counterHeight = 0.1f;
	GameObject counterObj;

	GameObject iconObj;
	GameObject classObj;
	GameObject plateObj;
	GameObject nameObj;

	public override void Init(Unit unit, GameObject gameObject)
	{
		this.unit = unit;
		this.gameObject = gameObject;
		this.transform = gameObject.transform;
	}
	public override void Create()
	{
		counterObj = (GameObject)Object.Instantiate(App.map.unitCounterPrefab, transform.position, Quaternion.identity);
		counterObj.transform.parent = transform;

		// Assigned as sharedMaterial, so the counter starts on the alliance's common material;
		// later reads of .material give this renderer its own instance for per-unit tinting.
		counterObj.transform.GetComponent<Renderer>().sharedMaterial = unit.alliance.counterMaterial;

		iconObj = (GameObject)Object.Instantiate(App.map.unitCounterIconPrefab, transform.position + new Vector3(0, 0, 0), Quaternion.identity);
		iconObj.transform.parent = counterObj.transform;
		// NATO mode puts the atlas on the icon, picks the symbol cell through UVs in
		// UpdateUnitType and adds a text mesh with the original name; otherwise a per-type texture
		// is loaded once and cached on the unit type.
		if(Settings.NATOcounters)
		{
			iconObj.transform.GetComponent<Renderer>().sharedMaterial = App.map.NATOatlas;
			UpdateUnitType();
			nameObj = (GameObject)Object.Instantiate(App.map.unitCounterTextPrefab, transform.position + new Vector3(0, counterHeight, 0.21f), Quaternion.Euler(90,0,0));
			nameObj.transform.parent = counterObj.transform;
			nameObj.GetComponent<TextMesh>().text = unit.history.GetOriginalName();
			nameObj.GetComponent<TextMesh>().GetComponent<Renderer>().material.shader = App.map.popupTextShader;
		}else{
			if(unit.State(App.game.actualGameState).unitType.counterIcon == null){
				unit.State(App.game.actualGameState).unitType.counterIcon = Resources.Load("Graphics/Counters/" + unit.State(App.game.actualGameState).unitType.counter) as Texture2D;
			}
			iconObj.transform.GetComponent<Renderer>().material.shader = App.map.counterBase;
			iconObj.transform.GetComponent<Renderer>().material.mainTexture = (Texture2D)unit.State(App.game.actualGameState).unitType.counterIcon;
		}

		classObj = (GameObject)Object.Instantiate(App.map.unitCounterIconPrefab, transform.position, Quaternion.identity);
		classObj.transform.parent = counterObj.transform;
		classObj.transform.GetComponent<Renderer>().material.shader = App.map.counterIcon;
		classObj.transform.GetComponent<Renderer>().material.mainTexture = (Texture2D)unit.State(App.game.actualGameState).unitType.uClass.icon;	
		classObj.transform.GetComponent<Renderer>().material.color = unit.faction.alliance.color;	
		// The class icon starts hidden; only Show("class") turns it on.
		classObj.SetActive(false);

		plateObj = (GameObject)Object.Instantiate(App.map.counterPlate, transform.position, Quaternion.AngleAxis(180, transform.up));
		plateObj.transform.parent = transform;
		plate = plateObj.GetComponent<UnitPlate>();	
		plate.Init(unit);

		// If the inherited alpha is already zero, the new parts are made transparent at once
		// instead of appearing at full opacity.
		if(alpha == 0)
			SetAlpha(0f);

		// Map modes 1 and 3 stretch the counter body by 1.2 along its local z axis.
		if(Settings.mapMode == 3 || Settings.mapMode == 1)
			counterObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.2f);
	}
	public override void Clear()
	{
		Object.Destroy(counterObj);
		Object.Destroy(iconObj);
		Object.Destroy(classObj);

		if(plateObj != null)
			Object.Destroy(plateObj);
	}

	public void UpdateUnitType()
	{
		UnitType ut = unit.state.unitType;
		if(Settings.NATOcounters)
		{
			// The four UVs are corners of one cell in an 8 by 8 atlas, counted left to right and
			// top down from the class id: id 10 gives column 10 % 8 = 2 and row 10 / 8 = 1, so u
			// runs 0.25 to 0.375 and v from 0.875 down to 0.75.
			Vector2[] tris = new Vector2[4];
			int val = 8;
			float v = 1f / val;
			tris[0] = new Vector2(ut.uClass.id % val * v + v, 1-(ut.uClass.id / val * v));
			tris[1] = new Vector2(ut.uClass.id % val * v, 1-(ut.uClass.id / val * v) - v);
			tris[2] = new Vector2(ut.uClass.id % val * v, 1-(ut.uClass.id / val * v));
			tris[3] = new Vector2(ut.uClass.id % val * v + v, 1-(ut.uClass.id / val * v) - v);
			// The icon mesh needs four vertices for this array to fit.
			iconObj.GetComponent<MeshFilter>().mesh.uv = tris;
		}else{
			// The texture is loaded lazily and cached on the unit type, so later counters of the
			// same type reuse it.
			if(ut.counterIcon == null){
				ut.counterIcon = Resources.Load("Graphics/Counters/" + ut.counter) as Texture2D;
			}
			iconObj.transform.GetComponent<Renderer>().material.mainTexture = (Texture2D)ut.counterIcon;
		}
	}
	public override void ChangeViewMode(int field, bool forceRefresh)
	{
		// Only deployed units move. When the hex also holds a unit in the other slot (1 - field),
		// the counter of the field being viewed is raised and pushed back by counterHeight so it
		// sits on top; every other case puts it back at the hex centre.
		if(unit.IsDeployed()){
			if(unit.state.hex.state.units[1 - unit.state.unitType.field] != null){
				if(field == unit.state.unitType.field){
					transform.localPosition = new Vector3(0, counterHeight, counterHeight);
				}else{
					transform.localPosition = Vector3.zero;				
				}
			}else{
				transform.localPosition = Vector3.zero;				
			}
		}
	}
	/// <summary>
	/// An unknown mode string only activates the root object and leaves the children as they were.
	/// </summary>
	public void Show(string mode)
	{
		gameObject.SetActive(true);
		if(mode == "counter"){
			iconObj.SetActive(true);
			classObj.SetActive(false);
			plateObj.SetActive(true);
		}
		else if(mode == "class"){
			iconObj.SetActive(false);
			classObj.SetActive(true);	
			plateObj.SetActive(false);
		}
		else if(mode == "empty"){
			iconObj.SetActive(false);
			classObj.SetActive(false);	
			plateObj.SetActive(false);
		}
	}
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Meant to be called each frame with direction 1 to fade in or -1 to fade out; the fadeOut
	/// flag makes the colour reset and plate preparation run only on the first call after a change
	/// of direction.
	/// </summary>
	public override void Fade(int direction, float speed)
	{
		fadeSpeed = speed;

		if(direction == 1 && fadeOut)
		{
			fadeOut = false;
			counterObj.transform.GetComponent<Renderer>().material.color = unit.faction.alliance.color * new Color(1, 1, 1, alpha);
			iconObj.transform.GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
			plate.PrepareFade(direction, speed);
		}
		if(direction == -1 && !fadeOut)
		{
			fadeOut = true;
			counterObj.transform.GetComponent<Renderer>().material.color = unit.faction.alliance.color * new Color(1, 1, 1, alpha);
			iconObj.transform.GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
			plate.PrepareFade(direction, speed);
		}
		// Example: speed 2 at 60 fps changes alpha by about 0.033 per call, so a full fade takes
		// half a second.
		alpha += direction * fadeSpeed * Time.deltaTime;
		// At either end alpha is clamped: a finished fade-out hides a unit whose strength is zero
		// or less, and a finished fade-in puts the alliance and base materials back on the
		// counter.
		if(alpha >= 1 || alpha <= 0)
		{
			if(fadeOut){
				alpha = 0;
				if(unit.State(App.game.actualGameState).strength <= 0)
					unit.Hide();
			}
			else{
				alpha = 1;
				counterObj.transform.GetComponent<Renderer>().sharedMaterial = unit.alliance.counterMaterial;
				counterObj.transform.GetComponent<Renderer>().sharedMaterials[0] = unit.alliance.counterMaterial;
				counterObj.transform.GetComponent<Renderer>().sharedMaterials[1] = App.map.counterBaseMaterial;
				if(Settings.NATOcounters)
					iconObj.transform.GetComponent<Renderer>().sharedMaterial = App.map.NATOatlas;
			}
		}
		
		// Runs on every call, including after clamping, so the last frame shows alpha of exactly 0
		// or 1.
		counterObj.transform.GetComponent<Renderer>().material.color = unit.faction.alliance.color * new Color(1, 1, 1, alpha);
		iconObj.transform.GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
	}
	/// <summary>
	/// Jumps straight to the given alpha; 1 restores the shared materials, any other value tints
	/// with that alpha and sets fadeOut so the next Fade(1) starts a fresh fade-in. The plate
	/// follows the same alpha.
	/// </summary>
	public override void SetAlpha(float alpha)
	{
		if(alpha == 1){
			fadeOut = false;
			counterObj.transform.GetComponent<Renderer>().sharedMaterial = unit.alliance.counterMaterial;
			counterObj.transform.GetComponent<Renderer>().sharedMaterials[0] = unit.alliance.counterMaterial;
			counterObj.transform.GetComponent<Renderer>().sharedMaterials[1] = App.map.counterBaseMaterial;
			if(Settings.NATOcounters)
				iconObj.transform.GetComponent<Renderer>().sharedMaterial = App.map.NATOatlas;
		}else{
			fadeOut = true;
			counterObj.transform.GetComponent<Renderer>().material.color = unit.faction.alliance.color * new Color(1, 1, 1, alpha);
			iconObj.transform.GetComponent<Renderer>().material.color = new Color(1, 1, 1, alpha);
		}
		plate.SetAlpha(alpha);
		this.alpha = alpha;
	}
	public override void AdjustHeightToTerrain()
	{
		// Only the height changes; x and z keep the offset ChangeViewMode gave.
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, unit.state.hex.position.y, gameObject.transform.position.z);
	}
}
