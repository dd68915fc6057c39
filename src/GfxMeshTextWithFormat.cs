using UnityEngine;

/// <summary>
/// Text mesh showing its format string filled with the values given to SetText, e.g. "Level {0}".
/// </summary>
[ExecuteInEditMode]
public class GfxMeshTextWithFormat : Gfx2DMesh_Text
{
	[Multiline]
	public string format = "{0}";

	public void SetText(params object[] args)
	{
		base.SetText(string.Format(format, args));
	}
}
