// Stand-in for the Unity engine's Sprite, Material, Renderer, SpriteRenderer and LineRenderer: they keep
// what the scripts set (texture, sprite, shader values) so it can be read back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite()
        {
        }

        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Object owner;

        internal Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            floats = new Dictionary<string, float>(source.floats);
        }

        private Material()
        {
        }

        public void SetFloat(string property, float value)
        {
            floats[property] = value;
        }

        public float GetFloat(string property)
        {
            float value;
            floats.TryGetValue(property, out value);
            return value;
        }

        // The material instance of a renderer or UI image: made on first use and again for a copy
        // (Instantiate copies the reference, but the instance still belongs to the original).
        internal static Material InstanceFor(Object owner, ref Material material)
        {
            if (ReferenceEquals(material, null) || !ReferenceEquals(material.owner, owner))
            {
                material = ReferenceEquals(material, null) ? new Material { name = "Default-Material" } : new Material(material);
                material.name = material.name.Replace(" (Instance)", "") + " (Instance)";
                material.owner = owner;
            }
            return material;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        private Material instance;

        public Material material
        {
            get { return Material.InstanceFor(this, ref instance); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
    }
}
