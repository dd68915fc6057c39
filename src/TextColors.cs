using System;
using UnityEngine;

/// <summary>
/// The three colours of a text mesh, as given to Gfx2DMesh_Text.SetColors.
/// </summary>
[Serializable]
public class TextColors
{
	public Color edgeColor = new Color(.1f, .1f, .1f);
	public Color color1 = new Color(.5f, .5f, .5f);
	public Color color2 = Color.white;
}
