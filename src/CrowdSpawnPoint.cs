using UnityEngine;

/// <summary>
/// A point where a guest appears; it belongs to the CrowdSpawner above it.
/// </summary>
public class CrowdSpawnPoint : MonoBehaviour
{
}
