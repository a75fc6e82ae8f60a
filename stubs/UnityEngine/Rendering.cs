// Stand-in for Unity's engine: Renderer, MeshRenderer and Material. Nothing is drawn; values are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		public int renderQueue = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Material() { }
		public Material(Material source) { renderQueue = source.renderQueue; foreach (var p in source.mColors) mColors[p.Key] = p.Value; }
		public void SetColor(string property, Color value) { mColors[property] = value; }
		public Color GetColor(string property) { Color c; return mColors.TryGetValue(property, out c) ? c : Color.white; }
	}

	public class Renderer : Component
	{
		Material mMaterial;
		public bool enabled = true;
		public Material sharedMaterial;
		public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

		/// <summary>Like Unity, the first read of material makes this renderer its own copy of the shared one.</summary>
		public Material material
		{
			get
			{
				if (mMaterial == null) mMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
				return mMaterial;
			}
			set { mMaterial = value; }
		}
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(localBounds.center), Vector3.Scale(localBounds.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
			}
		}
	}

	public class MeshRenderer : Renderer { }
}
