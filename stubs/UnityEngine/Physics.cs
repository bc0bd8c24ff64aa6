// Part of the engine stand-in: rigidbodies and colliders; they keep their values and simulate nothing.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;

        public void AddRelativeForce(Vector3 force)
        {
        }

        public void AddRelativeTorque(Vector3 torque)
        {
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
    }
}
