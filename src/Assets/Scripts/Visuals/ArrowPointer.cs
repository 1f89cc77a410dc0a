/*
 * Draws an arced arrow from this object's position to a map hex as a mesh rebuilt every frame,
 * then shows a damage splash and removes the arrow. Init reads the effect data list, turns the
 * object toward the target and fixes a local curve from the origin to travelDestination, and Play
 * must then run once per frame. Play moves one parameter, bezierTime, up to 1 while BuildMesh
 * grows the arrow, fires the splash once, and then either fades the material after FadeOut has
 * been called or moves bezierTime from 1 to 2 while DebuildMesh shortens the arrow. Both mesh
 * builders sample the curve through GetVertexPosition.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArrowPointer : EffectVisuals
{
    private float alpha = 1.0f;

    private Vector3 startPosition;
    private Vector3 targetPosition;

    float travelDistance;
    Vector3 travelDestination;

    /// <summary>
    /// A value of -1 means no splash is pending, so Play uses this as a one-shot flag.
    /// </summary>
    int damage = -1;

    /// <summary>
    /// Runs from the head-length fraction up to 1 while the arrow grows, then from 1 to 2 while it
    /// retracts.
    /// </summary>
    private float bezierTime = 0;

    public float arcHeight = 1.0f;
    public float startHeight = 0.1f;
    public float endHeight = 0.1f;

    /// <summary>
    /// Curve parameter units per second: at 0.04, going from 0 to 1 takes 25 seconds.
    /// </summary>
    public float speed = 0.04f;

    public float arrowWidthHalf = 0.1f;
    public float arrowHeadLength = 0.1f;
    public float arrowHeadWidth = 0.4f;

    /// <summary>
    /// Set only by FadeOut, and read by Play only after growth has finished.
    /// </summary>
    private bool fade = false;

    private Unit target;

    public override void Init()
    {
        // The data list holds the target hex id at [0], the damage at [1], a sideways offset in
        // hundredths at [2] and the target unit id at [3].
        damage = data[1];
        target = App.game.scenario.GetUnitById(data[3],App.game.actualGameState);

        startPosition = transform.position;
        targetPosition = Map.GetHexById(data[0]).position;

        travelDistance = Vector3.Distance(startPosition,targetPosition);
        // The end point lies on local +z because LookAt below turns local z toward the target, so
        // a mesh built in local space points along the shot.
        travelDestination = new Vector3(0, 0, travelDistance);

        transform.LookAt(targetPosition);

        int attribute = (int)(this.attribute);
        // The attribute packs the colour as decimal groups RRRGGGBBB. For example, 255128064 gives
        // r=255, g=255128-255000=128 and b=64, and each is divided by 255.
        GetComponent<Renderer>().material.color = new Color((attribute / 1000000) / 255f, ((attribute / 1000) - ((attribute / 1000000) * 1000)) / 255f, (attribute % 1000) / 255f);

        if(data[2] != 0)
        {
            float offset = (float)data[2] / 100f;
            // Translate works in local space by default, so after LookAt Vector3.left moves the
            // arrow sideways to its line. The target moves by the same world delta, so the path
            // keeps its direction. For example, data[2]=25 shifts it by 0.25.
            transform.Translate(Vector3.left * offset);
            targetPosition += (transform.position - startPosition);
            startPosition = transform.position;
        }

        // Heights are added after the offset. startHeight lifts the object itself, while
        // targetPosition is used afterwards only to place the splash.
        startPosition += new Vector3(0, startHeight, 0);
        targetPosition += new Vector3(0, endHeight, 0);

        transform.position = startPosition;

        // Starting at the head-length fraction means the first frame already has a full head. For
        // example, a head of 0.1 over a distance of 2 starts at 0.05. travelDistance must be
        // nonzero here and in every later division.
        bezierTime = arrowHeadLength / travelDistance;
    }

    public override void Play()
    {
        if (bezierTime < 1.0f)
        {
            // The clamp makes the value land exactly on 1, so the next frame takes the else
            // branch.
            bezierTime = Mathf.Min(1.0f, bezierTime + (Time.deltaTime * speed));
            BuildMesh();
        }
        else
        {
            // Resetting damage to -1 means the splash and plate refresh happen once, even though
            // this branch runs every later frame. The splash sits 0.1 below the raised target
            // point.
            if (damage >= 0)
            {
                App.map.effectManager.PlayEffect("DamageSplash", targetPosition - new Vector3(0, 0.1f, 0), new List<int> { damage });
                damage = -1;

                // The unit lookup in Init or the unit's visuals may be null, so either check skips
                // the plate refresh.
                if(target != null)
                {
                    if (target.visuals != null)
                    {
                        target.visuals.UpdatePlates();
                        target.visuals.UpdatePlateExperience();
                    }
                }
            }
            // Fading replaces the retraction phase, and the mesh stays as last built by BuildMesh.
            if (fade)
            {
                alpha -= Time.deltaTime;
                if (alpha > 0.0f)
                {
                    // This multiplies the current material colour every frame, so the effect
                    // compounds and the shown alpha falls faster than alpha itself, which drops by
                    // 1 per second.
                    GetComponent<Renderer>().material.color *= new Color(1.0f, 1.0f, 1.0f, alpha);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                // The retraction phase drives bezierTime from 1 to 2 and destroys the arrow when
                // it reaches 2.
                if (bezierTime < 2.0f)
                {
                    bezierTime = Mathf.Min(2.0f, bezierTime + (Time.deltaTime * speed));
                    DebuildMesh();
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    public void FadeOut()
    {
        fade = true;
    }

    /// <summary>
    /// Maps a curve parameter to a local point by passing the parameter, the origin,
    /// travelDestination and the midpoint raised by arcHeight to the Bézier helper. The curve lies
    /// in the local y-z plane, so the builders' pure x offsets always run sideways to it. Negative
    /// values are clamped to 0 because the builders can step back past the start, while values
    /// above 1 pass through unchanged.
    /// </summary>
    Vector3 GetVertexPosition(float distance)
    {
        if (distance < 0)
            distance = 0;
        return Functions.quadraticBezierPoint(distance, Vector3.zero, travelDestination, (Vector3.zero + travelDestination) / 2 + new Vector3(0, arcHeight, 0));

    }

    /// <summary>
    /// Passes the same control point as GetVertexPosition, with the two endpoints in swapped order.
    /// </summary>
    Vector3 GetVertexPositionRev(float distance)
    {
        if (distance < 0)
            distance = 0;
        return Functions.quadraticBezierPoint(distance, travelDestination, Vector3.zero, (Vector3.zero + travelDestination) / 2 + new Vector3(0, arcHeight, 0));

    }

    /// <summary>
    /// Rebuilds the whole mesh from the tip at bezierTime back toward the local origin in rows 0.05
    /// apart. Each row's curve parameter is that distance divided by travelDistance. Vertex 0 is
    /// the tip, and every following row normally adds a left and right vertex.
    /// </summary>
    void BuildMesh()
    {
        float step = 0.05f;

        Mesh mesh = GetComponent<MeshFilter>().mesh;

        float arrowHeadWidthHalf = arrowHeadWidth / 2f;

        mesh.Clear();

        List<Vector3> vertices = new List<Vector3>();
        List<int> tris = new List<int>();
        // Every vertex is added with exactly one uv, because Unity requires the uv and vertex
        // arrays to have the same length.
        List<Vector2> uvs = new List<Vector2>();

        vertices.Add(GetVertexPosition(bezierTime));
        uvs.Add(new Vector2(0,0));

        vertices.Add(GetVertexPosition(bezierTime) + new Vector3(-arrowHeadWidthHalf * step / arrowHeadLength, 0, 0));

        vertices.Add(GetVertexPosition(bezierTime) + new Vector3(arrowHeadWidthHalf * step / arrowHeadLength, 0, 0));
        uvs.Add(new Vector2(-arrowHeadWidthHalf, step));
        uvs.Add(new Vector2(arrowHeadWidthHalf, step));

        tris = new List<int> { 2, 1, 0 };

        int i;

        // For example, with travelDistance 2 and bezierTime 0.5, rows run for i = 1 to 19, and i
        // ends at 20.
        for (i = 1; i < (travelDistance * bezierTime) / step; i++)
        {
            // Gives the curve parameter i steps behind the tip.
            float bezierHead = bezierTime - ((step * i) / travelDistance);

            // In head rows the width grows linearly with the distance from the tip. Each pair of
            // triangles joins the previous pair (indices 2i-1 and 2i) to the new pair (2i+1 and
            // 2i+2).
            if(step * i < arrowHeadLength)
            {
                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(-arrowHeadWidthHalf * (step * i) / arrowHeadLength, 0, 0));

                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(arrowHeadWidthHalf * (step * i) / arrowHeadLength, 0, 0));

                uvs.Add(new Vector2(-arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));

                tris.Add((i * 2) - 1 + 0);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 2);

                tris.Add((i * 2) - 1 + 2);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 3);

            }
            else if (i * step >= arrowHeadLength && (i - 1) * step < arrowHeadLength)
            {
                // In the first row at or past the head length, the i*step terms cancel, so these
                // four vertices sit exactly at bezierTime - arrowHeadLength/travelDistance, the
                // base of the head. They are placed at full head width and shaft width on each
                // side, and the last two vertices form the shaft pair at the current row.
                vertices.Add(GetVertexPosition(bezierHead - (arrowHeadLength - i * step) / travelDistance) + new Vector3(-arrowHeadWidthHalf, 0, 0));
                vertices.Add(GetVertexPosition(bezierHead - (arrowHeadLength - i * step) / travelDistance) + new Vector3(-arrowWidthHalf, 0, 0));

                vertices.Add(GetVertexPosition(bezierHead - (arrowHeadLength - i * step) / travelDistance) + new Vector3(arrowWidthHalf, 0, 0));
                vertices.Add(GetVertexPosition(bezierHead - (arrowHeadLength - i * step) / travelDistance) + new Vector3(arrowHeadWidthHalf, 0, 0));

                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(-arrowWidthHalf, 0, 0));
                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(arrowWidthHalf, 0, 0));

                uvs.Add(new Vector2(-arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));

                // The first four triangles close the head from the previous pair to the base row.
                // The last two start the shaft from the inner base vertices to the current pair.
                tris.Add((i * 2) - 1 + 2);
                tris.Add((i * 2) - 1 + 0);
                tris.Add((i * 2) - 1 + 3);

                tris.Add((i * 2) - 1 + 0);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 3);

                tris.Add((i * 2) - 1 + 3);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 4);

                tris.Add((i * 2) - 1 + 4);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 5);

                tris.Add((i * 2) - 1 + 3);
                tris.Add((i * 2) - 1 + 4);
                tris.Add((i * 2) - 1 + 6);

                tris.Add((i * 2) - 1 + 6);
                tris.Add((i * 2) - 1 + 4);
                tris.Add((i * 2) - 1 + 7);

            }
            else
            {
                // The transition row added four more vertices than a normal row, so the previous
                // pair now sits four indices higher, which is why the offsets here are +4 to +7.
                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(-arrowWidthHalf, 0, 0));
                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(arrowWidthHalf, 0, 0));

                uvs.Add(new Vector2(-arrowWidthHalf, -arrowHeadLength - step * (i + 1)));
                uvs.Add(new Vector2(arrowWidthHalf, -arrowHeadLength - step * (i + 1)));

                tris.Add((i * 2) - 1 + 4);
                tris.Add((i * 2) - 1 + 5);
                tris.Add((i * 2) - 1 + 6);

                tris.Add((i * 2) - 1 + 5);
                tris.Add((i * 2) - 1 + 7);
                tris.Add((i * 2) - 1 + 6);

            }
        }

        // i is the first value that failed the loop test. A closing pair at the local origin is
        // added only when the rows went past the head, for example when (20-1)*0.05 = 0.95 exceeds
        // 0.1.
        if((i - 1) * step > arrowHeadLength)
        {
            vertices.Add(new Vector3(-arrowWidthHalf, 0, 0));
            vertices.Add(new Vector3(arrowWidthHalf, 0, 0));

            uvs.Add(new Vector2(-arrowWidthHalf, -arrowHeadLength));
            uvs.Add(new Vector2(arrowWidthHalf, -arrowHeadLength));

            tris.Add((i * 2) - 1 + 4);
            tris.Add((i * 2) - 1 + 5);
            tris.Add((i * 2) - 1 + 6);

            tris.Add((i * 2) - 1 + 5);
            tris.Add((i * 2) - 1 + 7);
            tris.Add((i * 2) - 1 + 6);
        }

        Vector3[] vAry = new Vector3[vertices.Count];
        int count = 0;
        foreach (Vector3 v in vertices)
        {
            vAry[count] = v;
            count++;
        }

        int[] triAry = new int[tris.Count];
        count = 0;
        foreach (int t in tris)
        {
            triAry[count] = t;
            count++;
        }

        Vector2[] uvAry = new Vector2[uvs.Count];
        count = 0;
        foreach (Vector2 v in uvs)
        {
            uvAry[count] = v;
            count++;
        }

        // Clear runs first and vertices are assigned before triangles, so the new indices are
        // checked against the new vertex array. RecalculateBounds keeps culling correct as the
        // arrow changes length.
        mesh.vertices = vAry;
        mesh.triangles = triAry;
        mesh.uv = uvAry;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Uses the same row layout as BuildMesh, but anchors it at the local origin: the point vertex
    /// sits at the origin and the rows advance toward travelDestination over a shrinking fraction
    /// of the curve.
    /// </summary>
    void DebuildMesh()
    {
        float step = 0.05f;

        // This falls from 1 to 0 as bezierTime goes from 1 to 2. For example, at 1.25 it is 0.75,
        // so with travelDistance 2 the rows run while i < 30.
        float bezierDebuild = 2.0f - bezierTime;

        Mesh mesh = GetComponent<MeshFilter>().mesh;

        float arrowHeadWidthHalf = arrowHeadWidth / 2f;

        mesh.Clear();

        List<Vector3> vertices = new List<Vector3>();
        List<int> tris = new List<int>();
        List<Vector2> uvs = new List<Vector2>();

        vertices.Add(GetVertexPosition(0));
        uvs.Add(new Vector2(0, 0));

        // The first side pair sits one row along the curve from the point vertex.
        vertices.Add(GetVertexPosition(step / travelDistance) + new Vector3(-arrowHeadWidthHalf * step / arrowHeadLength, 0, 0));

        vertices.Add(GetVertexPosition(step / travelDistance) + new Vector3(arrowHeadWidthHalf * step / arrowHeadLength, 0, 0));
        uvs.Add(new Vector2(-arrowHeadWidthHalf, step));
        uvs.Add(new Vector2(arrowHeadWidthHalf, step));

        tris = new List<int> { 2, 1, 0 };

        int i;

        for (i = 1; i < (travelDistance * bezierDebuild) / step; i++)
        {
            // Rows are measured forward from the origin rather than back from a moving tip.
            float bezierHead = (step * i) / travelDistance;

            if (step * i < arrowHeadLength)
            {
                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(-arrowHeadWidthHalf * (step * i) / arrowHeadLength, 0, 0));

                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(arrowHeadWidthHalf * (step * i) / arrowHeadLength, 0, 0));

                uvs.Add(new Vector2(-arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));

                tris.Add((i * 2) - 1 + 0);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 2);

                tris.Add((i * 2) - 1 + 2);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 3);

            }
            else if (i * step >= arrowHeadLength && (i - 1) * step < arrowHeadLength)
            {
                vertices.Add(GetVertexPosition(bezierHead - (arrowHeadLength - i * step) / travelDistance) + new Vector3(-arrowHeadWidthHalf, 0, 0));
                vertices.Add(GetVertexPosition(bezierHead - (arrowHeadLength - i * step) / travelDistance) + new Vector3(-arrowWidthHalf, 0, 0));

                vertices.Add(GetVertexPosition(bezierHead - (arrowHeadLength - i * step) / travelDistance) + new Vector3(arrowWidthHalf, 0, 0));
                vertices.Add(GetVertexPosition(bezierHead - (arrowHeadLength - i * step) / travelDistance) + new Vector3(arrowHeadWidthHalf, 0, 0));

                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(-arrowWidthHalf, 0, 0));
                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(arrowWidthHalf, 0, 0));

                uvs.Add(new Vector2(-arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));
                uvs.Add(new Vector2(arrowHeadWidthHalf, step));

                tris.Add((i * 2) - 1 + 2);
                tris.Add((i * 2) - 1 + 0);
                tris.Add((i * 2) - 1 + 3);

                tris.Add((i * 2) - 1 + 0);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 3);

                tris.Add((i * 2) - 1 + 3);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 4);

                tris.Add((i * 2) - 1 + 4);
                tris.Add((i * 2) - 1 + 1);
                tris.Add((i * 2) - 1 + 5);

                tris.Add((i * 2) - 1 + 3);
                tris.Add((i * 2) - 1 + 4);
                tris.Add((i * 2) - 1 + 6);

                tris.Add((i * 2) - 1 + 6);
                tris.Add((i * 2) - 1 + 4);
                tris.Add((i * 2) - 1 + 7);

            }
            else
            {
                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(-arrowWidthHalf, 0, 0));
                vertices.Add(GetVertexPosition(bezierHead) + new Vector3(arrowWidthHalf, 0, 0));

                uvs.Add(new Vector2(-arrowWidthHalf, -arrowHeadLength - step * (i + 1)));
                uvs.Add(new Vector2(arrowWidthHalf, -arrowHeadLength - step * (i + 1)));

                tris.Add((i * 2) - 1 + 4);
                tris.Add((i * 2) - 1 + 5);
                tris.Add((i * 2) - 1 + 6);

                tris.Add((i * 2) - 1 + 5);
                tris.Add((i * 2) - 1 + 7);
                tris.Add((i * 2) - 1 + 6);

            }
        }

        // As in BuildMesh, the closing pair goes at the local origin.
        if ((i - 1) * step > arrowHeadLength)
        {
            vertices.Add(new Vector3(-arrowWidthHalf, 0, 0));
            vertices.Add(new Vector3(arrowWidthHalf, 0, 0));

            uvs.Add(new Vector2(-arrowWidthHalf, -arrowHeadLength));
            uvs.Add(new Vector2(arrowWidthHalf, -arrowHeadLength));

            tris.Add((i * 2) - 1 + 4);
            tris.Add((i * 2) - 1 + 5);
            tris.Add((i * 2) - 1 + 6);

            tris.Add((i * 2) - 1 + 5);
            tris.Add((i * 2) - 1 + 7);
            tris.Add((i * 2) - 1 + 6);
        }

        Vector3[] vAry = new Vector3[vertices.Count];
        int count = 0;
        foreach (Vector3 v in vertices)
        {
            vAry[count] = v;
            count++;
        }

        int[] triAry = new int[tris.Count];
        count = 0;
        foreach (int t in tris)
        {
            triAry[count] = t;
            count++;
        }

        Vector2[] uvAry = new Vector2[uvs.Count];
        count = 0;
        foreach (Vector2 v in uvs)
        {
            uvAry[count] = v;
            count++;
        }

        mesh.vertices = vAry;
        mesh.triangles = triAry;
        mesh.uv = uvAry;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }
}
