/*
 * Writes a per-vertex text fill colour into UV channel 1 of a text mesh by sampling a Gradient
 * along the mesh's horizontal or vertical extent. SetColor and SetAlpha replace the stored
 * gradient and do not touch the mesh. The mesh only shows their effect after ModifyMesh runs
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gfx2DMeshTextModifier_FontColor_Gradient : Gfx2DMeshTextModifier_FontColor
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
		// The mesh reference is stored even when the checks below return early.
		textMesh = textMesh_;
		if (textMesh == null || textMesh.GetUnityMesh == null || textMesh.GetUnityMesh.vertices == null || textMesh.GetUnityMesh.vertices.Length == 0)
		{
			return;
		}
		
		var vertices = textMesh.GetUnityMesh.vertices;
		var colors = new List<Vector4>();
		int vertexCount = vertices.Length; 
		// A type other than Horizontal or Vertical matches no case, so the colour list is still
		// empty when it reaches SetUVs.
		switch (GradientType) {
		case Gfx2DMeshTextModifier_Base.Type.Horizontal:
            {
				float min, max;
				GetMeshExtent(GradientType, out min, out max);
				// Each vertex coordinate is mapped to the 0..1 range of the extent. For example,
				// with min 10 and max 50, a vertex at x 30 gives (30 - 10) * (1 / 40) = 0.5, the
				// middle of the gradient.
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
                float yFactor = 1.0f / (max - min);
                for (int i = 0; i < vertexCount; i++)
                {
                    // The same mapping as the horizontal case, using the y coordinate and the
                    // vertical extent.
                    colors.Add(EffectGradient.Evaluate((vertices[i].y - min) * yFactor));
                }
				break;
            }
		}
		textMesh.GetUnityMesh.SetUVs(1, colors); // 1 is ColorChannel_1
	}
	
	/// <summary>
	/// Rebuilds the gradient with every colour key and alpha key set to the given alpha, keeping
	/// the key times. Key arrays with no entries are left null.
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
		
		// A new Gradient object is assigned rather than the old one being edited, so anything
		// holding the previous EffectGradient keeps the old keys.
		_effectGradient = new Gradient() {
			colorKeys = colorKeys,
			alphaKeys = alphaKeys
		};
	}
	
	public override void SetColor(Color color_)
	{
		// Two keys with the same colour at times 0 and 1 give a flat gradient. No alpha keys are
		// set here.
		_effectGradient = new Gradient() {
			colorKeys = new GradientColorKey[] {new GradientColorKey(color_, 0), new GradientColorKey(color_, 1) }
		};
	}
}
