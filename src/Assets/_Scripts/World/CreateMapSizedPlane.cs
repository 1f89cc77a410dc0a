/*
 * Replaces the mesh with one flat quad from the origin to the map's width and height, then removes
 * this script.
 */
using UnityEngine;

public class CreateMapSizedPlane : MonoBehaviour {
		
  void Start () {
    CreatePlane();
    Destroy(this);
  }
	
  private void CreatePlane(){
    MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
    Mesh mesh = meshFilter.mesh;
    mesh.Clear();

    Vector3 v0 = new Vector3(0,0,0);
    Vector3 v1 = new Vector3(Map.GetMapWidth(),0,0);
    Vector3 v2 = new Vector3(0,0,Map.GetMapHeight());
    Vector3 v3 = new Vector3(Map.GetMapWidth(),0,Map.GetMapHeight());
    mesh.vertices = new []{v0,v1,v2,v3};
    
    // The clockwise winding seen from above makes the quad face upward.
    mesh.triangles = new [] {	0, 2, 1, 
								1, 2, 3};

    // UVs equal the world x and z, so the texture runs one unit per world unit.
    Vector2 uv0 = new Vector2(v0.x,v0.z);
    Vector2 uv1 = new Vector2(v1.x,v1.z);
    Vector2 uv2 = new Vector2(v2.x,v2.z);
    Vector2 uv3 = new Vector2(v3.x,v3.z);
    mesh.uv = new []{uv0,uv1,uv2,uv3};   
  }
}
