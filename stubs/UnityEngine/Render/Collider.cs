// Stand-in for UnityEngine.Collider and BoxCollider: shapes kept as values; no physics is simulated.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
    }
}
