// Stand-in for Unity's physics types (Unity is not here): state only, no simulation.
namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);
    }

    public class Collider : Component
    {
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;
    }

    public class Collision
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }

        /// <summary>No simulation: the force is not applied.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
        }
    }
}
