/*
 * Fills a building tooltip with its production time and the products it makes: the main product
 * first, then the extras, each as a row with its amount.
 */
using DorlaBex.Utils;
using UnityEngine;
using UnityEngine.Events;

public class TooltipWidget_Building : TooltipWidget
{
    public Gfx2DMesh_Text       timeText;
    public Gfx2DListCtrlLite    productList;

    public void AddProduct(ProductAsset productAsset,int amount)
    {
        QuestProductItemData    data = new QuestProductItemData();
        data.currentAmount = amount;
        
        data.productAsset = productAsset;
        productList.AddItem(data, false);
    }

    public void SetBuildingAsset(BuildingAsset  buildingAsset)
    {
        // The building asset is expected to have a simple production sub-asset, since its time and
        // products fill the tooltip.
        BuildingComponentAsset_ProdSimple simpleAsset = buildingAsset.GetSubAsset<BuildingComponentAsset_ProdSimple>();

        timeText.SetText("in " + Util.DurationToString(simpleAsset.productionTime));

        productList.Clear();
        AddProduct(simpleAsset.mainProduct.product, simpleAsset.mainProduct.amount);

        foreach(ProductAmount pa in simpleAsset.extraProducts)
        {
            AddProduct(pa.product, pa.amount);
        }

        // After the rows are added, the list content and the time text's parent are laid out
        // again, moved back to local origin, and their rects updated from the new transforms.
        productList.contentRect.RefreshLayout();
        productList.contentRect._transform.localPosition = Vector3.zero;
        productList.contentRect.UpdateFromTransform();

        timeText.Rect2D.parentRect.RefreshLayout(false);
        timeText.Rect2D.parentRect._transform.localPosition = Vector3.zero;
        timeText.Rect2D.parentRect.UpdateFromTransform();
    }
}
