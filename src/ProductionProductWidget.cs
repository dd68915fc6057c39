/*
 * Product list of a production HUD. Refresh rebuilds one entry per product of the building asset.
 * Dropping an item on a cook widget queues that product in the widget's first free slot. If that
 * fails, a storage conversion is offered, which calls back AddProduct. ShowToolTip opens the
 * product tooltip above the selected item and hides it again after a delay when tapped.
 */
using System.Collections;
using UnityEngine;
using DorlaBex.UI;

public class ProductionProductWidget : Gfx2DListCtrl_ReusableItems
{
  private ProductionHud _hud = null;
  public ProductionHud Hud {
    get {
      if ( _hud == null ) {
        _hud = gameObject.FindFirstParentWithComponent< ProductionHud >();
      }
      return _hud;
    }
  }

  [Header("Production Hud Specific")]
  public float delayForProdTooltip = 2f;

  public override void Refresh ()
  {
    Clear();
    BuildingComponentAsset_ProdAdvanced asset = Hud.BuildingData.GetAsset();
    foreach(ProductWithDuration prodWithDuration in asset.productList)
    {
      // Empty data objects are added, one per product, so the item count matches productList
      // before base Refresh.
      AddItem(new ProductionProductItemData(), false);
    }
    base.Refresh ();
  }

  public void OnDropItem()
  {
    if (null == currentDropTarget)
    {
      return;
    }
    ProductionCookWidget cookWidget = currentDropTarget.GetComponent< ProductionCookWidget >();
    // A negative index means no free slot, and the drop is ignored.
    int cookSlotIndex = cookWidget.GetAvailableFreeSlot();
    if ( cookSlotIndex >= 0 )
    {
      BuildingComponentAsset_ProdAdvanced asset = Hud.BuildingData.GetAsset();
      if ( !asset.productList[dragItem.data.itemIndex].productAsset.IsLocked() )
      {
        bool bSuccess = Hud.BuildingData.AddProduct(asset.productList[dragItem.data.itemIndex].productAsset, cookSlotIndex);
        // On failure the product's main costs go to TestConvertProducts with AddProduct as the
        // button callback.
        if ( !bSuccess )
        {
          ProductAsset productAsset = asset.productList[dragItem.data.itemIndex].productAsset;
          StorageManager.Instance.TestConvertProducts( productAsset.cost.mainCosts, new MessageBox.OnBtnDelegate( this.AddProduct ), NWPDDNA.TransactionEvent.SELL);
        }
        else
        {
          cookWidget.RefreshContent();
          TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.dropProduct);
        }
      }
    }
  }
  public void AddProduct()
  {
    // Relies on currentDropTarget and dragItem still holding the values from the drop that raised
    // the conversion prompt.
    ProductionCookWidget cookWidget = currentDropTarget.GetComponent< ProductionCookWidget >();
    BuildingComponentAsset_ProdAdvanced asset = Hud.BuildingData.GetAsset();
    int cookSlotIndex = cookWidget.GetAvailableFreeSlot();
    if( Hud.BuildingData.AlternateCostTest( asset.productList[dragItem.data.itemIndex].productAsset, cookSlotIndex ) )
      cookWidget.RefreshContent();
  }

  public void ShowToolTip(bool tapped = false)
  {
    StartCoroutine(ShowTooltip(tapped));
  }

  bool tooltipIsOpened = false;
  IEnumerator ShowTooltip(bool tapped = false)
  {
    // An open tooltip is closed first, with a 0.15 s pause before reopening.
    if (tooltipIsOpened)
    {
      HideToolTip();
      yield return new WaitForSeconds(0.15f);
    }
    Gfx2DListItem item = GetItem(SelectedIndex);
    ProductWithDuration prodData = Hud.BuildingData.GetProductData(SelectedIndex);
    if (item != null && prodData != null)
    {
      // Top middle of the item rect relative to its pivot. For example, pivot (0.5, 0) gives (0,
      // 1).
      Vector2 localPos = new Vector2(0.5f - item.Rect2D.pivot.x, 1f - item.Rect2D.pivot.y);
      Vector3 worldPos = item.Rect2D._transform.TransformPoint(localPos);

      // While the tutorial widget is active, only items with a non-default tutorial id open the
      // tooltip and report the long press.
      if(MainGameObject.Instance.tutorialWidget.gameObject.activeSelf)
      {
        var tutorialItem = item.gameObject.GetComponent<TutorialItem>();
        if (tutorialItem != null && tutorialItem.itemId.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
        {
          Hud.productItemTooltip.Open(prodData, worldPos, (item as ProductionProductItem).IsLocked);
          TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.prodLongPress);
        }
      }
      else
      {
        Hud.productItemTooltip.Open(prodData, worldPos, (item as ProductionProductItem).IsLocked);
      }
      tooltipIsOpened = true;
      // A tap hides the tooltip after delayForProdTooltip seconds, while a long press leaves it
      // open.
      if (tapped)
      {
        yield return new WaitForSeconds(delayForProdTooltip);
        HideToolTip();
      }
    }
  }
  public void HideToolTip()
  {
    if (Hud.productItemTooltip != null)
    {
      Hud.productItemTooltip.Close();
      tooltipIsOpened = false;
    }
  }
}
