/*
 * A fade transition whose fade-in and fade-out hooks do nothing.
 */
using UnityEngine;

public class FadeTransitionGame : FadeTransition 
{
    public override void OnFadeIn()
    {
    }

    public override void OnFadeOut()
    {
        
    }
}
