using UnityEngine;

namespace DorlaBex.UI
{
    /// <summary>
    /// Shows a price: the product's icon and the amount.
    /// </summary>
    public class UICost : Gfx2DComponent
    {
        public Gfx2DMesh_Sprite costIcon;
        public Gfx2DMesh_Text costValue;

        /// <summary>
        /// A zero amount shows zeroText instead of the number when one is given (e.g. "FREE").
        /// </summary>
        public void Init(ProductAmount cost, string zeroText = null)
        {
            costIcon.SetSprite(cost.product.uiSprite);
            costValue.SetText(cost.amount == 0 && zeroText != null ? zeroText : cost.amount.ToString());
        }
    }
}
