/*
 * Displays one product-with-amount row in a Gfx2D list and offers a sell action from it. SetItem
 * stores the data through the base class and calls RefreshContent. RefreshContent reads the data
 * as ItemWithAmountItemData and sets the icon, amount text, colors, check icon, name and
 * background tint. The sell methods read the same data as ProductAmountListItemData instead.
 * OnSell asks for confirmation through the message box, and OnConfirmSell updates storage and then
 * calls SetItem again so the row shows the new stored amount.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ItemWithAmountListItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite bkgImage;
    public Gfx2DMesh_Sprite productIcon;
    public Gfx2DMesh_Text amountText; 
    public Gfx2DMesh_Text nameText; 
    public Gfx2DMesh_Sprite checkIcon; 

    public List<Color> bkgColors;

    public TextColors normalColors;
    public TextColors insufficientColors;

    public Sprite normalSprite;
    public Sprite insufficientSprite; 

    public bool useColors;
    public bool useBgSprites; 
    public bool showRequirementsOnly;

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        RefreshContent();
    }

    public override void RefreshContent()
    {
        var d = data as ItemWithAmountItemData; 
        // Any exception during the refresh, including one caused by a data object of another type,
        // is caught below, where this object is passed to Util.DumpPath instead of the exception
        // propagating.
        try
        {
            if (!d.HasProduct())
            {
                productIcon.gameObject.SetActive(false);

                if (amountText != null)
                    amountText.gameObject.SetActive(false);

                if (checkIcon != null)
                    checkIcon.gameObject.SetActive(false); 

                if (nameText != null)
                {
                    nameText.SetText("(null)"); 
                }

            }
            else
            {
                productIcon.gameObject.SetActive(true);
                productIcon.SetSprite(d.GetProdutUiSprite());


                if (amountText != null)
                {
                    amountText.gameObject.SetActive(true);

                    // reqAmount chooses the display. A positive value shows stored against
                    // required: for example, 3 stored and 5 required gives "3/5" with the
                    // insufficient colors and sprite. Zero shows FREE. A negative value falls back
                    // to the data's amount field.
                    if (d.reqAmount > 0)
                    {
                        int storedAmount = d.GetProductAmount();

                        // With showRequirementsOnly set, the same example shows just "5", though
                        // the color and sprite checks below still compare the stored count.
                        if (showRequirementsOnly)
                        {
                            amountText.SetText(d.reqAmount.ToString());
                        }
                        else
                        {
                            amountText.SetText(storedAmount.ToString() + "/" + d.reqAmount);
                        }

                        if (useColors)
                        {
                            if (storedAmount >= d.reqAmount)
                            {
                                amountText.SetColors(normalColors);
                            }
                            else
                            {
                                amountText.SetColors(insufficientColors);
                            }
                        }

                        if (useBgSprites)
                        {
                            if (storedAmount >= d.reqAmount)
                            {
                                bkgImage.SetSprite(normalSprite); 
                            }
                            else
                            {
                                bkgImage.SetSprite(insufficientSprite);
                            }
                        }
                    }
                    else 
                    if (d.reqAmount == 0)
                    {
                        amountText.SetText("FREE"); 
                    }
                    else
                    {
                        amountText.SetText(d.amount.ToString());
                    }
                     
                }

                if (checkIcon != null)
                {
                    // Shown when the data's amount covers reqAmount; for example, amount 5 with
                    // reqAmount 5 shows it. This uses d.amount rather than the storage count read
                    // above.
                    checkIcon.gameObject.SetActive(d.reqAmount <= d.amount);
                }

                if (nameText != null)
                {
                    // Hiding deactivates the text object, and nothing in this method sets it
                    // active again later.
                    if (d.showItemName)
                        nameText.SetText(d.GetProductDisplayName());
                    else
                        nameText.gameObject.SetActive(false);
                }
            }

            if (bkgImage != null)
            {
                // A colorIdx at or beyond the list's count leaves the current tint unchanged.
                if (bkgColors.Count > d.colorIdx)
                {
                    bkgImage.SetColor(bkgColors[d.colorIdx]); 
                }
            }



        }
        catch 
        {
            Util.DumpPath(this.gameObject); 
        }
    }

    #region selling 

    public void OnConfirmSell()
    {
        
        var d = data as ProductAmountListItemData; 

        if(d != null)
        {
            // One unit of the product is consumed, then the products in the storage's sell list
            // for it are stored.
            List<ProductAmount> sellList = BuildingManager.Instance.storage.GetSellList(d.product);

            StorageManager.Instance.ConsumeProduct(d.product, 1);
            StorageManager.Instance.Store(sellList); 


            // The amount is re-read from storage and SetItem re-renders the row. If the window's
            // content is a StorageWindowContent, its capacity is refreshed, since the sale changed
            // the stored totals.
            d.amount = StorageManager.Instance.GetStoredAmount(d.product);
            SetItem(data); 

            StorageWindowContent sc = WindowManager.Instance.window.GetContent(true) as StorageWindowContent;

            if (sc != null)
                sc.RefreshCapacity(); 

        }

    }

    public void OnSell()
    {
        var d = data as ProductAmountListItemData; 

        if(d != null)
        {
            List<ProductAmount> sellList = BuildingManager.Instance.storage.GetSellList(d.product);
            // The sell list goes to the confirmation box with OnConfirmSell as the callback, which
            // fetches the list again itself.
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ConfirmSell, new MessageBox.MessageBoxData(sellList, false)
                , OnConfirmSell);
        }
    }

    #endregion 

    internal void SetActive(bool v)
    {
        this.gameObject.SetActive(v); 
    }

    internal void RefreshLayout()
    {
        Rect2D.RefreshLayout();
    }
}
