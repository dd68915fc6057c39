/*
 * Shows one product requirement of a quest and lets the player jump to where that product is made.
 * RefreshContent sets the icon and the count text, and can colour the text by whether the amount
 * is reached. OnProductSelectFocus first scans the buildings that have advanced production for one
 * whose product list contains this product. If none is found, it checks the supply manager's
 * supplied products. On the first match it closes the open HUD, taps that building and releases
 * input.
 */
using UnityEngine;

public class ProductListItem : Gfx2DListItem
{	
    public Gfx2DMesh_Sprite productIcon;

    public Gfx2DMesh_Text productCount;

    public Gfx2DMesh_Sprite checkIcon;
    
    /// <summary>
    /// When true, only the current amount is shown, for example "3" instead of "3/5".
    /// </summary>
    public bool simpleItem;

    /// <summary>
    /// When false, the text colours are left as they already are.
    /// </summary>
    public bool useTextColor;

    public TextColors availableProductsColor;


    public TextColors requiredProductColor;
        

    /// <summary>
    /// This re-casts the data on every access, and it is null when the data is not a
    /// QuestProductItemData.
    /// </summary>
    QuestProductItemData productData { get { return data as QuestProductItemData; } }

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        RefreshContent();
    }

    public override void RefreshContent()
    {        
        productIcon.SetSprite(productData.productAsset.uiSprite); 
        if (useTextColor)
        {
            TextColors color; 
            // Reaching the total, for example 5 of 5, uses the available colours, while 4 of 5
            // uses the required colours.
            if (productData.currentAmount >= productData.totalAmount)
            {
                color = availableProductsColor;
            }
            else
            {
                color = requiredProductColor;
            }
            productCount.edgeColor = color.edgeColor;
            productCount.gradientColor1 = color.color1;
            productCount.gradientColor2 = color.color2;            
        }
        if (simpleItem)
        {            
            productCount.SetText( productData.currentAmount.ToString());
        }
        else
        {
            productCount.SetText (productData.currentAmount.ToString() + "/" + productData.totalAmount);
        }
        
        // The check icon is optional, and items without one skip it.
        if (checkIcon != null)
        {
            checkIcon.gameObject.SetActive(productData.currentAmount >= productData.totalAmount);
        }
    }    
            
    public void OnProductSelectFocus()
    {
        // Nothing happens when there is no BuildingManager instance.
        if (BuildingManager.Instance)
        {
            QuestManager.SideQuestData currentQuest = QuestManager.Instance.GetCurrentSideQuest();

            //check building
            for (int i = 0; i < BuildingManager.Instance.buildingList.Count; i++)
            {
                // Buildings without the advanced production component cannot make products and are
                // skipped.
                BuildingComponent_ProdAdvanced pcpa = BuildingManager.Instance.buildingList[i].GetComponent<BuildingComponent_ProdAdvanced>();

                if (pcpa == null)
                {
                    continue;
                }

                BuildingComponentAsset_ProdAdvanced productionAsset = (BuildingComponentAsset_ProdAdvanced)pcpa.asset;

                foreach (ProductWithDuration productWithDur in productionAsset.productList)
                {
                    // Products are matched by asset reference. The first building in list order
                    // that matches wins.
                    if (productWithDur.productAsset == productData.productAsset)
                    {
                        CloseWindows();

                        //Call the building select function                                               
                        BuildingManager.Instance.TapOnBuilding(BuildingManager.Instance.buildingList[i]);

                        // Input is released after the tap and before returning, so the rest of the
                        // scan is skipped.
                        Gfx2DInputManager.ReleaseInput();
                        return;
                    }
                }                
            }

            //check supplies            
            if (SupplyManager.Instance)
            {
                foreach (ProductWithDuration productWithDur in SupplyManager.Instance.supplyManagerAsset.suppliedProducts)
                {                    
                    if (productWithDur.productAsset == productData.productAsset)
                    {
                        CloseWindows();

                        //Call the building select function
                        BuildingManager.Instance.TapOnBuilding(SupplyManager.Instance.suppliesBuildingInstance);

                        Gfx2DInputManager.ReleaseInput();
                        return;
                    }
                }
            }
        }
    }

    void CloseWindows()
    {
        if (BuildingManager.Instance.currentHud != null)
        {
            BuildingManager.Instance.currentHud.Close();
        }
        // currentHud is cleared even when it was already null, so later code sees that no HUD is
        // open.
        BuildingManager.Instance.currentHud = null;                
    }
}
