/*
 * Shows a building's cook level and XP progress in the production HUD, choosing one of three
 * layouts: upgrade needed, maximum level reached, or current level with progress. Refresh reads
 * the cook state from the parent ProductionHud's building data and computes a progress value
 * clamped to 0..1. It then hands that value to SetValue, which toggles and positions the labels
 * and icons. A building without a cook deactivates this object instead. The component also runs in
 * edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProductionCookLevelHelper : Gfx2DComponent
{
    #region Public Properties

    public Gfx2DMesh_Text currentLevelText;

    public Gfx2DMesh_Text maxLevelText;

    public UIProgressBar cookXPBar;

    public Gfx2DMesh_Text maxLevelReachedText;
    public Gfx2DMesh_Sprite maxLevelReachedIcon;
    public Gfx2DMesh_Sprite currentLevelIcon;

    #endregion Public Properties

    #region Private Properties

    private ProductionHud _hud;
    /// <summary>
    /// Found by searching up the parent hierarchy, then cached. The search repeats on every read
    /// while nothing is found.
    /// </summary>
    public ProductionHud Hud
    {
        get
        {
            if (_hud == null)
            {
                _hud = gameObject.FindFirstParentWithComponent<ProductionHud>();
            }
            return _hud;
        }
    }

    #endregion Private Properties

    #region Public Methods

    public void Refresh()
    {
        // These defaults apply to the upgrade and maximum-level cases: a full bar and level 1.
        float progress = 1.0f;
        int lvl = 1;
        BuildingComponentAsset_ProdAdvanced asset = Hud.BuildingData.GetAsset();

        bool needsBuildingUpgrade = false;
        bool isMaxLevelReached = false;
        if (!Hud.BuildingData.hasCook)
        {
            this.gameObject.SetActive(false);
            return;
        }
        else
        {
            this.gameObject.SetActive(true);
            // The upgrade requirement is checked first and takes priority. When it holds, the
            // maximum-level state and XP are never read.
            needsBuildingUpgrade = Hud.BuildingData.IsUpgradeRequired(0);
            if (!needsBuildingUpgrade)
            {
                isMaxLevelReached = Hud.BuildingData.IsMaxLevelReached();
                if (!isMaxLevelReached)
                {
                    lvl = Hud.BuildingData.GetCurrentCookLevel();
                    int progressXp;
                    int xpLvl;
                    asset.GetProgressXp(Hud.BuildingData.cookXp, out progressXp, out xpLvl);
                    // For example, progressXp 30 and xpLvl 120 give 0.25.
                    progress = (float)progressXp / (float)xpLvl;
                }
            }
        }

        // Clamping keeps the bar value in 0..1 whichever branch produced it.
        progress = Mathf.Clamp(progress, 0.0f, 1.0f);
        SetValue(progress, lvl, needsBuildingUpgrade, isMaxLevelReached);
    }

    #endregion Public Methods

    #region Private Methods

    private void SetValue(float value, int currentLevel = 1, bool needsBuildingUpgrade = false, bool isMaxLevelReached = false)
    {
        cookXPBar.SetValue(value);

        if (needsBuildingUpgrade)
        {
            currentLevelText.gameObject.SetActive(false);
            currentLevelIcon.gameObject.SetActive(false);
            maxLevelText.gameObject.SetActive(true);
            maxLevelReachedText.gameObject.SetActive(true);
            // In the upgrade layout the text sits on the bar itself. The icon sits at the right
            // end of the progress holder, found by adding the holder's width to its position.
            maxLevelReachedText.Rect2D.position = cookXPBar.Rect2D.position;
            maxLevelReachedIcon.gameObject.SetActive(true);
            maxLevelReachedIcon.Rect2D.position = cookXPBar.progressHolder.position;
            maxLevelReachedIcon.Rect2D.position += new Vector2(cookXPBar.progressHolder.size.x, 0);

        }
        else if (isMaxLevelReached)
        {
            currentLevelText.gameObject.SetActive(false);
            currentLevelIcon.gameObject.SetActive(false);
            maxLevelReachedText.gameObject.SetActive(false);
            maxLevelText.gameObject.SetActive(true);
            // Only the max-level label is shown here, and its layout is refreshed so it is
            // measured while active.
            maxLevelText.Rect2D.RefreshLayout();
            maxLevelReachedIcon.gameObject.SetActive(false);

        }
        else
        {
            maxLevelText.gameObject.SetActive(false);
            maxLevelReachedIcon.gameObject.SetActive(false);
            maxLevelReachedText.gameObject.SetActive(false);

            currentLevelText.gameObject.SetActive(true);
            currentLevelText.SetText(currentLevel.ToString());
            currentLevelIcon.gameObject.SetActive(true);
            // The level icon follows the bar's padding item in world space. Its Rect2D is then
            // synced from the transform so the layout uses the new position.
            currentLevelIcon.transform.position = cookXPBar.progressPaddingItem.transform.position;
            currentLevelIcon.Rect2D.UpdateFromTransform();
        }

        // The layout is refreshed once, after all the activation changes above.
        Rect2D.RefreshLayout(false);
    }

    #endregion Private Methods
}
