// Stand-in for Unity's renderers, materials, meshes, textures and TextMesh (Unity is not here): plain state, nothing
// is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class Cubemap : Texture
    {
    }

    public class Mesh : Object
    {
    }

    public class ShaderVariantCollection : Object
    {
        public void WarmUp()
        {
        }
    }

    /// <summary>Shader properties as set by the scripts; color is "_Color".</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Color color
        {
            get { return properties.TryGetValue("_Color", out object c) ? (Color)c : Color.white; }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value)
        {
            properties[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            properties[name] = value;
        }

        public float GetFloat(string name)
        {
            return properties.TryGetValue(name, out object f) ? (float)f : 0f;
        }

        public void SetInt(string name, int value)
        {
            properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            properties[name] = value;
        }
    }

    /// <summary>
    /// Holds its materials; a renderer given none (a placeholder) makes two blank ones on first use. The
    /// materials are this renderer's own, so material and sharedMaterial are the same object here.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] shared;

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return shared ?? (shared = new[] { new Material { name = "Material0" }, new Material { name = "Material1" } }); }
            set { shared = value; }
        }

        public Material sharedMaterial
        {
            get { return sharedMaterials[0]; }
            set { sharedMaterials[0] = value; }
        }

        public Material[] materials
        {
            get { return sharedMaterials; }
        }

        public Material material
        {
            get { return sharedMaterial; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public void BakeMesh(Mesh mesh)
        {
        }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>Seconds a trail point lasts.</summary>
        public float time { get; set; } = 5f;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
