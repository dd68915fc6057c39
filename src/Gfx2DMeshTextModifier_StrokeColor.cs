/*
 * Modifier type Gfx2DMesh_TextNoColor.SetOutlineColor looks up; adds no members itself.
 */
using UnityEngine;

public class Gfx2DMeshTextModifier_StrokeColor : Gfx2DMeshTextModifier_Base
{

}
