/*
 * Data type for drone action rows, which read all state through their index.
 */
using UnityEngine;

public class DroneActionItemData : Gfx2DListItemData
{
    public DroneActionItemData()
    {

    }
}
