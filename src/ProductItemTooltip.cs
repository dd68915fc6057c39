/*
 * Base product tooltip that shows one of several layer objects chosen by type. Open stores a world
 * position, enables the layer matching currentType and opens the TooltipWidget on the same
 * GameObject. RefreshContent lets a subclass fill content through DoRefreshContent, then moves the
 * tooltip to the stored position once the frame ends, keeping its current z. Close defers to the
 * widget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ProductItemTooltip : Gfx2DComponent {

  public List< LayerDefinitionHelper > tooltipLayer;
  private TooltipType realCurrentType;
  [Header("UI Control")]
  public TooltipType currentType;

  public enum TooltipType
  {
    None = -1,
    Available,
    Locked,
  }

  [System.Serializable]
  public class LayerDefinitionHelper
  {
    public TooltipType type;
    public GameObject layerObject;
  }

  private TooltipWidget tooltip;
  private TooltipWidget Tooltip {
    get {
      if ( tooltip == null ) {
        tooltip = GetComponent< TooltipWidget >();
      }
      return tooltip;
    }
    set {
      tooltip = value;
    }
  }

  void Start ()
  {
    SetLayerActive(TooltipType.None);
    Tooltip = GetComponent<TooltipWidget>();
  }

  void ForceSetLayer()
  {
    SetLayerActive (currentType);
  }

  void SetLayerActive(TooltipType type)
  {
    realCurrentType = type;
    foreach (LayerDefinitionHelper layer in tooltipLayer)
    {
      // Only layers whose type equals the argument are enabled, so passing None, as Start does,
      // hides every layer not defined with None.
      bool bActive = type == layer.type;
      layer.layerObject.SetActive(bActive);
    }
    Rect2D.RefreshLayout();
  }

  Vector3 worldPosition;

	public void RefreshContent()
  {
    StartCoroutine (CoRefreshContent());
  }

  IEnumerator CoRefreshContent()
  {
    DoRefreshContent();
    // Positioning waits until the end of the frame, after the content set by DoRefreshContent.
    yield return new WaitForEndOfFrame();
    SetPosition();
  }

  void SetPosition()
  {
    worldPosition.z = Rect2D._transform.position.z;
    Rect2D._transform.position = worldPosition;
  }

  virtual protected void DoRefreshContent()
  {
  }

  public void Close()
  {
    Tooltip.Close();
  }

  protected void Open(Vector3 pos)
  {
    worldPosition = pos;
    ForceSetLayer();
    
    Tooltip.Open();
  }

  public void OnExitCloseTransition()
  {
    // After the close transition the local y is set to -1 and the 2D rect is resynced from the
    // transform.
    transform.localPosition = new Vector3(transform.localPosition.x, -1f, transform.localPosition.z);
    Rect2D.UpdateFromTransform();
  }
}
