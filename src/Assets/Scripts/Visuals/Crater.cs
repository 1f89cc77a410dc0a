/*
 * Places a crater decal with a random size, rotation and atlas quadrant, then fades it out and
 * destroys it after tick seconds unless it is parented. Craters on water terrain below height zero
 * are removed at once.
 */
using UnityEngine;

public class Crater : EffectVisuals
{
    private float alpha = 1.0f;

    public float tick = 30;

    bool expire = true;

    public override void Init()
    {
        if (transform.parent != null)
        {
            expire = false;
        }

        if(Map.GetTerrainHeight(transform.position) < 0)
        {
            if (Map.GetHexOnCoords(transform.position.x, transform.position.z).GetTerrainType().water)
            {
                Destroy(gameObject);
                return;
            }
        }
        gameObject.transform.localScale = Vector3.one * attribute * Random.Range(1,1.2f);
        gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, Random.Range(0, 360),0));

        // UVs are halved to cover one quarter of a 2x2 texture atlas, and two coin flips shift
        // them by 0.5 in u and v to pick a quadrant. For example, corner (1,1) becomes (0.5,0.5)
        // and may move to (1,0.5), (0.5,1) or (1,1).
        Vector2[] uv = GetComponent<MeshFilter>().mesh.uv;
        for(int i =0;i < uv.Length;i++)
        {
            uv[i] *= 0.5f;
        }

        if (Random.Range(0, 2) == 0)
        {
            for (int i = 0; i < uv.Length; i++)
            {
                uv[i] = new Vector2(uv[i][0] + 0.5f, uv[i][1]);
            }
        }

        if (Random.Range(0, 2) == 0)
        {
            for (int i = 0; i < uv.Length; i++)
            {
                uv[i] = new Vector2(uv[i][0], uv[i][1] + 0.5f);
            }
        }
        GetComponent<MeshFilter>().mesh.uv = uv;
    }

    public override void Play()
    {
        if(tick <= 0)
        {
            alpha -= Time.deltaTime;

            if(alpha <= 0)
            {
                Destroy(gameObject);
            }
            else
            {
                GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            }
        }
        else if(expire)
        {
            tick -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Parenting makes the crater permanent, because Play counts tick down only while expire is
    /// set.
    /// </summary>
    public void SetParent(Transform parent)
    {
        transform.parent = parent;
        expire = false;
    }
}
