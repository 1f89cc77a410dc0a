// Stand-in for Unity's renderers (UnityEngine): they draw nothing, but keep their materials and settings; `material(s)` instantiate the shared ones per renderer as Unity does.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		int owner;
		Material[] slots = new Material[0];
		HashSet<Material> instanced = new HashSet<Material>();

		public bool enabled = true;
		public bool receiveShadows = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

		public bool castShadows
		{
			get { return shadowCastingMode != ShadowCastingMode.Off; }
			set { shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; }
		}

		Material[] Slots
		{
			get
			{
				if(owner != GetInstanceID())
				{
					slots = (Material[])slots.Clone();
					instanced = new HashSet<Material>();
					owner = GetInstanceID();
				}
				return slots;
			}
			set
			{
				owner = GetInstanceID();
				slots = value;
			}
		}

		Material Instance(int i)
		{
			Material[] s = Slots;
			if(s[i] == null || !instanced.Contains(s[i]))
			{
				Material copy = s[i] == null ? new Material((Shader)null) : new Material(s[i]);
				if(s[i] != null)
					copy.name = s[i].name + " (Instance)";
				s[i] = copy;
				instanced.Add(copy);
			}
			return s[i];
		}

		public Material sharedMaterial
		{
			get { return Slots.Length > 0 ? Slots[0] : null; }
			set
			{
				if(Slots.Length == 0)
					Slots = new Material[1];
				slots[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])Slots.Clone(); }
			set
			{
				if(owner != GetInstanceID())
					instanced = new HashSet<Material>();
				Slots = value == null ? new Material[0] : (Material[])value.Clone();
			}
		}

		public Material material
		{
			get
			{
				if(Slots.Length == 0)
					Slots = new Material[1];
				return Instance(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for(int i = 0; i < Slots.Length; i++)
					Instance(i);
				return slots;
			}
			set { sharedMaterials = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}
}
