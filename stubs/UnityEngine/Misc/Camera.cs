// Stand-in for Unity's Camera (UnityEngine): renders nothing; projects between world and screen for real (perspective or orthographic) from its transform and Screen.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float nearClipPlane = 0.3f;

		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		static Camera mainCamera;
		static int mainFrame = -1;

		public static Camera main
		{
			get
			{
				if(mainFrame != Engine.frameCount || mainCamera == null || !mainCamera.isActiveAndEnabled)
				{
					Camera[] cameras = FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
					mainCamera = cameras.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
					mainFrame = Engine.frameCount;
				}
				return mainCamera;
			}
		}

		Rect PixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public float aspect
		{
			get
			{
				Rect p = PixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		public void Render()
		{
		}

		Vector3 ViewExtent(float depth)
		{
			if(orthographic)
				return new Vector3(orthographicSize * aspect, orthographicSize, depth);
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0) * depth;
			return new Vector3(tan * aspect, tan, depth);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector3 extent = ViewExtent(c.z);
			Rect p = PixelRect;
			float nx = extent.x != 0f ? c.x / extent.x : 0f, ny = extent.y != 0f ? c.y / extent.y : 0f;
			return new Vector3(p.x + (nx + 1f) * 0.5f * p.width, p.y + (ny + 1f) * 0.5f * p.height, c.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect p = PixelRect;
			float nx = (position.x - p.x) / p.width * 2f - 1f, ny = (position.y - p.y) / p.height * 2f - 1f;
			Vector3 extent = ViewExtent(nearClipPlane);
			Vector3 near = new Vector3(nx * extent.x, ny * extent.y, nearClipPlane);
			Quaternion rotation = transform.rotation;
			Vector3 origin = transform.position + rotation * near;
			Vector3 direction = orthographic ? rotation * Vector3.forward : rotation * near;
			return new Ray(origin, direction);
		}
	}
}
