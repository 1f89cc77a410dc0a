using UnityEngine;

public class UnitVisualStyle
{
	public Unit unit;
	public GameObject gameObject;
	public Transform transform;
	public UnitPlate plate;

	public float alpha = 1f;
	public bool fadeOut;
	public float fadeSpeed = 1f;
	public float finalRotation;

	public virtual void Init(Unit unit, GameObject gameObject)
	{
		this.unit = unit;
		this.gameObject = gameObject;
		this.transform = gameObject.transform;
	}
	public virtual void Create()
	{
	}
	public virtual void Clear()
	{
		if(plate != null)
			Object.Destroy(plate.gameObject);
	}
	public virtual void AdjustHeightToTerrain()
	{
	}
	public virtual void Fade(int direction, float speed)
	{
		fadeSpeed = speed;
		fadeOut = direction == -1;
		alpha = Mathf.Clamp01(alpha + direction * fadeSpeed * Time.deltaTime);
	}
	public virtual void SetAlpha(float alpha)
	{
		fadeOut = alpha != 1;
		this.alpha = alpha;
	}
	public virtual void UpdateCargo()
	{
	}
	public virtual void SetToRotation(float angle)
	{
		finalRotation = angle;
	}
	public void SetToFinalRotation()
	{
		SetToRotation(finalRotation);
	}
	public virtual void SetSkin(Skin skin)
	{
		unit.skin = skin;
	}
	public virtual void ClearSkin()
	{
		unit.skin = null;
	}
	public virtual void SetGlow(int unitGlow)
	{
	}
	public void SetGlow()
	{
		SetGlow(Settings.unitGlow);
	}
	public virtual void ChangeViewMode(int field, bool forceRefresh)
	{
	}
}
