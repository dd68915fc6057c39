/*
 * Abstract type that Gfx2DMesh_TextNoColor.SetColor looks up for fill colour.
 */
using UnityEngine;

public abstract class Gfx2DMeshTextModifier_FontColor : Gfx2DMeshTextModifier_Base
{
}
