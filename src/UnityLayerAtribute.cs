using UnityEngine;

/// <summary>
/// Marks an int field that holds a Unity layer index (0-31), so the inspector shows it as a layer
/// pick list. It changes nothing at run time.
/// </summary>
public class UnityLayerAtribute : PropertyAttribute {
}
