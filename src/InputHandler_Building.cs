/*
 * Forwards a tap on this plate to the building instance when both the model and the instance are
 * set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputHandler_Building : Plate {
    public BuildingModel buildingModel;

    public override void OnTap()
    {
        if (buildingModel != null && buildingModel.buildingInstance != null)
        {
            buildingModel.buildingInstance.OnTap();
        }
    }
}
