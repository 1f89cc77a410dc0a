/*
 * Loads a unit model from the mod folder into a hierarchy of GameObjects and returns its root.
 * Start picks a shader by unit category and a .tga or .png texture. It then reads the binary .mdb
 * file when one exists and otherwise parses the text .mdt file. The text path collects each MESH
 * block's transform and mesh data in shared fields, finishes each block with BuildModel when the
 * next one starts, links parents by name at the end, and calls WriteBinary so the next load finds
 * an .mdb. Both readers end with the same pass that sets shadow casting and renames objects that
 * carry Barrel, Radar or AirShadow components.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

public class ModelImport
{
    /// <summary>
    /// Written as the first int of every .mdb header. ImportBinary reads that header value into a
    /// local and does not compare it with this field.
    /// </summary>
    int version = 0;

    /// <summary>
    /// Write cursor shared by the VERTICES, FACES, UVFACES and UV sections of the text format. Each
    /// section header resets it to zero and each data line advances it, so data lines must follow
    /// their own header.
    /// </summary>
    int index;
    Mesh mesh;

    Vector3[] vertexArray;
    int[] triangleArray;
    Vector2[] uvArray;
    /// <summary>
    /// Per-corner UV vertex indices. BuildModel uses these, not triangleArray, as the mesh
    /// triangles, because the rebuilt mesh has one vertex per UV vertex.
    /// </summary>
    int[] uvTriangleArray;

    GameObject newModel;
    bool castShadows = true;
    /// <summary>
    /// True while the current text MESH block carries geometry. Placeholder blocks clear it, so
    /// their data lines are ignored and no mesh is built for them.
    /// </summary>
    bool geometry = true;
    Material material;

    GameObject root;

    /// <summary>
    /// Converts file units to Unity units for positions and vertices, e.g. X 250 becomes x = -2.5.
    /// </summary>
    float scale = 0.01f;

    /// <summary>
    /// Numbers that follow the name on the current MESH line, read by BuildModel as component
    /// settings.
    /// </summary>
    List<float> parameters = new List<float>();
    /// <summary>
    /// Maps each child transform to its parent's name. Resolved only after the whole text file is
    /// read, because a parent may be declared after its child. A second PARENT line for the same
    /// object throws on Add.
    /// </summary>
    Dictionary<Transform, string> parents = new Dictionary<Transform, string>();
    /// <summary>
    /// Every created object in creation order. This order is the index space of parent references
    /// in .mdb files. Nothing clears the list, so a second Start on the same instance would add to
    /// the first model's objects.
    /// </summary>
    List<GameObject> objects = new List<GameObject>();
    /// <summary>
    /// Maps a UV vertex index to the position it takes in the rebuilt mesh, filled by tvf lines and
    /// emptied by BuildModel.
    /// </summary>
    Dictionary<int, Vector3> vertexDict = new Dictionary<int, Vector3>();

    float[] angles = new float[3];
    /// <summary>
    /// Scale of the current text object, with file Y and Z swapped. It is not reset between MESH
    /// blocks, so a block without SX/SY/SZ lines takes the previous block's values, and the first
    /// such block gets zero scale.
    /// </summary>
    float[] scales = new float[3];
    List<Quaternion> rotations = new List<Quaternion>();

    /// <summary>
    /// Only category ids 0, 1 and 2 assign a material. Air units (2) turn off shadow casting for
    /// every renderer except the AirShadow object.
    /// </summary>
    public GameObject Start(string modelName, UnitCategory category)
    {        
        if (category.id == 0)
        {
            material = new Material(Shader.Find("GGG/Units Ground"));
        }
        else if (category.id == 1)
        {
            material = new Material(Shader.Find("GGG/Units Naval"));
        }
        else if (category.id == 2)
        {
            material = new Material(Shader.Find("GGG/Units Air"));
            castShadows = false;
        }

        // A .tga texture takes precedence over a .png of the same name.
        if (File.Exists(App.mod.folder + "Units/Textures/" + modelName + ".tga"))
        {
            material.mainTexture = LoadAsset.LoadTexture(App.mod.folder + "Units/Textures/" + modelName + ".tga", true, false);
        }
        else
        {
            material.mainTexture = LoadAsset.LoadTexture(App.mod.folder + "Units/Textures/" + modelName + ".png", true, false);
        }

        material.mainTexture.name = modelName;

        // The binary file is preferred. It exists after any earlier text import of this model,
        // because ImportTxt writes it.
        if (File.Exists(App.mod.folder + "Units/" + modelName + ".mdb"))
        {
            return ImportBinary(modelName);
        }

        return ImportTxt(modelName);
    }

    /// <summary>
    /// Reads the .mdb layout that WriteBinary produces: a header (version, object count), then per
    /// object a root flag, name, parent index, world position, world rotation, local scale and an
    /// optional mesh block. The order is fixed, so any change must be mirrored in both methods.
    /// </summary>
    public GameObject ImportBinary(string modelName)
    {
        FileStream file = new FileStream(App.mod.folder + "Units/" + modelName + ".mdb", FileMode.Open);
        BinaryReader br = new BinaryReader(file);

        // This local shadows the field and is read only to advance the stream.
        int version = br.ReadInt32();
        int objectCount = br.ReadInt32();

        // Parent indices are kept and applied after the loop, because a parent may appear later in
        // the file than its child.
        int[] parent = new int[objectCount];

        for (int i = 0; i < objectCount; i++)
        {
            newModel = new GameObject();

            // When several objects carry the root flag, the last one wins.
            if (br.ReadBoolean())
            {
                root = newModel;
            }

            string name = br.ReadString();
            newModel.name = name;

            objects.Add(newModel);

            // -1 marks an object with no parent.
            parent[i] = br.ReadInt32();

            float tx = br.ReadSingle();
            float ty = br.ReadSingle();
            float tz = br.ReadSingle();

            // Position and rotation are world values, matching what WriteBinary saves. Later
            // parenting keeps them, because Unity's parent setter preserves the world pose.
            newModel.transform.position = new Vector3(tx, ty, tz);

            float rx = br.ReadSingle();
            float ry = br.ReadSingle();
            float rz = br.ReadSingle();
            float rw = br.ReadSingle();

            newModel.transform.rotation = new Quaternion(rx, ry, rz, rw);

            float sx = br.ReadSingle();
            float sy = br.ReadSingle();
            float sz = br.ReadSingle();

            newModel.transform.localScale = new Vector3(sx, sy, sz);

            // Mesh flag. When it is true, a component type code and its settings come before the
            // vertex, triangle and UV arrays.
            if (br.ReadBoolean())
            {
                // Codes: 0 is a Barrel with three floats, 1 is a single float, 2 is a Radar with
                // one float, and 3 is an AirShadow with none. Any other value, such as the -1 that
                // WriteBinary emits, adds nothing.
                int type = br.ReadInt32();

                if (type == 0)
                {
                    Barrel barrel = newModel.AddComponent<Barrel>();

                    barrel.recoverSpeed = br.ReadSingle();
                    barrel.distance = br.ReadSingle();
                    barrel.delay = br.ReadSingle();
                }
                else if (type == 1)
                {
                    // The value is consumed so that the mesh data after it stays aligned in the
                    // stream.
                    float rotateSpeed = br.ReadSingle();
                }
                else if (type == 2)
                {
                    Radar radar = newModel.AddComponent<Radar>();

                    radar.speed = br.ReadSingle();
                }
                else if (type == 3)
                {
                    AirShadow shadow = newModel.AddComponent<AirShadow>();
                }

                MeshRenderer meshRenderer = newModel.AddComponent<MeshRenderer>();
                meshRenderer.sharedMaterial = material;

                Mesh mesh = newModel.AddComponent<MeshFilter>().mesh;
                mesh.name = name;

                // Vertices are assigned before triangles, because Unity checks triangle indices
                // against the current vertex count.
                Vector3[] vertexArray = new Vector3[br.ReadInt32()];
                for (int j = 0; j < vertexArray.Length; j++)
                {
                    vertexArray[j] = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                }
                mesh.vertices = vertexArray;

                int[] triangleArray = new int[br.ReadInt32()];
                for (int j = 0; j < triangleArray.Length; j++)
                {
                    triangleArray[j] = br.ReadInt32();
                }
                mesh.triangles = triangleArray;

                Vector2[] uvArray = new Vector2[br.ReadInt32()];
                for (int j = 0; j < uvArray.Length; j++)
                {
                    uvArray[j] = new Vector2(br.ReadSingle(), br.ReadSingle());
                }
                mesh.uv = uvArray;

                // Normals are not stored in the file, so they are rebuilt from the triangles.
                mesh.RecalculateNormals();
                mesh.RecalculateBounds();
            }
            else if (name[0] == 'p')
            {
                // A mesh-less object whose name starts with 'p' is swapped for a Propellor prefab
                // instance with the same world pose and scale. Removing and re-adding keeps the
                // list order, since newModel is the last entry at this point.
                objects.Remove(newModel);

                GameObject propellorObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Effects/Models/Propellor"), newModel.transform.position, newModel.transform.rotation);
                propellorObject.transform.localScale = newModel.transform.localScale;
                GameObject.Destroy(newModel);
                newModel = propellorObject;

                objects.Add(newModel);
            }
        }

        // Parenting runs after every object exists. Indices refer to positions in objects, which
        // follow file order.
        for (int i = 0; i < objects.Count; i++)
        {
            if (parent[i] != -1)
            {
                objects[i].transform.parent = objects[parent[i]].transform;
            }
        }

        // Objects are renamed by component, checked in the order Barrel, Radar, AirShadow. The
        // shadow object casts shadows even when castShadows is false for air units.
        foreach (GameObject newModel in objects)
        {
            if (newModel.GetComponent<Renderer>() != null)
            {
                newModel.GetComponent<Renderer>().castShadows = castShadows;
            }

            if (newModel.GetComponent<Barrel>() != null)
            {
                newModel.name = "barrel";
            }
            else if (newModel.GetComponent<Radar>() != null)
            {
                newModel.name = "radar";
            }
            else if (newModel.GetComponent<AirShadow>() != null)
            {
                newModel.name = "shadow";
                newModel.GetComponent<Renderer>().castShadows = true;
            }
        }

        br.Close();
        file.Close();

        return root;
    }

    /// <summary>
    /// Parses a line-based text model whose tokens are separated by single spaces. Each MESH line
    /// opens a new object, and the lines after it update that object until the next MESH, so a
    /// transform line before the first MESH finds newModel null.
    /// </summary>
    public GameObject ImportTxt(string modelName)
    {
        StreamReader reader = new StreamReader(App.mod.folder + "Units/" + modelName + ".mdt");

        while (true)
        {
            string line = reader.ReadLine();

            if (line == null)
            {
                break;
            }

            // Blank lines are skipped, and unknown keywords fall through and are ignored.
            if (line != string.Empty)
            {
                string[] split = line.Split(' ');

                if (split[0].Trim() == "MESH")
                {
                    string name = split[1].Trim();

                    // A new MESH finishes the previous object first: a geometry block gets its
                    // mesh built, while a placeholder only gets its scale.
                    if (newModel != null)
                    {
                        if (geometry)
                        {
                            BuildModel();
                        }
                        else
                        {
                            newModel.transform.localScale = new Vector3(scales[0], scales[1], scales[2]);
                        }
                    }

                    geometry = true;
                    // A name made of w, d, c or p followed by an integer, such as w3 or p12, marks
                    // a placeholder with no mesh, and p makes a Propellor prefab instance. Names
                    // such as wheel, or a bare p whose empty remainder fails TryParse, are treated
                    // as geometry.
                    if (name[0] == 'w' || name[0] == 'd' || name[0] == 'c' || name[0] == 'p')
                    {
                        int num = -1;
                        if (int.TryParse(name.Substring(1, name.Length - 1), out num))
                        {
                            geometry = false;
                            if (name[0] == 'p')
                            {
                                newModel = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Effects/Models/Propellor"));
                                newModel.name = name;
                            }
                            else
                            {
                                newModel = new GameObject(name);
                            }
                            objects.Add(newModel);
                            continue;
                        }
                    }

                    // Numbers after the name are kept for BuildModel, e.g. MESH barrel1 5 0.2 0.1
                    // gives recoverSpeed 5, distance 0.2 and delay 0.1. Placeholders skip this
                    // step.
                    parameters.Clear();
                    for (int i = 2; i < split.Length; ++i)
                    {
                        parameters.Add(float.Parse(split[i], CultureInfo.InvariantCulture));
                    }

                    newModel = new GameObject(name);
                    objects.Add(newModel);
                    mesh = new Mesh();
                    mesh.name = name;
                    continue;
                }
                else if (split[0].Trim() == "PARENT")
                {
                    parents.Add(newModel.transform, split[1].Trim());
                    continue;
                }
                else if (split[0].Trim() == "ROOT")
                {
                    // The object being read becomes the returned root. With no ROOT line, root
                    // stays null.
                    root = newModel;
                    continue;
                }
                else if (split[0].Trim() == "X")
                {
                    // Axes are remapped from the file to Unity: file X becomes -x, file Z becomes
                    // y and file Y becomes -z, each multiplied by scale. For example, Y 100 sets z
                    // to -1.
                    newModel.transform.position = new Vector3(-float.Parse(split[1], CultureInfo.InvariantCulture) * scale, newModel.transform.position.y, newModel.transform.position.z);
                    continue;
                }
                else if (split[0].Trim() == "Z")
                {
                    newModel.transform.position = new Vector3(newModel.transform.position.x, float.Parse(split[1], CultureInfo.InvariantCulture) * scale, newModel.transform.position.z);
                    continue;
                }
                else if (split[0].Trim() == "Y")
                {
                    newModel.transform.position = new Vector3(newModel.transform.position.x, newModel.transform.position.y, -float.Parse(split[1], CultureInfo.InvariantCulture) * scale);
                    continue;
                }
                else if (split[0].Trim() == "ROT")
                {
                    // Tokens 2, 4, 3 and 5 are read as x, y, z and w, swapping the middle two
                    // components as the position remap does. The last character of the w token is
                    // dropped. The result is set as a world rotation.
                    float x = float.Parse(split[2], CultureInfo.InvariantCulture);
                    float y = float.Parse(split[4], CultureInfo.InvariantCulture);
                    float z = float.Parse(split[3], CultureInfo.InvariantCulture);
                    float w = float.Parse(split[5].Substring(0, split[5].Length - 1), CultureInfo.InvariantCulture);
                    newModel.transform.rotation = new Quaternion(x, y, z, w);
                    continue;
                }
                else if (split[0].Trim() == "RX")
                {
                    angles[0] = float.Parse(split[1], CultureInfo.InvariantCulture);
                    continue;
                }
                else if (split[0].Trim() == "RY")
                {
                    angles[2] = float.Parse(split[1], CultureInfo.InvariantCulture);
                    continue;
                }
                else if (split[0].Trim() == "RZ")
                {
                    angles[1] = float.Parse(split[1], CultureInfo.InvariantCulture);
                    continue;
                }
                else if (split[0].Trim() == "SX")
                {
                    // Scales swap Y and Z like positions do, but they are neither negated nor
                    // multiplied by scale.
                    scales[0] = float.Parse(split[1], CultureInfo.InvariantCulture);
                    continue;
                }
                else if (split[0].Trim() == "SY")
                {
                    scales[2] = float.Parse(split[1], CultureInfo.InvariantCulture);
                    continue;
                }
                else if (split[0].Trim() == "SZ")
                {
                    scales[1] = float.Parse(split[1], CultureInfo.InvariantCulture);
                    continue;
                }
                // Data lines are read only for geometry blocks, so a placeholder's v, f, tv and
                // tvf lines are skipped.
                if (geometry)
                {
                    if (split[0].Trim() == "VERTICES")
                    {
                        // Each header sizes its array from the count and resets the shared cursor.
                        // More data lines than the count would overrun the array.
                        vertexArray = new Vector3[int.Parse(split[1])];
                        index = 0;
                        continue;
                    }
                    else if (split[0].Trim() == "FACES")
                    {
                        triangleArray = new int[int.Parse(split[1]) * 3];
                        index = 0;
                        continue;
                    }
                    else if (split[0].Trim() == "UVFACES")
                    {
                        uvTriangleArray = new int[int.Parse(split[1]) * 3];
                        index = 0;
                        continue;
                    }
                    else if (split[0].Trim() == "UV")
                    {
                        uvArray = new Vector2[int.Parse(split[1])];
                        index = 0;
                        continue;
                    }
                    else if (split[0].Trim() == "v")
                    {
                        // The token must have no inner spaces: its first and last characters are
                        // cut off and the rest is split on commas. For example, v (100,200,300)
                        // gives (-1, 3, -2).
                        string[] splitVert = split[1].Trim().Substring(1, split[1].Trim().Length - 2).Split(',');

                        vertexArray[index] = new Vector3(-float.Parse(splitVert[0], CultureInfo.InvariantCulture), float.Parse(splitVert[2], CultureInfo.InvariantCulture), -float.Parse(splitVert[1], CultureInfo.InvariantCulture)) * scale;
                        index++;
                        continue;
                    }
                    else if (split[0].Trim() == "f")
                    {
                        string[] splitFace = split[1].Trim().Substring(1, split[1].Trim().Length - 2).Split(',');

                        for (int i = 0; i < 3; i++)
                        {
                            // Indices are 1-based in the file and stored in reverse order, so f
                            // (1,2,3) becomes 2,1,0. The vertex remap is a reflection with
                            // determinant -1, and reversing each triangle's corners keeps the same
                            // side of each face visible.
                            triangleArray[index] = (int.Parse(splitFace[(2 - i)]) - 1);
                            index++;
                        }
                        continue;
                    }
                    else if (split[0].Trim() == "tv")
                    {
                        string[] splitTVert = split[1].Trim().Substring(1, split[1].Trim().Length - 2).Split(',');

                        // UV coordinates are taken as written, with no axis swap or scaling.
                        uvArray[index] = new Vector2(float.Parse(splitTVert[0], CultureInfo.InvariantCulture), float.Parse(splitTVert[1], CultureInfo.InvariantCulture));
                        index++;
                        continue;
                    }
                    else if (split[0].Trim() == "tvf")
                    {
                        string[] splitTFace = split[1].Trim().Substring(1, split[1].Trim().Length - 2).Split(',');

                        for (int i = 0; i < 3; i++)
                        {
                            // The tvf lines must come after FACES and match the f lines one to
                            // one, because the same cursor indexes triangleArray. Corner k of this
                            // tvf line pairs with corner k of the matching f line.
                            uvTriangleArray[index] = (int.Parse(splitTFace[(2 - i)]) - 1);
                            // Each UV vertex becomes a mesh vertex with the position of the first
                            // face corner that uses it, and later corners do not change it. For
                            // example, if UV vertex 5 first appears where the face uses vertex 2,
                            // then vertexDict[5] = vertexArray[2].
                            if (!vertexDict.ContainsKey(uvTriangleArray[index]))
                            {
                                vertexDict.Add(uvTriangleArray[index], new Vector3(vertexArray[triangleArray[index]].x, vertexArray[triangleArray[index]].y, vertexArray[triangleArray[index]].z));
                            }
                            index++;
                        }
                        continue;
                    }
                }
            }
        }

        // The last object is finished here, because no MESH line follows it.
        if (geometry)
        {
            BuildModel();
        }

        // A name is matched to the first object in creation order that has it. An unmatched name
        // leaves the object unparented.
        foreach (KeyValuePair<Transform, string> pair in parents)
        {
            foreach (GameObject model in objects)
            {
                if (model.name == pair.Value)
                {
                    pair.Key.parent = model.transform;
                    // Parenting keeps the world rotation, and then the local rotation is replaced
                    // by the world rotation times the parent's world rotation. With an identity
                    // parent rotation, the ROT value stays the final world rotation.
                    pair.Key.localRotation = pair.Key.rotation * model.transform.rotation;
                    break;
                }
            }
        }

        for (int i = 0; i < objects.Count; ++i)
        {
            GameObject newModel = objects[i];
            if (newModel.GetComponent<Renderer>() != null)
            {
                newModel.GetComponent<Renderer>().castShadows = castShadows;
            }

            if (newModel.GetComponent<Barrel>() != null)
            {
                newModel.name = "barrel";
            }
            else if (newModel.GetComponent<Radar>() != null)
            {
                newModel.name = "radar";
            }
            else if (newModel.GetComponent<AirShadow>() != null)
            {
                newModel.name = "shadow";
                newModel.GetComponent<Renderer>().castShadows = true;
            }
        }

        reader.Close();
        // Saves the parsed model as .mdb, so the next Start on this model takes the binary path.
        WriteBinary(modelName);

        return root;
    }

    /// <summary>
    /// Turns the collected text data for the current object into a mesh. Every UV vertex index from
    /// 0 to count-1 must be present in vertexDict, since each position is stored at its key and a
    /// gap would put a key past the array end. The uv array must have the same length as the
    /// rebuilt vertex array.
    /// </summary>
    void BuildModel()
    {        
        vertexArray = new Vector3[vertexDict.Keys.Count];
        foreach (KeyValuePair<int, Vector3> pair in vertexDict)
        {
            vertexArray[pair.Key] = pair.Value;
        }
        // Cleared so the next MESH block starts with no UV-to-position pairs.
        vertexDict.Clear();

        mesh.vertices = vertexArray;
        mesh.triangles = uvTriangleArray;
        mesh.uv = uvArray;

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        newModel.AddComponent<MeshFilter>().mesh = mesh;
        newModel.AddComponent<MeshRenderer>().sharedMaterial = material;

        // The name prefix picks the component. Barrel and radar take settings from the MESH line's
        // numbers and keep component defaults for any that are missing, while shadow takes none.
        if (newModel.name.Length >= 6 && newModel.name.Substring(0, 6) == "barrel")
        {
            Barrel barrel = newModel.AddComponent<Barrel>();

            if (parameters.Count > 0)
            {
                barrel.recoverSpeed = parameters[0];
            }

            if (parameters.Count > 1)
            {
                barrel.distance = parameters[1];
            }

            if (parameters.Count > 2)
            {
                barrel.delay = parameters[2];
            }
        }
        else if (newModel.name.Length >= 5 && newModel.name.Substring(0, 5) == "radar")
        {
            Radar radar = newModel.AddComponent<Radar>();
            if (parameters.Count > 0)
            {
                radar.speed = parameters[0];
            }
        }
        else if (newModel.name.Length >= 6 && newModel.name.Substring(0, 6) == "shadow")
        {
            AirShadow shadow = newModel.AddComponent<AirShadow>();
        }

        // Applies the shared scales array that was current when this block ended.
        newModel.transform.localScale = new Vector3(scales[0], scales[1], scales[2]);
    }

    /// <summary>
    /// Writes objects in list order into the layout that ImportBinary reads, so every value written
    /// here must be read there in the same order and type.
    /// </summary>
    public void WriteBinary(string modelName)
    {
        FileStream file = new FileStream(App.mod.folder + "Units/" + modelName + ".mdb", FileMode.Create);
        BinaryWriter bw = new BinaryWriter(file);

        // Maps each object to its list position, so a parent can be written as an index.
        Dictionary<GameObject, int> objectDict = new Dictionary<GameObject, int>();
        for (int i = 0; i < objects.Count; ++i)
        {
            GameObject newModel = objects[i];
            objectDict.Add(newModel, i);
        }

        bw.Write(version);
        bw.Write(objects.Count);

        for (int i = 0; i < objects.Count; i++)
        {
            GameObject newModel = objects[i];

            bw.Write(newModel == root);
            bw.Write(newModel.name);

            if (newModel.transform.parent != null)
            {
                // A parent that is not in objects makes this lookup throw KeyNotFoundException.
                bw.Write(objectDict[newModel.transform.parent.gameObject]);
            }
            else
            {
                bw.Write(-1);
            }

            // Writes world position and rotation but local scale, the same mix that ImportBinary
            // assigns back.
            bw.Write(newModel.transform.position.x);
            bw.Write(newModel.transform.position.y);
            bw.Write(newModel.transform.position.z);

            bw.Write(newModel.transform.rotation.x);
            bw.Write(newModel.transform.rotation.y);
            bw.Write(newModel.transform.rotation.z);
            bw.Write(newModel.transform.rotation.w);

            bw.Write(newModel.transform.localScale.x);
            bw.Write(newModel.transform.localScale.y);
            bw.Write(newModel.transform.localScale.z);

            // Propellor objects are written without mesh data. ImportBinary recreates them from
            // the prefab when the name starts with 'p'.
            if (newModel.GetComponent<MeshFilter>() != null && newModel.GetComponent<Propellor>() == null)
            {
                bw.Write(true);
                Barrel barrel = newModel.GetComponent<Barrel>();
                if (barrel != null)
                {
                    // Type codes match ImportBinary, and -1 means no component, which the reader
                    // skips.
                    bw.Write(0);
                    bw.Write(barrel.recoverSpeed);
                    bw.Write(barrel.distance);
                    bw.Write(barrel.delay);
                }
                else
                {
                    Radar radar = newModel.GetComponent<Radar>();
                    if (radar != null)
                    {
                        bw.Write(2);
                        bw.Write(radar.speed);
                    }
                    else
                    {
                        AirShadow shadow = newModel.GetComponent<AirShadow>();
                        if (shadow != null)
                        {
                            bw.Write(3);
                        }
                        else
                        {
                            bw.Write(-1);
                        }
                    }
                }

                // Each array is written as its length followed by its items, matching the reader's
                // loops.
                Mesh mesh = newModel.GetComponent<MeshFilter>().mesh;

                bw.Write(mesh.vertices.Length);
                foreach (Vector3 v in mesh.vertices)
                {
                    bw.Write(v.x);
                    bw.Write(v.y);
                    bw.Write(v.z);
                }

                bw.Write(mesh.triangles.Length);
                foreach (int triangle in mesh.triangles)
                {
                    bw.Write(triangle);
                }

                bw.Write(mesh.uv.Length);
                foreach (Vector2 v in mesh.uv)
                {
                    bw.Write(v.x);
                    bw.Write(v.y);
                }
            }
            else
            {
                bw.Write(false);
            }
        }

        bw.Close();        
        file.Close();
    }
}
