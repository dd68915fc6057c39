// Stand-in for UnityEngine.Material and Shader: a material keeps its shader and its colours, floats and textures by property
// name; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		// Highest shader LOD that renders (Unity's default is no limit).
		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		// Stand-in only: Unity loads shaders as assets; here the host makes them by name.
		public Shader(string name) { this.name = name; }
	}

	public class Material : Object
	{
		[SerializeField] Shader m_Shader;
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { m_Shader = shader; }

		// Copies the source's shader, name and every property value.
		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// True for every property given a value, and for the main colour and texture that Unity's common shaders declare.
		public bool HasProperty(string name)
		{
			return name == "_Color" || name == "_MainTex" || m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Textures.ContainsKey(name);
		}

		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		// An unset _Color reads white (the shader default), any other unset colour clear.
		public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f); }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
	}
}
