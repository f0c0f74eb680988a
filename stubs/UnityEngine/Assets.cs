// Stand-in for Unity's art assets: blank objects named after their path.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>Nothing is drawn, so what the screen gives is blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }
	}

	public class Sprite : Object
	{
		Texture2D m_Texture;
		public Texture2D texture { get { return m_Texture ?? (m_Texture = new Texture2D { name = name }); } }
		public Rect rect { get { return new Rect(0f, 0f, texture.width, texture.height); } }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(texture.width, texture.height, 0f)); } }
		/// <summary>
		/// The rect and pivot are ignored: the sprite's rect always covers the whole texture. Unity
		/// cuts the sprite to the given rect.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { m_Texture = texture, name = texture?.name }; }
	}

	public class Material : Object
	{
		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			renderQueue = source.renderQueue;
			m_Values = new System.Collections.Generic.Dictionary<string, object>(source.m_Values);
		}
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }
		System.Collections.Generic.Dictionary<string, object> m_Values = new System.Collections.Generic.Dictionary<string, object>();
		public void SetFloat(string name, float value) { m_Values[name] = value; }
		public float GetFloat(string name) { return m_Values.TryGetValue(name, out object v) ? (float)v : 0f; }
		public void SetColor(string name, Color value) { m_Values[name] = value; }
		public void SetTexture(string name, Texture value) { m_Values[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { m_Values[name + "_Offset"] = value; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, while Unity gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}
}

namespace UnityEngine
{
	/// <summary>Stand-in for Unity's AssetBundleManifest: there are no asset bundles here.</summary>
	public class AssetBundleManifest : Object
	{
		public string[] GetAllAssetBundles() { return new string[0]; }
	}
}
