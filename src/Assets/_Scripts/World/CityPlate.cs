/*
 * Shows a hex's custom name on a plate coloured by its owner's alliance. Init must run first,
 * since it caches the text mesh used by every other method. Fading works in two parts: PrepareFade
 * sets the direction and speed, and Fade must then be called every frame until SetAlpha reaches 0
 * or 1.
 */
using UnityEngine;

public class CityPlate : MonoBehaviour {
  public Hex hex;
  
  private float fadeSpeed;
  public int fade;
  private TextMesh textMesh; 
  public float alpha = 1;
	
  public void Init (Hex hex) {
    this.hex = hex;
    
    GameObject gameObject = transform.Find("text").gameObject; 
    textMesh = gameObject.GetComponent<TextMesh>(); 
    textMesh.GetComponent<Renderer>().material.shader = App.map.popupTextShader;
    
    UpdateOwner();
    UpdateScale(App.map.cameraControl.GetUnitPlateScale());
		FaceCamera();
    UpdateText();
  }
  
  public void UpdateScale(float scale) {
    // Plates are drawn at 90 % of the camera control's unit-plate scale.
    transform.localScale = Vector3.one * scale * 0.9f;
  }
	
  public void FaceCamera() {
    transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.down);
  }
  
  public void UpdateText() {
    textMesh.text = hex.customName;
    
    MeshFilter mesh_filter = gameObject.GetComponent<MeshFilter>();
    Mesh mesh = mesh_filter.mesh;

    Vector3[] vertices = mesh.vertices;
    
    // The temporary collider sizes itself to the text's bounds, which gives a width. It is removed
    // at the end.
    BoxCollider textBoxCollider = textMesh.gameObject.AddComponent<BoxCollider>();
    
    float width = textBoxCollider.size.x / 2;
    
    float left = 0.1f;
    
    // With a collider width of 2, the inner edges sit at ±0.9 and the outer caps at ±1.1.
    vertices[2] = new Vector3 (width - left, 0, vertices[2].z);
    vertices[3] = new Vector3 (width - left, 0, vertices[3].z);
    
    vertices[1] = new Vector3 (width - left + 0.2f, 0, vertices[1].z);
    vertices[0] = new Vector3 (width - left + 0.2f, 0, vertices[0].z);
    
    vertices[9] = new Vector3 (width - left, 0, vertices[9].z);
    vertices[8] = new Vector3 (width - left, 0, vertices[8].z);
    
    vertices[6] = new Vector3 (-width + left, 0, vertices[6].z);
    vertices[7] = new Vector3 (-width + left, 0, vertices[7].z);
    
    vertices[5] = new Vector3 (-width + left - 0.2f, 0, vertices[5].z);
    vertices[4] = new Vector3 (-width + left - 0.2f, 0, vertices[4].z);
    
    mesh.vertices = vertices;
    
    Destroy(textMesh.gameObject.GetComponent<BoxCollider>());
  }
  
  public void UpdateOwner() {
    GetComponent<Renderer>().sharedMaterial = hex.state.faction.alliance.unitPlate;
  }
  
  public void PrepareFade(int direction) {
    // At the default speed of 2, a full fade takes half a second.
    PrepareFade (direction, 2);
  }
    
  public void PrepareFade(int direction, float speed) {
    fade = direction;
    fadeSpeed = speed;
    // Switches to an alpha-capable shader on a per-plate material instance. The object is
    // activated so a fade-in can be seen.
    GetComponent<Renderer>().material.shader = App.map.emblemsBgAlphaShader;
    gameObject.SetActive(true);
  }
  
  public void Fade() {
    // fade is +1 to fade in and -1 to fade out. Once a bound is reached, SetAlpha clamps and stops
    // the fade.
    alpha += fade * fadeSpeed * Time.deltaTime;
    if (alpha >= 1) {
      SetAlpha(1);
    } else if (alpha <= 0) {
      SetAlpha(0);
    } else {
      Color color = GetComponent<Renderer>().material.color;
      GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, alpha);
      // During the fade, the text takes the plate's RGB together with the current alpha.
      textMesh.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, alpha);
    }
  }
  
  public void SetAlpha(float a) {
    alpha = a;
    if (alpha == 1) {
      fade = 0;
      gameObject.SetActive(true);
      // Reaching full opacity restores the shared alliance material and white text, which drops
      // the alpha instance.
      GetComponent<Renderer>().sharedMaterial = hex.state.faction.alliance.unitPlate;
      textMesh.GetComponent<Renderer>().material.color = Color.white;
    } else if (alpha == 0) {
      fade = 0;
      // At zero alpha the plate is hidden rather than destroyed.
      gameObject.SetActive(false);
    }
  }
}
