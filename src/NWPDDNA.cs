using System.Collections.Generic;
using DeltaDNA;
using UnityEngine;

/// <summary>
/// The game's DeltaDNA events. Each Send* call records one event, its name and parameters, with
/// the DeltaDNA user id, through the analytics file transport (AnalyticsManager). It sits on the
/// analytics prefab that MainGameObject instantiates; without it, callers send nothing.
/// </summary>
public class NWPDDNA : MonoBehaviour
{
    /// <summary>
    /// Members are sent by name through enum ToString, so renaming one changes the value reported
    /// as "transaction".
    /// </summary>
    public enum TransactionEvent
    {
        SELL,
        START_PRODUCTION,
        BUY_MISSING_TO_START_BUILDING,
        BUY_MISSING_TO_START_PRODUCTION,
        BUY_MISSING_TO_START_WORKSHOP_PRODUCTION,
        CONSUME_WORKSHOP_PRODUCT,
    }

    public enum NonTransactionEvent
    {
        showDisclaimer,
    }

    /// <summary>
    /// Set when the player accepts the EULA in this session; sent with the new player event.
    /// </summary>
    public static bool eulaAccepted;

    static NWPDDNA ms_instance;
    public static NWPDDNA Instance { get { return ms_instance; } }

    /// <summary>
    /// The first instance becomes Instance. A later one destroys only its own component and leaves
    /// its GameObject in place.
    /// </summary>
    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else if (ms_instance != this)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Only the live instance clears Instance, so destroying a duplicate leaves Instance set.
    /// </summary>
    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }

    /// <summary>
    /// Records the event; nameValues alternates parameter names and values, e.g. "level", 3 gives
    /// {"level": "3"}.
    /// </summary>
    public void RecordEvent(string eventName, params object[] nameValues)
    {
        // Pairs are joined by string concatenation: true gives "True", null gives an empty value,
        // and no arguments give "{}". With an odd count, the last name has no value and is
        // dropped.
        string eventParams = "{";
        for (int i = 0; i + 1 < nameValues.Length; i += 2)
        {
            eventParams += (i > 0 ? ", " : "") + "\"" + nameValues[i] + "\": \"" + nameValues[i + 1] + "\"";
        }
        eventParams += "}";
        // AnalyticsManager.Instance and DDNA.Instance must both exist here; if either is null,
        // this throws NullReferenceException.
        AnalyticsManager.Instance.AddEvent(Statistics.EventOpType.ddna, DDNA.Instance.UserID, eventName, eventParams);
    }

    /// <summary>
    /// For example, 50 coins gives "coins:50"; null, or an amount with no product, gives an empty
    /// string.
    /// </summary>
    static string Text(ProductAmount product)
    {
        return (product == null || product.product == null) ? "" : product.product.id + ":" + product.amount;
    }

    /// <summary>
    /// Items are joined with "," and no space, e.g. "coins:50,gems:5". An entry with no product
    /// adds an empty item after a comma, except at the start. A null or empty list gives "".
    /// </summary>
    static string Text(List<ProductAmount> products)
    {
        string text = "";
        if (products != null)
        {
            foreach (ProductAmount product in products)
            {
                text += (text.Length > 0 ? "," : "") + Text(product);
            }
        }
        return text;
    }

    static string Text(Cost cost)
    {
        // Only mainCosts is reported; a null cost gives "".
        return cost == null ? "" : Text(cost.mainCosts);
    }

    static string Text(BuildingAsset building)
    {
        return building == null ? "" : building.id;
    }

    public void SendNewPlayerEvent()
    {
        RecordEvent("newPlayer", "eulaAccepted", eulaAccepted);
    }

    public void SendMenuEnterEvent(string menuName)
    {
        RecordEvent("menuEnter", "menuName", menuName);
    }

    public void SendTutorialStepEnd(string tutorialId, int step)
    {
        RecordEvent("tutorialStepEnd", "tutorialId", tutorialId, "step", step);
    }

    public void SendStoryboardStepEvent(int step)
    {
        RecordEvent("storyboardStep", "step", step);
    }

    public void SendBuildingMoveEvent(BuildingAsset building, int row, int column)
    {
        RecordEvent("buildingMove", "buildingId", Text(building), "row", row, "column", column);
    }

    public void SendCompleteBuildingEvent(BuildingAsset building, List<ProductAmount> products, BuildingAsset oldBuilding)
    {
        RecordEvent("completeBuilding", "buildingId", Text(building), "products", Text(products), "oldBuildingId", Text(oldBuilding));
    }

    public void SendSellBuildingEvent(BuildingAsset building, List<ProductAmount> products)
    {
        RecordEvent("sellBuilding", "buildingId", Text(building), "productsReceived", Text(products));
    }

    public void SendCollectProductFromBuildingsEvent(BuildingAsset building, List<ProductAmount> products)
    {
        RecordEvent("collectProduct", "buildingId", Text(building), "productsReceived", Text(products));
    }

    public void SendSellFromWarehouseEvent(ProductAmount product, ProductAmount received)
    {
        RecordEvent("sellFromWarehouse", "productSpent", Text(product), "productReceived", Text(received));
    }

    /// <summary>
    /// product is read directly, unlike building and cost, so a null product throws
    /// NullReferenceException.
    /// </summary>
    public void SendStartCookProduct(TransactionEvent transaction, ProductAsset product, Cost cost, BuildingAsset building, int slot)
    {
        RecordEvent("startCookProduct", "transaction", transaction, "productId", product.id, "productsSpent", Text(cost), "buildingId", Text(building), "slot", slot);
    }

    public void SendSpeedUpCookProduct(ProductAsset product, ProductAmount cost, BuildingAsset building, int slot)
    {
        RecordEvent("speedUpCookProduct", "productId", product.id, "productSpent", Text(cost), "buildingId", Text(building), "slot", slot);
    }

    public void SendCompleteCookProduct(ProductAsset product, List<ProductAmount> products, BuildingAsset building, int slot)
    {
        RecordEvent("completeCookProduct", "productId", product.id, "productsReceived", Text(products), "buildingId", Text(building), "slot", slot);
    }

    public void SendBuyCookSlotEvent(BuildingAsset building, int slot, ProductAmount cost)
    {
        RecordEvent("buyCookSlot", "buildingId", Text(building), "slot", slot, "productSpent", Text(cost));
    }

    /// <summary>
    /// The name is sent as given, where other events send a building id.
    /// </summary>
    public void SendCookLevelUpEvent(int level, string buildingName)
    {
        RecordEvent("cookLevelUp", "level", level, "buildingName", buildingName);
    }

    public void SendWorkshopStartOrder(List<ProductAmount> productsRequired)
    {
        RecordEvent("workshopStartOrder", "productsRequired", Text(productsRequired));
    }

    public void SendWorkshopGiveRequiredProduct(TransactionEvent transaction, ProductAmount product)
    {
        RecordEvent("workshopGiveRequiredProduct", "transaction", transaction, "productSpent", Text(product));
    }

    public void SendWorkshopReceiveProduct(ProductAmount product)
    {
        RecordEvent("workshopReceiveProduct", "productReceived", Text(product));
    }

    public void SendWorkshopCollectOrder(List<ProductAmount> rewards)
    {
        RecordEvent("workshopCollectOrder", "productsReceived", Text(rewards));
    }

    public void SendWorkshopSpeedUp(ProductAmount cost)
    {
        RecordEvent("workshopSpeedUp", "productSpent", Text(cost));
    }

    /// <summary>
    /// hero (and, in the task events, task) must not be null; only the Text helpers guard against
    /// null.
    /// </summary>
    public void SendUnlockHeroEvent(HeroAsset hero)
    {
        RecordEvent("unlockHero", "heroId", hero.id.Value);
    }

    public void SendHeroLevelUpEvent(HeroAsset hero, int level)
    {
        RecordEvent("heroLevelUp", "heroId", hero.id.Value, "level", level);
    }

    public void SendStartHeroTaskEvent(HeroAsset hero, TaskAsset task)
    {
        RecordEvent("startHeroTask", "heroId", hero.id.Value, "taskId", task.id);
    }

    public void SendSpeedUpHeroTaskEvent(HeroAsset hero, TaskAsset task, ProductAmount cost)
    {
        RecordEvent("speedUpHeroTask", "heroId", hero.id.Value, "taskId", task.id, "productSpent", Text(cost));
    }

    public void SendCompleteHeroTaskEvent(HeroAsset hero, TaskAsset task, List<ProductAmount> products)
    {
        RecordEvent("completeHeroTask", "heroId", hero.id.Value, "taskId", task.id, "productsReceived", Text(products));
    }

    public void SendMainQuestAvailableEvent(SimpleQuestAsset quest)
    {
        RecordEvent("mainQuestAvailable", "questName", quest.AnalyticsName);
    }

    public void SendCompleteMainQuestEvent(SimpleQuestAsset quest)
    {
        RecordEvent("completeMainQuest", "questName", quest.AnalyticsName, "productsReceived", Text(quest.reward));
    }

    public void SendDiscardSideQuestEvent(QuestManager.SideQuestData quest)
    {
        RecordEvent("discardSideQuest", "questId", quest.questId);
    }

    public void SendCompleteSideQuestEvent(QuestManager.SideQuestData quest, bool alternate)
    {
        RecordEvent("completeSideQuest", "questId", quest.questId, "alternate", alternate, "productsSpent", Text(quest.requiredProducts), "productsReceived", Text(quest.rewardProducts));
    }

    public void SendBuyDroneEvent(int droneIndex, DDNAProductCategoryIdEnum category, DDNAProductTypeIdEnum type, Cost cost)
    {
        // category and type must not be null, because their Value is read directly.
        RecordEvent("buyDrone", "droneIndex", droneIndex, "category", category.Value, "type", type.Value, "productsSpent", Text(cost));
    }

    public void SendBuyDroneActionEvent(DroneAction action, Cost cost)
    {
        RecordEvent("buyDroneAction", "action", action.name, "productsSpent", Text(cost));
    }

    public void SendStartBuyDroneActionEvent(DroneAction action, Cost cost)
    {
        RecordEvent("startBuyDroneAction", "action", action.name, "productsSpent", Text(cost));
    }

    public void SendSpeedUpBuyDroneActionEvent(DroneAction action, ProductAmount cost)
    {
        RecordEvent("speedUpBuyDroneAction", "action", action.name, "productSpent", Text(cost));
    }

    public void SendMinigameStartEvent(string minigameId, ProductAmount cost)
    {
        RecordEvent("minigameStart", "minigameId", minigameId, "productSpent", Text(cost));
    }

    public void SendMinigameRewardEvent(string minigameId, List<ProductAmount> rewards, int livesLost, int stars, int score)
    {
        RecordEvent("minigameReward", "minigameId", minigameId, "productsReceived", Text(rewards), "livesLost", livesLost, "stars", stars, "score", score);
    }
}
