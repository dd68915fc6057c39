using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plate floating above a building or an actor: an icon on a background, a progress bar, a collect
/// timer, the building's place in the drone queue and the finished products waiting to be
/// collected. Plates are pooled by BuildingManager; a tap on the plate or on one of its child
/// plates goes to its building or actor.
/// </summary>
public class BuildingPlate : Plate
{
    public enum PlateStates
    {
        NONE,
        COLLECT
    }

    [HideInInspector]
    public BuildingInstance buildingInstance;
    [HideInInspector]
    public Actor actor;
    public TutorialItem tutorialItem;

    public GameObject iconGroup;
    public Sprite3D background;
    public Sprite3D icon;
    public GameObject collectGroup;
    public GameObject progressGroup;
    public Transform progressFill;
    public Text3D progressText;
    public GameObject collectTimerGroup;
    public Text3D collectTimerText;
    public Text3D queueText;
    public List<Sprite3D> productIcons;

    [SerializeField]
    private BuildingPlateAsset m_buildingPlateAsset;

    private bool m_bIconVisible = false;
    private List<ProductAsset> m_products = new List<ProductAsset>();

    /// <summary>
    /// The plate's own asset, or the builder asset's one when none is set.
    /// </summary>
    public BuildingPlateAsset buildingPlateAsset
    {
        get
        {
            if (m_buildingPlateAsset == null && LevelManager.Instance != null)
            {
                m_buildingPlateAsset = LevelManager.Instance.builderAsset.buildingPlateAsset;
            }
            return m_buildingPlateAsset;
        }
    }

    public override void OnTap()
    {
        if (buildingInstance != null)
        {
            buildingInstance.OnTap();
        }
        else if (actor != null)
        {
            actor.OnTap();
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears everything the plate shows and hides it.
    /// </summary>
    public void Hide()
    {
        ShowIcon(false);
        SetIcon(null, null);
        ShowProgressBar(false);
        ShowCollectTimer(false);
        SetQueueText(string.Empty);
        m_products.Clear();
        RefreshProducts();
        SetPlateState(PlateStates.NONE);
        gameObject.SetActive(false);
    }

    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    public void SetPlateState(PlateStates plateState)
    {
        if (collectGroup != null)
        {
            collectGroup.SetActive(plateState == PlateStates.COLLECT);
        }
    }

    public void SetIcon(Sprite backgroundSprite, Sprite iconSprite = null)
    {
        if (background != null)
        {
            background.sprite = backgroundSprite;
        }
        if (icon != null)
        {
            icon.sprite = iconSprite;
            icon.gameObject.SetActive(iconSprite != null);
        }
    }

    public void ShowIcon(bool bShow)
    {
        m_bIconVisible = bShow;
        if (iconGroup != null)
        {
            iconGroup.SetActive(bShow);
        }
    }

    public bool IsIconVisible()
    {
        return m_bIconVisible;
    }

    public void ShowProgressBar(bool bShow)
    {
        if (progressGroup != null)
        {
            progressGroup.SetActive(bShow);
        }
    }

    public void SetProgress(float progress)
    {
        if (progressFill != null)
        {
            Vector3 scale = progressFill.localScale;
            scale.x = Mathf.Clamp01(progress);
            progressFill.localScale = scale;
        }
    }

    public void SetProgressText(string text)
    {
        if (progressText != null)
        {
            progressText.SetText(text);
        }
    }

    public void ShowCollectTimer(bool bShow)
    {
        if (collectTimerGroup != null)
        {
            collectTimerGroup.SetActive(bShow);
        }
    }

    public void SetCollectTimerText(string text)
    {
        if (collectTimerText != null)
        {
            collectTimerText.SetText(text);
        }
    }

    public void SetQueueText(string text)
    {
        if (queueText != null)
        {
            queueText.SetText(text);
            queueText.gameObject.SetActive(!string.IsNullOrEmpty(text));
        }
    }

    /// <summary>
    /// Shows a finished product; a product already shown is not added twice.
    /// </summary>
    public void AddProduct(ProductAsset product)
    {
        if (product != null && !m_products.Contains(product))
        {
            m_products.Add(product);
            RefreshProducts();
        }
    }

    public void RemoveProduct(ProductAsset product)
    {
        if (m_products.Remove(product))
        {
            RefreshProducts();
        }
    }

    private void RefreshProducts()
    {
        if (productIcons == null)
        {
            return;
        }
        for (int i = 0; i < productIcons.Count; i++)
        {
            if (productIcons[i] == null)
            {
                continue;
            }
            bool bUsed = i < m_products.Count;
            productIcons[i].gameObject.SetActive(bUsed);
            if (bUsed)
            {
                productIcons[i].sprite = m_products[i].uiSprite;
            }
        }
    }
}
