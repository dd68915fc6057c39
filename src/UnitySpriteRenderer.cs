using UnityEngine;

/// <summary>
/// Represents a sprite with a simple color and texture. 
/// </summary>
[ExecuteInEditMode, RequireComponent(typeof(SpriteRenderer))]
public class UnitySpriteRenderer : SpriteRendererMediator 
{
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// enabled the underlying renderer.
    /// </summary>
    /// <param name="v"></param>
    public override void EnableRenderer(bool v)
    {
        GetRenderer();
        this.spriteRenderer.enabled = v;
    }

    /// <summary>
    /// Gets the sprite currently in use by the sprite renderer.
    /// </summary>
    /// <returns></returns>
    public override Sprite GetSprite()
    {
        GetRenderer();
        return this.spriteRenderer.sprite;
    }

    /// <summary>
    /// sets the udnerlying sprite.
    /// </summary>
    /// <param name="_sprite"></param>
    public override void SetSprite(Sprite _sprite)
    {
        GetRenderer();
        this.spriteRenderer.sprite = _sprite;
    }

    /// <summary>
    /// if not already found, tries to find and cache the sprite renderer.
    /// </summary>
    private void GetRenderer()
    {
        // Every public method calls this first, so it works before Awake and in edit mode; a
        // renderer is added only when none is found.
        if (null == this.spriteRenderer)
        {
            this.spriteRenderer = GetComponent<SpriteRenderer>();
            if (null == this.spriteRenderer)
            {
                this.spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            }
        }
    }

}
