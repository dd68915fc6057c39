/*
 * Defines the data assets for buildings. BuildingCategory groups base buildings, and each
 * BuildingAsset roots an upgrade tree formed through its upgrade sub-asset's upgradeList. Category
 * methods start recursive walks of that tree that flag base buildings, record upgrade ids, fill
 * the shared id dictionary, pass persistent and category ids down, and link every upgrade back to
 * its base building. Those walks also order each building's components and give each component its
 * back-reference and index. BuildingMenuAsset maps component asset type names to menu button
 * lists, falling back to base types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "BuildingMenuAsset", menuName = "Builder/Buildings/BuildingMenuAsset", order = 4)]
public class BuildingMenuAsset : ScriptableObject
{
    [Serializable]
    public class BuildingMenuItemList
    {
        /// <summary>
        /// Matched against Type.Name, so this is a short class name without a namespace.
        /// </summary>
        public string componentName;
        public List<MenuButtonData> buttonList;
        public bool showInInfoMenu = true;

        /// <summary>
        /// Writes the given type onto every button in this list, so buttons shared by several
        /// component types end up holding the most recent one.
        /// </summary>
        public void SetComponentType(Type componentType)
        {
            foreach (MenuButtonData data in buttonList)
            {
                data.componentType = componentType;
            }
        }
    }

    public List<BuildingMenuItemList> componentMenus;

    public List<MenuButtonData> GetMenuForComponent(Type componentAssetType)
    {
        // Looks for an exact class-name match first. If there is none, it climbs base types and
        // stops before reaching BuildingComponentAsset itself. For Foo : Bar :
        // BuildingComponentAsset, it tries Foo, then Bar, and then stops. Names are compared, not
        // Type objects.
        BuildingMenuItemList itemList = componentMenus.Find(x => x.componentName == componentAssetType.Name);

        //...else we recursively search in for assets of base types, until we reach the BuildingComponentAsset
        while (itemList == null && componentAssetType.BaseType.Name != typeof(BuildingComponentAsset).Name)
        {
            componentAssetType = componentAssetType.BaseType;
            itemList = componentMenus.Find(x => x.componentName == componentAssetType.Name);
        }


        if (itemList != null)
        {
            // Stamps the type at which the match was found onto the buttons, which may be a base
            // type rather than the type passed in.
            itemList.SetComponentType(componentAssetType);
        }

        // Returns the asset's own list, so callers see shared data. When nothing matched, it
        // returns a fresh empty list.
        return (itemList == null) ? new List<MenuButtonData>() : itemList.buttonList;
    }

    public bool ShouldShowCompInInfo(Type componentAssetType)
    {
        // Uses an exact name match only, unlike GetMenuForComponent's base-type walk, and returns
        // false when no entry exists.
        BuildingMenuItemList itemList = componentMenus.Find(x => x.componentName == componentAssetType.Name);

        return itemList != null && itemList.showInInfoMenu;

    }

}

[Serializable]
[CreateAssetMenu(fileName = "BuildingAsset", menuName = "Builder/Buildings/BuildingAsset", order = 2)]
public class BuildingAsset : MultiAssetRoot
{
    [ReadOnly] public int databaseId;
    public string id, displayName;
    public BuildingModel model;
    [NonSerialized] public BuildingModel modelInst;
    public Sprite uiSprite;
    public UsageEnum terrainUsage;
    public bool freePosition;
    public BuildingLayer buildingLayer;
    public bool buildMultiple;
    public BuildingHud hud;
    /// <summary>
    /// Set to the base building's id for the whole upgrade chain by SetPersistentId.
    /// </summary>
    [NonSerialized] public string persistentId;
    [NonSerialized] public string categoryId;
    [NonSerialized] public int buildCount;
    /// <summary>
    /// Pre-order ids of this building and all its upgrades; null until CreateUpgradesList runs.
    /// </summary>
    private string[] m_upgradeIdList;
    [NonSerialized] public int crtUpgrade;
    /// <summary>
    /// Set to true by BuildingCategory.CreateBuildingList for buildings listed directly in a
    /// category.
    /// </summary>
    [NonSerialized] public bool baseBuilding;
    /// <summary>
    /// Root of this building's upgrade tree. InitUpgradeRef fills it only when it is null, so a
    /// value set in the asset is kept.
    /// </summary>
    public BuildingAsset baseBuildingAsset;

    /// <summary>
    /// Level given to the root building; GetLevel adds upgrade depth to it.
    /// </summary>
    public int baseBuildingLevel = 1;
    public int peepsPerRide;
    public TutorialItemIdEnum tutorialId;
    public bool serializeObject = true;
    public bool requiresRoad, removeTerrain;
    public Sprite terrainSprite;
    public Sprite terrainMaskSprite;
    public Vector4 ingnoredTerrainSpriteCells;
    public BuildingSubCategoryIdEnum buildingSubCategory;

    [Header("Analytics Data")]
    public DDNAProductCategoryIdEnum ddnaProductCategory;
    public DDNAProductTypeIdEnum ddnaProductType;
    public bool focusOnAccept = true;
    public bool focusOnTap = true;
    public OutlineProperties outlineProps;
    public bool useHighlight;

    public BuildingComponentAsset_Build BuildComponent
    {
        get
        {
            // Sub-assets are looked up once on first access. After that the cached values are
            // returned even if components change, unless CacheSubassets is called again.
            if (!m_bCached)
            {
                CacheSubassets();
                m_bCached = true;
            }
            return m_buildComponentCache;
        }
    }

    public BuildingComponentAsset_Sfx SfxComponent
    {
        get
        {
            if (!m_bCached)
            {
                CacheSubassets();
                m_bCached = true;
            }
            return m_sfxComponentCache;
        }
    }

    private bool m_bCached = false;
    private BuildingComponentAsset_Build m_buildComponentCache;
    private BuildingComponentAsset_Sfx m_sfxComponentCache;

    public void CacheSubassets()
    {
        m_buildComponentCache = GetSubAsset<BuildingComponentAsset_Build>();
        m_sfxComponentCache = GetSubAsset<BuildingComponentAsset_Sfx>();
    }

    public void InitComponents()
    {
        if (MainGameObject.Instance != null)
        {
            List<String> comparisonList = MainGameObject.Instance.mainDlcAsset.builderAsset.buildingComponentsOrder.ComponentsOrder;
            // Sorts by each component's full type name position in the configured order. Names
            // missing from that list get index -1 and move to the front. OrderBy is stable, so
            // components with equal keys keep their relative order. Without
            // MainGameObject.Instance the stored order is used as is.
            componentList = componentList.OrderBy(x => comparisonList.IndexOf(x.GetType().ToString())).ToList();
        }

        for (int i = 0; i < componentList.Count; i++)
        {
            BuildingComponentAsset asset = componentList[i] as BuildingComponentAsset;
            if (asset != null)
            {
                asset.buildingAsset = this;
                // The index is the position in the sorted list, so entries that are not
                // BuildingComponentAsset still take up a position.
                asset.componentOrderIndex = i;
            }
        }
    }

    public bool IsUpgrade()
    {
        // Compares ids rather than references, and needs baseBuildingAsset to be set.
        return baseBuildingAsset.id != id;
    }

    public void InitUpgradeRef(BuildingAsset baseBuilding)
    {
        if (baseBuildingAsset == null)
        {
            baseBuildingAsset = baseBuilding;
        }

        // Recurses through every upgrade branch, giving each upgrade its component setup and the
        // same root building.
        BuildingComponentAsset_Upgrade upgrade = GetSubAsset<BuildingComponentAsset_Upgrade>();
        if (upgrade == null || upgrade.upgradeList == null || upgrade.upgradeList.Count == 0)
        {
            return;
        }

        foreach (BuildingAsset building in upgrade.upgradeList)
        {
            building.InitComponents();
            building.InitUpgradeRef(baseBuilding);
        }
    }

    public void SetPersistentId(string _id)
    {
        persistentId = _id;

        BuildingComponentAsset_Upgrade upgrade = GetSubAsset<BuildingComponentAsset_Upgrade>();
        if (upgrade != null)
        {
            // Copies both the persistent id and this building's categoryId down the tree, so the
            // caller must set categoryId first.
            foreach (BuildingAsset building in upgrade.upgradeList)
            {
                building.categoryId = categoryId;
                building.SetPersistentId(_id);
            }
        }
    }

    public void OnConstructing()
    {
        buildCount++;
    }

    /// <summary>
    /// Returns the depth of testId in this upgrade tree, searching depth-first in upgradeList
    /// order. It returns 0 for this building and -1 if the id is absent. For A → B → C,
    /// A.GetLevel("C") is 2.
    /// </summary>
    private int GetLevel(string testId)
    {
        if (id == testId)
        {
            return 0;
        }

        BuildingComponentAsset_Upgrade upgrade = GetSubAsset<BuildingComponentAsset_Upgrade>();
        if (upgrade == null)
        {
            return -1;
        }

        foreach (BuildingAsset building in upgrade.upgradeList)
        {
            int iLevel = building.GetLevel(testId);
            if (iLevel >= 0)
            {
                return iLevel + 1;
            }
        }

        return -1;
    }

    public int GetLevel()
    {
        BuildingComponentAsset_Upgrade upgrade = GetSubAsset<BuildingComponentAsset_Upgrade>();
        // A root with no upgrade component reports -1. Otherwise the level is depth plus the
        // root's baseBuildingLevel, so with level 1 at A the chain A → B → C gives 1, 2 and 3. An
        // id not found under the root gives -1 plus baseBuildingLevel.
        if (baseBuildingAsset.id == id && upgrade == null)
        {
            return -1;
        }

        return baseBuildingAsset.GetLevel(id) + baseBuildingAsset.baseBuildingLevel;
    }

    /// <summary>
    /// Height of the tallest upgrade chain below this building. For A → B → C, C gives 0, B gives 1
    /// and A gives 2.
    /// </summary>
    public int GetUpgradeLevels()
    {
        BuildingComponentAsset_Upgrade upgrade = GetSubAsset<BuildingComponentAsset_Upgrade>();
        if (upgrade == null || upgrade.upgradeList == null || upgrade.upgradeList.Count == 0)
        {
            return 0;
        }

        int iLevel = 0;
        foreach (BuildingAsset building in upgrade.upgradeList)
        {
            iLevel = Mathf.Max(iLevel, building.GetUpgradeLevels());
        }

        return iLevel + 1;
    }

    /// <summary>
    /// Produces ids in pre-order with this building first, so A → B → C yields ["A","B","C"].
    /// </summary>
    public void CreateUpgradesList()
    {
        List<string> upgradeIdList = new List<string>();

        AddToUpgradeList(upgradeIdList);

        m_upgradeIdList = upgradeIdList.ToArray();
    }

    public void AddToUpgradeList(List<string> upgradeIdList)
    {
        upgradeIdList.Add(id);

        BuildingComponentAsset_Upgrade upgrade = GetSubAsset<BuildingComponentAsset_Upgrade>();
        if (upgrade == null || upgrade.upgradeList == null || upgrade.upgradeList.Count == 0)
        {
            return;
        }

        foreach (BuildingAsset building in upgrade.upgradeList)
        {
            // A null upgrade entry is logged under this building's name and skipped, so the rest
            // of the list is still collected.
            if (building == null)
            {
                Debug.LogError("invalid upgrade: " + name);
                continue;
            }

            building.AddToUpgradeList(upgradeIdList);
        }
    }

    /// <summary>
    /// Follows only the first entry of each upgradeList, so other branches never decide the result.
    /// </summary>
    public BuildingAsset GetLastUpgrade()
    {
        BuildingComponentAsset_Upgrade upgrade = GetSubAsset<BuildingComponentAsset_Upgrade>();
        if (upgrade != null && upgrade.upgradeList != null && upgrade.upgradeList.Count > 0)
        {
            return upgrade.upgradeList[0].GetLastUpgrade();
        }

        return this;
    }

    public void AddToBuildingDic(Dictionary<string, BuildingAsset> buildingDic)
    {
        // If this same object is already stored, it logs a warning and stops without recursing. If
        // a different asset holds the id, that entry is kept and this one is not added, but its
        // upgrades are still visited.
        if (buildingDic.ContainsKey(id))
        {
            if (buildingDic[id] == this)
            {
                Debug.LogWarning("Duplicate addition of building: " + name);
                return;
            }
        }
        else
        {
            buildingDic.Add(id, this);
        }

        BuildingComponentAsset_Upgrade upgrade = GetSubAsset<BuildingComponentAsset_Upgrade>();
        if (upgrade == null || upgrade.upgradeList == null || upgrade.upgradeList.Count == 0)
        {
            return;
        }

        foreach (BuildingAsset building in upgrade.upgradeList)
        {
            if (building != null)
            {
                building.AddToBuildingDic(buildingDic);
            }
        }
    }

    public string[] GetUpgradeIdList()
    {
        return m_upgradeIdList;
    }
}

[Serializable]
[CreateAssetMenu(fileName = "BuildingCategory", menuName = "Builder/Buildings/BuildingCategory", order = 1)]
public class BuildingCategory : ScriptableObject
{
    [ReadOnly] public int databaseId;
    public Sprite uiSprite;
    public string displayName;
    public string id;
    public bool showInMenu;
    public TutorialItemIdEnum tutorialId;
    public List<BuildingAsset> buildingList;
    [NonSerialized] public int buildCount;
    [NonSerialized] public int crtBuilding;
    private string[] m_buildingIdList;
    public enum BuildingCategoryType
    {
        Rides = 1,
        Dummies = 2,
        Plants = 3,
        PreExisting = 4,
        Roads = 5,
        ServiceBuildings = 6,
        Shops = 7,
        Utilities = 8
    }

    public BuildingCategoryType categoryType = BuildingCategoryType.Dummies;

    public void InitComponents()
    {
        // Each listed building is its own upgrade root, so its whole tree links back to it.
        foreach (BuildingAsset signle in buildingList)
        {
            signle.InitComponents();
            signle.InitUpgradeRef(signle);
        }
    }

    public void SetPersistentIds()
    {
        foreach (BuildingAsset building in buildingList)
        {
            // categoryId has to be assigned before SetPersistentId, which copies it to every
            // upgrade, and the building's own id becomes the persistent id for the chain.
            building.categoryId = id;
            building.SetPersistentId(building.id);
        }
    }

    /// <summary>
    /// Tallest upgrade chain across the category's buildings; 0 when the list is empty or no
    /// building has upgrades.
    /// </summary>
    public int GetLevels()
    {
        int iLevel = 0;
        foreach (BuildingAsset building in buildingList)
        {
            iLevel = Mathf.Max(iLevel, building.GetUpgradeLevels());
        }

        return iLevel;
    }

    public void CreateBuildingList()
    {
        List<string> buildingIdList = new List<string>();
        foreach (BuildingAsset building in buildingList)
        {
            // Null entries are logged and left out of the id array, but they stay in buildingList.
            if (building == null)
            {
                Debug.LogError("invalid building in category " + name);
                continue;
            }

            building.baseBuilding = true;
            buildingIdList.Add(building.id);
            building.CreateUpgradesList();
        }

        m_buildingIdList = buildingIdList.ToArray();
    }

    public string[] GetBuildingIdList()
    {
        return m_buildingIdList;
    }

    public void AddBuildingsToDictionary(Dictionary<string, BuildingAsset> buildingDic)
    {
        foreach (BuildingAsset building in buildingList)
        {
            // A building whose id is already registered is skipped together with its whole upgrade
            // tree.
            if (building != null && !buildingDic.ContainsKey(building.id))
            {
                building.AddToBuildingDic(buildingDic);
            }
        }
    }
   }

[Serializable]
public class MenuButtonData
{
    public Sprite sprite, background;
    public MenuItemIdEnum itemId;
    public TutorialItemIdEnum tutorialId;
    public TutorialAsset tutorialAsset;
    public Color spriteColor = Color.white;
    /// <summary>
    /// Default -1 for buttons that have no order set.
    /// </summary>
    public int orderIndex = -1;
    /// <summary>
    /// Filled at runtime by BuildingComponentAsset.OnEnable and
    /// BuildingMenuItemList.SetComponentType.
    /// </summary>
    public Type componentType;
    public DelegateObject delegateObject;
    public AudioEventIdEnum sfxId;
    public bool overrideComponentOrderIndex;
}

/// <summary>
/// Base for building component sub-assets. Each subclass names the runtime component type it pairs
/// with, and BuildingAsset.InitComponents fills buildingAsset and componentOrderIndex.
/// </summary>
public abstract class BuildingComponentAsset : SubAsset
{
    public List<MenuButtonData> menuButtonList;
    public bool includeDefaultMenuButtons;
    public BuildingAsset buildingAsset;
    public abstract Type GetAssociatedComponent();
    /// <summary>
    /// Stays -1 until BuildingAsset.InitComponents assigns the component's sorted position.
    /// </summary>
    public int componentOrderIndex = -1;
    public abstract string GetAssetName();

    /// <summary>
    /// Writes the concrete subclass type onto this asset's own menu buttons each time Unity enables
    /// the asset.
    /// </summary>
    private void OnEnable()
    {
        if (menuButtonList != null)
        {
            for (int i = 0; i < menuButtonList.Count; ++i)
            {
                menuButtonList[i].componentType = this.GetType();
            }
        }
    }
}

public class BuildingComponentAsset_Animal : BuildingComponentAsset
{
    [Header("Component Specific")]
    public List<GameObject> SpecialAnimals;

    public override String GetAssetName()
    {
        return "Animal";
    }

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Animal);
    }
}

public class BuildingComponentAsset_BridgeRoad : BuildingComponentAsset
{

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_BridgeRoad);
    }

    public override string GetAssetName()
    {
        return "BridgeRoad";
    }
}
