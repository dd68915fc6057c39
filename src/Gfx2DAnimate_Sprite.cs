/*
 * Keeps the required Gfx2DMesh_Sprite showing the assigned sprite each frame.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Gfx2DMesh_Sprite))]
public class Gfx2DAnimate_Sprite : MonoBehaviour {
    public Sprite sprite;
    private Gfx2DMesh_Sprite mesh;

    void OnEnable() {
        mesh = GetComponent<Gfx2DMesh_Sprite>();
    }

    void Update() {
        Sprite curSprite = mesh.GetSprite();
        // Sprites match by name; a null on either side forces SetSprite every frame.
        if (sprite == null || curSprite == null || sprite.name != curSprite.name) {
            mesh.SetSprite(sprite);
        } // end if execute update
    }
}
