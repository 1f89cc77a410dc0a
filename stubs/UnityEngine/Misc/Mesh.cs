// Stand-in for Unity's Mesh and MeshFilter (UnityEngine): mesh arrays are kept, normals and bounds computed; `MeshFilter.mesh` instantiates the shared mesh per filter as Unity does.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] verticesValue = new Vector3[0];
		Vector3[] normalsValue = new Vector3[0];
		Vector2[] uvValue = new Vector2[0];
		Color[] colorsValue = new Color[0];
		int[] trianglesValue = new int[0];

		public Bounds bounds;

		public Mesh()
		{
		}

		internal Mesh(Mesh source)
		{
			name = source.name;
			verticesValue = source.vertices;
			normalsValue = source.normals;
			uvValue = source.uv;
			colorsValue = source.colors;
			trianglesValue = source.triangles;
			bounds = source.bounds;
		}

		public int vertexCount
		{
			get { return verticesValue.Length; }
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])verticesValue.Clone(); }
			set
			{
				verticesValue = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				if(normalsValue.Length != verticesValue.Length)
					normalsValue = new Vector3[0];
				if(uvValue.Length != verticesValue.Length)
					uvValue = new Vector2[0];
				if(colorsValue.Length != verticesValue.Length)
					colorsValue = new Color[0];
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])normalsValue.Clone(); }
			set { normalsValue = Checked(value, normalsValue, "normals"); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvValue.Clone(); }
			set { uvValue = Checked(value, uvValue, "uv"); }
		}

		public Color[] colors
		{
			get { return (Color[])colorsValue.Clone(); }
			set { colorsValue = Checked(value, colorsValue, "colors"); }
		}

		public int[] triangles
		{
			get { return (int[])trianglesValue.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				if(t.Length % 3 != 0)
				{
					Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
					return;
				}
				foreach(int i in t)
					if(i < 0 || i >= verticesValue.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + verticesValue.Length);
						return;
					}
				trianglesValue = (int[])t.Clone();
			}
		}

		T[] Checked<T>(T[] value, T[] old, string what)
		{
			T[] v = value ?? new T[0];
			if(v.Length == 0 || v.Length == verticesValue.Length)
				return (T[])v.Clone();
			Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
			return old;
		}

		public void Clear()
		{
			verticesValue = new Vector3[0];
			normalsValue = new Vector3[0];
			uvValue = new Vector2[0];
			colorsValue = new Color[0];
			trianglesValue = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if(verticesValue.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(verticesValue[0], Vector3.zero);
			foreach(Vector3 v in verticesValue)
				b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verticesValue.Length];
			for(int i = 0; i + 2 < trianglesValue.Length; i += 3)
			{
				int a = trianglesValue[i], b = trianglesValue[i + 1], c = trianglesValue[i + 2];
				Vector3 face = Vector3.Cross(verticesValue[b] - verticesValue[a], verticesValue[c] - verticesValue[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for(int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			normalsValue = n;
		}
	}

	public class MeshFilter : Component
	{
		Mesh meshValue;
		int owner;

		public Mesh sharedMesh
		{
			get { return meshValue; }
			set
			{
				meshValue = value;
				owner = 0;
			}
		}

		public Mesh mesh
		{
			get
			{
				if(meshValue == null)
				{
					meshValue = new Mesh();
					owner = GetInstanceID();
				}
				else if(owner != GetInstanceID())
				{
					meshValue = new Mesh(meshValue) { name = meshValue.name + " Instance" };
					owner = GetInstanceID();
				}
				return meshValue;
			}
			set
			{
				meshValue = value;
				owner = GetInstanceID();
			}
		}
	}
}
