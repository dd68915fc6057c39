/*
 * One cook slot of the production HUD, identified by its sibling index. RefreshContent derives the
 * slot state from the building data. An expansion slot is Locked, an empty or cooking slot is
 * Available, and a slot past its end time is Complete. It then shows the matching layer, icons and
 * timer. Update polls the timer each frame and rebuilds content once cooking ends. OnTap
 * dispatches to buying, speeding up or collecting by state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DorlaBex.UI;

public class ProductionWorkItemData : Gfx2DListItemData
{
  public int slotIndex;
}

[ExecuteInEditMode]
public class ProductionWorkItem : Gfx2DComponent {

  [System.Serializable]
  public class LayerDefinitionHelper
  {
    public ProductionWorkItem.PopupType type;
    public GameObject layerObject;
  }

  public enum PopupType
  {
    Locked,
    Available,
    Complete,
  }

  public List< LayerDefinitionHelper > popupLayers = new List< LayerDefinitionHelper >();
  /// <summary>
  /// Last applied layer state, so Update can reapply layers when currentType changes elsewhere,
  /// including in the editor.
  /// </summary>
  private PopupType realCurrentType = PopupType.Locked;
  [Header("UI Control")]
  public PopupType currentType = PopupType.Locked;

  private int     cookSlotIndex = 0;
  public int SlotIndex {get {return cookSlotIndex;}}

  public List< Gfx2DMesh_Sprite >    productIcons = null;
  
  [Header("Available Layer")]
  private bool                      slotFull = false;
  public GameObject               slotFullLayerObject = null;
  public Gfx2DMesh_Text           orderTimeText = null;
  private int                     lastOrderTime = 0;
  public UICost               orderSpeedUpCost = null;
  private ProductAmount            lastSpeedupCost;

  private ProductionHud _hud = null;
  private ProductionHud Hud {
    get {
      if ( _hud == null ) {
        _hud = gameObject.FindFirstParentWithComponent< ProductionHud >();
      }
      return _hud;
    }
  }

  void OnEnable()
  {
    // Slot index is the position among siblings, so child order must match the building's cook
    // slots.
    cookSlotIndex = transform.GetSiblingIndex();
  }

  public void SetProductIcons(Sprite sprite)
  {
    foreach (var productIcon in productIcons)
    {
      // A null sprite hides every icon instead of assigning it.
      if (sprite != null)
      {
        productIcon.gameObject.SetActive(true);
        productIcon.SetSprite(sprite);
      }
      else
      {
        productIcon.gameObject.SetActive (false);
      }
    }
  }

  internal bool GetAvailability()
  {
    return this.slotFull;
  }

  public bool IsReadyForCooking()
  {
    return currentType == PopupType.Available && slotFull == false;
  }

  bool RefreshTimers(bool bForce = false)
  {
    BuildingComponent_ProdAdvanced.ProdData prodData = Hud.BuildingData.GetProdData(cookSlotIndex);
    // Returns false only once the end time has passed, and an empty slot counts as still running.
    if (prodData == null || prodData.product == null)
    {
      return true;
    }
    ProductWithDuration productWithDuration = Hud.BuildingData.GetAsset().GetProductData(prodData.product);
    double endTime = prodData.startTime + productWithDuration.duration;
    if (endTime <= TimeManager.UtcTime)
    {
      // The tutorial completion delegate runs once and is then cleared.
      if (TutorialManager.Instance != null && TutorialManager.Instance.orangeJuiceCompletedTutorialDelegate != null)
      {
        TutorialManager.Instance.orangeJuiceCompletedTutorialDelegate();
        TutorialManager.Instance.orangeJuiceCompletedTutorialDelegate = null;
      }
      return false;
    }
    // Remaining seconds are rounded, and the text and speed-up cost are rebuilt only when this
    // value changes or when forced.
    int prodTime = Mathf.RoundToInt((float)(endTime - TimeManager.UtcTime));
    if (bForce || prodTime != lastOrderTime)
    {
      lastOrderTime = prodTime;
      orderTimeText.SetText(Util.DurationToString(lastOrderTime));
      ProductAmount speedUpCost = Hud.BuildingData.ComputeSpeedUpCost(lastOrderTime);
      if (bForce || speedUpCost.amount != lastSpeedupCost.amount)
      {
        lastSpeedupCost = speedUpCost;
        // During an active tutorial the cost amount is zeroed before Init, which also receives the
        // "FREE" string.
        if(TutorialManager.HasActiveTutorial()){
          lastSpeedupCost.amount = 0;
        }
        orderSpeedUpCost.Init(lastSpeedupCost, "FREE");
        Rect2D.RefreshLayout();
      }
    }
    return true;
  }

  public void RefreshContent ()
  {
    if (Hud.BuildingData == null)
    {
      return;
    }
    ProductWithDuration productWithDuration = null;
    if (Hud.BuildingData.IsExpansionSlot(cookSlotIndex))
    {
      currentType = PopupType.Locked;
    }
    else
    {
      BuildingComponent_ProdAdvanced.ProdData prodData = Hud.BuildingData.GetProdData(cookSlotIndex);
      if (prodData != null && prodData.product != null)
      {
        productWithDuration = Hud.BuildingData.GetAsset().GetProductData(prodData.product);
        double endTime = prodData.startTime + productWithDuration.duration;
        if (endTime < TimeManager.UtcTime)
        {
          currentType = PopupType.Complete;
        }
        else
        {
          currentType = PopupType.Available;
          slotFull = true;
        }
      }
      else
      {
        currentType = PopupType.Available;
        slotFull = false;
      }
    }
    ForceSetLayer();
    // productWithDuration is set only in the branch where a product occupies the slot, which is
    // exactly when this condition holds.
    if (currentType == PopupType.Complete || (currentType == PopupType.Available && slotFull == true))
    {
      SetProductIcons(productWithDuration.productAsset.uiSprite);
    }
    // The full-slot layer is hidden first and shown again only while cooking, together with a
    // forced timer refresh.
    slotFullLayerObject.SetActive(false);
    if (currentType == PopupType.Available && slotFull == true)
    {
      slotFullLayerObject.SetActive(true);
      RefreshTimers (true);
    }
  }

  public void OnBuySlot ()
  {
    if (Hud.BuildingData == null)
    {
      return;
    }

    // With a cook, the purchase callback notifies the cooks list, and otherwise it refreshes the
    // whole HUD.
    if (Hud.BuildingData.hasCook)
    {
      Hud.BuildingData.BuySlot(Hud.cooksList.OnWorkSlotPurchased);
    }
    else
    {
      Hud.BuildingData.BuySlot(Hud.ForceRefresh);
    }
  }

  public void OnSpeedUp()
  {
    if (Hud.BuildingData == null)
    {
      return;
    }
    Hud.BuildingData.SpeedUpProduct (cookSlotIndex, RefreshContent);
  }

  public void OnCollect()
  {
    if (Hud.BuildingData == null)
    {
      return;
    }
    // One unit of the slot's product is read before collecting, and it is shown from this item's
    // position only if collection succeeds.
    ProductAmount reward = new ProductAmount(Hud.BuildingData.cookList[cookSlotIndex].product, 1);
    TopBar topBar = MainGameObject.Instance.topBar;
    Vector2 pos = Rect2D.position;
    if (Hud.BuildingData.CollectProduct(cookSlotIndex))
    {
      topBar.DisplayReward(reward, pos);
      RefreshContent();
      Hud.productsList.Refresh();
    }
  }

  public void OnTap()
  {
    switch (currentType)
    {
    case PopupType.Locked:
      OnBuySlot ();
      break;
    
    case PopupType.Available:
      if (slotFull)
      {
        OnSpeedUp();
      }
      break;

    case PopupType.Complete:
      OnCollect();
      break;
    }
  }

  void ForceSetLayer()
  {
    realCurrentType = currentType;
    SetLayerActive (currentType);
  }

  void SetLayerActive(PopupType type)
  {
    foreach (LayerDefinitionHelper layer in popupLayers)
    {
      bool bActive = type == layer.type;
      layer.layerObject.SetActive(bActive);
    }
  }

  void Update()
  {
    if (realCurrentType != currentType)
    {
      realCurrentType = currentType;
      SetLayerActive (currentType);
    }

    // While cooking, the timer is polled each frame, and when it reports the end time passed the
    // content is rebuilt to pick up the new state.
    if (currentType == PopupType.Available && slotFull && RefreshTimers() == false)
    {
      RefreshContent();
    }
  }
}
