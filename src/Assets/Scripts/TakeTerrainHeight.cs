/*
 * Waits until the scenario controller is ready, then in world mode moves each child onto the
 * terrain once, deleting children where the terrain is at or below -0.01, and removes itself.
 */
using System;
using UnityEngine;

public class TakeTerrainHeight : MonoBehaviour
{
    private void Update()
    {
        if (App.scenarioController.ready)
        {
            if (App.map.modes.IsWorldMode())
            {
                foreach (Transform transform in base.transform)
                {
                    float terrainHeight = Map.GetTerrainHeight(transform.transform.position, false);
                    if (terrainHeight <= -0.01f)
                    {
                        // Destroy takes effect after this frame's updates, so deleting children
                        // here doesn't disturb the loop over them.
                        UnityEngine.Object.Destroy(transform.gameObject);
                    }
                    else
                    {
                        transform.transform.position = new Vector3(transform.transform.position.x, terrainHeight, transform.transform.position.z);
                    }
                }
                if (base.gameObject.GetComponent<HighlightedObject>() != null)
                {
                    base.gameObject.GetComponent<HighlightedObject>().ReinitMaterials();
                }
            }
            // Runs outside world mode too, so children are moved only if world mode is on in the
            // first ready frame.
            UnityEngine.Object.Destroy(this);
        }
    }
}
