/*
 * Text mesh whose colours come from modifier components on the same GameObject: colour and alpha
 * setters route values to those modifiers, then UpdateTextColors lets every modifier rewrite the
 * mesh in turn.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Gfx2DMesh_TextNoColor : Gfx2DMesh_Text {
    protected List<Gfx2DMeshTextModifier_Base> meshTextsModifierList = new List<Gfx2DMeshTextModifier_Base>();

// Public functions
    protected override void UpdateTextColors() {
        // Without a mesh yet, CreateMesh runs instead and no modifier is called.
        if (m_mesh == null) {
            CreateMesh();
        } else {
            meshTextsModifierList.Clear();
            // The list is refilled each call so modifiers added or removed since the last call are
            // picked up.
            GetComponents(meshTextsModifierList);
            foreach (Gfx2DMeshTextModifier_Base comp in meshTextsModifierList) {
                comp.ModifyMesh(this);
            }
        }
    }

    public override void SetColor(Color color) {
        // Any concrete subclass of the abstract FontColor type matches; without one the call does
        // nothing.
        Gfx2DMeshTextModifier_FontColor strokeColor = GetComponent<Gfx2DMeshTextModifier_FontColor>();
        if (strokeColor != null) {
            strokeColor.SetColor(color);
            UpdateTextColors();
        }
    }

    public void SetOutlineColor(Color color) {
        Gfx2DMeshTextModifier_StrokeColor strokeColor = GetComponent<Gfx2DMeshTextModifier_StrokeColor>();
        if (strokeColor != null) {
            strokeColor.SetColor(color);
            UpdateTextColors();
        }
    }

    public override void SetAlpha(float fAlpha) {
        meshTextsModifierList.Clear();
        GetComponents(meshTextsModifierList);
        foreach (Gfx2DMeshTextModifier_Base comp in meshTextsModifierList) {
            comp.SetAlpha(fAlpha);
        }
        UpdateTextColors();
    }

    public override void SetColors(Color _edgeColor, Color _gradientColor1, Color _gradientColor2) {
        // Ignore _gradientColor2
        SetColor(_gradientColor1);
        // Fill then outline, each triggering its own UpdateTextColors pass.
        SetOutlineColor(_edgeColor);
    }

    public override void SetColors(TextColors colors) {
        SetColors(colors.edgeColor, colors.color1, colors.color2);
    }

}
