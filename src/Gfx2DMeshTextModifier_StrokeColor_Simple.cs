/*
 * Fills UV channel 2 of a text mesh with one flat stroke colour per vertex, black by default.
 * SetColor and SetAlpha only update the stored colour. It reaches the mesh on the next ModifyMesh
 * call.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gfx2DMeshTextModifier_StrokeColor_Simple : Gfx2DMeshTextModifier_StrokeColor
{
	public Color color = Color.black;
	
	/// <summary>
	/// Restores the black default when the component is reset in the editor.
	/// </summary>
	void Reset ()
	{
		color = Color.black;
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
		
		textMesh.GetUnityMesh.SetUVs(2, colors); // 2 is ColorChannel_2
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
