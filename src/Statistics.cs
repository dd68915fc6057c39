using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's history in the profile database: each On* event writes one Event row (with the map
/// and the time) and its Event* detail rows, and is logged to the analytics; the Get* counters
/// that quests and build limits read are answered from those rows. A start time or end time of 0
/// or less leaves that side of the time window open; a null map counts every map.
/// </summary>
public static class Statistics
{
    /// <summary>
    /// Event.OpType, and the analytics event type. The numbers 28 to 55 are those that the callers
    /// of OnEventGeneric pass.
    /// </summary>
    public enum EventOpType
    {
        start = 0,
        playerStart = 1,
        building = 2,
        productCollect = 3,
        productStart = 4,
        productSpeedUp = 5,
        market = 6,
        questFinish = 7,
        hero = 8,
        minigamePlay = 9,
        minigameCollect = 10,
        buildingPanelOpen = 11,
        cookLevelUp = 12,
        cookSlotUnlock = 13,
        workshopOrderDone = 14,
        workshopRequirementGiven = 15,
        droneBuy = 16,
        droneUpgraded = 17,
        sideQuestStart = 18,
        sideQuestComplete = 19,
        sideQuestDiscard = 20,
        sideQuestSkip = 21,
        exploreStart = 22,
        productionQueueSlot = 28,
        productionFinishedSlot = 29,
        noticeBoardQuest = 31,
        missionsGenerated = 37,
        tutorialStart = 48,
        storyboard = 55,
        /// <summary>
        /// Analytics only: an event that NWPDDNA records.
        /// </summary>
        ddna = 56,
    }

    /// <summary>
    /// EventBuilding.OpType.
    /// </summary>
    public enum BuildingOpType
    {
        construct,
        finish,
        clear,
    }

    /// <summary>
    /// EventProduct.OpType.
    /// </summary>
    public enum ProductOpType
    {
        produce,
        start,
        speedUp,
        consume,
        spend,
        earn,
    }

    /// <summary>
    /// EventProduct.OpType of the side quest rows, on the ProductOpType scale.
    /// </summary>
    public enum EventProductType
    {
        speedup = (int)ProductOpType.spend,
        sideQuestDone = (int)ProductOpType.consume,
        sideQuestReward = (int)ProductOpType.earn,
    }

    /// <summary>
    /// EventCharacter.OpType; Param1 holds the level or the task id.
    /// </summary>
    public enum HeroOpType
    {
        unlock,
        levelUp,
        taskStart,
        taskComplete,
    }

    public enum HeroTaskOpType
    {
        taskStart = (int)HeroOpType.taskStart,
        taskComplete = (int)HeroOpType.taskComplete,
    }

    public enum AdjustEventType
    {
        EULAAccepted,
    }

    public const string databaseFileName = SerializationManager.databaseFileName;

    /// <summary>
    /// The time window and map of every counter: @p0 start, @p1 end, @p2 map.
    /// </summary>
    const string Window = " WHERE (@p0 <= 0 OR Event.OpDate >= @p0) AND (@p1 <= 0 OR Event.OpDate <= @p1) AND (@p2 IS NULL OR Event.MapId = @p2)";

    static string CurrentMapId
    {
        get { return LevelManager.Instance == null ? null : LevelManager.Instance.CurrentMapId; }
    }

    static string Id(BuildingAsset building)
    {
        return building == null ? null : building.id;
    }

    /// <summary>
    /// Writes the Event row and then the detail rows, which take its OpId; logs id and value.
    /// </summary>
    static void Record(EventOpType type, string detailQuery, string id, int value)
    {
        string query = EventInsertHelper.ConstructInsertQuery((int)type, CurrentMapId, TimeManager.UtcTime) + detailQuery;
        try
        {
            SerializationManager.Instance.OpenDatabase(false).ExecuteScript(query);
        }
        catch (SqliteException e)
        {
            Debug.LogError("[DB Exception]: " + e + "\n" + query);
        }
        AnalyticsManager.Instance.AddEvent(type, id == null ? "" : id, value);
    }

    static string ProductRows(ProductOpType opType, List<ProductAmount> products)
    {
        string query = string.Empty;
        if (products != null)
        {
            foreach (ProductAmount product in products)
            {
                query += EventProductInsertHelper.ConstructInsertQuery((int)opType, product.product.id, product.amount);
            }
        }
        return query;
    }

    /// <summary>
    /// The value of the first column of a query over Event (joined as the query says) within the
    /// window; the query's own values are @p3, @p4...
    /// </summary>
    static int Count(string select, string where, double startTime, double endTime, string mapId, params object[] values)
    {
        object[] args = new object[3 + values.Length];
        args[0] = startTime;
        args[1] = endTime;
        args[2] = mapId;
        values.CopyTo(args, 3);
        DataTable table = SerializationManager.Instance.Query(select + Window + where + ";", args);
        return table.Rows.Count == 0 ? 0 : SerializationManager.ToInt(table.Rows[0]["Value"]);
    }

    public static void OnEventBuilding(BuildingOpType opType, BuildingAsset building, BuildingAsset oldBuilding)
    {
        string subCategory = building.buildingSubCategory == null ? null : building.buildingSubCategory.Value;
        Record(EventOpType.building, EventBuildingInsertHelper.ConstructInsertQuery((int)opType, building.id, Id(oldBuilding), building.categoryId, subCategory), building.id, (int)opType);
    }

    /// <summary>
    /// An upgrade or downgrade: the new building counts as constructed.
    /// </summary>
    public static void OnEventBuild(BuildingAsset building, BuildingAsset oldBuilding)
    {
        OnEventBuilding(BuildingOpType.construct, building, oldBuilding);
    }

    public static void OnEventFinishBuilding(BuildingAsset building, BuildingAsset oldBuilding)
    {
        OnEventBuilding(BuildingOpType.finish, building, oldBuilding);
    }

    /// <summary>
    /// A building removed; the products it gave are counted as earned.
    /// </summary>
    public static void OnEventClearBuilding(BuildingAsset building, List<ProductAmount> products, BuildingAsset oldBuilding)
    {
        OnEventBuilding(BuildingOpType.clear, building, oldBuilding);
        if (products != null && products.Count > 0)
        {
            Record(EventOpType.productCollect, ProductRows(ProductOpType.earn, products), building.id, products.Count);
        }
    }

    /// <summary>
    /// The building that produced is not kept: no table has a column for it.
    /// </summary>
    public static void OnEventCollectProduct(ProductAsset product, int amount, ProductOpType opType = ProductOpType.produce, BuildingAsset building = null)
    {
        Record(EventOpType.productCollect, EventProductInsertHelper.ConstructInsertQuery((int)opType, product.id, amount), product.id, amount);
    }

    public static void OnEventStartProduct(ProductAsset product, int amount)
    {
        Record(EventOpType.productStart, EventProductInsertHelper.ConstructInsertQuery((int)ProductOpType.start, product.id, amount), product.id, amount);
    }

    public static void OnEventStartProduct(BuildingComponentAsset_Production.ProductData productData, int amount)
    {
        OnEventStartProduct(productData.product, amount);
    }

    public static void OnEventSpeedUpProduct(ProductAsset product, int amount, ProductAsset costProduct, int cost)
    {
        Record(EventOpType.productSpeedUp, EventProductInsertHelper.ConstructInsertQuery((int)ProductOpType.speedUp, product.id, amount) +
            EventProductInsertHelper.ConstructInsertQuery((int)ProductOpType.spend, costProduct.id, cost), product.id, amount);
    }

    public static void OnEventMarket(ProductAsset soldProduct, int soldAmount, ProductAsset product, int amount)
    {
        Record(EventOpType.market, EventProductInsertHelper.ConstructInsertQuery((int)ProductOpType.consume, soldProduct.id, soldAmount) +
            EventProductInsertHelper.ConstructInsertQuery((int)ProductOpType.earn, product.id, amount), soldProduct.id, soldAmount);
    }

    /// <summary>
    /// A vehicle bought: earned under its id, as vehicle quests count it.
    /// </summary>
    public static void OnEventBuyVehicle(VehicleAsset vehicle)
    {
        Record(EventOpType.market, EventProductInsertHelper.ConstructInsertQuery((int)ProductOpType.earn, vehicle.vehicleId, 1), vehicle.vehicleId, 1);
    }

    public static void OnEventQuestFinish(SimpleQuestAsset quest, List<ProductAmount> rewards)
    {
        Record(EventOpType.questFinish, ProductRows(ProductOpType.earn, rewards), quest == null ? null : quest.questId, rewards == null ? 0 : rewards.Count);
    }

    static void OnEventHero(HeroOpType opType, HeroAsset hero, string param)
    {
        Record(EventOpType.hero, EvenHeroInsertHelper.ConstructInsertQuery((int)opType, hero.id.Value, param), hero.id.Value, (int)opType);
    }

    public static void OnEventHeroUnlock(HeroAsset hero)
    {
        OnEventHero(HeroOpType.unlock, hero, "");
    }

    public static void OnEventHeroLevelUp(HeroAsset hero, int level)
    {
        OnEventHero(HeroOpType.levelUp, hero, level.ToString());
    }

    public static void OnEventHeroTaskStarted(HeroAsset hero, TaskAsset task)
    {
        OnEventHero(HeroOpType.taskStart, hero, task.id);
    }

    public static void OnEventHeroTaskCompleted(HeroAsset hero, TaskAsset task)
    {
        OnEventHero(HeroOpType.taskComplete, hero, task.id);
    }

    public static void OnEventPlayMinigame(string minigameId)
    {
        Record(EventOpType.minigamePlay, EventMinigameInsertHelper.ConstructInsertQuery(0, minigameId, (int)EventOpType.minigamePlay), minigameId, 0);
    }

    public static void OnEventCollectMinigame(int stars, string minigameId)
    {
        Record(EventOpType.minigameCollect, EventMinigameInsertHelper.ConstructInsertQuery(stars, minigameId, (int)EventOpType.minigameCollect), minigameId, stars);
    }

    public static void OnEventBuildingPanelOpen(string categoryId)
    {
        Record(EventOpType.buildingPanelOpen, string.Empty, categoryId, 0);
    }

    public static void OnCookLevelUpEvent(BuildingAsset building)
    {
        Record(EventOpType.cookLevelUp, string.Empty, Id(building), 0);
    }

    public static void OnCookSlotUnlockEvent(BuildingAsset building)
    {
        Record(EventOpType.cookSlotUnlock, string.Empty, Id(building), 0);
    }

    public static void OnEvenWorkshopOrdersDone()
    {
        Record(EventOpType.workshopOrderDone, string.Empty, null, 0);
    }

    public static void OnEvenWorkshopRequiredProductGiven()
    {
        Record(EventOpType.workshopRequirementGiven, string.Empty, null, 0);
    }

    public static void OnSpecificEvent(EventOpType type)
    {
        Record(type, string.Empty, null, 0);
    }

    public static void OnEventGeneric(int type)
    {
        Record((EventOpType)type, string.Empty, null, 0);
    }

    public static int GetEventsCount(EventOpType type, double startTime, double endTime, string mapId)
    {
        return Count("SELECT COUNT(*) Value FROM Event", " AND Event.OpType = @p3", startTime, endTime, mapId, (int)type);
    }

    static int GetBuildingCount(string column, string value, double startTime, double endTime, string mapId, BuildingOpType opType)
    {
        return Count("SELECT COUNT(*) Value FROM Event JOIN EventBuilding ON EventBuilding.OpId = Event.OpId",
            " AND EventBuilding.OpType = @p3 AND EventBuilding." + column + " = @p4", startTime, endTime, mapId, (int)opType, value);
    }

    public static int GetBuildingCount(string buildingId, double startTime, double endTime, string mapId, BuildingOpType opType)
    {
        return GetBuildingCount("BuildingId", buildingId, startTime, endTime, mapId, opType);
    }

    public static int GetBuildingCountInCategory(string categoryId, double startTime, double endTime, string mapId, BuildingOpType opType)
    {
        return GetBuildingCount("CategoryId", categoryId, startTime, endTime, mapId, opType);
    }

    public static int GetBuildingCountInSubCategory(string subCategoryId, double startTime, double endTime, string mapId, BuildingOpType opType)
    {
        return GetBuildingCount("SubCategoryId", subCategoryId, startTime, endTime, mapId, opType);
    }

    /// <summary>
    /// The amount of the product that events of sourceEvent moved with opType.
    /// </summary>
    public static int GetProductCount(string productId, EventOpType sourceEvent, ProductOpType opType, double startTime, double endTime, string mapId)
    {
        return Count("SELECT SUM(EventProduct.Amount) Value FROM Event JOIN EventProduct ON EventProduct.OpId = Event.OpId",
            " AND Event.OpType = @p3 AND EventProduct.OpType = @p4 AND EventProduct.ProductId = @p5", startTime, endTime, mapId, (int)sourceEvent, (int)opType, productId);
    }

    /// <summary>
    /// An empty hero id counts every hero; an empty task id every task.
    /// </summary>
    public static int GetHeroCount(string heroId, int opType, double startTime, double endTime, string mapId, string taskId = null)
    {
        return Count("SELECT COUNT(*) Value FROM Event JOIN EventCharacter ON EventCharacter.OpId = Event.OpId",
            " AND EventCharacter.OpType = @p3 AND (@p4 = '' OR EventCharacter.CharacterId = @p4) AND (@p5 = '' OR EventCharacter.Param1 = @p5)",
            startTime, endTime, mapId, opType, heroId == null ? "" : heroId, taskId == null ? "" : taskId);
    }

    /// <summary>
    /// Plays or collects (eventType) of the minigame with a score of at least minScore.
    /// </summary>
    public static int GetMinigameCount(string minigameId, double startTime, double endTime, string mapId, EventOpType eventType, int minScore)
    {
        return Count("SELECT COUNT(*) Value FROM Event JOIN EventMinigame ON EventMinigame.OpId = Event.OpId",
            " AND Event.OpType = @p3 AND EventMinigame.MinigameId = @p4 AND EventMinigame.Score >= @p5", startTime, endTime, mapId, (int)eventType, minigameId, minScore);
    }

    public static int GetWorkshopOrdersDone(double startTime, double endTime, string mapId)
    {
        return GetEventsCount(EventOpType.workshopOrderDone, startTime, endTime, mapId);
    }

    public static int GetWorkshopOrderGivenRequirements(double startTime, double endTime, string mapId)
    {
        return GetEventsCount(EventOpType.workshopRequirementGiven, startTime, endTime, mapId);
    }

    /// <summary>
    /// When missions were last generated, on any map; 0 if never.
    /// </summary>
    public static double GetLastMissionRegenTime()
    {
        DataTable table = SerializationManager.Instance.Query("SELECT MAX(OpDate) Value FROM Event WHERE OpType = @p0;", (int)EventOpType.missionsGenerated);
        return table.Rows.Count == 0 ? 0.0 : SerializationManager.ToDouble(table.Rows[0]["Value"]);
    }

    /// <summary>
    /// How often missions of the asset were started, and when last, from the saved missions.
    /// </summary>
    public static MissionStats GetMissionStats(string missionId)
    {
        MissionStats stats = new MissionStats();
        stats.missionId = missionId;
        DataTable table = SerializationManager.Instance.Query("SELECT COUNT(*) c, MAX(StartTime) t FROM Missions WHERE AssetId = @p0 AND Status <> @p1;",
            missionId, (int)MissionStatusEnum.available);
        if (table.Rows.Count > 0)
        {
            stats.missionStartCount = SerializationManager.ToInt(table.Rows[0]["c"]);
            stats.lastMissionTime = SerializationManager.ToDouble(table.Rows[0]["t"]);
        }
        return stats;
    }
}
