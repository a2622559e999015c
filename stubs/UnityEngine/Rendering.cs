// Stand-in for UnityEngine's renderers, materials, shaders and textures: values are kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> s_dict = new Dictionary<string, Shader>();

		/// <summary>The shader of that name (one object per name).</summary>
		public static Shader Find(string name)
		{
			if (!s_dict.TryGetValue(name, out Shader sh)) s_dict[name] = sh = new Shader { m_sName = name };
			return sh;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_dictColor = new Dictionary<string, Color> { { "_Color", Color.white } };

		public Shader shader = Shader.Find("Diffuse");
		public Texture mainTexture;
		public int renderQueue = 2000;

		/// <summary>Every material here has a main colour.</summary>
		public bool HasProperty(string propertyName) { return m_dictColor.ContainsKey(propertyName); }
		public Color GetColor(string propertyName) { return m_dictColor.TryGetValue(propertyName, out Color c) ? c : Color.black; }
		public void SetColor(string propertyName, Color color) { m_dictColor[propertyName] = color; }
	}

	public class Renderer : Component
	{
		Material[] m_arrMat;

		public bool enabled = true;

		/// <summary>The renderer's own material (made on first use, as Unity does).</summary>
		public Material material { get { return materials[0]; } }

		public Material[] materials
		{
			get
			{
				if (m_arrMat == null) m_arrMat = new[] { new Material { m_sName = name } };
				return m_arrMat;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}
}
