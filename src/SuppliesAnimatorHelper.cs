/*
 * Registers itself as the list item's current helper while enabled. On disable, if still
 * registered, it invokes closeFastEvent and unregisters.
 */
using UnityEngine;
using UnityEngine.Events;

public class SuppliesAnimatorHelper : MonoBehaviour
{
  public Animator currentAnimator = null;
  public SuppliesListItem currentListItem = null;

  public UnityEvent openEvent = null;
  public UnityEvent closeEvent = null;
  public UnityEvent closeFastEvent = null;

  void OnEnable()
  {
    currentListItem.currentHelper = this;
  }

  void OnDisable()
  {
    if (currentListItem.currentHelper == this)
    {
      closeFastEvent.Invoke();
      currentListItem.currentHelper = null;
    }
  }
}
