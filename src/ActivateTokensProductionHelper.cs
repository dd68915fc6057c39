/*
 * Switches on production for the simple production building found on this object's parent, and
 * does nothing when the parent has none.
 */
using Event = Spine.Event;
using UnityEngine;
using UnityEngine.UI;

public class ActivateTokensProductionHelper : MonoBehaviour
{
    public void ActivateTokensProduction()
    {
        var building = transform.parent.GetComponent<BuildingComponent_ProdSimple>();
        if (!building)
            return;
        building.canProduce = true;
    }

}
