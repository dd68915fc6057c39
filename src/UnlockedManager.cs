/*
 * Tracks buildings and products newly unlocked for the player so the interface can flag them until
 * seen, and keeps them in the SQLite table UnlockedObjects. OnLoadMap reads the saved rows back
 * into the lists, and OnLevelUp adds and stores buildings whose level requirement matches the new
 * level. Seeing a building removes it from its list at once, but its row is deleted later in one
 * batch by Update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using System.Linq;


public class UnlockedManager : MonoBehaviour
{
    public List<BuildingAsset> unlockedBuildings = new List<BuildingAsset>();
    public List<ProductAsset> unlockedProducts = new List<ProductAsset>();

    enum UnlockedObjectType
    {
        Invalid = -1,
        Product = 0,
        Building = 1
    }

    /// <summary>
    /// Null when GameplayManager does not exist.
    /// </summary>
    public static UnlockedManager Instance
    {
        get { return GameplayManager.Instance == null ? null : GameplayManager.Instance.unlockedManager; }
    }

    /// <summary>
    /// Compares only the first player-level restriction; buildings with no Build component or no
    /// restrictions never count.
    /// </summary>
    bool IsJustUnlocked(BuildingAsset building, int level)
    {
        if (building == null)
        {
            return false;
        }

        var unlockBuildingCompoment = building.GetSubAsset<BuildingComponentAsset_Build>();
        if (unlockBuildingCompoment != null && (unlockBuildingCompoment.playerLevelRestrictions != null) && (unlockBuildingCompoment.playerLevelRestrictions.Count > 0))
        {
            return unlockBuildingCompoment.playerLevelRestrictions[0].playerLevel == level;
        }
        return false;
    }

    List<BuildingAsset> GetBuildingsUnlockedAtLevel(int level)
    {
        List<BuildingAsset> buildings = new List<BuildingAsset>();
        // Only categories shown in the menu are searched.
        LevelManager.Instance.builderAsset.categoryList.ForEach(bc =>
        {
            if (bc.showInMenu)
            {
                bc.buildingList.ForEach(b =>
                {
                    if (IsJustUnlocked(b, level))
                    {
                        buildings.Add(b);
                    }
                });
            }
        });
        return buildings;
    }

    /// <summary>
    /// Single quotes are doubled so the id stays inside the SQL string literal: a'b becomes 'a''b'.
    /// </summary>
    public string RemoveObjectIO(string obj)
    {
        string query = "DELETE FROM UnlockedObjects WHERE Id = '{0}';";
        string objectQuery = string.Format(query, obj == null ? null : obj.Replace("'", "''"));
        return objectQuery;
    }

    string AddObjectIO(string obj, UnlockedObjectType objectType)
    {
        string query = "INSERT INTO  UnlockedObjects (  Type, Id)  VALUES ( '{0}', '{1}' );";
        // The type is stored as its integer value, 0 for products and 1 for buildings.
        string objectQuery = string.Format(query, (int)objectType, obj == null ? null : obj.Replace("'", "''"));
        return objectQuery;
    }

    /// <summary>
    /// Ids with no matching asset are skipped. A building id is searched in every category, so it
    /// is added once per category that holds it.
    /// </summary>
    void AddObjectFromDatabase(UnlockedObjectType type, string id)
    {
        if (type == UnlockedObjectType.Product)
        {
            ProductAsset product = LevelManager.Instance.builderAsset.productList.Find(p => p.id == id);
            if (product)
            {
                unlockedProducts.Add(product);
            }
        }
        else if (type == UnlockedObjectType.Building)
        {
            foreach (BuildingCategory cat in LevelManager.Instance.builderAsset.categoryList)
            {
                BuildingAsset building = cat.buildingList.Find(b => b.id == id);
                if (building != null)
                {
                    unlockedBuildings.Add(building);
                }
            }
        }
    }

    public void OnLevelUp()
    {
        var lockedLevelBuildings = GetBuildingsUnlockedAtLevel(GameplayManager.Instance.player.CurrentLevel);
        unlockedBuildings.AddRange(lockedLevelBuildings);
        AddObjectsIO(lockedLevelBuildings, new List<ProductAsset>());
        MainGameObject.Instance.hudObject.SetNewBuildingsStar();
    }

    public void OnLoadMap()
    {
        Load();
    }

    void Load()
    {
        string query = "SELECT Id, Type FROM UnlockedObjects;";
        string objectQuery = string.Format(query);
        SqliteDatabase sqlDB = new SqliteDatabase(Statistics.databaseFileName);
        try
        {
            DataTable dataTable = sqlDB.ExecuteQuery(objectQuery);

            foreach (DataRow row in dataTable.Rows)
            {
                object id = row["Id"];
                object type = row["Type"];
                // The Type value must come back as a boxed int for the cast to work.
                if (type != null && id != null)
                    AddObjectFromDatabase((UnlockedObjectType)(int)type, id as string);
            }
        }
        catch (SqliteException error)
        {
            Debug.LogError("[DB Exception]: " + error);
        }
    }

    /// <summary>
    /// Wraps all inserts in one BEGIN/END transaction script.
    /// </summary>
    void AddObjectsIO(List<BuildingAsset> newBuildings, List<ProductAsset> newProducts)
    {
        string query = "BEGIN;";
        foreach (BuildingAsset building in newBuildings)
        {
            query += AddObjectIO(building.id, UnlockedObjectType.Building);
        }
        foreach (ProductAsset product in newProducts)
        {
            query += AddObjectIO(product.id, UnlockedObjectType.Product);
        }
        query += "END;";

        SqliteDatabase sqlDB = new SqliteDatabase(Statistics.databaseFileName);
        try
        {
            sqlDB.ExecuteScript(query);
        }
        catch (SqliteException error)
        {
            Debug.LogError("[DB Exception]: " + error + " query=" + query);
        }
    }

    /// <summary>
    /// somethingSeen and currentTimeStamp start the delayed delete; each BuildingSeen call pushes
    /// currentTimeStamp forward.
    /// </summary>
    bool somethingSeen = false;
    private double currentTimeStamp = 0;
    private List<string> seenAssets = new List<string>();

    public float waitForSyncIntervar = 1f;

    /// <summary>
    /// Deletes the rows of every queued id in one transaction, then clears the queue even if the
    /// script failed.
    /// </summary>
    void RemoveAllSeenIO()
    {
        string query = "BEGIN;";
        foreach (string idAsset in seenAssets)
        {
            query += RemoveObjectIO(idAsset);
        }
        query += "END;";


        SqliteDatabase sqlDB = new SqliteDatabase(Statistics.databaseFileName);
        try
        {
            sqlDB.ExecuteScript(query);
        }
        catch (SqliteException error)
        {
            Debug.LogError("[DB Exception]: " + error + " query=" + query);
        }
        seenAssets = new List<string>();
    }

    public void BuildingSeen(BuildingAsset building)
    {
        if (unlockedBuildings.Contains(building))
        {
            unlockedBuildings.Remove(building);
            seenAssets.Add(building.id);
            somethingSeen = true;
            currentTimeStamp = TimeManager.UtcTime;
        }
    }
    
    /// <summary>
    /// Products are only removed from memory; no row is queued for deletion.
    /// </summary>
    public void ProductSeen(ProductAsset product)
    {
        if (unlockedProducts.Contains(product))
        {
            unlockedProducts.Remove(product);
        }
    }

    public void Update()
    {
        if (!somethingSeen)
        {
            return;
        }
        // Deletes run once waitForSyncIntervar (1 by default) has passed since the last building
        // was seen.
        if (TimeManager.UtcTime - currentTimeStamp > waitForSyncIntervar)
        {
            somethingSeen = false;
            RemoveAllSeenIO();
        }
    }
}
