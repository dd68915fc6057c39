using UnityEngine;

/// <summary>
/// A place in a guest queue at the park entrance or exit, held by at most one guest. Guests walk on
/// to nextWp when it is free; a waypoint with a barrier is where a guest pays before the barrier
/// opens.
/// </summary>
public class Waypoint : MonoBehaviour
{
    public Waypoint nextWp;
    public Animator barrier;

    public TestActor currentActor { get; set; }
}
