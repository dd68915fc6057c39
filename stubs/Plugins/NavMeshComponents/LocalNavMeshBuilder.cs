// Stands in for LocalNavMeshBuilder of Unity's NavMeshComponents: there is no navigation mesh to bake (agents walk straight), so an update only records the area it would bake.
using UnityEngine;

public class LocalNavMeshBuilder : MonoBehaviour
{
    // The centre of the area to build; this object when not set.
    public Transform m_Tracked;
    // Size of the area to build.
    public Vector3 m_Size = new Vector3(80.0f, 20.0f, 80.0f);

    /// <summary>Area the last update covered, centred on the tracked transform.</summary>
    public Bounds bounds { get; private set; }

    /// <summary>Number of updates made, to tell a rebuilt area from an old one.</summary>
    public int updateCount { get; private set; }

    void OnEnable()
    {
        UpdateNavMesh(false);
    }

    /// <summary>Records the area around the tracked transform; asyncUpdate makes no difference here.</summary>
    public void UpdateNavMesh(bool asyncUpdate = false)
    {
        Transform center = m_Tracked ? m_Tracked : transform;
        bounds = new Bounds(center.position, m_Size);
        updateCount++;
    }
}
