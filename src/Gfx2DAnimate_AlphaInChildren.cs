/*
 * Applies one alpha to every Gfx2DMesh on this object and its descendants, re-collecting them on
 * each change or forced refresh.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Gfx2DAnimate_AlphaInChildren : MonoBehaviour {
    [Range(0.0f, 1.0f)]
    public float alpha;
    [HideInInspector]
    public bool forceRefresh;
    
    private float m_currentAlpha;
    private Gfx2DMesh[] meshes;

    void OnEnable() {
        // Makes the next Update apply alpha even if it equals the cached value.
        forceRefresh = true;
    }

    void Update() {
        if (alpha != m_currentAlpha || forceRefresh) {
            forceRefresh = false;
            m_currentAlpha = alpha;
            
            meshes = GetComponentsInChildren<Gfx2DMesh>();
            foreach (Gfx2DMesh mesh in meshes) {
                if (mesh != null) mesh.SetAlpha(alpha);
            } // end foreach mesh childs
        }
    }
}
