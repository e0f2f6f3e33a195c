// Stand-in for Unity's UnityEngine.Vector4 (Unity is not here): the members the scripts and Matrix4x4 use.
namespace UnityEngine
{
    /// <summary>A four-component vector, e.g. a matrix column.</summary>
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z + w * w); } }

        /// <summary>Interpolates with t clamped to [0, 1].</summary>
        public static Vector4 Lerp(Vector4 a, Vector4 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
        }

        /// <summary>Drops w.</summary>
        public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
    }
}
