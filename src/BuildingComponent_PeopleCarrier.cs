/*
 * Component whose specific action starts a ride on the model's PeopleCarrierBase. Both parameters
 * are ignored, and nothing happens if the model has no carrier.
 */
using UnityEngine;

public class BuildingComponent_PeopleCarrier : BuildingComponent
{
    // Functions
    public override string GetComponentName()
    {
        return "peopleCarrier";
    }

    public override void SpecificFunction(int iParam, System.Type componentType)
    {
        PeopleCarrierBase peopleCarrier = buildingInstance.model.GetComponent<PeopleCarrierBase>();
        if(peopleCarrier != null)
        {
            peopleCarrier.StartRide();
        }
    }
}
