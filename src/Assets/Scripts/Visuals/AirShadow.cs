using UnityEngine;

// keeps an aircraft's shadow flat on the ground below it

public class AirShadow : MonoBehaviour
{
    public bool update = false;

    public void Init()
    {
        GetComponent<Renderer>().sharedMaterial = App.map.airShadowsMaterial;
        UpdateOnce();
    }

    public void UpdateOnce()
    {
        Vector3 aircraft = transform.parent.position;
        transform.position = new Vector3(aircraft.x, Map.GetTerrainHeight(aircraft, false) + 0.01f, aircraft.z);
        transform.rotation = Quaternion.Euler(0, transform.parent.rotation.eulerAngles.y, 0);
    }

    void Update()
    {
        if (update)
        {
            UpdateOnce();
        }
    }
}
