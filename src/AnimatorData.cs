using UnityEngine;

/// <summary>
/// One animation state of an actor: the animator trigger that starts it, how long it lasts and how
/// fast the actor walks meanwhile (0 for a state played standing).
/// </summary>
[System.Serializable]
public class AnimatorData
{
    public string stateTrigger;
    public float movingSpeed;
    /// <summary>
    /// Random duration in seconds, between x and y.
    /// </summary>
    public Vector2 minMaxTime;
    /// <summary>
    /// When both are positive, the state lasts a random whole number of plays of the animation
    /// instead.
    /// </summary>
    public Vector2 iterations;
    public AnimationClip animation;
}
