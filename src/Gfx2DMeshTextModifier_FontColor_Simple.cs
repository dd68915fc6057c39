/*
 * Fills UV channel 1 of a text mesh with one flat colour per vertex, white by default. SetColor
 * and SetAlpha change only the stored colour. The mesh picks up the change on the next ModifyMesh
 * call.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gfx2DMeshTextModifier_FontColor_Simple : Gfx2DMeshTextModifier_FontColor
{
	public Color color = Color.white;
	
	/// <summary>
	/// Puts back the white default when the component is reset in the editor.
	/// </summary>
	void Reset ()
	{
		color = Color.white;
	}
	
	public override void ModifyMesh(Gfx2DMesh_TextNoColor textMesh_)
	{
		textMesh = textMesh_;
		if (textMesh == null || textMesh.GetUnityMesh == null || textMesh.GetUnityMesh.vertices == null || textMesh.GetUnityMesh.vertices.Length == 0)
		{
			return;
		}
		
		int vertexCount = textMesh.GetUnityMesh.vertices.Length; 
		var colors = new List<Vector4>();
		for (int i = 0; i < vertexCount; i++)
		{
			colors.Add(new Vector4(color.r, color.g, color.b, color.a));
		}
		
		textMesh.GetUnityMesh.SetUVs(1, colors); // 1 is ColorChannel_1
	}
	
	public override void SetAlpha(float fAlpha)
	{
		color.a = fAlpha;
	}
	
	public override void SetColor(Color color_)
	{
		color = color_;
	}
}
