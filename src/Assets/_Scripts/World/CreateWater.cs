/*
 * Holds one shared water object. Init builds the tiled version. Show and Hide only work after one
 * of the two builders has assigned waterObj.
 */
using UnityEngine;

public class CreateWater {
	public static GameObject waterObj;
	public static void Init () {
		CreateWaterAdvanced();
	}
	
	public static void Show () {
		waterObj.SetActive(true);
	}
	
	public static void Hide () {
		waterObj.SetActive(false);
	}

  /// <summary>
  /// Single-quad water at y -0.01, with the texture stretched once across the whole map.
  /// </summary>
  public static void CreateWaterSimple(){
    waterObj = GameObject.Find ("WaterPlane");
    waterObj.transform.position = new Vector3 (0, -0.01f, 0);
    
    MeshFilter meshFilter = waterObj.GetComponent<MeshFilter>();
    Mesh mesh = meshFilter.mesh;
    mesh.Clear();

    Vector3 v0 = new Vector3(0,0,0);
    Vector3 v1 = new Vector3(Map.GetMapWidth(),0,0);
    Vector3 v2 = new Vector3(0,0,Map.GetMapHeight());
    Vector3 v3 = new Vector3(Map.GetMapWidth(),0,Map.GetMapHeight());
    mesh.vertices = new []{v0,v1,v2,v3};
    
    mesh.triangles = new [] {	0, 2, 1, 
    							1, 2, 3};

    Vector2 uv0 = new Vector2(0,0);
    Vector2 uv1 = new Vector2(1,0);
    Vector2 uv2 = new Vector2(0,1);
    Vector2 uv3 = new Vector2(1,1);
    mesh.uv = new []{uv0,uv1,uv2,uv3};   
    
    waterObj.gameObject.layer = 31;//to not be affected by minimap camera

  }
  
  public static void CreateWaterAdvanced(){
    // Builds a grid with 0.4 spacing, stored column by column: vertex i is in column i/height and
    // row i%height.
    waterObj = GameObject.Find ("Water4/Tile");
    
    MeshFilter meshFilter = waterObj.GetComponent<MeshFilter>();
    Mesh mesh = meshFilter.mesh;
    mesh.Clear();
    
    float size = 0.4f;
    
    // For example, a 2×1 map gives height ceil(1/0.4)+1 = 4 and width ceil(2/0.4)+1 = 6. The last
    // row's z of 1.2 is clamped to 1.0.
    int height = (int)Mathf.Ceil(Map.GetMapHeight()/size)+1;
    int width = (int)Mathf.Ceil(Map.GetMapWidth()/size)+1;
    int count = height*width;
    Vector3[] v = new Vector3[count];
    for (int i = 0; i < count; i++) {
      float x= (i/height)*size;
      if(x>Map.GetMapWidth()){x=Map.GetMapWidth();}
      float z= (i%height)*size;
      if(z>Map.GetMapHeight()){z=Map.GetMapHeight();}
      v[i] = new Vector3(x,0,z);
    }
    mesh.vertices = v;
    
    
    int tCount = (height-1)*(width-1)*2;
    int[] t = new int[tCount*3];
    int index = 0;
    for (int i = 0; i < count; i++) {
      // Every vertex outside the last column adds an upper triangle (unless it is in the top row)
      // and a lower triangle (unless it is in the bottom row). This gives exactly two per cell,
      // which matches tCount.
      if(i/height!=width-1 && i%height!=height-1){
        t[index] = i;
        t[index+1] = i+1;
        t[index+2] = i+height;
        index+=3;
      }
      if(i/height!=width-1 && i%height!=0){
        t[index] = i;
        t[index+1] = i+height;
        t[index+2] = i+height-1;
        index+=3;
      }
    }
    mesh.triangles = t;

    Vector2[] uv = new Vector2[count];   
    // UVs use world coordinates, so the texture runs one unit per world unit, the same as the
    // plane.
    for (int i = 0; i < count; i++) {
      float x= (i/height)*size;
      if(x>Map.GetMapWidth()){x=Map.GetMapWidth();}
      float z= (i%height)*size;
      if(z>Map.GetMapHeight()){z=Map.GetMapHeight();}
      uv[i] = new Vector2(x,z);
    }
    mesh.uv = uv;
    
    waterObj.gameObject.layer = 31;//to not be affected by minimap camera
  }

}
