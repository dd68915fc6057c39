/*
 * Pushes the inspector or animated alpha value to the required Gfx2DMesh, calling SetAlpha only on
 * frames where the value changed.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Gfx2DMesh))]
public class Gfx2DAnimate_Alpha : MonoBehaviour {
    [Range(0.0f, 1.0f)]
    public float alpha;
    private float m_currentAlpha;
    private Gfx2DMesh mesh;

    void OnEnable() {
        mesh = GetComponent<Gfx2DMesh>();
    }

    void Update() {
        if (alpha != m_currentAlpha) {
            m_currentAlpha = alpha;
            mesh.SetAlpha(alpha);
        }
    }
}
