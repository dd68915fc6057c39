/*
 * Sets a pie sprite's sweep to a fraction of a full circle and rebuilds its mesh.
 */
using UnityEngine;

public class CircularFill : Gfx2DComponent {
    public Gfx2DMesh_SpritePie fill;

    public void SetTime(float ration) {
        fill.endAngle = fill.startAngle + (360.0f * ration);
        fill.CreateMesh();
    }
}
