/*
 * Holds the builder's top-level configuration: building categories, products, the XP level table
 * and links to the other builder assets. Init must run before the category and building lookups,
 * because it fills categDic, buildingDic and m_categList from categoryList. Each call to Init also
 * re-sorts every shown category by minimum player level and picks shopCategory from the result.
 * The XP helpers treat each xpLevels entry as the extra XP needed for that level, summed from
 * entry 0.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[CreateAssetMenu(fileName = "BuilderAsset", menuName = "Builder/Buildings/BuilderAsset", order = 0)]
[Serializable]
public class BuilderAsset : ScriptableObject
{
    /// <summary>
    /// Source for Init; if this is null, Init returns before any dictionary is built and the
    /// lookups find nothing.
    /// </summary>
    public List<BuildingCategory> categoryList;
    public List<ProductAsset> productList;
    public ProductAsset populationCurrencyProduct;
    public BuildingMenuAsset buildingMenuAsset;
    public BuildingComponentsOrder buildingComponentsOrder;
    public BuildingPlateAsset buildingPlateAsset;
    /// <summary>
    /// Each entry holds the XP added on top of all earlier entries, so level thresholds are running
    /// sums of these values.
    /// </summary>
    public List<UserLevelData> xpLevels;
    public TownMapConfigAsset townMapConfigAsset;

    [Serializable]
    public class UserLevelData
    {
        public int xp;
        /// <summary>
        /// Initialised here so a new entry starts with an empty reward list rather than null.
        /// </summary>
        public List<ProductAmount> rewards = new List<ProductAmount>();
    }

    /// <summary>
    /// Category ids in categoryList order; filled by Init and null until then.
    /// </summary>
    private String[] m_categList;

    public Dictionary<string, BuildingCategory> categDic;
    /// <summary>
    /// Holds base buildings and their whole upgrade trees, keyed by building id; filled by Init.
    /// </summary>
    public Dictionary<string, BuildingAsset> buildingDic = null;

    //store shop category (to decide on how to display FreeRides buildings)
    [NonSerialized]
    public BuildingCategory shopCategory = null;

    /// <summary>
    /// Adds entries until the running sum passes xp, then returns the index before that entry. With
    /// xp values [0,100,200], xp 50 gives 0, xp 100 and 150 give 1, and 400 gives the last index,
    /// 2. It returns -1 if the first entry alone is above xp or if the list is empty.
    /// </summary>
    public int GetLevelForXP(int xp)
    {
        int xpSum = 0;
        for (int i = 0; i < xpLevels.Count; i++)
        {
            xpSum += xpLevels[i].xp;
            if (xpSum > xp)
            {
                return i - 1;
            }
        }

        return xpLevels.Count - 1;
    }

    /// <summary>
    /// Sums entries 0 through iLevel, so with [0,100,200] level 1 needs 100 XP, which matches
    /// GetLevelForXP(100) returning 1. Levels past the end are clamped to the last entry, and a
    /// negative level gives 0.
    /// </summary>
    public int GetXPForLevel(int iLevel)
    {
        int xpSum = 0;
        iLevel = Mathf.Min(iLevel, xpLevels.Count - 1);
        for (int i = 0; i <= iLevel; i++)
        {
            xpSum += xpLevels[i].xp;
        }

        return xpSum;
    }

    public void Init()
    {
        if (categoryList == null)
        {
            return;
        }

        // The dictionaries are built only once; later calls skip this block and only recompute
        // shopCategory. Adding a repeated category id makes Dictionary.Add throw.
        if (categDic == null || buildingDic == null || m_categList == null)
        {
            categDic = new Dictionary<string, BuildingCategory>();
            buildingDic = new Dictionary<string, BuildingAsset>();
            List<string> categList = new List<string>();

            foreach (BuildingCategory categ in categoryList)
            {
                categList.Add(categ.id);
                categDic.Add(categ.id, categ);
                // Order matters here. CreateBuildingList marks base buildings and builds their
                // upgrade id lists. SetPersistentIds sets categoryId before passing it down to
                // upgrades. InitComponents then links each upgrade to its base building.
                categ.CreateBuildingList();
                categ.AddBuildingsToDictionary(buildingDic);
                categ.SetPersistentIds();
                categ.InitComponents();
            }

            m_categList = categList.ToArray();
        }
        //mark correct 'shop category'
        shopCategory = null;

        foreach (var category in categoryList)
        {
            //for 'showInMenu = true' categories - sort buildings in category
            if (category.showInMenu && category.buildingList.Count > 0)
            {
                // This sorts the asset's own list in place. It happens after CreateBuildingList
                // took its id snapshot, so GetBuildingIdList keeps the original order. List.Sort
                // is not stable, so buildings with equal minimum level may change places.
                category.buildingList.Sort(SortFunc);
                //take first building in (sorted) category list
                BuildingAsset firstBuilding = category.buildingList[0];
                //check if it has 'advanced' production component
                //'find and store' first category that matches above conditions - to be used as 'shop category'
                if (shopCategory == null && firstBuilding.GetSubAsset<BuildingComponentAsset_ProdAdvanced>() != null)
                {
                    shopCategory = category;
                }
            }

        }

    }

    //sort building by (minimum) player level in which the building is shown
    private int SortFunc(BuildingAsset x, BuildingAsset y)
    {
        //get building ASSETS
        var bldAssetX = x.GetSubAsset<BuildingComponentAsset_Build>();
        // Only the first player level restriction is read. A building with no build component or
        // no restrictions keeps -1 and sorts ahead of every restricted building.
        var bldAssetY = y.GetSubAsset<BuildingComponentAsset_Build>();
        int minLevelX = -1;
        int minLevelY = -1;
        //get 'minimum levels' (default = -1)
        if (bldAssetX != null && bldAssetX.playerLevelRestrictions.Count > 0)
        {
            minLevelX = bldAssetX.playerLevelRestrictions[0].playerLevel;
        }

        if (bldAssetY != null && bldAssetY.playerLevelRestrictions.Count > 0)
        {
            minLevelY = bldAssetY.playerLevelRestrictions[0].playerLevel;
        }

        //compare
        return minLevelX.CompareTo(minLevelY);


    }

    /// <summary>
    /// Returns the array field itself, not a copy; it is null before Init has built it.
    /// </summary>
    public string[] GetCategoryIds()
    {
        return m_categList;
    }

    /// <summary>
    /// Returns null when Init has not built the dictionary yet or when the id is unknown.
    /// </summary>
    public BuildingCategory GetCategory(string categId)
    {
        if (categDic != null && categDic.ContainsKey(categId))
        {
            return categDic[categId];
        }

        return null;
    }

    public BuildingAsset GetBuilding(string buildingId)
    {
        if (buildingDic != null && buildingDic.ContainsKey(buildingId))
        {
            return buildingDic[buildingId];
        }

        return null;
    }

    /// <summary>
    /// Linear search that returns the first product with a matching id. Duplicate ids silently
    /// resolve to the earliest one, which ValidateProductIds helps detect.
    /// </summary>
    public ProductAsset GetProductById(String productId)
    {
        ProductAsset ret = productList.Find(x => x.id == productId);
        return ret;
    }

    //for helping debug duplicate ids
    public void ValidateProductIds()
    {
        // Groups products by id, then logs one error per id that is shared by more than one
        // product, listing each asset name.
        Dictionary<String, List<ProductAsset>> idMap = new Dictionary<string, List<ProductAsset>>();

        foreach (ProductAsset p in productList)
        {
            if (idMap.ContainsKey(p.id))
            {
                idMap[p.id].Add(p);
            }
            else
            {
                List<ProductAsset> list = new List<ProductAsset>();
                list.Add(p);
                idMap.Add(p.id, list);
            }
        }

        foreach (KeyValuePair<String, List<ProductAsset>> p in idMap)
        {
            if (p.Value.Count > 1)
            {
                //found products with duplicate id
                String log = "Products with id [" + p.Key + "]: " + p.Value.Count + "\n";
                foreach (ProductAsset prod in p.Value)
                {
                    log += " - " + prod.name + "\n";
                }

                Debug.LogError(log);
            }
        }
    }

    /// <summary>
    /// Scans every entry, including upgrades, in dictionary order. buildingDic must already have
    /// been built by Init.
    /// </summary>
    public BuildingAsset FindBuildingAssetByDatabaseId(int databaseId)
    {
        foreach (KeyValuePair<string, BuildingAsset> buildingEntry in buildingDic)
        {
            if (buildingEntry.Value.databaseId == databaseId)
            {
                return buildingEntry.Value;
            }
        }

        return null;
    }

    public ProductAsset FindProductByDatabaseId(int productDatabaseId)
    {
        // Linear search that returns the first match, or null.
        ProductAsset ret = productList.Find(prod => prod.databaseId == productDatabaseId);

        return ret;
    }

    public void UpdateCategory(BuildingAsset building, string categoryId)
    {
        Debug.LogError("!!! Not implemented !!!");
    }

    public ProductAsset GetPopulationProductAsset()
    {
        return populationCurrencyProduct;
    }
}
