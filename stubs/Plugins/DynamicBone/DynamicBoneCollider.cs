// Stand-in for the DynamicBone plug-in's collider component: keeps its shape settings.
using UnityEngine;

public class DynamicBoneCollider : MonoBehaviour
{
    public enum Direction { X, Y }
    public enum Bound { Outside }

    public Vector3 m_Center = Vector3.zero;
    public float m_Radius = 0.5f;
    public float m_Height;
    public Direction m_Direction = Direction.Y;
    public Bound m_Bound = Bound.Outside;
}
