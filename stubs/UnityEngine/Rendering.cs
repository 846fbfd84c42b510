// Stand-in for Unity's rendering types: state only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		internal Texture2D() { }
	}

	public class RenderTexture : Texture { }

	public class Font : Object { }

	public class Shader : Object
	{
		static readonly Dictionary<string, float> s_Globals = new Dictionary<string, float>();

		public static void SetGlobalFloat(string propertyName, float value) { s_Globals[propertyName] = value; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Color color = Color.white;

		public Material() { }

		public Material(Material source)
		{
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			color = source.color;
			name = source.name;
		}
	}

	public class Mesh : Object
	{
		public Color[] colors = new Color[0];
		public int vertexCount;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material m_Instance;

		/// Like Unity, the first read of material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					sharedMaterial = m_Instance;
				}
				return m_Instance;
			}
			set
			{
				m_Instance = value;
				sharedMaterial = value;
			}
		}

		public Material[] materials
		{
			get { return new[] { material }; }
			set { material = value.Length > 0 ? value[0] : null; }
		}

		public Material[] sharedMaterials
		{
			get { return new[] { sharedMaterial }; }
			set { sharedMaterial = value.Length > 0 ? value[0] : null; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Runtime.SceneObjects())
				{
					if (go.CompareTag("MainCamera") && go.activeInHierarchy)
					{
						var cam = go.GetComponent<Camera>();
						if (cam != null && cam.enabled) return cam;
					}
				}
				return null;
			}
		}
	}

	public static class RenderSettings
	{
		public static float fogStartDistance;
	}
}
