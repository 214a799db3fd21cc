// Stand-in for the engine's Material: a named placeholder that keeps the colours, floats and textures set on it by property name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        struct Property
        {
            public string name;
            public object value;
        }

        // A list (which Instantiate copies) rather than a table, so an instantiated material gets its own values.
        List<Property> properties = new List<Property>();

        /// <summary>The renderer that made this material as its own copy (see Renderer.material).</summary>
        internal Renderer owner;

        /// <summary>A blank material of that name, for whoever builds a scene (the engine makes them from a shader).</summary>
        public Material(string name) { this.name = name; }

        Material() { } // for Instantiate

        public Material(Material source)
        {
            name = source.name;
            properties = new List<Property>(source.properties);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { Set(name, value); }
        public Color GetColor(string name) { return Get(name) is Color c ? c : default(Color); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get(name) is float f ? f : 0f; }
        public void SetTexture(string name, Texture value) { Set(name, value); }
        public Texture GetTexture(string name) { return Get(name) as Texture; }

        object Get(string name)
        {
            foreach (Property p in properties) if (p.name == name) return p.value;
            return null;
        }

        void Set(string name, object value)
        {
            properties.RemoveAll(p => p.name == name);
            properties.Add(new Property { name = name, value = value });
        }
    }
}
