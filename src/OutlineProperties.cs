/*
 * Editor asset describing an outline: pairs of shaders to swap, a length, a colour and a stencil
 * value, plus the shader property names they are written to.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="OutlineProperties", menuName = "Outline Props")]
public class OutlineProperties : ScriptableObject
{
    public List<ShaderChangeData> shadersToChange;
    public float length;
    public Color color;
    public int stencil;
    public string shaderOutlineLength;
    public string shaderOutlineColor;
    public string shaderStencilProp;

    [System.Serializable]
    public class ShaderChangeData
    {
        public Shader outlineSwapShader;
        public Shader outlineShader;
    }
}
