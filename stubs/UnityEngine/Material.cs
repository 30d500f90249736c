// Stand-in for the Unity engine (UnityEngine.Material): holds its shader and properties, renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps property values in a dictionary and renders nothing. Unlike Unity, where HasProperty
	/// depends on the shader, here it is true for "_MainTex" and for any property that has been
	/// set.
	/// </summary>
	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, object> props = new Dictionary<string, object>();
		internal Renderer owner;	// the renderer this is the own copy of

		internal Material() { props["_Color"] = Color.white; }

		public Material(Material source)
		{
			shader = source.shader;
			props = new Dictionary<string, object>(source.props);
			name = source.name;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { props["_MainTex_Offset"] = value; } }

		// The stand-in's shaders have the properties a material was given, and colour and main texture.
		public bool HasProperty(string propertyName) { return propertyName == "_MainTex" || props.ContainsKey(propertyName); }

		public void SetColor(string propertyName, Color value) { props[propertyName] = value; }
		public Color GetColor(string propertyName) { return Get(propertyName, new Color(0f, 0f, 0f, 0f)); }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 value) { props[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { props[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTextureOffset(string propertyName, Vector2 value) { props[propertyName + "_Offset"] = value; }
		public void SetTextureScale(string propertyName, Vector2 value) { props[propertyName + "_Scale"] = value; }

		T Get<T>(string key, T fallback)
		{
			object v;
			return props.TryGetValue(key, out v) && v is T ? (T)v : fallback;
		}
	}
}
