using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Row of buttons shown for the selected building, one per MenuButtonData, with the arrows that
/// cycle through the production buildings. What a button does is set per menu item id in
/// menuItems: an event (such as BuildingManager.OnMenuAccept) and/or a component function,
/// BuildingManager.OnSpecificFunction with the item's parameter and the button's component type.
/// </summary>
public class BuildingMenu : Gfx2DComponent
{
    [Serializable]
    public class MenuItem
    {
        public MenuItemIdEnum itemId;
        public UnityEvent onClick;
        /// <summary>
        /// -1 when the item calls no component function.
        /// </summary>
        public int specificFunctionParam = -1;
    }

    private static BuildingMenu ms_instance = null;

    public BuildingMenuButton buttonPrefab;
    public Gfx2DRect buttonHolder;
    public GameObject previousBuildingArrow;
    public GameObject nextBuildingArrow;
    public List<MenuItem> menuItems;

    /// <summary>
    /// While set, the menu's buttons are the only way on: other HUD buttons ignore presses.
    /// </summary>
    [HideInInspector]
    public bool exclusiveMode = false;

    private List<BuildingMenuButton> m_buttons = new List<BuildingMenuButton>();
    private List<MenuButtonData> m_menu;
    private bool m_bOpen = false;

    public static BuildingMenu Instance
    {
        get { return ms_instance; }
    }

    public bool IsOpen
    {
        get { return m_bOpen; }
    }

    void Awake()
    {
        ms_instance = this;
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }

    /// <summary>
    /// Shows a button for each entry, set up by the components of the building being placed or
    /// else of the selected one. Without a list the last menu opens again.
    /// </summary>
    public void Open(List<MenuButtonData> menu = null, bool bExclusive = false)
    {
        if (menu != null)
        {
            m_menu = menu;
        }
        if (m_menu == null)
        {
            return;
        }

        exclusiveMode = bExclusive;
        m_bOpen = true;
        gameObject.SetActive(true);

        // A building being placed gets its menu before it is selected.
        BuildingManager buildingManager = BuildingManager.Instance;
        BuildingInstance building = buildingManager == null ? null :
            (buildingManager.m_tempBuilding != null ? buildingManager.m_tempBuilding : buildingManager.m_selectedBuilding);
        for (int i = 0; i < m_menu.Count; i++)
        {
            if (i >= m_buttons.Count)
            {
                BuildingMenuButton newButton = Instantiate(buttonPrefab);
                newButton.Rect2D.SetParent(buttonHolder);
                m_buttons.Add(newButton);
            }

            BuildingMenuButton button = m_buttons[i];
            button.gameObject.SetActive(true);
            button.Init(this, m_menu[i]);
            if (building != null)
            {
                building.SetupCustomMenuButton(m_menu[i].componentType, button);
            }
        }
        for (int i = m_menu.Count; i < m_buttons.Count; i++)
        {
            m_buttons[i].gameObject.SetActive(false);
        }

        buttonHolder.RefreshLayout();
        ShowCicleArrows();
    }

    public void Close()
    {
        m_bOpen = false;
        exclusiveMode = false;
        foreach (BuildingMenuButton button in m_buttons)
        {
            button.gameObject.SetActive(false);
        }
        ShowArrows(false);
    }

    /// <summary>
    /// Makes the shown buttons of the menu item pressable or not.
    /// </summary>
    public void EnableMenuButton(string itemId, bool bEnable)
    {
        foreach (BuildingMenuButton button in m_buttons)
        {
            if (button.gameObject.activeSelf && button.data != null && button.data.itemId != null && button.data.itemId.Value == itemId)
            {
                button.Enable(bEnable);
            }
        }
    }

    /// <summary>
    /// The arrows show while a production building is open in its HUD and there are others to
    /// cycle to.
    /// </summary>
    public void ShowCicleArrows()
    {
        BuildingManager buildingManager = BuildingManager.Instance;
        ShowArrows(buildingManager != null && buildingManager.currentHud != null &&
            buildingManager.productionBuildingInstances.Count > 1 &&
            buildingManager.productionBuildingInstances.Contains(buildingManager.m_selectedBuilding));
    }

    private void ShowArrows(bool bShow)
    {
        if (previousBuildingArrow != null)
        {
            previousBuildingArrow.SetActive(bShow);
        }
        if (nextBuildingArrow != null)
        {
            nextBuildingArrow.SetActive(bShow);
        }
    }

    /// <summary>
    /// Plays the button's sound and runs its menu item; an id with no item is reported.
    /// </summary>
    public void OnButtonPressed(BuildingMenuButton button)
    {
        MenuButtonData data = button.data;
        if (data.sfxId != null && AudioManager.Instance != null)
        {
            AudioManager.Instance.OnEvent(data.sfxId.Value);
        }

        MenuItem item = menuItems.Find(x => x.itemId != null && data.itemId != null && x.itemId.Value == data.itemId.Value);
        if (item == null)
        {
            Debug.LogWarning("BuildingMenu: no action for menu item " + (data.itemId != null ? data.itemId.Value : "null"));
            return;
        }

        item.onClick.Invoke();
        if (item.specificFunctionParam >= 0)
        {
            BuildingManager.Instance.OnSpecificFunction(item.specificFunctionParam, data.componentType);
        }
    }
}
