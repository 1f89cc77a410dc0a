/*
 * Flattens the attached mesh onto the terrain once at startup and then removes this script.
 * Nothing happens while no terrain is active.
 */
using UnityEngine;

public class BendOverTerrain : MonoBehaviour {
	void  Start (){
		
		if(Terrain.activeTerrain==null){
			return;
		}
		
		BendMesh(this.gameObject);
		Destroy(this);
	}


	public static void BendMesh (GameObject obj){
		MeshFilter mf_filter = obj.transform.GetComponent<MeshFilter>();
		Mesh mesh = mf_filter.mesh;
        Vector3[] vertices = mesh.vertices;
		
		
		for (int i = 0; i < vertices.Length; i++){

			// The height is sampled at the object position plus the raw local vertex offset, so
			// rotation and scale are ignored. The sampled height becomes the local y, and anything
			// below -0.02 is raised to -0.02.
			float vertex_world_y = Map.GetTerrainHeight(obj.transform.position+vertices[i]);
			if(vertex_world_y<-0.02f){
				vertex_world_y = -0.02f;
			}
			
			vertices[i] = new Vector3(

				vertices[i].x,

				vertex_world_y,

				vertices[i].z
			);
		}

        mesh.vertices = vertices;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
    }

}
