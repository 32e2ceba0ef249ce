// Stand-in for UnityEngine's rendering types (renderers, meshes, materials, shaders, textures, sprites, colliders): they keep what is set and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		// Like Unity, reading material gives this renderer its own instance.
		public Material material {
			// The copy keeps the shared material's name as it is, while Unity's instance gets "
			// (Instance)" appended to it.
			get => mat ??= sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
			set => mat = sharedMaterial = value;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Mesh : Object
	{
		int[] indices = new int[0];
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 {
			get { var c = new Color32[colors.Length]; for (int i = 0; i < c.Length; i++) c[i] = colors[i]; return c; }
			set { var c = new Color[value.Length]; for (int i = 0; i < c.Length; i++) c[i] = value[i]; colors = c; }
		}
		public void Clear()
		{
			vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; indices = new int[0];
		}
		public void SetIndices(int[] indices, MeshTopology topology, int submesh) { this.indices = indices; }
		/// <summary>
		/// RecalculateBounds and RecalculateNormals do nothing in this stub, so normals stay as
		/// last set, whereas Unity computes them from the mesh's vertices and triangles.
		/// </summary>
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
		public void Optimize() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader, unknown names included, while Unity returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetColor(string name, Color value) { props[name] = value; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Color GetColor(string name) => props.TryGetValue(name, out object v) ? (Color)v : Color.white;
		public Texture GetTexture(string name) => props.TryGetValue(name, out object v) ? (Texture)v : null;
	}

	public class Texture : Object
	{
		protected int w, h;
		public int width => w;
		public int height => h;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { w = width; h = height; }
		/// <summary>
		/// The format and mipmap flag are ignored here; only the width and height are kept.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// Takes the size from a PNG or JPEG header; pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
				w = BE(data, 16, 4); h = BE(data, 20, 4);
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8) {
				for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BE(data, i + 2, 2)) {
					byte m = data[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {
						h = BE(data, i + 5, 2); w = BE(data, i + 7, 2);
						return true;
					}
				}
			}
			return false;
		}
		static int BE(byte[] d, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | d[at + i]; return v; }
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
	}

	public class Sprite : Object { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}
}
