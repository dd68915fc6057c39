/*
 * Holds flash settings for a list of sprite meshes. StartFlash records the current time as the
 * flash start and enables the component so that its Update runs again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Gfx2DFlashHelper : MonoBehaviour {
    public System.Collections.Generic.List<Gfx2DMesh_Sprite> meshes;

    [Range(0,1)]
    public float luminosity;
    public float period;
    public float amplitude;
    public float flashCount;

    float startTime = 0;
    void Update() {
        
    }

    public void StartFlash() {
        startTime = Time.time;
        enabled = true;
    }
}
