using UnityEngine;

/// <summary>
/// Part of a MultiAssetRoot: one component asset of a building.
/// </summary>
public class SubAsset : ScriptableObject
{
    /// <summary>
    /// Takes over the settings of another sub asset of the same kind; the base has none to copy.
    /// </summary>
    public virtual void CopyValues(SubAsset other)
    {
    }
}
