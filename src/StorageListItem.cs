using UnityEngine;
using Boomlagoon.JSON;
using Gfx2D;

/// <summary>
/// Has no members; it only marks a list item object.
/// </summary>
public class StorageListItem: MonoBehaviour {

}
