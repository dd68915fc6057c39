/*
 * Passenger Actor whose Start only switches off any child Animator.
 */
using UnityEngine;

public class PassengerActor : Actor
{
    public override void Start()
    {
        Animator anim = GetComponentInChildren<Animator>();
        if (anim != null) { anim.enabled = false; }
    }
}
