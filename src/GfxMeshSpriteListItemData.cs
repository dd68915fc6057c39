using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class GfxMeshSpriteListItemData : Gfx2DListItemData
{
	public Sprite sprite;
}
