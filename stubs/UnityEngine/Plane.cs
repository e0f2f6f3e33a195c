// Stand-in for Unity's UnityEngine.Plane (Unity is not here): a plane and ray intersection.
namespace UnityEngine
{
    /// <summary>The points p with Dot(normal, p) + distance == 0.</summary>
    public struct Plane
    {
        private Vector3 normal;
        private float distance;

        public Plane(Vector3 inNormal, float d)
        {
            normal = inNormal.normalized;
            distance = d;
        }

        /// <summary>
        /// Sets enter to the distance along the ray where it meets the plane and returns true when that is
        /// ahead of the origin; enter is 0 when the ray is parallel, negative when the plane is behind.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            float from = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Abs(along) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = from / along;
            return enter > 0f;
        }
    }
}
