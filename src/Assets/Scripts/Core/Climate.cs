/*
 * Climate settings: river and road factor pairs, a frozen flag, and bloom values that SetBloom
 * applies to the tactical camera.
 */
using UnityEngine;

public class Climate{
	public string name;
	public int id;
	public bool standard;
	public float[] bloom;
	public float[] river_factor = new float[]{1,1};
	public float[] roadFactor = new float[]{1.5f, 2f};
	public bool frozen;
	
	/// <summary>
	/// Reads bloom as intensity, threshold, blur iterations and spread, so it needs at least four
	/// entries; iterations are rounded and kept at least 1, so 0.4 becomes 1.
	/// </summary>
	public void SetBloom(){
		App.map.tacticalCamera.GetComponent<Bloom>().bloomIntensity = bloom[0];
		App.map.tacticalCamera.GetComponent<Bloom>().bloomThreshhold = bloom[1];
		App.map.tacticalCamera.GetComponent<Bloom>().bloomBlurIterations = Mathf.Max(1,Mathf.RoundToInt(bloom[2]));
		App.map.tacticalCamera.GetComponent<Bloom>().sepBlurSpread = bloom[3];
	}
}
