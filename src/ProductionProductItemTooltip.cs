/*
 * Product tooltip for the production HUD that switches between a locked and an available layout.
 * Open records the product and picks the layer type from the locked flag before the base Open
 * runs. DoRefreshContent then fills the chosen layout. The locked layout shows the name and unlock
 * cook level. The available layout shows the name, duration, cooking costs and stored amount, then
 * widens the background through its aspect-ratio filter to fit the longer text row.
 */
using UnityEngine;
using UnityEngine.UI;
using DorlaBex.UI;

public class ProductionProductItemTooltip : ProductItemTooltip
{
  [Header("Available State")]
  public Gfx2DMesh_Text itemTitle;
  public Gfx2DMesh_Text itemDuration;
  public Gfx2DListCtrlLite costList;
  public GfxMeshTextWithFormat itemStorage;

  [Header("Locked State")]
  public Gfx2DMesh_Text itemTitleLocked;
  public GfxMeshTextWithFormat itemLockedMessage;

  public Gfx2DRect firstLine = null;
  public Gfx2DRect secondLine = null;
  public Gfx2DAspectRatioFilter aspectComponent = null;
  public float minAspectRatio = 1f;

  public float paddingSize = 1f;

  ProductWithDuration prod;

  private ProductionHud _hud = null;
  public ProductionHud Hud
  {
    get
    {
      if (_hud == null)
      {
        // The HUD is looked up from the nearest parent and cached, and it is searched again only
        // while null.
        _hud = gameObject.FindFirstParentWithComponent<ProductionHud>();
      }
      return _hud;
    }
  }

	public void Open(ProductWithDuration _prod, Vector3 _pos, bool isLocked)
  {
    prod = _prod;
    // currentType must be set before the base Open, because that call applies the layer from it.
    currentType = isLocked ? TooltipType.Locked : TooltipType.Available;
    Open(_pos);
  }

  protected override void DoRefreshContent ()
  {
    if (prod != null)
    {
      if (currentType == TooltipType.Locked)
      {
        itemTitleLocked.SetText(prod.productAsset.displayName);
        itemLockedMessage.SetText(prod.productAsset.GetUnlockCookLevel(Hud.BuildingData.buildingInstance.buildingAsset.baseBuildingAsset));
      }
      else
      {
        itemTitle.SetText(prod.productAsset.displayName);
        itemDuration.SetText(Util.DurationToString(prod.duration));

        costList.Clear();
        Cost cost = Hud.BuildingData.GetAsset().GetCookingCost(prod.productAsset);
        foreach(ProductAmount productAmound in cost.mainCosts) {
          ProductAmountListItemData data = new ProductAmountListItemData(productAmound.product, -1, productAmound.amount);
          costList.AddItem(data,false);
        }
        costList.Rect2D.RefreshLayout();

        itemStorage.SetText(StorageManager.Instance.GetStoredAmount(prod.productAsset));
        
        firstLine.RefreshLayout();
        secondLine.RefreshLayout(false);
        // Width is the wider row plus padding, divided by the rect height and clamped to
        // minAspectRatio. For example, rows 4 and 6, padding 1 and height 2 give 3.5.
        float maxWidth = Mathf.Max(firstLine.size.x, secondLine.size.x);
        maxWidth += paddingSize;
        float aspectRatio = maxWidth  / aspectComponent.Rect2D.size.y;
        aspectRatio = Mathf.Max(minAspectRatio, aspectRatio);
        aspectComponent.aspectRatio = aspectRatio;
      }
      Rect2D.RefreshLayout();
    }
    base.DoRefreshContent ();
  }
}
