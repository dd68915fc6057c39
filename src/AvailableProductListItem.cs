/*
 * Fills one row of a production building's product picker from an AvailableProductListItemData,
 * which pairs a product entry with the production component that owns it. SetItem sets the icon, a
 * "quantity x name" label and a duration text, then rebuilds the nested cost list. It then picks
 * the background color, drag permission and lock overlay from two checks: the building
 * requirements for the product, and whether storage can afford every main cost. Select does
 * nothing, so selecting a row does not change how it looks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


#region Data

public class AvailableProductListItemData : Gfx2DListItemData
{
    public BuildingComponentAsset_Production.ProductData productData;
    public BuildingComponent_Production prodComp;
    public AvailableProductListItemData(BuildingComponentAsset_Production.ProductData _productData, BuildingComponent_Production _prodComp)
    {
        productData = _productData;
        prodComp = _prodComp;

    }
}
#endregion



public class AvailableProductListItem : Gfx2DListItem
{
	public Gfx2DMesh_Sprite itemBkg;

	public Gfx2DMesh_Sprite productIcon;

	public Gfx2DMesh_Sprite lockIcon;

    public Gfx2DMesh_Sprite match3Icon;

    public Gfx2DMesh_Sprite unlockIcon;

	public Gfx2DMesh_Text productName;

	public Gfx2DMesh_Text productTime;

    public TextColors normalColors;
    public TextColors unavailableColors;

    public Sprite lockSprite;
    public Sprite unavailableSprite;

    public Gfx2DListCtrlLite productList;

    public Color normalColor = Color.white;
    public Color nonAffordableColor = Color.red;
    public Color lockedColor = Color.grey;

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        // The cast yields null for any other data type; only the icon and label block below is
        // guarded by the null check.
        AvailableProductListItemData dataConv = (itemData as AvailableProductListItemData);

        if (dataConv != null)
        {
            productIcon.SetSprite(dataConv.productData.product.uiSprite);
            // The label puts the count directly before the name, e.g. quantity 3 and name "Bread"
            // give "3xBread".
            productName.SetText(dataConv.prodComp.GetQuantity(dataConv.productData) + "x" + dataConv.productData.product.displayName);
            // productionTime is cast to a whole Int32 before it is formatted as a duration.
            productTime.SetText(Util.DurationToString((Int32)dataConv.productData.productionTime));

        }

        unlockIcon.gameObject.SetActive(false);

        Cost cost = dataConv.productData.cost;

        // Cleared before refilling so a reused row does not keep the previous product's cost
        // entries.
        productList.Clear();

        // When the product has no cost, the list stays empty, and the background, drag and lock
        // state keep whatever an earlier SetItem left.
        if (cost != null)
        {
            // Starts true and can only become false; every main cost is still added to the list
            // after one fails, so all costs are shown.
            bool bCanAfford = true;

            foreach (ProductAmount r in cost.mainCosts)
            {
                // The required amount goes into reqAmount, while the constructor's second argument
                // is 0.
                ProductAmountListItemData amount = new ProductAmountListItemData(r, 0);
                amount.reqAmount = r.amount;
                productList.AddItem(amount, false);

                if (!StorageManager.Instance.CanAfford(r))
                {
                    bCanAfford = false;
                }
            }

            // The requirement check takes priority over affordability: a locked product gets
            // lockedColor, cannot be dragged and shows lockSprite whatever its cost.
            if (!BuildingManager.Instance.CheckRequirements(dataConv.productData.product))
            {
                itemBkg.SetColor(lockedColor);
                isDraggable = false;
                lockIcon.gameObject.SetActive(true);
                lockIcon.SetSprite(lockSprite);
                match3Icon.gameObject.SetActive(false);


            }
            else
            {
                // Affordable: normal color, draggable, lock hidden. Not affordable: red color, not
                // draggable, lock shown with unavailableSprite. match3Icon is left as it was in
                // this branch.
                itemBkg.SetColor(bCanAfford ? normalColor : nonAffordableColor);
                isDraggable = bCanAfford;
                lockIcon.gameObject.SetActive(!bCanAfford);
                lockIcon.SetSprite(unavailableSprite);

            }


        }
    }

    public override void Select(bool bSelect)
    {
    }
}
