/*
 * Relays an animation event to the gauge minigame content, which scores one tick.
 */
using UnityEngine;

public class MinigameCursorHighlight : MonoBehaviour
{
  public MinigamePacmanWindowContent windowContent;

  public void OnAnimationEvent()
  {
    this.windowContent.OnTick();
  }
}
