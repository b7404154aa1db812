// Stand-in for the Jelly Sprites soft-body plugin (JellySprite, UnityJellySprite): plain, the body moves as one central Rigidbody.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A soft-body sprite. On Start (or first use) it builds its central point, a child with a Rigidbody and a
/// SphereCollider, and with PhysicsStyle.Grid a row-major grid of points (ReferencePoints[row * m_GridColumns + column]),
/// the central point last; otherwise ReferencePoints holds only the central point. Forces act on the central point,
/// and the body's transform follows it. A collision sent to a point's object is handed on to the body's object as
/// OnJellyCollisionEnter(JellyCollision).
/// </summary>
public abstract class JellySprite : MonoBehaviour
{
    public enum PhysicsStyle { Circle, Grid }

    public class ReferencePoint
    {
        public ReferencePoint(GameObject gameObject) { GameObject = gameObject; Body3D = gameObject.GetComponent<Rigidbody>(); }
        public GameObject GameObject { get; private set; }
        public Transform transform { get { return GameObject.transform; } }
        public Rigidbody Body3D { get; private set; }
        public Rigidbody2D Body2D { get; private set; }   // 2D physics is not used: stays null
    }

    public class JellyCollision
    {
        public Collision Collision { get; set; }
    }

    public PhysicsStyle m_Style = PhysicsStyle.Circle;
    public int m_GridRows = 4;
    public int m_GridColumns = 4;
    public PhysicMaterial m_PhysicsMaterial;
    public float m_Mass = 1f;

    private ReferencePoint m_CentralPoint;
    private List<ReferencePoint> m_ReferencePoints;

    public ReferencePoint CentralPoint { get { Init(); return m_CentralPoint; } }
    public List<ReferencePoint> ReferencePoints { get { Init(); return m_ReferencePoints; } }

    protected void Start() { Init(); }

    private void Init()
    {
        if (m_ReferencePoints != null) return;
        m_ReferencePoints = new List<ReferencePoint>();
        if (m_Style == PhysicsStyle.Grid)
            for (int r = 0; r < m_GridRows; r++)
                for (int c = 0; c < m_GridColumns; c++)
                    m_ReferencePoints.Add(MakePoint("Reference Point " + m_ReferencePoints.Count,
                        new Vector3((c + 0.5f) / m_GridColumns - 0.5f, (r + 0.5f) / m_GridRows - 0.5f, 0f), m_Mass / (m_GridRows * m_GridColumns)));
        m_CentralPoint = MakePoint("Central Point", Vector3.zero, m_Mass);
        m_ReferencePoints.Add(m_CentralPoint);
    }

    private ReferencePoint MakePoint(string name, Vector3 localPosition, float mass)
    {
        GameObject go = new GameObject(name);
        go.layer = gameObject.layer;
        go.transform.SetParent(transform, false);
        go.transform.localPosition = localPosition;
        go.AddComponent<Rigidbody>().mass = mass;
        go.AddComponent<SphereCollider>().sharedMaterial = m_PhysicsMaterial;
        go.AddComponent<JellySpriteReferencePoint>().ParentJellySprite = this;
        return new ReferencePoint(go);
    }

    /// <summary>The body follows its central point as the physics moves it.</summary>
    protected void LateUpdate()
    {
        if (m_CentralPoint == null) return;
        Vector3 p = m_CentralPoint.transform.position;
        transform.position = p;
        m_CentralPoint.transform.localPosition = Vector3.zero;
    }

    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { CentralPoint.Body3D.AddForce(force, mode); }

    public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { CentralPoint.Body3D.AddForceAtPosition(force, position, mode); }

    /// <summary>Scales the body (its transform, so its points too) by scaleRatio; the flags are accepted and not used.</summary>
    public void Scale(float scaleRatio, bool scaleAttachedObjects = true, bool recalculate = true)
    {
        transform.localScale = transform.localScale * scaleRatio;
    }

    public void SetPhysicalMaterialToReferencePoints(PhysicMaterial material)
    {
        m_PhysicsMaterial = material;
        foreach (ReferencePoint point in ReferencePoints) point.GameObject.GetComponent<Collider>().sharedMaterial = material;
    }

    internal void OnPointCollisionEnter(Collision collision)
    {
        gameObject.SendMessage("OnJellyCollisionEnter", new JellyCollision { Collision = collision });
    }
}

/// <summary>The Unity-sprite body: draws m_Sprite.</summary>
public class UnityJellySprite : JellySprite
{
    public Sprite m_Sprite;

    /// <summary>Rebuilds the body's material from m_Sprite; nothing is drawn here.</summary>
    public void ReInitMaterial() { }
}

/// <summary>On each point's object: hands its collisions to the body.</summary>
public class JellySpriteReferencePoint : MonoBehaviour
{
    public JellySprite ParentJellySprite;

    private void OnCollisionEnter(Collision collision) { ParentJellySprite.OnPointCollisionEnter(collision); }
}
