/*
 * Fills a spline list with a fixed number of entries, each showing the icon and name of the
 * product at its itemIndex, and scales items along the path with a curve.
 */
using DorlaBex.Utils;
using UnityEngine;
using UnityEngine.Events;

public class TestListItemData : Gfx2DListItemData
{

}
public class TestListItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite   itemBkg;
    public Gfx2DMesh_Sprite   itemIcon;
    public Gfx2DMesh_Text     itemName;
    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        RefreshContent();
    }

    public override void RefreshContent()
    {
        // Entries without data or with a negative index are left unchanged.
        if (data == null || data.itemIndex < 0)
            return;
        
        // itemIndex is used directly as the product list index, so itemCount must not exceed that
        // list's length.
        ProductAsset proAsset = MainGameObject.Instance.mainDlcAsset.builderAsset.productList[data.itemIndex];
        itemIcon.SetSprite(proAsset.uiSprite);
        itemName.SetText(proAsset.displayName);

        itemBkg.Rect2D.RefreshLayout();
    }
    public override void SetMaskData(int maskId, bool bRenderMask)
    {
        itemBkg.Rect2D.maskId = maskId;
        // The background becomes a mask only for positive ids.
        itemBkg.Rect2D.isMask = maskId > 0;
        itemBkg.Rect2D.renderMask = bRenderMask;        
        itemBkg.Rect2D.ignoreMask = false;
    }
}
public class TestSplineWidget : SplineListCtrl
{
    public AnimationCurve   itemScaleCurve;
    public int itemCount = 8;
    void Start()
    {
        Rect2D.RefreshLayout();
    }


    /// <summary>
    /// Each empty data entry gets itemIndex 0 to itemCount − 1 from AddItem.
    /// </summary>
    public override void InitItems()
    {
        ClearItems();
        for (int i = 0; i < itemCount; ++i)
        {
            AddItem(new TestListItemData());
        }
    }

    public override float GetItemScale(float progress)
    {
        // The curve is sampled at the item's path parameter.
        return itemScaleCurve.Evaluate(progress);
    }
}
