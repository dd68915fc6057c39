using UnityEngine;

/// <summary>
/// The map editing scene. While it exists, buildings are made suspended and placed without the
/// game's road rules, on the editor's own town map.
/// </summary>
public class MapEditor : MonoBehaviour
{
    private static MapEditor ms_instance = null;

    public TownMap townMap;

    public static MapEditor Instance
    {
        get { return ms_instance; }
    }

    void Awake()
    {
        ms_instance = this;
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }
}
