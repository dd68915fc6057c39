using UnityEngine;

/// <summary>
/// Hides which renderer draws a sprite, so the sprite can be shown, hidden and swapped the same
/// way whatever draws it.
/// </summary>
public abstract class SpriteRendererMediator : MonoBehaviour
{
	public abstract void EnableRenderer(bool v);
	public abstract Sprite GetSprite();
	public abstract void SetSprite(Sprite _sprite);
}
