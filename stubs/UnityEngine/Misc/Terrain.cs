// Stand-in for Unity's Terrain, TerrainData and SplatPrototype (UnityEngine): real height and alpha maps, sampled bilinearly; nothing is drawn.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class SplatPrototype
	{
		public Texture2D texture;
		public Vector2 tileSize = new Vector2(15f, 15f);
	}

	public class TerrainData : Object
	{
		int heightmapRes = 33;
		float[,] heights = new float[33, 33];
		int alphamapRes = 512;
		float[,,] alphamaps;
		SplatPrototype[] splats = new SplatPrototype[0];

		public Vector3 size = new Vector3(1000f, 600f, 1000f);
		public int baseMapResolution = 1024;

		public int heightmapResolution
		{
			get { return heightmapRes; }
			set
			{
				int n = 32;
				while(n < 4096 && n + 1 < value)
					n *= 2;
				heightmapRes = n + 1;
				heights = new float[heightmapRes, heightmapRes];
			}
		}

		public int heightmapWidth
		{
			get { return heightmapRes; }
		}

		public int heightmapHeight
		{
			get { return heightmapRes; }
		}

		public int alphamapResolution
		{
			get { return alphamapRes; }
			set
			{
				alphamapRes = Math.Min(Math.Max(value, 16), 2048);
				alphamaps = null;
			}
		}

		public int alphamapWidth
		{
			get { return alphamapRes; }
		}

		public int alphamapHeight
		{
			get { return alphamapRes; }
		}

		public SplatPrototype[] splatPrototypes
		{
			get { return (SplatPrototype[])splats.Clone(); }
			set
			{
				splats = value == null ? new SplatPrototype[0] : (SplatPrototype[])value.Clone();
				alphamaps = null;
			}
		}

		float[,,] Alphamaps
		{
			get
			{
				if(alphamaps == null)
				{
					alphamaps = new float[alphamapRes, alphamapRes, Math.Max(1, splats.Length)];
					for(int y = 0; y < alphamapRes; y++)
						for(int x = 0; x < alphamapRes; x++)
							alphamaps[y, x, 0] = 1f;
				}
				return alphamaps;
			}
		}

		static void CheckRegion(int xBase, int yBase, int width, int height, int resolution)
		{
			if(xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > resolution || yBase + height > resolution)
				throw new ArgumentException("Region (" + xBase + ", " + yBase + ", " + width + ", " + height + ") is outside the " + resolution + "x" + resolution + " map");
		}

		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			CheckRegion(xBase, yBase, width, height, heightmapRes);
			float[,] result = new float[height, width];
			for(int y = 0; y < height; y++)
				for(int x = 0; x < width; x++)
					result[y, x] = heights[yBase + y, xBase + x];
			return result;
		}

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			int height = heights.GetLength(0), width = heights.GetLength(1);
			CheckRegion(xBase, yBase, width, height, heightmapRes);
			for(int y = 0; y < height; y++)
				for(int x = 0; x < width; x++)
					this.heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
		}

		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			CheckRegion(x, y, width, height, alphamapRes);
			float[,,] maps = Alphamaps;
			int layers = maps.GetLength(2);
			float[,,] result = new float[height, width, layers];
			for(int j = 0; j < height; j++)
				for(int i = 0; i < width; i++)
					for(int l = 0; l < layers; l++)
						result[j, i, l] = maps[y + j, x + i, l];
			return result;
		}

		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			int height = map.GetLength(0), width = map.GetLength(1), layers = map.GetLength(2);
			CheckRegion(x, y, width, height, alphamapRes);
			float[,,] maps = Alphamaps;
			if(layers != maps.GetLength(2))
				throw new ArgumentException("The number of alphamap layers (" + layers + ") does not match the terrain's splat prototypes (" + maps.GetLength(2) + ")");
			for(int j = 0; j < height; j++)
				for(int i = 0; i < width; i++)
					for(int l = 0; l < layers; l++)
						maps[y + j, x + i, l] = map[j, i, l];
		}

		internal float Sample(float u, float v)
		{
			float fx = Mathf.Clamp01(u) * (heightmapRes - 1), fy = Mathf.Clamp01(v) * (heightmapRes - 1);
			int x0 = Math.Min((int)fx, heightmapRes - 2), y0 = Math.Min((int)fy, heightmapRes - 2);
			float tx = fx - x0, ty = fy - y0;
			float bottom = heights[y0, x0] + (heights[y0, x0 + 1] - heights[y0, x0]) * tx;
			float top = heights[y0 + 1, x0] + (heights[y0 + 1, x0 + 1] - heights[y0 + 1, x0]) * tx;
			return (bottom + (top - bottom) * ty) * size.y;
		}
	}

	public class Terrain : Behaviour
	{
		public enum MaterialType
		{
			BuiltInStandard,
			BuiltInLegacyDiffuse,
			BuiltInLegacySpecular,
			Custom,
		}

		public TerrainData terrainData;
		public float heightmapPixelError = 5f;
		public float detailObjectDensity = 1f;
		public float detailObjectDistance = 80f;
		public int treeMaximumFullLODCount = 50;
		public float treeBillboardDistance = 50f;
		public float treeCrossFadeLength = 5f;
		public float treeDistance = 5000f;
		public MaterialType materialType = MaterialType.BuiltInStandard;
		public Material materialTemplate;
		public bool castShadows = true;
		public bool drawTreesAndFoliage = true;

		static Terrain active;
		static int activeFrame = -1;

		public static Terrain activeTerrain
		{
			get
			{
				if(activeFrame != Engine.frameCount || active == null || !active.isActiveAndEnabled)
				{
					active = FindObjectsOfType<Terrain>().LastOrDefault(t => t.isActiveAndEnabled);
					activeFrame = Engine.frameCount;
				}
				return active;
			}
		}

		public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
		{
			GameObject go = new GameObject("Terrain");
			active = go.AddComponent<Terrain>();
			active.terrainData = assignTerrain;
			activeFrame = Engine.frameCount;
			return go;
		}

		public float SampleHeight(Vector3 worldPosition)
		{
			if(terrainData == null)
				return 0f;
			Vector3 local = worldPosition - transform.position;
			return terrainData.Sample(local.x / terrainData.size.x, local.z / terrainData.size.z);
		}
	}
}
