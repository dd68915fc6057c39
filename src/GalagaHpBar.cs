/*
 * Splits a bar between fill and padding on a 0 to 100 flex scale, so 0.4 gives 40 and 60.
 */
using UnityEngine;

public class GalagaHpBar : Gfx2DComponent {
    public Gfx2DRect fill;
    public Gfx2DRect padding;
    public void SetAmount(float amount) {
        fill.flexFactor.x = amount*100;
        padding.flexFactor.x = 100.0f -amount*100;
        Rect2D.RefreshLayout();
    }
}
