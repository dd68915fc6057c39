/*
 * Base for minigame managers, with a static instance cleared when the minigame closes.
 */
using UnityEngine;

public class MinigameManager : MonoBehaviour
{
  public static MinigameManager instance;
  protected BuildingHud hud;

  public virtual void CloseMinigame()
  {
    MinigameManager.instance = (MinigameManager) null;
    this.hud.Back();
  }
}
