/*
 * Fills a tooltip with the duration of a chosen product of the current advanced production
 * building and one row per main cooking cost. The building comes from
 * WindowManager.currentBuilding, and nothing happens when none is set.
 */
using DorlaBex.Utils;
using UnityEngine;
using UnityEngine.Events;

public class TooltipWidget_AdvProd : TooltipWidget
{
    public Gfx2DMesh_Text       timeText;
    public Gfx2DListCtrlLite    productList;

    public void AddProduct(ProductAsset productAsset, int amount)
    {
        // The amount is passed as both of the row's amount arguments.
        ProductAmountListItemData   data = new ProductAmountListItemData(productAsset, amount, amount);    
        productList.AddItem(data, false);
    }

    public void SetProductData(int iProduct)
    {
        if (WindowManager.currentBuilding == null)
            return;

        BuildingComponent_ProdAdvanced       adv = WindowManager.currentBuilding.GetComponent<BuildingComponent_ProdAdvanced>();
        BuildingComponentAsset_ProdAdvanced  simpleAsset = adv.GetAsset();

        // iProduct indexes the asset's product list directly.
        ProductWithDuration productWithDuration = simpleAsset.productList[iProduct];

        timeText.SetText("in " + Util.DurationToString(productWithDuration.duration));

        // Old rows are cleared before the cost rows are added, and the content layout is refreshed
        // once at the end.
        productList.Clear();


        Cost cost = simpleAsset.GetCookingCost(productWithDuration.productAsset);
        foreach (ProductAmount pa in cost.mainCosts)
        {
            AddProduct(pa.product, pa.amount);
        }
        productList.contentRect.RefreshLayout();
    }
}
