/*
 * Shows or hides a fleet item background and, separately, its vehicle frame background.
 */
using UnityEngine;
public class SuppliesFleetItemBkgHelper : MonoBehaviour
{
    public GameObject vehicleRectBkg;

    public void SetActive(bool visible, bool vehicleRectVisible)
    {
        gameObject.SetActive(visible);
        vehicleRectBkg.SetActive(vehicleRectVisible);
    }
}
