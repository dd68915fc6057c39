using System;
using UnityEngine;

/// <summary>
/// Mini-game building: a tap offers the game in the minigame message box; once the player accepts,
/// its cost is taken and the game opens, as the properties' HUD when they have one, else as the
/// asset's window.
/// </summary>
public class BuildingComponent_MiniGame : BuildingComponent
{
    public BuildingComponentAsset_MiniGame MiniGameAsset
    {
        get { return asset as BuildingComponentAsset_MiniGame; }
    }

    /// <summary>
    /// Taps on a building under construction or disabled are left to the other components. Without
    /// a game to play, the asset's coming soon text is shown instead.
    /// </summary>
    public override bool ProcessTap()
    {
        if (buildingInstance.IsBuilding() || buildingInstance.IsDisabled)
        {
            return false;
        }

        if (!CanPlay())
        {
            WindowManager.Instance.messageBox.ShowMessageDefault(null, null, null, MiniGameAsset.comingSoonText, buildingInstance.buildingAsset.displayName);
            return true;
        }

        // The message box takes its title from the selected building and unselects it itself.
        BuildingManager.Instance.SelectBuilding(buildingInstance, true);
        MinigameMessageBox messageBox = MainGameObject.Instance.minigameMessageBoxObject.GetComponent<MinigameMessageBox>();
        messageBox.ShowMessage(MiniGameAsset.minigameAsset, OnPlay, null);
        return true;
    }

    protected virtual bool CanPlay()
    {
        return MiniGameAsset.minigameAsset != null;
    }

    /// <summary>
    /// Called once the message box has closed after a yes. The game is free while a tutorial runs,
    /// as the message box shows; otherwise nothing opens when the cost cannot be paid.
    /// </summary>
    private void OnPlay()
    {
        MinigameProperties properties = MiniGameAsset.minigameAsset;
        if (!TutorialManager.HasActiveTutorial() && !StorageManager.Instance.DeductCost(properties.minigameCost))
        {
            return;
        }

        OpenGame(properties);
    }

    /// <summary>
    /// The HUD is shown as BuildingManager shows a building's HUD; a window finds the building in
    /// WindowManager.currentBuilding.
    /// </summary>
    protected virtual void OpenGame(MinigameProperties properties)
    {
        WindowManager.currentBuilding = buildingInstance;
        if (properties.hudPrefab != null)
        {
            BuildingHud hud = BuildingManager.Instance.GetBuildingHud(properties.hudPrefab);
            BuildingManager.Instance.SetCurrentHud(hud);
            hud.gameObject.SetActive(true);
            hud.Open();
            MainGameObject.Instance.hudObject.Hide();
        }
        else
        {
            // The message box hid the main HUD; a window opens over it, as the others do.
            MainGameObject.Instance.hudObject.Restore();
            WindowManager.Instance.OpenWindow(MiniGameAsset.windowId.Value);
        }
    }
}
