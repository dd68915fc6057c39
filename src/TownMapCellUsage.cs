/*
 * Serializable cell usage entry: tag, colour, editor access flag and objects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TownMapCellUsage
{
	public UsageEnum tag;
	public Color color;
	public bool accessibleInEditor;
	public List<GameObject> objectList;
}
