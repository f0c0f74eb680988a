// Stand-in for Unity's renderers, MeshFilter, Mesh and SortingLayer: they keep their material, sorting and sprite, and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;
		bool m_Own;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Own = false; } }
		/// <summary>As in Unity, the first read gives the renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (!m_Own)
				{
					m_Material = m_Material == null ? new Material() : new Material(m_Material);
					m_Own = true;
				}
				return m_Material;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class ParticleSystemRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshFilter : Component
	{
		/// <summary>
		/// The mesh property below gives back this shared mesh itself. In Unity, the first read of
		/// mesh makes a copy of the shared mesh and gives that.
		/// </summary>
		public Mesh sharedMesh { get; set; }
		/// <summary>As in Unity, a filter without a mesh is given a new one.</summary>
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0)
					return new Bounds();
				Vector3 min = vertices.Aggregate(Vector3.Min), max = vertices.Aggregate(Vector3.Max);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	/// <summary>The sorting layers of the project's settings, numbered as their names are first met.</summary>
	public static class SortingLayer
	{
		static readonly List<string> s_Names = new List<string> { "Default" };
		public static int NameToID(string name)
		{
			if (!s_Names.Contains(name))
				s_Names.Add(name);
			return s_Names.IndexOf(name);
		}
		public static string IDToName(int id) { return id >= 0 && id < s_Names.Count ? s_Names[id] : string.Empty; }
	}
}
