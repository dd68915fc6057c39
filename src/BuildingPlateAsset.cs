/*
 * Sprite set created as an asset from the Builder menu. BuildingPlate exposes it through
 * buildingPlateAsset, and a plate without its own asset takes the one on LevelManager's builder
 * asset instead.
 */
using UnityEngine;

/// <summary>
/// Backgrounds and icons the building plates show for each building activity.
/// </summary>
[CreateAssetMenu(fileName = "BuildingPlateAsset", menuName = "Builder/Buildings/BuildingPlateAsset", order = 5)]
public class BuildingPlateAsset : ScriptableObject
{
    public Sprite advProdBkgSprite;
    public Sprite simpleProdBkgSprite;
    public Sprite simpleProdTimerFadedBkgSprite;
    public Sprite serviceBuildingHasMaterialsSprite;
    public Sprite serviceBuildingMissingMaterialsSprite;
    public Sprite buildingQueueBkgSprite;
    public Sprite upgradeBkgSprite;
    public Sprite disabledBkgSprite;
    public Sprite disabledSprite;
    public Sprite takeawayOrderReadySprite;
}
