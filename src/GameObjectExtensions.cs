using UnityEngine;

/// <summary>
/// Helpers called as GameObject methods. Global, since most callers import no namespace for them.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// Moves the object, and with recursive all its children, to layer.
    /// </summary>
    public static void SetLayer(this GameObject gameObject, int layer, bool recursive = true)
    {
        gameObject.layer = layer;
        if (!recursive)
            return;
        foreach (Transform child in gameObject.transform)
            child.gameObject.SetLayer(layer, true);
    }

    /// <summary>
    /// Nearest component T on a parent, grandparent and so on; the object itself is not searched.
    /// Null when none has one.
    /// </summary>
    public static T FindFirstParentWithComponent<T>(this GameObject gameObject) where T : Component
    {
        for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
        {
            T component = parent.GetComponent<T>();
            if (component != null)
                return component;
        }
        return null;
    }
}
