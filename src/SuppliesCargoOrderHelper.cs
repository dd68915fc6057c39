/*
 * Shows the object groups of one order state at a time. Update compares currentState with the last
 * applied state and, when they differ, activates only the objects listed under currentState and
 * refreshes the layout.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using DorlaBex.UI;

[ExecuteInEditMode]
public class SuppliesCargoOrderHelper : Gfx2DComponent
{
  public enum OrderState
  {
    None = -1,
    OrderReadyToSend,
    OrderComplete,
    OrderOngoing,
  }

  [System.Serializable]
  public class Helper
  {
    public OrderState state;
    public List< GameObject > objects;
  }

  public List< Helper > definitions;

  /// <summary>
  /// Both start at None, so no objects are toggled until currentState changes.
  /// </summary>
  private OrderState realState = OrderState.None;
  public OrderState currentState = OrderState.None;

  [Header("Order ready to send")]
  public Gfx2DMesh_Text orderTimeText = null;
  public UICost orderCost = null;

  [Header("Order ongoing")]
  public UICost orderSpeedUpCost = null;

  void Update()
  {
    if (realState != currentState)
    {
      SetActiveState(currentState);
      Rect2D.RefreshLayout();
    }
  }

  void SetActiveState( OrderState state )
  {
    realState = state;
    foreach (Helper definition in definitions)
    {
      foreach (GameObject obj in definition.objects)
      {
        // An object listed under several states is set once per definition, so the last definition
        // listing it decides its final state.
        obj.SetActive(state == definition.state);
      }
    }
  }

  public void UpdateInfo()
  {
  }

  public void SetTimeRemaining(string v)
  {
    orderTimeText.SetText(v);
  }
}
