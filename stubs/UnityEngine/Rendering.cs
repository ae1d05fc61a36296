// Stand-in for UnityEngine's Material, Shader, Renderer, MeshRenderer and LayerMask (no engine here, nothing is drawn): materials keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		Shader() { }

		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

		internal Material() { }
		public Material(Shader shader) { }

		public Material(Material source)
		{
			_name = source.name;
			floats = new Dictionary<int, float>(source.floats);
			colors = new Dictionary<int, Color>(source.colors);
		}

		internal override Object CloneAsset() { return new Material(this); }

		public float GetFloat(int nameID) { return floats.TryGetValue(nameID, out var v) ? v : 0f; }
		public void SetFloat(int nameID, float value) { floats[nameID] = value; }
		public Color GetColor(int nameID) { return colors.TryGetValue(nameID, out var v) ? v : Color.clear; }
		public void SetColor(int nameID, Color value) { colors[nameID] = value; }
	}

	public class Renderer : Component
	{
		Material _material;
		[System.NonSerialized] bool _ownMaterial; // a copy made by Instantiate shares the material, not its ownership

		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return _material; }
			set { _material = value; _ownMaterial = false; }
		}

		// As Unity: the first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!_ownMaterial)
				{
					_material = _material is null ? new Material { name = "Default-Material (Instance)" } : new Material(_material) { name = _material.name + " (Instance)" };
					_ownMaterial = true;
				}
				return _material;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public struct LayerMask
	{
		static readonly string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		public static int NameToLayer(string layerName) { return layerName is null ? -1 : System.Array.IndexOf(builtin, layerName); }
	}
}
