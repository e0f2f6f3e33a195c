// Stand-in for Unity's UnityEngine.Ray (Unity is not here): an origin and a unit direction.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        /// <summary>Of length 1: the constructor normalizes it.</summary>
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }
}
