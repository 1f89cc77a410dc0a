/*
 * When a terrain is active, Awake first places the object: just below zero if its name starts with
 * "$", otherwise on the terrain. It then bends the mesh to follow the ground and removes this
 * script. Placement has to come first, because the bending subtracts the object's final position.y
 * from every sampled height.
 */
using UnityEngine;

public class BendOverTerrainAdvanced : MonoBehaviour {
	public bool allowUnderWater;
	public bool foundations;
	
	void Awake (){
		
		if(Terrain.activeTerrain==null){
			return;
		}
		
		AdjustObjectsToTerrainHeight();
		BendMesh(this.gameObject);
		Destroy(this);
	}


	public void BendMesh (GameObject obj){
		MeshFilter mf_filter = obj.transform.GetComponent<MeshFilter>();
		Mesh mesh = mf_filter.mesh;
        Vector3[] vertices = mesh.vertices;

		for (int i = 0; i < vertices.Length; i++){
			// With foundations on, only vertices below the pivot are moved. Otherwise every vertex
			// is moved.
			if(foundations==false || vertices[i].y<0){
				
				// The sample point applies the object's rotation and a uniform scale taken from
				// localScale.x.
				float vertex_world_y = Map.GetTerrainHeight(obj.transform.position+ obj.transform.rotation * vertices[i]*obj.transform.localScale.x);
				if(allowUnderWater==false && vertex_world_y<-0.02f){
					vertex_world_y = -0.02f;
				}

				// Foundation vertices drop exactly to ground level relative to the pivot. Other
				// vertices keep their shape and are offset by the ground height, e.g. pivot y 1,
				// ground 1.3 and vertex y 0.5 gives 0.8.
				if(foundations){
					vertices[i] = new Vector3(
						
						vertices[i].x,
						
						(vertex_world_y-obj.transform.position.y),
						
						vertices[i].z
					);
				}else{
					vertices[i] = new Vector3(
						
						vertices[i].x,
						
						vertices[i].y + vertex_world_y - obj.transform.position.y,
						
						vertices[i].z
					);					
				}
			}
		}

        mesh.vertices = vertices;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
    }
	
	void AdjustObjectsToTerrainHeight(){
		
		if(this.gameObject.name.StartsWith("$")){
			float offset = -0.01f;
			transform.position =  new Vector3(transform.position.x ,offset, transform.position.z);
		}else{
			float new_height = Map.GetTerrainHeight(gameObject.transform.position);
			transform.position = new Vector3(transform.position.x ,new_height,transform.position.z);
		}
	}

}
