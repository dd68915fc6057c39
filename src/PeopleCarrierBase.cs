/*
 * Base for carriers: Start calls the overridable Populate. In edit mode too, Update turns the
 * collectPassengersPoints flag into a single CollectPassengersPoints call, then runs OnUpdate.
 */
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class PeopleCarrierBase : MonoBehaviour
{
    public UnityEvent startRideEvent;

    public bool collectPassengersPoints = false;

    public Transform carrierRoot;

    public virtual void Populate()
    {
    }

    void Start()
    {
        Populate();
    }

    public void StartRide()
    {
        startRideEvent.Invoke();
    }

    public virtual void CollectPassengersPoints()
    {
    }

    public virtual void OnUpdate()
    {
    }

    void Update()
    {
        if (collectPassengersPoints)
        {
            collectPassengersPoints = false;
            CollectPassengersPoints();
        }

        OnUpdate();
    }
}
