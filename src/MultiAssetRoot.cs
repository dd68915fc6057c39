using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset made of sub assets, such as a building and its component assets.
/// </summary>
public class MultiAssetRoot : ScriptableObject
{
    public List<ScriptableObject> componentList;

    /// <summary>
    /// First sub asset of type T or of a type derived from it, or null.
    /// </summary>
    public T GetSubAsset<T>() where T : ScriptableObject
    {
        if (componentList == null)
        {
            return null;
        }

        foreach (ScriptableObject subAsset in componentList)
        {
            T result = subAsset as T;
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }
}
