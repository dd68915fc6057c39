/*
 * Writes a per-vertex stroke colour into UV channel 2 of a text mesh by sampling a Gradient across
 * the mesh's horizontal or vertical extent. SetColor and SetAlpha swap in a new gradient only.
 * Calling ModifyMesh again is what carries the change into the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gfx2DMeshTextModifier_StrokeColor_Gradient : Gfx2DMeshTextModifier_StrokeColor
{
	[SerializeField]
	private Gfx2DMeshTextModifier_Base.Type _gradientType;
	
	[SerializeField]
	private Gradient _effectGradient = new Gradient() {
		colorKeys = new GradientColorKey[] {new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }
	};
		
	public Gradient EffectGradient { 
		set { _effectGradient = value; }
		get { return _effectGradient; }
	}
	
	public Gfx2DMeshTextModifier_Base.Type GradientType { 
		set { _gradientType = value; }
		get { return _gradientType; }
	}
	
	public override void ModifyMesh(Gfx2DMesh_TextNoColor textMesh_)
	{	
		// The reference is kept even when there is nothing to colour.
		textMesh = textMesh_;
		if (textMesh == null || textMesh.GetUnityMesh == null || textMesh.GetUnityMesh.vertices == null || textMesh.GetUnityMesh.vertices.Length == 0)
		{
			return;
		}
		
		var vertices = textMesh.GetUnityMesh.vertices;
		var colors = new List<Vector4>();
		int vertexCount = vertices.Length; 
		// Only Horizontal and Vertical fill the list. With any other type, SetUVs receives an
		// empty list.
		switch (GradientType) {
		case Gfx2DMeshTextModifier_Base.Type.Horizontal:
            {
			    float min, max;
			    GetMeshExtent(GradientType, out min, out max);
			    // The position is normalised against the extent. For example, min 0 and max 200
			    // give a factor of 0.005, so a vertex at x 50 samples the gradient at 0.25.
			    float xFactor = 1.0f/(max - min);
			    for (int i = 0; i < vertexCount; i++) {
				    colors.Add(EffectGradient.Evaluate((vertices[i].x - min) * xFactor));
			    }
				break;
            }
		case Gfx2DMeshTextModifier_Base.Type.Vertical:
            {
                float min, max;
                GetMeshExtent(GradientType, out min, out max);
                // The vertical case normalises y in the same way.
                float yFactor = 1.0f / (max - min);
                for (int i = 0; i < vertexCount; i++)
                {
                    colors.Add(EffectGradient.Evaluate((vertices[i].y - min) * yFactor));
                }
				break;
            }
		}
		
		textMesh.GetUnityMesh.SetUVs(2, colors); // 2 is ColorChannel_2
	}
	
	/// <summary>
	/// Sets every key's alpha to the given value and keeps the key times. Arrays with no keys
	/// become null.
	/// </summary>
	public override void SetAlpha(float fAlpha)
	{
		GradientColorKey[] colorKeys = null;
		if (_effectGradient.colorKeys.Length > 0) {
			colorKeys = new GradientColorKey[_effectGradient.colorKeys.Length];
			for (int i = 0; i < _effectGradient.colorKeys.Length; i++) {
				Color newColor = _effectGradient.colorKeys[i].color;
				newColor.a = fAlpha;
				colorKeys[i] = new GradientColorKey(newColor, _effectGradient.colorKeys[i].time);
			}
		}	
		GradientAlphaKey[] alphaKeys = null;
		if (_effectGradient.alphaKeys.Length > 0) {
			alphaKeys = new GradientAlphaKey[_effectGradient.alphaKeys.Length];
			for (int i = 0; i < _effectGradient.alphaKeys.Length; i++) {
				alphaKeys[i] = new GradientAlphaKey(fAlpha, _effectGradient.alphaKeys[i].time);
			}
		}
		
		// Assigning a fresh Gradient leaves any gradient previously handed out through
		// EffectGradient unchanged.
		_effectGradient = new Gradient() {
			colorKeys = colorKeys,
			alphaKeys = alphaKeys
		};
	}	
	
	public override void SetColor(Color color_)
	{
		// Both ends get the same colour, producing a solid stroke.
		_effectGradient = new Gradient() {
			colorKeys = new GradientColorKey[] {new GradientColorKey(color_, 0), new GradientColorKey(color_, 1) }
		};
	}
}
