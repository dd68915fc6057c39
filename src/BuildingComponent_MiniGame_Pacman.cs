using System;
using UnityEngine;

/// <summary>
/// Gauge mini-game played on the building itself: its window follows the MinigameBuilding of the
/// building's model, so the game is offered only when the model has one with a current asset.
/// </summary>
public class BuildingComponent_MiniGame_Pacman : BuildingComponent_MiniGame
{
    protected override bool CanPlay()
    {
        if (!base.CanPlay() || buildingInstance.model == null)
        {
            return false;
        }
        MinigameBuilding minigameBuilding = buildingInstance.model.GetComponent<MinigameBuilding>();
        return minigameBuilding != null && minigameBuilding.minigameAsset != null;
    }

    /// <summary>
    /// Always the window, whatever HUD the properties name.
    /// </summary>
    protected override void OpenGame(MinigameProperties properties)
    {
        WindowManager.currentBuilding = buildingInstance;
        WindowManager.Instance.OpenWindow(MiniGameAsset.windowId.Value);
    }
}
