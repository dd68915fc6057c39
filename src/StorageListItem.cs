/*
 * Empty component that adds no behaviour to the object it is on.
 */
using UnityEngine;

public class StorageListItem: MonoBehaviour {

}
