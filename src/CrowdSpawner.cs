using UnityEngine;

/// <summary>
/// A place guests come from: it registers with the character manager and hands out its
/// CrowdSpawnPoint children in turn.
/// </summary>
public class CrowdSpawner : MonoBehaviour
{
    private CrowdSpawnPoint[] m_spawnPoints;
    private int m_nextPoint;

    /// <summary>
    /// Registers as soon as the character manager exists; registering twice is ignored.
    /// </summary>
    void Awake()
    {
        Register();
    }

    void Start()
    {
        Register();
    }

    void Register()
    {
        if (CharacterManager.Instance != null)
        {
            CharacterManager.Instance.RegisterSpawner(this);
        }
    }

    /// <summary>
    /// The next spawn point, starting over after the last; null without any.
    /// </summary>
    public CrowdSpawnPoint GetSpawnPoint()
    {
        if (m_spawnPoints == null)
        {
            m_spawnPoints = GetComponentsInChildren<CrowdSpawnPoint>();
        }
        if (m_spawnPoints.Length == 0)
        {
            return null;
        }
        CrowdSpawnPoint point = m_spawnPoints[m_nextPoint % m_spawnPoints.Length];
        m_nextPoint++;
        return point;
    }

    /// <summary>
    /// Starts again from the first spawn point.
    /// </summary>
    public void Reset()
    {
        m_nextPoint = 0;
    }
}
